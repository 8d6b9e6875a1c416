/// <summary>
/// Names the numbers the client uses for account pages and login states, actions and march
/// statuses, alliance data, arrows and asset downloads. Most enums count up from zero in the order
/// listed. An explicit number pins a value, and an alias member reuses an existing one, so one
/// number can carry several names. Because of this, Enum.ToString on a shared value may return any
/// of its names, and one switch can't use two aliases as separate case labels. Here
/// LOGIN_FORGET_PAGE_TYPE shares 1 with FORGET_PAGE_TYPE.
/// </summary>
internal enum ACCOUNT_INPUT_TYPE { REGIST_PAGE_TYPE, FORGET_PAGE_TYPE, LOGIN_PAGE_TYPE, CHANGE_PAGE_TYPE, BINGDING_PAGE_TYPE,
    LOGIN_FORGET_PAGE_TYPE = FORGET_PAGE_TYPE, }

/// <summary>
/// UNKNOW is -1, so default(ACCOUNT_LOGIN_STATUS), and any field of this type that was never set,
/// reads as UNREGIST (0), not UNKNOW.
/// </summary>
public enum ACCOUNT_LOGIN_STATUS
{
    UNKNOW = -1,

    // 未注册
    UNREGIST = 0,

    // 已注册未激活
    UNACTIVE = 1,

    // 已注册已激活
    ACTIVE = 2,

    // 密码变更
    PASSWORD_CHANGE = 3,

    // 多端登陆
    MULTI_DEVICE_LOGIN = 4
}

internal enum ACCOUNT_POP_TYPE { CHOSE_PAGE_TYPE, TIPS_PAGE_TYPE, MULTIDEVUCE_PAGE_TYPE, WARNING_PAGE_TYPE, }

internal enum ACCOUNT_TYPE { ACCOUNT_PAGE_TYPE, LOGIN_PAGE_TYPE,
    // AccountModel.AccountLoginStatus (ACCOUNT_LOGIN_STATUS numbers where they meet)
    LOGIN_STATUS = ACCOUNT_LOGIN_STATUS.ACTIVE, LOGIN_OVERDUE_STATUS = ACCOUNT_LOGIN_STATUS.PASSWORD_CHANGE,
    /// <summary>
    /// LOGOUT_STATUS takes 5, one past MULTI_DEVICE_LOGIN (4), so no ACCOUNT_LOGIN_STATUS value
    /// matches it. The two page types before it keep 0 and 1.
    /// </summary>
    LOGOUT_OVERDUE_STATUS = ACCOUNT_LOGIN_STATUS.MULTI_DEVICE_LOGIN, LOGOUT_STATUS = 5, }

public enum ACTION_BUTTON_TYPE
{
    FREE,           // 免费
    HELP,           // 联盟帮助
    SPEED_UP,       // 加速
    VIEW,           // 查看
    VIEW_FIGHTING,  // 正在战斗
    RECALL,         // 召回
    CONFIRM,        // 确定
    WAITING         // 等待中
}

/// <summary>
/// BEGIN is a member in its own right at 0, so BUILD starts at 1 and EQUIP is 4. END equals EQUIP
/// and is an inclusive bound, so a loop from BEGIN + 1 through END visits the four categories.
/// </summary>
public enum ACTION_CATEGORY
{
    BEGIN = 0,
    BUILD,     
    TRAIN,
    MARCH,
    EQUIP,       // 打造
    END = EQUIP
}

public enum ACTION_CATEORY_STATUS
{
    NONE,   // 不可点击
    FREE,   // 免费加速
    HELP    // 联盟帮助
}

public enum ACTION_ICON
{
    // 建筑建造
    BUILD,

    // 研究
    RESEARCH,

    // 士兵训练
    TRAIN,

    // 士兵治疗
    HEAL,

    CITY_WALL,

    FORGE,

    MARCH,

    EMPTY,

    UNLOCK_DRAGON
}

public enum ACTION_RELATION
{
    BEGIN = 0,

    // 自己召起的， 自己所在
    SELF_ACTIVE = BEGIN,

    // 被所在联盟的人召起的，自己所在
    SELF_PASSIVITY,

    // 自己召起的， 在联盟
    ALLIANCE_ACTIVE,

    // 被所在联盟的人召起的，在联盟
    ALLIANCE_PASSIVITY,

    /// <summary>
    /// END is ALLIANCE_PASSIVITY + 1 = 4, one past the last relation, and BEGIN shares 0 with
    /// SELF_ACTIVE. A loop from BEGIN while below END therefore visits all four relations. Unlike
    /// ACTION_CATEGORY.END, this bound is exclusive.
    /// </summary>
    END = ALLIANCE_PASSIVITY + 1
};

