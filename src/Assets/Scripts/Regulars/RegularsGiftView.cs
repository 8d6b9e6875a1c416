/*
 * Shows a regular-customer gift window with the reward icon, name and count, plus a countdown to
 * the gift's vanish time. view_open stores the gift from the map and, unless it has already
 * expired, fills the widgets and starts a one-second repeating refresh. The refresh lowers the
 * remaining seconds and broadcasts a close action at zero. view_can_collect_btn answers the
 * collect request in two steps: it hides the button behind a waiting mask, then closes the mask
 * and shows the button again on failure.
 */
using UnityEngine;
using System.Collections;

public class RegularsGiftView : WindowBaseView
{
	UIPlayTween m_play_tween;

	RegularGiftData m_regulars_gift;

	/// <summary>
	/// Remaining seconds until the gift vanishes, counted down locally rather than re-read from
	/// game time.
	/// </summary>
	long m_gift_vanish_time;

	public RegularsGiftView ()
	{
	}

	public override void view_init (Hashtable map)
	{
		base.view_init (map);
		
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		
		m_ui_container.Prepare (new string[]{"collect_img"});
	}
	
	public override IEnumerator view_open (Hashtable map)
	{
		m_regulars_gift = (RegularGiftData)map ["gift"];

		// An already expired gift leaves the view inactive and starts no countdown.
		if (m_regulars_gift.m_vanish_time < TimerManager.GameTime ()) {
			yield break;
		}

		Util.SetActive (m_trans, true);
		
		SetRegularsGiftDetail (map);
		
		m_play_tween.Play (true);
	}

	public void SetRegularsGiftDetail (Hashtable map)
	{
		m_ui_container ["collect_img"].icon = m_regulars_gift.m_icon_name;
		m_ui_container ["reward_icon"].icon = m_regulars_gift.m_reward.m_icon_name;
		m_ui_container ["collect_num"].text = "" + m_regulars_gift.m_reward.m_name + " *" + m_regulars_gift.m_reward.m_num;

		// For example, a vanish time of 1000 at game time 940 gives 60 seconds.
		m_gift_vanish_time = m_regulars_gift.m_vanish_time - TimerManager.GameTime ();

		m_ui_container ["collect_time_desc"].text = DocmData.GetLabel (65035) + Util.SecToDHMS (m_gift_vanish_time);

		// Cancelling first keeps a reopened view from stacking two timers, which would count down
		// twice per second.
		CancelInvoke ("RefreshGiftVanishTime");

		InvokeRepeating ("RefreshGiftVanishTime", 1, 1);
	}

	public void RefreshGiftVanishTime ()
	{
		if (!m_ui_container [m_trans].active) {
			CancelInvoke ("RefreshGiftVanishTime");
		}
		
		m_gift_vanish_time--;

		// At zero the window asks to be closed, and view_close also cancels this timer.
		if (m_gift_vanish_time <= 0) {
			MsgManager.Broadcast (MsgHelper.Action ("RegularsGift", "action_close"), new Hashtable ());
			
			CancelInvoke ("RefreshGiftVanishTime");
		} else {
			m_ui_container ["collect_time_desc"].text = DocmData.GetLabel (65035) + Util.SecToDHMS (m_gift_vanish_time);

		}
	}
	
	public void view_can_collect_btn (Hashtable map)
	{
		int request_step;
		request_step = (int)map ["request_step"];

		Hashtable action_param;
		action_param = (Hashtable)map ["action_param"];

		Transform from_transform;
		from_transform = (Transform)action_param ["button"];

		// Step 0 hides the pressed button and opens a waiting mask placed at the button's screen
		// position and widget bounds.
		if (request_step == 0) {
			// リクエスト結果受け取り

			Hashtable mask_map;
			mask_map = new Hashtable ();

			Camera main_camera;
			main_camera = m_camera_obj.m_camera.GetComponent<Camera> ();

			Vector3 screen_pos;
			screen_pos = main_camera.WorldToScreenPoint (from_transform.position);

			mask_map.Add ("status", Mask.MaskStatus.WAIT);
			mask_map.Add ("button", from_transform);
			mask_map.Add ("bounds", NGUIMath.CalculateRelativeWidgetBounds (from_transform));
			mask_map.Add ("screen_pos", screen_pos);
			mask_map.Add ("camera", main_camera);

			m_ui_container [from_transform].active = false;

			MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_open"), mask_map);

		} else if (request_step == 1) {
			// リクエスト応答受け取り

			int return_code;
			return_code = (int)map ["return_code"];

			// A nonzero return code brings the hidden button back, and the mask closes in either
			// case.
			if (return_code != 0) {
				// リクエスト失敗

				m_ui_container [from_transform].active = true;
			}

			MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_close"), null);

			return;
		}
	}

	public override IEnumerator view_close (Hashtable map)
	{
		CancelInvoke ("RefreshGiftVanishTime");
		
		// Hiding uses the reverse tween when there is one, and otherwise just deactivates the
		// root.
		if (m_play_tween != null) {
			m_play_tween.Play (false);
		} else {
			m_ui_container [m_trans].active = false;
		}

		yield break;
	}
}
