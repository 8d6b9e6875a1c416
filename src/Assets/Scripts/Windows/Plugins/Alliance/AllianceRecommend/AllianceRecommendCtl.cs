/*
 * Drives the alliance recommendation window and its "more alliances" search page by reacting to
 * broadcast actions. It renders through RenderView, with parameters added to the incoming map.
 * Opening fetches the recommended list and preselects its first entry. The search tabs, the search
 * box and the clear button all funnel into one of three tab handlers. Each requests page 1 for a
 * search type and match string, and action_add_more_item appends later pages. The join and request
 * buttons send a join request, then either reopen the Alliance window and reload the map or close
 * windows. m_search_type, m_search_match and cur_page are shared by all search paths, so paging
 * continues the last search run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceRecommendCtl : WindowBaseCtl
{
    /// <summary>
    /// The alliance chosen on the recommend page. -1 means the recommended list was empty, and
    /// action_join_alliance_btn then does nothing.
    /// </summary>
    int m_recommend_aid;
    /// <summary>
    /// The alliance chosen on the search page, with the same -1 meaning for action_request_btn. The
    /// tab handlers reset it to -1 before each request.
    /// </summary>
    int m_more_select_aid;
    int m_search_type;
    string m_search_match;

    /// <summary>
    /// The last search page fetched, counted from 1. Every new search resets it to 1, and
    /// action_add_more_item advances it one page at a time.
    /// </summary>
    int cur_page;
    /// <summary>
    /// Holds every result fetched for the current search. The tab handlers replace it, and paging
    /// appends to it.
    /// </summary>
    List<AllianceBrief> m_serach_alliance = new List<AllianceBrief>();

    /// <summary>
    /// Broadcast on close with m_call_back_param. It is only overwritten when an open supplies a
    /// callback, so a callback from one open is broadcast again on later closes until replaced.
    /// </summary>
    string m_action_callback;
    Hashtable m_call_back_param;

    /// <summary>
    /// Stops action_open from fetching again while the page is already open. action_close resets it
    /// to 0, and action_more_btn moves it to other_state_1.
    /// </summary>
    int m_page_status = 0;

    #region action events
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        // A page_status sent by the caller replaces the stored one before the check below. A
        // caller can force a reload by passing any value other than open.
        if (map.ContainsKey("page_status"))
        {
            m_page_status = (int)map["page_status"];
        }

        // Worked case: after action_more_btn the state is other_state_1, so the back button's
        // action_open passes this check and fetches the list again. A second open while already
        // open returns here without rendering.
        if (m_page_status == (int)EnumPluginStatus.open)
        {
            yield break;
        }
        m_page_status = (int)EnumPluginStatus.open;

        MdNetParam mdnp = AllianceModel.RequestRecommend();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        // On a failed request the plugin closes itself, and nothing is rendered.
        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

        if (has_net_error)
        {
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        bool open_al_join = false;
        if (map.ContainsKey("open_al_join"))
        {
            open_al_join = (bool)map["open_al_join"];
        }
        //--根据参数判断是否需要打开AllianceJoin界面
        if (open_al_join)
        {
            // AllianceJoin is opened on top only when the caller asks for it. The recommend page
            // still renders beneath it.
            MsgManager.Broadcast(MsgHelper.Action("AllianceJoin", "action_open"), new Hashtable());
        }

        List<AllianceBrief> ab_list = AllianceModel.GetAllianceBriefRecommendedList();

        // Search state is reset so the search page starts from the all type, with no match text
        // and page 1.
        m_more_select_aid = -1;
        m_search_type = (int)EnumAllianceSearchType.all;
        m_search_match = string.Empty;

        cur_page = 1;

        // The first recommended alliance becomes the selection, or -1 when the list is empty.
        m_recommend_aid = GetDefaultAlId(ab_list);

        if (map.ContainsKey("callback"))
        {
            m_action_callback = (string)map["callback"];
        }

        // Callback parameters start empty on each open, so those from an earlier open are not
        // reused when the caller omits them.
        m_call_back_param = new Hashtable();
        if (map.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)map["callback_param"];
        }

        AddParam(map, "alliance_list", ab_list);
        AddParam(map, "aid", m_recommend_aid);
        RenderView(map);
    }

    public IEnumerator action__d_alliance_recommend_item(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        // The alliance id is the first parameter encoded in the clicked item's own name. If it
        // does not parse, the error is logged, aid stays 0, and the details window still opens for
        // that id.
        List<string> param = Util.GetParamList(trans.name);
        int aid = 0;
        if (!int.TryParse(param[0], out aid))
        {
            Debuger.LogError("parse error: id" + param[0]);
        }
        Hashtable hash_table = new Hashtable();

        AllianceBrief ab = AllianceModel.GetAllianceBriefRecommended(aid);
        hash_table.Add("alliance_brief", ab);

        MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_alliance_recommend_select_click(Hashtable map)
    {
        Transform trans = (Transform)map["button"];

        // Here the id comes from the parent's name, not the button's own. A failed parse sets
        // m_recommend_aid to 0.
        List<string> param = Util.GetParamList(trans.parent.name);

        int.TryParse(param[0], out m_recommend_aid);

        AddParam(map, "aid", m_recommend_aid);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_join_alliance_btn(Hashtable map)
    {
        // -1 means there is nothing to join.
        if (m_recommend_aid == -1)
        {
            yield break;
        }

        // Applying again to the alliance the player already has a pending request with shows error
        // 10144 instead of sending a request.
        if (m_recommend_aid == PlayerModel.GetSelfPlayerDetail().m_beg_alliance_id)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("content", DocmData.GetErrorDesc(10144));

            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
            yield break;
        }

        AllianceBrief ab = AllianceModel.GetAllianceBriefRecommended(m_recommend_aid);
        MdNetParam mdnp = AllianceModel.RequestJoin(m_recommend_aid, false);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // Success is judged by whether the player is now in an alliance, not by the error code.
        // When joined, this plugin closes with need_update false, so action_close skips the menu
        // refresh. The Alliance window then reopens, and the map cache is cleared before the map
        // is requested again. Otherwise only the Alliance window is closed.
        if (AllianceModel.HasJoin())
        {
            Hashtable param = new Hashtable();
            param.Add("need_update", false);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), null);
			MapModel.ClearCache();
			MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
        }
    }

    public IEnumerator action_create_btn(Hashtable map)
    {
        // Creating needs a player level of at least the AllianceCreateLevel factor. With a factor
        // of 10, level 10 opens AllianceCreate while level 9 shows error 20105.
        int level = GameData.GetBasicFactor((int)EnumBasicFactor.AllianceCreateLevel);

        if (PlayerModel.GetSelfPlayerDetail().m_level >= level)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_open"), new Hashtable());
        }
        else
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("content", DocmData.GetErrorDesc(20105));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
        }

        yield break;
    }

    public IEnumerator action_more_btn(Hashtable map)
    {

        // Switches to the search page without requesting anything. The state change also lets the
        // next action_open fetch the recommended list again.
        m_page_status = (int)EnumPluginStatus.other_state_1;

        m_search_match = string.Empty;
        m_search_type = (int)EnumAllianceSearchType.all;

        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];;
        }

        // The map is cleared so only re_pos reaches the view. re_pos defaults to true unless the
        // caller passes it.
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_itme_all_btn_tab(Hashtable map)
    {
        // The match text comes only from the map, so switching tabs without one drops any earlier
        // search text.
        m_search_match = string.Empty;

        if (map.ContainsKey("search_match"))
        {
            m_search_match = (string)map["search_match"];
        }

        m_more_select_aid = -1;
        m_search_type = (int)EnumAllianceSearchType.all;

        cur_page = 1;
        MdNetParam mdnp = AllianceModel.RequestSearch(m_search_type, cur_page, m_search_match);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        // On a network error nothing is rendered and the previous list stays on screen, although
        // the search state above has already changed.
        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];;
        }

        if (!has_net_error)
        {
            ClearParam(map);
            m_serach_alliance = AllianceModel.GetAllianceBrieSearchfList(cur_page);

            // The first result is preselected, or -1 for an empty page.
            m_more_select_aid = GetDefaultAlId(m_serach_alliance);

            AddParam(map, "aid", m_more_select_aid);
            AddParam(map, "alliance_list", m_serach_alliance);
            AddParam(map, "re_pos", re_pos);
            AddParam(map, "search_match", m_search_match);
            RenderView(map);
        }
    }

    public IEnumerator action_itme_verifying_btn_tab(Hashtable map)
    {
        m_search_match = string.Empty;

        if (map.ContainsKey("search_match"))
        {
            m_search_match = (string)map["search_match"];
        }

        m_more_select_aid = -1;
        cur_page = 1;
        // Same flow as the all tab, using the verifying search type.
        m_search_type = (int)EnumAllianceSearchType.verifying;

        MdNetParam mdnp = AllianceModel.RequestSearch(m_search_type, cur_page, m_search_match);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];;
        }

        if (!has_net_error)
        {
            ClearParam(map);
            m_serach_alliance = AllianceModel.GetAllianceBrieSearchfList(cur_page);

            // The first result is preselected. With no results the selection stays -1.
            if (m_serach_alliance.Count > 0)
            {
                m_more_select_aid = m_serach_alliance[0].m_id;
            }

            // This tab and the no_verifying tab pass the selection under the key
            // m_more_select_aid, where the all tab uses aid.
            AddParam(map, "m_more_select_aid", m_more_select_aid);
            AddParam(map, "alliance_list", m_serach_alliance);
            AddParam(map, "re_pos", re_pos);
            AddParam(map, "search_match", m_search_match);
            RenderView(map);
        }
    }

    public IEnumerator action_itme_no_verifying_btn_tab(Hashtable map)
    {
        m_search_match = string.Empty;

        if (map.ContainsKey("search_match"))
        {
            m_search_match = (string)map["search_match"];
        }

        m_more_select_aid = -1;
        cur_page = 1;
        // Same flow as the verifying tab, using the no_verifying search type.
        m_search_type = (int)EnumAllianceSearchType.no_verifying;

        MdNetParam mdnp = AllianceModel.RequestSearch(m_search_type, cur_page, m_search_match);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];;
        }

        if (!has_net_error)
        {
            ClearParam(map);
            m_serach_alliance = AllianceModel.GetAllianceBrieSearchfList(cur_page);

            if (m_serach_alliance.Count > 0)
            {
                m_more_select_aid = m_serach_alliance[0].m_id;
            }

            AddParam(map, "m_more_select_aid", m_more_select_aid);
            AddParam(map, "alliance_list", m_serach_alliance);
            AddParam(map, "re_pos", re_pos);
            AddParam(map, "search_match", m_search_match);
            RenderView(map);
        }
    }

    public IEnumerator action_search_btn(Hashtable map)
    {
        string search_param = (string)map["search_input_label"];
        // cur_page returns to 1 before validation, whatever its outcome.
        cur_page = 1;

        // The text is checked by Util.CheckInputName with 3 as its second argument. Any result
        // other than none shows error 10008 and sends no request.
        EnumErrType error_type = Util.CheckInputName(search_param, 3);

        if (error_type != EnumErrType.none)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("content", DocmData.GetErrorDesc(10008));

            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
        }
        else
        {
            // The search keeps the current tab's m_search_type and only replaces the match text.
            // It leaves the current selection unchanged.
            m_search_match = search_param;

            MdNetParam mdnp = AllianceModel.RequestSearch(m_search_type, cur_page, m_search_match);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

            bool re_pos = true;

            if (!has_net_error)
            {
                ClearParam(map);
                m_serach_alliance = AllianceModel.GetAllianceBrieSearchfList(cur_page);

                AddParam(map, "alliance_list", m_serach_alliance);
                // re_pos false is passed to the view here, while the tab handlers default it to
                // true.
                AddParam(map, "re_pos", false);
                RenderView(map);
            }
        }
    }

    public IEnumerator action_alliance_more_select_click(Hashtable map)
    {
		Transform trans = (Transform)map["button"];

        List<string> param = Util.GetParamList(trans.parent.name);

        // Same parent-name parsing as the recommend select click. A failed parse selects 0.
        int.TryParse(param[0], out m_more_select_aid);

        AddParam(map, "aid", m_more_select_aid);
        RenderView(map);

        yield break;
    }

    #endregion

    #region call backs
    public override IEnumerator action_close(Hashtable map)
    {
        // Resetting the state lets the next action_open fetch the recommended list again.
        m_page_status = 0;

        if (!string.IsNullOrEmpty(m_action_callback))
        {
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }

        // need_update defaults to true, so every close refreshes the menu for the alliance button.
        // The successful join paths pass false to skip this.
        bool need_update = true;

        if (map.ContainsKey("need_update"))
        {
            need_update = (bool)map["need_update"];
        }

        if (need_update)
        {
            Hashtable param = new Hashtable();
            param.Add("btn_type", (int)EnumAllianceButtonRootTrans.alliance);
            MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_closed"), param);
        }

        RenderView(map);
        yield break;
    }
	#endregion

    #region tips
    public IEnumerator action_recommend_alliance_page_back_btn(Hashtable map)
    {
        // The Alliance window is closed before this plugin.
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
    #endregion

    #region small tips
    IEnumerator action_add_more_item(Hashtable map)
    {
        // Stops once the last page has been fetched. With 3 total pages, cur_page 3 returns here,
        // while cur_page 2 requests page 3 and appends it.
        if (cur_page > AllianceModel.GetSearchListTotalPage() || cur_page == AllianceModel.GetSearchListTotalPage())
        {
            yield break;
        }

        cur_page++;

        MdNetParam mdnp = AllianceModel.RequestSearch(m_search_type, cur_page, m_search_match);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;

        if (!has_net_error)
        {
            // New results are appended, so the view receives the whole list fetched so far, not
            // only the new page.
            List<AllianceBrief> m_temp_list = AllianceModel.GetAllianceBrieSearchfList(cur_page);

            for (int i = 0; i < m_temp_list.Count; i++)
            {
                m_serach_alliance.Add(m_temp_list[i]);
            }
        }
        else
        {
            yield break;
        }

        // Only the list is passed; re_pos is not sent with appended pages.
        ClearParam(map);
        AddParam(map, "alliance_list", m_serach_alliance);
        RenderView(map);
    }

    IEnumerator action_request_btn(Hashtable map)
    {
        // Mirrors action_join_alliance_btn for the search page selection, with the same -1 and
        // pending-request checks.
        if (m_more_select_aid == -1)
        {
            yield break;
        }

        if (m_more_select_aid == PlayerModel.GetSelfPlayerDetail().m_beg_alliance_id)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("content", DocmData.GetErrorDesc(10144));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
            yield break;
        }

        MdNetParam mdnp = AllianceModel.RequestJoin(m_more_select_aid, false);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp);

        Hashtable param = new Hashtable();

        // Unlike the recommend join, the error code is checked first. Every outcome closes this
        // plugin. Only a successful join that leaves the player in an alliance reopens the
        // Alliance window and reloads the map. The other outcomes close the Alliance window as
        // well.
        if (err_code == 0)
        {
            if (AllianceModel.HasJoin())
            {
                param.Add("need_update", false);
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
				MapModel.ClearCache();
				MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
            }
        }
        else
        {
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
        }

        yield break;
    }

    IEnumerator action__d_alliance_more_item(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        List<string> param = Util.GetParamList(trans.name);
        int aid = 0;
        // The id is parsed the same way as in action__d_alliance_recommend_item.
        if (!int.TryParse(param[0], out aid))
        {
            Debuger.LogError("parse error: id" + param[0]);
        }

        Hashtable hash_table = new Hashtable();
        // The brief is looked up in the fetched search results. If no id matches, an empty
        // AllianceBrief is sent to the details window.
        AllianceBrief brief = new AllianceBrief();
        foreach (AllianceBrief ab in m_serach_alliance)
        {
            if (ab.m_id == aid)
            {
                brief = ab;
                break;
            }
        }

        hash_table.Add("alliance_brief", brief);

        MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);

        yield break;
    }

    public IEnumerator action_itme_search_btn(Hashtable map)
    {
        m_search_match = string.Empty;

        string search_param = (string)map["search_input_label"];
        // The match is stored before validation, though the tab handler reads it back from the map
        // anyway.
        m_search_match = search_param;

        EnumErrType error_type = Util.CheckInputName(search_param, 3);

        if (error_type != EnumErrType.none)
        {
            Hashtable m_table = new Hashtable();
            m_table.Add("content", DocmData.GetErrorDesc(10008));

            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), m_table);
            yield break;
        }

        Hashtable hash_table = new Hashtable();

        hash_table.Add("search_match", m_search_match);

        // The search is rerun through the handler for the current tab, which reads search_match
        // and requests page 1.
        if (m_search_type == (int)EnumAllianceSearchType.all)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_all_btn_tab"), hash_table);
        }
        else if (m_search_type == (int)EnumAllianceSearchType.verifying)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_verifying_btn_tab"), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_no_verifying_btn_tab"), hash_table);
        }

        yield break;
    }

    IEnumerator action_search_clear_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();

        // Clearing reruns the current tab with an empty match.
        m_search_match = string.Empty;

        hash_table.Add("search_match", m_search_match);

        if (m_search_type == (int)EnumAllianceSearchType.all)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_all_btn_tab"), hash_table);
        }
        else if (m_search_type == (int)EnumAllianceSearchType.verifying)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_verifying_btn_tab"), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_no_verifying_btn_tab"), hash_table);
        }
        yield break;
    }

    IEnumerator action_more_alliance_page_back_btn(Hashtable map)
    {
        // Reopening without page_status relies on m_page_status being other_state_1 from
        // action_more_btn, so action_open fetches the recommended list again.
        cur_page = 1;
        Hashtable hash_table = new Hashtable();
        hash_table.Add("back", true);
        MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_open"), hash_table);
        yield break;
    }

    IEnumerator action_help_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();

        // Opens HelpInfo with the alliance tips source type.
        hash_table.Add("src_type", (int)EnumHelpInfoSrcType.allianceTips);

        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
    #endregion

    static int GetDefaultAlId(List<AllianceBrief> ab_list)
    {
        // Returns the first alliance id in the list, or -1 for an empty list. -1 is the
        // no-selection value that the join and request buttons check.
        int select_al_id = -1;
        if (ab_list.Count > 0)
        {
            select_al_id = ab_list[0].m_id;
        }

        return select_al_id;
    }
}
