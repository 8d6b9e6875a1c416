/*
 * Shows a pop-up with one of four pages chosen by the "page_state" value given to view_open: a
 * choice page with two buttons, a tips page with one button, a multi-device list or a warning
 * page. view_init must run first, because it prepares the widget names and builds the tab groups.
 * After that, the Set* methods only pick tabs in those groups and fill labels from the caller's
 * Hashtable. The choice, tips and multi-device pages each start a once-a-second poll that cancels
 * itself when its page is no longer active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AccountPopView : WindowBaseView
{
	public AccountPopView()
	{

	}

	/// <summary>
	/// Names handed to m_ui_container.Prepare in view_init, before any of them is looked up by
	/// name.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]
	{
		"chose_page",
		"tips_page",
		"warning_page",
		"chose_title_tab_group",
		"tips_title_tab_group",
		"have_chose_title_tab_status",
		"have_chose_not_title_tab_status",
		"have_tips_title_tab_status",
		"have_not_tips_title_tab_status",
		"btn_tab_group",
		"load_status",
		"unload_status"
	};

	private UIPlayTween m_play_tween;

	private TabGroup m_account_pop_tab_group = new TabGroup();

	private TabGroup m_chose_title_tab_group = new TabGroup();

	private TabGroup m_tips_title_tab_group = new TabGroup();

	private TabGroup m_btn_tab_group = new TabGroup();

	/// <summary>
	/// Last "status" value read by SetHaveChoseTitleTabStatus; 1 selects the load button set, any
	/// other value the unload set.
	/// </summary>
	private int m_btn_tab_status;

	private InstantianObjList m_multidevice_list_panel_inst = new InstantianObjList();

	/// <summary>
	/// Kept from the last SetMultideviceInfoRoot call so SetMultideviceListItem can read entries by
	/// the same index as the created rows.
	/// </summary>
	private List<MultiDeviceBrief> m_multi_device_brief_list;

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		// Prepare has to run before the indexer lookups below, which use these names.
		this.m_ui_container.Prepare(AccountPopView.needAddWidgetObj);
		this.m_play_tween = base.m_trans.GetComponent<UIPlayTween>();
		this.m_play_tween.tweenTarget = base.m_trans.gameObject;

		// One tab per page; view_open picks among them by name through the Set* methods.
		this.m_account_pop_tab_group.AddTab(this.m_ui_container["chose_page"].transform);
		this.m_account_pop_tab_group.AddTab(this.m_ui_container["tips_page"].transform);
		this.m_account_pop_tab_group.AddTab(this.m_ui_container["multidevice_page"].transform);
		this.m_account_pop_tab_group.AddTab(this.m_ui_container["warning_page"].transform);
		this.m_chose_title_tab_group.AddTab(this.m_ui_container["chose_title_tab_group"]["have_chose_title_tab_status"].transform);
		this.m_chose_title_tab_group.AddTab(this.m_ui_container["chose_title_tab_group"]["have_chose_not_title_tab_status"].transform);
		this.m_tips_title_tab_group.AddTab(this.m_ui_container["tips_title_tab_group"]["have_tips_title_tab_status"].transform);
		this.m_tips_title_tab_group.AddTab(this.m_ui_container["tips_title_tab_group"]["have_not_tips_title_tab_status"].transform);
		this.m_btn_tab_group.AddTab(this.m_ui_container["btn_tab_group"]["load_status"].transform);
		this.m_btn_tab_group.AddTab(this.m_ui_container["btn_tab_group"]["unload_status"].transform);
		// Rows for the multi-device list are created under multidevice_list_root in a vertical
		// layout and are filled by SetMultideviceInfoRoot.
		this.m_multidevice_list_panel_inst.Init(this.m_ui_container["multidevice_list_panel"].transform, this.m_ui_container["multidevice_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(base.m_trans, true);
		this.m_ui_container[base.m_trans].active = true;
		this.m_play_tween.Play(true);
		// Both "window_depth" and "page_state" must be present as boxed ints, since unboxing a
		// missing (null) entry throws.
		this.window_depth = (int)hash_param["window_depth"];
		int page_state = (int)hash_param["page_state"];
		// A value outside 0 to 3 still shows the window and plays the tween, but selects no page.
		switch (page_state)
		{
		case 0:
			this.SetChosePage(hash_param);
			break;
		case 1:
			this.SetTipsPage(hash_param);
			break;
		case 2:
			this.SetMultidevicePage(hash_param);
			break;
		case 3:
			this.SetWarningPage(hash_param);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// The collider returned after clicks are turned off is switched back on; without a tween,
		// the root is hidden at once instead of by playing the tween backward.
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (this.m_play_tween != null)
		{
			this.m_play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[base.m_trans].active = false;
		}
		yield break;
	}

	private void SetChosePage(Hashtable hash_param)
	{
		// Cancelling first stops repeated opens from stacking several UpdateChosePage repeats; the
		// new repeat first fires after 1 second and then every second.
		base.CancelInvoke("UpdateChosePage");
		this.m_account_pop_tab_group.SetTab("chose_page");
		// A "title_desc" entry selects the titled layout with load or unload buttons; without it,
		// the untitled layout always uses the unload buttons.
		if (hash_param.ContainsKey("title_desc"))
		{
			this.SetHaveChoseTitleTabStatus(hash_param);
		}
		else
		{
			this.SetHaveChoseNotTitleTabStatus(hash_param);
		}
		base.InvokeRepeating("UpdateChosePage", 1f, 1f);
	}

	private void UpdateChosePage()
	{
		// The poll does nothing while the page is active and stops itself once it is not.
		if (!this.m_ui_container["chose_page"].active)
		{
			base.CancelInvoke("UpdateChosePage");
			return;
		}
	}

	/// <summary>
	/// The centre text goes to the shared chose_info_root label, while the captions go under
	/// cur_tran, so only the button set the caller chose receives them.
	/// </summary>
	private void SetChoseInfoRoot(Hashtable hash_param, Transform cur_tran)
	{
		this.m_ui_container["chose_info_root"]["chose_pop_desc"].text = (string)hash_param["center_desc"];
		this.m_ui_container[cur_tran]["left_btn"]["lb"].text = (string)hash_param["left_btn_desc"];
		this.m_ui_container[cur_tran]["right_btn"]["lb"].text = (string)hash_param["right_btn_desc"];
	}

	private void SetHaveChoseTitleTabStatus(Hashtable hash_param)
	{
		this.m_chose_title_tab_group.SetTab("have_chose_title_tab_status");
		this.m_ui_container["have_chose_title_tab_status"]["window_title_desc"].text = (string)hash_param["title_desc"];
		// For example, status 1 shows load_status and writes its captions, while status 0 or 2
		// shows unload_status; a missing "status" entry makes the unboxing throw.
		this.m_btn_tab_status = (int)hash_param["status"];
		if (this.m_btn_tab_status == 1)
		{
			this.m_btn_tab_group.SetTab(this.m_ui_container["load_status"].transform);
			this.SetChoseInfoRoot(hash_param, this.m_ui_container["load_status"].transform);
		}
		else
		{
			this.m_btn_tab_group.SetTab(this.m_ui_container["unload_status"].transform);
			this.SetChoseInfoRoot(hash_param, this.m_ui_container["unload_status"].transform);
		}
	}

	public void view_close_btn(Hashtable hash_param)
	{
	}

	private void SetHaveChoseNotTitleTabStatus(Hashtable hash_param)
	{
		this.m_chose_title_tab_group.SetTab("have_chose_not_title_tab_status");
		this.m_btn_tab_group.SetTab(this.m_ui_container["unload_status"].transform);
		this.SetChoseInfoRoot(hash_param, this.m_ui_container["unload_status"].transform);
	}

	private void SetTipsPage(Hashtable hash_param)
	{
		base.CancelInvoke("UpdateTipsPage");
		this.m_account_pop_tab_group.SetTab("tips_page");
		// Body and button text are set before the title layout is picked, so both layouts get
		// them.
		this.SetTipsInfoRoot(hash_param);
		if (hash_param.ContainsKey("title_desc"))
		{
			this.SetHaveTipsTitleTabStatus(hash_param);
		}
		else
		{
			this.SetHaveNotTipsTitleTabStatus(hash_param);
		}
		base.InvokeRepeating("UpdateTipsPage", 1f, 1f);
	}

	private void UpdateTipsPage()
	{
		if (!this.m_ui_container["tips_page"].active)
		{
			base.CancelInvoke("UpdateTipsPage");
			return;
		}
	}

	private void SetTipsInfoRoot(Hashtable hash_param)
	{
		this.m_ui_container["tips_info_root"]["tips_desc"].text = (string)hash_param["center_desc"];
		this.m_ui_container["enter_btn"]["desc"].text = (string)hash_param["center_btn_desc"];
	}

	private void SetHaveTipsTitleTabStatus(Hashtable hash_param)
	{
		this.m_tips_title_tab_group.SetTab("have_tips_title_tab_status");
		this.m_ui_container["have_tips_title_tab_status"]["window_title_desc"].text = (string)hash_param["title_desc"];
	}

	private void SetHaveNotTipsTitleTabStatus(Hashtable hash_param)
	{
		this.m_tips_title_tab_group.SetTab("have_not_tips_title_tab_status");
	}

	private void SetMultidevicePage(Hashtable hash_param)
	{
		base.CancelInvoke("UpdateMultidevicePage");
		this.m_account_pop_tab_group.SetTab("multidevice_page");
		// This title is the only page text not taken from hash_param; it comes from a fixed label
		// id.
		this.m_ui_container["multidevice_page"]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(62019);
		this.SetMultideviceInfoRoot(hash_param);
		base.InvokeRepeating("UpdateMultidevicePage", 1f, 1f);
	}

	private void UpdateMultidevicePage()
	{
		if (!this.m_ui_container["multidevice_page"].active)
		{
			base.CancelInvoke("UpdateMultidevicePage");
			return;
		}
	}

	private void SetMultideviceInfoRoot(Hashtable hash_param)
	{
		List<Transform> list = new List<Transform>();
		// The list must be present under "multi_device_brief_list". One row is created per entry
		// and row i is filled from entry i, so an empty list creates no rows.
		this.m_multi_device_brief_list = (List<MultiDeviceBrief>)hash_param["multi_device_brief_list"];
		this.m_multidevice_list_panel_inst.GopInstantiate(this.m_multi_device_brief_list.Count, ref list, true, false, null);
		for (int i = 0; i < this.m_multi_device_brief_list.Count; i++)
		{
			this.SetMultideviceListItem(list[i], i);
		}
	}

	public void view_multidevice_list_item(Hashtable hash_param)
	{
	}

	private void SetMultideviceListItem(Transform trans, int index)
	{
		MultiDeviceBrief multiDeviceBrief = this.m_multi_device_brief_list[index];
		// Each row shows the entry's m_num as its index text and its desc as the hint text.
		this.m_ui_container[trans]["index_desc"].text = multiDeviceBrief.m_num.ToString();
		this.m_ui_container[trans]["index_tips_desc"].text = multiDeviceBrief.desc;
	}

	private void SetWarningPage(Hashtable hash_param)
	{
		// The warning page only switches tabs and starts no poll.
		this.m_account_pop_tab_group.SetTab("warning_page");
	}
}
