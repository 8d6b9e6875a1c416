/*
 * Drives the alliance list window, which has an all-alliances search tab and friendly and hostile
 * relation tabs. Opening the window broadcasts the selected tab's button message. That tab handler
 * may refetch from the server, filters the rows, and hands the shared m_alliance_info_list to the
 * view through the map. Search and clear-input re-enter the same tab handlers with a SEARCH_MATCH
 * key. A diplomacy change re-opens the window with re_pos false and keep_search true, so the
 * loaded rows and search text are kept. Only the all tab pages: cur_page tracks the last page
 * appended by action_add_more_item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceListInfoCtl : WindowBaseCtl
{
    public enum ALLIANCE_INFO_TAB
    {
        ALL_TAB,
        HOSTILITY_TAB,
        FRIENDLY_TAB,
    }
    
    /// <summary>
    /// Holds an ALLIANCE_INFO_TAB value as an int; it survives re-opens and is reset to ALL_TAB
    /// only in action_close.
    /// </summary>
    private int m_selected_tab = (int)ALLIANCE_INFO_TAB.ALL_TAB;
    /// <summary>
    /// Current search text; a tab handler keeps it only when the map carries keep_search true, and
    /// a SEARCH_MATCH key in the map always overwrites it.
    /// </summary>
    private string m_search_match = string.Empty;

    /// <summary>
    /// The rows the view renders; a clicked row's index is looked up here, so this list must stay
    /// in the same order as the last list sent to the view.
    /// </summary>
    private List<AllianceBrief> m_alliance_info_list = new List<AllianceBrief>();
    /// <summary>
    /// 1-based page of the all-tab search results loaded so far; it is reset to 1 whenever the list
    /// is rebuilt from scratch.
    /// </summary>
    private int cur_page = 1;
    #region Property


    #endregion
    #region Function
    public static void Init()
    {
        // Routes the global diplomacy-change data event to this window's own
        // ACTION_ALLIANCE_DIPLOMACY_CHANGE handler, so relation changes refresh the open list.
        MsgManager.AddListener(MsgHelper.Action(ActionGroup.DATA, DataAction.ACTION_ALLIANCE_DIPLOMACY_CHANGE), MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_ALLIANCE_DIPLOMACY_CHANGE), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        if (map.Contains(ActionParam.SELECT_TAB))
        {
            m_selected_tab = (int)map[ActionParam.SELECT_TAB];
        }
        // Defaults to true, meaning a fresh list: clear it here and let the tab handler refetch;
        // false keeps the loaded rows and the current page.
        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        if (re_pos)
        {
            m_alliance_info_list.Clear();
            cur_page = 1;
        }
        bool keep_search = false;
        if (map.Contains("keep_search"))
        {
            keep_search = (bool)map["keep_search"];
        }
        

        // The view reads M_SELECTED_TAB to highlight the tab button before the tab handler's data
        // arrives.
        AddParam(map, ActionParam.M_SELECTED_TAB, m_selected_tab);
        RenderView(map);
        // Forwards re_pos and keep_search unchanged, so the tab handler makes the same choice
        // about refetching and about keeping the search text.
        Hashtable hash_table = new Hashtable();
        hash_table.Add(ActionParam.RE_POS, re_pos);
        hash_table.Add("keep_search", keep_search);
        // A tab value outside the three cases broadcasts nothing, leaving the list area as
        // view_open left it.
        switch (m_selected_tab)
        {
            case (int)ALLIANCE_INFO_TAB.ALL_TAB :
                MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_ALL_TAB_BTN), hash_table);
                break;
            case (int)ALLIANCE_INFO_TAB.FRIENDLY_TAB :
                MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_FRIENDLY_TAB_BTN), hash_table);
                break;
            case (int)ALLIANCE_INFO_TAB.HOSTILITY_TAB :
                MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_HOSTILE_TAB_BTN), hash_table);
                break;
        }
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // Resets search, tab and page, so the next open without SELECT_TAB starts on the all tab
        // with no filter; the rows themselves are cleared by the next open with re_pos true.
        m_search_match = string.Empty;
        m_selected_tab = (int)ALLIANCE_INFO_TAB.ALL_TAB;
        cur_page = 1;

        RenderView(map);
        yield break;
    }

    #endregion
    #region  event function
    public IEnumerator action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, ActionEvent.CLOSE), map);
        yield break;
    }

    IEnumerator action_alliance_diplomacy_change(Hashtable map)
    {
        // Re-opening with re_pos false skips the server request. For the friendly and hostile tabs
        // the relation filter still reruns, so an alliance whose relation changed drops out. The
        // all tab just re-renders its rows with fresh relation icons.
        Hashtable hash_table = new Hashtable();

        bool re_pos = false;
        hash_table.Add(ActionParam.RE_POS, re_pos);
        hash_table.Add("keep_search", true);
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, ActionEvent.OPEN), hash_table);
        yield break;
    }

    IEnumerator action_all_tab_btn(Hashtable map)
    {
        bool has_net_error = false;
        m_selected_tab = (int)ALLIANCE_INFO_TAB.ALL_TAB;
       
        // keep_search false (the default) clears the text, but the SEARCH_MATCH check below runs
        // afterwards, so a search or clear-input request still sets it.
        bool keep_search = false;
        if (map.ContainsKey("keep_search"))
        {
            keep_search = (bool)map["keep_search"];
        }
        if (!keep_search)
        {
            m_search_match = string.Empty;
        }

        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            m_search_match = (string)map[ActionParam.SEARCH_MATCH];
        }

        // A refetch always starts again at page 1; with re_pos false the pages already loaded are
        // sent back to the view unchanged.
        if (re_pos)
        {
            m_alliance_info_list.Clear();
            cur_page = 1;
            MdNetParam mdnp = AllianceModel.RequestSearch((int)ALLIANCE_SHOW_TYPE.SEARCH, cur_page, m_search_match);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            has_net_error = NetProtocol.GetErrCode(mdnp) != 0;
            if (!has_net_error)
            {
                m_alliance_info_list = AllianceModel.GetAllianceBrieSearchfList(cur_page);
            }
            else
            {
                // On a request error nothing is rendered, so the view keeps showing its previous
                // rows.
                yield break;
            }
        }

        // ClearParam drops the incoming keys, so only the list, the search text and re_pos reach
        // the view.
        ClearParam(map);
        AddParam(map, ActionParam.ALLIANCE_INFO_LIST, m_alliance_info_list);
        AddParam(map, ActionParam.SEARCH_MATCH, m_search_match);
        AddParam(map, ActionParam.RE_POS, re_pos);
        RenderView(map);  
    }

    IEnumerator action_friendly_tab_btn(Hashtable map)
    {
        bool has_net_error = false;
        m_selected_tab = (int)ALLIANCE_INFO_TAB.FRIENDLY_TAB;
        bool keep_search = false;
        if (map.ContainsKey("keep_search"))
        {
            keep_search = (bool)map["keep_search"];
        }
        if (!keep_search)
        {
            m_search_match = string.Empty;
        }


        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            m_search_match = (string)map[ActionParam.SEARCH_MATCH];
        }
        
        // Friendly and hostile relations come back as one full list filtered by the search text,
        // with no paging.
        if (re_pos)
        {
            MdNetParam mdnp = AllianceModel.RequestGetRelation((int)ALLIANCE_RELATION.ALLIANCE_FRENEDLY);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            has_net_error = NetProtocol.GetErrCode(mdnp) != 0;
            if (!has_net_error)
            {
                m_alliance_info_list.Clear();
                m_alliance_info_list = AllianceModel.GetAllianceBriefFriendlyList(m_search_match);
            }
            else
            {
                yield break;
            }
        }
        
        // Iterates backwards so RemoveAt does not shift entries still to be checked. For example,
        // with 3 rows where row 1 is no longer friendly or allied, i visits 2, 1, 0 and leaves the
        // old rows 0 and 2. This runs even when re_pos is false, which is how a diplomacy change
        // removes stale rows.
        for (int i = m_alliance_info_list.Count - 1; i >= 0; i--)
        {
            int relation = AllianceModel.GetAllianceRelation(m_alliance_info_list[i].m_id);
            if (relation != (int)ALLIANCE_RELATION.ALLIANCE_FRENEDLY && relation != (int)ALLIANCE_RELATION.ALLIANCE_ALLIED)
            {
                m_alliance_info_list.RemoveAt(i);
            }
        }

        ClearParam(map);
        AddParam(map, ActionParam.ALLIANCE_INFO_LIST, m_alliance_info_list);
        AddParam(map, ActionParam.SEARCH_MATCH, m_search_match);
        AddParam(map, ActionParam.RE_POS, re_pos);
        RenderView(map);
        
    }

    IEnumerator action_hostile_tab_btn(Hashtable map)
    {
        bool has_net_error = false;
        m_selected_tab = (int)ALLIANCE_INFO_TAB.HOSTILITY_TAB;
        bool keep_search = false;
        if (map.ContainsKey("keep_search"))
        {
            keep_search = (bool)map["keep_search"];
        }
        if (!keep_search)
        {
            m_search_match = string.Empty;
        }

        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            m_search_match = (string)map[ActionParam.SEARCH_MATCH];
        }
        
        if (re_pos)
        {
            m_alliance_info_list.Clear();
            MdNetParam mdnp = AllianceModel.RequestGetRelation((int)ALLIANCE_RELATION.ALLIANCE_HOSTILE);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            has_net_error = NetProtocol.GetErrCode(mdnp) != 0;
            if (!has_net_error)
            {
                m_alliance_info_list = AllianceModel.GetAllianceBriefHostiliyList(m_search_match);
            }
            else
            {
                yield break;
            }
        }
        // Same backward filter, keeping only rows whose current relation is hostile.
        for (int i = m_alliance_info_list.Count - 1; i >= 0; i--)
        {
            int relation = AllianceModel.GetAllianceRelation(m_alliance_info_list[i].m_id);
            if (relation != (int)ALLIANCE_RELATION.ALLIANCE_HOSTILE)
            {
                m_alliance_info_list.RemoveAt(i);
            }
        }
        ClearParam(map);
        AddParam(map, ActionParam.ALLIANCE_INFO_LIST, m_alliance_info_list);
        AddParam(map, ActionParam.SEARCH_MATCH, m_search_match);
        AddParam(map, ActionParam.RE_POS, re_pos);
        RenderView(map);
        
    }

    IEnumerator action_search_btn(Hashtable map)
    {
        m_search_match = string.Empty;
        // The key matches the one the view fills from the input field when the on-screen keyboard
        // is done.
        string search_param = (string)map["member_serach_lb"];
        m_search_match = search_param;

        // Rejected input opens the error window and stops before any tab handler runs, though
        // m_search_match already holds the rejected text.
        EnumErrType error_type = Util.CheckInputName(search_param, 3);
        if (error_type != EnumErrType.none)
        {
            Hashtable m_table = new Hashtable();
            m_table.Add(ActionParam.CONTENT, DocmData.GetErrorDesc(10008));
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ERROR, ActionEvent.OPEN), m_table);
            yield break;
        }
        
        ClearParam(map);
        Hashtable hash_table = new Hashtable();
        // Only SEARCH_MATCH is sent, so the tab handler takes re_pos as true and refetches with
        // the new text.
        hash_table.Add(ActionParam.SEARCH_MATCH, m_search_match);
        if (m_selected_tab == (int)ALLIANCE_INFO_TAB.ALL_TAB)
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_ALL_TAB_BTN), hash_table);
        }
        else if (m_selected_tab == (int)ALLIANCE_INFO_TAB.FRIENDLY_TAB) 
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_FRIENDLY_TAB_BTN), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_HOSTILE_TAB_BTN), hash_table);
        }
    }

    IEnumerator action_input_clear_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        // Sends an empty SEARCH_MATCH, making the current tab refetch without a filter.
        m_search_match = string.Empty;
        hash_table.Add(ActionParam.SEARCH_MATCH, m_search_match);
        if (m_selected_tab == (int)ALLIANCE_INFO_TAB.ALL_TAB)
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_ALL_TAB_BTN), hash_table);
        }
        else if (m_selected_tab == (int)ALLIANCE_INFO_TAB.FRIENDLY_TAB) 
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_FRIENDLY_TAB_BTN), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_HOSTILE_TAB_BTN), hash_table);
        }
        
        RenderView(map);
        yield break;
    }


    IEnumerator action__d_alliacne_info_item(Hashtable map)
    {
        Transform tran = (Transform)map[ActionParam.BUTTON];
        // The button's name carries its row index, written by the view's row setup through
        // Util.AddParam.
        List<string> param_list = Util.GetParamList(tran.name);
        
        // int.Parse throws if the first name parameter is not a number, and the index must lie
        // within m_alliance_info_list.
        int idx = int.Parse(param_list[0]);
        Hashtable hash_table = new Hashtable();
        AllianceBrief ab = m_alliance_info_list[idx];
        hash_table.Add(ActionParam.ALLIANCE_BRIEF, ab);
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_DETAILS, ActionEvent.OPEN), hash_table);
        yield break;
    }

    IEnumerator action_add_more_item(Hashtable map)
    {
        // Only the all tab pages; on the other tabs the method returns without rendering.
        cur_page++;
        if (m_selected_tab == (int)ALLIANCE_INFO_TAB.ALL_TAB)
        {
            // Stops once past the last page reported by the latest search. For example, with 3
            // total pages, the third drag after a fresh search asks for page 4 and returns.
            if (cur_page > AllianceModel.GetSearchListTotalPage())
                yield break;

            MdNetParam mdnp = AllianceModel.RequestSearch((int)ALLIANCE_SHOW_TYPE.SEARCH, cur_page, m_search_match);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            bool has_net_error = NetProtocol.GetErrCode(mdnp) != 0;
            if (!has_net_error)
            {
                // New rows are appended, so existing row indices and item names stay valid.
                List<AllianceBrief> m_temp_list = AllianceModel.GetAllianceBrieSearchfList(cur_page);
                for (int i = 0; i < m_temp_list.Count; i++)
                {
                    m_alliance_info_list.Add(m_temp_list[i]);
                }
            }
            else
            {
                yield break;
            }
        }
        else
        {
            yield break;
        }
        
        // No re_pos key is added; the view's add-more handler reads only the list.
        ClearParam(map);
        AddParam(map, ActionParam.ALLIANCE_INFO_LIST, m_alliance_info_list);
        RenderView(map);
    }

    #endregion
}
