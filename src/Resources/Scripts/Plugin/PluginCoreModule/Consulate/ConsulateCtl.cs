/*
 * Drives the consulate building screen from broadcast messages. action_open chooses one of three
 * pages (main, reinforce or troop details) and broadcasts the matching page action. That action
 * reads the reinforce list and space from ConsulateModel and renders them. m_cur_page records the
 * page on screen. m_switchback_page records where the details page returns to. m_reinforce_list
 * and m_cur_select_index are shared by the detail, mail, recall and location handlers, so the list
 * must be loaded by a page action before they run. Server action list updates refresh the main
 * page, but only while it is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConsulateCtl : BuildingBaseCtl
{
    /// <summary>
    /// Index into m_reinforce_list, taken from the clicked row's name in action__d_troop_item. It
    /// is only meaningful against the list that was loaded when the row was rendered.
    /// </summary>
    private int m_cur_select_index = 0;
    private ConsulateSpace m_consulate_space;
    private List<ActionDetail> m_reinforce_list = new List<ActionDetail>();

    /// <summary>
    /// -1 before the first open, then 0 for main, 1 for reinforce and 2 for details. The details
    /// page casts it to CONSULATE_PAGE, so 0 and 1 must match the CONSULATE_PAGE and REINFORCE_PAGE
    /// values.
    /// </summary>
    int m_cur_page = -1;
    /// <summary>
    /// Page to reopen when leaving the details page or after a recall. switch_back_page resets it
    /// to INVALID_PAGE.
    /// </summary>
    CONSULATE_PAGE m_switchback_page = CONSULATE_PAGE.INVALID_PAGE;

    public static void Init()
    {
        // Routes the global action list update to this plugin's handler, which only acts while the
        // main page is shown.
        MsgManager.AddListener("data:action_svr_p_action_list_update", MsgHelper.Action("Consulate", "action_svr_p_action_list_update"));
    }

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        // Callers that do not pass a position get the one looked up with
        // BuildingModel.GetPosByType, and this is done before base.action_open sees the map.
        if(!map.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType(4);
            map.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(map));

        if(this.gameObject.activeSelf == false)
        { this.gameObject.SetActive(true); }

        CONSULATE_PAGE page_status = CONSULATE_PAGE.CONSULATE_PAGE;
        if (map.ContainsKey("page_status"))
        {
            // Defaults to the main page when page_status is absent.
            page_status = (CONSULATE_PAGE)(int)map["page_status"];
        }

        int pos;
        if ((map.ContainsKey("building_pos")))
        {
            pos = (int)map["building_pos"];
        }
        else
        {
            pos = m_building_detail.m_pos_id;
        }

        // A negative position means no such building was found, so an error window is shown and
        // the plugin closes before any page is rendered.
        if(pos<0)
        {
            string content = string.Empty;
            SetErrorWindow(DocmData.GetErrorDesc(20217));
            MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_close"), null);
            yield break;
        }

        // Each case renders once with the open map and then broadcasts its page action, which
        // loads the data and renders again.
        switch (page_status)
        {
            case CONSULATE_PAGE.CONSULATE_PAGE:
                {
                    m_cur_page = 0;
                    RenderView(map);
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_consulate_page"), null);
                }
                break;

            case CONSULATE_PAGE.REINFORCE_PAGE:
                {
                    m_cur_page = 1;
                    RenderView(map);
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_reinforce_page"), null);
                }
                break;

            case CONSULATE_PAGE.ENCAMPED_TROOPS_DETAILS_PAGE:
                {
                    m_cur_page = 2;
                    RenderView(map);
                    MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_encamped_troops_details_page"), null);
                }
                break;

            default:
                {
                    Debug.LogError("CONSULATE_PAGE type error!");
                }
                break;
        }
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
        RenderView(map);
    }

    IEnumerator action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_close"), null);
        yield break;
    }

    /// <summary>
    /// Players in an alliance (id above zero) get the member list with a newhand_alliance flag.
    /// Everyone else has this plugin closed and the alliance screen opened.
    /// </summary>
    IEnumerator action_reinforce_btn(Hashtable map)
    {
        PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
        if (detail.m_alliance_id > 0)
        {
            Hashtable table = new Hashtable();
            table.Add("aid", detail.m_alliance_id);
            if(detail.m_newhand_alliance_status == 1)
                table.Add("newhand_alliance", true);
            else table.Add("newhand_alliance", false);
            MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_open"), table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable ());
        }
        yield break;
    }
    IEnumerator action_consulate_detail_back_btn(Hashtable map)
    {
        switch_back_page();
        yield break;
    }

    private IEnumerator action_recall_btn(Hashtable map)
    {
        Hashtable p = new Hashtable();
        p.Add("status", 1);
        p.Add("content", DocmData.GetLabel(22021));
        p.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_recall_btn_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), p);
        yield break;
    }

    IEnumerator action_recall_btn_callback(Hashtable map)
    {
        // Recalls the troop selected on the details page. Any non-zero error code stops here. On
        // success the page saved in m_switchback_page is reopened, so the list is reloaded.
        ActionDetail cur_troop = m_reinforce_list[m_cur_select_index];
        MdNetParam mdnp = ConsulateModel.RequestRecall(cur_troop.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (0 != err_code) yield break;

        Hashtable map2 = new Hashtable();
        map2.Add("page_status", m_switchback_page);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map2);
    }

    private void switch_back_page()
    {
        Hashtable map = new Hashtable();
        map.Add("page_status", m_switchback_page);
        // Only the main page needs building_pos passed back. The reinforce page needs nothing
        // extra, because action_open looks up the position by building type when it is missing.
        switch (m_switchback_page)
        {
            case CONSULATE_PAGE.REINFORCE_PAGE:
                break;

            case CONSULATE_PAGE.CONSULATE_PAGE:
                map.Add("building_pos", m_building_detail.m_pos_id);
                break;

            default:
                break;
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map);
        m_switchback_page = CONSULATE_PAGE.INVALID_PAGE;
    }

    void SetErrorWindow(string content, int status = 0)
    {
        Hashtable p = new Hashtable();
        p.Add("status", status);
        p.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), p);
    }

    IEnumerator action_open_consulate_page(Hashtable map)
    {
        m_cur_page = 0;
        m_reinforce_list = ConsulateModel.GetReinforceList();
        // Opening the main page makes it the return target, so the details page comes back here.
        m_switchback_page = CONSULATE_PAGE.CONSULATE_PAGE;
        m_consulate_space = ConsulateModel.GetConsulateSpace();

        bool re_pos = true;
        // re_pos defaults to true. The refresh path passes false.
        if (map.ContainsKey("re_pos")) re_pos = (bool)map["re_pos"];

        AddParam(map, "re_pos", re_pos);
        AddParam(map, "consulate_space", m_consulate_space);
        AddParam(map, "consulate_reinforce_list", m_reinforce_list);

        RenderView(map);
        yield break;
    }
    IEnumerator action_refresh_consulate_page(Hashtable map)
    {
        Hashtable hash = new Hashtable();
        hash.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_consulate_page"), hash);
        yield break;
    }
    IEnumerator action_reinfore_btn(Hashtable map)
    {
        PlayerDetail user_info = PlayerModel.GetSelfPlayerDetail();
        // Checks membership by alliance name, while action_reinforce_btn checks the alliance id.
        if (string.IsNullOrEmpty(user_info.m_alliance_name) == false)
        {
            Hashtable param = new Hashtable();
            param.Add("status", 2);
            yield return MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_open"), param);
        }
        else
        {
            Hashtable hash = new Hashtable();
            yield return MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
        }
        yield break;
    }

    IEnumerator action_troop_list_item_mail_btn(Hashtable map)
    {
        // The row index is the first parameter in the name of the button's parent. The troop is
        // looked up again from a freshly read reinforce list through ActionModel, not from
        // m_reinforce_list.
        Transform item_tran = (Transform)map["button"];
        item_tran = item_tran.parent;
        List<string> param = Util.GetParamList(item_tran.name);
        int idx = int.Parse(param[0]);

        List<ActionDetail> detail_list = ConsulateModel.GetReinforceList();
        ActionDetail cur_troop = ActionModel.GetActionDetail(detail_list[idx].m_action_id,1);

        string owner_name = string.Empty;

        owner_name = cur_troop.m_source_user_name;
        List<string> player_list = new List<string>();

        player_list.Add(owner_name);

        Hashtable param2 = new Hashtable();
        param2.Add("type", 0);
        param2.Add("address_list", player_list);
        param2.Add("can_addr_edit", false);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), param2);
        yield break;
    }

    IEnumerator action_open_reinforce_page(Hashtable map)
    {
        m_cur_page = 1;
        m_reinforce_list = ConsulateModel.GetReinforceList();
        string city_name = UserData.GetCityName();
        Coord city_coord = UserData.GetBaseBasic().m_coord;
        m_switchback_page = CONSULATE_PAGE.REINFORCE_PAGE;
        m_consulate_space = ConsulateModel.GetConsulateSpace();

        AddParam(map, "consulate_space", m_consulate_space);
        AddParam(map, "city_name", city_name);
        AddParam(map, "city_coord", city_coord);
        AddParam(map, "consulate_reinforce_list", m_reinforce_list);
        RenderView(map);
        yield break;
    }

    IEnumerator action_troop_detail_mail_btn(Hashtable map)
    {
        ActionDetail cur_troop = m_reinforce_list[m_cur_select_index];

        string owner_name = string.Empty;

        owner_name = cur_troop.m_source_user_name;
        List<string> player_list = new List<string>();

        player_list.Add(owner_name);

        Hashtable param2 = new Hashtable();
        param2.Add("type", 0);
        param2.Add("address_list", player_list);
        param2.Add("can_addr_edit", false);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), param2);
        yield break;
    }

    IEnumerator action_open_encamped_troops_details_page(Hashtable map)
    {
        // Remembers the page that was showing. For example, opening details from the reinforce
        // page (1) makes the back button return to REINFORCE_PAGE.
        m_switchback_page = (CONSULATE_PAGE)m_cur_page;
        m_cur_page = 2;
        ActionDetail troop_detail = m_reinforce_list[m_cur_select_index];

        // A troop with an invalid action id is logged and the page is not rendered, although
        // m_cur_page is already 2.
        if (troop_detail.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            Debug.LogError("[Consulate]Action id is invalid!");
            yield break;
        }

        AddParam(map, "troop_detail", troop_detail);
        RenderView(map);
        yield break;
    }

    public IEnumerator action__d_troop_item(Hashtable map)
    {
        Transform item_tran = (Transform)map["button"];
        // The row index comes from the first parameter of the button's own name, and it selects
        // the troop for the details page.
        List<string> param = Util.GetParamList(item_tran.name);
        int idx = int.Parse(param[0]);
        m_cur_select_index = idx;
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_encamped_troops_details_page"), null);
        yield break;
    }

    IEnumerator action_item_sent_location(Hashtable map)
    {
        Transform button_tran = (Transform)map["button"];
        // The index lives two levels above the button, on the row root.
        Transform m_item_root = button_tran.parent.parent;
        List<string> param = Util.GetParamList(m_item_root.name);
        int index = int.Parse(param[0]);
        Coord coord = m_reinforce_list[index].m_source_crood;
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        SwitchToWorldMap(coord);
        yield break;
    }

    IEnumerator action_troop_derail_sent_location(Hashtable map)
    {
        Coord coord = m_reinforce_list[m_cur_select_index].m_source_crood;
        SwitchToWorldMap(coord);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    IEnumerator action_dismiss_btn(Hashtable map)
    {
        string title = DocmData.GetLabel(28130);
        string content = DocmData.GetLabel(17049);
        string callback = MsgHelper.Action(m_cur_plugin, "action_dismiss_btn_callback");
        Hashtable callback_map = new Hashtable();
        // Shows a confirmation through MdUtil.ConsumeRemind, and confirming sends
        // action_dismiss_btn_callback.
        MdUtil.ConsumeRemind(callback, content, callback_map, title);
        yield break;
    }

    IEnumerator action_dismiss_btn_callback(Hashtable map)
    {
        // On failure the plugin closes. On success it reopens with an empty map, so action_open
        // falls back to the main page.
        MdNetParam mdnp = ConsulateModel.RequestDismiss();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable());
    }

    /// <summary>
    /// Merges every stationed troop into one list keyed by m_id. For example, 10 of id 3 and 5 of
    /// id 3 become one entry of 15. The merged entry is removed, updated and reinserted at the same
    /// index so the list keeps first-seen order. Each action's m_param is cast to ActionParamMarch,
    /// so every entry must carry one.
    /// </summary>
    public IEnumerator action_all_troop_btn(Hashtable hash_param)
    {
        List<TroopSize> m_troop_list = new List<TroopSize>();
        int troop_num = 0;
        for (int i = 0; i < m_reinforce_list.Count; ++i)
        {
            ActionParamMarch param = (ActionParamMarch)m_reinforce_list[i].m_param;
            troop_num += param.m_total_num;
            for (int j = 0; j < param.m_troop_list.Count; ++j)
            {
                bool need_add = true;
                for (int m = 0; m < m_troop_list.Count; ++m)
                {
                    TroopSize b = m_troop_list[m];
                    if (b.m_id == param.m_troop_list[j].m_id)
                    {
                        need_add = false;
                        TroopSize temp = m_troop_list[m];
                        m_troop_list.RemoveAt(m);
                        int h = temp.m_num;
                        TroopSize d = param.m_troop_list[j];
                        temp.m_num = h + d.m_num;
                        m_troop_list.Insert(m, temp);
                        break;
                    }

                }
                if (need_add == true)
                    m_troop_list.Add(param.m_troop_list[j]);
            }
        }

        Hashtable map = new Hashtable();
        map.Add("troop_brief_list", m_troop_list);
        map.Add("troop_num", troop_num);
        MsgManager.Broadcast(MsgHelper.Action("TotalTroop", "action_open"), map);
        yield break;
    }

    public IEnumerator action_svr_p_action_list_update(Hashtable hash_param)
    {
        // Only the main page reacts, and it refreshes without re-positioning its view.
        if (m_cur_page == 0)
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_consulate_page"), null);
        yield break;
    }

    private void SwitchToWorldMap(Coord coord)
    {
        // Coordinates are cast to int before switching, which drops any fractional part.
        MdUtil.SwitchToWorldMap((int)coord.m_x, (int)coord.m_y, true);
    }
}
