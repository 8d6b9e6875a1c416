// The view of a regular event's reward tip: ThemeEventRewardTip's (see EventRewardTipCtl)
public class EventRewardTipView : ThemeEventRewardTipView {
}
