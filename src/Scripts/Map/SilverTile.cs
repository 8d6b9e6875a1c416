// Tile types (the tile table's ids) of the map's Silver tiles.
public class SilverTile
{
    /// <summary>
    /// A nested enum with one id, 14, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Silver1 = 14,
    }
}
