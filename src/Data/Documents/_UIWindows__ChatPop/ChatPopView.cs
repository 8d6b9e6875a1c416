/*
 * Positions and shows a small action popup beside a chat entry's player icon, and closes it when
 * the user taps outside its buttons. view_init reads the world-space y limits of six anchor
 * objects once. view_open then takes the target transform, the alliance status and the blacklist
 * flag from the parameters and calls SetStatusInfo. SetStatusInfo maps the icon's centre from the
 * UI camera into the map camera, places an arrow and the matching status panel next to it, and
 * clamps both vertically to those limits. Update checks every new touch or mouse press and
 * broadcasts a ChatPop close unless the ray hits one of the popup's own buttons.
 */
using UnityEngine;
using System.Collections;

public class ChatPopView : WindowBaseView
{
    /// <summary>
    /// Subtracted from the arrow's local x, so the arrow ends 50 units to the right of the icon
    /// centre.
    /// </summary>
    private const float C_PLAYER_ICON_OFFSET = -50.0f;
    /// <summary>
    /// Local x distance from the arrow to the status panel.
    /// </summary>
    private const float C_ARROW_TO_BG_WIDTH = 232.0f;

    private UIPlayTween m_play_tween;

    /// <summary>
    /// Vertical limits in world space, set only in view_init from anchor objects; they are zero
    /// before that and are not read again if the layout moves later.
    /// </summary>
    private float C_ALLY_TOP_POS = 0;
    private float C_NOT_ALLY_TOP_POS = 0;
    private float C_ARROW_TOP_POS = 0;
    private float C_ALLY_BOTTOM_POS = 0;
    private float C_NOT_ALLY_BOTTOM_POS = 0;
    private float C_ARROW_BOTTOM_POS = 0;

    /// <summary>
    /// Set on every open and read at the end of SetStatusInfo to choose between the add and remove
    /// blacklist tabs.
    /// </summary>
    private bool m_is_in_blacklist = false;

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets the window root, so Play(true) on open and Play(false) on close
        // animate the whole popup.
        m_play_tween.tweenTarget = m_trans.gameObject;

        C_ALLY_TOP_POS = m_ui_container["ally_top"].transform.position.y;
        C_NOT_ALLY_TOP_POS = m_ui_container["not_ally_top"].transform.position.y;
        C_ARROW_TOP_POS = m_ui_container["arrow_top"].transform.position.y;

