// Building types of the rally field (BuildingModel.GetPosByType)
public enum ZoneType
{
    /// <summary>
    /// Rally field constants: its building zone type and the RallyWar window's first page.
    /// </summary>
    ZONE_13 = 13,
}

// Pages of the RallyWar window ("page_state"), as RALLY_WAR_PAGE
public enum RALLY_WAR_PAGE_TYPE
{
    ALLIANCE_RALLY = 0,
}
