/// <summary>
/// Map types fall into two blocks, 0 to 1 and then 101 to 104. NONE is 104, not zero, so the zero
/// default is NORMAL.
/// </summary>
public enum SERVER_MAP_TYPE
{
    NORMAL = 0,
    LAKE = 1,
    SERVER = 101,
    THRONE = 102,
    ARENA = 103,
    NONE = 104
}
