// Tile kinds of a manor tile (ManorTileNeedData.m_type), as TileType
public static class ManorType
{
    /// <summary>
    /// EMPIRE is the tile kind compared with a manor tile's m_type value.
    /// </summary>
    public const int EMPIRE = 2;
}
