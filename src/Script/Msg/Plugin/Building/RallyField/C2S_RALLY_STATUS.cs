// "status" of the rally field window: the player's own rallies.
public enum C2S_RALLY_STATUS
{
    /// <summary>
    /// OFFENSIVE_RALLY, which is zero, is the only status value defined for this window.
    /// </summary>
    OFFENSIVE_RALLY = 0,
}
