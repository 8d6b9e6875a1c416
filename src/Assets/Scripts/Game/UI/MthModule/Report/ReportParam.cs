/*
 * Plain data structs that carry parsed battle report parameters to the report UI: the paged report
 * lists and the parameter sets for march, scout, dragon-attack, tribe-battle and dragon-rescue
 * reports. They hold no logic beyond setup and reset helpers. Because they are value types,
 * assigning one to another variable copies the fields, but both copies then share the same List
 * and Dictionary instances.
 */
using System.Collections.Generic;

using UnityEngine;

// 报告参数结构体类汇总

//MainReportList
// 战斗报告主列表结构体
public struct MainReportList
{
	public List<ReportBrief> m_report_brief_list;
	public int m_sum;
	public int m_unread_num;
	public int m_cur_page;
	public long m_update_time;
	
	/// <summary>
	/// Allocates the list and zeroes the counters. It must run before Clear or any list access,
	/// because a default-constructed struct holds a null list.
	/// </summary>
	public void Init()
	{
		m_report_brief_list = new List<ReportBrief>();
		m_sum = 0;
		m_unread_num = 0;
		m_cur_page = 0;
		m_update_time = 0;
	}
	
	/// <summary>
	/// Empties the existing list instead of allocating a new one, so any copy of this struct that
	/// shares the list also sees it emptied. It throws a NullReferenceException if Init was never
	/// called.
	/// </summary>
	public void Clear()
	{
		m_report_brief_list.Clear();
		m_sum = 0;
		m_unread_num = 0;
		m_cur_page = 0;
		m_update_time = 0;
	}
}

//DetailReportList
//战斗报告详情列表结构体
public struct DetailReportList
{
	/// <summary>
	/// The m_report_id for update reprot read flag. 
	/// if m_report_id = 0:所有人全部标已读
	/// if m_report_id = -1:所有邮件全部标已读
	/// else m_report_id_need_read = 具体战报的ID号
	/// </summary>
	
	public List<ReportDetail> m_report_detail_list;
	public int m_sum;
	public int m_unread_num;
	public int m_cur_page;
	public long m_update_time;
	public long m_last_updata_time;
	public string title;
	
	/// <summary>
	/// Allocates the detail list and zeroes the paging counters. Like MainReportList, it has to run
	/// before Clear.
	/// </summary>
	public void Init()
	{
		m_report_detail_list = new List<ReportDetail>();
		m_sum = 0;
		m_unread_num = 0;
		m_cur_page = 0;
		m_update_time = 0;
		m_update_time = 0;
	}
	/// <summary>
	/// Keeps the list instance and only removes its items. It requires a prior Init, because the
	/// list is null in a default struct.
	/// </summary>
	public void Clear ()
	{
		m_report_detail_list.Clear();
		m_sum = 0;
		m_unread_num = 0;
		m_cur_page = 0;
		m_update_time = 0;
	}
}

//ReportParamDispatch
//行军类战斗报告参数结构体
public struct ReportParamDispatch
{
	public List<TroopSize> m_troop_list;
	public List<Resource> m_resource_list;
	public List<Reward> m_reward_list;
	public List<Reward> m_extra_reward_list;
	public ReportKnight m_knight;
	public ReportDragon m_dragon;
	public int m_gems_num;
	
	/// <summary>
	/// The bool argument is never read. It only exists so that there is a constructor in which
	/// every list and the knight and dragon members get allocated, since a default struct leaves
	/// the lists null.
	/// </summary>
	public ReportParamDispatch (bool init)
	{
		m_troop_list = new List<TroopSize>();
		m_resource_list = new List<Resource>();
		m_reward_list = new List<Reward>();
		m_extra_reward_list = new List<Reward>();
		m_knight = new ReportKnight();
		m_dragon = new ReportDragon();
		m_gems_num = 0;
	}
}

