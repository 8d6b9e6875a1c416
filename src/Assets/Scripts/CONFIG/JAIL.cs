/*
 * Plain data types for dragons held in a jail: a brief record for list pages and a detail record
 * for one entry, each nesting an action-time struct and a timestamp struct. Two enums name the
 * pages a jail screen can show and where an execution popup is opened from. The types carry no
 * behaviour; other code fills and reads them.
 */
using UnityEngine;

public enum JAIL_EXE_POP_TYPE
{
	EXE_PAGE,
	OTHER_PAGE,
};

public enum JAIL_PAGE_TYPE
{
	JAIL_PAGE,
	JAIL_DETAIL_PAGE,
};

//时间戳
public struct JailTimeStamp
{
	public int m_join_time; //加入时间
	public int m_can_kill_time;// 可杀死时间
	public int m_auto_release_time;//自动释放时间
	public long m_action_id; //行动id
};

public struct JailActionTime
{
	public int m_start_time; // 上一次行动开始时间
	public int m_end_time; // 上一次行动结束时间
	public int m_cost_time; // 行动花费时间
};

public struct JailBrief
{
	public long m_uid; //玩家Id
	public string m_alliance_nickname; // 联盟昵称
	public string m_playr_name; // 玩家名称
	public string m_dragon_icon_name; // 龙头像
	public string m_dragon_small_icon_name; //龙小头像
	public string m_dragon_name; // 龙的名字
	public int m_dragon_level; // 龙的等级
	public int m_dragon_icon_id;
	public int m_kid; //国家id
	public int m_dragon_status; // 龙的状态
	public JailActionTime m_jail_action_time; //行动时间
	public JailTimeStamp m_jail_time_stamp; //时间戳
};

/// <summary>
/// Has the same fields as JailBrief plus m_execute_status, but no conversion between the two
/// exists, so data moves between them field by field.
/// </summary>
public struct JailDetail
{
	public int m_execute_status; // 监狱里龙是否被处死
	public long m_uid; //玩家Id
	public string m_alliance_nickname; // 联盟昵称
	public string m_playr_name; // 玩家名称
	public string m_dragon_icon_name; // 龙头像
	public string m_dragon_small_icon_name; //龙小头像
	public string m_dragon_name; // 龙的名字
	public int m_dragon_level; // 龙的等级
	public int m_dragon_icon_id;
	public int m_kid; //国家id
	public int m_dragon_status; // 龙的状态
	public JailActionTime m_jail_action_time; //行动时间
	public JailTimeStamp m_jail_time_stamp; //时间戳
};
