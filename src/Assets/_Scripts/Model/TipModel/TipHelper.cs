/*
 * Shows queued tips one at a time: after login, LateUpdate runs PopTips every frame, which takes
 * TipModel's top tip, holds it back until the previous tip's stay time has passed, then starts
 * StartTips. StartTips closes any open tip, waits the tip's delay, broadcasts an open and removes
 * the tip from the queue. Static fields hold the last pop time and the last tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TipHelper : MonoBehaviour
{
    static float m_last_pop_tips_time = 0;
    static TipDetail m_cur_detail = new TipDetail();
    static TipDetail m_last_tip_detail = new TipDetail();

    void LateUpdate()
    {
        if(CityModel.IsAgeChanging())
        {
            TipModel.Clear();
        }
        if(DataManager.LoginOver)
        {
            PopTips();
            TipModel.ReScheduleDelayTips();
        }
    }

    void PopTips()
    {
        // 任务悬赏弹窗时候提示窗口不能显示
        if (PopWindowModel.HasPopWindow("TaskEncourage") || WindowManager.GetAtive("TaskEncourage")) return;

        m_cur_detail = TipModel.GetTopTips();
        if (m_cur_detail == null) return;
        
        float gap_time = Time.realtimeSinceStartup - m_last_pop_tips_time;
        float stay_time = 0;
        // A tip with the same content and tip type as the previous one waits m_offset_time less:
        // last stay 3 s with offset 1 s lets a same-type tip pop after 2 s, and any other tip
        // after 3 s.
        if (m_cur_detail.m_content_type == m_last_tip_detail.m_content_type 
            && m_cur_detail.m_tip_type == m_last_tip_detail.m_tip_type)
        {
            stay_time = TipModel.m_offset_time;
        }
        if(gap_time < m_last_tip_detail.m_stay_time - stay_time) return;
        m_last_pop_tips_time = Time.realtimeSinceStartup;
        m_last_tip_detail = m_cur_detail;
        StartCoroutine("StartTips");
    }

    IEnumerator StartTips()
    {
        Hashtable param = new Hashtable();
        param.Add("immedate", true);
        MsgManager.Broadcast(MsgHelper.Action("Tip","action_close"),param);
        
        if (m_cur_detail.m_delay_time > 0)
        {
            yield return new WaitForSeconds(m_cur_detail.m_delay_time);
        }
        Hashtable hash = new Hashtable();
        hash.Add("tip_detail", m_cur_detail);
        MsgManager.Broadcast(MsgHelper.Action("Tip","action_open"),hash);

        TipModel.RemoveTopTips();
    }
}
