/*
 * Draws the knight recall popup: one row per assigned knight with icon, name, level and position
 * name, plus a check mark on the selected knight. SetPopWindowPage reads the sorted "assign_list"
 * from the controller, builds and fills the rows, and checks the first knight. Each row's name
 * carries its knight id, which SetCheckBoxInfo and the controller parse back out. A once-a-second
 * repeat stops itself once the page is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightCallView : WindowBaseView
{
	private UIPlayTween m_play_tween;

	private List<KnightDetail> m_assign_list;

	private TabGroup m_knight_call_window_tab_group = new TabGroup();

	private InstantianObjList m_items_list_panel_inst = new InstantianObjList();

	public KnightCallView()
	{
	}

	/// <summary>
	/// These names go to m_ui_container.Prepare before "pop_window_page" is looked up for the tab
	/// group.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]{"pop_window_page"};

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_knight_call_window_tab_group.AddTab(m_ui_container["pop_window_page"].transform);
		m_items_list_panel_inst.Init(m_ui_container["items_list_panel"].transform, m_ui_container["items_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		int num = 0;
		switch (num)
		{
		case 0:
		{
			SetPopWindowPage(hash_param);
			break;
		}
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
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
			m_ui_container[m_trans].active = false;
		}
		CancelInvoke();
		yield break;
	}

	private void SetPopWindowPage(Hashtable hash_param)
	{
		// Cancelled before the new InvokeRepeating, so reopening never runs two repeats.
		CancelInvoke("UpdatePopWindowPage");
		m_knight_call_window_tab_group.SetTab("pop_window_page");
		m_assign_list = (List<KnightDetail>)hash_param["assign_list"];
		List<Transform> list = new List<Transform>();
		// Creates one row per knight. Row i is filled from m_assign_list[i], so row order follows
		// the controller's sort.
		m_items_list_panel_inst.GopInstantiate(m_assign_list.Count, ref list, true);
		for (int i = 0; i < list.Count; i++)
		{
			SetItemsListItem(list[i], i);
		}
		// Guards the index, so an empty list builds no rows and checks nothing.
		if (m_assign_list.Count > 0)
		{
			SetCheckBoxInfo(m_assign_list[0].m_id);
		}
		InvokeRepeating("UpdatePopWindowPage", 1f, 1f);
	}

	private void UpdatePopWindowPage()
	{
		if (!m_ui_container["pop_window_page"].active)
		{
			CancelInvoke("UpdatePopWindowPage");
		}
	}

	public void view_close_btn(Hashtable hash_param)
	{
	}

	private void SetItemsListItem(Transform trans, int index)
	{
		KnightDetail knightDetail = m_assign_list[index];
		// The knight id is prepended as the first name parameter, and the check box code in both
		// the view and the controller relies on it.
		trans.name = Util.AddParam(knightDetail.m_id) + trans.name;
		m_ui_container[trans]["item_icon"].icon = knightDetail.m_icon_name_small;
		m_ui_container[trans]["item_name_desc"].text = knightDetail.m_name;
		m_ui_container[trans]["item_level_desc"].text = DocmData.GetEscLabel(6, knightDetail.m_level.ToString());
		// The position name comes from KnightModel for the knight's m_pos_id and is inserted into
		// label 20014.
		m_ui_container[trans]["item_position_desc"].text = DocmData.GetEscLabel(20014, KnightModel.GetKnightPosName(knightDetail.m_pos_id));
	}

	public void view_item_check_box_btn(Hashtable hash_param)
	{
		int id = (int)hash_param["knight_id"];
		SetCheckBoxInfo(id);
	}

	private void SetCheckBoxInfo(int id)
	{
		List<Transform> transfromList = m_items_list_panel_inst.GetTransfromList();
		for (int i = 0; i < transfromList.Count; i++)
		{
			Transform transform = transfromList[i];
			List<string> paramList = Util.GetParamList(transform.name);
			// Rows without parameters are skipped. Each other row is marked selected only when its
			// id equals the chosen one.
			if (paramList.Count > 0)
			{
				int num = int.Parse(paramList[0]);
				if (num == id)
				{
					m_ui_container[transform]["item_check_box_selected_sp"].active = true;
				}
				else
				{
					m_ui_container[transform]["item_check_box_selected_sp"].active = false;
				}
			}
		}
	}

	public void view_cancel_btn(Hashtable hash_param)
	{
	}

	public void view_call_btn(Hashtable hash_param)
	{
	}
}
