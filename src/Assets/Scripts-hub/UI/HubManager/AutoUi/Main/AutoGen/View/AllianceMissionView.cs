/*
 * Drives the alliance mission window, which has two pages: a mission detail page and an alliance
 * member page. Each page also has an in-window mission tab and a history tab. Every entry point
 * receives a Hashtable, and the EventDetail under "mission_detail" is kept in m_missiob_detail so
 * later builders and list callbacks can read it. The detail builders create rows for goals,
 * rewards, score rules and members, then stack them vertically. A once-per-second countdown
 * (UpdateEventDetailPage) asks the "AllianceMission" controller for fresh data when the start or
 * end time passes. Every entry point cancels that countdown first, so repeated calls never stack a
 * second timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0219
#pragma warning disable 0414

public class AllianceMissionView : WindowBaseView {

    private UIPlayTween m_play_tween;
    private ButtonGroup m_mission_btn_group = new ButtonGroup();
    private TabGroup m_mission_tab_group = new TabGroup();
    private TabGroup m_mission_page_tab_group = new TabGroup();
    private TabGroup m_mission_status_group = new TabGroup();
    private TabGroup m_history_status_group = new TabGroup();
    private CameraView m_mission_detail_scroll_view = new CameraView();
    private DynamicScrollObjList m_history_list_panel_inst = new DynamicScrollObjList();

    /// <summary>
    /// Shared mission data: written by SetEventDetailPage and SetMissionTabStatus, and read by
    /// every builder, the countdown and SetMemberListItem. The member page reads it without
    /// replacing it, so it shows whatever mission was stored last.
    /// </summary>
    private EventDetail m_missiob_detail = new EventDetail();
    private InstantianObjList m_member_list_panel_inst = new InstantianObjList();
    /// <summary>
    /// Backing data for the history list; SetHistoryItemValue indexes it with the list index minus
    /// one, because list index 0 is a header row.
    /// </summary>
    private List<PlayerBrief> m_alliance_member_list = new List<PlayerBrief>();

    /// <summary>
    /// Widget roots that m_ui_container must prepare in view_init before any of the lookups below
    /// resolve.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "event_list_page", "mission_detail_page", "alliance_member_page", 
        "alliance_mission_tab_group", "mission_tab_group", "mission_tab_status", 
        "history_tab_status", "progress_bar"};
    public override void view_init(Hashtable hash_param)
    {
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween animates the window's own object: view_open plays it forward and view_close
        // plays it backward.
        m_play_tween.tweenTarget = m_trans.gameObject;

        // page group
        m_mission_page_tab_group.AddTab(m_ui_container["mission_detail_page"].transform);
        m_mission_page_tab_group.AddTab(m_ui_container["alliance_member_page"].transform);

        //mission detail page
        m_mission_btn_group.AddButtonInGroup(m_ui_container["alliance_mission_tab_group"]["alliance_detail_tab_btn"].transform);
        m_mission_btn_group.AddButtonInGroup(m_ui_container["alliance_mission_tab_group"]["alliance_goal_tab_btn"].transform);
        m_mission_btn_group.AddButtonInGroup(m_ui_container["alliance_mission_tab_group"]["alliance_member_tab_btn"].transform);

        m_mission_tab_group.AddTab(m_ui_container["mission_tab_group"]["mission_tab_status"].transform);
        m_mission_tab_group.AddTab(m_ui_container["mission_tab_group"]["history_tab_status"].transform);

        m_mission_status_group.AddTab(m_ui_container["mission_tab_status"]["have_mission_status"].transform);
        m_mission_status_group.AddTab(m_ui_container["mission_tab_status"]["no_mission_status"].transform);
        // history status group
        m_history_status_group.AddTab(m_ui_container["history_tab_status"]["have_history_status"].transform);
        m_history_status_group.AddTab(m_ui_container["history_tab_status"]["have_no_history_status"].transform);

        m_mission_detail_scroll_view.Init(m_ui_container["mission_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        // The member list creates no rows here; SetAllianceMemberPage sets the row count later,
        // and SetMemberListItem fills each row by index.
        m_member_list_panel_inst.Init(m_ui_container["alliance_member_page"]["member_list_panel"].transform,
                                      m_ui_container["alliance_member_page"]["member_list_root"].transform, null, 0, 0,
                                      1, InstantianObjList.ScrollDirection.Vertical, false);
        m_member_list_panel_inst.SetDynamic(SetMemberListItem);

        // SetHistoryItemValue is registered here as the fill callback for every row built later by
        // SetItemListByMaxIdx in SetHistoryTabStatus.
        m_history_list_panel_inst.Init(m_ui_container["history_list_panel"].transform, 
                                       m_ui_container["history_list_panel"]["history_list_root"].transform,
                                       SetHistoryItemValue, DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // Clears the page tab first, so neither page remains visible if page_state matches neither
        // case below.
        m_mission_page_tab_group.SetTab((Transform)null);

        // hash_param must contain "page_state" as a boxed int; a missing key makes the unboxing
        // throw.
        MISSION_PAGE page_state = (MISSION_PAGE)(int)hash_param["page_state"];

        switch (page_state)
        {
            case MISSION_PAGE.MISSION_DETAIL_PAGE:
                SetEventDetailPage(hash_param);
                break;
            case MISSION_PAGE.ALLI_MEMBER_PAGE:
                SetAllianceMemberPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Makes the window unclickable while it closes; if a collider is returned, it is turned
        // back on so it can block input during the closing tween.
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        // Without a tween the window cannot animate out, so it is hidden at once instead.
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

    /// <summary>
    /// All three sub-tab buttons rebuild the whole detail page; the "page" entry in hash_param
    /// decides which sub-tab is shown.
    /// </summary>
    public void view_alliance_detail_tab_btn(Hashtable hash_param)
    {
        SetEventDetailPage(hash_param);
    }

    public void view_alliance_goal_tab_btn(Hashtable hash_param)
    {
        SetEventDetailPage(hash_param);
    }

    public void view_alliance_member_tab_btn(Hashtable hash_param)
    {
        SetEventDetailPage(hash_param);
    }

    private void SetEventDetailPage(Hashtable hash_param)
    {
        // Stops any running countdown before a new one may be started below, so timers never pile
        // up.
        CancelInvoke("UpdateEventDetailPage");

        m_mission_page_tab_group.SetTab("mission_detail_page");
        m_mission_tab_group.SetTab("mission_tab_status");
        m_ui_container["alliance_mission_tab_group"].active = false;
        m_ui_container["mission_detail_page"]["window_title_desc"].text = DocmData.GetLabel(28328);
  
        // hash_param must carry "mission_detail"; the cast would fail for any other type.
        m_missiob_detail = (EventDetail)hash_param["mission_detail"];
        // An id of -1 means there is no mission: the else branch hides both header variants and
        // shows the no-mission state.
        if (m_missiob_detail.m_basic.m_id != -1L)
        {
            m_ui_container["mission_detail_page"]["event_status_root"]["have_event_top_status"].SetTab();      
            m_mission_status_group.SetTab(m_ui_container["mission_tab_status"]["have_mission_status"].transform);

            // The progress bar takes the goal thresholds in list order. For example, goals at
            // 1,000, 5,000 and 20,000 with a score of 6,000 pass [1000, 5000, 20000] and 6000.
            List<EventReward> goals_list = m_missiob_detail.m_goal_reward;
            List<int> goal_score = new List<int>();
            for (int i = 0; i < goals_list.Count; i++)
            {
                goal_score.Add(goals_list[i].m_to);
            }

            long cur_point = m_missiob_detail.m_result.m_score;
            Transform progress_bar = m_ui_container["have_event_top_status"]["goal_root"]["point_progress_bar"].transform;
            m_ui_container["have_event_top_status"]["goal_root"]["cur_points"].text = Util.LongValueToCommaString(cur_point);
            SetProgressBar(progress_bar, goal_score, cur_point);       

            // If "page" is absent, the page defaults to 0. A value that matches no
            // MISSION_TAB_PAGE case selects no button and no sub-tab.
            int tab_page = 0;
            if (hash_param.ContainsKey("page"))
            {
                tab_page = (int)hash_param["page"];
            }
            switch (tab_page)
            {
                case (int)MISSION_TAB_PAGE.DETAIL:
                    m_mission_btn_group.ClickOnObject(m_ui_container["alliance_detail_tab_btn"].transform);
                    m_ui_container["have_mission_status"]["info_root"].SetTab();
                    SetMissionInfoRootValue(hash_param);
                    break;
                case (int)MISSION_TAB_PAGE.GOAL:
                    m_mission_btn_group.ClickOnObject(m_ui_container["alliance_goal_tab_btn"].transform);
                    m_ui_container["have_mission_status"]["goals_rewards_root"].SetTab();
                    SetMissionGoalRootValue(hash_param);
                    break;
                case (int)MISSION_TAB_PAGE.MEMBER:
                    m_mission_btn_group.ClickOnObject(m_ui_container["alliance_member_tab_btn"].transform);
                    m_ui_container["have_mission_status"]["alliance_member_root"].SetTab();
                    SetMemberInfoRoot(hash_param);
                    break;
            }           
            // Moves the content's top-left anchor to the header variant now in use, so the content
            // starts right under a header whose height differs between the two states.
            m_ui_container["mission_detail_page"]["content"]["top_left"].transform.position
                = m_ui_container["mission_detail_page"]["header"]["have_event_top_status"]["top_left"].transform.position;           
        }
        else
        {
            m_ui_container["mission_detail_page"]["event_status_root"]["no_event_top_status"].active = false;
            m_ui_container["mission_detail_page"]["event_status_root"]["have_event_top_status"].active = false;

            m_mission_status_group.SetTab(m_ui_container["mission_tab_status"]["no_mission_status"].transform);
            m_ui_container["mission_detail_page"]["content"]["top_left"].transform.position
                = m_ui_container["mission_detail_page"]["header"]["no_event_top_status"]["top_left"].transform.position;
        }
        // Called only after all content is built, so the scroll view measures the final layout.
        m_mission_detail_scroll_view.UpdateView(true, false, true);
    }

    private void SetMissionInfoRootValue(Hashtable hash_param)
    {
        EventBrief mission_brief = m_missiob_detail.m_basic;      
        long time_left = 0;
        // Status 1 counts down to m_end_time and status 0 counts down to m_begin_time. Any other
        // status leaves time_left at 0, which still passes the check below and starts the timer.
        if (mission_brief.m_event_status == 1)
        {
            m_ui_container["time_root"]["end_status"].SetTab();
            time_left = mission_brief.m_end_time - TimerManager.GameTime();
            m_ui_container["time_root"]["end_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);
        }
        else if (mission_brief.m_event_status == 0)
        {
            m_ui_container["time_root"]["start_status"].SetTab();
            time_left = mission_brief.m_begin_time - TimerManager.GameTime();
            m_ui_container["time_root"]["start_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);
        }

        // A negative time_left means the deadline has already passed, so no countdown is started.
        // The first tick comes after 1 second, then one tick every second.
        if (time_left >= 0)
        {
            InvokeRepeating("UpdateEventDetailPage", 1, 1);
        }

        m_ui_container["info_root"]["event_icon"].icon = AllianceModel.GetSelfAlliance().m_flag_big_icon_name;

        SetGuideInfoRoot(hash_param);

        long cur_point = m_missiob_detail.m_result.m_score;
        // Label 28347 is used for scores above 1, and 28346 for 1, 0 or less. For example, a score
        // of 1 gives 28346, and a score of 1500 gives 28347 with "1,500".
        if (cur_point > 1)
        {
            m_ui_container["info_root"]["point_root"]["point_desc"].text = DocmData.GetEscLabel(28347, Util.LongValueToCommaString(cur_point));
        }
        else
        {
            m_ui_container["info_root"]["point_root"]["point_desc"].text = DocmData.GetEscLabel(28346, Util.LongValueToCommaString(cur_point));
        }

        // The description is sized and laid out only after all its texts are set, because the
        // sizes depend on the text.
        UiUtil.SetBackgroundHeight(m_ui_container["info_root"]["desc1"].transform, m_ui_container["info_root"]["cue_sp"].transform, 24, 4);

        UiUtil.SetWidgetUpDown(m_ui_container["info_root"]["time_point_root"].transform, m_ui_container["info_root"]["desc_root"].transform, 0, true);
        UiUtil.SetWidgetUpDown(m_ui_container["info_root"]["event_info_root"].transform, m_ui_container["info_root"]["guide_root"].transform, 0, true);
    }

    private void SetMissionGoalRootValue(Hashtable hash_param)
    {
        m_ui_container["goals_rewards_root"]["goals_rewards_info_desc"].text = DocmData.GetLabel(28337);
        List<EventReward> goal_reward = m_missiob_detail.m_goal_reward;
        ObjInstantian goal_list = new ObjInstantian();
        List<Transform> goal_list_trans = new List<Transform>();
        Transform goal_list_root = m_ui_container["goals_rewards_root"]["goal_list_root"].transform;
        goal_list.Init(goal_list_root, 0, 0, 1, false);
        // Rows are created to match the goal count, so goal_list_trans[i] lines up with
        // goal_reward[i].
        goal_list.Instantiate(goal_reward.Count, ref goal_list_trans, true);
        for (int i = 0; i < goal_reward.Count; i++)
        {
            EventReward cur_item = goal_reward[i];
            goal_list_trans[i].localScale = Vector3.one;
            Transform cur_tran = goal_list_trans[i];
            // The label receives two "&"-separated values: the 1-based goal number and its
            // threshold. For example, the second goal at 50000 gives "2&50,000".
            m_ui_container[cur_tran]["goal_desc"].text = DocmData.GetEscLabel(28338, (i + 1) + "&" + cur_item.m_to.ToString("n0"));
            SetGoalRewardItem(cur_tran, cur_item, i);
            UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["reward_desc_root"].transform, m_ui_container[cur_tran]["reward_list_root"].transform, 0, true);

            // The first row is placed under the title with a gap of 2; each later row is placed
            // under the row before it with the same gap.
            if (i == 0)
            {
                UiUtil.SetWidgetUpDown(m_ui_container["goals_rewards_root"]["title_root"].transform, cur_tran, 2, true);
            }
            if (i > 0)
            {
                Transform last_tran = goal_list_trans[i - 1];
                UiUtil.SetWidgetUpDown(last_tran, cur_tran, 2, true);
            }
        }
        UiUtil.SetBackgroundHeight(m_ui_container["title_root"]["goals_rewards_info_desc"].transform, m_ui_container["title_root"]["title_bg"].transform, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["title_root"].transform, m_ui_container["goal_list_root"].transform, 0, true);
    }

    private void SetTimeTransPos()
    {
        Transform time_root = m_ui_container["time_root"].transform;
        // Measures time_root's content in its own local space. Setting x to minus the bounds'
        // center x moves the visual center onto the parent's origin; for example, a center of 40
        // gives a local x of -40.
        Bounds time_root_bounds = NGUIMath.CalculateRelativeWidgetBounds(time_root, false);
        Vector3 time_root_pos = time_root.localPosition;
        time_root_pos.x = -1 * time_root_bounds.center.x;
        time_root.localPosition = time_root_pos;
    }

    private void UpdateEventDetailPage()
    {
        // Stops itself once the mission tab is no longer shown, so the timer never updates a
        // hidden page.
        if (!m_ui_container["mission_detail_page"]["mission_tab_status"].active)
        {
            CancelInvoke("UpdateEventDetailPage");
            return;
        }

        EventBrief mission_brief = m_missiob_detail.m_basic;
        long time_left = 0;
        if (mission_brief.m_event_status == 1)
        {
            time_left = mission_brief.m_end_time - TimerManager.GameTime();
            m_ui_container["time_root"]["end_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);

            // When the countdown reaches zero, the timer asks the controller for new mission data
            // and stops. A later SetEventDetailPage or SetMissionTabStatus call may start a new
            // countdown.
            if (time_left <= 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_refresh_mission_detail"), null);
                CancelInvoke("UpdateEventDetailPage");
            }
        }
        else if (mission_brief.m_event_status == 0)
        {
            time_left = mission_brief.m_begin_time - TimerManager.GameTime();
            m_ui_container["time_root"]["start_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);

            if (time_left <= 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_refresh_mission_detail"), null);
                CancelInvoke("UpdateEventDetailPage");
            }
        }
    }

    /// <summary>
    /// Rebuilds the detail page from a fresh hash_param, which must contain "mission_detail" and
    /// may contain "page".
    /// </summary>
    private void view_refresh_mission_detail(Hashtable hash_param)
    {
        m_mission_page_tab_group.SetTab("mission_detail_page");
        m_ui_container["alliance_mission_tab_group"].active = false;
        SetEventDetailPage(hash_param);
    }

    public void view_alliance_mission_tab_btn(Hashtable hash_param)
    {
        SetMissionTabStatus(hash_param);
    }

    public void view_solo_history_tab_btn(Hashtable hash_param)
    {
        SetHistoryTabStatus(hash_param);
    }

    private void SetMissionTabStatus(Hashtable hash_param)
    {
        CancelInvoke("UpdateEventDetailPage");

        // Selects the tab button by name and switches to the mission tab before the data is read.
        m_mission_btn_group.ClickOnObject("alliance_mission_tab_btn");
        m_mission_tab_group.SetTab("mission_tab_status");

        m_missiob_detail = (EventDetail)hash_param["mission_detail"];
        SetMissiontScrollView(hash_param);
        m_mission_detail_scroll_view.UpdateView(true, false, true);
    }

    private void SetMissiontScrollView(Hashtable hash_param)
    {
        // The mission section is shown only for a valid id with status 0 or 1. Every other case
        // falls through to the no-mission state at the end.
        if (m_missiob_detail.m_basic.m_id != EventBrief.INVALID_ID)
        {
            if (m_missiob_detail.m_basic.m_event_status == 1 || m_missiob_detail.m_basic.m_event_status == 0)
            {
                m_mission_status_group.SetTab(m_ui_container["mission_tab_status"]["have_mission_status"].transform);
                SetMissionInfoRoot(hash_param);
                SetGoalsRewards(hash_param);
                SetMemberInfoRoot(hash_param);

                // When the score exceeds the highest goal, the members section moves above the
                // goals (info, members, goals); otherwise the order is info, goals, members.
                // Sections are 32 apart.
                if (m_missiob_detail.m_result.m_score > m_missiob_detail.m_max_goal_point)
                {
                    UiUtil.SetWidgetUpDown(m_ui_container["info_root"].transform, m_ui_container["alliance_member_root"].transform, 32, true); 
                    UiUtil.SetWidgetUpDown(m_ui_container["alliance_member_root"].transform, m_ui_container["goals_rewards_root"].transform, 32, true);
                    return;
                }
                else
                {
                    UiUtil.SetWidgetUpDown(m_ui_container["info_root"].transform, m_ui_container["goals_rewards_root"].transform, 32, true);
                    UiUtil.SetWidgetUpDown(m_ui_container["goals_rewards_root"].transform, m_ui_container["alliance_member_root"].transform, 32, true);
                    return;
                }
            }
        }
        // Reached for an invalid id, or for a valid id whose status is neither 0 nor 1.
        m_mission_status_group.SetTab(m_ui_container["mission_tab_status"]["no_mission_status"].transform);
    }

    private void SetMissionInfoRoot(Hashtable hash_param)
    {
        EventBrief mission_brief = m_missiob_detail.m_basic;      
        long time_left = 0;
        if (mission_brief.m_event_status == 1)
        {
            m_ui_container["time_root"]["end_status"].SetTab();
            time_left = mission_brief.m_end_time - TimerManager.GameTime();
            m_ui_container["time_root"]["end_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);
        }
        else if (mission_brief.m_event_status == 0)
        {
            m_ui_container["time_root"]["start_status"].SetTab();
            time_left = mission_brief.m_begin_time - TimerManager.GameTime();
            m_ui_container["time_root"]["start_status"]["time_desc"].text = Util.SecToDHMS((int)time_left);
        }
        // Centers the time row after its text is set, because the width depends on the text.
        SetTimeTransPos();
        if (time_left >= 0)
        {
            InvokeRepeating("UpdateEventDetailPage", 1, 1);
        }

        SetGuideInfoRoot(hash_param);

        long cur_point = m_missiob_detail.m_result.m_score;
        if (cur_point > 1)
        {
            m_ui_container["info_root"]["point_root"]["point_desc"].text = DocmData.GetEscLabel(28347, Util.LongValueToCommaString(cur_point));
        }
        else
        {
            m_ui_container["info_root"]["point_root"]["point_desc"].text = DocmData.GetEscLabel(28346, Util.LongValueToCommaString(cur_point));
        }

        UiUtil.SetWidgetUpDown(m_ui_container["info_root"]["event_info_root"].transform, m_ui_container["info_root"]["guide_root"].transform, 0, true);
    }

    private void SetProgressBar(Transform trans, List<int> goals_list, long get_point = 0)
    {
        MyOffsetProgress continue_days_progress = m_ui_container[trans]["point_progress_bar"].transform.GetComponent<MyOffsetProgress>();
        continue_days_progress.InitProgress(goals_list, get_point);
    }

    private void SetGuideInfoRoot(Hashtable hash_param)
    {
        List<EventScoreRule> guid_list = m_missiob_detail.m_score_rule;
        // Each score-rule row is 74 high. The list is rebuilt on every call, with one row per
        // entry in m_score_rule.
        float root_height = 74;
        ObjInstantian mission_list = new ObjInstantian();
        List<Transform> mission_list_trans = new List<Transform>();
        Transform mission_list_root = m_ui_container["guide_info_root"]["list_root"].transform;
        mission_list.Init(mission_list_root, root_height, 1, 1, false);
        mission_list.Instantiate(guid_list.Count, ref mission_list_trans, true);
        for (int i = 0; i < guid_list.Count; i++)
        {
            EventScoreRule cur_item = guid_list[i];
            mission_list_trans[i].localScale = Vector3.one;
            Transform cur_tran = mission_list_trans[i];
            m_ui_container[cur_tran]["name_desc"].text = cur_item.m_desc;
            // Uses the same label choice as the total score: above 1 gives 28347, otherwise 28346.
            if (cur_item.m_score > 1)
            {
                m_ui_container[cur_tran]["point_desc"].text = DocmData.GetEscLabel(28347, cur_item.m_score.ToString("n0"));
            }
            else
            {
                m_ui_container[cur_tran]["point_desc"].text = DocmData.GetEscLabel(28346, cur_item.m_score.ToString("n0"));
            }
            // Passes the row index to SetShadowItemDepth for each row's line sprite.
            UiUtil.SetShadowItemDepth(m_ui_container[cur_tran]["line_sp"].transform, i);
        }
        UiUtil.SetWidgetUpDown(m_ui_container["guide_info_root"]["title_root"].transform, m_ui_container["guide_info_root"]["list_root"].transform, 0, true);
    }

    private void SetGoalsRewards(Hashtable hash_param)
    {
        m_ui_container["goals_rewards_root"]["goals_rewards_info_desc"].text = DocmData.GetLabel(28337);
        List<EventReward> goal_reward = m_missiob_detail.m_goal_reward;
        ObjInstantian goal_list = new ObjInstantian();
        List<Transform> goal_list_trans = new List<Transform>();
        Transform goal_list_root = m_ui_container["goals_rewards_root"]["goal_list_root"].transform;
        goal_list.Init(goal_list_root, 0, 0, 1, false);
        goal_list.Instantiate(goal_reward.Count, ref goal_list_trans, true);
        for (int i = 0; i < goal_reward.Count; i++)
        {
            EventReward cur_item = goal_reward[i];
            goal_list_trans[i].localScale = Vector3.one;
            Transform cur_tran = goal_list_trans[i];
            m_ui_container[cur_tran]["goal_desc"].text = DocmData.GetEscLabel(28338, (i + 1) + "&" + cur_item.m_to.ToString("n0"));
            // Shows the goal threshold again with the score label, chosen by the same rule (above
            // 1 or not).
            if (cur_item.m_to > 1)
            {
                m_ui_container[cur_tran]["goal_result_desc"].text = DocmData.GetEscLabel(28347, cur_item.m_to.ToString("n0"));
            }
            else
            {
                m_ui_container[cur_tran]["goal_result_desc"].text = DocmData.GetEscLabel(28346, cur_item.m_to.ToString("n0"));
            }
            SetGoalRewardItem(cur_tran, cur_item, i);
            UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["reward_desc_root"].transform, m_ui_container[cur_tran]["reward_list_root"].transform, 10, true);

            Transform cur_tran_bg = m_ui_container[cur_tran]["goals_rewards_bg"].transform;
            Transform cur_item_content = m_ui_container[cur_tran]["item_content"].transform;
            // Sizes each row's background to its content before the next row is placed under it,
            // because the placement depends on the final height.
            UiUtil.SetBackgroundHeight(cur_item_content, cur_tran_bg, 30, 5);

            if (i > 0)
            {
                Transform last_tran = goal_list_trans[i - 1];
                UiUtil.SetWidgetUpDown(last_tran, cur_tran, 0, true);
            }
        }
        UiUtil.SetWidgetUpDown(m_ui_container["goals_rewards_info_desc"].transform, m_ui_container["goal_list_root"].transform, 30, true);
    }

    private void SetGoalRewardItem(Transform cur_tran, EventReward goal_reward, int index)
    {
        List<Reward> reward_list = goal_reward.m_reward_list;
        // Each reward row is 106 high; one row is created per reward in this goal's m_reward_list.
        float item_height = 106;
        ObjInstantian reward_list_root_ins = new ObjInstantian();
        List<Transform> reward_list_root_trans = new List<Transform>();
        Transform reward_list_root = m_ui_container[cur_tran]["reward_list_root"].transform;
        reward_list_root_ins.Init(reward_list_root, item_height, 1, 1, false);
        reward_list_root_ins.Instantiate(reward_list.Count, ref reward_list_root_trans, true);
        for (int j = 0; j < reward_list.Count; j++)
        {
            Reward cur_reward = reward_list[j];
            reward_list_root_trans[j].localScale = Vector3.one;
            Transform reward_tran = reward_list_root_trans[j];
            m_ui_container[reward_tran]["num_desc"].text = "x" + cur_reward.m_num.ToString("n0");
            // Hero rewards go through RewardUtil.SetReward; all other types are assigned directly
            // to the widget's reward property.
            if (cur_reward.m_type == (int)REWARD_TYPE.HERO)
            {
                RewardUtil.SetReward(m_ui_container[reward_tran]["reward_icon"].transform, cur_reward, true, true, false);
            }
            else
            {
                m_ui_container[reward_tran]["reward_icon"].reward = cur_reward;
            }
            // Non-release builds prefix the name with the type and id, such as "(2)(1001)" before
            // the name.
            if (Const.IS_RELEASE)
            {
                m_ui_container[reward_tran]["name_desc"].text = cur_reward.m_name;
            }
            else
            {
                m_ui_container[reward_tran]["name_desc"].text = "(" + cur_reward.m_type + ")(" + cur_reward.m_id + ")" + cur_reward.m_name;
            }

            // m_has_get belongs to the goal, so every reward row of one goal shows the same
            // got/not-got icon.
            if (goal_reward.m_has_get == true)
            {
                m_ui_container[reward_tran]["result_icon_root"]["has_get"].active = true;
                m_ui_container[reward_tran]["result_icon_root"]["not_get"].active = false;
            }
            else
            {
                m_ui_container[reward_tran]["result_icon_root"]["has_get"].active = false;
                m_ui_container[reward_tran]["result_icon_root"]["not_get"].active = true;
            }
            UiUtil.SetShadowItemDepth(m_ui_container[reward_tran]["goals_rewards_bg"].transform, j);
        }
    }

    /// <summary>
    /// Leaving the detail view stops the countdown, so it does not keep running in the background.
    /// </summary>
    public void view_mission_detail_back_btn(Hashtable hash_param)
    {             
        CancelInvoke("UpdateEventDetailPage");
    }

    public void view_view_btn(Hashtable hash_param)
    {
    }

    private void SetMemberInfoRoot(Hashtable hash_param)
    {
        m_ui_container["alliance_member_root"]["member_info_desc"].text = DocmData.GetLabel(28340);
        List<AlMemberInfo> alliance_member_list = m_missiob_detail.m_al_member;
        float root_height = 96;
        int prefab_count = alliance_member_list.Count;
        ObjInstantian member_list_root_ins = new ObjInstantian();
        List<Transform> member_list_root_trans = new List<Transform>();
        Transform member_list_root = m_ui_container["alliance_member_root"]["member_list_root"].transform;
        member_list_root_ins.Init(member_list_root, root_height, 1, 1, false);
        member_list_root_ins.Instantiate(prefab_count, ref member_list_root_trans, true);
        for (int i = 0; i < prefab_count; i++)
        {
            AlMemberInfo member_info = alliance_member_list[i];
            member_list_root_trans[i].localScale = Vector3.one;
            Transform cur_tran = member_list_root_trans[i];
            // Puts the member id into the row's name, ahead of "member_item".
            cur_tran.name = Util.AddParam(member_info.m_id) + "member_item";
            // The first three rows show a rank icon and hide the text rank. Later rows show the
            // 1-based rank as text; for example, i = 3 shows "4".
            if (i < 3)
            {
                m_ui_container[cur_tran]["member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TOP_THREE_RANK, i);
                m_ui_container[cur_tran]["name_desc"].text = member_info.m_name;
                m_ui_container[cur_tran]["rank_desc"].active = false;
            }
            else
            {
                m_ui_container[cur_tran]["member_icon"].active = false;
                m_ui_container[cur_tran]["rank_desc"].text = (i + 1).ToString();
                m_ui_container[cur_tran]["name_desc"].text = member_info.m_name;
            }
            m_ui_container[cur_tran]["num_desc"].text = member_info.m_score.ToString("n0");

            UiUtil.SetShadowItemDepth(m_ui_container[cur_tran]["rank_rewards_bg"].transform, i);
        }
        UiUtil.SetBackgroundHeight(m_ui_container["alliance_member_root"]["member_info_desc"].transform, m_ui_container["alliance_member_root"]["title_bg"].transform, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["alliance_member_root"]["title_root"].transform, m_ui_container["alliance_member_root"]["member_list_root"].transform, 6, true);
    }

    public void view_member_view_btn(Hashtable hash_param)
    {
        SetAllianceMemberPage(hash_param);
    }

    private void SetHistoryTabStatus(Hashtable hash_param)
    {
        CancelInvoke("UpdateEventDetailPage");

        m_mission_btn_group.ClickOnObject("solo_history_tab_btn");
        m_mission_tab_group.SetTab("history_tab_status");

        m_alliance_member_list = (List<PlayerBrief>)hash_param["alliance_member_list"];
        // An empty list shows the no-history state. The list itself must not be null, because
        // Count is read directly.
        if (m_alliance_member_list.Count <= 0)
        {
            m_history_status_group.SetTab(m_ui_container["history_tab_status"]["have_no_history_status"].transform); 
        }
        else
        {
            m_history_status_group.SetTab(m_ui_container["history_tab_status"]["have_history_status"].transform); 
            // "re_pos" must be present as a boxed bool whenever the list is not empty.
            bool re_pos = (bool)hash_param["re_pos"];
            // Row names drive the layout: one "desc_item" header comes first, then one
            // "history_list_item" per member, so there are n + 1 rows for n members.
            List<string> item_name_id = new List<string>();
            item_name_id.Add("desc_item");
            for (int i = 0; i < m_alliance_member_list.Count; i++)
            {
                item_name_id.Add("history_list_item");
            }
            m_history_list_panel_inst.SetItemListByMaxIdx(item_name_id, re_pos, false);
        }
    }

    private void SetHistoryItemValue(Transform trans, int index)
    {
        // The header row only gets its label text and uses no member data.
        if (trans.name.Equals("desc_item"))
        {
            m_ui_container[trans]["history_info_desc"].text = DocmData.GetLabel(28345);
            return;
        }

        // Subtracts one to skip the header row; for example, list index 1 maps to member 0.
        int cur_index = index - 1;
        PlayerBrief cur_item = m_alliance_member_list[cur_index];
        trans.name = Util.AddParam(cur_item.m_user_id) + trans.name;
        m_ui_container[trans]["num_desc"].text = cur_item.m_event_score.ToString("n0");
        // The first three members use the top layout with a rank icon, and everyone else uses the
        // normal layout; both layouts show the alliance position icon.
        if (cur_index < 3)
        {
            m_ui_container[trans]["top_info_tab_status"].SetTab();
            m_ui_container[trans]["top_info_tab_status"]["member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, cur_item.m_alliance_position_id);
            m_ui_container[trans]["top_info_tab_status"]["top_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TOP_THREE_RANK, cur_index);
            m_ui_container[trans]["top_info_tab_status"]["name_desc"].text = cur_item.m_user_name;
        }
        else
        {
            m_ui_container[trans]["normal_tab_status"].SetTab();
            m_ui_container[trans]["normal_tab_status"]["member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, cur_item.m_alliance_position_id);
            m_ui_container[trans]["normal_tab_status"]["name_desc"].text = cur_item.m_user_name;
        }
    }

    public void view_history_list_item(Hashtable hash_param)
    {
    }

    private void SetAllianceMemberPage(Hashtable hash_param)
    {
        // Cancels the member-page timer before starting it again below, so only one copy runs.
        CancelInvoke("UpdateAllianceMemberPage");

        m_mission_page_tab_group.SetTab("alliance_member_page");
        m_ui_container["alliance_member_page"]["window_title_desc"].text = DocmData.GetLabel(28343);       
        m_ui_container["alliance_member_page"]["header"]["info_desc"].text = DocmData.GetLabel(28344);

        // The row count comes from the stored mission's m_al_member, not from hash_param.
        List<AlMemberInfo> member_list = m_missiob_detail.m_al_member;
        m_member_list_panel_inst.SetLayerMaxIdx(member_list.Count);

        // Ticks every second; the handler only stops itself once the member page is hidden.
        InvokeRepeating("UpdateAllianceMemberPage", 1, 1);
    }

    private void UpdateAllianceMemberPage()
    {
        if (!m_ui_container["alliance_member_page"].active)
        {
            CancelInvoke("UpdateAllianceMemberPage");
            return;
        }
    }

    public void view_member_list_item(Hashtable hash_param)
    {
    }

    private void SetMemberListItem(Transform trans, int index)
    {
        // Unlike the history list, this list has no header row, so the row index is the member
        // index.
        AlMemberInfo cur_item = m_missiob_detail.m_al_member[index];
        trans.name = Util.AddParam(cur_item.m_id) + trans.name;
        m_ui_container[trans]["num_desc"].text = cur_item.m_score.ToString("n0");
        if (index < 3)
        {
            m_ui_container[trans]["top_info_tab_status"].SetTab();
            m_ui_container[trans]["top_info_tab_status"]["member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, cur_item.m_pos);
            m_ui_container[trans]["top_info_tab_status"]["top_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TOP_THREE_RANK, index);
            m_ui_container[trans]["top_info_tab_status"]["name_desc"].text = cur_item.m_name;
        }
        else
        {
            m_ui_container[trans]["normal_tab_status"].SetTab();
            m_ui_container[trans]["normal_tab_status"]["member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, cur_item.m_pos);
            m_ui_container[trans]["normal_tab_status"]["name_desc"].text = cur_item.m_name;
        }
    }

}
