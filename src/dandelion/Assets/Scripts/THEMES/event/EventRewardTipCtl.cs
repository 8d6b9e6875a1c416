/*
 * Remembers which regular event the tip is for and, on claim, broadcasts an open of the Event
 * window at that event's detail tab. action_open must run first, since the claim reads the event
 * type stored there.
 */
using System.Collections;
using System.Collections.Generic;

// A regular event's reward tip (PopTipsCtl, m_theme_event_type 0): the theme event's tip window, whose claim opens the
// event's detail in Event (as MailDetail's event brief opens it)
public class EventRewardTipCtl : ThemeEventRewardTipCtl {
	private int m_event_type;

	public override IEnumerator action_open (Hashtable hash_param) {
		// Only the first tip's event type is kept; later tips in the list are not read.
		m_event_type = ((List<EventRewardTipDetail>)hash_param ["reward_tip_list"]) [0].m_event_type;
		yield return StartCoroutine (base.action_open (hash_param));
	}

	public new IEnumerator action_go_to_claim_btn (Hashtable hash_param) {
		hash_param.Clear ();
		hash_param.Add ("page_state", EVENT_PAGE.EVENT_DETAIL_PAGE);
		hash_param.Add ("event_type", m_event_type);
		hash_param.Add ("tab_state", EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
		MsgManager.Broadcast (MsgHelper.Action ("Event", "action_open"), hash_param);
		MdUtil.CloseAllWindow ("Event");
		yield break;
	}
}
