// Wild types of a report's or a march's target (m_target_wild_type), beside OCCUPY_WILD_TYPE
public enum WildType
{
    /// <summary>
    /// Numbers run without gaps from 119 up to 122.
    /// </summary>
    WT_HERO_MONSTER = 119,
    WT_NEW_HERO_MONSTER = 120,
    STRETCH_WILD = 121,
    END_IN_OCC_ACTION_TIME_WILD = 122,
}
