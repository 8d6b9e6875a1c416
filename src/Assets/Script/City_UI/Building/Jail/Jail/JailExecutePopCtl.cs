/*
 * Drives the jail execution popup, which has two pages chosen by page_state: an execute page
 * showing the execution item, and a confirmation page with a centre text and two buttons whose
 * actions are message names. Pressing execute runs action_execute_now_btn, which may first raise a
 * spending reminder, then action_execute_now_btn_callback, which either reopens this popup on the
 * confirmation page or goes straight to action_execute_callback. That last step sends the kill
 * request using m_jail_detail and m_item, which are set only when the execute page opens, so the
 * execute page must be opened before any confirmation page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JailExecutePopCtl : WindowBaseCtl
{
    /// <summary>
    /// Set only when the execute page opens with a jail_detail entry; opening the confirmation page
    /// leaves it unchanged, so a later action_execute_callback still targets that same prisoner.
    /// </summary>
    private JailDetail m_jail_detail;

    private Item m_item;

    /// <summary>
    /// Message names taken from the confirmation page's parameters and broadcast unchanged by
    /// action_left_btn and action_right_btn.
    /// </summary>
    private string m_left_btn_callback;

    private string m_right_btn_callback;

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // Without page_state nothing is rendered, and each page renders only when all of its
        // required keys are present; otherwise the popup stays unrendered.
        if(hash_param.ContainsKey("page_state"))
        {
            int page_state = (int)hash_param["page_state"];
            AddParam(hash_param, "page_state", page_state);

            if(page_state == (int)JailPopPageState.JAIL_EXECUTE_PAGE_STATE)
            {
                if(hash_param.ContainsKey("jail_detail"))
                {
                    m_jail_detail = (JailDetail)hash_param["jail_detail"];
                    long left_time = m_jail_detail.m_jail_action_time.m_end_time - TimerManager.GameTime();

                    // The item is looked up again on every open, so its m_own count reflects the
                    // inventory at that moment when the view picks the owned or not-owned state.
                    m_item = ItemModel.GetItemById((int)Const.ITEM_CID.DRAGON_EXECUTE);
                    AddParam(hash_param, "item", m_item);
                    RenderView(hash_param);
                }
            }
            else if(page_state == (int)JailPopPageState.JAIL_OTHER_PAGE_STATE)
            {
                if(hash_param.ContainsKey("center_desc") &&
                    hash_param.ContainsKey("left_btn_callback") &&
                    hash_param.ContainsKey("left_btn_desc") &&
                    hash_param.ContainsKey("right_btn_callback") &&
                    hash_param.ContainsKey("right_btn_desc"))
                {
                    AddParam(hash_param, "center_desc", hash_param["center_desc"]);

                    AddParam(hash_param, "left_btn_desc", hash_param["left_btn_desc"]);

                    AddParam(hash_param, "right_btn_desc", hash_param["right_btn_desc"]);

                    m_left_btn_callback = (string)hash_param["left_btn_callback"];

                    m_right_btn_callback = (string)hash_param["right_btn_callback"];

                    RenderView(hash_param);
                }
            }            
        }
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_execute_now_btn(Hashtable hash_param)
    {
        int item_id = m_item.m_id;

        // A reminder is raised only when none are owned and the item's current price is at or
        // above the spending-reminder threshold; players who own one, or cases below the
        // threshold, go straight to the callback.
        if(m_item.m_own <= 0 )
        {
            if (ItemModel.GetItemNowPrice(item_id) >= DataUtil.GetConsumeRemind())
            {
                string call_back = MsgHelper.Action(m_cur_plugin, "action_execute_now_btn_callback");
                string content = DocmData.GetLabel(16023);

                Hashtable param = new Hashtable();
                param.Add("item_id", item_id);

                // The reminder gets the same callback name and item_id as the direct path, so
                // confirming it resumes at action_execute_now_btn_callback.
                MdUtil.ConsumeRemind(call_back, content, param);
                yield return false;
                yield break;
            }
        }

        Hashtable map = new Hashtable();
        map.Add("item_id", item_id);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_execute_now_btn_callback"), map);
    }

    public IEnumerator action_execute_now_btn_callback(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("page_state", (int)JailPopPageState.JAIL_OTHER_PAGE_STATE);

        // When IsExecuteActive is true this popup is reopened on its confirmation page: the left
        // button closes the popup and the right one continues to action_execute_callback, so the
        // kill is sent only after a second confirmation.
        if(AltarModel.IsExecuteActive())
        {
            param.Add("center_desc", DocmData.GetLabel(55030));
            param.Add("left_btn_callback", MsgHelper.Action("JailExecutePop", "action_close"));
            param.Add("left_btn_desc", DocmData.GetLabel(17));
            param.Add("right_btn_callback", MsgHelper.Action(m_cur_plugin, "action_execute_callback"));
            param.Add("right_btn_desc", DocmData.GetLabel(55027));

            MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_open"), param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_execute_callback"), param);
        }

        yield break;
    }

    public IEnumerator action_execute_callback(Hashtable hash_param)
    {
        MdNetParam mdnp = DragonModel.RequestDragonKill(m_jail_detail.m_uid, m_item);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        
        // On any non-zero error code the windows stay open; only a successful kill request closes
        // every window.
        int err_code = NetProtocol.GetErrCode(mdnp);
        if(err_code != 0)
        {
            yield break;
        }
        
        MdUtil.CloseAllWindow();
    }

    public IEnumerator action_use_item_btn(Hashtable hash_param)
    {
        // Goes through the same ownership and reminder check as the execute button, passing no
        // parameters.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_execute_now_btn"), null);
        yield break;
    }

    public IEnumerator action_other_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_left_btn(Hashtable hash_param)
    {
        // An empty callback means the page was opened without one; the button then only
        // re-renders.
        if(!string.IsNullOrEmpty(m_left_btn_callback))
        {
            MsgManager.Broadcast(m_left_btn_callback, null);
        }

        RenderView(hash_param);

        yield break;
    }

    public IEnumerator action_right_btn(Hashtable hash_param)
    {
        if(!string.IsNullOrEmpty(m_right_btn_callback))
        {
            MsgManager.Broadcast(m_right_btn_callback, null);
        }

        RenderView(hash_param);

        yield break;
    }
}
