/*
 * Keeps the client-side cache of reports and turns server report JSON into records ready for
 * display. Server replies arrive in the DataManager tables "svr_stat", "svr_report_total_list",
 * "svr_report_detail_list" and "svr_report_info". UpdateStatus and the CheckAndUpdate methods copy
 * them into a main list of grouped head reports, plus four second-level lists for the grouped
 * types. Each entry is built by ParseReportDetail and its per-type parsers. Read and delete
 * actions first change the cached counters through OperateReport, then send report_read or
 * report_del requests in batches of 40. All state is static, so Init must run before any other
 * call, and Clear resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so the class works as one shared cache and is never instantiated.
/// </summary>
public class ReportModel
{
    // report types of the second-level report lists (GetReportTypeInReportTotalList)
    public const int OCCUPY_REPORT = (int)REPORT_TYPE.OCCUPY;
    /// <summary>
    /// BUILD_REPORT carries the MONSTER_NEST_COLLECT value, which GetDetailReportList,
    /// OperateReport and CheckAndUpdateReportDetailList store in the occupy list together with
    /// OCCUPY.
    /// </summary>
    public const int BUILD_REPORT = (int)REPORT_TYPE.MONSTER_NEST_COLLECT;
    /// <summary>
    /// RESOURCETAKE_REPORT carries the FAKE_REPORT_VISIT value, whose reports are kept in the visit
    /// list.
    /// </summary>
    public const int RESOURCETAKE_REPORT = (int)REPORT_TYPE.FAKE_REPORT_VISIT;
    public const int TRANSPORT_REPORT = (int)REPORT_TYPE.TRANSPORT;
    /// <summary>
    /// DRAGON_FIGHT_REPORT carries the FAKE_REPORT_DRAGON_FIGHT value, the only type
    /// GetDetailReportListByType maps to a cached list.
    /// </summary>
    public const int DRAGON_FIGHT_REPORT = (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT;

    /// <summary>
    /// Largest number of report ids sent in one report_read or report_del request. The batching
    /// loops flush the pending list as soon as it reaches this size, before adding the next id.
    /// </summary>
    private const int m_max_request_num_once = 40;
    /// <summary>
    /// Unread count for the rest of the game. UpdateStatus sets it from svr_stat, and
    /// OperateReportInTotalList adjusts it locally when reports are marked read, so between status
    /// updates it follows local actions.
    /// </summary>
    public static int m_unread_num;
    /// <summary>
    /// True while the last svr_stat reading had has_report above zero.
    /// MainReportListFirstPageIsNeedUpdate uses it to force page one of the main list to reload.
    /// </summary>
    public static bool m_has_new;
    /// <summary>
    /// Last report_newest_id read from svr_stat. The value 0 means no status has been read since
    /// Init or Clear, and UpdateStatus never reports a new report in that state.
    /// </summary>
    public static long m_newest_id;
    /// <summary>
    /// Top-level list with one entry per report group. Each entry is the group's head report,
    /// carrying the group's unread_num and total_num. m_sum is the server's total number of groups,
    /// and m_cur_page is the last page loaded.
    /// </summary>
    private static DetailReportList m_main_report_list;
    /// <summary>
    /// Second-level list for OCCUPY and MONSTER_NEST_COLLECT reports, filled page by page by
    /// CheckAndUpdateReportDetailList and changed by OperateReportList.
    /// </summary>
    private static DetailReportList m_occupy_report_list;
    /// <summary>
    /// Second-level list for FAKE_REPORT_VISIT reports. Unlike the occupy, dragon fight and
    /// transport lists, its m_last_updata_time is not updated when page one reloads.
    /// </summary>
    private static DetailReportList m_visit_report_list;
    /// <summary>
    /// Second-level list for FAKE_REPORT_DRAGON_FIGHT reports; GetDetailReportListByType returns
    /// it.
    /// </summary>
    private static DetailReportList m_dragon_fight_report_list;
    /// <summary>
    /// Second-level list for TRANSPORT reports.
    /// </summary>
    private static DetailReportList m_transport_report_list;
    /// <summary>
    /// Research id looked up by UpdateCityScoutReportByScoutLevel when the scout level is below 9.
    /// </summary>
    private static int SCOUT_ID = 62;

    /// <summary>
    /// Creates the five lists, calls Init on each and zeroes the status fields. Must run before
    /// Clear or any other method, because they all use the lists without null checks.
    /// </summary>
    public static void Init()
    {
        m_unread_num = 0;
        m_has_new = false;
        m_newest_id = 0;
        m_main_report_list = new DetailReportList();
        m_main_report_list.Init();
        m_occupy_report_list = new DetailReportList();
        m_occupy_report_list.Init();
        m_visit_report_list = new DetailReportList();
        m_visit_report_list.Init();
        m_dragon_fight_report_list = new DetailReportList();
        m_dragon_fight_report_list.Init();
        m_transport_report_list = new DetailReportList();
        m_transport_report_list.Init();
    }

    /// <summary>
    /// Zeroes the status fields and calls Clear on the five existing lists instead of creating new
    /// ones, so it needs an earlier Init.
    /// </summary>
    public static void Clear()
    {
        m_unread_num = 0;
        m_has_new = false;
        m_newest_id = 0;
        m_main_report_list.Clear();
        m_occupy_report_list.Clear();
        m_visit_report_list.Clear();
        m_dragon_fight_report_list.Clear();
        m_transport_report_list.Clear();
    }

    /// <summary>
    /// Copies the report status from the svr_stat table and returns whether a newer report arrived
    /// since the previous reading. The first reading after Init or Clear always returns false. For
    /// example, a stored 0 and a server id of 120 return false and store 120; a later 125 returns
    /// true. When the table is missing or invalid, nothing changes and false is returned.
    /// </summary>
    public static bool UpdateStatus()
    {
        bool is_new_report = false;
        DataTable svr_stat_table = DataManager.GetTable("svr_stat");
        // m_data is read only when the table exists; the validity check below guards the field
        // reads.
        JSONObject svr_stat_data = svr_stat_table != null ? svr_stat_table.m_data : null;
        if (svr_stat_table != null && (JSONObject.IsValid(svr_stat_data)))
        {
            // Both parts are needed. The id must differ from the stored one, and a stored 0 means
            // this is the first reading, which does not count as a new report.
            if (m_newest_id != svr_stat_data["report_newest_id"].l && m_newest_id != 0)
            {
                is_new_report = true;
            }
            // m_has_new follows the server's has_report on every reading, so it drops back to
            // false once the server reports zero.
            if (svr_stat_data["has_report"].l > 0)
            {
                m_has_new = true;
            }
            else
            {
                m_has_new = false;
            }
            // The id is stored after the comparison above, so the next call compares against this
            // value.
            m_newest_id = svr_stat_data["report_newest_id"].l;
            // The server count replaces any local decrements made by OperateReportInTotalList
            // since the previous reading.
            m_unread_num = (int)svr_stat_data["unread_report"].l;
        }
        return is_new_report;
    }

    /// <summary>
    /// Overwrites the occupy list's m_last_updata_time. CheckAndUpdateReportDetailList otherwise
    /// sets this field from the previous m_update_time whenever page one of the occupy list loads.
    /// </summary>
    public static void SetOccupyReportLastUpdateTime(long last_update_time)
    {
        m_occupy_report_list.m_last_updata_time = last_update_time;
    }

    /// <summary>
    /// Same as the occupy setter, for the dragon fight list.
    /// </summary>
    public static void SetDragonFightReportLastUpdateTime(long last_update_time)
    {
        m_dragon_fight_report_list.m_last_updata_time = last_update_time;
    }

    /// <summary>
    /// Same as the occupy setter, for the transport list.
    /// </summary>
    public static void SetTransportReportLastUpdateTime(long last_update_time)
    {
        m_transport_report_list.m_last_updata_time = last_update_time;
    }

    /// <summary>
    /// Builds a new MainReportList for display. The counters are copied from the cached main list,
    /// and every cached head report becomes a ReportBrief through ParseReportBrief, in the same
    /// order. The cached list itself is not changed.
    /// </summary>
    public static MainReportList GetMainReportList(int page = 1)
    {
        MainReportList main_rl = new MainReportList();
        main_rl.Init();
        main_rl.m_sum = m_main_report_list.m_sum;
        main_rl.m_unread_num = m_main_report_list.m_unread_num;
        main_rl.m_cur_page = m_main_report_list.m_cur_page;
        main_rl.m_update_time = m_main_report_list.m_update_time;
        List<ReportBrief> report_brief_list = new List<ReportBrief>();
        foreach (ReportDetail rd in m_main_report_list.m_report_detail_list)
        {
            ReportBrief brief = ParseReportBrief(rd);
            report_brief_list.Add(brief);
        }
        main_rl.m_report_brief_list = report_brief_list;

        return main_rl;
    }

    /// <summary>
    /// Deletes whole report groups locally and asks the server to delete them. It first runs
    /// MainReportListRead without requests, so each group's unread count leaves the counters before
    /// the entry is dropped; the delete path of OperateReportInTotalList does not touch unread
    /// counts. Ids go out with op type 1 in batches of at most 40.
    /// </summary>
    public static void MainReportListDelete(List<long> id_list)
    {
        List<MailParam> mail_list = new List<MailParam>();
        MailParam mp = new MailParam();
        MainReportListRead(id_list, false);
        foreach (long id in id_list)
        {
            // The list is flushed before adding, so a batch never exceeds 40. With 100 accepted
            // ids, batches of 40 are sent at the 41st and the 81st id, and the remaining 20 after
            // the loop.
            if (mail_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_delete = RequestDeleteReportList(mail_list);
                NetProtocol.AsyncRequest(md_delete);
                mail_list.Clear();
            }
            long report_id = id;
            // The type is looked up in the main list. An id missing there gives -1, which takes
            // the default branch of OperateReport and still returns true, so the id is sent
            // anyway.
            if (OperateReport(report_id, 1, GetReportTypeInReportTotalList(id), 1))
            {
                mp.m_mail_id = report_id;
                mp.m_op_type = 1;
                mail_list.Add(mp);
            }
        }
        // Sends whatever is left. The call is skipped when nothing was accepted, so
        // RequestDeleteReportList never receives an empty list.
        if (mail_list.Count > 0)
        {
            MdNetParam md_delete = RequestDeleteReportList(mail_list);
            NetProtocol.AsyncRequest(md_delete);
        }
    }

    /// <summary>
    /// Marks whole groups as read. Each id goes through OperateReport with op type 1. That marks
    /// every loaded entry of a grouped type as read and subtracts the group's full unread count
    /// from the main list. Only ids whose local state changed are queued, so a group with nothing
    /// unread sends no request. With send_request false the local state still changes but nothing
    /// is sent, which is how the delete methods use it.
    /// </summary>
    public static void MainReportListRead(List<long> id_list, bool send_request = true)
    {
        List<MailParam> mail_list = new List<MailParam>();
        MailParam mp = new MailParam();
        foreach (long id in id_list)
        {
            // When send_request is false the batch is neither sent nor cleared, so the list keeps
            // growing and is dropped when the method returns.
            if (mail_list.Count >= m_max_request_num_once)
            {
                if (send_request == true)
                {
                    MdNetParam md_delete = RequestMarkAsReadReportList(mail_list);
                    NetProtocol.AsyncRequest(md_delete);
                    mail_list.Clear();
                }
            }
            long report_id = id;
            // The type again comes from the main list, so an id that is not there takes the
            // default path of OperateReport.
            if (OperateReport(report_id, 1, GetReportTypeInReportTotalList(id), 0))
            {
                mp.m_mail_id = report_id;
                mp.m_op_type = 1;
                mail_list.Add(mp);
            }
        }
        // The remaining batch is sent only when requests are wanted and at least one id changed
        // state.
        if (mail_list.Count > 0)
        {
            if (send_request == true)
            {
                MdNetParam md_delete = RequestMarkAsReadReportList(mail_list);
                NetProtocol.AsyncRequest(md_delete);
            }
        }
    }

    /// <summary>
    /// Page one needs reloading when the main list was never loaded (m_update_time still 0) or the
    /// last server status reported new reports.
    /// </summary>
    public static bool MainReportListFirstPageIsNeedUpdate()
    {
        bool flag = false;
        if (m_main_report_list.m_update_time == 0 || m_has_new == true)
        {
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Another page exists while the pages loaded so far hold fewer entries than the server total.
    /// For example, cur_page 2, a page size of 20 and m_sum 45 give 40 &lt; 45, so true; with m_sum
    /// 40 the result is false.
    /// </summary>
    public static bool MainReportListNewPageIsNeedUpdate()
    {
        bool flag = false;
        if ((m_main_report_list.m_cur_page * Const.MAIL_NUM_PER_PAGE) < m_main_report_list.m_sum)
        {
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Returns the second-level list for the main entry at main_idx. Grouped types (occupy and
    /// monster nest, visit, dragon fight, transport) return their cached list. Single-report types
    /// return a new list that holds only that head report. Any other type returns an empty new
    /// list. main_idx must be a valid index into the main list, or the List indexer throws.
    /// </summary>
    public static DetailReportList GetDetailReportList(int main_idx)
    {
        DetailReportList dml = new DetailReportList();
        dml.Init();
        ReportDetail rdetail = m_main_report_list.m_report_detail_list[main_idx];
        // The head report's type decides which list is returned.
        switch (rdetail.m_type)
        {
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                dml = m_occupy_report_list;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                dml = m_visit_report_list;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                dml = m_dragon_fight_report_list;
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                dml = m_transport_report_list;
                break;
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.RALLY_WAR:
            case (int)REPORT_TYPE.RALLY_REINFORCE:
            case (int)REPORT_TYPE.DRAGON_RELEASE:
            case (int)REPORT_TYPE.DRAGON_KILLED:
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
            case (int)REPORT_TYPE.COLLECT_TAX:
            case (int)REPORT_TYPE.TOLLAGE:
            case (int)REPORT_TYPE.CAMP:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
            case (int)REPORT_TYPE.IDOL_SCOUT:
            case (int)REPORT_TYPE.IDOL_ATTACK:
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
            case (int)REPORT_TYPE.THRONE_HANG:
            case (int)REPORT_TYPE.THRONE_INACTIVE:
            case (int)REPORT_TYPE.THRONE_FLY:
                // Single-report types have no second-level list, so the head entry itself is the
                // only detail shown.
                dml.m_report_detail_list.Add(rdetail);
                break;
        }
        return dml;
    }


    /// <summary>
    /// Wraps one given report in a new DetailReportList with default counters; no cached list is
    /// read or changed.
    /// </summary>
    public static DetailReportList GetSpecialDetailReportList(ReportDetail report_detail)
    {
        DetailReportList dml = new DetailReportList();
        dml.Init();
        dml.m_report_detail_list.Add(report_detail);
        return dml;
    }

    /// <summary>
    /// Only FAKE_REPORT_DRAGON_FIGHT maps to a cached list; every other type gets an empty new
    /// list.
    /// </summary>
    public static DetailReportList GetDetailReportListByType(int report_type)
    {
        DetailReportList dml = new DetailReportList();
        dml.Init();
        switch (report_type) {
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                dml = m_dragon_fight_report_list;
                break;
        }
        return dml;
    }

    /// <summary>
    /// Deletes single reports inside the second-level list of the given type. As in
    /// MainReportListDelete, the ids are first marked read without a request, so the unread
    /// counters drop before removal. Each id is then removed from the detail list, and the group's
    /// total in the main list goes down by one. Ids are sent with op type 0, at most 40 per
    /// request.
    /// </summary>
    public static void DetailReportListDelete(int type, List<long> id_list)
    {
        // Must run before the delete loop: once an entry is removed from the detail list, a read
        // could no longer find it to lower the unread counts.
        DetailReportListRead(type, id_list, false);
        List<MailParam> mail_list = new List<MailParam>();
        MailParam mp = new MailParam();
        foreach (long id in id_list)
        {
            if (mail_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_delete = RequestDeleteReportList(mail_list);
                NetProtocol.AsyncRequest(md_delete);
                mail_list.Clear();
            }
            long report_id = id;
            // A false result means the id changed nothing locally, for example because it is not
            // in the loaded list, so it is left out of the request.
            if (OperateReport(report_id, 0, type, 1))
            {
                mp.m_mail_id = report_id;
                mp.m_op_type = 0;
                mail_list.Add(mp);
            }
        }
        if (mail_list.Count > 0)
        {
            MdNetParam md_delete = RequestDeleteReportList(mail_list);
            NetProtocol.AsyncRequest(md_delete);
        }
    }

    /// <summary>
    /// Marks single reports of one grouped type as read. OperateReport with op type 0 flags the
    /// entry in the detail list and takes one unread off the matching main entry and off
    /// m_unread_num. An entry that was already read returns false and is not sent. The type
    /// argument picks which cached list is searched.
    /// </summary>
    public static void DetailReportListRead(int type, List<long> id_list, bool send_request = true)
    {
        List<MailParam> mail_list = new List<MailParam>();
        MailParam mp = new MailParam();
        foreach (long id in id_list)
        {
            if (mail_list.Count >= m_max_request_num_once)
            {
                if (send_request == true) {
                    MdNetParam md_delete = RequestMarkAsReadReportList(mail_list);
                    NetProtocol.AsyncRequest(md_delete);
                    mail_list.Clear();
                }
            }
            long report_id = id;
            // op type 0 limits the change to the one report with this id, not its whole group.
            if (OperateReport(report_id, 0, type, 0))
            {
                mp.m_mail_id = report_id;
                mp.m_op_type = 0;
                mail_list.Add(mp);
            }
        }
        if (mail_list.Count > 0)
        {
            if (send_request == true)
            {
                MdNetParam md_delete = RequestMarkAsReadReportList(mail_list);
                NetProtocol.AsyncRequest(md_delete);
            }
        }
    }

    /// <summary>
    /// Decides whether the detail list behind a main-list brief must be fetched again. The result
    /// is true when that list was never loaded, or was loaded before the main list's last refresh.
    /// For example, a main list refreshed at game time 5000 and an occupy list loaded at 4000 give
    /// true, while an occupy list loaded at 5200 gives false. Types without a detail list return
    /// false.
    /// </summary>
    public static bool DetailReportListIsNeedUpdate(ReportBrief brief)
    {
        bool flag = false;
        int type = brief.m_type;
        long last_update_time = 0;
        switch (type)
        {
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                last_update_time = m_occupy_report_list.m_update_time;
                // m_update_time 0 means the list has not been loaded since Init or Clear.
                if (last_update_time == 0 || last_update_time < m_main_report_list.m_update_time)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                last_update_time = m_visit_report_list.m_update_time;
                if (last_update_time == 0 || last_update_time < m_main_report_list.m_update_time)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                last_update_time = m_dragon_fight_report_list.m_update_time;
                if (last_update_time == 0 || last_update_time < m_main_report_list.m_update_time)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                last_update_time = m_transport_report_list.m_update_time;
                if (last_update_time == 0 || last_update_time < m_main_report_list.m_update_time)
                {
                    flag = true;
                }
                break;
        }
        return flag;
    }

    /// <summary>
    /// Decides whether another page of the detail list for this report's type exists. It uses the
    /// same rule as MainReportListNewPageIsNeedUpdate: cur_page times the page size must be below
    /// m_sum. Types without a detail list return false.
    /// </summary>
    public static bool DetailReportListIsNeedUpdate(ReportDetail detail)
    {
        bool flag = false;
        int type = detail.m_type;
        int cur_page = 0;
        int sum = 0;
        switch (type)
        {
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                cur_page = m_occupy_report_list.m_cur_page;
                sum = m_occupy_report_list.m_sum;
                // For example, page 1 with a page size of 20 and 20 reports in total gives 20 <
                // 20, false, so no further page is requested.
                if ((cur_page * Const.MAIL_NUM_PER_PAGE) < sum)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                cur_page = m_visit_report_list.m_cur_page;
                sum = m_visit_report_list.m_sum;
                if ((cur_page * Const.MAIL_NUM_PER_PAGE) < sum)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                cur_page = m_dragon_fight_report_list.m_cur_page;
                sum = m_dragon_fight_report_list.m_sum;
                if ((cur_page * Const.MAIL_NUM_PER_PAGE) < sum)
                {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                cur_page = m_transport_report_list.m_cur_page;
                sum = m_transport_report_list.m_sum;
                if ((cur_page * Const.MAIL_NUM_PER_PAGE) < sum)
                {
                    flag = true;
                }
                break;
        }
        return flag;
    }

    /// <summary>
    /// Applies a read or a delete to the main entry whose id is mail_id. operate_type 0 marks read;
    /// operate_type 1 deletes. op_type 0 acts on one report of the group and op_type 1 on the whole
    /// group. flag is set false only when a read finds nothing unread; an id that is not in the
    /// list leaves flag as it came in.
    /// </summary>
    private static void OperateReportInTotalList(long mail_id, int op_type, int operate_type, ref bool flag)
    {
        ReportDetail detail = new ReportDetail();
        for (int i = 0; i < m_main_report_list.m_report_detail_list.Count; ++i)
        {
            if (mail_id == m_main_report_list.m_report_detail_list[i].m_id)
            {
                detail = m_main_report_list.m_report_detail_list[i];
                switch (operate_type)
                {
                    // Read path. With op_type 0, one unread is taken off the entry, the main list
                    // and m_unread_num. For example, entry 3, list 10 and global 10 become 2, 9
                    // and 9.
                    case 0:
                        if (op_type == 0)
                        {
                            // The entry is still marked read below even when its count is already
                            // zero, but the false flag keeps the id out of the server request.
                            if (detail.m_unread_num > 0)
                            {
                                detail.m_unread_num = detail.m_unread_num - 1;
                                m_main_report_list.m_unread_num = m_main_report_list.m_unread_num - 1;
                                m_unread_num--;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            // Whole-group read: the entry's full unread count leaves the main
                            // list. For example, entry 3 and list 10 become 0 and 7.
                            if (detail.m_unread_num > 0)
                            {
                                m_main_report_list.m_unread_num = m_main_report_list.m_unread_num - detail.m_unread_num;
                                // m_unread_num is copied from the main list's count instead of
                                // being decremented, so after a whole-group read it equals the
                                // main list's unread count.
                                m_unread_num = m_main_report_list.m_unread_num;
                                detail.m_unread_num = 0;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        // m_has_read is set on both read paths and the changed entry is written
                        // back at its index.
                        detail.m_has_read = true;
                        m_main_report_list.m_report_detail_list[i] = detail;
                        break;
                    // Delete path. op_type 0 removes one report: a total of 3 becomes 2 and the
                    // entry stays. At total 1 it becomes 0, the entry is removed and m_sum drops
                    // by one.
                    case 1:
                        if (op_type == 0)
                        {
                            detail.m_total_num = detail.m_total_num - 1;
                            m_main_report_list.m_report_detail_list[i] = detail;
                            if (m_main_report_list.m_report_detail_list[i].m_total_num == 0)
                            {
                                m_main_report_list.m_report_detail_list.Remove(m_main_report_list.m_report_detail_list[i]);
                                m_main_report_list.m_sum = m_main_report_list.m_sum - 1;
                            }
                        }
                        else
                        {
                            // Whole-group delete: m_sum drops and the entry is removed whatever
                            // its total was.
                            m_main_report_list.m_sum = m_main_report_list.m_sum - 1;
                            detail.m_total_num = 0;
                            m_main_report_list.m_report_detail_list[i] = detail;
                            m_main_report_list.m_report_detail_list.Remove(m_main_report_list.m_report_detail_list[i]);
                        }
                        break;
                    default:
                        break;
                }
                // Only the first matching entry is changed; the search ends here.
                break;
            }
        }
    }

    /// <summary>
    /// Applies one read (operate_type 0) or delete (operate_type 1) to the local caches and returns
    /// whether the id should go to the server. For grouped types with a loaded detail list, it
    /// first changes that list through OperateReportList. On success it switches mail_id to the
    /// list's first report, so the main entry is found by its current head id. Unloaded detail
    /// lists and all other types go straight to the main list.
    /// </summary>
    private static bool OperateReport(long report_id, int op_type, int type, int operate_type)
    {
        bool flag = false;
        bool need_remove_total_ml = false;
        long mail_id = report_id;
        switch (type)
        {
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                // An empty detail list means this group's second level was never loaded, which is
                // handled by the else branch.
                if (m_occupy_report_list.m_report_detail_list.Count > 0)
                {
                    // A false result (report not found, already read, or nothing unread) skips the
                    // main-list update and keeps the id out of the request.
                    if (OperateReportList(report_id, op_type, operate_type, ref m_occupy_report_list, ref need_remove_total_ml) == true)
                    {
                        // The first report of the detail list is the head id the main list holds
                        // for this group. When the list is empty, the returned entry has id -1,
                        // and mail_id changes only if that id differs from
                        // MailDetail.INVALID_MAIL_ID.
                        ReportDetail rd = GetFirstReportInDetailList(m_occupy_report_list.m_report_detail_list);
                        long inc_report_id = rd.m_id;
                        if (inc_report_id != MailDetail.INVALID_MAIL_ID)
                        {
                            mail_id = inc_report_id;
                        }
                        // need_remove_total_ml is set when the group ran out of reports; the
                        // cached list is then cleared as well.
                        if (need_remove_total_ml == true)
                        {
                            m_occupy_report_list.Clear();
                        }
                        flag = true;
                    }
                }
                else {
                    // Detail list not loaded yet: there is nothing to change at the second level,
                    // so only the main list is updated, using the id as given.
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                if (m_visit_report_list.m_report_detail_list.Count > 0)
                {
                    if (OperateReportList(report_id, op_type, operate_type, ref m_visit_report_list, ref need_remove_total_ml) == true)
                    {
                        ReportDetail rd = GetFirstReportInDetailList(m_visit_report_list.m_report_detail_list);
                        long inc_report_id = rd.m_id;
                        if (inc_report_id != MailDetail.INVALID_MAIL_ID)
                        {
                            mail_id = inc_report_id;
                        }
                        if (need_remove_total_ml == true)
                        {
                            m_visit_report_list.Clear();
                        }
                        flag = true;
                    }
                }
                else {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                if (m_dragon_fight_report_list.m_report_detail_list.Count > 0)
                {
                    if (OperateReportList(report_id, op_type, operate_type, ref m_dragon_fight_report_list, ref need_remove_total_ml) == true)
                    {
                        ReportDetail rd = GetFirstReportInDetailList(m_dragon_fight_report_list.m_report_detail_list);
                        long inc_report_id = rd.m_id;
                        if (inc_report_id != MailDetail.INVALID_MAIL_ID)
                        {
                            mail_id = inc_report_id;
                        }
                        if (need_remove_total_ml == true)
                        {
                            m_dragon_fight_report_list.Clear();
                        }
                        flag = true;
                    }
                }
                else {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                if (m_transport_report_list.m_report_detail_list.Count > 0)
                {
                    if (OperateReportList(report_id, op_type, operate_type, ref m_transport_report_list, ref need_remove_total_ml) == true)
                    {
                        long inc_report_id = GetFirstReportInDetailList(m_transport_report_list.m_report_detail_list).m_id;
                        if (inc_report_id != MailDetail.INVALID_MAIL_ID)
                        {
                            mail_id = inc_report_id;
                        }
                        if (need_remove_total_ml == true)
                        {
                            m_transport_report_list.Clear();
                        }
                        flag = true;
                    }
                }
                else {
                    flag = true;
                }
                break;
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.CAMP:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
            case (int)REPORT_TYPE.IDOL_SCOUT:
            case (int)REPORT_TYPE.IDOL_ATTACK:
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
            case (int)REPORT_TYPE.THRONE_HANG:
            case (int)REPORT_TYPE.THRONE_INACTIVE:
            case (int)REPORT_TYPE.THRONE_FLY:
                // Single-report types have no detail list; only the main entry changes.
                flag = true;
                break;
            // Unknown types, including the -1 that GetReportTypeInReportTotalList returns for
            // missing ids, also go straight to the main list.
            default:
                flag = true;
                break;
        }
        if (flag == true)
        {
            // OperateReportInTotalList can still turn flag false when a read finds the group has
            // nothing unread.
            OperateReportInTotalList(mail_id, op_type, operate_type, ref flag);
        }
        return flag;
    }

    /// <summary>
    /// Changes one cached detail list and returns true when something changed. With op_type 0 only
    /// the report with mail_id is touched: a read flags it and lowers the list's unread count, and
    /// a delete removes it and lowers m_sum. With op_type 1 the whole list is affected: a read
    /// flags every unread entry, and a delete clears the list. need_remove reports that the group
    /// has no reports left.
    /// </summary>
    private static bool OperateReportList(long mail_id, int op_type, int operate_type, ref DetailReportList detailml, ref bool need_remove)
    {
        bool flag = false;
        if (op_type == 0)
        {
            for (int i = 0; i < detailml.m_report_detail_list.Count; ++i)
            {
                ReportDetail tmp_rd = detailml.m_report_detail_list[i];
                if (tmp_rd.m_id == mail_id)
                {
                    switch (operate_type)
                    {
                        case 0:
                            // Already-read entries leave flag false, so repeated reads do not
                            // lower the counters again.
                            if (detailml.m_report_detail_list[i].m_has_read == false)
                            {
                                detailml.m_unread_num = detailml.m_unread_num - 1;
                                ReportDetail detail = detailml.m_report_detail_list[i];
                                detail.m_has_read = true;
                                detailml.m_report_detail_list[i] = detail;
                                flag = true;
                            }
                            break;
                        case 1:
                            ReportDetail rd = detailml.m_report_detail_list[i];
                            long id = rd.m_id;
                            // The id is saved before removal, because UpdateReportInTotalList
                            // needs the id the main list may still hold as this group's head.
                            detailml.m_report_detail_list.Remove(detailml.m_report_detail_list[i]);
                            detailml.m_sum = detailml.m_sum - 1;
                            // m_sum reaching 0 means the group is empty. The caller then clears
                            // the list, and OperateReportInTotalList removes the main entry once
                            // its total reaches zero.
                            if (detailml.m_sum == 0)
                            {
                                need_remove = true;
                            }
                            else {
                                // If the removed report was the group's head in the main list, the
                                // head is replaced by the new first report. Otherwise
                                // UpdateReportInTotalList finds no match and nothing changes.
                                UpdateReportInTotalList(id, GetFirstReportInDetailList(detailml.m_report_detail_list));
                            }
                            flag = true;
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }
        }
        else
        {
            // Whole-group operation: every entry is visited, without an id match.
            for (int i = 0; i < detailml.m_report_detail_list.Count; ++i)
            {
                switch (operate_type)
                {
                    case 0:
                        // For example, three entries with one unread: only that one changes,
                        // m_unread_num drops by one and flag becomes true. With none unread, flag
                        // stays false and the group read is not sent.
                        if (detailml.m_report_detail_list[i].m_has_read == false)
                        {
                            detailml.m_unread_num = detailml.m_unread_num - 1;
                            ReportDetail detail = detailml.m_report_detail_list[i];
                            detail.m_has_read = true;
                            detailml.m_report_detail_list[i] = detail;
                            flag = true;
                        }
                        break;
                    case 1:
                        // A group delete clears the whole cached list and marks it for removal.
                        detailml.Clear();
                        need_remove = true;
                        flag = true;
                        break;
                    default:
                        break;
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// Returns the first entry, or a new entry with m_id -1 when the list is empty, so callers can
    /// test the id instead of the count.
    /// </summary>
    private static ReportDetail GetFirstReportInDetailList(List<ReportDetail> rd_list)
    {
        ReportDetail rd = new ReportDetail();
        rd.m_id = -1;
        if (rd_list.Count > 0)
        {
            rd = rd_list[0];
        }
        return rd;
    }

    /// <summary>
    /// Replaces the main entry whose id is report_id with rd at the same index. The old entry's
    /// unread_num and total_num are kept, because those group counts come from the main list and
    /// not from the detail report. Nothing happens when no entry has that id.
    /// </summary>
    private static void UpdateReportInTotalList(long report_id, ReportDetail rd)
    {
        for (int i = 0; i < m_main_report_list.m_report_detail_list.Count; ++i)
        {
            if (report_id == m_main_report_list.m_report_detail_list[i].m_id)
            {
                ReportDetail rda = m_main_report_list.m_report_detail_list[i];
                rd.m_unread_num = rda.m_unread_num;
                rd.m_total_num = m_main_report_list.m_report_detail_list[i].m_total_num;
                m_main_report_list.m_report_detail_list.Remove(m_main_report_list.m_report_detail_list[i]);
                m_main_report_list.m_report_detail_list.Insert(i, rd);
                break;
            }
        }
    }

    /// <summary>
    /// Converts cached occupy-type details into ResourceReport rows. Every entry's m_param is cast
    /// to ReportParamDispatch, which GetReportParam and GetFakeReportParam assign for OCCUPY,
    /// MONSTER_NEST_COLLECT and TRANSPORT. The list must therefore hold only such types, or the
    /// cast throws. Resources and gems are copied only for result 0; rewards, the knight and the
    /// result are copied for every result.
    /// </summary>
    public static List<ResourceReport> GetOccupyReportList(DetailReportList drl)
    {
        List<ResourceReport> occupy_report_list = new List<ResourceReport>();
        foreach (ReportDetail rd in drl.m_report_detail_list)
        {
            ResourceReport rr = new ResourceReport();
            rr.m_id = rd.m_id;
            rr.m_time = rd.m_time;
            // The wild name and level shown are taken from the report's target fields.
            rr.m_source_wild_name = rd.m_target_city_name;
            rr.m_source_wild_level = rd.m_target_wild_level;
            rr.m_target_coord = rd.m_target_coord;
            rr.m_has_reward = false;
            rr.m_target_server_id = rd.m_target_server_id;
            // Only result 0 copies the resource list and gem count; for other results these fields
            // keep their defaults.
            if (rd.m_result == 0)
            {
                ReportParamDispatch param = (ReportParamDispatch)rd.m_param;
                rr.m_resource_list = param.m_resource_list;
                rr.m_gems_num = ((ReportParamDispatch)rd.m_param).m_gems_num;
            }
            ReportParamDispatch rpd = (ReportParamDispatch)rd.m_param;
            rr.m_knight_detail = rpd.m_knight;
            rr.m_reward_list = rpd.m_reward_list;
            rr.m_extra_reward_list = rpd.m_extra_reward_list;
            // m_has_reward becomes true when either the normal or the extra reward list has
            // entries. Both lists must be non-null, which holds for params filled by
            // ParseDispatchParam.
            if ((rr.m_reward_list.Count > 0) || (rr.m_extra_reward_list.Count > 0))
            {
                rr.m_has_reward = true;
            }
            rr.m_result = rd.m_result;
            rr.m_target_wild_type = rd.m_target_wild_type;
            // Only these result codes get a description label; any other result leaves
            // m_result_desc unset.
            switch (rd.m_result)
            {
                case 6:
                    rr.m_result_desc = DocmData.GetLabel(38088);
                    break;
                case 7:
                    rr.m_result_desc = DocmData.GetLabel(38087);
                    break;
                case 22:
                    rr.m_result_desc = DocmData.GetLabel(38381);
                    break;
                case 23:
                    rr.m_result_desc = DocmData.GetLabel(38382);
                    break;
                case 24:
                    rr.m_result_desc = DocmData.GetLabel(38383);
                    break;
                case 2:
                    rr.m_result_desc = DocmData.GetLabel(38454);
                    break;
            }
            occupy_report_list.Add(rr);
        }
        return occupy_report_list;
    }

    /// <summary>
    /// Returns the type of the main entry with this id, or -1 when the id is not in the main list.
    /// Only head reports are searched, so ids of older reports inside a group give -1.
    /// </summary>
    public static int GetReportTypeInReportTotalList(long mail_id)
    {
        int report_type = -1;
        foreach (ReportDetail rd in m_main_report_list.m_report_detail_list)
        {
            if (rd.m_id == mail_id)
            {
                report_type = rd.m_type;
                break;
            }
        }
        return report_type;
    }

    /// <summary>
    /// Loads one page of the main list from the svr_report_total_list table. Page one clears the
    /// cache and replaces the entries; later pages are appended, so pages must arrive in order.
    /// Each entry's head_report is parsed like any report, and the group's unread_num and total_num
    /// come from the wrapper. m_update_time is set to the current game time, which
    /// DetailReportListIsNeedUpdate compares against.
    /// </summary>
    public static void CheckAndUpdateReportTotalList()
    {
        JSONObject json = null;
        DataTable dt = DataManager.GetTable("svr_report_total_list");
        if (dt != null)
        {
            if (JSONObject.IsValid(dt.m_data))
            {
                json = dt.m_data;
                int cur_page = (int)json["cur_page"].l;
                // The cache is cleared before the counters are written, so the counters below
                // survive into the new page.
                if (cur_page == 1)
                {
                    m_main_report_list.Clear();
                }
                // Counters always come from the latest page, whichever page it is.
                m_main_report_list.m_sum = (int)json["total_num"].l;
                m_main_report_list.m_unread_num = (int)json["unread_num"].l;
                m_main_report_list.m_cur_page = (int)json["cur_page"].l;
                // Stamped on every page load, not only page one.
                m_main_report_list.m_update_time = TimerManager.GameTime();
                List<ReportDetail> rd_list = new List<ReportDetail>();
                JSONObject report_json = json["entries"];
                for (int i = 0; i < report_json.list_count; ++i)
                {
                    ReportDetail rd = new ReportDetail();
                    // Entries are added whether or not ParseReportDetail succeeds, unlike in
                    // CheckAndUpdateReportDetailList.
                    ParseReportDetail(report_json[i]["head_report"], ref rd);
                    rd.m_unread_num = (int)report_json[i]["unread_num"].l;
                    rd.m_total_num = (int)report_json[i]["total_num"].l;
                    rd_list.Add(rd);
                }
                if (cur_page == 1)
                {
                    // Page one replaces the list object; later pages append, so the cache holds
                    // pages 1 to cur_page in order.
                    m_main_report_list.m_report_detail_list = rd_list;
                }
                else
                {
                    m_main_report_list.m_report_detail_list.AddRange(rd_list);
                }
            }
        }
    }

    /// <summary>
    /// Loads one page of a second-level list from svr_report_detail_list. The type of the first
    /// parsed entry decides which cached list receives the page. Page one replaces the entries, and
    /// for the occupy, dragon fight and transport lists it first saves the previous m_update_time
    /// into m_last_updata_time; later pages are appended. Entries that fail ParseReportDetail are
    /// dropped.
    /// </summary>
    public static void CheckAndUpdateReportDetailList()
    {
        JSONObject json = null;
        DataTable dt = DataManager.GetTable("svr_report_detail_list");
        if (dt != null)
        {
            if (JSONObject.IsValid(dt.m_data))
            {
                json = dt.m_data;
                DetailReportList dml = new DetailReportList();
                dml.m_sum = (int)json["total_num"].l;
                dml.m_unread_num = (int)json["unread_num"].l;
                dml.m_cur_page = (int)json["cur_page"].l;
                // Game time of this load. It is stored in the chosen list, and
                // DetailReportListIsNeedUpdate compares it with the main list's time.
                dml.m_update_time = TimerManager.GameTime();
                List<ReportDetail> rd_list = new List<ReportDetail>();
                JSONObject report_json = json["entries"];
                for (int i = 0; i < report_json.list_count; ++i)
                {
                    ReportDetail rd = new ReportDetail();
                    // Only entries that parse fully are kept, so m_sum can be larger than the
                    // number of entries cached.
                    if (ParseReportDetail(report_json[i], ref rd))
                    {
                        rd_list.Add(rd);
                    }
                }
                dml.m_report_detail_list = rd_list;

                // An empty page cannot be routed, because the target list is chosen from the first
                // entry's type; it is logged and all caches stay as they were.
                if (rd_list.Count == 0)
                {
                    UnityEngine.Debug.LogError("no detail mail info");
                    return;
                }
                // Only the first entry's type is checked; the rest of the page goes to the same
                // list.
                int firstDetailListType = rd_list[0].m_type;
                switch (firstDetailListType)
                {
                    case (int)REPORT_TYPE.OCCUPY:
                    case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                        m_occupy_report_list.m_sum = dml.m_sum;
                        m_occupy_report_list.m_unread_num = dml.m_unread_num;
                        m_occupy_report_list.m_cur_page = dml.m_cur_page;
                        if (dml.m_cur_page == 1)
                        {
                            // Saved before m_update_time is overwritten below, so
                            // m_last_updata_time keeps the time of the previous load. For example,
                            // old 4000 and new 5000 leave last 4000 and update 5000.
                            m_occupy_report_list.m_last_updata_time = m_occupy_report_list.m_update_time;
                            m_occupy_report_list.m_report_detail_list = dml.m_report_detail_list;
                        }
                        else
                        {
                            m_occupy_report_list.m_report_detail_list.AddRange(dml.m_report_detail_list);
                        }
                        // Written after the page check in this branch, which keeps the saved old
                        // time above intact.
                        m_occupy_report_list.m_update_time = dml.m_update_time;
                        break;
                    case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                        m_visit_report_list.m_sum = dml.m_sum;
                        m_visit_report_list.m_unread_num = dml.m_unread_num;
                        m_visit_report_list.m_cur_page = dml.m_cur_page;
                        // The visit list takes the new time before the page check and keeps no
                        // previous time.
                        m_visit_report_list.m_update_time = dml.m_update_time;
                        if (dml.m_cur_page == 1)
                        {
                            m_visit_report_list.m_report_detail_list = dml.m_report_detail_list;
                        }
                        else
                        {
                            m_visit_report_list.m_report_detail_list.AddRange(dml.m_report_detail_list);
                        }
                        break;
                    case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                        m_dragon_fight_report_list.m_sum = dml.m_sum;
                        m_dragon_fight_report_list.m_unread_num = dml.m_unread_num;
                        m_dragon_fight_report_list.m_cur_page = dml.m_cur_page;
                        if (dml.m_cur_page == 1)
                        {
                            // Same order as the occupy branch: the previous time is saved before
                            // the new one is written.
                            m_dragon_fight_report_list.m_last_updata_time = m_dragon_fight_report_list.m_update_time;
                            m_dragon_fight_report_list.m_report_detail_list = dml.m_report_detail_list;
                        }
                        else
                        {
                            m_dragon_fight_report_list.m_report_detail_list.AddRange(dml.m_report_detail_list);
                        }
                        m_dragon_fight_report_list.m_update_time = dml.m_update_time;
                        break;
                    case (int)REPORT_TYPE.TRANSPORT:
                        m_transport_report_list.m_sum = dml.m_sum;
                        m_transport_report_list.m_unread_num = dml.m_unread_num;
                        m_transport_report_list.m_cur_page = dml.m_cur_page;
                        if (dml.m_cur_page == 1)
                        {
                            // Same order as the occupy branch, for the transport list.
                            m_transport_report_list.m_last_updata_time = m_transport_report_list.m_update_time;
                            m_transport_report_list.m_report_detail_list = dml.m_report_detail_list;
                        }
                        else
                        {
                            m_transport_report_list.m_report_detail_list.AddRange(dml.m_report_detail_list);
                        }
                        m_transport_report_list.m_update_time = dml.m_update_time;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Parses the single report in svr_report_info and, when the main list has an entry with the
    /// same id, puts the full report in its place. The entry's group unread_num and total_num are
    /// kept. A report that is not in the main list is parsed and then discarded.
    /// </summary>
    public static void ReportContentDetailUpdate()
    {
        JSONObject json = null;
        DataTable dt = DataManager.GetTable("svr_report_info");
        if (dt != null)
        {
            if (JSONObject.IsValid(dt.m_data))
            {
                json = dt.m_data;
                ReportDetail rd = new ReportDetail();
                ParseReportDetail(json, ref rd);
                for (int i = 0; i < m_main_report_list.m_report_detail_list.Count; ++i)
                {
                    ReportDetail rd_ml = m_main_report_list.m_report_detail_list[i];
                    if (rd_ml.m_id == rd.m_id)
                    {
                        ReportDetail rda = m_main_report_list.m_report_detail_list[i];
                        rd.m_unread_num = rda.m_unread_num;
                        rd.m_total_num = m_main_report_list.m_report_detail_list[i].m_total_num;
                        // RemoveAt followed by Insert at the same index keeps the entry's position
                        // in the list.
                        m_main_report_list.m_report_detail_list.RemoveAt(i);
                        m_main_report_list.m_report_detail_list.Insert(i, rd);
                        break;
                    }
                }
            }
        }
    }

    public static int GetUnreadReportNum()
    {
        return m_unread_num;
    }

    public static bool HasNewReport()
    {
        return m_has_new;
    }

    /// <summary>
    /// Builds the one-line summary for a main entry: title, content text and icons. They are chosen
    /// by report type and, within a type, by result and m_category. Results outside the handled
    /// codes usually fall back to the report's own m_title as content. Casts of m_param rely on the
    /// param class ParseReportDetail assigned for that type.
    /// </summary>
    private static ReportBrief ParseReportBrief(ReportDetail rd)
    {
        ReportBrief brief = new ReportBrief();
        brief.m_id = rd.m_id;
        brief.m_type = rd.m_type;
        brief.m_time = rd.m_time;
        brief.m_unread_num = rd.m_unread_num;
        brief.m_total_num = rd.m_total_num;
        // Empty by default; only the occupy branch sets a resource icon.
        brief.m_resource_icon = string.Empty;
        // Starts with the icon from GetReportResultIconName; the dragon fight, camp and
        // throne-state branches replace it.
        brief.m_icon_name = rd.m_self_result_icon_name;
        brief.m_result = rd.m_result;
        brief.m_init = rd.m_init;

        switch (rd.m_type)
        {
            case (int)REPORT_TYPE.THRONE_ATTACK:
                brief.m_title = DocmData.GetLabel(38147);
                // Within results 0 and 1, result 0 uses result icon 0 and result 1 uses icon 1.
                if (rd.m_result == 0 || rd.m_result == 1)
                {
                    if (rd.m_result == 0 || rd.m_result == 21)
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 0);
                    }
                    else
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 1);
                    }
                    // Category 1 names the attacked throne: the throne name of the world found by
                    // target server id, or the server id as text when no world entry exists.
                    if (rd.m_category == 1)
                    {
                        DocmBaseData.World world = default(DocmBaseData.World);
                        if (!DocmData.TryGetWorldById(rd.m_target_server_id, ref world))
                        {
                            world.throne_name = rd.m_target_server_id.ToString();
                        }
                        brief.m_content = DocmData.GetEscLabel(38155, DataUtil.GetFullUserName(world.throne_name, rd.m_target_kindom_id, string.Empty, false));
                    }
                    else
                    {
                        // Other categories name the attacking player, with kingdom and, when
                        // present, alliance; the last argument says whether an alliance name
                        // exists.
                        brief.m_content = DocmData.GetEscLabel(38157, DataUtil.GetFullUserName(rd.m_source_user_name, rd.m_source_kindom_id, rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                    }
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.IDOL_ATTACK:
                brief.m_title = DocmData.GetLabel(38147);
                // Same as the throne attack, except that category 1 names the target player, not a
                // throne.
                if (rd.m_result == 0 || rd.m_result == 1)
                {
                    if (rd.m_result == 0 || rd.m_result == 21)
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 0);
                    }
                    else
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 1);
                    }
                    if (rd.m_category == 1)
                    {
                        brief.m_content = DocmData.GetEscLabel(38155, DataUtil.GetFullUserName(rd.m_target_user_name,
                            rd.m_target_kindom_id, rd.m_target_alliance_name, !string.IsNullOrEmpty(rd.m_target_alliance_name)));
                    }
                    else
                    {
                        brief.m_content = DocmData.GetEscLabel(38157, DataUtil.GetFullUserName(rd.m_source_user_name
                            , rd.m_source_kindom_id, rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                    }
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.RALLY_WAR:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
                brief.m_title = DocmData.GetLabel(38147);
                // Rallies also accept result 21, which takes the same icon as result 0.
                if (rd.m_result == 0 || rd.m_result == 1 || rd.m_result == 21)
                {
                    if (rd.m_result == 0 || rd.m_result == 21)
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 0);
                    }
                    else
                    {
                        brief.m_result_icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 1);
                    }
                    if (rd.m_category == 1)
                    {
                        brief.m_content = DocmData.GetEscLabel(38296, DataUtil.GetFullUserName(rd.m_target_user_name
                            , rd.m_target_kindom_id, rd.m_target_alliance_name, !string.IsNullOrEmpty(rd.m_target_alliance_name)));
                    }
                    else
                    {
                        brief.m_content = DocmData.GetEscLabel(38297, DataUtil.GetFullUserName(rd.m_source_user_name, rd.m_source_kindom_id
                            , rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                    }
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.IDOL_SCOUT:
                brief.m_title = DocmData.GetLabel(38148);
                // Scout content names the other side: the target when the category is 1, the
                // source otherwise. Throne scouts use the world's throne name, with the server id
                // as fallback.
                if (rd.m_result == 0)
                {
                    if (rd.m_category == 1)
                    {
                        if (rd.m_type == (int)REPORT_TYPE.SCOUT_THRONE) {
                            DocmBaseData.World world = default(DocmBaseData.World);
                            if (!DocmData.TryGetWorldById(rd.m_target_server_id, ref world))
                            {
                                world.throne_name = rd.m_target_server_id.ToString();
                            }
                            brief.m_content = DocmData.GetEscLabel(38151, DataUtil.GetFullUserName(world.throne_name, rd.m_target_kindom_id, string.Empty, false));
                        }
                        else{
                            brief.m_content = DocmData.GetEscLabel(38151, DataUtil.GetFullUserName(rd.m_target_user_name, rd.m_target_kindom_id, rd.m_target_alliance_name, !string.IsNullOrEmpty(rd.m_target_alliance_name)));
                        }
                    }
                    else
                    {
                        if (rd.m_type == (int)REPORT_TYPE.SCOUT_THRONE) {
                            DocmBaseData.World world = default(DocmBaseData.World);
                            if (!DocmData.TryGetWorldById(rd.m_source_sever_id, ref world))
                            {
                                world.throne_name = rd.m_source_sever_id.ToString();
                            }
                            brief.m_content = DocmData.GetEscLabel(38153, DataUtil.GetFullUserName(world.throne_name , rd.m_source_kindom_id, string.Empty, false));
                        }
                        else{
                            brief.m_content = DocmData.GetEscLabel(38153, DataUtil.GetFullUserName(rd.m_source_user_name, rd.m_source_kindom_id, rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                        }
                    }
                }
                else if (rd.m_result == 31) {
                    if (rd.m_category == 1)
                    {
                        brief.m_content = DocmData.GetLabel(38468);
                        brief.m_title = DocmData.GetLabel(38468);
                    }
                    else {
                        brief.m_content = DocmData.GetEscLabel(38464, DataUtil.GetFullUserName(rd.m_source_user_name, rd.m_source_kindom_id, rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                        brief.m_title = DocmData.GetLabel(38465);
                    }
                }
                else
                {
                    // Any other scout result shows the report's own title as content.
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.RALLY_REINFORCE:
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
                brief.m_title = DocmData.GetLabel(38145);
                if (rd.m_result == 0)
                {
                    if (rd.m_category == 1)
                    {
                        brief.m_content = DocmData.GetEscLabel(38159, DataUtil.GetFullUserName(rd.m_target_user_name,
                            rd.m_target_kindom_id, rd.m_target_alliance_name, !string.IsNullOrEmpty(rd.m_target_alliance_name)));
                    }
                    else
                    {
                        brief.m_content = DocmData.GetEscLabel(38160, DataUtil.GetFullUserName(rd.m_source_user_name,
                            rd.m_source_kindom_id, rd.m_source_alliance_name, !string.IsNullOrEmpty(rd.m_source_alliance_name)));
                    }
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                brief.m_title = DocmData.GetLabel(38146);
                if (rd.m_result == 0)
                {
                    if (rd.m_category == 1)
                    {
                        // A transport to a garrison uses one fixed label as both title and
                        // content.
                        if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GARRISON)
                        {
                            brief.m_title = DocmData.GetLabel(38367);
                            brief.m_content = DocmData.GetLabel(38367);
                        }
                        else {
                            // Alliance and user name are first joined with '&' into label 76. That
                            // text becomes the name argument of the content label, with an empty
                            // alliance and no alliance flag.
                            brief.m_content = DocmData.GetEscLabel(38098, DataUtil.GetFullUserName(DocmData.GetEscLabel(76, rd.m_target_alliance_name + "&" + rd.m_target_user_name), rd.m_target_kindom_id, string.Empty, false));
                        }
                    }
                    else{
                        brief.m_content = DocmData.GetEscLabel(38100, DataUtil.GetFullUserName(DocmData.GetEscLabel(76, rd.m_source_alliance_name + "&" + rd.m_source_user_name), rd.m_source_kindom_id, string.Empty  , false));
                    }
                    
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                brief.m_title = DocmData.GetLabel(38144);
                // Result 0 shows the amount gained: gems for a gem mine, otherwise the first
                // resource with m_own above zero. For example, own values 0, 0, 500 and 200 show
                // 500 with the third resource's id. When all values are zero, 0 is shown with
                // resource id 0.
                if (rd.m_result == 0)
                {
                    long num = 0;
                    int resource_id = 0;
                    if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GEM_MINE)
                    {
                        ReportParamDispatch param = (ReportParamDispatch)rd.m_param;
                        num = param.m_gems_num;
                        resource_id = 6;
                    }
                    else {
                        List<Resource> resource_list = ((ReportParamDispatch)rd.m_param).m_resource_list;
                        // The loop stops at the first positive resource; later resources are not
                        // added in.
                        foreach (Resource r in resource_list)
                        {
                            if (r.m_own > 0)
                            {
                                num = r.m_own;
                                resource_id = r.m_id;
                                break;
                            }
                        }
                    }
                    brief.m_content = DocmData.GetEscLabel(60, Util.LongValueToString(num, 1));
                    brief.m_resource_icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, resource_id);
                }
                else
                {
                    brief.m_content = rd.m_title;
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                brief.m_title = DocmData.GetLabel(38323);
                ReportParamVisit rpv = (ReportParamVisit)rd.m_param;
                // Category 2 shows the target's reward. On a failed visit it instead forces the
                // brief's result to 1 and shows a fixed label. Other categories show the source's
                // reward.
                if (rd.m_category == 2)
                {
                    if (rpv.m_visit_result == true)
                    {
                        brief.m_content = DocmData.GetEscLabel(60, Util.LongValueToString(rpv.m_target_reward_num, 1));
                    }
                    else
                    {
                        brief.m_result = 1;
                        brief.m_content = DocmData.GetLabel(46071);
                    }
                }
                else
                {
                    brief.m_content = DocmData.GetEscLabel(60, Util.LongValueToString(rpv.m_source_reward_num, 1));
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                brief.m_title = DocmData.GetLabel(38365);
                ReportParamDragonAttack rphda = (ReportParamDragonAttack)rd.m_param;
                // Dragon fight replaces the result icon with one chosen by the report type.
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                // Content by priority: a max-level dragon shows a fixed label with reward icon 44,
                // and a challenger report shows a label without an icon. Otherwise the content is
                // '+ ' followed by the gained experience from Util.LongValueToCommaString, and
                // result 2 overrides that with a label and no icon.
                if (rphda.m_dragon.m_max_level)
                {
                    brief.m_content = DocmData.GetLabel(38374);
                    brief.m_content_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, 44);
                }
                else if (rphda.m_is_challenger_report == true)
                {
                    brief.m_content_icon_name = string.Empty;
                    brief.m_content = DocmData.GetLabel(38387);
                }
                else
                {
                    brief.m_content_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, 44);
                    brief.m_content = "+ " + Util.LongValueToCommaString(rphda.m_dragon.m_add_exp);
                    if (rd.m_result == 2)
                    {
                        brief.m_content = DocmData.GetLabel(38012);
                        brief.m_content_icon_name = string.Empty;
                    }
                }
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
            case (int)REPORT_TYPE.DRAGON_KILLED:
                brief.m_title = DocmData.GetLabel(38147);
                brief.m_content = rd.m_title;
                break;
            case (int)REPORT_TYPE.COLLECT_TAX:
                brief.m_title = DocmData.GetLabel(38347);
                brief.m_content = DocmData.GetLabel(38349);
                break;
            case (int)REPORT_TYPE.TOLLAGE:
                brief.m_title = DocmData.GetLabel(38347);
                brief.m_content = DocmData.GetLabel(38348);
                break;
            case (int)REPORT_TYPE.CAMP:
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                // Camp: any non-zero result uses one label for both title and content; result 0
                // puts the target x and y in the content.
                if (rd.m_result != 0)
                {
                    brief.m_title = DocmData.GetLabel(38394);
                    brief.m_content = DocmData.GetLabel(38394);
                }
                else
                {
                    brief.m_title = DocmData.GetLabel(38392);
                    brief.m_content = DocmData.GetEscLabel(38393, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                }
                break;
            // The four throne-state types share one title label and differ only in the content
            // label.
            case (int)REPORT_TYPE.THRONE_HANG:
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                brief.m_title = DocmData.GetLabel(38428);
                brief.m_content = DocmData.GetLabel(38422);
                break;
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                brief.m_title = DocmData.GetLabel(38428);
                brief.m_content = DocmData.GetLabel(38420);
                break;
            case (int)REPORT_TYPE.THRONE_INACTIVE:
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                brief.m_title = DocmData.GetLabel(38428);
                brief.m_content = DocmData.GetLabel(38424);
                break;
            case (int)REPORT_TYPE.THRONE_FLY:
                brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, rd.m_type);
                brief.m_title = DocmData.GetLabel(38428);
                brief.m_content = DocmData.GetLabel(38426);
            break;
            // Unknown types get an empty title and content but keep the icons set above.
            default:
                brief.m_title = string.Empty;
                brief.m_content = string.Empty;
                break;
        }
        return brief;
    }
    /// <summary>
    /// Finds a cached report by id. The main list is searched first, then the occupy, visit, dragon
    /// fight and transport lists. An entry with m_id -1 is returned when nothing matches. The main
    /// list holds only head reports, so older reports of a group are found only after their detail
    /// list was loaded.
    /// </summary>
    public static ReportDetail GetReportDetail(long report_id)
    {
        ReportDetail rd = new ReportDetail();
        rd.m_id = -1;

        foreach (ReportDetail detail in m_main_report_list.m_report_detail_list)
        {
            if (detail.m_id == report_id)
            {
                rd = detail;
                break;
            }
        }

        // Each later list is searched only while nothing was found, so a match in the main list
        // wins over the same id in a detail list.
        if (rd.m_id == -1)
        {
            foreach (ReportDetail detail in m_occupy_report_list.m_report_detail_list)
            {
                if (detail.m_id == report_id)
                {
                    rd = detail;
                    break;
                }
            }
        }

        if (rd.m_id == -1)
        {
            foreach (ReportDetail detail in m_visit_report_list.m_report_detail_list)
            {
                if (detail.m_id == report_id)
                {
                    rd = detail;
                    break;
                }
            }
        }

        if (rd.m_id == -1)
        {
            foreach (ReportDetail detail in m_dragon_fight_report_list.m_report_detail_list)
            {
                if (detail.m_id == report_id)
                {
                    rd = detail;
                    break;
                }
            }
        }

        if (rd.m_id == -1)
        {
            foreach (ReportDetail detail in m_transport_report_list.m_report_detail_list)
            {
                if (detail.m_id == report_id)
                {
                    rd = detail;
                    break;
                }
            }
        }
        return rd;
    }

    /// <summary>
    /// Parses the report in the svr_report_info table as an alliance or shared report when its id
    /// matches report_id. uid -1 sets the category from alliance ids; any other uid judges the
    /// report from that player's side. Returns m_id -1 when the table is missing, invalid or holds
    /// another report.
    /// </summary>
    public static ReportDetail GetOpReportDetail(long report_id,int uid)
    {
        ReportDetail rd = new ReportDetail();
        rd.m_id = -1;

        DataTable dt = DataManager.GetTable("svr_report_info");
        if (dt != null)
        {
            if (JSONObject.IsValid(dt.m_data))
            {
                // base[0] holds the report id, as ParseReportDetail reads it.
                long id = dt.m_data["base"][0].l;
                if (id == report_id) {
                    ParseReportDetail(dt.m_data, ref rd, true,uid);
                }
            }
        }

        return rd;
    }

    /// <summary>
    /// Posts a report to the world chat channel and then shows a floating tip. The message text
    /// depends on type, result and category, and types or results not handled here send empty
    /// content. Only ATTACK fills chat.m_param, as four fields joined by '#'. After sending, a tip
    /// from tips entry 182 is queued, and data:action_chat_time_update is broadcast with the
    /// alliance tick time.
    /// </summary>
    public static void ShareReport(ReportDetail report)
    {
        Chat chat = ChatModel.GetDefaultChat((int)CHANNEL_TYPE.WORLD);

        string desc = string.Empty;
        string param = string.Empty;

        switch (report.m_type)
        {
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
                // Throne attacks and throne rallies only pick between two fixed labels by
                // category.
                if (report.m_result == 0 || report.m_result == 1 || report.m_result == 21)
                {
                    if (report.m_category == 1)
                    {
                        desc = DocmData.GetLabel(31055);
                    }
                    else
                    {
                        desc = DocmData.GetLabel(31062);
                    }
                }
                break;
            case (int)REPORT_TYPE.IDOL_ATTACK:
                if (report.m_result == 0 || report.m_result == 1 || report.m_result == 21)
                {
                    if (report.m_category == 1)
                    {
                        desc = DocmData.GetLabel(31056);
                    }
                    else
                    {
                        desc = DocmData.GetLabel(31063);
                    }
                }
                break;
            case (int)REPORT_TYPE.RALLY_WAR:
                if (report.m_result == 0 || report.m_result == 1 || report.m_result == 21)
                {
                    if (report.m_category == 1)
                    {
                        // Shared names always use the current user's kingdom id from UserData, not
                        // the kingdom ids stored in the report.
                        desc = DocmData.GetEscLabel(31039, DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), report.m_target_alliance_name, !string.IsNullOrEmpty(report.m_target_alliance_name)));
                    }
                    else
                    {
                        desc = DocmData.GetEscLabel(31040, DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), report.m_source_alliance_name, !string.IsNullOrEmpty(report.m_source_alliance_name)));
                    }
                }
                break;
            case (int)REPORT_TYPE.ATTACK:
                if (report.m_result == 0 || report.m_result == 1 || report.m_result == 21)
                {
                    if (report.m_category == 1)
                    {
                        if (string.IsNullOrEmpty(report.m_target_alliance_name))
                        {
                            desc = DocmData.GetEscLabel(31021, DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), string.Empty, false));
                            // For example, target user id 5005 with full name text N gives
                            // '4#31021#5005#N'; the label id is the same one used for desc.
                            param = string.Empty + 4 + "#" +
                                     31021 + "#" +
                                     report.m_target_user_id + "#" +
                                     DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), string.Empty, false);
                        }
                        else
                        {
                            desc = DocmData.GetEscLabel(31021, DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), report.m_target_alliance_name, true));
                            param = string.Empty + 4 + "#" +
                                     31021 + "#" +
                                     report.m_target_user_id + "#" +
                                     DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), report.m_target_alliance_name, true);
                        }
                    }
                    else
                    {
                        // The passive side names the source player, again with or without
                        // alliance.
                        if (string.IsNullOrEmpty(report.m_source_alliance_name))
                        {
                            desc = DocmData.GetEscLabel(31020, DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), string.Empty, false));
                            param = string.Empty + 4 + "#" +
                                     31020 + "#" +
                                     report.m_source_user_id + "#" +
                                     DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), string.Empty, false);
                        }
                        else
                        {
                            desc = DocmData.GetEscLabel(31020, DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), report.m_source_alliance_name, true));
                            param = string.Empty + 4 + "#" +
                                     31020 + "#" +
                                     report.m_source_user_id + "#" +
                                     DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), report.m_source_alliance_name, true);
                        }
                    }
                }
                break;
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.IDOL_SCOUT:
                // Scouts use result 0 for a normal description and result 31 for two fixed labels;
                // other results send empty text.
                if (report.m_result == 0)
                {
                    if (report.m_category == 1)
                    {
                        desc = DocmData.GetEscLabel(31022, DataUtil.GetFullUserName(report.m_target_user_name, UserData.GetKindomId(), report.m_target_alliance_name, !string.IsNullOrEmpty(report.m_target_alliance_name)));
                    }
                    else
                    {
                        desc = DocmData.GetEscLabel(31023, DataUtil.GetFullUserName(report.m_source_user_name, UserData.GetKindomId(), report.m_source_alliance_name, !string.IsNullOrEmpty(report.m_source_alliance_name)));
                    }
                }
                else if (report.m_result == 31)
                {
                    if (report.m_category == 1)
                    {
                        desc = DocmData.GetLabel(31058);
                    }
                    else
                    {
                        desc = DocmData.GetLabel(31057);
                    }
                }
                break;
            case (int)REPORT_TYPE.DRAGON_KILLED:
                ReportParamDragonDispose rhd_killed = (ReportParamDragonDispose)report.m_param;
                if (rhd_killed.m_is_self)
                {
                    report.m_title = DocmData.GetLabel(31036);
                    // Only the first entry of the dragon hash is used; the loop breaks after one.
                    // An empty hash leaves desc empty.
                    foreach (int dragon_uid in rhd_killed.m_dragon_hash.Keys)
                    {
                        ReportParamCaptorDragon captor_dragon = rhd_killed.m_dragon_hash[dragon_uid];
                        desc = DocmData.GetEscLabel(31036, captor_dragon.m_name);
                        break;
                    }
                }
                else
                {
                    report.m_title = DocmData.GetLabel(31037);
                    desc = DocmData.GetEscLabel(31037, rhd_killed.m_captor.m_name);
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                ReportParamDragonAttack rphda = (ReportParamDragonAttack)report.m_param;
                if (report.m_result == 0)
                {
                    DocmBaseData.Tile tile = default(DocmBaseData.Tile);
                    // The tile name falls back to 'fake_tile_name' when the monster's wild id has
                    // no tile entry.
                    if (!DocmData.TryGetTileById(rphda.m_monster.m_wild_id, ref tile))
                    {
                        tile.name = "fake_tile_name";
                    }

                    // A monster at zero HP or below picks the first label, a surviving one the
                    // second; both take 'level&tile name' wrapped in label 43.
                    if (rphda.m_monster.m_current_hp <= 0)
                    {
                        desc = DocmData.GetEscLabel(31041, DocmData.GetEscLabel(43, rphda.m_monster.m_level + "&" + tile.name));
                    }
                    else
                    {
                        desc = DocmData.GetEscLabel(31051, DocmData.GetEscLabel(43, rphda.m_monster.m_level + "&" + tile.name));
                    }
                }
                // A challenger report replaces whatever text was chosen above.
                if (rphda.m_is_challenger_report)
                {
                    desc = DocmData.GetLabel(31053);
                }
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
                ReportParamDragonDispose rhd = (ReportParamDragonDispose)report.m_param;
                if (rhd.m_is_self)
                {
                    desc = DocmData.GetLabel(31049);
                }
                else
                {
                    desc = DocmData.GetLabel(31050);
                }
                break;
            case (int)REPORT_TYPE.COLLECT_TAX:
            case (int)REPORT_TYPE.TOLLAGE:
                ReportParamTax rpt = (ReportParamTax)report.m_param;
                if (report.m_type == (int)REPORT_TYPE.COLLECT_TAX)
                {
                    // Uses only the first tax resource amount; ParseTaxParam fills five.
                    desc = DocmData.GetEscLabel(31047, Util.LongValueToString(rpt.m_resource_list[0], 1));
                }
                else
                {
                    string king_name = rpt.m_king_name;
                    string content = king_name + "&" + Util.LongValueToString(rpt.m_resource_list[0], 1);
                    desc = DocmData.GetEscLabel(31048, content);
                }
                break;
        }

        // Written even when empty, so a type that set nothing sends an empty message that still
        // carries the report id.
        chat.m_param = param;
        chat.m_content = desc;
        chat.m_is_share_report = true;
        chat.m_report_id = report.m_id;

        ChatModel.SendMessage(chat);

        Hashtable param_ht = new Hashtable();
        param_ht.Add("alliance_time", ChatModel.GetAllianceTickTime());
        TipDetail td = new TipDetail();
        DocmBaseData.Tips tips_docm = default(DocmBaseData.Tips);
        // When tips entry 182 is missing, release builds show empty text and other builds an error
        // string with the id.
        if(!DocmData.TryGetTipsById(182, ref tips_docm)){
            if(Const.IS_RELEASE){
                tips_docm.content=string.Empty ;
            }else{
                tips_docm.content= "Docm error, id = 182";
            }
            
        }
        td.m_content = tips_docm.content;
        td.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)PLAYER_ICON_ID.ICON_REPORT);
        td.m_music = (int)MUSIC_ID.ALERT_INFO;
        td.m_tip_type = (int)Tip_Type.TIP_FLOAT_SERVER;
        td.m_content_type = (int)Tip_Content_Type.CONTENT_ID_REPORT_SHARE;
        TipModel.AddTips(td);

        MsgManager.Broadcast("data:action_chat_time_update", param_ht);
    }

    /// <summary>
    /// Fills rd from one report JSON object. Returns false when the object is invalid, the content
    /// fails to parse, or anything throws. The fixed arrays 'base', 'from', 'to' and 'name_info'
    /// give ids, coordinates, names and server and kingdom ids. Target names are then filled from
    /// local tables and the content is parsed into m_param. Category, result, icons, illustration
    /// and title follow in that order, because each step reads the ones before it.
    /// </summary>
    public static bool ParseReportDetail(JSONObject report_json, ref ReportDetail rd, bool alliance_report = false, int uid = -1)
    {
        if (!JSONObject.IsValid(report_json))
        {
            return false;
        }
        try
        {
            // base is [id, time, type, result].
            rd.m_id = report_json["base"][0].l;
            rd.m_time = report_json["base"][1].l;
            rd.m_type = (int)report_json["base"][2].l;
            rd.m_result = (int)report_json["base"][3].l;
            // m_has_read is set only when 'read' is present; otherwise it keeps the value rd came
            // in with.
            if (report_json.HasField("read"))
            {
                rd.m_has_read = ((int)report_json["read"].l == 1);
            }
            // from is [user id, city id, alliance id, wild type, wild level, index 5 unread here,
            // server id, kingdom id]; the last two are optional.
            rd.m_source_user_id = (int)report_json["from"][0].l;
            rd.m_source_city_id = (int)report_json["from"][1].l;
            // The city id is converted to map coordinates; the distance below uses both converted
            // positions.
            rd.m_source_coord = CityModel.IdToCoord(rd.m_source_city_id);
            rd.m_source_alliance_id = (int)report_json["from"][2].l;
            rd.m_source_wild_type = (int)report_json["from"][3].l;
            rd.m_source_wild_level = (int)report_json["from"][4].l;
            // The server id is read only when the array has at least 7 entries, and the kingdom id
            // only with 8. A missing kingdom id defaults to the current player's kingdom, and a
            // missing server id keeps rd's earlier value.
            if (report_json["from"].list_count > 6)
            {
                rd.m_source_sever_id = (int)report_json["from"][6].l;
            }
            if (report_json["from"].list_count > 7)
            {
                rd.m_source_kindom_id = (int)report_json["from"][7].l;
            }
            else {
                rd.m_source_kindom_id = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
            }
            // name_info holds the source user, city, alliance and server names at 0 to 3 and the
            // target's at 4 to 7.
            rd.m_source_user_name = report_json["name_info"][0].str;
            rd.m_source_city_name = report_json["name_info"][1].str;
            rd.m_source_alliance_name = report_json["name_info"][2].str;
            rd.m_source_server_name = report_json["name_info"][3].str;
            // to has the same layout as from, and its index 5 is read as the target tile type.
            rd.m_target_user_id = (int)report_json["to"][0].l;
            rd.m_target_city_id = (int)report_json["to"][1].l;
            rd.m_target_coord = CityModel.IdToCoord(rd.m_target_city_id);
            rd.m_target_alliance_id = (int)report_json["to"][2].l;
            rd.m_target_wild_type = (int)report_json["to"][3].l;
            rd.m_target_wild_level = (int)report_json["to"][4].l;
            rd.m_target_wild_tile_type = report_json["to"][5].I;
            if (report_json["to"].list_count > 6)
            {
                rd.m_target_server_id = (int)report_json["to"][6].l;
            }
            if (report_json["to"].list_count > 7)
            {
                rd.m_target_kindom_id = (int)report_json["to"][7].l;
            }
            else {
                rd.m_target_kindom_id = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
            }
            
            rd.m_target_user_name = report_json["name_info"][4].str;
            rd.m_target_city_name = report_json["name_info"][5].str;
            rd.m_target_alliance_name = report_json["name_info"][6].str;
            rd.m_target_server_name = report_json["name_info"][7].str;
            // m_init tells whether full content is present: has_content 1 gives true, any other
            // value false, and a missing field counts as true.
            if (report_json.HasField("has_content"))
            {
                rd.m_init = report_json["has_content"].I == 1 ? true : false;
            }
            else
            {
                rd.m_init = true;
            }
            rd.m_distance = MarchSelectModel.GetDistance(rd.m_source_coord, rd.m_target_coord);

            // The display type reads index 5 of 'to' again; see GetReportDisplayType.
            rd.m_display_type = GetReportDisplayType(report_json["to"], rd.m_type);

            rd.m_content_icon_name = string.Empty;
            rd.m_content = string.Empty;
            // True when the current user started the action.
            rd.m_is_self_active = (rd.m_source_user_id == UserData.GetUserId());

            // Target names for map targets come from local data, not the JSON. Wild type 0 uses
            // the tile at the target coordinates, GUARDIAN the guardian of the idol there,
            // GARRISON the manor name, and any other type except THRONE the tile of that wild
            // type. Where no user owns the target, the user name becomes that place name. THRONE
            // targets keep the names from the JSON.
            if (rd.m_target_wild_type == 0)
            {
                int source_type = MapModel.GetTileTypeByPos(rd.m_target_coord.m_x, rd.m_target_coord.m_y);
                DocmBaseData.Tile tile = default(DocmBaseData.Tile);
                if (!DocmData.TryGetTileById(source_type, ref tile))
                {
                    // 'fake_tile_name' is the fallback when no tile entry exists.
                    tile.name = "fake_tile_name";
                }
                rd.m_target_city_name = tile.name;
                if (rd.m_target_user_id == 0)
                {
                    rd.m_target_user_name = rd.m_target_city_name;
                }
            }
            else if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GUARDIAN) {
                // The idol id comes from the target position; the id as text is used when no
                // guardian entry exists.
                int idol_id = MapIdolModel.MapPosToIdolId(CityModel.CoordToId(rd.m_target_coord));
                DocmBaseData.Guardian guadian = default(DocmBaseData.Guardian);
                if (!DocmData.TryGuardianById(idol_id, ref guadian))
                {
                    guadian.name = idol_id.ToString();
                }
                rd.m_target_city_name = guadian.name;
                rd.m_target_user_name = rd.m_target_city_name;
            }
            else if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GARRISON)
            {
                // Garrison names come from ManorModel, using the wild type, the position id and
                // the target server id as text.
                rd.m_target_city_name = ManorModel.GetManorName(rd.m_target_wild_type, CityModel.CoordToId(rd.m_target_coord), rd.m_target_server_id.ToString());
                // Here the user name is replaced for any user id at or below zero; the tile
                // branches test for exactly zero.
                if (rd.m_target_user_id <= 0)
                {
                    rd.m_target_user_name = rd.m_target_city_name;
                }
            }
            else if (rd.m_target_wild_type !=  (int)WILD_ID.THRONE)
            {
                DocmBaseData.Tile tile = default(DocmBaseData.Tile);
                if (!DocmData.TryGetTileById(rd.m_target_wild_type, ref tile))
                {
                    tile.name = "fake_tile_name";
                }
                rd.m_target_city_name = tile.name;
                if (rd.m_target_user_id == 0)
                {
                    rd.m_target_user_name = rd.m_target_city_name;
                }
            }

            // For alliance and shared views, the category is set both before and after the content
            // is parsed.
            if (alliance_report == true)
            {
                if(uid == -1){
                    SetAllianceReportCategory(ref rd);
                } else {
                    SetShareReportCategory(ref rd, uid);
                }
            }

            // Full content goes through GetReportParam, and its failure makes the whole report
            // fail. Summary-only reports get empty params from GetFakeReportParam, so later casts
            // of m_param still find the expected class.
            if (rd.m_init == true)
            {
                if (GetReportParam(ref rd, report_json["content"]) == false)
                {
                    return false;
                }
            }
            else
            {
                GetFakeReportParam(ref rd, report_json["content"]);
            }

            if (alliance_report == true)
            {

                if(uid == -1){
                    SetAllianceReportCategory(ref rd);
                } else {
                    SetShareReportCategory(ref rd, uid);
                }
            }
            else
            {
                // The personal category must come after the param parse, because
                // SetAttackReinforceCategopy reads the helper lists in m_param. The alliance and
                // shared views do not use the param.
                SetReportCategory(ref rd);
            }
            
            // The result flip depends on the category just set, and the icon, illustration and
            // title steps below depend on the flipped result.
            FixReportResult(ref rd);

            switch (rd.m_type)
            {
                case (int)REPORT_TYPE.ATTACK:
                case (int)REPORT_TYPE.RALLY_WAR:
                case (int)REPORT_TYPE.RALLY_REINFORCE:
                case (int)REPORT_TYPE.THRONE_ATTACK:
                case (int)REPORT_TYPE.RALLY_WAR_THRONE:
                case (int)REPORT_TYPE.REINFORCE_THRONE:
                case (int)REPORT_TYPE.IDOL_ATTACK:
                    rd.m_type_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_TYPE, (int)REPORT_ICON_TYPE.ATTACK);
                    break;
                case (int)REPORT_TYPE.SCOUT:
                case (int)REPORT_TYPE.SCOUT_THRONE:
                case (int)REPORT_TYPE.IDOL_SCOUT:
                    rd.m_type_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_TYPE, (int)REPORT_ICON_TYPE.SCOUT);
                    break;
                case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                    // Dragon fight reports take the monster's icon as their type icon, so the
                    // monster must already be parsed into m_param.
                    ReportParamDragonAttack rphda = (ReportParamDragonAttack)rd.m_param;
                    rd.m_type_icon_name = rphda.m_monster.m_icon_name;
                    break;
                case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
                    break;
            }

            GetReportResultIconName(ref rd);
            GetReportIllust(ref rd);
            GetReportTitleDesc(ref rd);
            // Runs last, so in a shared view the captor check against uid replaces the m_is_self
            // that ParseDragonDispose set from the current user.
            SetShareDragonReport(alliance_report, uid, ref rd);
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            UnityEngine.Debug.LogError(e.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Sets m_self_result_icon_name, and for most types m_al_result_icon_name, from the report
    /// type. Attack and rally types choose the small alliance icon by result: 0 gives the WIN icon,
    /// anything else LOSE. The four throne-state types all use the THRONE_HANG icon, and unknown
    /// types share the occupy icon. Types that set only the self icon leave m_al_result_icon_name
    /// as it was.
    /// </summary>
    private static void GetReportResultIconName(ref ReportDetail rd)
    {
        switch (rd.m_type)
        {
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.IDOL_ATTACK:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 0);
                if (rd.m_result == 0)
                {
                    rd.m_al_result_icon_name = DataUtil.GetIconName(ICON_TYPE.ENERMY_ATTACK_RESULT_SMALL, (int)REPORT_DEFAULT_RESULT.WIN);
                }
                else
                {
                    rd.m_al_result_icon_name = DataUtil.GetIconName(ICON_TYPE.ENERMY_ATTACK_RESULT_SMALL, (int)REPORT_DEFAULT_RESULT.LOSE);
                }
                break;
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.IDOL_SCOUT:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 1);
                rd.m_al_result_icon_name = rd.m_self_result_icon_name;
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 2);
                rd.m_al_result_icon_name = rd.m_self_result_icon_name;
                break;
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.RALLY_REINFORCE:
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 3);
                rd.m_al_result_icon_name = rd.m_self_result_icon_name;
                break;
            case (int)REPORT_TYPE.RALLY_WAR:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 0);
                if (rd.m_result == 0)
                {
                    rd.m_al_result_icon_name = DataUtil.GetIconName(ICON_TYPE.ENERMY_ATTACK_RESULT_SMALL, (int)REPORT_DEFAULT_RESULT.WIN);
                }
                else
                {
                    rd.m_al_result_icon_name = DataUtil.GetIconName(ICON_TYPE.ENERMY_ATTACK_RESULT_SMALL, (int)REPORT_DEFAULT_RESULT.LOSE);
                }
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 0);
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
            case (int)REPORT_TYPE.DRAGON_KILLED:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 0);
                break;
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 4);
                rd.m_al_result_icon_name = rd.m_self_result_icon_name;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.FAKE_REPORT_VISIT);
                break;
            case (int)REPORT_TYPE.COLLECT_TAX:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 5);
                break;
            case (int)REPORT_TYPE.TOLLAGE:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 5);
                break;
            case (int)REPORT_TYPE.CAMP:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.CAMP);
                break;
            case (int)REPORT_TYPE.THRONE_HANG:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.THRONE_HANG);
            break;
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.THRONE_HANG);
            break;
            case (int)REPORT_TYPE.THRONE_INACTIVE:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.THRONE_HANG);
            break;
            case (int)REPORT_TYPE.THRONE_FLY:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, (int)REPORT_TYPE.THRONE_HANG);
            break;
            default:
                rd.m_self_result_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_RESULT, 4);
                rd.m_al_result_icon_name = rd.m_self_result_icon_name;
                break;
        }
    }

    /// <summary>
    /// Sets m_category from the current user's part in the report. OCCUPY is always TRAVEL, the
    /// sender is ACTIVE and the target is PASSIVE. For a user who is neither,
    /// SetAttackReinforceCategopy decides between ACTIVE and PASSIVE.
    /// </summary>
    private static void SetReportCategory(ref ReportDetail rd)
    {
        // OCCUPY is checked first, so an occupy report is TRAVEL even when the current user sent
        // it.
        if (rd.m_type == (int)REPORT_TYPE.OCCUPY)
        {
            rd.m_category = (int)REPORT_CATEGORY.TRAVEL;
        }
        else if (rd.m_source_user_id == UserData.GetUserId())
        {
            rd.m_category = (int)REPORT_CATEGORY.ACTIVE;
        }
        else if (rd.m_target_user_id == UserData.GetUserId())
        {
            rd.m_category = (int)REPORT_CATEGORY.PASSIVE;
        }
        else {
            bool flag = SetAttackReinforceCategopy(rd);
            if (flag == true)
            {
                rd.m_category = (int)REPORT_CATEGORY.ACTIVE;
            }
            else
            {
                rd.m_category = (int)REPORT_CATEGORY.PASSIVE;
            }
            
        }
    }

    /// <summary>
    /// Returns true (ACTIVE) unless the current user is listed as a defender helper of an
    /// attack-type report with result 0 or 1. Full reports are checked through the helper lists
    /// built by ParseAggressionParam, summary reports through the uid lists from
    /// ParseFakeAggressionParam. The defender side is checked first, so a user on both sides counts
    /// as passive. Every other type or result returns true.
    /// </summary>
    private static bool SetAttackReinforceCategopy(ReportDetail rd)
    {
        bool flag = true;
        if (rd.m_type == (int)REPORT_TYPE.ATTACK || 
            rd.m_type == (int)REPORT_TYPE.RALLY_WAR ||
            rd.m_type == (int)REPORT_TYPE.THRONE_ATTACK || 
            rd.m_type == (int)REPORT_TYPE.RALLY_WAR_THRONE || 
            rd.m_type == (int)REPORT_TYPE.IDOL_ATTACK)
        {
            if (rd.m_result == 0 || rd.m_result == 1)
            {
                // For these types m_param is a ReportParamAggression, assigned by GetReportParam
                // or GetFakeReportParam.
                ReportParamAggression rpa = (ReportParamAggression)rd.m_param;
                if (rd.m_init == true)
                {
                    for (int i = 0; i < rpa.m_helper_list.Count; ++i)
                    {
                        ReportWarHelper rwh = rpa.m_helper_list[i];
                        if (rwh.m_user_id == UserData.GetUserId())
                        {
                            return false;
                        }
                    }
                    for (int i = 0; i < rpa.m_attacker_helper_list.Count; ++i)
                    {
                        if (rpa.m_attacker_helper_list[i].m_user_id == UserData.GetUserId())
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < rpa.m_defender_reinforce_uid_list.Count; ++i)
                    {
                        if (rpa.m_defender_reinforce_uid_list[i] == UserData.GetUserId())
                        {
                            return false;
                        }
                    }
                    for (int i = 0; i < rpa.m_attacker_reinforce_uid_list.Count; ++i)
                    {
                        if (rpa.m_attacker_reinforce_uid_list[i] == UserData.GetUserId())
                        {
                            return true;
                        }
                    }
                }
            } 
        }
        return flag;
    }

    /// <summary>
    /// Alliance view: ACTIVE when the source belongs to the current user's alliance, PASSIVE when
    /// the target does; otherwise m_category is left unchanged.
    /// </summary>
    private static void SetAllianceReportCategory(ref ReportDetail rd)
    {
        if (rd.m_source_alliance_id == UserData.GetAllianceId())
        {
            rd.m_category = (int)REPORT_CATEGORY.ACTIVE;
        }
        else if (rd.m_target_alliance_id == UserData.GetAllianceId())
        {
            rd.m_category = (int)REPORT_CATEGORY.PASSIVE;
        }
    }

    /// <summary>
    /// Shared view: ACTIVE when uid sent the report, PASSIVE in every other case.
    /// </summary>
    private static void SetShareReportCategory(ref ReportDetail rd, int uid)
    {
        if (rd.m_source_user_id == uid)
        {
            rd.m_category = (int)REPORT_CATEGORY.ACTIVE;
        }
        else
        {
            rd.m_category = (int)REPORT_CATEGORY.PASSIVE;
        }
    }

    /// <summary>
    /// For attack-type reports seen from the PASSIVE side, results 0 and 1 swap, so the stored
    /// result reads from the viewer's side. For example, result 0 on a passive report becomes 1.
    /// Other results, categories and types are left as they are.
    /// </summary>
    private static void FixReportResult(ref ReportDetail rd)
    {
        if (rd.m_type == (int)REPORT_TYPE.ATTACK ||
            rd.m_type == (int)REPORT_TYPE.RALLY_WAR || 
            rd.m_type == (int)REPORT_TYPE.THRONE_ATTACK || 
            rd.m_type == (int)REPORT_TYPE.RALLY_WAR_THRONE || 
            rd.m_type == (int)REPORT_TYPE.IDOL_ATTACK)
        {
            if (rd.m_result == 0)
            {
                if (rd.m_category == (int)REPORT_CATEGORY.PASSIVE)
                {
                    rd.m_result = 1;
                }
            }
            else if (rd.m_result == 1)
            {
                if (rd.m_category == (int)REPORT_CATEGORY.PASSIVE)
                {
                    rd.m_result = 0;
                }
            }
        }
    }
     
    /// <summary>
    /// Gives summary-only reports (m_init false) an empty param object of the class that later code
    /// casts m_param to for each type. Attack types also read the reinforcer uid lists from the
    /// content, so their category can still be decided. Types not listed keep the m_param rd came
    /// in with.
    /// </summary>
    private static void GetFakeReportParam(ref ReportDetail rd, JSONObject content_json = null)
    {
        switch (rd.m_type)
        {
            case (int)REPORT_TYPE.TRANSPORT:
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.RALLY_REINFORCE:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                // Reinforce-like and transport types share ReportParamDispatch, so
                // GetOccupyReportList and GetReportIllust can cast them alike.
                ReportParamDispatch rpd_fake = new ReportParamDispatch( false);
                rd.m_param = rpd_fake;
                break;
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.IDOL_SCOUT:
            case (int)REPORT_TYPE.SCOUT_THRONE:
                ReportParamScout rsp_fake = new ReportParamScout();
                rd.m_param = rsp_fake;
                break;
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR:
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
            case (int)REPORT_TYPE.IDOL_ATTACK:
                ReportParamAggression rpa_fake = new ReportParamAggression();
                ParseFakeAggressionParam(content_json, ref rpa_fake);
                rd.m_param = rpa_fake;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                ReportParamDragonAttack rphla_fake = new ReportParamDragonAttack();
                rd.m_param = rphla_fake;
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
            case (int)REPORT_TYPE.DRAGON_KILLED:
                ReportParamDragonDispose rph_fake = new ReportParamDragonDispose();
                rd.m_param = rph_fake;
                break;
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
                ReportParamDispatch rpd_reinforce_fake = new ReportParamDispatch(false);
                rd.m_param = rpd_reinforce_fake;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                ReportParamVisit rpv_fake = new ReportParamVisit();
                rd.m_param = rpv_fake;
                break;
            case (int)REPORT_TYPE.COLLECT_TAX :
            case (int)REPORT_TYPE.TOLLAGE :
                ReportParamTax rpt_fake = new ReportParamTax();
                rd.m_param = rpt_fake;
                break;
            case (int)REPORT_TYPE.CAMP:
                ReportParamCamp rpc_fake = new ReportParamCamp();
                rd.m_param = rpc_fake;
                break;
            case (int)REPORT_TYPE.THRONE_HANG:
            case (int)REPORT_TYPE.THRONE_INACTIVE:
                ReportParamThroneState rpt_state = new ReportParamThroneState();
                rd.m_param = rpt_state;
                break;
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
            case (int)REPORT_TYPE.THRONE_FLY:
                ReportParamThroneState rpts_state = new ReportParamThroneState();
                rd.m_param = rpts_state;
                break;
        }
    }

    /// <summary>
    /// Parses full content into the param class for the report type and returns false when a parser
    /// fails. Most types parse only for results WIN, LOSE or 21; other results keep the empty
    /// object. Reinforce types also parse on result 11. Dragon dispose, tax, camp and THRONE_HANG
    /// or THRONE_INACTIVE always parse, and THRONE_HP_EMPTY and THRONE_FLY never read the content.
    /// </summary>
    private static bool GetReportParam(ref ReportDetail rd, JSONObject param_json)
    {
        bool flag = true;
        // Result 21 is treated as a full report here, as in GetReportTitleDesc.
        bool is_all_report = (rd.m_result == (int)REPORT_RESULT.WIN || rd.m_result == (int)REPORT_RESULT.LOSE
            || rd.m_result == 21);
        switch (rd.m_type)
        {
            case (int)REPORT_TYPE.TRANSPORT:
            case (int)REPORT_TYPE.OCCUPY:
            case (int)REPORT_TYPE.RALLY_REINFORCE:
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                ReportParamDispatch rpd = new ReportParamDispatch(false);
                if (is_all_report == true)
                {
                    flag = ParseDispatchParam(param_json, ref rpd);
                }
                rd.m_param = rpd;
                break;
            case (int)REPORT_TYPE.SCOUT:
            case (int)REPORT_TYPE.SCOUT_THRONE:
            case (int)REPORT_TYPE.IDOL_SCOUT:
                ReportParamScout rsp = new ReportParamScout();
                if (is_all_report)
                {
                    flag = ParseScoutParam(param_json, ref rsp, rd.m_type);
                    // Which scout parts are shown depends on what was scouted: a city, a throne,
                    // an idol, or any other wild target.
                    if (rd.m_display_type == REPORT_DISPLAY_TYPE.SCOUT_CITY)
                    {
                        UpdateCityScoutReportByScoutLevel(ref rsp);
                        // Buildings with the same id are merged into one row listing every level;
                        // see UpdateScoutBuildingList.
                        rsp.m_building_list = UpdateScoutBuildingList(rsp.m_building_list);
                    }
                    else if (rd.m_display_type == REPORT_DISPLAY_TYPE.SCOUT_THRONE || rd.m_display_type == REPORT_DISPLAY_TYPE.THRONE_SCOUT){
                        UpdateThroneScoutReportByScoutLevel(ref rsp);
                    }
                    else if(rd.m_display_type == REPORT_DISPLAY_TYPE.IDOL_SCOUT){
                        UpdataIdolScoutReportByScoutLevel(ref rsp);
                    }
                    else 
                    {
                        UpdateWildScoutReportByScoutLevel(ref rsp, rd);
                    }
                }
                rd.m_param = rsp;
                break;
            case (int)REPORT_TYPE.ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR:
            case (int)REPORT_TYPE.THRONE_ATTACK:
            case (int)REPORT_TYPE.RALLY_WAR_THRONE:
            case (int)REPORT_TYPE.IDOL_ATTACK:
                ReportParamAggression rpa = new ReportParamAggression();
                if (is_all_report)
                {
                    flag = ParseAggressionParam(param_json, ref rpa);
                }
                rd.m_param = rpa;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                ReportParamDragonAttack rphda = new ReportParamDragonAttack();
                if (is_all_report)
                {
                    flag = ParseDragonAttackParam(param_json, rd.m_source_user_id, ref rphda);
                    // The show flags decide which parts of the dragon fight report are visible:
                    // rewards, extra rewards, and the max-level notice when the dragon level is at
                    // or above the DRAGON_MAX_LEVEL buff total. The next bonus is shown while the
                    // monster still has HP.
                    if (rphda.m_reward_list.Count > 0)
                    {
                        rphda.m_show_attack_reward = true;
                    }
                    if (rphda.m_extra_list.Count > 0)
                    {
                        rphda.m_show_extra_reward = true;
                    }
                    int max_dragon_level = BuffModel.GetTotalBuff((int)BUFF_ID.DRAGON_MAX_LEVEL);
                    if (rphda.m_dragon.m_level >= max_dragon_level)
                    {
                        rphda.m_show_dragon_maxlevel = true;
                    }
                    if (rphda.m_monster.m_current_hp > 0)
                    {
                        rphda.m_show_next_bonus = true;
                    }
                }
                rd.m_param = rphda;
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
            case (int)REPORT_TYPE.DRAGON_KILLED:
                ReportParamDragonDispose rhd = new ReportParamDragonDispose();
                flag = ParseDragonDispose(param_json, ref rhd);
                rd.m_param = rhd;
                break;
            case (int)REPORT_TYPE.REINFORCE:
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
            case (int)REPORT_TYPE.REINFORCE_THRONE:
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH:
                ReportParamDispatch rpd_reinforce = new ReportParamDispatch(false);
                // Reinforce-type reports also carry content for result 11.
                if (rd.m_result == 11 || is_all_report)
                {
                    flag = ParseDispatchParam(param_json, ref rpd_reinforce);
                }
                rd.m_param = rpd_reinforce;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                ReportParamVisit rpv = new ReportParamVisit();
                if (is_all_report)
                {
                    flag = ParseVisitParam(param_json, ref rpv);
                }
                rd.m_param = rpv;
                break;
            case (int)REPORT_TYPE.COLLECT_TAX :
            case (int)REPORT_TYPE.TOLLAGE :
                ReportParamTax rpt = new ReportParamTax();
                // The tax parser returns nothing and has no catch of its own, so its exceptions
                // reach the catch in ParseReportDetail.
                ParseTaxParam(param_json, ref rpt);
                rd.m_param = rpt;
                break;
            case (int)REPORT_TYPE.CAMP:
                ReportParamCamp rpc = new ReportParamCamp();
                flag = ParseCampParam(param_json, ref rpc);
                rd.m_param = rpc;
                break;
            case (int)REPORT_TYPE.THRONE_HANG:
            case (int)REPORT_TYPE.THRONE_INACTIVE:
                ReportParamThroneState rpt_state = new ReportParamThroneState();
                flag = ParseThroneStateParam(param_json, ref rpt_state);
                rd.m_param = rpt_state;
                break;
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
            case (int)REPORT_TYPE.THRONE_FLY:
                ReportParamThroneState rpts_state = new ReportParamThroneState();
                rd.m_param = rpts_state;
                break;
        }
        return flag;
    }

    /// <summary>
    /// Chooses the illustration icon. Dragon killed, dragon release, tax and tollage displays get
    /// fixed icons whatever the result. The rest are picked first by result (0 or 21, 1, 11 for
    /// reinforce-like displays, 25, then anything else) and then by display type. Display types
    /// missing from a result's switch leave m_illust_icon_name unchanged.
    /// </summary>
    private static void GetReportIllust(ref ReportDetail rd)
    {
        if (rd.m_display_type == REPORT_DISPLAY_TYPE.DRAGON_KILLED)
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 9);
            return;
        }
        if (rd.m_display_type == REPORT_DISPLAY_TYPE.DRAGON_RELEASE)
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 8);
            return;
        }
        if (rd.m_display_type == REPORT_DISPLAY_TYPE.COLLECT_TAX)
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);
            return;
        }
        if (rd.m_display_type == REPORT_DISPLAY_TYPE.TOLLAGE)
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);
            return;
        }
        if (rd.m_result == 0 || rd.m_result == 21)
        {
            switch (rd.m_display_type)
            {
                case REPORT_DISPLAY_TYPE.ATTACK:
                case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
                    ReportParamAggression rpa = (ReportParamAggression)rd.m_param;
                    // Attacks on a garrison or wild type 111 choose by category. Otherwise a
                    // captured dragon on either side picks its own icon ahead of the default.
                    if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GARRISON || rd.m_target_wild_type == 111)
                    {
                        if (rd.m_category == 1)
                        {
                            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 44);
                        }
                        else
                        {
                            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 25);
                        }
                    }
                    else if (rpa.m_source_dragon_status || rpa.m_target_dragon_status)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 26);
                    }
                    else
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 1);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 34);
                    break;
                case REPORT_DISPLAY_TYPE.BATTLE:
                case REPORT_DISPLAY_TYPE.TRIBE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 14);
                    break;
                case REPORT_DISPLAY_TYPE.SCOUT_CITY:
                case REPORT_DISPLAY_TYPE.SCOUT_WILD:
                case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
                case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
                case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
                case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
                    if (rd.m_category == 1)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 3);
                    }
                    else
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 4);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_ASSIGN:
                case REPORT_DISPLAY_TYPE.THRONE_DISPATCH:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 5);
                    ReportParamDispatch rpd = (ReportParamDispatch)rd.m_param;
                    if (rd.m_result == 11 && rpd.m_dragon.m_has_dragon)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 31);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.REINFORCE:
                case REPORT_DISPLAY_TYPE.THRONE_REINFORCE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 5);
                    break;
                case REPORT_DISPLAY_TYPE.TRANSPORT:
                case REPORT_DISPLAY_TYPE.OCCUPY:
                case REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 6);
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_FIGHT:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 29);
                    break;
                case REPORT_DISPLAY_TYPE.RALLY_WAR:
                case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
                    ReportParamAggression rpa_rally = (ReportParamAggression)rd.m_param;
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 1);
                    // Rallies start with the default icon and switch to the dragon icon when
                    // either side's dragon was captured.
                    if (rpa_rally.m_source_dragon_status || rpa_rally.m_target_dragon_status)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 26);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.RALLY_REINFORCE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 5);
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_KILLED:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 9);
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_RELEASE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 8);
                    break;
                case REPORT_DISPLAY_TYPE.CAMP:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
                    break;
                case REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT:
                    // Throne-state reports pick the icon by their report type.
                    if (rd.m_type == (int)REPORT_TYPE.THRONE_HANG)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 25);
                    }
                    else if (rd.m_type == (int)REPORT_TYPE.THRONE_HP_EMPTY)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 2);
                    }
                    else if (rd.m_type == (int)REPORT_TYPE.THRONE_INACTIVE)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
                    }
                    else if (rd.m_type == (int)REPORT_TYPE.THRONE_FLY)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
                    }
                    break;
            }
        }
        else if (rd.m_result == 1)
        {
            // Result 1 has fewer cases; display types not listed here keep whatever icon they had.
            switch (rd.m_display_type)
            {
                case REPORT_DISPLAY_TYPE.ATTACK:
                case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
                    ReportParamAggression rpa = (ReportParamAggression)rd.m_param;
                    if (rpa.m_source_dragon_status || rpa.m_target_dragon_status)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 26);
                    }
                    else
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 2);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 35);
                    break;
                case REPORT_DISPLAY_TYPE.BATTLE:
                case REPORT_DISPLAY_TYPE.TRIBE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 16);
                    break;
                case REPORT_DISPLAY_TYPE.SCOUT_CITY:
                case REPORT_DISPLAY_TYPE.SCOUT_WILD:
                case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
                case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
                case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
                case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
                    if (rd.m_category == 1)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 3);
                    }
                    else
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 4);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.RALLY_WAR:
                case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 2);
                    ReportParamAggression rpa_rally = (ReportParamAggression)rd.m_param;
                    if (rpa_rally.m_source_dragon_status || rpa_rally.m_target_dragon_status)
                    {
                        rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 26);
                    }
                    break;
                case REPORT_DISPLAY_TYPE.RALLY_REINFORCE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 5);
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_KILLED:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 9);
                    break;
                case REPORT_DISPLAY_TYPE.DRAGON_RELEASE:
                    rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 8);
                    break;
            }
        }
        else if (rd.m_result == 11 && (rd.m_display_type == REPORT_DISPLAY_TYPE.REINFORCE || rd.m_display_type == REPORT_DISPLAY_TYPE.DRAGON_ASSIGN
            || rd.m_display_type == REPORT_DISPLAY_TYPE.THRONE_DISPATCH || rd.m_display_type == REPORT_DISPLAY_TYPE.THRONE_REINFORCE))
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 5);
        }
        else if (rd.m_result == 25)
        {
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 18);
        }
        else
        {
            // Any remaining result, including 11 on displays that are not reinforce-like, gets the
            // default icon.
            rd.m_illust_icon_name = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 7);
        }
    }

    /// <summary>
    /// Sets m_title and m_desc from the display type, whether the report has full results (WIN,
    /// LOSE or 21) and, for most types, m_category. Location arguments have the form
    /// 'name&amp;x&amp;y': a target named abc at (120, 45) gives 'abc&amp;120&amp;45'. Unknown
    /// display types get empty strings.
    /// </summary>
    private static void GetReportTitleDesc(ref ReportDetail rd)
    {
        string source_info = rd.m_source_user_name + "&" + rd.m_source_coord.m_x + "&" + rd.m_source_coord.m_y;
        string target_info = rd.m_target_user_name + "&" + rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y;
        // Same full-report rule as GetReportParam, so titles match whether content was parsed.
        bool is_all_report = (rd.m_result == (int)REPORT_RESULT.WIN || rd.m_result == (int)REPORT_RESULT.LOSE
            || rd.m_result == 21);
        switch (rd.m_display_type)
        {
            case REPORT_DISPLAY_TYPE.ATTACK:
            case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
            case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
                // Category 1 uses the target's location and other categories the source's; the
                // branch for other categories tests only result 0.
                if (is_all_report)
                {
                    if (rd.m_category == 1)
                    {
                        if (rd.m_result == 0 || rd.m_result == 21)
                        {
                            rd.m_title = DocmData.GetLabel(38065);
                            rd.m_desc = DocmData.GetEscLabel(38066, target_info);
                        }
                        else
                        {
                            rd.m_title = DocmData.GetLabel(38069);
                            rd.m_desc = DocmData.GetEscLabel(38070, target_info);
                        }
                    }
                    else if (rd.m_result == 0)
                    {
                        rd.m_title = DocmData.GetLabel(38077);
                        rd.m_desc = DocmData.GetEscLabel(38078, source_info);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38079);
                        rd.m_desc = DocmData.GetEscLabel(38080, source_info);
                    }
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38071);
                    rd.m_desc = DocmData.GetEscLabel(38072, target_info);
                }
                break;
            case REPORT_DISPLAY_TYPE.RALLY_WAR:
            case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
                if (is_all_report)
                {
                    if (rd.m_category == 1)
                    {
                        if (rd.m_result == 0 || rd.m_result == 21)
                        {
                            rd.m_title = DocmData.GetLabel(38290);
                        }
                        else
                        {
                            rd.m_title = DocmData.GetLabel(38291);
                        }
                    }
                    else if (rd.m_result == 0)
                    {
                        rd.m_title = DocmData.GetLabel(38292);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38293);
                    }
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38294);
                }
                break;
            case REPORT_DISPLAY_TYPE.BATTLE:
            case REPORT_DISPLAY_TYPE.TRIBE:
                if (is_all_report)
                {
                    if (rd.m_result == 0)
                    {
                        // Battle and tribe texts put the target wild level in front, for example
                        // '5&abc' for the title and '5&abc&120&45' for the description.
                        rd.m_title = DocmData.GetEscLabel(38160, rd.m_target_wild_level.ToString() + "&" + rd.m_target_user_name);
                        rd.m_desc = DocmData.GetEscLabel(38156, rd.m_target_wild_level.ToString() + "&" + target_info);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetEscLabel(38162, rd.m_target_wild_level.ToString() + "&" + rd.m_target_user_name);
                        rd.m_desc = DocmData.GetEscLabel(38155, rd.m_target_wild_level.ToString() + "&" + target_info);
                    }
                }
                else
                {
                    rd.m_title = DocmData.GetEscLabel(38163, rd.m_target_wild_level.ToString() + "&" + rd.m_target_user_name);
                    rd.m_desc = DocmData.GetEscLabel(38158, rd.m_target_wild_level.ToString() + "&" + target_info);
                }
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_FIGHT:
                if (is_all_report)
                {
                    ReportParamDragonAttack rphda = (ReportParamDragonAttack)rd.m_param;
                    rd.m_title = DocmData.GetLabel(38365);
                    // The experience gain uses plain ToString here, unlike the comma form in
                    // ParseReportBrief.
                    rd.m_content = "+ " + rphda.m_dragon.m_add_exp.ToString();
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38071);
                }
                // The reward icon is set for dragon fight whether or not the report has full
                // results.
                rd.m_content_icon_name = DataUtil.GetIconName(ICON_TYPE.REWARD, 44);
                break;
            case REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT:
                if (is_all_report)
                {
                    rd.m_title = DocmData.GetEscLabel(38161, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                    rd.m_desc = DocmData.GetEscLabel(38157, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                }
                else
                {
                    rd.m_title = DocmData.GetEscLabel(38185, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                    rd.m_desc = DocmData.GetEscLabel(38159, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                }
                break;
            case REPORT_DISPLAY_TYPE.SCOUT_CITY:
            case REPORT_DISPLAY_TYPE.SCOUT_WILD:
            case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
            case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
            case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
            case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
                if (is_all_report)
                {
                    if (rd.m_category == 1)
                    {
                        rd.m_title = DocmData.GetLabel(38081);
                        rd.m_desc = DocmData.GetEscLabel(38082, target_info);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38083);
                        rd.m_desc = DocmData.GetEscLabel(38084, source_info);
                    }
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38085);
                    rd.m_desc = DocmData.GetEscLabel(38086, target_info);
                }
                break;
            case REPORT_DISPLAY_TYPE.REINFORCE:
            case REPORT_DISPLAY_TYPE.RALLY_REINFORCE:
            case REPORT_DISPLAY_TYPE.THRONE_REINFORCE:
                if (is_all_report)
                {
                    // Passive reinforcements choose their title by target: garrison, wild type
                    // 111, or anything else.
                    if (rd.m_category == 1)
                    {
                        rd.m_title = DocmData.GetLabel(38090);
                    }
                    else if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GARRISON)
                    {
                        rd.m_title = DocmData.GetLabel(38353);
                    }
                    else if (rd.m_target_wild_type == 111)
                    {
                        rd.m_title = DocmData.GetLabel(38354);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38092);
                    }
                }
                else if (rd.m_result == 11)
                {
                    rd.m_title = DocmData.GetLabel(38283);
                }
                else if (rd.m_result == 12)
                {
                    rd.m_title = DocmData.GetLabel(38255);
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38268);
                }
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_ASSIGN:
            case REPORT_DISPLAY_TYPE.THRONE_DISPATCH:
                if (is_all_report)
                {
                    if (rd.m_category == 1)
                    {
                        rd.m_title = DocmData.GetLabel(38090);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38092);
                    }
                }
                else if (rd.m_result == 11)
                {
                    rd.m_title = DocmData.GetLabel(38284);
                }
                else if (rd.m_result == 12)
                {
                    rd.m_title = DocmData.GetLabel(38256);
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38268);
                }
                break;
            case REPORT_DISPLAY_TYPE.TRANSPORT:
                if (is_all_report)
                {
                    if (rd.m_category == 1)
                    {
                        // An active transport to a garrison uses fixed title and description
                        // labels, with no location.
                        if (rd.m_target_wild_type == (int)OCCUPY_WILD_TYPE.GARRISON)
                        {
                            rd.m_title = DocmData.GetLabel(38366);
                            rd.m_desc = DocmData.GetLabel(38367);
                        }
                        else
                        {
                            rd.m_title = DocmData.GetLabel(38269);
                            rd.m_desc = DocmData.GetEscLabel(38098, target_info);
                        }
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38099);
                        rd.m_desc = DocmData.GetEscLabel(38100, source_info);
                    }
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38270);
                    rd.m_desc = DocmData.GetEscLabel(38102, target_info);
                }
                break;
            case REPORT_DISPLAY_TYPE.OCCUPY:
                if (is_all_report)
                {
                    rd.m_title = DocmData.GetLabel(38104);
                    rd.m_desc = DocmData.GetEscLabel(38105, target_info);
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38106);
                    rd.m_desc = DocmData.GetEscLabel(38107, target_info);
                }
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_KILLED:
                ReportParamDragonDispose rhd_killed = (ReportParamDragonDispose)rd.m_param;
                if (rhd_killed.m_is_self)
                {
                    rd.m_title = DocmData.GetLabel(38281);
                }
                else
                {
                    rd.m_title = DocmData.GetLabel(38282);
                }
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_RELEASE:
                ReportParamDragonDispose rhd = (ReportParamDragonDispose)rd.m_param;
                ReportParamPlayerDragon rescue = rhd.m_rescue;
                // Dragon release titles depend on the result code (14, 16 or 15) and on who reads
                // the report. Result 15 also checks whether the current user is the rescuer and
                // whether the rescuer's uid is a key of the dragon list.
                if (rd.m_result == 14)
                {
                    if (rhd.m_is_self)
                    {
                        rd.m_title = DocmData.GetLabel(38274);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38275);
                    }
                }
                else if (rd.m_result == 16)
                {
                    if (rhd.m_is_self)
                    {
                        rd.m_title = DocmData.GetLabel(38272);
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38273);
                    }
                }
                else if (rd.m_result == 15)
                {
                    if (rhd.m_is_self)
                    {
                        rd.m_title = DocmData.GetLabel(38276);
                    }
                    else if (rescue.m_uid == UserData.GetUserId())
                    {
                        if (rhd.m_dragon_hash.ContainsKey((int)rescue.m_uid))
                        {
                            rd.m_title = DocmData.GetLabel(38278);
                        }
                        else
                        {
                            rd.m_title = DocmData.GetLabel(38312);
                        }
                    }
                    else
                    {
                        rd.m_title = DocmData.GetLabel(38277);
                    }
                }
                break;
            case REPORT_DISPLAY_TYPE.COLLECT_TAX:
                rd.m_title = DocmData.GetLabel(38347);
                rd.m_desc = DocmData.GetLabel(38349);
                break;
            case REPORT_DISPLAY_TYPE.TOLLAGE:
                rd.m_title = DocmData.GetLabel(38347);
                rd.m_desc = DocmData.GetLabel(38348);
                break;
            case REPORT_DISPLAY_TYPE.CAMP:
                rd.m_title = DocmData.GetLabel(38392);
                rd.m_desc = DocmData.GetEscLabel(38393, rd.m_target_coord.m_x + "&" + rd.m_target_coord.m_y);
                break;
            case REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT:
                // Each throne-state type sets the same title with its own description.
                if (rd.m_type == (int)REPORT_TYPE.THRONE_HANG)
                {
                    rd.m_title = DocmData.GetLabel(38428);
                    rd.m_desc = DocmData.GetLabel(38422);
                }
                if (rd.m_type == (int)REPORT_TYPE.THRONE_HP_EMPTY)
                {
                    rd.m_title = DocmData.GetLabel(38428);
                    rd.m_desc = DocmData.GetLabel(38420);
                }
                if (rd.m_type == (int)REPORT_TYPE.THRONE_INACTIVE)
                {
                    rd.m_title = DocmData.GetLabel(38428);
                    rd.m_desc = DocmData.GetLabel(38424);
                }
                if (rd.m_type == (int)REPORT_TYPE.THRONE_FLY)
                {
                    rd.m_title = DocmData.GetLabel(38428);
                    rd.m_desc = DocmData.GetLabel(38426);
                }
                break;
            default:
                rd.m_title = string.Empty;
                rd.m_desc = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Fills a dispatch param from content: the attacker's remaining troops, knight and dragon, the
    /// resource, reward and 'surprise' reward lists, and gems when 'gem' exists. Any exception is
    /// logged and gives false.
    /// </summary>
    private static bool ParseDispatchParam(JSONObject disp_json, ref ReportParamDispatch rdp)
    {
        if (!JSONObject.IsValid(disp_json))
        {
            return false;
        }
        try
        {
            rdp.m_troop_list = DataUtil.ParseTroopList(disp_json["attacker"]["lefttroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rdp.m_resource_list = DataUtil.ParseResourceList(disp_json["resource"]);
            rdp.m_reward_list = DataUtil.ParseRewardList(disp_json["reward"]);
            rdp.m_extra_reward_list = DataUtil.ParseRewardList(disp_json["surprise"]);
            rdp.m_knight = ParseReportKnight(disp_json["attacker"]["knight"], (int)MONSTER_SERIES_ICON.BASIC, false);
            rdp.m_dragon = ParseReportDragon(disp_json["attacker"]["dragon"], (int)MONSTER_SERIES_ICON.BASIC);
            if (disp_json.HasField("gem"))
            {
                rdp.m_gems_num = disp_json["gem"].I;
            }
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Fills a scout param from the 'info' object: knights, dragon, buffs, resources, buildings,
    /// troops, walls and the defender's reinforcements. Icons use info.series_id, or the BASIC
    /// series when it is absent.
    /// </summary>
    private static bool ParseScoutParam(JSONObject scout_json, ref ReportParamScout rsp, int report_type = 1)
    {
        if (!JSONObject.IsValid(scout_json))
        {
            return false;
        }
        try
        {
            rsp.m_scout_level = (int)scout_json["scoutlv"].l;
            JSONObject info_json = scout_json["info"];
            if (info_json.HasField("series_id"))
            {
                rsp.m_icon_series = info_json["series_id"].I;
            }
            else
            {
                rsp.m_icon_series = (int)MONSTER_SERIES_ICON.BASIC;
            }
            List<ReportKnight> knight_list = new List<ReportKnight>();
            // For every type except plain SCOUT, knights are forced into the TROOP position, so
            // all of them are kept below.
            bool force_add = (report_type != (int)REPORT_TYPE.SCOUT);
            JSONObject knight_json = info_json["knight"];
            if (JSONObject.IsValid(knight_json) && knight_json.type != JSONObject.Type.NULL && knight_json.list_count > 0)
            {
                for (int i = 0, size = knight_json.list_count; i < size; ++i)
                {
                    ReportKnight rk = ParseReportKnight(knight_json[i], rsp.m_icon_series, force_add);
                    // Only knights in position 4 or TROOP are listed.
                    if (rk.m_knight_pos == 4)
                    {
                        knight_list.Add(rk);
                    }
                    else if (rk.m_knight_pos == (int)KNIGHT_SKILL_ROLE.TROOP)
                    {
                        knight_list.Add(rk);
                    }
                }
            }
            rsp.m_knight = knight_list;
            rsp.m_dragon = ParseReportDragon(info_json["dragon"], rsp.m_icon_series);
            if (info_json.HasField("battle_buff"))
            {
                rsp.m_buff_list = ParseReportBuff(info_json["battle_buff"]);
            }
            rsp.m_resource_list = DataUtil.ParseScoutResourceList(info_json["resource"]);
            rsp.m_building_list = DataUtil.ParseBuildingBasicList(info_json["building"]);
            // Walks backwards so that RemoveAt does not shift entries not yet checked. Buildings
            // flagged m_without_level or with area type 3 are dropped.
            for (int i = rsp.m_building_list.Count - 1; i >= 0; --i)
            {
                BuildingAttribute ba = BuildingModel.GetBuildingAttribute(rsp.m_building_list[i].m_id);
                if (ba.m_without_level || ba.m_area_type == 3)
                {
                    rsp.m_building_list.RemoveAt(i);
                }
            }
            rsp.m_research_list = new List<ResearchBasic>();
            rsp.m_target_troop_list = DataUtil.ParseTroopList(info_json["troop"], rsp.m_icon_series);
            rsp.m_target_citywall_list = DataUtil.ParseCitywallList(info_json["fort"]);
            rsp.m_helper_list = new List<ReportWarHelper>();
            rsp.m_reinforce_troop_list = new List<TroopSize>();
            if (info_json.HasField("defender_reinforce"))
            {
                JSONObject helper_list = info_json["defender_reinforce"];
                for (int i = 0, size = helper_list.list_count; i < size; ++i)
                {
                    JSONObject helper_json = helper_list[i];
                    ReportWarHelper rwh = new ReportWarHelper();
                    rwh.m_user_id = (int)helper_json["player_uid"].l;
                    rwh.m_name = helper_json["player_name"].str;
                    rwh.m_coord = CityModel.IdToCoord((int)helper_json["player_spos"].l);
                    rwh.m_troop = new ReportWarTroopsResult();
                    rwh.m_troop.m_raw = ParseReportTroopList(helper_json["rawtroop"], rsp.m_icon_series);
                    rwh.m_troop.m_survive = ParseReportTroopList(helper_json["lefttroop"], rsp.m_icon_series);
                    // Scout content gives only raw and remaining troops for helpers; died and
                    // wounded become zero-count copies of the raw list.
                    rwh.m_troop.m_died = ProduceClearTroopList(rwh.m_troop.m_raw);
                    rwh.m_troop.m_wounded = ProduceClearTroopList(rwh.m_troop.m_raw);
                    rsp.m_helper_list.Add(rwh);
                }
                // Sums the remaining troops of all helpers by list position into one zero-filled
                // list of every game troop, then keeps only positions with a total above zero. For
                // example, helpers with 100 and 50 at the same position give 150, and positions
                // that stay at zero are left out.
                List<TroopSize> total_troop_list = ProduceEmptyTroopList();
                for (int i = 0, size = rsp.m_helper_list.Count; i < size; ++i)
                {
                    ReportWarHelper rwh = rsp.m_helper_list[i];
                    List<TroopSize> survive_list = rwh.m_troop.m_survive;
                    List<GameBaseData.Troop> game_troop_list = GameData.GetTroopList();
                    // Only positions present in both the helper list and the game troop table are
                    // added, so a longer helper list cannot index past the total list.
                    int loop = Mathf.Min(survive_list.Count, game_troop_list.Count);
                    for (int j = 0; j < loop; ++j)
                    {
                        TroopSize ts = total_troop_list[j];
                        ts.m_num = ts.m_num + survive_list[j].m_num;
                        total_troop_list[j] = ts;
                    }
                }
                for (int i = 0; i < total_troop_list.Count; ++i)
                {
                    if (total_troop_list[i].m_num > 0)
                    {
                        rsp.m_reinforce_troop_list.Add(total_troop_list[i]);
                    }
                }
            }
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
        }
        return false;
    }

    /// <summary>
    /// Adds up m_num over the list; an empty list gives 0.
    /// </summary>
    public static int GetTroopSum(List<TroopSize> troop_list)
    {
        int sum = 0;
        for (int i = 0; i < troop_list.Count; ++i)
        {
            sum += troop_list[i].m_num;
        }
        return sum;
    }

    /// <summary>
    /// Sets what a city scout report shows from the scout level, starting from ResetFlag. Higher
    /// levels add parts. Level one shows resources, two adds buildings, three walls, four troop
    /// type 1, and five raises troops and walls to 2. Six adds knights, seven reinforcements, eight
    /// raises troops and walls to 3, nine shows the dragon and ten adds dragon type 2. Levels not
    /// in the switch keep the reset values.
    /// </summary>
    private static void UpdateCityScoutReportByScoutLevel(ref ReportParamScout rsp)
    {
        rsp.ResetFlag();
        if (rsp.m_scout_level < 9)
        {
            for (int i = 0; i < rsp.m_research_list.Count; ++i)
            {
                ResearchBasic research = rsp.m_research_list[i];
                if (research.m_id == SCOUT_ID)
                {
                    UnityEngine.Debug.LogError("index ="+i+"research is " + rsp.m_research_list[i].m_name + "count"+rsp.m_research_list.Count);
                        rsp.m_research_list.RemoveAt(i);
                    break;
                }
            }
        }

        switch (rsp.m_scout_level)
        {
            case (int)SCOUT_TYPE.SCOUT_LEVEL_ONE:
                rsp.m_show_resource = true;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TWO:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_THREE:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_citywall_type = 1;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FOUR:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 1;
                rsp.m_show_citywall_type = 1;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FIVE:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 2;
                rsp.m_show_citywall_type = 2;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SIX:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 2;
                rsp.m_show_citywall_type = 2;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SEVEN:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 2;
                rsp.m_show_citywall_type = 2;
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_EIGHT:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 3;
                rsp.m_show_citywall_type = 3;
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_knight = true;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_NINE:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 3;
                rsp.m_show_citywall_type = 3;
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_knight = true;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TEN:
                rsp.m_show_building = true;
                rsp.m_show_resource = true;
                rsp.m_show_troop_type = 3;
                rsp.m_show_citywall_type = 3;
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_dragon = true;
                rsp.m_show_knight = true;
                rsp.m_show_dragon_type = 2;
                break;
        }
    }

    /// <summary>
    /// Idol scouts show only the description up to level three. Troop types rise from 1 at four to
    /// 3 at eight, knights appear at six, the dragon at nine, and ten adds dragon type 2.
    /// Buildings, resources and walls keep their ResetFlag values.
    /// </summary>
    private static void UpdataIdolScoutReportByScoutLevel(ref ReportParamScout rsp)
    {
        rsp.ResetFlag();
        switch (rsp.m_scout_level)
        {
            case (int)SCOUT_TYPE.SCOUT_LEVEL_ONE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TWO:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_THREE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FOUR:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 1;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FIVE:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 2;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SIX:
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_troop_type = 2;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SEVEN:
                rsp.m_show_troop_type = 2;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_EIGHT:
                rsp.m_show_troop_type = 3;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_NINE:
                rsp.m_show_troop_type = 3;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = true;
                rsp.m_show_knight =true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TEN:
                rsp.m_show_troop_type = 3;
                rsp.m_show_dragon = true;
                rsp.m_show_knight = true;
                rsp.m_show_dragon_type = 2;
                break;
        }
    }
    /// <summary>
    /// Throne scouts follow the idol steps but raise the reinforcement troop level (1 at four, 2 at
    /// five, 3 at eight) instead of the troop type.
    /// </summary>
    private static void UpdateThroneScoutReportByScoutLevel(ref ReportParamScout rsp)
    {
        rsp.ResetFlag();
        switch (rsp.m_scout_level)
        {
            case (int)SCOUT_TYPE.SCOUT_LEVEL_ONE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TWO:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_THREE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FOUR:
                rsp.m_show_scout_desc = true;
                rsp.m_show_reinforce_troop = 1;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FIVE:
                rsp.m_show_scout_desc = true;
                rsp.m_show_reinforce_troop = 2;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SIX:
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_reinforce_troop = 2;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SEVEN:
                rsp.m_show_reinforce_troop = 2;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false; 
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_EIGHT:
                rsp.m_show_reinforce_troop = 3;
                 rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = false;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_NINE:
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_scout_desc = true;
                rsp.m_show_dragon = true;
                rsp.m_show_knight = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TEN:
                rsp.m_show_reinforce_troop = 3;
                rsp.m_show_dragon = true;
                rsp.m_show_knight = true;
                rsp.m_show_dragon_type = 2;
                break;
        }
    }

    /// <summary>
    /// Wild scouts show troop types from level four (1, then 2 at five and 3 at eight) and the
    /// dragon from nine. After the switch, the troop part is turned off when no troops were
    /// reported, and barbarian villages never show the dragon or resources.
    /// </summary>
    private static void UpdateWildScoutReportByScoutLevel(ref ReportParamScout rsp, ReportDetail rd)
    {
        rsp.ResetFlag();
        switch (rsp.m_scout_level)
        {
            case (int)SCOUT_TYPE.SCOUT_LEVEL_ONE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TWO:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_THREE:
                rsp.m_show_scout_desc = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FOUR:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 1;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_FIVE:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 2;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SIX:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 2;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_SEVEN:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 2;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_EIGHT:
                rsp.m_show_scout_desc = true;
                rsp.m_show_troop_type = 3;
                rsp.m_show_dragon = false;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_NINE:
                rsp.m_show_troop_type = 3;
                rsp.m_show_dragon = true;
                break;
            case (int)SCOUT_TYPE.SCOUT_LEVEL_TEN:
                rsp.m_show_troop_type = 3;
                rsp.m_show_dragon = true;
                break;
        }
        // Runs after the level switch, so an empty troop list hides troops at any level.
        if (rsp.m_target_troop_list.Count == 0)
        {
            rsp.m_show_troop_type = 0;
        }
        if (rd.m_target_wild_tile_type == (int)TILE_TYPE.BARBARIAN_VILLAGE)
        {
            rsp.m_show_dragon = false;
            rsp.m_show_resource = false;
        }
    }

    /// <summary>
    /// Merges neighbouring entries with the same building id into one, listing their levels in
    /// m_extra_str. For example (id 3, level 5), (3, 7) and (8, 2) give (3, '5,7') and (8, '2').
    /// Only adjacent duplicates merge, so the input must already be grouped by id.
    /// </summary>
    private static List<BuildingBasic> UpdateScoutBuildingList(List<BuildingBasic> in_list)
    {
        List<BuildingBasic> out_list = new List<BuildingBasic>();
        BuildingBasic bb = new BuildingBasic();
        bb.m_id = -1;
        for (int i = 0,size =  in_list.Count; i < size; ++i)
        {
            if (bb.m_id != in_list[i].m_id)
            {
                // The -1 start entry is never added: the first building only replaces it.
                if (i != 0)
                    out_list.Add(bb);
                bb = in_list[i];
                bb.m_extra_str = bb.m_level.ToString();
            }
            else
            {
                bb.m_extra_str = bb.m_extra_str + "," + in_list[i].m_level;
            }
        }
        // Adds the last group; an empty input leaves bb at id -1 and adds nothing.
        if (bb.m_id > 0)
        { 
            out_list.Add(bb);
        }
        return out_list;
    }
    /// <summary>
    /// Reads only the reinforcer uid lists from a summary report's content. Both lists are created
    /// before reading, so they exist even when the fields are missing; invalid content leaves the
    /// param as constructed.
    /// </summary>
    private static void ParseFakeAggressionParam(JSONObject  aggr_json, ref ReportParamAggression  rap) {
        if (!JSONObject.IsValid(aggr_json))
        {
            return;
        }
        try
        {
            rap.m_attacker_reinforce_uid_list = new List<int>();
            rap.m_defender_reinforce_uid_list = new List<int>();
            if (aggr_json.HasField("attacker_reinforce_uid"))
            {
                for (int i = 0; i < aggr_json["attacker_reinforce_uid"].list_count; ++i)
                {
                    rap.m_attacker_reinforce_uid_list.Add(aggr_json["attacker_reinforce_uid"][i].I);
                }
            }
            if (aggr_json.HasField("defender_reinforce_uid"))
            {
                for (int i = 0; i < aggr_json["defender_reinforce_uid"].list_count; ++i)
                {
                    rap.m_defender_reinforce_uid_list.Add(aggr_json["defender_reinforce_uid"][i].I);
                }
            }
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
        }
    }
    /// <summary>
    /// Fills an attack param from full content. The 'attacker' and 'defender' parts give troops,
    /// knight, dragon, kill counts and buffs. 'all_attacker' and 'all_defender' give each side's
    /// totals, and helper lists come from 'defender_reinforce' and 'attacker_reinforce'. Each troop
    /// result is totalled and stripped of empty rows by StatReportWarTroopsResult. Plunder is split
    /// by carrying load; see GetResourceListByLoad.
    /// </summary>
    private static bool ParseAggressionParam(JSONObject aggr_json, ref ReportParamAggression rap)
    {
        if (!JSONObject.IsValid(aggr_json))
        {
            return false;
        }
        try
        {
            rap.m_resource_list = DataUtil.ParseResourceList(aggr_json["resource"]);
            rap.m_reward_list = DataUtil.ParseRewardList(aggr_json["reward"]);
            rap.m_extra_reward_list = DataUtil.ParseRewardList(aggr_json["surprise"]); 
            if (aggr_json.HasField("gem"))
            {
                rap.m_gems_num = aggr_json["gem"].I;
            }

            if (aggr_json.HasField("attacker_series_id"))
            {
                // Both series ids are read when the attacker one exists; otherwise both sides use
                // the BASIC series.
                rap.m_source_icon_series = aggr_json["attacker_series_id"].I;
                rap.m_target_icon_series = aggr_json["defender_series_id"].I;
            }
            else
            {
                rap.m_source_icon_series = (int)MONSTER_SERIES_ICON.BASIC;
                rap.m_target_icon_series = (int)MONSTER_SERIES_ICON.BASIC;
            }
            if (aggr_json.HasField("attacker_avatar"))
            {
                rap.m_source_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, aggr_json["attacker_avatar"].I);
                rap.m_target_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, aggr_json["defender_avatar"].I);
            }
            else
            {
                rap.m_source_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, 0);
                rap.m_target_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, 0);
            }
            JSONObject  attacker_json = aggr_json["attacker"];
            rap.m_source_troop_result = new ReportWarTroopsResult();
            rap.m_source_troop_result.m_raw = ParseReportTroopList(attacker_json["rawtroop"], rap.m_source_icon_series);
            rap.m_source_troop_result.m_survive = ParseReportTroopList(attacker_json["lefttroop"], rap.m_source_icon_series);
            rap.m_source_troop_result.m_died = ParseReportTroopList(attacker_json["deadtroop"], rap.m_source_icon_series);
            rap.m_source_troop_result.m_wounded = ParseReportTroopList(attacker_json["woundedtroop"], rap.m_source_icon_series);
            rap.m_source_troop_result = StatReportWarTroopsResult(rap.m_source_troop_result);
            rap.m_source_knight = ParseReportKnight(attacker_json["knight"], rap.m_source_icon_series);
            rap.m_source_dragon = ParseReportDragon(attacker_json["dragon"], rap.m_source_icon_series);
            // dragon_be_captured 1 sets the dragon status that GetReportIllust checks.
            rap.m_source_dragon_status = (attacker_json["dragon_be_captured"].l == 1);
            rap.m_source_troop_num = attacker_json["kill_troop_num"].l;
            rap.m_source_fort_num = attacker_json["kill_fort_num"].l;
            // Buff lists are always created, empty when 'buff' or 'troop_buff' is missing, so
            // later code can loop them.
            if (attacker_json.HasField("buff"))
            {
                rap.m_source_dragon_buff = ParseReportBuffList(attacker_json["buff"]["dragon"]);
                rap.m_source_research_buff = ParseReportBuffList(attacker_json["buff"]["research"]);
            }
            else
            {
                rap.m_source_dragon_buff = new List<BuffReward>();
                rap.m_source_research_buff = new List<BuffReward>();
            }
            if (attacker_json.HasField("troop_buff"))
            {
                rap.m_source_total_buff = ParseTroopCategoryBuff(attacker_json["troop_buff"]);
            }
            else
            {
                rap.m_source_total_buff = new List<ReportAttackTroopCategoryBuff>();
            }
            JSONObject  defender_json = aggr_json["defender"];

            // Defender walls are parsed once and appended both to the defender's result and to the
            // whole defending side's result, so troops and walls are listed and counted together.
            ReportWarTroopsResult defender_fort_result = new ReportWarTroopsResult();
            defender_fort_result.m_raw = ParseReportCitywallList(defender_json["rawfort"]);
            defender_fort_result.m_survive = ParseReportCitywallList(defender_json["leftfort"]);
            defender_fort_result.m_died = ParseReportCitywallList(defender_json["deadfort"]);
            defender_fort_result.m_wounded = ParseReportCitywallList(defender_json["woundedfort"]);

            rap.m_target_troop_result = new ReportWarTroopsResult();
            rap.m_target_knight = ParseReportKnight(defender_json["knight"],rap.m_target_icon_series);
            rap.m_target_troop_result.m_raw = ParseReportTroopList(defender_json["rawtroop"], rap.m_target_icon_series);
            rap.m_target_troop_result.m_survive = ParseReportTroopList(defender_json["lefttroop"], rap.m_target_icon_series);
            rap.m_target_troop_result.m_died = ParseReportTroopList(defender_json["deadtroop"], rap.m_target_icon_series);
            rap.m_target_troop_result.m_wounded = ParseReportTroopList(defender_json["woundedtroop"], rap.m_target_icon_series);
            // Appended before the stat call, so totals and force include walls and the four lists
            // stay the same length.
            rap.m_target_troop_result.m_raw.AddRange(defender_fort_result.m_raw);
            rap.m_target_troop_result.m_survive.AddRange(defender_fort_result.m_survive);
            rap.m_target_troop_result.m_died.AddRange(defender_fort_result.m_died);
            rap.m_target_troop_result.m_wounded.AddRange(defender_fort_result.m_wounded);
            rap.m_target_troop_result = StatReportWarTroopsResult(rap.m_target_troop_result);
            rap.m_target_dragon = ParseReportDragon(defender_json["dragon"], rap.m_target_icon_series);
            rap.m_target_dragon_status = (defender_json["dragon_be_captured"].l == 1);
            rap.m_target_troop_num = defender_json["kill_troop_num"].l;
            rap.m_target_fort_num = defender_json["kill_fort_num"].l;
            if (defender_json.HasField("buff"))
            {
                rap.m_target_dragon_buff = ParseReportBuffList(defender_json["buff"]["dragon"]);
                rap.m_target_research_buff = ParseReportBuffList(defender_json["buff"]["research"]);
            }
            else
            {
                rap.m_target_dragon_buff = new List<BuffReward>();
                rap.m_target_research_buff = new List<BuffReward>();
            }
            if (defender_json.HasField("troop_buff"))
            {
                rap.m_target_total_buff = ParseTroopCategoryBuff(defender_json["troop_buff"]);
            }
            else
            {
                rap.m_target_total_buff = new List<ReportAttackTroopCategoryBuff>();
            }

             // attacker_json is reused for the attacking side's totals.
             attacker_json = aggr_json["all_attacker"];
            rap.m_attacker_troop_result = new ReportWarTroopsResult();
            rap.m_attacker_troop_result.m_raw = ParseReportTroopList(attacker_json["rawtroop"], rap.m_source_icon_series);
            rap.m_attacker_troop_result.m_survive = ParseReportTroopList(attacker_json["lefttroop"], rap.m_source_icon_series);
            rap.m_attacker_troop_result.m_died = ParseReportTroopList(attacker_json["deadtroop"], rap.m_source_icon_series);
            rap.m_attacker_troop_result.m_wounded = ParseReportTroopList(attacker_json["woundedtroop"], rap.m_source_icon_series);
            rap.m_attacker_troop_result = StatReportWarTroopsResult(rap.m_attacker_troop_result);

            defender_json = aggr_json["all_defender"];
            rap.m_defender_troop_result = new ReportWarTroopsResult();
            rap.m_defender_troop_result.m_raw = ParseReportTroopList(defender_json["rawtroop"], rap.m_target_icon_series);
            rap.m_defender_troop_result.m_survive = ParseReportTroopList(defender_json["lefttroop"], rap.m_target_icon_series);
            rap.m_defender_troop_result.m_died = ParseReportTroopList(defender_json["deadtroop"], rap.m_target_icon_series);
            rap.m_defender_troop_result.m_wounded = ParseReportTroopList(defender_json["woundedtroop"], rap.m_target_icon_series);
            rap.m_defender_troop_result.m_raw.AddRange(defender_fort_result.m_raw);
            rap.m_defender_troop_result.m_survive.AddRange(defender_fort_result.m_survive);
            rap.m_defender_troop_result.m_died.AddRange(defender_fort_result.m_died);
            rap.m_defender_troop_result.m_wounded.AddRange(defender_fort_result.m_wounded);
            rap.m_defender_troop_result = StatReportWarTroopsResult(rap.m_defender_troop_result);

            // The attacker's share of the resources is its remaining load divided by the whole
            // attacking side's remaining load. For example, 300 of 1200 gives a quarter of each
            // resource.
            int total_load = DataUtil.GetTotalTroopLoad(rap.m_source_troop_result.m_survive);
            int total_load_all_source = DataUtil.GetTotalTroopLoad(rap.m_attacker_troop_result.m_survive);
            rap.m_source_troop_result.m_resource = GetResourceListByLoad(total_load, total_load_all_source, rap.m_resource_list);

            rap.m_helper_list = new List<ReportWarHelper>();
            if (aggr_json.HasField("defender_reinforce"))
            {
                JSONObject helper_list = aggr_json["defender_reinforce"];
                for (int i = 0, size = helper_list.list_count; i < size; ++i)
                {
                    JSONObject helper_json = helper_list[i];
                    ReportWarHelper rwh = new ReportWarHelper();
                    rwh.m_user_id = (int)helper_json["player_uid"].l;
                    rwh.m_name = helper_json["player_name"].str;
                    rwh.m_coord = CityModel.IdToCoord((int)helper_json["player_spos"].l);
                    rwh.m_troop = new ReportWarTroopsResult();
                    rwh.m_troop.m_raw = ParseReportTroopList(helper_json["rawtroop"], rap.m_target_icon_series);
                    rwh.m_troop.m_survive = ParseReportTroopList(helper_json["lefttroop"], rap.m_target_icon_series);
                    rwh.m_troop.m_died = ParseReportTroopList(helper_json["deadtroop"], rap.m_target_icon_series);
                    rwh.m_troop.m_wounded = ParseReportTroopList(helper_json["woundedtroop"], rap.m_target_icon_series);
                    rwh.m_troop = StatReportWarTroopsResult(rwh.m_troop);
                    rwh.m_kill_troop_num = helper_json["kill_troop_num"].l;
                    rwh.m_kill_fort_num = helper_json["kill_fort_num"].l;
                    int total_load_helper = DataUtil.GetTotalTroopLoad(rwh.m_troop.m_survive);
                    // Defender helpers are also measured against the attacking side's total load.
                    rwh.m_resource = GetResourceListByLoad(total_load_helper, total_load_all_source, rap.m_resource_list);

                    rap.m_helper_list.Add(rwh);
                }
            }

            rap.m_attacker_helper_list = new List<ReportWarHelper>();
            if (aggr_json.HasField("attacker_reinforce")) 
            {
                JSONObject helper_list = aggr_json["attacker_reinforce"];
                // An invalid attacker_reinforce value fails the whole parse.
                if (!JSONObject.IsValid(helper_list)) return false;

                for (int i = 0, size = helper_list.list_count; i < size; ++i)
                {
                    JSONObject helper_json = helper_list[i];
                    ReportWarHelper rwh = new ReportWarHelper();
                    rwh.m_user_id = (int)helper_json["player_uid"].l;
                    rwh.m_name = helper_json["player_name"].str;
                    rwh.m_coord = CityModel.IdToCoord((int)helper_json["player_spos"].l);
                    rwh.m_troop = new ReportWarTroopsResult();
                    rwh.m_troop.m_raw = ParseReportTroopList(helper_json["rawtroop"], rap.m_source_icon_series);
                    rwh.m_troop.m_survive = ParseReportTroopList(helper_json["lefttroop"], rap.m_source_icon_series);
                    rwh.m_troop.m_died = ParseReportTroopList(helper_json["deadtroop"], rap.m_source_icon_series);
                    rwh.m_troop.m_wounded = ParseReportTroopList(helper_json["woundedtroop"], rap.m_source_icon_series);
                    rwh.m_troop = StatReportWarTroopsResult(rwh.m_troop);
                    rwh.m_kill_troop_num = helper_json["kill_troop_num"].l;
                    rwh.m_kill_fort_num = helper_json["kill_fort_num"].l;
                    int total_load_helper = DataUtil.GetTotalTroopLoad(rwh.m_troop.m_survive);
                    rwh.m_resource = GetResourceListByLoad(total_load_helper, total_load_all_source, rap.m_resource_list);

                    rap.m_attacker_helper_list.Add(rwh);
                }
            }

            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    private static bool ParseTribleBattleParam(JSONObject aggr_json, ref ReportParamTribeBattle rap)
    {
        if (!JSONObject.IsValid(aggr_json))
        {
            return false;
        }
        try
        {
            rap.m_resource_list = DataUtil.ParseResourceList(aggr_json["resource"]);
            rap.m_reward_list = DataUtil.ParseRewardList(aggr_json["reward"]);

            JSONObject attacker_json = aggr_json["attacker"];
            rap.m_source_troop_result = new ReportWarTroopsResult();
            rap.m_source_troop_result.m_raw = ParseReportTroopList(attacker_json["rawtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_source_troop_result.m_survive = ParseReportTroopList(attacker_json["lefttroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_source_troop_result.m_died = ParseReportTroopList(attacker_json["deadtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_source_troop_result.m_wounded = ParseReportTroopList(attacker_json["woundedtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_source_troop_result = StatReportWarTroopsResult(rap.m_source_troop_result);

            JSONObject defender_json = aggr_json["defender"];
            defender_json = aggr_json["all_defender"];

            rap.m_defender_troop_result = new ReportWarTroopsResult();
            rap.m_defender_troop_result.m_raw = ParseReportTroopList(defender_json["rawtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_defender_troop_result.m_survive = ParseReportTroopList(defender_json["lefttroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_defender_troop_result.m_died = ParseReportTroopList(defender_json["deadtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_defender_troop_result.m_wounded = ParseReportTroopList(defender_json["woundedtroop"], (int)MONSTER_SERIES_ICON.BASIC);
            rap.m_defender_troop_result = StatReportWarTroopsResult(rap.m_defender_troop_result);
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Fills a dragon fight param. A missing 'reward', 'surprise', 'attacker' or 'defender' part
    /// gives empty objects instead of a failure. The reward list is parsed twice, into the normal
    /// and the challenger list. A kill_notice_owner other than 0 marks a challenger report.
    /// </summary>
    private static bool ParseDragonAttackParam(JSONObject dragon_attack_json, int attacker_uid, ref ReportParamDragonAttack rpha)
    {
        if (!JSONObject.IsValid(dragon_attack_json))
        {
            return false;
        }
        try
        {
            if (dragon_attack_json.HasField("reward"))
            {
                rpha.m_reward_list = DataUtil.ParseRewardList(dragon_attack_json["reward"]);
                rpha.m_challenger_reward_list = DataUtil.ParseRewardList(dragon_attack_json["reward"]);
            }
            else
            {
                rpha.m_reward_list = new List<Reward>();
                rpha.m_challenger_reward_list = new List<Reward>();
            }
            if (dragon_attack_json.HasField("surprise"))
            {
                rpha.m_extra_list = DataUtil.ParseRewardList(dragon_attack_json["surprise"]);
            }
            else
            {
                rpha.m_extra_list = new List<Reward>();
            }
            if (dragon_attack_json.HasField("kill_notice_owner"))
            {
                if (dragon_attack_json["kill_notice_owner"].I != 0)
                {
                    rpha.m_is_challenger_report = true;
                }
                else
                {
                    rpha.m_is_challenger_report = false;
                }
            }
            else
            {
                rpha.m_is_challenger_report = false;
            }
            if (dragon_attack_json.HasField("attacker"))
            {
                JSONObject attacker_json = dragon_attack_json["attacker"];
                rpha.m_dragon = ParseReportDragon(attacker_json["dragon"]);
                rpha.m_dragon_attack_info = ParseDragonAttackInfo(attacker_json["info"]);
            }
            else
            {
                rpha.m_dragon = new ReportDragon();
                rpha.m_dragon_attack_info = new DragonAttackInfo();
            }
            if (dragon_attack_json.HasField("defender"))
            {
                rpha.m_monster = ParseReportMonster(dragon_attack_json["defender"]);
            }
            else
            {
                rpha.m_monster = new ReportMonster();
            }

            // Bonuses come from HeroSkillModel.GetHeroComboEffect: the current bonus for a combo
            // level above zero, and the next bonus for the following level, which wraps to 0 after
            // the maximum.
            rpha.m_show_combo_effect = true;
            rpha.m_cur_bonus = 0.0f;
            if (rpha.m_dragon_attack_info.m_combo_level > 0)
            {
                rpha.m_cur_bonus = HeroSkillModel.GetHeroComboEffect(rpha.m_dragon_attack_info.m_combo_level);
            }
            // With max_combo_num 5, level 3 gives next 4, and level 5 gives (5+1) % 6 = 0, so
            // there is no next bonus.
            int next_combo_level = (rpha.m_dragon_attack_info.m_combo_level + 1) % (rpha.m_dragon_attack_info.m_max_combo_num + 1);
            rpha.m_next_bonus = 0.0f;
            if (next_combo_level > 0)
            {
                rpha.m_next_bonus = HeroSkillModel.GetHeroComboEffect(next_combo_level);
            }
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Fills a dragon capture or release param. It reads the captor (m_is_self when the captor is
    /// the current user), the optional rescuer, and the dragon_list object, whose keys are user ids
    /// mapped to player and dragon details. A key that is not an integer makes int.Parse throw, and
    /// the catch returns false.
    /// </summary>
    private static bool ParseDragonDispose(JSONObject dragon_dispose_json, ref ReportParamDragonDispose rhd)
    {
        if (!JSONObject.IsValid(dragon_dispose_json))
        {
            return false;
        }
        try
        {
            ReportParamPlayerDragon rpd_captor = ParsePlayerDragon(dragon_dispose_json["captor"]);
            rhd.m_captor = rpd_captor;
            if (rpd_captor.m_uid == UserData.GetUserId())
            {
                rhd.m_is_self = true;
            }
            if (dragon_dispose_json.HasField("saver"))
            {
                ReportParamPlayerDragon rpd_savor = ParsePlayerDragon(dragon_dispose_json["saver"]);
                rhd.m_rescue = rpd_savor;
            }
        
            if (dragon_dispose_json.HasField("dragon_list"))
            {
                Dictionary<int, ReportParamCaptorDragon> dragon_dic = new Dictionary<int, ReportParamCaptorDragon>();
                dragon_dispose_json = dragon_dispose_json["dragon_list"];
                JSONObject dragon_json = null;
                // Keys are read by position from the keys list, in step with keys_count.
                BetterList<string> dragon_list_key = dragon_dispose_json.keys;

                for (int i = 0, size = dragon_dispose_json.keys_count; i < size; ++i)
                {
                    string key = dragon_list_key[i];
                    int tmp_uid = int.Parse(key);
                    dragon_json = dragon_dispose_json[key];
                    ReportParamCaptorDragon dragon_rp = new ReportParamCaptorDragon();
                    dragon_rp.m_alnick = dragon_json["al_nick"].str;
                    dragon_rp.m_name = dragon_json["uname"].str;
                    dragon_rp.m_dragon_lv = (int)dragon_json["dragon_lv"].l;
                    dragon_rp.m_dragon_name = dragon_json["dragon_name"].str;

                    if (dragon_json.HasField("ksid"))
                    {
                        dragon_rp.m_ksid = dragon_json["ksid"].I;
                    }
                    else {
                        // A missing ksid defaults to the current user's kingdom.
                        dragon_rp.m_ksid = UserData.GetKindomId();
                    }
                    // Dictionary.Add throws on a repeated uid, which also ends in the catch.
                    dragon_dic.Add(tmp_uid, dragon_rp);
                }
                rhd.m_dragon_hash = dragon_dic;
            }
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Reads uid, alliance nick, name and kingdom id of one player. The kingdom defaults to the
    /// current user's, and an invalid object returns an empty record.
    /// </summary>
    private static ReportParamPlayerDragon ParsePlayerDragon(JSONObject player_json) {
        ReportParamPlayerDragon rpd = new ReportParamPlayerDragon();
        if (!JSONObject.IsValid(player_json))
        {
            return rpd;
        }
        rpd.m_uid = player_json["uid"].l;
        rpd.m_alnick = player_json["al_nick"].str;
        rpd.m_name = player_json["uname"].str;
        if (player_json.HasField("ksid"))
        {
            rpd.m_ksid = player_json["ksid"].I;
        }
        else
        {
            rpd.m_ksid = UserData.GetKindomId();
        }
        return rpd;
    }

    /// <summary>
    /// Throne state content carries only last_time, stored as an int.
    /// </summary>
    private static bool ParseThroneStateParam(JSONObject throne_json, ref ReportParamThroneState rpts)
    {
        if (!JSONObject.IsValid(throne_json))
        {
            return false;
        }
        try
        {
            rpts.m_time = (int)throne_json["last_time"].l;
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Reads the attacker's dragon, knight and remaining troops from camp content. has_dragon is
    /// true only for a dragon level above zero. has_knight follows the parsed knight when its id is
    /// zero or more. A missing 'lefttroop' leaves m_troop as constructed.
    /// </summary>
    private static bool ParseCampParam(JSONObject camp_json, ref ReportParamCamp  rpc) {
        if (!JSONObject.IsValid(camp_json))
        {
            return false;
        }
        try
        {
            // camp_json is replaced by its 'attacker' child, so every field below is read from
            // there.
            camp_json = camp_json["attacker"];
            if (camp_json.HasField("dragon"))
            {
                rpc.m_dragon = ParseReportDragon(camp_json["dragon"], (int)MONSTER_SERIES_ICON.BASIC);
                if (rpc.m_dragon.m_level > 0)
                    rpc.m_has_dragon = true;
                else
                    rpc.m_has_dragon = false;
            }
            else {
                rpc.m_has_dragon = false;
                rpc.m_dragon = new ReportDragon();
            }
            if (camp_json.HasField("knight"))
            {
                rpc.m_knight = ParseReportKnight(camp_json["knight"], (int)MONSTER_SERIES_ICON.BASIC, false);
                if (rpc.m_knight.m_id >= 0 ) rpc.m_has_knight = rpc.m_knight.m_has_knight;
            }
            else
            {
                rpc.m_has_knight = false;
                rpc.m_knight = new ReportKnight();
            }
            if (camp_json.HasField("lefttroop"))
            {
                rpc.m_troop = DataUtil.ParseTroopList(camp_json["lefttroop"], (int)MONSTER_SERIES_ICON.BASIC);
            }
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
               Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }

    /// <summary>
    /// Fills a tax or tollage param. King details come from the optional king_info. When ksid is
    /// absent, the kingdom, server and throne server ids default to the current user's.
    /// tax_resource must hold at least five values, read by index. The optional tax_rank list gives
    /// uid, alliance nick, name and gold for each entry.
    /// </summary>
    private static void ParseTaxParam(JSONObject tax_json, ref ReportParamTax  rpt) {
        if(tax_json.HasField("king_info"))
        {
            rpt.m_king_uid = tax_json["king_info"]["uid"].l;
            rpt.m_king_avatar = tax_json["king_info"]["avatar"].I;
            rpt.m_king_vip_level = tax_json["king_info"]["vip_level"].I;
            rpt.m_king_name = tax_json["king_info"]["uname"].str;
            rpt.m_king_alnick = tax_json["king_info"]["alnick"].str;
            rpt.m_king_pos = tax_json["king_info"]["city_pos"].I;
            if(tax_json["king_info"].HasField("ksid")){
                rpt.m_ksid = tax_json["king_info"]["ksid"].I;
                rpt.m_sid = tax_json["king_info"]["sid"].I;
                rpt.m_throne_sid = tax_json["king_info"]["throne_sid"].I;
            }else{
                rpt.m_ksid = UserData.GetKindomId();
                rpt.m_sid = UserData.GetServerId();
                rpt.m_throne_sid = UserData.GetServerId();
            }
            
        }
        List<long> resource_list = new List<long>();
        // Exactly five values are read; a shorter array fails the parse.
        for (int i = 0; i < 5; ++i)
        {
            resource_list.Add(tax_json["tax_resource"][i].l);
        }
        rpt.m_resource_list = resource_list;

        List<TaxRank> rank_list = new List<TaxRank>();

        if (tax_json.HasField("tax_rank"))
        {
            for (int i = 0; i < tax_json["tax_rank"].list_count; ++i)
            {
                TaxRank tr = new TaxRank();
                tr.m_uid = (int)tax_json["tax_rank"][i]["uid"].l;
                tr.m_al_nick = tax_json["tax_rank"][i]["alnick"].str;
                tr.m_uname = tax_json["tax_rank"][i]["uname"].str;
                tr.m_gold_num = tax_json["tax_rank"][i]["gold_num"].l;
                rank_list.Add(tr);
            }          
        }
        rpt.m_tax_rank_list = rank_list;       
    }

    /// <summary>
    /// visit_result 1 means success; the two reward amounts and the avatars are read as ints.
    /// </summary>
    private static bool ParseVisitParam(JSONObject visit_json, ref ReportParamVisit rpv)
    {
        if (!JSONObject.IsValid(visit_json))
        {
            return false;
        }
        try
        {
            rpv.m_visit_result = (int)visit_json["visit_result"].l == 1;
            rpv.m_source_reward_num = (int)visit_json["source_reward_num"].l;
            rpv.m_target_reward_num = (int)visit_json["target_reward_num"].l;
            rpv.m_source_avatar = (int)visit_json["source_avatar"].l;
            rpv.m_target_avatar = (int)visit_json["target_avatar"].l;
            return true;
        }
        catch (Exception e)
        {
            if (e != null && string.IsNullOrEmpty(e.Message))
            {
                Debuger.LogError(e.Message);
            }
            else
            {
                Debuger.LogError("Exception null");
            }
            return false;
        }
    }
    /// <summary>
    /// Each key of troop_buff must name a REPORT_TROOP_CATEGORY value; otherwise Enum.Parse throws
    /// and the aggression parse fails. The result is sorted by the enum's numeric value, so
    /// categories appear in the same order whatever the JSON key order.
    /// </summary>
    private static List<ReportAttackTroopCategoryBuff> ParseTroopCategoryBuff(JSONObject buff_json)
    {
        List<ReportAttackTroopCategoryBuff> attack_troop_category_buff_list = new List<ReportAttackTroopCategoryBuff>();
        BetterList<string> category_list = buff_json.keys;
        for(int i=0,size = buff_json.keys_count;i<size;i++){
            ReportAttackTroopCategoryBuff attack_troop_category_buff = new ReportAttackTroopCategoryBuff();
            string categroy_string = category_list[i];
            REPORT_TROOP_CATEGORY category = (REPORT_TROOP_CATEGORY)Enum.Parse(typeof(REPORT_TROOP_CATEGORY), categroy_string);
            attack_troop_category_buff.m_category = category;
            attack_troop_category_buff.m_buff_category_list = ParseCategoryDetailBuff(buff_json[categroy_string]);
            attack_troop_category_buff_list.Add(attack_troop_category_buff);
        }
        attack_troop_category_buff_list.Sort((ReportAttackTroopCategoryBuff x, ReportAttackTroopCategoryBuff y) => { return ((int)x.m_category).CompareTo((int)y.m_category); });
        return attack_troop_category_buff_list; 
    }

    /// <summary>
    /// Builds one entry per TROOP_BUFF_CATEGORY, reading the array whose key is that value's name.
    /// The loop casts 0 to count-1 to the enum, so it needs those values to be consecutive from 0,
    /// and every such key must exist in buff_json.
    /// </summary>
    private static List<ReportAttackCategoryBuff> ParseCategoryDetailBuff(JSONObject buff_json)
    {
        List<ReportAttackCategoryBuff> category_detail_buff_list = new List<ReportAttackCategoryBuff>();
        for (int i = 0; i < Enum.GetValues(typeof(TROOP_BUFF_CATEGORY)).Length; ++i)
        {
            ReportAttackCategoryBuff category_detail_buff = new ReportAttackCategoryBuff();
            string category_string = ((TROOP_BUFF_CATEGORY)i).ToString();
            TROOP_BUFF_CATEGORY category = (TROOP_BUFF_CATEGORY)Enum.Parse(typeof(TROOP_BUFF_CATEGORY), category_string);
            category_detail_buff.m_category = category;
            List<int> buff_val_list = new List<int>();
            for(int j=0,size = buff_json[category_string].list_count;j<size;j++){
                buff_val_list.Add(buff_json[category_string][j].I);
            }
            category_detail_buff.m_buff_val_list = buff_val_list;
            category_detail_buff_list.Add(category_detail_buff);
        }
        return category_detail_buff_list;
    }

    /// <summary>
    /// Each element is a pair [buff id, value], turned into a BuffReward by BuffInfoModel.
    /// </summary>
    private static List<BuffReward> ParseReportBuffList(JSONObject json_list) {
        List<BuffReward> buff_reward_list = new List<BuffReward>();
        for (int i = 0,size = json_list.list_count; i < size; ++i)
        {
            BuffReward br = BuffInfoModel.GetBuffRewardInfo(json_list[i][0].I, json_list[i][1].I);
            buff_reward_list.Add(br);
        }
        return buff_reward_list;
    }

    /// <summary>
    /// Turns a count array into TroopSize rows whose array index is the troop id. Only as many rows
    /// as both the array and the game troop table have are made. A non-array or invalid input gives
    /// an empty list. Rows keep zero counts and are sorted by DataUtil.SortTroop.
    /// </summary>
    private static List<TroopSize> ParseReportTroopList(JSONObject json_list, int series = (int)MONSTER_SERIES_ICON.BASIC)
    {
        List<TroopSize> troop_ts_list = new List<TroopSize>();
        List<GameBaseData.Troop> game_troop_list = GameData.GetTroopList();
        if (JSONObject.IsValid(json_list))
        {
            if (json_list.type == JSONObject.Type.ARRAY)
            {
                // Caps the loop at the game troop table, so extra server entries are ignored.
                int loop = Mathf.Min(json_list.list_count, game_troop_list.Count); 
                for (int i = 0; i < loop; ++i)
                {
                    TroopSize ts = new TroopSize();
                    ts.m_id = i;
                    ts.m_num = (int)json_list[i].l;
                    ts.m_force = game_troop_list[i].a.a9;
                    ts.m_tier = game_troop_list[i].a.a6;
                    ts.m_ethnicity = game_troop_list[i].a.a23;
                    ts.m_category = game_troop_list[i].a.a5;
                    // The BASIC series uses the plain troop icon; other series use a
                    // series-specific icon.
                    if (series == (int)MONSTER_SERIES_ICON.BASIC)
                        ts.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, ts.m_id);
                    else
                        ts.m_icon_name = DataUtil.GetSeriesIconName(ICON_TYPE.EVIL_TROOP, series, ts.m_id);
                    DocmBaseData.Troop troop = default(DocmBaseData.Troop);
                    if (!DocmData.TryGetTroopById(ts.m_id, ref troop))
                    {
                        // A missing name falls back to series*1000+id; for example, series 2 and
                        // troop 7 give '2007'.
                        troop.name = (series * 1000 + ts.m_id).ToString();
                    }
                    ts.m_name = troop.name;
                    ts.m_display_order = game_troop_list[i].a.a16;
                    ts.m_troop_type = (int)TROOP_TRAP_CATEGORY.TROOP;
                    troop_ts_list.Add(ts);
                }
            }
        }
        DataUtil.SortTroop(ref troop_ts_list);
        return troop_ts_list;
    }

    /// <summary>
    /// Same as ParseReportTroopList for walls: the index is the wall id, names default to empty,
    /// and rows are marked TRAP and sorted by DataUtil.SortTrap.
    /// </summary>
    private static List<TroopSize> ParseReportCitywallList(JSONObject json_list)
    {
        List<TroopSize> fort_ts_list = new List<TroopSize>();
        List<GameBaseData.Fort> game_fort_list = GameData.GetFortList();
        if (JSONObject.IsValid(json_list))
        {
            if (json_list.type == JSONObject.Type.ARRAY)
            {
                int loop = Mathf.Min(json_list.list_count, game_fort_list.Count);
                for (int i = 0; i < loop; ++i)
                {
                    TroopSize ts = new TroopSize();
                    ts.m_id = i;
                    ts.m_num = (int)json_list[i].l;
                    ts.m_force = game_fort_list[i].a.a9;
                    ts.m_icon_name = DataUtil.GetIconName(ICON_TYPE.CITY_WALL, ts.m_id);
                    ts.m_tier = game_fort_list[i].a.a6;
                    ts.m_category = game_fort_list[i].a.a5;
                    ts.m_ethnicity = game_fort_list[i].a.a23;
                    DocmBaseData.Fort fort = default(DocmBaseData.Fort);
                    if (!DocmData.TryFortById(ts.m_id, ref fort))
                    {
                        fort.name = string.Empty;
                    }
                    ts.m_name = fort.name;
                    ts.m_display_order = game_fort_list[i].a.a16;
                    ts.m_troop_type = (int)TROOP_TRAP_CATEGORY.TRAP;
                    fort_ts_list.Add(ts);
                }
            }
        }
        DataUtil.SortTrap(ref fort_ts_list);
        return fort_ts_list;
    }

    /// <summary>
    /// Returns rows with the same fields as the input but m_num 0, in the same order.
    /// </summary>
    private static List<TroopSize> ProduceClearTroopList(List<TroopSize> ts_list)
    {
        List<TroopSize> out_ts_list = new List<TroopSize>();
        for (int i = 0, size = ts_list.Count; i < size; ++i)
        {
            TroopSize ts = ts_list[i];
            ts.m_num = 0;
            out_ts_list.Add(ts);
        }
        return out_ts_list;
    }

    /// <summary>
    /// One zero-count row per game troop, sorted like parsed troop lists; ParseScoutParam sums
    /// helper troops into it.
    /// </summary>
    private static List<TroopSize> ProduceEmptyTroopList()
    {
        List<TroopSize> out_ts_list = new List<TroopSize>();
        List<GameBaseData.Troop> game_troop_list = GameData.GetTroopList();
        for (int i = 0, size = game_troop_list.Count; i < size; ++i)
        {
            TroopSize ts = new TroopSize();
            ts.m_id = i;
            ts.m_num = 0;
            ts.m_force = game_troop_list[i].a.a9;
            ts.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TROOP, ts.m_id);
            ts.m_tier = game_troop_list[i].a.a6;
            ts.m_ethnicity = game_troop_list[i].a.a23;
            ts.m_category = game_troop_list[i].a.a5;
            DocmBaseData.Troop troop = default(DocmBaseData.Troop);
            if (!DocmData.TryGetTroopById(ts.m_id, ref troop))
            {
                troop.name = ts.m_id.ToString();
            }
            ts.m_name = troop.name;
            ts.m_display_order = game_troop_list[i].a.a16;
            out_ts_list.Add(ts);
        }
        DataUtil.SortTroop(ref out_ts_list);
        return out_ts_list;
    }

    /// <summary>
    /// Fills the four totals and m_force_diff, the force of died plus wounded, then drops every row
    /// whose raw count is 0 from all four lists at the same index. The lists must be index-aligned
    /// and at least as long as m_raw. Totals are taken before removal.
    /// </summary>
    private static ReportWarTroopsResult StatReportWarTroopsResult(ReportWarTroopsResult rwtr)
    {
        rwtr.m_raw_num = DataUtil.GetTotalTroopNum(rwtr.m_raw);
        rwtr.m_survive_num = DataUtil.GetTotalTroopNum(rwtr.m_survive);
        rwtr.m_died_num = DataUtil.GetTotalTroopNum(rwtr.m_died);
        rwtr.m_wounded_num = DataUtil.GetTotalTroopNum(rwtr.m_wounded);
        rwtr.m_force_diff = DataUtil.GetTotalTroopForce(rwtr.m_died);
        rwtr.m_force_diff += DataUtil.GetTotalTroopForce(rwtr.m_wounded);
        int loop = rwtr.m_raw.Count;
        // Walking backwards keeps the remaining indexes valid while rows are removed.
        for (int i = loop - 1; i >= 0; --i)
        {
            if (rwtr.m_raw[i].m_num == 0)
            {
                rwtr.m_raw.RemoveAt(i);
                rwtr.m_survive.RemoveAt(i);
                rwtr.m_died.RemoveAt(i);
                rwtr.m_wounded.RemoveAt(i);
            }
        }
        return rwtr;
    }

    /// <summary>
    /// Reads a knight array [id, level, added exp, position]. Level 0 or invalid input gives a
    /// record with m_has_knight false. Names fall back to series*1000+id, and m_max_level is set
    /// when the level equals KnightModel.GetKnightMaxLevel. The position is TROOP for a non-BASIC
    /// series or force_add, otherwise index 3 when present, else TROOP.
    /// </summary>
    private static ReportKnight ParseReportKnight(JSONObject knight_json, int series = (int)MONSTER_SERIES_ICON.BASIC, bool force_add = false)
    {
        ReportKnight rp_knight = new ReportKnight();
        rp_knight.m_has_knight = false;
        if (JSONObject.IsValid(knight_json))
        {
            rp_knight.m_level = (int)knight_json[1].l;
            if (rp_knight.m_level > 0)
            {
                rp_knight.m_id = (int)knight_json[0].l;
                DocmBaseData.Knight knightBasic = default(DocmBaseData.Knight);
                if (!DocmData.TryKnightById(rp_knight.m_id, ref knightBasic))
                {
                    knightBasic.name = (series * 1000 + rp_knight.m_id).ToString();
                }
                rp_knight.m_name = knightBasic.name;
                if (series != (int)MONSTER_SERIES_ICON.BASIC)
                {
                    rp_knight.m_icon_name = DataUtil.GetSeriesIconName(ICON_TYPE.EVIL_KNIGHT, series, rp_knight.m_id);
                }
                else
                {
                    rp_knight.m_icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_BIG, rp_knight.m_id);
                }
                rp_knight.m_add_exp = (int)knight_json[2].l;
                rp_knight.m_has_knight = true;
                if (rp_knight.m_level == KnightModel.GetKnightMaxLevel())
                {
                    rp_knight.m_max_level = true;
                }
                else
                {
                    rp_knight.m_max_level = false;
                }

                if (series != (int)MONSTER_SERIES_ICON.BASIC || force_add == true)
                {
                    rp_knight.m_knight_pos = (int)KNIGHT_SKILL_ROLE.TROOP;
                }
                else
                {
                    if (knight_json.list_count > 3)
                    {
                        rp_knight.m_knight_pos = (int)knight_json[3].I;
                    }
                    else
                    {
                        rp_knight.m_knight_pos = (int)KNIGHT_SKILL_ROLE.TROOP;
                    }
                }
            }
        }
        return rp_knight;
    }

    private static ReportDragon ParseDragonAttackDragonInfo(JSONObject dragon_json)
    {
        ReportDragon rp_dragon = new ReportDragon();
        rp_dragon.m_has_dragon = false;
        rp_dragon.m_max_level = false;
        rp_dragon.m_lv_up = false;
        if (JSONObject.IsValid(dragon_json))
        {
            rp_dragon.m_level = (int)dragon_json[1].l;
            if (rp_dragon.m_level > 0)
            {
                rp_dragon.m_has_dragon = true;
                rp_dragon.m_name = dragon_json[0].str;
                rp_dragon.m_id = (int)dragon_json[2].l;
                rp_dragon.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, rp_dragon.m_id);

                if (dragon_json.list_count > 3)
                {
                    rp_dragon.m_add_exp = (int)dragon_json[3].l;
                }
                else
                {
                    rp_dragon.m_add_exp = 0;
                }

                int max_dragon_level = BuffModel.GetTotalBuff((int)BUFF_ID.DRAGON_MAX_LEVEL);
                if (rp_dragon.m_level >= max_dragon_level)
                {
                    rp_dragon.m_max_level = true;
                }

                if (dragon_json.list_count > 4)
                {
                    rp_dragon.m_cur_exp = dragon_json[4].l - DragonModel.GetDragonLevelExp(rp_dragon.m_level);
                    int dragon_needed_exp = DragonModel.GetDragonLevelExp(rp_dragon.m_level + 1) - DragonModel.GetDragonLevelExp(rp_dragon.m_level);
                    if (rp_dragon.m_cur_exp > dragon_needed_exp && !rp_dragon.m_max_level)
                    {
                        rp_dragon.m_lv_up = true;
                        rp_dragon.m_level = rp_dragon.m_level + 1;
                        rp_dragon.m_cur_exp = rp_dragon.m_cur_exp - dragon_needed_exp;
                    }
                }
            }
        }
        return rp_dragon;
    }

    /// <summary>
    /// Reads a dragon array [name, level, id, added exp, total exp]. When a total exp is given, the
    /// level is raised while the total reaches the threshold from DragonModel.GetDragonLevelExp,
    /// and m_cur_exp becomes the exp above the final level's threshold. For example, level 5 with
    /// thresholds 1000, 1500 and 2200 for levels 5 to 7 and a total of 1600 ends at level 6 with
    /// 100 exp. m_lv_up is set when the added exp is non-zero and larger than that remainder.
    /// </summary>
    private static ReportDragon ParseReportDragon(JSONObject dragon_json, int series = (int)MONSTER_SERIES_ICON.BASIC)
    {
        ReportDragon rp_dragon = new ReportDragon();
        rp_dragon.m_has_dragon = false;
        rp_dragon.m_max_level = false;
        rp_dragon.m_lv_up = false;
        if (JSONObject.IsValid(dragon_json))
        {
            rp_dragon.m_level = (int)dragon_json[1].l;
            long cur_exp = 0;
            int level = rp_dragon.m_level;
            // Level 0 means there is no dragon; the record returns early with m_has_dragon false.
            if(level == 0 ){
                rp_dragon.m_has_dragon = false;
                return rp_dragon;
            }

            if (dragon_json.list_count > 4)
            {
                cur_exp = dragon_json[4].l;
            }
            // m_level keeps the last level whose threshold the total reached; the loop counter
            // itself runs one step further.
            while(cur_exp >= DragonModel.GetDragonLevelExp(level)){
                rp_dragon.m_level = level;
                level ++ ;
            }
            if (rp_dragon.m_level > 0)
            {
                rp_dragon.m_has_dragon = true;
                rp_dragon.m_id = (int)dragon_json[2].l;
                // The BASIC series takes the name from the JSON; other series look the name up by
                // id, falling back to series*1000+id.
                if (series == (int)MONSTER_SERIES_ICON.BASIC)
                {
                    rp_dragon.m_icon_name = DataUtil.GetIconName(ICON_TYPE.DRAGON_SMALL, rp_dragon.m_id);
                    rp_dragon.m_name = dragon_json[0].str;
                }
                else
                {
                    rp_dragon.m_icon_name = DataUtil.GetSeriesIconName(ICON_TYPE.EVIL_DRAGON, series, rp_dragon.m_id);
                    string tmp_name = string.Empty;
                    if (!DocmData.TryDragonById(rp_dragon.m_id, ref tmp_name))
                    {
                        tmp_name = (series * 1000 + rp_dragon.m_id).ToString();
                    }
                    rp_dragon.m_name = tmp_name;
                }
                if (dragon_json.list_count > 3)
                {
                    rp_dragon.m_add_exp = (int)dragon_json[3].l;
                }
                else
                {
                    rp_dragon.m_add_exp = 0;
                }

                if (dragon_json.list_count > 4)
                {
                    rp_dragon.m_cur_exp = cur_exp - DragonModel.GetDragonLevelExp(rp_dragon.m_level);
                }
                int max_dragon_level = BuffModel.GetTotalBuff((int)BUFF_ID.DRAGON_MAX_LEVEL);
                if (rp_dragon.m_level >= max_dragon_level)
                {
                    rp_dragon.m_max_level = true;
                }
                // With the 1600 example, an added exp of 300 is above the remainder of 100, so
                // m_lv_up becomes true.
                if (rp_dragon.m_cur_exp < rp_dragon.m_add_exp && rp_dragon.m_add_exp != 0)
                {
                    rp_dragon.m_lv_up = true;
                }
            }
        }
        return rp_dragon;
    }

    /// <summary>
    /// attack_info holds the normal and crit attack counts, the current and maximum combo, and
    /// three percent values that are each divided by 100. Any crit attack sets m_is_crit.
    /// </summary>
    private static DragonAttackInfo ParseDragonAttackInfo(JSONObject dragon_info_json)
    {
        DragonAttackInfo dpai = new DragonAttackInfo();
        if (JSONObject.IsValid(dragon_info_json))
        {
            dpai.m_normal_attack_num = (int)dragon_info_json["attack_info"][0].l;
            dpai.m_crit_attack_num = dragon_info_json["attack_info"][1].I;
            dpai.m_cur_combo_num = (int)dragon_info_json["attack_info"][2].l;
            dpai.m_max_combo_num = (int)dragon_info_json["attack_info"][3].l;
            dpai.m_cur_combo_attack_percent = (int)dragon_info_json["attack_info"][4].l;
            dpai.m_cur_combo_attack_percent = dpai.m_cur_combo_attack_percent / 100;
            dpai.m_next_combo_attack_percent = (int)dragon_info_json["attack_info"][5].l;
            dpai.m_next_combo_attack_percent = dpai.m_next_combo_attack_percent / 100;
            dpai.m_cur_al_combo_attack_percent = (int)dragon_info_json["attack_info"][6].l;
            dpai.m_cur_al_combo_attack_percent = dpai.m_cur_al_combo_attack_percent / 100;
            if (dpai.m_crit_attack_num > 0)
            {
                dpai.m_is_crit = true;
            }
        }
        return dpai;
    }

    /// <summary>
    /// Reads monster as [wild id, level, total HP, defense, current HP, lost HP]. m_loss_hp_percent
    /// holds current HP over total HP as a float; for example, 300 of 1200 gives 0.25. The tile
    /// icon is set whenever defense_json is valid, from wild id 0 when the monster array is
    /// missing.
    /// </summary>
    private static ReportMonster ParseReportMonster(JSONObject defense_json)
    {
        ReportMonster rm = new ReportMonster();
        if (JSONObject.IsValid(defense_json))
        {
            JSONObject monster_json = defense_json["monster"];

            if (JSONObject.IsValid(monster_json))
            {
                rm.m_wild_id = (int)monster_json[0].l;
                rm.m_level = (int)monster_json[1].l;
                rm.m_total_hp = (int)monster_json[2].l;
                rm.m_defense = (int)monster_json[3].l;
                rm.m_current_hp = (int)monster_json[4].l;
                rm.m_loss_hp = (int)monster_json[5].l;
                rm.m_loss_hp_percent = ((1.0f * rm.m_current_hp) / rm.m_total_hp);
            }
            rm.m_icon_name = DataUtil.GetIconName(ICON_TYPE.TILE, rm.m_wild_id);
        }
        return rm;
    }

    /// <summary>
    /// Reads [id, value] pairs. The value is divided by 100 as a float, so 1550 gives 15.5. Buff
    /// 201 shows its description instead of its name, and the list is sorted by display order.
    /// </summary>
    private static List<ReportBuff> ParseReportBuff(JSONObject buffs_json)
    {
        List<ReportBuff> buff_list = new List<ReportBuff>();
        if (JSONObject.IsValid(buffs_json))
        {
            for (int i = 0, size = buffs_json.list_count; i < size; ++i)
            {
                ReportBuff rb = new ReportBuff();
                rb.m_id = (int)buffs_json[i][0].l;
                rb.m_bouns = buffs_json[i][1].l/100f;
                rb.m_type = BuffInfoModel.GetBuffRewardTypeById(rb.m_id);
                if (rb.m_id == 201)
                {
                    rb.m_name = BuffInfoModel.GetBuffDesc(rb.m_id);
                }
                else
                {
                    rb.m_name = BuffInfoModel.GetBuffName(rb.m_id);
                }
                rb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.BUFF_INFO, rb.m_id);
                rb.m_display_order = BuffInfoModel.GetBuffDisplayOrderById(rb.m_id);

                buff_list.Add(rb);
            }
        }
        buff_list.Sort((ReportBuff x, ReportBuff y) => { return x.m_display_order.CompareTo(y.m_display_order); });
        return buff_list;
    }

    /// <summary>
    /// Maps a report type to the display type used for titles and illustrations. ATTACK and SCOUT
    /// also look at index 5 of the 'to' array. Alien pass and deserted village targets get the
    /// battle or tribe layouts, and wasteland, royal challenge and special scout targets the wild
    /// scout layout. Throne targets get the throne scout layout, and anything else the city layout.
    /// Unknown types give INVILAD.
    /// </summary>
    public static REPORT_DISPLAY_TYPE GetReportDisplayType(JSONObject wild_json, int report_type)
    {
        REPORT_DISPLAY_TYPE display_type = REPORT_DISPLAY_TYPE.INVILAD;
        int wild_type = -1;
        if (JSONObject.IsValid(wild_json))
        {
            // Index 5 is the same tile type that ParseReportDetail stores in
            // m_target_wild_tile_type; an invalid array reads as -1.
            wild_type = (int)wild_json[5].l;
        }

        switch (report_type)
        {
            case (int)REPORT_TYPE.ATTACK:
                if (wild_type == (int)OCCUPY_WILD_TYPE.ALIEN_PASS)
                {
                    display_type = REPORT_DISPLAY_TYPE.BATTLE;
                }
                else if (wild_type == (int)OCCUPY_WILD_TYPE.DESERTED_VILLAGE)
                {
                    display_type = REPORT_DISPLAY_TYPE.TRIBE;
                }
                else
                {
                    display_type = REPORT_DISPLAY_TYPE.ATTACK;
                }
                break;
            case (int)REPORT_TYPE.SCOUT:
                if (wild_type == (int)WILD_ID.WASTELAND || wild_type == (int)WILD_ID.ROYAL_CHALLENGE 
                    || wild_type == (int)OCCUPY_WILD_TYPE.SPECIAL_SCOUT)
                {
                    display_type = REPORT_DISPLAY_TYPE.SCOUT_WILD;
                }
                else if (wild_type == (int)OCCUPY_WILD_TYPE.ALIEN_PASS)
                {
                    display_type = REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE;
                }
                else if (wild_type == (int)OCCUPY_WILD_TYPE.DESERTED_VILLAGE)
                {
                    display_type = REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE;
                }
                else if(wild_type == (int)OCCUPY_WILD_TYPE.THRONE || wild_type == (int)OCCUPY_WILD_TYPE.OLD_THRONE){
                    display_type = REPORT_DISPLAY_TYPE.SCOUT_THRONE;
                }
                else
                {
                    display_type = REPORT_DISPLAY_TYPE.SCOUT_CITY;
                }
                break;
            case (int)REPORT_TYPE.REINFORCE:
                display_type = REPORT_DISPLAY_TYPE.REINFORCE;
                break;
            case (int)REPORT_TYPE.TRANSPORT:
                display_type = REPORT_DISPLAY_TYPE.TRANSPORT;
                break;
            case (int)REPORT_TYPE.OCCUPY:
                display_type = REPORT_DISPLAY_TYPE.OCCUPY;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_DRAGON_FIGHT:
                display_type = REPORT_DISPLAY_TYPE.DRAGON_FIGHT;
                break;
            case (int)REPORT_TYPE.MONSTER_NEST_COLLECT:
                display_type = REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT;
                break;
            case (int)REPORT_TYPE.RALLY_WAR:
                display_type = REPORT_DISPLAY_TYPE.RALLY_WAR;
                break;
            case (int)REPORT_TYPE.RALLY_REINFORCE:
                display_type = REPORT_DISPLAY_TYPE.RALLY_REINFORCE;
                break;
            case (int)REPORT_TYPE.DRAGON_RELEASE:
                display_type = REPORT_DISPLAY_TYPE.DRAGON_RELEASE;
                break;
            case (int)REPORT_TYPE.DRAGON_KILLED:
                display_type = REPORT_DISPLAY_TYPE.DRAGON_KILLED;
                break;
            case (int)REPORT_TYPE.DRAGON_ASSIGN:
                display_type = REPORT_DISPLAY_TYPE.DRAGON_ASSIGN;
                break;
            case (int)REPORT_TYPE.FAKE_REPORT_VISIT:
                display_type = REPORT_DISPLAY_TYPE.VISIT;
                break;
            case (int)REPORT_TYPE.COLLECT_TAX :
                display_type = REPORT_DISPLAY_TYPE.COLLECT_TAX;
                break;
            case (int)REPORT_TYPE.TOLLAGE :
                display_type = REPORT_DISPLAY_TYPE.TOLLAGE;
                break;
            case (int)REPORT_TYPE.CAMP:
                display_type = REPORT_DISPLAY_TYPE.CAMP;
                break;
            case (int)REPORT_TYPE.SCOUT_THRONE:
                display_type = REPORT_DISPLAY_TYPE.THRONE_SCOUT;
                break;
            case (int)REPORT_TYPE.REINFORCE_THRONE :
                display_type = REPORT_DISPLAY_TYPE.THRONE_REINFORCE;
                break;
            case (int)REPORT_TYPE.RALLY_WAR_THRONE : 
                display_type = REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR;
                break;
            case (int)REPORT_TYPE.THRONE_REINFORCE_DISPATCH :
                display_type = REPORT_DISPLAY_TYPE.THRONE_DISPATCH;
                break;
            case (int)REPORT_TYPE.THRONE_ATTACK:
                display_type = REPORT_DISPLAY_TYPE.THRONE_ATTACK;
                break;
             case (int)REPORT_TYPE.IDOL_ATTACK:
                display_type = REPORT_DISPLAY_TYPE.IDOL_ATTACK;
                break;
            case (int)REPORT_TYPE.IDOL_SCOUT:
                display_type = REPORT_DISPLAY_TYPE.IDOL_SCOUT;
                break;
            case (int)REPORT_TYPE.THRONE_HANG:
            case (int)REPORT_TYPE.THRONE_HP_EMPTY:
            case (int)REPORT_TYPE.THRONE_INACTIVE:
            case (int)REPORT_TYPE.THRONE_FLY:
                display_type = REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT;
            break;
            default:
                display_type = REPORT_DISPLAY_TYPE.INVILAD;
                break;
        }
        return display_type;
    }

    public static DetailReportList GetOccupyReportList()
    {
        return m_occupy_report_list;
    }

    public static DetailReportList GetVisitReportList()
    {
        return m_visit_report_list;
    }

    public static DetailReportList GetDragonFightReportList()
    {
        return m_dragon_fight_report_list;
    }

    public static DetailReportList GetTransportReportList()
    {
        return m_transport_report_list;
    }

    /// <summary>
    /// Builds an op_report_get request for one report id without sending it.
    /// </summary>
    public static MdNetParam RequestReportContent(long report_id)
    {
        const string fun = "op_report_get";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        md.AddParam("key0", report_id);
        return md;
    }

    /// <summary>
    /// report_get request for one page of the main list; the page goes in m_cur_page, not in a key.
    /// </summary>
    public static MdNetParam RequestMainReportList(int page = 1)
    {
        const string fun = "report_get";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        md.m_cur_page = page;
        return md;
    }

    /// <summary>
    /// report_detail_get request for one page of a grouped type's second-level list, with the type
    /// in key0.
    /// </summary>
    public static MdNetParam RequestSecondReportList(int type, int page = 1)
    {
        const string fun = "report_detail_get";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        md.AddParam("key0", type);
        md.m_cur_page = page;
        return md;
    }

    /// <summary>
    /// Encodes the batch as 'op:id' pairs joined by commas; op type 1 with ids 7 and 9 gives
    /// '1:7,1:9'. The trailing comma is cut with string.Remove, which throws on an empty list, so
    /// callers pass only non-empty batches.
    /// </summary>
    public static MdNetParam RequestMarkAsReadReportList(List<MailParam> mail_list)
    {
        const string fun = "report_read";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        string param_list = string.Empty;
        foreach (MailParam mp in mail_list)
        {
            param_list += mp.m_op_type + ":" + mp.m_mail_id + ",";
        }
        param_list = param_list.Remove(param_list.Length - 1);
        md.AddParam("key0", param_list);
        return md;
    }

    /// <summary>
    /// Same encoding as RequestMarkAsReadReportList, sent to report_del.
    /// </summary>
    public static MdNetParam RequestDeleteReportList(List<MailParam> mail_list)
    {
        const string fun = "report_del";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        string param_list = string.Empty;
        foreach (MailParam mp in mail_list)
        {
            param_list += mp.m_op_type + ":" + mp.m_mail_id + ",";
        }
        param_list = param_list.Remove(param_list.Length - 1);
        md.AddParam("key0", param_list);
        return md;
    }

    /// <summary>
    /// Builds the same op_report_get request as RequestReportContent.
    /// </summary>
    public static MdNetParam RequestGetReportDetail(long report_id)
    {
        const string fun = "op_report_get";
        MdNetParam md = new MdNetParam(Const.s_server_url, fun, (int)Const.NetGroup.REPORT);
        md.AddParam("key0", report_id);
        return md;
    }

    /// <summary>
    /// Returns false for results WIN, LOSE, 11, 14, 15, 16 and 21, and true for any other code.
    /// </summary>
    public static bool IsInvalidReport(int report_result)
    {
        switch (report_result)
        {
            case (int)REPORT_RESULT.WIN:
            case (int)REPORT_RESULT.LOSE:
            case 11:
            case 14:
            case 15:
            case 16:
            case 21:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Only for shared views (alliance_report with a uid other than -1) of DRAGON_KILLED reports.
    /// m_is_self is recomputed against uid instead of the current user, and the param is stored
    /// back into rd.
    /// </summary>
    public static void SetShareDragonReport(bool alliance_report, int uid, ref ReportDetail rd)
    {
        if (alliance_report == true && uid != -1)
        {
            if (rd.m_type == (int)REPORT_TYPE.DRAGON_KILLED)
            {
                ReportParamDragonDispose rhd = (ReportParamDragonDispose)rd.m_param;
                if (rhd.m_captor.m_uid == uid)
                {
                    rhd.m_is_self = true;
                }
                else {
                    rhd.m_is_self = false;
                }
                rd.m_param = rhd;
            }
        }
    }

    /// <summary>
    /// Returns new Resource rows scaled by load / total_load and truncated toward zero. For
    /// example, load 300, total 1200 and an amount of 1000 give 250, and a total of 0 gives all
    /// zeros. Besides the amount, only id, name, icon and unlock state are copied.
    /// </summary>
    public static List<Resource> GetResourceListByLoad(int load, int total_load, List<Resource> resource_list)
    {
        List<Resource> resourceList = new List<Resource>();
        float percent = total_load > 0 ? 1.0f * load / total_load : 0f;
        for (int i = 0; i < resource_list.Count; i++)
        {
            Resource r = new Resource();
            r.m_own = (long)(resource_list[i].m_own * percent);
            r.m_id = resource_list[i].m_id;
            r.m_name = resource_list[i].m_name;
            r.m_icon_name = resource_list[i].m_icon_name;
            r.m_is_unlock = resource_list[i].m_is_unlock;
            resourceList.Add(r);
        }
        return resourceList;
    }
}
