/// <summary>
/// Numbers the action steps and the task kinds of the beginner guide. BASE_GUIDE_ACTION_TYPE counts
/// up implicitly from 0 to 8, so inserting a member anywhere but the end renumbers every member
/// after it. BASE_GUIDE_TYPE pins each member to an explicit number, so its values stay put
/// whatever order the lines are in.
/// </summary>
public enum BASE_GUIDE_ACTION_TYPE
{
    /* 点击指定对象 */
    CLICK_OBJ,

    /* 点击指定对象 根据ID */
    CLICK_OBJ_BY_ID,
    
    /* 按引导类型点击对象 */
    CLICK_OBJ_BY_GUIDE_TYPE,

    /* 移动摄影机到指定对象 */
    MOVE_CAMERA,

    /* 移动摄影机到指定对象 根据类型 */
    MOVE_CAMERA_BY_GUIDE_TYPE,

    /* 显示引导文本 */
    SHOW_CAPTION,

    /* 画面切换 */
    MOVE_SCROLL_CAMERA,

    /* 滚动画面 */
    MOVE_SCROLL_PANEL,

    /* 转到世界地图 */
    SWITCH_TO_WORLD_MAP,
}

/// <summary>
/// Its numbers start at 100 and run up to 154, with 143 and 145 left unused; FIRST_OPEN_ALLIANCE
/// stands apart at 300. Since none falls in 0 to 8, a guide type's number never equals an action
/// type's.
/// </summary>
public enum BASE_GUIDE_TYPE
{
    /* 建造建筑物 */
    CONSTRUCT_BUILDING = 100,

    /* 升级建筑物 */
    UPGRADE_BUILDING = 101,

    /* 解锁区块 */
    UNLOCK_PLACE = 102,

    /* 研究科技 */
    RESEARCH = 103,

    /* 完成日常任务 */
    DAILY_QUEST_FINISH = 104,

    /* 完成联盟任务 */
    ALLIANCE_QUEST_FINISH = 105,

    /* 完成VIP任务 */
    VIP_QUEST_FINISH = 106,

    /* 训练士兵 */
    TRAIN_TROOPS = 107,

    /* 治疗士兵 */
    TREAT_TROOPS = 108,

    /* 训练城墙 */
    TRAIN_CITYWALL = 109,

    /* 治疗城墙 */
    TREAT_CITYWALL = 110,

    /* 进入世界地图 */
    VISIT_WORLD_MAP = 111,

    /* 加入联盟 */
    JOIN_ALLIANCE = 112,

    /* 查看邮件 */
    CHECK_MAIL = 113,

    /* 发送邮件 */
    SEND_MAIL = 114,

    /* 查看报告 */
    CHECK_REPORT = 115,

    /* 使用物品 */
    USE_ITEMS = 116,
    
    /* 购买宝石 */
    BUY_GEMS = 117,

    /* 修改玩家名称 */
    CHANGE_PLAYER_NAME = 118,

    /* 修改城市名称 */
    CHANGE_CITY_NAME = 119,

    /* 修改玩家头像 */
    CHANGE_PLAYER_ICON = 120,

    /* 查看联盟帮助 */
    CHECK_ALLIANCE_HELP = 121,

    /* 联盟运输 */
    ALLIANCE_TRANSPORT = 122,

    /* 联盟驻防 */
    ALLIANCE_REINFORCE = 123,

    /* 联盟任务 */
    ALLIANCE_CONSTRUCT = 124,

    /* 联盟留言 */
    ALLIANCE_COMMENT = 125,

    /* 联盟贡献 */
    GET_ALLIANCE_CONTRIBUTION = 126,

    /* 发送联盟邮件 */
    SEND_ALLIANCE_MAIL = 127,

    /* 领取联盟宝箱 */
    COLLECT_ALLIANCE_GIFT = 128,

    /* 设施查看地块 */
    CHECK_WORLD_MAP_TILE = 129,

    /* 采集资源 */
    GET_RESOURCE = 130,

    /* 抢夺资源 */
    ROB_RESOURCE = 131,

    /* 更换英雄头象 */
    CHANGE_HERO_ICON = 132,

    /* 修改英雄名称 */
    CHANGE_HERO_NAME = 133,

    /* 英雄升级 */
    UPGRADE_HERO = 134,

    /* 英雄技能加点 */
    ASSIGN_HERO_SKILLS = 135,

    /* 英雄穿戴装备 */
    HERO_WEAR_EQUIPMENT = 136,

    /* 强化装备 */
    ENHANCE_EQUIPMENT = 137,

    /* 合成装备 */
    MERGE_EQUIPMENT = 138,

    /* 装备吞噬 */
    ABSORB_EQUIPMENT = 139,

    /* 强化骑士 */
    UPGRADE_KNIGHT = 140,

    /* 骑士派遣 */
    ASSIGN_KNIGHT = 141,

    /* 骑士职位 */
    ASSIGN_KNIGHT_POSITION = 142,

    /* 战场杀敌 */
    KILL_TROOPS_SUM = 144,

    /* 使用物品升级 */
    USE_RESOURCE_ITEMS = 146,

    /* 击杀怪物获取装备 */
    GET_EQUIPMENT = 147,

    /* 收集材料 */
    COMBINE_MATERIAL = 148,

    /*升级vip*/
    UPGRADE_VIP = 149,

    /* 提速建造建筑物 */
    UPGRADING_BUILDING = 150,

    /* 编辑城市 */
    EDIT_CITY = 151,

    /* 快速转移到研究建筑 */
    QUICK_MOVE_RESEARCH = 152,

    /* 聊天 */
    CHAT = 153,

    /* 王座科技研究 */
    THRONE_RESEARCH = 154,

    /* 第一次打开联盟 */
    FIRST_OPEN_ALLIANCE = 300
}
