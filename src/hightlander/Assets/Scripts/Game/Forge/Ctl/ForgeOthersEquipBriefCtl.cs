/*
 * Opens and closes the popup for another player's equipment: on open it reads the
 * DragonSvrEquipment from the parameters, adds it back with AddParam and renders the view, and the
 * close button broadcasts action_close to its own plugin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ForgeOthersEquipBriefCtl : WindowBaseCtl
{
    /// <summary>
    /// Unlike the other actions this is not an override; it only forwards to the base.
    /// </summary>
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        DragonSvrEquipment dragon_svr_equip = (DragonSvrEquipment)hash_param["dragon_svr_equip"];

        AddParam(hash_param, "dragon_svr_equip", dragon_svr_equip);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }

    //关闭界面
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        // Closing goes through the normal action_close path by broadcasting it to this plugin.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);

        yield break;
    }
}
