/*
 * Builds and animates the guide warning window for its controller. view_init prepares the named
 * widgets and registers warning_page as the only tab. view_open makes the window clickable, plays
 * the open tween, fills the page and closes all windows; view_close plays the tween back or hides
 * the root. SetWarningPage sets the speaker icon, the text and the mask strength. It then starts a
 * once-a-second check that cancels itself when the page is no longer active.
 */
using System.Collections;
using UnityEngine;

public class GuideWarningView : WindowBaseView
{
	public GuideWarningView()
	{
	}
	
	private static string[] needAddWidgetObj = new string[] 
	{
		"warning_page",
		"frame",
	};
	
	public override void view_init(Hashtable hash_param)
	{
		window_depth = Const.LAYER_BASIC + 88;
		base.view_init(hash_param);
		
		m_ui_container.Prepare(needAddWidgetObj);
		
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		// The tween targets this window's own root object, so Play(true) and Play(false) animate
		// the whole window.
		m_play_tween.tweenTarget = m_trans.gameObject;

		m_guide_warning_tab_group.AddTab(m_ui_container["warning_page"].transform);
	}
	
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		
		int page_state = 0;
		// page_state is fixed at 0, so this always fills the warning page.
		switch (page_state)
		{
			case 0:
				SetWarningPage(hash_param);
				break;
			default:
				break;
		}

		// This runs after the page is filled and the open tween has started.
		MdUtil.CloseAllWindow(string.Empty);
		yield break;
	}
	
	public override IEnumerator view_close(Hashtable hash_param)
	{
		// The collider returned by SetClickable is enabled again after clicks are turned off.
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			// Without a tween the root is hidden at once instead of being animated out.
			m_ui_container[m_trans].active = false;
		}
		// This also stops the repeating UpdateWarningPage started in SetWarningPage.
		CancelInvoke();
		yield break;
	}
	
	private void SetWarningPage(Hashtable hash_param)
	{
		// Cancelling first keeps repeated opens from stacking several repeating invokes.
		CancelInvoke("UpdateWarningPage");
		IconCtrl.LoadIcon(m_ui_container["frame"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_BG, 40), false);
		// The controller always adds "text", as an empty string if none was given, so this cast
		// finds a string.
		string texture_path = (string)hash_param["text"];
		bool need_mask = false;
		if (hash_param.Contains("layer"))
		{
			// need_mask is true whenever the "layer" key exists, whatever its value.
			need_mask = hash_param.Contains("layer");
		}
		m_guide_warning_tab_group.SetTab("warning_page");
		m_ui_container["speaker_box"]["speaker_icon"].icon = DataUtil.GetIconName(ICON_TYPE.NEW_HAND_GUIDE_PEOPLE, 1);
		m_ui_container["speaker_box"]["speaker_icon"].MakePixelPerfect();
		m_ui_container["label_root"]["new_hand_desc"].text = texture_path;
		if (need_mask)
		{
			// 150/256 is about 0.59, so the mask dims the background; 0.01 below leaves it nearly
			// invisible.
			m_ui_container["ui_mask_layer"].alpha = 150.0f / 256.0f;
		}
		else
		{
			m_ui_container["ui_mask_layer"].alpha = 0.01f;
		}
		// The first check runs after one second and then every second.
		InvokeRepeating("UpdateWarningPage", 1f, 1f);
	}
	
	private void UpdateWarningPage()
	{
		if (!m_ui_container["warning_page"].active)
		{
			CancelInvoke("UpdateWarningPage");
			return;
		}
	}
	
	/// <summary>
	/// The continue button does nothing here; GuideWarningCtl.action_continue_btn does the work.
	/// </summary>
	public void view_continue_btn(Hashtable hash_param)
	{
        return;
	}

	private UIPlayTween m_play_tween = null;
	private TabGroup m_guide_warning_tab_group = new TabGroup();
}
