/*
 * Shows a popup of past KVK events, each row giving the event's time span and a ranked list of
 * kingdoms. view_init ties a recycling scroll list to SetHistoryItemValue. view_open stores the
 * list passed as "detail_list" and asks the scroll list for one row per entry. The scroll list
 * then calls SetHistoryItemValue with each row's transform and index. Both steps read
 * m_history_detail_list, so it must be set before SetHistoryEventRankDetailPage runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KVKEventHistoryView : WindowBaseView
{
	private UIPlayTween m_play_tween;
	
	/// <summary>
	/// The fill callback reads m_history_detail_list by row index, so the row count must match that
	/// list's length.
	/// </summary>
	private DynamicScrollObjList m_history_list_panel_inst = new DynamicScrollObjList();	
	
	private List<KVKHistoryDetail> m_history_detail_list = new List<KVKHistoryDetail>();	

	public KVKEventHistoryView()
	{
	}

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		
		m_history_list_panel_inst.Init(m_ui_container["history_tab_status"]["history_list_panel"].transform, m_ui_container["history_tab_status"]["history_list_panel"]["history_list_root"].transform, SetHistoryItemValue);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		// Replaces the list the row callback reads; it has to be in place before the page is built
		// on the next line.
		m_history_detail_list = (List<KVKHistoryDetail>)hash_param["detail_list"];
		SetHistoryEventRankDetailPage(hash_param);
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
			// With no tween the root is hidden at once; with one, hiding is left to the reversed
			// tween.
			m_ui_container[m_trans].active = false;
		}
		CancelInvoke();
		yield break;
	}

	private void SetHistoryEventRankDetailPage(Hashtable hash_param)
	{
		// An empty list switches to the no-history tab and builds no rows.
		if (m_history_detail_list.Count <= 0)
		{
			m_ui_container["history_tab_status"]["have_no_history_status"].SetTab();
		}
		else
		{
			m_ui_container["history_tab_status"]["have_history_status"].SetTab();
			// The scroll list takes one template name per row, and every entry uses
			// "history_list_item". Three entries give three names, and indexes 0, 1 and 2 come
			// back to SetHistoryItemValue.
			List<string> list = new List<string>();
			for (int i = 0; i < m_history_detail_list.Count; i++)
			{
				list.Add("history_list_item");
			}
			m_history_list_panel_inst.SetItemListByMaxIdx(list, true, false);
		}
	}

	private void SetHistoryItemValue(Transform trans, int index)
	{
		KVKHistoryDetail kVKHistoryDetail = m_history_detail_list[index];
		// Both Unix times are converted to DateTime, and the two texts are joined with "&" into
		// the single argument of label 14085.
		m_ui_container[trans]["time_desc"].text = DocmData.GetEscLabel(14085, Util.UnixTimeToDateTime(kVKHistoryDetail.m_history_brief.m_begin_time) + "&" + Util.UnixTimeToDateTime(kVKHistoryDetail.m_history_brief.m_end_time));
		List<KindomResult> m_result = kVKHistoryDetail.m_result;
		int count = m_result.Count;
		float offset = 72f;
		ObjInstantian objInstantian = new ObjInstantian();
		List<Transform> resultObjList = new List<Transform>();
		Transform first_anchor = m_ui_container[trans]["rank_list_root"].transform;
		objInstantian.Init(first_anchor, offset);
		// Creates one row under rank_list_root for each kingdom result, with 72 handed to
		// ObjInstantian alongside the anchor.
		objInstantian.Instantiate(count, ref resultObjList, true);
		for (int i = 0; i < count; i++)
		{
			KindomResult kindomResult = m_result[i];
			resultObjList[i].localScale = Vector3.one;
			Transform transform = resultObjList[i];
			// The first three places (i = 0, 1, 2) show an icon from DataUtil.GetIconName(97, i)
			// instead of a number. From the fourth place on, the 1-based rank is shown as text, so
			// i = 3 shows "4".
			if (i + 1 <= 3)
			{
				m_ui_container[transform]["num_desc"].active = false;
				m_ui_container[transform]["serial_icon"].active = true;
				m_ui_container[transform]["serial_icon"].icon = DataUtil.GetIconName(97, i);
			}
			else
			{
				m_ui_container[transform]["num_desc"].active = true;
				m_ui_container[transform]["serial_icon"].active = false;
				m_ui_container[transform]["num_desc"].text = (i + 1).ToString();
			}
			// The server id gets a "K" prefix, so an m_sid of 12 shows "K12".
			m_ui_container[transform]["server_num_desc"].text = "K" + kindomResult.m_sid;
			m_ui_container[transform]["name_desc"].text = kindomResult.m_name;
			// The score column appears only when the event's brief enables rank scores.
			if (kVKHistoryDetail.m_history_brief.m_show_rank_score)
			{
				m_ui_container[transform]["points_desc"].active = true;
				m_ui_container[transform]["points_desc"].text = Util.LongValueToCommaString(kindomResult.m_score);
			}
			else
			{
				m_ui_container[transform]["points_desc"].active = false;
			}
			UISprite component = m_ui_container[transform]["bg_sp"].transform.GetComponent<UISprite>();
			// Each background gets a distinct, very low depth that rises down the list: -10000,
			// -9999, -9998 and so on.
			component.depth = i - 10000;
		}
		// Called after every rank row exists, so the layout sees the final list.
		UiUtil.SetWidgetUpDown(m_ui_container[trans]["title_root"].transform, m_ui_container[trans]["rank_list_root"].transform);
	}
}
