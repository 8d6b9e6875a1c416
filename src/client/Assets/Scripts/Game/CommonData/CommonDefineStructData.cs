/*
 * Plain data records for accounts, action parameters, queued UI actions, quests, ads, alliances
 * and the altar. Every type is a struct of public fields with no methods, so assignment copies
 * each field. List and Hashtable fields are references, however, so the copy shares them with the
 * original. A new or default instance holds zeros, false flags and null strings and lists, so code
 * reading one must allow for null before iterating or dereferencing. The ActionParam constants
 * name the Hashtable keys that writers and readers of a window's parameters must agree on.
 */
using System.Collections;
using System.Collections.Generic;

public struct AccountInfo
{
    public string m_player_name;

    public int m_player_level;

    public string m_player_mail;
}

/// <summary>
/// m_action_param maps the string keys below to object values. A Hashtable indexer gives null for a
/// key never set, so a reader casts each value and checks for null first. Unboxing null throws, as
/// in (int)m_action_param[POS] when POS is unset.
/// </summary>
public struct ActionParam
{
    public string m_action_name;
    public Hashtable m_action_param;

    // keys of the windows' parameters
    public const string SELECT_TAB = "select_tab";
    public const string RE_POS = "re_pos";
    public const string M_SELECTED_TAB = "m_selected_tab";
    public const string SEARCH_MATCH = "search_match";
    public const string ALLIANCE_INFO_LIST = "alliance_info_list";
    public const string CONTENT = "content";
    public const string BUTTON = "button";
    public const string ALLIANCE_BRIEF = "alliance_brief";
    public const string PLAYER = "player";
    public const string CALLBACK = "callback";
    public const string CALLBACK_PARAM = "callback_param";
    public const string BUTTON_NUM = "button_num";
    public const string LEFT_BTN_LB = "left_btn_lb";
    public const string RIGHT_BTN_LB = "right_btn_lb";
    public const string RIGHT_CALLBACK = "right_callback";
    public const string POS = "pos";
    public const string USER_ID = "user_id";
}

public struct ActionParamBuild
{
    // 建筑ID
    public int m_id;

    // 地块ID
    public int m_place_id;

    // 目标等级
    public int m_target_level;
}

/// <summary>
/// m_material_list and m_mat_list are separate fields, one a string and one a list of Matter.
/// Nothing here keeps them in step, so setting one leaves the other as it was.
/// </summary>
public struct ActionParamEquip
{
    public long m_svr_id;
    public int m_game_id;
    public string m_material_list;
    public int m_soul_id;
    public string m_parts_list;
    public List<Matter> m_mat_list;
    public bool m_is_mystery;
};

public struct ActionParamItem
{
    public int m_id;
    public int m_effect_num;
    public long m_effect_time;
    public int m_buff_id;
}

/// <summary>
/// The march parameters bundle many fields into one struct, so each pass by value copies all of
/// them, while its troop, buff, resource, road and reward lists stay shared references. m_load_rate
/// and m_new_load_rate are distinct fields of different widths, int and long.
/// </summary>
public struct ActionParamMarch
{
    public int m_target_wild_type;
    
    // 总战力
    public long m_total_force;
    
    // 驻扎总人数
    public int m_total_num;
    
    // 加速规则
    public int m_socut_level;
    
    // 是否携带英雄
    public bool m_has_knight;
    
    // 英雄信息
    public KnightBrief m_knight;
    
    // 是否携带龙
    public bool m_has_dragon;
    
    // 龙信息
    public DragonBrief m_dragon;

    // 装载时间
    public int m_load_time;

    // 装载部队百分比
    public int m_load_rate;

    // 装载部队百分比
    public long m_new_load_rate;

    // 部队列表
    public List<TroopSize> m_troop_list;

    // 增益BUFF列表
    public List<BuffBasic> m_buff_list;

    // 携带的资源数（归还）
    public List<Resource> m_resource_list;

    // 携带资源数（运输）
    public int m_gem;

    // 路径
    public List<MarchRoad> m_road_list;

    // 进攻方，防守方，其他(普通行军)
    public int m_side;

    // 集结进攻
    public ParamRallyWar m_attacker;

    // 集结防守
    public ParamRallyWar m_defender;

    // 商队类型
    public int m_trade_idx;

