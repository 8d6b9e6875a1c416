/*
 * Renders a promotion detail window. Init prepares widgets, measures the reward row height and
 * hooks SetRewardItem into a vertical reusable list. Open stores the brief from "ipb", fills the
 * price and reward rows and starts a countdown that ticks once per second. The countdown stops
 * itself when the window becomes inactive. On expiry it also closes this window and opens the
 * "Iap" window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IapMoreInformationView : WindowBaseView
{
    private const string c_default_name = "default";
    private UIPlayTween m_play_tween = null;
    private IapPromoteBrief m_ipb;
    private InstantianObjList m_reward_list_panel_inst = new InstantianObjList();
    private Bounds m_item_bounds = new Bounds();
    private Transform m_reward_item = null;
    private long m_end_time = 0;

    /// <summary>
    /// Cap on visible reward rows: 9, or 7 on iPad.
    /// </summary>
    private int m_max_reward_show_num = 9;
    
    private static string[] needAddWidgetObj = new string[]{
        "iap_page",
        "pop_window_frame",
        "time_left_desc",
        "reward_list_panel",
        "reward_list_root",
        "m_bottom_right",
        "m_top_left"
    };
    override public void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);        
        m_ui_container.Prepare(needAddWidgetObj);
        if (Util.IsIpad())
        {
            m_max_reward_show_num = 7;
        }        
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_reward_list_panel_inst.Init(m_ui_container["reward_list_panel"].transform
            , m_ui_container["reward_list_root"].transform
            , null
            , 0.0f
            , 0.0f
            , 1
            , InstantianObjList.ScrollDirection.Vertical
            , false
            );        
        // Row height comes from the first child under the root. With no child, the bounds stay
        // zero.
        if(m_ui_container["reward_list_root"].transform.childCount > 0)
        {
            var t = m_ui_container["reward_list_root"].transform.GetChild(0);
            m_item_bounds = NGUIMath.CalculateRelativeWidgetBounds(t, true);
        }
        // The list calls SetRewardItem with each row's transform and index as it fills rows.
        m_reward_list_panel_inst.SetDynamic(SetRewardItem);        
    }
    override public IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);        
        m_ipb = (IapPromoteBrief)hash_param["ipb"];
        SetIapInfo();        
        yield break;
    }
	
	
	/// <summary>
    /// IAP_WINDOW_CLOSE 时会触发
    /// </summary>
    override public IEnumerator view_close(Hashtable hash_param)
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

    private void SetIapInfo()
    {
        // The old timer is cancelled first so reopening does not stack timers. The first tick
        // comes after 0.01 s, then one per second.
        CancelInvoke("UpdateIapPage");
        InvokeRepeating("UpdateIapPage", 0.01f, 1f);
        m_ui_container["pop_window_frame"]["bg"].icon = DataUtil.GetIconName(IconType.PublicUi, IconSmlType.Big);
        int count = m_ipb.m_bonus_list.Count;        
        m_reward_list_panel_inst.SetDyItemSize();                
        // The list is sized to the number of bonus entries, which SetRewardItem indexes into.
        m_reward_list_panel_inst.SetLayerMaxIdx(count, true, false);
        m_ui_container["buy_btn"]["buy_btn_desc"].text = m_ipb.m_price;        
        DataUtil.SetBtnInnerInfo(m_ui_container["buy_btn"]["gem_info"].transform);
    }

    private float GetListItemLength(int count)
    {
        var item_height = m_item_bounds.size.y;
        float ret;
        if (count < m_max_reward_show_num)
        {
            ret = count * item_height;
        }
        else
        {
            ret = m_max_reward_show_num * item_height + item_height / 2;            
        }
        return ret;
    }
    
    private void UpdateIapPage()
    {
        // Closing only plays the tween and never cancels the timer, so the timer stops itself here
        // once the window is inactive.
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("UpdateIapPage");
            return;
        }
        // Remaining seconds are the end time minus game time, truncated to int for display.
        var decrement = m_ipb.m_end_time - TimerManager.GameTime();
        m_ui_container["time_info"]["time_left_desc"].text = Util.SecToHMS((int)decrement);
        DataUtil.SetBtnInnerInfo(m_ui_container["time_info"].transform);
        // The label is written before the expiry check, so the final tick still updates the text.
        if (decrement <= 0)
        {
            CancelInvoke("UpdateIapPage");
            MsgManager.Broadcast(MsgHelper.Action("IapMoreInformation", "action_close"), null);
            MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), null);
            return; 
        }
    }
    /// <summary>
    /// 设置 reward
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="index"></param>
    private void SetRewardItem(Transform trans, int index)
    {
        // The index comes from the list, which was sized to m_bonus_list.Count in SetIapInfo.
        Reward reward = m_ipb.m_bonus_list[index];
        m_ui_container[trans]["iap_onsale_name_lb"].text = reward.m_name;
        m_ui_container[trans]["iap_onsale_cost_lb"].text = Util.LongValueToCommaString(reward.m_num);
        m_ui_container[trans]["iap_onsale_icon"].reward = reward;
    }
}
