/*
 * Runs the new-player guide window, driven entirely by broadcast messages. Init registers static
 * listeners: a login data update or the end of opening FreeMap triggers CheckGuide, and the three
 * waiting-over clicks are passed on to this window's own actions only while GuideModel reports
 * guiding. CheckGuide shows a mask, moves to FreeMap if needed, announces the guide start, closes
 * all windows and then opens the guide or drops the mask again. The static m_guide_obj is set when
 * the window opens and lets the static code tell whether the guide is already on screen. Each
 * instance action redraws through RenderView with the parameters it receives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 新手引导
/// </summary>
public class NewHandGuideCtl : WindowBaseCtl {
    public NewHandGuideCtl()
    {
    }

    /// <summary>
    /// Stays null until action_open first runs, so CheckGuide treats a never-opened guide as not
    /// showing.
    /// </summary>
    static GameObject m_guide_obj;

    /// <summary>
    /// Until this runs, nothing calls CheckGuide or the relay handlers.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_login_update"), CheckGuide);
        MsgManager.AddListener(MsgHelper.Action("OnClick", "action_waiting_task_over"), handle_waiting_task_over);
        MsgManager.AddListener(MsgHelper.Action("OnClick", "action_waiting_march_over"), handle_waiting_march_over);
        MsgManager.AddListener(MsgHelper.Action("OnClick", "action_waiting_map_get_over"), handle_waiting_map_get_over);
        MsgManager.AddListener("FreeMap:action_open:end", CheckGuide);
        MsgManager.AddListener(MsgHelper.Action("event", "action_refresh_progress_status_over"), handle_main_refresh_progress_status);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        ClearParam(hash_param);

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Set after the object is made active, so the activeSelf checks in CheckGuide see a live
        // guide.
        m_guide_obj = gameObject;

        RenderView(hash_param);

        yield return false;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public static void CheckGuide(Hashtable map)
    {
        Debuger.LogWarning("[CheckGuide] : " + GuideModel.IsGuideing());
        // The early return keeps a repeated login update or FreeMap open from restarting a guide
        // that is already visible.
        if(m_guide_obj != null && m_guide_obj.activeSelf)
        {
            Debuger.LogWarning("[Guiding return].");
            return;
        }
        if (GuideModel.IsGuideing())
        {
            {
                Hashtable h = new Hashtable();
                h.Add("status", 1);
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), h);
            }
            {
                // The guide always starts from FreeMap, so any other scene is left first.
                if (SceneManager.GetCurScene() != "FreeMap")
                {
                    MdUtil.SwitchToMainScene();
                }

                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_guide_begin"), null);

                MsgManager.Broadcast(MsgHelper.Action("system", "guide_begin"), null);
            }

            MdUtil.CloseAllWindow(string.Empty);
            Debug.Log("cur guide stage = " + GuideModel.GetCurStageIndex());
            // Opens the window if the manager does not report it active, it was never opened, or
            // its object is inactive. Otherwise only the mask opened above is closed.
            if (!WindowManager.GetAtive("NewHandGuide") || (m_guide_obj == null)
                || (m_guide_obj != null && !m_guide_obj.activeSelf))
            {
                MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_open"), new Hashtable());
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
            }
            
        }
    }


    // 遮罩层通知关闭
    public IEnumerator action_ui_mask_layer_hide(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    // 点击(窗口)按钮
    public IEnumerator action_fake_click_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_new_hand_caption_next_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_continue_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_new_hand_caption_ok_button(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_guide_finish(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    /// <summary>
    /// Waiting results that arrive after the guide has ended are ignored rather than redrawn.
    /// </summary>
    public IEnumerator action_waiting_task_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            RenderView(hash_param);
        }
        yield break;
    }

    public IEnumerator action_waiting_march_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            RenderView(hash_param);
        }
        yield break;
    }

    public IEnumerator action_waiting_map_get_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            RenderView(hash_param);
        }
        yield break;
    }

    /// <summary>
    /// Incoming parameters are dropped. The guide window gets a fresh empty table.
    /// </summary>
    public static void handle_waiting_task_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_waiting_task_over"), new Hashtable());
        }
    }

    public static void handle_waiting_march_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_waiting_march_over"), new Hashtable());
        }
    }

    public static void handle_waiting_map_get_over(Hashtable hash_param)
    {
        if (GuideModel.IsGuideing())
        {
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_waiting_map_get_over"), new Hashtable());
        }
    }

    /// <summary>
    /// Unlike the other relays, this passes the original table on, and it is gated on the window
    /// being active rather than on guiding.
    /// </summary>
    public static void handle_main_refresh_progress_status(Hashtable hash_param)
    {
        if (WindowManager.GetAtive("NewHandGuide"))
        {
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_main_refresh_progress_status"), hash_param);
        }
    }

    /// <summary>
    /// Redraws using the progress data forwarded by handle_main_refresh_progress_status.
    /// </summary>
    private IEnumerator action_main_refresh_progress_status(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
}
