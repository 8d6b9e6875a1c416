/*
 * Renders the promotion window from the brief that IapPromoteCtl passes under "iap_promote":
 * title, description, gem amounts, price, a vertical list of bonus rewards inside a decorate
 * panel, and a countdown. The countdown is set immediately, then refreshed every second. When it
 * runs out, the window closes through IapPromote action_close. If the window becomes inactive
 * first, the timer cancels itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IapPromoteView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;    
    private InstantianObjList m_iap_brief_list = new InstantianObjList();    
    private IapPromoteBrief m_iap_promote;   
    private CameraView m_camera = new CameraView();

    /// <summary>
    /// 初始化
    /// </summary>
    override public void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[]{
            "win_title",
            "decorate_panel",
            "iap_onsale_list_panel",
            "iap_onsale_list_root",
            "time_left_desc",
            "gems_desc",
            "item_value_desc",
            "buy_btn_desc"
        });
        //面板动画        
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_iap_brief_list.Init(m_ui_container["iap_onsale_list_panel"].transform, m_ui_container["iap_onsale_list_root"].transform, null, 1f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        m_camera.Init(m_ui_container["decorate_panel"].transform,  CameraView.ScrollDirection.Vertical);
        // The drag camera's collider is disabled so the decorate panel takes no drag input.
        var dragable_box = m_camera.cur_dragable_camera_sp.gameObject.GetComponent<BoxCollider>();
        dragable_box.enabled = false;
        // Rows are filled lazily by SetIapPromoteBriefInfo as the list lays them out.
        m_iap_brief_list.SetDynamic(SetIapPromoteBriefInfo);                       
    }

    override public IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
        // The tween is optional here; without it the view only activates.
        if(m_play_tween != null)
        {
            m_play_tween.Play(true);
        }
        m_iap_promote = (IapPromoteBrief)map["iap_promote"];        
        m_ui_container["win_title"].text = m_iap_promote.m_name;
        m_ui_container["description"].text = m_iap_promote.m_desc;
        SetIapPromoteBrief();
        // The first tick comes one second after open, which is why SetIapPromoteBrief writes the
        // initial time text itself.
        CancelInvoke("RefreshTimeLeft");
        InvokeRepeating("RefreshTimeLeft", 1f, 1f);        
        yield break;
    }


    /// <summary>
    /// IAP_WINDOW_CLOSE 时会触发
    /// </summary>
    override public IEnumerator view_close(Hashtable map)
    {        
        if(m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }                
        yield break;
    }

    void SetIapPromoteBriefInfo(Transform cur_trans, int idx)
    {
        var reward = m_iap_promote.m_bonus_list[idx];
        // The reward id is prepended to the row name through Util.AddParam.
        cur_trans.name = Util.AddParam(reward.m_id) + cur_trans.name;
        m_ui_container[cur_trans]["iap_onsale_icon"].reward = reward;
        m_ui_container[cur_trans]["iap_onsale_name_lb"].text = reward.m_name;
        m_ui_container[cur_trans]["iap_onsale_cost_lb"].text = reward.m_num.ToString();
    }

    void RefreshTimeLeft()
    {
        // Closing never cancels the timer, so it stops itself once the window is inactive.
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("RefreshTimeLeft");
            return;
        }
        // Remaining seconds are the end time minus game time; zero or less closes the window.
        var decrement = m_iap_promote.m_end_time - TimerManager.GameTime();        
        m_ui_container["time_left_desc"].text = Util.SecToHMS((int)decrement);
        if (decrement <= 0)
        {
            CancelInvoke("RefreshTimeLeft");
            MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_close"), null);
            return; 
        }
    }
    void SetIapPromoteBrief()
    {
        m_ui_container["time_left_desc"].text = Util.SecToHMS((int)(m_iap_promote.m_end_time - TimerManager.GameTime()));
        m_ui_container["gems_desc"].text = m_iap_promote.m_get_gems.ToString();
        m_ui_container["item_value_desc"].text = DocmData.GetEscLabel(37027, m_iap_promote.m_present_gems.ToString());
        m_ui_container["buy_btn_desc"].text = DocmData.GetEscLabel(37002, m_iap_promote.m_price);
        m_iap_brief_list.SetLayerMaxIdx(m_iap_promote.m_bonus_list.Count, true, true);        
        // The camera view is updated after the list is sized so it reflects the new rows.
        m_camera.UpdateView(true, true, false);
    }        
}
