/*
 * Controls a window for posting a message to the alliance message wall. Opening and closing both
 * run the base WindowBaseCtl coroutine first and then re-render the view from the passed
 * parameters. The send button checks the text and sends it to the server. On success it refreshes
 * the Alliance comment list and closes this window.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PostNoticeCtl : WindowBaseCtl
{
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);

        yield break;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        yield break;
    }

    public IEnumerator action_send_btn(Hashtable hash_param)
    {
        string content = (string)hash_param["alliance_desc"];        
        // Text made only of whitespace counts as empty, so nothing is sent and the description of
        // error 10201 is shown instead.
        if (!string.IsNullOrEmpty(content.Trim()))
        {
            MdNetParam mdnp = AllianceModel.RequestMessageWallAdd(content);
            // Waits for the server reply before reading its error code. On any code other than OK,
            // neither broadcast runs and the window stays open.
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code == (int)EM_ErrCode.OK)
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_refresh_comment_list"));
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            }
        }
        else
        {
            Hashtable hash = new Hashtable();
            hash.Add("content", DocmData.GetErrorDesc(10201));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
        }
        yield break;
    }
       
}
