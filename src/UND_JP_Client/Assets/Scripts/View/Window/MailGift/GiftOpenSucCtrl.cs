/*
 * Controls the window that shows an opened gift. It reads the gift, the sender flag and an
 * optional collected flag from the open map, passes them to the view, and closes through its own
 * close message.
 */
using System.Collections;
using System.Collections.Generic;

public class GiftOpenSucCtl : WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        MailChat chat = default(MailChat);
        int is_self = 0;
        int is_collect = 0;
        chat = (MailChat)hash_param["gift"];
        // gift and is_self are required, and is_collect falls back to 0 when absent.
        is_self = (int)hash_param["is_self"];
        if (hash_param.Contains("is_collect"))
        {
            is_collect = (int)hash_param["is_collect"];
        }
        AddParam(hash_param, "gift", chat);
        AddParam(hash_param, "is_self", is_self);
        AddParam(hash_param, "is_collect", is_collect);
        RenderView(hash_param);
	}

    public IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
        RenderView(map);
	}

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        // The close is broadcast without a map.
        MsgManager.Broadcast(MsgHelper.Action("GiftOpenSuc", "action_close"));
        yield break;
    }
}
