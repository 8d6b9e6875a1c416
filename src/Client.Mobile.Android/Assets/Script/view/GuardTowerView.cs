/*
 * Drives the guard tower window. One page lists incoming attacks, another lists friendly
 * reinforcements and transports, and clicking a row opens a detail page for that march. Controller
 * messages carry the action lists and tower level into the view_ handlers, which fill rows through
 * the Set methods and start a one-second InvokeRepeating tick. Each tick re-reads the action data,
 * updates countdowns, and broadcasts a refresh or back action to GuardTower when the count
 * changes, a march ends or the page is hidden. m_guard_tower_level gates what the attack views
 * reveal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuardTowerView : BuildingBaseView
{
	private UIPlayTween m_play_tween;
	private TabGroup m_window_page_group = new TabGroup();
	private TabGroup m_guard_tower_tab_group = new TabGroup();
	private ButtonGroup m_guard_tower_btn_group = new ButtonGroup();
	private TabGroup m_incoming_attack_status_root = new TabGroup();
	private TabGroup m_incoming_attack_sign_tab_group = new TabGroup();
	private TabGroup m_reinforce_transport_status_root = new TabGroup();
	private TabGroup m_reinforce_transport_sign_tab_group = new TabGroup();
	private InstantianObjList m_incoming_attack_list_obj = new InstantianObjList();
	private InstantianObjList m_reinforce_transport_list_obj = new InstantianObjList();
	private CameraView m_reinforce_details_scroll_view = new CameraView();
	private ObjInstantian m_reinforce_troop_obj = new ObjInstantian();
	private CameraView m_transport_details_scroll_view = new CameraView();
	private ObjInstantian m_transport_details_obj = new ObjInstantian();
	private CameraView m_incoming_attack_detail_scroll_view = new CameraView();
	private ObjInstantian m_troops_obj = new ObjInstantian();
	private ObjInstantian m_buff_obj = new ObjInstantian();
	/// <summary>
	/// Tower level that gates every incoming-attack field. It is set on open and again by each
	/// row-click handler, so detail pages use the level sent with the click.
	/// </summary>
	private int m_guard_tower_level = 0;
	/// <summary>
	/// Row count of the incoming list when it was built; UpdateIncomingAttackListTimeLeft compares
	/// the model's current unfriendly list against it to detect added or removed attacks.
	/// </summary>
	private int m_last_action_list_count = 0;
	/// <summary>
	/// Row transforms of whichever list was built last. Both list setters overwrite it, as they do
	/// m_action_detail_list, and the list ticks pair rows with actions by position.
	/// </summary>
	private List<UnityEngine.Transform> m_trans_list = null;
	private List<ActionDetail> m_action_detail_list = null;
	/// <summary>
	/// The march shown on a detail page. The troop, buff, reinforce and transport item setters read
	/// its m_param, and the detail ticks replace it with a fresh lookup every second.
	/// </summary>
	private ActionDetail m_cur_action_detail;

	public override void view_init(Hashtable map)
	{
		base.view_init(map);

		// The tween is optional: open and close check it for null and fall back to showing or
		// hiding m_trans directly.
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare( 
		                       "guard_tower_page",
		                       "incoming_attack_group_btn", "reinforce_transport_group_btn", 
		                       "have_incoming_attack_sign_tab", "none_incoming_attack_sign_tab",
		                       "have_reinforce_transport_sign_tab", "none_reinforce_transport_sign_tab",
		                       "incoming_attack_tab", 
		                       "no_incoming_attack_status", "have_incoming_attack_status",
		                       "reinforce_transport_tab", 
		                       "no_reinforce_transport_status", "have_reinforce_transport_status", 
		                       "have_incoming_attack_list_panel", "have_incoming_attack_list_item_root", "have_incoming_attack_list_item", 
		                       "have_reinforce_transport_list_panel", "have_reinforce_transport_list_root", "have_reinforce_transport_list_item", 
		                       "incoming_attack_detail_page", "incoming_attack_detail_page_title", 
		                       "incoming_attack_detail_list_panel", "incoming_attack_detail_list_root", "incoming_attack_detail_list_item", 
		                       
		                       "reinforce_details_page", 
		                       "reinforce_knight_list_panel", "reinforce_knight_list_root",
		                       "transport_details_page", "transport_details_page_title",
		                       "transport_details_list_panel", "transport_details_lis_root");

		//构造页签切换
		m_window_page_group.AddTab(m_ui_container["guard_tower_page"].transform);
		// The four pages share m_window_page_group, and every handler switches page through SetTab
		// on this one group.
		m_window_page_group.AddTab(m_ui_container["incoming_attack_detail_page"].transform);
		m_window_page_group.AddTab(m_ui_container["reinforce_details_page"].transform);
		m_window_page_group.AddTab(m_ui_container["transport_details_page"].transform);
		
		// The incoming and reinforce tabs live inside guard_tower_page; the group-button handlers
		// pick one with SetTab and mark the matching button through ClickOnObject.
		m_guard_tower_tab_group.AddTab(m_ui_container["incoming_attack_tab"].transform);
		m_guard_tower_tab_group.AddTab(m_ui_container["reinforce_transport_tab"].transform);

		//page 按钮组
		m_guard_tower_btn_group.InitGroup();
		m_guard_tower_btn_group.AddButtonInGroup(m_ui_container["incoming_attack_group_btn"].transform);
		m_guard_tower_btn_group.AddButtonInGroup(m_ui_container["reinforce_transport_group_btn"].transform);
		
		// 倒塔界面初始化
		m_incoming_attack_status_root.AddTab(m_ui_container["no_incoming_attack_status"].transform);
		// Each status group holds an empty-state node and a has-items node; the list setters pick
		// one with SetTab.
		m_incoming_attack_status_root.AddTab(m_ui_container["have_incoming_attack_status"].transform);
		m_reinforce_transport_status_root.AddTab(m_ui_container["no_reinforce_transport_status"].transform);
		m_reinforce_transport_status_root.AddTab(m_ui_container["have_reinforce_transport_status"].transform);
		
		m_incoming_attack_sign_tab_group.AddTab(m_ui_container["have_incoming_attack_sign_tab"].transform);
		m_incoming_attack_sign_tab_group.AddTab(m_ui_container["none_incoming_attack_sign_tab"].transform);
		m_reinforce_transport_sign_tab_group.AddTab(m_ui_container["have_reinforce_transport_sign_tab"].transform);
		m_reinforce_transport_sign_tab_group.AddTab(m_ui_container["none_reinforce_transport_sign_tab"].transform);
		
		// 敌方来袭列表
		m_incoming_attack_list_obj.Init(m_ui_container["have_incoming_attack_list_panel"].transform,
		                                m_ui_container["have_incoming_attack_list_item_root"].transform,
		                                null, 0, 0,
		                                1, InstantianObjList.ScrollDirection.Vertical, false);
		
		// Both vertical list builders are filled by GopInstantiate in the list setters, which hand
		// back one row transform per action.
		m_reinforce_transport_list_obj.Init(m_ui_container["have_reinforce_transport_list_panel"].transform,
		                                    m_ui_container["have_reinforce_transport_list_root"].transform,
		                                    null, 0, 0, 
		                                    1, InstantianObjList.ScrollDirection.Vertical, false);
		
		// 来袭详情页
		
		//加载dyna_load节点
		UITransform ttt = m_ui_container["incoming_attack_detail_list_root"];

		// Runs before the ObjInstantian Init calls below, which take the same troops_root nodes
		// that DynamicLoadNode fills with a loaded troop_simple_item.
		DynamicLoadNode();

		m_reinforce_details_scroll_view.Init(
			                      m_ui_container["reinforce_details_scroll_view"].transform, 
			                      CameraView.ScrollDirection.Vertical);
		
		// Troop cells of the reinforce detail page; SetReinforceDetail sizes their background in
		// rows of three troops.
		m_reinforce_troop_obj.Init(m_ui_container["reinforce_details_page"]["troops_root"].transform,
		                           320, 240, 3, false);
		
		m_transport_details_scroll_view.Init(
			                      m_ui_container["transport_details_scroll_view"].transform, 
			                      CameraView.ScrollDirection.Vertical);
		
		m_transport_details_obj.Init(m_ui_container["transport_details_root"].transform,
		                             74, 720, 1, false);
		
		m_incoming_attack_detail_scroll_view.Init(
			                          m_ui_container["incoming_attack_detail_scroll_view"].transform, 
			                          CameraView.ScrollDirection.Vertical);
		
		// Troop cells of the attack detail page; SetTroopsListInfo sizes their background in rows
		// of three, like the reinforce page.
		m_troops_obj.Init(m_ui_container["incoming_attack_detail_page"]["troops_root"].transform, 
		                  320, 240, 3, false);
		
		
		// Buff rows of the attack detail page; SetBuffListInfo fills one row per entry in the
		// march's buff list.
		m_buff_obj.Init(m_ui_container["incoming_attack_detail_page"]["buff_root"].transform,
		                62, 720, 1, false);
	}

	//动态生成节点  不验证生成下来的容器名字是否与原UI的相符
	public void DynamicLoadNode()
	{
		// Loads troop_simple_item twice from m_item_path and parents one copy under each detail
		// page's troops_content_list_item/troop_simple_root, so both troop grids get the same
		// template content.
		GameObject tempObj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
		UiUtil.SetParent(tempObj,  m_ui_container["incoming_attack_detail_page"]["troops_root"]["troops_content_list_item"]["troop_simple_root"].transform);

		tempObj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
		UiUtil.SetParent(tempObj,  m_ui_container["reinforce_details_page"]["troops_root"]["troops_content_list_item"]["troop_simple_root"].transform);
	}

	//开启
	public override IEnumerator view_open(Hashtable map)
	{
		// Makes the window clickable and visible before tweening in. guard_tower_level must be in
		// map, because the unboxing cast throws when the key is missing or holds another type.
		UiUtil.SetClickable(transform, true);
		Util.SetActive(m_trans , true);
		if (m_play_tween != null)
		{
			m_play_tween.Play(true);
		}

		m_guard_tower_level = (int)map["guard_tower_level"];

		// Without a status key no page is chosen. Status 1 opens the reinforce and transport list;
		// 0 or any other value opens the incoming attack list. Both go through a GuardTower
		// controller action, not a direct call.
		if (map.ContainsKey("status"))
		{
			int status = (int)map["status"];
			switch (status)
			{
			case 0:
			default:
				{
					MsgManager.Broadcast( MsgHelper.Action("GuardTower", "action_incoming_attack_group_btn"), new Hashtable());
				}
				break;
			case 1:
				{
					MsgManager.Broadcast( MsgHelper.Action("GuardTower", "action_reinforce_transport_group_btn"), new Hashtable());
				}
				break;
			}
		}
		
		yield break;
	}

	//关闭
	public override IEnumerator view_close(Hashtable map)
	{
		// Clicks are turned off first. The collider that SetClickable returns, if any, is switched
		// back on; then the window tweens out, or is hidden at once when it has no tween.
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
			Util.SetActive(m_trans , false);
		}
		
		yield break;
	}

	/// <summary>
	/// Refreshes both badge counts and rebuilds only the list named by page_status: 0 is the
	/// incoming list and any other value the reinforce and transport list. The map must carry the
	/// action list key of that page, or the cast fails.
	/// </summary>
	public IEnumerator view_attack_warning_update(Hashtable hash_param)
	{
		int reinforce_transport_count = (int)hash_param["reinforce_transport_count"];
		int incoming_attack_count = (int)hash_param["incoming_attack_count"];

		// A zero count hides its badge root, so an empty badge is never shown.
		m_ui_container["guard_tower_page"]["in_coming_num_root"].active = incoming_attack_count != 0;
		m_ui_container["guard_tower_page"]["reinforce_num_root"].active = reinforce_transport_count != 0;
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_num_desc"].text = incoming_attack_count.ToString();
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_desc"].text = reinforce_transport_count.ToString();
		// The badge background widens for three-digit counts: 99 gives 38x38 and 100 gives 76x38.
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_sp"].tex_size = incoming_attack_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_sp"].tex_size = reinforce_transport_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);

		// Only the page being shown is rebuilt, so the other list's rows and tick keep whatever
		// state they had.
		int page_status = (int)hash_param["page_status"];
		if (page_status == 0)
		{
			List<ActionDetail> incoming_action_list = (List<ActionDetail>)hash_param["incoming_action_list"];
			SetIncomingAttackList(incoming_attack_count, incoming_action_list);
		}
		else
		{
			List<ActionDetail> reinforce_transport_action_list = (List<ActionDetail>)hash_param["reinforce_transport_action_list"];
			SetReinforceTransportList(reinforce_transport_count, reinforce_transport_action_list);
		}

		yield break;
	}

	/// <summary>
	/// Switches to the main page and the incoming tab, sends the current plugin's controller the
	/// page transform to use for building info, then redraws the badges and the incoming list from
	/// the message.
	/// </summary>
	private void view_incoming_attack_group_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("page_trans", m_ui_container["guard_tower_page"].transform); 
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), param);

		m_window_page_group.SetTab(m_ui_container["guard_tower_page"].transform);
		m_guard_tower_tab_group.SetTab(m_ui_container["incoming_attack_tab"].transform);
		m_guard_tower_btn_group.ClickOnObject(m_ui_container["incoming_attack_group_btn"].transform);

		// The message must carry the incoming list and both counts; a missing key makes the
		// unboxing cast throw before anything is drawn.
		List<ActionDetail> incoming_action_list = (List<ActionDetail>)hash_param["incoming_action_list"];
		int incoming_attack_count = (int)hash_param["incoming_attack_count"];
		int reinforce_transport_count = (int)hash_param["reinforce_transport_count"];

		m_ui_container["guard_tower_page"]["in_coming_num_root"].active = incoming_attack_count != 0;
		m_ui_container["guard_tower_page"]["reinforce_num_root"].active = reinforce_transport_count != 0;
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_num_desc"].text = incoming_attack_count.ToString();
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_desc"].text = reinforce_transport_count.ToString();
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_sp"].tex_size = incoming_attack_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_sp"].tex_size = reinforce_transport_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);
		SetIncomingAttackList(incoming_attack_count, incoming_action_list);
	}
	
	/// <summary>
	/// Works like the incoming handler for the reinforce tab, except that set_building_info is sent
	/// with an empty Hashtable and no page_trans, and the page is switched before that broadcast.
	/// </summary>
	private void view_reinforce_transport_group_btn(Hashtable hash_param)
	{
		m_window_page_group.SetTab(m_ui_container["guard_tower_page"].transform);
		
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());

		m_guard_tower_tab_group.SetTab(m_ui_container["reinforce_transport_tab"].transform);
		m_guard_tower_btn_group.ClickOnObject(m_ui_container["reinforce_transport_group_btn"].transform);
		
		List<ActionDetail> reinforce_transport_action_list = (List<ActionDetail>)hash_param["reinforce_transport_action_list"];
		int reinforce_transport_count = (int)hash_param["reinforce_transport_count"];
		int incoming_attack_count = (int)hash_param["incoming_attack_count"];

		m_ui_container["guard_tower_page"]["in_coming_num_root"].active = incoming_attack_count != 0;
		m_ui_container["guard_tower_page"]["reinforce_num_root"].active = reinforce_transport_count != 0;
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_num_desc"].text = incoming_attack_count.ToString();
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_desc"].text = reinforce_transport_count.ToString();
		m_ui_container["guard_tower_page"]["in_coming_num_root"]["in_coming_sp"].tex_size = incoming_attack_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);
		m_ui_container["guard_tower_page"]["reinforce_num_root"]["reinforce_num_sp"].tex_size = reinforce_transport_count < 100 ? new Vector2(38, 38) : new Vector2(76, 38);

		SetReinforceTransportList(reinforce_transport_count, reinforce_transport_action_list);
	}

	/// <summary>
	/// Row-click handlers copy the level sent with the click into m_guard_tower_level before
	/// building the page, because the detail setters gate their fields on it.
	/// </summary>
	private void view__d_incoming_attack_list_item(Hashtable hash_param)
	{
		ActionDetail action_detail = (ActionDetail)hash_param["action_detail"];
		m_guard_tower_level = (int)hash_param["guard_tower_level"];
		
		SetIncomingAttackDetail(action_detail);
	}

	/// <summary>
	/// The reinforce and transport details read the level too, although only the attack detail
	/// gates fields on it.
	/// </summary>
	private void view__d_reinforce_list_item(Hashtable hash_param)
	{
		ActionDetail action_detail = (ActionDetail)hash_param["action_detail"];
		m_guard_tower_level = (int)hash_param["guard_tower_level"];
		
		SetReinforceDetail(action_detail);
	}
	
	private void view__d_transport_list_item(Hashtable hash_param)
	{
		ActionDetail action_detail = (ActionDetail)hash_param["action_detail"];
		m_guard_tower_level = (int)hash_param["guard_tower_level"];

		SetTransportDetail(action_detail);
	}

	/// <summary>
	/// Rows appear only when there are attacks and the tower level is above 0; at level 0 the
	/// empty-state tab shows even with attacks. Rows are built from the list's Count;
	/// incoming_attack_count only picks the state tab.
	/// </summary>
	private void SetIncomingAttackList(int incoming_attack_count, List<ActionDetail> incoming_action_list)
	{
		if (incoming_attack_count > 0 && m_guard_tower_level > 0)
		{
			m_incoming_attack_status_root.SetTab(m_ui_container["have_incoming_attack_status"].transform);
			m_action_detail_list = incoming_action_list;
			// Saved for the tick: a different model count later means the list changed and must be
			// rebuilt.
			m_last_action_list_count = incoming_action_list.Count;
			m_trans_list = new List<UnityEngine.Transform>();
			int count = m_action_detail_list.Count;
			// GopInstantiate fills m_trans_list with one row per action; the loop below pairs row
			// i with action i, so both lists must have the same length.
			m_incoming_attack_list_obj.GopInstantiate(count, ref m_trans_list);
			for (int i=0,max=count; i<max; ++i)
			{
				SetIncomingAttackListItemValue(m_trans_list[i], m_action_detail_list[i]);
				UiUtil.SetShadowItemDepth( m_ui_container[m_trans_list[i]]["line_sp"].transform, i);
			}

			// Cancelling first keeps a single repeating tick when the list is rebuilt.
			// InvokeRepeating finds the method by its string name, so renaming the method means
			// changing these strings too.
			CancelInvoke("UpdateIncomingAttackListTimeLeft");
			InvokeRepeating("UpdateIncomingAttackListTimeLeft", 1, 1);
		} 
		else
		{
			m_incoming_attack_status_root.SetTab(m_ui_container["no_incoming_attack_status"].transform);
		}
	}

	/// <summary>
	/// Fills one attack row, showing more as the tower level rises. Label 23004 starts in every
	/// field; level 3 adds clickable target coordinates, 5 the arrival countdown, 7 the attacker
	/// and alliance, 11 a range label for the troop count and 15 the exact count.
	/// </summary>
	private void SetIncomingAttackListItemValue(Transform trans, ActionDetail action)
	{
		m_ui_container[trans]["have_incoming_attack_tab_status"].SetTab();
		ActionParamMarch apm = (ActionParamMarch)action.m_param;
		// Rows whose target wild type is 111 or 20 take the high_light_sp tab; every other target
		// takes normon_sp.
		if (apm.m_target_wild_type == 111 || apm.m_target_wild_type == 20)
		{
			m_ui_container[trans]["high_light_sp"].SetTab();
		}
		else
		{
			m_ui_container[trans]["normon_sp"].SetTab();
		}
		// The row's GameObject name embeds the action id through Util.AddParam, ahead of the
		// incoming_attack_list_item suffix.
		m_ui_container[trans].transform.name = Util.AddParam(action.m_action_id) + "incoming_attack_list_item";

		UITransform tr = m_ui_container[trans];
		tr["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 0);
		
		long time_left = action.m_time_end - TimerManager.GameTime();

		string target_type_desc = DocmData.GetLabel(23002) + DocmData.GetLabel(23004);
		string source_name_desc = DocmData.GetLabel(23043) + DocmData.GetLabel(23004);
		string alliance_desc = DocmData.GetLabel(23004);
		string arrival_desc = DocmData.GetLabel(23004);
		string troop_num_desc = DocmData.GetLabel(23004);
		string coord_content = DocmData.GetLabel(23004);
		m_ui_container[trans]["source_name"].text = DocmData.GetLabel(23041);
		// Coordinates stay unclickable below level 3, so a hidden target can't be tapped.
		m_ui_container[trans]["from_info"]["item_to_xy_desc"].clickable = false;

		if (m_guard_tower_level >= 3)
		{
			ActionParamMarch param_content = (ActionParamMarch)action.m_param;
			target_type_desc = DocmData.GetLabel(23002) +  MapModel.TileName(param_content.m_target_wild_type);
			m_ui_container[trans]["from_info"]["item_to_xy_desc"].active = true;
			m_ui_container[trans]["from_info"]["item_to_xy_desc"].clickable = true;
			
			// Label 86 takes the server id, x and y joined by '&': for server 3 at (120, 45) the
			// parameter string is "3&120&45".
			coord_content = DocmData.GetEscLabel(86, action.m_svr_id + "&" + action.m_target_crood.m_x + "&" + action.m_target_crood.m_y);
		}
		
		if (m_guard_tower_level >= 5)
		{
			arrival_desc = Util.SecToDHMS(time_left);
		}
		
		if (m_guard_tower_level >= 7)
		{
			m_ui_container[trans]["source_name"].text = action.m_source_user_name;
			// A positive alliance id shows nickname and name through label 23048; an id of 0 or
			// less shows label 25.
			if (action.m_source_alliance_id > 0)
			{
				alliance_desc = DocmData.GetEscLabel(23048, action.m_source_alliance_nickname + "&" + action.m_source_alliance_name);
			}
			else
			{
				alliance_desc = DocmData.GetLabel(25);
			}
		}
		
		long troop_cnt = 0;
		// Action types 24 and 40 take the total from m_attacker; other types add up m_troop_list,
		// so entries of 300 and 1200 give 1500.
		if (action.m_action_type == 24 || action.m_action_type == 40)
		{
			troop_cnt = apm.m_attacker.m_total_troop_num;
		}
		else
		{
			for (int i = 0;i<apm.m_troop_list.Count; ++i)
			{
				TroopSize temp = apm.m_troop_list[i];
				troop_cnt += temp.m_num;
			}
		}

		
		
		// The higher check comes first, so level 15 and up show the comma count and levels 11 to
		// 14 the range label: 1500 at level 12 gives label 23022 from GetTroopNumDesc.
		if (m_guard_tower_level >= 15)
		{
			troop_num_desc = Util.LongValueToCommaString(troop_cnt);
		}
		else if (m_guard_tower_level >= 11)
		{
			troop_num_desc = GetTroopNumDesc((int)troop_cnt);
		}
		
		// All four texts are written last, after the level checks have replaced whichever defaults
		// the level allows.
		m_ui_container[trans]["from_info"]["item_to_xy_desc"].text = coord_content;
		m_ui_container[trans]["alliance_info"]["desc"].text = alliance_desc;
		m_ui_container[trans]["arrival_info"]["desc"].text = arrival_desc;
		m_ui_container[trans]["troops_info"]["desc"].text = troop_num_desc;
	}

	/// <summary>
	/// Runs every second while the window, the has-attack status and guard_tower_tab_root are
	/// active, and cancels itself otherwise. Each run re-reads the unfriendly list from
	/// WatchTowerModel; a changed count, or any march whose time left reaches 0, stops the tick and
	/// asks GuardTower to refresh the incoming list.
	/// </summary>
	private void UpdateIncomingAttackListTimeLeft()
	{
		if (!m_ui_container[m_trans].active || 
			!m_ui_container["have_incoming_attack_status"].active ||
			!m_ui_container["guard_tower_tab_root"].active)
		{
			CancelInvoke("UpdateIncomingAttackListTimeLeft");
			return;
		}

		// The fresh model list replaces the one the rows were built from, so later ticks compare
		// against current data.
		m_action_detail_list = WatchTowerModel.GetUnfriendlyList();
		if(m_last_action_list_count != m_action_detail_list.Count)
		{
			CancelInvoke("UpdateIncomingAttackListTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_refresh_incoming_attack_list"), new Hashtable());
			return;
		}

		for (int i=0, max=m_trans_list.Count; i<max; ++i)
		{
			// Rows and fresh actions are paired by index; the count check above makes the two
			// lists the same length.
			if ( i >= m_action_detail_list.Count) continue;
			long time_left = m_action_detail_list[i].m_time_end - TimerManager.GameTime();
			// A time left of exactly 0 already counts as arrived here, while the reinforce tick
			// keeps counting at 0.
			if (time_left > 0)
			{
				// Below level 5 the countdown text stays at its default, but the tick still runs
				// so that arrivals trigger the refresh.
				if (m_guard_tower_level >= 5)
				{
					m_ui_container[m_trans_list[i]]["arrival_info"]["desc"].text = Util.SecToDHMS(time_left);
				}
			}
			else
			{
				CancelInvoke("UpdateIncomingAttackListTimeLeft");
				MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_refresh_incoming_attack_list"), new Hashtable());
				return;
			}
		}
	}
	
	/// <summary>
	/// Unlike the incoming list, rows show at every tower level and no count is saved; the tick
	/// compares the model against m_trans_list.Count instead.
	/// </summary>
	private void SetReinforceTransportList(int reinforce_transport_count, List<ActionDetail> reinforce_transport_action_list)
	{
		if (reinforce_transport_count > 0)
		{
			m_reinforce_transport_status_root.SetTab(m_ui_container["have_reinforce_transport_status"].transform);
			Debug.Log(m_ui_container["have_reinforce_transport_status"].transform);
			m_action_detail_list = reinforce_transport_action_list;
			m_trans_list = new List<UnityEngine.Transform>();
			int count = m_action_detail_list.Count;
			m_reinforce_transport_list_obj.GopInstantiate(count, ref m_trans_list);
			for (int i=0,max=count; i<max; ++i)
			{
				SetReinforceTransportListItemValue(m_trans_list[i], m_action_detail_list[i]);
				UiUtil.SetShadowItemDepth( m_ui_container[m_trans_list[i]]["line_sp"].transform, i);
			}
			// The same cancel-then-repeat pattern keeps one reinforce tick per rebuild; the method
			// is found by its string name.
			CancelInvoke("UpdateReinforceTransportListTimeLeft");
			InvokeRepeating("UpdateReinforceTransportListTimeLeft", 1, 1);
		} 
		else
		{
			m_reinforce_transport_status_root.SetTab(m_ui_container["no_reinforce_transport_status"].transform);
		}
	}

	/// <summary>
	/// Type 9 rows use the reinforce_count_status tab and show the troop total; type 8 rows use
	/// transport_detail_status and show the summed resources. Any other type leaves the row's
	/// content unset.
	/// </summary>
	private void SetReinforceTransportListItemValue(Transform trans, ActionDetail action)
	{
		if (action.m_action_type == 9)//增援
		{
			m_ui_container[trans].transform.name = Util.AddParam(action.m_action_id) + "reinforce_list_item";
			m_ui_container[trans]["reinforce_count_status"].SetTab();

			UITransform tr = m_ui_container[trans]["reinforce_count_status"];

			tr["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 3);

			tr["source_name"].text = action.m_source_user_name;
			tr["item_from_xy_desc"].text = DocmData.GetEscLabel( 86,
				action.m_svr_id + "&" + action.m_source_crood.m_x + "&" + action.m_source_crood.m_y);

			// Pads the coordinate text's collider by 10 on each axis beyond its widget bounds.
			SetBoxcllider( tr["item_from_xy_desc"].transform, new Vector2(10, 10));

			ActionParamMarch apm = (ActionParamMarch)action.m_param;
			tr["troops_count_desc"].text = Util.LongValueToCommaString(apm.m_total_num);

			long surplus = action.m_time_end - TimerManager.GameTime();
			// A negative time left, from a march already past its end, is shown as zero.
			if (surplus >= 0)
			{
				tr["arrival_time_desc"].text = Util.SecToDHMS(surplus);
			} 
			else 
			{
				tr["arrival_time_desc"].text = Util.SecToDHMS(0);
			}

		} 
		else if (action.m_action_type == 8) //运输
		{
			m_ui_container[trans].transform.name = Util.AddParam(action.m_action_id) + "transport_list_item";
			m_ui_container[trans]["transport_detail_status"].SetTab();

			UITransform tr = m_ui_container[trans]["transport_detail_status"];

			tr["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 2);

			tr["source_name"].text = action.m_source_user_name;
			tr["item_from_xy_desc"].text = DocmData.GetEscLabel( 86,
			                                                    action.m_svr_id + "&" + action.m_source_crood.m_x + "&" + action.m_source_crood.m_y);
			SetBoxcllider( tr["item_from_xy_desc"].transform, new Vector2(10, 10));

			long surplus = action.m_time_end - TimerManager.GameTime();
			if (surplus >= 0)
			{
				tr["arrival_time_desc"].text = Util.SecToDHMS(surplus);
			} 
			else 
			{
				tr["arrival_time_desc"].text = Util.SecToDHMS(0);
			}

			ActionParamMarch apm = (ActionParamMarch)action.m_param;
			long num = 0;
			// Adds up every resource's m_own whatever its type: resources of 500 and 300 show as
			// one total of 800 through LongValueToString.
			for (int i=0, max=apm.m_resource_list.Count; i<max; ++i)
			{
				 num += apm.m_resource_list[i].m_own;
			}
			tr["resource_desc"].text = Util.LongValueToString(num, 1);
		}
	}

	/// <summary>
	/// Returns the m_own of the first resource whose m_id matches res_id, formatted with
	/// LongValueToString; with no match it formats 0.
	/// </summary>
	private string GetResourceNumStr(List<Resource> res_list, int res_id)
	{
		string ret = string.Empty;
		long num = 0;
		for (int i = 0, max = res_list.Count ; i<max; ++i)
		{
			Resource res = res_list[i];
			if (res.m_id == res_id)
			{
				num = res_list[i].m_own;
					break;
			}
		}

		return Util.LongValueToString(num, 1);
	}

	/// <summary>
	/// The reinforce and transport tick: it cancels itself when the window, the has-items status or
	/// guard_tower_tab_root is inactive, re-reads the friendly list each second, and asks
	/// GuardTower to refresh when the count differs from the built rows or a march runs past its
	/// end.
	/// </summary>
	private void UpdateReinforceTransportListTimeLeft()
	{
		if (!m_ui_container[m_trans].active || 
		    !m_ui_container["have_reinforce_transport_status"].active ||
		    !m_ui_container["guard_tower_tab_root"].active)
		{
			CancelInvoke("UpdateReinforceTransportListTimeLeft");
			return;
		}

		// The friendly list from WatchTowerModel replaces the list the rows were built from.
		m_action_detail_list = WatchTowerModel.GetFriendlyList();

		if(m_action_detail_list.Count != m_trans_list.Count)
		{
			CancelInvoke("UpdateReinforceTransportListTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_refresh_reinforce_transport_list"), new Hashtable());
			return;
		}
		
		for (int i=0, max=m_trans_list.Count; i<max; ++i)
		{
			if ( i >= m_action_detail_list.Count) return;
			Transform tran = m_trans_list[i];
			ActionDetail action = m_action_detail_list[i];

			long time_left = action.m_time_end - TimerManager.GameTime();
			// Countdowns keep updating at 0; only a negative time left triggers the refresh.
			if (time_left >= 0)
			{
				// Types other than 9 and 8 get no text update but still take part in the end-time
				// check.
				if (action.m_action_type == 9)//增援
				{
					UITransform tr = m_ui_container[tran]["reinforce_count_status"];
					tr["arrival_time_desc"].text =  Util.SecToDHMS(time_left);
				} 
				else if (action.m_action_type == 8) //運輸
				{
					UITransform tr = m_ui_container[tran]["transport_detail_status"];
					tr["arrival_time_desc"].text =  Util.SecToDHMS(time_left);
				}


			} 
			else 
			{
				CancelInvoke("UpdateReinforceTransportListTimeLeft");
				MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_refresh_reinforce_transport_list"), new Hashtable());
				return;
			}
		}
	}
	
	/// <summary>
	/// m_cur_action_detail is set first, because SetTroopItemValue and SetBuffItemValue read the
	/// march from it. Every section is filled before SetAttackDetailUpDown lays them out and the
	/// scroll view is updated, and the countdown tick starts last.
	/// </summary>
	private void SetIncomingAttackDetail(ActionDetail action_detail)
	{
		m_cur_action_detail = action_detail;

		m_window_page_group.SetTab(m_ui_container["incoming_attack_detail_page"].transform);
		ActionParamMarch action_param_march = (ActionParamMarch)action_detail.m_param;

		SetTopItemInfo(action_detail);

		SetTroopsListInfo(action_param_march);

		SetKnightInfoValue(action_param_march);
		SetDragonInfoValue(action_param_march);
		SetBuffListInfo(action_param_march);
		SetAttackDetailUpDown(action_param_march);

		m_incoming_attack_detail_scroll_view.UpdateView(true, false, true);


		CancelInvoke("UpdateIncomingAttackDetailTimeLeft");
		InvokeRepeating("UpdateIncomingAttackDetailTimeLeft", 1, 1);
	}

	/// <summary>
	/// Uses the same level rules as the list row for the detail header, but writes to to_xy_desc
	/// instead of item_to_xy_desc; at level 7 source_name is set to the attacker's name as well.
	/// </summary>
	private void SetTopItemInfo(ActionDetail action_detail)
	{
		ActionParamMarch action_param_march = (ActionParamMarch)action_detail.m_param;
		// The time is taken once here; UpdateIncomingAttackDetailTimeLeft keeps the countdown
		// current afterwards.
		long time_left = action_detail.m_time_end - TimerManager.GameTime();

		UITransform trans = m_ui_container["incoming_attack_detail_page"];

		trans["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 0);
		
		string target_type_desc = DocmData.GetLabel(23002) + DocmData.GetLabel(23004);
		string source_name_desc = DocmData.GetLabel(23043) + DocmData.GetLabel(23004);
		string alliance_desc = DocmData.GetLabel(23004);
		string arrival_desc = DocmData.GetLabel(23004);
		string troop_num_desc = DocmData.GetLabel(23004);
		string coord_content = DocmData.GetLabel(23004);
		trans["source_name"].text = DocmData.GetLabel(23041);
		trans["from_info"]["to_xy_desc"].clickable = false;

		if (m_guard_tower_level >= 3)
		{
			ActionParamMarch param_content = (ActionParamMarch)action_detail.m_param;
			target_type_desc = DocmData.GetLabel(23002) +  MapModel.TileName(param_content.m_target_wild_type);
			trans["from_info"]["to_xy_desc"].active = true;
			trans["from_info"]["to_xy_desc"].clickable = true;

			coord_content = DocmData.GetEscLabel(86, action_detail.m_svr_id + "&" + action_detail.m_target_crood.m_x + "&" + action_detail.m_target_crood.m_y);
		}
		
		if (m_guard_tower_level >= 5)
		{
			arrival_desc = Util.SecToDHMS(time_left);
		}

		if (m_guard_tower_level >= 7)
		{

			source_name_desc = DocmData.GetLabel(23043) + action_detail.m_source_user_name;
			trans["source_name"].text = action_detail.m_source_user_name;
			if (action_detail.m_source_alliance_id > 0)
			{
				alliance_desc = DocmData.GetEscLabel(23048, action_detail.m_source_alliance_nickname + "&" + action_detail.m_source_alliance_name);
			}
			else
			{
				alliance_desc = DocmData.GetLabel(25);
			}
		}

		long troop_cnt = 0;
		// The same troop-count rule as the list row: types 24 and 40 use the attacker's total,
		// other types add up m_troop_list.
		if (action_detail.m_action_type == 24 || action_detail.m_action_type == 40)
		{
			troop_cnt = action_param_march.m_attacker.m_total_troop_num;
		}
		else
		{
			for (int i = 0;i<action_param_march.m_troop_list.Count; ++i)
			{
				TroopSize temp = action_param_march.m_troop_list[i];
				troop_cnt += temp.m_num;
			}
		}


		
		if (m_guard_tower_level >= 15)
		{
			troop_num_desc = Util.LongValueToCommaString(troop_cnt);
		}
		else if (m_guard_tower_level >= 11)
		{
			troop_num_desc = GetTroopNumDesc((int)troop_cnt);
		}

		trans["from_info"]["to_xy_desc"].text = coord_content;
		trans["alliance_info"]["desc"].text = alliance_desc;
		trans["arrival_info"]["desc"].text = arrival_desc;
		trans["troops_info"]["desc"].text = troop_num_desc;
	}

	/// <summary>
	/// Level 9 shows the troop grid, taken from m_attacker for types 24 and 40 and from
	/// m_troop_list otherwise; lower levels show label 23004 instead.
	/// </summary>
	private void SetTroopsListInfo(ActionParamMarch apm)
	{
		if (m_guard_tower_level >= 9)
		{
			m_ui_container["display_troops_tab"].SetTab();

			List<Transform> troop_list = new List<Transform>();
			int troop_count = 0;
			if (m_cur_action_detail.m_action_type == 24 || m_cur_action_detail.m_action_type == 40)
			{
				troop_count = apm.m_attacker.m_troop_list.Count;

				// SortTroop reorders the list passed by ref before the cells are filled by index,
				// so cell i shows the sorted troop i.
				DataUtil.SortTroop(ref apm.m_attacker.m_troop_list);
	            m_troops_obj.Instantiate(apm.m_attacker.m_troop_list.Count, ref troop_list);
				for (int i = 0; i < apm.m_attacker.m_troop_list.Count; ++i)
				{
					SetTroopItemValue(troop_list[i], i);
				}
			}
			else
			{
				troop_count = apm.m_troop_list.Count;

				DataUtil.SortTroop(ref apm.m_troop_list);
				m_troops_obj.Instantiate(apm.m_troop_list.Count, ref troop_list);
				for (int i = 0;i<apm.m_troop_list.Count; ++i)
				{
					SetTroopItemValue(troop_list[i], i);
				}
			}

			// Integer division rounds up to whole rows of three: 4 troops give (4+2)/3 = 2 rows
			// and 2*335+50 = 720; no troops give 50.
			float bg_size_y = (troop_count + 2)/3 * 335 + 50;

			m_ui_container["incoming_attack_detail_page"]["troops_tab_group"]["display_troops_tab"]["list_bg"].tex_size 
				= new Vector2(m_ui_container["incoming_attack_detail_page"]["troops_tab_group"]["display_troops_tab"]["list_bg"].tex_size.x, bg_size_y);
		}
		else
		{
			m_ui_container["undisplay_troops_tab"].SetTab();
			m_ui_container["undisplay_troops_tab"]["undisplay_desc"].text = DocmData.GetLabel(23004);
		}

		// Lays the troop group out 10 below its title once the grid height has changed.
		UiUtil.SetWidgetUpDown(m_ui_container["incoming_attack_detail_page"]["troops_title_root"].transform, 
		                       m_ui_container["incoming_attack_detail_page"]["troops_tab_group"].transform, 10, true); 
	}

	/// <summary>
	/// Level 20 shows the buff rows, or label 25 when the march has no buffs; below 20 label 23004
	/// hides both cases.
	/// </summary>
	private void SetBuffListInfo(ActionParamMarch apm)
	{
		if (m_guard_tower_level >= 20)
		{
			if (apm.m_buff_list.Count > 0)
			{
				m_ui_container["display_buff_tab"].SetTab();
				List<Transform> buff_list = new List<Transform>();
				m_buff_obj.Instantiate(apm.m_buff_list.Count, ref buff_list);

				for (int i = 0; i < apm.m_buff_list.Count; ++i)
				{
					SetBuffItemValue(buff_list[i], i);
				}
			}
			else
			{
				m_ui_container["undisplay_buff_tab"].SetTab();
				m_ui_container["undisplay_buff_tab"]["undisplay_desc"].text = DocmData.GetLabel(25);
			}
		}
		else
		{
			m_ui_container["undisplay_buff_tab"].SetTab();
			m_ui_container["undisplay_buff_tab"]["undisplay_desc"].text = DocmData.GetLabel(23004);
		}
	}
	
	/// <summary>
	/// Level 13 reveals the knight: its name, level and icon when the march has one, and label
	/// 23057 when it has none. Lower levels hide both cases behind label 23004.
	/// </summary>
	private void SetKnightInfoValue(ActionParamMarch apm)
	{
		UITransform tr = m_ui_container["incoming_attack_detail_page"]["knight_info_root"];
		if (m_guard_tower_level >= 13)
		{
			if (apm.m_has_knight)
			{
				m_ui_container["incoming_attack_detail_page"]["display_knight_tab_status"].SetTab();
				tr["knight_name_desc"].text = apm.m_knight.m_name;
				tr["knight_level_desc"].text = DocmData.GetEscLabel(6, apm.m_knight.m_level.ToString());
				tr["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
				tr["knight_icon"].icon = apm.m_knight.m_icon_name;
			}
			else
			{
				m_ui_container["incoming_attack_detail_page"]["undisplay_knight_tab_status"].SetTab();
				tr["unknow_desc"].text = DocmData.GetLabel(23057);
			}
		}
		else
		{
			m_ui_container["incoming_attack_detail_page"]["undisplay_knight_tab_status"].SetTab();
			tr["unknow_desc"].text = DocmData.GetLabel(23004);
		}
	}
	
	/// <summary>
	/// The reinforce page shows the knight at every tower level and uses the small icon, not the
	/// one the attack detail uses.
	/// </summary>
	private void SetReinforceKnightInfoValue(ActionParamMarch apm)
	{
		UITransform tr = m_ui_container["reinforce_details_page"]["knight_info_root"];
		if (apm.m_has_knight)
		{
			m_ui_container["reinforce_details_page"]["have_knight_tab_status"].SetTab();
			tr["knight_name_desc"].text = apm.m_knight.m_name;
			tr["knight_level_desc"].text = DocmData.GetEscLabel(6, apm.m_knight.m_level.ToString());
			tr["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
			tr["knight_icon"].icon = apm.m_knight.m_icon_name_small;
		}
		else
		{
			m_ui_container["reinforce_details_page"]["no_knight_tab_status"].SetTab();
		}
	}
	
	/// <summary>
	/// Level 17 shows whether a dragon exists: label 23056 when there is none, and label 23050 when
	/// there is one but the level is below 19. Level 19 adds its name, level and icon; below 17,
	/// label 23004.
	/// </summary>
	private void SetDragonInfoValue(ActionParamMarch apm)
	{
		UITransform tr = m_ui_container["dragon_info_root"];
		if (m_guard_tower_level >= 17)
		{
			if (apm.m_has_dragon)
			{
				if (m_guard_tower_level >= 19)
				{
					m_ui_container["display_dragon_tab_status"].SetTab();
					tr["dragon_name_desc"].text = apm.m_dragon.m_name;
					tr["dragon_level_desc"].text = DocmData.GetEscLabel(6, apm.m_dragon.m_level.ToString());
					tr["dragon_icon"].icon = apm.m_dragon.m_icon_name;
				}
				else
				{
					m_ui_container["undisplay_dragon_tab_status"].SetTab();
					tr["unknow_desc"].text = DocmData.GetLabel(23050);
				}

			}
			else
			{
				m_ui_container["undisplay_dragon_tab_status"].SetTab();
				tr["unknow_desc"].text = DocmData.GetLabel(23056);
			}
		}
		else
		{
			m_ui_container["undisplay_dragon_tab_status"].SetTab();
			tr["unknow_desc"].text = DocmData.GetLabel(23004);
		}
	}

	/// <summary>
	/// Each call's second widget is the first widget of the next call, so the chain goes dragon,
	/// knight, troops, buff with a 0 offset each time.
	/// </summary>
	private void SetAttackDetailUpDown(ActionParamMarch apm)
	{
			UiUtil.SetWidgetUpDown(m_ui_container["dragon_info_root"].transform, m_ui_container["knight_info_root"].transform, 0, true);
			UiUtil.SetWidgetUpDown(m_ui_container["knight_info_root"].transform, m_ui_container["troops_info_root"].transform, 0, true);
			UiUtil.SetWidgetUpDown(m_ui_container["troops_info_root"].transform, m_ui_container["buff_info_root"].transform, 0, true);
	}
	
	/// <summary>
	/// Takes the troop at index from the same list SetTroopsListInfo used, chosen by action type.
	/// Level 11 sets a range label, then level 15 overwrites it with the exact count, so at level
	/// 20 the comma count wins; below 11, label 23004 stays.
	/// </summary>
	private void SetTroopItemValue(Transform tran, int index)
	{
		ActionParamMarch apm = (ActionParamMarch)m_cur_action_detail.m_param;
		string num_desc_value = DocmData.GetLabel(23004);
		int num;
		TroopSize troop;
		if (m_cur_action_detail.m_action_type == 24 || m_cur_action_detail.m_action_type == 40)
		{
			troop = apm.m_attacker.m_troop_list[index];

		}
		else
		{
			troop = apm.m_troop_list[index];

		}
		num = troop.m_num;
		
		if (m_guard_tower_level >= 11)
		{
			num_desc_value = GetTroopNumDesc(num);
		}
		
		if (m_guard_tower_level >= 15)
		{
			num_desc_value = Util.LongValueToCommaString(num);
		}

		m_ui_container[tran]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
		m_ui_container[tran]["troop_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, troop.m_id);
		m_ui_container[tran]["num_desc"].text = num_desc_value;
		m_ui_container[tran]["name_desc"].text = troop.m_name;

		// The troop's category and tier come from TrainModel by id and drive the type icon and gem
		// display.
		TroopBrief tb = TrainModel.GetTroopBriefSimpleById(troop.m_id);
		UiUtil.SetTroopType(m_ui_container[tran]["troop_type_icon"], tb.m_category, tb.m_tier, m_ui_container[tran]["gem_root"].transform);
	}

	/// <summary>
	/// Fills one buff row from m_cur_action_detail's buff list at index. The name comes from the
	/// BuffInfo table, or the buff id as text when the table has no entry.
	/// </summary>
	private void SetBuffItemValue(Transform tran, int index)
	{
		ActionParamMarch apm = (ActionParamMarch)m_cur_action_detail.m_param;
		BuffBasic buff = apm.m_buff_list[index];
		int num = buff.m_buff_bound;
		// Bound type 1 is shown as m_buff_bound/100 with two decimals through label 2, so 1250
		// gives "12.50"; other types show the raw bound with commas.
		if (buff.m_buff_bound_type == 1)
		{
			double num1 = num * 1.0 / 100;
			DocmBaseData.BuffInfo data = new DocmBaseData.BuffInfo();
			if (DocmData.TryBuffInfoById(buff.m_buff_id, ref data))
			{
				m_ui_container[tran]["name_desc"].text = data.name;
			}
			else
			{
				m_ui_container[tran]["name_desc"].text = buff.m_buff_id.ToString();
			}

			m_ui_container[tran]["data_desc"].text = DocmData.GetEscLabel(2, num1.ToString("0.00"));
		}
		else
		{
			DocmBaseData.BuffInfo data = new DocmBaseData.BuffInfo();
			if (DocmData.TryBuffInfoById(buff.m_buff_id, ref data))
			{
				m_ui_container[tran]["name_desc"].text = data.name;
			}
			else
			{
				m_ui_container[tran]["name_desc"].text = buff.m_buff_id.ToString();
			}
			
			m_ui_container[tran]["data_desc"].text = Util.LongValueToCommaString(num);
		}
		
		UiUtil.SetShadowItemDepth(m_ui_container[tran]["bg"].transform, index);
	}
	
	/// <summary>
	/// Troop titles use label 23007 and all other titles label 23009.
	/// </summary>
	private void SetTitleItemStatusValue(Transform tran, bool is_troop_title)
	{
		if (is_troop_title)
		{
			m_ui_container[tran]["title_desc"].text = DocmData.GetLabel(23007);
		}
		else
		{
			m_ui_container[tran]["title_desc"].text = DocmData.GetLabel(23009);
		}
	}
	
	/// <summary>
	/// Shows the march's m_total_num as a range label, never as an exact number.
	/// </summary>
	private void SetTroopsNumItemValue(Transform tran, ActionParamMarch apm)
	{
		SetTroopNumDesc(m_ui_container[tran]["troops_num_desc"].transform, apm.m_total_num);
	}
	
	private void SetKnightItemValue(Transform tran, ActionParamMarch apm)
	{
		KnightBrief kb = apm.m_knight;
		m_ui_container[tran]["icon"].icon = kb.m_icon_name;
		m_ui_container[tran]["name_desc"].text = kb.m_name;
		m_ui_container[tran]["level_desc"].text = DocmData.GetEscLabel(6, kb.m_level.ToString());
	}
	
	private void SetHeroItemValue(Transform tran, ActionParamMarch apm)
	{
		DragonBrief dragon = apm.m_dragon;
		m_ui_container[tran]["icon"].icon = dragon.m_icon_name;
		m_ui_container[tran]["name_desc"].text = dragon.m_name;
		m_ui_container[tran]["level_desc"].text = DocmData.GetEscLabel(6, dragon.m_level.ToString());
	}
	
	/// <summary>
	/// When show_num is false the count becomes a range label through SetTroopNumDesc; when true
	/// the raw m_num is written as plain text.
	/// </summary>
	private void SetTroopsItemValue(Transform tran, TroopSize troop, bool show_num = true)
	{
		m_ui_container[tran]["icon"].icon = troop.m_icon_name;
		m_ui_container[tran]["name_desc"].text = troop.m_name;
		
		if (!show_num)
		{
			SetTroopNumDesc(m_ui_container[tran]["level_desc"].transform, troop.m_num);
		} 
		else
		{
			m_ui_container[tran]["level_desc"].text = troop.m_num.ToString();
		}
	}
	
	/// <summary>
	/// Writes a research's icon, name and level, with the level set through label 6.
	/// </summary>
	private void SetResearchItemValue(Transform tran, ResearchBasic research)
	{
		m_ui_container[tran]["icon"].icon = research.m_icon_name;
		m_ui_container[tran]["name_desc"].text = research.m_name;
		m_ui_container[tran]["level_desc"].text = DocmData.GetEscLabel(6, research.m_level.ToString());
	}

	/// <summary>
	/// Maps a count to one range label: 1–9 gives 23024, 10–19 gives 23025, 20–99 gives 23026,
	/// 100–999 gives 23023, 1000–9999 gives 23022, 10000–99999 gives 23027, 100000–999999 gives
	/// 23028, and 1000000 and up gives 23029. A count of 0 or less matches no range and returns an
	/// empty string; 15, for example, gives 23025.
	/// </summary>
	private string GetTroopNumDesc(int troop_num)
	{
		string desc_str = string.Empty;
		if (troop_num >= 1 && troop_num <= 9)
		{
			desc_str = DocmData.GetLabel(23024);
		}
		else if (troop_num >= 10 && troop_num <= 19)
		{
			desc_str = DocmData.GetLabel(23025);
		}
		else if (troop_num >= 20 && troop_num <= 99)
		{
			desc_str = DocmData.GetLabel(23026);
		}
		else if (troop_num >= 100 && troop_num <= 999)
		{
			desc_str = DocmData.GetLabel(23023);
		}
		else if (troop_num >= 1000 && troop_num <= 9999)
		{
			desc_str = DocmData.GetLabel(23022);
		}
		else if (troop_num >= 10000 && troop_num <= 99999)
		{
			desc_str = DocmData.GetLabel(23027);
		}
		else if (troop_num >= 100000 && troop_num <= 999999)
		{
			desc_str = DocmData.GetLabel(23028);
		}
		else if (troop_num >= 1000000)
		{
			desc_str = DocmData.GetLabel(23029);
		}
		
		return desc_str;
	}
	
	/// <summary>
	/// Writes the same range labels as GetTroopNumDesc straight to tran's text; a count of 0 or
	/// less leaves the existing text unchanged.
	/// </summary>
	private void SetTroopNumDesc(Transform tran, int troop_num)
	{
		if (troop_num >= 1 && troop_num <= 9)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23024);
		}
		else if (troop_num >= 10 && troop_num <= 19)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23025);
		}
		else if (troop_num >= 20 && troop_num <= 99)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23026);
		}
		else if (troop_num >= 100 && troop_num <= 999)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23023);
		}
		else if (troop_num >= 1000 && troop_num <= 9999)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23022);
		}
		else if (troop_num >= 10000 && troop_num <= 99999)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23027);
		}
		else if (troop_num >= 100000 && troop_num <= 999999)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23028);
		}
		else if (troop_num >= 1000000)
		{
			m_ui_container[tran].text = DocmData.GetLabel(23029);
		}
	}
	
	/// <summary>
	/// The attack detail tick stops quietly once the window or the detail page is inactive.
	/// </summary>
	private void UpdateIncomingAttackDetailTimeLeft()
	{
		if (!m_ui_container[m_trans].active || 
		    !m_ui_container["incoming_attack_detail_page"].active)
		{
			CancelInvoke("UpdateIncomingAttackDetailTimeLeft");
			return;
		}
		// Looks the march up again by id every second, so status and end-time changes are seen. An
		// invalid id, a nonzero status or a passed end time each broadcast the attack detail back
		// action and stop the tick.
		m_cur_action_detail = ActionModel.GetActionDetail(m_cur_action_detail.m_action_id, 4);
		if ( m_cur_action_detail.m_action_id == ActionDetail.INVALID_ACTION_ID )
		{
			CancelInvoke("UpdateIncomingAttackDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_incoming_attack_detail_page_back_btn"), new Hashtable());
			return;
		}
		if (m_cur_action_detail.m_action_status != 0)
		{
			CancelInvoke("UpdateIncomingAttackDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_incoming_attack_detail_page_back_btn"), new Hashtable());
			return;
		}
		long time_left = m_cur_action_detail.m_time_end - TimerManager.GameTime();

		if (time_left >= 0)
		{
			// Below level 5 the countdown stays hidden, but the tick still watches for the march
			// ending.
			if (m_guard_tower_level >= 5)
			{
				UITransform tr = m_ui_container["incoming_attack_detail_page"]["basic_info"];
				tr["arrival_info"]["desc"].text = Util.SecToDHMS(time_left);
			}
		} 
		else 
		{
			CancelInvoke("UpdateIncomingAttackDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_incoming_attack_detail_page_back_btn"), new Hashtable());
		}
	}
	
	/// <summary>
	/// Fills the reinforce detail at every tower level with exact numbers: sender, source
	/// coordinates, comma troop total, countdown and one cell per troop, then starts its own tick.
	/// </summary>
	private void SetReinforceDetail(ActionDetail action_detail)
	{
		m_window_page_group.SetTab(m_ui_container["reinforce_details_page"].transform);
		m_cur_action_detail = action_detail;

		UITransform tr = m_ui_container["reinforce_details_page"]["basic_info"];
		tr["source_name"].text = action_detail.m_source_user_name;

		tr["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 3);
	
		tr["from_xy_desc"].text = DocmData.GetEscLabel(86, action_detail.m_svr_id + "&" + 
			action_detail.m_source_crood.m_x.ToString() + "&" + action_detail.m_source_crood.m_y.ToString());
		ActionParamMarch param_content = (ActionParamMarch)action_detail.m_param;

		tr["troops_num_desc"].text = Util.LongValueToCommaString(param_content.m_total_num);

		long surplus = action_detail.m_time_end - TimerManager.GameTime();
		if (surplus >= 0)
		{
			tr["arrival_time_desc"].text = Util.SecToDHMS(surplus);
		} 
		else 
		{
			tr["arrival_time_desc"].text = Util.SecToDHMS(0);
		}
		List<Transform> trans_list = new List<Transform>();
		// Cells are created from the list's count before sorting; sorting keeps the count, so cell
		// i then takes the sorted troop i.
		m_reinforce_troop_obj.Instantiate(param_content.m_troop_list.Count, ref trans_list);

		DataUtil.SortTroop(ref param_content.m_troop_list);
		for (int i = 0; i < param_content.m_troop_list.Count; ++i)
		{
			SetReinforceDetailItemValue(trans_list[i], i);
		}

		// The same rows-of-three rule as the attack page with a 25 base: 7 troops give (7+2)/3 = 3
		// rows and 3*335+25 = 1030.
		float bg_size_y = (param_content.m_troop_list.Count + 2)/3 * 335 + 25;
		
		m_ui_container["reinforce_details_page"]["troops_tab_group"]["list_bg"].tex_size 
			= new Vector2(m_ui_container["reinforce_details_page"]["troops_tab_group"]["list_bg"].tex_size.x, bg_size_y);

		UiUtil.SetWidgetUpDown(m_ui_container["reinforce_details_page"]["troops_title_root"].transform, 
		                       m_ui_container["reinforce_details_page"]["troops_tab_group"].transform, 10, true); 

		m_reinforce_details_scroll_view.UpdateView(true, false, true);

		CancelInvoke("UpdateReinforceDetailTimeLeft");
		InvokeRepeating("UpdateReinforceDetailTimeLeft", 1, 1);
	}

	/// <summary>
	/// Reinforce cells always show the exact comma count; the 23004 default is replaced before it
	/// is used.
	/// </summary>
	private void SetReinforceDetailItemValue(Transform tran, int index)
	{
		ActionParamMarch apm = (ActionParamMarch)m_cur_action_detail.m_param;
		string num_desc_value = DocmData.GetLabel(23004);
		int num;
		TroopSize troop = apm.m_troop_list[index];
		num = troop.m_num;
		num_desc_value = Util.LongValueToCommaString(num);

		m_ui_container[tran]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
		m_ui_container[tran]["troop_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, troop.m_id);
		m_ui_container[tran]["num_desc"].text = num_desc_value;
		m_ui_container[tran]["name_desc"].text = troop.m_name;
		
		TroopBrief tb = TrainModel.GetTroopBriefSimpleById(troop.m_id);
		UiUtil.SetTroopType(m_ui_container[tran]["troop_type_icon"], tb.m_category, tb.m_tier, m_ui_container[tran]["gem_root"].transform);
	}

	/// <summary>
	/// Ends on an inactive page, a missing march, a nonzero status or a negative time left; the
	/// last three broadcast the reinforce back action.
	/// </summary>
	private void UpdateReinforceDetailTimeLeft()
	{
		if (!m_ui_container[m_trans].active || 
		    !m_ui_container["reinforce_details_page"].active)
		{
			CancelInvoke("UpdateReinforceDetailTimeLeft");
			return;
		}
		m_cur_action_detail = ActionModel.GetActionDetail(m_cur_action_detail.m_action_id, 4);
		if ( m_cur_action_detail.m_action_id == ActionDetail.INVALID_ACTION_ID )
		{
			CancelInvoke("UpdateReinforceDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_reinforce_details_page_back_btn"), new Hashtable());
			return;
		}
		if (m_cur_action_detail.m_action_status != 0)
		{
			CancelInvoke("UpdateReinforceDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_reinforce_details_page_back_btn"), new Hashtable());
			return;
		}
		long time_left = m_cur_action_detail.m_time_end - TimerManager.GameTime();

		if (time_left >= 0)
		{
			UITransform tr = m_ui_container["reinforce_details_page"]["basic_info"];
			tr["arrival_time_desc"].text = Util.SecToDHMS(time_left);
		} 
		else 
		{
			CancelInvoke("UpdateReinforceDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_reinforce_details_page_back_btn"), new Hashtable());
		}
	}

	/// <summary>
	/// Fills the transport detail with sender, source coordinates, the total of all carried
	/// resources, a countdown and one row per resource, then starts its own tick.
	/// </summary>
	private void SetTransportDetail(ActionDetail action_detail)
	{
		m_window_page_group.SetTab(m_ui_container["transport_details_page"].transform);
		m_cur_action_detail = action_detail;

		UITransform tr = m_ui_container["transport_details_page"]["basic_info"];
			tr["source_name"].text = action_detail.m_source_user_name;
		
		tr["fight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, 2);

		tr["from_xy_desc"].text = DocmData.GetEscLabel(86, action_detail.m_svr_id + "&" + 
		                                                    action_detail.m_source_crood.m_x.ToString() + "&" + action_detail.m_source_crood.m_y.ToString());
		ActionParamMarch param_content = (ActionParamMarch)action_detail.m_param;

		long resource_num = 0;
		for(int i = 0; i< param_content.m_resource_list.Count; ++i)
		{
			resource_num += param_content.m_resource_list[i].m_own;
		}

		tr["resource_num_desc"].text = Util.LongValueToString(resource_num, 1);
		
		long surplus = action_detail.m_time_end - TimerManager.GameTime();
		if (surplus >= 0)
		{
			tr["arrival_time_desc"].text = Util.SecToDHMS(surplus);
		} 
		else 
		{
			tr["arrival_time_desc"].text = Util.SecToDHMS(0);
		}
	
		List<Transform> trans_list = new List<Transform>();
		m_transport_details_obj.Instantiate(param_content.m_resource_list.Count, ref trans_list);
		for (int i = 0; i < param_content.m_resource_list.Count; ++i)
		{
			SetTransportDetailItemValue(trans_list[i], i);
		}

		// Lays the resource tab out 3 below its title once the rows exist.
		UiUtil.SetWidgetUpDown(m_ui_container["transport_details_page"]["title_root"].transform, 
		                       m_ui_container["transport_details_page"]["transport_details_tab"].transform, 3, true); 

		m_transport_details_scroll_view.UpdateView(true, false, true);

		CancelInvoke("UpdateTransportDetailTimeLeft");
		InvokeRepeating("UpdateTransportDetailTimeLeft", 1, 1);
	}
	
	/// <summary>
	/// Shows one carried resource by index: its icon by resource id, its name, and its m_own amount
	/// through LongValueToString.
	/// </summary>
	private void SetTransportDetailItemValue(Transform tran, int index)
	{
		ActionParamMarch apm = (ActionParamMarch)m_cur_action_detail.m_param;

			m_ui_container[tran]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE, apm.m_resource_list[index].m_id);
			m_ui_container[tran]["resource_name"].text = apm.m_resource_list[index].m_name;
			m_ui_container[tran]["total_desc"].text = Util.LongValueToString(apm.m_resource_list[index].m_own, 1);

		UiUtil.SetShadowItemDepth(m_ui_container[tran]["bg"].transform, index);
	}
	
	/// <summary>
	/// Ends the same way as the reinforce tick but broadcasts the transport back action.
	/// </summary>
	private void UpdateTransportDetailTimeLeft()
	{
		if (!m_ui_container[m_trans].active || 
		    !m_ui_container["transport_details_page"].active)
		{
			CancelInvoke("UpdateTransportDetailTimeLeft");
			return;
		}
		m_cur_action_detail = ActionModel.GetActionDetail(m_cur_action_detail.m_action_id, 4);
		if ( m_cur_action_detail.m_action_id == ActionDetail.INVALID_ACTION_ID )
		{
			CancelInvoke("UpdateTransportDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_transport_details_page_back_btn"), new Hashtable());
			return;
		}
		if (m_cur_action_detail.m_action_status != 0)
		{
			CancelInvoke("UpdateTransportDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_transport_details_page_back_btn"), new Hashtable());
			return;
		}
		long time_left = m_cur_action_detail.m_time_end - TimerManager.GameTime();

		if (time_left >= 0)
		{
			UITransform tr = m_ui_container["transport_details_page"]["basic_info"];
			tr["arrival_time_desc"].text = Util.SecToDHMS(time_left);
		} 
		else 
		{
			CancelInvoke("UpdateTransportDetailTimeLeft");
			MsgManager.Broadcast(MsgHelper.Action("GuardTower", "action_transport_details_page_back_btn"), new Hashtable());
		}
	}

	/// <summary>
	/// Fits the existing BoxCollider to the widget bounds of tran plus offset, centred on them:
	/// bounds of 100x30 with offset (10, 10) give a 110x40 collider of depth 0. tran must already
	/// carry a BoxCollider.
	/// </summary>
	private void SetBoxcllider(Transform tran, Vector2 offset)
	{
		BoxCollider bc = tran.GetComponent<BoxCollider>();
		Bounds rel_bb = NGUIMath.CalculateRelativeWidgetBounds(tran);
		bc.size = new Vector3(rel_bb.size.x + offset.x, rel_bb.size.y + offset.y);
		bc.center = rel_bb.center;
	}
}
