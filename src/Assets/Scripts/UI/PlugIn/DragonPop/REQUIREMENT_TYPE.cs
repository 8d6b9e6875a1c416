// Requirement types (Requirement.m_type), as REWARD_TYPE
public enum REQUIREMENT_TYPE
{
    ITEM = (int)REWARD_TYPE.ITEM,
    RESOURCE = (int)REWARD_TYPE.RESOURCE,
    USER_RESOURCE = (int)REWARD_TYPE.POPULATION,
}
