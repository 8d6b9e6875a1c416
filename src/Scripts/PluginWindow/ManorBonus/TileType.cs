// Tile kinds of a manor tile (ManorTileNeedData.m_type)
public enum TileType
{
    /// <summary>
    /// Manor is 1 and country capital is 2. No member is 0.
    /// </summary>
    TILE_MANOR = 1,
    TILE_COUNTRY_CAPITAL = 2,
}
