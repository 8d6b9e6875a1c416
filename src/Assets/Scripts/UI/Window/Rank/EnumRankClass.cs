// Rank lists of the rank window (RANK_CLASS numbers).
public enum EnumRankClass
{
    /// <summary>
    /// Values equal RANK_CLASS's, so a cast converts either way.
    /// </summary>
    Kingdom = RANK_CLASS.PLAYER_RANK,
    Alliance = RANK_CLASS.ALLIANCE_RANK,
}
