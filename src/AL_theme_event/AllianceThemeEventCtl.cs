/*
 * Drives the alliance theme event window and its KVK variant. Each action_* coroutine handles one
 * window message, updates the cached event detail and passes it to RenderView through the
 * parameter table. action_open must run first, because it sets m_is_kvk_event and loads
 * m_theme_detail, which the tab and button handlers later reuse without refetching. The detail
 * comes either from the caller's table or from GetThemeDetailData, which requests all event info
 * from the server and picks the KVK or alliance detail by the flag. Players outside an alliance
 * are sent to the alliance window instead, unless the event is KVK.
 */
using System.Collections;
using UnityEngine;

public class AllianceThemeEventCtl : WindowBaseCtl
{
	/// <summary>
	/// Page value handed to the view as theme_detail_page. action_open defaults it to 4 for KVK
	/// events and 0 otherwise, and a caller value under theme_detail_page overrides both.
	/// </summary>
	int theme_detail_page = 0;
    /// <summary>
    /// Set from back_event_list at open. When true, the back button reopens the event list window
    /// before closing this one.
    /// </summary>
    bool m_back_to_event_list;
    bool m_is_kvk_event; // 是KVK主题活动


    /// <summary>
    /// Starts as an empty detail and is replaced on open, on refresh and by some tab handlers.
    /// Every render reads the detail from this field.
    /// </summary>
    ThemeEventDetail m_theme_detail = new ThemeEventDetail();

    public AllianceThemeEventCtl()
	{
	}
	
	IEnumerator action_init( Hashtable hash_param )
	{
		yield return StartCoroutine( base.action_init( hash_param ) );
	}
	
	public override IEnumerator action_open( Hashtable hash_param )
	{
		yield return StartCoroutine(base.action_open(hash_param));

        // Reset on every open so a flag from an earlier KVK opening does not carry over when the
        // key is absent.
        m_is_kvk_event = false;
        if (hash_param.ContainsKey("is_kvk_event"))
        {
            m_is_kvk_event = (bool)hash_param["is_kvk_event"];
        }

        // Alliance events require membership. Without it, all windows close, the alliance window
        // opens and nothing is rendered. KVK events skip this check.
        if (!m_is_kvk_event && !AllianceModel.HasJoin())
        {
            MdUtil.CloseAllWindow(string.Empty);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", Const.ACTION_OPEN), null);
            yield break;
        }

        theme_detail_page = (m_is_kvk_event ? 4 : 0);
        
        if (hash_param.ContainsKey("theme_detail_page"))
        {
	        theme_detail_page = (int)hash_param["theme_detail_page"];
	    }
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
	    {
		    re_pos = (bool)hash_param["re_pos"];
	    }

        m_back_to_event_list = false;

        if (hash_param.ContainsKey("back_event_list"))
        {
            m_back_to_event_list = (bool)hash_param["back_event_list"];
        }
        
        // A caller that already holds the detail can pass it in and avoid a server round trip.
        if (hash_param.Contains("theme_detail"))
        {
	        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
	    }
        else
        {
	        yield return StartCoroutine(GetThemeDetailData());
	    }

	    // If the basic id is still INVALID_ID after loading, the window closes instead of
	    // rendering.
	    if (m_theme_detail.m_basic.m_id == ThemeEventBrief.INVALID_ID)
	    {
			MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", Const.ACTION_CLOSE), null);
	    	yield break;
	    }
	    // Normalized values are written back so the view always receives every key, including ones
	    // the caller left out.
	    AddParam(hash_param, "re_pos", re_pos);
		AddParam(hash_param, "theme_detail", m_theme_detail);
        AddParam(hash_param, "theme_detail_page", theme_detail_page);

	    AddParam(hash_param, "is_kvk_event", m_is_kvk_event);
	    
        RenderView(hash_param);
	}
	
	public override IEnumerator action_close( Hashtable hash_param )
	{
		yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }
	
	public IEnumerator action_event_list_back_btn(Hashtable hash_param)
	{
		// Only when the open call asked to return to the event list is that window reopened, and
		// this happens before this window closes.
		if (m_back_to_event_list)
		{
			MsgManager.Broadcast(MsgHelper.Action("Event", Const.ACTION_OPEN), null);
		}
        MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", Const.ACTION_CLOSE), null);
        
        yield break;
	}

    public IEnumerator action_event_tab_btn(Hashtable hash_param)
	{
        // Tab handlers that do not fetch just resend the cached detail, so the view draws the new
        // tab from data already held.
        AddParam(hash_param, "theme_detail", m_theme_detail);
        RenderView(hash_param);
		yield break;
	}

    public IEnumerator action_goal_tab_btn(Hashtable hash_param)
	{
		// Uses a supplied detail when present. Otherwise it refetches and waits for the end of the
		// frame before rendering.
		if (hash_param.ContainsKey("theme_detail"))
		{
			m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
		}
		else
		{
			yield return StartCoroutine(GetThemeDetailData());
			yield return new WaitForEndOfFrame();
		}
		AddParam(hash_param, "theme_detail", m_theme_detail);
        RenderView(hash_param);
	}