/// <summary>
/// Statuses are const ints rather than enum members, so they compare with plain int values without
/// a cast and can be case labels. LEFT_TIME and ST_ATK_READY both equal 0, so they can't both label
/// cases of one switch.
/// </summary>
public struct ACTION_STATUS
{
    // names other windows use for the march statuses below
    public const int LEFT_TIME = MARCH.MARCHING;
    public const int ST_ATK_READY = MARCH.MARCHING;
    public const int BATTLING = MARCH.FIGHTING;
    public const int ST_ATK = MARCH.FIGHTING;
    public const int RETURNING = MARCH.RETURNING;
    public const int ARRIVED = MARCH.DEFENDING;
    public const int OCCUPY = MARCH.CAMPING;
    public const int RALLY_WAR = MARCH.PREPARING;
    public const int CREATE_RALLY_WAR = MARCH.WAITING;
    public const int ST_GARRISON = MARCH.CAMP_NORMAL;
    /// <summary>
    /// SCOUT_REPORTING and BATTLE_REPORTING take 10 and 11, the numbers MARCH leaves free between
    /// WAITING (9) and VISITING (12). GAG (15) and RETURNED (16) follow CAMP_NORMAL (14), and the
    /// paused states go on with 17 and 18.
    /// </summary>
    public const int SCOUT_REPORTING = 10;
    public const int BATTLE_REPORTING = 11;
    public const int GAG = 15;
    public const int RETURNED = 16;
    // a train or a build waiting for its queue
    public const int TARIN_PAUSED = 17;
    public const int BUILDING_PAUSE = 18;

    public struct MARCH
    {
        // 远征中
        public const int MARCHING = 0;

        // 战斗中
        public const int FIGHTING = 1;

        // 返回中
        public const int RETURNING = 2;

        // 采集中
        public const int DEFENDING = 3;

        // 装载中
        public const int LOADING = 4;

        // 驻扎中
        public const int CAMPING = 5;              

        // 即将装载
        public const int PRE_LOADING = 6;

        // 卸载中
        public const int UN_LOADING = 7;

        // 集结备战中
        public const int PREPARING = 8;

        // 等待战斗中
        public const int WAITING = 9;

        // 巡游中
        public const int VISITING = 12;

        // 屯守驻扎中 - 援助
        public const int CAMP_PROTECT = 13;

        // 屯守驻扎中 - 驻扎
        public const int CAMP_NORMAL = 14;

        // 即将返回中
        public const int PRE_RETURN = 100;
    }   
}

/// <summary>
/// Action types carry fixed numbers with gaps at 7, 14 to 16, 27 to 30, 32 to 34 and 44 to 48. The
/// extra members at the end fill 14, 15, 16, 32 and 33, so a number below END is not always a
/// member.
/// </summary>
public enum ACTION_TYPE
{
    // 建筑升级
    BUILD_UPGRADE = 1,

    // 建筑拆除
    BUILD_REMOVE = 2,
    
    // 科技研究
    RESEARCH = 3,
    
    // 士兵训练
    TROOP_TRAIN  = 4,

    // 城墙建造升级
    CITY_WALL_TRAIN = 5,

    // 士兵治疗
    HEAL = 6,
    
    // 运输
    TRANSPORT = 8,

    // 驻防
    REINFORCE = 9,

    // 侦查
    SCOUT = 10,

    // 物品功能
    ITEM = 11,

    // 攻击
    ATTACK = 12,

    // 占领
    OCCUPY = 13,

    // 驻扎
    CAMP = 17,

    // 装备升级
    EQUIP_UPGRADE = 18,

    // 修复要塞
    FORT_REPAIR = 19,

    //移除障碍
    REMOVE_OBSTACLE = 20,

    // ===== 迁城位置判定 ====
    // 随机迁城
    RANDOM_MOVE_CITY  = 21,

    // 召唤龙
    DRAGON_ATTACK = 22,

    // 驻扎龙
    DRAGON_OCCUPY = 23,

    // 攻击集结
    RALLY_WAR = 24,

    // 龙援助
    RALLY_REINFORCE = 25,

    // 英雄派遣
    HERO_ASSIGN = 26,

    // 与玩家的交易
    TRADE = 31,

    // 捐赠龙晶（王座建筑没有修复 所以龙寿命单独区分）
    THRONE_DONATE = 35,

    // 解封龙
    UNLOCK_DRAGON = 36,

    // 护送娜迦幼崽
    ESCORT_DRAGON = 37,

    // 释放娜迦幼崽
    RELEASE_DRAGON = 38,

