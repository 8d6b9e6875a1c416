/*
 * Drives a quest window with four tabs (empire, daily, alliance and VIP), whose actions are
 * coroutines invoked by message broadcasts. Most actions read quest data from QuestModel, rebuild
 * the incoming Hashtable with ClearParam and AddParam, and hand it to RenderView. Tab actions
 * record the tab code and button type, and item actions record the selected index or id. Claim and
 * start actions read that recorded state, so a tab or item action has to run before them. Requests
 * go out through NetParamCtlModel.AsyncRequest, and the replies come back to
 * action_request_success_callback or action_request_failed_callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class QuestCtl : WindowBaseCtl {
	/// <summary>
	/// Tab code: 0 is empire, and 1, 2 and 6 are the GetTimeQuest keys for daily, alliance and VIP;
	/// it is sent back as "status" so a reopen lands on the same tab.
	/// </summary>
	private int m_last_select_tab;
	/// <summary>
	/// Key for NetParamCtlModel's pending-request checks; it is echoed as "btn_type" so the success
	/// callback can tell whether the user is still on that tab.
	/// </summary>
	private BUTTON_TYPE m_cur_btn_type;
	/// <summary>
	/// Starts as an empty instance, so action_quest_detail_guide_btn can read its fields even
	/// before any quest is selected.
	/// </summary>
	private QuestDetail m_top_quest_detail = new QuestDetail ();
	/// <summary>
	/// Index of the selected time quest within tab m_last_select_tab; action_daily_detail_claim_btn
	/// and action_daily_detail_start_btn read it later.
	/// </summary>
	private int m_idx;
	/// <summary>
	/// Refresh request prepared by the refresh buttons; it is sent only when the confirm dialog
	/// calls action_refresh_confirm.
	/// </summary>
	private MdNetParam m_cur_mdnp;
	/// <summary>
	/// Quest id picked in action__d_top_quest_to_claim_item; the detail claim and start buttons use
	/// it, and it is 0 until something is picked.
	/// </summary>
	private int m_top_quest_to_calim_id;
	public QuestCtl() {
		
	}

	/// <summary>
	/// Registers three action names under keys carrying Const.ASY_REQ_PREFIX, so messages sent with
	/// that prefix reach these actions.
	/// </summary>
	public static void Init() {
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Quest", "action_reset_btn"), MsgHelper.Action("Quest", "action_reset_btn"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Quest", "action_request_success_callback"), MsgHelper.Action("Quest", "action_request_success_callback"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Quest", "action_request_failed_callback"), MsgHelper.Action("Quest", "action_request_failed_callback"), false);

	}

	/// <summary>
	/// Waits for the base init to finish before subscribing, so the listener is built with the
	/// m_cur_plugin value in place after base init.
	/// </summary>
	public IEnumerator action_init(Hashtable hash_param) {
		yield return StartCoroutine (base.action_init (hash_param));
		MsgManager.AddListener(MsgHelper.Action("refresh", "adv_data_refresh"), MsgHelper.Action(m_cur_plugin, "action_refresh_adv_window"), false);
	}

	/// <summary>
	/// Chooses which tab to show, rebuilds the map with every quest list plus the adv detail, and
	/// renders.
	/// </summary>
	public override IEnumerator action_open(Hashtable map){
		yield return StartCoroutine(base.action_open(map));

		if (!this.gameObject.activeInHierarchy) {
			this.gameObject.SetActive (true);
		}

		Hashtable param = new Hashtable ();
		param.Add ("btn_type", 0);
		MsgManager.Broadcast (MsgHelper.Action ("refresh", "action_menu_window_open"), param);

		QuestList empire_list = QuestModel.GetQuestList();
		TimeQuest empire_time = QuestModel.GetTimeQuest(1);
		TimeQuestList daily_list = empire_time.m_time_quest_list;
		TimeQuest alliance_time = QuestModel.GetTimeQuest(2);
		TimeQuestList alliance_list = alliance_time.m_time_quest_list;
		TimeQuestList vip_list = QuestModel.GetTimeQuest(6).m_time_quest_list;
		int status = 0;
		// While the QuestGuide window is active, this whole choice is skipped and status stays 0,
		// even if the caller passed "status".
		if (WindowManager.GetAtive("QuestGuide") == false) {

			// An explicit "status" from the caller wins over the automatic choice below.
			if (map.ContainsKey ("status")) {
				status = (int)map ["status"];
			} else if (empire_list.m_finish_list.Count > 0) {
				status = 0;
			} else if (daily_list.m_waitstart_list.Count > 0 && daily_list.m_running_list.Count <= 0 && daily_list.m_finish_list.Count <= 0) {
				status = 1;
			} else if (alliance_list.m_waitstart_list.Count > 0 && alliance_list.m_running_list.Count <= 0 && alliance_list.m_finish_list.Count <= 0) {
				status = 2;
			} else if (vip_list.m_waitstart_list.Count > 0 && vip_list.m_running_list.Count <= 0 && vip_list.m_finish_list.Count <= 0) {
				status = 6;
			} else if (daily_list.m_finish_list.Count > 0) {
				status = 1;
			} else if (alliance_list.m_finish_list.Count > 0) {
				status = 2;
			} else if (vip_list.m_finish_list.Count > 0) {
				status = 6;
			}
		}


		// The caller's re_pos is read before ClearParam rebuilds the parameters; it defaults to
		// true when absent.
		bool re_pos = true;
		if (map.ContainsKey ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}
		ClearParam (map);
		AddParam (map, "status", status);
		AddParam (map, "re_pos", re_pos);
		AddParam (map, "empire_list", empire_list);
		AddParam (map, "daily_list", daily_list);
		AddParam (map, "alliance_list", alliance_list);
		AddParam (map, "vip_list", vip_list);

		// Claim and refresh paths reopen with refresh_adv false, while a plain open defaults it to
		// true.
		AdvDetail adv_detail = AdvModel.GetAdvDetail ();
		bool refresh_adv = true;
		if (map.ContainsKey ("refresh_adv")) {
			refresh_adv = (bool)map ["refresh_adv"];
		}
		AddParam (map, "refresh_adv", refresh_adv);
		AddParam (map, "adv_detail", adv_detail);

		RenderView (map);

	}
	/// <summary>
	/// Without active VIP, time_quest stays a new default TimeQuest, so the view receives that
	/// object's refresh time and list.
	/// </summary>
	IEnumerator action_vip_tab_btn(Hashtable map) {
		m_last_select_tab = 6;
		m_cur_btn_type = BUTTON_TYPE.QUEST_VIP;
		TimeQuest time_quest = new TimeQuest ();
		TimeQuestList time_quest_list = new TimeQuestList ();
		long refresh_time = 0;
		bool is_vip_active = VipModel.IsSelfVipActive ();
		if (is_vip_active) {
			time_quest = QuestModel.GetTimeQuest (6);

			refresh_time = time_quest.m_refresh_time;
			time_quest_list = time_quest.m_time_quest_list;
		}
		bool re_pos = true;
		if (map.ContainsKey ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}
		ClearParam (map);
		AddParam (map, "refresh_time", time_quest.m_refresh_time);
		AddParam(map,"time_quest_list", time_quest.m_time_quest_list);
		AddParam (map, "re_pos", re_pos);
		RenderView (map);
		yield break;
	}
	/// <summary>
	/// Selecting the empire tab records tab 0 and QUEST_BEGIN, then renders the empire quest list.
	/// </summary>
	IEnumerator action_empire_tab_btn(Hashtable map){
		bool re_pos = true;
		m_last_select_tab = 0;
		m_cur_btn_type = BUTTON_TYPE.QUEST_BEGIN;
		if (map.ContainsKey ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}
		QuestList quest_list = QuestModel.GetQuestList();
		ClearParam (map);
		AddParam (map, "quest_list", quest_list);
		AddParam (map, "re_pos", re_pos);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// The daily tab has no entry condition and always shows the data from GetTimeQuest(1).
	/// </summary>
	IEnumerator action_daily_tab_btn(Hashtable map){
		m_last_select_tab = 1;
		m_cur_btn_type = BUTTON_TYPE.QUEST_DAILY;
		TimeQuest time_quest = QuestModel.GetTimeQuest (1);
		long refresh_time = 0;
		TimeQuestList time_quest_list = new TimeQuestList ();
		refresh_time = time_quest.m_refresh_time;
		time_quest_list = time_quest.m_time_quest_list;

		bool re_pos = true;
		if (map.ContainsKey ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}
		ClearParam (map);
		AddParam (map, "refresh_time", refresh_time);
		AddParam(map,"time_quest_list", time_quest_list);
		AddParam (map, "re_pos", re_pos);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// Like the VIP tab, but gated on alliance membership; a player outside an alliance gets the
	/// default TimeQuest's refresh time and list.
	/// </summary>
	IEnumerator action_alliance_tab_btn(Hashtable map){
		m_last_select_tab = 2;
		m_cur_btn_type = BUTTON_TYPE.QUEST_ALLIANCE;
		TimeQuest time_quest = new TimeQuest();
		TimeQuestList time_quest_list = new TimeQuestList ();
		long refresh_time = 0;
		bool has_joined_alliance =AllianceModel.HasJoin();
		if (has_joined_alliance) {
			time_quest = QuestModel.GetTimeQuest (2);
			refresh_time = time_quest.m_refresh_time;
			time_quest_list = time_quest.m_time_quest_list;
		}
		bool re_pos = true;
		if (map.ContainsKey ("re_pos")) {
			re_pos = (bool)map ["re_pos"];
		}
		ClearParam (map);
		AddParam (map, "refresh_time", time_quest.m_refresh_time);
		AddParam(map,"time_quest_list", time_quest.m_time_quest_list);
		AddParam (map, "re_pos", re_pos);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// Renders the close, then broadcasts the menu-closed message with btn_type 0, which pairs with
	/// the menu-open message sent from action_open.
	/// </summary>
	public override IEnumerator action_close(Hashtable map) {
		RenderView (map);
		Hashtable param = new Hashtable ();
		param.Add ("btn_type", 0);
		MsgManager.Broadcast (MsgHelper.Action ("refresh", "action_menu_window_closed"), param);
		yield break;
	}
	IEnumerator action_window_reset(Hashtable map) {		
		RenderView (map);
		yield break;
	}
	/// <summary>
	/// Closes through a broadcast, so the close goes through the same action_close path as other
	/// callers.
	/// </summary>
	IEnumerator action_quest_list_page_back_btn(Hashtable map) {
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_close"), map);
		yield break;
	}
	/// <summary>
	/// The first element of Util.GetParamList on the button name is parsed as the quest id; a
	/// non-numeric element makes int.Parse throw.
	/// </summary>
	IEnumerator action__d_normal_quest(Hashtable map){
		Transform quest = (Transform)map["button"];
		List<string> param = Util.GetParamList(quest.name);
		m_top_quest_detail = QuestModel.GetQuestDetailById (int.Parse(param[0]));
		ClearParam(map);
		AddParam (map, "quest_detail", m_top_quest_detail);
		RenderView (map);
		yield break;
	}

	IEnumerator action__d_quest_recommended_item(Hashtable map){
		// Selection is ignored while a request for the current button type is still pending, so
		// the detail view does not switch mid-claim.
		if (NetParamCtlModel.IsWaitingForReq (m_cur_btn_type)) {
			yield break;
		}
		int id = -1;
		Transform quest = (Transform)map["button"];
		List<string> param = Util.GetParamList(quest.name);
		id = int.Parse(param[0]);
		m_top_quest_detail = QuestModel.GetQuestDetailById (id);
		ClearParam(map);
		AddParam (map, "quest_detail", m_top_quest_detail);
		RenderView (map);
		yield break;
	}
	IEnumerator action_quest_guide_btn(Hashtable map) {
		yield break;
	}
	IEnumerator action_quest_detail_page_back_btn(Hashtable map) {
		RenderView (map);
		yield break;
	}
	/// <summary>
	/// Stores the row index in m_idx for the later detail claim and start, then shows that row's
	/// detail from tab m_last_select_tab.
	/// </summary>
	IEnumerator action__d_time_quest_ongoing_item(Hashtable map) {
		if (NetParamCtlModel.IsWaitingForReq (m_cur_btn_type)) {
			yield break;
		}
		m_idx = -1;
		Transform quest = (Transform)map["button"];
		List<string> param = Util.GetParamList(quest.name);
		m_idx = int.Parse(param[0]);
		TimeQuestDetail quest_detail = QuestModel.GetTimeQuestDetailByIdx (m_last_select_tab, m_idx);
		ClearParam(map);
		AddParam (map, "time_quest_detail", quest_detail);
		RenderView (map);
		yield break;
	}

	IEnumerator action__d_time_quest_normal_item(Hashtable map){
		if (NetParamCtlModel.IsWaitingForReq (m_cur_btn_type)) {
			yield break;
		}
		m_idx = -1;
		Transform quest = (Transform)map["button"];
		List<string> param = Util.GetParamList(quest.name);
		m_idx = int.Parse(param[0]);
		TimeQuestDetail quest_detail = QuestModel.GetTimeQuestDetailByIdx (m_last_select_tab, m_idx);
		ClearParam(map);
		AddParam (map, "time_quest_detail", quest_detail);
		RenderView (map);
		yield break;
	}
	/// <summary>
	/// Reuses the claim action with the same map; the map has to carry "button", because that
	/// action casts it.
	/// </summary>
	IEnumerator action_daily_detail_auto_finish_btn(Hashtable map) {
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_daily_detail_claim_btn"), map);
		yield break;
	}
	/// <summary>
	/// Claims the quest chosen in action__d_top_quest_to_claim_item. It first renders request_step
	/// 0 for the pressed button, then sends the request.
	/// </summary>
	IEnumerator action_quest_detail_claim_btn(Hashtable map){
		Transform btn_tran = (Transform)map["button"];
		MdNetParam mdnp = QuestModel.TopQuestToClaim (m_top_quest_to_calim_id);
		AddParam (map, "request_step", 0);
		AddParam (map,"button", btn_tran);
		AddParam (map, "last_select_id", m_top_quest_to_calim_id);
		RenderView (map);
		// The wait time is set after the render but before AsyncRequest sends the request.
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		// On success the callback receives hash_table (tab, no adv refresh, button type); on
		// failure it receives fail_map, which holds only the button.
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}
	IEnumerator action_daily_detail_claim_btn(Hashtable map) {
		Transform btn_tran = (Transform)map["button"];
		MdNetParam mdnp = QuestModel.CollectTimeQuest (m_last_select_tab, m_idx);
		AddParam (map, "request_step", 0);
		AddParam (map,"button", btn_tran);
		AddParam (map, "last_select_id", m_idx);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}


	/// <summary>
	/// The row index comes from the name of the button's great-grandparent, not from m_idx, so the
	/// button must stay three levels below the named row.
	/// </summary>
	IEnumerator action_quest_finish_collect_btn(Hashtable map){
		Transform btn_tran = (Transform)map["button"];
		int idx = int.Parse(Util.GetParamList (btn_tran.parent.parent.parent.name)[0]);
		MdNetParam mdnp = QuestModel.CollectTimeQuest (m_last_select_tab, idx);
		AddParam (map, "request_step", 0);
		AddParam (map, "button", btn_tran);
		AddParam (map, "last_select_id", idx);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;
		Hashtable hash_table = new Hashtable ();
		// re_pos false keeps the list position when the success path reopens the window.
		hash_table.Add ("re_pos", false);
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}
	/// <summary>
	/// Starts the time quest on the row holding the button, using the same three-levels-up naming
	/// rule and the same callback maps as the collect button.
	/// </summary>
	IEnumerator action_quest_list_start_btn(Hashtable map) {
		Transform btn_tran = (Transform)map["button"];
		int idx = int.Parse(Util.GetParamList (btn_tran.parent.parent.parent.name)[0]);
		MdNetParam mdnp = QuestModel.StartTimeQuest (m_last_select_tab, idx);
		AddParam (map, "request_step", 0);
		AddParam (map, "button", btn_tran);
		AddParam (map, "last_select_id", idx);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("re_pos", false);
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}

	IEnumerator action_quest_detail_start_btn(Hashtable map){
		Transform btn_tran = (Transform)map["button"];
		// Builds its request with TopQuestToClaim, the same call the detail claim button uses.
		MdNetParam mdnp = QuestModel.TopQuestToClaim (m_top_quest_to_calim_id);
		AddParam (map, "request_step", 0);
		AddParam (map,"button", btn_tran);
		AddParam (map, "last_select_id", m_top_quest_to_calim_id);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}
		

	IEnumerator action_daily_detail_start_btn(Hashtable map){		
		Transform btn_tran = (Transform)map["button"];
		// Starts the time quest at m_idx on the current tab, so a row selection must come first.
		MdNetParam mdnp = QuestModel.StartTimeQuest (m_last_select_tab, m_idx);
		AddParam (map, "request_step", 0);
		AddParam (map,"button", btn_tran);
		AddParam (map, "last_select_id", m_idx);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}

	/// <summary>
	/// If the request's button type still matches the current one, the window reopens through
	/// action_open on the saved tab. Otherwise the user changed tabs meanwhile, and only fresh
	/// lists are rendered. Example: a daily claim answered after switching to alliance compares
	/// QUEST_DAILY against QUEST_ALLIANCE and takes the else branch.
	/// </summary>
	IEnumerator action_request_success_callback(Hashtable map){
		if ((int)map ["btn_type"] == (int)m_cur_btn_type) {
			MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_open"), map);
		} else {
			QuestList empire_list = QuestModel.GetQuestList();
			TimeQuest empire_time = QuestModel.GetTimeQuest(1);
			TimeQuestList daily_list = empire_time.m_time_quest_list;
			TimeQuest alliance_time = QuestModel.GetTimeQuest(2);
			TimeQuestList alliance_list = alliance_time.m_time_quest_list;
			TimeQuestList vip_list = QuestModel.GetTimeQuest(6).m_time_quest_list;

			AddParam (map, "empire_list", empire_list);
			AddParam (map, "daily_list", daily_list);
			AddParam (map, "alliance_list", alliance_list);
			AddParam (map, "vip_list", vip_list);
			RenderView (map);
		}
		yield break;
	}

	IEnumerator action_request_failed_callback(Hashtable map){
		// Renders only when a button came back; every fail_map built in this class carries one.
		if (map ["button"] != null) {
			AddParam (map, "button", (Transform)map ["button"]);
			RenderView (map);
		}
		yield break;
	}

	/// <summary>
	/// Opens the Alliance window first and waits a frame before closing this window.
	/// </summary>
	IEnumerator action_join_alliance_btn(Hashtable map) {
		MsgManager.Broadcast (MsgHelper.Action ("Alliance", "action_open"), null);
		yield return new WaitForEndOfFrame ();
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_close"), null);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// Waits two frames between opening the VIP window and closing this one.
	/// </summary>
	IEnumerator action_join_vip_btn(Hashtable map){
		Hashtable empty_table = new Hashtable ();
		MsgManager.Broadcast (MsgHelper.Action ("VIP", "action_open"), empty_table);
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_close"), null);

		yield break;
	}

	/// <summary>
	/// Opens the Error window in status 1, with the message and the action name to broadcast on
	/// confirm.
	/// </summary>
	private void SetConfirmWindow(string notice_str, string callback){
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", 1);
		hash_table.Add ("content", notice_str);
		hash_table.Add ("confirm", callback);
		MsgManager.Broadcast (MsgHelper.Action ("Error", "action_open"), hash_table);
	}
	/// <summary>
	/// Sends the prepared refresh synchronously. On any nonzero error code it stops without
	/// reopening; on success it reopens the same tab without an adv refresh.
	/// </summary>
	private IEnumerator action_refresh_confirm(Hashtable map) {
		yield return StartCoroutine (NetProtocol.SyncRequest (m_cur_mdnp));
		int err_code = NetProtocol.GetErrCode (m_cur_mdnp, true);
		if (err_code != 0) {
			yield break;
		}
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_open"), hash_table);
	}
	/// <summary>
	/// Prepares a refresh with price 0 and confirms it first. Tab 1 uses item 126 and tab 2 uses
	/// 156; any other tab, including 0 and 6, takes the last branch with 240.
	/// </summary>
	IEnumerator action_time_quest_refresh_use_buton(Hashtable map) {
		string notice_str = string.Empty;
		if (m_last_select_tab == 1) {
			notice_str = DocmData.GetLabel (27056);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, 0,126);
		} else if (m_last_select_tab == 2) {
			notice_str = DocmData.GetLabel (27057);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, 0,156);
		} else {
			notice_str = DocmData.GetLabel (27058);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, 0,240);
		}
		string callback = MsgHelper.Action (m_cur_plugin, "action_refresh_confirm");
		SetConfirmWindow (notice_str, callback);
		yield break;
	}

	/// <summary>
	/// Same as the use button, but it passes the item's m_price from ItemModel for the same per-tab
	/// item id.
	/// </summary>
	IEnumerator action_time_quest_refresh_buy_buton(Hashtable map) {		
		Item item = new Item();
		string notice_str = string.Empty;
		if (m_last_select_tab == 1) {
			notice_str = DocmData.GetLabel (27056);
			item = ItemModel.GetItemById(126);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, item.m_price,126);
		} else if (m_last_select_tab == 2) {
			notice_str = DocmData.GetLabel (27057);
			item = ItemModel.GetItemById(156);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, item.m_price,156);
		} else {
			notice_str = DocmData.GetLabel (27058);
			item = ItemModel.GetItemById(240);
			m_cur_mdnp = QuestModel.RefreshTimeQuest(m_last_select_tab, item.m_price,240);
		}
		string callback = MsgHelper.Action (m_cur_plugin, "action_refresh_confirm");
		SetConfirmWindow (notice_str, callback);
		yield break;
	}

	IEnumerator action_quest_detail_guide_btn(Hashtable map){
		int quest_guide_type = m_top_quest_detail.m_relate_type;
		int target_id = m_top_quest_detail.m_relate_id;

		// For relate types 0 and 1, the relate id is treated as a building type and replaced by
		// that building attribute's m_id before the guide lookup.
		if(m_top_quest_detail.m_relate_type == 1 || m_top_quest_detail.m_relate_type ==0 ){
			BuildingAttribute ba = BuildingModel.GetBuildingAttrByType (target_id);
			target_id = ba.m_id;
		}

		BaseQuestGuide bqg = QuestGuideModel.GetBaseQuestGuideByQuest(quest_guide_type, target_id, 0);
		// A guide type of -1 means no guide was found, and then nothing opens.
		if (bqg.m_quest_guide_type != -1) {
			Hashtable hash_table = new Hashtable ();
			hash_table.Add ("quest_guide_type", bqg.m_quest_guide_type);
			hash_table.Add ("id", bqg.m_target_id);
			MsgManager.Broadcast (MsgHelper.Action ("QuestGuide", "action_open"), hash_table);
		}
		yield break;
	}

	IEnumerator action_top_quest_collect_btn(Hashtable map){
		Transform btn_tran = (Transform)map["button"];
		// Here the quest id comes from the button's direct parent name, unlike the row buttons,
		// which go three levels up.
		int id = int.Parse(Util.GetParamList (btn_tran.parent.name)[0]);
		MdNetParam mdnp = QuestModel.TopQuestToClaim (id);
		AddParam (map, "button", btn_tran);
		AddParam (map, "last_select_id", id);
		RenderView (map);
		mdnp.m_wait_time = 0.9f;

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("re_pos", false);
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		hash_table.Add ("btn_type", m_cur_btn_type);
		Hashtable fail_map = new Hashtable ();
		fail_map.Add ("button", btn_tran);
		NetParamCtlModel.AsyncRequest (mdnp, m_cur_plugin, m_cur_btn_type, btn_tran, MsgHelper.Action (m_cur_plugin, "action_request_success_callback"), hash_table, MsgHelper.Action(m_cur_plugin, "action_request_failed_callback"), fail_map);
		yield break;
	}

	/// <summary>
	/// Records the chosen quest id and its detail for the later detail claim, start and guide
	/// buttons; this is ignored while a request is pending.
	/// </summary>
	IEnumerator action__d_top_quest_to_claim_item(Hashtable map){
		if (NetParamCtlModel.IsWaitingForReq (m_cur_btn_type)) {
			yield break;
		}
		Transform quest = (Transform)map["button"];
		List<string> param = Util.GetParamList(quest.name);
		m_top_quest_to_calim_id = int.Parse (param [0]);
		m_top_quest_detail = QuestModel.GetQuestDetailById (m_top_quest_to_calim_id);
		ClearParam(map);
		AddParam (map, "quest_detail", m_top_quest_detail);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// Reopens on the current tab, keeping the list position and skipping the adv refresh.
	/// </summary>
	IEnumerator action_login_get(Hashtable map){		
		
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("re_pos", false);
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_open"), hash_table);
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// Identical reopen to action_login_get: current tab, position kept, no adv refresh.
	/// </summary>
	IEnumerator action_refresh_window(Hashtable map){		

		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("re_pos", false);
		hash_table.Add ("status", m_last_select_tab);
		hash_table.Add ("refresh_adv", false);
		MsgManager.Broadcast (MsgHelper.Action ("Quest", "action_open"), hash_table);
		RenderView (map);
		yield break;
	}

	//group help 
	IEnumerator action_daily_help_btn(Hashtable map){
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 5);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	IEnumerator action_alliance_help_btn(Hashtable map){
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 6);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	IEnumerator action_vip_help_btn(Hashtable map){
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("src_type", 7);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), hash_table);
		yield break;
	}

	/// <summary>
	/// Forwards only the button to the collect action, which works out the row from that button's
	/// ancestors.
	/// </summary>
	IEnumerator action_quest_list_instant_finish_btn(Hashtable map){
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("button", (Transform)map ["button"]);
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_quest_finish_collect_btn"), hash_table);
		yield break;
	}
	/// <summary>
	/// Reached through the prefixed listener registered in Init; map["type"] must be a SeqType, or
	/// the cast throws.
	/// </summary>
	IEnumerator action_reset_btn(Hashtable map){	
		SeqType rst = (SeqType)map["type"];
		AddParam (map, "type", rst);
		RenderView (map);
		yield break;
	}
}
