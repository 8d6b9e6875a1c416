/*
 * Carries the full payload of a battle report. It holds troop results for source, target, attacker
 * and defender; resources, rewards, extra rewards and gems; helper lists for both sides; knights
 * and dragons with their status flags; dragon and research buffs; troop and fort counts; icon
 * series and names; per-category buff totals; and the user ids of reinforcements on each side. The
 * fields mostly come in source/target pairs. Every list is null in a default instance until it is
 * filled.
 */
using System.Collections.Generic;


public struct ReportParamAggression
{
    public ReportWarTroopsResult m_source_troop_result;
    public ReportWarTroopsResult m_target_troop_result;
    public ReportWarTroopsResult m_attacker_troop_result;
    public ReportWarTroopsResult m_defender_troop_result;
    public List<Resource> m_resource_list;
    public List<Reward> m_reward_list;
    public List<Reward> m_extra_reward_list;
    public int m_gems_num;
    public List<ReportWarHelper> m_helper_list;
    public List<ReportWarHelper> m_attacker_helper_list;
    public ReportKnight m_source_knight;
    public ReportKnight m_target_knight;
    public ReportDragon m_source_dragon;
    public ReportDragon m_target_dragon;
    public List<BuffReward> m_source_dragon_buff;
    public List<BuffReward> m_source_research_buff;
    public List<BuffReward> m_target_dragon_buff;
    public List<BuffReward> m_target_research_buff;

    public bool m_source_dragon_status;
    public bool m_target_dragon_status;

    public long m_source_troop_num;
    public long m_source_fort_num;

    public long m_target_troop_num;
    public long m_target_fort_num;
    public int m_source_icon_series;
    public int m_target_icon_series;

    /// <summary>
    /// Three levels of nesting: per report troop category, then per buff category, then a list of
    /// int values.
    /// </summary>
    public List<ReportAttackTroopCategoryBuff> m_source_total_buff;
    public List<ReportAttackTroopCategoryBuff> m_target_total_buff;
    public string m_source_player_icon_name;
    public string m_target_player_icon_name;

    public List<int> m_attacker_reinforce_uid_list;
    public List<int> m_defender_reinforce_uid_list;
}
