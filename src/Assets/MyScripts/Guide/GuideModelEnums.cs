// Wild types of the guide's map tiles (basic[2], target_wild_type), as SVR_WILD_TYPE
public enum WILD_TYPE
{
    WT_CAPITAL = SVR_WILD_TYPE.CITY,
    /// <summary>
    /// WT_MINE and WT_OCCUPY_LOT share RESOURCE_STATION's number, so they compare equal and a value
    /// of that number cannot tell them apart.
    /// </summary>
    WT_MINE = SVR_WILD_TYPE.RESOURCE_STATION,
    WT_OCCUPY_LOT = SVR_WILD_TYPE.RESOURCE_STATION,
}

// Item functions of the guide's items (Item.m_function_type), as ITEM_FUNCTION
public enum ITEM_FUNCTION_TYPES
{
    /// <summary>
    /// Numbers come from ITEM_FUNCTION; ADD_PLAYER_EXP keeps the same name there.
    /// </summary>
    CUT_SHORT_RESEARCH_BUILD_UPGRADE = ITEM_FUNCTION.SPEED_UP_ACTION_TIME_NUM,
    KNIGHT_LV_UP = ITEM_FUNCTION.ADD_KNIGHT_EXP,
    ADD_PLAYER_EXP = ITEM_FUNCTION.ADD_PLAYER_EXP,
}

// Requirement types (Requirement.m_type), as REWARD_TYPE
public enum REQUIRE_TYPE
{
    /// <summary>
    /// Requirement types reuse REWARD_TYPE's numbers, so a requirement and a reward of the same
    /// kind compare equal as numbers.
    /// </summary>
    RT_ITEM = REWARD_TYPE.ITEM,
    RT_RESOURCE = REWARD_TYPE.RESOURCE,
}

// States of the task list ("overall_status")
public enum TASK_OVERALL_STATUS
{
    NOT_NEW = 0,
}

// March states of a knight (knight row [2]: 0 in the city)
public enum KNIGHT_MARCH_STATUS
{
    KNIGHT_MARCH_STATUS_DEFENCE = 0,
}

// Work states of a knight (knight row [1])
public enum KNIGHT_WORK_STATUS
{
    KNIGHT_WORK_STATUS_MIN = 0,
}

// Operate classes of a quest (quest row [1])
public enum QUEST_OPEARTE_CLASS
{
    QOC_NONE = 0,
}
