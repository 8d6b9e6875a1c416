/*
 * Result of a resource report: source wild name and level, target coordinate, server and wild
 * type, resources and gems, result code and text, a reward flag with reward and extra reward
 * lists, and the knight involved.
 */
using System.Collections.Generic;


public struct ResourceReport
{
    // report:GetResourceReport
    public long m_id;
    public long m_time;
    public string m_source_wild_name;
    public int m_source_wild_level;
    public Coord m_target_coord;
    public List<Resource> m_resource_list;
    public int m_gems_num;

    public int m_result;
    public string m_result_desc;
    public int m_target_server_id;
    public int m_target_wild_type;
    public bool m_has_reward;
    public List<Reward> m_reward_list;
    public List<Reward> m_extra_reward_list;
    public ReportKnight m_knight_detail;
}
