// Tabs of the alliance mission window
public enum MISSION_TAB_PAGE
{
    /// <summary>
    /// DETAIL has the value 0, so an unset MISSION_TAB_PAGE field holds it.
    /// </summary>
    DETAIL = 0,
    GOAL = 1,
    MEMBER = 2,
}
