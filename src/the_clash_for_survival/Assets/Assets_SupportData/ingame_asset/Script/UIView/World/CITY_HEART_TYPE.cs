// MapTileBase.m_city_heart_type of a block of a big city of the map.
public class CITY_HEART_TYPE
{
    /// <summary>
    /// Int constants rather than an enum, so they compare with ints without a cast.
    /// </summary>
    public const int HEART_BLOCK = 1;
    public const int SUB_CITY_BLOCK = 2;
}
