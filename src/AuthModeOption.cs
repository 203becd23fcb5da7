/// <summary>
/// Three authentication mode options, numbered zero to two in declaration order.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
