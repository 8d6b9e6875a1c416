/*
 * Summary of one player: identity, alliance, location, strength, online state, loyalty counts and
 * event score.
 */
using UnityEngine;

public struct PlayerBrief
{
	public int m_user_id; //玩家id
	public int m_alliance_id; // 联盟id
	public int m_alliance_position_id; // 联盟职位（0普通盟员 1盟主）
	public string m_user_name; // 玩家名字
	public int m_city_pos; //城市位置坐标
	/// <summary>
	/// Force and kill counts are long while ids and levels are int, so moving them into int fields
	/// can overflow.
	/// </summary>
	public long m_force; // 战力
	public long m_force_kill; //杀敌数
	public int m_level; //玩家等级
	public int m_svr_id; // 服务器id
	public int m_kingdom_id; //国家id
	public long m_last_online_time; // 最后在线时间
	public int m_player_icon_id; // 头像id
	public string m_player_icon_name; //头像名字
	public bool m_is_on_line; //是否在线
	public int m_beg_alliance_id; //乞求联盟id
	public int m_cur_loyalty; //当前忠诚
	public int m_total_loyalty; //总忠诚
	public int m_cost_loyalty; //忠诚消费 
	public int m_event_score; //活动积分
};
