/*
 * Drives the event-center window: each action_* coroutine reacts to a UI click or a broadcast
 * message, pulls event data from the server or the model classes, caches it in fields and passes
 * it to RenderView through the hash_param table. Opening fills in default page parameters. The
 * list page then hands off to per-event detail pages, which have three tabs (detail, goal, rank)
 * and a history view. The fields carry state between handlers. m_event_type must be set by an
 * entry handler before the tab, reward, refresh or history handlers run. m_from_out,
 * m_open_history and m_event_detail_page tell the back button where to return.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

//活动中心项目

public class EventCtl : WindowBaseCtl
{
	/// <summary>
	/// Event id parsed from a clicked button's name or taken from hash_param; the tab, reward,
	/// refresh and history handlers all read it without setting it.
	/// </summary>
	private int m_event_type;
	private DragonTrialBaseInfo m_dragon_trial_base_info;   
	private List<EventBrief>    m_event_list       = new List<EventBrief>();
	private ThemeEventDetail    m_theme_detail     = new ThemeEventDetail();
	private ThemeEventDetail    m_alliance_theme_detail     = new ThemeEventDetail();
    private ThemeEventDetail    m_kvk_theme_detail     = new ThemeEventDetail();
    /// <summary>
    /// Detail of the event currently shown; filled by the entry, tab and refresh handlers and read
    /// by action_view_btn for its rank rewards.
    /// </summary>
    private EventDetail         m_event_detail     = default(EventDetail);
	/// <summary>
	/// True when the window was opened straight onto the detail page; action_event_list_back_btn
	/// then closes the window instead of returning to the event list.
	/// </summary>
	private bool                m_from_out;
	/// <summary>
	/// History entries, indexed by the first number in a player-item button name in
	/// action__d__d_player_item.
	/// </summary>
	private List<HistoryDetail> m_histort_detail_list = new List<HistoryDetail>();
	/// <summary>
	/// Set once history has loaded; while true, the back button switches back to the tab recorded
	/// in m_event_detail_page instead of leaving the detail page.
	/// </summary>
	private bool                m_open_history;
	/// <summary>
	/// Tab index recorded by the tab handlers: 0 detail, 1 goal, 2 rank.
	/// </summary>
	private int                 m_event_detail_page;

	public override IEnumerator action_init(Hashtable hash_param)
	{
		// Waits for the base initialisation to finish before registering the listeners below.
		yield return StartCoroutine(base.action_init(hash_param));
		// Server event-list updates and theme-event-list updates are both routed to the same
		// handler, so either one re-renders the window.
		MsgManager.AddListener(MsgHelper.Action("data", "action_svr_event_list_update")	     , MsgHelper.Action("Event", "action_handle_event_update")	    , false);
		MsgManager.AddListener(MsgHelper.Action("refresh", "adv_data_refresh")	             , MsgHelper.Action(m_cur_plugin, "action_refresh_adv_window"), false);
		MsgManager.AddListener(MsgHelper.Action("system", "action_iap_purchase_success")     , MsgHelper.Action("Event", "action_refresh_event_detail")     , false);
		MsgManager.AddListener(MsgHelper.Action("data", "action_svr_theme_event_list_update"), MsgHelper.Action("Event", "action_handle_event_update")        , false);
        m_from_out = false;
	}

    private IEnumerator action_handle_event_update(Hashtable map)
    {
        // Broadcasts can arrive while the window is closed; rendering is skipped unless the Event
        // window is active.
        if(!WindowManager.GetAtive("Event"))
        {
            yield break;
        }
        RenderView(map);
    }
	
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));

        // Opening requires building 63; without it an error is shown and a close is broadcast
        // before any parameters are prepared.
        if(!BuildingModel.HasBuilding(63))
        {
            SetErrorWindow(DocmData.GetErrorDesc(10251));
            MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),null);
            yield break;
        }
		// Defaults are the list page, re_pos true and refresh_adv true. Caller values override
		// them, and each is written back so the table given to RenderView always carries all
		// three.
		EVENT_PAGE page_state        = EVENT_PAGE.EVENT_LIST_PAGE;
		bool re_pos          = true;
		bool refresh_adv     = true;
		if(hash_param.ContainsKey("page_state"))
		{
			page_state         = (EVENT_PAGE)hash_param["page_state"]; 
		}
		AddParam(hash_param, "page_state"                , page_state);
		if(hash_param.ContainsKey("re_pos"))
		{
			re_pos             = (bool)hash_param["re_pos"]; 
		}  
		AddParam(hash_param, "re_pos"                , re_pos);
		if(hash_param.ContainsKey("refresh_adv"))
		{
			refresh_adv        = (bool)hash_param["refresh_adv"]; 
		}  
		AddParam(hash_param, "refresh_adv"           , refresh_adv);
		// Copied without a key check; Hashtable returns null for a missing key, so these may be
		// null.
		AddParam(hash_param, "tab_state"             , hash_param["tab_state"]);
		AddParam(hash_param, "event_type", hash_param["event_type"]); 
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}
	
	public IEnumerator action_load_event_page_data(Hashtable hash_param)
	{
		// These three keys are cast without checks, so the caller must supply all of them, as
		// action_open does.
		EVENT_PAGE page_state       = (EVENT_PAGE)hash_param["page_state"];
		bool re_pos         = (bool)hash_param["re_pos"];
		bool refresh_adv    = (bool)hash_param["refresh_adv"];   
		m_from_out = false;
		m_open_history = false;
		//请求所有活动列表
		MdNetParam mdnp = EventModel.RequestAllEventInfo();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));   
		int err_code = NetProtocol.GetErrCode(mdnp);
		// Any non-zero server error closes the whole window instead of rendering stale data.
		if(err_code != 0)
		{	
			MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),null);
			yield break;
		}
		switch(page_state)
		{
		    case EVENT_PAGE.EVENT_LIST_PAGE :
              // The list page snapshots every list source at once, including dragon trial and the
              // three theme details, so the cached fields match what is rendered.
              m_event_list         = EventModel.GetEventBriefList();
              m_dragon_trial_base_info   = DragonTrialModel.GetDragonTrialBaseInfo();
              m_theme_detail       = ThemeEventModel.GetEventDetail();
              m_alliance_theme_detail       = ThemeEventModel.GetAllianceEventDetail();
              m_kvk_theme_detail = ThemeEventModel.GetKvkEventDetail();
              AddParam(hash_param, "event_list"        , m_event_list);
              AddParam(hash_param, "dragon_trial_base_info" , m_dragon_trial_base_info);
              AddParam(hash_param, "theme_detail"      , m_theme_detail);
              AddParam(hash_param, "alliance_theme_detail", m_alliance_theme_detail);
              AddParam(hash_param, "kvk_theme_detail", m_kvk_theme_detail);
              AddParam(hash_param, "re_pos"            , re_pos);

			  break;
	        case EVENT_PAGE.EVENT_DETAIL_PAGE :
			  EVENT_TAB_STATUS tab_state = (EVENT_TAB_STATUS)hash_param["tab_state"];
			  m_event_type               = (int)hash_param["event_type"];
			  // A fresh detail page always starts on tab 0. m_from_out makes the back button close
			  // the window, because there is no list page behind it.
			  m_event_detail_page        = 0;
			  AddParam(hash_param, "tab_state"             , tab_state);
			  AddParam(hash_param, "event_type", m_event_type);  
			  m_from_out = true;
			  break;
			// The member page adds nothing page-specific; only the shared ad and page_state values
			// below are added.
			case EVENT_PAGE.ALLI_MEMBER_PAGE:
				break;
			  default:
                  Debuger.LogError("event page error!");
			  break;
		}
		// Ad detail, refresh_adv and page_state are added for every page state, including the
		// error default.
		AdvDetail adv_detail = AdvModel.GetAdvDetail();
		AddParam(hash_param, "refresh_adv"           , refresh_adv);
		AddParam(hash_param, "adv_detail"            , adv_detail);   
		AddParam(hash_param, "page_state"            , page_state);
		RenderView(hash_param);
	}
		

	//返回按钮事件回调函数
	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),null);
		yield break;
	}

	//点击列表进入某活动
	public IEnumerator action__d_event_list_item(Hashtable hash_param)
	{
		Transform button       = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);
		
		// The first token of the button name is the event type; if parsing fails, TryParse leaves
		// m_event_type at 0.
		int.TryParse(param[0], out m_event_type); 
        switch (m_event_type)
        {
            case (int)FEType.FE_Alliance: //联盟战
            // Alliance events need membership. Otherwise a two-button error dialog is opened whose
            // left button runs action_ok_join_alliance, and the coroutine stops without rendering.
            if (AllianceModel.HasJoin())
            {
                m_event_detail = EventModel.GetEventDetail((int)FEType.FE_Alliance);
                AddParam(hash_param, "event_detail", m_event_detail);
            }
            else
            {
                //弹窗联盟未加入
                Hashtable err_param = new Hashtable();
                err_param.Add("status", 0);
                err_param.Add("content", DocmData.GetErrorDesc(10157));
                err_param.Add("button_num", 2);
                err_param.Add("left_btn_lb", DocmData.GetLabel(27019));
                err_param.Add("right_btn_lb", DocmData.GetLabel(17));
                err_param.Add("left_callback", MsgHelper.Action("Event", "action_ok_join_alliance"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
                yield break;
            }
            break;
            case (int)FEType.FE_Solo: //狩猎
            case (int)FEType.FE_KVK: //KVK
            m_event_detail = EventModel.GetEventDetail(m_event_type);
            AddParam(hash_param, "event_detail", m_event_detail);
            break;
            
		    case -1:
			    Debug.LogError("has no invalid event");
			    yield break;
        }
        // Types not matched by any case still render, but with only event_type added and no
        // event_detail.
        AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);	
	}
	
	// 点击加入按钮进入联盟页面
	public IEnumerator action_ok_join_alliance(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"),null);
        // Opens the alliance window first, then closes the event window.
        MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),new Hashtable());
		yield break;
	}
	
	//活动列表页面刷新回调函数
	public IEnumerator action_refresh_event_list(Hashtable hash_param)
	{
		bool net_request = true; 
		// When refresh_dragon_trial is true, a login_get request runs before the event request; if
		// it fails, the window closes.
		if(hash_param.ContainsKey("refresh_dragon_trial"))
		{
			bool request_dragon_trial = (bool)hash_param["refresh_dragon_trial"];
			if(request_dragon_trial)
			{
				MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0, false,false,false,false,false);
				yield return StartCoroutine(NetProtocol.SyncRequest(param));
				int ret = NetProtocol.GetErrCode(param);
				if(ret != 0)
				{
					MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),new Hashtable());
					yield break;
				}
			}
		}
		// net_request defaults to true. Passing false re-renders from the model data already
		// cached, with no server call.
		if(hash_param.ContainsKey("net_request"))
		{
			net_request = (bool)hash_param["net_request"]; 
		}
	    if (net_request)
		{
			//请求所有活动列表
			MdNetParam mdnp = EventModel.RequestAllEventInfo();
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));   
			int err_code = NetProtocol.GetErrCode(mdnp);
			if(err_code != 0)
			{	
				// Unlike the load handler, a failed refresh returns silently, leaving the current
				// view unchanged.
				yield break;
			}
		}
		m_event_list         = EventModel.GetEventBriefList();
		m_dragon_trial_base_info   = DragonTrialModel.GetDragonTrialBaseInfo();
		m_theme_detail       = ThemeEventModel.GetEventDetail();
		m_alliance_theme_detail       = ThemeEventModel.GetAllianceEventDetail();
        m_kvk_theme_detail       = ThemeEventModel.GetKvkEventDetail();
		AddParam(hash_param, "event_list"        , m_event_list);
		AddParam(hash_param, "dragon_trial_base_info" , m_dragon_trial_base_info);
		AddParam(hash_param, "theme_detail"      , m_theme_detail);
		AddParam(hash_param, "alliance_theme_detail", m_alliance_theme_detail);
        AddParam(hash_param, "kvk_theme_detail", m_kvk_theme_detail);
		// re_pos is forced to false here, unlike the true default set by action_open.
		AddParam(hash_param, "re_pos"            , false);
		RenderView(hash_param);	
	}
	
	//查看奖励按钮事件回调函数
	public IEnumerator action_view_btn(Hashtable hash_param)
	{
		Hashtable map = new Hashtable();
        // Alliance uses the ALLIANCE_ALL page; solo and KVK share SOLO_ALL. For any other type the
        // map stays empty but is still broadcast.
        switch (m_event_type)
        {
            case (int)FEType.FE_Alliance:
                map.Add("page_status", EVENT_REWARD_PAGE_STATUS.ALLIANCE_ALL);
                map.Add("reward_list", m_event_detail.m_rank_reward);
                break;
            case (int)FEType.FE_Solo:
            case (int)FEType.FE_KVK:
                map.Add("page_status", EVENT_REWARD_PAGE_STATUS.SOLO_ALL);
                map.Add("reward_list", m_event_detail.m_rank_reward);
                break;
        }
		MsgManager.Broadcast(MsgHelper.Action("EventReward", "action_open"), map);
		yield break;
	}
	
	public IEnumerator action_member_view_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_history_list_item(Hashtable hash_param)
	{
		yield break;
	}
	
	public IEnumerator action__d__d_player_item(Hashtable hash_param)
	{	
		Transform button        = (Transform)hash_param["button"];
		// The button name holds two numbers: a history entry index and a rank index within it. For
		// example, tokens "2","0" select history entry 2 and its first-ranked result, shown as
		// number 1.
		List<string> param = Util.GetParamList(button.name);
		int index          = 0;
		int ranking_index  = 0;
		int.TryParse(param[0], out index);
		int.TryParse(param[1], out ranking_index);
		HistoryDetail history_detail = m_histort_detail_list[index];
		Hashtable map = new Hashtable();
		// Only solo uses SOLO_ONE; every other type, KVK included, gets ALLIANCE_ONE.
		if ((int)FEType.FE_Solo == m_event_type)
		{
			map.Add("page_status", EVENT_REWARD_PAGE_STATUS.SOLO_ONE);
		}
		else
		{
			map.Add("page_status", EVENT_REWARD_PAGE_STATUS.ALLIANCE_ONE);
		}
		map.Add("number",ranking_index + 1);
		map.Add("player_name",history_detail.m_result[ranking_index].m_name);
		// m_result and m_even_reward are indexed by the same rank index, so both lists must be the
		// same length and order.
		map.Add("reward",history_detail.m_even_reward[ranking_index]);
		MsgManager.Broadcast(MsgHelper.Action("EventReward", "action_open"), map);		
		RenderView(hash_param);
		yield break;
	}
	
	// 活动详情页面刷新时的回调函数
	public IEnumerator action_refresh_event_detail(Hashtable hash_param)
	{
		// Re-requests all event info and then re-reads only the current event's detail; this also
		// runs after an IAP purchase through the listener registered in action_init.
		MdNetParam mdnp = EventModel.RequestAllEventInfo();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));   
		int err_code = NetProtocol.GetErrCode(mdnp);
		if(err_code != 0)
		{	
			MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),null);
			yield break;
		}
		m_event_detail       = EventModel.GetEventDetail(m_event_type);
		AddParam(hash_param, "event_detail"      , m_event_detail);
		AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);
	}
	
	//活动列表返回事件回调函数
	public IEnumerator action_event_list_back_btn(Hashtable hash_param)
	{
		// Back from history re-broadcasts the tab handler matching m_event_detail_page, so the
		// user returns to the tab they left. The flag is then cleared.
		if(m_open_history)
		{
			switch( m_event_detail_page )
			{
				case 0 :
					//历史统治切换至活动详情
					MsgManager.Broadcast(MsgHelper.Action("Event", "action_solo_detail_tab_btn"),null);
					break;
				case 1 : 
					//历史统治切换至活动目标
					MsgManager.Broadcast(MsgHelper.Action("Event", "action_solo_goal_tab_btn"),null);
					break;
				case 2 :  
					//历史统治切换至活动排行
					MsgManager.Broadcast(MsgHelper.Action("Event", "action_solo_rank_tab_btn"),null);
					break;
			}
			m_open_history = false;
			yield break;
		}
		// Renders before broadcasting. m_from_out decides whether back leaves the window or
		// returns to the refreshed list.
		RenderView(hash_param);
		if(m_from_out)
		{
			MsgManager.Broadcast(MsgHelper.Action("Event", "action_close"),null);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"),null);
		}
	}
	
	//普通活动入口
	public IEnumerator action_normal_event_status(Hashtable hash_param)
	{
		Transform button     = (Transform)hash_param["button"];
		// Same flow as action__d_event_list_item, but the parameters come from the button's parent
		// name rather than the button itself.
		List<string> param   = Util.GetParamList(button.parent.name);
		
		int.TryParse(param[0], out m_event_type); 
        switch (m_event_type)
        {
            case (int)FEType.FE_Alliance:
            if (AllianceModel.HasJoin())
            {
                m_event_detail = EventModel.GetEventDetail((int)FEType.FE_Alliance);
                AddParam(hash_param, "event_detail", m_event_detail);
            }
            else
            {
                //弹窗联盟未加入
                Hashtable err_param = new Hashtable();
                err_param.Add("status", 0);
                err_param.Add("content", DocmData.GetErrorDesc(10157));
                err_param.Add("button_num", 2);
                err_param.Add("left_btn_lb", DocmData.GetLabel(27019));
                err_param.Add("right_btn_lb", DocmData.GetLabel(17));
                err_param.Add("left_callback", MsgHelper.Action("Event", "action_ok_join_alliance"));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
                yield break;
            }
            break;
            case (int)FEType.FE_Solo:
            case (int)FEType.FE_KVK:
            m_event_detail = EventModel.GetEventDetail(m_event_type);
            AddParam(hash_param, "event_detail", m_event_detail);
            break;
		    case -1:
			    Debug.LogError("has no invalid event");
			    yield break;
        }
        AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);	
	}
	
	//主题活动入口
	public IEnumerator action_theme_event_status(Hashtable hash_param)
	{
		int eventType        = 0;
		Transform button     = (Transform)hash_param["button"];
		List<string> param_list   = Util.GetParamList(button.parent.name);
		// A parse failure leaves eventType 0, which matches no case, so the click does nothing.
		int.TryParse(param_list[0], out eventType); 
		switch(eventType)
		{
			case 1000:
			//联盟主题活动命名时用了1000
				Hashtable alliance_param = new Hashtable();
				alliance_param.Add("theme_detail", m_alliance_theme_detail);
				MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_open"),alliance_param);
			break;
			case 999:
				Hashtable param = new Hashtable();
				param.Add("theme_detail", m_theme_detail);
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_open"), param);
			break;
            // KVK reuses the AllianceThemeEvent window, told apart by the is_kvk_event flag, and
            // is given the KVK theme detail.
            case 1001:
                Hashtable kvk_param = new Hashtable();
                kvk_param.Add("is_kvk_event", true);
                kvk_param.Add("theme_detail", m_kvk_theme_detail);
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_open"), kvk_param);
            break;
		}
		yield break;
	}

	//独自战活动详情tab按钮事件回调函数
	public IEnumerator action_solo_detail_tab_btn(Hashtable hash_param)
	{
		// Each tab handler re-reads the current event's detail from the model without a network
		// request, and records its tab index for the history back button.
		m_event_detail       = EventModel.GetEventDetail(m_event_type);
		m_event_detail_page  = 0;
		AddParam(hash_param, "event_detail"      , m_event_detail);
		AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);	
		yield break;
	}
	
	//独自战活动目标tab按钮事件回调函数
	public IEnumerator action_solo_goal_tab_btn(Hashtable hash_param)
	{
		m_event_detail       = EventModel.GetEventDetail(m_event_type);
		m_event_detail_page  = 1;
		AddParam(hash_param, "event_detail"      , m_event_detail);
		AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);	
		yield break;
	}
	
	//独自战活动排行tab按钮事件回调函数
	public IEnumerator action_solo_rank_tab_btn(Hashtable hash_param)
	{
		m_event_detail       = EventModel.GetEventDetail(m_event_type);
		m_event_detail_page  = 2;
		AddParam(hash_param, "event_detail"      , m_event_detail);
		AddParam(hash_param, "event_type", m_event_type);
		RenderView(hash_param);	
		yield break;
	}
	
	//独自战历史统治按钮事件回调函数
	public IEnumerator action_solo_history_btn(Hashtable hash_param)
	{	
    	// Fetches history for the current event type; a server error returns without rendering or
    	// setting m_open_history.
    	MdNetParam mdnp = EventModel.RequestEventHistory(m_event_type);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));   
		int err_code = NetProtocol.GetErrCode(mdnp);
		if(err_code != 0)
		{			
			yield break;
		}
		m_histort_detail_list = EventModel.GetHistoryDetail(m_event_type);
		AddParam(hash_param, "histort_detail_list"      , m_histort_detail_list);
		AddParam(hash_param, "re_pos"                   , true);
		AddParam(hash_param, "event_type", m_event_type);
		// Marks history as open so the next back press returns to the recorded tab rather than
		// leaving the detail page.
		m_open_history = true;
		RenderView(hash_param);
	}
	
	//拔河进入按钮事件回调函数
	public IEnumerator action_enter_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_open"), new Hashtable());
		yield break;
	}
	
	//点击成员列表
	public IEnumerator action__d_member_list_item(Hashtable hash_param)
	{
		
		Transform button        = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);
		int uid            = 0;
		// The first token of the button name is the player id; on a parse failure it stays 0, and
		// PlayerInfo is still opened with 0.
		int.TryParse(param[0], out uid);
		Hashtable map = new Hashtable();
		map.Add("player_id", uid);
		
		MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);
		RenderView(hash_param);
		yield break;
	}
	
	//刷新活动详情
	public IEnumerator action_event_detail_back_btn(Hashtable hash_param)
	{
		// Back from the detail page triggers a full server refresh of the current event's detail
		// through action_refresh_event_detail.
		MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_detail"),null);
		yield break;
	}


    #region 其他
    
   
	/// <summary>
	/// Opens the Error window with only status and content, unlike the two-button dialog built
	/// inline by the entry handlers; status defaults to 0.
	/// </summary>
	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable map = new Hashtable();
		map.Add("status", status);
		map.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
	}

	#endregion  
}
