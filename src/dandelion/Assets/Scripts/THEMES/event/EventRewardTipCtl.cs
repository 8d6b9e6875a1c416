// A regular event's reward tip (PopTipsCtl, m_theme_event_type 0): the theme event's tip window, which handles the
// regular events' types too, under the name its callers open
public class EventRewardTipCtl : ThemeEventRewardTipCtl {
}
