// Scout levels of a scout report (ReportParamScout.m_scout_level)
public enum SCOUT_TYPE
{
    /// <summary>
    /// Levels run 1 to 10 and equal their integer values, so (SCOUT_TYPE)m_scout_level casts
    /// directly; 0 has no member.
    /// </summary>
    SCOUT_LEVEL_ONE = 1,
    SCOUT_LEVEL_TWO = 2,
    SCOUT_LEVEL_THREE = 3,
    SCOUT_LEVEL_FOUR = 4,
    SCOUT_LEVEL_FIVE = 5,
    SCOUT_LEVEL_SIX = 6,
    SCOUT_LEVEL_SEVEN = 7,
    SCOUT_LEVEL_EIGHT = 8,
    SCOUT_LEVEL_NINE = 9,
    SCOUT_LEVEL_TEN = 10,
}

// Icon series of the troops, knights and dragons of a report (series * 1000 + id)
public enum MONSTER_SERIES_ICON
{
    /// <summary>
    /// With BASIC at 0, series * 1000 + id is just the id; for example, id 7 gives icon 7.
    /// </summary>
    BASIC = 0,
}

// Wild types of a report's target (ReportDetail.m_target_wild_type), beside WILD_NORMAL_TYPE
public enum OCCUPY_WILD_TYPE
{
    /// <summary>
    /// These numbers share m_target_wild_type with WILD_ID; THRONE is 20 in both enums.
    /// </summary>
    THRONE = 20,
    OLD_THRONE = 22,
    GARRISON = 110,
    GEM_MINE = 112,
    GUARDIAN = 113,
    ALIEN_PASS = 114,
    DESERTED_VILLAGE = 115,
    SPECIAL_SCOUT = 116,
}

// Wild ids of a report's target (ReportDetail.m_target_wild_type)
public enum WILD_ID
{
    /// <summary>
    /// Equal to OCCUPY_WILD_TYPE.THRONE, so a target type of 20 casts to THRONE in either enum.
    /// </summary>
    THRONE = 20,
    WASTELAND = 117,
    ROYAL_CHALLENGE = 118,
}

// Result icons of ICON_TYPE.ENERMY_ATTACK_RESULT_SMALL, as REPORT_RESULT
public enum REPORT_DEFAULT_RESULT
{
    /// <summary>
    /// WIN 0 and LOSE 1 follow the REPORT_RESULT numbers that the icon lookup receives.
    /// </summary>
    WIN = 0,
    LOSE = 1,
}

// Report type icons of ICON_TYPE.REPORT_TYPE, as REPORT_ICON
public enum REPORT_ICON_TYPE
{
    ATTACK = 1,
    SCOUT = 3,
}

// Knight positions of a report knight (ReportKnight.m_knight_pos)
public enum KNIGHT_SKILL_ROLE
{
    /// <summary>
    /// Only position 3 is named; any other m_knight_pos value has no member here.
    /// </summary>
    TROOP = 3,
}

// Troop or trap of a report troop (TroopSize.m_troop_type)
public enum TROOP_TRAP_CATEGORY
{
    /// <summary>
    /// The only two m_troop_type values named: 0 troop, 1 trap.
    /// </summary>
    TROOP = 0,
    TRAP = 1,
}

// Tip kinds of TipDetail.m_tip_type
public enum Tip_Type
{
    TIP_FLOAT_SERVER = 1,
}

// Tip contents of TipDetail.m_content_type
public enum Tip_Content_Type
{
    CONTENT_ID_REPORT_SHARE = 1011,
}

// Icons of ICON_TYPE.ICON_MISSING for the player's tips
public enum PLAYER_ICON_ID
{
    ICON_REPORT = 18,
}

// Sounds of TipDetail.m_music
public enum MUSIC_ID
{
    ALERT_INFO = 113,
}

// Tile types of a report's target (ReportDetail.m_target_wild_tile_type)
public enum TILE_TYPE
{
    BARBARIAN_VILLAGE = 1,
}