    // 攻击召唤龙是否有攻击结果
    public bool m_has_attack_result;

    // 龙是否升级
    public bool m_has_dragon_level_up;

    // 怪物进攻战斗
    public int m_additional_attack_type;

    // 怪物是否死亡
    public bool m_has_monster_dead;
    
    // 扣血
    public long m_target_blood_cost;
    
    // 龙获得经验
    public int m_dragon_get_exp;
    
    // 龙攻击奖励列表
    public List<Reward> m_dragon_attack_reward_list;
    
    // 龙抓龙
    public bool m_has_captured_dragon;

    // 限定战报奖励 攻击者是否获胜
    public bool m_source_has_win;
}

public struct ActionParamResearch
{
    public int m_id;

    public int m_target_level;
}

public struct ActionParamThroneBuff
{
    public int m_id;
}

public struct ActionParamThroneBuffActive
{
    public int m_id;
}

public struct ActionParamTroop
{
    public int m_id;

    public int m_num;
}

/// <summary>
/// An item left at default has m_anim_switch_type 0, which names no AnimSwitchType member, and null
/// m_param and m_is_finish_func. Invoking a null delegate throws NullReferenceException, so a
/// caller checks it first.
/// </summary>
public struct ActionQueueItem
{
    public ActionQueueType m_type;
    public float m_stay_time;
    public bool m_need_parallel;
    public int m_tip_content_type;
    public string m_popwindow_name;
    public AnimSwitchType m_anim_switch_type;

    public Hashtable m_param;
    public IsFinished m_is_finish_func;
}

/// <summary>
/// TIPS is 0, so it is the kind any ActionQueueItem gets when m_type is never set.
/// </summary>
public enum ActionQueueType
{
    TIPS,
    POP_WINDOW,
    PLAY_ANIM,
    ADD_TIP,
}

public struct ActiveBuffData
{
    public List<BuffInfo> m_buff_info_list;
}

public struct ActiveQuestGoalItem
{
    public int m_id;
    public int m_status;
    public int m_goal;
    public List<Reward> m_reward_list;
}

/// <summary>
/// The normal and goal items sit in two separate lists. Each entry carries its own reward list,
/// which is null in a default item.
/// </summary>
public struct ActiveQuestInfo
{
    public int m_user_score;
    public int m_total_score;
    public List<ActiveQuestNormalItem> m_normal_list;
    public List<ActiveQuestGoalItem> m_goal_list;
};

public struct ActiveQuestNormalItem
{
    public int m_id;     // 任务ID
    public int m_idx;  //排序id
    public int m_status;   // 任务状态（进行中、已完成待领奖、已领奖）
    public int m_score;    // 奖励积分
    public string m_title; // 标题
    public int m_cur_value; // 任务进度
    public int m_target_value; // 任务目标
    public List<Reward> m_reward_list;
};

/// <summary>
/// m_obj_param is typed object, so a reader must cast it back to whatever was stored. m_start_time
/// and m_end_time are long, as in most structs here that hold times.
/// </summary>
public struct AdvDetail
{
    public int m_id;
    public int m_type;
    public int m_status;
    public int m_show_rate;
    public string m_title;
    public string m_content;
    public string m_btn_doc;
    public string m_bg_icon;
    public string m_btn_action;
    public long m_start_time;
    public long m_end_time;
    public object m_obj_param;
}

public struct AlMemberInfo
{
    public long m_id;
    public long m_score;
    public string m_name;
    public string m_al_short_name;
    public int m_pos;
    public bool m_exist;
}

public struct AllianceBrief
{
    // 联盟ID
    public int m_id;

    // 联盟名称
    public string m_name;

    // 盟主ID
    public int m_owner_id;

    // 盟主名称
    public string m_owner_name;

    // 联盟成员数量
    public int m_member_num;

    // 是否需要验证
    public bool m_need_verify;

    // 联盟等级
    public int m_rank;

    // 战斗总战力
    public long m_force;

    // 战斗胜利总战力
    public long m_force_kill;

    // 爱心等级
    public int m_gift_level;

    // 联盟公告
    public string m_desc;

    // 语言ID
    public int m_language_id;

    // 联盟相关类型
    public int m_relation;

    // 联盟标识ID
    public int m_flag_id;

    // 联盟旗帜-小图标名称
    public string m_flag_small_icon_name;

