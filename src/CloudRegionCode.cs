/// <summary>
/// Region codes where jp is 3, none is fixed at 4, and au restarts numbering at 5.
/// </summary>
public enum CloudRegionCode
{
    eu  = 0,
    us,
    asia,

    jp,
    au = 5,
    usw,
    sa,
    cae,
    kr,
    @in,

    none = 4
}
