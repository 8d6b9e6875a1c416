// Enums of the city scene (FreeMapCtl).

// SpaceInfo.m_type of a place of the city
public enum Enum_SpaceType
{
    building = 0,
    build_block = 1,
    pick_upable = 2,
}

/// <summary>
/// idle is the only state and equals 0, so a default-initialised value reads as idle.
/// </summary>
public enum Enum_SpaceState
{
    idle = 0,
}

public enum Enum_SceneStat
{
    MAIN_SCENE = 0,
    FREEMAP_SCENE = 1,
}

// what a bubble of the city collects
public enum Enum_CollectResource
{
    COIN = 0,
}

// Reward.m_type (REWARD_TYPE numbers)
public enum Enum_FightUnits
{
    /// <summary>
    /// Members take their numbers from REWARD_TYPE, so casting between the two enums keeps the
    /// value.
    /// </summary>
    ITEM = REWARD_TYPE.ITEM,
    RES = REWARD_TYPE.RESOURCE,
}

// resource ids (RESOURCE_ID numbers)
public enum Enum_Resource
{
    coin = RESOURCE_ID.GOLD,
}

public enum Enum_GameErrorCode
{
    SUCEESS = 0,
}

// action types of the server (ACTION_TYPE numbers)
public enum Enum_ActionState
{
    Attack = ACTION_TYPE.ATTACK,
    RallyWar = ACTION_TYPE.RALLY_WAR,
    /// <summary>
    /// These two are literals rather than ACTION_TYPE members, so they do not follow changes made
    /// to ACTION_TYPE.
    /// </summary>
    RallyMonster = 44,
    PIT_ATTACK = 45,
}