//ReportParamScout
//侦查战报参数结构体
public struct ReportParamScout
{
	public int m_scout_level;
	public bool m_show_scout_desc;
	public bool m_show_resource;
	public bool m_show_building;
	public bool m_show_research;
	public int m_show_troop_type;       //byte代替 type: 0-不显示；1-未知；2-知道类型；3-全知道
	public int m_show_citywall_type;
	public bool m_show_knight;
	public int m_show_dragon_type;
	public bool m_show_dragon;
	public int m_show_reinforce_troop;    //增援类型
	public int m_icon_series;
	
	public List<Resource> m_resource_list;
	public List<BuildingBasic> m_building_list;
	public List<ResearchBasic> m_research_list;
	public List<TroopSize> m_target_troop_list;
	public List<TroopSize> m_target_citywall_list;
	public List<ReportKnight> m_knight;
	public ReportDragon m_dragon;
	public List<ReportBuff> m_buff_list;
	public List<ReportWarHelper> m_helper_list;
	public List<TroopSize> m_reinforce_troop_list;
	/// <summary>
	/// Resets only the visibility flags and the troop-type selectors, and sets the type fields to
	/// NOT_KNOW_NUM rather than to 0. The lists, m_scout_level and m_icon_series keep their values,
	/// so a reused struct still holds the previous report's data until it is overwritten.
	/// </summary>
	public void ResetFlag()
	{
		m_show_scout_desc = false;
		m_show_resource = false;
		m_show_building = false;
		m_show_research = false;
		m_show_dragon = false;
		m_show_troop_type = (int)Const.ShowTroopType.NOT_KNOW_NUM;
		m_show_citywall_type = (int)Const.ShowTroopType.NOT_KNOW_NUM;
		m_show_reinforce_troop = (int)Const.ShowTroopType.NOT_KNOW_NUM;
		m_show_knight = false;
		m_show_dragon_type = (int)Const.ShowTroopType.NOT_KNOW_NUM;
	}
}

//ReportParamDragonAttack
//屠龙战报参数结构体
public struct ReportParamDragonAttack
{
	public bool m_show_attack_reward;
	public bool m_show_extra_reward;
	public bool m_show_combo_effect;
	public bool m_show_dragon_maxlevel;
	public bool m_show_next_bonus;
	public ReportDragon m_dragon;
	public DragonAttackInfo m_dragon_attack_info;
	public List<Reward> m_reward_list;
	public List<Reward> m_extra_list;
	public List<Reward> m_challenger_reward_list;
	public bool m_is_challenger_report;//ReportParamDragonAttack
	public float m_cur_bonus;
	public float m_next_bonus;
	public ReportMonster m_monster;
	
	/// <summary>
	/// Clears the five show flags only. m_is_challenger_report, the bonus values and the reward
	/// lists are left untouched.
	/// </summary>
	public void ResetFlag()
	{
		m_show_attack_reward = false; 
		m_show_dragon_maxlevel = false;
		m_show_extra_reward = false;
		m_show_combo_effect = false;
		m_show_next_bonus = false;
	}
}

//战争部落战战报参数结构体
public struct ReportParamTribeBattle
{
	public ReportWarTroopsResult m_source_troop_result;
	public ReportWarTroopsResult m_defender_troop_result;
	public List<Resource> m_resource_list;
	public List<Reward> m_reward_list;
	public ReportKnight m_source_knight;
	public bool m_show_reward_item;
	/// <summary>
	/// Only m_show_reward_item is reset. The troop results, lists and knight keep whatever was last
	/// assigned.
	/// </summary>
	public void ResetFlag()
	{
		m_show_reward_item = false;
	}
}

//龙的重生解救报告参数结构体
public struct ReportParamDragonDispose
{
	public ReportParamPlayerDragon m_captor;
	public ReportParamPlayerDragon m_rescue;
	public Dictionary<int, ReportParamCaptorDragon> m_dragon_hash;
	public bool m_is_self;
	/// <summary>
	/// The bool argument is unused. It provides a constructor that allocates both dragon owners and
	/// the dictionary, which a default struct would leave null or empty.
	/// </summary>
	public ReportParamDragonDispose (bool init)
	{
		m_captor = new ReportParamPlayerDragon();
		m_rescue = new ReportParamPlayerDragon();
		m_dragon_hash = new Dictionary<int, ReportParamCaptorDragon>();
		m_is_self = false;
	}
}