    // 联盟旗帜-大图标名称
    public string m_flag_big_icon_name;

    // 联盟简称
    public string m_nick_name;

    // 联盟人数上限
    public int m_member_limit;

    public bool m_for_newhand;

    //联盟之星
    public int m_al_star;

    public int m_kid;
}

public struct AllianceDetail
{
    // 联盟ID
    public int m_id;

    // 联盟服务器ID
    public int m_sid;
    
    // 联盟名称
    public string m_name;

    // 盟主ID
    public int m_owner_id;

    // 盟主名称
    public string m_owner_name;

    // 联盟人员
    public int m_member_num;

    // 联盟总战力
    public long m_force;

    // 联盟公告
    public string m_desc;

    // 联盟简介
    public string m_notice;

    // 语言
    public int m_language_id;

    // 加入政策
    public bool m_need_verify;

    // 申请人数
    public int m_apply_num;

    // 可帮助人数
    public int m_can_help_num;

    // 回复人数
    public int m_msg_wall_num;

    // 请求协助数量
    public int m_assistance_num;

    // 联盟宝箱待领取数量
    public int m_gift_num;

    // 是否满级
    public bool m_is_top_gift_level;

    // 联盟爱心等级
    public int m_gift_level;

    // 联盟爱心当前等级点数
    public long m_gift_cur_level_point;

    // 联盟爱心下一等级升级所需点数
    public long m_gift_level_up_point;

    // 忠诚度当前总量
    public long m_cur_loyalty;

    // 联盟标志ID
    public int m_flag_id;

    // 联盟旗帜-小图标名称
    public string m_flag_small_icon_name;

    // 联盟旗帜-大图标名称
    public string m_flag_big_icon_name;

    // 联盟简写名称
    public string m_nick_name;

	// 联盟人数上限
    public int m_member_limit;

    public int m_throne_pos;
    public int m_throne_status;
    public int m_throne_sid;

    public bool m_for_newhand;

    //添加联盟之星
    public int m_al_star;

    public int m_hive_pos;
    public int m_hive_svr;
    public bool m_can_set_hive;
}

/// <summary>
/// m_is_expire and m_opened are flags kept apart from the int m_al_status. Nothing here ties one to
/// another, so each must be set on its own.
/// </summary>
public struct AllianceGift
{
    // 爱心礼包ID
    public long m_gift_id;

    // 礼包服务器配置ID
    public int m_pkg_id;

    // 爱心礼包-类型
    public string m_type_desc;

    // 爱心礼包-名称
    public string m_desc;

    // 爱心礼包-图标名称
    public string m_icon_name;

    // 爱心礼包-截止日期
    public long m_end_time;

    // 是否已过期(点击显示提示)
    public bool m_is_expire;

    // 是否已经打开(点击弹出界面)
    public bool m_opened;

    // 爱心礼包-对联盟爱心点贡献
    public int m_point;

    // 爱心礼包-界面显示顺序
    public int m_display_order;

    // 联盟礼包开启状态
    public int m_al_status;

    // 奖励列表
    public List<Reward> m_reward_list;

    // 跳转的source类型
    public int m_source;
}

public struct AllianceInfo
{
    public int m_svr_id;

    // 盟主ID
    public long m_chancellor_id;

    /// <summary>
    /// m_al_id and m_chancellor_id are long, while AllianceBrief and AllianceDetail keep their ids
    /// as int. An unchecked cast from long to int keeps only the low 32 bits, so ids above
    /// int.MaxValue change when copied across.
    /// </summary>
    public long m_al_id;

    public bool m_valid;

    public long m_force_kill;

    public string m_desc;

    /// <summary>
    /// The language is held both as this id and as the text m_language below. They are independent
    /// fields.
    /// </summary>
    public int m_language_id;

    public int m_policy;

    public int m_gift_point;

    // 联盟旗帜-图标名称
    public string m_icon_name;

    // 联盟简称
    public string m_short_name;

    // 联盟名称
    public string m_name;

    // 盟主名称
    public string m_chancellor;

    // 联盟人员上限
    public int m_member_limit;

    // 联盟现有人数
    public int m_member_num;

    // 联盟发布语言
    public string m_language;

    // 联盟总战力
    public long m_force;

    public int m_al_star;

    // 联盟战力排名
    public int m_force_rank;

