/*
 * Handles the visit report page of the report window. It sets the drag hint text, and when a
 * load-more result arrives with its refresh flag set, it swaps in the new report list and resizes
 * the visit list to match.
 */
using UnityEngine;
using System;
using System.Collections;
using MiniJSON;

public partial class ReportView : WindowBaseView
{
    public void VisitReportReleaseStatus()
    {
        m_ui_container["visit_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38173);
    }
    private void view_add_more_visit_report(Hashtable hash_param)
    {
        // A false refresh flag leaves both the hint text and the list unchanged.
        bool refresh_flag = (bool)hash_param["refresh_flag"];
        if(refresh_flag)
        {
            m_ui_container["visit_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
            m_detail_report_list = (DetailReportList)hash_param["detail_report_list"];
            m_visit_report_list.SetLayerMaxIdx(m_detail_report_list.m_report_detail_list.Count, false, false);
        }
    }
    private void SetBuffRewardValue(Transform trans, BuffReward buff)
    {
        m_ui_container[trans]["buff_desc"].text = buff.m_name;
    }
}
