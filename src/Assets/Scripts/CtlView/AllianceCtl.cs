/*
 * Drives the alliance window by reacting to action messages built with MsgHelper.Action. Each
 * handler either renders this window after adding values to the map it receives, or broadcasts
 * action_open to another window. Server work goes through AllianceModel request objects run by
 * NetProtocol: SyncRequest when the next step needs the result, AsyncRequest or NetParamCtlModel
 * when it does not. The handlers share a few fields: m_page_status guards re-entry into
 * action_open, m_status records whether the window was opened in login-collect mode,
 * m_cur_btn_type gates late gift refreshes, and two lists hold the applicant selection.
 * action_init must register its listeners before the asynchronous gift and sort callbacks can
 * reach this controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// 关于联盟具体内容显示控制器
public class AllianceCtl : WindowBaseCtl
{
	/// <summary>
	/// Read from the map's status key on every action_open. The help-page back button and the
	/// help-all button use it to decide between closing the window and re-rendering it.
	/// </summary>
	private int m_status = 0;           // 0正常 1登录领取(严重传入的banner_type)
	/// <summary>
	/// action_open returns early while this is 1. Sub-page handlers set it to 2. action_close and
	/// the not-joined path of action_open set it back to 0.
	/// </summary>
	private int m_page_status = 0;		// 0 close 1 未打开状态process中 2 已打开状态process中 3 关闭状态中
	/// <summary>
	/// Reset to NONE on each open and set to ALLIANCE_GIFT only by action_gift_btn.
	/// action_refresh_gift_page does nothing unless it still holds ALLIANCE_GIFT, so a gift
	/// response that arrives after the user has switched pages is dropped.
	/// </summary>
	private BUTTON_TYPE m_cur_btn_type;

	/// <summary>
	/// Kept in step with m_select_member_id_list by the select-all toggle and by the per-item
	/// toggle.
	/// </summary>
	private bool m_is_all_select = false;		//主页面中间区：是否全部选择

	private EventDetail m_mission_detail = new EventDetail();

	/// <summary>
	/// User ids of the applicants picked on the apply page. Each id is held at most once, because
	/// the per-item toggle checks Contains before adding. The list is cleared on every apply-page
	/// load and when leaving that page.
	/// </summary>
	private List<int> m_select_member_id_list = new List<int>();
	/// <summary>
	/// Applicant list from the last apply-page load. Select-all copies every id from it, and its
	/// count decides when the all-selected flag turns on.
	/// </summary>
	private List<PlayerBrief> amd_list = new List<PlayerBrief>();
	
	public AllianceCtl ()
	{
		
	}

	/// <summary>
	/// Runs the base initialisation first, then subscribes this controller's handlers to messages.
	/// </summary>
	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_init (hash_param));

		// The prefixed keys route completions of asynchronous requests to these handlers. This is
		// how the NetParamCtlModel calls in the gift handlers come back to
		// action_refresh_gift_page.
		MsgManager.AddListener (Const.ASY_REQ_PREFIX + MsgHelper.Action("Alliance", "action_refresh_gift_page"), MsgHelper.Action("Alliance", "action_refresh_gift_page"), false);	// 刷新页面
		MsgManager.AddListener (Const.ASY_REQ_PREFIX + MsgHelper.Action("Alliance", "action_reset_btn"), MsgHelper.Action("Alliance", "action_reset_btn"), false);					// 重置按钮

		// Any alliance update from the data layer re-renders the main page. That handler also
		// closes the window if the player is no longer in an alliance.
		MsgManager.AddListener (MsgHelper.Action("data", "action_svr_alliance_update"), MsgHelper.Action("Alliance", "action_refresh_alliance_main_page"), false);
		yield break;
	}
	
	// 请求显示联盟界面
	public override IEnumerator action_open(Hashtable map)
	{
		// The base open must finish before this window's own state is set.
		yield return StartCoroutine(base.action_open(map));

		// Clearing the button type makes pending gift refreshes from an earlier session do
		// nothing.
		m_cur_btn_type = BUTTON_TYPE.NONE;						// 当前选中按钮信息

		Hashtable hash_param = new Hashtable();
		hash_param.Add("btn_type", 2);
		// Tells the menu bar that this window opened. action_close sends the matching closed
		// message with the same btn_type.
		MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_open"), hash_param);

		if (map.ContainsKey ("page_status")) {
			m_page_status = (int)map["page_status"];
		}

		// A successful joined-path open leaves m_page_status at 1. A later action_open without a
		// page_status key therefore stops here, after the menu broadcast, until action_close or a
		// sub-page handler changes the value.
		if (m_page_status == 1) {
			yield break;
		}

		// Marks the open as in progress before any yield, so a second open arriving during the
		// network wait takes the early return above.
		m_page_status = 1;

		m_status = 0;
		bool has_net_error = false;
		bool need_open = true;
		if (map.ContainsKey ("status")) {
			m_status = (int)map["status"];
		}
		
		bool re_pos = true;
		if (map.Contains ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}

		// 已经加入联盟
		if (AllianceModel.HasJoin ()) 
		{
			// First render, drawn from cached model data with animation, so the window appears
			// before login_get returns. In login-collect mode (m_status 1) the help list is
			// included.
			AddParam (map, "re_pos", re_pos);
			AddParam (map, "status", m_status);
			AddParam (map, "need_open", need_open);
			AddParam (map, "need_anim", true);
			if(m_status == 1)
			{
				List<ActionDetail> action_list = AllianceModel.GetAcitonDetailHelpList();
				AddParam(map, "help_list", action_list);
			}

			RenderView (map);
			MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0);
			// login_get refreshes the model data. On any error code the window is closed and the
			// rest of the open is skipped.
			yield return StartCoroutine(NetProtocol.SyncRequest(param));
			int ret = NetProtocol.GetErrCode(param);
			if (ret != 0) 
			{
				MsgManager.Broadcast(MsgHelper.Action (this.m_cur_plugin, "action_close"), null);
				yield break;
			}

			// The player may have left the alliance while login_get ran, so membership is checked
			// again.
			if (AllianceModel.HasJoin ())
			{
				//该更新的数据已经在login_get请求中更新完毕
				if(m_status == 1)	//help该更新的数据还没更新
				{
					//更新后去除所有信息 添加help里的信息进信息里 重新渲染成新界面
					ClearParam(map);
					// The map is cleared first so the final render in login-collect mode carries
					// the refreshed help list and the keys set below, and nothing left over from
					// the first render.
					List<ActionDetail> action_list = AllianceModel.GetAcitonDetailHelpList();
					AddParam(map, "help_list", action_list);
				}
			}
			else
			{
				// Left the alliance during the request: the second render is skipped.
				need_open = false;
			}
		}
		else	// 未加入联盟
		{
			// Reset to idle so that a later action_open is not blocked by the early return.
			m_page_status = 0;
			HandleHasNotJoinAlliance (map);
			need_open = false;
		}
		
		// Second round of values for the final render. The same keys were set before the first
		// render in the joined path; here need_anim is false.
		AddParam (map, "re_pos", re_pos);
		AddParam (map, "status", m_status);
		AddParam (map, "need_open", !has_net_error && need_open);
		AddParam (map, "need_anim", false);
		// need_open is false when the player is not in an alliance or left during login_get.
		// has_net_error never changes from false in this method, so need_open alone decides
		// whether this render happens.
		if (need_open) {
			RenderView (map);
		}

		// The guide starts only after this delay, only for a member, and only on the FreeMap
		// scene.
		yield return new WaitForSeconds (0.6f);
		if (AllianceModel.HasJoin () && SceneManager.GetCurScene () == "FreeMap")
			SpecialGuideModel.StartSpecialGuide (7);
	}

	// 处理未加入联盟情况
	private void HandleHasNotJoinAlliance (Hashtable map)
	{
		// The recommend window is opened in place of this one. open_al_join defaults to true, and
		// pageRecommand_status is passed on under the key page_status.
		bool open_al_join = true;
		if (map.Contains ("open_al_join")) {
			open_al_join = (bool)map["open_al_join"];
		}

		Hashtable hash_param = new Hashtable ();
		hash_param.Add ("open_al_join", open_al_join);
		if (map.ContainsKey ("pageRecommand_status")) {
			hash_param.Add ("page_status", (int)map ["pageRecommand_status"]);
		}
		MsgManager.Broadcast (MsgHelper.Action ("AllianceRecommend", "action_open"), hash_param);
	}

	// 请求关闭联盟界面
	public override IEnumerator action_close(Hashtable map)
	{
		// Returning to idle lets the next action_open run in full.
		m_page_status = 0;							// idle状态

		// Notifies the data layer that the alliance window state changed.
		MsgManager.Broadcast(MsgHelper.Action ("data", "action_alliance_statue_update"), new Hashtable());

		RenderView (map);

		// 当关闭后需要重新显示一下menubar
		if (!WindowManager.GetAtive ("AllianceRecommend")) {
			// Reached only when the AllianceRecommend window is not active, which leaves the menu
			// bar alone while that window is up.
			Hashtable param = new Hashtable ();
			param.Add ("btn_type", 2);
			MsgManager.Broadcast (MsgHelper.Action ("refresh", "action_menu_window_closed"), param);
		}
		yield break;
	}

	public IEnumerator action_alliance_main_page_back_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_close"), map);
		yield break;
	}

	public IEnumerator action_refresh_alliance_main_page(Hashtable map)
	{
		// A non-member gets a close request. RenderView is still called with the same map
		// afterwards.
		if (!AllianceModel.HasJoin ()) {
			MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_close"), map);
		}
		
		RenderView(map);
		yield break;
	}

	// 点击帮助信息打开帮助窗口
	public IEnumerator action_alliance_main_page_help_btn(Hashtable map)
	{
		// src_type selects the help topic. The main page sends 0, the help page 4 and the gift
		// page 3.
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 0);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	// 邮件按钮操作
	public IEnumerator action_mail_btn(Hashtable map)
	{
		List<string> address_list = new List<string> ();
		AllianceDetail m_alliace = AllianceModel.GetSelfAlliance ();
		// The mail window gets one fixed, non-editable recipient: a label built from the alliance
		// nick name and name joined by "&". The alliance id is passed as uid.
		address_list.Add (DocmData.GetEscLabel (76, m_alliace.m_nick_name + "&" + m_alliace.m_name));	// 联盟全体成员

		Hashtable hash_table = new Hashtable ();
		bool can_addr_edit = false;
		hash_table.Add ("can_addr_edit", can_addr_edit);
		hash_table.Add ("uid", m_alliace.m_id);
		hash_table.Add ("address_list", address_list);
		hash_table.Add ("type", MAIL_SEND_TYPE.PLAYER_TO_ALLIANCE);
		MsgManager.Broadcast (MsgHelper.Action ("MailWrite", "action_open"), hash_table);
		yield break;
	}

	// 联盟礼包按钮_联盟主页面
	public IEnumerator action_gift_btn(Hashtable map)
	{
		// Must be set before the request. Refresh callbacks check this value and ignore everything
		// while the page is not the gift page.
		m_cur_btn_type = BUTTON_TYPE.ALLIANCE_GIFT;
		// Gift data is cleared first so the page never shows gifts from a previous load.
		AllianceModel.CleanGiftDic ();										// 先重置页面信息
		m_page_status = 2;                                                  // 已打开，还未渲染状态

		bool re_position = true;
		if (map.ContainsKey("re_position"))
			re_position = (bool)map["re_position"];

		// Callers that have just changed gifts locally pass need_request false to re-render
		// without a fetch. action_alliance_gift_clear_all_btn does this.
		bool need_request = true;		// 默认需要现行网络数据，刷新之用
		if (map.ContainsKey("need_request"))
			need_request = (bool)map["need_request"];

		if (need_request) {                                                 // 本地数据无缓存，需要网络请求
			MdNetParam param = AllianceModel.RequestGetAlGift();
			yield return StartCoroutine(NetProtocol.SyncRequest(param));
			int err_code = NetProtocol.GetErrCode(param);
			// On a failed fetch the page is not rendered, and m_page_status stays at 2.
			if (err_code != 0) {
				yield break;
			}
		}

		// Rendering waits one frame.
		yield return new WaitForEndOfFrame();

		// re_position defaults to true, so the scroll view is repositioned unless the caller asks
		// otherwise. The gift item callbacks pass false to keep the scroll place.
		AddParam(map, "alliance_detail", AllianceModel.GetSelfAlliance());	// 联盟详细信息
		AddParam(map, "re_position", re_position);							// 是否需要重定位scrollView位置
		RenderView (map);
	}

	// 当编辑按钮有权限时
	public IEnumerator action_edit_notice_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("AllianceNoticeBoard", "action_open"), new Hashtable());
		yield break;
	}

	// 当编辑按钮没有权限时
	public IEnumerator action_read_notice_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("AllianceNoticeBoard", "action_open"), new Hashtable());
		yield break;
	}

	// 补给按钮打开
	public IEnumerator action_alliance_store_list_item(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_open"), new Hashtable());
		yield break;
	}

	// 任务栏按钮打开
	public IEnumerator action_alliance_mission_list_item(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_open"), new Hashtable());
		yield break;
	}

	// 点击帮助按钮列表打开
	public IEnumerator action_alliance_request_list_item(Hashtable map)
	{
		// Only marks a sub-page as open; the assistance window draws itself.
		m_page_status = 2;
		MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_open"), new Hashtable());
		yield break;
	}

	// 点击留言墙按钮打开_联盟主页面
	public IEnumerator action_alliance_comment_list_item(Hashtable map)
	{
		m_page_status = 2;

		// The page is pre-rendered before the message-wall request so the user sees it at once.
		PreRenderView (map);

		MdNetParam mdnp = AllianceModel.RequestMessageWallGet();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int ret = NetProtocol.GetErrCode(mdnp);
		// When the request fails, wall_msg_list is not added, but the page is still rendered with
		// the rest of the map.
		if (ret == 0) {
			AddParam(map, "wall_msg_list", AllianceModel.GetWallMsgList());
		}

		RenderView (map);
		yield break;
	}
	
	// 请求帮助打开
	public IEnumerator action_alliance_assistance_list_item(Hashtable map)
	{
		Hashtable hash_table = new Hashtable();
		hash_table.Add ("status", 0);
		MsgManager.Broadcast (MsgHelper.Action ("AllianceAssistance", "action_open"), hash_table);
		yield break;
	}

	// 点击帮助打开
	public IEnumerator action_alliance_help_list_item(Hashtable map)
	{
		m_page_status = 2;
		
		// ClearParam drops every other key so the help page receives only the current help list.
		List<ActionDetail> help_list = AllianceModel.GetAcitonDetailHelpList();
		ClearParam (map);
		AddParam (map, "help_list", help_list);
		RenderView (map);
		yield break;
	}

	// 联盟管理页面
	public IEnumerator action_member_btn(Hashtable map)
	{
		// The member window gets the alliance id, the newhand flag and a callback that reopens
		// this window when it returns.
		AllianceDetail ad = AllianceModel.GetSelfAlliance();

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("aid", ad.m_id);
		hash_table.Add ("newhand_alliance", ad.m_for_newhand);
		hash_table.Add ("callback", MsgHelper.Action ("Alliance", "action_open"));

		MsgManager.Broadcast (MsgHelper.Action ("AllianceMember", "action_open"), hash_table);
		yield break;
	}

	// 联盟列表
	public IEnumerator action_al_list_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("AllianceListInfo", "action_open"), new Hashtable());
		yield break;
	}

	// 联盟战报列表
	public IEnumerator action_alliance_report_list_item(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("AllianceReports", "action_open"), new Hashtable());
		yield break;
	}

	// 编辑界面
	public IEnumerator action_manage_btn(Hashtable map)
	{
		m_page_status = 2;
		
		// repos defaults to true. action_request_page_back_btn forwards its map here, so a repos
		// value in that map carries through.
		bool repos = true;
		if (map.Contains ("repos")) {
			repos = (bool)map ["repos"];
		}

		AllianceDetail ad = AllianceModel.GetSelfAlliance ();
		// 语言
		int language_id = ad.m_language_id;

		// Only repos and language_id survive into the management page render.
		ClearParam (map);
		AddParam (map, "repos", repos);
		AddParam (map, "language_id", language_id);
		RenderView (map);

		yield break;
	}

	// 威慑总览
	private IEnumerator action_normal_tab(Hashtable map)
	{
		int status = 0;
		// status becomes 1 when any rally-war defence entries exist, otherwise 0.
		if (RallyWarModel.GetRallyWarDefend().Count > 0)
			status = 1;

		Hashtable hash = new Hashtable();
		hash.Add("page_state", 0);
		hash.Add("status", status);
		hash.Add("open_al", true);
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), hash);

		yield break;
	}
	
	// 领土页面
	private IEnumerator action_ikon_tab(Hashtable map)
	{
		m_page_status = 2;
		// Starts the overview as its own coroutine and does not wait for it to finish.
		StartCoroutine(action_normal_tab(map));
		yield break;
	}

	// 蜂巢坐标按钮
	private IEnumerator action_hive_pos_btn(Hashtable map)
	{
		// This window is closed before the map switch.
		MsgManager.Broadcast(MsgHelper.Action (this.m_cur_plugin, "action_close"), new Hashtable());

		AllianceDetail ad = AllianceModel.GetSelfAlliance();
		// m_hive_pos is a tile id turned into x and y by CityModel.IdToCoord. m_hive_svr is passed
		// as the server to show.
		Coord hive_coord = CityModel.IdToCoord (ad.m_hive_pos);
		int x = hive_coord.m_x;
		int y = CityModel.IdToCoord (ad.m_hive_pos).m_y;
		int pos = ad.m_hive_svr;
		MdUtil.SwitchToWorldMap(pos, x, y, false);
		yield break;
	}

	// 领土位置按钮
	private IEnumerator action_manor_pos_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action (this.m_cur_plugin, "action_close"), new Hashtable());

		AllianceDetail ad = AllianceModel.GetSelfAlliance();
		Coord throne_coord = CityModel.IdToCoord (ad.m_throne_pos);
		int x = throne_coord.m_x;
		int y = CityModel.IdToCoord (ad.m_throne_pos).m_y;
		// Same as the hive button, but uses the throne tile and the throne server id.
		MdUtil.SwitchToWorldMap (ad.m_throne_sid, x, y, false);
		yield break;
	}

	// 领土按钮
	private IEnumerator action_alliance_manor_item(Hashtable map)
	{
		AllianceDetail ad = AllianceModel.GetSelfAlliance ();

		// A throne position of 0 means the alliance holds no territory, so the alliance window is
		// requested again and the manor window is not opened.
		if (ad.m_throne_pos == 0) {
			MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_open"), null);
		} else {
			Hashtable hash = new Hashtable ();
			hash.Add ("tile_id", ad.m_throne_pos);
			hash.Add ("sid", ad.m_throne_sid);
			MsgManager.Broadcast (MsgHelper.Action ("ManorMain", "action_open"), hash);
		}
		yield break;
	}

	/// <summary>
	/// Opens the shared error window with the given text and status.
	/// </summary>
	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hash = new Hashtable();
		hash.Add("status", status);
		hash.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
	}

	// 点击编辑联盟图标
	public IEnumerator action_alliance_change_icon_btn(Hashtable map)
	{
		Hashtable hash = new Hashtable();
		hash.Add("callback", MsgHelper.Action ("Alliance", "action_open"));
		MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_open"), hash);
		yield break;
	}

	public IEnumerator action_alliance_icon(Hashtable map)
	{
		Hashtable hash = new Hashtable ();
		MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_open"), hash);
		yield break;
	}

	// 编辑旗帜按钮
	public IEnumerator action_banner_change_btn(Hashtable map)
	{
		// Goes through the message system so the editable flag window is opened by
		// action_alliance_flag_change.
		MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_alliance_flag_change"), new Hashtable());
		yield break;
	}

	// 旗帜修改界面_可编辑
	public IEnumerator action_alliance_flag_change(Hashtable map)
	{
		Hashtable param = new Hashtable ();
		param.Add ("can_edit", true);
		MsgManager.Broadcast (MsgHelper.Action ("AllianceChangeFlag", "action_open"), param);
		yield break;
	}
	
	// 旗帜修改界面_不可编辑
	public IEnumerator action_alliance_icon_not_edit(Hashtable map)
	{
		Hashtable param = new Hashtable ();
		param.Add ("can_edit", false);
		MsgManager.Broadcast (MsgHelper.Action ("AllianceChangeFlag", "action_open"), param);
		yield break;
	}

	// 排序方式
	private IEnumerator action_reset_btn(Hashtable map)
	{
		// The caller must put a SeqType under type. The cast fails if the value is missing or of
		// another type.
		SeqType rst = (SeqType)map["type"];

		AddParam (map, "type", rst);
		RenderView (map);
		yield break;
	}

	// 领土帮助返回按钮
	public IEnumerator action_alliance_help_page_back_btn(Hashtable map)
	{
		// 当此时的页面应该是联盟主页面
		if (m_status == 1) {
			// In login-collect mode (m_status 1) the help page was the whole window, so going back
			// closes it. Otherwise the main page is reopened.
			MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_close"), map);
		} else {
			MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_open"), map);
		}
		yield break;
	}

	// 联盟帮助item帮助按钮
	public IEnumerator action_alliance_item_help_btn(Hashtable map)
	{
		Transform trans = (Transform)map ["button"];
		// The action id comes from the first entry of Util.GetParamList for the name of the item
		// three parents above the button, so this handler depends on that prefab hierarchy.
		List<string> param = Util.GetParamList (trans.parent.parent.parent.name);

		long action_id = 0;
		if (!long.TryParse (param [0], out action_id)) {
			Debuger.LogError ("parse error: id" + param [0]);
		}
		// The mask stays up for 0.25 seconds before the request is sent.
		Hashtable hash_param = new Hashtable (); // 设置黑屏时间0.25秒
		hash_param.Add ("status", 1);
		MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_open"), hash_param);
		yield return new WaitForSeconds (0.25f);
		MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_close"), hash_param);

		// Fire-and-forget. The help list is read and rendered without waiting for the server's
		// answer.
		MdNetParam mdnp = AllianceModel.RequestHelpFriend (action_id);
		NetProtocol.AsyncRequest (mdnp);				// 无论是否成功均会从本地删除数据
		
		List<ActionDetail> action_list = AllianceModel.GetAcitonDetailHelpList();
		AddParam(map, "help_list", action_list);
		RenderView(map);
		yield break;
	}

	// 联盟帮助hepl全部按钮
	public IEnumerator action_Help_all_btn(Hashtable map)
	{
		Hashtable hash_param = new Hashtable ();				// 设置黑屏时间0.25秒
		hash_param.Add ("status", 1);
		MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_open"), hash_param);
		yield return new WaitForSeconds (0.25f);
		MsgManager.Broadcast (MsgHelper.Action ("Mask", "action_close"), hash_param);

		MdNetParam mdnp = AllianceModel.RequestHelpAllFriend ();
		NetProtocol.AsyncRequest (mdnp);			// 无论是否成功均会从本地删除数据

		//如果是主页面的情况
		if (m_status == 1) {
			// In login-collect mode the window closes after helping everyone. Otherwise the
			// refreshed help list is rendered.
			MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_close"), null);
		} else {
			List<ActionDetail> action_list = AllianceModel.GetAcitonDetailHelpList ();
			AddParam (map, "help_list", action_list);
			RenderView (map);
		}
		yield break;
	}

	// 联盟帮助帮助按钮
	public IEnumerator action_alliance_help_page_help_btn(Hashtable map)
	{
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 4);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	// 礼包界面返回按钮
	public IEnumerator action_alliance_gift_page_back_btn(Hashtable map)
	{
		// Reopens the main page and also renders with the map it was given.
		MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_open"), map);
		RenderView (map);
		yield break;
	}

	// 清除按钮
	private IEnumerator action_alliance_gift_clear_btn(Hashtable map)
	{
		Transform tran = (Transform)map ["button"];
		// The gift id is the first entry of Util.GetParamList for the name of the item three
		// parents up. The expired and open buttons look five parents up, because they sit deeper
		// in the item.
		string item_name = tran.parent.parent.parent.name;
		List<string> param_list = Util.GetParamList (item_name);

		long gift_id = 0;
		long.TryParse (param_list [0], out gift_id);

		// The item is rendered at once with the button and the gift id as last_select_id, before
		// the server answers. That gives immediate feedback.
		MdNetParam mdnp = AllianceModel.RequestClearGift (gift_id);
		AddParam (map, "button", tran);
		AddParam (map, "last_select_id", gift_id);
		RenderView (map);

		// The wait time and the success parameters go to NetParamCtlModel. On success it routes to
		// action_refresh_gift_page with re_position and need_request both false, so the list keeps
		// its scroll place and is redrawn from local data.
		mdnp.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable ();
		suc_param.Add ("re_position", false);
		suc_param.Add ("need_request", false);
		NetParamCtlModel.AsyncRequest (mdnp, "Alliance", this.m_cur_btn_type, tran, MsgHelper.Action ("Alliance", "action_refresh_gift_page"), suc_param);
		yield break;
	}

	// 清除按钮
	private IEnumerator action_gift_expired_btn(Hashtable map)
	{
		Transform tran = (Transform)map ["button"];
		// Five levels up, as opposed to three for the clear button. Otherwise this follows the
		// same request and refresh path as action_alliance_gift_clear_btn.
		string item_name = tran.parent.parent.parent.parent.parent.name;
		List<string> param_list = Util.GetParamList (item_name);
		
		long gift_id = 0;
		long.TryParse (param_list [0], out gift_id);
		
		MdNetParam mdnp = AllianceModel.RequestClearGift (gift_id);
		AddParam (map, "button", tran);
		AddParam (map, "last_select_id", gift_id);
		RenderView (map);
		
		mdnp.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable ();
		suc_param.Add ("re_position", false);
		suc_param.Add ("need_request", false);
		NetParamCtlModel.AsyncRequest (mdnp, "Alliance", this.m_cur_btn_type, tran, MsgHelper.Action ("Alliance", "action_refresh_gift_page"), suc_param);
		yield break;
	}

	// 全部删除
	private IEnumerator action_alliance_gift_clear_all_btn(Hashtable map)
	{
		MdNetParam mdnp = AllianceModel.RequestClearAllGift ();
		// The error code is not checked. The gift page is always reloaded afterwards.
		yield return StartCoroutine(NetProtocol.SyncRequest (mdnp));
		Hashtable hash = new Hashtable ();
		hash.Add ("need_request", false);
		// Goes back through action_gift_btn without a fetch, so the page is rebuilt from local
		// data. re_position is absent, so it defaults to true.
		MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_gift_btn"), hash);
		yield break;
	}

	// 领取
	private IEnumerator action_alliance_gift_open_btn(Hashtable map)
	{
		Transform tran = (Transform)map ["button"];
		// Same hierarchy depth as the expired button. The request collects the gift instead of
		// clearing it.
		string item_name = tran.parent.parent.parent.parent.parent.name;
		List<string> param_list = Util.GetParamList (item_name);
		
		long gift_id = 0;
		long.TryParse (param_list [0], out gift_id);
		
		MdNetParam mdnp = AllianceModel.RequestCollectGift (gift_id);
		AddParam (map, "button", tran);
		AddParam (map, "last_select_id", gift_id);
		RenderView (map);
		
		mdnp.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable ();
		suc_param.Add ("re_position", false);
		suc_param.Add ("need_request", false);
		NetParamCtlModel.AsyncRequest (mdnp, "Alliance", this.m_cur_btn_type, tran, MsgHelper.Action ("Alliance", "action_refresh_gift_page"), suc_param);
		yield break;
	}

	// 联盟礼包帮助按钮
	private IEnumerator action_gift_help_info_button(Hashtable map)
	{
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 3);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	// 任务栏按钮_联盟礼包界面
	private IEnumerator action_mission_gift_title_lb(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_open"), new Hashtable());
		yield break;
	}

	// 刷新礼物界面
	public IEnumerator action_refresh_gift_page(Hashtable map)
	{
		// This is the target of the asynchronous gift callbacks. If another button has been
		// pressed since, the result is ignored.
		if (m_cur_btn_type != BUTTON_TYPE.ALLIANCE_GIFT)	// 目前不在礼物界面中(可能选择了其他按钮)
		{
			yield break;
		}

		bool re_position = true;
		if (map.ContainsKey("re_position"))
			re_position = (bool)map["re_position"];
		
		bool need_request = true;		// 默认需要现行网络数据，刷新之用
		if (map.ContainsKey("need_request"))
			need_request = (bool)map["need_request"];
		
		// From here on the steps match action_gift_btn, except that m_cur_btn_type and the gift
		// cache are left untouched.
		if (need_request) {                                                 // 本地数据无缓存，需要网络请求
			MdNetParam param = AllianceModel.RequestGetAlGift();
			yield return StartCoroutine(NetProtocol.SyncRequest(param));
			int err_code = NetProtocol.GetErrCode(param);
			if (err_code != 0) {
				yield break;
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		AddParam(map, "alliance_detail", AllianceModel.GetSelfAlliance());	// 联盟详细信息
		AddParam(map, "re_position", re_position);							// 是否需要重定位scrollView位置
		RenderView (map);
	}

	// 联盟留言板对于界面返回按钮
	public IEnumerator action_alliance_comment_page_back_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_open"), map);
		//renew alliance_detail
		MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0);
		// login_get is fired without waiting, to refresh the alliance details behind the reopened
		// page.
		NetProtocol.AsyncRequest(param);

		RenderView (map);
		yield break;
	}

	// 置顶按钮 联盟留言墙
	private IEnumerator action_top_btn(Hashtable map)
	{
		// Topping a message is refused when the count of topped messages already reaches the limit
		// from GameData.GetBasicFactor(106). An error window is shown instead.
		if (AllianceModel.GetWallMsgTopNum() >= GameData.GetBasicFactor(106)) {
			//置顶数目已满 不可置顶
			Hashtable hash = new Hashtable ();
			hash.Add ("content", DocmData.GetErrorDesc(10200));
			MsgManager.Broadcast(MsgHelper.Action ("Error", "action_open"), hash);
			yield break;
		}
		
		Transform tran = (Transform)map ["button"];
		// The button must sit somewhere under a transform whose name contains
		// alliance_comment_item. The loop climbs parents until it finds one, and the id is parsed
		// from that name.
		while (!tran.name.Contains("alliance_comment_item")) {
			tran = tran.parent;
		}

		string item_name = tran.name;
		List<string> param_list = Util.GetParamList (item_name);
		
		long msg_id = 0;
		long.TryParse (param_list [0], out msg_id);
		
		MdNetParam mdnp = AllianceModel.RequestMessageWallTop (msg_id);
		yield return StartCoroutine(NetProtocol.SyncRequest (mdnp));

		// The comment list is re-rendered from the model after the request, whatever the result.
		MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_refresh_comment_list"), map);
	}

	// 取消置顶按钮 联盟留言墙
	private IEnumerator action_untop_btn(Hashtable map)
	{
		Transform tran = (Transform)map ["button"];
		// Same parent climb as the top button. The button must be under an alliance_comment_item
		// transform.
		while (!tran.name.Contains("alliance_comment_item")) {
			tran = tran.parent;
		}
		
		string item_name = tran.name;
		List<string> param_list = Util.GetParamList (item_name);
		
		long msg_id = 0;
		long.TryParse (param_list [0], out msg_id);
		
		MdNetParam mdnp = AllianceModel.RequestMessageWallUntop (msg_id);
		yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
		
		MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_refresh_comment_list"), map);
	}

	// 自己发言按钮
	private IEnumerator action_comment_send_btn(Hashtable map)
	{
		MsgManager.Broadcast (MsgHelper.Action ("PostNotice", "action_open"), null);
		yield break;
	}

	// 刷新联盟留言墙
	private IEnumerator action_refresh_comment_list(Hashtable map)
	{
		// re_pos defaults to true. The top, untop and delete handlers forward the map they
		// received, so a re_pos value in it is kept.
		bool re_pos = true;
		if (map.ContainsKey("re_pos"))
			re_pos = (bool)map ["re_pos"];
		
		AddParam (map, "re_pos", re_pos);
		AddParam (map, "wall_msg_list", AllianceModel.GetWallMsgList());
		RenderView(map);
		yield break;
	}

	// 联盟留言板删除按钮
	public IEnumerator action_alliance_comment_delete_btn(Hashtable map)
	{
		Transform tran = (Transform)map ["button"];
		// The message id is parsed from the name of the enclosing alliance_comment_item transform.
		while (!tran.name.Contains("alliance_comment_item")) {
			tran = tran.parent;
		}
		List<string> param_list = Util.GetParamList (tran.name);

		long msg_id = 0;
		long.TryParse (param_list [0], out msg_id);

		// The delete runs to completion before the comment list is re-rendered.
		MdNetParam mdnp = AllianceModel.RequestMessageWallDelete (msg_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_refresh_comment_list"), map);
		yield break;
	}

	// 管理界面返回按钮
	public IEnumerator action_alliance_management_page_back_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action ("Alliance", "action_open"), map);
		yield break;
	}

	// 蜂巢按钮
	private IEnumerator action_hive_change_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("AllianceHive", "action_open"), null);
		yield break;
	}

	// 离开联盟按钮
	private IEnumerator action_leave_alliance_btn(Hashtable map)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add ("title", DocmData.GetLabel (28007));
		// Three paths. A player holding king titles goes through the remind prompt, then the
		// confirm prompt, then the callback. A player who is not the alliance champion goes
		// straight to the callback. A champion goes through the confirm prompt first. Every prompt
		// has two buttons, and only the right one continues.
		if (ManorModel.GetKingList (UserData.GetUserId ()).Count > 0) {
			err_param.Add ("content", DocmData.GetLabel(60217));
			err_param.Add("button_num", 2);
			err_param.Add("left_btn_lb", DocmData.GetLabel(17));
			err_param.Add("right_btn_lb", DocmData.GetLabel(16));
			err_param.Add("right_callback", MsgHelper.Action(this.m_cur_plugin, "action_leave_alliance_remind"));
			MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);		
		} else if (!AllianceModel.IsAllianceChampions ()) {
			// Non-champion path: confirming runs action_leave_alliance_callback directly.
			err_param.Add ("content", DocmData.GetLabel(28008));
			err_param.Add("button_num", 2);
			err_param.Add("left_btn_lb", DocmData.GetLabel(17));
			err_param.Add("right_btn_lb", DocmData.GetLabel(16));
			err_param.Add("right_callback", MsgHelper.Action(this.m_cur_plugin, "action_leave_alliance_callback"));
			MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
		} else {
			// Champion path: an extra confirm prompt comes before leaving.
			err_param.Add ("content", DocmData.GetLabel(28008));
			err_param.Add("button_num", 2);
			err_param.Add("left_btn_lb", DocmData.GetLabel(17));
			err_param.Add("right_btn_lb", DocmData.GetLabel(16));
			err_param.Add("right_callback", MsgHelper.Action(this.m_cur_plugin, "action_leave_alliance_confirm"));
			MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
		}
		yield break;
	}

	// 离开联盟remind
	private IEnumerator action_leave_alliance_remind(Hashtable map)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add ("title", DocmData.GetLabel (28007));
		err_param.Add ("content", DocmData.GetLabel(28008));
		err_param.Add("button_num", 2);
		err_param.Add("left_btn_lb", DocmData.GetLabel(17));
		err_param.Add("right_btn_lb", DocmData.GetLabel(16));
		err_param.Add("right_callback", MsgHelper.Action(this.m_cur_plugin, "action_leave_alliance_confirm"));
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
		yield break;
	}

	// 离开联盟确认按钮
	private IEnumerator action_leave_alliance_confirm(Hashtable map)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add ("title", DocmData.GetLabel (28007));
		err_param.Add ("content", DocmData.GetLabel(28178));
		err_param.Add("button_num", 2);
		err_param.Add("left_btn_lb", DocmData.GetLabel(17));
		err_param.Add("right_btn_lb", DocmData.GetLabel(16));
		err_param.Add("right_callback", MsgHelper.Action(this.m_cur_plugin, "action_leave_alliance_callback"));
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
		yield break;
	}

	// 离开联盟
	private IEnumerator action_leave_alliance_callback(Hashtable map)
	{
		// Titles are given up one at a time, each waiting for the server. The first failure closes
		// the window, and the player does not leave the alliance.
		if (ManorModel.GetKingList (UserData.GetUserId ()).Count > 0) {
			List<Title> title_list = ManorModel.GetKingList (UserData.GetUserId ());
			for (int i = 0; i < title_list.Count; i++) {
				// 2500600 is passed as shown with each title's sid.
				MdNetParam mdnp = ManorModel.ReqeustAbandonManor (2500600, title_list [i].m_title_sid);
				yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
				if (NetProtocol.GetErrCode (mdnp) != 0) {
					MsgManager.Broadcast (MsgHelper.Action (this.m_cur_plugin, "action_close"), new Hashtable ());
					yield break;				
				}
			}
		}
		
		// The leave request is sent only after every title has been given up.
		MdNetParam ln_mdnp = AllianceModel.RequestLeave();
		yield return StartCoroutine(NetProtocol.SyncRequest(ln_mdnp));
		// Only after a successful leave: close the window, tell the system, drop the cached map
		// and request the map again.
		if (NetProtocol.GetErrCode(ln_mdnp) == 0) {
			MsgManager.Broadcast(MsgHelper.Action (this.m_cur_plugin, "action_close"), new Hashtable());
			MsgManager.Broadcast(MsgHelper.Action ("system", "action_alliance_leave"), new Hashtable ());
			MapModel.ClearCache ();
			MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
		}
	}

	// 联盟名字按钮
	private IEnumerator action_name_change_btn(Hashtable map)
	{
		PlayerDetail m_self = PlayerModel.GetSelfPlayerDetail ();
		
		Hashtable hash_table = new Hashtable ();
		MsgManager.Broadcast (MsgHelper.Action ("AllianceChangeName", "action_open"), hash_table);
		yield break;
	}

	// 联盟简称按钮
	private IEnumerator action_nickname_change_btn(Hashtable map)
	{
		PlayerDetail m_self = PlayerModel.GetSelfPlayerDetail ();
		
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", 1);
		MsgManager.Broadcast (MsgHelper.Action ("AllianceChangeName", "action_open"), hash_table);
		yield break;
	}

	// 联盟宣言
	private IEnumerator action_alliance_description_btn(Hashtable map)
	{
		MsgManager.Broadcast (MsgHelper.Action ("AllianceDescription", "action_open"), new Hashtable());
		yield break;
	}

	// 申请按钮
	private IEnumerator action_alliance_request_btn(Hashtable map)
	{
		m_page_status = 2;

		// The page is first drawn with init true, then drawn again with data once the apply list
		// arrives.
		AddParam (map, "init", true);
		RenderView (map);

		// The error code is not read here. The page renders whatever list the model holds
		// afterwards.
		MdNetParam mdnp = AllianceModel.RequestGetApply();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		// The selection is reset after each load, so ids picked on the previous list do not carry
		// over.
		m_select_member_id_list.Clear();
		m_is_all_select = false;
		
		bool re_pos = true;
		if (map.Contains ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}

		// The stored list is replaced. Later toggles compare their counts against this new list.
		amd_list = AllianceModel.GetAllianceApplyList();
		ClearParam (map);
		AddParam (map, "init", false);
		AddParam (map, "apply_list", amd_list);
		AddParam (map, "is_all_select", m_is_all_select);
		AddParam (map, "re_pos", re_pos);
		RenderView (map);
		yield break;
	}

	// 申请按钮
	private IEnumerator action_auto_approve_btn(Hashtable map)
	{
		// Sends the opposite of the current join policy. For example, m_need_verify true requests
		// false.
		bool need_verify = AllianceModel.GetSelfAlliance().m_need_verify;
		
		MdNetParam mdnp = AllianceModel.RequestChangeJoinPolicy(!need_verify);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		
		int ret = NetProtocol.GetErrCode(mdnp);
		if (ret == 0)
		{
			// need_verify is passed only on success. On failure the page re-renders without it.
			AddParam(map, "need_verify", !need_verify);
		}
		RenderView(map);
		yield break;
	}

	// 语言按钮点击
	private IEnumerator action_langauge_select_btn(Hashtable map)
	{
		AllianceDetail ad = AllianceModel.GetSelfAlliance();
		int language_id = ad.m_language_id;
		
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("select_id", language_id);
		MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_open"), hash_table);
		
		yield break;
	}

	// 申请页面返回按钮
	public IEnumerator action_request_page_back_btn(Hashtable map)
	{
		// Leaving the apply page drops the selection, and the map is forwarded to the management
		// page.
		m_select_member_id_list.Clear();
		MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_manage_btn"), map);
		yield break;
	}

	// 按下全选
	private IEnumerator action_all_click_under_btn(Hashtable map)
	{
		// Each press flips the flag. With three applicants, the first press selects all three ids
		// and the second press clears them.
		m_is_all_select = !m_is_all_select;
		m_select_member_id_list.Clear();
		if (m_is_all_select) {
			foreach (PlayerBrief amd in amd_list) {
				m_select_member_id_list.Add (amd.m_user_id);
			}
		}

		AddParam (map, "is_all_select", m_is_all_select);
		RenderView (map);
		yield break;
	}

	// 申请项点击邮件按钮
	private IEnumerator action_apply_mail_btn(Hashtable map)
	{
		Transform trans = (Transform)map ["button"];
		// The player id is the first entry of Util.GetParamList for the parent's name. int.Parse
		// throws if that entry is not a number.
		List<string> param_list = Util.GetParamList (trans.parent.name);
		int uid = int.Parse (param_list [0]);
		
		Hashtable param = new Hashtable ();
		param.Add ("player_id", uid);
		MsgManager.Broadcast (MsgHelper.Action ("PlayerInfo", "action_open"), param);
		yield break;
	}

	// 批准
	private IEnumerator action_approve_btn(Hashtable map)
	{
		// Both buttons share HandleApplyReject and differ only in the flag they pass.
		yield return StartCoroutine (HandleApplyReject (true));
	}

	// 拒绝
	private IEnumerator action_reject_btn(Hashtable map)
	{
		yield return StartCoroutine (HandleApplyReject (false));
	}

	/// <summary>
	/// Sends the whole selection in one accept or reject request. With an empty selection nothing
	/// happens.
	/// </summary>
	private IEnumerator HandleApplyReject(bool apply)
	{
		if (m_select_member_id_list.Count > 0) {
			MdNetParam mdnp = null;
			if (apply)
				mdnp = AllianceModel.RequestAcceptJoin (m_select_member_id_list);
			else
				mdnp = AllianceModel.RequestRejectJoin (m_select_member_id_list);
			
			yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
			int ret = NetProtocol.GetErrCode (mdnp);
			
			// The apply page is reloaded with an empty map, so re_pos defaults to true. The reload
			// also clears the selection.
			MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_alliance_request_btn"), new Hashtable ());
			// login_get is fired without waiting, to refresh the member data after the change.
			MdNetParam param = new MdNetParam (Const.s_server_url, "login_get");
			NetProtocol.AsyncRequest (param);
		}
	}

	// 申请项点击suooect按钮
	private IEnumerator action__d__d_alliance_apply_item(Hashtable map)
	{
		Transform trans = (Transform)map ["button"];
		// The applicant id is parsed from the first entry of Util.GetParamList for the button's
		// own name.
		List<string> param = Util.GetParamList (trans.name);
		int cur_select_id = -1;
		int.TryParse (param [0], out cur_select_id);
		
		// Pressing an item toggles its id, so pressing twice leaves the selection as it was.
		if (m_select_member_id_list.Contains (cur_select_id)) {
			m_select_member_id_list.Remove (cur_select_id);
		} else {
			m_select_member_id_list.Add (cur_select_id);
		}
		
		// The all-selected flag turns on only when every loaded applicant is picked and the list
		// is not empty. With three applicants, picking the third sets it; unpicking one clears it.
		if (amd_list.Count == m_select_member_id_list.Count && amd_list.Count > 0) {
			m_is_all_select = true;
		} else {
			m_is_all_select = false;
		}
		
		AddParam (map, "is_all_select", m_is_all_select);
		AddParam (map, "trans", trans);
		RenderView (map);
		yield break;
	}

	// 翻译按钮_联盟留言墙
	private IEnumerator action_translate_btn(Hashtable map)
	{
		Transform tran_button = (Transform)map ["button"];
		// The message id comes from the enclosing alliance_comment_item, and the view receives it
		// as msg_id.
		while (!tran_button.name.Contains("alliance_comment_item")) {
			tran_button = tran_button.parent;
		}
		List<string> param_list = Util.GetParamList (tran_button.name);

		long msg_id = 0;
		long.TryParse (param_list [0], out msg_id);

		AddParam (map, "msg_id", msg_id);

		RenderView (map);
		yield break;
	}
}
