/// <summary>
/// The two sides of a round; stored by name in the "Role" player property.
/// </summary>
public enum Roles
{
    Hunter,
    Victim
}
