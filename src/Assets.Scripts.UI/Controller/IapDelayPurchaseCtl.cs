/*
 * Controller for the delayed-purchase notice window. action_open passes an optional "gem" count to
 * the view through AddParam and renders it. action_ok_btn broadcasts this window's own
 * action_close, and action_close renders the view again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class IapDelayPurchaseCtl : WindowBaseCtl
{
    public IapDelayPurchaseCtl()
    {
    }

    public static void Init()
    {


    }
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

	public override IEnumerator action_open(Hashtable hash_param)
	{
		LogManager.DebugLog("IapDelayPurchase action_open");

		// When "gem" is present it must be a boxed int, or the cast throws.
		if (hash_param.ContainsKey("gem")) {
			AddParam (hash_param, "gem", (int)hash_param["gem"]);	
		}

		RenderView (hash_param);
		yield break;
	}


	
	public override IEnumerator action_close(Hashtable hash_param)
	{	
        RenderView(hash_param);
		yield break;
	}

    /*
     * 点击ok按钮事件处理
     */
    public IEnumerator action_ok_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(("IapDelayPurchase"), "action_close"), null);
        yield break;
    }
}
