// Pages of the rally lock window
public enum RALLY_LOCK_PAGE_TYPE
{
    /// <summary>
    /// Zero, the enum default, so a page that was never set is the lock page.
    /// </summary>
    RALLY_LOCK = 0,
}
