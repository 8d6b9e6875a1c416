/*
 * Drives the main bounty window, whose code is split over three partial parts. It has two tabs: a
 * main page that lists goals with a live countdown, and a detail page that lists star thresholds
 * and their rewards in a vertical scroll view. view_init sets up the widgets, tabs, goal list,
 * reward instantiator and scroll view, and view_open always routes to the main page action. Each
 * page draws from the BountyDetail in the table and starts a once-per-second timer. The timer
 * stops when its tab is hidden and, when time runs out, re-broadcasts its own page action. Goal
 * rows are filled through SetGoalsListItem from the stored m_bounty_detail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BountyView : WindowBaseView
{

    private UIPlayTween m_play_tween;
    private TabGroup m_bounty_tab_group = new TabGroup();
    InstantianObjList m_goals_list_panel_inst = new InstantianObjList();
    DynamicScrollObjList m_rewards_list_panel_inst = new DynamicScrollObjList();
    ObjInstantian m_bounty_goal_rewards_instant = new ObjInstantian();
    CameraView m_bounty_detail_scroll_view = new CameraView();
    
    /// <summary>
    /// The last BountyDetail received by either page. The goal row filler and both timers read it,
    /// so a page must set it before rows are filled.
    /// </summary>
    BountyDetail m_bounty_detail = new BountyDetail();
    /// <summary>
    /// A mixed list of GoalStarBrief and BountyReward entries, which SetRewardsListItem casts
    /// according to the row's name.
    /// </summary>
    List<object> m_bounty_goal_data = new List<object>();
    static string[] needAddWidgetObj = new string[]{"main_bounty_page", "bounty_detail_page", 
        "bounty_progress_bar", "bounty_detail_progress_bar", "bounty_info_root", "bounty_detail_info_root", "goal_rewards_list_root", "top_left_pos"};
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_bounty_tab_group.AddTab(m_ui_container["main_bounty_page"].transform);
        m_bounty_tab_group.AddTab(m_ui_container["bounty_detail_page"].transform);
        m_goals_list_panel_inst.Init(m_ui_container["goals_list_panel"].transform, m_ui_container["goals_list_root"].transform);
        // Registers SetGoalsListItem as the function that fills a goal row, given the row and its
        // index.
        m_goals_list_panel_inst.SetDynamic(SetGoalsListItem);
        
        
        // This instantiator creates the detail page's reward rows under goal_rewards_list_root in
        // SetBountyDetailPage.
        m_bounty_goal_rewards_instant.Init(m_ui_container["bounty_detail_page"]["goal_rewards_list_root"].transform, 168, 0, 1, false);
        m_bounty_detail_scroll_view.Init(m_ui_container["bounty_detail_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
         m_play_tween.Play(true);
        IconCtrl.LoadIcon(m_ui_container["bounty_info_root"]["star_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 8), false);

        // page_state is fixed at 0 here, so opening broadcasts the main page action with the
        // open's own table.
        int page_state = 0;
        switch (page_state)
        {
            case 0: MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_main_bounty_page"), hash_param); break;
           
            case 1: MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_bounty_detail_page"), hash_param); break;
          
        }
        yield break;
    }
    
    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicks go off during closing, and any collider returned by SetClickable is switched back
        // on.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        if(m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        CancelInvoke();
        yield break;
    }
    
    public void view_main_bounty_page(Hashtable hash_param)
    {
        SetMainBountyPage(hash_param);
    }
    void SetMainBountyPage(Hashtable hash_param)
    {
        // Cancelling first keeps a single repeating timer when the page is drawn again; the timer
        // restarts at the end.
        CancelInvoke("UpdateMainBountyPage");
        m_bounty_tab_group.SetTab("main_bounty_page");
        m_ui_container["main_bounty_page"]["window_top_root"]["title_desc"].text = DocmData.GetLabel(56000);

        m_ui_container["main_bounty_page"]["bounty_main_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 13);

        // The table must carry bounty_detail and a bool re_pos; a missing re_pos makes the cast
        // below throw.
        m_bounty_detail = (BountyDetail)hash_param["bounty_detail"];

        SetBountyInfoRoot(hash_param);

            bool re_pos = (bool)hash_param["re_pos"];
            // Sets the goal list's item count to the number of goals and passes re_pos along.
            m_goals_list_panel_inst.SetLayerMaxIdx(m_bounty_detail.m_goals_list.Count, re_pos);
        // The first tick comes after one second, then one every second.
        InvokeRepeating("UpdateMainBountyPage", 1.0f, 1.0f);

    }
    void UpdateMainBountyPage()
    {
        if (!m_ui_container["main_bounty_page"].active)
 {
            CancelInvoke("UpdateMainBountyPage");
            return;
        }
        // An end time of zero or less is logged as invalid, and the timer stops without touching
        // the label.
        if (m_bounty_detail.m_end_time <= 0)
        {
            Debug.LogError("the bounty end time <= 0");
            CancelInvoke("UpdateMainBountyPage");
            return;
        }

        // Time left is end time minus game time: with end 1000 and game time 940, SecToDHMS gets
        // 60. At zero or below, the timer stops and the main page action is broadcast again with
        // an empty table.
        long left_time = m_bounty_detail.m_end_time - TimerManager.GameTime();
        if (left_time <= 0)
        {
            CancelInvoke("UpdateMainBountyPage");
            MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_main_bounty_page"), new Hashtable());
            return;
        }
        m_ui_container["bounty_info_root"]["bounty_end_time_desc"].text = DocmData.GetEscLabel(56002, Util.SecToDHMS(left_time));
    }


    public void view_main_bounty_page_back_btn(Hashtable hash_param)
    {
    }
    void SetBountyInfoRoot(Hashtable hash_param)
    {
        // A past end time is clamped to 0, so the first draw never shows a negative countdown.
        long count_down_time = m_bounty_detail.m_end_time - TimerManager.GameTime();
        if (count_down_time < 0) count_down_time = 0;
        m_ui_container["bounty_info_root"]["bounty_end_time_desc"].text = DocmData.GetEscLabel(56002, Util.SecToDHMS(count_down_time));

        // m_cur_stage indexes m_star_list to get the current stage's target. For [5, 10, 20],
        // stage 1 and 7 stars, the label gets 7 and 10. If the stage is past the end of the list,
        // the progress text is hidden.
        if (m_bounty_detail.m_star_list.Count > m_bounty_detail.m_cur_stage)
        {
            m_ui_container["bounty_info_root"]["progress_desc"].text = DocmData.GetEscLabel(8, m_bounty_detail.m_cur_star.ToString() + "&" + m_bounty_detail.m_star_list[m_bounty_detail.m_cur_stage].ToString());
        }
        else
        {
            m_ui_container["bounty_info_root"]["progress_desc"].active = false;
        }
    }

    public void view_help_info_btn(Hashtable hash_param)
    {

    }
    
    
    void SetGoalsListItem(Transform trans, int index)
    {
        
        // index comes from the goal list and must lie within m_goals_list.
        GoalBrief goal_brief = m_bounty_detail.m_goals_list[index];
        m_ui_container[trans]["name_desc"].text = goal_brief.m_name;
        m_ui_container[trans]["info_desc"].text = goal_brief.m_desc;

        // The in-progress block appears only for an unfinished goal whose current stage has a
        // non-empty reward list, and it shows that list's first reward.
        if (!goal_brief.m_finish && goal_brief.m_reward_list.Count > goal_brief.m_cur_stage_idx && goal_brief.m_reward_list[goal_brief.m_cur_stage_idx].Count > 0)
        {
            m_ui_container[trans]["finish_status"].active = false;
            m_ui_container[trans]["unfinish_status"].active = true;
                Reward reward = goal_brief.m_reward_list[goal_brief.m_cur_stage_idx][0];
                m_ui_container[trans]["unfinish_status"]["reward_info"]["desc"].text = DocmData.GetEscLabel(107, Util.LongValueToCommaString(reward.m_num));
                // Item rewards go through RewardUtil.SetReward, while other types only set the
                // icon name. In both cases the icon is then made unclickable.
                if (reward.m_type == (int)ST_OBJ_TYPE.OT_ITEM)
                {
                    RewardUtil.SetReward(m_ui_container[trans]["unfinish_status"]["reward_info"]["icon"].transform, reward, true, true, false);
                }
                else
                {
                    m_ui_container[trans]["unfinish_status"]["reward_info"]["icon"].icon = reward.m_icon_name;
                }
                    m_ui_container[trans]["unfinish_status"]["reward_info"]["icon"].clickable = false;

                // Fill is progress over total in float, so 250 of 1000 gives 0.25. Both numbers
                // are comma-formatted for the label.
                m_ui_container[trans]["unfinish_status"]["progress_bar"].sliderValue = (float)goal_brief.m_cur_progress / (float)goal_brief.m_cur_total_progress;
                m_ui_container[trans]["unfinish_status"]["progress_bar"]["desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(goal_brief.m_cur_progress) + "&" +
                    Util.LongValueToCommaString(goal_brief.m_cur_total_progress));
        }
        else
        {
            m_ui_container[trans]["unfinish_status"].active = false;
        }


        int stage_num = goal_brief.m_stage_num_list.Count;

        int star_num = 0;
        // The last m_star_list entry sets the star count, which is capped at GOAL_MAX_STAR_NUM.
        // Only the stage root with that number is shown.
        if (goal_brief.m_star_list.Count > 0)
        {
            star_num = goal_brief.m_star_list[goal_brief.m_star_list.Count - 1];
        }
        if (star_num >= 1)
        {
            Transform star_info_root = m_ui_container[trans]["star_info_root"].transform;
            int cur_stage_num = star_num;
            if (cur_stage_num >= BountyModel.GOAL_MAX_STAR_NUM)
            {
                cur_stage_num = BountyModel.GOAL_MAX_STAR_NUM;
            }
            for (int stage = 1; stage <= BountyModel.GOAL_MAX_STAR_NUM; stage++)
            {
                // The other roots are switched off here, and the chosen one is switched on after
                // the loop.
                if (stage != cur_stage_num)
                {
                    m_ui_container[star_info_root][Util.AddParam(stage) + "stage_root"].active = false;
                }
            }
            Transform stage_root = m_ui_container[star_info_root][Util.AddParam(cur_stage_num) + "stage_root"].transform;
            m_ui_container[stage_root].active = true;
            for (int i = 0; i < cur_stage_num; i++)
            {
                Transform star_item = m_ui_container[stage_root][Util.AddParam(i) + "star_level_item"].transform;
                // Star i is finished when i is below the goal's m_cur_star; with m_cur_star 1,
                // only item 0 is lit.
                bool is_finish = i < goal_brief.m_cur_star ? true : false;
                m_ui_container[star_item]["finish_sp"].active = is_finish;
                m_ui_container[star_item]["unfinish_sp"].active = !is_finish;
            }
        }
        else
        {
            m_ui_container[trans]["star_info_root"].active = false;
        }


    }
    
}
public partial class BountyView
{
    public void view_bounty_detail_page(Hashtable hash_param)
    {
        SetBountyDetailPage(hash_param);
    }
    void SetBountyDetailPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateBountyDetailPage");
        m_bounty_tab_group.SetTab("bounty_detail_page");
        m_ui_container["bounty_detail_page"]["bounty_main_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 13);

        m_ui_container["bounty_detail_page"]["window_top_root"]["title_desc"].text = DocmData.GetLabel(56005);
        m_bounty_detail = (BountyDetail)hash_param["bounty_detail"];
        // The header shows the current stars followed by '/', and the total sits in a separate
        // label, for example "7/" and "20".
        m_ui_container["bounty_top_info"]["all_bounty_star_num_desc"].text = m_bounty_detail.m_cur_star + "/";
        m_ui_container["bounty_top_info"]["bounty_star_num_desc"].text = "" + m_bounty_detail.m_total_star;

        // Fill is current stars over total stars in float; 7 of 20 gives 0.35.
        m_ui_container["bounty_detail_progress_root"]["bounty_detail_progress_bar"].sliderValue = (float)m_bounty_detail.m_cur_star / (float)m_bounty_detail.m_total_star;
        // Sizes the description background to its label before the layout calls further down.
        UiUtil.SetBackgroundHeight(m_ui_container["bounty_detail_info_root"]["goals_desc_lb"].transform, m_ui_container["bounty_detail_info_root"]["goals_desc"]["bg"].transform, 24, 4);

        // The offset progress bar appears only when star thresholds exist.
        if (m_bounty_detail.m_star_list.Count > 0)
        {
            m_ui_container["bounty_detail_progress_root"].active = true;
            MyOffsetProgress progress = m_ui_container["bounty_detail_progress_bar"].transform.GetComponent<MyOffsetProgress>();
            progress.InitProgress(m_bounty_detail.m_star_list, m_bounty_detail.m_cur_star);
        }
        else
        {
            m_ui_container["bounty_detail_progress_root"].active = false;
        }

        List<Transform> goal_rewards_list = new List<Transform>();
        // One reward row is made per star threshold. m_status_list and m_reward_list are read at
        // the same index, so each must be at least as long as m_star_list.
        m_bounty_goal_rewards_instant.Instantiate(m_bounty_detail.m_star_list.Count, ref goal_rewards_list);
        for (int i = 0; i < goal_rewards_list.Count; i++)
        {
            Transform reward_root = goal_rewards_list[i];
            // Rows are numbered from 1 in their labels, so the first threshold shows as 1.
            m_ui_container[reward_root]["goal_name_desc"].text = DocmData.GetEscLabel(56007, (i + 1).ToString());
            m_ui_container[reward_root]["goal_num_desc"].text = DocmData.GetEscLabel(57030, m_bounty_detail.m_star_list[i].ToString());
            bool is_finish = m_bounty_detail.m_status_list[i] == (int)Enum_GoalStatus.GS_FINISHED ? true : false;
            SetBountyDetailRewardList(m_ui_container[reward_root]["reward_info_root"].transform, m_bounty_detail.m_reward_list[i], is_finish, i);

            // Bounds are measured after the row's rewards are filled, so the first row's offset
            // uses its filled height.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(reward_root);
            // Each later row is placed against the row before it with a gap of 10. The first row
            // moves down half its height, so a row 200 high sits at y -100.
            if (i > 0)
            {
                UiUtil.SetWidgetUpDown(goal_rewards_list[i - 1], goal_rewards_list[i], 10);
            }
            else
            {
                Vector3 pos = m_ui_container[reward_root].transform.localPosition;
                m_ui_container[reward_root].transform.localPosition = new Vector3(pos.x, -bounds.size.y / 2, pos.z);
            }
            // The row index sets the depth of the row's background shadow.
            UiUtil.SetShadowItemDepth(m_ui_container[reward_root]["bg"].transform, i);
        }

        // top_left_pos is placed relative to the lowest header block: the progress root when it is
        // shown, otherwise the top info. The scroll view's top_left then moves to that position.
        if (m_bounty_detail.m_star_list.Count > 0)
        {
            UiUtil.SetWidgetUpDown(m_ui_container["bounty_detail_progress_root"].transform, m_ui_container["top_left_pos"].transform, -8f);
            m_ui_container["bounty_detail_scroll_view"]["top_left"].transform.position = m_ui_container["top_left_pos"].transform.position;
        }
        else
        {
            UiUtil.SetWidgetUpDown(m_ui_container["bounty_top_info"].transform, m_ui_container["top_left_pos"].transform, -8f);
            m_ui_container["bounty_detail_scroll_view"]["top_left"].transform.position = m_ui_container["top_left_pos"].transform.position;
        }
        // The description is laid out against the goals info, then the info block against the
        // reward list root, each with a gap of 10.
        UiUtil.SetWidgetUpDown(m_ui_container["bounty_detail_info_root"]["goals_desc"].transform, m_ui_container["bounty_detail_info_root"]["goals_info_root"].transform, 10);
        UiUtil.SetWidgetUpDown(m_ui_container["bounty_detail_info_root"].transform, m_ui_container["goal_rewards_list_root"].transform, 10);
        bool re_pos = true;
        // re_pos is optional here and defaults to true before it reaches the scroll view's
        // UpdateView.
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        m_bounty_detail_scroll_view.UpdateView(re_pos, false, true);
        InvokeRepeating("UpdateBountyDetailPage", 1.0f, 1.0f);
    }
    void SetBountyDetailRewardList(Transform reward_root, List<Reward> reward_list, bool is_finish, int index)
    {
        // A new instantiator is made for each row and creates one item per reward under that row's
        // reward_info_root.
        ObjInstantian reward_item_inst = new ObjInstantian();
        reward_item_inst.Init(reward_root, 102, 0, 1, false);
        List<Transform> reward_item_list = new List<Transform>();

        reward_item_inst.Instantiate(reward_list.Count, ref reward_item_list);
        for (int i = 0; i < reward_list.Count; i++)
        {
            Transform reward_item = reward_item_list[i];
            Reward reward = reward_list[i];
            // Gems take a generic big icon chosen by reward type; every other reward uses its own
            // big icon name.
            if (reward.m_type == (int)REWARD_TYPE.GEM)
            {
                m_ui_container[reward_item]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.REWARD_BIG, reward.m_type);
            }
            else
            {
                m_ui_container[reward_item]["icon"].icon = reward.m_big_icon_name;
            }

            m_ui_container[reward_item]["name_desc"].text = DocmData.GetEscLabel(107, Util.LongValueToCommaString(reward.m_num));
            m_ui_container[reward_item]["finish_status"].active = is_finish;
            m_ui_container[reward_item]["unfinish_status"].active = !is_finish;
            // Every reward in a row is measured against that row's threshold. The bar gets the raw
            // ratio, while the text caps the count at the threshold, so 12 stars against 10 gives
            // 1.2 and "10/10".
            m_ui_container[reward_item]["progress_bar"].sliderValue = (float)m_bounty_detail.m_cur_star / (float)m_bounty_detail.m_star_list[index];
            int cur_star = m_bounty_detail.m_cur_star <= m_bounty_detail.m_star_list[index] ? m_bounty_detail.m_cur_star : m_bounty_detail.m_star_list[index];
            m_ui_container[reward_item]["progress_bar"]["desc"].text = (cur_star) + "/" + m_bounty_detail.m_star_list[index];
        }

    }
    void UpdateBountyDetailPage()
    {
        if (!m_ui_container["bounty_detail_page"].active)
        {
            CancelInvoke("UpdateBountyDetailPage");
            return;
        }
        // Uses the same end-time checks as the main page but updates no label; when time runs out,
        // it re-broadcasts the detail page action with an empty table.
        if (m_bounty_detail.m_end_time <= 0)
        {
            CancelInvoke("UpdateBountyDetailPage");
            Debug.LogError("the bounty end time <= 0");
            return;
        }

        long left_time = m_bounty_detail.m_end_time - TimerManager.GameTime();
        if (left_time <= 0)
        {
            CancelInvoke("UpdateBountyDetailPage");
            MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_bounty_detail_page"), new Hashtable());
            return;
        }
    }
    public void view_bounty_detail_page_back_btn(Hashtable hash_param)
    {
    }
}

public partial class BountyView
{
    void SetRewardsTitleItem(Transform trans, int index)
    {
        m_ui_container[trans]["name_desc"].text = "name_desc";
    }

    void SetRewardsListItem(Transform trans, int index)
    {
        // The row type is read from the row's GameObject name, and the entry at index is cast to
        // match. m_bounty_goal_data must therefore hold a GoalStarBrief for each title row and a
        // BountyReward for each list row.
        if (trans.name == "rewards_title_item")
        {
            GoalStarBrief item_info = (GoalStarBrief)m_bounty_goal_data[index];
            m_ui_container[trans]["name_desc"].text = DocmData.GetEscLabel(56007, item_info.m_id + "&" + Util.LongValueToCommaString(item_info.m_num));
            // The star sprite is placed beside the name, with a gap of 10, after the name text is
            // set.
            UiUtil.SetWidgetLeftRight(m_ui_container[trans]["name_desc"].transform, m_ui_container[trans]["star_sp"].transform, 10);
        }
        else if (trans.name == "rewards_list_item")
        {
            BountyReward item_info = (BountyReward)m_bounty_goal_data[index];
            m_ui_container[trans]["icon"].icon = item_info.m_reward.m_big_icon_name;
            m_ui_container[trans]["name_desc"].text = DocmData.GetEscLabel(110, item_info.m_reward.m_name + "&" + Util.LongValueToCommaString(item_info.m_reward.m_num));
            // A reward counts as finished only when its status equals GS_FINISHED.
            bool is_finish = item_info.m_status == (int)Enum_GoalStatus.GS_FINISHED ? true : false;

            m_ui_container[trans]["finish_status"].active = is_finish;
            m_ui_container[trans]["unfinish_status"].active = !is_finish;
        }
    }
}
