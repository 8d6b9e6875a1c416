/*
 * Controls the loading mask window by rendering its view on open, close, mask change and depth
 * change. Init registers action_net_over for both the success and the error result of a sync
 * request, so the mask closes whichever way the request ends. This happens only when the request's
 * NetParam asked for a mask to be shown.
 */
using System.Collections;

public class MaskCtl : WindowBaseCtl
{
	public static void Init()
	{
		// The same handler is registered for the error and the success result, so one call of Init
		// covers both outcomes.
		MsgManager.AddListener(MsgHelper.Action("system", "action_sync_request_err"), MsgHelper.Action("Mask", "action_net_over"));
		MsgManager.AddListener(MsgHelper.Action("system", "action_sync_request_suc"), MsgHelper.Action("Mask", "action_net_over"));
    }

	public override IEnumerator action_open(Hashtable map)
	{
		RenderView(map);
		yield break;
	}

	public IEnumerator action_mask_change(Hashtable map)
	{
		RenderView(map);
		yield break;
	}

	public IEnumerator action_net_over(Hashtable map)
	{
		if (map.Contains("net_param"))
		{
			NetParam net_param = (NetParam)map["net_param"];
			// Requests made without m_show_mask never opened a mask, so their completion leaves
			// the mask alone.
			if (net_param.m_show_mask)
			{
				MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"));
			}
		}
		yield break;
	}

	public override IEnumerator action_close(Hashtable map)
	{
		RenderView(map);
        yield break;
	}
	
	public IEnumerator action_set_mask_window_depth(Hashtable map)
	{
		// A missing "window_depth" is sent to the view as 0, so view_set_mask_window_depth always
		// finds the key.
		if (map.ContainsKey("window_depth"))
		{
			AddParam(map, "window_depth", map["window_depth"]);
		}
		else
		{
			AddParam(map, "window_depth", 0);
		}
		RenderView(map);
		yield break;
	}
}//class MaskCtl
