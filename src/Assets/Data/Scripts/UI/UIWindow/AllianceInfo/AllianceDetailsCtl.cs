/*
 * Controls the window that shows one alliance's details and forwards its buttons to other windows.
 * action_open resolves an AllianceBrief from an "aid" or a ready "alliance_brief", keeps it in
 * m_al_brief and passes it to the view. Every button handler reads that stored brief, so each one
 * relies on action_open having finished. Init registers a listener, so a diplomacy change
 * broadcast on the data channel closes this window. A callback name and its parameters given at
 * open are broadcast when the window closes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AllianceDetailsCtl : WindowBaseCtl
{
    private AllianceBrief m_al_brief;
    private string m_action_callback;
    private Hashtable m_call_back_param;

    public AllianceDetailsCtl()
    {
        
    }

    public static void Init()
    {
        // Done once, statically. The data channel's "action_alliance_diplomacy_change" message is
        // routed to this plugin's handler of the same name, which closes the window.
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_diplomacy_change"), MsgHelper.Action("AllianceDetails", "action_alliance_diplomacy_change"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        // The base open runs to completion before the map is read.
        yield return StartCoroutine(base.action_open(map));
        int aid = -1;
        // Callback state is reset on each open, so a callback from an earlier opening is not
        // broadcast at this close.
        m_action_callback = string.Empty;
        if (map.ContainsKey("callback"))
        {
            m_action_callback = (string)map["callback"];
        }
        m_call_back_param = new Hashtable();
        if (map.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)map["callback_param"];
        }
        // Reset so that a path which returns early never leaves the previous alliance's brief
        // behind.
        m_al_brief = default(AllianceBrief);

        // An "aid" key takes priority over "alliance_brief": the brief is requested from the
        // server and read back through AllianceModel.GetOtherAllianceBrief. On a nonzero error
        // code the window asks to close itself and stops before rendering. With neither key, open
        // returns without rendering the view.
        if (map.Contains("aid"))
        {
            aid = (int)map["aid"];
            MdNetParam mdnp = AllianceModel.RequestAllianceInfo(aid);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) != 0);

            if (!has_net_error)
            {
                m_al_brief = AllianceModel.GetOtherAllianceBrief();
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }
        }
        else if (map.ContainsKey("alliance_brief"))
        {
            m_al_brief = (AllianceBrief)map["alliance_brief"];
        }
        else
        {
            yield break; 
        }

        // The view reads the brief from the map under "alliance_brief", so it is added before
        // RenderView.
        AddParam(map, "alliance_brief", m_al_brief);
        
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            // Sends the caller's message with its parameters, or with an empty table when none
            // were given.
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }

        RenderView(map);
        yield break;
    }

    public IEnumerator action_alliance_diplomacy_change(Hashtable map)
    {
         MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
         yield break;
    }

    public IEnumerator action_close_button(Hashtable map)
    {

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_mail_leader_btn(Hashtable map)
    {
        // Opens the mail composer with only the alliance owner as recipient and the address field
        // locked.
        List<string> address_list = new List<string>();
        address_list.Add(m_al_brief.m_owner_name);

        Hashtable hash_table = new Hashtable();
        hash_table.Add("can_addr_edit", false);
        hash_table.Add("address_list", address_list);
        hash_table.Add("type", MAIL_SEND_TYPE.PLAYER_TO_PLAYERS);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);

        yield break;
    }

    public IEnumerator action_show_members_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("top", true);
        hash_table.Add("aid",m_al_brief.m_id);
        hash_table.Add("newhand_alliance",m_al_brief.m_for_newhand);
        MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_open"),hash_table);

        yield break;
    }

    public IEnumerator action_diplomacy_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("aid",m_al_brief.m_id);
        // The relation is looked up in AllianceModel at click time, not taken from the brief. The
        // owner id is passed on because AllianceDiplomacyCtl needs it for its request.
        hash_table.Add("al_relation",AllianceModel.GetAllianceRelation(m_al_brief.m_id));
        hash_table.Add("owner_id",m_al_brief.m_owner_id);
        MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_open"), hash_table);

        yield break;
    }

    public IEnumerator action_leader_detail_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("player_id", m_al_brief.m_owner_id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), hash_table);

        yield break;
    }

    public IEnumerator action_can_request_to_jion_btn(Hashtable map)
    {
        // Sends the join request. On success, HasJoin tells whether membership took effect at
        // once. If it did, every window closes, the alliance window opens with "back" set, and the
        // map cache is cleared and the map reloaded. If it did not, this window, the recommend
        // list and the alliance window close. On a request error, only this window closes.
        MdNetParam mdnp = AllianceModel.RequestJoin(m_al_brief.m_id,false);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) != 0);

        if (!has_net_error)
        {
            bool has_join = AllianceModel.HasJoin();
            if (has_join)
            {
                MdUtil.CloseAllWindow(string.Empty);
                Hashtable hash_table = new Hashtable();
                hash_table.Add("back", true);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash_table);

                MapModel.ClearCache();   
                //处理有未开启盟邀的申请加入的联盟的坐标点问题
                MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_close"), new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), null);
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_close"), new Hashtable());
        }

        yield break;
    }
}
