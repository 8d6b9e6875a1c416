/*
 * March data: page and filter enums, road points, queue slot layout, buff kinds, troop selection
 * rules and limits, and the list of march kinds.
 */
using UnityEngine;


public enum PAGE_STATE
{
    WAR_PAGE = 0,
    WAR_DETAIL_PAGE ,
    HISTORY_PAGE,
    FORGE_PAGE,
};


public struct MarchRoad
{
    public float m_x;
    public float m_y;
    public int m_type;
};


public enum MARCH_CATEGORY_SELECT_TYPE
{
    NONE = 0,
    FOOTMAN = 1,
    ARCHER = 2,
    CAVALRY = 3,
    SIEGE = 4,
    /// <summary>
    /// RESET is 5, one past SIEGE, so it falls outside the troop categories 1 to 4.
    /// </summary>
    RESET = 5,
};

public enum MARCH_TIER_SELECT_TYPE
{
    NONE = 0,
    PRIORITY_HIGH_LEVEL = 1,
    PRIORITY_LOW_LEVEL = 2,
    PRIORITY_LOW_AND_HIGH_LEVEL = 3,
    RESET = 4,
}


public struct MarchQueuePosBrief
{
    public Vector3 pos;
    public Vector2 scale;
    public int order;
    public float alpha;
};

public enum MARCH_BUFF_TYPE
{
    IMPROVE_MARCH_NUM = 0, //增加行军队列数量
    IMPROVE_MARCH_SIZE, // 增加行军队列最大容量
    IMPROVE_MARCH_ITEM,
}


//军队选择模块
public enum MARCH_SELECT_TYPE
{
    REQUIRE = 0, 
    OPTION,
    NOT_NEED
};

public struct MarchSelectLimit
{
    /// <summary>
    /// Stored as an int, so comparing it with MARCH_SELECT_TYPE (REQUIRE 0, OPTION 1, NOT_NEED 2)
    /// needs a cast.
    /// </summary>
    public int m_select_type;
    public int m_lower_limit_num;
    public int m_upper_limit_num;
};


public enum OCCUPY_SELECT_TYPE
{
    NONE = 0,
    QUICK_SELECT = 1
}


//行军所属界面
public enum MARCH_PAGE
{
    /// <summary>
    /// NONE_PAGE is -1, not 0, so a zeroed field reads as MARCH_LIST_PAGE rather than NONE_PAGE.
    /// </summary>
    NONE_PAGE = -1,
    MARCH_LIST_PAGE = 0,
    MARCH_DETAIL_PAGE = 1,
}


public enum MARCH_TYPE
{
    ATTACK = 0,
    SCOUT = 1,
    TRANSPORT = 2,
    REINFORCE = 3,
    OCCUPY = 4,
    DRAGON_ATTACK = 5,
    DRAGON_OCCUPY = 6,                                                                                                           
    RALLY_WAR = 7,
    RALLY_REINFORCE = 8,
    HERO_ASSIGN = 9,
    TRADE = 10,
    DRAGON_RELEASE = 11,
    DRAGON_ESCORT = 12,
    CAMP = 13,
	ATTACK_THRONE = 14,
	RALLY_WAR_THRONE = 15,
	REINFORCE_THRONE = 16,
    /// <summary>
    /// NONE is 17, after the last real march kind. MT_SCOUT is an alias that shares 1 with SCOUT,
    /// so one switch cannot have case labels for both.
    /// </summary>
    NONE = 17,
    MT_SCOUT = SCOUT,
};
