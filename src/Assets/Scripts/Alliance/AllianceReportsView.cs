/*
 * Draws the alliance report window: a three-button tab group and a recycled vertical scroll list.
 * Each render builds a list of row names, one "alliance_report_list_item" per report plus a
 * trailing "drag_item" footer. The scroll list then calls SetAllianceReportItemValue for each
 * visible row. Dragging past the bottom swaps the footer text through DragReportList and
 * ReleaseReportList, and AddMoreReportItem asks the controller for the next page. The controller
 * answers through view_add_more_item with the longer list. The list, current page and total page
 * are copied from each incoming map and read later by the row callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AllianceReportsView : WindowBaseView
{
    /// <summary>
    /// Tween on the window root, played forward on open and backward on close.
    /// </summary>
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Highlights the selected tab among all, incoming and outgoing.
    /// </summary>
    private ButtonGroup m_report_btn_group = new ButtonGroup();
    /// <summary>
    /// Recycled rows: only visible rows exist, and they are refilled through
    /// SetAllianceReportItemValue by index.
    /// </summary>
    private DynamicScrollObjList m_report_instantobj_list = new DynamicScrollObjList();

    private GameObject alliance_report_item;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();



        this.m_report_btn_group.InitGroup(UiUtil.GetEnumColor(UiUtil.ButtonGroupColor.YELLE), UiUtil.GetEnumColor(UiUtil.ButtonGroupColor.YELLE));
        this.m_report_btn_group.AddButtonInGroup(m_ui_container["report_all_btn"].transform);
        this.m_report_btn_group.AddButtonInGroup(m_ui_container["report_incomming_btn"].transform);
        this.m_report_btn_group.AddButtonInGroup(m_ui_container["report_outgoing_btn"].transform);
        
        // The callbacks cover row filling, drag feedback, release feedback and loading more at the
        // bottom.
        this.m_report_instantobj_list.Init(
                m_ui_container["alliance_report_list_panel"].transform,
                m_ui_container["alliance_report_list_root"].transform,
                SetAllianceReportItemValue,
                DynamicScrollObjList.ScrollDirection.Vertical,
                DragReportList,
                ReleaseReportList,
                AddMoreReportItem,0,50,false);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(this.m_trans, true);
        this.m_play_tween.Play(true);
        // Opening always highlights the all tab, matching the controller resetting its tab to 0 on
        // open.
        m_report_btn_group.ClickOnObject(m_ui_container["report_all_btn"].transform);
        SetReportListDetail(map);
        yield break;
    }


    public override IEnumerator view_close(Hashtable map)
    {
        this.m_play_tween.Play(false);
        yield break;
    }

    private void SetAllianceReportItemValue(Transform tran, int idx)
    {
        // The footer is always the last row, at index m_report_list.Count, so it must return
        // before the list is indexed.
        if (tran.name.Equals("drag_item"))
        {
            // The footer is hidden once the last page is loaded, e.g. page 2 of 2.
            if (this.m_cur_page >= this.m_report_total_page)
            {
                this.m_ui_container[tran].active = false;
                  
            }
            return;
        }
        int aid = UserData.GetAllianceId();
        ReportDetail op_report_detail = m_report_list[idx];
        // The index is encoded into the row name; the controller's click handler parses it back to
        // find the report.
        tran.name = Util.AddParam(idx) + "alliance_report_list_item";
        m_ui_container[tran]["time_desc"].text = Util.GetTimeString(op_report_detail.m_time);
        m_ui_container[tran]["type_img"].icon = op_report_detail.m_type_icon_name;

        // The alliance part of a name is included only when that alliance name is not empty.
        string source_name = DataUtil.GetFullUserName(op_report_detail.m_source_user_name, op_report_detail.m_source_kindom_id, op_report_detail.m_source_alliance_name, (!string.IsNullOrEmpty(op_report_detail.m_source_alliance_name)));
        string target_name = DataUtil.GetFullUserName(op_report_detail.m_target_user_name, op_report_detail.m_target_kindom_id, op_report_detail.m_target_alliance_name, (!string.IsNullOrEmpty(op_report_detail.m_target_alliance_name)));
        // Incoming reports colour the source red and the target blue; every other category uses
        // the reverse colours.
        if (op_report_detail.m_category == (int)ALLIANCE_ACTION_REPORT.IN_MSG)
        {
            m_ui_container[tran]["from_desc"].labelStyle = LabelStyle.Red24N;
            m_ui_container[tran]["from_lb"].labelStyle = LabelStyle.Red24N;
            m_ui_container[tran]["to_desc"].labelStyle = LabelStyle.Blue24N;
            m_ui_container[tran]["to_lb"].labelStyle = LabelStyle.Blue24N;
        }
        else
        {
            m_ui_container[tran]["from_desc"].labelStyle = LabelStyle.Blue24N;
            m_ui_container[tran]["from_lb"].labelStyle = LabelStyle.Blue24N;
            m_ui_container[tran]["to_desc"].labelStyle = LabelStyle.Red24N;
            m_ui_container[tran]["to_lb"].labelStyle = LabelStyle.Red24N;
        }
        m_ui_container[tran]["from_desc"].text = UiUtil.ConstrainStringSafe(source_name, 13, true);
        m_ui_container[tran]["to_desc"].text = UiUtil.ConstrainStringSafe(target_name, 13, true);

        // These three report types show no result icon; all others show m_al_result_icon_name.
        if (op_report_detail.m_type == (int)ALLIANCE_ACTION_REPORT_TYPE.ASSEMBLE_TYPE_CMD_START ||
            op_report_detail.m_type == (int)ALLIANCE_ACTION_REPORT_TYPE.PUBLISH_ACTION_TYPE_ASSEMBLE_START
            || op_report_detail.m_type == (int)ALLIANCE_ACTION_REPORT_TYPE.DECLARE_WAR_SOLDIER_KILLED
            )
        {
            m_ui_container[tran]["icon_right"].active = false;
        }
        else
        {
            m_ui_container[tran]["icon_right"].active = true;
            m_ui_container[tran]["icon_right"].icon = op_report_detail.m_al_result_icon_name;
        }
    }
    /// <summary>
    /// Static so it can be handed to the scroll list as the bottom-reached callback; the controller
    /// does the paging.
    /// </summary>
    public static void AddMoreReportItem()
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceReports", "action_add_more_item"), new Hashtable());
    }
    /// <summary>
    /// Rebuilds the rows from the longer list with re_pos false, so the list does not jump back to
    /// the top.
    /// </summary>
    private void view_add_more_item(Hashtable map)
    {
        m_report_list = (List<ReportDetail>)map["alliance_report"];
        m_report_total_page = (int)map["report_total_page"];
        m_cur_page = (int)map["cur_page"];
        List<string> item_list = new List<string>();
        for (int i = 0; i < m_report_list.Count; i++)
        {
            item_list.Add("alliance_report_list_item");
        }
        item_list.Add("drag_item");
        m_report_instantobj_list.SetItemListByMaxIdx(item_list, false, false, null, true);
    }

    /// <summary>
    /// After each render this refers to the controller's own list object taken from the map.
    /// </summary>
    private System.Collections.Generic.List<ReportDetail> m_report_list = new System.Collections.Generic.List<ReportDetail>();

    private int m_report_total_page;
    private int m_cur_page;
    /// <summary>
    /// An empty list switches to the no-report tab and leaves page counters and rows unchanged;
    /// otherwise the report tab is shown and the rows are rebuilt.
    /// </summary>
    private void SetReportListDetail(Hashtable map)
    {
        m_report_list = (List<ReportDetail>)map["alliance_report"];
        if (m_report_list.Count > 0)
        {
            m_report_total_page = (int)map["report_total_page"];
            m_cur_page = (int)map["cur_page"];
            m_ui_container["alliance_report_tab"].SetTab();
            bool re_pos = (bool)map["re_pos"];
            List<string> item_list = new List<string>();
            for (int i = 0; i < m_report_list.Count; i++)
            {
                item_list.Add("alliance_report_list_item");
            }
            item_list.Add("drag_item");
            // The extra "drag_item" entry means the list always has one more row than there are
            // reports.
            m_report_instantobj_list.SetItemListByMaxIdx(item_list, re_pos, false, null, true);
        }
        else
        {
            m_ui_container["alliance_no_report_tab"].SetTab();
        }
    }
    /// <summary>
    /// Each tab handler highlights its button and then renders the list the controller just loaded.
    /// </summary>
    private void view_report_all_btn(Hashtable map)
    {
        m_report_btn_group.ClickOnObject(m_ui_container["report_all_btn"].transform);
        SetReportListDetail(map);
    }
    private void view_report_incomming_btn(Hashtable map)
    {
        m_report_btn_group.ClickOnObject(m_ui_container["report_incomming_btn"].transform);
        SetReportListDetail(map);
    }
    private void view_report_outgoing_btn(Hashtable map)
    {
        m_report_btn_group.ClickOnObject(m_ui_container["report_outgoing_btn"].transform);
        SetReportListDetail(map);
    }
    /// <summary>
    /// Only the first active footer among the instantiated rows gets the text, since there is just
    /// one footer.
    /// </summary>
    private void DragReportList()
    {
        List<Transform> lt = m_report_instantobj_list.GetTransfromList();
        foreach (Transform m_transform in lt)
        {
            if (m_transform.name.Contains("drag_item") && m_transform.gameObject.activeSelf)
            {
                m_ui_container[m_transform]["drag_desc"].text = DocmData.GetLabel(38206);// 释放查看下一页
                break;
            }
        }
    }
    /// <summary>
    /// Sets the footer text back when the drag is released.
    /// </summary>
    private void ReleaseReportList()
    {
        List<Transform> lt = m_report_instantobj_list.GetTransfromList();
        foreach (Transform m_transform in lt)
        {
            if (m_transform.name.Contains("drag_item") && m_transform.gameObject.activeSelf)
            {
                m_ui_container[m_transform]["drag_desc"].text = DocmData.GetLabel(38173);// 上拉查看下一页
                break;
            }
        }
    }
    private void AddMoreReportListItem()
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceReport", "action_add_more_item"), new Hashtable());
    }





}
