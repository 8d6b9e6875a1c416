/*
 * Shared data definitions for the game client: enums that give names to fixed integer codes, plain
 * structs that carry parsed data between screens, a parsing interface and a family of callback
 * delegates. None of these types has any logic of its own. Every enum member has a fixed number,
 * and several enums give two or more names to one number, so code that switches on or compares
 * these values must treat the aliases as the same case. The structs are value types, so assigning
 * one copies its fields. Their List and Dictionary fields are still references, so two copies of a
 * struct share the same collection, and a default-constructed struct holds null collections and
 * zero numbers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member has an explicit number, but the numbering has gaps. Nothing is defined for 174, for
/// 221 to 241, for 243 to 245, or for 247 to 499. Casting one of those ints yields a value that no
/// member names, and Enum.IsDefined returns false for it.
/// </summary>
public enum BUFF_TYPE
{
    /// <summary>
    /// BEGIN shares 0 with ATTACK further down, so the first real buff number is 1.
    /// </summary>
    BEGIN = 0,

    GOLD_PRODUCTION_PERCENT = 1,
    FOOD_PRODUCTION_PERCENT = 2,
    WOOD_PRODUCTION_PERCENT = 3,
    STON_PRODUCTION_PERCENT = 4,
    ORE_PRODUCTION_PERCENT = 5,


    RESOURCE_CAPACITY = 6,
    RESOURCE_PROTECTION = 7,
    BUILDING_SPEED_UP_PERCENT = 8,
    RESEARCH_SPEED_UP_PERCENT = 9,
    SIEGE_ATTACK = 10,
    SIEGE_LIFE = 11,
    SOWAR_ATTACK = 12,
    SOWAR_LIFE = 13,
    INFANTRY_ATTACK = 14,
    INFANTRY_LIFE = 15,
    REMOTE_ATTACK = 16,
    REMOTE_LIFE = 17,

    /// <summary>
    /// The sixteen promote members run consecutively, so PROMOTE_TROOP_TYPE_n equals 17 + n. For
    /// example, PROMOTE_TROOP_TYPE_5 is 17 + 5 = 22.
    /// </summary>
    PROMOTE_TROOP_TYPE_1 = 18,
    PROMOTE_TROOP_TYPE_2 = 19,
    PROMOTE_TROOP_TYPE_3 = 20,
    PROMOTE_TROOP_TYPE_4 = 21,
    PROMOTE_TROOP_TYPE_5 = 22,
    PROMOTE_TROOP_TYPE_6 = 23,
    PROMOTE_TROOP_TYPE_7 = 24,
    PROMOTE_TROOP_TYPE_8 = 25,
    PROMOTE_TROOP_TYPE_9 = 26,
    PROMOTE_TROOP_TYPE_10 = 27,
    PROMOTE_TROOP_TYPE_11 = 28,
    PROMOTE_TROOP_TYPE_12 = 29,
    PROMOTE_TROOP_TYPE_13 = 30,
    PROMOTE_TROOP_TYPE_14 = 31,
    PROMOTE_TROOP_TYPE_15 = 32,
    PROMOTE_TROOP_TYPE_16 = 33,

    TROOP_LOAD = 34,
    MARCH_SPEED = 35,

    /// <summary>
    /// The ALL_ members are separate numbers from the single-resource and single-troop members
    /// above, so a buff of one kind is never reported under the other's number.
    /// </summary>
    ALL_RESOURCE_PRODUCTION_PERCENT = 36,
    ALL_RESOURCE_CAPACITY = 37,
    ALL_RESOURCE_PROTECTION_PERCENT = 38,

    ALL_TROOP_TRAIN_SPEED = 39,
    ALL_TROOP_TRAIN_COST = 40,
    ALL_TROOP_ATTACK = 41,
    ALL_TROOP_LIFE = 42,
    ALL_TROOP_UPKEEP = 43,

    QUEUE_NUM = 44,
    PEACE_TIME = 45,

    COLLECT_SPEED = 46,

    VIP_ACTIVATE = 47,

    TROOP_SIZE = 48,

    FOOD_COLLECT_SPEED = 49,
    WOOD_CLLECT_SPEED = 50,
    STONE_COLLECT_SPEED = 51,
    ORE_COLLECT_SPEED = 52,
    GOLD_COLLECT_SPEED = 53,

    BUILD_WALL_SPEED = 54,
    WALL_ATTACK = 55,
    WALL_DEFENSE = 56,
    WALL_LIFE = 57,

    SIEGE_DEFENSE = 58,
    SOWAR_DEFENSE = 59,
    REMOTE_DEFENSE = 60,
    INFANTRY_DEFENSE = 61,

    ALL_TROOP_DEFENSE = 62,

    ASSIGN_QUEUE_NUM = 63,
    EACH_TROOP_SIZE = 64,
    REINFORCE_QUEUE_NUM = 65,
    REINFORCE_SPEED_UP_PERCENT = 66,


    FOOD_PROTECTION = 67,
    WOOD_PROTECTION = 68,
    STONE_PROTECTION = 69,
    ORE_PROTECTION = 70,

    POPULATION_CAPICATY = 71,
    HOSPITAL_CAPICATY = 72,
    GOLD_CAPICATY = 73,
    FOOD_CAPICATY = 74,
    WOOD_CAPICATY = 75,
    STONE_CAPICATY = 76,
    ORE_CAPICATY = 77,

    REDUCE_ALTER_RESOURCE = 78,
    REDUCE_ALTER_GEM = 79,//reduce_alter_goldcoin
    KNIGHT_NUM = 80,

    OUT_CITY_BLOCK = 81,
    IN_CITY_BLOCK = 82,
    REDUCE_TRANSPORT_RATE = 83,
    ADD_FORCE = 84,
    WALL_CAPICATY = 85,

    GOLD_PRODUCTION = 86,
    FOOD_PRODUCTION = 87,
    WOOD_PRODUCTION = 88,
    STRON_PRODUCTION = 89,
    ORE_PRODUCTION = 90,
    FREE_INSTANT_FINISH_TIME = 91,
    ALLIANCE_HELP_NUM = 92,
    DAILY_QUEST_NUM = 93,
    ALLIANCE_NUM = 94,
    VIP_QUEST_NUM = 95,
    AUTO_FINISH_DAILY = 96,
    AUTO_FINISH_ALLIANCE = 97,

    UPGRADE_EQUIP_SPEED = 98,

    GOLD_PROTECTION = 99,

    ASSIGN_TROOP_TOTAL_SIZE = 100,
    CAN_REFINFORCE_TROOP_TOTAL_SIZE = 101,
    TROOP_TRAINING_QUEUE_NUM = 102,
    TROOP_HEALING_QUEUE_NUM = 103,
    FORT_TRAINING_QUEUE_NUM = 104,
    TRANSPORT_LIMIT = 105,
    SECOND_BUILD = 106,
    FORT_HOSPITAL_CAPICATY = 107,
    DEFNESE_TROOP_SIZE = 108,
    UNLOCK_BLOCK_LIMIT = 109,
    MARCH_QUEUE_SIZE = 110,

    INFANTRY_TRAIN_SPEED = 111,
    REMOTE_TRAIN_SPEED = 112,
    SOWAR_TRAIN_SPEED = 113,
    SIEGE_TRAIN_SPEED = 114,
    INFANTRY_POPULATION = 115,
    REMOTE_POPULATION = 116,
    SOWAR_POPULATION = 117,
    SIEGE_POPULATION = 118,
    OBSTACLE_LEVEL = 119,

    HERO_ATTACK = 120,
    HERO_CRIT = 121,
    MONSTER_DEFENSE_DOWN = 122,
    HERO_MARCH_TIME = 123,
    HERO_COLLECT = 124,
    HERO_COMBO = 125,
    HERO_STAMINA_RECOVER = 126,
    HERO_STAMINA_USE = 127,
    DRAGON_STAMINA_LIMIT = 128,
    JAIL_LIMIT = 129,
    RALLY_WAR_SIZE = 130,
    EXECUTE_TIME = 131,

    /// <summary>
    /// These come in blocks of three per troop kind, in the order train, heal, march, starting at
    /// 132 for infantry, 135 for remote, 138 for sowar and 141 for siege. For example,
    /// SOWAR_HEAL_SPEED_ONLY is 132 + 2 * 3 + 1 = 139.
    /// </summary>
    INFANTRY_TRAIN_SPEED_ONLY = 132,
    INFANTRY_HEAL_SPEED_ONLY = 133,
    INFANTRY_MARCH_SPEED_ONLY = 134,
    REMOTE_TRAIN_SPEED_ONLY = 135,
    REMOTE_HEAL_SPEED_ONLY = 136,
    REMOTE_MARCH_SPEED_ONLY = 137,
    SOWAR_TRAIN_SPEED_ONLY = 138,
    SOWAR_HEAL_SPEED_ONLY = 139,
    SOWAR_MARCH_SPEED_ONLY = 140,
    SIEGE_TRAIN_SPEED_ONLY = 141,
    SIEGE_HEAL_SPEED_ONLY = 142,
    SIEGE_MARCH_SPEED_ONLY = 143,

    /// <summary>
    /// These are three per troop kind, in the order attack, defense, life, from 144 to 152. The
    /// block covers infantry, remote and sowar and has no siege entries.
    /// </summary>
    SRATEGIC_INFANTRY_ATTACK = 144,
    SRATEGIC_INFANTRY_DEFENSE = 145,
    SRATEGIC_INFANTRY_LIFE = 146,
    SRATEGIC_REMOTE_ATTACK = 147,
    SRATEGIC_REMOTE_DEFENSE = 148,
    SRATEGIC_REMOTE_LIFE = 149,
    SRATEGIC_SOWAR_ATTACK = 150,
    SRATEGIC_SOWAR_DEFENSE = 151,
    SRATEGIC_SOWAR_LIFE = 152,

    FORT_HEAL_SPEED = 153,

    HERO_LEAD_TROOP_ATTACK = 154,
    HERO_LEAD_TROOP_DEFENSE = 155,
    HERO_LEAD_TROOP_LIFE = 156,

    EQUIPMENT_CRAFT_SPEED = 157,
    EQUIPMENT_CRAFT_COST = 158,

    CORE_GATHERING_RATE = 159,
    PARTS_GATHERING_RATE = 160,
    MATERIAL_GATHERING_RATE = 161,
    CRYSTAL_GATHERING_RATE = 162,

    CORE_EQUIPMENT_DURATION = 163,
    CORE_EQUIPMENT_LUCK = 164,

    RALLY_WAR_SPEED = 165,
    RALLY_WAR_INFANTRY_SPEED = 166,
    RALLY_WAR_REMOTE_SPEED = 167,
    RALLY_WAR_SOWAR_SPEED = 168,
    RALLY_WAR_SIEGE_SPEED = 169,

    FORT_QUEUE_NUM = 170,

    THRONE_BUFF = 171,
    PROVINCE_BUFF = 172,

    CITY_OTHER_BLOCK = 173,

    /// <summary>
    /// The number skips from 173 to 175, leaving 174 without a name.
    /// </summary>
    TRADE_QUEUE_NUM_MEANWHILE = 175,

    MARKET_REQUEST_RESOURCE = 176,

    REINFORCE_ATTACK = 177,
    REINFORCE_DEFENSE = 178,
    REINFORCE_LIFE = 179,

    RALLY_ATTACK = 180,
    RALLY_DEFENSE = 181,
    RALLY_LIFE = 182,

    ALL_TROOP_ONLY_TRAIN_SPEED = 183,
    ALL_TROOP_ONLY_HEAL_SPEED = 184,

    TRANSPORT_SPEED = 185,

    TRANSPORT_QUEUE_NUM = 186,

    TRAIN_TROOP_NUM = 187,

    MARCH_DISTANCE = 188,

    INFANTRY_TRAIN_COST = 189,
    ARCHER_TRAIN_COST = 190,
    CAVALRY_TRAIN_COST = 191,
    SIEGE_TRAIN_COST = 192,

    FORT_TRAIN_COST = 193,

    EXCUTE_WAIT_TIME = 194,

    DRAGON_LEVEL_LIMIT = 195,

    DRAGON_ATTACK_EXP_ADD = 196,

    BUILD_BASIC_TIME_REDUCE = 197,
    RESEARCH_BASIC_TIME_REDUCE = 198,

    BE_REINFORCED_NUM = 199,

    DRAGON_BUILDING_BLOCK = 200,

    KIGHT_BASE_BONUS = 201,

    ACTIVE_THRD_JEWELRY = 202,
    INCREACE_DRAGON_SKILL_POINT = 203,
    INCREACE_LORD_SKILL_POINT = 204,

    INCREACE_MONSTER_SKILL_POINT = 205,
    LORD_EXP_ADD = 206,
    ANTI_SCOUT = 207,
    OPEN_CRYSTAL_MULTI = 208,
    OPEN_MATERAIL_MULTI = 209,
    DESERT_MARCH_SPEED = 210,
    DESERT_COLLECT_SPEED = 211,

    /// <summary>
    /// These two jump past the block from 212 to 220 declared below, leaving 243 to 245 unnamed.
    /// </summary>
    GATHERING_MARCH_SPEED = 242,
    KVK_MOVE_END_TIME = 246,

    // names other windows use for the buffs above
    kDragonMaxLevelChange = DRAGON_LEVEL_LIMIT,
    /// <summary>
    /// Each alias takes the number of the buff it names. A switch therefore cannot carry case
    /// labels for both the alias and the original, because C# rejects duplicate case values, and
    /// ToString on such a value may return either name.
    /// </summary>
    HOSPTAL_CAP = HOSPITAL_CAPICATY,
    HEAL_SPEED_0 = ALL_TROOP_ONLY_HEAL_SPEED,
    RESOURCE_CAP = RESOURCE_CAPACITY,
    GOLD_INCOME_ADD = GOLD_PRODUCTION,
    GOLD_OUTPUT_GLOBAL = GOLD_PRODUCTION_PERCENT,
    INDUSTRY_OUTPUT_GLOBAL = ALL_RESOURCE_PRODUCTION_PERCENT,
    HOTEL_TROOP_SPEED = REINFORCE_SPEED_UP_PERCENT,
    CATEGORY_A_TROOPS_COST_RESOURCE = INFANTRY_TRAIN_COST,
    CATEGORY_B_TROOPS_COST_RESOURCE = ARCHER_TRAIN_COST,
    CATEGORY_C_TROOPS_COST_RESOURCE = CAVALRY_TRAIN_COST,
    CATEGORY_D_TROOPS_COST_RESOURCE = SIEGE_TRAIN_COST,

    /// <summary>
    /// These members are declared after the aliases, but their explicit numbers, 212 to 220, follow
    /// 211 directly, so declaration order has no effect on their values.
    /// </summary>
    RECRUITIN_TROOP_ATTACK = 212,
    RECRUITIN_SPEED_POP = 213,
    HERO_GROUP_SPEED = 214,
    IMPERIAL_GUARD_TROOPT_TRAIN = 215,
    TROOPS_COST_REDUCE_TROOPS = 216,
    KING_GUARD_FORCE = 217,
    TROOP_HEAL_SPEED_0 = 218,
    TROOP_HEAL_SPEED_1 = 219,
    // a basic factor: the share of energy under which the dragon is weak
    kHeroWeak = 220,

    // the buff display categories of the player's profile, first and last
    ATTACK = 0,
    /// <summary>
    /// ATTACK is 0, the same as BEGIN. HEAL_MAX is 8, the same as BUILDING_SPEED_UP_PERCENT. A
    /// value of 8 cannot tell by itself which of the two names is meant.
    /// </summary>
    HEAL_MAX = 8,

    /// <summary>
    /// END sits far above the highest named buff, 246, so a loop counting from BEGIN to END passes
    /// many numbers that no member names.
    /// </summary>
    END = 500,

}

/// <summary>
/// 建筑物功能类型
/// </summary>
public enum BUILDING_FUNCTION_TYPE
{
    /// <summary>
    /// Numbers 0 to 27 are contiguous. The members after GEMS_MINE jump to 101 through 105, and
    /// MYSTERY_SHOP jumps to 201.
    /// </summary>
    CASTLE = 0,
    FORT = 1,
    RESEARCH = 2,
    KNIGHT_HALL = 3,
    CONSULATE = 4,
    WAREHOUSE = 5,
    RALLY_FIELD = 6,
    WATCH_TOWER = 7,
    BLACKSMITH = 8,
    JAIL = 9,
    MARKETPLACE = 10,
    ALTAR = 11,
    HOUSE = 12,
    MILITARY_CAMP = 13,
    HOSPITAL = 14,
    FARM = 15,
    LUMBERMILL = 16,
    QUARRY = 17,
    MINE = 18,
    CAMP_INF = 19,
    CAMP_ARC = 20,
    CAMP_CAV = 21,
    CAMP_SIE = 22,
    HOTEL = 23,
    HELP = 24,
    DRAGON_FENCE = 25,
    DRAGON_TRIAL = 26,
    GEMS_MINE = 27,
    STONE = 101,
    TREE_ROOT = 102,
    TREE = 103,
    STONE_GROUP = 104,
    GROVE = 105,
    MYSTERY_SHOP = 201,

    // names other windows use for the functions above
    TYPE_CASTLE = CASTLE,
    /// <summary>
    /// Several aliases can name one function. CASTLE, for example, is also TYPE_CASTLE and
    /// BFT_CITY, and all three are 0.
    /// </summary>
    BFT_CITY = CASTLE,
    TYPE_DEFENSE_WALL = FORT,
    TYPE_TALENT = RESEARCH,
    BFT_ACADEMY = RESEARCH,
    BFT_EMBASSY = CONSULATE,
    BFT_TRAINING_GROUNDS = RALLY_FIELD,
    TYPE_TOWER = WATCH_TOWER,
    FORGE = BLACKSMITH,
    TYPE_CITYHALL = ALTAR,
    BFT_BARRACK = MILITARY_CAMP,
    TYPE_HOSPITAL = HOSPITAL,
    TYPE_BARRACK = CAMP_INF,
    TYPE_WORKSHOP = CAMP_ARC,
    TYPE_STABLE = CAMP_CAV,
    TYPE_MAGIC_TOWER = CAMP_SIE,
    TYPE_DRAGONHOUSE = DRAGON_FENCE,
    TYPE_DRAGON_TRIAL = DRAGON_TRIAL,
    TYPE_GEM_MINE = GEMS_MINE,
}

/// <summary>
/// 建筑物ID
/// </summary>
public enum BUILDING_ID
{
    /// <summary>
    /// These ids are numbered separately from BUILDING_FUNCTION_TYPE even where names match. JAIL
    /// is 9 as a function but 59 as an id, and CAMP_ARC is 20 as a function but 25 as an id, so
    /// casting a number from one enum to the other selects a different building.
    /// </summary>
    CASTLE_STONE = 0,
    CASTLE_IRON = 3,
    HOUSE_STONE = 4,
    HOUSE_IRON = 7,
    WAREHOUSE_IRON = 10,
    FARM_STONE = 11,
    FARM_IRON = 14,
    LUMBERMILL_IRON = 17,
    QUARRY_IRON = 19,
    MINE_IRON = 20,
    CAMP_INF_IRON = 23,
    CAMP_ARC = 25,
    CAMP_CAV = 26,
    CAMP_SIE = 27,
    MARKET_IRON = 29,
    RALLY_FIELD_IRON = 31,
    KNIGHT_HALL_IRON = 33,
    CONSULATE_IRON = 35,
    DEFENSE_IRON = 38,
    WATCH_TOWER = 39,
    HOTEL = 40,
    BLACKSMITH = 41,
    ALTAR = 42,
    HOSPITAL = 43,
    RESEARCH = 44,
    HELP = 45,
    STONE_ONE = 46,
    STONE_TWO = 47,
    TREE_ROOT_ONE = 48,
    TREE_ROOT_TWO = 49,
    TREE_ONE = 50,
    TREE_TWO = 51,
    TREE_THREE = 52,
    STONE_GROUP_ONE = 53,
    STONE_GROUP_TWO = 54,
    STONE_GROUP_THREE = 55,
    GROVE_ONE = 56,
    GROVE_TWO = 57,
    GROVE_THREE = 58,
    JAIL = 59,
    MYSTERY_SHOP = 60,
    DRAGON_FENCE = 62,
    DRAGON_TRIAL = 63,
    GEMS_MINE = 64,
}

/// <summary>
/// 选中槽类型
/// </summary>
public enum BUILDING_SIZE_TYPE
{
    /// <summary>
    /// ALL is 0, which is also the value of default(BUILDING_SIZE_TYPE), so an unset size reads as
    /// ALL.
    /// </summary>
    ALL = 0, // 所有
    SMALL = 1, // 小
    MEDIUM = 2, // 中
    LARGE = 3, // 大
    HUGE = 4, // 超大
}

public enum BUILDING_TYPE
{
    /// <summary>
    /// The function-type members below reuse these numbers. CASTLE takes 0, the same as BUILDING,
    /// and CITY_WALL takes FORT's 1, the same as OBSTACLE, so a value of 0 or 1 reads as either
    /// name.
    /// </summary>
    BUILDING = 0,
    OBSTACLE = 1,
    DECORATION = 2,

    // function types (BUILDING_FUNCTION_TYPE numbers) some windows look buildings up by
    CASTLE = BUILDING_FUNCTION_TYPE.CASTLE,
    CITY_WALL = BUILDING_FUNCTION_TYPE.FORT,
    WAREHOUSE = BUILDING_FUNCTION_TYPE.WAREHOUSE,
    BT_HOUSE = BUILDING_FUNCTION_TYPE.HOUSE,
}

/// <summary>
/// 客户端按钮类型，由界面及在界面中的其他点击区域组成
/// </summary>
public enum BUTTON_TYPE
{
    NONE = 0,
    /// <summary>
    /// SHOP, declared at the end of this enum, is also 1, so SHOP and SHOP_MISC_USE are the same
    /// value.
    /// </summary>
    SHOP_MISC_USE = 1,
    SHOP_MISC_BUY = 2,
    SHOP_CHEST_USE = 3,
    SHOP_CHEST_BUY = 4,
    SHOP_SPDUP_USE = 5,
    SHOP_SPDUP_BUY = 6,
    SHOP_COMBAT_USE = 7,
    SHOP_COMBAT_BUY = 8,
    SHOP_RESOURCE_BUY = 9,
    SHOP_RESOURCE_USE = 10,
    COLLECT_MYSTERY_GIFT = 11,
    SPEED_UP = 12,
    VIP_ACTIVE = 13,
    VIP_ADD_POINT = 14,
    PLAYER_ADD_EXP = 15,
    OPEN_ITEM = 16,
    DRAGON_ADD_EXP = 17,
    KNIGHT_EXP = 18,
    ALLIANCE_GIFT = 19,
    ALLIANCE_STORE_COMBAT = 20,
    ALLIANCE_STORE_RESOURCE = 21,
    ALLIANCE_STORE_SPEEDUP = 22,
    ALLIANCE_STORE_MISC = 23,
    BUFF_DETAIL = 24,
    RESOURCE_FOOD = 25,
    RESOURCE_WOOD = 26,
    RESOURCE_STONE = 27,
    RESOURCE_IRON = 28,
    RESOURCE_GOLD = 29,
    HERO_ADD_ENERGY = 30,
    DRAGON_SHARD_BUY = 31,
    LEVEL_UP_ITEM = 32,
    QUEST_BEGIN = 33,
    QUEST_DAILY = 34,
    QUEST_ALLIANCE = 35,
    QUEST_VIP = 36,
    OPEN_ITEM_MULTI = 37,
    MAIN_HELP = 38,
    MAIN_FREE = 39,
    MAIN_CONFIRM = 40,
    /// <summary>
    /// Apart from the SHOP alias that follows, members run from 0 to 41 without gaps.
    /// </summary>
    MAIL_DETAIL_COLLECT = 41,
    // the shop window: its menu button in MainMetro ("btn_type", read as menuItem.MENU_TYPE.ITEMS)
    SHOP = 1,
}

//每个业务接口解析返回数据的接口,是客户端同服务器数据交互的包装。
public interface BaseData
{
    /// <summary>
    /// Each implementation reads its own fields out of the given JSON object and reports success or
    /// failure through the returned bool rather than by throwing.
    /// </summary>
    bool TryParse(JSONObject json);
}

//玩家信息中的基础信息
public struct BaseDetail
{
    public int m_id;
    public BaseBasic m_base;
    public int m_protect_status;
}

public struct BaseGuideStep
{
    /// <summary>
    /// This constant marks a step that has no action type. A default-constructed BaseGuideStep has
    /// m_action_type 0, not -1, so a step counts as having no action only when the field is
    /// explicitly set to this constant.
    /// </summary>
    public const int INVAILD_ACTION_TYPE = -1;
    public int m_action_type;//引导类型 -1为无
    public int m_scene_type;//场景类型
    public int m_base_id; //建筑物id
    public string m_target_click_obj;//	点击的按钮obj
    public string m_sub_target_click_obj;//	区分ios\android  点击的按钮obj
    public bool m_force_check;
    public string m_camera;//特写的摄像机名称
    public string m_scroll_camera_name;//滚动的摄像机名称
    public float m_scroll_camera_pos;//滚动的摄像机位置
    public bool m_black_layer;//是否需要半透明指示层
    public string m_label;//文本信息
    public string m_people_icon_name;//头像信息
    public int m_caption_status;
    public int m_click_button_type;  //客户端按钮类型
    public string m_param;//根据客户端按钮类型判断需要什么参数
    public string m_msg_recev_obj;
    public int m_arrow_direction;
    public int m_ipad_arrow_direction;
    public bool m_show_arrow;
    public int m_target_border;
    public float m_delay_time;
}

public struct BaseQuestGuide
{
    public int m_quest_guide_type; //引导类型
    public int m_target_id;//建筑类型 (升级造兵不区分兵种)
    public int m_level_up_type;//增长类型    0：增长  1：减少  2：达到目标值
    public int m_target_num;//数值
    public int m_target_level;//等级(使用在造兵引导上)
}

//基础区域信息，base 基础，building 设施
//代表解锁信息
public struct BasicSpaceInfo
{
    public int m_id;
    public int m_building_id;
    public int m_building_level;
}

public struct BigLuckyBagNeedData
{
    /// <summary>
    /// Both collections are null in a default instance. Copying the struct copies only the
    /// references, so every copy shares the same dictionary and list.
    /// </summary>
    public Dictionary<int, Reward> m_collected_dic;
    public List<Reward> m_all_reward_list;
    public int m_can_collect_times;
    public int m_cur_times;
    public bool m_end;
    public int m_cur_select;
    public int m_bag_num;
}

public struct BlackListBrief
{
    public int m_uid;
    public string m_player_name;
    public string m_player_icon_name;
    public long m_add_time;
}

public struct BlockParam
{
    /// <summary>
    /// m_start_item_idx and m_item_num together give the range of items in the block. For example,
    /// 4 and 3 cover items 4, 5 and 6.
    /// </summary>
    public int m_start_item_idx;//区块起始item的序号
    public int m_item_num;//区块item的个数
    public float m_interval;//两个item之间的间隔
    public float m_size;//区块相对item的长度的系数
    public ScrollBlockAllignment m_allignment;//区块的对齐方式
}

//收藏地图信息简要
public struct BookmarkBrief
{
    public long m_id;
    public string m_name;
    public int m_pos;
    public Coord m_coord;
    public int m_type;
    public long m_time;//收藏时间
    public bool m_editable;
    public string m_icon_name;
    public int m_sid;
}

public struct BountyBrief
{
    public int m_cur_star;  //当前星数
    public int m_total_star;//	累计总星数
    public List<int> m_star_list;//星数列表，用于状态表示
    public int m_cur_stage; //当前阶段
    public List<Reward> m_reward_list;
}

public struct BountyReward
{
    public int m_status;
    public Reward m_reward;
}

public struct BuffBasic
{
    public int m_buff_id;
    public string m_buff_name;
    public int m_buff_bound;
    public int m_buff_bound_type;
    public int m_display_order;
}

public struct BuffInfo
{
    public string m_buff_desc;
    public float m_buff_num;
}

public struct BuffInfoBrief
{
    public int m_id;
    public string m_name;
    public string m_desc;
    public string m_icon_name;
    public bool m_in_bonus;
    public long m_end_time;
    public long m_time_total;
    public int m_bonus;
    public int m_display_order;
    public int m_bound_type;
    /// <summary>
    /// This list is shared by reference between copies of the brief, so a change through one copy
    /// is seen through every other copy.
    /// </summary>
    public List<int> m_function_list;
    public string m_title_buff_desc;
    public int m_brief_type;
    public bool m_show_detail;
    public int m_title_sid;
}

public struct BuffReward
{
    public int m_id;
    public int m_type;
    public long m_val;
    public float m_display_val;
    public int m_category;
    public string m_name;
    public string m_icon_name;
    public int m_display_order;
    public bool m_is_display;
}

public struct BuffinfoDetail
{
    /// <summary>
    /// The brief is nested by value, so copying a BuffinfoDetail copies the brief's numbers and
    /// strings but still shares its m_function_list.
    /// </summary>
    public BuffInfoBrief m_brief;
    public List<Item> m_item_list;
    public List<BuffReward> m_buff_list;
    public bool m_is_show_alliance;//是否显示联盟科技
}

public struct BuildingAbout
{
    public int m_id;
    public int m_level;
    public int m_own;
    public string m_name;
    public bool m_without_level;
}

public struct BuildingAttribute
{
    public int m_id;
    public int m_display_order;
    public int m_can_multiple;
    public int m_can_deconstruct;
    public int m_area_type;
    public int m_function_type;
    public string m_icon_id;
    public int m_in_used;
    public int m_changed_to;
    public int m_size;
    public int m_type;
    public int m_age;
    public int m_top_level;
    public bool m_without_level;
    public List<int> m_under_type_list;
    public List<int> m_age_list;
} 

public struct BuildingBasic
{
    /// <summary>
    /// Because this is a struct, a field of an element read from a List&lt;BuildingBasic&gt; cannot
    /// be assigned in place; C# rejects it. The element must be copied, changed, and written back
    /// through the indexer.
    /// </summary>
    public int m_id;
    public int m_level;
    public int m_pos;
    public int m_top_level;
    public string m_name;
    public string m_icon_name;
    public string m_extra_str;
}

public struct BuildingBrief
{
    public int m_id;
    public string m_name;
    public string m_short_desc;
    public bool m_can_build;
    public bool m_recommend;
    public string m_icon_name;
    public int m_display_order;
    public int m_area_type;
    public int m_own;
    public int m_undecorated;
    public int m_size_type;
    public long m_get_time;
}

public struct BuildingDetail
{
    public int m_id;
    public string m_name;
    public string m_desc;
    public string m_short_desc;
    public int m_level;
    public int m_next_level;
    public int m_top_level;
    public long m_end_time;

    public int m_basic_build_time;
    public int m_build_time;
    public int m_remove_time;
    public int m_building_gem_cost;
    /// <summary>
    /// These lists are null until they are assigned, so any code that reads them from a default
    /// BuildingDetail must check for null first.
    /// </summary>
    public List<Requirement> m_requirement;
    public int m_build_status;
    public bool m_can_remove;
    public string m_icon_name;
    public long m_action_id;
    public int m_pos_id;
    public List<Reward> m_reward_list;
    public List<BuffReward> m_buff_list;
    public List<BuffReward> m_top_buff_list;
    public int m_area_type;
    public int m_type;
    public int m_function_type;
    public int m_unblock_num;
    public int m_unblock_limit;
} 

public enum CAPTIONSTATUS
{
    CLOSE = 0,
    SHOWARROWSTYLE = 1,
    SHOWOKSTYLE = 2,
}

public enum CHAT_BROCAST_TYPE
{
    /// <summary>
    /// BEGIN and AL_MEMBER_JOIN are both 0. END has no explicit number, so it takes the next value
    /// after SHARE_REPORT, which is 5.
    /// </summary>
    BEGIN = 0,

    AL_MEMBER_JOIN = 0,
    AL_MEMBER_LEAVE = 1,
    AL_MEMBER_KICK = 2,
    MSG_KILL_DRAGON = 3,
    SHARE_REPORT = 4,

    END,
}

/// <summary>
/// 聊天频道ID
/// </summary>
public enum CHAT_CATEGORY
{
    WORLD = 0,
    ALLIANCE = 1,
}

//弹出形式
enum CHAT_POP_TYPE
{
    /// <summary>
    /// No access modifier is given, so this enum is internal to its assembly. OTHER_TYPE takes the
    /// implicit value 1.
    /// </summary>
    SELF_ALLIANCE_TYPE = 0,  //玩家自己以及联盟弹出菜单
    OTHER_TYPE,//其他玩家弹出菜单
}

/// <summary>
/// 宝箱道具分类
/// </summary>
public enum CHEST_TYPE
{
    /// <summary>
    /// Numbering starts at 1, so default(CHEST_TYPE), which is 0, matches no member.
    /// </summary>
    ITEM = 1,
    MATERAIL = 2, 
    CRYSTAL = 3,
    EQUIPMENT = 4,
    SOUL = 5,
    PARTS = 6,
    MONSTER_MATTER = 7,
    LORD_IMAGE = 8,
    DECORATION = 9,
    GIFT = 10,
}

enum CITY_STATUS
{
    /// <summary>
    /// Declared without a modifier, this enum is internal. Each non-zero status from AVOID_WAR to
    /// FIRST_ALLIANCE_REWARD is a distinct power of two, so several can be held together in one int
    /// and tested bit by bit. For example, 5 carries both AVOID_WAR and NEW_PROTECTION.
    /// </summary>
    NORMAL = 0,

    AVOID_WAR = 1,
    AVOID_SCOUT = 2,
    NEW_PROTECTION = 4,
    NEW_PROTECTION_CANCEL = 8,
    FIRST_ALLIANCE_REWARD = 16,


    END = 17,
}

/// <summary>
/// 通知中心触发来源
/// </summary>
public enum CLICK_TYPE
{
    BUTTON = 0, //按钮
    BUTTONINLIST = 1,//列表中的按钮
    BUILDPLACE = 2,//建造位点击
}

/// <summary>
/// 客户端地图类型,根据生效的条件进行解析并返回
/// </summary>
public enum CLIENT_MAP_TYPE
{
    WORLD_MAP = 0,
    SERVER_MAP = 1,
}

public enum COLLECT_EFFECT_TYPE
{
    /// <summary>
    /// HERO_EXP is 0, so an unset CollectEffectBrief-style int or default(COLLECT_EFFECT_TYPE)
    /// reads as HERO_EXP, not as NONE.
    /// </summary>
    HERO_EXP = 0,
    FORCE = 1,
    GEMS = 2,

    ITEM = 3,

    RESOURCE_FOOD = 4,
    RESOURCE_WOOD = 5,
    RESOURCE_STONE = 6,
    RESOURCE_IRON = 7,
    RESOURCE_GOLD = 8,

    SCROLL = 9,
    OTHER = 10,
    CRYSTAL = 11,
    LUCKY_BAG = 12,

    Err = 13,

    // names other effects use for the types above
    QUICK_EXP = HERO_EXP,
    ITEMS = ITEM,
    COIN = RESOURCE_GOLD,
    GENERIC_REWARD = OTHER,

    /// <summary>
    /// NONE is -1 and is declared after the aliases. EXPLODE_LIGHT through DRAGON_SEED continue
    /// past Err's 13, so Err is not the highest value.
    /// </summary>
    NONE = -1,
    EXPLODE_LIGHT = 14,
    REPORT = 15,
    DRAGON_SEED = 16,
}

public enum COLLECT_STATUS
{
    NOT_COLLECT = 0,
    COLLECTED_MINE = 1,
    COLLECTED_OTHERS = 2,
}

public enum CONSULATE_PAGE
{
    /// <summary>
    /// INVALID_PAGE is -1, so a page number of 0 or more names a real page.
    /// </summary>
    INVALID_PAGE = -1,
    CONSULATE_PAGE = 0, //使馆页
    REINFORCE_PAGE = 1, //驻扎中
    ENCAMPED_TROOPS_DETAILS_PAGE = 2, //驻扎中部队详情
}

public enum CONTENT_TYPE
{
    /// <summary>
    /// INVALID is -1. ALLIANCE and PERSONAL are 0 and 1, so default(CONTENT_TYPE) is ALLIANCE, not
    /// INVALID.
    /// </summary>
    INVALID = -1,
    ALLIANCE = 0,
    PERSONAL = 1
}

/// <summary>
/// 回调方法
/// </summary>
public delegate void Callback();
/// <summary>
/// In both Callback2 forms the first type parameter is the return type. Callback2&lt;K, T&gt; takes
/// a T and returns a K, which is the reverse of the Func&lt;T, TResult&gt; order.
/// </summary>
public delegate K Callback2<K>();
public delegate K Callback2<K, T>(T arg1);
/// <summary>
/// The Callback names are overloaded by the number of type parameters, from none up to three
/// arguments, and all of them return nothing.
/// </summary>
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
/// <summary>
/// This returns a bool, unlike the void Callback delegates, so callers can make a decision based on
/// its answer.
/// </summary>
public delegate bool CanPopCallback();

public struct CastleListBrief
{
    //战斗指挥
    public long troops_num;
    public long fort_num;
    public int cur_defend_num;
    public int max_defend_num;
    //可用资源
    public ResourceListBrief resource_list_brief;
    //土地数量
    public int cur_can_unlock_space;
    public int max_can_unlock_space;
    public int cur_can_building_outside;
    public int max_can_building_outside;
    public int cur_can_building_inside;
    public int max_can_building_inside;
    public int cur_can_building_special;
    public int max_can_building_special;
}

/// <summary>
/// 宝箱基础数据结构
/// </summary>
public struct Chest
{
    public int m_id;
    public int m_type;
    public string m_name;
    public string m_desc;
    public int m_get_type; //获取方式
    public int m_price;
    public int m_sale_price;
    public bool m_is_sale;
    public int m_own;
    public bool m_can_buy;  //不能购买
    public string m_icon_name;
    /// <summary>
    /// This list, like m_open_item_list and m_advance_open_id, is null in a default Chest and
    /// shared between copies.
    /// </summary>
    public List<Reward> m_reward_list;
    public int m_function_type;
    public List<int> m_open_item_list;
    public int m_display_order;
    public List<int> m_advance_open_id;
}

/// <summary>
/// base_troop_attr 第几行 兵种属性数据 
/// </summary>
public struct CityWallAttribute
{
    public int m_category;  //兵种类型
    public int m_star_health;
    public int m_star_attack;
    public int m_star_denfense;
    public int m_star_speed;
    public int m_load;
    public int m_tier;  //兵种等级
    public bool m_can_train;
    public int m_force;
    public int m_upkeep;
    public string m_weak_vs;
    public string m_strong_vs;
    public string m_category_desc; //兵种类型描述
    public int m_display_order;
}

public struct CityWallBrief
{
    public int m_id;
    public string m_name;
    public string m_desc;

    public int m_own;
    public bool m_can_train;
    public int m_category;
    public int m_display_order;
    public string m_icon_name;
    public string m_category_icon_name;
    public int m_tier;
    public int m_ethnicity;
}

public struct CityWallDetail
{
    public int m_id;
    public string m_name;
    public string m_desc;

    public int m_own;
    public int m_time_cost;
    public int m_max_train_num;
    public int m_max_population_num;
    public int m_max_train_time;
    public List<Requirement> m_requirement;
    public CityWallAttribute m_attribute;
    public int m_requirement_status;
    public string m_icon_name;
}

public struct CityWallSpace
{
    /// <summary>
    /// The three counts are stored separately; nothing in this struct derives m_left from the other
    /// two, so whoever fills it keeps them consistent.
    /// </summary>
    public int m_max;
    public int m_used;
    public int m_left;
}

public struct CityWallTrain
{
    public int m_id;
    public string m_name;
    public int m_num;
    public long m_action_id;
    public string m_icon_name;
    public int action_btn_type;
}

public struct CollectEffectBrief
{
    public int collect_efffect_type;
    public Vector3 screen_pos_start;
    public Vector3 scale_start;
    public Reward reward;
    public string icon_name;
    public string m_prefab_name;
    public Vector3 screen_pos_end;
    public int m_collect_count;
    public Vector3 init_wrold_pos_end;
    public bool play_immediately;
    public Vector3 m_dragon_trial_pos;
    public bool m_end_pos_need_move;
}

public struct CollectEffectParam
{
    public Vector3 screen_pos_start;
    /// <summary>
    /// This struct has both a single start position and a list of start positions, and both are
    /// filled by whoever builds the parameter.
    /// </summary>
    public List<Vector3> screen_pos_start_list;
    public Vector3 scale_start;
    public Vector3 screen_pos_end;
    public List<Reward> reward_list;
    public List<BuffReward> buff_list;
    public bool play_immediately;
    public bool m_is_lucky_bag;
    public bool m_end_pos_need_move;
}

/// <summary>
/// GetConfig/WriteConfig 键值枚举
/// </summary>
public enum ConfigType
{
    /// <summary>
    /// These keys run from 0 to 28 without gaps, each naming one stored setting for GetConfig and
    /// WriteConfig.
    /// </summary>
    REMOTE_NOTIFICATION = 0,
    SOUND = 1,
    MUSIC = 2,
    LANGUAGE = 3,
    TRANSLATE = 4,
    URL_TYPE = 5,
    VERSION = 6,
    ACCOUNT = 7,
    IS_ACCOUNT_REPLACE = 8,
    MAIN_SCENE_BUBBLE = 9,
    USE_QUICK_LOGIN = 10,
    QUICK_LOGIN_KEY = 11,
    MAIN_SCENE_TASK = 12,
    MAIN_SCENE_RALLY_WAR = 13,
    MAIN_SCENE_ATTACK = 14,
    ATTACK_ANIMATION = 15,
    MAIN_SCENE_BROADCAST = 16,
    FORGE_SCROLL_NUM = 17,
    RALLY_WAR_ANIMATION = 18,
    MAX_MAP = 19,
    BIG_LUCKY_BAG = 20,
    DRAGON_TRIAL_ATTACK = 21,
    DRAGON_VIOLENT_TRIAL_ATTACK = 22,
    WORLD_CHAT_VIEW_TIME = 23,
    ALLIANCE_CHAT_VIEW_TIME = 24,
    LAST_UID = 25,
    MetaMD5 = 26,
    BLOG_LAST_READ_TIME_LIST = 27,
    KVK_EVNT_ANIM_OPEN = 28,
}

public enum ConnectionType
{
    Connection = 0,
    ModifyNode = 1,
}

public struct ConsulateSpace
{
    public int m_used;
    public int m_left;
    public int m_total;
}

public enum DATA_ERROR
{
    /// <summary>
    /// Every error code is negative, from -1 to -6, so any zero or positive number cannot be
    /// mistaken for one of these errors.
    /// </summary>
    PARAM_NULL = -1,
    PARSE_NULL = -2,
    HEADER_NULL = -3,
    NO_RET_CODE = -4,
    NO_RET_TIME = -5,
    NO_DATD = -6,
}

/// <summary>
/// 文本数据类型
/// </summary>
public enum DATA_TYPE
{
    WAR_DATA = 0,
    STRENGTH = 1,
    HERO_ATTRIBUTE = 2,
    RESOURCE = 3,
    OTHER = 4,
    RANK = 5,
}

public enum DIG_GEM_MINE_STATUS
{
    FREE = 0,
    DIGGING = 1,
    FINISH = 2,
}

/// <summary>
/// 附加伤害类型
/// </summary>
public enum DRAGON_ADDITIONAL_ATTACK_TYPE
{
    /// <summary>
    /// PREPARE is -1, below NORMAL, so ordering attack types by number puts the preparation state
    /// first.
    /// </summary>
    PREPARE = -1,
    NORMAL = 0,
    CRIT = 1,
    HEAVY = 2,
    RAID = 3,
    DOUBLE = 4,
    MASSIVE = 5,
    LETHAL = 6,
}

//龙装备详细界面类型
public enum DRAGON_EQUIP_TYPE
{
    SELF = 0,
    AL_MEMBER = 1,
    AL_REQUEST = 2,
    OTHER = 3,
}

public enum DRAGON_FIGHT_STATUS
{
    /// <summary>
    /// Only NORMAL has an explicit number. The rest take implicit values in order, so HIT is 1 and
    /// ELITE_APPEAR is 5.
    /// </summary>
    NORMAL = 0,
    HIT,
    HIT_BACK,
    HIT_FINISH,
    DEAD,
    ELITE_APPEAR,
}

public enum DRAGON_SKILL_TYPE
{
    NORMAL = 0,
    MONSTER = 1,
}

/// <summary>
/// 龙的状态
/// 0 正常 1 行军中 2 死亡 3 被护送中 4 例如杀戮任务中等待他人 5 例如永恒之痕的祝福中等待释放的状态
/// </summary>
public enum DRAGON_STATUS
{
    NORMAL = 0,
    MARCHING = 1,
    DEAD = 2,
    BEING_ESCORT = 3,
    WAIT_KILL = 4,
    WAIT_RELEASE = 5,

    // names other windows use for the statuses above
    STATUS_NORMAL = NORMAL,
    /// <summary>
    /// These aliases collapse onto two values: CAPTURED and DS_OWN are both 3, and DROWN and
    /// DS_SLAUGHTER are both 4. A switch can therefore hold only one of each group.
    /// </summary>
    CAPTURED = BEING_ESCORT,
    DS_OWN = BEING_ESCORT,
    DROWN = WAIT_KILL,
    DS_SLAUGHTER = WAIT_KILL,
    WAITING_FOR_WATER = WAIT_RELEASE,

    // the dragon trial's monster in rage mode
    STATUS_VIOLENT = 6,
    // in the jail, before it can be executed
    DS_JAIL = 7,
    // the dragon scene's camera: the dragon shown to design or to buy
    DESIGN = 8,
    /// <summary>
    /// DESIGN and BUY continue the numbering after DS_JAIL's 7, so they share this enum and its
    /// number space with the dragon's statuses.
    /// </summary>
    BUY = 9,
}

public struct DecorationSeriesBrief
{
    public int m_id;
    /// <summary>
    /// The decoration list is shared between copies of the brief and is null in a default instance.
    /// </summary>
    public List<int> m_decoration_list;
    public int m_displayorder;
    public long m_new_end_time;
    public string m_icon_name;
    public string m_desc;
    public string m_name;
    public string m_short_desc;
}

public struct DisplayRely
{
    public int m_type;
    public int m_id;
    public int m_min_num;
    public int m_max_num;
}

public struct DownloadedAssetInfo
{
    public AssetInfo m_asset_info;
    public bool m_is_local;
}

/// <summary>
/// 龙模型的状态
/// 0： 飞 1： 站立 2：跑步 3： 转身  4：触摸
/// </summary>
public enum DragonActionStatus
{
    FLYING = 0,
    STANDING = 1,
    RUNNING = 2,
    TURNNING = 3,
    TOUCHING = 4,
    /// <summary>
    /// INVALID is declared last but is -1, so default(DragonActionStatus) is FLYING, which is 0.
    /// </summary>
    INVALID = -1,
}

public struct DragonAttackInfo
{
    public int m_normal_attack_num; //一般攻击次数
    public int m_crit_attack_num; //暴击攻击次数
    public int m_combo_level; //连击等级
    public int m_combo_attack_percent; //连击的攻击百分比
    public bool m_is_crit; //是否暴击

    public int m_max_combo_num;//最高连击数
    public int m_cur_combo_num;//当前已攻击的连击数
    public int m_cur_combo_attack_percent;//当前的连击攻击力百分比
    public int m_next_combo_attack_percent;//本次连击结束后可达到的连击攻击力百分比
    public int m_cur_al_combo_attack_percent;//现有的连击攻击力百分比
}

/// <summary>
/// 龙攻击状态
/// 0: 侦察，1: 暴怒
/// </summary>
public enum DragonAttackStatus
{
    /// <summary>
    /// NORMAL and VIOLENT are the only values, 0 and 1, so default(DragonAttackStatus) is NORMAL.
    /// </summary>
    NORMAL = 0,
    VIOLENT = 1,
}

public struct DragonBrief
{
    public string m_name;
    public int m_level;
    public int m_icon_id;
    public string m_icon_name;
    public string m_icon_big;
}
