/*
 * Renders the confirmation prompt from the keys that PromptInfoCtl.action_open writes: the title,
 * the content text and one of three button layouts. The layout is chosen through a tab group. Init
 * registers the single page tab and the two-button, one-button and buy layouts. Open plays the
 * show tween and fills the page. Close plays the tween in reverse, or deactivates the window when
 * no tween exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PromptInfoView : WindowBaseView
{
	private static string[] needAddWidgetObj = new string[] { "prompt_info_page", "button_tab_group", "two_btn_tab_status", "one_btn_tab_status" };

	private UIPlayTween m_play_tween;

	private TabGroup m_prompt_info_tab_group = new TabGroup();

	private TabGroup m_button_tab_group = new TabGroup();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_prompt_info_tab_group.AddTab(m_ui_container["prompt_info_page"].transform);
		m_button_tab_group.AddTab(m_ui_container["button_tab_group"]["two_btn_tab_status"].transform);
		m_button_tab_group.AddTab(m_ui_container["button_tab_group"]["one_btn_tab_status"].transform);
		// The layout tabs are later selected by these transform names through SetTab.
		m_button_tab_group.AddTab(m_ui_container["button_tab_group"]["buy_btn_tab_status"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		switch (0)
		{
		case 0:
			SetPromptInfoPage(hash_param);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	private void SetPromptInfoPage(Hashtable hash_param)
	{
		// Stops any pending repeating UpdatePromptInfoPage before the page is shown again.
		CancelInvoke("UpdatePromptInfoPage");
		m_prompt_info_tab_group.SetTab("prompt_info_page");
		string text = (string)hash_param["title_desc"];
		m_ui_container["pop_window_frame"]["window_title_desc"].text = text;
		SetBaseInfoRoot(hash_param);
	}

	private void UpdatePromptInfoPage()
	{
		// Cancels its own repetition once the page is no longer active.
		if (!m_ui_container["prompt_info_page"].active)
		{
			CancelInvoke("UpdatePromptInfoPage");
		}
	}

	public void view_close_btn(Hashtable hash_param)
	{
	}

	private void SetBaseInfoRoot(Hashtable hash_param)
	{
		string text = (string)hash_param["content_desc"];
		m_ui_container["base_info_root"]["info_desc"].text = text;
		// The close button is hidden by default and shown only in buy mode.
		m_ui_container["close_btn"].active = false;
		// These casts need both keys to be present; the controller always adds them before
		// rendering.
		int num = (int)hash_param["button_num"];
		bool flag = (bool)hash_param["buy_status"];
		// Buy mode takes priority over the button count. For example, buy_status true with
		// button_num 2 still shows the buy layout.
		if (flag)
		{
			m_ui_container["close_btn"].active = true;
			m_button_tab_group.SetTab("buy_btn_tab_status");
			string text2 = (string)hash_param["center_lb"];
			// An empty label keeps the prefab's default button text.
			if (!string.IsNullOrEmpty(text2))
			{
				m_ui_container["buy_btn_tab_status"]["buy_btn"].text = text2;
			}
			int num2 = (int)hash_param["cost_gems"];
			// The gem cost is shown as a plain integer string.
			m_ui_container["gem_num_lb"].text = num2.ToString();
		}
		else if (num == 1)
		{
			m_button_tab_group.SetTab("one_btn_tab_status");
			string text3 = (string)hash_param["center_lb"];
			if (!string.IsNullOrEmpty(text3))
			{
				m_ui_container["one_btn_tab_status"]["center_btn"].text = text3;
			}
		}
		else
		{
			m_button_tab_group.SetTab("two_btn_tab_status");
			string text4 = (string)hash_param["left_lb"];
			if (!string.IsNullOrEmpty(text4))
			{
				m_ui_container["two_btn_tab_status"]["left_btn"].text = text4;
			}
			string text5 = (string)hash_param["right_lb"];
			if (!string.IsNullOrEmpty(text5))
			{
				m_ui_container["two_btn_tab_status"]["right_btn"].text = text5;
			}
		}
	}

	private void SetTwoBtnTabStatus(Hashtable hash_param)
	{
		m_button_tab_group.SetTab("two_btn_tab_status");
	}

	public void view_right_btn(Hashtable hash_param)
	{
	}

	public void view_left_btn(Hashtable hash_param)
	{
	}

	private void SetOneBtnTabStatus(Hashtable hash_param)
	{
		m_button_tab_group.SetTab("one_btn_tab_status");
	}

	public void view_center_btn(Hashtable hash_param)
	{
	}
}
