/*
 * Controls the dialog in which the player leaves their alliance. Confirm sends the leave request
 * and clears the map cache only on success. It then closes this dialog and the alliance window,
 * broadcasts the system leave message and asks for a map reload. Cancel only closes the dialog.
 */
using System.Collections;

public class AllianceLeaveCtl : WindowBaseCtl
{
    int user_id = -1;
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (hash_param.ContainsKey("user_id"))
        {
            user_id = (int)hash_param["user_id"];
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
        
        MdNetParam mdnp = AllianceModel.RequestLeave();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // The cache is cleared only on error code 0; the closes and the map reload below run
        // either way.
        if (NetProtocol.GetErrCode(mdnp, true) == 0)
        {
            MapModel.ClearCache(); 
        }

        MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_close"), new Hashtable());
        
        MsgManager.Broadcast(MsgHelper.Action("system", "action_alliance_leave"), new Hashtable());
        //退出联盟，更换当前位置视图
        MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());

        yield break;
    }

    IEnumerator action_cancel_btn(Hashtable param)
    {
        ClearParam(param);
        MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_close"), new Hashtable());
        yield break;
    }
}
