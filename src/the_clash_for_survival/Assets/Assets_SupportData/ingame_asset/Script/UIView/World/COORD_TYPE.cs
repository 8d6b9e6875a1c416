// How a map task's position is given.
public enum COORD_TYPE
{
    /// <summary>
    /// The only member, and also the enum's default value.
    /// </summary>
    TABLE_COORD_TYPE_GLOBAL = 0,
}
