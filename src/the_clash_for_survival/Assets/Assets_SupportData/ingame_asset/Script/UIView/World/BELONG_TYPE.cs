/*
 * Gives the belong types the numbers of MapUtil.ETileBelongType, so a cast between the two enums
 * keeps each value.
 */
namespace PldMap
{
    // Whom a tile of the map belongs to (MapTileBase.m_belong_type, MapUtil.ETileBelongType numbers).
    public enum BELONG_TYPE
    {
        BELONG_TYPE_SELF = MapUtil.ETileBelongType.TYPE_SELF,
        BELONG_TYPE_ALLY = MapUtil.ETileBelongType.TYPE_UNION,
        BELONG_TYPE_ENEMY = MapUtil.ETileBelongType.TYPE_FOE,
        BELONG_TYPE_TRIBE_BACKYARD = MapUtil.ETileBelongType.TYPE_CONFLICT,
        BELONG_TYPE_OTHER = MapUtil.ETileBelongType.TYPE_WERID,
        BELONG_TYPE_TRIBE = MapUtil.ETileBelongType.TYPE_UNKNOWN,
        /// <summary>
        /// A bare number, taken from no ETileBelongType member.
        /// </summary>
        BELONG_TYPE_ALLIANCE = 7,
    }
}
