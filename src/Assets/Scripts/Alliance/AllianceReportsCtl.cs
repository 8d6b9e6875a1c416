/*
 * Shows the alliance report window's data side. It fetches report pages from the server with
 * AllianceModel.RequestReport(category, page) and keeps the accumulated list, the current page and
 * the current tab. It hands these to the view through the map keys "alliance_report", "cur_page",
 * "report_total_page" and "re_pos", then calls RenderView. Tab actions reload page 1 of a
 * category, and action_add_more_item appends the next page of the same category. Clicking a row
 * fetches that report's full content once, then opens the Report window. A failed request on open
 * or on a row click closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AllianceReportsCtl : WindowBaseCtl
{
    /// <summary>
    /// 1-based number of the last page appended to the list; action_add_more_item compares it with
    /// the total page count before asking for more.
    /// </summary>
    private int cur_page = 1;//当前的展示页数
    /// <summary>
    /// Replaced on open or tab change and appended to when more pages load; the same list object is
    /// put in the map, so the view reads this very instance.
    /// </summary>
    private List<ReportDetail> m_alliacne_report_list = new List<ReportDetail>();
    /// <summary>
    /// Category passed to RequestReport when paging: 0 for all reports, otherwise an
    /// ALLIANCE_ACTION_REPORT value.
    /// </summary>
    private int m_cur_tab;

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        bool has_net_error = false;

        //re_pos
        bool re_pos = true;
        // re_pos defaults to true; a caller can pass false to keep the list's scroll position.
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }

        bool refresh = true;
        if (map.ContainsKey("refresh"))
        {
            refresh = (bool)map["refresh"];
        }

        // With refresh false no request is made and the list already held is rendered again.
        if (refresh)
        {  // 页面首次打开
            MdNetParam mdnp = AllianceModel.RequestReport(0, 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            // Any nonzero error code counts as a failure.
            has_net_error = (NetProtocol.GetErrCode(mdnp, true) == 0) ? false : true;
            if (has_net_error == false)
            {
                m_alliacne_report_list.Clear();
                cur_page = 1;
                m_alliacne_report_list = AllianceModel.GetReportDetailList();
            }
            else
            {
                // On failure the window closes itself and the view is never rendered with empty
                // data.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
                yield break;
            }
        }


        // The map is cleared and refilled, so only these keys reach the view.
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "alliance_report", m_alliacne_report_list);
        AddParam(map, "cur_page", cur_page);
        AddParam(map, "report_total_page", AllianceModel.GetReportDetailListTotalPage());
        // Tab and page are reset after the params are built, so the next add-more request asks
        // page 2 of category 0.
        m_cur_tab = 0;  // 2.0 版本只需要显示全部联盟报告 no other two type can see 
        cur_page = 1;
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // Closing only forwards the map to the view, which plays its close tween.
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Reloads page 1 of category 0; on error the previous list stays on screen untouched.
    /// </summary>
    private IEnumerator action_report_all_btn(Hashtable map)
    {
        MdNetParam mdnp = AllianceModel.RequestReport(0, 1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) == 0) ? false : true;
        if (has_net_error == false)
        {
            m_alliacne_report_list.Clear();
            m_cur_tab = 0;
            cur_page = 1;
            m_alliacne_report_list = AllianceModel.GetReportDetailList();
        }
        else
        {
            yield break;
        }

        ClearParam(map);
        AddParam(map, "re_pos", true);
        AddParam(map, "cur_page", cur_page);
        AddParam(map, "report_total_page", AllianceModel.GetReportDetailListTotalPage());
        AddParam(map, "alliance_report", m_alliacne_report_list);
        RenderView(map);

    }
    /// <summary>
    /// Same flow as the all tab, but the view is rendered only inside the success branch.
    /// </summary>
    private IEnumerator action_report_incomming_btn(Hashtable map)
    {
        MdNetParam mdnp = AllianceModel.RequestReport((int)ALLIANCE_ACTION_REPORT.IN_MSG, 1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) == 0) ? false : true;
        if (has_net_error == false)
        {
            m_alliacne_report_list.Clear();
            m_cur_tab = (int)ALLIANCE_ACTION_REPORT.IN_MSG;
            cur_page = 1;
            m_alliacne_report_list = AllianceModel.GetReportDetailList();
            ClearParam(map);
            AddParam(map, "re_pos", true);
            AddParam(map, "cur_page", cur_page);
            AddParam(map, "report_total_page", AllianceModel.GetReportDetailListTotalPage());
            AddParam(map, "alliance_report", m_alliacne_report_list);
            RenderView(map);
        }
    }

    private IEnumerator action_report_outgoing_btn(Hashtable map)
    {
        MdNetParam mdnp = AllianceModel.RequestReport((int)ALLIANCE_ACTION_REPORT.OUT_MSG, 1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) == 0) ? false : true;
        if (has_net_error == false)
        {
            m_alliacne_report_list.Clear();
            m_cur_tab = (int)ALLIANCE_ACTION_REPORT.OUT_MSG;
            cur_page = 1;
            m_alliacne_report_list = AllianceModel.GetReportDetailList();
            ClearParam(map);
            AddParam(map, "re_pos", true);
            AddParam(map, "cur_page", cur_page);
            AddParam(map, "report_total_page", AllianceModel.GetReportDetailListTotalPage());
            AddParam(map, "alliance_report", m_alliacne_report_list);
            RenderView(map);
        }



    }

    private IEnumerator action_add_more_item(Hashtable map)
    {
        // Stops at the last page, e.g. cur_page 3 of total 3 returns without a request.
        if (cur_page >= AllianceModel.GetReportDetailListTotalPage())
        {
            yield break;
        }
        // Incremented before the request so that the page asked for is the next one.
        cur_page++;
        MdNetParam mdnp = AllianceModel.RequestReport(m_cur_tab, cur_page);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) == 0) ? false : true;
        if (has_net_error == false)
        {
            // Here the model list is taken as only the page just fetched, so its rows are appended
            // after the ones already shown.
            List<ReportDetail> m_temp_list = AllianceModel.GetReportDetailList();
            for (int i = 0; i < m_temp_list.Count; i++)
            {
                m_alliacne_report_list.Add(m_temp_list[i]);
            }
        }
        else
        {
            yield break;
        }

        // No re_pos is sent; the view's add-more path keeps the scroll position on its own.
        ClearParam(map);
        AddParam(map, "alliance_report", m_alliacne_report_list);
        AddParam(map, "cur_page", cur_page);
        AddParam(map, "report_total_page", AllianceModel.GetReportDetailListTotalPage());
        RenderView(map);
    }

    private IEnumerator action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceReports", "action_close"), map);
        yield break;
    }

    private IEnumerator action__d_alliance_report_list_item(Hashtable map)
    {
        // The row's name was built by the view with Util.AddParam(idx), so the first param is the
        // row's index in m_alliacne_report_list.
        Transform tran_item = (Transform)map["button"];
        string item_name = tran_item.name;
        List<string> param_list = Util.GetParamList(item_name);
        int m_index = int.Parse(param_list[0]);
        ReportDetail report_detail = m_alliacne_report_list[m_index];
        // A report with m_init false holds only its summary, so its content is requested once
        // before it is shown.
        if (report_detail.m_init == false)
        {
            MdNetParam param = ReportModel.RequestReportContent(report_detail.m_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_raw_value = NetProtocol.GetErrCode(param, true);
            int err_code = err_raw_value;
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceReports", "action_close"), null);
                yield break;
            }
            report_detail = ReportModel.GetOpReportDetail(report_detail.m_id, -1);
            // Remove then insert at the same index keeps the row order, so index-based row names
            // stay valid.
            m_alliacne_report_list.RemoveAt(m_index);
            m_alliacne_report_list.Insert(m_index, report_detail);
        }

        Hashtable hash_table = new Hashtable();
        hash_table.Add("report_detail", report_detail);
        hash_table.Add("status", (int)REPORT_STATUS.ALLIANCE_REPORT);
        // An id of -1 is treated as invalid: it is logged and the window closes instead of opening
        // Report.
        if (report_detail.m_id != -1)
        {
            MsgManager.Broadcast(MsgHelper.Action("Report", "action_open"), hash_table);
        }
        else
        {
            Debug.LogError("[invalid report id]: " + report_detail.m_id);
            MsgManager.Broadcast(MsgHelper.Action("AllianceReports", "action_close"), map);
            yield break;
        }
    }
}
