/*
 * Opens the event history window by fetching the history from the server and waiting for the
 * reply, then passes the model's list to the view as detail_list. A failed request closes the
 * window by message instead of rendering it, and the back button closes the window the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KVKEventHistoryCtl : WindowBaseCtl
{
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        
        MdNetParam mdnp = ThemeEventModel.RequestKVKEventHistory();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp);

        // Any non-zero error code closes the window before anything is rendered.
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("KVKEventHistory", "action_close"), null);
            yield break;
        }

        List<KVKHistoryDetail> history_detail_list = ThemeEventModel.GetKvkHistoryInfo();
        AddParam(hash_param, "detail_list", history_detail_list);

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_history_rank_detail_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("KVKEventHistory", "action_close"), null);
        yield break;
    }
}
