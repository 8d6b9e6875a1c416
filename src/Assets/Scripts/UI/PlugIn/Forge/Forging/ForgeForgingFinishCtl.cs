/*
 * Controls the forging-finish popup. On open it keeps the action_callback name, puts gem_cost back
 * into the parameters and renders the view. Speed-up broadcasts that callback, if one was given,
 * and then closes the plugin; close and cancel only close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeForgingFinishCtl : WindowBaseCtl {
 
    private string m_action_callback = string.Empty;

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param)); 

        // A missing key leaves null, which action_speed_up_btn treats the same as an empty
        // callback.
        m_action_callback = (string)hash_param["action_callback"];

        // gem_cost must be a boxed int; unboxing any other numeric type throws
        // InvalidCastException.
        int gem_cost = (int)hash_param["gem_cost"];
        AddParam(hash_param, "gem_cost", gem_cost);

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param)); 

        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_speed_up_btn(Hashtable hash_param)
    {
        // The callback goes out before the close broadcast, with an empty Hashtable as its
        // payload.
        if (!string.IsNullOrEmpty(m_action_callback))
            MsgManager.Broadcast(m_action_callback, new Hashtable());

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);

        yield break;
    }
}
