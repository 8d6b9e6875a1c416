/*
 * Shows and hides the cloud window by passing the open and close parameters straight to
 * RenderView. Closing while a guide is running also broadcasts the OnClick waiting-map action.
 */
using System.Collections;
using System.Collections.Generic;

public class CloudCtl : WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        if (GuideModel.IsGuideing())
            MsgManager.Broadcast(MsgHelper.Action("OnClick", "action_waiting_map_get_over"), new Hashtable());
        yield break;
    }
}
