/*
 * Holds one player's profile snapshot as plain public fields: identity and server ids, alliance
 * membership, experience and level, force totals, loyalty counters, VIP state, icons, hero data,
 * reinforcement limits and counts, per-key statistics, equipment JSON and a captor brief.
 */
using System.Collections.Generic;


/// <summary>
/// As a struct, a default PlayerDetail has every number zero, every bool false and every string and
/// m_stat_data null, so readers must check these before use.
/// </summary>
public struct PlayerDetail
{
    public int m_svr_id;
    public int m_kindom_id;
    public int m_csid;
    public int m_user_id;
    public string m_user_name;
    public string m_alliance_name;
    public string m_alliance_nick_name;
    public int m_alliance_id;
    public int m_alliance_position_id;
    public long m_last_online_time;
    public bool m_is_on_line;
    public int m_status;

    public int m_exp;
    public int m_level_up_exp;
    public int m_level;

    public long m_force;
    public long m_force_got;
    public long m_force_kill;

    public int m_beg_alliance_id;

    public int m_today_loyalty;
    public int m_cur_loyalty;
    public int m_total_loyalty;
    public int m_cost_loyalty;
    public int m_daily_loyalty;

    public int m_vip_point;
    public int m_vip_level;
    public int m_real_vip_level;
    public int m_vip_stage;
    public long m_vip_end_time;

    public int m_player_icon_id;
    public string m_player_icon_name;
    public int m_city_pos;
    public int m_age;
    public int m_purple_coin_num;

    public bool m_can_invite;

    public int m_remain_point;
    public int m_total_point;
    public int m_cur_level_exp;
    public int m_next_level_exp;
    public int m_top_level;
	public string m_user_icon_name;

    // hero
    public string m_hero_name;
    public int m_hero_lv;
    public int m_hero_status;
    public int m_hero_icon_id;
    public string m_hero_icon_name;

    public int m_newhand_alliance_status;

    public int m_reinforce_queue_limit;
    public int m_reinforce_queue_num;
    public int m_reinforce_limit;
    public int m_reinfoce_num;

    /// <summary>
    /// Maps an int key to a list of long values. The dictionary is a reference type, so copying
    /// this struct copies only the reference and both copies share one dictionary.
    /// </summary>
    public Dictionary<int, List<long>> m_stat_data;

    public JSONObject m_equip_json;

    public string m_hero_icon_name_big;

    public bool m_has_dragon;

    public HeroCaptorBrief m_hero_captor_brief;

}
