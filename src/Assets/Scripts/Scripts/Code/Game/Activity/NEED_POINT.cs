// Requirement types of the heal requirements (Requirement.m_type), as REWARD_TYPE
public enum NEED_POINT
{
    GEM = (int)REWARD_TYPE.GEM,
    RES = (int)REWARD_TYPE.RESOURCE,
    TROOP = (int)REWARD_TYPE.TROOP,
    BUILDING = (int)REWARD_TYPE.BUILDING_LEVEL,
    TECH = (int)REWARD_TYPE.RESEARCH_LEVEL,
    KNIGHT = (int)REWARD_TYPE.KNIGHT_LV,
    EQUIP = (int)REWARD_TYPE.EQUIP,
}