    // 联盟击杀排名
    public int m_troop_kill_rank;

    // 联盟旗帜ID
    public int m_flag;

    public int m_relation;

    public bool m_for_newhand;
}

public struct AllianceInviteBrief
{
    public int m_uid;
    public int m_sid;
    public string m_player_icon_name;
    public string m_player_name;
    /// <summary>
    /// m_force is an int here, while the alliance structs keep force as long. A long copied in
    /// needs an explicit cast, which truncates values above int.MaxValue.
    /// </summary>
    public int m_force;
    public int m_city_level;
    public int m_hero_level;
    public bool m_invited;
}

public struct AllianceLoyaltyHistory
{
    public string m_user_name;

    public int m_earned;

    public int m_used;
}

public struct AllianceResourceHelp
{
    public long m_id;

    public int m_user_id;

    // 建筑配置表ID
    public int m_type;
    
    // 名称
    public string m_name;

    // 坐标
    public int m_city_pos;

    // 缺少的资源数量
    public List<int> m_lack_resource_list;

    // 需要的资源数量
    public List<int> m_need_resource_list;

    // 发布时间
    public long m_time;

    // 距离
    public int m_distance;
    
    public int m_sid;
}

public struct AllianceResult
{
    public int m_aid;
    public string m_al_name;
    public string m_al_short_name;
    public int m_rank;
    public int m_is_accurate;  //1 谷歌定位的  2 ip大致定位的
    public long m_score;
    public int m_sid;
};

public struct AllianceShopPurchaseHistory
{
    public string m_user_name;

    public string m_item_name;

    public int m_num;

    public long m_time;
}

public struct AllianceStoreItem
{
    // 联盟装备ID
    public int m_id;

    // 联盟装备名称
    public string m_name;

    // 联盟装备描述
    public string m_desc;

    // 联盟装备图标名称
    public string m_icon_name;

    // 当前装备总库存
    public int m_total_supply;

    // 价格
    public int m_price;

    // 是否限购
    public bool m_is_limit;

    // 限购截止时间
    public long m_end_time;

    // 联盟装备排版顺序
    public int m_display_order;

    // 所有玩家的点赞次数
    public int m_star_num;

    // 自身的点赞状况
    public bool m_self_star;
}

public struct AllianceWallMsg
{
    // 群管聊天唯一ID
    public long m_msg_id;

    // 玩家ID
    public int m_user_id;

    // 玩家名称
    public string m_name;

    // 聊天内容
    public string m_content;

    // 聊天时间
    public long m_time;

    // 职位ID
    public int m_position;

    // 玩家头像
    public string m_player_icon_name;

    // 翻译后的内容
    public string m_translate_content;

    // 聊天内容的语言类型
    public int m_raw_language;

    // 是否为置顶记录
    public bool m_is_top;
}

public struct AltarBuffBrief
{
    public int m_id;
    public string m_name;
    public string m_icon_name;
    public float m_bonus;
    public int m_bound_type;
}

/// <summary>
/// AltarDetail keeps its times as int, whose largest value is 2,147,483,647, while the other
/// structs hold times as long. A long time assigned here needs an explicit cast.
/// </summary>
public struct AltarDetail
{
    //开始时间
    public int m_start_time;
    //结束时间
    public int m_end_time;
    //花费时间
    public int m_cost_time;
    //buff简要 宝石数为前10时
    public List<AltarBuffBrief> buff_brief_list;
    //当前龙的等级
    public int m_dragon_level;
    //龙名称
    public string m_dragon_name;
    //当前龙的等级系数
    public float m_dragon_level_coefficient;
}

public struct AltarExecuteHistory
{
    // 玩家UID
    public long m_uid;

    public string m_alliance_nickname;

    // 玩家名称
    public string m_player_name;

    // 龙头像
    public string m_dragon_icon_name;

    // 龙小图标
    public string m_dragon_small_icon_name;

    // 龙名称
    public string m_dragon_name;

    public int m_dragon_level;

    // 处决次数
    public int m_execute_time;
    
    public int m_kid;
}

/// <summary>
/// MAIN_TASK_NEW is 1, so 0, the default of any AnimSwitchType field, names no member.
/// </summary>
public enum AnimSwitchType
{
    MAIN_TASK_NEW = 1, // 小退索引解新手任务蒙版与触发回调
}
