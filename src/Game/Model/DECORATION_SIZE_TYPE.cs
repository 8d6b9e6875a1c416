// Decoration sizes (BUILDING_SIZE_TYPE numbers): all of them.
public enum DECORATION_SIZE_TYPE
{
    /// <summary>
    /// Same number as BUILDING_SIZE_TYPE.ALL; crossing between the two enums needs an explicit
    /// cast.
    /// </summary>
    ALL = BUILDING_SIZE_TYPE.ALL,
}
