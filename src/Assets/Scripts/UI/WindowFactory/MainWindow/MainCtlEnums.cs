// Pages of the RallyWar window ("page_state"), also the rally side of RallyWarModel.GetRallyMainActionForReinforce
public enum RALLY_WAR_PAGE
{
    /// <summary>
    /// Numbered 0 to 3 so a page_state number casts straight to a page.
    /// </summary>
    ATTACK_LIST = 0,
    REINFORCE_LIST = 1,
    REINFORCE_TROOPS = 2,
    INFO = 3,
}

// Pages of the GuardTower window ("status"), as GUARD_TOWER_PAGE_STATUS
public enum WatchTower
{
    /// <summary>
    /// Only the two incoming pages are named, numbered 0 and 1.
    /// </summary>
    INCOMING_UNFRIENDLE = 0,
    INCOMING_FRIENDLE = 1,
}
