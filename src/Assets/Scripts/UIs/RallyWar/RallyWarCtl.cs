/*
 * Drives the rally war window for both sides of a rally, where m_status 0 means the attacking side
 * and 1 the defending side. action_open builds either the list page (page_state 0) or the detail
 * page for one main action (page_state 1). Handlers read the detail into m_rally_war and rebuild
 * one drop-down flag per troop slot. Every page switch passes its values into the Hashtable for
 * RenderView. Buttons reach other windows only by broadcasting "Plugin/action" messages through
 * MsgManager. A data-update listener registered in Init triggers an asynchronous detail refresh
 * whose callbacks re-enter the window by broadcast.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handlers that read m_rally_war (go, lock, join, speedup, cancel, hero icon, all troops) assume a
/// detail page was loaded first, through action_open with page_state 1 or
/// action_refresh_war_detail.
/// </summary>
public class RallyWarCtl : WindowBaseCtl
{
    /// <summary>
    /// Side of the rally being shown: the attack tab sets 0 and the defense tab sets 1; detail
    /// requests and slot lists follow this value.
    /// </summary>
    int m_status;
    int page_state;     //0 --- rally war page, 1 --- with detailed information page
    /// <summary>
    /// Set only from the "open_al" parameter; when true, closing or leaving for the world map also
    /// refreshes or closes the Alliance window.
    /// </summary>
    bool m_open_al;
    /// <summary>
    /// True only when the detail page was opened with "open_main"; then the back button closes the
    /// whole window instead of returning to the list.
    /// </summary>
    bool m_open_main = false;

    /// <summary>
    /// Detail of the currently shown rally; replaced after every successful detail request and read
    /// by nearly every detail-page button.
    /// </summary>
    private RallyWarDetail m_rally_war;
    private List<ActionDetail> m_rally_war_list = new List<ActionDetail>();
    private List<RallyHistory> m_rally_history_list = new List<RallyHistory>();

    /// <summary>
    /// One flag per slot of the shown side plus one extra entry, indexed by the number at the front
    /// of each assist item's name; rebuilt all false on every detail load.
    /// </summary>
    private List<bool> m_is_display_troop_drop_down;

    //-------------------------------------------------------------------
    public static void Init()
    {
        // Static registration: whenever the rally war data update message fires,
        // action_refresh_detail_page runs on this window.
        MsgManager.AddListener("data:action_svr_rally_war_info_update",
            MsgHelper.Action("RallyWar", "action_refresh_detail_page"), false);
        
    }
    //-------------------------------------------------------------------
    private IEnumerator action_init(Hashtable hash_param)
    {
        // Delegates to the base window setup; no extra state is prepared here.
        yield return StartCoroutine(base.action_init(hash_param));
    }
    //-------------------------------------------------------------------
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // page_state defaults to the list page when the caller omits it, so a reopen with only
        // "open_al" lands on the list.
        page_state = 0;
        if (hash_param.Contains("page_state"))
            page_state = (int)hash_param["page_state"];

        // Both flags are reset on every open so a value from an earlier opening never leaks into
        // this one.
        m_open_al = false;
        m_open_main = false;
        if (hash_param.ContainsKey("open_al"))
            m_open_al = (bool)hash_param["open_al"];

        if (page_state == 0) //display rally war list page
        {
            if(hash_param.ContainsKey("status"))
                m_status = (int)hash_param["status"];

            bool re_pos = true;
            if (hash_param.ContainsKey("re_pos"))
                re_pos = (bool)hash_param["re_pos"];

            List<ActionDetail> m_rally_war_attck_list = RallyWarModel.GetRallyWarAttack();
            List<ActionDetail> m_rally_war_defend_list = RallyWarModel.GetRallyWarDefend();

            // The defend tab is chosen only when there are no attack rallies and at least one
            // defend rally; for example 0 attacks and 2 defends gives status 1, while 1 attack and
            // 5 defends gives status 0.
            if (m_rally_war_attck_list.Count == 0 && m_rally_war_defend_list.Count > 0)
            {
                m_status = 1;
                m_rally_war_list = m_rally_war_defend_list;
            }
            else
            {
                m_status = 0;
                m_rally_war_list = m_rally_war_attck_list;
            }

            // Both counts are sent regardless of the chosen side so both tabs can show their
            // numbers.
            AddParam(hash_param, "attack_war_num", m_rally_war_attck_list.Count);
            AddParam(hash_param, "defend_war_num", m_rally_war_defend_list.Count);

            AddParam(hash_param, "m_rally_war_list", m_rally_war_list);
            AddParam(hash_param, "status", m_status);
            AddParam(hash_param, "re_pos", re_pos);
        }
        else if (page_state == 1)    //with detailed infromation page
        {
            // "main_action_id" must be present and boxed as a long; a missing key or a boxed int
            // makes this cast throw.
            long main_action = (long)hash_param["main_action_id"];

            if (hash_param.ContainsKey("open_main"))
                m_open_main = (bool)hash_param["open_main"];

            // The side is taken from the model for this action, not from the caller, so the
            // request and slot list below match the player's role in it.
            m_status = RallyWarModel.GetRallyStatus(main_action);
            MdNetParam param = RallyWarModel.RequestRallyDetail(main_action, m_status);
            // The request runs to completion before the detail is read, so GetRallyWarDetail sees
            // the server's answer.
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param);

            if (err_code != 0)
            {
                // On any non-zero error the window closes itself by broadcast and nothing is
                // rendered.
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
                yield break;
            }
            m_rally_war = RallyWarModel.GetRallyWarDetail(main_action);

            //record the troops drop down display status
            m_is_display_troop_drop_down = new List<bool>();
            int slot_cout = 0;
            // The slot list comes from the attacker for side 0 and the defender for side 1;
            // m_param must be an ActionParamMarch or the cast throws.
            if (m_status == 0)
            {
                ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
                slot_cout = param_march.m_attacker.m_slot_list.Count;
            }
            else
            {
                ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
                slot_cout = param_march.m_defender.m_slot_list.Count;
            }
            // One flag more than the slot count; for example 3 slots give 4 false flags.
            slot_cout++;

            for (int i = 0; i < slot_cout; ++i)
            {
                m_is_display_troop_drop_down.Add(false);
            }

            AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
            AddParam(hash_param, "main_action", main_action);
            AddParam(hash_param, "m_rally_war", m_rally_war);
            AddParam(hash_param, "status", m_status);
        }
        else if (page_state == 2)    //history page
        {
        }

        // These two keys are added on every page state, including the empty history branch, before
        // rendering.
        AddParam(hash_param, "open_al", m_open_al);
        AddParam(hash_param, "page_state", page_state);
        RenderView(hash_param);
    }
    //-------------------------------------------------------------------
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        // When opened from the alliance window, that window is told to refresh its main page with
        // re_pos false after this one closes.
        if (m_open_al)
        {
            Hashtable param = new Hashtable();
            param.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_refresh_alliance_main_page"), param);
        }
        RenderView(hash_param);
    }
    //-------------------------------------------------------------------
    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // A detail page opened directly (open_main) has no list to return to, so back closes the
        // window through the current plugin name.
        if (m_open_main)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }
        // Rebuilds the list for whichever side was last shown, re-querying both counts so the tab
        // numbers stay current.
        if (m_status == 0)
        {
            m_rally_war_list = RallyWarModel.GetRallyWarAttack();
            AddParam(hash_param, "attack_war_num", m_rally_war_list.Count);
            AddParam(hash_param, "defend_war_num", RallyWarModel.GetRallyWarDefend().Count);
        }
        else
        {
            m_rally_war_list = RallyWarModel.GetRallyWarDefend();
            AddParam(hash_param, "attack_war_num", RallyWarModel.GetRallyWarAttack().Count);
            AddParam(hash_param, "defend_war_num", m_rally_war_list.Count);
        }

        AddParam(hash_param, "m_rally_war_list", m_rally_war_list);
        AddParam(hash_param, "status", m_status);
        AddParam(hash_param, "re_pos", false);

        // page_state is set back to the list page before rendering so later data updates no longer
        // refresh the detail view.
        page_state = 0;
        RenderView(hash_param);
    }
    //-------------------------------------------------------------------
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_attack_tab_btn(Hashtable hash_param)
    {
        // Switching tabs re-reads the model rather than reusing a cached list; re_pos true is
        // passed with the new list.
        m_status = 0;
        m_rally_war_list = RallyWarModel.GetRallyWarAttack();
        AddParam(hash_param, "attack_war_num", m_rally_war_list.Count);
        AddParam(hash_param, "defend_war_num", RallyWarModel.GetRallyWarDefend().Count);
        AddParam(hash_param, "m_rally_war_list", m_rally_war_list);

        AddParam(hash_param, "re_pos", true);
        RenderView(hash_param);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_defense_tab_btn(Hashtable hash_param)
    {
        m_status = 1;
        m_rally_war_list = RallyWarModel.GetRallyWarDefend();
        AddParam(hash_param, "attack_war_num", RallyWarModel.GetRallyWarAttack().Count);
        AddParam(hash_param, "defend_war_num", m_rally_war_list.Count);
        AddParam(hash_param, "m_rally_war_list", m_rally_war_list);

        AddParam(hash_param, "re_pos", true);
        RenderView(hash_param);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action__d__d_attack_list_item(Hashtable hash_param)
    {
        // The clicked button's name carries parameters; the second one is read as the main action
        // id, and TryParse leaves 0 if it is not a number.
        Transform btn_tran = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(btn_tran.name);
        long main_action_id = 0;
        Int64.TryParse(param[1], out main_action_id);

        Hashtable map = new Hashtable();
        map.Add("main_action_id", main_action_id);
        // Opening the detail goes through a broadcast to action_refresh_war_detail rather than a
        // direct call, so it runs as its own message.
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), map);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_target_desc_btn(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        // The item row is two levels above the button, and its name's first parameter is the index
        // into m_rally_war_list.
        Transform item_tran = btn_tran.parent.parent;

        List<string> param = Util.GetParamList(item_tran.name);
        int idx = 0;
        int.TryParse(param[0], out idx);


        Coord m_target_coord = m_rally_war_list[idx].m_target_crood;

        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action__d__d_defense_list_item(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(btn_tran.name);
        long main_action_id = 0;
        Int64.TryParse(param[1], out main_action_id);

        // Looks up the main action on the defending side (1); the list item may be stale by the
        // time it is clicked.
        ActionDetail action = RallyWarModel.GetRallyMainAction(main_action_id, 1);
        // If the rally no longer exists, the window reopens on the list page with the current side
        // and re_pos false instead of showing a detail.
        if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            Hashtable refresh_param = new Hashtable();
            refresh_param.Add("page_state", 0);
            refresh_param.Add("status", m_status);
            refresh_param.Add("re_pos", false);

            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), refresh_param);
            yield break;
        }
        Hashtable map = new Hashtable();
        // Rallies whose target is one of these two wild types open the ManorOccupy window on the
        // target tile instead of this window's detail page.
        if (((ActionParamMarch)action.m_param).m_target_wild_type == (int)WildType.STRETCH_WILD || ((ActionParamMarch)action.m_param).m_target_wild_type == (int)WildType.END_IN_OCC_ACTION_TIME_WILD)
        {
            // The tile id is computed from the action's target coordinate through
            // CityModel.CoordToId.
            map.Add("tile_id", CityModel.CoordToId(action.m_target_crood));
            map.Add("open_rally", true);
            MsgManager.Broadcast(MsgHelper.Action("ManorOccupy", "action_open"), map);
        }
        else
        {
            map.Add("main_action_id", main_action_id);
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), map);
            RenderView(hash_param);
        }

        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_explain_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", (int)HelpInfoSrcType.TYPE_ALLIANCE_WAR);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_history_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = RallyWarModel.RequestRallyHistory();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp);

        // A failed history request ends the handler without rendering or showing an error.
        if (err_code != (int)ErrorCode.OK)
        {
            yield break;
        }

        // Waits until the end of the frame before reading the history list and rendering.
        yield return new WaitForEndOfFrame();
        m_rally_history_list = RallyWarModel.GetRallyHistoryList();

        AddParam(hash_param, "m_rally_history_list", m_rally_history_list);
        RenderView(hash_param);
    }
    //-------------------------------------------------------------------
    private void SwitchToWorldMap(Coord coord, int server_id)
    {
        // This window is always closed first; the Alliance window is closed too only if this
        // window was opened from it.
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
        if (m_open_al)
        {
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
        }
        // Switches to the world map at the given server id and tile coordinates.
        MdUtil.SwitchToWorldMap(server_id, coord.m_x, coord.m_y, true);
    }
    //-------------------------------------------------------------------
    public IEnumerator action_city_crood_desc(Hashtable hash_param)
    {
        string coord_str = (string)hash_param["city_crood_desc"];

        Coord coord = new Coord();
        int sid = 0;

        // The description string is parsed into a coordinate, and the server id comes back through
        // the ref argument.
        coord = Util.StringToKindomCoords(coord_str, ref sid);

        if (m_open_al)
        {
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
        }

        // The Alliance window is closed here and m_open_al is cleared before SwitchToWorldMap, so
        // that method does not broadcast the same close a second time.
        m_open_al = false;

        SwitchToWorldMap(coord, sid);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_go_btn(Hashtable hash_param)
    {
        // For the attack side the target depends on the march state; the defending side always
        // jumps to the rally's target coordinate.
        if (m_status == 0)
        {
            if (m_rally_war.m_main_action.m_action_status == (int)ActionStatus.TO_TARGET)
            {
                // While m_param is set, the troop popup opens with the whole main action; with no
                // param the map jumps to the source coordinate.
                if (m_rally_war.m_main_action.m_param != null)//troop not reach to target
                {
                    Hashtable map = new Hashtable();
                    map.Add("action", m_rally_war.m_main_action);

                    MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_open"), map);
                }
                else//troop occupied target. target switched to my city
                {
                    SwitchToWorldMap(m_rally_war.m_main_action.m_source_crood, m_rally_war.m_main_action.m_svr_id);
                }
            }//attack target 
            else if (m_rally_war.m_main_action.m_action_status == (int)ActionStatus.TO_HOME)
            {
                // A returning march jumps to its target coordinate.
                SwitchToWorldMap(m_rally_war.m_main_action.m_target_crood, m_rally_war.m_main_action.m_svr_id);
            }
            else if (m_rally_war.m_main_action.m_action_status == (int)ActionStatus.DEFENSE)
            {
                // DEFENSE status is handled like TO_TARGET: the popup when a param exists,
                // otherwise the source coordinate.
                if (m_rally_war.m_main_action.m_param != null)  //action is not finish
                {
                    Hashtable map = new Hashtable();
                    map.Add("action", m_rally_war.m_main_action);

                    MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_open"), map);
                }
                else    //target switched to my city
                {
                    SwitchToWorldMap(m_rally_war.m_main_action.m_source_crood, m_rally_war.m_main_action.m_svr_id);
                }
            }
            else
            {
                // Any other status on the attack side falls back to the rally's source coordinate.
                SwitchToWorldMap(m_rally_war.m_main_action.m_source_crood, m_rally_war.m_main_action.m_svr_id);
            }
        }
        else  //defence
        {
            SwitchToWorldMap(m_rally_war.m_main_action.m_target_crood, m_rally_war.m_main_action.m_svr_id);
        }//defend target

        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_speedup_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        // The button must sit under an ancestor whose name contains "assist_list_item"; the loop
        // climbs parents until it reaches that item.
        while (button.name.Contains("assist_list_item") != true)
        {
            button = button.parent;
        }
        long action_id = -1;

        List<string> param = Util.GetParamList(button.name);
        // The item name's second parameter is the assisting action's id; TryParse writes 0 over
        // the -1 when the text is not a number.
        Int64.TryParse(param[1], out action_id);

        if (action_id == ActionDetail.INVALID_ACTION_ID)
        {
            Debug.LogError("Invalid action id");
            yield break;
        }
        Hashtable map = new Hashtable();
        map.Add("action_id", action_id);
        // The speed-up window receives the assisting action plus the rally's main action id and
        // the side, tagged with the rally war speed-up type.
        map.Add("action_type", (int)SpeedUpActionType.ST_RALLY_WAR);
        map.Add("rally_war_action", m_rally_war.m_main_action.m_action_id);
        map.Add("rally_war_side", m_status);
        
        Hashtable hash = new Hashtable();
        hash.Add("re_pos", false);

        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), map);
        
    }
    //-------------------------------------------------------------------
    public IEnumerator action_lock_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("side", m_status);
        map.Add("main_action",m_rally_war.m_main_action.m_action_id);

        // The lock window gets a callback to action_refresh_war_detail and, in m_hash, the
        // main_action_id and re_pos keys that handler reads.
        map.Add("m_call_back", MsgHelper.Action("RallyWar", "action_refresh_war_detail"));

        Hashtable m_hash = new Hashtable();
        m_hash.Add("main_action_id", m_rally_war.m_main_action.m_action_id);
        m_hash.Add("re_pos", false);
        map.Add("m_hash", m_hash);

        MsgManager.Broadcast(MsgHelper.Action("RallyLock", "action_open"), map);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_join_btn(Hashtable hash_param)
    {
        // Checks run in a fixed order: rally field, then HasPrivateSlot, then consulate, then
        // distance; the first failing check shows its error and stops.
        bool has_rallyfield = BuildingModel.GetMaxLevelByFunction((int)BuildingFunction.ALLIANCE_RALLY_FIELD)>0;
        // 没集结地
        if (!has_rallyfield)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_NEED_ALLIANCE_RALLY_FIELD));
            yield break;
        }

        // 没有集结位置可以加入了
        if (RallyWarModel.HasPrivateSlot(m_rally_war.m_main_action.m_action_id, m_status))
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_OUT_OF_CONGREGATION));
            yield break;
        }

        // 没有必须的联盟大使馆
        if (BuildingModel.GetMaxLevelByFunction((int)BuildingFunction.ALLIANCE_CONSULATE) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_NEED_ALLIANCE_CONSULATE));
            yield break;
        }

        //计算距离
        int max_march_distance = GameData.GetBasicFactor((int)BasicFactorIDType.ALLIANCE_SLOT_RALLY_LIMIT_DISTANCE);
        // The base limit is raised by a buff counted in ten-thousandths; for example a base of 100
        // with a buff of 2500 gives round(100 × 1.25) = 125.
        max_march_distance = Mathf.RoundToInt(max_march_distance * (1 + BuffModel.GetTotalBuff((int)BuffIDType.RALLY_DISTANCE_ADD_RATIO_FACTOR, true) / 10000f));


        // Distance from the player's city to the rally's source, rounded up; with a limit of 125,
        // a distance of 124.2 becomes 125 and passes, while 125.1 becomes 126 and fails.
        int distance = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()),
            m_rally_war.m_main_action.m_source_crood));

        // A rally started on another server is refused as too far away, whatever the distance.
        if (m_rally_war.m_main_action.m_source_sid != UserData.GetServerId() || distance > max_march_distance)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_PLACE_TOO_FAR_AWAY));
            yield break;
        }

        Hashtable map = new Hashtable();
        // 集结出兵可能进入选兵界面 还有可能不选兵 所以传入m_allow_empty_troop = false
        MarchSelectParam m_march_param = new MarchSelectParam(false);
        m_march_param.m_troop_list = new List<TroopSize>();
        m_march_param.m_march_type = (int)ActionType.RALLY;
        m_march_param.m_rally_action_id = m_rally_war.m_main_action.m_action_id;
        m_march_param.m_side = m_status;
        // Attackers march to the rally's source coordinate to gather; defenders march to its
        // target coordinate.
        if (m_status == 0)
        {
            m_march_param.m_target_coord = m_rally_war.m_main_action.m_source_crood;
        }
        else
        {
            m_march_param.m_target_coord = m_rally_war.m_main_action.m_target_crood;

        }

        map.Add("m_march_param", m_march_param);
        map.Add("type", (int)ActionType.RALLY);

        // The reinforce limit and current count come from the defender for side 1 and from the
        // attacker for side 0; "rallywar_status" is added only for the attacking side.
        if (m_status == 1)
        {
            ActionParamMarch m_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;

            map.Add("rally_attack_reinforce_limit", m_march.m_defender.m_reinforce_troop_limit);
            map.Add("rally_attack_reinforce_num", m_march.m_defender.m_reinforce_troop_num);
        }
        else
        {
            map.Add("rallywar_status", true);
            ActionParamMarch m_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;

            map.Add("rally_attack_reinforce_limit", m_march.m_attacker.m_reinforce_troop_limit);
            map.Add("rally_attack_reinforce_num", m_march.m_attacker.m_reinforce_troop_num);
        }

        // After a march is chosen, MarchSelect is given action_refresh_war_detail as callback with
        // m_hash holding the same id and re_pos false.
        map.Add("m_call_back", MsgHelper.Action("RallyWar", "action_refresh_war_detail"));

        Hashtable m_hash = new Hashtable();
        m_hash.Add("main_action_id", m_rally_war.m_main_action.m_action_id);
        m_hash.Add("re_pos", false);
        map.Add("m_hash", m_hash);

        MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), map);
        yield break;
    }

    public IEnumerator action_show_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        while (button.name.Contains("assist_list_item") != true)
        {
            button = button.parent;
        }

        List<string> name_list = Util.GetParamList(button.name);
        // The first name parameter is parsed with int.Parse, so a non-numeric name throws here; it
        // indexes the drop-down flag list.
        int index = int.Parse(name_list[0]);
        // This handler only ever clears a set flag, then re-renders with the updated list.
        if (m_is_display_troop_drop_down[index])
        {
            m_is_display_troop_drop_down[index] = false;
        }

        AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
        RenderView(hash_param);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_hide_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        while(button.name.Contains("assist_list_item") != true)
        {
            button = button.parent;
        }

        List<string> name_list = Util.GetParamList(button.name);
        int index = int.Parse(name_list[0]);
        // This handler only ever sets a cleared flag, then re-renders.
        if (m_is_display_troop_drop_down[index] == false)
        {
            m_is_display_troop_drop_down[index] = true;
        }
        AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
        RenderView(hash_param);

        yield break;
    }


    //--------------------------------------------------------------------
    public IEnumerator action_private_join_btn(Hashtable hash_param)
    {
        // Same flow as action_join_btn, but only the rally field and consulate checks run; the
        // slot and distance checks are skipped.
        bool has_rallyfield = BuildingModel.GetMaxLevelByFunction((int)BuildingFunction.ALLIANCE_RALLY_FIELD) > 0;
        // 没集结地
        if (!has_rallyfield)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_NEED_ALLIANCE_RALLY_FIELD));
            yield break;
        }

        // 没有联盟大使馆
        if (BuildingModel.GetMaxLevelByFunction((int)BuildingFunction.ALLIANCE_CONSULATE) <= 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)DocmErrIdType.ERR_ID_ACTION_RALLY_NEED_ALLIANCE_CONSULATE));
            yield break;
        }

        Hashtable map = new Hashtable();
        // 集结出兵可能进入选兵界面 还有可能不选兵 所以传入m_allow_empty_troop = false
        MarchSelectParam m_march_param = new MarchSelectParam(false);
        m_march_param.m_troop_list = new List<TroopSize>();
        m_march_param.m_march_type = (int)ActionType.RALLY;
        m_march_param.m_rally_action_id = m_rally_war.m_main_action.m_action_id;
        m_march_param.m_side = m_status;
        // Side 0 marches to the rally source with attacker limits and the "rallywar_status" flag;
        // side 1 marches to the target with defender limits.
        if (m_status == 0)
        {
            m_march_param.m_target_coord = m_rally_war.m_main_action.m_source_crood;
            map.Add("rallywar_status", true);
            ActionParamMarch m_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;

            map.Add("rally_attack_reinforce_limit", m_march.m_attacker.m_reinforce_troop_limit);
            map.Add("rally_attack_reinforce_num", m_march.m_attacker.m_reinforce_troop_num);
        }
        else
        {
            ActionParamMarch m_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;

            map.Add("rally_attack_reinforce_limit", m_march.m_defender.m_reinforce_troop_limit);
            map.Add("rally_attack_reinforce_num", m_march.m_defender.m_reinforce_troop_num);
        }

        map.Add("m_march_param", m_march_param);
        map.Add("type", (int)ActionType.RALLY);

        map.Add("m_call_back", MsgHelper.Action("RallyWar", "action_refresh_war_detail"));

        Hashtable m_hash = new Hashtable();
        m_hash.Add("main_action_id", m_rally_war.m_main_action.m_action_id);
        m_hash.Add("re_pos", false);
        map.Add("m_hash", m_hash);

        MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), map);
        yield break;
    }

    //-------------------------------------------------------------------
    public IEnumerator action_refresh_war_detail(Hashtable hash_param)
    {
        long main_action = 0;
        // re_pos defaults to true unless the caller passes it; the lock and join callbacks pass
        // false.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        // Without an explicit id the currently shown rally is refreshed, so a call with neither an
        // id nor a prior detail has nothing to read.
        if (hash_param.ContainsKey("main_action_id"))
            main_action = (long)hash_param["main_action_id"];
        else
            main_action = m_rally_war.m_main_action.m_action_id;

        // Ids of zero or below stop the handler before any request; a failed TryParse in the list
        // item handlers yields 0 and ends here.
        if (main_action <= 0)
            yield break;

        // The request uses the current m_status, not a fresh lookup, so the side shown stays the
        // one the player picked.
        MdNetParam param = RallyWarModel.RequestRallyDetail(main_action, m_status);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));

        int err_code = NetProtocol.GetErrCode(param);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
            yield break;
        }

        m_rally_war = RallyWarModel.GetRallyWarDetail(main_action);

        // The server may answer without error while the rally has already ended; an invalid id in
        // the model then closes the window.
        if (m_rally_war.m_main_action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
            yield break;
        }

        //record the troops drop down display status
        m_is_display_troop_drop_down = new List<bool>();
        int slot_cout = 0;
        if (m_status == 0)
        {
            ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
            slot_cout = param_march.m_attacker.m_slot_list.Count;
        }
        else
        {
            ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
            slot_cout = param_march.m_defender.m_slot_list.Count;
        }
        slot_cout++;

        for (int i = 0; i < slot_cout; ++i)
        {
            m_is_display_troop_drop_down.Add(false);
        }

        AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
        AddParam(hash_param, "m_rally_war", m_rally_war);
        AddParam(hash_param, "re_pos", re_pos);
        AddParam(hash_param, "status", m_status);

        // page_state becomes 1 only after the end-of-frame wait, right before rendering the detail
        // page.
        yield return new WaitForEndOfFrame();
        page_state = 1;
        RenderView(hash_param);
    }
    //-------------------------------------------------------------------
    public IEnumerator action_hero_icon(Hashtable hash_param)
    {
        int uid = 0;
        
        // The attack side shows the rally starter's profile and the defend side shows the target
        // player's; the id is narrowed to int.
        if (m_status == 0)
            uid = (int)m_rally_war.m_main_action.m_source_user_id;
        else
            uid = (int)m_rally_war.m_main_action.m_target_user_id;
            
        Hashtable param = new Hashtable();
        param.Add("player_id", uid);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
        // The side comes from the model for this action rather than m_status.
        int status = RallyWarModel.GetRallyStatus(m_rally_war.m_main_action.m_action_id);
        if (status == 0)
        {
            //first step the action not start
            if (m_rally_war.m_main_action.m_action_status == (int)ActionStatus.PREPARE)
            {
                // to getback
                Hashtable cbk_param = new Hashtable();
                cbk_param.Add("status", 1);
                cbk_param.Add("action_id", m_rally_war.m_main_action.m_action_id);
                cbk_param.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_recall_use_gem_succ_callback"));
                cbk_param.Add("item_id", (int)SpecialActionItem.RECALL_RALLY);

                MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"), cbk_param);
                yield break;
            }
            string title = DocmData.GetLabel(28130);
            string content = DocmData.GetLabel(43083);
            string callback = MsgHelper.Action(m_cur_plugin, "action_action_cancel_callback");
            Hashtable map = new Hashtable();
            // Other cases ask for confirmation with a title and message label, and
            // action_action_cancel_callback runs on confirm; only the message label differs
            // between sides.
            MdUtil.ConsumeRemind(callback, content, map, title);
            yield break;

        }
        else
        {
            string title = DocmData.GetLabel(28130);
            string content = DocmData.GetLabel(17049);
            string callback = MsgHelper.Action(m_cur_plugin, "action_action_cancel_callback");
            Hashtable map = new Hashtable();
            MdUtil.ConsumeRemind(callback, content, map, title);
            yield break;
        }
    }
    //-------------------------------------------------------------------
    public IEnumerator action_action_cancel_callback()
    {
        // Side 0 dismisses the rally with no item and zero price; side 1 sends the consulate
        // dismiss request instead.
        int status = RallyWarModel.GetRallyStatus(m_rally_war.m_main_action.m_action_id);
        if (status == 0)
        {
            MdNetParam param = RallyWarModel.RequestRallyDismiss(m_rally_war.m_main_action.m_action_id, -1, 0);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param);

            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
                yield break;
            }

            // On success the window reopens with only "open_al", so action_open shows the list
            // page with the side picked by its own rule.
            Hashtable map = new Hashtable();
            map.Add("open_al", m_open_al);
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), map);
        }
        else
        {
            MdNetParam param = ConsulateModel.RequestDismiss();
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param);

            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
                yield break;
            }

            Hashtable map = new Hashtable();
            map.Add("open_al", m_open_al);
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), map);
        }
    }
    //-------------------------------------------------------------------
    public IEnumerator action_recall_use_gem_succ_callback(Hashtable hash_param)
    {
        int price = ItemModel.GetItemById(306).m_sale_price;
        MdNetParam param;
        // If the player owns at least one item 306, that item id is sent with price 0; otherwise
        // -1 is sent with the item's sale price.
        if (ItemModel.GetItemOwn(306) > 0)
        {
            param = RallyWarModel.RequestRallyDismiss(m_rally_war.m_main_action.m_action_id, 306, 0);
        }
        else
        {
            param = RallyWarModel.RequestRallyDismiss(m_rally_war.m_main_action.m_action_id, -1, price);
        }

        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        int err_code = NetProtocol.GetErrCode(param);

        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
            yield break;
        }

        Hashtable map = new Hashtable();
        map.Add("open_al", m_open_al);
        // Like the cancel callback, a successful recall reopens this window on its list page and
        // keeps the alliance origin.
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), map);
    }
    //-------------------------------------------------------------------
    public IEnumerator action_all_troop_btn(Hashtable hash_param)
    {
        ActionParamMarch action_param = (ActionParamMarch)m_rally_war.m_main_action.m_param;
        int troop_num = 0;
        List<TroopSize> m_troop_list;
        // The side is looked up from the model, and the total troop list and count come from the
        // matching side of the march param.
        if (RallyWarModel.GetRallyStatus(m_rally_war.m_main_action.m_action_id) == 1)
        {
            m_troop_list = action_param.m_defender.m_troop_list;
            troop_num = action_param.m_defender.m_total_troop_num;
        }
        else
        {
            m_troop_list = action_param.m_attacker.m_troop_list;
            troop_num = action_param.m_attacker.m_total_troop_num;
        }
        Hashtable map = new Hashtable();
        map.Add("troop_brief_list", m_troop_list);
        map.Add("troop_num", troop_num);
        MsgManager.Broadcast(MsgHelper.Action("TotalTroop", "action_open"), map);
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_refresh_detail_page(Hashtable hash_param)
    {
        // Runs for every rally data update, but acts only on the detail page and only once the
        // main action is in one of these three states.
        if (page_state == 1)
        {
            if (m_rally_war.m_main_action.m_action_status == (int)ActionStatus.BACK_WILD_GETTING ||
                m_rally_war.m_main_action.m_action_status == (int)ActionStatus.BACK_BATTLE_GETTING ||
                m_rally_war.m_main_action.m_action_status == (int)ActionStatus.FINISH)
            {
                // The refresh goes through an asynchronous request rather than the coroutine path,
                // and the empty Hashtable makes it reuse the current id.
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_rallywar_detail"), new Hashtable());
            }
        }
        yield break;
    }
    //-------------------------------------------------------------------
    public IEnumerator action_refresh_rallywar_detail(Hashtable hash_param)
    {
        long main_action = 0;

        if (hash_param.ContainsKey("main_action_id"))
            main_action = (long)hash_param["main_action_id"];
        else
            main_action = m_rally_war.m_main_action.m_action_id;

        if (main_action <= 0)
            yield break;

        MdNetParam param = RallyWarModel.RequestRallyDetail(main_action, m_status);
        // The result is handled by callbacks instead of waiting in the coroutine, so this handler
        // returns as soon as the request is sent.
        param.m_suc_callback = action_refresh_rallywar_detail_suc_callback;
        param.m_fail_callback = action_refresh_rallywar_detail_fail_callback;
        NetProtocol.AsyncRequest(param);
    }
    //------------------------------------------------------------------
    public void action_refresh_rallywar_detail_suc_callback(NetParam param)
    {
        // Looks up the model again by the id currently shown, ignoring the NetParam argument.
        RallyWarDetail reWar = RallyWarModel.GetRallyWarDetail(m_rally_war.m_main_action.m_action_id);
        // The new detail replaces the shown one only if it is for the same, still valid action;
        // otherwise nothing changes and nothing is rendered.
        if (reWar.m_main_action.m_action_id == m_rally_war.m_main_action.m_action_id && reWar.m_main_action.m_action_id !=
            ActionDetail.INVALID_ACTION_ID)
        {
            m_rally_war = reWar;
            //record the troops drop down display status
            m_is_display_troop_drop_down = new List<bool>();
            int slot_cout = 0;
            if (m_status == 0)
            {
                ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
                slot_cout = param_march.m_attacker.m_slot_list.Count;
            }
            else
            {
                ActionParamMarch param_march = (ActionParamMarch)m_rally_war.m_main_action.m_param;
                slot_cout = param_march.m_defender.m_slot_list.Count;
            }
            slot_cout++;

            for (int i = 0; i < slot_cout; ++i)
            {
                m_is_display_troop_drop_down.Add(false);
            }

            Hashtable hash = new Hashtable();
            page_state = 1;
            // The actual render happens in action_real_refresh_rallywar_detail through a
            // broadcast, so it runs as a window action.
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_real_refresh_rallywar_detail"), hash);
        }
        
    }
    //-------------------------------------------------------------------
    public IEnumerator action_real_refresh_rallywar_detail(Hashtable hash_param)
    {
        AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
        AddParam(hash_param, "m_rally_war", m_rally_war);
        // The refreshed state is rendered with re_pos false; status is not re-added here.
        AddParam(hash_param, "re_pos", false);

        RenderView(hash_param);
        yield break;
    }
    //-------------------------------------------------------------------
    public void action_refresh_rallywar_detail_fail_callback(NetParam param)
    {
        // A failed background refresh closes the window rather than leaving stale detail on
        // screen.
        MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), null);
    }
    //-------------------------------------------------------------------
    void SetErrorWindow(string content, int status = 0)
    {
        // Opens the shared Error window with the given text; status defaults to 0 and every caller
        // here leaves it at that.
        Hashtable param = new Hashtable();
        param.Add("status", status);
        param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
    }
    //-------------------------------------------------------------------
}
