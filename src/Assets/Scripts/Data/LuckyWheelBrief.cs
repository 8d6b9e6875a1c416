/*
 * Lucky-wheel data: score goals with rewards, rare-prize log entries, and a LotteryInfo holding a
 * spin's show and result lists, chest results, event timing, score progress and whether each spin
 * kind costs tokens.
 */
using UnityEngine;

public struct LotteryEventGoal {
    public int m_id;
    public int m_score;
    public System.Collections.Generic.List<Reward> m_reward_list;
    public int m_claim_status;
};

public struct LotteryNormalBigItem {
    public Reward m_reward;
    public int m_collect_status;
    public int m_sid;
    public int m_uid;
    public string m_uname;
};

public struct LotteryInfo
{
    public int m_type;//转动1或者转动24
    public System.Collections.Generic.List<Reward> m_show_list;//展示列表
    public System.Collections.Generic.List<Reward> m_result_list;
    public int m_result;//转动结果
    public bool m_need_show;
	public System.Collections.Generic.List<LotteryNormalBigItem> m_big_list ;//记录界面list

	//打开宝箱
	public System.Collections.Generic.List<Reward> m_chest_show_list;
	/// <summary>
	/// Unlike m_big_list, the chest log holds plain ints rather than LotteryNormalBigItem entries.
	/// </summary>
	public System.Collections.Generic.List<int> m_chest_big_list;//记录界面list
	public int m_chest_result;

	public REQUIRE_STATUS m_normal_is_enough;//普通转盘是否消耗代币

    public long m_start_time;
    public long m_end_time;
    /// <summary>
    /// Every list in a default LotteryInfo is null and must be created before use.
    /// </summary>
    public System.Collections.Generic.List<LotteryEventGoal> m_goal_list;
    public int m_user_score;
    public int m_max_score;
    public int m_prize_count;
    public REQUIRE_STATUS m_activity_is_once_enough;//活动转盘转一次是否消耗代币
    public REQUIRE_STATUS m_activity_is_crazy_enough;//活动转盘疯狂转是否消耗代币

}
