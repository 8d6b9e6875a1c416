// Requirement types of learning a scroll (Requirement.m_type), as REWARD_TYPE
public enum LearnCond
{
    /// <summary>
    /// Each value equals its REWARD_TYPE member, so casting between the two enums keeps the number.
    /// </summary>
    COST_MONEY = REWARD_TYPE.RESOURCE,
    COST_MATTER = REWARD_TYPE.EQUIP_MATERIAL,
}
