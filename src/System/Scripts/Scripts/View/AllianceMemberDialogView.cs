using UnityEngine;
using System.Collections;
using System;

//联盟成员弹窗界面View
public class AllianceMemberDialogView : WindowBaseView
{
    private float C_MANAGE_TOP;
    private float C_NOT_MANAGE_TOP;
    private float C_MANAGE_BOTTOM;
    private float C_NOT_MANAGE_BOTTOM;

    private float C_ARROW_TOP;
    private float C_ARROW_BOTTOM;

    public AllianceMemberDialogView()
    {

    }

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        C_MANAGE_TOP = m_ui_container["manage_top"].transform.position.y;
        C_NOT_MANAGE_TOP = m_ui_container["not_manage_top"].transform.position.y;
        C_MANAGE_BOTTOM = m_ui_container["manage_bottom"].transform.position.y;
        C_NOT_MANAGE_BOTTOM = m_ui_container["not_manage_bottom"].transform.position.y;
        C_ARROW_TOP = m_ui_container["arrow_top"].transform.position.y;
        C_ARROW_BOTTOM = m_ui_container["arrow_bottom"].transform.position.y;
    }


    public override IEnumerator view_open(Hashtable hash_param)
    {   
        m_ui_container[m_trans].active = true;

        SetCommonPage(hash_param);
        
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = false;
        yield break;
    }

    private void SetCommonPage(Hashtable hash_param)
    {
        Transform trans = (Transform)hash_param["trans"];
        PlayerDetail p_detail = (PlayerDetail)hash_param["player"];

        int alliance_pos_id = UserData.GetAlliancePos();
        bool is_manager = alliance_pos_id >= 5 && alliance_pos_id > p_detail.m_alliance_position_id;
        // 获取如果当前联盟职位大于目标联盟职位且大于等于可管理最小职位，设置操作界面为管理职位界面且
        // 允许调整坐标至指定高度，不可见则相反

        UITransform current;
        float up_limit, down_limit;

        if (is_manager)
        {
            current = m_ui_container["manage_root"];
            up_limit = C_MANAGE_TOP;
            down_limit = C_MANAGE_BOTTOM;
        }
        else
        {
            current = m_ui_container["no_manage_root"];
            up_limit = C_NOT_MANAGE_TOP;
            down_limit = C_NOT_MANAGE_BOTTOM;
        }

        current.SetTab();
        
        Camera camera_3d = m_camera_obj.m_camera.GetComponent<Camera>();
        Camera camera_2d = UICamera.FindCameraForLayer(trans.gameObject.layer).GetComponent<Camera>();

        if (camera_2d == null)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);
            return;
        }

        Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(trans);
        Vector3 two_screen_point = camera_2d.WorldToScreenPoint(bounds.center);

        Vector3 three_point = camera_3d.ScreenToWorldPoint(two_screen_point);
        Vector3 arrow_point = m_ui_container["arrow"].transform.position;
        arrow_point.y = three_point.y;
        Vector3 curr_point = current.transform.position;
        curr_point.y = three_point.y;

        if (curr_point.y > up_limit)
        {
            curr_point.y = up_limit;
        }
        else if (curr_point.y < down_limit)
        {
            curr_point.y = down_limit;
        }


        if (arrow_point.y > C_ARROW_TOP)
        {
            arrow_point.y = C_ARROW_TOP;
        }
        else if (arrow_point.y < C_ARROW_BOTTOM)
        {
            arrow_point.y = C_ARROW_BOTTOM;
        }

        m_ui_container["arrow"].transform.position = arrow_point;
        current.transform.position = curr_point;
    }

    //进行Touch相关的逻辑control
    private void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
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
        Camera tc = UICamera.currentCamera;

        if (tc != null)
        {

            RaycastHit tmphit;
            Ray ray = tc.ScreenPointToRay(pos);

            if (Physics.Raycast(ray, out tmphit, float.PositiveInfinity, tc.cullingMask))
            {

                if (!IsFilterName(tmphit.collider.gameObject.name))
                {
                    MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);
                }
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);
        }
    }


    private bool IsFilterName(string name)
    {
        if (name.Contains("view_player_btn") ||
             name.Contains("reinforce_btn") ||
            name.Contains("transport_btn") ||
            name.Contains("manage_btn"))
        {
            return true;
        }

        return false;
    }

}
