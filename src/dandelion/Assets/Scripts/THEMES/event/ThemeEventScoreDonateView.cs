/*
 * Lets the player pick how many event points to donate. A slider and a text field are kept in
 * step, limited to the total score taken on open. A tab group switches between an active and a
 * gray donate button depending on whether the amount is above zero. The amount lives in
 * m_event_score_donate: both handlers write it, and view_donate_btn broadcasts it to the
 * controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThemeEventScoreDonateView : WindowBaseView {
	private int m_event_total_scores = 0;
	private int m_event_score_donate = 0;
	private int m_goal = 0;
	private UIPlayTween m_play_tween = null;
	private int m_target_uid = -1;

	/// <summary>
	/// Holds the active and the gray donate button. Setting one tab shows exactly one of them.
	/// </summary>
	private TabGroup m_btn_group = new TabGroup ();

	public override void view_init (Hashtable hash_param) {
		base.view_init (hash_param);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_btn_group.AddTab (m_ui_container ["donate_btn_status"] ["donate_btn"].transform);
		m_btn_group.AddTab (m_ui_container ["donate_btn_status"] ["donate_gray_btn"].transform);
	}
	
	public override IEnumerator view_open (Hashtable hash_param) {
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		
		m_play_tween.Play(true);
		m_event_total_scores = (int)hash_param["total_score"];
		m_goal = (int)hash_param ["goal"];
		m_target_uid = (int)hash_param ["target_uid"];
		// Starts on the gray button because the slider and the text field are reset to zero below.
		m_btn_group.SetTab (m_ui_container ["donate_btn_status"] ["donate_gray_btn"].transform);
		this.SetDonatePage ();
		yield break;
	}
	
	public override IEnumerator view_close (Hashtable hash_param) {
		BoxCollider total_clickable = UiUtil.SetClickable(transform, false);
		if (total_clickable != null) {
			total_clickable.enabled = true;
		}
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	public IEnumerator view_donate_btn(Hashtable hash_param) {
		Hashtable param = new Hashtable ();
		// Sends the amount last written by either handler.
		param.Add ("donate_score", m_event_score_donate);
		MsgManager.Broadcast(MsgHelper.Action ("ThemeEventScoreDonate", "action_donate_btn_callback"), param);
		yield break;
	}

	private void SetDonatePage () {
		// The handlers are detached while the slider and text field are reset to zero and attached
		// again afterwards, so the reset values are not run through them.
		m_ui_container ["donate_page"]["info_root"]["slider_bar"].sliderCallBack = null;
		m_ui_container ["donate_page"]["info_root"]["short_input"].inputCallBack = null;
		m_ui_container ["donate_page"]["info_root"]["slider_bar"].sliderValue = 0f;
		m_ui_container ["donate_page"]["short_input"].input.value = "0";
		m_ui_container ["donate_page"]["info_root"]["slider_bar"].sliderCallBack = new EventDelegate.Callback(this.ManageSliderCallBack);
		m_ui_container ["donate_page"]["info_root"]["short_input"].inputCallBack = new EventDelegate.Callback(this.ManageInputCallBack);
		m_ui_container ["info_root"] ["extra_point_desc"].text = m_event_total_scores.ToString ();
		UiUtil.SetWidgetLeftRight (m_ui_container ["info_root"] ["donate_desc"].transform, m_ui_container ["info_root"] ["extra_point_desc"].transform, 5f, true);
	}

	/// <summary>
	/// Maps slider position 0..1 to a whole amount by rounding max times the value. For example,
	/// max 250 at 0.3 gives 75. The text field shows the amount with comma grouping, and the button
	/// tab follows whether it is above zero.
	/// </summary>
	private void SliderCallBack (UITransform parent, int max) {
		float val = parent ["info_root"] ["slider_bar"].sliderValue;
		int result = Mathf.RoundToInt (max * val);
		if (result < 1) {
			result = 0;
		}
		parent ["info_root"] ["short_input"].input.value = Util.LongValueToCommaString(result);
		m_event_score_donate = result;
		if (m_event_score_donate > 0) {
			m_btn_group.SetTab(m_ui_container ["donate_btn_status"] ["donate_btn"].transform);
		}
		else {
			m_btn_group.SetTab(m_ui_container ["donate_btn_status"] ["donate_gray_btn"].transform);
		}
	}
	
	/// <summary>
	/// Reads the typed text, removes comma grouping and clamps the count to 0..max. It then moves
	/// the slider to (count - 1) / (max - 1): with max 101, input "51" puts the slider at 0.5. If
	/// int.TryParse rejects the text, count stays 0. The text is rewritten with comma grouping, and
	/// the button tab follows whether the count is above zero.
	/// </summary>
	private void InputCallBack (UITransform parent, int max) {
		string text = parent ["info_root"] ["short_input"].text;
		text = Util.CommaStringToLongValue(text).ToString();
		int count;
		count = 0;
		if (string.IsNullOrEmpty (text)) {
			text = "0";
		}
		int.TryParse (text, out count);
		count = Mathf.Clamp (count, 0, max);
		float val;
		val = 0f;
		// Avoids dividing by max - 1 when max is 0 or 1. In that case the slider is left at 0.
		if (max > 1) {
			val = (float)(count - 1) / (max - 1);
		}
		parent ["info_root"] ["slider_bar"].sliderValue = val;
		parent ["info_root"] ["short_input"].input.value = Util.LongValueToCommaString(count);
		m_event_score_donate = count;
		if (m_event_score_donate > 0) {
			m_btn_group.SetTab(m_ui_container ["donate_btn_status"] ["donate_btn"].transform);
		}
		else {
			m_btn_group.SetTab(m_ui_container ["donate_btn_status"] ["donate_gray_btn"].transform);
		}
	}
	
	/// <summary>
	/// These wrappers bind the handlers to the donate page and use the total score as the limit,
	/// because EventDelegate.Callback takes no arguments.
	/// </summary>
	private void ManageInputCallBack() {
		InputCallBack (m_ui_container["donate_page"], m_event_total_scores);
	}
	
	private void ManageSliderCallBack() {
		SliderCallBack (m_ui_container["donate_page"], m_event_total_scores);
	}
}