    // 攻击王座
    ATTACK_THRONE = 39,

    // 王座联盟攻击集结
    RALLY_WAR_THRONE = 40,

    // 王座联盟援助
    REINFORCE_THRONE = 41,

    // 王座英雄派遣
    ASSIGN_THRONE = 42,

    // 神像
    ATTACK_IDOL = 43,

    // KvK 迁城所需时间
    KVK_MOVE = 49,

    END = 50,

    // names other windows use for the types above
    BUIL_UPGRADE = BUILD_UPGRADE,
    BUIL_BUILD_UP = BUILD_UPGRADE,
    ACTION_BUILDING_UPGRADE = BUILD_UPGRADE,
    UPGRADE_BUILDING = BUILD_UPGRADE,
    DOWNGRADE_BUILDING = BUILD_REMOVE,
    ACTION_BUILDING_CLEAR = REMOVE_OBSTACLE,
    RESEARCH_UPGRADE = RESEARCH,
    TRAIN = TROOP_TRAIN,
    TRAIN_TROOP = TROOP_TRAIN,
    AT_TRAIN_TROOP = HEAL,       // HospitalModel finds the healing under way by it
    FORGIFY_TROOP = CITY_WALL_TRAIN,
    AC_HEAL = MainModel.ENUM_ACTION_RELATION.SELF,    // the hospital passes it to GetActionDetail as the relation: its own healing
    REFINE = EQUIP_UPGRADE,
    REPAIR = FORT_REPAIR,
    MARCH_RALLY = RALLY_WAR,
    SELL = TRADE,
    UNLOCK_DRAGAON = UNLOCK_DRAGON,

    // moving a building
    ACTION_BUILDING_TRANS = 14,
    ACTION_SACRIFICE = 15,
    FORGIFY_DRAGON = 16,
    /// <summary>
    /// EXCHANGE_GOLD takes 32, next after TRADE (31). The BUILD member below takes 33, a number
    /// separate from BUILD_UPGRADE (1) and its aliases.
    /// </summary>
    EXCHANGE_GOLD = 32,
    // an alliance building built
    BUILD = 33,
}

public enum ACTIVE_QUEST_STATUS
{
    NORMAL,     // 未领取
    FINISHED,   // 已完成未领取
    CLAIMED     // 已领取
}

/// <summary>
/// INVALID is -1, so an unset ADV_STATUS reads as NORMAL (0).
/// </summary>
public enum ADV_STATUS
{
    INVALID = -1,
    NORMAL = 0,
}

public enum ADV_TYPE
{
    ALLIANCE_ADV = 0,
    IAP_ADV = 1,
    EVENT_ADV = 2,
}

public enum AGE
{
    STONE = 0,      // 石器时代
    TOOL,           // 工具时代
    BRONZE,         // 青铜时代
    IRON            // 钢铁时代
}

public enum AGE_TYPE
{
    AGE_0,     // 石器时代
    AGE_1,     // 工具时代
    AGE_2,     // 青铜时代
    AGE_3,     // 钢铁时代
    AGE_4,     // 娜迦--水晶
    AGE_5,     // 二向
    // the age of the robots' cities
    ROBOT = 6,
}

public enum ALLIANCE_ASSISTANCE_CATEGORY
{
    ALL,                // 全部
    REQUEST,            // 请求帮助的协助
    /// <summary>
    /// SHARE is pinned at 3, leaving 2 without a name. A 2 cast to this enum is not defined, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    SHARE = 3     // 分享的协助
}

public enum ALLIANCE_CHANGE_NAME
{
    NAME,   // 修改联盟名称
    NICKNAME    // 修改联盟简称
}

public enum ALLIANCE_GIFT_SOURCE
{
    IAP,            // 购买
    MONSTER,        // 击杀石巨人怪物
    MISSION,        // 完成任务
}

public enum ALLIANCE_GIFT_STATUS
{
    NORMAL,     // 未开启
    OPENED,     // 已开启未领取
    CLEARED,    // 已领取
    EXPIRED     // 已过期
}

/// <summary>
/// ALLIANCE_MISSION is 15, and ALLIANCE_BIG_ICON_MEMBER repeats ALLIANCE_MEMBER (8). LANG is set to
/// 16 because a member left implicit after that alias would take 9 and collide with
/// ALLIANCE_LOYALTY.
/// </summary>
public enum ALLIANCE_ICON
{
    // 留言板
    ALLIANCE_COMMENT,

    // 联盟协助
    ALLIANCE_HELP,

    // 贡献
    ALLIANCE_FUND,

    // 联盟礼包
    ALLIANCE_GIFT,

