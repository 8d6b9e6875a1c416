// Tile types (the tile table's ids) of the map's Stone tiles.
public class StoneTile
{
    /// <summary>
    /// A nested enum with one id, 13, which must match the tile table.
    /// </summary>
    public enum Tile
    {
        Stone1 = 13,
    }
}
