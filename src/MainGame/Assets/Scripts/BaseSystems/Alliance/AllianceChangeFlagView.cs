/*
 * Drives the alliance flag picker. view_open takes the gem count, flag list, edit permission and
 * current flag from its map, builds one horizontal list item per flag and highlights the current
 * one. Tapping an item or swiping the large preview sprite both lead to SetSelectedIcon, which
 * moves the highlight, swaps the preview and picks the button state. m_last_select_index and
 * m_cur_display_idx are shared state: SetIconItemValue sets them during open, and the swipe
 * handlers read m_cur_display_idx to pick the neighbour they broadcast with
 * "action_drag_big_icon".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceChangeFlagView : WindowBaseView
{
	/// <summary>
	/// Widget names registered with the container in view_init; the lookups by these names in
	/// view_init and view_open expect Prepare to have run first.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]
	{
		"select_alliance_flag_sp",
		"gem_root",
		"gem_lb",
		"item_info",
		"own_num",
		"edit_tab_group",
		"can_edit_tab_root",
		"can_not_edit_root",
		"edit_btn_tab_group",
		"buy_use_status",
		"use_status",
		"flag_change_list_panel",
		"flag_change_list_root"
	};

	private UIPlayTween play_tween;

	private TabGroupGameobject m_edit_tab_group;

	private TabGroupGameobject m_edit_btn_tab_group;

	private List<SelectIconItem> m_icon_list;

	private InstantianObjList m_icon_list_obj = new InstantianObjList();

	private string m_icon_name_str = "flag_change_list_item";

	private List<Transform> m_item_trans_list = new List<Transform>();

	/// <summary>
	/// Index of the item whose select_flag_tab is on, so SetSelectedIcon can switch that one off
	/// before lighting a new one.
	/// </summary>
	private int m_last_select_index;

	/// <summary>
	/// Flag id passed in as select_idx on open; -1 until the first open.
	/// </summary>
	private int m_cur_select_id = -1;

	/// <summary>
	/// Index the strip is scrolled to and the swipe handlers step from; it keeps its previous value
	/// (0 at first) when no item matches the current flag.
	/// </summary>
	private int m_cur_display_idx;

	public override void view_init(Hashtable map)
	{
		this.play_tween = this.m_trans.GetComponent<UIPlayTween>();
		this.m_ui_container.Prepare(AllianceChangeFlagView.needAddWidgetObj);
		this.m_edit_tab_group = this.m_ui_container["edit_tab_group"].transform.GetComponent<TabGroupGameobject>();
		this.m_edit_btn_tab_group = this.m_ui_container["edit_btn_tab_group"].transform.GetComponent<TabGroupGameobject>();
		// The list is laid out to scroll horizontally, and each created item is later named and
		// filled by SetIconItemValue.
		this.m_icon_list_obj.Init(this.m_ui_container["flag_change_list_panel"].transform, this.m_ui_container["flag_change_list_root"].transform, null, 180f, 160f, 1000, InstantianObjList.ScrollDirection.Horizontal, true);
		this.m_ui_container["AllianceChange_window_center"]["title_lb"].text = DocmData.GetLabel(28359);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(this.m_trans, true);
		this.play_tween.Play(true);
		int gems = (int)map["gems"];
		this.m_icon_list = (List<SelectIconItem>)map["icon_list"];
		bool can_edit = (bool)map["can_edit"];
		// Only the edit tab group depends on the permission; the button tab group always starts in
		// can_not_change_status until another flag is picked.
		if (can_edit)
		{
			this.m_edit_tab_group.SetTab(this.m_ui_container["can_edit_tab_root"].transform);
		}
		else
		{
			this.m_edit_tab_group.SetTab(this.m_ui_container["can_not_edit_root"].transform);
		}
		this.m_edit_btn_tab_group.SetTab(this.m_ui_container["can_not_change_status"].transform);
		this.m_ui_container["gem_lb"].text = gems.ToString();
		DataUtil.SetBtnInnerInfo(this.m_ui_container["gem_root"].transform);
		this.m_cur_select_id = (int)map["select_idx"];
		this.m_ui_container["select_alliance_flag_sp"].icon = DataUtil.GetIconName(43, this.m_cur_select_id);
		// Creates one transform per flag into m_item_trans_list; the loop below indexes that list
		// over the same range.
		this.m_icon_list_obj.GopInstantiate(this.m_icon_list.Count, ref this.m_item_trans_list, true, false, null);
		for (int i = 0; i < this.m_icon_list.Count; i++)
		{
			this.SetIconItemValue(i);
		}
		// PreviewIndex runs after the loop, so m_cur_display_idx already points at the current
		// flag when the list scrolls to it.
		this.SetBigIconDrag();
		this.m_icon_list_obj.PreviewIndex(this.m_cur_display_idx);
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	private IEnumerator view_topright_button(Hashtable hash_param)
	{
		if (this.play_tween != null)
		{
			this.play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	private void SetIconItemValue(int idx)
	{
		// The name is built from the index and the flag id, followed by the shared item suffix;
		// these are the two values the item handlers take as cur_idx and cur_id.
		this.m_item_trans_list[idx].name = string.Concat(new object[]
		{
			Util.AddParam(idx),
			Util.AddParam(this.m_icon_list[idx].m_id),
			this.m_icon_name_str
		});
		this.m_ui_container[this.m_item_trans_list[idx]]["flag_icon"].icon = DataUtil.GetIconName(43, idx);
		this.m_ui_container[this.m_item_trans_list[idx]]["flag_icon"].limit_tex_size = 140f;
		// For example, with select_idx 7 and the flag of id 7 at index 2, item 2 is highlighted
		// and both indices become 2.
		if (this.m_icon_list[idx].m_id == this.m_cur_select_id)
		{
			this.m_last_select_index = idx;
			this.m_cur_display_idx = idx;
			this.m_ui_container[this.m_item_trans_list[idx]]["select_flag_tab"].active = true;
			this.m_ui_container[this.m_item_trans_list[idx]]["unselect_flag_tab"].active = false;
		}
		else
		{
			this.m_ui_container[this.m_item_trans_list[idx]]["select_flag_tab"].active = false;
			this.m_ui_container[this.m_item_trans_list[idx]]["unselect_flag_tab"].active = true;
		}
	}

	private IEnumerator view__d__d_flag_change_list_item(Hashtable hash_param)
	{
		int cur_id = (int)hash_param["cur_id"];
		int cur_idx = (int)hash_param["cur_idx"];
		this.SetSelectedIcon(cur_id, cur_idx);
		yield return false;
		yield break;
	}

	private void view_drag_big_icon(Hashtable hash_param)
	{
		int cur_id = (int)hash_param["cur_id"];
		int cur_idx = (int)hash_param["cur_idx"];
		this.SetSelectedIcon(cur_id, cur_idx);
		// Unlike a tap, a swipe can pick an item outside the visible part of the strip, so the
		// list is scrolled to it.
		this.m_icon_list_obj.PreviewIndex(this.m_cur_display_idx);
	}

	private void SetSelectedIcon(int cur_id, int cur_idx)
	{
		// Turning off the previous highlight first keeps exactly one item marked; picking the same
		// item just switches it off and on again.
		this.m_ui_container[this.m_item_trans_list[this.m_last_select_index]]["select_flag_tab"].active = false;
		this.m_ui_container[this.m_item_trans_list[cur_idx]]["select_flag_tab"].active = true;
		this.m_ui_container["select_alliance_flag_sp"].icon = DataUtil.GetIconName(43, cur_id);
		this.m_last_select_index = cur_idx;
		this.m_cur_display_idx = cur_idx;
		// Choosing the entry that matches m_cur_select_id shows can_not_change_status again; any
		// other shows buy_use_status.
		if (cur_idx == this.m_cur_select_id)
		{
			this.m_edit_btn_tab_group.SetTab(this.m_ui_container["can_not_change_status"].transform);
		}
		else
		{
			this.m_edit_btn_tab_group.SetTab(this.m_ui_container["buy_use_status"].transform);
		}
	}

	private void SetBigIconDrag()
	{
		// The drag component is added only once, but the callbacks are set again on every open so
		// they point at this view.
		AllianceFlagIconDrag bigIcon = this.m_ui_container["select_alliance_flag_sp"].gameObject.GetComponent<AllianceFlagIconDrag>();
		if (bigIcon == null)
		{
			bigIcon = this.m_ui_container["select_alliance_flag_sp"].gameObject.AddComponent<AllianceFlagIconDrag>();
		}
		bigIcon.DragLeftCallback = new Callback(this.BigIconDragLeft);
		bigIcon.DragRightCallback = new Callback(this.BigIconDragRight);
		bigIcon.OnDragCallback = new Callback<Vector2>(this.IconOnDrag);
	}

	private void IconOnDrag(Vector2 delta)
	{
		Debug.Log("delta.x = " + delta.x + ",delta.y = " + delta.y);
		Transform icon = this.m_ui_container["select_alliance_flag_sp"].transform;
		Vector3 v = icon.localPosition;
		Vector3 vector = new Vector3(v.x + delta.x, v.y, v.z);
	}

	private void BigIconDragLeft()
	{
		// Swiping left moves to the next item; for example, with 5 items and m_cur_display_idx at
		// 4 there is no next one, so nothing is sent.
		if (this.m_cur_display_idx == this.m_item_trans_list.Count - 1)
		{
			return;
		}
		// The neighbour's transform is only reported as "button" in the broadcast; the selection
		// change is left to whatever handles action_drag_big_icon.
		Transform transform = this.m_ui_container[this.m_item_trans_list[this.m_cur_display_idx + 1]].transform;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("button", transform);
		MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_drag_big_icon"), hashtable);
	}

	private void BigIconDragRight()
	{
		// Swiping right moves to the previous item and stops at index 0.
		if (this.m_cur_display_idx == 0)
		{
			return;
		}
		Transform transform = this.m_ui_container[this.m_item_trans_list[this.m_cur_display_idx - 1]].transform;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("button", transform);
		MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_drag_big_icon"), hashtable);
	}
}
