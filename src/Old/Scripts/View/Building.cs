// Constants of the buildings.
public class Building
{
    // function types (BUILDING_FUNCTION_TYPE numbers)
    public enum Type
    {
        /// <summary>
        /// WATCH_TOWER carries BUILDING_FUNCTION_TYPE.WATCH_TOWER's number, so the two convert by a
        /// plain cast.
        /// </summary>
        WATCH_TOWER = BUILDING_FUNCTION_TYPE.WATCH_TOWER,
    }
}
