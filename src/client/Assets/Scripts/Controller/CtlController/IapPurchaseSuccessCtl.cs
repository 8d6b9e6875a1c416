/*
 * Controls the purchase success window: open passes the brief received under "ipb" on to the view,
 * and the close button closes the window and then broadcasts a data callback with "re_pos" set to
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IapPurchaseSuccessCtl : WindowBaseCtl
{
    override public IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // A value of another type under "ipb" makes this cast throw; a missing key passes null on
        // to the view.
        IapPromoteBrief ipb = (IapPromoteBrief)hash_param["ipb"];
        AddParam(hash_param, "ipb", ipb);
        RenderView(hash_param);
        yield break;
    }

    override public IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        Hashtable param= new Hashtable();      
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action("data", "action_buy_iap_suc_callback"), param);
        yield break;
    }
}
