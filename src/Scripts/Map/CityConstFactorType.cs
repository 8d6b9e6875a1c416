// Ids of the basic factors of the map's gathering (GameData.GetBasicFactor).
public class CityConstFactorType
{
    /// <summary>
    /// Four consecutive ids, 301 to 304. They give a per-tile fire rate and its total, first for
    /// forest, then for desert.
    /// </summary>
    public const int FOREST_TILE_GATHER_FIRE_RATE = 301;
    public const int FOREST_TILE_GATHER_FIRE_RATE_TOTAL = 302;
    public const int DESERT_TILE_GATHER_FIRE_RATE = 303;
    public const int DESERT_TILE_GATHER_FIRE_RATE_TOTAL = 304;
}
