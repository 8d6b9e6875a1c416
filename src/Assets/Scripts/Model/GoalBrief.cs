/*
 * Holds one bounty goal as plain fields: its target, its progress against a total value, its
 * stages with rewards and stars per stage, and its display text. Being a struct with list fields,
 * a copy gets its own ints and strings but shares the same lists, so adding to a copy's list
 * changes the original's list too.
 */
using System.Collections.Generic;

// A bounty goal, read from the bounty table (BountyModel.ParseGoalBrief)
public struct GoalBrief
{
    public int m_id;
    public int m_cur_progress;
    public int m_total_value;
    public int m_cur_finish_stage;
    public int m_start_value;
    public int m_cur_star;
    public int m_total_star;
    public int m_target_type;
    public int m_target_id;
    public int m_target_value;
    public int m_goal_type;
    public List<int> m_stage_num_list;
    public List<List<Reward>> m_reward_list;
    public bool m_finish;
    public int m_cur_stage_idx;
    public int m_cur_total_progress;
    public string m_name;
    public string m_desc;
    public int m_display_order;
    public List<int> m_star_list;
    public int m_finish_stage_idx;
    public int m_finish_stage_star;
    public string m_finish_stage_desc;
}
