// BuildingDetail.m_build_status, as BuildingModel sets it.
public enum BUILD_STATUS
{
    CAN_UPGRADE = 0,
    UPGRADING = 1,
    DECONSTRUCTING = 2,
    WAIT = 3,
    /// <summary>
    /// Values 4 to 8 are the LACK_ and OVER_NUM_LIMIT cases, numbered without gaps.
    /// </summary>
    LACK_CONDITION = 4,
    LACK_RESOURCE = 5,
    LACK_ITEM = 6,
    LACK_RELY = 7,
    OVER_NUM_LIMIT = 8,
}
