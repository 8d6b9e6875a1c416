/*
 * Controls the theme event window and keeps its ThemeEventDetail in m_theme_detail, which every
 * tab action adds to the params before calling RenderView. The detail is either supplied by the
 * caller or refetched through GetThemeDetailData, which replaces the field only on a successful
 * server reply and otherwise broadcasts a close. The remaining buttons open other windows by
 * broadcast, passing player ids, rewards or the score a member can give.
 */
using UnityEngine;
using System.Collections;

public class ThemeEventCtl : WindowBaseCtl
{
    /// <summary>
    /// Page index handed to the view; it is reset to 0 on each open unless theme_detail_page is
    /// passed.
    /// </summary>
    int theme_detail_page;
    /// <summary>
    /// Set only when back_event_list is passed, so the value carries into later opens that omit it.
    /// </summary>
    bool m_back_to_event_list;
    ThemeEventDetail m_theme_detail = new ThemeEventDetail();

    IEnumerator action_init( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_open(hash_param));

        theme_detail_page = 0;
        if ( hash_param.ContainsKey( "theme_detail_page" ) )
        {
            theme_detail_page = (int)hash_param[ "theme_detail_page" ];
        }

        // re_pos defaults to true when the caller does not give it.
        bool re_pos = true;
        if ( hash_param.ContainsKey( "re_pos" ) )
        {
            re_pos = (bool)hash_param[ "re_pos" ];
        }

        if( hash_param.ContainsKey( "back_event_list" ) )
        {
            m_back_to_event_list = (bool)hash_param[ "back_event_list" ];
        }

        if( hash_param.Contains( "theme_detail" ) )
        {
            m_theme_detail = (ThemeEventDetail)hash_param[ "theme_detail" ];
        }
        else
        {
            yield return StartCoroutine( GetThemeDetailData() );
        }

		// The close is broadcast, but the method goes on to add the params and render with the
		// same detail.
		if( m_theme_detail.m_basic.m_id == ThemeEventBrief.INVALID_ID )
		{
			// here close it if data is not valid
			MsgManager.Broadcast(MsgHelper.Action( "ThemeEvent", "action_close") ,null);
		}

        AddParam(hash_param, "re_pos", re_pos);
        AddParam(hash_param, "theme_detail", m_theme_detail);
        AddParam(hash_param, "theme_detail_page", theme_detail_page);
        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close( Hashtable hash_param )
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_event_list_back_btn( Hashtable hash_param )
    {
        // Reopens the event list first when this window was entered from it, then closes itself.
        if( m_back_to_event_list )
        {
            MsgManager.Broadcast(MsgHelper.Action( "Event", "action_open"),null);
        }

        MsgManager.Broadcast(MsgHelper.Action( "ThemeEvent", "action_close") ,null);

        yield break;
    }

    public IEnumerator action_event_tab_btn( Hashtable hash_param )
    {
        AddParam(hash_param, "theme_detail", m_theme_detail);
		
		RenderView( hash_param );

        yield break;
    }

    public IEnumerator action_goal_tab_btn( Hashtable hash_param )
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
		
