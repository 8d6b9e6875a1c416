/*
 * Caches the player's game mail on the client and builds the server requests that change it.
 * Server tables are parsed into a paged main list of briefs, with one brief per conversation or
 * category. Three hashtables hold detail lists, keyed by the other player's id, by display type,
 * or by mail id. Read, delete, star, unstar, reward collection and invalidation are first applied
 * to the cached detail list through OperateMail, which then mirrors the change onto the matching
 * brief, and are then sent to the server in batches of at most 40 ids. Init must run first because
 * it creates every shared static container and registers the detail-success listener.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MailModel
{
    private static int m_support_id = -1000010;
    /// <summary>
    /// Largest number of mail ids put into one read, delete, star or unstar request. Each loop
    /// checks the count before adding the next id and sends a full batch first. For example, 95
    /// accepted ids go out as three requests of 40, 40 and 15.
    /// </summary>
    private const int m_max_request_num_once = 40;

    /// <summary>
    /// Total unread count for the badge. UpdateStatus sets it from the server's status table, and
    /// local read operations in OperateMailInTotalList lower or resync it before the next poll.
    /// </summary>
    public static int m_unread_num;
    /// <summary>
    /// Set from the server's has_mail flag. While it is true, MainMailListFirstPageIsNeedUpdate
    /// reports that the first page must be fetched again.
    /// </summary>
    public static bool m_has_new;
    /// <summary>
    /// Newest mail id from the last status poll. It stays 0 until the first poll, and UpdateStatus
    /// uses that 0 to keep the new-mail sound from playing on startup.
    /// </summary>
    public static long m_newest_id;

    /// <summary>
    /// Paged list of briefs shown as the first mail level. Its update time is the reference against
    /// which cached detail lists are judged stale.
    /// </summary>
    private static MainMailList m_main_mail_list;
    /// <summary>
    /// Detail lists for INDIVIDUAL and SYSTEM_SEND mail, keyed by the id GetOtherPlayerId returns.
    /// Sent and received mails with the same person therefore share one entry.
    /// </summary>
    private static Hashtable m_player_mail_hash;
    /// <summary>
    /// Detail lists for integrated categories such as alliance, report and invite mail, keyed by
    /// display type, so each category has exactly one cached list.
    /// </summary>
    private static Hashtable m_integrate_mail_hash;
    /// <summary>
    /// Detail lists for ENCOURAGE mail, keyed by the mail id of the first mail in the list, which
    /// gives each such brief its own list.
    /// </summary>
    private static Hashtable m_system_encourage_mail_hash;

    /// <summary>
    /// Must be called before any other member. Until it runs, the static containers are null and
    /// every lookup, Clear included, throws a NullReferenceException.
    /// </summary>
    public static void Init()
    {
        m_unread_num = 0;
        m_has_new = false;
        m_newest_id = 0;
        //main_list
        m_main_mail_list = new MainMailList();
        m_main_mail_list.Init();

        m_player_mail_hash = new Hashtable();
        m_integrate_mail_hash = new Hashtable();
        m_system_encourage_mail_hash = new Hashtable();

        // Registers the handler that runs after an asynchronous MailDetail action reports success.
        // Each call to Init registers it once more.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MailDetail", "action_success_callback"), action_mail_detail_suc_callback);
    }

    /// <summary>
    /// Runs after a mail-detail action succeeds. It marks that mail's reward as collected in the
    /// cache and then redraws whichever mail window is showing. Each cast below expects its key to
    /// be present in hash_param with the matching type; a missing key makes the cast or a later
    /// dereference throw.
    /// </summary>
    private static void action_mail_detail_suc_callback(Hashtable hash_param)
    {
        MailDetail md = (MailDetail)hash_param["mail_detail"];
        // The cache is updated before any broadcast, so the list window that opens or refreshes
        // below already shows the reward as collected.
        CacheCollectMailReward(md);
        Hashtable hash = new Hashtable();
        // Nothing is broadcast while the detail window itself is active. If the list-info window
        // is open it gets the action_open broadcast; failing that, an open Mail window refreshes
        // its tab.
        if (!WindowManager.GetAtive("MailDetail"))
        {
            if (WindowManager.GetAtive("MailListInfo"))
            {
                hash.Add("mail_type", (int)hash_param["display_type"]);
                hash.Add("re_pos", false);
                hash.Add("mail_brief", (MailBrief)hash_param["mail_brief"]);
                hash.Add("open_from_event", (bool)hash_param["open_from_event"]);
                MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), hash);
            }
            else if (WindowManager.GetAtive("Mail"))
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_refresh_mail_tab"), new Hashtable());
            }
        }
    }

    /// <summary>
    /// Resets the counters and empties the containers without recreating them or removing the
    /// listener, so Init must already have run.
    /// </summary>
    public static void Clear()
    {
        m_unread_num = 0;
        m_has_new = false;
        m_newest_id = 0;
        m_main_mail_list.Clear();
        m_player_mail_hash.Clear();
        m_integrate_mail_hash.Clear();
        m_system_encourage_mail_hash.Clear();
    }

    public static MainMailList GetMainMailList()
    {
        return m_main_mail_list;
    }

    /// <summary>
    /// Chooses a label id from an invite event type. Only ATTACK changes the result; SPY and any
    /// unknown type both resolve to the WORLD_INVITE_INFO label.
    /// </summary>
    public static string GetEventTypeTitle(int event_type)
    {
        int event_lable_id = (int)Const.MAIL_SECOND_LIST_TITLE_LABEL.WORLD_INVITE_INFO;

        switch (event_type)
        {
            case (int)Const.WORLD_INVITE_MAIL_TYPE.ATTACK:
                event_lable_id = (int)Const.MAIL_SECOND_LIST_TITLE_LABEL.ATTACK_INVITE_INFO;
                break;
            case (int)Const.WORLD_INVITE_MAIL_TYPE.SPY:
                event_lable_id = (int)Const.MAIL_SECOND_LIST_TITLE_LABEL.WORLD_INVITE_INFO;
                break;
        }

        return DocmData.GetLabel(event_lable_id);
    }

    /// <summary>
    /// Returns the id of the first brief in the main list whose display type equals type, in the
    /// order pages were loaded. It returns MailDetail.INVALID_MAIL_ID when the list is empty or
    /// holds no brief of that type.
    /// </summary>
    public static long GetIntegrateMailFirstMailId(int type)
    {
        long id = MailDetail.INVALID_MAIL_ID;

        if (m_main_mail_list.m_mail_brief_list.Count > 0)
        {
            List<MailBrief> brief_list = m_main_mail_list.m_mail_brief_list.Where(x => x.m_display_type == type).ToList();
            if (brief_list.Count > 0)
            {
                id = brief_list[0].m_id;
            }
        }

        return id;
    }

    #region delete/star/unstar
    /// <summary>
    /// Deletes whole conversations or categories from the main list. Each id is applied locally
    /// with op type MAIN_LIST and sent in batches. Returns false if any id was refused, for example
    /// a starred brief, one still holding an uncollected reward, or an id not in the main list.
    /// </summary>
    public static bool MainMailListDelete(List<long> id_list)
    {
        bool valid_op = true;
        // The briefs are marked read locally first (send_request false), because the MAIN_LIST
        // delete path in OperateMailInTotalList removes a brief without touching any unread
        // counter. Without this step, the unread totals would keep counting mail that no longer
        // exists.
        MainMailListRead(id_list, false);
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_param = RequestDeleteMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
                param_list.Clear();
            }
            long temp_mail_id = mail_id;
            // The display type comes from the brief. For an id missing from the main list,
            // GetMailTypeInMailTotalList returns -1, no case in OperateMail matches, and the id
            // counts as a failure.
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.MAIN_LIST, GetMailTypeInMailTotalList(mail_id), (int)Const.MAIL_OPERATE_TYPE.DELETE))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.MAIN_LIST;
                param_list.Add(param);
            }
            else
            {
                valid_op = false;
            }
        }

        if (param_list.Count > 0)
        {
            MdNetParam md_param = RequestDeleteMailList(param_list);
            NetProtocol.AsyncRequest(md_param);
        }

        return valid_op;
    }

    /// <summary>
    /// Marks whole briefs as read. Only ids whose brief still shows unread mail are handled, so
    /// already-read ids are never sent. With send_request false, it only updates the local counters
    /// and builds no request.
    /// </summary>
    public static void MainMailListRead(List<long> id_list, bool send_request = true)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                if (send_request)
                {
                    MdNetParam md_param = RequestMarkAsReadMailList(param_list);
                    NetProtocol.AsyncRequest(md_param);
                    param_list.Clear();
                }
            }
            long temp_mail_id = mail_id;
            // Uses the brief's unread count rather than the detail cache, because a brief can
            // report unread mail even when no detail list for it has been loaded.
            if (HasUnreadInMainList(temp_mail_id))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.MAIN_LIST;
                param_list.Add(param);
                // OperateMail fails when the cached detail list has no unread mail left, even
                // though the brief still reports some.
                if (!OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.MAIN_LIST, GetMailTypeInMailTotalList(mail_id), (int)Const.MAIL_OPERATE_TYPE.READ))
                {
                    bool flag = true;
                    // In that case the brief's counters are zeroed directly, so the badge and the
                    // main list stay in step with the server's view. The resulting flag is not
                    // needed.
                    OperateMailInTotalList(temp_mail_id, (int)Const.MAIL_OP_TYPE.MAIN_LIST, (int)Const.MAIL_OPERATE_TYPE.READ, ref flag);
                }
            }
        }

        if (param_list.Count > 0)
        {
            if (send_request)
            {
                MdNetParam md_param = RequestMarkAsReadMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
            }
        }
    }

    /// <summary>
    /// Stars whole briefs. With op type MAIN_LIST, OperateMail stars every cached mail of the
    /// conversation and then the brief. An id is queued only if that succeeds, so an
    /// already-starred brief is not sent again.
    /// </summary>
    public static void MainMailListStar(List<long> id_list)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_param = RequestStarMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
                param_list.Clear();
            }
            long temp_mail_id = mail_id;
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.MAIN_LIST, GetMailTypeInMailTotalList(mail_id), (int)Const.MAIL_OPERATE_TYPE.STAR))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.MAIN_LIST;
                param_list.Add(param);
            }
        }

        if (param_list.Count > 0)
        {
            MdNetParam md_param = RequestStarMailList(param_list);
            NetProtocol.AsyncRequest(md_param);
        }
    }

    /// <summary>
    /// Mirror of MainMailListStar. Only briefs that are currently starred are unstarred locally and
    /// queued for the unstar request.
    /// </summary>
    public static void MainMailListUnStar(List<long> id_list)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_param = RequestUnstarMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
                param_list.Clear();
            }
            long temp_mail_id = mail_id;
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.MAIN_LIST, GetMailTypeInMailTotalList(mail_id), (int)Const.MAIL_OPERATE_TYPE.UNSTAR))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.MAIN_LIST;
                param_list.Add(param);
            }
        }

        if (param_list.Count > 0)
        {
            MdNetParam md_param = RequestUnstarMailList(param_list);
            NetProtocol.AsyncRequest(md_param);
        }
    }
    #endregion

    #region 列表更新判断
    //主列表
    public static bool MainMailListFirstPageIsNeedUpdate()
    {
        bool need_update = false;
        // The first page is refetched when it has never been loaded (update time 0) or when the
        // last status poll reported new mail.
        if (m_main_mail_list.m_update_time == 0 || m_has_new)
        {
            need_update = true;
        }

        return need_update;
    }

    public static bool MainMailListNewPageIsNeedUpdate()
    {
        bool need_update = false;
        // More pages exist while loaded pages times page size is still below the server's total.
        // For example, with a page size of 10, page 2 and a total of 25: 20 < 25, so page 3 is
        // needed.
        if (m_main_mail_list.m_cur_page * Const.MAIL_NUM_PER_PAGE < m_main_mail_list.m_mail_sum)
        {
            need_update = true;
        }

        return need_update;
    }

    /// <summary>
    /// Returns the cached list for an integrated display type. For any other type, or when nothing
    /// is cached yet, it returns a freshly initialised empty list, so callers never get null.
    /// </summary>
    public static DetailMailList GetDetailMailList(int mail_display_type)
    {
        DetailMailList dml = new DetailMailList();
        dml.Init();
        switch (mail_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                if (m_integrate_mail_hash.ContainsKey(mail_display_type))
                {
                    dml = (DetailMailList)m_integrate_mail_hash[mail_display_type];
                }
                break;
        }

        return dml;
    }

    //二级列表
    public static DetailMailList GetDetailMailList(MailBrief brief)
    {
        // Finds the cached detail list behind a brief. The display type decides which hashtable
        // and which key apply; anything unmatched or uncached yields a new empty list.
        DetailMailList dml = new DetailMailList();
        dml.Init();
        switch (brief.m_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                // The key is the other party's id, computed relative to the current user, so a
                // brief headed by a sent mail and one headed by a received mail resolve to the
                // same entry.
                long id = GetOtherPlayerId(brief.m_player_id);
                if (m_player_mail_hash.ContainsKey(id))
                {
                    dml = (DetailMailList)m_player_mail_hash[id];
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                if (m_integrate_mail_hash.ContainsKey(brief.m_display_type))
                {
                    dml = (DetailMailList)m_integrate_mail_hash[brief.m_display_type];
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                // ENCOURAGE lists are keyed by the brief's own id, matching the key
                // CheckAndUpdateMailDetailList stores them under.
                if (m_system_encourage_mail_hash.ContainsKey(brief.m_id))
                {
                    dml = (DetailMailList)m_system_encourage_mail_hash[brief.m_id];
                }
                break;
        }

        return dml;
    }
    #endregion

    #region 二级列表 delete read star unstar
    /// <summary>
    /// Adds up sort weights for a mail. HAS_REWARD counts only while a reward is still uncollected,
    /// and UNREAD counts while the mail is unread. An unread mail with a pending reward gets both
    /// weights; a read mail whose reward was collected scores 0.
    /// </summary>
    private static int MailPriority(MailDetail md)
    {
        int md_priority = 0;
        if (md.m_has_reward && !md.m_has_collect_reward)
        {
            md_priority += (int)Const.MAIL_PRIORITY_LEVEL.HAS_REWARD;
        }

        if (!md.m_has_read)
        {
            md_priority += (int)Const.MAIL_PRIORITY_LEVEL.UNREAD;
        }

        return md_priority;
    }

    /// <summary>
    /// Deletes single mails inside a detail list using op type DETAIL_LIST. Returns false if any
    /// mail was refused because it is starred, holds an uncollected reward, or is not in the cached
    /// list.
    /// </summary>
    public static bool DetailMailListDelete(int type, List<long> id_list)
    {
        bool valid_op = true;
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            long temp_mail_id = mail_id;
            // DETAIL_LIST removes only the matching mail and lowers the brief's total count. When
            // the count reaches zero, the brief itself is removed.
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, type, (int)Const.MAIL_OPERATE_TYPE.DELETE))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.DETAIL_LIST;
                param_list.Add(param);
            }
            else
            {
                valid_op = false;
            }
        }

        return valid_op;
    }

    /// <summary>
    /// Marks single mails in a detail list as read and batches the ids like the other list
    /// operations. A mail is queued only if it was unread in the cache, so repeated calls send
    /// nothing new.
    /// </summary>
    public static void DetailMailListRead(int type, List<long> id_list, bool send_request = true)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                if (send_request)
                {
                    MdNetParam md_param = RequestMarkAsReadMailList(param_list);
                    NetProtocol.AsyncRequest(md_param);
                    param_list.Clear();
                }
            }
            long temp_mail_id = mail_id;
            // Each successful read lowers the brief's unread count, the main list's unread count
            // and the global badge by exactly one.
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, type, (int)Const.MAIL_OPERATE_TYPE.READ))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.DETAIL_LIST;
                param_list.Add(param);
            }
        }

        if (param_list.Count > 0)
        {
            if (send_request)
            {
                MdNetParam md_param = RequestMarkAsReadMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
            }
        }
    }

    /// <summary>
    /// Stars single mails in a detail list. Only mails not already starred in the cache are changed
    /// and sent.
    /// </summary>
    public static void DetailMailListStar(int type, List<long> id_list)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_param = RequestStarMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
                param_list.Clear();
            }
            long temp_mail_id = mail_id;
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, type, (int)Const.MAIL_OPERATE_TYPE.STAR))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.DETAIL_LIST;
                param_list.Add(param);
            }
        }

        if (param_list.Count > 0)
        {
            MdNetParam md_param = RequestStarMailList(param_list);
            NetProtocol.AsyncRequest(md_param);
        }
    }

    /// <summary>
    /// Unstars single mails in a detail list. Only mails that are currently starred in the cache
    /// are changed and sent.
    /// </summary>
    public static void DetailMailListUnStar(int type, List<long> id_list)
    {
        List<MailParam> param_list = new List<MailParam>();
        MailParam param = new MailParam();
        foreach (long mail_id in id_list)
        {
            if (param_list.Count >= m_max_request_num_once)
            {
                MdNetParam md_param = RequestUnstarMailList(param_list);
                NetProtocol.AsyncRequest(md_param);
                param_list.Clear();
            }
            long temp_mail_id = mail_id;
            if (OperateMail(temp_mail_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, type, (int)Const.MAIL_OPERATE_TYPE.UNSTAR))
            {
                param.m_mail_id = temp_mail_id;
                param.m_op_type = (int)Const.MAIL_OP_TYPE.DETAIL_LIST;
                param_list.Add(param);
            }
        }

        if (param_list.Count > 0)
        {
            MdNetParam md_param = RequestUnstarMailList(param_list);
            NetProtocol.AsyncRequest(md_param);
        }
    }
    #endregion

    #region 二级列表 更新判断
    /// <summary>
    /// Decides whether a brief's detail list must be fetched again. It reads the cached list's
    /// update time from the hashtable the display type selects; a missing cache leaves the time at
    /// 0.
    /// </summary>
    public static bool DetailMailListIsNeedUpdate(MailBrief brief)
    {
        bool need_update = false;
        int display_type = brief.m_display_type;
        long updatetime = 0;
        switch (display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                long id = GetOtherPlayerId(brief.m_player_id);
                if (m_player_mail_hash.ContainsKey(id))
                {
                    DetailMailList dml = (DetailMailList)m_player_mail_hash[id];
                    updatetime = dml.m_update_time;
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                if (m_integrate_mail_hash.ContainsKey(display_type))
                {
                    DetailMailList dml = (DetailMailList)m_integrate_mail_hash[display_type];
                    updatetime = dml.m_update_time;
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                if (m_system_encourage_mail_hash.ContainsKey(brief.m_id))
                {
                    updatetime = ((DetailMailList)(m_system_encourage_mail_hash[brief.m_id])).m_update_time;
                }
                break;
        }

        // Refetch when never cached or when cached before the main list's last refresh. For
        // example, a list cached at game time 100 is stale after a main list refresh at 150,
        // because 100 < 150.
        if (updatetime == 0 || updatetime < m_main_mail_list.m_update_time)
        {
            need_update = true;
        }

        return need_update;
    }

    //自动下拉刷新
    public static bool DetailMailListIsNeedUpdate(MailDetail detail)
    {
        // Used for automatic pull-down loading. It reports whether the detail list holding this
        // mail has more pages than are loaded, so the list must already be cached under the key
        // derived from the mail. A missing key makes the cast or the field read throw, and
        // unmatched display types report false.
        bool need_update = false;
        int display_type = detail.m_display_type;
        int cur_page = 0;
        int total_num = 0;

        switch (display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                long id = GetOtherPlayerId(detail.m_player_id);
                DetailMailList dml = (DetailMailList)m_player_mail_hash[id];
                cur_page = dml.m_cur_page;
                DetailMailList dml_2 = (DetailMailList)m_player_mail_hash[id];
                total_num = dml_2.m_mail_sum;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                DetailMailList dml_3 = (DetailMailList)m_integrate_mail_hash[display_type];
                cur_page = dml_3.m_cur_page;
                DetailMailList dml_4 = (DetailMailList)m_integrate_mail_hash[display_type];
                total_num = dml_4.m_mail_sum;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                DetailMailList dml_5 = (DetailMailList)m_system_encourage_mail_hash[detail.m_id];
                cur_page = dml_5.m_cur_page;
                total_num = ((DetailMailList)(m_system_encourage_mail_hash[detail.m_id])).m_mail_sum;
                break;
        }

        // Same page test as the main list. For example, with a page size of 10, page 1 and a total
        // of 10, 10 < 10 is false, so no further page is requested.
        if (cur_page * Const.MAIL_NUM_PER_PAGE < total_num)
        {
            need_update = true;
        }

        return need_update;
    }
    #endregion


    //更新状态记录
    public static bool UpdateStatus()
    {
        // Reads the server status table. It returns true when the new-mail sound should play: the
        // newest id changed, this is not the first poll, and the server's mail_music value is
        // positive. For example, a stored 480, a reported 500 and mail_music 1 play the sound,
        // while a stored 0 never does.
        bool music_play = false;
        DataTable dt = DataManager.GetTable("svr_stat");
        JSONObject jo = dt != null ? dt.m_data : null;
        if (dt != null && JSONObject.IsValid(jo))
        {
            if ((m_newest_id != jo["mail_newest_id"].l) && m_newest_id != 0 && (jo["mail_music"].l > 0))
            {
                music_play = true;
            }

            //New Mail
            if (jo["has_mail"].l > 0)
            {
                m_has_new = true;
            }
            else
            {
                m_has_new = false;
            }

            m_newest_id = jo["mail_newest_id"].l;
            // The unread badge is replaced by the server's count here, discarding any local
            // decrements made since the last poll.
            m_unread_num = (int)jo["unread_mail"].l;
        }

        return music_play;
    }


    //Get unread mail number
    public static int GetUnreadMailNum()
    {
        return m_unread_num;
    }

    public static bool HasNewMail()
    {
        return m_has_new;
    }

    /// <summary>
    /// Linear search of the main list for the brief with this id. It returns the display type of
    /// the first match, or -1 if there is none; -1 matches no case in OperateMail.
    /// </summary>
    public static int GetMailTypeInMailTotalList(long mail_id)
    {
        int type = -1;
        foreach (MailBrief mb in m_main_mail_list.m_mail_brief_list)
        {
            if (mb.m_id == mail_id)
            {
                type = mb.m_display_type;
                break;
            }
        }

        return type;
    }

    /// <summary>
    /// Loads a page of briefs from the server table. A first page clears the main list and replaces
    /// it; any later page is appended. Nothing changes when the table is missing or its data is
    /// invalid.
    /// </summary>
    public static void CheckAndUpdateMailTotalList()
    {
        JSONObject jo = null;
        DataTable dt = DataManager.GetTable("svr_mail_total_list");
        if (dt != null && JSONObject.IsValid(dt.m_data))
        {
            jo = dt.m_data;
            int cur_page = (int)jo["cur_page"].l;
            if (cur_page == (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
            {
                m_main_mail_list.Clear();
            }

            m_main_mail_list.m_mail_sum = (int)jo["total_num"].l;
            m_main_mail_list.m_unread_num = (int)jo["unread_num"].l;
            m_main_mail_list.m_cur_page = (int)jo["cur_page"].l;
            m_main_mail_list.m_title_name = string.Empty;
            // This timestamp marks every cached detail list older than it as stale in
            // DetailMailListIsNeedUpdate(MailBrief).
            m_main_mail_list.m_update_time = TimerManager.GameTime();
            List<MailBrief> new_brief = new List<MailBrief>();

            JSONObject jo_mb = jo["entries"];
            for (int i = 0; i < jo_mb.list_count; i++)
            {
                // Each entry's head_mail becomes the brief. The entry's own unread and total
                // counts are copied onto it because ParseMailBrief does not set them.
                MailBrief mb = ParseMailBrief(jo_mb[i]["head_mail"]);
                mb.m_unread_num = (int)jo_mb[i]["unread_num"].l;
                mb.m_total_num = (int)jo_mb[i]["total_num"].l;
                new_brief.Add(mb);
            }

            if (cur_page == (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
            {
                m_main_mail_list.m_mail_brief_list = new_brief;
            }
            else
            {
                m_main_mail_list.m_mail_brief_list.AddRange(new_brief);
            }
        }
    }

    /// <summary>
    /// Loads one page of a detail list from the server table and stores it in the hashtable chosen
    /// by the first mail's display type. The key is the first mail's other-party id, its display
    /// type, or its mail id. A first page replaces the cached entry; later pages are appended to
    /// it.
    /// </summary>
    public static void CheckAndUpdateMailDetailList()
    {
        JSONObject jo = null;

        DataTable dt = DataManager.GetTable("svr_mail_detail_list");
        if (dt != null && JSONObject.IsValid(dt.m_data))
        {
            jo = dt.m_data;
            DetailMailList new_detailml = new DetailMailList();
            new_detailml.m_mail_sum = (int)jo["total_num"].l;
            new_detailml.m_unread_num = (int)jo["unread_num"].l;
            new_detailml.m_cur_page = (int)jo["cur_page"].l;
            new_detailml.m_update_time = TimerManager.GameTime();
            List<MailDetail> mdl = new List<MailDetail>();

            JSONObject jo_md = jo["entries"];
            for (int i = 0; i < jo_md.list_count; i++)
            {
                MailDetail md = ParseMailDetail(jo_md[i]);
                mdl.Add(md);
            }

            // An empty page is logged and ignored, leaving the existing cache untouched, because
            // the key and title below are taken from the first mail.
            if (mdl.Count == 0)
            {
                Debug.LogError("no detail mail info");
                return;
            }

            new_detailml.m_mail_detail_list = mdl;

            long id = GetOtherPlayerId(mdl[0].m_player_id);
            long mail_id = mdl[0].m_id;
            int display_type = mdl[0].m_display_type;
            new_detailml.m_title_name = GetSecondListTitleName(mdl[0]);
            switch (display_type)
            {
                case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
                case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                    if (m_player_mail_hash.ContainsKey(id))
                    {
                        // On a first page, the old entry is dropped without merging and the new
                        // page alone replaces it.
                        if (new_detailml.m_cur_page == (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
                        {
                        }
                        else
                        {
                            DetailMailList old_detailml_1 = (DetailMailList)m_player_mail_hash[id];
                            // Later pages extend the old list, and the new entry then takes the
                            // combined list together with the new page's counts and time. For
                            // example, 10 cached mails plus a 10-mail page 2 leave 20 mails under
                            // page 2.
                            old_detailml_1.m_mail_detail_list.AddRange(new_detailml.m_mail_detail_list);

                            DetailMailList old_detailml_2 = (DetailMailList)m_player_mail_hash[id];
                            new_detailml.m_mail_detail_list = old_detailml_2.m_mail_detail_list;
                        }

                        // The old entry is removed before Add because Hashtable.Add throws when
                        // the key already exists.
                        m_player_mail_hash.Remove(id);
                    }
                    m_player_mail_hash.Add(id, new_detailml);
                    break;
                case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
                case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
                case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
                case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
                case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
                case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
                case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
                case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                    if (m_integrate_mail_hash.ContainsKey(display_type))
                    {
                        if (new_detailml.m_cur_page == (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
                        {
                        }
                        else
                        {
                            DetailMailList old_detailml_1 = (DetailMailList)m_integrate_mail_hash[display_type];
                            old_detailml_1.m_mail_detail_list.AddRange(new_detailml.m_mail_detail_list);

                            DetailMailList old_detailml_2 = (DetailMailList)m_integrate_mail_hash[display_type];
                            new_detailml.m_mail_detail_list = old_detailml_2.m_mail_detail_list;
                        }

                        m_integrate_mail_hash.Remove(display_type);
                    }
                    m_integrate_mail_hash.Add(display_type, new_detailml);
                    break;
                case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                    if (m_system_encourage_mail_hash.ContainsKey(mail_id))
                    {
                        if (new_detailml.m_cur_page == (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
                        {
                        }
                        else
                        {
                            DetailMailList old_detailml_1 = (DetailMailList)m_system_encourage_mail_hash[mail_id];
                            old_detailml_1.m_mail_detail_list.AddRange(new_detailml.m_mail_detail_list);

                            new_detailml.m_mail_detail_list = ((DetailMailList)(m_system_encourage_mail_hash[mail_id])).m_mail_detail_list;
                        }

                        m_system_encourage_mail_hash.Remove(mail_id);
                    }
                    m_system_encourage_mail_hash.Add(mail_id, new_detailml);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the title of a second-level list from one of its mails. For player mail, it shows the
    /// other party, prefixed by their alliance nickname when one is present and completed by
    /// DataUtil.GetFullUserName with that party's kid.
    /// </summary>
    public static string GetSecondListTitleName(MailDetail md)
    {
        string title = string.Empty;
        switch (md.m_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                if (md.m_player_id.m_sender_id == UserData.GetUserId())
                {
                    // A null nickname does not equal string.Empty, so only an empty string takes
                    // the plain-name path.
                    if (md.m_receiver_al_nickname == string.Empty)
                    {
                        title = md.m_to;
                    }
                    else
                    {
                        // The alliance nickname and the name are joined with '&' to form the
                        // argument string for the alliance-name label.
                        title = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, md.m_receiver_al_nickname + "&" + md.m_to);
                    }
                    title = DataUtil.GetFullUserName(title, md.m_receiver_kid, string.Empty);
                }
                else
                {
                    if (md.m_sender_al_nickname == string.Empty)
                    {
                        title = md.m_from;
                    }
                    else
                    {
                        title = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, md.m_sender_al_nickname + "&" + md.m_from);
                    }
                    title = DataUtil.GetFullUserName(title, md.m_sender_kid, string.Empty);
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
                title = DocmData.GetEscLabel(
                    (int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME,
                    (md.m_sender_al_nickname) + "&" + UserData.GetAllianceName()
                );
                break;
            // For SYSTEM and ENCOURAGE mail, the template's character field is parsed as a guider
            // id and the guider's name is used. A known template whose guider cannot be found
            // leaves the title empty; an unknown template shows the doc id as text.
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                int uid = 0;

                Dictionary<int, DocmBaseData.Mail> mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(md.m_doc_id))
                {
                    int.TryParse(mail_dict[md.m_doc_id].character, out uid);
                    DocmBaseData.Guider guider = default(DocmBaseData.Guider);
                    if (DocmData.TryGuiderById(uid, ref guider))
                    {
                        title = guider.name;
                    }
                }
                else
                {
                    title = md.m_doc_id.ToString();
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
                title = DocmData.GetLabel(46049);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
                title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
                title = md.m_from;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.WORLD_INVITE);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
                title = DocmData.GetLabel(46077);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                title = DocmData.GetLabel(46082);
                break;
            default:
                title = string.Empty;
                break;
        }

        return title;
    }

    //Get Other ID
    public static long GetOtherPlayerId(PlayerId p_id)
    {
        // Returns whichever side of the pair is not the current user. For user 7, a pair with
        // sender 7 and receiver 9 gives 9, and a pair with sender 9 and receiver 7 also gives 9,
        // so both directions share one cache key.
        long id;
        if (p_id.m_sender_id == UserData.GetUserId())
        {
            id = p_id.m_receiver_id;
        }
        else
        {
            id = p_id.m_sender_id;
        }

        return id;
    }

    #region Parse功能
    //Parse Mail List Brief which is sent from server
    private static MailBrief ParseMailBrief(JSONObject data)
    {
        // Parses a brief from a server head_mail. base is a positional array; as read here and in
        // ParseMailDetail, 0 is the id, 1 the time, 2 the send type, 3 and 5 the sender and
        // receiver ids, 4 the sender name, 7 the doc id and 8 the display type. Slot 9 holds extra
        // arguments, 10 and 14 the alliance nicknames, 11 and 12 the avatars, 13 the receiver
        // nickname, and 18 and 19 the kids.
        MailBrief new_mb = new MailBrief();
        PlayerId pid = new PlayerId();
        pid.Init();

        new_mb.m_id = data["base"][0].l;
        new_mb.m_time = data["base"][1].l;
        new_mb.m_send_type = (int)data["base"][2].l;
        pid.m_sender_id = data["base"][3].l;
        string sender_name = data["base"][4].str;
        pid.m_receiver_id = data["base"][5].l;
        new_mb.m_display_type = (int)data["base"][8].l;
        // The brief shows a reward only while the reward list is non-empty and the collect flag is
        // 0, so collected rewards drop the icon.
        new_mb.m_has_reward = data["reward"].list_count > 0 && data["collect"].l == 0;
        new_mb.m_has_read = data["read"].l == 1;
        new_mb.m_player_id = pid;
        new_mb.m_star = data["star"].l == 1;
        string receiver_nickname = data["base"][13].str;
        // An empty receiver nickname falls back to the current user's name, which is used below
        // when the current user is the receiver.
        if (string.IsNullOrEmpty(receiver_nickname))
        {
            receiver_nickname = UserData.GetUserName();
        }
        if (new_mb.m_has_reward)
        {
            // The reward icon comes from the first reward entry's class and id.
            int reward_class = (int)data["reward"][0][0].l;
            int reward_id = (int)data["reward"][0][1].l;
            new_mb.m_reward_icon_name = DataUtil.GetIconName(reward_class, reward_id);
        }
        else
        {
            new_mb.m_reward_icon_name = string.Empty;
        }

        // A -1 in a kid slot means the current user's own kid is used instead.
        if (data["base"][18].n1 != -1)
        {
            new_mb.m_sender_kid = data["base"][18].n1;
        }
        else
        {
            new_mb.m_sender_kid = UserData.GetKindomId();
        }

        if (data["base"][19].n1 != -1)
        {
            new_mb.m_receiver_kid = data["base"][19].n1;
        }
        else
        {
            new_mb.m_receiver_kid = UserData.GetKindomId();
        }

        int doc_id = (int)data["base"][7].l;
        int gift_id = -1;
        Dictionary<int, DocmBaseData.Mail> mail_dict;
        switch (new_mb.m_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
                //first list title
                if (new_mb.m_player_id.m_sender_id == UserData.GetUserId())
                {
                    if (string.IsNullOrEmpty(data["base"][14].str))
                    {
                        new_mb.m_mail_title = receiver_nickname;
                    }
                    else
                    {
                        new_mb.m_mail_title = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["base"][14].str + "&" + receiver_nickname);
                    }
                    new_mb.m_mail_title = DataUtil.GetFullUserName(new_mb.m_mail_title, new_mb.m_receiver_kid, string.Empty);
                }
                else
                {
                    if (string.IsNullOrEmpty(data["base"][10].str))
                    {
                        new_mb.m_mail_title = sender_name;
                    }
                    else
                    {
                        new_mb.m_mail_title = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["base"][10].str + "&" + sender_name);
                    }
                    new_mb.m_mail_title = DataUtil.GetFullUserName(new_mb.m_mail_title, new_mb.m_sender_kid, string.Empty);
                }

                if (new_mb.m_player_id.m_sender_id == UserData.GetUserId())
                {
                    new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][12].l);
                }
                else
                {
                    new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][11].l);
                }

                mail_dict = DocmData.GetMailDict();
                // The doc id selects the preview text. GIVE_GIFT uses its template text,
                // GIVE_FOR_FREE the gift item's name from slot 9, and GIVE_GIFT_PICK a label that
                // depends on who sent it. Any other doc id uses the raw text, plus a translation
                // when one exists.
                if (doc_id == (int)Const.MAIL_DOCM_ID.GIVE_GIFT)
                {
                    if (mail_dict.ContainsKey(doc_id))
                    {
                        new_mb.m_mail_content = mail_dict[doc_id].content;
                    }
                }
                else if (doc_id == (int)Const.MAIL_DOCM_ID.GIVE_FOR_FREE)
                {
                    if (data["base"][9].list_count > 0)
                    {
                        gift_id = (int)data["base"][9][0].l;
                        new_mb.m_mail_content = Util.AddParam(ItemModel.GetItemById(gift_id).m_name);
                    }
                }
                else if (doc_id == (int)Const.MAIL_DOCM_ID.GIVE_GIFT_PICK)
                {
                    if (data["base"][9].list_count > 0)
                    {
                        gift_id = (int)data["base"][9][0].l;
                        if (pid.m_sender_id != UserData.GetUserId())
                        {
                            new_mb.m_mail_content = DocmData.GetEscLabel(66011, sender_name);
                        }
                        else
                        {
                            new_mb.m_mail_content = DocmData.GetEscLabel(66010, ItemModel.GetItemById(gift_id).m_name + "&" + receiver_nickname);
                        }
                    }
                }
                else
                {
                    new_mb.m_mail_content = data["text"]["content"].str;
                    new_mb.m_translate_content = string.Empty;
                    // A translation is used only when the translate block has an entry keyed by
                    // the user's language id; otherwise both translated fields are set empty.
                    if (data["text"].HasField("translate"))
                    {
                        new_mb.m_raw_language = (int)data["text"]["translate"]["raw_lang"].l;
                        int language_id = UserData.GetLanguageId();
                        if (data["text"]["translate"].HasField(language_id.ToString()))
                        {
                            new_mb.m_translate_title = data["text"]["translate"][language_id.ToString()]["title"].str;
                            new_mb.m_translate_content = data["text"]["translate"][language_id.ToString()]["content"].str;
                        }
                        else
                        {
                            new_mb.m_translate_title = string.Empty;
                            new_mb.m_translate_content = string.Empty;
                        }
                    }
                }
                break;
            // For alliance mail, the preview is the raw text with an optional translation. The
            // title pairs the sender's alliance nickname with the user's own alliance name, and
            // the icon is the user's alliance flag.
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
                if (new_mb.m_send_type == (int)Const.MAIL_PLAYER_ID_SEND_TYPE.FACEBOOK)
                {
                    new_mb.m_mail_content = data["text"]["content"].str;
                }
                else
                {
                    new_mb.m_mail_content = data["text"]["content"].str;
                }
                new_mb.m_mail_content = data["text"]["content"].str;
                new_mb.m_translate_content = string.Empty;
                if (data["text"].HasField("translate"))
                {
                    new_mb.m_raw_language = (int)data["text"]["translate"]["raw_lang"].l;
                    int language_id = UserData.GetLanguageId();
                    if (data["text"]["translate"].HasField(language_id.ToString()))
                    {
                        new_mb.m_translate_title = data["text"]["translate"][language_id.ToString()]["title"].str;
                        new_mb.m_translate_content = data["text"]["translate"][language_id.ToString()]["content"].str;
                    }
                    else
                    {
                        new_mb.m_translate_title = string.Empty;
                        new_mb.m_translate_content = string.Empty;
                    }
                }

                new_mb.m_mail_title = DocmData.GetEscLabel(
                    (int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME,
                   (data["base"][10].str) + "&" + UserData.GetAllianceName()
                );
                new_mb.m_icon_name = AllianceModel.GetSelfAlliance().m_flag_small_icon_name;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
                new_mb.m_mail_title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                new_mb.m_mail_content = data["text"]["title"].str;
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.REPORT);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
                new_mb.m_mail_title = DocmData.GetLabel(46049);
                new_mb.m_mail_content = data["text"]["title"].str;
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.ALLIANCE_INVITE);
                break;
            // SYSTEM briefs always use the REPORT label as the title and the mail's text title as
            // the preview, whether or not the template is known.
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
                int system_id = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(doc_id))
                {
                    int.TryParse(mail_dict[doc_id].character, out system_id);
                }
                else
                {
                    new_mb.m_mail_content = data["text"]["title"].str;
                }
                new_mb.m_mail_title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                new_mb.m_mail_content = data["text"]["title"].str;
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.CHATACTION_MAIL);
                break;
            // For ENCOURAGE briefs, the template title becomes the preview, with any troop or fort
            // name filled in by GetTitleStr, and the guider named by the template becomes the
            // title. When the template is unknown, the preview is the doc id as text and uid stays
            // 0 for the icon.
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                int uid = 0;

                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(doc_id))
                {
                    int.TryParse(mail_dict[doc_id].character, out uid);
                    new_mb.m_mail_content = GetTitleStr(doc_id, mail_dict[doc_id].title, data["text"]["content"].str);
                    DocmBaseData.Guider guider = default(DocmBaseData.Guider);
                    if (DocmData.TryGuiderById(uid, ref guider))
                    {
                        new_mb.m_mail_title = guider.name;
                    }
                }
                else
                {
                    new_mb.m_mail_content = doc_id.ToString();
                }
                // NO_POWER fills its template with slot 9's first value. TITLE_DONE fills it with
                // a title name and a formatted time when slot 9 has values, or with an empty
                // argument when it has none.
                if (doc_id == (int)Const.MAIL_DOCM_ID.NO_POWER)
                {
                    new_mb.m_mail_content = DocmData.GetEscLabel(new_mb.m_mail_content, data["base"][9][0].str);
                }
                else if (doc_id == (int)Const.MAIL_DOCM_ID.TITLE_DONE)
                {
                    if (data["base"][9].list_count > 0)
                    {
                        // For TITLE_DONE, slot 9 holds a title-description id at index 0 and a
                        // time in seconds at index 1. An unknown id leaves the name empty.
                        string start_time_str = Util.SecToString(data["base"][9][1].l);
                        DocmBaseData.TitleDesc guard_title = default(DocmBaseData.TitleDesc);
                        string ct_name = string.Empty;
                        if (DocmData.TryGetTitleDescById((int)data["base"][9][0].n1, ref guard_title))
                        {
                            ct_name = guard_title.name;
                        }
                        string gate_center = ct_name;
                        new_mb.m_mail_content = DocmData.GetEscLabel(new_mb.m_mail_content, DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, gate_center + "&" + start_time_str));
                    }
                    else
                    {
                        new_mb.m_mail_content = DocmData.GetEscLabel(new_mb.m_mail_content, string.Empty);
                    }
                }
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.NEW_HAND_GUIDE_PEOPLE, uid);
                break;
            // OPEN_THE_DOOR uses the template title as the preview when the template is known, and
            // the doc id as text otherwise.
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
                int senter_id = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(doc_id))
                {
                    int.TryParse(mail_dict[doc_id].character, out senter_id);
                    new_mb.m_mail_content = mail_dict[doc_id].title;
                }
                else
                {
                    new_mb.m_mail_content = doc_id.ToString();
                }
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.ATTACK_CITY);
                new_mb.m_mail_title = DocmData.GetLabel(46077);
                break;
            // FOLLOW_US_INVITE titles pair the sender's alliance nickname with the sender's name.
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
                new_mb.m_mail_title = DocmData.GetEscLabel(
                    (int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME,
                    (data["base"][10].str) + "&" + sender_name
                );
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(doc_id))
                {
                    new_mb.m_mail_content = mail_dict[doc_id].title;
                }
                else
                {
                    new_mb.m_mail_content = doc_id.ToString();
                }
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.CHATACTION_MAIL);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                new_mb.m_mail_title = DocmData.GetLabel(46054);
                // WORLD_INVITE previews name the inviting alliance from al_info when present, and
                // otherwise from the sender's alliance nickname and name in base.
                if (data.HasField("al_info"))
                {
                    new_mb.m_mail_content = DocmData.GetEscLabel(46067, DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["al_info"]["al_nick"].str + "&" + data["al_info"]["alname"].str));
                }
                else
                {
                    new_mb.m_mail_content = DocmData.GetEscLabel(46067, DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["base"][10].str + "&" + data["base"][4].str));
                }
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.INVITE);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
                new_mb.m_mail_title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                new_mb.m_mail_content = data["text"]["title"].str;
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.MULTI_MAIL);
                break;
            // SYSTEM_SEND ids are normalised. Feedback the user sent keeps the unsigned sender id
            // and a receiver of 0; any other mail keeps the unsigned receiver id and a sender of
            // 0. When the unsigned id equals the current user, GetOtherPlayerId yields 0 in both
            // cases, so these mails share one cache key.
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                new_mb.m_mail_title = DocmData.GetLabel(63022);
                if (new_mb.m_send_type == (int)Const.MAIL_PLAYER_ID_SEND_TYPE.FEEDBACK)
                {
                    new_mb.m_player_id.m_receiver_id = 0;
                    new_mb.m_player_id.m_sender_id = Math.Abs(new_mb.m_player_id.m_sender_id);
                }
                else
                {
                    new_mb.m_player_id.m_sender_id = 0;
                    new_mb.m_player_id.m_receiver_id = Math.Abs(new_mb.m_player_id.m_receiver_id);
                }
                mail_dict = DocmData.GetMailDict();
                // A FEEDBACK_REPLY shows its template text; other SYSTEM_SEND mail shows its raw
                // text.
                if (doc_id == (int)Const.MAIL_DOCM_ID.FEEDBACK_REPLY)
                {
                    if (mail_dict.ContainsKey(doc_id))
                    {
                        new_mb.m_mail_content = mail_dict[doc_id].content;
                    }
                }
                else
                {
                    new_mb.m_mail_content = data["text"]["content"].str;
                }
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.FACEBOOK);
                break;
            // RESPONSE_ALLIANCE fills the template title with slot 9's first value. The preview
            // stays unset when the template is unknown.
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(doc_id))
                {
                    new_mb.m_mail_content = DocmData.GetEscLabel(mail_dict[doc_id].title, data["base"][9][0].str);
                }
                new_mb.m_mail_title = DocmData.GetLabel(46082);
                new_mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.RESPONSE);
                break;
        }

        return new_mb;
    }

    /// <summary>
    /// Returns the alliance flag from al_info, or 0 when the field is absent or invalid.
    /// </summary>
    public static int GetAllianceFlag(JSONObject data)
    {
        if (data.HasField("al_info"))
        {
            JSONObject alliance_info = data["al_info"];
            if (JSONObject.IsValid(alliance_info))
            {
                return (int)alliance_info["flag"].l;
            }
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds a brief from a cached detail. OperateMailList uses it when deleting a mail changes
    /// the head of a detail list. Unread and total counts are left for UpdateMailInTotalList to
    /// copy from the old brief.
    /// </summary>
    public static MailBrief ParseMailBrief(MailDetail md)
    {
        MailBrief mb = new MailBrief();
        mb.m_id = md.m_id;
        mb.m_time = md.m_time;
        mb.m_display_type = md.m_display_type;
        // A reward counts only if it is not collected yet, matching the rule the server-parsed
        // brief uses.
        mb.m_has_reward = md.m_has_reward && !md.m_has_collect_reward;
        mb.m_has_read = md.m_has_read;
        mb.m_player_id.m_sender_id = md.m_player_id.m_sender_id;
        mb.m_player_id.m_receiver_id = md.m_player_id.m_receiver_id;
        mb.m_star = md.m_star;
        mb.m_send_type = md.m_send_type;
        mb.m_icon_name = md.m_icon_name;

        switch (md.m_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
                mb.m_mail_title = md.m_from;
                mb.m_mail_content = md.m_content;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                mb.m_mail_title = DocmData.GetLabel(63022);
                mb.m_mail_content = md.m_content;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
                mb.m_mail_title = md.m_from;
                mb.m_mail_content = md.m_title;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
                mb.m_mail_title = DocmData.GetEscLabel(
                   (int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME,
                   (md.m_sender_al_nickname) + "&" + UserData.GetAllianceName()
               );
                mb.m_mail_content = md.m_content;
                mb.m_icon_name = AllianceModel.GetSelfAlliance().m_flag_small_icon_name;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
                mb.m_mail_title = DocmData.GetLabel(46049);
                mb.m_mail_content = md.m_title;
                mb.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.ALLIANCE_INVITE);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
                mb.m_mail_title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                mb.m_mail_content = md.m_title;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                mb.m_mail_title = md.m_from;
                mb.m_mail_content = md.m_title;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
                mb.m_mail_title = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                mb.m_mail_content = md.m_title;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                mb.m_mail_title = md.m_from;
                mb.m_mail_content = md.m_title;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                mb.m_mail_title = DocmData.GetLabel(46082);
                mb.m_mail_content = md.m_title;
                break;
        }

        return mb;
    }


    //Parse Mail Detail which is sent from server
    private static MailDetail ParseMailDetail(JSONObject data)
    {
        // Parses one mail of a detail list. It reads the same positional base array as
        // ParseMailBrief and adds the receiver alliance id (slot 6), the doc id (slot 7) and the
        // names in slots 13 and 14.
        MailDetail new_md = new MailDetail();
        new_md.m_id = data["base"][0].l;
        new_md.m_time = data["base"][1].l;
        new_md.m_send_type = (int)data["base"][2].l;
        new_md.m_player_id.m_sender_id = data["base"][3].l;
        new_md.m_player_id.m_receiver_id = data["base"][5].l;
        new_md.m_receiver_aid = data["base"][6].l;
        new_md.m_doc_id = (int)data["base"][7].l;
        new_md.m_display_type = (int)data["base"][8].l;
        new_md.m_sender_al_nickname = data["base"][10].str;
        new_md.m_sender_avatar = (int)data["base"][11].l;
        new_md.m_receiver_avatar = (int)data["base"][12].l;
        new_md.m_to = data["base"][13].str;
        new_md.m_receiver_al_nickname = data["base"][14].str;
        if (data["base"][18].n1 != -1)
        {
            new_md.m_sender_kid = data["base"][18].n1;
        }
        else
        {
            new_md.m_sender_kid = UserData.GetKindomId();
        }

        if (data["base"][19].n1 != -1)
        {
            new_md.m_receiver_kid = data["base"][19].n1;
        }
        else
        {
            new_md.m_receiver_kid = UserData.GetKindomId();
        }
        // Only alliance-invite mail carries event data in slots 15 to 17. Every other mail gets an
        // event id of -1 and 0 points.
        if (new_md.m_display_type == (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE)
        {
            new_md.m_event_id = data["base"][15].l;
            int event_type = data["base"][16].n1;
            new_md.m_points = data["base"][17].l;
            if (event_type == (int)Const.PU_EVENT_TYPE.MULTIPLE)
            {
                JSONObject jo_title = data["base"][9][0];
                int lang = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
                // The configured language is raised by one before the lookup, so a configured
                // value of 0 looks up key "1" in the event-title object.
                lang++;
                if (jo_title.HasField(lang.ToString()))
                    new_md.m_event_title = jo_title[lang.ToString()]["title"].str;
                new_md.m_kindoms = data["base"][9][1].n1;
                new_md.m_event_ui = data["base"][9][2].n1;
            }
            new_md.m_event_type = event_type;
        }
        else
        {
            new_md.m_event_id = -1;
            new_md.m_points = 0;
        }

        Dictionary<int, DocmBaseData.Mail> mail_dict;
        switch (new_md.m_display_type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
                if (new_md.m_player_id.m_sender_id == UserData.GetUserId())
                {
                    new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][12].l);
                }
                else
                {
                    new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][11].l);
                }
                new_md.m_from = data["base"][4].str;
                break;
            // Feedback sent by the user shows the user as sender and the SYSTEM_SEND label as
            // recipient. Other SYSTEM_SEND mail is the reverse. The ids are normalised the same
            // way as in ParseMailBrief so both build the same cache key.
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                if (new_md.m_send_type == (int)Const.MAIL_PLAYER_ID_SEND_TYPE.FEEDBACK)
                {
                    new_md.m_player_id.m_sender_id = Math.Abs(new_md.m_player_id.m_sender_id);
                    new_md.m_player_id.m_receiver_id = 0;
                    new_md.m_from = UserData.GetUserName();
                    new_md.m_to = DocmData.GetLabel(63022);
                    new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][12].l);
                }
                else
                {
                    new_md.m_player_id.m_sender_id = 0;
                    new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.FACEBOOK);
                    new_md.m_player_id.m_receiver_id = Math.Abs(new_md.m_player_id.m_receiver_id);
                    new_md.m_to = UserData.GetUserName();
                    new_md.m_from = DocmData.GetLabel(63022);
                }
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data["base"][11].l);
                new_md.m_from = data["base"][4].str;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.REPORT);
                new_md.m_from = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                break;
            // The sender name comes from the guider named by the template's character field. When
            // the template is unknown, it is the doc id as text, and the icon then uses guider id
            // 0.
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                int uid = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(new_md.m_doc_id))
                {
                    int.TryParse(mail_dict[new_md.m_doc_id].character, out uid);
                    DocmBaseData.Guider guider = default(DocmBaseData.Guider);
                    if (DocmData.TryGuiderById(uid, ref guider))
                    {
                        new_md.m_from = guider.name;
                    }
                }
                else
                {
                    new_md.m_from = new_md.m_doc_id.ToString();
                }
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.NEW_HAND_GUIDE_PEOPLE, uid);
                break;
            // These three types take their sender name from the template's guider but always use
            // the same fixed guider icon id, not the parsed one.
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                int guide_id = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(new_md.m_doc_id))
                {
                    int.TryParse(mail_dict[new_md.m_doc_id].character, out guide_id);
                    DocmBaseData.Guider guider = default(DocmBaseData.Guider);
                    if (DocmData.TryGuiderById(guide_id, ref guider))
                    {
                        new_md.m_from = guider.name;
                    }
                }
                else
                {
                    new_md.m_from = new_md.m_doc_id.ToString();
                }
                new_md.m_icon_name = DataUtil.GetIconName(
                    ICON_TYPE.NEW_HAND_GUIDE_PEOPLE,
                    1);
                break;
            // Both branches give SYSTEM mail the REPORT label as sender name; the template lookup
            // does not change it.
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
                int system_id = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(new_md.m_doc_id))
                {
                    int.TryParse(mail_dict[new_md.m_doc_id].character, out system_id);
                    new_md.m_from = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                }
                else
                {
                    new_md.m_from = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                }
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.CHATACTION_MAIL);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.MULTI_MAIL);
                new_md.m_from = DocmData.GetLabel((int)Const.MAIL_MAIN_LIST_TITLE_LABEL.REPORT);
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
                new_md.m_icon_name = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.CHATACTION_MAIL);
                new_md.m_from = DocmData.GetEscLabel(
                    (int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME,
                    (data["base"][10].str) + "&" + data["base"][4].str
                );
                break;
            // WORLD_INVITE mail uses the template's character field for the icon, and the inviting
            // alliance's nickname and name for the sender.
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                int senter_id = 0;
                mail_dict = DocmData.GetMailDict();
                if (mail_dict.ContainsKey(new_md.m_doc_id))
                {
                    int.TryParse(mail_dict[new_md.m_doc_id].character, out senter_id);
                }
                new_md.m_icon_name = DataUtil.GetIconName(
                    ICON_TYPE.NEW_HAND_GUIDE_PEOPLE,
                    senter_id);
                if (data.HasField("al_info"))
                {
                    new_md.m_from = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["al_info"]["al_nick"].str + "&" + data["al_info"]["alname"].str);
                }
                else
                {
                    new_md.m_from = DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, data["base"][10].str + "&" + data["base"][4].str);
                }
                break;
        }

        new_md.m_star = data["star"].l == 1;
        // Unlike the brief, a detail keeps "has reward" and "collected" as separate flags, and
        // OperateMailList checks both.
        new_md.m_has_reward = data["reward"].list_count > 0;
        new_md.m_has_read = data["read"].l == 1;
        if (new_md.m_has_reward)
        {
            new_md.m_reward_list = DataUtil.ParseRewardList(data["reward"]);
        }
        new_md.m_has_collect_reward = data["collect"].l == 1;
        // Alliance info is parsed only when al_info is valid. Its validity window is measured from
        // this mail's time.
        JSONObject jo_alliance_info = data["al_info"];
        if (JSONObject.IsValid(jo_alliance_info))
        {
            //alliance info
            new_md.m_has_al_info = true;
            new_md.m_alliance_info = ParseAllianceInfo(jo_alliance_info, new_md.m_time);
        }
        else
        {
            new_md.m_has_al_info = false;
        }

        // Mail without an available field counts as available. MAKE_INVALID later clears this flag
        // locally.
        if (data.HasField("available"))
        {
            new_md.m_is_available = data["available"].l == 1;
        }
        else
        {
            new_md.m_is_available = true;
        }

        new_md.m_jump_result = data["text"]["url"].str;
        new_md.m_jump_type = data["text"]["jmp_type"].n1;
        // A mail counts as jumpable whenever its jump type is non-zero.
        new_md.m_can_jump = new_md.m_jump_type != 0;
        new_md.m_gift_id = -1;
        new_md.m_is_pick_type = false;

        // Three text paths follow. Templated player mail keeps its raw text and reads gift ids.
        // Other templated mail fills its template from slot 9. Mail without a template (doc id 0
        // or less) uses raw text plus a translation.
        if (new_md.m_doc_id > 0 && new_md.m_display_type == (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL)
        {
            new_md.m_title = data["text"]["title"].str;
            new_md.m_content = data["text"]["content"].str;
            new_md.m_translate_content = string.Empty;
            switch (new_md.m_doc_id)
            {
                case (int)Const.MAIL_DOCM_ID.GIVE_FOR_FREE:
                    if (data["base"][9].list_count > 0)
                        new_md.m_gift_id = (int)data["base"][9][0].l;
                    break;
                case (int)Const.MAIL_DOCM_ID.GIVE_GIFT_PICK:
                    if (data["base"][9].list_count > 0)
                    {
                        new_md.m_gift_id = (int)data["base"][9][0].l;
                        // Only GIVE_GIFT_PICK mails are marked as pick type, which ParseMailChat
                        // passes on to the chat entry.
                        new_md.m_is_pick_type = true;
                    }
                    break;
            }
        }
        else if (new_md.m_doc_id > 0)
        {
            mail_dict = DocmData.GetMailDict();
            if (mail_dict.ContainsKey(new_md.m_doc_id))
            {
                new_md.m_title = mail_dict[new_md.m_doc_id].title;
                new_md.m_content = mail_dict[new_md.m_doc_id].content;
            }
            else
            {
                // An unknown template shows the doc id as text for both title and content.
                new_md.m_title = new_md.m_doc_id.ToString();
                new_md.m_content = new_md.m_doc_id.ToString();
            }

            switch (new_md.m_doc_id)
            {
                case (int)Const.MAIL_DOCM_ID.ATTACKED_ACTION:
                case (int)Const.MAIL_DOCM_ID.ATTACKING_ACTION:
                case (int)Const.MAIL_DOCM_ID.ATTACKED_ACTION_RST_DEF:
                case (int)Const.MAIL_DOCM_ID.ATTACKED_ACTION_RST_ATTACK:
                case (int)Const.MAIL_DOCM_ID.ATTACKING_ACTION_RST_DEF:
                case (int)Const.MAIL_DOCM_ID.ATTACKING_ACTION_RST_ATTACK:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_5:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_6:
                case (int)Const.MAIL_DOCM_ID.SPY_ACTION:
                case (int)Const.MAIL_DOCM_ID.SPY_ACTION_RST_DEF:
                case (int)Const.MAIL_DOCM_ID.SPY_ACTION_RST_ATTACK:
                case (int)Const.MAIL_DOCM_ID.ASSEMBLE_NOTIFICATION_1:
                    // These templates take one argument, the first value of slot 9.
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][0].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.NOT_IN_ALLIANCE:
                case (int)Const.MAIL_DOCM_ID.INVITED_BY_ALLIANCE:
                    DocmBaseData.AlliancePosition ap = default(DocmBaseData.AlliancePosition);
                    string position_name = string.Empty;
                    // Slot 9's first value is an alliance position id. An unknown id fills the
                    // template with an empty name.
                    if (DocmData.TryAlliancePositionById((int)data["base"][9][0].l, ref ap))
                    {
                        position_name = ap.name;
                    }
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, position_name);
                    break;
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_1:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_2:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_3:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_4:
                case (int)Const.MAIL_DOCM_ID.WORLD_INVITE_MARCHRETREAT:
                case (int)Const.MAIL_DOCM_ID.SPY_COUNT_DOWN:
                case (int)Const.MAIL_DOCM_ID.ASSEMBLE_NOTIFICATION_1_RST:
                    // These templates take two arguments, joined with '&' from the first two
                    // values of slot 9.
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][0].str + "&" + data["base"][9][1].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.ATTACK_ENG_1:
                case (int)Const.MAIL_DOCM_ID.ATTACK_ENG_2:
                    int troop_id = 0;
                    // The content text carries a troop id. A non-numeric value parses to 0, and an
                    // unknown id is shown as its number.
                    int.TryParse(data["text"]["content"].str, out troop_id);
                    DocmBaseData.Troop troop = default(DocmBaseData.Troop);
                    if (!DocmData.TryGetTroopById(troop_id, ref troop))
                    {
                        troop.name = troop_id.ToString();
                    }
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, troop.name);
                    new_md.m_title = DocmData.GetEscLabel(new_md.m_title, troop.name);
                    break;
                case (int)Const.MAIL_DOCM_ID.REDEYE_ATTACK_ENG:
                    int fort_id = 0;
                    int.TryParse(data["text"]["content"].str, out fort_id);
                    DocmBaseData.Fort cur_fort = default(DocmBaseData.Fort);
                    // The content text carries a fort id, handled the same way as the troop id
                    // above.
                    if (!DocmData.TryFortById(fort_id, ref cur_fort))
                    {
                        cur_fort.name = fort_id.ToString();
                    }
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, cur_fort.name);
                    new_md.m_title = DocmData.GetEscLabel(new_md.m_title, cur_fort.name);
                    break;
                case (int)Const.MAIL_DOCM_ID.LORDTITLE_ASSIGN:
                case (int)Const.MAIL_DOCM_ID.LORDTITLE_TAKEN:
                    // Lord-title templates take their two arguments from slot 9 indices 3 and 4.
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][3].str + "&" + data["base"][9][4].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.NO_POWER:
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][0].str + "&" + data["base"][9][1].str);
                    new_md.m_title = DocmData.GetEscLabel(new_md.m_title, data["base"][9][0].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.TITLE_DONE:
                    string title_name;
                    if (data["base"][9].list_count > 0)
                    {
                        string title_time = Util.SecToString(data["base"][9][1].l);
                        DocmBaseData.TitleDesc css_title = default(DocmBaseData.TitleDesc);
                        string ct_name = string.Empty;
                        // As in ParseMailBrief, slot 9 index 0 is a title-description id and index
                        // 1 a time in seconds. The title is additionally wrapped in the
                        // alliance-name label.
                        if (DocmData.TryGetTitleDescById((int)data["base"][9][0].n1, ref css_title))
                        {
                            ct_name = css_title.name;
                        }
                        title_name = ct_name;
                        new_md.m_content = DocmData.GetEscLabel(new_md.m_content, title_name + "&" + title_time);
                        new_md.m_title = DocmData.GetEscLabel(new_md.m_title, DocmData.GetEscLabel((int)Const.WORLD_CONTENT_COLOR_LABEL.ALLIANCE_NAME, title_name));
                    }
                    else
                    {
                        new_md.m_content = DocmData.GetEscLabel(new_md.m_content, string.Empty);
                        new_md.m_title = DocmData.GetEscLabel(new_md.m_title, string.Empty);
                    }
                    break;
                case (int)Const.MAIL_DOCM_ID.GIFT_RECEIVE:
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][0].str + "&" + data["base"][9][1].n1.ToString());
                    new_md.m_title = DocmData.GetEscLabel(new_md.m_title, data["base"][9][0].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.NEWBIE_NEXT_DAY:
                    new_md.m_content = DocmData.GetEscLabel(new_md.m_content, data["base"][9][0].str);
                    new_md.m_title = DocmData.GetEscLabel(new_md.m_title, data["base"][9][0].str);
                    break;
                case (int)Const.MAIL_DOCM_ID.THANK_YOU:
                    // THANK_YOU replaces the title with a label filled with the sender name set
                    // earlier.
                    new_md.m_title = DocmData.GetEscLabel(46067, new_md.m_from);
                    break;
            }
        }
        else
        {
            new_md.m_title = data["text"]["title"].str;
            new_md.m_content = data["text"]["content"].str;
            new_md.m_translate_content = string.Empty;
            if (data["text"].HasField("translate"))
            {
                new_md.m_raw_language = (int)data["text"]["translate"]["raw_lang"].l;
                int language_id = UserData.GetLanguageId();
                if (data["text"]["translate"].HasField(language_id.ToString()))
                {
                    new_md.m_translate_title = data["text"]["translate"][language_id.ToString()]["title"].str;
                    new_md.m_translate_content = data["text"]["translate"][language_id.ToString()]["content"].str;
                }
                else
                {
                    new_md.m_translate_title = string.Empty;
                    new_md.m_translate_content = string.Empty;
                }
            }
        }

        if(new_md.m_display_type == (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE)
        {
            // Runs after icons and names are set, so only the stored sender id of FOLLOW_US_INVITE
            // mail comes from slot 9.
            new_md.m_player_id.m_sender_id = data["base"][9][0].l;
        }
        return new_md;
    }

    /// <summary>
    /// Fills a template with a troop or fort name for the attack doc ids. The third argument is
    /// parsed as the id; non-numeric text gives 0, and an unknown id makes the raw text itself the
    /// name. Other doc ids return the template unchanged.
    /// </summary>
    private static string GetTitleStr(int doc_id, string content, string troop_id)
    {
        int id = 0;
        string str = string.Empty;

        switch (doc_id)
        {
            case (int)Const.MAIL_DOCM_ID.ATTACK_ENG_1:
            case (int)Const.MAIL_DOCM_ID.ATTACK_ENG_2:
                int.TryParse(troop_id, out id);
                DocmBaseData.Troop troop = default(DocmBaseData.Troop);
                if (!DocmData.TryGetTroopById(id, ref troop))
                {
                    troop.name = troop_id;
                }
                str = DocmData.GetEscLabel(content, troop.name);
                break;
            case (int)Const.MAIL_DOCM_ID.REDEYE_ATTACK_ENG:
                int.TryParse(troop_id, out id);
                DocmBaseData.Fort cur_fort = default(DocmBaseData.Fort);
                if (!DocmData.TryFortById(id, ref cur_fort))
                {
                    cur_fort.name = troop_id;
                }
                str = DocmData.GetEscLabel(content, cur_fort.name);
                break;
            default:
                str = content;
                break;
        }
        return str;
    }

    //Parse Which uid's alliance information
    private static AllianceInfo ParseAllianceInfo(JSONObject data, long mail_time)
    {
        // Builds the alliance info attached to a mail. An application counts as valid while the
        // mail's age is within MAIL_APPLICATION_VALID_TIME; for example, at game time 1000, a mail
        // from time 400 with a window of 600 is still valid, because 600 <= 600.
        AllianceInfo alliance_info = new AllianceInfo();
        alliance_info.m_valid = (TimerManager.GameTime() - mail_time) <= Const.MAIL_APPLICATION_VALID_TIME;
        alliance_info.m_svr_id = (int)data["sid"].l;
        alliance_info.m_chancellor_id = data["oid"].l;
        alliance_info.m_chancellor = data["oname"].str;
        alliance_info.m_al_id = data["aid"].l;
        alliance_info.m_name = data["alname"].str;
        alliance_info.m_short_name = data["al_nick"].str;
        alliance_info.m_force = data["force"].l;
        alliance_info.m_force_kill = data["force_kill"].l;
        alliance_info.m_member_num = (int)data["member"].l;
        alliance_info.m_desc = data["desc"].str;
        alliance_info.m_language_id = (int)data["lang"].l;
        alliance_info.m_policy = (int)data["policy"].l;
        alliance_info.m_gift_point = AllianceModel.GetGiftLevelByPoint((int)data["gift_point"].l);
        alliance_info.m_flag = (int)data["flag"].l;

        alliance_info.m_relation = AllianceModel.GetAllianceRelation((int)alliance_info.m_al_id);
        alliance_info.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_BIG, (int)data["flag"].l);
        alliance_info.m_member_limit = GameData.GetBasicFactor((int)MapManager.BasicFactor.MAX_ALLIANCE_MEMBERS);
        alliance_info.m_language = AllianceModel.GetLanguageDesc((int)data["lang"].l);
        // Rank and star fields are optional and keep their default values when the server omits
        // them.
        if (data.HasField("al_star"))
        {
            alliance_info.m_al_star = (int)data["al_star"].l;
        }
        if (data.HasField("force_rank"))
        {
            alliance_info.m_force_rank = (int)data["force_rank"].l;
        }
        if (data.HasField("troop_kill_rank"))
        {
            alliance_info.m_troop_kill_rank = (int)data["troop_kill_rank"].l;
        }
        return alliance_info;
    }
    #endregion
    /// <summary>
    /// Turns a cached player detail list into the chat view model. The header comes from the list;
    /// the other party, block state and star come from the first mail. An empty list keeps the
    /// defaults of unstarred and unblocked.
    /// </summary>
    public static PlayerMail ParsePlayerMail(DetailMailList dml)
    {
        PlayerMail player_mail = new PlayerMail();
        player_mail.m_playname = dml.m_title_name;
        player_mail.m_cur_page = dml.m_cur_page;
        player_mail.m_total_num = dml.m_mail_sum;
        player_mail.m_unread_num = dml.m_unread_num;
        player_mail.m_star = false;
        player_mail.m_block = false;
        if (dml.m_mail_detail_list.Count > 0)
        {
            player_mail.m_player_id = dml.m_mail_detail_list[0].m_player_id;
            // When the current user sent the first mail, the receiver is the other party, and
            // otherwise the sender. That party's id is checked against the black list.
            if (dml.m_mail_detail_list[0].m_player_id.m_sender_id == UserData.GetUserId())
            {
                player_mail.m_receive_id = dml.m_mail_detail_list[0].m_player_id.m_receiver_id;
                player_mail.m_block = BlackListModel.IsInBlackList((int)dml.m_mail_detail_list[0].m_player_id.m_receiver_id);
            }
            else
            {
                player_mail.m_receive_id = dml.m_mail_detail_list[0].m_player_id.m_sender_id;
                player_mail.m_block = BlackListModel.IsInBlackList((int)dml.m_mail_detail_list[0].m_player_id.m_sender_id);
            }
            player_mail.m_star = dml.m_mail_detail_list[0].m_star;
        }

        List<MailChat> mc_list = new List<MailChat>();
        MailChat mc = new MailChat();
        foreach (MailDetail md in dml.m_mail_detail_list)
        {
            mc = ParseMailChat(md);
            mc_list.Add(mc);
        }
        player_mail.m_mail_detail_list = mc_list;
        return player_mail;
    }

    /// <summary>
    /// Turns one mail into one chat entry. MAIL_MULTI mail gets a fixed icon instead of the
    /// sender's avatar, and the entry is marked as sent by the user when the sender id matches the
    /// current user.
    /// </summary>
    public static MailChat ParseMailChat(MailDetail md)
    {
        MailChat mc = new MailChat();
        mc.m_id = md.m_id;
        mc.m_from = md.m_from;
        if (md.m_send_type == (int)Const.MAIL_PLAYER_ID_SEND_TYPE.MAIL_MULTI)
        {
            mc.m_from_icon = DataUtil.GetIconName(ICON_TYPE.MAIL_ICON, (int)Const.MAIL_PHOTO_TYPE.FACEBOOK);
        }
        else
        {
            mc.m_from_icon = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)md.m_sender_avatar);
        }

        mc.m_content = md.m_content;
        mc.m_translate_content = md.m_translate_content;
        mc.m_raw_language = md.m_raw_language;
        mc.m_time = md.m_time;

        mc.m_sendself = md.m_player_id.m_sender_id == UserData.GetUserId();
        mc.m_gift_id = md.m_gift_id;
        mc.m_is_gift_collect = md.m_has_collect_reward;
        mc.m_is_pick_type = md.m_is_pick_type;
        mc.m_gift_icon = DataUtil.GetIconName(ICON_TYPE.GIFT, (int)md.m_gift_id);
        mc.m_reward_list = md.m_reward_list;
        return mc;
    }

    /// <summary>
    /// Mirrors an operation onto the first brief in the main list with this id. flag is set to
    /// false only when the brief exists but is already in the target state. An id not in the list
    /// leaves flag unchanged.
    /// </summary>
    private static void OperateMailInTotalList(long mail_id, int op_type, int operate_type, ref bool flag)
    {
        MailBrief mb = new MailBrief();
        for (int i = 0; i < m_main_mail_list.m_mail_brief_list.Count; i++)
        {
            if (mail_id == m_main_mail_list.m_mail_brief_list[i].m_id)
            {
                mb = m_main_mail_list.m_mail_brief_list[i];
                switch (operate_type)
                {
                    case (int)Const.MAIL_OPERATE_TYPE.READ:
                        // DETAIL_LIST reads lower the brief, the main list and the global badge by
                        // one each.
                        if (op_type == (int)Const.MAIL_OP_TYPE.DETAIL_LIST)
                        {
                            if (mb.m_unread_num > 0)
                            {
                                mb.m_unread_num--;
                                m_main_mail_list.m_unread_num--;
                                m_unread_num--;
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            // MAIN_LIST reads drop the brief's entire unread count and resync the
                            // badge to the main list's total. For example, a brief with 3 unread
                            // and a main total of 10 leave the main total and the badge both at 7.
                            if (mb.m_unread_num > 0)
                            {
                                m_main_mail_list.m_unread_num -= mb.m_unread_num;
                                m_unread_num = m_main_mail_list.m_unread_num;
                                mb.m_unread_num = 0;
                            }
                            else
                            {
                                flag = false;
                            }
                        }

                        mb.m_has_read = true;
                        m_main_mail_list.m_mail_brief_list[i] = mb;
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.DELETE:
                        // DETAIL_LIST deletes lower the brief's total. The brief and its slot in
                        // the sum go only when the total reaches zero; for example, 2 becomes 1
                        // and is kept, while 1 becomes 0 and is removed.
                        if (op_type == (int)Const.MAIL_OP_TYPE.DETAIL_LIST)
                        {
                            mb.m_total_num--;
                            m_main_mail_list.m_mail_brief_list[i] = mb;
                            if (m_main_mail_list.m_mail_brief_list[i].m_total_num == 0)
                            {
                                m_main_mail_list.m_mail_brief_list.Remove(m_main_mail_list.m_mail_brief_list[i]);
                                m_main_mail_list.m_mail_sum--;
                            }
                        }
                        else
                        {
                            // A MAIN_LIST delete removes the brief only if it is unstarred and
                            // holds no pending reward.
                            if (!mb.m_has_reward && !mb.m_star)
                            {
                                m_main_mail_list.m_mail_sum--;
                                m_main_mail_list.m_mail_brief_list.Remove(m_main_mail_list.m_mail_brief_list[i]);
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.STAR:
                        if (!mb.m_star)
                        {
                            mb.m_star = true;
                            m_main_mail_list.m_mail_brief_list[i] = mb;
                        }
                        else
                        {
                            flag = false;
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.UNSTAR:
                        if (mb.m_star)
                        {
                            mb.m_star = false;
                            m_main_mail_list.m_mail_brief_list[i] = mb;
                        }
                        else
                        {
                            flag = false;
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.COLLECT_REWARD:
                        // The brief's reward marker is cleared only after no cached mail of its
                        // integrated type still has an uncollected reward. For player and
                        // ENCOURAGE types the check always reports none, so the marker clears at
                        // once.
                        if (mb.m_has_reward)
                        {
                            if (!IntegrateMailHasReward(mb.m_display_type))
                            {
                                mb.m_has_reward = false;
                                m_main_mail_list.m_mail_brief_list[i] = mb;
                            }
                        }
                        else
                        {
                            flag = false;
                        }
                        break;
                    // This case compares against a value from a different enum. It leaves the
                    // brief unchanged and does not touch flag.
                    case (int)Const.MAIL_MAIN_LIST_OP_TYPE.MAKE_INVALID:
                        Debug.Log("do nothing in main_mail_list");
                        break;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Reports whether any cached mail of an integrated type still has an uncollected reward. It
    /// returns false for all other types and for an empty cache.
    /// </summary>
    private static bool IntegrateMailHasReward(int type)
    {
        bool has_reward = false;
        switch (type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
                DetailMailList dml = new DetailMailList();
                if (m_integrate_mail_hash.ContainsKey(type))
                {
                    dml = (DetailMailList)m_integrate_mail_hash[type];
                }

                for (int i = 0; i < dml.m_mail_detail_list.Count; i++)
                {
                    MailDetail md = dml.m_mail_detail_list[i];
                    if (md.m_has_reward && !md.m_has_collect_reward)
                    {
                        has_reward = true;
                        break;
                    }
                }
                break;
        }

        return has_reward;
    }

    #region 邮件操作核心函数
    //flag: 操作成不成功
    private static bool OperateMail(long mail_id, int op_type, int type, int operate_type)
    {
        // Applies one operation to the cached detail list that holds the mail, then to its brief.
        // Unknown types return false. When nothing is cached for the key, there is nothing local
        // to refuse, so only the brief is updated.
        bool flag = false;
        bool need_remove = false;
        long first_mail_id = mail_id;
        switch (type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                PlayerId pid = new PlayerId();
                // Scans every cached player list to recover the mail's sender and receiver pair,
                // because the key depends on them.
                foreach (DictionaryEntry kv in m_player_mail_hash)
                {
                    DetailMailList detailml = (DetailMailList)kv.Value;
                    foreach (MailDetail md in detailml.m_mail_detail_list)
                    {
                        if (md.m_id == mail_id)
                        {
                            pid = md.m_player_id;
                            break;
                        }
                    }
                }

                long id = GetOtherPlayerId(pid);
                if (m_player_mail_hash.ContainsKey(id))
                {
                    DetailMailList detailml = (DetailMailList)m_player_mail_hash[id];
                    if (OperateMailList(mail_id, op_type, operate_type, ref detailml, ref need_remove))
                    {
                        // The entry is removed and added back only if it is not yet empty, so a
                        // list whose last mail was deleted drops out of the cache.
                        m_player_mail_hash.Remove(id);
                        // The main list is searched by the id of the list's first remaining mail,
                        // which heads the brief, not by the operated mail's own id.
                        long first_id = GetFirstMailInDetailList(detailml.m_mail_detail_list).m_id;
                        if (first_id != MailDetail.INVALID_MAIL_ID)
                        {
                            first_mail_id = first_id;
                        }
                        if (!need_remove)
                        {
                            m_player_mail_hash.Add(id, detailml);
                        }
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                break;

            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                if (m_integrate_mail_hash.ContainsKey(type))
                {
                    DetailMailList detailml = (DetailMailList)m_integrate_mail_hash[type];
                    if (OperateMailList(mail_id, op_type, operate_type, ref detailml, ref need_remove))
                    {
                        m_integrate_mail_hash.Remove(type);
                        long first_id = GetFirstMailInDetailList(detailml.m_mail_detail_list).m_id;
                        if (first_id != MailDetail.INVALID_MAIL_ID)
                        {
                            first_mail_id = first_id;
                        }
                        if (!need_remove)
                        {
                            m_integrate_mail_hash.Add(type, detailml);
                        }
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                break;

            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
                if (m_system_encourage_mail_hash.ContainsKey(mail_id))
                {
                    DetailMailList detailml = (DetailMailList)m_system_encourage_mail_hash[mail_id];
                    if (OperateMailList(mail_id, op_type, operate_type, ref detailml, ref need_remove))
                    {
                        m_system_encourage_mail_hash.Remove(mail_id);
                        long first_id = GetFirstMailInDetailList(detailml.m_mail_detail_list).m_id;
                        if (first_id != MailDetail.INVALID_MAIL_ID)
                        {
                            first_mail_id = first_id;
                        }
                        if (!need_remove)
                        {
                            m_system_encourage_mail_hash.Add(mail_id, detailml);
                        }
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                break;
        }

        //check main_ml update
        if (flag)
        {
            // The brief is updated only after the detail step succeeded or nothing was cached. A
            // brief already in the target state turns the overall result false.
            OperateMailInTotalList(first_mail_id, op_type, operate_type, ref flag);
        }

        return flag;
    }

    //二级列表操作函数
    private static bool OperateMailList(long mail_id, int op_type, int operate_type, ref DetailMailList detailml, ref bool need_remove)
    {
        // DETAIL_LIST changes just the one matching mail. Any other op type applies the operation
        // to every mail in the list. flag is true if at least one mail changed.
        bool flag = false;
        if (op_type == (int)Const.MAIL_OP_TYPE.DETAIL_LIST)
        {
            for (int i = 0; i < detailml.m_mail_detail_list.Count; i++)
            {
                if (detailml.m_mail_detail_list[i].m_id == mail_id)
                {
                    switch (operate_type)
                    {
                        case (int)Const.MAIL_OPERATE_TYPE.READ:
                            if (!detailml.m_mail_detail_list[i].m_has_read)
                            {
                                detailml.m_unread_num = detailml.m_unread_num - 1;
                                MailDetail md = detailml.m_mail_detail_list[i];
                                md.m_has_read = true;
                                detailml.m_mail_detail_list[i] = md;
                                flag = true;
                            }
                            break;
                        case (int)Const.MAIL_OPERATE_TYPE.DELETE:
                            if (!detailml.m_mail_detail_list[i].m_star)
                            {
                                // A mail can be deleted only if it is unstarred and has no reward,
                                // or has a reward that was already collected.
                                if (!detailml.m_mail_detail_list[i].m_has_reward || (detailml.m_mail_detail_list[i].m_has_reward && detailml.m_mail_detail_list[i].m_has_collect_reward))
                                {
                                    long temp_mail_id = detailml.m_mail_detail_list[i].m_id;
                                    detailml.m_mail_detail_list.Remove(detailml.m_mail_detail_list[i]);
                                    detailml.m_mail_sum = detailml.m_mail_sum - 1;
                                    // After the last mail is gone, the caller removes the whole
                                    // entry. Otherwise the brief matching the deleted id is
                                    // rebuilt from the new first mail; if the deleted mail was not
                                    // the head, no brief matches and none changes.
                                    if (detailml.m_mail_sum == 0)
                                    {
                                        need_remove = true;
                                    }
                                    else
                                    {
                                        UpdateMailInTotalList(temp_mail_id, ParseMailBrief(GetFirstMailInDetailList(detailml.m_mail_detail_list)));
                                    }
                                    flag = true;
                                }
                            }
                            break;
                        case (int)Const.MAIL_OPERATE_TYPE.STAR:
                            if (!detailml.m_mail_detail_list[i].m_star)
                            {
                                MailDetail md = detailml.m_mail_detail_list[i];
                                md.m_star = true;
                                detailml.m_mail_detail_list[i] = md;
                                flag = true;
                            }
                            break;
                        case (int)Const.MAIL_OPERATE_TYPE.UNSTAR:
                            if (detailml.m_mail_detail_list[i].m_star)
                            {
                                MailDetail md = detailml.m_mail_detail_list[i];
                                md.m_star = false;
                                detailml.m_mail_detail_list[i] = md;
                                flag = true;
                            }
                            break;
                        case (int)Const.MAIL_OPERATE_TYPE.COLLECT_REWARD:
                            if (detailml.m_mail_detail_list[i].m_has_reward && !detailml.m_mail_detail_list[i].m_has_collect_reward)
                            {
                                MailDetail md = detailml.m_mail_detail_list[i];
                                md.m_has_collect_reward = true;
                                detailml.m_mail_detail_list[i] = md;
                                flag = true;
                            }
                            break;
                        case (int)Const.MAIL_MAIN_LIST_OP_TYPE.MAKE_INVALID:
                            if (detailml.m_mail_detail_list[i].m_is_available)
                            {
                                MailDetail md = detailml.m_mail_detail_list[i];
                                md.m_is_available = false;
                                detailml.m_mail_detail_list[i] = md;
                                flag = true;
                            }
                            break;
                    }

                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < detailml.m_mail_detail_list.Count; i++)
            {
                switch (operate_type)
                {
                    case (int)Const.MAIL_OPERATE_TYPE.READ:
                        if (!detailml.m_mail_detail_list[i].m_has_read)
                        {
                            // Any unread mail in the list resets the list's unread count to 0, and
                            // each unread mail is marked read.
                            detailml.m_unread_num = 0;
                            MailDetail md = detailml.m_mail_detail_list[i];
                            md.m_has_read = true;
                            detailml.m_mail_detail_list[i] = md;
                            flag = true;
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.DELETE:
                        if (!detailml.m_mail_detail_list[i].m_star)
                        {
                            if (!detailml.m_mail_detail_list[i].m_has_reward || (detailml.m_mail_detail_list[i].m_has_reward && detailml.m_mail_detail_list[i].m_has_collect_reward))
                            {
                                // The first mail that is neither starred nor holding an
                                // uncollected reward clears the entire list. The now-empty list
                                // ends the loop at once.
                                detailml.Clear();
                                need_remove = true;
                                flag = true;
                            }
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.STAR:
                        if (!detailml.m_mail_detail_list[i].m_star)
                        {
                            MailDetail md = detailml.m_mail_detail_list[i];
                            md.m_star = true;
                            detailml.m_mail_detail_list[i] = md;
                            flag = true;
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.UNSTAR:
                        if (detailml.m_mail_detail_list[i].m_star)
                        {
                            MailDetail md = detailml.m_mail_detail_list[i];
                            md.m_star = false;
                            detailml.m_mail_detail_list[i] = md;
                            flag = true;
                        }
                        break;
                    case (int)Const.MAIL_OPERATE_TYPE.COLLECT_REWARD:
                        if (detailml.m_mail_detail_list[i].m_has_reward && !detailml.m_mail_detail_list[i].m_has_collect_reward)
                        {
                            MailDetail md = detailml.m_mail_detail_list[i];
                            md.m_has_collect_reward = true;
                            detailml.m_mail_detail_list[i] = md;
                            flag = true;
                        }
                        break;
                }
            }
        }

        return flag;
    }

    /// <summary>
    /// Returns the first mail of the list. For an empty list, it returns a new mail whose id is
    /// INVALID_MAIL_ID, which callers test for.
    /// </summary>
    private static MailDetail GetFirstMailInDetailList(List<MailDetail> md_list)
    {
        MailDetail md = new MailDetail();
        md.m_id = MailDetail.INVALID_MAIL_ID;
        if (md_list.Count > 0)
        {
            md = md_list[0];
        }

        return md;
    }

    /// <summary>
    /// Replaces the brief with this id at the same position, carrying over its unread and total
    /// counts. For example, a brief at index 3 with 2 unread of 5 is replaced by the new brief at
    /// index 3, still showing 2 of 5.
    /// </summary>
    private static void UpdateMailInTotalList(long mail_id, MailBrief mb)
    {
        for (int i = 0; i < m_main_mail_list.m_mail_brief_list.Count; i++)
        {
            if (mail_id == m_main_mail_list.m_mail_brief_list[i].m_id)
            {
                mb.m_unread_num = m_main_mail_list.m_mail_brief_list[i].m_unread_num;
                mb.m_total_num = m_main_mail_list.m_mail_brief_list[i].m_total_num;
                m_main_mail_list.m_mail_brief_list.Remove(m_main_mail_list.m_mail_brief_list[i]);
                m_main_mail_list.m_mail_brief_list.Insert(i, mb);
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Marks every cached mail of this integrated type as no longer available, one mail at a time,
    /// through OperateMail. The brief in the main list is left as it is.
    /// </summary>
    public static void UpdateInviteMail(int type)
    {
        if (m_integrate_mail_hash.ContainsKey(type))
        {
            DetailMailList detailml = (DetailMailList)m_integrate_mail_hash[type];
            for (int i = 0; i < detailml.m_mail_detail_list.Count; i++)
            {
                MailDetail md = detailml.m_mail_detail_list[i];
                OperateMail(md.m_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, type, (int)Const.MAIL_MAIN_LIST_OP_TYPE.MAKE_INVALID);
            }
        }
    }

    /// <summary>
    /// True only if the main list holds this id with an unread count above 0. A missing id gives
    /// false.
    /// </summary>
    public static bool HasUnreadInMainList(long mail_id)
    {
        for (int i = 0; i < m_main_mail_list.m_mail_brief_list.Count; i++)
        {
            if (mail_id == m_main_mail_list.m_mail_brief_list[i].m_id && m_main_mail_list.m_mail_brief_list[i].m_unread_num > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for the integrated categories, which open a second-level list. False for INDIVIDUAL,
    /// ENCOURAGE, SYSTEM_SEND and any unknown type.
    /// </summary>
    public static bool IsThisTypeHaveSecondList(int type)
    {
        bool need_second_list = false;
        switch (type)
        {
            case (int)Const.MAIL_MAIN_LIST_TYPE.INDIVIDUAL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ENCOURAGE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM_SEND:
                need_second_list = false;
                break;
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.REPORT:
            case (int)Const.MAIL_MAIN_LIST_TYPE.SYSTEM:
            case (int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.MULTI_MAIL:
            case (int)Const.MAIL_MAIN_LIST_TYPE.FOLLOW_US_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.OPEN_THE_DOOR:
            case (int)Const.MAIL_MAIN_LIST_TYPE.WORLD_INVITE:
            case (int)Const.MAIL_MAIN_LIST_TYPE.RESPONSE_ALLIANCE:
                need_second_list = true;
                break;
        }

        return need_second_list;
    }

    #region Mail Request Function
    //Mail List Will Get MailBrief
    public static MdNetParam RequestMainMailList(int page = (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
    {
        // Only builds the request; the caller must send it, and CheckAndUpdateMailTotalList later
        // reads the result from the server table.
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_get", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.m_cur_page = page;
        return md_param;
    }

    //Get MailDetail List
    public static MdNetParam RequestSecondMailList(MailBrief mb, int page = (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
    {
        // Identifies the detail list by display type, sender, receiver and brief id. The server
        // result is read later by CheckAndUpdateMailDetailList.
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_detail_get", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", mb.m_display_type);
        md_param.AddParam("key1", mb.m_player_id.m_sender_id);
        md_param.AddParam("key2", mb.m_player_id.m_receiver_id);
        md_param.AddParam("key3", mb.m_id);
        md_param.m_cur_page = page;
        return md_param;
    }

    /// <summary>
    /// Same request as the brief overload, built from a mail already in a detail list. It is used
    /// to load further pages of that list.
    /// </summary>
    public static MdNetParam RequestSecondMailList(MailDetail md, int page = (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_detail_get", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", md.m_display_type);
        md_param.AddParam("key1", md.m_player_id.m_sender_id);
        md_param.AddParam("key2", md.m_player_id.m_receiver_id);
        md_param.AddParam("key3", md.m_id);
        md_param.m_cur_page = page;
        return md_param;
    }

    /// <summary>
    /// Same request, built from raw values when no brief or mail object is at hand.
    /// </summary>
    public static MdNetParam RequestSecondMailList(int display_type, int sender_id, int receiver_id, long mail_id, int page = (int)Const.FETCH_PAGE_TYPE.FIRST_PAGE)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_detail_get", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", display_type);
        md_param.AddParam("key1", sender_id);
        md_param.AddParam("key2", receiver_id);
        md_param.AddParam("key3", mail_id);
        md_param.m_cur_page = page;
        return md_param;
    }

    public static MdNetParam RequestMarkAsReadMailList(List<MailParam> mail_list)
    {
        // The payload pairs each op type with its mail id as "op:id", separated by commas. For
        // example, op type 1 with ids 11 and 12 gives "1:11,1:12".
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_read", (int)NetProtocol.HTTP_METHOD.POST);
        string mail_str = string.Empty;
        foreach (MailParam mail in mail_list)
        {
            mail_str += mail.m_op_type + ":" + mail.m_mail_id + ",";
        }

        // Drops the trailing comma. An empty list would make Remove throw, so callers build this
        // only when at least one id is queued.
        mail_str = mail_str.Remove(mail_str.Length - 1);
        md_param.AddParam("key0", mail_str);
        return md_param;
    }

    /// <summary>
    /// Same payload format as the read request, sent to the delete endpoint.
    /// </summary>
    public static MdNetParam RequestDeleteMailList(List<MailParam> mail_list)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_del", (int)NetProtocol.HTTP_METHOD.POST);
        string mail_str = string.Empty;
        foreach (MailParam mail in mail_list)
        {
            mail_str += mail.m_op_type + ":" + mail.m_mail_id + ",";
        }

        mail_str = mail_str.Remove(mail_str.Length - 1);
        md_param.AddParam("key0", mail_str);
        return md_param;
    }

    /// <summary>
    /// Same payload format, sent to the star endpoint.
    /// </summary>
    public static MdNetParam RequestStarMailList(List<MailParam> mail_list)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_star", (int)NetProtocol.HTTP_METHOD.POST);
        string mail_str = string.Empty;
        foreach (MailParam mail in mail_list)
        {
            mail_str += mail.m_op_type + ":" + mail.m_mail_id + ",";
        }

        mail_str = mail_str.Remove(mail_str.Length - 1);
        md_param.AddParam("key0", mail_str);
        return md_param;
    }

    /// <summary>
    /// Same payload format, sent to the unstar endpoint.
    /// </summary>
    public static MdNetParam RequestUnstarMailList(List<MailParam> mail_list)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_unstar", (int)NetProtocol.HTTP_METHOD.POST);
        string mail_str = string.Empty;
        foreach (MailParam mail in mail_list)
        {
            mail_str += mail.m_op_type + ":" + mail.m_mail_id + ",";
        }

        mail_str = mail_str.Remove(mail_str.Length - 1);
        md_param.AddParam("key0", mail_str);
        return md_param;
    }

    /// <summary>
    /// Builds the request to collect one mail's reward. The local cache is updated separately by
    /// CacheCollectMailReward when the detail action succeeds.
    /// </summary>
    public static MdNetParam RequestCollectMailReward(long id)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_reward_collect", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", id);
        return md_param;
    }

    /// <summary>
    /// Marks one mail's reward as collected in the cache only, using DETAIL_LIST so only that mail
    /// changes before the brief is checked.
    /// </summary>
    public static void CacheCollectMailReward(MailDetail md)
    {
        MailModel.OperateMail(md.m_id, (int)Const.MAIL_OP_TYPE.DETAIL_LIST, md.m_display_type, (int)Const.MAIL_OPERATE_TYPE.COLLECT_REWARD);
    }

    /// <summary>
    /// Ignores md and marks every cached alliance-invite mail as unavailable once an invite is
    /// accepted.
    /// </summary>
    public static void CacheAcceptAllianceInvite(MailDetail md)
    {
        MailModel.UpdateInviteMail((int)Const.MAIL_MAIN_LIST_TYPE.ALLIANCE_INVITE);
    }

    public static MdNetParam RequestAlInvitedJoin(long aid)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "al_invited_join", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", aid);
        return md_param;
    }

    /// <summary>
    /// Sends to a recipient given by name. key2 is always sent empty.
    /// </summary>
    public static MdNetParam RequestSendMail(int send_type, string name, string content)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_send", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", send_type);
        md_param.AddParam("key1", name);
        md_param.AddParam("key2", string.Empty);
        md_param.AddParam("key3", content);
        return md_param;
    }

    /// <summary>
    /// Sends to a recipient given by user id, to a separate endpoint. key2 is always sent empty.
    /// </summary>
    public static MdNetParam RequestSendMail(int send_type, int uid, string content)
    {
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_send_by_id", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", send_type);
        md_param.AddParam("key1", uid);
        md_param.AddParam("key2", string.Empty);
        md_param.AddParam("key3", content);
        return md_param;
    }

    public static MdNetParam RequestSendMail(SendMail sm)
    {
        // Content is reformatted through DataUtil.ReFormatString before it is sent. key1 depends
        // on the send type.
        MdNetParam md_param = new MdNetParam(Const.s_server_url, "mail_send", (int)NetProtocol.HTTP_METHOD.POST);
        md_param.AddParam("key0", sm.m_send_type);
        md_param.AddParam("key2", string.Empty);
        md_param.AddParam("key3", DataUtil.ReFormatString(sm.m_content));
        switch (sm.m_send_type)
        {
            case (int)Const.MAIL_SEND_TYPE.PLAYER:
                string user_str = string.Empty;
                foreach (string user in sm.m_user_list)
                {
                    // Names are joined with ':' and the leading separator is then dropped; for
                    // example, "a" and "b" give ":a:b" and then "a:b". An empty user list sends an
                    // empty key1.
                    user_str += ":" + user;
                }

                if (!string.IsNullOrEmpty(user_str))
                {
                    user_str = user_str.Substring(1);
                }
                md_param.AddParam("key1", user_str);
                break;
            case (int)Const.MAIL_SEND_TYPE.ALLIANCE:
                md_param.AddParam("key1", sm.m_alliance_name);
                break;
            case (int)Const.MAIL_SEND_TYPE.FEEDBACK:
                md_param.AddParam("key1", DocmData.GetLabel(63022));
                break;
            default:
                // An unknown send type only logs an error, and the request goes out without a
                // key1.
                Debug.LogError("MAIL_SEND_TYPE Error");
                break;
        }

        return md_param;
    }

    /// <summary>
    /// Looks up the support address in the row for this server id, falling back to row 0 for
    /// out-of-range ids. An empty a0 keeps the fixed default, and the list must have at least one
    /// row.
    /// </summary>
    public static string GetSupportMailAddress(int server_id)
    {
        string mail_address = "support@studio.example";
        List<DocmBaseData.SupportMail> support_mail_list = DocmData.GetSupportMailList();
        if (server_id >= support_mail_list.Count || server_id < 0)
        {
            server_id = 0;
        }

        DocmBaseData.SupportMail support_mail = support_mail_list[server_id];
        if (!string.IsNullOrEmpty(support_mail.a0))
        {
            mail_address = support_mail_list[server_id].a0;
        }

        return mail_address;
    }

    /// <summary>
    /// Always returns the fixed default address.
    /// </summary>
    public static string GetAccountSupportMailAddress()
    {
        string mail_address = "support@studio.example";
        return mail_address;
    }

    /// <summary>
    /// Same lookup as GetSupportMailAddress, but returns the a1 column of the row.
    /// </summary>
    public static string GetChargeMailAddress(int server_id)
    {
        string mail_address = "support@studio.example";
        List<DocmBaseData.SupportMail> support_mail_list = DocmData.GetSupportMailList();
        if (server_id >= support_mail_list.Count || server_id < 0)
        {
            server_id = 0;
        }

        DocmBaseData.SupportMail support_mail = support_mail_list[server_id];
        if (!string.IsNullOrEmpty(support_mail.a1))
        {
            mail_address = support_mail_list[server_id].a1;
        }

        return mail_address;
    }

    /// <summary>
    /// Reads support mail body 0. When it is missing, the returned HelpItem stays empty; the
    /// content is reformatted before use.
    /// </summary>
    public static HelpItem GetSupportMailInfo()
    {
        HelpItem temp = new HelpItem();
        DocmBaseData.SupportMailBody sm = default(DocmBaseData.SupportMailBody);
        if (DocmData.TryGetSupportMailBodyById(0, ref sm))
        {
            temp.m_title = sm.title;
            temp.m_content = DataUtil.ReFormatString(sm.content);
        }
        return temp;
    }

    /// <summary>
    /// Reads support mail body 1 the same way, for the charge-related help item.
    /// </summary>
    public static HelpItem GetChargeMailInfo()
    {
        HelpItem temp = new HelpItem();
        DocmBaseData.SupportMailBody sm = default(DocmBaseData.SupportMailBody);
        if (DocmData.TryGetSupportMailBodyById(1, ref sm))
        {
            temp.m_title = sm.title;
            temp.m_content = DataUtil.ReFormatString(sm.content);
        }
        return temp;
    }
    #endregion
}
