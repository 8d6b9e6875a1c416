// Ground types of the world map's unit bytes (the high 4 bits, MapCreater.GetUnitType), as WILD_NORMAL_TYPE where they meet
public enum GroundType
{
    /// <summary>
    /// Values 2 to 7 and 14 to 15 have no member. A unit type holding one of them matches nothing
    /// here.
    /// </summary>
    GRASS = 0,
    TERRAINPLAIN = 1,
    WATER_PLAIN = 8,
    MONUMENT = 9,
    WATER = 10,
    SWAMP = 11,
    WATER_SWAMP = 12,
    BEACH = 13,
}
