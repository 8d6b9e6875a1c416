// Icons of ICON_TYPE.WORLD_MAP_SCENE_POP for the tile buttons of the world map
public enum Popup_Icon_Type
{
    /// <summary>
    /// Numbered from 1 with no gaps up to 17, so an icon value of 0 matches no member.
    /// </summary>
    OCCUPY = 1,
    SCOUT = 2,
    ATTACK = 3,
    RALLY_WAR = 4,
    REINFORCE = 5,
    TRANSPORT = 6,
    REINFORCEMENT = 7,
    VIEW_CITY = 8,
    MOVE = 9,
    CAMPS = 10,
    CAMP_TROOP = 11,
    RECALL = 12,
    CAPTURE = 13,
    IDOL = 14,
    BOOKMARK_BEFORE = 15,
    INFORMATION = 16,
    PROFILE = 17,
}

// Server types and tile types of a world map tile, as SVR_WILD_TYPE where they meet
public static class MapTileType
{
    /// <summary>
    /// Each is already cast to int, so a server wild type compares with these tile types directly.
    /// </summary>
    public const int SPACE_TILE = (int)SVR_WILD_TYPE.NORMAL;
    public const int CITY = (int)SVR_WILD_TYPE.CITY;
    public const int RESOURCE = (int)SVR_WILD_TYPE.RESOURCE_STATION;
    public const int NEST = (int)SVR_WILD_TYPE.MONSTER_NEST;
    public const int VILLAGE = (int)SVR_WILD_TYPE.THRONE;
    public const int CAMP = (int)SVR_WILD_TYPE.CAMP;
    public const int IDOL = (int)SVR_WILD_TYPE.IDOL;
    /// <summary>
    /// RUIN and STARRY_SKY have no SVR_WILD_TYPE member behind them; no server type may take 13 or
    /// 14, or one check would match both.
    /// </summary>
    public const int RUIN = 13;
    public const int STARRY_SKY = 14;
}

// States of an idol tile (m_status)
public enum IdolStatus
{
    /// <summary>
    /// Zero is the enum default, so an idol status that was never set reads as not captured.
    /// </summary>
    STATUS_NOT_CAPTURED = 0,
    STATUS_PROTECTED = 1,
    STATUS_CAPTURED = 2,
    STATUS_RECAPTURE = 3,
}

// States of a manor tile (m_status)
public static class ManorStatus
{
    /// <summary>
    /// There is no constant for 0, so a manor with status 0 matches neither.
    /// </summary>
    public const int STATUS_OCCUPIED = 1;
    public const int STATUS_FIRE = 2;
}

// Relations of a tile's alliance to the player's (m_alliance_relation, svr_diplomacy_list's type as AllianceModel and
// AllianceDiplomacy read it: 0 none (neutral, not listed), 1 hostile, 2 territory union, 3 friendly)
public enum ZhunDaoAllianceRelationType
{
    /// <summary>
    /// NONE_RELTION is 0 and the enum default; the numbers must stay equal to the server's type
    /// values.
    /// </summary>
    NONE_RELTION = 0,
    ENEMY_ALLIANCE = 1,
    S_TERRITORY_UNION = 2,
    QINYI_HEZHU = 3,
}

// Icons of ICON_TYPE.ICON_SMALL_TEXTURE of the tile pages
public enum Index_Icon_Small_Texture_Index_Type
{
    RECRUIT_BG_LIST = 1,
}
