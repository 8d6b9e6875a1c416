// States of a theme event (m_theme_status), as ThemeEventStatus
public enum THEME_EVENT_STATUS
{
    /// <summary>
    /// ON_GOING takes its value from ThemeEventStatus.GOING; the names differ but the numbers
    /// match.
    /// </summary>
    PREVIEW = ThemeEventStatus.PREVIEW,
    ON_GOING = ThemeEventStatus.GOING,
    END = ThemeEventStatus.END,
}