        C_ALLY_BOTTOM_POS = m_ui_container["ally_bottom"].transform.position.y;
        C_NOT_ALLY_BOTTOM_POS = m_ui_container["not_ally_bottom"].transform.position.y;
        C_ARROW_BOTTOM_POS = m_ui_container["arrow_bottom"].transform.position.y;
    }


    public override IEnumerator view_open(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        Transform trans = (Transform)hash_param["trans"];
        int page_state = (int)hash_param["status"];//0为联盟内，1为联盟外

        // Must be stored before SetStatusInfo runs, because that method reads it at its end.
        m_is_in_blacklist = (bool)hash_param["is_in_blacklist"];

        SetStatusInfo(trans, page_state);
        yield break;
    }

    private void SetStatusInfo(Transform trans, int page_state)
    {
        UITransform user_info_ut;
        float top_pos;
        float bottom_pos;
        // Status 0 and 1 each pick a panel and its limits. Any other value uses a wrapper over the
        // window root with both limits zero, so the clamps below pin its y to 0.
        switch (page_state)
        {
            case 0://联盟内
                top_pos = C_ALLY_TOP_POS;
                bottom_pos = C_ALLY_BOTTOM_POS;
                user_info_ut = m_ui_container["ally_status"];
                break;

            case 1://联盟外
                top_pos = C_NOT_ALLY_TOP_POS;
                bottom_pos = C_NOT_ALLY_BOTTOM_POS;
                user_info_ut = m_ui_container["not_ally_status"];
                break;

            default:
                top_pos = 0;
                bottom_pos = 0;
                user_info_ut = new UITransform(m_trans);
                break;
        }

        // set tab
        user_info_ut.SetTab();

        Camera map_camera = m_camera_obj.m_camera.GetComponent<Camera>();
        Camera ui_camera = UICamera.currentCamera;
        // Without a UI camera the icon cannot be mapped, so the popup closes itself and no layout
        // is done.
        if (ui_camera == null)
        {
            Debug.LogError("UICamera currentCamera is null");
            MsgManager.Broadcast(MsgHelper.Action("ChatPop", WinAction.close), null);
            return;
        }
        // The icon is found under the passed chat entry transform. Its widget-bounds centre goes
        // from UI-camera screen space into the map camera's world space.
        Transform player_icon_trans = m_ui_container[trans]["player_icon"].transform;
        Bounds object_bound = NGUIMath.CalculateAbsoluteWidgetBounds(player_icon_trans);
        Vector3 screen_pos = ui_camera.WorldToScreenPoint(object_bound.center);
        Vector3 world_pos = map_camera.ScreenToWorldPoint(screen_pos);
        m_ui_container["arrow"].transform.position = world_pos;

        Vector3 arrow_pos_local = m_ui_container["arrow"].transform.localPosition;
        // Example: an arrow at local x 100 moves to 100 - (-50) = 150, and the panel below goes to
        // 150 + 232 = 382.
        arrow_pos_local -= Vector3.right * C_PLAYER_ICON_OFFSET;
        m_ui_container["arrow"].transform.localPosition = arrow_pos_local;

        Vector3 status_pos_local = arrow_pos_local + Vector3.right * C_ARROW_TO_BG_WIDTH;
        user_info_ut.transform.localPosition = status_pos_local;

        // Clamping is done in world space after the local offsets, and the panel and arrow are
        // clamped separately to their own limits. The arrow can therefore stay at the icon's
        // height while the panel is pushed to a limit.
        Vector3 status_pos = user_info_ut.transform.position;
        Vector3 arrow_pos = m_ui_container["arrow"].transform.position;

        // Example: with top 3.0 and bottom -3.0, a panel at y 4.2 moves to 3.0, while one at -1.0
        // stays where it is.
        if (status_pos.y > top_pos)
        {
            status_pos.y = top_pos;
        }
        else if (status_pos.y < bottom_pos)
        {
            status_pos.y = bottom_pos;
        }

        if (arrow_pos.y > C_ARROW_TOP_POS)
        {
            arrow_pos.y = C_ARROW_TOP_POS;
        }
        else if (arrow_pos.y < C_ARROW_BOTTOM_POS)
        {
            arrow_pos.y = C_ARROW_BOTTOM_POS;
        }

        m_ui_container["arrow"].transform.position = arrow_pos;
        user_info_ut.transform.position = status_pos;

        if (m_is_in_blacklist)
        {
            user_info_ut["remove_block_tab_status"].SetTab();
        }
        else
        {
            user_info_ut["add_block_tab_status"].SetTab();
        }
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // m_play_tween is only assigned in view_init.
        if (m_play_tween != null)
        {
            // Playing the tween in reverse runs the open animation backwards.
            m_play_tween.Play(false);
        }
        yield break;
    }

    /// <summary>
    /// Only the first touch is checked, and only in its Began phase. Left and right mouse presses
    /// go through the same check.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                CloseWindow(Input.GetTouch(0).position);
            }
        }


        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            CloseWindow(Input.mousePosition);
        }
    }

    private void CloseWindow(Vector3 pos)
    {
        Camera cur_camera = UICamera.currentCamera;
        if (cur_camera != null)
        {
            Ray ray = cur_camera.ScreenPointToRay(pos);
            RaycastHit hit;
            // Hits are limited to the UI camera's culling mask. A press that hits nothing leaves
            // the popup open.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, cur_camera.cullingMask))
            {
                // Button names are exempt, so a press on them is left to the matching ChatPopCtl
                // action.
                if (!IsFilterName(hit.collider.gameObject.name))
                {
                    MsgManager.Broadcast(MsgHelper.Action("ChatPop", WinAction.close), null);
                }
            }
        }
        else
        {
            // With no UI camera the hit cannot be tested, so any press closes the popup.
            MsgManager.Broadcast(MsgHelper.Action("ChatPop", WinAction.close), null);
        }
    }

    private bool IsFilterName(string name)
    {
        // This is a substring match, so any object whose name merely contains one of these strings
        // is also exempt.
        return name.Contains("view_player_btn")
            || name.Contains("reinforce_btn")
            || name.Contains("transport_btn")
            || name.Contains("add_block_btn")
            || name.Contains("remove_block_btn")
            || name.Contains("whisper_btn");
    }
}
