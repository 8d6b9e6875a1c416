/*
 * Draws the knight assignment popup: a list of unassigned knights with icon, name, level and
 * salary, plus a check mark on the selected knight. Tabs are chosen by whether the player can
 * afford the cheapest knight. SetPopWindowPage takes the list from the controller's
 * "unassign_list", and SetCenterInfoRoot builds the rows. Each row's name is tagged with its
 * knight id so the controller and SetCheckBoxInfo can read it back. With no knights, a message
 * chosen by building level replaces the list. A once-a-second repeat only watches for the page
 * being hidden and then stops itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightAssignView : WindowBaseView
{
	private UIPlayTween m_play_tween;

	private int m_min_cost;

	private TabGroup m_knight_assign_window_tab_group = new TabGroup();

	private InstantianObjList m_items_list_panel_inst = new InstantianObjList();

	private List<KnightDetail> m_unassign_list = new List<KnightDetail>();

	public KnightAssignView()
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
		m_knight_assign_window_tab_group.AddTab(m_ui_container["pop_window_page"].transform);
		m_items_list_panel_inst.Init(m_ui_container["items_list_panel"].transform, m_ui_container["items_list_root"].transform, null, 300f, 0f, 1, InstantianObjList.ScrollDirection.Vertical);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		int num = 0;
		// The switch has a single case on a constant, so SetPopWindowPage always runs.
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
		// Cancelled first, so reopening never stacks a second repeating UpdatePopWindowPage.
		CancelInvoke("UpdatePopWindowPage");
		m_knight_assign_window_tab_group.SetTab("pop_window_page");
		m_unassign_list = (List<KnightDetail>)hash_param["unassign_list"];
		SetCenterInfoRoot(hash_param);
		InvokeRepeating("UpdatePopWindowPage", 1f, 1f);
	}

	private void UpdatePopWindowPage()
	{
		// The repeat does nothing but stop itself once the page is no longer active.
		if (!m_ui_container["pop_window_page"].active)
		{
			CancelInvoke("UpdatePopWindowPage");
		}
	}

	public void view_close_btn(Hashtable hash_param)
	{
	}

	private void SetCenterInfoRoot(Hashtable hash_param)
	{
		List<Transform> list = new List<Transform>();
		if (m_unassign_list.Count > 0)
		{
			// The last knight's salary is taken as the minimum cost, which relies on the order of
			// the list from KnightModel.
			m_min_cost = m_unassign_list[m_unassign_list.Count - 1].m_salary;
		}
		if (m_unassign_list.Count > 0)
		{
			List<Resource> resoureList = UserData.GetResoureList();
			// Compares the minimum cost with the owned amount of the first resource. With 500
			// owned and a minimum cost of 800, the no-knight tab shows while the knight list below
			// is still built.
			if (resoureList[0].m_own < m_min_cost)
			{
				m_ui_container["no_knight_tab_status"].SetTab();
			}
			else
			{
				m_ui_container["knight_assign_tab_status"].SetTab();
			}
			m_ui_container["knight_list_tab_status"].SetTab();
			// Creates one row per knight. Rows are filled by index, so row i shows
			// m_unassign_list[i].
			m_items_list_panel_inst.GopInstantiate(m_unassign_list.Count, ref list, true);
			for (int i = 0; i < list.Count; i++)
			{
				SetItemsListItem(list[i], i);
			}
			// Checks the first knight, which is the controller's default selection.
			SetCheckBoxInfo(m_unassign_list[0].m_id);
		}
		else
		{
			m_ui_container["no_knight_tab_status"].SetTab();
			m_ui_container["no_knight_list_tab_status"].SetTab();
			// Compares function 3's current maximum level with the game's maximum. Label 20044 is
			// shown when the maximum is reached, and 20043 otherwise.
			int maxLevelByFunction = BuildingModel.GetMaxLevelByFunction(3);
			int gameMaxLvByFunction = BuildingModel.GetGameMaxLvByFunction(3);
			if (maxLevelByFunction >= gameMaxLvByFunction)
			{
				m_ui_container["no_knight_list_tab_status"]["desc"].text = DocmData.GetLabel(20044);
			}
			else
			{
				m_ui_container["no_knight_list_tab_status"]["desc"].text = DocmData.GetLabel(20043);
			}
		}
	}

	private void SetItemsListItem(Transform trans, int index)
	{
		KnightDetail knightDetail = m_unassign_list[index];
		// Prepends the knight id as a parameter to the row name. GetParamList later returns it as
		// the first element, both here and in the controller.
		trans.name = Util.AddParam(knightDetail.m_id) + trans.name;
		m_ui_container[trans]["item_icon"].icon = knightDetail.m_icon_name_small;
		m_ui_container[trans]["item_name_desc"].text = knightDetail.m_name;
		m_ui_container[trans]["item_level_desc"].text = DocmData.GetEscLabel(6, knightDetail.m_level.ToString());
		m_ui_container[trans]["item_requir_desc"].text = DocmData.GetEscLabel(20040, knightDetail.m_salary.ToString());
	}

	public void view_item_check_box_btn(Hashtable hash_param)
	{
		// "knight_id" is added by the controller's check box action before it renders this view.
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
			// Rows whose names carry no parameters are left untouched. Every other row is checked
			// only when its id matches, so with unique ids exactly one row shows as selected.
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

	public void view_assign_btn(Hashtable hash_param)
	{
	}
}
