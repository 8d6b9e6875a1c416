/*
 * Full detail of one research step. It holds current, next and top levels; the buff values and
 * bonus types for the current and next levels; end time, basic and actual upgrade times, and gem
 * cost; the requirements list, status, unlock flag and action id; and the reward and buff lists.
 * All of these lists are null in a default instance.
 */
using System.Collections.Generic;


public struct ResearchDetail
{
    public int m_id;
    public int m_category;
    public int m_level;
    public int m_next_level;
    public int m_top_level;
    public bool m_need_show_level_buff;

    public float m_cur_level_buff_value;

    public float m_next_level_buff_value;

    public int m_cur_level_bonus_type;

    public int m_next_level_bonus_type;

    public string m_name;
    public string m_short_desc;
    public string m_desc;
    public string m_icon_name;
    public long m_end_time;
    public int m_basic_upgrade_time;
    public int m_upgrade_time;
    public int m_gem_cost;
    public List< Requirement> m_requirement;
    public int m_research_status;

    /** unlock is using to produce next level */
    public bool m_is_unlock;

    public long m_action_id;
    public List<Reward> m_reward_list;
    public List<BuffReward> m_buff_list;
}
