// Pages of the guard tower window ("status")
public enum GUARD_TOWER_PAGE_STATUS
{
    /// <summary>
    /// These are the page indices of the guard tower window, counted from zero.
    /// </summary>
    INCOMING_ATTACK = 0,
    REINFORCEMENT_TRANSPORT = 1,
}
