/*
 * Drives a report window through coroutine actions. action_open copies the caller's parameters
 * into fields: a position in a cached list of report briefs, a status flag, and a report id, type
 * and full ReportDetail. Later handlers read only those fields. With status 0 the window pages
 * through the cached list by m_idx: the paging buttons fetch data as needed, and SwitchPage then
 * broadcasts one of this window's page actions, which loads the detail list for m_idx and renders
 * it. With status 1 the window shows the single ReportDetail it was opened with, and the page
 * handlers keep that detail instead of loading one by index. The button handlers build Hashtables
 * and broadcast them to other windows, to compose mail, show battle details or bonuses, share to
 * the alliance, or jump to a world map position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SwitchPage reaches this class's own action_* coroutines by name through
/// MsgHelper.Action("Report", ...), so renaming one of those methods breaks paging unless the
/// matching string changes too.
/// </summary>
public class ReportCtl : WindowBaseCtl
{
    /// <summary>
    /// Position in m_cache_report_list of the report being shown. The same index is also passed to
    /// ReportModel.GetDetailReportList by every page and load-more handler.
    /// </summary>
    private int m_idx = 0;
    private int m_next_stage_idx = 0;
    /// <summary>
    /// Overwritten from m_report_detail when status is 1; otherwise it keeps whatever the last open
    /// supplied.
    /// </summary>
    private long m_report_id = 0;
    /// <summary>
    /// 0 means browsing the cached list by index; 1 means a single ReportDetail was handed in at
    /// open. Page handlers, the back and delete buttons, and the dragon-attack load-more button all
    /// branch on it.
    /// </summary>
    private int status = 0;
    /// <summary>
    /// Null until a page handler assigns it. The load-more, target-position, defender-position and
    /// dragon-share handlers index into it, so they depend on a page handler having run first.
    /// </summary>
    private DetailReportList m_detail_report_list;
    private int cur_page = 0;
    /// <summary>
    /// Starts as a fresh instance so its fields can be read before any page handler or open
    /// parameter replaces it.
    /// </summary>
    private ReportDetail m_report_detail = new ReportDetail();
    /// <summary>
    /// After open this holds the caller's list object itself, not a copy. The RemoveAt/Insert
    /// write-backs in the paging handlers therefore change the list the caller holds as well.
    /// </summary>
    private List<ReportBrief> m_cache_report_list = new List<ReportBrief>();
    /// <summary>
    /// Stays -1 until an open supplies report_type, or until status 1 copies it from
    /// m_report_detail.
    /// </summary>
    private int m_report_type = -1;
    /// <summary>
    /// Runs the base open first, makes sure the object is active, then reads each optional key. A
    /// missing key leaves the field as the previous open left it, except status, which is reset to
    /// 0. Example: reopening without "idx" keeps the old m_idx. The incoming table is then emptied
    /// and refilled with only status, report_type, report_id and the chat flag before RenderView,
    /// so idx, the cached list and the detail never reach the view from here.
    /// </summary>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        if (hash_param.ContainsKey("idx")) { 
            m_idx = (int)hash_param["idx"];
        }
        if (hash_param.ContainsKey("cache_report_list"))
        {
            m_cache_report_list = (List<ReportBrief>)hash_param["cache_report_list"];
        }
        // Reset before the lookup so a window reopened without "status" falls back to list
        // browsing instead of keeping a previous 1.
        status = 0;
        if (hash_param.ContainsKey("status"))
        {
            status = (int)hash_param["status"];
        }
        if (hash_param.ContainsKey("report_id"))
        {
            m_report_id = (long)hash_param["report_id"];
        }
        
        if (hash_param.ContainsKey("report_type"))
        {
            m_report_type = (int)hash_param["report_type"];
        }
        if (hash_param.ContainsKey("report_detail")) {
            m_report_detail = (ReportDetail)hash_param["report_detail"];
        }
        // In single-report mode the detail is authoritative: its type and id replace any
        // report_type or report_id passed in the same table.
        if (status == 1)
        {
            m_report_type = m_report_detail.m_type;
            m_report_id = m_report_detail.m_id;
        }

        // Read before ClearParam runs so the chat flag survives whatever that call removes from
        // the table.
        bool b_chat = hash_param.ContainsKey("chat") ? true : false;
        ClearParam(hash_param);
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "report_type", m_report_type);
        AddParam(hash_param, "report_id", m_report_id);
        if (b_chat)
        {
            AddParam(hash_param, "chat", b_chat);
        }
        RenderView(hash_param);
    }

    /// <summary>
    /// Only renders with the given map; no field is reset, so the next action_open starts from the
    /// values left here.
    /// </summary>
    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Closes this window. In list mode it also reopens the Mail report tab with status 1 and
    /// re_pos false. A single-report window just closes.
    /// </summary>
    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Report","action_close"), hash_param);
        Hashtable hash_table = new Hashtable();
        if(status == 0)
        {
            hash_table.Add("status",1);
            hash_table.Add("re_pos",false);
            MsgManager.Broadcast(MsgHelper.Action("Mail","action_report_tab_btn"),hash_table);
        }
        yield break;
    }

    /// <summary>
    /// Opens the mail composer with a fixed, non-editable recipient chosen from the current report.
    /// For category 1 the target user is used when its id is positive; otherwise the king name of
    /// the player's own server tile is used, while uid still carries the non-positive target id.
    /// For any other category the source user's name and id are used. The send type is always 0.
    /// </summary>
    public IEnumerator action_mail_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        int m_send_type = 0;
        List<string> address = new List<string>();
        if (m_report_detail.m_category == 1)
        {
            if (m_report_detail.m_target_user_id > 0)
            {
                address.Add(m_report_detail.m_target_user_name); 
            }                
            else {
                address.Add(ServerModel.GetTileBySvrId(UserData.GetServerId()).m_king);
            }
            hash_table.Add("uid", m_report_detail.m_target_user_id); 
        }
        else
        {
            address.Add(m_report_detail.m_source_user_name);
            hash_table.Add("uid", m_report_detail.m_source_user_id); 
        }
        hash_table.Add("type", m_send_type);
        hash_table.Add("address_list", address);
        hash_table.Add("can_addr_edit", false);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Chooses recipients from the report's ReportParamDragonDispose parameter and opens the
    /// composer with a non-editable list. Type 8, and type 7 with result 14 or 16: when m_is_self
    /// is set, every name in m_dragon_hash; otherwise the captor alone. Type 7 with result 15: the
    /// dragon names when m_is_self is set or the current user is the rescuer, else the rescuer
    /// alone. Any other type or result leaves the list empty, and the composer still opens.
    /// </summary>
    public IEnumerator action_hero_mail_btn(Hashtable hash_param)
    {
        int m_send_type = 0;
        List<string> address = new List<string>();
        ReportParamDragonDispose report_param_hero_dispose = (ReportParamDragonDispose)m_report_detail.m_param;
        if (m_report_detail.m_type == 8)
        {           
            if (report_param_hero_dispose.m_is_self)
            {
                
                // One address per entry in m_dragon_hash, so a report with three captured dragons
                // yields three recipients.
                foreach (int dragon_id in report_param_hero_dispose.m_dragon_hash.Keys)
                {
                    ReportParamCaptorDragon hero = report_param_hero_dispose.m_dragon_hash[dragon_id];
                    address.Add(hero.m_name);
                }
            }
            else
            {
                
                address.Add(report_param_hero_dispose.m_captor.m_name);
            }
        }
        else if (m_report_detail.m_type == 7)
        {
            switch (m_report_detail.m_result)
            {
                case 14:
                case 16:
                    if (report_param_hero_dispose.m_is_self)
                    {
                        
                        foreach (int dragon_id in report_param_hero_dispose.m_dragon_hash.Keys)
                        {
                            ReportParamCaptorDragon hero = report_param_hero_dispose.m_dragon_hash[dragon_id];
                            address.Add(hero.m_name);
                        }
                    }
                    else
                    {
                        
                        address.Add(report_param_hero_dispose.m_captor.m_name);
                    }
                    
                    break;
                case 15:
                    if (report_param_hero_dispose.m_is_self)
                    {
                        
                        foreach (int dragon_id in report_param_hero_dispose.m_dragon_hash.Keys)
                        {
                            ReportParamCaptorDragon hero = report_param_hero_dispose.m_dragon_hash[dragon_id];
                            address.Add(hero.m_name);
                        }
                        
                    }
                    else if (report_param_hero_dispose.m_rescue.m_uid == UserData.GetUserId())
                    {
                        
                        foreach (int dragon_id in report_param_hero_dispose.m_dragon_hash.Keys)
                        {
                            ReportParamCaptorDragon hero = report_param_hero_dispose.m_dragon_hash[dragon_id];
                            address.Add(hero.m_name);
                        }
                        
                    }
                    else
                    {
                        
                        address.Add(report_param_hero_dispose.m_rescue.m_name);
                    }
                    break;
                    
            }
        }

        Hashtable hash_table = new Hashtable();
        hash_table.Add("type", m_send_type);
        hash_table.Add("address_list", address);
        hash_table.Add("can_addr_edit", false);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Deletes the shown report on the server as a single MailParam with op type 0, waits for the
    /// reply, then navigates away. On a nonzero error code it only closes this window and stops. On
    /// success, list mode returns to the Mail report tab with re_pos and need_update set, while
    /// single-report mode opens AllianceReports with re_pos and refresh both false.
    /// </summary>
    public IEnumerator action_delete_btn(Hashtable hash_param)
    {
        List<long> m_id_list = new List<long>();
        m_id_list.Add(m_report_detail.m_id);
        // The list always holds exactly one id here, so this branch always runs.
        if (m_id_list.Count > 0)
        {
            List<MailParam> mp_list = new List<MailParam>();
            MailParam mp = new MailParam();
            mp.m_mail_id = m_report_detail.m_id;
            mp.m_op_type = 0;
            mp_list.Add(mp);
            MdNetParam param = ReportModel.RequestDeleteReportList(mp_list);
            // Yielding on StartCoroutine suspends this handler until the request coroutine
            // finishes, so the error code read next reflects the server's reply.
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_close"), null);
                yield break;
            }
            Hashtable map = new Hashtable();
            map.Add("report_type", m_report_type);
            map.Add("re_pos", true);
            map.Add("delete_need_update", true);
        } 
        if(status == 0)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("re_pos", true);
            hash_table.Add("need_update", true);
            MsgManager.Broadcast(MsgHelper.Action("Report", "action_close"), hash_param);
            MsgManager.Broadcast(MsgHelper.Action("Mail","action_report_tab_btn"),hash_table);
        }
        else
        {
            Hashtable all_table = new Hashtable();
            all_table.Add("re_pos", false);
            all_table.Add("refresh", false);
            MsgManager.Broadcast(MsgHelper.Action("Report", "action_close"), hash_param);
            MsgManager.Broadcast(MsgHelper.Action("AllianceReports", "action_open"),all_table);
        }
    }

    /// <summary>
    /// Hands the current ReportDetail to the ReportDetail window; this window stays open.
    /// </summary>
    public IEnumerator action_battle_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("report_detail", m_report_detail);
        MsgManager.Broadcast(MsgHelper.Action("ReportDetail","action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Moves to the previous cached report, clamping at 0, so pressing it on the first entry
    /// reloads that same entry. Steps run in a fixed order: first refresh the second-level list for
    /// types 4, 10, 12, 9 and 2 when the model says it needs an update; then fetch the report
    /// content once per brief; then switch page. A failed list request closes Mail; a failed
    /// content request closes the window named by m_cur_plugin.
    /// </summary>
    public IEnumerator action_last_page_btn(Hashtable hash_param)
    {
        m_idx--;
        if (m_idx < 0)
        {
            m_idx = 0;
        }
        if(m_cache_report_list[m_idx].m_type == 4 || m_cache_report_list[m_idx].m_type == 10 || m_cache_report_list[m_idx].m_type == 12 || m_cache_report_list[m_idx].m_type == 9 || m_cache_report_list[m_idx].m_type == 2)
        {
            bool is_request_report = ReportModel.DetailReportListIsNeedUpdate(m_cache_report_list[m_idx]);
            if(is_request_report)
            {
                // Always requests page 1 of the second-level list for this brief's type; deeper
                // pages come only from the load-more handlers.
                MdNetParam param =  ReportModel.RequestSecondReportList(m_cache_report_list[m_idx].m_type,1);
                yield return StartCoroutine(NetProtocol.SyncRequest(param));
                int err_code = NetProtocol.GetErrCode(param, true);
                if (err_code != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                    yield break;
                }
            }
        }
        if(!m_cache_report_list[m_idx].m_init)
        {
            MdNetParam param =  ReportModel.RequestReportContent(m_cache_report_list[m_idx].m_id); 
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }
            // The brief is marked loaded so later visits skip the content request. It is written
            // back by RemoveAt and Insert at the same index, which keeps the order unchanged and
            // is needed if ReportBrief is a value type, because temp_rb would then be a copy.
            ReportBrief temp_rb = m_cache_report_list[m_idx];
            temp_rb.m_init = true;
            m_cache_report_list.RemoveAt(m_idx);
            m_cache_report_list.Insert(m_idx,temp_rb);
        }
        // Defers the page switch until the end of the current frame.
        yield return new WaitForEndOfFrame();
        SwitchPage(m_cache_report_list[m_idx].m_type);
    }

    /// <summary>
    /// Mirror of action_last_page_btn moving forward, clamped at Count - 1, so on the last entry it
    /// reloads that entry. Keep both handlers' type list, request order and error handling in step.
    /// </summary>
    public IEnumerator action_next_page_btn(Hashtable hash_param)
    {
        m_idx++;
        if(m_idx >= m_cache_report_list.Count)
        {
            m_idx = m_cache_report_list.Count - 1;
        }
        if(m_cache_report_list[m_idx].m_type == 4 || m_cache_report_list[m_idx].m_type == 10 || m_cache_report_list[m_idx].m_type == 12 || m_cache_report_list[m_idx].m_type == 9 || m_cache_report_list[m_idx].m_type == 2)
        {
            bool is_request_report = ReportModel.DetailReportListIsNeedUpdate(m_cache_report_list[m_idx]);
            if(is_request_report)
            {
                MdNetParam param =  ReportModel.RequestSecondReportList(m_cache_report_list[m_idx].m_type,1);
                yield return StartCoroutine(NetProtocol.SyncRequest(param));
                int err_code = NetProtocol.GetErrCode(param, true);
                if (err_code != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                    yield break;
                }
            }
        }
        if(!m_cache_report_list[m_idx].m_init)
        {
            MdNetParam param =  ReportModel.RequestReportContent(m_cache_report_list[m_idx].m_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }
            ReportBrief temp_rb = m_cache_report_list[m_idx];
            temp_rb.m_init = true;
            m_cache_report_list.RemoveAt(m_idx);
            m_cache_report_list.Insert(m_idx,temp_rb);
        }
        yield return new WaitForEndOfFrame();
        SwitchPage(m_cache_report_list[m_idx].m_type);
    }

    /// <summary>
    /// Maps a report type to the page action that renders it. Types 4 and 10 share the resource
    /// page, and the long case list all goes to the generic report page. A type that matches no
    /// case, such as a negative value, broadcasts nothing, so the window stays on its current page.
    /// </summary>
    private void SwitchPage(int report_type)
    {
        switch (report_type)
        {
            case 4:
            case 10:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_resource_page"), new Hashtable());
                break;
            case 12:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_visit_page"), new Hashtable());
                break;
            case 13:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_collect_tax_page"), new Hashtable());
                break;
            case 14:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_tollage_page"), new Hashtable());
                break;
            case 2:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_transport_page"), new Hashtable());
                break;
            case 0:
            case 1:
            case 3:
            case 5:
            case 6:
            case 7:
            case 8:
            case 11:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_report_page"), new Hashtable());
                break;
            case 9:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_dragon_attack_page"), new Hashtable());
                break;
        }
    }
    /// <summary>
    /// This handler and the three after it differ only in the Hashtable key they read. Each parses
    /// a kingdom coordinate string, which fills server_id through the ref argument, and jumps to
    /// that spot.
    /// </summary>
    public IEnumerator action_report_invaild_pos(Hashtable hash_param)
    {
        string coord_str = (string)hash_param["report_invaild_pos"];
        int server_id = 0;
        Coord coord = new Coord();
        coord = Util.StringToKindomCoords(coord_str, ref server_id);
        SwitchToWorldMap(coord, server_id);
        yield break;
    }
    public IEnumerator action_common_pos(Hashtable hash_param)
    {
        string coord_str = (string)hash_param["common_pos"];
        int server_id = 0;
        Coord coord = new Coord();
        coord = Util.StringToKindomCoords(coord_str, ref server_id);
        SwitchToWorldMap(coord,server_id);
        yield break;
    }

    public IEnumerator action_coord_desc(Hashtable hash_param)
    {
        string coord_str = (string)hash_param["coord_desc"];
        int server_id = 0;
        Coord coord = new Coord();
        coord = Util.StringToKindomCoords(coord_str, ref server_id);
        SwitchToWorldMap(coord, server_id);
        yield break;
    }

    public IEnumerator action_num_desc(Hashtable hash_param)
    {
        string coord_str = (string)hash_param["num_desc"];
        int server_id = 0;
        Coord coord = new Coord();
        coord = Util.StringToKindomCoords(coord_str, ref server_id);
        SwitchToWorldMap(coord, server_id);
        yield break;
    }
    /// <summary>
    /// Jumps to the king position stored in the tax report parameter. The position is decoded with
    /// Util.IntToCoord and the server comes from rpt.m_sid, not from the player's own server.
    /// </summary>
    public IEnumerator action_king_pos_desc(Hashtable hash_param)
    {
        ReportParamTax rpt = (ReportParamTax)m_report_detail.m_param;
        string king_data = string.Empty;
        DocmBaseData.World world_data = new DocmBaseData.World();
        if (DocmData.TryGetWorldById(UserData.GetServerId(), ref world_data))
        {
            king_data = world_data.svr_name;
        }
        Coord pos = Util.IntToCoord(rpt.m_king_pos);
        SwitchToWorldMap(pos, rpt.m_sid);
        yield break;
    }
    /// <summary>
    /// Finds the report id in the name of the button's grandparent, taken from the second entry
    /// Util.GetParamList returns. It then searches the loaded detail list linearly for that id. If
    /// TryParse fails, the id stays 0; if no entry matches, no jump happens.
    /// </summary>
    public IEnumerator action_target_pos(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        var param = Util.GetParamList(btn_tran.parent.parent.name);
        long report_id = 0;
        long.TryParse(param[1], out report_id);
        for(int i = 0; i < m_detail_report_list.m_report_detail_list.Count; i ++)
        {
            if(m_detail_report_list.m_report_detail_list[i].m_id == report_id)
            {
                SwitchToWorldMap(m_detail_report_list.m_report_detail_list[i].m_target_coord, m_detail_report_list.m_report_detail_list[i].m_target_server_id);
                break;
            }
        }
        yield break;
    }
    /// <summary>
    /// Every window, this one included, is closed before the world map switch.
    /// </summary>
    private void SwitchToWorldMap(Coord coord, int server_id)
    {
        MdUtil.CloseAllWindow();
        MdUtil.SwitchToWorldMap(server_id, coord.m_x, coord.m_y, true, false);
    }

    /// <summary>
    /// Loads the detail list for m_idx and counts reports that are new since the last visit. If the
    /// list was never updated (time 0), the model's unread count is used directly. Otherwise
    /// entries newer than the stored time are counted. Once the count reaches 20 it is replaced by
    /// m_unread_num, and each later increment is reset to it again. Example: 25 newer entries and
    /// unread 40 give 20, then 40, then 41 reset to 40, so the result is 40.
    /// </summary>
    public IEnumerator action_resource_page(Hashtable hash_param)
    {
        m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
        int new_report = 0;
        if (m_detail_report_list.m_last_updata_time == 0)
        {
            new_report = m_detail_report_list.m_unread_num;
        }
        else {
            for (int i = 0, imax = m_detail_report_list.m_report_detail_list.Count; i < imax; i++)
            {
                if (m_detail_report_list.m_report_detail_list[i].m_time > m_detail_report_list.m_last_updata_time)
                {
                    new_report++;
                }
                if (new_report >= 20)
                {
                    new_report = m_detail_report_list.m_unread_num;
                }
            }
        }

        // Stamped only after the count above is taken, so the next visit counts from this moment.
        ReportModel.SetOccupyReportLastUpdateTime(TimerManager.GameTime());
        // Only the first entry is marked read, and the guard skips the call on an empty list.
        if (m_detail_report_list.m_report_detail_list.Count > 0)
        {
            List<long> list = new List<long>();
            list.Add(m_detail_report_list.m_report_detail_list[0].m_id);
            ReportModel.MainReportListRead(list, true);
        }
        AddParam(hash_param, "m_detail_report_list", m_detail_report_list);
        AddParam(hash_param, "idx", m_idx);
        AddParam(hash_param, "cache_report_list", m_cache_report_list);
        AddParam(hash_param, "new_report", new_report);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same loading and first-entry read marking as the resource page, but computes no new-report
    /// count and stamps no update time.
    /// </summary>
    public IEnumerator action_visit_page(Hashtable hash_param)
    {
        m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
        if (m_detail_report_list.m_report_detail_list.Count > 0)
        {
            List<long> list = new List<long>();
            list.Add(m_detail_report_list.m_report_detail_list[0].m_id);
            ReportModel.MainReportListRead(list, true);
        }
        AddParam(hash_param, "m_detail_report_list", m_detail_report_list);
        AddParam(hash_param, "idx", m_idx);
        AddParam(hash_param, "cache_report_list", m_cache_report_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same counting rules as action_resource_page, including the 20 threshold, but stamps the
    /// transport update time instead.
    /// </summary>
    public IEnumerator action_transport_page(Hashtable hash_param)
    {
        m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
        int new_report = 0;
        if (m_detail_report_list.m_last_updata_time == 0)
        {
            new_report = m_detail_report_list.m_unread_num;
        }
        else
        {
            for (int i = 0, imax = m_detail_report_list.m_report_detail_list.Count; i < imax; i++)
            {
                if (m_detail_report_list.m_report_detail_list[i].m_time > m_detail_report_list.m_last_updata_time)
                {
                    new_report++;
                }
                if (new_report >= 20)
                {
                    new_report = m_detail_report_list.m_unread_num;
                }
            }
        }
        ReportModel.SetTransportReportLastUpdateTime(TimerManager.GameTime());
        if (m_detail_report_list.m_report_detail_list.Count > 0)
        {
            List<long> list = new List<long>();
            list.Add(m_detail_report_list.m_report_detail_list[0].m_id);
            ReportModel.MainReportListRead(list, true);
        }
        AddParam(hash_param, "m_detail_report_list", m_detail_report_list);
        AddParam(hash_param, "idx", m_idx);
        AddParam(hash_param, "cache_report_list", m_cache_report_list);
        AddParam(hash_param, "new_report", new_report);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// List mode works like the resource page, stamping the dragon-fight update time. Single-report
    /// mode builds a list from m_report_detail with GetSpecialDetailReportList, reports zero new
    /// entries and sends status in place of idx and the cached list.
    /// </summary>
    public IEnumerator action_dragon_attack_page(Hashtable hash_param)
    {

        if (status == 0)
        {
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            int new_report = 0;
            if (m_detail_report_list.m_last_updata_time == 0)
            {
                new_report = m_detail_report_list.m_unread_num;
            }
            else
            {
                for (int i = 0, imax = m_detail_report_list.m_report_detail_list.Count; i < imax; i++)
                {
                    if (m_detail_report_list.m_report_detail_list[i].m_time > m_detail_report_list.m_last_updata_time)
                    {
                        new_report++;
                    }
                    if (new_report >= 20)
                    {
                        new_report = m_detail_report_list.m_unread_num;
                    }
                }
            }
            ReportModel.SetDragonFightReportLastUpdateTime(TimerManager.GameTime());
            List<long> list = new List<long>();
            list.Add(m_detail_report_list.m_report_detail_list[0].m_id);
            ReportModel.MainReportListRead(list, true);
            AddParam(hash_param, "m_detail_report_list", m_detail_report_list);
            AddParam(hash_param, "new_report", new_report);
            AddParam(hash_param, "idx", m_idx);
            AddParam(hash_param, "cache_report_list", m_cache_report_list);
        }
        else
        {
            m_detail_report_list = ReportModel.GetSpecialDetailReportList(m_report_detail);
            AddParam(hash_param, "status", status);
            AddParam(hash_param, "new_report", 0);
            AddParam(hash_param,"m_detail_report_list", m_detail_report_list);
        }
        
        
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// In list mode the first entry of the list for m_idx becomes m_report_detail, replacing the
    /// one set at open; in single-report mode the opened detail is kept. That detail is then marked
    /// read through DetailReportListRead under its own type, and the chat flag is forwarded when
    /// present.
    /// </summary>
    public IEnumerator action_collect_tax_page(Hashtable hash_param)
    {
        if (status == 0)
        {
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            m_report_detail = m_detail_report_list.m_report_detail_list[0];
        }
        List<long> list = new List<long>();
        list.Add(m_report_detail.m_id);
        ReportModel.DetailReportListRead(m_report_detail.m_type, list, true);
        if (hash_param.ContainsKey("chat")) {
            AddParam(hash_param, "chat", true);
        }
        AddParam(hash_param, "ReportDetail", m_report_detail);
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "idx", m_idx);
        AddParam(hash_param, "cache_report_list", m_cache_report_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Identical flow to action_collect_tax_page; only the broadcast that leads here differs.
    /// </summary>
    public IEnumerator action_tollage_page(Hashtable hash_param)
    {
        if (status == 0)
        {
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            m_report_detail = m_detail_report_list.m_report_detail_list[0];
        }
        List<long> list = new List<long>();
        list.Add(m_report_detail.m_id);
        ReportModel.DetailReportListRead(m_report_detail.m_type, list, true);
        if (hash_param.ContainsKey("chat"))
        {
            AddParam(hash_param, "chat", true);
        }
        AddParam(hash_param, "ReportDetail", m_report_detail);
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "idx", m_idx);
        AddParam(hash_param, "cache_report_list", m_cache_report_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Like the tax page, but without chat forwarding. idx and the cached list are added only in
    /// list mode, so a single-report render receives no paging data.
    /// </summary>
    public IEnumerator action_report_page(Hashtable hash_param)
    {
        if (status == 0)
        {
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            m_report_detail = m_detail_report_list.m_report_detail_list[0];
        }
        List<long> list = new List<long>();
        list.Add(m_report_detail.m_id);
        ReportModel.DetailReportListRead(m_report_detail.m_type, list, true);
        AddParam(hash_param, "ReportDetail", m_report_detail);
        AddParam(hash_param, "status", status);
        if (status == 0) {
            AddParam(hash_param, "idx", m_idx);
            AddParam(hash_param, "cache_report_list", m_cache_report_list);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Requests the next page of the current second-level list, cur_page + 1 (page 2 becomes 3),
    /// when the model reports that its first entry needs an update. It then reloads the list for
    /// m_idx and sets refresh_flag true. On a request error it stops without rendering. Otherwise
    /// it renders with refresh_flag false. The list goes under "detail_report_list", not the
    /// "m_detail_report_list" key the page handlers use.
    /// </summary>
    public IEnumerator action_add_more_report(Hashtable hash_param)
    {
        bool m_request_report = ReportModel.DetailReportListIsNeedUpdate(m_detail_report_list.m_report_detail_list[0]);
        if (m_request_report)
        {
            ReportDetail rd = m_detail_report_list.m_report_detail_list[0];
            MdNetParam param = ReportModel.RequestSecondReportList(rd.m_type, m_detail_report_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                yield break;
            }
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            AddParam(hash_param, "detail_report_list", m_detail_report_list);
            AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            AddParam(hash_param, "refresh_flag", false);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same request, reload and refresh_flag handling as action_add_more_report.
    /// </summary>
    public IEnumerator action_add_more_transport_report(Hashtable hash_param)
    {
        bool m_request_report = ReportModel.DetailReportListIsNeedUpdate(m_detail_report_list.m_report_detail_list[0]);
        if (m_request_report)
        {

            ReportDetail rd = m_detail_report_list.m_report_detail_list[0];
            MdNetParam param = ReportModel.RequestSecondReportList(rd.m_type, m_detail_report_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                yield break;
            }
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            AddParam(hash_param, "detail_report_list", m_detail_report_list);
            AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            AddParam(hash_param, "refresh_flag", false);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// A single-report window has no further pages to load, so status 1 returns before touching the
    /// list, and nothing renders.
    /// </summary>
    public IEnumerator action_add_more_dragon_attack_report(Hashtable hash_param)
    {

        if (status == 1) {
            yield break;
        }

        bool m_request_report = ReportModel.DetailReportListIsNeedUpdate(m_detail_report_list.m_report_detail_list[0]);
        if (m_request_report)
        {

            ReportDetail rd = m_detail_report_list.m_report_detail_list[0];
            MdNetParam param = ReportModel.RequestSecondReportList(rd.m_type, m_detail_report_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                yield break;
            }
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            AddParam(hash_param, "detail_report_list", m_detail_report_list);
            AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            AddParam(hash_param, "refresh_flag", false);
        }

        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Sharing needs alliance membership: without it, an error window shows error 10139. A player
    /// still on a default name gets the rename prompt instead. Otherwise the current
    /// m_report_detail is shared.
    /// </summary>
    public IEnumerator action_share_btn(Hashtable hash_param) {
        int aid = UserData.GetAllianceId();
        if (aid <= 0)
        {
            Hashtable param = new Hashtable();
            param.Add("status", 0);
            param.Add("content", DocmData.GetErrorDesc(10139));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
        }
        else {
            if (CheckName())
            {
                SetErrorWindow();
                yield break;
            }
            ReportModel.ShareReport(m_report_detail);
        }
    }

    /// <summary>
    /// True only when the default prefix is non-empty and the player's name starts with it. For
    /// example, prefix "Lord" and name "Lord123" give true. A null or empty prefix always gives
    /// false.
    /// </summary>
    private bool CheckName() {
        bool isDefault = false;
        PlayerDetail self_detail = PlayerModel.GetSelfPlayerDetail();
        string default_prefix = GameData.GetUserDefaultNamePrefix();
        if (!string.IsNullOrEmpty(default_prefix) && self_detail.m_user_name.StartsWith(default_prefix))
        {
            isDefault = true;
        }
        return isDefault;
    }

    /// <summary>
    /// One-button prompt whose confirm callback opens the EditName window with status 0.
    /// </summary>
    private void SetErrorWindow()
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("button_num", 1);
        hash_param.Add("title", DocmData.GetLabel(47235));                                                       
        hash_param.Add("content", DocmData.GetLabel(47236));                                    
        hash_param.Add("center_btn_lb", DocmData.GetLabel(16));                                                   
        hash_param.Add("ok_callback", MsgHelper.Action("EditName", "action_open"));
        Hashtable call_back_param = new Hashtable();
        call_back_param.Add("status", 0);
        hash_param.Add("call_back_param", call_back_param);  
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), hash_param);
    }

    /// <summary>
    /// Same next-page request, reload and refresh_flag handling as action_add_more_report.
    /// </summary>
    public IEnumerator action_add_more_visit_report(Hashtable hash_param) {
        bool m_request_report = ReportModel.DetailReportListIsNeedUpdate(m_detail_report_list.m_report_detail_list[0]);
        if (m_request_report)
        {
            ReportDetail rd = m_detail_report_list.m_report_detail_list[0];
            MdNetParam param = ReportModel.RequestSecondReportList(rd.m_type, m_detail_report_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                yield break;
            }
            m_detail_report_list = ReportModel.GetDetailReportList(m_idx);
            AddParam(hash_param, "detail_report_list", m_detail_report_list);
            AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            AddParam(hash_param, "refresh_flag", false);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Finds the list row behind the pressed button and jumps to that report's target coordinate.
    /// The server is the player's own, not the report's target server.
    /// </summary>
    public IEnumerator action_defender_pos_desc(Hashtable hash_param) {
        Transform btn = (Transform)hash_param["button"];
        //此处我们需找到找到标记了idx的那个层级
        while (!(btn.name.Contains("[")))
        {
            btn = btn.parent;
        }
        //找到第几个层级了相当于我们直接找到了处于该列表的第几个元素
        var param = Util.GetParamList(btn.name);
        int idx = int.Parse(param[0]);
        //通过对应下标等到当前战报
        ReportDetail cur_report = m_detail_report_list.m_report_detail_list[idx];
        SwitchToWorldMap(cur_report.m_target_coord, UserData.GetServerId());
        yield break;
    }

    /// <summary>
    /// Resolves the row report the same way as action_defender_pos_desc, then applies the alliance
    /// and default-name checks of action_share_btn. The report shared is the row's, not
    /// m_report_detail.
    /// </summary>
    public IEnumerator action_dragon_attack_share_btn(Hashtable hash_param) {
        Transform btn = (Transform)hash_param["button"];
        //找到标记点
        while (!(btn.name.Contains("[")))
        {
            btn = btn.parent;
        }
        var param = Util.GetParamList(btn.name);
        //通过标记点的层级可以快速得到当前分享的是哪一个是实际战报
        int idx = int.Parse(param[0]);
        ReportDetail cur_report = m_detail_report_list.m_report_detail_list[idx];
        int aid = UserData.GetAllianceId();
        if (aid <= 0)
        {
            Hashtable map = new Hashtable();
            map.Add("status", 0);
            map.Add("content", DocmData.GetErrorDesc(10139));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
        }
        else {
            if (CheckName())
            {
                SetErrorWindow();
                yield break;
            }
            ReportModel.ShareReport(cur_report);
        }
    }

    /// <summary>
    /// Passes the current detail and status to the ReportBonus window.
    /// </summary>
    public IEnumerator action_bonus_detail_btn(Hashtable hash_param) {
        Hashtable hash = new Hashtable();
        hash.Add("report_detail", m_report_detail);
        hash.Add("status", status);
        MsgManager.Broadcast(MsgHelper.Action("ReportBonus", "action_open"), hash);
        yield break;
    }

}
