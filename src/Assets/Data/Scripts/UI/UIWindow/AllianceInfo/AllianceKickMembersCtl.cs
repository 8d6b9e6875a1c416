/*
 * Controls the dialog that confirms removing one member from the alliance. action_open keeps the
 * target "user_id" from the map. Confirm sends the kick request for that id and then closes, and
 * cancel closes without a request.
 */
using System;
using System.Collections;

public class AllianceKickMembersCtl : WindowBaseCtl
{
    private string m_action_callback;
    private Hashtable m_call_back_param;
    /// <summary>
    /// Not reset on open, so an opening without "user_id" keeps the value from an earlier one.
    /// </summary>
    int user_id = -1;
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (hash_param.ContainsKey("user_id"))
        {
            user_id = (int)hash_param["user_id"];
        }
        m_action_callback = string.Empty;
        if (hash_param.ContainsKey("callback"))
        {
            m_action_callback = (string)hash_param["callback"];
        }
        m_call_back_param = new Hashtable();
        if (hash_param.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)hash_param["callback_param"];
        }

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_confrm_btn(Hashtable param)
    {
        ClearParam(param);

        // With no target, no request is sent.
        if (user_id == -1)
        {
            yield break;
        }

        MdNetParam mdnp = AllianceModel.RequestKick(user_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int ret = NetProtocol.GetErrCode(mdnp, true);

        // Closes after the request whether or not the request returned an error.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    IEnumerator action_cancel_btn(Hashtable param)
    {
        ClearParam(param);
        MsgManager.Broadcast(MsgHelper.Action("AllianceKickMembers", "action_close"), new Hashtable());
        yield break;
    }
}
