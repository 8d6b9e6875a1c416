/*
 * Reference-counts mask opens: each normal open increments m_count, each close decrements it, and
 * the mask hides only when the count reaches 0. For example, two opens and one close leave the
 * mask up, and the second close hides it after 0.02 s. A weak mask (status 2) puts a small
 * ui_weak_load indicator over a given button and ignores further opens until it is closed. Update
 * keeps that indicator on the button while the button's camera moves.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Mask窗口显示逻辑.
/// 
/// 使用方法：
/// 调用"Mask"窗口中ActionName为"action_open"的Action.
/// 设置status状态：
/// 当状态为1时，"ui-load"UI元素不会自动显示.
/// 当状态为2时，为弱Mask，"ui-load"UI元素不显示.(【特殊Mask】)
/// 当状态为3时，Mask以透明状态直接显示.(【特殊Mask】)
/// 不设置则为 "ui-load"UI元素会在窗口显示1秒后显示.
/// 
/// 特别注意:
/// 使用完Mask窗口后,要调用关闭Mask窗口.
/// </summary>
public class MaskView : WindowBaseView
{
    /// <summary>
    /// Count of open requests not yet matched by a close; view_close clamps it at 0.
    /// </summary>
    public int m_count = 0;
    
    //弱Mask
    Camera m_weak_view_camera;
    Vector3 m_weak_view_camera_pos;
    Transform m_weak_button_trans;
    public bool m_is_weak_mask = false;
	
	public override void view_init(Hashtable map)
	{
        // Fixed at LAYER_BASIC + 89 until view_set_mask_window_depth replaces it.
        window_depth = Const.LAYER_BASIC + 89;
	}

	public override IEnumerator view_open(Hashtable map)
	{
        if (m_is_weak_mask)
            yield break;

        m_count++;
        // The map must carry an "action_param" Hashtable; a missing one gives null, and the
        // Contains call then throws.
        Hashtable action_param = map["action_param"] as Hashtable;
        if (action_param.Contains("status"))
        {
            int status = ((int)action_param["status"]);
            if (status == 1) //1秒内不显示加载UI
            {
                StopCoroutine("SetAlpha");
                UiUtil.SetAlpha(m_trans, 0.01f);
            }
            else if (status == 2) //直接不显示 (特殊Mask效果)
            {
                StopCoroutine("SetAlpha");
                // A weak mask undoes the increment above, so it does not add to the reference
                // count.
                m_count--;
                m_is_weak_mask = true;
            }
            else if (status == 3) //UIpanel的Alpha值属性控制. (特殊Mask效果)
            {
                UiUtil.SetAlpha(m_trans, 0.01f);
            }
        }
        else  //显示加载UI
        {
            UiUtil.SetAlpha(m_trans, 0.01f);
            // Keeps the window nearly transparent, then after 1 s shows ui-load and fades it in
            // through the SetAlpha coroutine.
            StartCoroutine("SetAlpha");
        }

        // Cancels a close still waiting out its 0.02 s delay, if it was started by name, so this
        // reopen isn't hidden moments later.
        StopCoroutine("view_close");
        Util.SetActive(m_trans, true);

        if (m_is_weak_mask)
        {
            UiUtil.SetAlpha(m_trans, 0.01f);
            Bounds bounds = (Bounds)action_param["bounds"];
            m_weak_button_trans = (Transform)action_param["button"];
            Vector3 screen_pos = (Vector3)action_param["screen_pos"];

            // The button's screen position is turned into world space through the mask's own
            // camera, which places the indicator over the button.
            Vector3 world_pos = m_camera_obj.m_camera.GetComponent<Camera>().ScreenToWorldPoint(screen_pos);
            m_weak_view_camera = (Camera)action_param["camera"];
            m_weak_view_camera_pos = m_weak_view_camera.transform.localPosition;

            m_ui_container["ui_weak_load"].transform.position = world_pos;
            // The indicator scales with the button height: bounds 80 high gives a scale of 0.8.
            m_ui_container["ui_weak_load"].transform.localScale = Vector3.one * bounds.size.y / 100f;
            m_ui_container["ui_weak_load"].PlayTween(true);
        }
        else
        {
            m_ui_container["ui_weak_load"].active = false;
        }

        // Every open path hides ui-load; it appears only through SetAlpha or view_mask_change.
        m_ui_container["ui-load"].active = false;
        yield break;
    }

    public void view_mask_change(Hashtable map)
    {
        m_ui_container["ui-load"].active = true;
        TweenAlpha.Begin(m_trans.gameObject, 0.1f, 1.0f);
    }

    IEnumerator SetAlpha()
    {
        yield return new WaitForSeconds(1.0f);
        m_ui_container["ui-load"].active = true;
        TweenAlpha.Begin(m_trans.gameObject, 0.1f, 1.0f);
    }

	public override IEnumerator view_close(Hashtable map)
	{
        m_count--;
        // Only the final close resets the weak mask state and hides the window; earlier closes
        // just decrement the count.
        if (m_count <= 0)
        {
            m_count = 0;
            m_is_weak_mask = false;
            m_weak_view_camera = null;

            m_ui_container["ui_weak_load"].active = false;

            yield return new WaitForSeconds(0.02f);
            StopCoroutine("SetAlpha");
            Util.SetActive(m_trans, false);
        }

        yield return null;
	}//view_close
	
	void view_set_mask_window_depth(Hashtable map)
	{
        int depth = ((int)map["window_depth"]);
        this.window_depth = depth;
	}

    void Update()
    {
        // Recomputes the position only when the weak camera's local position has changed since the
        // last placement.
        if (m_is_weak_mask && m_weak_view_camera != null && m_weak_view_camera_pos != m_weak_view_camera.transform.localPosition)
        {
            Vector3 pos = m_weak_view_camera.WorldToScreenPoint(m_weak_button_trans.position);
            Vector3 world_pos = m_camera_obj.m_camera.GetComponent<Camera>().ScreenToWorldPoint(pos);
            m_ui_container["ui_weak_load"].transform.position = world_pos;
            m_weak_view_camera_pos = m_weak_view_camera.transform.localPosition;
        }
    }
}//class MaskView
