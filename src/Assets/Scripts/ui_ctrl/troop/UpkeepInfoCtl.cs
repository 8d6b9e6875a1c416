/*
 * Controls the upkeep info popup. action_open activates the GameObject if needed, reads the
 * required "type" and the optional callback, and passes the type on to the view. The OK button
 * broadcasts the stored callback when it is non-empty and then closes the window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UpkeepInfoCtl : WindowBaseCtl
{
    /// <summary>
    /// Starts empty so OK skips the callback; an open without "callback" keeps the value from the
    /// previous open.
    /// </summary>
    private string m_callback = string.Empty;

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // "type" must be present as a boxed int.
        UPKEEP_ENTRY_TYPE type = (UPKEEP_ENTRY_TYPE)(int)map["type"];
        if(map.ContainsKey("callback")) {
            m_callback = (string)map["callback"];
        }

        AddParam(map, "type", type);

        RenderView(map);

		yield return false;
	}
  
	public override IEnumerator action_close(Hashtable map)
	{
        RenderView(map);
		yield break;
	}


    public IEnumerator action_ok_btn(Hashtable map)
    {
        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, new Hashtable());
        }

        MsgManager.Broadcast(MsgHelper.Action("UpkeepInfo", "action_close"), null);

        yield break;
    }
}
