// Tile types (the tile table's ids) of the map's Lumber tiles.
public class LumberTile
{
    /// <summary>
    /// A nested enum with one id, 12, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Wood1 = 12,
    }
}