    public IEnumerator action_rank_tab_btn(Hashtable hash_param)
    {
		// Rank data is refetched by default. Callers pass get_svr_data false to redraw from the
		// cached detail.
		bool get_svr_data = true;
		if (hash_param.ContainsKey("get_svr_data"))
		{
			get_svr_data = (bool)hash_param["get_svr_data"];
		}
		if (get_svr_data)
		{
			yield return StartCoroutine(GetThemeDetailData());
			yield return new WaitForEndOfFrame();
		}

        AddParam(hash_param, "theme_detail", m_theme_detail);
	    if (hash_param.ContainsKey("re_pos"))
	    {
		    AddParam(hash_param, "re_pos", (bool)hash_param["re_pos"]);
	    }
        RenderView(hash_param);
    }

    public IEnumerator action_contribution_tab_btn(Hashtable hash_param)
    {
	    if (hash_param.ContainsKey("theme_detail"))
	    {
		    m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
	    }
	    else
	    {
		    yield return StartCoroutine(GetThemeDetailData());
		    yield return new WaitForEndOfFrame();
	    }
        AddParam(hash_param, "theme_detail", m_theme_detail);
        RenderView(hash_param);
    }

	public IEnumerator action_kvk_event_tab_btn(Hashtable hash_param)
	{
		AddParam(hash_param, "theme_detail", m_theme_detail);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_kvk_kingdom_tab_btn(Hashtable hash_param)
	{
		AddParam(hash_param, "theme_detail", m_theme_detail);
		if (hash_param.ContainsKey("re_pos"))
		{
			AddParam(hash_param, "re_pos", (bool)hash_param["re_pos"]);
		}
		RenderView(hash_param);
        yield break;
	}


    public IEnumerator action_kvk_contribution_tab_btn(Hashtable hash_param)
	{
		AddParam(hash_param, "theme_detail", m_theme_detail);
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_help_btn(Hashtable hash_param)
	{
	    Hashtable hash_table = new Hashtable();
	    // src_type stays fixed, and only the id switches between the KVK and the alliance help
	    // entry.
	    hash_table.Add("src_type", 62);
	    if (m_is_kvk_event)
	    {
	        hash_table.Add("id", 2L);
	    }
	    else
	    {
	        hash_table.Add("id", 1L);
	    }
	    MsgManager.Broadcast(MsgHelper.Action("HelpInfo", Const.ACTION_OPEN), hash_table);
	    yield break;
	}

    public IEnumerator action_rank_reward_btn(Hashtable hash_param)
    {
        // The incoming table is cleared and reused as the rewards window's parameters, so no click
        // data is carried into it.
        hash_param.Clear();
        hash_param.Add("reward_list", m_theme_detail.m_rank_reward);
        hash_param.Add("is_alliance_theme", true);
        
        MsgManager.Broadcast(MsgHelper.Action("ThemeEventRankRewards", Const.ACTION_OPEN), hash_param);
	    yield break;
    }

	public IEnumerator action_history_btn(Hashtable hash_param)
	{
		// KVK history uses a separate window and returns before the alliance history window is
		// opened.
		if (m_is_kvk_event)
		{
			MsgManager.Broadcast(MsgHelper.Action("KVKEventHistory", Const.ACTION_OPEN), null);
			yield break;
		}
		Hashtable map = new Hashtable();
		map.Add("is_alliance_theme", true);
        MsgManager.Broadcast(MsgHelper.Action("ThemeEventHistory", Const.ACTION_OPEN), map);
		yield break;
	}
	
	public IEnumerator action__d_member_item(Hashtable hash_param)
    {
	    Transform m_item = (Transform)hash_param["button"];
	    // The button's name carries a parameter list whose first entry is the player id. int.Parse
	    // throws if that entry is not an integer.
	    System.Collections.Generic.List<string> param = Util.GetParamList(m_item.name);

        int id = int.Parse(param[0]);

        Hashtable map = new Hashtable();
        map.Add("player_id", id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", Const.ACTION_OPEN), map);
        yield break;
    }
	
	public IEnumerator action_refresh_window(Hashtable hash_param)
    {
	    // Membership is checked again here because it may have changed while the window was open.
	    if (!m_is_kvk_event && !AllianceModel.HasJoin())
	    {
		    MdUtil.CloseAllWindow(string.Empty);
		    MsgManager.Broadcast(MsgHelper.Action("Alliance", Const.ACTION_OPEN), null);
		    yield break;
	    }
	    
        yield return StartCoroutine(GetThemeDetailData());
        AddParam(hash_param, "theme_detail", m_theme_detail);
        RenderView(hash_param);
    }
	
	/// <summary>
	/// Fetches all event info and, on success, replaces m_theme_detail with the KVK or alliance
	/// detail according to m_is_kvk_event. On a server error it broadcasts the close action and
	/// leaves m_theme_detail unchanged, so callers continue with the previous detail.
	/// </summary>
	public IEnumerator GetThemeDetailData()
    {
        MdNetParam mdnp = EventModel.RequestAllEventInfo();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if(err_code != ErrCodeConst.NOERR)
        {
	        MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", Const.ACTION_CLOSE), null);
	    	yield break;
        }
        
        if (m_is_kvk_event)
        {
            m_theme_detail = ThemeEventModel.GetKvkEventDetail();
        }
		else
		{
			m_theme_detail = ThemeEventModel.GetAllianceEventDetail();
		}
    }

   
}
