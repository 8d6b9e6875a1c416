// Pages of the jail execute pop window ("page_state")
public enum JailPopPageState
{
    /// <summary>
    /// Being 0, the execute page is also default(JailPopPageState).
    /// </summary>
    JAIL_EXECUTE_PAGE_STATE = 0,
    JAIL_OTHER_PAGE_STATE = 1,
}
