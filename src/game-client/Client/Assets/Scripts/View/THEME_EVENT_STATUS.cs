// States of a theme event (m_theme_status), as ThemeEventStatus
public enum THEME_EVENT_STATUS
{
    PREVIEW = (int)ThemeEventStatus.PREVIEW,
    ON_GOING = (int)ThemeEventStatus.GOING,
    END = (int)ThemeEventStatus.END,
}
