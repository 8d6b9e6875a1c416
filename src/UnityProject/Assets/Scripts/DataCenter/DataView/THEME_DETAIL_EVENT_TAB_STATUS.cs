// Tabs of the theme event detail page ("theme_detail_page")
public enum THEME_DETAIL_EVENT_TAB_STATUS
{
    /// <summary>
    /// No member is 0, so a default value of this enum names no tab.
    /// </summary>
    THEME_DETAIL_EVENT_TAB_2 = 1,
}
