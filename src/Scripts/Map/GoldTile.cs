// Tile types (the tile table's ids) of the map's Gold tiles.
public class GoldTile
{
    /// <summary>
    /// A nested enum with one id, 15, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Gold = 15,
    }
}
