/*
 * Controls the mailbox window, which has a mail tab and a battle-report tab, and keeps a cached
 * first-page list of each taken from MailModel and ReportModel. Handlers are named action_*, and
 * they call one another by broadcasting MsgHelper.Action("Mail", ...). A tab handler first fetches
 * data when it is stale, then hands off to action_set_mail_value or action_set_report_value, which
 * rebuild the view parameters and call RenderView. Edit mode, select-all and the selected-id lists
 * are per-tab state shared by the edit, select, delete and mark-read handlers. The static Init
 * must run before server pushes arrive, so the models stay current even while the window is
 * closed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every network step follows the same pattern: build a request from the model, wait on
/// NetProtocol.SyncRequest, then read the error code. A nonzero code usually closes the window and
/// stops the coroutine.
/// </summary>
public class MailCtl : WindowBaseCtl {
    /// <summary>
    /// Static, so it is shared across instances. It becomes true on the first open, and from then
    /// on the list-update handlers refresh the cached lists.
    /// </summary>
    static private bool m_has_init = false;    // 是否已经初始化过邮箱了
    /// <summary>
    /// Picks which tab RenderView shows. The delete handlers pair 0 with the mail tab and 1 with
    /// the report tab.
    /// </summary>
    private int status;
    /// <summary>
    /// True only while every loaded mail brief's id is in m_has_select_mail_list. The select
    /// handlers recompute it after each change.
    /// </summary>
    private bool m_is_all_select = false;
    private bool m_is_all_report_select = false;
	/// <summary>
	/// While true, the mail item click handler returns at once, so taps select items instead of
	/// opening them.
	/// </summary>
	private bool m_mail_edit=false;
	private bool m_report_edit=false;
    /// <summary>
    /// The value written into a report brief's unread count when it is marked read.
    /// </summary>
    static int init_read = 0;
	/// <summary>
	/// Ids of the reports ticked in edit mode. The Contains check before each Add keeps every id in
	/// it unique.
	/// </summary>
	private List<long> m_has_select_report_list = new List<long>();
    private List<long> m_has_select_mail_list = new List<long>();
    /// <summary>
    /// A local snapshot of MailModel's main list. The mark-read handler edits unread counts in it
    /// directly, without refetching.
    /// </summary>
    MainMailList m_mail_list = new MainMailList();
    MainReportList m_report_list = new MainReportList();
    public MailCtl() { }

    /// <summary>
    /// Registers static listeners, so they work without a window instance. The report-info update
    /// is routed to this controller's action_svr_report_content_update through the "Mail" action
    /// name.
    /// </summary>
    public static void Init() {
        MsgManager.AddListener("data:action_svr_mail_total_list_update", new Callback<Hashtable>(action_svr_mail_total_list));
        MsgManager.AddListener("data:action_svr_mail_detail_list_update", new Callback<Hashtable>(action_svr_mail_detail_list));
        MsgManager.AddListener("data:action_svr_report_total_list_update", new Callback<Hashtable>(action_svr_report_total_list));
        MsgManager.AddListener("data:action_svr_report_detail_list_update", new Callback<Hashtable>(action_svr_report_detail_list));
        MsgManager.AddListener("data:action_svr_report_info_update", MsgHelper.Action("Mail", "action_svr_report_content_update"));
        MsgManager.AddListener(MsgHelper.Action("system", "action_alliance_leave"), new Callback<Hashtable>(action_alliance_leave));
        MsgManager.AddListener(MsgHelper.Action("SettingSelectLanguage", "action_confrm_btn"),
                                new Callback<Hashtable>(action_change_language));
    }

    /// <summary>
    /// Runs the base open first, then reactivates the object if it was hidden, because RenderView
    /// needs a live hierarchy.
    /// </summary>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        //打开window
        yield return StartCoroutine(base.action_open(hash_param));

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Tells the menu bar that the window for button type 3 is open. action_close sends the
        // matching closed event with the same value.
        Hashtable param = new Hashtable();
        param.Add("btn_type", 3);
        MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_open"), param);

        m_has_init = true;
        bool re_pos = true;
        // re_pos defaults to true when the caller does not say otherwise.
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        if (hash_param.ContainsKey("need_update"))
        {
            bool need_update = (bool)hash_param["need_update"];
            AddParam(hash_param, "need_update", need_update);
        }

        // With no explicit status, the tab is chosen by unread counts, and mail wins. For example,
        // 3 unread mails and 5 unread reports give 0; 0 mails and 2 reports give 1; none of either
        // gives 0.
        if (hash_param.ContainsKey("status"))
        {
            status = (int)hash_param["status"];
        }
        else
        {
            int new_mail_num = MailModel.GetUnreadMailNum();
            int new_report_num = ReportModel.GetUnreadReportNum();
	        if (new_mail_num>0)
	        {
                status = 0;
	        }
	        else if (new_report_num>0)
	        {
                status = 1;
	        }
	        else
	        {
                status = 0;
	        }
        }
        

        // AddParam writes the resolved values back into hash_param, because RenderView reads its
        // settings from that table.
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
    }
    //************************************   菜单选项 ***********************************
    public override IEnumerator action_close(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("data", "action_update_mail_count"),null);

        //刷新界面
        RenderView(hash_param);

        Hashtable param = new Hashtable();
        param.Add("btn_type", 3);
        MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_closed"), param);

        yield break;
    }

    /// <summary>
    /// Entering edit mode always starts from an empty selection, so ticks left over from an earlier
    /// edit session never carry over.
    /// </summary>
    public IEnumerator action_mail_edit_btn(Hashtable hash_param)
    {
        m_has_select_mail_list.Clear();
        m_is_all_select = false;
		m_mail_edit=true;
        AddParam(hash_param, "is_all_select", m_is_all_select);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Leaves edit mode and drops all ticks without deleting or marking anything. The delete and
    /// mark-read handlers also finish by coming here, or by doing the same steps.
    /// </summary>
    public IEnumerator action_mail_done_btn(Hashtable hash_param)
    {
        m_has_select_mail_list.Clear();
        m_is_all_select = false;
        m_mail_edit = false;
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Loads the next page, m_cur_page + 1, only when the model says it is needed. refresh_flag
    /// tells RenderView whether new items arrived.
    /// </summary>
    IEnumerator action_add_more_mail_item(Hashtable hash_param)
    {
        bool m_request_mail = MailModel.MainMailListNewPageIsNeedUpdate();
        if (m_request_mail)
        {
            MdNetParam param = MailModel.RequestMainMailList(m_mail_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
            else
            {
                // The list is replaced with the model's merged list. If select-all was on in edit
                // mode, the selection is rebuilt so the newly loaded items are ticked too, which
                // keeps m_is_all_select correct.
                m_mail_list = MailModel.GetMainMailList();
                if (m_mail_edit && m_is_all_select)
                {
                    List<MailBrief> mb_list = m_mail_list.m_mail_brief_list;
                    m_has_select_mail_list.Clear();
                    foreach (MailBrief md in mb_list)
                    {
                        m_has_select_mail_list.Add(md.m_id);
                    }
                }
            }
            AddParam(hash_param, "mail_list", m_mail_list);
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
    /// Mirrors action_add_more_mail_item for reports. The refreshed list is always taken with
    /// GetMainReportList(1), the same call the other report paths use.
    /// </summary>
    IEnumerator action_add_more_report_item(Hashtable hash_param)
    {
        bool m_request_report = ReportModel.MainReportListNewPageIsNeedUpdate();
        if (m_request_report)
        {
            MdNetParam param = ReportModel.RequestMainReportList(m_report_list.m_cur_page + 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
            else
            {
                m_report_list = ReportModel.GetMainReportList(1);
                if (m_report_edit && m_is_all_report_select)
                {
                    List<ReportBrief> rblist = m_report_list.m_report_brief_list;
                    m_has_select_report_list.Clear();
                    foreach (ReportBrief rd in rblist)
                    {
                        m_has_select_report_list.Add(rd.m_id);
                    }
                }
            }
            AddParam(hash_param, "report_list", m_report_list);
            AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            AddParam(hash_param, "refresh_flag", false);
        }
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_refresh_mail_tab(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Toggles select-all for the loaded mail. Turning it on replaces the selection with every
    /// brief id on the current list; turning it off empties the selection.
    /// </summary>
    IEnumerator action_all_select_click_under(Hashtable hash_param)
    {
        if (m_is_all_select)
        {
            m_is_all_select = false;
            m_has_select_mail_list.Clear();
        }
        else
        {
            List<MailBrief> mb_list = m_mail_list.m_mail_brief_list;
            m_is_all_select = true;
            m_has_select_mail_list.Clear();
            foreach (MailBrief md in mb_list)
            {
                m_has_select_mail_list.Add(md.m_id);
            }
        }

        AddParam(hash_param, "m_is_all_select", m_is_all_select);

        RenderView(hash_param);
        yield break;
    }

	/// <summary>
	/// The mail id is the second field parsed from the name of the button's fourth ancestor. If
	/// that field does not parse, TryParse leaves 0, and 0 is then toggled like any other id.
	/// </summary>
	public IEnumerator action_mail_item_select_click_under(Hashtable hash_param){
		Transform btn_tran = (Transform)hash_param["button"];
		List<String> param = Util.GetParamList(btn_tran.parent.parent.parent.parent.name);
        long mail_id = 0;
        long.TryParse(param[1], out mail_id);	
		// Toggling keeps the ids unique, so comparing counts decides select-all. For example, with
		// 10 briefs loaded, ticking the tenth gives 10 == 10 and sets it true, and unticking any
		// one sets it false.
		if(m_has_select_mail_list.Contains(mail_id)){
			m_has_select_mail_list.Remove(mail_id);
            m_is_all_select = false;			
		}else{
			m_has_select_mail_list.Add(mail_id);		
		}

        if (m_has_select_mail_list.Count == m_mail_list.m_mail_brief_list.Count)
        {
            m_is_all_select = true;
        }
        else
        {
            m_is_all_select = false;
        }
        AddParam(hash_param, "button", btn_tran);
        AddParam(hash_param, "id", mail_id);

		RenderView(hash_param);
        yield break;
	}

    /// <summary>
    /// Switching to the mail tab resets edit mode and the selection. Page one is refetched if the
    /// caller passes need_update or the model reports the first page as stale.
    /// </summary>
    public IEnumerator action_mail_tab_btn(Hashtable hash_param) {
        m_has_select_mail_list.Clear();
        m_is_all_select = false;
        m_mail_edit = false;
        bool open_from_maildetail = false;
        if (hash_param.ContainsKey("open_from_maildetail"))
        {
            open_from_maildetail = (bool)hash_param["open_from_maildetail"];
        }
        bool m_request_mail = MailModel.MainMailListFirstPageIsNeedUpdate();

        int new_mail_count = 0;

        new_mail_count = MailModel.GetUnreadMailNum();
        bool need_update = false;
        if (hash_param.ContainsKey("need_update"))
        {
            need_update = (bool)hash_param["need_update"];
        }

        if (need_update || m_request_mail)
        {
            MdNetParam param = MailModel.RequestMainMailList(1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
            else
            {
                MailModel.UpdateStatus();
            }
        }

        // Yields until the end of the current frame before rendering the tab.
        yield return new WaitForEndOfFrame();

        RenderView(hash_param);

        // When coming back from a mail detail after a refresh, a fresh table carrying only re_pos
        // = true is sent, so none of the caller's keys reach action_set_mail_value. Otherwise the
        // caller's table is passed on unchanged.
        if (open_from_maildetail)
        {
            if (need_update || m_request_mail)
            {
                Hashtable hash = new Hashtable();
                hash.Add("re_pos", true);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_mail_value"), hash);
                yield break;
            }
        }
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_mail_value"), hash_param);
    }

    /// <summary>
    /// Re-reads the main list from the model, then rebuilds hash_param from scratch with both
    /// unread counts, the list and re_pos. ClearParam runs after re_pos is read, so that value
    /// survives the clear.
    /// </summary>
    IEnumerator action_set_mail_value(Hashtable hash_param) {
        m_mail_list = MailModel.GetMainMailList();

        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        int new_mail_num = MailModel.GetUnreadMailNum();
        int new_report_num = ReportModel.GetUnreadReportNum();

        ClearParam(hash_param);
        AddParam(hash_param, "new_mail_num", new_mail_num);
        AddParam(hash_param, "new_report_num", new_report_num);
        AddParam(hash_param, "mail_list", m_mail_list);
        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);
        yield break;
    }

    // 点击邮件
    public IEnumerator action__d__d__d_mail_list_item(Hashtable hash_param) {
        
        // Ignored while editing, because a tap in edit mode is a selection handled by the select
        // handler.
        if (m_mail_edit) yield break;

        long mail_id = 0;
        int m_index = 0;
        int mail_type = 0;

        // The button name holds index, id and type in that order. With no button, the index stays
        // 0, so the first brief is used.
        if (hash_param.ContainsKey("button")) {
			Transform btn_tran = (Transform)hash_param["button"];
			List<String> param = Util.GetParamList(btn_tran.name);
            int.TryParse(param[0], out m_index);
            long.TryParse(param[1], out mail_id);
            int.TryParse(param[2], out mail_type);
        }

        MailBrief mb = new MailBrief();
        // The brief is taken by index from the cached list. The index must still match
        // m_mail_list, or this indexing throws.
        mb = m_mail_list.m_mail_brief_list[m_index];

        // 如果是联盟互助帮助请求，类型值在action中不得而知，所以此处需替换
        mail_type = mb.m_display_type;

        // The first page of this mail's detail list is fetched before anything opens, so the
        // detail windows find their data in the model.
        bool is_update = MailModel.DetailMailListIsNeedUpdate(mb);
        if (is_update)
        {
            MdNetParam param = MailModel.RequestSecondMailList(mb, 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
        }
        Hashtable map = new Hashtable();

        // Types 0 and 10 open MailDetail with re_pos. Type 4 opens MailDetail with the mail id and
        // without re_pos. Types 1 to 3, 5 to 9 and 11 open the grouped MailListInfo window. Any
        // other type opens nothing.
        switch (mail_type)
        {
            case 0:
            case 10:
                map.Add("mail_brief", mb);
                map.Add("mail_type", mail_type);
                map.Add("idx", m_index);
                map.Add("re_pos", true);
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
                break;
            case 4:
		        map.Add("mail_brief",mb);
                map.Add("m_id",mail_id);
		        map.Add("mail_type",mail_type);
                map.Add("idx", m_index);
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
                break;
            case 1:
            case 2:
            case 3:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 11:
                map.Add("mail_brief", mb);
                map.Add("mail_type", mail_type);
                map.Add("re_pos", true);
                MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), map);
                break;
        }
    }

    /// <summary>
    /// Sends delete requests in batches of at most 40 ids, then refetches page one and routes back
    /// to the mail tab with need_update set.
    /// </summary>
    public IEnumerator action_mail_delete_btn(Hashtable hash_param)
    {
        bool need_update = false;

		if (m_has_select_mail_list.Count > 0) {
			List<MailParam> mp_list = new List<MailParam>();

			MailParam mp = new MailParam ();
			foreach (long id in m_has_select_mail_list) {
				// The size check runs before each add, so a batch is sent when a 41st id arrives.
				// For example, 95 selected ids are sent as 40 and 40 inside the loop, and the
				// remaining 15 after it.
				if (mp_list.Count >= 40) {
					MdNetParam param = MailModel.RequestDeleteMailList (mp_list);
					yield return StartCoroutine (NetProtocol.SyncRequest (param));
					int err_code = NetProtocol.GetErrCode (param, true);
					//如果服务器返回值不等于0，不往下继续做
					if (err_code != 0) {
						yield break;
					} else {
						mp_list.Clear ();
					}
				}
				long mail_id = id;
				mp.m_mail_id = mail_id;
				mp.m_op_type = 1;
				mp_list.Add (mp);
			}

			if (mp_list.Count > 0) {
				MdNetParam param = MailModel.RequestDeleteMailList (mp_list);
				yield return StartCoroutine (NetProtocol.SyncRequest (param));
				int err_code = NetProtocol.GetErrCode (param, true);
				//如果服务器返回值不等于0，不往下继续做
				if (err_code != 0) {
					yield break;
				}
			}
			{
				// The refetch runs only when something was selected. need_update then makes
				// action_mail_tab_btn request page one again.
				MdNetParam param = MailModel.RequestMainMailList (1);
				yield return StartCoroutine (NetProtocol.SyncRequest (param));
				int err_code = NetProtocol.GetErrCode (param, true);
				//如果服务器返回值不等于0，不往下继续做
				if (err_code != 0) {
					MsgManager.Broadcast (MsgHelper.Action ("Mail", "action_close"), null);
					yield break;
				}
				need_update = true;
			}
		}
        // Reached when nothing was selected or every request succeeded, and in both cases edit
        // mode is left.
        m_has_select_mail_list.Clear();
        m_mail_edit = false;

        m_is_all_select = false;

        ClearParam(hash_param);

        hash_param.Add("re_pos", true);
        hash_param.Add("need_update", need_update);
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), hash_param);
    }

    //全部已读按钮
    public IEnumerator action_mail_readed_btn(Hashtable hash_param) {
        //获取最新邮箱数据
        if (m_mail_list.m_unread_num != MailModel.GetUnreadMailNum())
        {
            MdNetParam param = MailModel.RequestMainMailList(1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
        }
        // For each selected id, a nested scan finds its brief. The detail list is fetched only
        // when the model's checks pass, the brief has unread items, and the detail list needs an
        // update.
        if (m_has_select_mail_list.Count > 0)
        {
            int i = -1;
            for (int j = 0; j < m_has_select_mail_list.Count; j++)
            {
                for (int k = 0; k < m_mail_list.m_mail_brief_list.Count; k++)
                {
                    if (m_has_select_mail_list[j] == m_mail_list.m_mail_brief_list[k].m_id)
                    {
                        MailBrief mb = m_mail_list.m_mail_brief_list[k];
                        if (MailModel.IsThisTypeHaveSecondList(i) && mb.m_unread_num > 0 && MailModel.DetailMailListIsNeedUpdate(mb)) {
                            MdNetParam param = MailModel.RequestSecondMailList(mb, 1);
                            yield return StartCoroutine(NetProtocol.SyncRequest(param));
                            int err_code = NetProtocol.GetErrCode(param, true);
                            //如果服务器返回值不等于0，不往下继续做
                            if (err_code != 0)
                            {
                                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), new Hashtable());
                                yield break;
                            }
                        }
                    }
                }
            }
        }

        // The model is marked read first, and then the local snapshot is made to match, so the
        // view updates without another fetch.
        if (m_has_select_mail_list.Count > 0)
        {
            MailModel.MainMailListRead(m_has_select_mail_list, true);

            for (int j = 0; j < m_has_select_mail_list.Count; j++)
            {
                for (int k = 0; k < m_mail_list.m_mail_brief_list.Count; k++)
                {
                    if (m_has_select_mail_list[j] == m_mail_list.m_mail_brief_list[k].m_id)
                    {
                        // The list total drops by the brief's own unread count before that count
                        // is zeroed. For example, a total of 7 with a selected brief holding 3
                        // becomes 4, and the brief becomes 0.
                        m_mail_list.m_unread_num -= m_mail_list.m_mail_brief_list[k].m_unread_num;
                        MailBrief mb = m_mail_list.m_mail_brief_list[k];
                        // Removing the entry and reinserting it at k keeps its position in the
                        // list while storing the changed brief.
                        m_mail_list.m_mail_brief_list.RemoveAt(k);
                        mb.m_unread_num = 0;
                        m_mail_list.m_mail_brief_list.Insert(k, mb);
                    }
                }
            }

            m_has_select_mail_list.Clear();
            m_mail_edit = false;

            ClearParam(hash_param);

            // Unlike the tab and delete paths, this passes re_pos = false to
            // action_set_mail_value.
            hash_param.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_mail_value"), hash_param);
            TipDetail tip = new TipDetail();
            tip.m_content = DocmData.GetTipsContentLabel(179);
            tip.m_icon_name = DataUtil.GetIconName( ICON_TYPE.ICON_MISSING, 18);
            tip.m_music = 113;
            tip.m_tip_type = 1;
            tip.m_content_type = 1011;
            TipModel.AddTips(tip);
        }
        // Always sent, even when nothing was selected, so edit mode and the selection are cleared
        // on every path that does not fail.
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_done_btn"), new Hashtable());
    }


    /// <summary>
    /// Closes the window, then renders with the caller's parameters.
    /// </summary>
    public IEnumerator action_mail_page_list_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);

        RenderView(hash_param);
        yield break;
    }

	/// <summary>
	/// Report edit mode works like mail edit mode: it starts with an empty selection and blocks
	/// opening reports while it is on.
	/// </summary>
	public IEnumerator action_report_edit_btn(Hashtable hash_param){		
		m_has_select_report_list.Clear();
		m_is_all_report_select = false;
		m_report_edit=true;
		RenderView(hash_param);
		yield break;
	}
	
	public IEnumerator action_report_done_btn(Hashtable hash_param){
		m_has_select_report_list.Clear();
		m_is_all_report_select = false;
		m_report_edit=false;
		RenderView(hash_param);
		yield break;
	}

    /// <summary>
    /// Report counterpart of the mail select-all toggle. Unlike the mail version, it does not write
    /// the flag into hash_param before rendering.
    /// </summary>
    IEnumerator action_all_report_select_click_under(Hashtable hash_param)
    {
        if (m_is_all_report_select)
        {
            m_is_all_report_select = false;
            m_has_select_report_list.Clear();
        }
        else
        {
            List<ReportBrief> rblist = m_report_list.m_report_brief_list;
            m_is_all_report_select = true;
            m_has_select_report_list.Clear();
            foreach (ReportBrief rd in rblist)
            {
				m_has_select_report_list.Add(rd.m_id);
            }
        }
        RenderView(hash_param);
        yield break;
    }

	public IEnumerator action_report_item_select_click_under(Hashtable hash_param){
		Transform btn_tran = (Transform)hash_param["button"];
		List<String> param = Util.GetParamList(btn_tran.parent.parent.parent.parent.name);
		// Uses long.Parse instead of TryParse, so a malformed id field in the ancestor's name
		// throws instead of becoming 0.
		long report_id = long.Parse (param [1]);
		if(m_has_select_report_list.Contains(report_id)){
			m_has_select_report_list.Remove(report_id);
			m_is_all_report_select = false;			
		}else{
			m_has_select_report_list.Add(report_id);
		}
		
		// Select-all is recomputed by comparing the selection count with the loaded brief count,
		// just as for mail.
		if(m_has_select_report_list.Count == m_report_list.m_report_brief_list.Count){
			m_is_all_report_select = true;
		}else{
			m_is_all_report_select = false;			
		}
		AddParam(hash_param, "button", btn_tran);
		AddParam(hash_param, "id", report_id);
		RenderView(hash_param);
		yield break;
	}

    /// <summary>
    /// Same refresh rule as the mail tab. After rendering, the caller's table always goes on to
    /// action_set_report_value, with no detail-window special case.
    /// </summary>
    public IEnumerator action_report_tab_btn(Hashtable hash_param)
    {
        m_has_select_report_list.Clear();
        m_is_all_report_select = false;
        m_report_edit = false;
        bool m_request_report = ReportModel.MainReportListFirstPageIsNeedUpdate();

        bool need_update = false;
        int new_report_num = ReportModel.GetUnreadReportNum();
        if (hash_param.ContainsKey("need_update"))
        {
            need_update = (bool)hash_param["need_update"];
        }

        if (need_update || m_request_report)
        {
            MdNetParam param = ReportModel.RequestMainReportList(1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
        }

        yield return new WaitForEndOfFrame();

        RenderView(hash_param);

        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_report_value"), hash_param);
    }

    /// <summary>
    /// Unlike action_set_mail_value, this adds to hash_param without clearing it, so keys the
    /// caller set, such as status, reach RenderView.
    /// </summary>
    IEnumerator action_set_report_value(Hashtable hash_param)
    {
        m_report_list = ReportModel.GetMainReportList(1);
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        int new_mail_num = MailModel.GetUnreadMailNum();
        int new_report_num = ReportModel.GetUnreadReportNum();

        AddParam(hash_param, "new_mail_num", new_mail_num);
        AddParam(hash_param, "new_report_num", new_report_num);
        AddParam(hash_param, "report_list", m_report_list);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
        yield break;
    }

    // 点击战报
    public IEnumerator action__d__d__d_report_list_item(Hashtable hash_param)
    {
		// Opening a report is blocked in edit mode.
		if (m_report_edit) yield break;
        long report_id = 0;
        int m_index = 0;
        int report_type = 0;

        // The button name is parsed in the same index, id, type layout as mail items. The index
        // must be valid for the cached report list.
        if (hash_param.ContainsKey("button"))
        {
            Transform btn_tran = (Transform)hash_param["button"];
            List<String> param = Util.GetParamList(btn_tran.name);
            int.TryParse(param[0], out m_index);
            long.TryParse(param[1], out report_id);
            int.TryParse(param[2], out report_type);

        }
        // The stale check uses the cached brief, but the detail request uses report_type parsed
        // from the button name.
        bool is_request_report = ReportModel.DetailReportListIsNeedUpdate(m_report_list.m_report_brief_list[m_index]);
        if (is_request_report)
        {
            MdNetParam param = ReportModel.RequestSecondReportList(report_type, 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
        }
        // The report body is fetched only once per brief. The brief is then flagged m_init and
        // written back at the same index, so a later tap skips the request.
        if (m_report_list.m_report_brief_list[m_index].m_init == false)
        {
            MdNetParam param = ReportModel.RequestReportContent(m_report_list.m_report_brief_list[m_index].m_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            //如果服务器返回值不等于0，不往下继续做
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }

            ReportBrief temp_rb = (ReportBrief)m_report_list.m_report_brief_list[m_index];
            temp_rb.m_init = true;
            m_report_list.m_report_brief_list.RemoveAt(m_index);
            m_report_list.m_report_brief_list.Insert(m_index, temp_rb);
        }
        // The Report window receives the whole cached brief list together with the tapped index,
        // so it can work from this list instead of refetching it.
        Hashtable map = new Hashtable();
        map.Add("report_type", report_type);
        map.Add("report_id", report_id);
        map.Add("status", 0);
        map.Add("idx", m_index);
        map.Add("cache_report_list", (List<ReportBrief>)m_report_list.m_report_brief_list);
        MsgManager.Broadcast(MsgHelper.Action("Report", "action_open"), map);
    }

    /// <summary>
    /// Same 40-per-request batching as mail deletion, through ReportModel. Here a failed batch
    /// closes the window.
    /// </summary>
    public IEnumerator action_report_delete_btn(Hashtable hash_param)
    {
        bool need_update = false;
        if (m_has_select_report_list.Count > 0)
        {
			List<MailParam> mp_list = new List<MailParam> ();
			// The batch size check runs before each add. For example, 85 ids go out as 40, 40 and
			// then 5 after the loop.
			MailParam mp = new MailParam ();
            foreach (long id in m_has_select_report_list)
            {
				if (mp_list.Count >= 40) 
				{
					MdNetParam param = ReportModel.RequestDeleteReportList(mp_list);
					yield return StartCoroutine(NetProtocol.SyncRequest(param));
					int err_code = NetProtocol.GetErrCode(param, true);
					//如果服务器返回值不等于0，不往下继续做
					if (err_code != 0)
					{
						MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);						
						yield break;
					}					
	                mp_list.Clear();
	            }
                long mail_id = id;
                mp.m_mail_id = mail_id;
                mp.m_op_type = 1;
                mp_list.Add(mp);
            }
                
			if (mp_list.Count > 0)
			{
                MdNetParam param = ReportModel.RequestDeleteReportList(mp_list);
                yield return StartCoroutine(NetProtocol.SyncRequest(param));
                int err_code = NetProtocol.GetErrCode(param, true);
                //如果服务器返回值不等于0，不往下继续做
                if (err_code != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                    yield break;
                }
			}

            {
                MdNetParam param = ReportModel.RequestMainReportList(1);
                yield return StartCoroutine(NetProtocol.SyncRequest(param));
                int err_code = NetProtocol.GetErrCode(param, true);
                //如果服务器返回值不等于0，不往下继续做
                if (err_code != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                    yield break;
                }
                need_update = true;
            }
        }
        m_has_select_report_list.Clear();
        m_report_edit = false;
        // Goes back to the report tab with status 1. need_update carries whether the deletion path
        // ran, and when it is true the tab fetches page one again.
        Hashtable map = new Hashtable();
        map.Add("status", 1);
        map.Add("re_pos", true);
        map.Add("need_update", need_update);
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), map);
    }

	//全部已读按钮
	public IEnumerator action_report_readed_btn(Hashtable hash_param){
        //获取最新战报列表
        if (m_has_select_report_list.Count > 0)
        {
			int i = -1;
            int temp_http_num = 0;
            for (int j = 0; j < m_has_select_report_list.Count; j++)
            {
                for (int k = 0; k < m_report_list.m_report_brief_list.Count; k++)
                {
                    if (m_has_select_report_list[j] == m_report_list.m_report_brief_list[k].m_id)
                    {
                        ReportBrief rb = m_report_list.m_report_brief_list[k];
                        if (rb.m_unread_num > 0)
                        {
                            // The type is looked up in the model's total list by report id, not
                            // taken from the brief.
                            i = ReportModel.GetReportTypeInReportTotalList(m_has_select_report_list[j]);
                            if(i == ReportModel.OCCUPY_REPORT || i == ReportModel.BUILD_REPORT)                            
                            {
                                DetailReportList listOccupy = ReportModel.GetOccupyReportList();
                                // A detail list is refetched only when its update time is older
                                // than this brief's time, which means the list is missing the
                                // newer report.
                                if (listOccupy.m_update_time < m_report_list.m_report_brief_list[k].m_time)
                                {
                                    MdNetParam param = ReportModel.RequestSecondReportList(i, 1);
                                    yield return StartCoroutine(NetProtocol.SyncRequest(param));
                                    int err_code = NetProtocol.GetErrCode(param, true);
                                    //如果服务器返回值不等于0，不往下继续做
                                    if (err_code != 0)
                                    {
                                        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), new Hashtable());
                                        yield break;
                                    }
                                    temp_http_num++;
                                    // After a request, the inner scan for this id stops. Once more
                                    // than one request has been made, the check after the inner
                                    // loop stops the outer loop as well, so later selected ids are
                                    // not checked for refresh.
                                    break;
                                }
                            }
                            else if(i == ReportModel.RESOURCETAKE_REPORT)
                            {
                                DetailReportList RTlist = ReportModel.GetVisitReportList();
                                if (RTlist.m_update_time < m_report_list.m_report_brief_list[k].m_time)
                                {
                                    MdNetParam param = ReportModel.RequestSecondReportList(i, 1);
                                    yield return StartCoroutine(NetProtocol.SyncRequest(param));
                                    int err_code = NetProtocol.GetErrCode(param, true);
                                    //如果服务器返回值不等于0，不往下继续做
                                    if (err_code != 0)
                                    {
                                        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), new Hashtable());
                                        yield break;
                                    }
                                    temp_http_num++;
                                    break;
                                }
                            }
                            else if (i == ReportModel.TRANSPORT_REPORT)
                            {
                                DetailReportList listTransport = ReportModel.GetTransportReportList();
                                if (listTransport.m_update_time < m_report_list.m_report_brief_list[k].m_time)
                                {
                                    MdNetParam param = ReportModel.RequestSecondReportList(i, 1);
                                    yield return StartCoroutine(NetProtocol.SyncRequest(param));
                                    int err_code = NetProtocol.GetErrCode(param, true);
                                    //如果服务器返回值不等于0，不往下继续做
                                    if (err_code != 0)
                                    {
                                        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), new Hashtable());
                                        yield break;
                                    }
                                    temp_http_num++;
                                    break;
                                }
                            }
                            else if (i == ReportModel.DRAGON_FIGHT_REPORT)
                            {
                                DetailReportList listDF = ReportModel.GetDragonFightReportList();
                                if (listDF.m_update_time < m_report_list.m_report_brief_list[k].m_time)
                                {
                                    MdNetParam param = ReportModel.RequestSecondReportList(i, 1);
                                    yield return StartCoroutine(NetProtocol.SyncRequest(param));
                                    int err_code = NetProtocol.GetErrCode(param, true);
                                    //如果服务器返回值不等于0，不往下继续做
                                    if (err_code != 0)
                                    {
                                        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), new Hashtable());
                                        yield break;
                                    }
                                    temp_http_num++;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (temp_http_num > 1)
                {
                    break;
                }
            }
        }
        // As in the mail path, the model is marked read first, then each matching cached brief has
        // its count subtracted from the list total and is reset to init_read.
        if (m_has_select_report_list.Count > 0)
        {
            ReportModel.MainReportListRead(m_has_select_report_list, true);

            for (int j = 0; j < m_has_select_report_list.Count; j++)
            {
                for (int k = 0; k < m_report_list.m_report_brief_list.Count; k++)
                {
                    if (m_has_select_report_list[j] == m_report_list.m_report_brief_list[k].m_id)
                    {
                        m_report_list.m_unread_num -= m_report_list.m_report_brief_list[k].m_unread_num;
                        ReportBrief rb = m_report_list.m_report_brief_list[k];
                        rb.m_unread_num = init_read;
                        m_report_list.m_report_brief_list.RemoveAt(k);
                        m_report_list.m_report_brief_list.Insert(k, rb);
                    }
                }
            }
            // Shows the same tip as the mail mark-read path, built with the same content, icon,
            // sound and type values.
            TipDetail tip = new TipDetail();
            tip.m_content = DocmData.GetTipsContentLabel(179);
            tip.m_icon_name = DataUtil.GetIconName( ICON_TYPE.ICON_MISSING, 18);
            tip.m_music = 113;
            tip.m_tip_type = 1;
            tip.m_content_type = 1011;
            TipModel.AddTips(tip);

            m_has_select_report_list.Clear();
            m_report_edit = false;
            ClearParam(hash_param);

            hash_param.Add("re_pos", false);
            // re_pos = false goes to action_set_report_value. Then action_report_done_btn runs on
            // every path that does not fail, which leaves edit mode even when nothing was
            // selected.
            MsgManager.Broadcast(MsgHelper.Action("Mail", "action_set_report_value"), hash_param);
        }
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_done_btn"), new Hashtable());
    }

    #region 邮件内点击

    //新建邮件
    public IEnumerator action_write_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        hash_param.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_mail_call_back"));
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_param);
        yield break;
    }


    /// <summary>
    /// After compose, page one is refetched, then control goes to the mail tab with the compose
    /// window's parameters.
    /// </summary>
    public IEnumerator action_mail_call_back(Hashtable hash_param)
    {
        MdNetParam param = MailModel.RequestMainMailList(1);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        int err_code = NetProtocol.GetErrCode(param, true);
        //如果服务器返回值不等于0，不往下继续做
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), hash_param);
    }

    #endregion

    #region 消息处理

    static void action_svr_mail_total_list(Hashtable map) {
        // 不比较数量，只要收到数据，就更新，否则会出现状态不更新的情况
        MailModel.CheckAndUpdateMailTotalList();
    }

    /// <summary>
    /// Refreshes the cached mail snapshot only after the window has been opened once. Before that,
    /// nothing has rendered from the cache.
    /// </summary>
    public IEnumerator action_update_mail_list(Hashtable map) {
        if (m_has_init)
        {
            m_mail_list = MailModel.GetMainMailList();
        }
        yield break;
    }

    static void action_svr_report_total_list(Hashtable map) {
        // 不比较数量，只要收到数据，就更新，否则会出现状态不更新的情况
        ReportModel.CheckAndUpdateReportTotalList();
    }

    /// <summary>
    /// Report counterpart of action_update_mail_list, using the same GetMainReportList(1) call.
    /// </summary>
    public IEnumerator action_update_report_list(Hashtable map) {
        if (m_has_init)
        {
            m_report_list = ReportModel.GetMainReportList(1);
        }
        yield break;
    }

    /// <summary>
    /// These detail-list pushes only ask the models to check and update. They do not touch this
    /// controller's cached lists.
    /// </summary>
    static void action_svr_mail_detail_list(Hashtable map) {
        MailModel.CheckAndUpdateMailDetailList();
    }
    static void action_svr_report_detail_list(Hashtable map) {
        ReportModel.CheckAndUpdateReportDetailList();
    }

    /// <summary>
    /// Runs as an instance coroutine through the "Mail" routing set up in Init, unlike the other
    /// server handlers, which are static.
    /// </summary>
    IEnumerator action_svr_report_content_update(Hashtable map)
    {
        ReportModel.ReportContentDetailUpdate();
        yield break;
    }

    /// <summary>
    /// Starts a page-one mail refresh without waiting for it, so the deletion below runs against
    /// the current model data.
    /// </summary>
    static void action_alliance_leave(Hashtable map) {
        MdNetParam param = MailModel.RequestMainMailList(1);
        NetProtocol.AsyncRequest(param);

        // 删除联盟互助请求
        long resource_help_mail_id = MailModel.GetIntegrateMailFirstMailId(1);
        // Deletes only when the model returns a real id. INVALID_MAIL_ID means there is no such
        // mail to remove.
        if (resource_help_mail_id != MailDetail.INVALID_MAIL_ID) {
            List<long> mail_id_list = new List<long>();
            mail_id_list.Add(resource_help_mail_id);
            MailModel.MainMailListDelete(mail_id_list);
        }
    }

    /// <summary>
    /// On a language change, drops all cached mail and report data in both models.
    /// </summary>
    static void action_change_language(Hashtable hash_param)
    {
        MailModel.Clear();
        ReportModel.Clear();
    }

    #endregion
}
