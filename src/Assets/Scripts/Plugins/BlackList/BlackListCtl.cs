/*
 * Drives the black list window. A static listener keeps the model's blocked set in step with
 * server pushes. Opening the window hands the view the current brief list. The unblock button
 * sends a removal request, waits for it, and renders again with a refreshed list. Each row carries
 * its uid in its object name, which this controller parses back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackListCtl : WindowBaseCtl
{
    public static void Init()
    {
        // Init must run before server updates arrive. Because the handler is static, each
        // data/action_svr_blacklist_update broadcast rebuilds the model's set even when the window
        // is not open.
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_blacklist_update"), action_svr_blacklist_update);
    }

    static void action_svr_blacklist_update(Hashtable hash_param)
    {
        BlackListModel.UpdateBlackHashSet();
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // The view casts black_list_brief_list out of the table without checking, so the key has
        // to be added before RenderView.
        AddBlackListParam(ref hash_param);
        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);

        yield break;
    }

    void AddBlackListParam(ref Hashtable hash_param)
    {
        List<BlackListBrief> list = BlackListModel.GetBlackListBriefList();
        AddParam(hash_param, "black_list_brief_list", list);
    }

    public IEnumerator action_execute_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        RenderView(hash_param);

        yield break;
    }
    
    public IEnumerator action_unblock_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The view writes the row's uid into the row name with Util.AddParam. int.Parse throws if
        // the first entry is not numeric.
        List<string> param_list = Util.GetParamList(button.parent.name);
        if (param_list.Count > 0)
        {
            int uid = int.Parse(param_list[0]);
            if (uid > 0)
            {
                MdNetParam mdnp = BlackListModel.RequestRemoveBlackList(uid);
                yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

                //检测错误
                int err_code = NetProtocol.GetErrCode(mdnp, true);
                // On an error code the coroutine stops before re-rendering, so the view keeps its
                // previous list.
                if (err_code != (int)NetErrorTable.NO_ERROR)
                {
                    yield break;
                }
                AddBlackListParam(ref hash_param);
                RenderView(hash_param);
            }
        }
        RenderView(hash_param);

        yield break;
    }
}
