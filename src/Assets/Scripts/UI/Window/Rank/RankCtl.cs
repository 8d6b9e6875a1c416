/*
 * Runs a ranking window that switches between an alliance and a kingdom category, fetches ranking
 * pages from the server and passes the results to the view. Each handler is a coroutine that sets
 * the shared state (class, rank type, page and search text) and waits on NetProtocol.SyncRequest.
 * It then checks the error code, reads the cached result back from RankModel, rebuilds the
 * action's Hashtable and calls RenderView. The search, clear and paging buttons send no request of
 * their own: they change m_page_num or m_search_match and broadcast "action_get_detail", which
 * reads those fields back. A failed request in the group, detail or get-detail paths broadcasts
 * this window's own action_close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankCtl : WindowBaseCtl
{
    /// <summary>
    /// Category picked by the last group button; the detail-back and info handlers read it to
    /// return to that category and to choose the help source.
    /// </summary>
    private int m_rank_class;
    /// <summary>
    /// Rank type sent with every request; the group buttons and the detail item overwrite it, so
    /// paging and search always follow the last list chosen.
    /// </summary>
    private int m_rank_type = 3;
    /// <summary>
    /// 1-based current page; the paging buttons compare it with 1 and m_total_page before moving.
    /// </summary>
    private int m_page_num = 1;
    /// <summary>
    /// Set only from a successful detail response; until then it keeps its default of 0.
    /// </summary>
    private int m_total_page;
    /// <summary>
    /// Name filter sent with detail requests; an empty string means the list is not filtered.
    /// </summary>
    private string m_search_match = string.Empty;
    private List<RankBrief> m_alli_rank_list = new List<RankBrief>();
    private List<RankBrief> m_kingdom_rank_list = new List<RankBrief>();

	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
        // The object is shown before rendering so the view is drawn on an active object.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
		RenderView(map);
	}

	public override IEnumerator action_close(Hashtable map)
	{
        RenderView(map);
		yield break;
	}

    /// <summary>
    /// 打开联盟荣耀页面
    /// </summary>
    /// <returns></returns>
    IEnumerator action_alliance_group_btn(Hashtable map)
	{
        m_rank_class = (int)EnumRankClass.Alliance;
        m_rank_type = (int)EnumRankType.AllianceForce;
        // Callers may pass re_pos; when the key is absent the view is told to reposition.
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
	    {
	        re_pos = (bool) map["re_pos"];
	    }

        // Asks for page 1 of the alliance type; the champion list read below comes from the model
        // once this response has arrived.
        MdNetParam net_param = RankModel.Request(m_rank_type, 1);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code != (int)EnumErrCode.None)
        {
            // On failure the whole window closes instead of showing a stale or partial list.
            MsgManager.Broadcast(MsgHelper.Action("Rank", "action_close"), new Hashtable());
            yield break;
        }
        m_alli_rank_list = RankModel.GetChampionRankList(m_rank_type);
        // The map is cleared after re_pos has been read, so the view receives only rank_list and
        // re_pos.
        ClearParam(map);
        AddParam(map, "rank_list", m_alli_rank_list);
        AddParam(map, "re_pos", re_pos);
        // Rendering waits one frame here; the kingdom handler renders at once.
        yield return new WaitForEndOfFrame();
        RenderView(map);
        yield return false;
	}

    /// <summary>
    /// 打开王国荣耀页面
    /// </summary>
    /// <returns></returns>
    IEnumerator action_kingdom_group_btn(Hashtable map)
	{
        m_rank_class = (int)EnumRankClass.Kingdom;
        m_rank_type = (int)EnumRankType.KingdomKill;
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }

        MdNetParam net_param = RankModel.Request(m_rank_type, 1);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code != (int)EnumErrCode.None)
        {
            MsgManager.Broadcast(MsgHelper.Action("Rank", "action_close"), new Hashtable());
            yield break;
        }
        m_kingdom_rank_list = RankModel.GetChampionRankList(m_rank_type);
        ClearParam(map);
        AddParam(map, "rank_list", m_kingdom_rank_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield return false;
	}

    //返回上一级页面
    IEnumerator action_back_btn(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    //详细榜返回按钮
    IEnumerator action_rank_detail_back_btn(Hashtable map)
    {
        // Sends the remembered class with re_pos false, so the view goes back to the same category
        // page and keeps its scroll position.
        ClearParam(map);
        AddParam(map, "rank_class", m_rank_class);
        AddParam(map, "re_pos", false);
        RenderView(map);
        yield return false;
    }

    //调大排行榜数据
    IEnumerator action_add_more_rank_item(Hashtable map)
    {
        // A request is made only when the view sets need_request, and request_page must then hold
        // an int or the cast throws; without the flag the map goes straight to RenderView.
        if (map.ContainsKey("need_request"))
        {
            int page = (int)map["request_page"];
            MdNetParam net_param = RankModel.Request(m_rank_type, page, string.Empty);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            int err_code = NetProtocol.GetErrCode(net_param);
            List<Rank> rank_list = new List<Rank>();
            // On error the coroutine stops and nothing is rendered for this page.
            if (err_code != (int)EnumErrCode.None)
            {
                yield break;
            }
            rank_list = RankModel.GetRankDetail(m_rank_type).m_rank_list;
            // An empty page adds no rank_list or page keys, so the view gets only the keys it
            // sent.
            if (rank_list.Count > 0)
            {
                AddParam(map, "rank_list", rank_list);
                AddParam(map, "page", page);
            }
        }
        RenderView(map);
        yield return false;
    }

    //调大联盟排行榜数据
    IEnumerator action_add_more_alliance_rank_item(Hashtable map)
    {
        if (map.ContainsKey("need_request"))
        {
            int page = (int)map["request_page"];
            MdNetParam net_param = RankModel.Request(m_rank_type, page, string.Empty);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            int err_code = NetProtocol.GetErrCode(net_param);
            List<Rank> rank_list = new List<Rank>();
            if (err_code != (int)EnumErrCode.None)
            {
                yield break;
            }
            rank_list = RankModel.GetRankDetail(m_rank_type).m_rank_list;
            // Same rule as the general list: rank_list and page are added only when the page
            // returned rows.
            if (rank_list.Count > 0)
            {
                AddParam(map, "rank_list", rank_list);
                AddParam(map, "page", page);
            }
        }
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// 显示详细排行榜数据
    /// </summary>
    /// <returns></returns>
    IEnumerator action__d_rank_item(Hashtable map)
	{
		Transform cur_tran = (Transform)map["button"];
		// The button's name carries its parameters; the first is the rank type, and int.Parse
		// throws if it is not numeric.
		List<string> param = Util.GetParamList(cur_tran.name);

        m_rank_type = int.Parse(param[0]);
        // Opening a detail list always starts at page 1 with no search filter.
        m_page_num = 1;
        m_search_match = string.Empty;
        // A placeholder with an empty list and the type name lets PreRenderView draw the header
        // while the request is in flight, flagged by requesting set to true.
        RankDetail rank_detail = new RankDetail { m_user_rank = new Rank(), m_rank_list = new List<Rank>() };
        rank_detail.m_user_rank.m_type = m_rank_type;
        rank_detail.m_rank_type_name = RankModel.GetRankTypeName(m_rank_type);

        AddParam(map, "newhand_alliance", AllianceModel.GetSelfAlliance().m_for_newhand);
        AddParam(map, "rank_class", m_rank_class);
        AddParam(map, "total_page", 1);
        AddParam(map, "rank_detail", rank_detail);
        AddParam(map, "page", m_page_num);
        AddParam(map, "requesting", true);
        PreRenderView(map);

        MdNetParam net_param = RankModel.Request(m_rank_type, m_page_num, m_search_match);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code != (int)EnumErrCode.None)
        {
            MsgManager.Broadcast(MsgHelper.Action("Rank", "action_close"), new Hashtable());
            yield break;
        }

        rank_detail = RankModel.GetRankDetail(m_rank_type);
        // Stored so that the last-page and next-page buttons know the upper bound.
        m_total_page = rank_detail.m_total_page_num;

        ClearParam(map);
        AddParam(map, "newhand_alliance", AllianceModel.GetSelfAlliance().m_for_newhand);
        AddParam(map, "rank_class", m_rank_class);
        AddParam(map, "total_page", m_total_page);
        AddParam(map, "rank_detail", rank_detail);
        AddParam(map, "page", m_page_num);
        AddParam(map, "requesting", false);
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// 搜索排行
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    IEnumerator action_search_btn(Hashtable map)
    {
        Transform cur_tran = (Transform) map["button"];
        UITransform tran = new UITransform(cur_tran.parent);
        // The text comes from the "search_input_lable" sibling under the button's parent.
        m_search_match = tran["search_input_lable"].text;
        EnumErrType match_type = Util.CheckInputName(m_search_match);
        // Empty, too short or special-character input opens the Error window with description
        // 10008 and status 0. Valid input resets to page 1 and broadcasts get_detail with an empty
        // map, so the stored m_search_match is used. Other results do nothing.
        switch (match_type)
        {
            case EnumErrType.name_empty_err:
            case EnumErrType.name_short_err:
            case EnumErrType.name_sp_char_err:
                string content = DocmData.GetErrorDesc(10008);
                int status = 0;
                Hashtable error_param1 = new Hashtable();
                error_param1.Add("status", status);
                error_param1.Add("content", content);
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_param1);
                yield break;
            case EnumErrType.none:
                m_page_num = 1;
                Hashtable detail_param = new Hashtable();
                MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), detail_param);
                yield break;
        }
    }

	/// <summary>
	/// 清除搜索
	/// </summary>
	/// <returns></returns>
	IEnumerator action_clear_btn(Hashtable map) 
	{
		Transform cur_tran = (Transform)map["button"];
		UITransform tran = new UITransform(cur_tran.parent);
        m_search_match = tran["search_input_lable"].text;
        // When the input is already empty there is nothing to clear and no request is sent.
        if (string.IsNullOrEmpty(m_search_match))
        {
            yield break;
        }

        Hashtable param = new Hashtable();
        m_page_num = 1;
        // The stored filter is emptied before the broadcast, because action_get_detail falls back
        // to m_search_match when no name is passed.
        m_search_match = string.Empty;
        MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), param);
        yield return false;
	}

	/// <summary>
	/// 去第一页
	/// </summary>
	/// <returns></returns>
	IEnumerator action_first_page_btn(Hashtable map)
	{
		// Already on page 1, so no request is made.
		if (m_page_num == 1)
		{
            yield break;
		}
		m_page_num = 1;
		Hashtable detail_param = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), detail_param);
	}

	/// <summary>
	/// 去最后一页
	/// </summary>
	/// <returns></returns>
	IEnumerator action_last_page_btn(Hashtable map)
	{
		// For example, on page 3 of 5 this sets page 5 and reloads; on page 5 it does nothing.
		if (m_page_num == m_total_page)
		{
            yield break;
		}
		
		m_page_num = m_total_page;
		Hashtable detail_param = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), detail_param);
	}

	/// <summary>
	/// 去上一页
	/// </summary>
	/// <returns></returns>
	IEnumerator action_pre_page_btn(Hashtable map)
	{
		if (m_page_num == 1)
		{
            yield break;
		}
		
		// For example, page 4 becomes 3; page 1 is stopped by the check above.
		m_page_num--;
		Hashtable detail_param = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), detail_param);
	}
	/// <summary>
	/// 去下一页
	/// </summary>
	/// <returns></returns>
	IEnumerator action_next_page_btn(Hashtable map)
	{
		if (m_page_num == m_total_page)
		{
            yield break;
		}
		// For example, page 4 of 5 becomes 5; a further press is stopped because 5 equals
		// m_total_page.
		m_page_num++;
		Hashtable detail_param = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_get_detail"), detail_param);
	}

	/// <summary>
	/// 跳到页
	/// </summary>
	/// <returns></returns>
	IEnumerator  action_go_btn(Hashtable map)
	{
        // Jumping to a page is left to the view, which receives the incoming map unchanged.
        RenderView(map);
        yield return false;
	}

	/// <summary>
	/// 打开联盟详情页
	/// </summary>
	/// <returns></returns>
	IEnumerator  action__d_rank_alliance_detail_list_item(Hashtable map) 
	{
		Transform cur_tran = (Transform) map["button"];
		List<string> par = Util.GetParamList(cur_tran.name);
		// The alliance id is the first parameter in the button's name and is passed to the details
		// window as "aid".
		int aid = int.Parse(par[0]);
		Hashtable param = new Hashtable();
		param.Add("aid", aid);
		MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), param);
		yield break;
	}

	/// <summary>
	/// 打开王国详情页
	/// </summary>
	/// <returns></returns>
	IEnumerator action__d_rank_kingdom_detail_list_item(Hashtable map) 
	{
		Transform cur_tran = (Transform) map["button"];
		List<string> par = Util.GetParamList(cur_tran.name);
		// The player id comes from the button's name in the same way and is sent as "player_id".
		int uid = int.Parse(par[0]);
		Hashtable param = new Hashtable();
		param.Add("player_id", uid);
		MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
        yield break;
	}

	IEnumerator action_get_detail(Hashtable map)
	{
		// The "name" and "page" keys override the stored values, and empty broadcasts fall back to
		// them. For example, next-page from page 2 sets m_page_num to 3 and sends an empty map, so
		// page_num is 3 and the search text is kept.
		string name = !map.ContainsKey("name") ? m_search_match : (string)map["name"];
		int page_num = !map.ContainsKey("page") ? m_page_num : (int)map["page"];
		m_page_num = page_num;
		m_search_match = name;
		MdNetParam net_param = RankModel.Request(m_rank_type, m_page_num, m_search_match);
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

	    RankDetail rank_detail = new RankDetail { m_rank_list = new List<Rank>() };
        int err_code = NetProtocol.GetErrCode(net_param);
	    if (err_code != (int)EnumErrCode.None)
		{
            MsgManager.Broadcast(MsgHelper.Action("Rank", "action_close"), new Hashtable());
		    yield break;
		}
		// On success the page count is refreshed, and the map is rebuilt with search_match so the
		// view can show the active filter.
		rank_detail = RankModel.GetRankDetail(m_rank_type);
		m_total_page = rank_detail.m_total_page_num;
		ClearParam(map);
		AddParam(map, "rank_class", m_rank_class);
		AddParam(map, "page", m_page_num);
		AddParam(map, "total_page", m_total_page);
		AddParam(map, "rank_detail", rank_detail);
		AddParam(map, "search_match", m_search_match);
		AddParam(map, "newhand_alliance", AllianceModel.GetSelfAlliance().m_for_newhand);
		AddParam(map, "requesting", false);
		RenderView(map);
	}

    IEnumerator action_info_btn(Hashtable map) 
    {
        Hashtable hash_table = new Hashtable();
        // Kingdom opens help source type 8; any other class opens type 9.
        if (m_rank_class == (int)EnumRankClass.Kingdom)
        {
            hash_table.Add("src_type", 8);
        }
        else
        {
            hash_table.Add("src_type", 9);
        }
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
}
