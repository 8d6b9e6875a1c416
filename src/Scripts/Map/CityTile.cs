// Tile types (the tile table's ids) of the map's City tiles.
public class CityTile
{
    /// <summary>
    /// A nested enum with one id, 11, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Food = 11,
    }
}
