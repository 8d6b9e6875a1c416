/*
 * Renders the prison window: a fixed title, a tips line naming the tile's owner (with the alliance
 * when there is one) and one instantiated row per jail brief. Open plays the show tween and fills
 * the page, then starts a one-second repeating check. The check cancels itself once the page is
 * inactive. Close disables clickability except for the returned collider and plays the hide tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrisonView : WindowBaseView
{
	private static string[] needAddWidgetObj = new string[] { "prison_page" };

	private UIPlayTween m_play_tween;

	private List<JailBrief> m_jail_brief_list;

	private TabGroup m_prison_tab_group = new TabGroup();

	private InstantianObjList m_hero_brief_list_panel_inst = new InstantianObjList();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_prison_tab_group.AddTab(m_ui_container["prison_page"].transform);
		// Rows are placed under hero_brief_list_root in a single vertical column.
		m_hero_brief_list_panel_inst.Init(m_ui_container["hero_brief_list_panel"].transform, m_ui_container["hero_brief_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		switch (0)
		{
		case 0:
			SetPrisonPage(hash_param);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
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
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	private void SetPrisonPage(Hashtable hash_param)
	{
		// Cancelling before InvokeRepeating keeps reopening from stacking several repeating calls.
		CancelInvoke("UpdatePrisonPage");
		m_prison_tab_group.SetTab("prison_page");
		m_ui_container["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(33131);
		SetPrisonInfoRoot(hash_param);
		// The first call comes after 1 second, then once every second until UpdatePrisonPage
		// cancels it.
		InvokeRepeating("UpdatePrisonPage", 1f, 1f);
	}

	private void UpdatePrisonPage()
	{
		if (!m_ui_container["prison_page"].active)
		{
			CancelInvoke("UpdatePrisonPage");
		}
	}

	public void view_close_btn(Hashtable hash_param)
	{
	}

	private void SetPrisonInfoRoot(Hashtable hash_param)
	{
		// Kept in a field because SetHeroBriefListItem indexes into it by row.
		m_jail_brief_list = (List<JailBrief>)hash_param["jail_brief_list"];
		MapTileBase maxTileBase = (MapTileBase)hash_param["map_tile_base"];
		string escLabel = string.Empty;
		// The owner line includes the alliance only when the alliance id is positive and its
		// nickname is non-empty; otherwise it is the owner name alone.
		if (maxTileBase.m_alliance_id > 0 && !string.IsNullOrEmpty(maxTileBase.m_alliance_nick_name))
		{
			// The nickname and owner name are joined with "&" into a single argument string for
			// GetEscLabel.
			escLabel = DocmData.GetEscLabel(76, maxTileBase.m_alliance_nick_name + "&" + maxTileBase.m_owner_name);
		}
		else
		{
			escLabel = maxTileBase.m_owner_name;
		}
		m_ui_container["prison_info_root"]["prison_tips_desc"].text = DocmData.GetEscLabel(33135, escLabel);
		List<Transform> list = new List<Transform>();
		// GopInstantiate fills list with one transform per brief, and the loop below fills row i
		// from brief i.
		m_hero_brief_list_panel_inst.GopInstantiate(m_jail_brief_list.Count, ref list, true, false, null);
		for (int i = 0; i < m_jail_brief_list.Count; i++)
		{
			SetHeroBriefListItem(list[i], i);
		}
	}

	private void SetHeroBriefListItem(Transform trans, int index)
	{
		JailBrief jailBrief = m_jail_brief_list[index];
		m_ui_container[trans]["hero_icon"].icon = jailBrief.m_dragon_small_icon_name;
		// The dragon name and level are joined with "&" into one argument string for the label.
		m_ui_container[trans]["hero_name_level_desc"].text = DocmData.GetEscLabel(3, jailBrief.m_dragon_name + "&" + jailBrief.m_dragon_level);
		// The last argument is true only when the brief has a non-empty alliance nickname.
		m_ui_container[trans]["owner_desc"].text = DataUtil.GetFullUserName(jailBrief.m_playr_name, jailBrief.m_kid, jailBrief.m_alliance_nickname, !string.IsNullOrEmpty(jailBrief.m_alliance_nickname));
	}
}
