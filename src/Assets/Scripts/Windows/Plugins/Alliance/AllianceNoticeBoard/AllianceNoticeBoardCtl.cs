/*
 * Controls the alliance notice board window. Open stores the player's own alliance detail in the
 * map for the view and records its notice as the baseline. The edit button turns on editing. Save
 * sends a change request only when the text differs from the model's notice. Cancel and save both
 * reopen the plugin to redraw it. Closing asks for confirmation when unsaved text is being edited.
 * After a saved change, close reopens the Alliance window so it shows the new notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AllianceNoticeBoardCtl : WindowBaseCtl
{
    /// <summary>
    /// Set only by a successful save, and reset on every close.
    /// </summary>
    bool m_notice_change = false;
    bool m_is_editing = false;
    string m_original_content = string.Empty;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        AllianceDetail cur_detail = AllianceModel.GetSelfAlliance();
        AddParam(hash_param,"alliance_detail", cur_detail);
        // The baseline used by action_close_button. A successful save reopens this plugin, so the
        // baseline is refreshed to the saved text.
        m_original_content = cur_detail.m_notice;
        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // The Alliance window is reopened with status clear and page_status 0 only when a save
        // changed the notice during this session.
        if (m_notice_change)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("status", (int)EnumPluginStatus.clear);
			hash_table.Add("page_status", 0);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash_table);
        }
        // Both flags are reset so the next open starts in read mode.
        m_notice_change = false;
        m_is_editing = false;
        RenderView(hash_param);

        yield break;
    }


    IEnumerator action_desc_edit_button(Hashtable param)
    {
        m_is_editing = true;
        RenderView(param);

        yield break;
    }

    IEnumerator action_confirm(Hashtable param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }


    IEnumerator action_close_button(Hashtable param)
    {
        Transform button = (Transform)param["button"];
        // The text box is searched for under the grandparent of the clicked button.
        Transform root = button.parent.parent;

        List<Transform> ret_trans = new List<Transform>();
        Util.GetContainTrans(root, "itme_text_box", ref ret_trans);

        // Defaults to changed, so if no text box is found, an editing session always asks for
        // confirmation.
        bool has_change = true;

        if (ret_trans.Count > 0)
        {
            Transform target = ret_trans[0];
            if (target.GetComponent<UIInput>().value.Equals(m_original_content))
            {
                has_change = false;
            }

        }

        // The confirmation only appears while editing with text that differs from the baseline.
        // Passing action_confirm as the confirm action means accepting it closes this plugin.
        if (m_is_editing && has_change)
        {
            Hashtable err_param = new Hashtable();
            
            err_param.Add("status", (int)EnumErrStatus.show);
            err_param.Add("content", DocmData.GetLabel(10064));
            err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_confirm"));


            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }

        yield break;
    }

    public IEnumerator action_desc_cancel_button(Hashtable map)
    {
        m_is_editing = false;
        Hashtable hash_param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), hash_param);

        yield break;
    }


    public IEnumerator action_desc_save_button(Hashtable map)
    {
        m_is_editing = false;

        // The text comes from the map key itme_text_box. It is compared with the model's current
        // notice rather than with m_original_content.
        string label = (string)map["itme_text_box"];

        if (label != AllianceModel.GetSelfAlliance().m_notice)
        {
            MdNetParam param = AllianceModel.RequestChangeNotice(label);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int ret = NetProtocol.GetErrCode(param);
            // A non-zero error code closes the window, and m_notice_change stays unset.
            if (ret != 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
                yield break;
            }
            m_notice_change = true;
        }

        // Unchanged text and a successful save both end here. Reopening rereads the notice from
        // the model and leaves edit mode.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable());

        yield break;
    }
}
