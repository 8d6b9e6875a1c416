// Action types of the SpeedUp window ("action_type"), as ACTION_TYPE
public enum SpeedUpActionType
{
    /// <summary>
    /// Equals ACTION_TYPE.RALLY_WAR, the number the window reads from action_type.
    /// </summary>
    ST_RALLY_WAR = ACTION_TYPE.RALLY_WAR,
}

// Items of the special actions, as ITEM_ID
public enum SpecialActionItem
{
    RECALL_RALLY = ITEM_ID.RECALL_TROOPS,
}
