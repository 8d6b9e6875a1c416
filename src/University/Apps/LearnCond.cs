// Requirement types of learning a scroll (Requirement.m_type), as REWARD_TYPE
public enum LearnCond
{
    COST_MONEY = (int)REWARD_TYPE.RESOURCE,
    COST_MATTER = (int)REWARD_TYPE.EQUIP_MATERIAL,
}
