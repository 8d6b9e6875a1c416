// BuildingDetail.m_build_status (BUILD_STATUS numbers).
public enum Building_Status
{
    /// <summary>
    /// Both members copy their numbers from BUILD_STATUS, so cast comparisons match.
    /// </summary>
    HAVE_CONSTRUCTION_READY = BUILD_STATUS.CAN_UPGRADE,
    HAVE_CONSTRUCTION_UPGRADE = BUILD_STATUS.UPGRADING,
}
