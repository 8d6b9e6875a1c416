/*
 * Shows the theme event tip, then retitles its window with the regular event's title.
 */
using System.Collections;

// The view of a regular event's reward tip: ThemeEventRewardTip's, titled with the regular event's title
public class EventRewardTipView : ThemeEventRewardTipView {
	public override IEnumerator view_open (Hashtable hash_param) {
		// Started, not awaited, so the title is set once base.view_open reaches its first yield.
		StartCoroutine (base.view_open (hash_param));
		m_ui_container ["pop_window_center"] ["window_title_lb"].text = EventModel.GetEventTypeTitle (((EventRewardTipDetail)hash_param ["tip_detail"]).m_event_type);
		yield break;
	}
}
