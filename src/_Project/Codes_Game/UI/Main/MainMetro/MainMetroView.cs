/*
 * Drives the main menu window. On init it caches the selected-state backgrounds of the five menu
 * buttons and registers the common page as a tab. On open it loads the map-switch and player-info
 * icons, hides every count badge and broadcasts MainMetro requests for icon and scene-switch
 * status. Each refresh handler shows a numeric badge only for a count above zero. The button
 * handlers share two helpers that reload the same icons and then mark one map button as the tab
 * according to the current scene name: the stay helper marks the current scene and the switch
 * helper marks the other one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMetroView : WindowBaseView
{
	/// <summary>
	/// Names passed to m_ui_container.Prepare in view_init, before the lookups by name that follow
	/// it.
	/// </summary>
	static string[] needAddWidgetObj = new string[] {"common_page", "main_quests_btn", "main_items_btn", "main_alliance_btn", "main_mail_btn", "main_more_btn", "bottom_info_root" };

	TabGroup m_main_metro_window_tab_group = new TabGroup();
	/// <summary>
	/// Selected-state backgrounds in the order quests, items, alliance, mail, more.
	/// view_menu_btn_selected and view_menu_btn_unselected index this list by the int value of a
	/// menuItem.MENU_TYPE, so reordering the adds changes which background each value toggles.
	/// </summary>
	List<Transform> m_menu_btn_list = new List<Transform>();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		// Prepare runs before the lookups below, which fetch the selected_bg child of each button
		// root.
		m_ui_container.Prepare(needAddWidgetObj);
		m_menu_btn_list.Add(m_ui_container["main_quests_btn"]["selected_bg"].transform);
		m_menu_btn_list.Add(m_ui_container["main_items_btn"]["selected_bg"].transform);
		m_menu_btn_list.Add(m_ui_container["main_alliance_btn"]["selected_bg"].transform);
		m_menu_btn_list.Add(m_ui_container["main_mail_btn"]["selected_bg"].transform);
		m_menu_btn_list.Add(m_ui_container["main_more_btn"]["selected_bg"].transform);
		// Only common_page is added to the tab group, so SetTab in SetCommonPage has just this one
		// tab to choose.
		m_main_metro_window_tab_group.AddTab(m_ui_container["common_page"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		// The same three icon loads are repeated in UpdateStaySceneStatus and
		// UpdateSwitchSceneStatus, so changing an icon id means changing it in all three places.
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["main_scene_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 10), false);
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["world_map_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 11), false);

		IconCtrl.LoadIcon(m_ui_container["bottom_info_root"]["player_info_bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 28), false);

		// The switch is on a constant and always takes the default branch, so every open goes
		// through SetCommonPage with the open parameters.
		switch(1)
		{
		case 0:

			break;
		default:
			SetCommonPage(hash_param);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// SetClickable returns a BoxCollider, and that collider is re-enabled after the window is
		// made unclickable.
		BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		m_ui_container[m_trans].active = false;
		// CancelInvoke with no name stops every pending Invoke on this component when the window
		// closes.
		this.CancelInvoke();
		yield break;
	}

	/// <summary>
	/// Reads has_claimd_quest, can_start_quest, can_collect_quest and item_count with unboxing
	/// casts. A missing key or a value boxed as another type throws before the later badges are
	/// updated.
	/// </summary>
	void view_update_icon_status(Hashtable map)
	{
		bool has_claimd_quest = (bool)map["has_claimd_quest"];
		m_ui_container["main_quests_btn"]["quest_finish_root"].active = has_claimd_quest;

		int can_start_quest = (int)map["can_start_quest"];
		bool can_collect_quest = (bool)map["can_collect_quest"];
		// A count of 3 shows quest_num_root, sets the label to "3" and passes the label and bg
		// transforms to SetRedTipInfo. A count of 0 or less hides the whole root.
		if(can_start_quest > 0)
		{
			m_ui_container["main_quests_btn"]["quest_num_root"].active = true;
			m_ui_container["main_quests_btn"]["complete_quest_count_desc"].text = can_start_quest.ToString();
			DataUtil.SetRedTipInfo(m_ui_container["main_quests_btn"]["quest_num_root"]["complete_quest_count_desc"].transform,
			                        m_ui_container["main_quests_btn"]["quest_num_root"]["bg"].transform);
		}
		else
		{
			m_ui_container["main_quests_btn"]["quest_num_root"].active = false;
		}

		if(can_collect_quest)//可领奖
		{
			m_ui_container["main_quests_btn"]["quest_can_start_anim"].active = false;
		}
		else
		{
			m_ui_container["main_quests_btn"]["quest_can_start_anim"].active = false;
		}

		int item_count = (int)map["item_count"];
		// The item badge follows the same rule: a positive item_count is shown as text, and zero
		// hides item_can_use_num_root.
		if(item_count > 0)
		{
			m_ui_container["main_items_btn"]["item_can_use_num_root"].active = true;
			m_ui_container["main_items_btn"]["item_can_use_num_root"]["desc"].text = item_count.ToString();
			DataUtil.SetRedTipInfo(m_ui_container["main_items_btn"]["item_can_use_num_root"]["desc"].transform,
			                        m_ui_container["main_items_btn"]["item_can_use_num_root"]["background"].transform);
		}
		else
		{
			m_ui_container["main_items_btn"]["item_can_use_num_root"].active = false;
		}

		// The blog count comes from MoreModel, not from the map, as in view_refresh_blog_count, so
		// both paths show the same number.
		int blog_count = MoreModel.GetBlogUnReadNum();
		if(blog_count > 0)
		{
			m_ui_container["blog_num_root"].active = true;
			m_ui_container["blog_num_root"]["new_blog_count_desc"].text = blog_count.ToString();
			DataUtil.SetRedTipInfo(m_ui_container["blog_num_root"]["new_blog_count_desc"].transform,
                        m_ui_container["blog_num_root"]["bg"].transform);
		}
		else
		{
			m_ui_container["blog_num_root"].active = false;
		}
	}

	public void view_refresh_mail_count(Hashtable hash_param)
	{
		// mail_count must be a boxed int. A value of 2 shows mail_num_root with the label "2", and
		// zero hides it.
		int mail_count = (int)hash_param["mail_count"];
		if(mail_count > 0)
		{
			m_ui_container["main_mail_btn"]["mail_num_root"].active = true;
			m_ui_container["main_mail_btn"]["mail_num_root"]["new_mail_count_desc"].text = mail_count.ToString();
			DataUtil.SetRedTipInfo(m_ui_container["main_mail_btn"]["mail_num_root"]["new_mail_count_desc"].transform, 
			                        m_ui_container["main_mail_btn"]["mail_num_root"]["bg"].transform);
		}
		else
		{
			m_ui_container["main_mail_btn"]["mail_num_root"].active = false;
		}
	}

	public void view_refresh_blog_count(Hashtable hash_param)
	{
		int blog_count = MoreModel.GetBlogUnReadNum();
		if(blog_count > 0)
		{
			m_ui_container["blog_num_root"].active = true;
			m_ui_container["blog_num_root"]["new_blog_count_desc"].text = blog_count.ToString();
			DataUtil.SetRedTipInfo(m_ui_container["blog_num_root"]["new_blog_count_desc"].transform, 
			                       m_ui_container["blog_num_root"]["bg"].transform);
		}
		else
		{
			m_ui_container["blog_num_root"].active = false;
		}
	}

	public void view_refresh_alliance_count(Hashtable hash_param)
	{
		// has_join_al decides the whole layout. When it is false, the join notice shows and the
		// request badge and gift root are hidden without reading al_count or has_gift, so those
		// keys are needed only when it is true.
		bool has_join_al = (bool)hash_param["has_join_al"];
		if(has_join_al)
		{
			m_ui_container["main_alliance_btn"]["join_alliance_notice"].active = false;

			int al_count = (int)hash_param["al_count"];
			if(al_count > 0)
			{
				m_ui_container["main_alliance_btn"]["request_num_root"].active = true;
				m_ui_container["main_alliance_btn"]["request_num_root"]["alliance_request_count_desc"].text = al_count.ToString();
				DataUtil.SetRedTipInfo(m_ui_container["main_alliance_btn"]["request_num_root"]["alliance_request_count_desc"].transform,
                        m_ui_container["main_alliance_btn"]["request_num_root"]["bg"].transform);
			}
			else
			{
				m_ui_container["main_alliance_btn"]["request_num_root"].active = false;
			}

			bool has_gift = (bool)hash_param["has_gift"];
			// gift_root follows has_gift, but the gift icon is still set and resized while the
			// root is hidden.
			m_ui_container["main_alliance_btn"]["gift_root"].active = has_gift;
			m_ui_container["main_alliance_btn"]["gift_root"]["gift_icon"].icon = DataUtil.GetIconName(88, 7);
			m_ui_container["main_alliance_btn"]["gift_root"]["gift_icon"].MakePixelPerfect();
		}
		else
		{
			m_ui_container["main_alliance_btn"]["join_alliance_notice"].active = true;
			m_ui_container["main_alliance_btn"]["request_num_root"].active = false;
			m_ui_container["main_alliance_btn"]["gift_root"].active = false;
		}
	}

	/// <summary>
	/// Shows the common page, then hides every count badge and every selected background before
	/// broadcasting the status requests. A badge therefore stays off until a handler sees a count
	/// above zero.
	/// </summary>
	private void SetCommonPage(Hashtable hash_param)
	{
		m_main_metro_window_tab_group.SetTab("common_page");

		m_ui_container["main_quests_btn"]["quest_num_root"].active = false;
		m_ui_container["main_items_btn"]["item_can_use_num_root"].active = false;
		m_ui_container["main_alliance_btn"]["request_num_root"].active = false;
		m_ui_container["main_mail_btn"]["mail_num_root"].active = false;
		m_ui_container["blog_num_root"].active = false;

		Hashtable action_params = (Hashtable)hash_param["action_param"];

		for(int i=0; i<m_menu_btn_list.Count; i++)
		{
			Util.SetActive(m_menu_btn_list[i], false);
		}

		Hashtable status_hash = new Hashtable();
		// The icon status request carries need_wait set to false, and the scene switch request
		// carries an empty table.
		status_hash.Add("need_wait", false);
		MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_update_icon_status"), status_hash);
		MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_update_switch_scene_status"), new Hashtable());
	}

	/// <summary>
	/// All five menu button handlers do the same thing: they refresh the map tab through
	/// UpdateStaySceneStatus and ignore which button was pressed.
	/// </summary>
	public void view_main_items_btn(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	public void view_main_quests_btn(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	public void view_main_alliance_btn(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	public void view_main_mail_btn(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	public void view_main_more_btn(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	public void view_menu_btn_unselected(Hashtable hash_param)
	{
		// btn_type must be a boxed menuItem.MENU_TYPE. Its int value indexes m_menu_btn_list, so a
		// value outside 0 to 4 throws ArgumentOutOfRangeException.
		menuItem.MENU_TYPE btn_type = (menuItem.MENU_TYPE)hash_param["btn_type"];
		Util.SetActive(m_menu_btn_list[(int)btn_type], false);
	}

	public void view_menu_btn_selected(Hashtable hash_param)
	{
		menuItem.MENU_TYPE btn_type = (menuItem.MENU_TYPE)hash_param["btn_type"];
		Util.SetActive(m_menu_btn_list[(int)btn_type], true);
	}

	public void view_update_stay_scene_status(Hashtable hash_param)
	{
		UpdateStaySceneStatus(hash_param);
	}

	/// <summary>
	/// The three map buttons go through UpdateSwitchSceneStatus, which marks the button for the
	/// scene that is not current.
	/// </summary>
	public void view_main_scene_btn(Hashtable hash_param)
	{
		UpdateSwitchSceneStatus(hash_param);
	}

	public void view_world_map_btn(Hashtable hash_param)
	{
		UpdateSwitchSceneStatus(hash_param);
	}

	public void view_server_map_btn(Hashtable hash_param)
	{
		UpdateSwitchSceneStatus(hash_param);
	}

	public void view_update_switch_scene_status(Hashtable hash_param)
	{
		UpdateSwitchSceneStatus(hash_param);
	}

	/// <summary>
	/// Marks the map button that matches the current scene: FreeMap selects main_scene_btn,
	/// WorldMap selects world_map_btn and ServerMap selects server_map_btn. Any other scene name
	/// leaves the tab state as it was after the icon reloads. hash_param is not read.
	/// </summary>
	private void UpdateStaySceneStatus(Hashtable hash_param)
	{
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["main_scene_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 10), false);
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["world_map_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 11), false);

		IconCtrl.LoadIcon(m_ui_container["bottom_info_root"]["player_info_bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 28), false);

		string cur_scene = SceneManager.GetCurScene();
		switch(cur_scene)
		{
		case "FreeMap":
			m_ui_container["main_map_root"]["main_scene_btn"].SetTab();
			break;
		case "WorldMap":
			m_ui_container["main_map_root"]["world_map_btn"].SetTab();
			break;
		case "ServerMap":
			m_ui_container["main_map_root"]["server_map_btn"].SetTab();
			break;
		}
	}

	/// <summary>
	/// Marks the opposite button from UpdateStaySceneStatus: FreeMap or ServerMap selects
	/// world_map_btn and WorldMap selects main_scene_btn. server_map_btn is never selected here,
	/// and other scene names select nothing.
	/// </summary>
	private void UpdateSwitchSceneStatus(Hashtable hash_param)
	{
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["main_scene_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 10), false);
		IconCtrl.LoadIcon(m_ui_container["main_map_root"]["world_map_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 11), false);

		IconCtrl.LoadIcon(m_ui_container["bottom_info_root"]["player_info_bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 28), false);

		string cur_scene = SceneManager.GetCurScene();
		switch(cur_scene)
		{
		case "FreeMap":
		case "ServerMap":
			m_ui_container["main_map_root"]["world_map_btn"].SetTab();
			break;
		case "WorldMap":
			m_ui_container["main_map_root"]["main_scene_btn"].SetTab();
			break;
		}
	}	
}
