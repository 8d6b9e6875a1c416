// Function types of the buildings the More window checks (BUILDING_FUNCTION_TYPE numbers).
public class BuildingFunctionType
{
    /// <summary>
    /// Names differ from the enum: WALL is FORT, WAR is RALLY_FIELD and FORGE is BLACKSMITH; only
    /// RESEARCH keeps its name.
    /// </summary>
    public const int WALL = (int)BUILDING_FUNCTION_TYPE.FORT;
    public const int RESEARCH = (int)BUILDING_FUNCTION_TYPE.RESEARCH;
    public const int WAR = (int)BUILDING_FUNCTION_TYPE.RALLY_FIELD;
    public const int FORGE = (int)BUILDING_FUNCTION_TYPE.BLACKSMITH;
}