        yield break;
    }

    public IEnumerator action_rank_tab_btn( Hashtable hash_param )
    {
		bool get_svr_data = true;
		if( hash_param.ContainsKey( "get_svr_data" ) )
		{
			get_svr_data = (bool)hash_param[ "get_svr_data" ];
		}
		// get_svr_data defaults to true, so the rank tab refetches unless told otherwise. Unlike
		// the goal and alliance tabs, it ignores a passed theme_detail.
		if( get_svr_data )
		{
			yield return StartCoroutine(GetThemeDetailData());
			yield return new WaitForEndOfFrame();
		}

		AddParam(hash_param, "theme_detail", m_theme_detail);

        // re_pos is forwarded only when the caller supplied it, and then it must be a boxed bool.
        if ( hash_param.ContainsKey( "re_pos" ) )
        {
            AddParam(hash_param, "re_pos", (bool)hash_param[ "re_pos" ]);
        }
        
        RenderView(hash_param);
		
        yield break;
    }

    public IEnumerator action_alliance_tab_btn( Hashtable hash_param )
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
		
        yield break;
    }

    public IEnumerator action_help_btn( Hashtable hash_param )
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("id", 0L);
        hash_table.Add("src_type", (int)HELP_SRC_TYPE.EVENT_STAIR);
        MsgManager.Broadcast( MsgHelper.Action( "HelpInfo", "action_open" ), hash_table );
        yield break;
    }

    public IEnumerator action__d_rank_list_item( Hashtable hash_param )
    {
        Transform cur_tran = (Transform)hash_param[ "button" ];

        // The button's name carries encoded params. The first is the player id, and int.Parse
        // throws if it is not a number.
        System.Collections.Generic.List<string> par = Util.GetParamList(cur_tran.name);
        int uid = int.Parse(par[0]);

        Hashtable param = new Hashtable();

        param.Add ("player_id",uid);

        MsgManager.Broadcast (MsgHelper.Action ("PlayerInfo", "action_open"), param);
        
        yield break;
    }

    public IEnumerator action_have_rank_status( Hashtable hash_param )
    {
        // Opens player info for the uid held in the self result of the current detail.
        int uid = m_theme_detail.m_self_result.m_uid;
        Hashtable param = new Hashtable();
        param.Add("player_id", uid);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
        yield break;
    }
		
    public IEnumerator action_rank_reward_btn( Hashtable hash_param )
    {
        // Hashtable.Add throws if the incoming params already hold reward_list.
        hash_param.Add( "reward_list", m_theme_detail.m_rank_reward );
        MsgManager.Broadcast(MsgHelper.Action( "ThemeEventRankRewards", "action_open") ,hash_param);
        yield break;
    }

    public IEnumerator action_contribution_btn( Hashtable hash_param )
    {
        MsgManager.Broadcast(MsgHelper.Action( "ThemeEventContribution", "action_open" ), hash_param);
        yield break;
    }

    public IEnumerator action_history_btn( Hashtable hash_param )
    {
        MsgManager.Broadcast(MsgHelper.Action("ThemeEventHistory", "action_open"), hash_param);
        yield break;
    }

    public IEnumerator action_join_alliance_btn(Hashtable hash_param)
    {
		MsgManager.Broadcast(MsgHelper.Action( "Alliance", "action_open" ),null);

		// here close theme event page
		MsgManager.Broadcast(MsgHelper.Action( "ThemeEvent", "action_close" ),new Hashtable() );

        yield break;
    }

    public IEnumerator action_send_btn(Hashtable hash_param)
    {
        
        // The alliance is read before the join check, but it is used only after the check passes.
        AllianceDetail ad = AllianceModel.GetSelfAlliance();

        // Without an alliance, an error tip with the description for code 10139 is shown and
        // nothing else happens.
        if (!AllianceModel.HasJoin())
        {
            Hashtable hash_1 = new Hashtable();
            hash_1.Add("status", (int)MESSAGE_TIP.LOG);
            hash_1.Add("content", DocmData.GetErrorDesc(10139));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_1);
            yield break;
        }
        
        Hashtable param = new Hashtable();
        param.Add("aid", ad.m_id);
        param.Add("newhand_alliance", ad.m_for_newhand);
        param.Add("type", GIFT_TYPES.POINTS);
        param.Add("multi_select", false);

        System.Collections.Generic.List<ThemeEventReward> goal_rewards_list 
        = m_theme_detail.m_user_goal_reward;
        // goal_num_list holds a leading 0, then each goal reward's m_to in order, so index n lines
        // up with goal n.
        System.Collections.Generic.List<int> goal_num_list 
        = new System.Collections.Generic.List<int> () { 0 };

        int total_score = 0;

        for (int i = 0; i < goal_rewards_list.Count; i++)
        {
            // Inserting at i + 1 appends, since the list already has i + 1 entries at that point.
            goal_num_list.Insert(i + 1, goal_rewards_list[i].m_to);
        }

        // m_user_goal_get indexes the list and must lie between 0 and the reward count. For
        // example, rewards with m_to 100 and 300, goal 1 and a score of 250 give 250 - 100 = 150.
        total_score = (int)(m_theme_detail.m_self_result.m_score - goal_num_list[m_theme_detail.m_basic.m_user_goal_get]);
        // Clamped to 0..score, so a score below the claimed goal's mark gives 0 rather than a
        // negative number.
        total_score = (int)Mathf.Clamp(total_score, 0, m_theme_detail.m_self_result.m_score);

        param.Add("total_score", total_score);
        param.Add("goal", m_theme_detail.m_basic.m_user_goal_get);


        MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", "action_open"), param);
        yield break;
    }

    public IEnumerator action_refresh_window( Hashtable hash_param )
    {
        yield return StartCoroutine(GetThemeDetailData());
        AddParam(hash_param, "theme_detail", m_theme_detail);
        RenderView(hash_param);

        yield break;
    }

    public IEnumerator GetThemeDetailData()
    {
		// Requests all event info and waits on the request coroutine before reading the error
		// code.
		MdNetParam md_net_param = EventModel.RequestAllEventInfo();
        yield return StartCoroutine(NetProtocol.SyncRequest( md_net_param ));
		
		int err_code = NetProtocol.GetErrCode( md_net_param, true );
		// On error, m_theme_detail keeps its previous value, so callers that render afterwards
		// show the old detail while the close is broadcast.
		if( err_code != 0 )
		{
			// here close it if data is not valid
			MsgManager.Broadcast(MsgHelper.Action( "ThemeEvent", "action_close") ,null);
			yield break;
		}

        m_theme_detail = ThemeEventModel.GetEventDetail();

        yield break;
    }
}
