/*
 * Renders the event reward tip popup from the "tip_detail" entry that the controller adds to the
 * parameters. view_init caches the widgets and the tween once. view_open and view_ok_btn both call
 * SetEventRewardPage, which fills the title, icons, reach text and score. It then lays out the
 * goal progress bar and starts a coroutine that grows the bar up to the position layout gave it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThemeEventRewardTipView : WindowBaseView {
	/// <summary>
	/// Widget names passed to m_ui_container.Prepare before any of them are looked up by name.
	/// </summary>
	private static string[] needAddWidgetObj = new string[] {
		"event_reward_page",
		"pop_window_frame",
		"event_reward_list_panel",
		"event_reward_list_root",
		"reward_type_root",
		"reward_tip_root",
		"progress_bar_root",
		"event_type_root",
		"pop_window_center",
	};

	private UIPlayTween m_play_tween = null;
	private TabGroup m_event_reward_tip_tab_group = new TabGroup();
	private InstantianObjList m_event_reward_list_panel_inst = new InstantianObjList();
		
	public override void view_init (Hashtable hash_param) {
		base.view_init (hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		// The open and close tween acts on the window's own game object.
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_event_reward_tip_tab_group.AddTab (m_ui_container ["event_reward_page"].transform);
	}
	
	public override IEnumerator view_open (Hashtable hash_param) {
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		this.SetEventRewardPage(hash_param);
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
		CancelInvoke();
		yield break;
	}
	
	public void view_ok_btn(Hashtable hash_param) {
		this.SetEventRewardPage(hash_param);
	}
	
	private void SetEventRewardPage(Hashtable hash_param) {
		m_event_reward_tip_tab_group.SetTab ("event_reward_page");
		m_ui_container ["pop_window_center"] ["decorate_icon"].icon = DataUtil.GetIconName (1001, 38);
		EventRewardTipDetail tip_detail = (EventRewardTipDetail)hash_param ["tip_detail"];
		m_ui_container ["pop_window_center"] ["window_title_lb"].text = ThemeEventModel.GetEventTypeTitle (tip_detail.m_event_type);
		m_ui_container ["pop_window_center"] ["event_ui_icon"].icon = DataUtil.GetIconName (30, (int)tip_detail.m_event_ui);
		string desc_str = string.Empty;
		// Reward type 0 shows the reached goal and type 1 shows the rank. Any other type leaves
		// reach_desc as it was.
		if(tip_detail.m_reward_type == 0) {
			m_ui_container ["reward_type_root"] ["reach_desc"].text = DocmData.GetEscLabel(14153, tip_detail.m_reached_goal.ToString());
		}
		else if(tip_detail.m_reward_type == 1) {
			m_ui_container ["reward_type_root"] ["reach_desc"].text = DocmData.GetEscLabel(65079, tip_detail.m_rank.ToString());
		}
		m_ui_container ["reward_type_root"] ["score_desc"].text = Util.LongValueToCommaString (tip_detail.m_score);
		// InitProgress places the bar for the score against the goal list. The sliderValue it
		// leaves is read back below as the target of the animation.
		MyOffsetProgress offset_progress = m_ui_container ["reward_type_root"] ["point_progress_bar"].transform.GetComponent<MyOffsetProgress> ();
		offset_progress.InitProgress (tip_detail.m_goal_list, tip_detail.m_score);
		float cur_progress_bar_begin = m_ui_container["reward_type_root"]["point_progress_bar"].sliderValue;
		float cur_progress_bar_end = 0.001f;
		// Animates from 0.001 up to the value InitProgress set, so the bar grows from nearly
		// empty.
		StartCoroutine(SetGoalProgressBarAnim(cur_progress_bar_end, cur_progress_bar_begin));
		m_ui_container ["bottom_btn_status_root"] ["go_to_claim_btn"].SetTab ();
		m_ui_container ["close_btn"].active = true;
	}
	
	/// <summary>
	/// Eases the slider from begin to end over one second along a quarter sine wave. It uses
	/// realtimeSinceStartup, so a paused timeScale does not stop it. With begin 0.001 and end 0.5,
	/// after 0.5 s val = sin(π/4) ≈ 0.707, so the slider is near 0.354. The loop ends when a full
	/// second has passed and val reaches 1.
	/// </summary>
	private IEnumerator SetGoalProgressBarAnim(float begin, float end) {
		float val = 0;
		float total_lalue = end - begin;

		val = Mathf.Max(0.01f, val);	
		float begin_time = Time.realtimeSinceStartup;
		m_ui_container ["reward_type_root"] ["point_progress_bar"].sliderValue = begin;
		while (val < 1) {
			float temp = Mathf.Min(1, Time.realtimeSinceStartup - begin_time);
			val = Mathf.Sin(Mathf.PI/2 * temp);
			m_ui_container ["reward_type_root"] ["point_progress_bar"].sliderValue = begin + val * total_lalue;
			yield return new WaitForEndOfFrame();
		}
	}
}
