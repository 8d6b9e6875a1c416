// Troop bonus kinds of the report bonus window, in page order
public enum TroopPosition
{
    Attack = 0,
    Life = 1,
    Defend = 2,
    /// <summary>
    /// Max equals the number of kinds before it (3), so it fits as a loop bound or array size.
    /// </summary>
    Max = 3,
}

// Pages of the report bonus detail
public enum TroopBonusDetailPage
{
    /// <summary>
    /// The two T10 pages come first (0, 1) and the normal pages follow (2, 3).
    /// </summary>
    T10_BEFORE_ATTACK = 0,
    T10_AFTER_ATTACK = 1,
    NORMAL_BEFORE_ATTACK = 2,
    NORMAL_AFTER_ATTACK = 3,
}

// Report types of the report bonus window (ReportDetail.m_type), as REPORT_TYPE
public enum TILE_USER_TYPE
{
    /// <summary>
    /// Carries the REPORT_TYPE value, so int casts match.
    /// </summary>
    IDOL = REPORT_TYPE.IDOL_ATTACK,
}
