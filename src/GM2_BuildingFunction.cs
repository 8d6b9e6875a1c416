// Building functions of the buildings (BuildingModel.GetGameMaxLvByFunction), as BUILDING_FUNCTION_TYPE
public static class GM2_BuildingFunction
{
    /// <summary>
    /// The cast makes a compile-time int constant, so it can serve as a switch case label or be
    /// stored in plain int fields.
    /// </summary>
    public const int GemMine = (int)BUILDING_FUNCTION_TYPE.GEMS_MINE;
}
