/*
 * Controls the push settings window. On open, it reads the notification briefs from
 * NotificationModel and renders them. Three button handlers set one notification type to status 0,
 * 1 or 2. Each handler reads the type from the list item's name and looks up its brief. If the
 * stored status differs, it sends an "apns_switch" request and waits for the reply. Any error code
 * closes the window. On success, the handler broadcasts "action_notification_set_page" so the list
 * is rebuilt from the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationSetCtl : WindowBaseCtl
{
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        List<NotificationBrief> nb_list = NotificationModel.GetNotificationBriefList();
        AddParam(hash_param, "nb_list", nb_list);
        // A missing "re_pos" key means true. If the key is present, its value must be a bool, or
        // the cast throws.
        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    #region NotificationSetPage view callback action

    public IEnumerator action_notification_set_page(Hashtable hash_param)
    {
        List<NotificationBrief> nb_list = NotificationModel.GetNotificationBriefList();
        AddParam(hash_param, "nb_list", nb_list);
        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // Closing goes through a broadcast to the current plugin, so the normal action_close path
        // runs.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The type is the first entry parsed from the name of the button's fourth ancestor. The
        // view writes each item's type into that name, so changing the button's nesting depth
        // changes which name is read.
        List<string> param_list = Util.GetParamList(tran.parent.parent.parent.parent.name);
        int type = 0;
        // A name that does not parse logs an error and sends no request.
        if (!int.TryParse(param_list[0], out type))
        {
            Debug.LogError("param error");
            yield break;
        }

        NotificationBrief nb = NotificationModel.GetNotiBriefByType(type);
        if (nb == null)
        {
            Debug.LogError("the notification type is error, type=" + type);
            yield break;
        }

        //if the status is not close then request change notification status
        if (nb.m_status != 0)
        {
            // Status 0 is the one this button selects. The other two handlers send 1 and 2 the
            // same way.
            MdNetParam mdnp = NotificationCtl.RequestChangePush(type, 0);
            // The handler waits for the reply before reading the error code.
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code != 0) 
            {
                // Any nonzero code closes the window instead of refreshing the list.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
                yield break;
            }
        }

        Hashtable param = new Hashtable();
        // The refresh passes false here, while opening the page defaults to true.
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_notification_set_page"), param);
        RenderView(hash_param);
    }

    public IEnumerator action_open_text_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.parent.parent.parent.parent.name);
        int type = 0;
        if (!int.TryParse(param_list[0], out type))
        {
            Debug.LogError("param error");
            yield break;
        }

        NotificationBrief nb = NotificationModel.GetNotiBriefByType(type);
        if (nb == null)
        {
            Debug.LogError("the notification type is error, type=" + type);
            yield break;
        }
        
        // For example, a stored status of 2 sends a request for 1. A stored status of 1 skips the
        // request and only refreshes.
        if (nb.m_status != 1)
        {
            MdNetParam mdnp = NotificationCtl.RequestChangePush(type, 1);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
                yield break;
            }
        }

        Hashtable param = new Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_notification_set_page"), param);
        RenderView(hash_param);
    }

    public IEnumerator action_open_sound_text_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.parent.parent.parent.parent.name);
        int type = 0;
        if (!int.TryParse(param_list[0], out type))
        {
            Debug.LogError("param error");
            yield break;
        }

        NotificationBrief nb = NotificationModel.GetNotiBriefByType(type);
        if (nb == null)
        {
            Debug.LogError("the notification type is error, type=" + type);
            yield break;
        }
        
        if (nb.m_status != 2)
        {
            MdNetParam mdnp = NotificationCtl.RequestChangePush(type, 2);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
                yield break;
            }
        }
        // The sound plays even when the status was already 2, as long as no request error ended
        // the handler.
        MusicManager.Play(nb.m_sound_name, false, 1f, false);

        Hashtable param = new Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_notification_set_page"), param);
        RenderView(hash_param);
    }

    #endregion
}
