/*
 * Drives the VIP window by handling broadcast action messages: each handler reads player VIP data,
 * VIP tables and item lists from the models, adds them to the parameter map and passes it to
 * RenderView. Sub-pages (main, detail, activation, add point) are opened by broadcasting further
 * "VIP" actions. Before each jump, m_switchback_page records which page to reopen through
 * action_open when a back button is pressed. Item use and buy-use clicks send async requests
 * tagged with m_cur_btn_type and a call_back_status (0 for activation, 1 for adding points), and
 * action_request_success_callback uses that status to choose the refresh. m_cur_vip_stage is set
 * when the main page opens and serves as the base for turning a clicked level slot into an
 * absolute level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
// using SeqType = MsgHelper.SeqType;  (SeqType is a global class)

public class VIPCtl : WindowBaseCtl
{
	/// <summary>
	/// Absolute VIP level picked on the detail page, built from the clicked slot plus the stage
	/// offset, and read by the detail header, content and footer refreshes.
	/// </summary>
	private int m_cur_select_level;
	/// <summary>
	/// Button from the last item-list click, kept so the buy-use callback, which arrives later by
	/// broadcast or after a confirmation, can give the same button to RenderView and AsyncRequest.
	/// </summary>
	private Transform m_last_click_trans;

	/// <summary>
	/// Set from the player's stage in action_open_vip_main_page and action_unlock_stage_callback,
	/// and used as the base for slot-to-level conversion.
	/// </summary>
	private int m_cur_vip_stage;//点击解锁区域按钮传来的，最近区域

	/// <summary>
	/// Set when the activation or add-point page opens, and sent with every item request and its
	/// success parameters.
	/// </summary>
	private BUTTON_TYPE m_cur_btn_type;

	/// <summary>
	/// Page to reopen on back, reset to INVALID_PAGE after each switch back, so a second back with
	/// no new opener sends INVALID_PAGE.
	/// </summary>
	private VIP_PAGE m_switchback_page = VIP_PAGE.INVALID_PAGE;

	/// <summary>
	/// Registers the two handlers that answer async requests under the request prefix, so
	/// NetParamCtlModel responses and button resets reach this controller.
	/// </summary>
	public static void Init()
	{
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action ("VIP", "action_reset_btn")
		                       , MsgHelper.Action("VIP", "action_reset_btn")
		                       , false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action ("VIP", "action_request_success_callback")
		                       , MsgHelper.Action("VIP", "action_request_success_callback")
		                       , false);
	}

	public override IEnumerator action_open(Hashtable map)
	{
		// The base open must finish before the window is activated and rendered.
		yield return StartCoroutine(base.action_open(map));

		if(!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		// Defaults to the main page when the caller gives no page_status.
		VIP_PAGE page_status = VIP_PAGE.VIP_MAIN_PAGE;
		if(map.ContainsKey("page_status"))
		{
			// The value may come from switch_back_page, which stores the page that launched the
			// sub-page.
			page_status = (VIP_PAGE)(int)map["page_status"];
		}
		// Writes the resolved page back so the view always receives page_status, even when the
		// caller left it out.
		AddParam(map, "page_status", page_status);

		RenderView(map);
	}

	public override IEnumerator action_close(Hashtable map)
	{
		RenderView(map);
		yield break;
	}
	
	//主界面添加魅力按钮
	IEnumerator action_main_page_add_vip_point_btn(Hashtable map)
	{
		// Records the main page so the add-point page's back button returns here.
		m_switchback_page = VIP_PAGE.VIP_MAIN_PAGE;
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open_add_point_page"), null);
		yield break;
	}

	//详情界面添加魅力按钮
	IEnumerator action_detail_page_add_vip_point_btn(Hashtable map)
	{
		m_switchback_page = VIP_PAGE.VIP_DETAIL_PAGE;
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open_add_point_page"), null);
		yield break;
	}
	
	//激活vip的点击
	IEnumerator action_main_page_active_vip_btn(Hashtable map)
	{
		m_switchback_page = VIP_PAGE.VIP_MAIN_PAGE;
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open_active_page"), null);
		yield break;
	}
	
	//激活vip的点击
	IEnumerator action_detail_page_active_vip_btn(Hashtable map)
	{
		m_switchback_page = VIP_PAGE.VIP_DETAIL_PAGE;
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open_active_page"), null);
		yield break;
	}

	/// <summary>
	/// The slot number is the first parameter in the button name, offset by ten levels per earlier
	/// stage. For example, slot 3 in stage 2 gives (2-1)*10+3 = 13. int.Parse throws if that
	/// parameter is not numeric.
	/// </summary>
	IEnumerator action__d_select_btn(Hashtable map)
	{
		Transform m_item = (Transform)map["button"];
		List<string> param = Util.GetParamList (m_item.name);
		m_cur_select_level = (m_cur_vip_stage - 1) * 10 + int.Parse(param[0]);
		m_switchback_page = VIP_PAGE.VIP_MAIN_PAGE;
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open_vip_detail_page"), null);
		yield break;
	}


	/// <summary>
	/// Reopens the VIP window on the recorded page through action_open, then clears the record so a
	/// stale page is never reused.
	/// </summary>
	private void switch_back_page()
	{
		Hashtable param = new Hashtable();
		param.Add("page_status", m_switchback_page);
		MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_open"), param);
		m_switchback_page = VIP_PAGE.INVALID_PAGE;
	}

	IEnumerator action_open_vip_main_page(Hashtable map)
	{
		// Gathers all main-page values in one pass from the player detail and the VIP tables.
		VipGain vip_gain = VipModel.GetVipGain();
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;
		int cur_real_vip_level = user_info.m_real_vip_level;
		int cur_vip_point = user_info.m_vip_point;
		m_cur_vip_stage = user_info.m_vip_stage;
		int max_point = VipModel.GetStageMaxPoint(m_cur_vip_stage);
		// Caps the shown points at the stage maximum: 5200 points with a stage maximum of 5000
		// shows 5000.
		cur_vip_point = Mathf.Min(max_point,cur_vip_point);
		long cur_vip_end_time = user_info.m_vip_end_time;
		
		int max_vip_level = VipModel.GetVipMaxLevel();
		int cur_stage_max_vip_level = VipModel.GetStageMaxLevel(m_cur_vip_stage);
		int cur_stage_min_vip_level = VipModel.GetStageMinLevel(m_cur_vip_stage);
		// The current level's brief supplies the point total needed for that level.
		VipBrief vip_brif = VipModel.GetVipBrief(cur_vip_level);
		int cur_level_vip_point = vip_brif.m_need_point;
		
		AddParam(map, "vip_gain", vip_gain);
		AddParam(map, "cur_vip_level", cur_vip_level);
		AddParam(map, "cur_real_vip_level", cur_real_vip_level);
		AddParam(map, "cur_vip_point", cur_vip_point);
		AddParam(map, "cur_vip_end_time", cur_vip_end_time);
		
		AddParam(map, "max_vip_level", max_vip_level);
		AddParam(map, "cur_level_vip_point", cur_level_vip_point);
		AddParam(map, "cur_stage_max_vip_level", cur_stage_max_vip_level);
		AddParam(map, "cur_stage_min_vip_level", cur_stage_min_vip_level);
		AddParam(map, "cur_vip_stage", m_cur_vip_stage);
		
		RenderView(map);
		yield break;
	}

	//点击帮助按钮
	IEnumerator action_vip_main_help_btn(Hashtable map)
	{
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", (int)HELP_INFO_TYPE.INFO_VIP);
		hash_table.Add ("lv", cur_vip_level);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	/// <summary>
	/// Shows a fixed error-style popup whose title, text and button label come from the label
	/// table.
	/// </summary>
	IEnumerator action_vip_next_stage_help_btn(Hashtable map)
	{
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("err_title", DocmData.GetLabel (12039));
		hash_table.Add ("content", DocmData.GetLabel (12040));
		hash_table.Add ("center_btn_lb", DocmData.GetLabel (12041));
		MsgManager.Broadcast (MsgHelper.Action ("Error", "action_open"), hash_table);
		yield break;
	}
	
	
	/// <summary>
	/// Closes through a broadcast so the window manager's normal close path runs.
	/// </summary>
	IEnumerator action_vip_main_back_btn(Hashtable map)
	{
		MsgManager.Broadcast (MsgHelper.Action ("VIP", "action_close"), null);
		yield break;
	}

	
	IEnumerator action_open_vip_detail_page(Hashtable map)
	{
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// The header shows both the player's current level and the level being viewed, so the view can
	/// compare them.
	/// </summary>
	IEnumerator action_refresh_detail_header_part(Hashtable map)
	{
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;

		AddParam(map, "cur_vip_level", cur_vip_level);
		AddParam(map, "cur_select_level", m_cur_select_level);

		RenderView(map);
		yield break;
	}

	IEnumerator action_refresh_detail_content_part(Hashtable map)
	{
		VipBrief vip_brif = VipModel.GetVipBrief(m_cur_select_level);

		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		long cur_vip_end_time = user_info.m_vip_end_time;
		// Active only while the end time is strictly after the game time; an equal time counts as
		// inactive.
		bool is_active = (cur_vip_end_time - TimerManager.GameTime() > 0 ? true : false);
		
		AddParam(map, "vip_brif", vip_brif);		
		AddParam(map, "is_active", is_active);
		
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Fills the detail footer with the selected level's status, the points still missing and
	/// whether VIP is active.
	/// </summary>
	IEnumerator action_refresh_detail_footer_part(Hashtable map)
	{
		VipBrief sel_vip_brif = VipModel.GetVipBrief(m_cur_select_level);
		
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_point = user_info.m_vip_point;
		long cur_vip_end_time = user_info.m_vip_end_time;
		
		int need_point = 0;
		if(m_cur_select_level > 1)
		{
			// Points missing are the previous level's requirement minus the player's points. For
			// example, selecting level 5 when level 4 needs 3000 and the player has 2200 gives
			// 800. This goes negative once the player is past it. Level 1 or lower always gives 0.
			need_point = VipModel.GetVipBrief(m_cur_select_level - 1).m_need_point - cur_vip_point;
		}
		
		bool is_active = (cur_vip_end_time - TimerManager.GameTime() > 0 ? true : false);
		AddParam(map, "vip_status", sel_vip_brif.m_status);
		AddParam(map, "need_point", need_point);
		AddParam(map, "is_active", is_active);
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Uses the same slot-to-level formula as the main page but leaves m_switchback_page unchanged,
	/// so back returns to whichever page was recorded earlier.
	/// </summary>
	IEnumerator action__d_detail_select_btn(Hashtable map)
	{
		Transform m_item = (Transform)map["button"];
		List<string> param = Util.GetParamList (m_item.name);
		m_cur_select_level = (m_cur_vip_stage - 1) * 10 + int.Parse(param[0]);
		
		MsgManager.Broadcast (MsgHelper.Action ("VIP", "action_open_vip_detail_page"), null);
		yield break;
	}

	IEnumerator action_vip_detai_back_btn(Hashtable map)
	{
		switch_back_page();
		yield break;
	}

	IEnumerator action_open_active_page(Hashtable map)
	{
		// All item requests from this page carry VIP_ACTIVE until another page changes the type.
		m_cur_btn_type = BUTTON_TYPE.VIP_ACTIVE;
		List<Item> active_item_list = ItemModel.GetItemsByFunction((int)FUNCTION.VIP7,true);
		// Passes "repos" through only when the caller supplied it.
		if(map.ContainsKey("repos"))
		{
			AddParam(map, "repos", map["repos"]);
		}
		AddParam(map, "active_item_list", active_item_list);
		RenderView(map);
		yield break;
	}


	/// <summary>
	/// The unlock item comes from the current level's brief, and the callback action name lets the
	/// popup report back to action_unlock_stage_callback.
	/// </summary>
	IEnumerator action_main_page_unlock_vip_stage_btn(Hashtable map)
	{
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_stage_max_vip_level = VipModel.GetStageMaxLevel(m_cur_vip_stage);
		int cur_vip_level = user_info.m_vip_level;
		VipBrief vip_brif = VipModel.GetVipBrief(cur_vip_level);
		Hashtable param = new Hashtable();
		param.Add("item_id", vip_brif.m_unlock_item);
		param.Add("callback", MsgHelper.Action ("VIP", "action_unlock_stage_callback"));
		MsgManager.Broadcast (MsgHelper.Action ("UnlockVipStagePop", "action_open"), param);
		yield break;
	}

	IEnumerator action_unlock_stage_callback(Hashtable map)
	{
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		// Refreshes the cached stage after an unlock so later slot selections use the new stage's
		// level offset.
		m_cur_vip_stage = user_info.m_vip_stage;
		
		int cur_stage_max_vip_level = VipModel.GetStageMaxLevel(m_cur_vip_stage);
		int cur_stage_min_vip_level = VipModel.GetStageMinLevel(m_cur_vip_stage);
		
		AddParam(map, "cur_stage_max_vip_level", cur_stage_max_vip_level);
		AddParam(map, "cur_stage_min_vip_level", cur_stage_min_vip_level);
		AddParam(map, "cur_point", user_info.m_vip_point);
		AddParam(map, "cur_level", user_info.m_vip_level);
		AddParam(map, "cur_stage", m_cur_vip_stage);
		AddParam(map, "cur_vip_end_time", user_info.m_vip_end_time);
		
		RenderView(map);
		yield break;
		
	}

	IEnumerator action_active_item_use_btn(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		m_last_click_trans = button;

		// The item id is read from the name of the button's great-grandparent, so the item list's
		// hierarchy depth must stay the same.
		Transform m_item_root = button.parent.parent.parent;
		List<string> param = Util.GetParamList (m_item_root.name);
		int id = int.Parse(param[0]);
		MdNetParam net_param = ItemModel.ItemUse(id);

		// Renders request_step 0 with the button before the request is sent.
		AddParam(hash_param, "request_step", 0);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		// 请求
		net_param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		// Status 0 tells action_request_success_callback to run the activation follow-up.
		suc_param.Add("call_back_status", (int)0);
		suc_param.Add("btn_type", m_cur_btn_type);
		NetParamCtlModel.AsyncRequest(net_param,
		                              "VIP", m_cur_btn_type, m_last_click_trans,
		                              MsgHelper.Action ("VIP", "action_request_success_callback"), suc_param);
		yield break;
	}

	IEnumerator action_active_item_buy_use_btn(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		m_last_click_trans = button;

		Transform m_item_root = button.parent.parent.parent;
		List<string> param = Util.GetParamList (m_item_root.name);
		int id = int.Parse(param[0]);

		int price = ItemModel.GetItemNowPrice (id);
		// Prices below the reminder threshold go straight to the callback. Prices at or above it
		// go through MdUtil.ConsumeRemind with the same callback name and item_id, so both paths
		// end in the callback.
		if (price < DataUtil.GetConsumeRemind ()) 
		{
			Hashtable map = new Hashtable();
			map.Add("item_id", id);
			MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_active_item_buy_use_btn_callback"), map);
		} 
		else 
		{
			string call_back = MsgHelper.Action ("VIP", "action_active_item_buy_use_btn_callback");
			string content = DocmData.GetLabel(16023);
			Hashtable map = new Hashtable();
			map.Add("item_id", id);
			MdUtil.ConsumeRemind(call_back, content, map);
		}
		yield break;
	}

	IEnumerator action_active_item_buy_use_btn_callback(Hashtable hash_param)
	{
		int id = 0;
		// Falls back to id 0 when item_id is absent.
		if(hash_param.Contains("item_id"))
		{
			id = (int)hash_param["item_id"];
		}
		// The price is read again here rather than carried over from the click.
		MdNetParam net_param = ItemModel.ItemBuyUse(id, ItemModel.GetItemNowPrice(id));
		
		AddParam(hash_param, "request_step", 0);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		// 请求
		net_param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		suc_param.Add("call_back_status", (int)0);
		suc_param.Add("btn_type", m_cur_btn_type);
		NetParamCtlModel.AsyncRequest(net_param,
		                              "VIP", m_cur_btn_type, m_last_click_trans,
		                              MsgHelper.Action ("VIP", "action_request_success_callback"), suc_param);
		yield break;
	}

	IEnumerator action_active_page_back_btn(Hashtable map)
	{
		switch_back_page();
		yield break;
	}

	IEnumerator action_open_add_point_page(Hashtable map)
	{
		// All requests from this page carry VIP_ADD_POINT until another page changes the type.
		m_cur_btn_type = BUTTON_TYPE.VIP_ADD_POINT;
		List<Item> point_item_list = ItemModel.GetItemsByFunction((int)FUNCTION.VIP_ADD_POINT,false);
		
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;
		int cur_vip_point = user_info.m_vip_point;
		int cur_vip_stage = user_info.m_vip_stage;
		int max_vip_level = VipModel.GetVipMaxLevel();
		VipBrief vip_brif = VipModel.GetVipBrief(cur_vip_level);
		int cur_stage_max_vip_level = VipModel.GetStageMaxLevel(cur_vip_stage);
		int cur_stage_min_vip_level = VipModel.GetStageMinLevel(cur_vip_stage);
		
		int cur_level_vip_point = vip_brif.m_need_point;

		bool play_ani = false;
		// play_ani is false unless the caller passes it, and the view always receives the key.
		if(map.Contains("play_ani"))
		{
			play_ani = (bool ) map["play_ani"];
		}
		AddParam(map, "play_ani", play_ani);
		
		
		AddParam(map, "cur_vip_level", cur_vip_level);
		AddParam(map, "max_vip_level", max_vip_level);
		AddParam(map, "cur_vip_point", cur_vip_point);
		AddParam(map, "cur_level_vip_point", cur_level_vip_point);
		AddParam(map, "point_item_list", point_item_list);
		AddParam(map, "cur_vip_stage", cur_vip_stage);
		AddParam(map, "cur_stage_max_vip_level", cur_stage_max_vip_level);
		AddParam(map, "cur_stage_min_vip_level", cur_stage_min_vip_level);
		RenderView(map);
		yield break;
	}

	IEnumerator action_point_item_use_btn(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		m_last_click_trans = button;

		Transform m_item_root = button.parent.parent.parent;
		List<string> param = Util.GetParamList (m_item_root.name);
		int id = int.Parse(param[0]);
		MdNetParam net_param = ItemModel.ItemUse(id);
		
		AddParam(hash_param, "request_step", 0);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		// 请求
		net_param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		// Status 1 tells action_request_success_callback to run the add-point refresh.
		suc_param.Add("call_back_status", (int)1);
		suc_param.Add("btn_type", m_cur_btn_type);
		NetParamCtlModel.AsyncRequest(net_param,
		                              "VIP", m_cur_btn_type, m_last_click_trans,
		                              MsgHelper.Action ("VIP", "action_request_success_callback"), suc_param);
		yield break;
	}

	IEnumerator action_point_item_buy_use_btn(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		m_last_click_trans = button;
		
		Transform m_item_root = button.parent.parent.parent;
		List<string> param = Util.GetParamList (m_item_root.name);
		int id = int.Parse(param[0]);
		int price = ItemModel.GetItemNowPrice (id);
		// Same threshold split as the activation buy-use, routed to the add-point callback.
		if (price < DataUtil.GetConsumeRemind ()) 
		{
			Hashtable map = new Hashtable();
			map.Add("item_id", id);
			MsgManager.Broadcast(MsgHelper.Action ("VIP", "action_point_item_buy_use_btn_callback"), map);
		} 
		else 
		{
			string call_back = MsgHelper.Action ("VIP", "action_point_item_buy_use_btn_callback");
			string content = DocmData.GetLabel(16023);
			Hashtable map = new Hashtable();
			map.Add("item_id", id);
			MdUtil.ConsumeRemind(call_back, content, map);
		}
		yield break;
	}

	IEnumerator action_point_item_buy_use_btn_callback(Hashtable hash_param)
	{
		int id = 0;
		if(hash_param.Contains("item_id"))
		{
			id = (int)hash_param["item_id"];
		}
		MdNetParam net_param = ItemModel.ItemBuyUse(id, ItemModel.GetItemNowPrice(id));
		
		AddParam(hash_param, "request_step", 0);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		// 请求
		net_param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		suc_param.Add("call_back_status", (int)1);
		suc_param.Add("btn_type", m_cur_btn_type);
		NetParamCtlModel.AsyncRequest(net_param,
		                              "VIP", m_cur_btn_type, m_last_click_trans,
		                              MsgHelper.Action ("VIP", "action_request_success_callback"), suc_param);
		yield break;
	}

	IEnumerator action_add_point_back_btn(Hashtable map)
	{
		switch_back_page();
		yield break;
	}

	IEnumerator action_vip_level_up(Hashtable map)
	{
		string vip_data = (string)map["vip"];
		// Clears every other key so the view receives only the "vip" string.
		ClearParam(map);
		AddParam(map, "vip", vip_data);
		RenderView(map);
		yield break;
	}

	IEnumerator action_can_not_add_point_btn(Hashtable map)
	{
		Hashtable hash = new Hashtable ();
		hash.Add ("content", DocmData.GetErrorDesc(10244));
		MsgManager.Broadcast (MsgHelper.Action("Error","action_open"), hash);
		yield break;
	}

	/// <summary>
	/// Chooses the follow-up from call_back_status, and only while the VIP window is active. Any
	/// other status value does nothing.
	/// </summary>
	IEnumerator action_request_success_callback(Hashtable map)
	{
		int status = (int)map["call_back_status"];
		switch(status)
		{
			case 0:			//点击激活回调
			{
				if (WindowManager.GetAtive("VIP")) 
				{
					Hashtable rparam = new Hashtable ();
					MsgManager.Broadcast (MsgHelper.Action ("VIP", "action_active_success_callback"), rparam);
				}
				break;
			}
			case 1:			//添加魅力回调
			{
				if (WindowManager.GetAtive ("VIP")) 
				{
					Hashtable param = new Hashtable ();
					// Requests the add-point animation for the refreshed page.
					param.Add ("play_ani", true);
					MsgManager.Broadcast (MsgHelper.Action ("VIP", "action_add_point_success_callback"), param);
				} 
				break;
			}
		}
		yield break;
	}

	IEnumerator action_active_success_callback(Hashtable map)
	{
		RenderView(map);
		yield break;
	}


	/// <summary>
	/// Rebuilds the add-point page after a successful point item, with the same values as
	/// action_open_add_point_page.
	/// </summary>
	IEnumerator action_add_point_success_callback(Hashtable map)
	{
		List<Item> point_item_list = ItemModel.GetItemsByFunction((int)FUNCTION.VIP_ADD_POINT,false);
		PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail ();
		int cur_vip_level = user_info.m_vip_level;
		int cur_vip_point = user_info.m_vip_point;
		int cur_vip_stage = user_info.m_vip_stage;
		int max_vip_level = VipModel.GetVipMaxLevel();
		VipBrief vip_brif = VipModel.GetVipBrief(cur_vip_level);
		int cur_stage_max_vip_level = VipModel.GetStageMaxLevel(cur_vip_stage);
		int cur_stage_min_vip_level = VipModel.GetStageMinLevel(cur_vip_stage);

		// Caps the shown points at the current level's requirement: 3500 points against a need of
		// 3000 shows 3000. The main page caps at the stage maximum instead.
		cur_vip_point = cur_vip_point <= vip_brif.m_need_point ? cur_vip_point : vip_brif.m_need_point;
		int cur_level_vip_point = vip_brif.m_need_point;

		AddParam(map, "cur_vip_level", cur_vip_level);
		AddParam(map, "max_vip_level", max_vip_level);
		AddParam(map, "cur_vip_point", cur_vip_point);
		AddParam(map, "cur_level_vip_point", cur_level_vip_point);
		AddParam(map, "cur_vip_stage", cur_vip_stage);
		AddParam(map, "point_item_list", point_item_list);
		AddParam(map, "cur_stage_max_vip_level", cur_stage_max_vip_level);
		AddParam(map, "cur_stage_min_vip_level", cur_stage_min_vip_level);
		RenderView(map);
		yield break;
	}

	IEnumerator action_reset_btn(Hashtable map)
	{
		// The type must be present and be a SeqType, or the unboxing throws. It is re-added so the
		// view can reset that button.
		SeqType rst = (SeqType)map["type"];
		AddParam(map, "type", rst);
		RenderView(map);
		yield break;
	}
}