    // 联盟报告
    ALLIANCE_REPORT,

    // 联盟商店
    ALLIANCE_STORE,

    // 联盟战争
    ALLIANCE_WAR,

    // 联盟礼包小ICON
    ALLIANCE_GIFT_SMALL,

    // 联盟成员
    ALLIANCE_MEMBER,

    // 忠诚度信息
    ALLIANCE_LOYALTY,

    // 联盟武力信息
    ALLIANCE_FORCE,

    // 联盟气泡信息
    ALLIANCE_BUBBLE,

    // 联盟援助
    ALLIANCE_ASSISTANCE,

    // 邀请英雄
    ALLIANCE_INVITE_HERO,

    // 邀请城市
    ALLIANCE_INVITE_CITY,

    // 联盟任务
    ALLIANCE_MISSION,

    // names other windows use for the icons above
    ALLIANCE_BIG_ICON_MEMBER = ALLIANCE_MEMBER,
    // the alliance's language
    LANG = 16,
}

public enum ALLIANCE_JOIN_FLITER_TYPE
{
    VERIFY = 0,
    NO_VERIFY,
    ALL
}

public enum ALLIANCE_MEMBER_FLITER_TYPE
{
    POSITION = 0,
    LOYALTY,
    FORCE
}

public enum ALLIANCE_POSITION
{
    NONE = 0,
    MEMBER = 1,
    OFFICER = 2,
    VICE_MINISTER = 3,
    MINISTER = 4,
    VICE_CHANCELOR = 5,
    CHANCELLOR = 6
}

public enum ALLIANCE_RELATION
{
    NOMAL,                              // 普通
    HOSTILITY,                          // 敌对
    APPLY_FRIENDLY,                     // 待定申请
    FRIENDLY,                           // 友好

    // names other windows use for the relations above
    NONE = NOMAL,
    /// <summary>
    /// The aliases take their targets' numbers: ALLIANCE_HOSTILE is 1, ALLIANCE_FRENEDLY 3 and
    /// ALLIANCE_ALLIED 2, the same value as APPLY_FRIENDLY.
    /// </summary>
    ALLIANCE_HOSTILE = HOSTILITY,
    ALLIANCE_FRENEDLY = FRIENDLY,
    ALLIANCE_ALLIED = APPLY_FRIENDLY,
}

public enum ALLIANCE_THEME_EVENT_DETAIL_PAGE
{
    EVENT_STATUS,
    GOALS_STATUS,
    RANK_STATUS,    
    CONTRIBUTION_STATUS,
    KVK_EVENT_STATUS,
    KVK_KINGDOM_STATUS,
    KVK_CONTRIBUTION_STATUS
}

public enum ALTAR_HISTORY_STATUS
{
    EXECUTE_STATUS,     //献祭阵营
    BE_EXECUTE_STATUS   //被献祭阵营
}

public enum ALTAR_PAGE_STATUS
{
    ALTAR_PAGE,                             //献祭界面
    EXECUTE_HISTORY_PAGE,                   //献祭历史界面
}

public enum AL_THRONE_STATUS {
    NONE = 0,
    FIGHTING = 1,
    OCCUPY = 2,
}

public enum ANIM_PREFAB_TYPE
{
    BIRD,
    CLOUD
}

public enum AREA_TYPE
{
    OUTSIDE_CITY,       // 野外
    INSIDE_CITY,        // 城内
    BOTH,               // 都可用
    SPECIAL,            // 特殊
    DRAGON              // 龙                          
}

public enum ARROW_DIRECTION
{
    DEFAULT = 0,
    /// <summary>
    /// RIGHT is set back to 0 so that it shares DEFAULT's value. Left implicit, it would be 1, and
    /// DOWN, LEFT and UP would each shift up by one.
    /// </summary>
    RIGHT = 0,  // 箭头指向右边
    DOWN,       // 箭头指向下方
    LEFT,       // 箭头指向左边
    UP          // 箭头指向上方
};

public enum ASSET_DOWNLOAD_STATUS
{
    TO_DOWNLOAD,
    DOWNLOADING,
    DOWNLOAD_SUC,
    DOWNLOAD_FAILED
}

/// <summary>
/// NONE is last at 4, so an unset AssetType reads as ASSETBUNDLE (0), not NONE.
/// </summary>
public enum AssetType
{
    ASSETBUNDLE,
    TEXTURE,
    TEXT,
    BYTES,
    NONE,
}

internal enum BACKSTAGE_SELECT_TYPE
{
    dev,
    test,
    /// <summary>
    /// num is 2, the number of members listed before it.
    /// </summary>
    num,
}
