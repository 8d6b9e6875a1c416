/* 新手任务穿戴英雄装备类型 */
internal enum BASIC_ABILITY
{
    /* 攻击力 */
    ATTACK,

    /* 防守 */
    DEFENSE,

    /* 生命范围 */
    HEALTH,

    /* 移动速度 */
    SPEED,

    /* 维护消耗 */
    UPKEEP,

    /* 装备携带量 */
    LOAD
}

/// <summary>
/// The ten range types count from 0 to 9 in listed order, so RANGE_DRAGON_ICON_ID is 9 and a new
/// member added at the end becomes 10.
/// </summary>
public enum BASIC_RANGE_TYPE
{
    RANGE_EQUIP_LEVEL,
    RANGE_EQUIP_QUALITY,
    RANGE_EQUIP_AGE,
    RANGE_HERO_ICON_ID,
    RANGE_ALLIANCE_FLAG_ID,
    RANGE_PLAYER_ICON_ID,
    RANGE_MATERIAL_LEVEL,
    RANGE_CRYSTAL_LEVEL,
    RANGE_ADS_TYPE,
    RANGE_DRAGON_ICON_ID,
}

public enum BIG_REWARD_STATUS
{
    NOT_EXTRACTED,          // 未抽奖
    EXTRACTED,              // 已抽奖
}

public enum BLOCK_HEART_TYPE
{
    /// <summary>
    /// NORMAL is 0, so an unset BLOCK_HEART_TYPE reads as NORMAL.
    /// </summary>
    NORMAL,         // 普通3*3地块
    HEART_BLOCK,    // 能量块
    APPEND_BLOCK    // 5*5附属块
}

public enum BOOKMARK_TYPE
{
    ALL = 0,
    FAVORITE,
    FRIEND,
    ENEMY,
    /// <summary>
    /// SELF is pinned at 101, apart from ALL to ENEMY at 0 to 3.
    /// </summary>
    SELF = 101
}

/* 公告类型 */
public enum BROADCAST_CATEGORY
{
    MEDIUM = 0,  // 联盟中央广播
    SENIOR = 1,  // 世界中央广播
    JUNIOR = 2,  // 右下角缩小的广播条
    SENIOR2 = 3, // 跑马灯广播
    /// <summary>
    /// COUNT is 4, one past SENIOR2 (3), so it equals the number of broadcast categories and can
    /// size an array indexed by category.
    /// </summary>
    COUNT,       // 广播类型数目
}

// 世界中央广播顶层数据类型，对应服务器数据的广播类型
public enum BROADCAST_SENIOR_TYPE
{
    IN_SERVER = 0,          // 服内广播
    CROSS_SERVER = 1,       // 跨服广播
}

// 广播字段类型，对应世界中央广播子类型
public enum BROADCAST_TYPE
{
    THRONE_PEACE_TIME_END = 1,
    OCCUPY_THRONE_ENTIRE = 2,
    BECOME_KING = 3,
    DUB_TITLE = 4
}

public enum BUFF_BOUNDS_TYPE
{
    BASIC,   //基础
    BOUNDS,  //加成
    TIME     //时长
}

internal enum BOUNTY_PAGE { MAIN_BOUNTY_PAGE, BOUNTY_DETAIL_PAGE}

/* buff 描述区分类型，目前这两个类型没有buff刷新维护*/
public enum BUFF_BRIEF_TYPE
{
    NORMAL = 0,      // 撤离部队、被攻击、巡游、发送请求、行军、野蛮人、驻扎，建筑队列
    MANOR = 1,      // 采集 
    TITLE = 2,      // 头衔
    IDOL = 3        // 神像
}

public enum BUFF_CATEGORY
{
    MILITATY = 0,
    ECONOMY = 1,
    OTHER = 2,
    HERO = 3,
    CITY_WALL = 4,
    /// <summary>
    /// ALL is 10, apart from the categories at 0 to 4.
    /// </summary>
    ALL = 10
}

public enum BUFF_COMPARE_STATUS
{
    NORMAL = 0,
    UP,
    DOWN,
    /// <summary>
    /// END is 3, one past DOWN.
    /// </summary>
    END
}

public enum BUFF_EQUIP_ATTRIBUTE
{
    ALL = 0,
    BUILD = 1,
    PRODUCT = 2,
    OCUPPY_RESOURCE = 3,
    MONSTER = 4,
    TROOPS = 5,
    FORTS = 6,
}

public enum BUFF_PROFILE_TYPE
{
    ECONOMY = 0,
    UNIT = 1,
    GROUND = 2,
    RANGED = 3,
    MOUNTED = 4,
    SIEGE = 5,
    FORT = 6,
    TROOP = 7,
    HERO = 8,
}
