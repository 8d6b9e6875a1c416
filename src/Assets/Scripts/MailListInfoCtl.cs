/*
 * Drives a mail-list window that shows one MailBrief's mails as a paged list, with an edit mode
 * for selecting several mails to delete or mark as read. Each action_ coroutine is started by a
 * message broadcast. It updates the controller's selection and mode fields and passes a Hashtable
 * to RenderView, which draws the view. action_open reads the list from MailModel, first
 * re-requesting page 1 when a delete has flagged it. Paging, deleting and sending mail go through
 * NetProtocol and then re-read MailModel. Selection state is reset on open, done, read and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MailListInfoCtl : WindowBaseCtl
{
    /// <summary>
    /// True only after the all-select toggle fills the selection with every loaded id. Deselecting
    /// any single item sets it back to false.
    /// </summary>
    private bool m_is_all_select;
    /// <summary>
    /// Ids of the mails picked in edit mode. Item clicks toggle membership with a Contains check.
    /// All-select clears the list and rebuilds it from the cached list.
    /// </summary>
    private List<long> m_has_select_mail_list = new List<long>();
    /// <summary>
    /// Stays -1 until an open passes "mail_type", and back resets it to -1. action_write_btn
    /// compares it with 1.
    /// </summary>
    private int m_mail_type = -1;
    private bool is_in_edit;
    /// <summary>
    /// List cached from MailModel.GetDetailMailList. The item actions index into it directly, so it
    /// is re-read after paging, reading and every open.
    /// </summary>
    private DetailMailList m_detail_mail_list = default(DetailMailList);
    private MailBrief m_mail_brief = new MailBrief();
    /// <summary>
    /// Set by a delete and carried through the reopen map, so action_open requests page 1 again. On
    /// back it is passed to the Mail tab as need_update and then cleared.
    /// </summary>
    private bool delete_need_update;
    /// <summary>
    /// When true, back only closes this window and does not return to the Mail tab.
    /// </summary>
    private bool m_open_from_event;

    public MailListInfoCtl()
    {
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        this.RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Asks MailModel, using the first cached entry, whether another page is needed. This assumes
    /// the list is not empty. The request is for m_cur_page + 1.
    /// </summary>
    private IEnumerator action_add_more_mail_item(Hashtable hash_param)
    {
        bool need_request = MailModel.DetailMailListIsNeedUpdate(this.m_detail_mail_list.m_mail_detail_list[0]);
        if (need_request)
        {
            MailDetail first_detail = this.m_detail_mail_list.m_mail_detail_list[0];
            MdNetParam param = MailModel.RequestSecondMailList(first_detail, this.m_detail_mail_list.m_cur_page + 1);
            yield return base.StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            // Any error closes both the Mail window and this one without rendering.
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), null);
                yield break;
            }
            this.m_detail_mail_list = MailModel.GetDetailMailList(this.m_mail_brief);
            // In edit mode with all-select on, the selection is rebuilt so the newly loaded mails
            // count as selected too.
            if (this.is_in_edit && this.m_is_all_select)
            {
                List<MailDetail> detail_list = this.m_detail_mail_list.m_mail_detail_list;
                this.m_has_select_mail_list.Clear();
                foreach (MailDetail detail in detail_list)
                {
                    this.m_has_select_mail_list.Add(detail.m_id);
                }
            }
            this.AddParam(hash_param, "detail_mail_list", this.m_detail_mail_list);
            // refresh_flag tells the view whether new list data came with this call.
            this.AddParam(hash_param, "refresh_flag", true);
        }
        else
        {
            this.AddParam(hash_param, "refresh_flag", false);
        }
        this.RenderView(hash_param);
    }

    private IEnumerator action_all_select_click_under(Hashtable hash_param)
    {
        if (this.m_is_all_select)
        {
            this.m_is_all_select = false;
            this.m_has_select_mail_list.Clear();
        }
        else
        {
            List<MailDetail> detail_list = this.m_detail_mail_list.m_mail_detail_list;
            this.m_is_all_select = true;
            this.m_has_select_mail_list.Clear();
            foreach (MailDetail detail in detail_list)
            {
                this.m_has_select_mail_list.Add(detail.m_id);
            }
        }
        this.RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Sends the selected ids to the server in batches of at most 40, then removes them from the
    /// local model. It then reopens this window with delete_need_update, so action_open fetches
    /// page 1 again. For example, 95 selected ids give requests of 40 and 40 inside the loop, then
    /// 15 after it.
    /// </summary>
    public IEnumerator action_mail_delete_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("mail_type", this.m_mail_type);
        map.Add("re_pos", true);
        map.Add("delete_need_update", true);
        map.Add("mail_brief", this.m_mail_brief);
        Hashtable param = new Hashtable();
        if (this.m_has_select_mail_list.Count > 0)
        {
            List<MailParam> mp_list = new List<MailParam>();
            MailParam mp = new MailParam();
            foreach (long id in this.m_has_select_mail_list)
            {
                // The size check runs before the next id is added, so a full batch of 40 goes out
                // only when a 41st id is waiting.
                if (mp_list.Count >= 40)
                {
                    MdNetParam md_param = MailModel.RequestDeleteMailList(mp_list);
                    yield return base.StartCoroutine(NetProtocol.SyncRequest(md_param));
                    int err = md_param.m_err_code;
                    if (err != 0)
                    {
                        yield break;
                    }
                    mp_list.Clear();
                }
                mp.m_mail_id = id;
                mp.m_op_type = 0;
                mp_list.Add(mp);
            }
            // Sends the leftover batch, which holds fewer than or exactly 40 ids.
            if (mp_list.Count > 0)
            {
                MdNetParam md_param2 = MailModel.RequestDeleteMailList(mp_list);
                yield return base.StartCoroutine(NetProtocol.SyncRequest(md_param2));
                int err2 = NetProtocol.GetErrCode(md_param2, true);
                if (err2 != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), map);
                    MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), map);
                    yield break;
                }
            }
            // The local model is updated only after every server request has returned without
            // error.
            bool result = MailModel.DetailMailListDelete(this.m_mail_type, this.m_has_select_mail_list);
            this.delete_need_update = true;
        }
        this.m_has_select_mail_list.Clear();
        // Also runs when nothing is selected, which just reopens the window with the same type and
        // brief.
        MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), map);
    }

    public IEnumerator action_mail_edit_btn(Hashtable hash_param)
    {
        this.m_has_select_mail_list.Clear();
        this.is_in_edit = true;
        this.m_is_all_select = false;
        this.RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_mail_done_btn(Hashtable hash_param)
    {
        this.m_has_select_mail_list.Clear();
        this.m_is_all_select = false;
        this.is_in_edit = false;
        this.RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Toggles one mail in or out of the selection.
    /// </summary>
    public IEnumerator action_mail_item_select_click_under(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        // The mail id is read from the name of the button's fourth ancestor. Util.GetParamList
        // splits that name, and the id is at position 1.
        long mail_id = long.Parse(Util.GetParamList(btn_tran.parent.parent.parent.parent.name)[1]);
        if (this.m_has_select_mail_list.Contains(mail_id))
        {
            this.m_has_select_mail_list.Remove(mail_id);
            this.m_is_all_select = false;
        }
        else
        {
            this.m_has_select_mail_list.Add(mail_id);
        }
        this.AddParam(hash_param, "button", btn_tran);
        this.AddParam(hash_param, "id", mail_id);
        this.RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Opens the detail window for one mail, but only outside edit mode. The index comes from the
    /// button's name (index at 0, id at 1) or, when no button is given, from a search of the cached
    /// list for "mail_id".
    /// </summary>
    public IEnumerator action__d__d_mail_list_item(Hashtable hash_param)
    {
        if (!this.is_in_edit)
        {
            long mail_id = 0L;
            int index = 0;
            bool re_pos = true;
            if (hash_param.ContainsKey("button"))
            {
                Transform btn_tran = (Transform)hash_param["button"];
                List<string> param = Util.GetParamList(btn_tran.name);
                int.TryParse(param[0], out index);
                long.TryParse(param[1], out mail_id);
            }
            else
            {
                mail_id = (long)hash_param["mail_id"];
                // The scan keeps the last matching position. If the id is absent, index stays 0
                // and the first mail opens.
                for (int i = 0; i < this.m_detail_mail_list.m_mail_detail_list.Count; i++)
                {
                    if (this.m_detail_mail_list.m_mail_detail_list[i].m_id == mail_id)
                    {
                        index = i;
                    }
                }
                if (hash_param.ContainsKey("re_pos"))
                {
                    re_pos = (bool)hash_param["re_pos"];
                }
            }
            MailDetail detail = this.m_detail_mail_list.m_mail_detail_list[index];
            Hashtable map = new Hashtable();
            map.Add("mail_detail", detail);
            map.Add("mail_type", detail.m_display_type);
            map.Add("open_from_event", this.m_open_from_event);
            map.Add("mail_brief", this.m_mail_brief);
            map.Add("idx_in_list", index);
            map.Add("re_pos", re_pos);
            // The whole cached list is handed on, so the detail window can step through neighbours
            // without a new request.
            map.Add("cache_detail_mail", this.m_detail_mail_list);
            MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_open"), map);
        }
        yield break;
    }

    /// <summary>
    /// Returns to the Mail tab, unless the window was opened from an event.
    /// </summary>
    public IEnumerator action_mail_page_list_back_btn(Hashtable hash_param)
    {
        if (this.m_open_from_event)
        {
            MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), null);
            yield break;
        }
        Hashtable map = new Hashtable();
        map.Add("re_pos", false);
        // The flag is copied and then cleared, so a pending refresh is reported to the Mail tab
        // only once.
        map.Add("need_update", this.delete_need_update);
        this.delete_need_update = false;
        this.m_is_all_select = false;
        this.m_mail_type = -1;
        this.is_in_edit = false;
        MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);
        MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), null);
        this.RenderView(hash_param);
    }

    /// <summary>
    /// Marks the selected mails as read in MailModel, shows a tip, re-reads the list and renders it
    /// without repositioning. Edit mode is left in every case. Broadcasting action_mail_done_btn to
    /// this window clears the state again and re-renders.
    /// </summary>
    public IEnumerator action_mail_readed_btn(Hashtable hash_param)
    {
        if (this.m_has_select_mail_list.Count > 0)
        {
            MailModel.DetailMailListRead(this.m_mail_type, this.m_has_select_mail_list, true);
            TipDetail tip_detail = new TipDetail();
            tip_detail.m_content = DocmData.GetTipsContentLabel(179);
            tip_detail.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 18);
            tip_detail.m_music = 113;
            tip_detail.m_tip_type = 1;
            tip_detail.m_content_type = 1011;
            TipModel.AddTips(tip_detail);
            this.m_detail_mail_list = MailModel.GetDetailMailList(this.m_mail_brief);
            this.AddParam(hash_param, "re_pos", false);
            this.AddParam(hash_param, "detail_mail_list", this.m_detail_mail_list);
            this.RenderView(hash_param);
        }
        this.m_has_select_mail_list.Clear();
        this.m_is_all_select = false;
        this.is_in_edit = false;
        MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_mail_done_btn"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Used as the callback after a mail is sent from action_write_btn. It fetches page 1 and
    /// reopens this window with the caller's parameters, or closes the window on error.
    /// </summary>
    public IEnumerator action_mail_call_back(Hashtable hash_param)
    {
        MdNetParam param = MailModel.RequestSecondMailList(this.m_mail_brief, 1);
        yield return base.StartCoroutine(NetProtocol.SyncRequest(param));
        int err_code = NetProtocol.GetErrCode(param, true);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), null);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_open"), hash_param);
        }
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The base open runs first, before any fields are read from hash_param.
        yield return base.StartCoroutine(base.action_open(hash_param));
        if (!base.gameObject.activeSelf)
        {
            base.gameObject.SetActive(true);
        }
        if (hash_param.ContainsKey("mail_type"))
        {
            this.m_mail_type = (int)hash_param["mail_type"];
        }
        // Reset on every open, so a flag from an earlier event open does not stick when the key is
        // absent.
        this.m_open_from_event = false;
        if (hash_param.ContainsKey("open_from_event"))
        {
            this.m_open_from_event = (bool)hash_param["open_from_event"];
        }
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        if (hash_param.ContainsKey("mail_brief"))
        {
            this.m_mail_brief = (MailBrief)hash_param["mail_brief"];
        }
        if (hash_param.ContainsKey("delete_need_update"))
        {
            this.delete_need_update = (bool)hash_param["delete_need_update"];
        }
        // Every open starts outside edit mode with an empty selection.
        this.m_is_all_select = false;
        this.is_in_edit = false;
        this.m_has_select_mail_list.Clear();
        if (this.delete_need_update)
        {
            MdNetParam param = MailModel.RequestSecondMailList(this.m_mail_brief, 1);
            yield return base.StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_close"), null);
                yield break;
            }
        }
        // If the delete refresh was skipped, this reads whatever MailModel already holds.
        this.m_detail_mail_list = MailModel.GetDetailMailList(this.m_mail_brief);
        // With no mails left, for example after deleting the last ones, control goes back to the
        // Mail tab with need_update and this window closes.
        if (this.m_detail_mail_list.m_mail_detail_list.Count <= 0)
        {
            Hashtable map = new Hashtable();
            map.Add("status", 0);
            map.Add("re_pos", true);
            map.Add("need_update", true);
            MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), map);
            MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_close"), null);
        }
        else
        {
            // The incoming keys are cleared, so only the list, re_pos and mail_type reach
            // RenderView.
            this.ClearParam(hash_param);
            this.AddParam(hash_param, "detail_mail_list", this.m_detail_mail_list);
            this.AddParam(hash_param, "re_pos", re_pos);
            this.AddParam(hash_param, "mail_type", this.m_mail_type);
            this.RenderView(hash_param);
        }
    }

    public IEnumerator action_write_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        // For type 1, the writer is prefilled with the player's own alliance as recipient. The
        // callback points back to this plugin, so the list refreshes after sending. Other types
        // open the writer with an empty table.
        if (this.m_mail_type == 1)
        {
            List<string> address_list = new List<string>();
            AllianceDetail alliance = AllianceModel.GetSelfAlliance();
            address_list.Add(DocmData.GetEscLabel(76, alliance.m_nick_name + "&" + alliance.m_name));
            hash_table.Add("uid", alliance.m_id);
            hash_table.Add("address_list", address_list);
            hash_table.Add("type", MAIL_SEND_TYPE.PLAYER_TO_ALLIANCE);
            hash_table.Add("call_back", MsgHelper.Action(this.m_cur_plugin, "action_mail_call_back"));
        }
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
        yield break;
    }
}
