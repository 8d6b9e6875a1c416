// The hospital's space for wounded troops (HospitalModel.GetHospitalSpace)
public struct HospitalSpace
{
    public int m_max;
    public int m_used;
    public int m_left;
}

// Whether a heal is free of resources ("key4")
public enum IS_FREE
{
    /// <summary>
    /// YES and NO equal 1 and 0, so they compare straight against the integer flag.
    /// </summary>
    NO = 0,
    YES = 1,
}

// The base of the ten-thousandths of the buffs
public static class NumeraryBase
{
    /// <summary>
    /// Buff values divide by this: 2500 over TEN_THOUSANDTH gives 0.25.
    /// </summary>
    public const int TEN_THOUSANDTH = 10000;
}
