/*
 * Shows monster help: an icon, a level-and-name title and a description from the tile in the map,
 * followed by a list of help lines built from labels. SetBasicInfoRoot creates one row per help
 * line, stacks each row under the one before it, and then resizes the lower background and the
 * outer frames to fit the content. An extra elite section is shown only for elite monster tiles.
 * view_close reverses the tween, or deactivates the window if no tween exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterHelpView : WindowBaseView
{
	private UIPlayTween m_play_tween = null;

	private MapTileBase m_map_tile;
	private int m_position_id;

	private TabGroup m_monster_help_tab_group = new TabGroup();
	private static string[] needAddWidgetObj = { "monster_help_page" };
	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		// view_init requires a UIPlayTween on the window root; the null checks come later, in
		// view_close.
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_monster_help_tab_group.AddTab(m_ui_container["monster_help_page"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);

        // page_state is fixed at 0, so the switch always builds the monster help page.
        int page_state = 0;
        switch (page_state)
		{
			case 0:
				{
					SetMonsterHelpPage(hash_param);
				}
				break;
			default:
				break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider box_collider = UiUtil.SetClickable(transform, false);
		if (box_collider != null)
		{
			box_collider.enabled = true;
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
	}//view_close

	#region MonsterHelpPage
	/// <summary>
	/// 怪物帮助界面
	/// </summary>
	private void SetMonsterHelpPage(Hashtable hash_param)
	{
		m_monster_help_tab_group.SetTab("monster_help_page");

		m_map_tile = (MapTileBase)hash_param["map_tile_base"];
		m_position_id = (int)hash_param["position_id"];
		SetBasicInfoRoot(hash_param);
	}//SetMonsterHelpPage

	private void UpdateMonsterHelpPage()
	{
		// Stops the repeating invoke of this method as soon as the page is no longer active.
		if (!m_ui_container["monster_help_page"].active)
		{
			CancelInvoke("UpdateMonsterHelpPage");
			return;
		}
	}//UpdateMonsterHelpPage

	public void view_close_btn(Hashtable hash_param)
	{
	}//view_close_btn

	private void SetBasicInfoRoot(Hashtable hash_param)
	{
	    m_ui_container["basic_info_root"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_MONSTER_ICON, m_map_tile.m_tile_type);
        MapModel.UpdateTileNameDesc(ref m_map_tile);
        m_ui_container["basic_info_root"]["title_name_desc"].text = DocmData.GetEscLabel(EscLabelType.Format, m_map_tile.m_tile_level + "&" + m_map_tile.m_tile_name); //怪物Lv.1&野猪
		m_ui_container["basic_info_root"]["desc"].text = m_map_tile.m_tile_desc;

		// The label is split on newlines and one more label is added at the end; a three-line
		// label gives four rows.
		string[] help_info_str = DocmData.GetLabel(61004).Split(new char[] { '\n' });
		List<string> help_info_list = new List<string>(help_info_str);
		help_info_list.Add(DocmData.GetLabel(61005));

		ObjInstantian help_info_inst = new ObjInstantian();
		help_info_inst.Init(m_ui_container["basic_info_root"]["help_info_root"].transform, 40f, 0f, 1, false);
		List<Transform> inst_obj_list = new List<Transform>();
		// Creates exactly one row per help line, so inst_obj_list[i] pairs with help_info_list[i].
		help_info_inst.Instantiate(help_info_list.Count, ref inst_obj_list);
		for (int i = 0; i < help_info_list.Count; i++)
		{
			m_ui_container[inst_obj_list[i]]["help_info_lb"].text = help_info_list[i];
		}
		// Chains each child under the one before it: with 4 children this sets the pairs (0,1),
		// (1,2) and (2,3).
		for (int i = 0; i < m_ui_container["basic_info_root"]["help_info_root"].transform.childCount - 1; i++)
		{
		    UiUtil.SetWidgetUpDown(m_ui_container["basic_info_root"]["help_info_root"].transform.GetChild(i), m_ui_container["basic_info_root"]["help_info_root"].transform.GetChild(i + 1));
		}
        // Places the help rows 6 units below the help title.
        UiUtil.SetWidgetUpDown(m_ui_container["basic_info_root"]["help_info_title_root"].transform, m_ui_container["basic_info_root"]["help_info_root"].transform,6f);
        if (m_map_tile.m_server_type == ServerType.EliteMonsterType)
        {
            m_ui_container["basic_info_root"]["elite_help_info_root"].active = true;
            
            UiUtil.SetWidgetUpDown(m_ui_container["basic_info_root"]["help_info_root"].transform, m_ui_container["basic_info_root"]["elite_help_info_root"].transform);
            Bounds cur_collider_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["basic_info_root"]["elite_help_info_root"].transform);
            // The elite block's height plus 4 becomes the background's extra height; an elite
            // block 60 high gives 64, while normal monsters get only 4.
            int dist = (int)cur_collider_bounds.size.y + 4;
            UiUtil.SetBackgroundHeight(m_ui_container["basic_info_root"]["help_info_root"].transform, m_ui_container["basic_info_root"]["down_bg"].transform, dist);
            m_ui_container["basic_info_root"]["down_bg"].transform.localPosition = new Vector3(0, 176, 0);
        }
        else
        {
            m_ui_container["basic_info_root"]["elite_help_info_root"].active = false;
            UiUtil.SetBackgroundHeight(m_ui_container["basic_info_root"]["help_info_root"].transform, m_ui_container["basic_info_root"]["down_bg"].transform, 4);
            m_ui_container["basic_info_root"]["down_bg"].transform.localPosition = new Vector3(0, 176, 0);
        }
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["detail_root"].transform);
        // The frame grows with detail_root plus 46, and the big background is 10 taller: content
        // 500 high gives frames of 546 and 556.
        int container_height = (int)bounds.size.y + 46;
        m_ui_container["top_root"]["frame_front_bg_root"].tex_size = new Vector2(624, container_height);
        m_ui_container["top_root"]["big_bg"].tex_size = new Vector2(644, container_height + 10);
	}
	#endregion
}//class
