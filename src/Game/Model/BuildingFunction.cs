// Function types of buildings (BuildingAttribute.m_function_type) that BUILDING_FUNCTION_TYPE doesn't name.
public enum BuildingFunction
{
    NONE = -1,
    ALLIANCE_CONSULATE = BUILDING_FUNCTION_TYPE.CONSULATE,
    ALLIANCE_RALLY_FIELD = BUILDING_FUNCTION_TYPE.RALLY_FIELD,
    /// <summary>
    /// EFFICIENCY and OBSTACLE are literals, not tied to BUILDING_FUNCTION_TYPE, so nothing keeps
    /// them in step with that enum.
    /// </summary>
    EFFICIENCY = 28,
    OBSTACLE = 100,
}
