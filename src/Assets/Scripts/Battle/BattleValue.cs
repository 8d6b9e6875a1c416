/*
 * Declares ActionDetail, the serializable record of one action, and ParamRallyWar, a rally's slot
 * list, troop list and troop totals. ActionDetail holds the action's source and target user, city,
 * alliance and coordinates, plus its timing, status and help counters. Its m_param is typed
 * object, so any extra payload stored there, such as a boxed ParamRallyWar, must be cast back by
 * whoever reads it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 行动明细
/// </summary>
[System.Serializable]
public struct ActionDetail
{
    // m_action_status of a march (ACTION_STATUS.MARCH numbers)
    public const int STATUS_RUN = ACTION_STATUS.MARCH.MARCHING;
    public const int STATUS_BATTLE = ACTION_STATUS.MARCH.FIGHTING;

    /// <summary>
    /// Nested holder, so the reinforcement status reads as
    /// ActionDetail.Action_Status.Reinforcement.
    /// </summary>
    public class Action_Status
    {
        public const int Reinforcement = ACTION_STATUS.MARCH.CAMP_PROTECT;
    }

    public long m_action_id;
    public long m_source_user_id;
    public int m_source_city_id;
    public Coord m_source_crood;
    public int m_source_alliance_id;
    public long m_target_user_id;
    public int m_target_city_id;
    public Coord m_target_crood;
    public string m_target_user_name;
    public string m_target_city_name;
    public string m_target_alliance_name;
    public int m_target_alliance_id;
    public string m_source_user_name;
    public string m_source_city_name;
    public string m_source_alliance_name;
    public long m_time_begin;
    /// <summary>
    /// The three time fields are set independently; nothing here keeps the end equal to the begin
    /// plus the cost.
    /// </summary>
    public long m_time_cost;
    public long m_time_end;
    public int m_action_type;
    public int m_march_type;
    public int m_action_status;
    public int m_action_category;
    public int m_total_can_help;//可以被帮助的次数
    /// <summary>
    /// Nothing here keeps this count at or below m_total_can_help.
    /// </summary>
    public int m_cur_get_help;//当前已被帮助的次数
    public object m_param;
    public int m_display_order; // 显示顺序，从0开始
    public int m_load_total_num;//一共可显示行动条目
    /// <summary>
    /// Static, so it is shared by all instances, and Unity does not serialize it with the struct.
    /// </summary>
    public static long INVALID_ACTION_ID = -1;
	
	public string m_source_alliance_nickname;
	public string m_target_alliance_nickname;
	public int m_main_class;
    public int m_second_class;
	public int m_source_city_size;
    public int m_target_city_size;
	public string m_source_player_icon_name;
	public int m_svr_id;
    public bool m_can_recall;
	public int m_source_sid;
    public int m_target_sid;
    public int m_source_kid;
    public int m_target_kid;
}

public struct ParamRallyWar
{
	public List<RallyWarSlot> m_slot_list;
	public int m_reinforce_troop_num;
	public long m_reinforce_troop_force;
	public int m_total_troop_num;
	public long m_total_troop_force;
	public int m_reinforce_troop_limit;
	public List<TroopSize> m_troop_list;

	/// <summary>
	/// Use this instead of default(ParamRallyWar), which leaves both lists null. The bool argument
	/// is never read.
	/// </summary>
	public ParamRallyWar(bool init) {
        m_slot_list = new List<RallyWarSlot>();
		m_troop_list = new List<TroopSize>();
		
		m_reinforce_troop_num = 0;
		m_reinforce_troop_force = 0;
		m_total_troop_num = 0;
		m_total_troop_force = 0;
		m_reinforce_troop_limit = 0;
	}
}
