// Whom a tile of the map belongs to (MapTileBase.m_belong_type, MapUtil.ETileBelongType numbers).
public class BelongType
{
    /// <summary>
    /// Cast to int so they compare with m_belong_type; the names here differ from
    /// ETileBelongType's.
    /// </summary>
    public const int SPACE = (int)MapUtil.ETileBelongType.UNOWNED;
    public const int SELF = (int)MapUtil.ETileBelongType.TYPE_SELF;
    public const int ALLI_FRIENDLY = (int)MapUtil.ETileBelongType.TYPE_WERID;
    public const int ALLI_ENEMEY = (int)MapUtil.ETileBelongType.TYPE_FOE;
    public const int ALLI_EWAR = (int)MapUtil.ETileBelongType.TYPE_CONFLICT;
    public const int FRIENDLY = (int)MapUtil.ETileBelongType.TYPE_UNION;
    /// <summary>
    /// A bare 8, the only value not taken from ETileBelongType.
    /// </summary>
    public const int ALLI_XWAR = 8;
}
