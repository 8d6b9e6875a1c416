// Tile types (the tile table's ids) of the map's Forest tiles.
public class ForestTile
{
    /// <summary>
    /// A nested enum with two consecutive ids, 20 and 21, from the tile table.
    /// </summary>
    public enum Tile
    {
        Forest0 = 20,
        Forest1 = 21,
    }
}
