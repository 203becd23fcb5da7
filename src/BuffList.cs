/// <summary>
/// Eight buff kinds plus None, which takes the default value zero.
/// </summary>
public enum BuffList
{
    None,
    Lockpick,
    Map,
    Adrenaline,
    Regen,
    Bloodlust,
    Rage,
    Invise,
    RangeAttack
}
