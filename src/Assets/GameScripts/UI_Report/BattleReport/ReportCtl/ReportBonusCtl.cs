/*
 * Drives a battle bonus report window. Opening stores the report and a status flag in the params
 * it renders. Each button handler turns the stored report into a broadcast that opens another
 * window (detail, mail, error, prompt, help) or closes this one. Sharing runs two checks in order
 * before handing the report to ReportModel: alliance membership first, then whether the player
 * still carries the default name prefix.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class ReportBonusCtl : WindowBaseCtl
{
    /// <summary>
    /// Set by action_open and read by the battle, share and mail handlers, so those buttons only
    /// see a report after the window has been opened.
    /// </summary>
    private ReportDetail m_report_detail;
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        // When the params carry no report, a close message for this window's own plugin is
        // broadcast.
        if(!map.ContainsKey("report_detail"))
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
        m_report_detail = (ReportDetail)map["report_detail"];
        int status = (int)map["status"];

        // Copies the report and status back into the render params so the view reads both from the
        // same keys.
        AddParam(map, "report_detail", m_report_detail);
        AddParam(map, "status", status);

        RenderView(map);
    }
    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
    public IEnumerator action_battle_btn(Hashtable hash_param)
    {
        // "report_detail" is the key ReportDetailCtl reads, so sending the stored report opens the
        // detail window on the same battle.
        Hashtable hash_table = new Hashtable();
        hash_table.Add("report_detail", m_report_detail);
        MsgManager.Broadcast(MsgHelper.Action("ReportDetail", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_share_btn(Hashtable hash_param)
    {
        int aid = UserData.GetAllianceId();
        /*联盟id 为-1*/
        if (aid <= 0)
        {
            Hashtable param = new Hashtable();
            param.Add("status", 0);
            param.Add("content", DocmData.GetErrorDesc(10139));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
        }
        else
        {
            // A player whose name still starts with the default prefix is sent to the rename
            // prompt, and the report is not shared.
            if (CheckName())
            {
                SetErrorWindow();
                yield break;
            }
            ReportModel.ShareReport(m_report_detail);
        }
    }
    /// <summary>
    /// Returns true only when the default prefix is non-empty and the player's name starts with it.
    /// An empty or null prefix never blocks sharing.
    /// </summary>
    private bool CheckName()
    {
        bool flag = false;
        PlayerDetail self_player_d = PlayerModel.GetSelfPlayerDetail();

        string default_name_prefix = GameData.GetUserDefaultNamePrefix();
        /*默认名字长度 大于 0 */
        if (!string.IsNullOrEmpty(default_name_prefix) && self_player_d.m_user_name.StartsWith(default_name_prefix))
        {
            flag = true;
        }
        return flag;
    }
    /// <summary>
    /// Builds a one-button prompt whose OK callback opens EditName, passing a table with status 0
    /// as that window's params.
    /// </summary>
    private void SetErrorWindow()
    {
        Hashtable table = new Hashtable();
        table.Add("button_num", 1);
        table.Add("title", DocmData.GetLabel(47235));
        table.Add("content", DocmData.GetLabel(47236));
        table.Add("center_btn_lb", DocmData.GetLabel(16));
        table.Add("ok_callback", MsgHelper.Action("EditName", "action_open"));
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        table.Add("call_back_param", hash);
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), table);
    }

    public IEnumerator action_mail_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        int m_send_type = 0;
        List<string> address = new List<string>();

        // For category 1, mail goes to the target user, or to the king of the player's current
        // server tile when the target id is zero or less; the uid is the target id in both cases.
        // Any other category mails the source user.
        if (m_report_detail.m_category == 1)
        {
            if (m_report_detail.m_target_user_id > 0)
            {
                address.Add(m_report_detail.m_target_user_name);
            }
            else
            {
                address.Add(ServerModel.GetTileBySvrId(UserData.GetServerId()).m_king);
            }
            hash_table.Add("uid", m_report_detail.m_target_user_id);
        }
        else
        {
            address.Add(m_report_detail.m_source_user_name);
            hash_table.Add("uid", m_report_detail.m_source_user_id);
        }

        // Send type 0 with a fixed recipient list, since can_addr_edit is false.
        hash_table.Add("type", m_send_type);
        hash_table.Add("address_list", address);
        hash_table.Add("can_addr_edit", false);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_delete_btn(Hashtable hash_param)
    {
        // This window closes before the Report window is told to run its own delete handler with
        // empty params.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action("Report", "action_delete_btn"), new Hashtable());
        yield break;
    }
    public IEnumerator action_help_info_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("src_type", (int)HelpData.SRC_TYPE.ALLIANCE_WAR_RESULT);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }
}
