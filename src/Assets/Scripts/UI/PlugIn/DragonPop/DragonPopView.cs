/*
 * Drives a popup that shows one of four dragon pages, chosen by the integer "status" entry of the
 * map passed to view_open. Each page sets the background, icon, title label and one status tab
 * under dragon_status_root. The can-unlock page reads a CheckRequirement from "check_result" to
 * fill resource rows and to pick which button group shows. The unlocking page stores an
 * ActionDetail from "action_detail" and refreshes its countdown and progress bar once a second
 * through InvokeRepeating until the time runs out or its tab is hidden. view_init must run before
 * view_open, because it caches the tween and prepares the container that every page reads.
 */
using UnityEngine;
using System.Collections;

public class DragonPopView : WindowBaseView
{

    /// <summary>
    /// Cached in view_init. When it is absent, view_open skips the tween and view_close hides the
    /// root directly.
    /// </summary>
    private UIPlayTween play_tween;

    private LevelHelpInfo m_help_info;
    /// <summary>
    /// Set only by SetUnlockingPage and read by SetConstructionTime on every tick, so the timer
    /// refresh depends on the unlocking page having been filled first.
    /// </summary>
    private ActionDetail m_building_action;
    public DragonPopView() { }

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_ui_container.Prepare(new string[] { "info_root", "btn_status_root", "title_desc", "dragon_msg", "dragon_icon",
        "dragon_status_root"});
        play_tween = m_trans.GetComponent<UIPlayTween>();
    }


    public override IEnumerator view_open(Hashtable map)
    {
        UiUtil.SetClickable(transform, true);
		Util.SetActive (m_trans, true);
        if (play_tween != null)
        {
            play_tween.Play(true);
        }
        // This unboxing cast throws unless the map holds a boxed int under "status". A value
        // outside 1 to 4 fills no page but still selects a button tab below.
        int status = ((int)map["status"]);

        if (status == 1)
        {
            SetUnlockPage(map);
            
        }
        else if (status == 2)
        {
            SetSvrLockPage(map);
           
        }
        else if (status == 3)
        {
            SetCanUnlockPage(map);
          
        }
        else if (status == 4)
        {
            SetUnlockingPage(map);
          
        }

        // Status 1 selects the ok_btn tab; every other value, including unhandled ones, selects
        // anchor_topright.
        if (status == 1)
            m_ui_container["btn_status_root"]["ok_btn"].SetTab();
        else
            m_ui_container["btn_status_root"]["anchor_topright"].SetTab();

        yield break;
    }

    private void SetUnlockPage(Hashtable map)
    {
        m_ui_container["big_bg"].icon = DataUtil.GetIconName(1001, 32);
        m_ui_container["dragon_icon"].icon = DataUtil.GetIconName(1001, 16);
        m_ui_container["dragon_status_root"]["unlock_dragon_status"].SetTab();
        m_ui_container["title_desc"].text = DocmData.GetLabel(64057);
    }

    private void SetSvrLockPage(Hashtable map)
    {
        m_ui_container["big_bg"].icon = DataUtil.GetIconName(1001, 32);
        m_ui_container["dragon_icon"].icon = DataUtil.GetIconName(1001, 18);
        m_ui_container["dragon_status_root"]["svr_lock_dragon_status"].SetTab();
        m_ui_container["title_desc"].text = DocmData.GetLabel(64011);
    }

    private void SetCanUnlockPage(Hashtable map)
    {
        UITransform can_unlock_dragon_status = m_ui_container["dragon_status_root"]["can_unlock_dragon_status"];
        can_unlock_dragon_status.SetTab();

        m_ui_container["big_bg"].icon = DataUtil.GetIconName(1001, 32);
        m_ui_container["dragon_icon"].icon = DataUtil.GetIconName(1001, 18);
        m_ui_container["title_desc"].text = DocmData.GetLabel(64011);

        // The cast expects the caller to have stored a CheckRequirement under "check_result". Its
        // require list drives the rows and its result code picks the buttons.
        CheckRequirement result = (CheckRequirement)map["check_result"];

        can_unlock_dragon_status["resource_req_list"].active = false;
        can_unlock_dragon_status["resource_req_list"].selfActive = true;

        // Counts only the requirements that are displayed. For a list of resource, some other
        // type, item, the item goes to slot 1, not slot 2.
        int index = 0;
        for (int i = 0; i < result.m_require_list.Count; i++)
        {
            Requirement requir = result.m_require_list[i];
            // Built from index rather than i, so skipped requirement types leave no gap in the row
            // names.
            string goods_name = Util.AddParam(index) + "requirement_item";
            if (requir.m_type == (int)REQUIREMENT_TYPE.USER_RESOURCE
                || requir.m_type == (int)REQUIREMENT_TYPE.RESOURCE
                || requir.m_type == (int)REQUIREMENT_TYPE.ITEM
                )
            {
                
                UITransform requirement_item = can_unlock_dragon_status["resource_req_list"][goods_name];
                requirement_item.active = true;
                requirement_item["item_icon_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, requir.m_id);
                if (requir.m_meeted)
                {
                    requirement_item["requirement_item_status"]["no_meet_status"].active = false;
                    // A met row shows the owned and required amounts through one escaped label
                    // template. An unmet row splits them across two labels that are placed side by
                    // side below.
                    requirement_item["requirement_item_status"]["meet_status"]["item_resource_lb"].text = DocmData.GetEscLabel(8, Util.LongValueToString(requir.m_own, 1) + "&" + Util.LongValueToString(requir.m_require, 1));
                }
                else
                {
                    requirement_item["requirement_item_status"]["meet_status"].active = false;
                    requirement_item["requirement_item_status"]["no_meet_status"]["item_resource_lb"].text = Util.LongValueToString(requir.m_own, 1);
                    requirement_item["requirement_item_status"]["no_meet_status"]["r_lb"].text = "/" + Util.LongValueToString(requir.m_require, 1);
                    // Positions the "/required" label against the owned-amount label with a gap of
                    // 0, so the two labels read as one owned/required value whatever the width of
                    // the owned text.
                    UiUtil.SetWidgetLeftRight(requirement_item["requirement_item_status"]["no_meet_status"]["item_resource_lb"].transform,
                                    requirement_item["requirement_item_status"]["no_meet_status"]["r_lb"].transform,
                                    0);
                }
                
                requirement_item["item_icon_sp"].limit_relative_size = 0.7f;

                ++index;
            }
        }

        can_unlock_dragon_status["btn_status_root"]["instant_unlock_btn"]["gem_lb"].text = Util.LongValueToCommaString(result.m_max_gem_cost);
        
        // Both shortage codes show the lack-of-resources buttons. Only NO_EXCEPTION shows the
        // unlock button together with its duration. Any other code falls back to the
        // lack-of-resources state and logs an error.
        if (result.m_check_result == (int)CHECK_EXCEPTION.GEM_NOT_ENOUGH || result.m_check_result == (int)CHECK_EXCEPTION.RESOURCE_NOT_ENOUGH)
        {                    
            can_unlock_dragon_status["btn_status_root"]["can_unlock_status"].active = false;
            can_unlock_dragon_status["btn_status_root"]["lack_resources_status"].active = true;           
        }
        else if (result.m_check_result == (int)CHECK_EXCEPTION.NO_EXCEPTION)
        {            
            can_unlock_dragon_status["btn_status_root"]["can_unlock_status"].active = true;
            can_unlock_dragon_status["btn_status_root"]["lack_resources_status"].active = false;
            can_unlock_dragon_status["btn_status_root"]["can_unlock_status"]["time_lb"].text = Util.SecToDHMS(result.m_time); 
        }
        else
        {
            can_unlock_dragon_status["btn_status_root"]["can_unlock_status"].active = false;
            can_unlock_dragon_status["btn_status_root"]["lack_resources_status"].active = true;
            Debug.LogError("Fuck Data!");
        }
    }

    private void SetUnlockingPage(Hashtable map)
    {
        m_ui_container["dragon_status_root"]["unlocking_dragon_status"].SetTab();

        m_ui_container["big_bg"].icon = DataUtil.GetIconName(1001, 32);
        m_ui_container["dragon_icon"].icon = DataUtil.GetIconName(1001, 18);

        m_building_action = (ActionDetail)map["action_detail"];

        m_ui_container["title_desc"].text = DocmData.GetLabel(64011);

        // Draws the first frame at once, because InvokeRepeating waits one second before its first
        // call. Cancelling first keeps a reopened page from stacking a second repeating call.
        SetConstructionTime();
        CancelInvoke("UpdateUpgradingTime");
        InvokeRepeating("UpdateUpgradingTime", 1.0f, 1.0f);
    }

    private bool SetConstructionTime()
    {
        Transform constuction_status = m_ui_container["dragon_status_root"]["unlocking_dragon_status"].transform;

        bool is_out_of_date = false;
        // Remaining seconds. This reaches zero or goes negative once the end time has passed,
        // which marks the action as out of date.
        long lefttime_time = m_building_action.m_time_end - TimerManager.GameTime();
        if (lefttime_time <= 0)
        {
            is_out_of_date = true;
        }

        // The button type switches on exactly one of the three status roots. The purple foreground
        // sprite is set only for FREE.
        int button_type = ActionModel.GetActionButtonType(m_building_action);

        if (button_type == (int)ACTION_BUTTON_TYPE.FREE)
        {
            m_ui_container[constuction_status]["speed_up_status_root"].active = false;
            m_ui_container[constuction_status]["free_status_root"].active = true;
            m_ui_container[constuction_status]["help_status_root"].active = false;
            m_ui_container[constuction_status]["progress_bar"]["Foreground"].sprite = "progressbar_purple";
        }
        else if (button_type == (int)ACTION_BUTTON_TYPE.HELP)
        {
            m_ui_container[constuction_status]["speed_up_status_root"].active = false;
            m_ui_container[constuction_status]["free_status_root"].active = false;
            m_ui_container[constuction_status]["help_status_root"].active = true;
        }
        else
        {
            m_ui_container[constuction_status]["speed_up_status_root"].active = true;
            m_ui_container[constuction_status]["free_status_root"].active = false;
            m_ui_container[constuction_status]["help_status_root"].active = false;
        }

        m_ui_container[constuction_status]["span_time"]["time_desc"].text = Util.SecToDHMS(lefttime_time);
        // Fraction of time elapsed. For example, with m_time_cost 600 and 150 seconds left, the
        // slider reads 1 - 150/600 = 0.75.
        m_ui_container[constuction_status]["span_time"]["progress_bar"].sliderValue = 1.0f * (1.0f - 1.0f * lefttime_time / m_building_action.m_time_cost);

        return is_out_of_date;
    }

    private void UpdateUpgradingTime()
    {
        // Stops the repeat once the unlocking tab is no longer active. This tick still refreshes
        // the labels once more.
        if (m_ui_container["dragon_status_root"]["unlocking_dragon_status"].active == false)
        {
            CancelInvoke("UpdateUpgradingTime");
        }

        bool is_out_of_date = SetConstructionTime();

        if (is_out_of_date)
        {
            CancelInvoke("UpdateUpgradingTime");
        }
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // The collider that SetClickable returns is enabled again right after the view is made
        // unclickable.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        

        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            // With no tween to play the view out, the root is hidden directly.
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }


}
