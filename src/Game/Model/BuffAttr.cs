// Buffs of the city's building slots and queues (BUFF_TYPE numbers).
public class BuffAttr
{
    /// <summary>
    /// Each value is the matching BUFF_TYPE member cast to int, so these follow that enum's
    /// numbers.
    /// </summary>
    public const int BUILD_SPEED = (int)BUFF_TYPE.BUILDING_SPEED_UP_PERCENT;
    /// <summary>
    /// Same number as BUFF_TYPE.SECOND_BUILD; ItemFuncID.BUILD_CONCURRENT is an item function
    /// number, not this buff.
    /// </summary>
    public const int BUIILD_CONCURRENT = (int)BUFF_TYPE.SECOND_BUILD;
    public const int MAX_PRODUCT_COUNT = (int)BUFF_TYPE.OUT_CITY_BLOCK;
    public const int MAX_BASE_COUNT = (int)BUFF_TYPE.IN_CITY_BLOCK;
    public const int MAX_LAND_DEC_COUNT = (int)BUFF_TYPE.CITY_OTHER_BLOCK;
    public const int MAX_WATER_DEC_COUNT = (int)BUFF_TYPE.DRAGON_BUILDING_BLOCK;
}
