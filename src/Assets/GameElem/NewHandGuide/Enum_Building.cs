// Function types of buildings (BUILDING_FUNCTION_TYPE numbers) of the new hand guide.
public enum Enum_Building
{
    /// <summary>
    /// Bound to BUILDING_FUNCTION_TYPE.GEMS_MINE, so int casts between both enums match.
    /// </summary>
    BUILDING_RARECOURSE = BUILDING_FUNCTION_TYPE.GEMS_MINE,
}
