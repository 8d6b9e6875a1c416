/// <summary>
/// Chooses between player and alliance rankings. PLAYER_RANK is the zero default.
/// </summary>
public enum RANK_CLASS
{
    PLAYER_RANK = 0,
    ALLIANCE_RANK = 1,
}
