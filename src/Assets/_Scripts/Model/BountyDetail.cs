/*
 * Holds one bounty task's state as a struct: its id and end time, per-star and per-challenge
 * status lists, the rewards and goals of each challenge, star progress, stage and the finish flag.
 */
using System.Collections.Generic;
using UnityEngine;
// using CommandLevel = Command.CommandLevel;  (unused here, and no Command.CommandLevel exists)
using ObjectChangedTypeEnum = ConfigHelper.ObjectChangedTypeEnum;
using C2SGoalUpdt = C2S.Goal.Updt;

public struct BountyDetail {
    public int m_id;
    public long m_end_time;
    public List<int> m_star_list; //星星列表 1-待点击 2-已点击 3-已领取奖励的星星
    public List<int> m_status_list; //状态列表 1-不可点击 2-待点击 3-已点击 4-已完成 5-已领取
    public List<List<Reward>> m_reward_list; //完成某一挑战后的奖励
    public List<GoalBrief> m_goals_list; //每个挑战的目标
    public int m_cur_star; //点完星星的百分比(0-10)
    public int m_total_star;    //本次赏金任务总共有的几颗星星(4 or 5 or 6)
    public int m_cur_stage;
    public bool m_finish; //是否正在进行boss战

    /// <summary>
    /// Only the reward and goal lists are allocated; the star and status lists stay null until
    /// assigned, and copies of the struct share the same list objects.
    /// </summary>
    public void Init() {
        m_reward_list = new List<List<Reward>>();
        m_goals_list = new List<GoalBrief>();
    }
}
