/*
 * Plain data records for scrolls, equipment suits and series, servers, city spaces, troops,
 * titles, quests, VIP and wild tiles. All are mutable structs with public fields, so assigning one
 * copies its value fields while nested List and Dictionary fields stay shared between the copies.
 * A default instance has null collections and null strings, so readers must check before
 * iterating. Several records embed others by value, such as ScrollsEquipBrief holding a
 * ScrollsBrief, SuitDetail holding a SuitBrief and TroopDetail holding a TroopAttribute.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups the scene and camera prefab names with one shared float duration.
/// </summary>
public struct SceneEffectParam
{
  public string scene_effect_prefab;
  public string camera_effect_prefab;
  public float duration;
}

/// <summary>
/// m_scroll_type is a list, so one scroll can carry several type values, and gold and gem costs are
/// kept as separate ints.
/// </summary>
public struct ScrollsBrief
{
  public int m_id;
  public int m_equip_id;
  public int m_status;
  public string m_name;
  public string m_desc;
  public string m_icon_name;
  public int m_display_order;
  public int m_own_num;
  public long m_get_time;
  public int m_cost_gold;
  public int m_cost_gem;
  public List<int> m_scroll_type;
  public int m_scroll_theme;
  public bool m_show_store;
}

/// <summary>
/// Embeds ScrollsBrief by value, so changing m_sb on a copy leaves the original summary untouched,
/// while m_mat_list and m_forge_chance_list stay shared with it.
/// </summary>
public struct ScrollsEquipBrief
{
  public ScrollsBrief m_sb;
  public GameEquipment m_ge;
  public EquipCost m_equip_cost;
  public List<Matter> m_mat_list;
  public List<float> m_forge_chance_list;
  public int m_max_chance_index;
  public bool m_can_forge;
}

public struct SelectIconItem
{
  public int m_id;
  public string m_icon_name;
}

/// <summary>
/// m_score is a long, so scores beyond the int range still fit.
/// </summary>
public struct SelfResult
{
  public int m_id;
  public int m_rank;
  public long m_score;
  public int m_sid;
  public string m_world_name;
  public string m_name;
  public string m_al_short_name;
}

/// <summary>
/// m_user_list is a reference, so a copied SendMail shares and can change the same recipient list.
/// </summary>
public struct SendMail
{
  public int m_send_type;
  public List<string> m_user_list;
  public string m_alliance_name;
  public string m_content;
}

/// <summary>
/// Links a series to its suits, sub-series, scrolls and themes through lists of int ids rather than
/// embedded records.
/// </summary>
public struct SeriesBrief
{
  public int m_id;
  public string m_name;
  public string m_desc;
  public string m_icon_name;
  public List<int> m_free_type_list;
  public List<int> m_suit_id_list;
  public int m_display_order;
  public List<int> m_sub_series_list;
  public int m_ui_status;
  public List<int> m_scrolls_list;
  public List<int> m_theme_list;
  public int m_buff_func_attr;
}

/// <summary>
/// Puts map placement (m_tile_id, m_tile_coord), identity, status flags and the alliance and king
/// names in one record.
/// </summary>
public struct ServerBrief
{
  public int m_tile_id;
  public Coord m_tile_coord;
  public int m_id;
  public string m_name;
  public string m_language;
  public bool m_is_current;
  public bool m_has_created;
  public long m_open_time;
  public int m_server_status;
  public bool m_is_protected;
  public string m_main_asset;
  public string m_alliance;
  public string m_alliance_short;
  public string m_king;
  public int m_min_lv;
  public int m_max_lv;
  public int m_type;
  public int m_city_heart_type;
  public int m_block_size;
  public int m_alliance_flag_id;
  public int m_monor_res_id;
  public bool m_is_valid;
  public bool m_can_move;
  public int m_owner_sid;
}

/// <summary>
/// Keeps the mystery requirements, buffs and cost together with two long time values, m_effect_time
/// and m_up_effect_time.
/// </summary>
public struct SoulEquip
{
  public bool m_is_mystery_meeted;
  public long m_effect_time;
  public List<Requirement> m_mystery_require_list;
  public List<EquipBuffBrief> m_buff_list;
  public EquipCost m_mystery_equip_cost;
  public long m_up_effect_time;
}

/// <summary>
/// The constants are const members of the struct, so they are read as SpaceInfo.BUILD_DECORATE
/// without an instance.
/// </summary>
public struct SpaceInfo
{
  // space types of m_type (0 a building)
  public const int BUILD_DECORATE = 1;
  public const int DECORATE_BIG = 2;

  public int m_id;
  public int m_status;
  public long m_timeleft;
  public int m_building_id;
  public int m_function_type;
  public int m_building_level;
  public List<int> m_extra_list;
  public int m_extra_anim_mask;
  public int m_show_bubble;
  public Vector2 m_bubble_offset;
  public bool m_is_recommend;
  public bool m_is_mutex_extra;
  public bool m_can_level_up;
  public bool m_without_level;
  public bool m_is_building_done;
  public int m_size;
  /// <summary>
  /// A default SpaceInfo has m_type 0, so it counts as a building until set to BUILD_DECORATE or
  /// DECORATE_BIG.
  /// </summary>
  public int m_type;
  public string m_cur_icon;
  public int m_under_type;
  public bool m_need_force_update;
}

public struct SpacePosition
{
  public int m_id;
  public int m_area_type;
}

/// <summary>
/// Copying a SpeedUp copies every SpeedUpBase timing field but shares the same item list.
/// </summary>
public struct SpeedUp
{
  public SpeedUpBase m_speedup_base;
  public List<Item> m_item_list;
}

/// <summary>
/// Holds m_cost_time and m_raw_left_time as fields of their own beside m_begin_time and m_end_time;
/// nothing here derives one from the others, and m_free_time is an int while the other times are
/// longs.
/// </summary>
public struct SpeedUpBase
{
  public long m_action_id;
  public int m_own_gem;
  public long m_begin_time;
  public long m_end_time;
  public long m_cost_time;
  public int m_cost_gem;
  public int m_action_type;
  public int m_action_status;
  public int m_free_time;
  public int m_speedup_type;
  public long m_raw_left_time;
}

/// <summary>
/// Both lists hold ScrollsBrief values, so an indexer returns a copy; to edit an entry, read it,
/// change it and write it back to the list.
/// </summary>
public struct SrollsBagBrief
{
  public List<ScrollsBrief> m_forge_srolls_list;
  public List<ScrollsBrief> m_unforge_srolls_list;
}

/// <summary>
/// m_data is typed object, so a value-type payload is boxed and readers must cast it back to its
/// runtime type.
/// </summary>
public struct StatsInfo
{
  public string m_doc_str;
  public object m_data;
}

/// <summary>
/// Shares most fields with SeriesBrief but adds m_series_id and has no suit, sub-series or theme
/// lists.
/// </summary>
public struct SubSeriesBrief
{
  public int m_id;
  public int m_series_id;
  public string m_name;
  public string m_desc;
  public string m_icon_name;
  public List<int> m_free_type_list;
  public int m_display_order;
  public List<int> m_scrolls_list;
  public int m_buff_func_attr;
}

/// <summary>
/// Because SuitInfo is a struct, reading from m_suit_dic returns a copy, so a change must be stored
/// back through the indexer.
/// </summary>
public struct SuitBrief
{
  public int m_id;
  public string m_name;
  public int m_cateory;
  public int m_suit_type;
  public Dictionary<int, SuitInfo> m_suit_dic;
}

/// <summary>
/// Embeds SuitBrief by value next to a list of EquipmentBrief1 entries.
/// </summary>
public struct SuitDetail
{
  public SuitBrief m_sb;
  public List<EquipmentBrief1> m_eb_list;
}

public struct SuitInfo
{
  public List<int> m_equip_type_list;
  public List<EquipBuffBrief> m_ebb_list;
}

/// <summary>
/// Keeps a long m_svr_equip_id beside the int m_id, and two separate buff lists, m_buff_list and
/// m_mystery_buff_list.
/// </summary>
public struct SvrEquipment
{
  public long m_svr_equip_id;
  public int m_id;
  public EquipmentBasic m_baisc;
  public int m_pos;
  public long m_end_time;
  public long m_get_time;
  public int m_status;
  public List<Matter> m_crystal_list;
  public List<EquipBuffBrief> m_buff_list;
  public List<EquipBuffBrief> m_mystery_buff_list;
  public GameEquipment m_ge;
  public bool m_can_reslove;
  public int m_level;
}

/// <summary>
/// m_cur_tax is an int, while the values in m_tax_level_list are floats.
/// </summary>
public struct TaxData
{
  public int m_cur_tax;
  public List<float> m_tax_level_list;
}

/// <summary>
/// m_gold_num is a long, so large gold totals fit.
/// </summary>
public struct TaxRank
{
  public int m_uid;
  public string m_al_nick;
  public string m_uname;
  public long m_gold_num;
}

public struct ThemeAlMember
{
  public long m_id;
  public string m_name;
  public long m_score;
}

/// <summary>
/// Pairs a description string with a float point value.
/// </summary>
public struct ThemeEventScoreRule
{
  public string m_doc;
  public float m_points;
}

public struct TimeQuestBrief
{
  public int m_idx;
  public int m_cost;
  public int m_status;
  public int m_level;
  public string m_name;
  public string m_icon_name;
  public string m_short_desc;
  public string m_desc;
  public long m_begin_time;
  public string m_reward_str;
  public bool m_is_auto_finish;
}

/// <summary>
/// Repeats TimeQuestBrief's fields and adds m_reward_list, so it holds both the reward list and the
/// m_reward_str text; this struct does not keep the two in step.
/// </summary>
public struct TimeQuestDetail
{
  public int m_idx;
  public int m_cost;
  public int m_status;
  public int m_level;
  public string m_name;
  public string m_icon_name;
  public string m_short_desc;
  public string m_desc;
  public long m_begin_time;
  public bool m_is_auto_finish;
  public List<Reward> m_reward_list;
  public string m_reward_str;
}

/// <summary>
/// Holds the ids of both the occupying and the granting player and alliance, with m_awarded_time
/// and m_duration_time as separate longs.
/// </summary>
public struct Title
{
  public int m_id;
  public string m_name;
  public int m_type;
  public string m_icon_name;
  public string m_no_bg_icon_name;
  public List<BuffInfoBrief> m_buff_list;
  public bool m_has_occupy;
  public string m_occupy_player_name;
  public string m_occupy_al_nick;
  public int m_occupy_player_id;
  public int m_oocupy_alliance_id;
  public int m_grant_alliance_id;
  public int m_grant_player_id;
  public long m_awarded_time;
  public long m_duration_time;
  public int m_owner_cid;
  public string m_desc;
  public string m_buff_desc;
  public int m_sid;
  public int m_kid;
  public int m_title_sid;
  public int display_order;
}

/// <summary>
/// Two int counts; this struct does not check one against the other.
/// </summary>
public struct TitleSpace
{
  public int m_used;
  public int m_sum;
}

/// <summary>
/// Gives per-type stats as star ratings plus load, tier, force and upkeep; m_is_mercenary is an
/// int, unlike the bool flags m_can_train and m_is_strategy.
/// </summary>
public struct TroopAttribute
{
  public int m_category;
  public int m_star_health;
  public int m_star_attack;
  public int m_star_denfense;
  public int m_star_speed;
  public int m_load;
  public int m_tier;
  public bool m_can_train;
  public int m_force;
  public int m_upkeep;
  public string m_weak_vs;
  public string m_strong_vs;
  public string m_category_desc;
  public int m_display_order;
  public int m_function_type;
  public bool m_is_strategy;
  public int m_purple_price;
  public int m_is_mercenary;
}

public struct TroopBrief
{
  public int m_id;
  public string m_name;
  public string m_desc;
  public int m_own;
  public int m_load;
  public bool m_can_train;
  public int m_category;
  public int m_display_order;
  public string m_icon_name;
  public string m_category_icon_name;
  public int m_tier;
  public int m_ethnicity;
  public int m_function_type;
  public int m_attack_order;
  public int m_occupy_order;
  public int m_purple_price;
  public int m_is_mercenary;
}

public struct TroopBuff
{
  // buff kinds of BuffModel.GetTotalTroopBuffById (its knight: 0 none)
  public static class eBuffType_ST
  {
    public const int eBuffType_ST__HospitalHeal = 0;
  }

  /// <summary>
  /// Six float buff values, one per troop stat, all 0 on a default TroopBuff.
  /// </summary>
  public float m_troop_attack_buff;
  public float m_troop_defense_buff;
  public float m_troop_life_buff;
  public float m_troop_speed_buff;
  public float m_troop_upkeep_buff;
  public float m_troop_load_buff;
}

/// <summary>
/// Embeds TroopAttribute by value, so reading m_attribute gives a copy of all its fields.
/// </summary>
public struct TroopDetail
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
  public TroopAttribute m_attribute;
  public int m_requirement_status;
  public string m_icon_name;
}

public struct TroopHealBrief
{
  public int m_id;
  public string m_name;
  public int m_num;
  public long m_action_id;
  public string m_icon_name;
  public int m_category;
  public int action_btn_type;
}

/// <summary>
/// m_troop_total_num is a long stored apart from m_troop_list, so it is not recomputed when the
/// list changes.
/// </summary>
public struct TroopInfo
{
  public int m_owner_uid;
  public string m_owner_name;
  public long m_action_id;
  public bool m_is_self;
  public long m_troop_total_num;
  public List<TroopSize> m_troop_list;
  public long m_troop_enter_time;
  public KnightBrief m_knight;
  public ActionDetail m_action;
}

public struct TroopSize
{
  // troop types of m_troop_type, as TROOP_TRAP_CATEGORY
  public enum TroopType
  {
    /// <summary>
    /// Takes its value from TROOP_TRAP_CATEGORY.TROOP; since m_troop_type is an int, comparing it
    /// with Normal needs a cast.
    /// </summary>
    Normal = TROOP_TRAP_CATEGORY.TROOP,
  }

  public int m_id;
  public string m_name;
  public int m_num;
  public int m_force;
  public string m_icon_name;
  public int m_display_order;
  public int m_troop_type;
  public int m_category;
  public int m_tier;
  public int m_ethnicity;
}

public struct TroopTrain
{
  public int m_id;
  public string m_name;
  public int m_num;
  public long m_action_id;
  public string m_icon_name;
  public int action_btn_type;
}

public struct TroopWoundedBrief
{
  public int m_id;
  public string m_name;
  public string m_desc;
  public int m_own;
  public int m_category;
  public string m_icon_name;
  public string m_category_icon_name;
  public int m_tier;
  public int m_ethnicity;
}

/// <summary>
/// m_is_accurate is an int rather than a bool.
/// </summary>
public struct UserResult
{
  public int m_uid;
  public int m_aid;
  public string m_uname;
  public int m_rank;
  public int m_is_accurate;
  public long m_score;
  public int m_sid;
  public string m_al_name;
  public string m_al_short_name;
}

public struct VipBrief
{
  public int m_level;
  public int m_need_point;
  public int m_status;
  public int m_stage;
  public int m_unlock_item;
  public List<BuffReward> m_vip_bonus;
  public int m_top_buff_num;
}

public struct VipGain
{
  public int m_today_point;
  public int m_tomorrow_point;
  public int m_login_days;
  public int m_total_point;
}

/// <summary>
/// Holds a GameObject reference, so every copy of this struct points at the same scene object,
/// along with two float timing values.
/// </summary>
public struct WaitAddPeople
{
  public GameObject m_gameoject;
  public float m_time;
  public float m_add_interval;
}

/// <summary>
/// One int protection amount for each resource: gold, food, wood, stone and ore.
/// </summary>
public struct WareHouseBrief
{
  public int m_gold_protect;
  public int m_food_protect;
  public int m_wood_protect;
  public int m_stone_protect;
  public int m_ore_protect;
}

/// <summary>
/// m_nest_disappear_time is a long, while the other numeric fields are ints.
/// </summary>
public struct WildBase
{
  public int m_server_tile_type;
  public int m_reward_get_way;
  public int m_tile_content_type;
  public int m_tile_content_get_way;
  public int m_tile_lottery_get_way;
  public int m_tile_cost_energy_way;
  public long m_nest_disappear_time;
  public int m_max_gather_player_num;
  public int m_original_monster_id;
  public List<Reward> m_reward_list;
  public string m_icon_name;
  public string m_background_name;
}

/// <summary>
/// m_id is a long, unlike the int ids in most records here.
/// </summary>
public struct WildBrief
{
  public long m_id;
  public int m_type;
  public int m_level;
  public string m_name;
  public Coord m_wild_coord;
  public string m_icon_name;
}

/// <summary>
/// Holds the id and name as two strings, with no m_ prefix on its fields.
/// </summary>
public struct province
{
  public string id;
  public string name;
}
