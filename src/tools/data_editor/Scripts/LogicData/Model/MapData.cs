// Map data of the march roads
public class MapData
{
    // tile types of a march road (MarchRoad.m_type)
    public enum TileType
    {
        /// <summary>
        /// The only tile type named; 0 has no name.
        /// </summary>
        TILE_CITY = 1,
    }
}
