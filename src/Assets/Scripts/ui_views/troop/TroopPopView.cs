/*
 * Renders the troop popup. view_refresh_window reads the page state and action set by TroopPopCtl.
 * The send-person and assist pages share the self page with buttons, and OTHER_PAGE uses the other
 * page without them. Each page runs a timer every second that updates the time left and the bar,
 * stops when its page is hidden, and broadcasts the popup's close when time runs out. The file
 * also holds the training prompt view.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TroopPopView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    private ActionDetail m_action;

    private TabGroup m_troop_pop_tab_group = new TabGroup();

    private static string[] needAddWidgetObj = new string[] {
		"self_page",
        "other_page",
        "progress_bar"
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_troop_pop_tab_group.AddTab(m_ui_container["self_page"].transform);
        m_troop_pop_tab_group.AddTab(m_ui_container["other_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        view_refresh_window(hash_param);
		yield break;
	}
  
	public override IEnumerator view_close(Hashtable hash_param)
	{   
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

		yield break;
	}

    private void SetSelfPage(Hashtable hash_param, int page_state)
    {
        // Cancelling before InvokeRepeating keeps repeated refreshes from stacking timers; the
        // first tick comes after 1 s, then every 1 s.
        CancelInvoke("UpdateSelfPage");
        m_troop_pop_tab_group.SetTab("self_page");

        SetPageDetail(m_ui_container["self_page"]);
        SetButtonStatus(m_ui_container["self_page"], page_state);

        InvokeRepeating("UpdateSelfPage", 1, 1.0f);
    }

    /// <summary>
    /// Turns the fraction of time left into the fraction elapsed: with m_time_cost 100 and 25 left,
    /// 0.25 becomes a slider value of 0.75.
    /// </summary>
    private float ConvertSliderValue(float left)
    {
        return 1 - left;
    }

    private void UpdateSelfPage()
    {
        // Once the page is hidden, for example after a switch to the other tab, its timer stops
        // itself.
        if (m_ui_container["self_page"].active == false)
        {
            CancelInvoke("UpdateSelfPage");
            return;
        }

        long total = m_action.m_time_end - TimerManager.GameTime();
        // When the end time is reached the timer stops and the close is broadcast to the
        // controller.
        if (total <= 0)
        {
            CancelInvoke("UpdateSelfPage");
            MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        }
        m_ui_container["self_page"]["info_root"]["progress_bar"].sliderValue = ConvertSliderValue((float)total / (float)m_action.m_time_cost);
        m_ui_container["self_page"]["progress_bar"]["process_val_desc"].text = Util.SecToDHMS(total);
    }

    private void view_refresh_window(Hashtable hash_param)
    {
        int page_state = (int)hash_param["page_state"];
        m_action = (ActionDetail)hash_param["action"];

        // Send-person and assist pages share the self page; SetButtonStatus tells them apart only
        // by the cancel button.
        switch (page_state)
        {
            case (int)POP_PAGE_STATUS.SEND_PERSON_PAGE:
            case (int)POP_PAGE_STATUS.ASSIST_RALLY_WAR_PAGE:
                SetSelfPage(hash_param, page_state);
                break;

            case (int)POP_PAGE_STATUS.OTHER_PAGE:
                SetOtherPage(hash_param);
                break;

            default:
                break;
        }
    }

    private void SetOtherPage(Hashtable hash_param)
    {
        // Same layout as the self page but without any button setup.
        CancelInvoke("UpdateOtherPage");
        m_troop_pop_tab_group.SetTab("other_page");

        SetPageDetail(m_ui_container["other_page"]);

        InvokeRepeating("UpdateOtherPage", 1, 1.0f);
    }

    private void UpdateOtherPage()
    {
        if (m_ui_container["other_page"].active == false)
        {
            CancelInvoke("UpdateOtherPage");
            return;
        }

        long total = m_action.m_time_end - TimerManager.GameTime();
        if (total <= 0)
        {
            CancelInvoke("UpdateOtherPage");
            MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
        }
        m_ui_container["other_page"]["info_root"]["progress_bar"].sliderValue = ConvertSliderValue((float)total / (float)m_action.m_time_cost);
        m_ui_container["other_page"]["progress_bar"]["process_val_desc"].text = Util.SecToDHMS(total);
    }

    /// <summary>
    /// Fills status, owner and destination, then sets the bar and time text at once so the page is
    /// not blank until the first timer tick.
    /// </summary>
    private void SetPageDetail(UITransform parent)
    {
        parent["info_root"]["status_desc"].text = MarchSelectModel.GetMarchStatusLabel(m_action.m_action_status);
        parent["info_root"]["owner_desc"].text = DocmData.GetEscLabel(36006, m_action.m_source_user_name);
        // The server id and coordinates are joined with '&' as the label's arguments, e.g. server
        // 12 at (300, 450) gives "12&300&450".
        parent["info_root"]["destination_desc"].text 
            = DocmData.GetEscLabel(86, (m_action.m_svr_id + "&" + m_action.m_target_crood.m_x.ToString() + '&' + m_action.m_target_crood.m_y.ToString()));

        GameObject destination_desc_go = parent["info_root"]["destination_desc"].gameObject;
        BoxCollider destination_desc_collider = destination_desc_go.GetComponent<BoxCollider>();
        if (destination_desc_collider == null)
        {
            // The collider makes the destination text tappable for action_destination_desc;
            // UpdateWidgetCollider sizes it to the text just set.
            destination_desc_collider = destination_desc_go.AddComponent<BoxCollider>();
        }
        NGUITools.UpdateWidgetCollider(destination_desc_go);

        // Places destination_lb relative to the destination text with a 10 unit gap, since the
        // text width changes with each action.
        UiUtil.SetWidgetLeftRight(parent["info_root"]["destination_lb"].transform, destination_desc_go.transform, 10f, true);

        long total = m_action.m_time_end - TimerManager.GameTime();
        parent["info_root"]["progress_bar"].sliderValue = ConvertSliderValue((float)total / (float)m_action.m_time_cost);
        parent["progress_bar"]["process_val_desc"].text = Util.SecToDHMS(total);
    }

    /// <summary>
    /// Each button has an enabled tab and a "not_" disabled tab. Example: the player's own
    /// INTERCEPT with time left gets detail and cancel enabled but speed-up disabled. A rally war
    /// waiting in RALLY_WAR status allows detail and speed-up but no cancel.
    /// </summary>
    private void SetButtonStatus(UITransform parent, int page_state = (int)POP_PAGE_STATUS.SEND_PERSON_PAGE)
    {
        switch (m_action.m_action_status)
        {
            case (int)ACTION_STATUS.LEFT_TIME:
                parent["detail_btn"].SetTab();
                parent["speed_up_btn"].SetTab();
                if (page_state == (int)POP_PAGE_STATUS.SEND_PERSON_PAGE)
                {
                    parent["cancel_btn"].SetTab();
                }
                else
                {
                    parent["not_cancel_btn"].SetTab();
                }

                if ((m_action.m_action_type == (int)ACTION_EVENT.RALLY_WAR)
                    || (m_action.m_action_type == (int)ACTION_EVENT.INTERCEPT))
                {
                    // SetTab on not_speed_up_btn runs after the one on speed_up_btn, so speed-up
                    // ends up disabled for rally war and intercept actions.
                    parent["not_speed_up_btn"].SetTab();
                }
                break;
            case (int)ACTION_STATUS.ARRIVED:
            case (int)ACTION_STATUS.BATTLING:
            case (int)ACTION_STATUS.SCOUT_REPORTING:
            case (int)ACTION_STATUS.RETURNING:
            case (int)ACTION_STATUS.OCCUPY:
            case (int)ACTION_STATUS.BATTLE_REPORTING:
            case (int)ACTION_STATUS.GAG:
            case (int)ACTION_STATUS.RETURNED:
            case (int)ACTION_STATUS.CREATE_RALLY_WAR:
                parent["not_detail_btn"].SetTab();
                parent["not_speed_up_btn"].SetTab();
                parent["not_cancel_btn"].SetTab();
                break;
            case (int)ACTION_STATUS.RALLY_WAR:
                parent["detail_btn"].SetTab();
                parent["speed_up_btn"].SetTab();
                parent["not_cancel_btn"].SetTab();
                break;
            // An unknown status disables every button and logs the value.
            default:
                parent["not_detail_btn"].SetTab();
                parent["not_speed_up_btn"].SetTab();
                parent["not_cancel_btn"].SetTab();
                UnityEngine.Debug.LogError(" error troop status : " + m_action.m_action_status);
                break;
        }
    }
}

/// <summary>
/// View for the training speed-up prompt; the map must carry "recommend_desc" as a string and
/// "cost_gems" as a boxed int.
/// </summary>
public class TroopTrainingPopView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[] { "error_tab_root", "must_update_tab", "recommend_update_tab", "normal_tab", "fail_to_pay_tab", "must_desc", "recommend_desc", "normal_desc", "fail_to_pay_desc" });

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        if (m_play_tween != null)
        {
            m_play_tween.Play(true);
        }

        string recommend_desc = (string)map["recommend_desc"];
        m_ui_container["recommend_desc"].text = recommend_desc;

        int cost_gems = (int)map["cost_gems"];
        m_ui_container["need_lb"].text = Util.LongValueToCommaString(cost_gems);

        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        yield return false;
    }
}
