/*
 * Bundles a skill's brief with its requirement check and the list of buff rewards.
 */
using System.Collections.Generic;

// A skill with its requirements and buffs (HeroSkillModel.GetHeroSkillDetail)
public struct HeroSkillDetail
{
    public HeroSkillBrief m_brief;
    public CheckRequirement m_requirement;
    public List<BuffReward> m_buff_list;
}
