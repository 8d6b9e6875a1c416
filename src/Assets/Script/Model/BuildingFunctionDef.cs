// Function types of buildings (BUILDING_FUNCTION_TYPE numbers) the player's data checks.
public enum BuildingFunctionDef
{
    /// <summary>
    /// Same number as BUILDING_FUNCTION_TYPE.MILITARY_CAMP, so it casts straight across.
    /// </summary>
    BYTE_TENT = BUILDING_FUNCTION_TYPE.MILITARY_CAMP,
}
