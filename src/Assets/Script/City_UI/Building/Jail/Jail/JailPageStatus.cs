// Pages of the jail window
public enum JailPageStatus
{
    /// <summary>
    /// The list page is 0, and so also the enum's default.
    /// </summary>
    JAIL_PAGE = 0,
    JAIL_DETAIL_PAGE = 1,
}
