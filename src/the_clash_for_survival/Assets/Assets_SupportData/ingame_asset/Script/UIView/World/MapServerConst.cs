/*
 * Names the int server types a map tile can carry. They compare with ints without a cast, and 5
 * and 6 have no name here.
 */
namespace PldMap
{
    // Server types of a world map tile (MapTileBase.m_server_type)
    public static class MapServerConst
    {
        public const int EMPTY = 0;
        public const int CITY = 1;
        public const int STORE = 2;
        public const int MONSTER = 3;
        public const int RUINS = 4;
        public const int BOSS = 7;
        public const int TASK = 8;
        public const int IDOL_BANNER = 9;
        public const int MANOR = 10;
        public const int IDOL_CITY = 11;
    }
}
