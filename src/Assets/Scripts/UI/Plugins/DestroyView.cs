/*
 * Renders the building removal window from the item record and building detail that its controller
 * passes. Two tab groups each show one of two pages. The first picks between removing now and a
 * blocked page, depending on whether any build action is queued. The second picks between using an
 * owned item and buying one. While the window is blocked, a one-second repeating timer counts down
 * to the building's end time; once that passes, it sends the controller a fresh detail so the
 * window renders again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyView : WindowBaseView
{
    /// <summary>
    /// Optional tween on the root; when it is missing, close hides the root directly.
    /// </summary>
    private UIPlayTween play_tween;
    private TabGroup m_destroy_tab_group = new TabGroup();
    private TabGroup m_item_tab_group = new TabGroup();
    private Item m_item_info = new Item();
    private BuildingDetail m_building_detail = new BuildingDetail();

    public DestroyView()
    {
    }

    // Public Functions

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[]{ "win_title", "win_info_desc", "" , "item_icon", "can_destory_tab_root","can_not_destory_tab_root", "buy_and_use_tab_root", 
                "use_tab_root", "time_left",  "time_left_lb", "avail_time_left_lb", "item_info", 
                "own_num_lb", "gem_num", "gem_num_lb" });
        // Each group gets the two pages that refresh_window chooses between.
        m_destroy_tab_group.AddTab(m_ui_container["can_destory_tab_root"].transform);
        m_destroy_tab_group.AddTab(m_ui_container["can_not_destory_tab_root"].transform);
        m_item_tab_group.AddTab(m_ui_container["buy_and_use_tab_root"].transform);
        m_item_tab_group.AddTab(m_ui_container["use_tab_root"].transform);
        play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (play_tween != null) play_tween.Play(true);

        // Both casts need keys that the controller's action_open always adds.
        m_item_info = (Item)map["item_info"];
        m_building_detail = (BuildingDetail)map["building_detail"];

        refresh_window();

        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null)
            play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;
        yield return false;
    }

    public IEnumerator view_refresh(Hashtable map)
    {
        refresh_window();
        yield return false;
    }

    private void refresh_window()
    {
        m_ui_container["win_title"].text = DocmData.GetLabel(40001);
        m_ui_container["win_info_desc"].text = DocmData.GetLabel(40006);

        // Reads the same build list as the controller's handlers, so the page shown matches the
        // button that can act.
        if (ActionModel.GetBuildList().Count > 0)  //no
        {
            m_destroy_tab_group.SetTab(m_ui_container["can_not_destory_tab_root"].transform);
            // Remaining time is end time minus game time; for example, an end of 5000 at game time
            // 4700 shows 300 seconds in day-hour-minute-second form.
            m_ui_container["avail_time_left_lb"].text = DocmData.GetEscLabel(40004, Util.SecToDHMS(m_building_detail.m_end_time - TimerManager.GameTime()));
            // Cancelling first stops repeated refreshes from stacking several countdown timers.
            CancelInvoke("UpdateLackSlotTime");
            InvokeRepeating("UpdateLackSlotTime", 1f, 1f);
        }
        else  //yes
        {
            m_destroy_tab_group.SetTab(m_ui_container["can_destory_tab_root"].transform);
            m_ui_container["time_left_lb"].text = Util.SecToDHMS(m_building_detail.m_remove_time);
            DataUtil.SetBtnInnerInfo(m_ui_container["can_destory_tab_root"]["time_left"].transform);
        }

        if (m_item_info.m_own > 0) //no
        {
            m_item_tab_group.SetTab(m_ui_container["use_tab_root"].transform);
            m_ui_container["own_num_lb"].text = DocmData.GetEscLabel(40005, m_item_info.m_own.ToString());
            DataUtil.SetBtnInnerInfo(m_ui_container["item_info"].transform);
        }
        else //yes
        {
            m_item_tab_group.SetTab(m_ui_container["buy_and_use_tab_root"].transform);
            // Shows the sale price while the item is on sale, and the list price otherwise.
            int price = m_item_info.m_is_sale ? m_item_info.m_sale_price : m_item_info.m_price;
            m_ui_container["gem_num_lb"].text = price.ToString();
            DataUtil.SetBtnInnerInfo(m_ui_container["gem_num"].transform);
        }
    }

    /// <summary>
    /// Runs each second while the blocked page is up. Once the end time is reached, it reloads the
    /// detail from the model and hands it to the controller's action_refresh, which renders the
    /// window again. Until then it only rewrites the countdown label.
    /// </summary>
    private void UpdateLackSlotTime()
    {
        if (m_ui_container[m_trans].active == false)
        {
            CancelInvoke("UpdateLackSlotTime");
        }
        long tmp_time = m_building_detail.m_end_time - TimerManager.GameTime();
        if (tmp_time <= 0)
        {
            m_building_detail = BuildingModel.UpdateBuildingDetail(m_building_detail);
            Hashtable map = new Hashtable();
            map.Add("building_detail", m_building_detail);
            MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_refresh"), map);
        }
        else
        {
            m_ui_container["avail_time_left_lb"].text = DocmData.GetEscLabel(40004, Util.SecToDHMS(tmp_time));
        }
    }
}
