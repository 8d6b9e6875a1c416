/*
 * Controls the equipment-slot unlock popup. action_open reads the item id, status, callback name
 * and action id from its parameters, keeps the last three in fields, and renders the view with the
 * item and status. The use and buy buttons branch on the stored status: with status 0 they request
 * an extra slot, directly or through gem payment. Any other status only reports back. Every
 * completed path broadcasts the stored callback when one was given and then closes the plugin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeUnlockEquipGrideCtl : WindowBaseCtl {
    /// <summary>
    /// Status from the last open; it is kept when a later open omits it, whereas the callback and
    /// action id are reset on every open.
    /// </summary>
    private int m_status = 0;
    private string m_call_back = string.Empty;
    private long m_action_id = ActionDetail.INVALID_ACTION_ID;

    #region Core Methods
    private IEnumerator action_init(Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param) {
        yield return StartCoroutine(base.action_open(hash_param));

        int item_id = 217;
        if (hash_param.ContainsKey("item_id")) {
            item_id = (int)hash_param["item_id"];
        }
        if (hash_param.ContainsKey("status")) {
            m_status = (int)hash_param["status"];
        }
        m_call_back = string.Empty;
        m_action_id = ActionDetail.INVALID_ACTION_ID;
        if (hash_param.ContainsKey("call_back")) {
            m_call_back = (string)hash_param["call_back"];
        }
        // Contains and ContainsKey behave the same on a Hashtable.
        if (hash_param.Contains("action_id")) {
            m_action_id = (long)hash_param["action_id"];
        }

        Item item = ItemModel.GetItemById(item_id);
        AddParam(hash_param, "item", item);
        AddParam(hash_param, "status", m_status);

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }
    #endregion

    #region Dynamic Methods
    // Controller
    public IEnumerator action_close_btn(Hashtable hash_param) {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Status 0 requests a slot from the server first and stops on any non-zero error code, with no
    /// callback and no close; other statuses skip the request. The callback gets recall_type 0.
    /// </summary>
    public IEnumerator action_use_btn(Hashtable hash_param) {
        if (m_status == 0) // 背包
        {
            MdNetParam net_param = EquipmentModel.RequestAddRquipGrid();
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
            int err = NetProtocol.GetErrCode(net_param);
            if (err != 0) {
                yield break;
            }
        }

        if (m_call_back != string.Empty) {
            Hashtable param = new Hashtable();
            param.Add("action_id", m_action_id);
            param.Add("recall_type", 0);
            MsgManager.Broadcast(m_call_back, param);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Status 0 never reaches the callback here. A gem cost below the remind threshold goes
    /// straight to the unlock callback; an equal or higher cost first shows a consume reminder that
    /// names that same callback. Other statuses report recall_type 1 and close.
    /// </summary>
    public IEnumerator action_buy_btn(Hashtable hash_param) {
        if (m_status == 0) // 背包
        {
            int gem_cost = EquipmentModel.GetUnlockGridCostGem();
            if (gem_cost < DataUtil.GetConsumeRemind()) {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_use_gem_unlock_gride_callback"), new Hashtable());
                yield break;
            }
            string call_back = MsgHelper.Action(m_cur_plugin, "action_use_gem_unlock_gride_callback");
            string content = DocmData.GetLabel(16023);
            MdUtil.ConsumeRemind(call_back, content, new Hashtable(), string.Empty, string.Empty, string.Empty);
            yield break;
        }

        if (m_call_back != string.Empty) {
            Hashtable param = new Hashtable();
            param.Add("action_id", m_action_id);
            param.Add("recall_type", 1);
            MsgManager.Broadcast(m_call_back, param);
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Sends the slot request. On success it broadcasts the stored callback with empty parameters,
    /// so without action_id or recall_type, and then closes.
    /// </summary>
    private IEnumerator action_use_gem_unlock_gride_callback(Hashtable map) {
        MdNetParam net_param = EquipmentModel.RequestAddRquipGrid();
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err = NetProtocol.GetErrCode(net_param);
        if (err != 0) {
            yield break;
        }

        if (m_call_back != string.Empty) {
            MsgManager.Broadcast(m_call_back, new Hashtable());
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }
    #endregion
}
