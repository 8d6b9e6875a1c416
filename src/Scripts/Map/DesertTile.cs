// Tile types (the tile table's ids) of the map's Desert tiles.
public class DesertTile
{
    /// <summary>
    /// A nested enum with one id, 31, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Desert1 = 31,
    }
}
