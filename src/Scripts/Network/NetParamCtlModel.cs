/*
 * Wraps a NetParam so its own success or failure callback runs first. The button's waiting entry
 * is then cleared and the plugin's action_reset_btn is broadcast. Only after that is the caller's
 * success or failure message sent. m_waiting_req remembers, for each button type, the sequence
 * number of its latest request, and IsWaitingForReq reads it. CleanLoadAnim destroys the loading
 * objects a view keeps for each button type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Note : 界面按钮发起的异步请求
/// 请求期间按钮处于等待状态（界面显示加载动画），请求结束后通知插件 action_reset_btn 恢复按钮，
/// 成功时广播 ASY_REQ_PREFIX + suc_action，失败时广播 ASY_REQ_PREFIX + fail_action (the plugins listen to these and forward them)
/// </summary>
public class NetParamCtlModel
{
    /// <summary>
    /// Holds one entry per button type. A second request on the same type overwrites the sequence
    /// number, so only the latest request's return removes the entry.
    /// </summary>
    private static Dictionary<BUTTON_TYPE, int> m_waiting_req = new Dictionary<BUTTON_TYPE, int>();     // 等待中的按钮 <按钮类型, 请求流水号>

    public static void Init()
    {
        m_waiting_req.Clear();
    }

    public static int AsyncRequest(NetParam param, string plugin, BUTTON_TYPE btn_type, Transform btn, string suc_action, Hashtable suc_param, string fail_action = "", Hashtable fail_param = null)
    {
        // Recorded before the request is sent, so IsWaitingForReq is already true when this call
        // returns.
        m_waiting_req[btn_type] = param.m_seq_num;

        // The model's callbacks are captured before SetCallBack replaces them, so the wrappers can
        // still run them first. The model's data is therefore updated before the button is reset
        // and the caller's message goes out.
        Callback<NetParam> model_suc_callback = param.m_suc_callback;
        Callback<NetParam> model_fail_callback = param.m_fail_callback;
        param.SetCallBack(
            (NetParam net_param) =>
            {
                if (model_suc_callback != null)
                {
                    model_suc_callback(net_param);
                }
                RequestOver(net_param, plugin, btn_type, btn);
                if (!string.IsNullOrEmpty(suc_action))
                {
                    // An empty suc_action sends nothing. suc_param is passed as it is, not copied,
                    // so a listener that changes it changes the caller's table.
                    MsgManager.Broadcast(Const.ASY_REQ_PREFIX + suc_action, suc_param);
                }
            },
            (NetParam net_param) =>
            {
                if (model_fail_callback != null)
                {
                    model_fail_callback(net_param);
                }
                RequestOver(net_param, plugin, btn_type, btn);
                if (!string.IsNullOrEmpty(fail_action))
                {
                    MsgManager.Broadcast(Const.ASY_REQ_PREFIX + fail_action, fail_param);
                }
            });

        return NetProtocol.AsyncRequest(param);
    }

    // 按钮是否在等待请求返回
    public static bool IsWaitingForReq(BUTTON_TYPE btn_type)
    {
        return m_waiting_req.ContainsKey(btn_type);
    }

    // 清除按钮的加载动画，BUTTON_TYPE.NONE 清除全部
    public static void CleanLoadAnim(Dictionary<BUTTON_TYPE, GameObject> load_list, BUTTON_TYPE btn_type)
    {
        if (load_list == null)
        {
            return;
        }
        // NONE destroys every loading object and empties the dictionary. Any other type removes
        // only its own entry, and a missing entry does nothing.
        if (btn_type == BUTTON_TYPE.NONE)
        {
            foreach (KeyValuePair<BUTTON_TYPE, GameObject> kv in load_list)
            {
                if (kv.Value != null)
                {
                    GameObject.Destroy(kv.Value);
                }
            }
            load_list.Clear();
            return;
        }
        GameObject load_obj;
        if (load_list.TryGetValue(btn_type, out load_obj))
        {
            if (load_obj != null)
            {
                GameObject.Destroy(load_obj);
            }
            load_list.Remove(btn_type);
        }
    }

    private static void RequestOver(NetParam param, string plugin, BUTTON_TYPE btn_type, Transform btn)
    {
        int seq_num;
        // Example: a button sends seq 5, then seq 6. When 5 returns, 6 is stored, so the entry
        // stays and the button still counts as waiting. The reset message is still broadcast for
        // 5.
        if (m_waiting_req.TryGetValue(btn_type, out seq_num) && seq_num == param.m_seq_num)
        {
            m_waiting_req.Remove(btn_type);
        }

        SeqType seq_type = new SeqType();
        seq_type.m_type = btn_type;
        seq_type.m_btn = btn;
        Hashtable hash = new Hashtable();
        hash.Add("type", seq_type);
        // The SeqType goes under the "type" key, which tells the plugin which button and type to
        // restore.
        MsgManager.Broadcast(Const.ASY_REQ_PREFIX + MsgHelper.Action(plugin, "action_reset_btn"), hash);
    }
}
