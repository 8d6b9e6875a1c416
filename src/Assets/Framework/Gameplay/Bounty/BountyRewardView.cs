/*
 * Draws the reward pop-up in one of two tabs: a goal page for a finished goal stage and a bounty
 * page for bounty progress. view_init must run first, because it prepares the named widgets,
 * caches the play tween and registers both tabs. view_open then picks the tab from the page_state
 * in the table. Each page shows only the first reward of its list. Closing plays the tween
 * backwards and stops every repeating call on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BountyRewardView : WindowBaseView
{
    /// <summary>
    /// Fetched from the window root in view_init. view_open uses it without a null check, so the
    /// root must carry a UIPlayTween.
    /// </summary>
    private UIPlayTween m_play_tween;
    TabGroup m_bounty_reward_tab_group = new TabGroup();
    ObjInstantian m_bounty_stage_instant = new ObjInstantian();
    GoalBrief m_goal_brief = new GoalBrief();
    BountyBrief m_bounty_brief = new BountyBrief();
    static string[] needAddWidgetObj = new string[]{"goal_page", "bounty_page",
        "bounty_progress_bar"};

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_bounty_reward_tab_group.AddTab(m_ui_container["goal_page"].transform);
        m_bounty_reward_tab_group.AddTab(m_ui_container["bounty_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
         m_play_tween.Play(true);
        int page_state = (int)hash_param["page_state"];
        // Only 0 and 1 are handled; any other value leaves the tabs as they were.
        switch (page_state)
        {
            case 0: 
                SetGoalPage(hash_param); 
                break;

            case 1: 
                SetBountyPage(hash_param);
                break;
        }
        yield break;
    }
    

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicks are switched off while the window closes. If SetClickable returns a collider,
        // that one collider is switched back on.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        // With a tween, hiding is left to the reverse animation; without one, the root is hidden
        // at once.
        if(m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        // Stops every Invoke or InvokeRepeating still pending on this component, whichever page
        // started it.
        CancelInvoke();
        yield break;
    }
    void SetGoalPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateGoalPage");
        m_bounty_reward_tab_group.SetTab("goal_page");
        m_ui_container["goal_page"]["bg_left"].icon = DataUtil.GetIconName(1001, 33);
        m_goal_brief = (GoalBrief)hash_param["goal_brief"];

        m_ui_container["goal_page"]["window_title_desc"].text = DocmData.GetLabel(56009);
        m_ui_container["goal_info_root"]["name_desc"].text = m_goal_brief.m_name;
        m_ui_container["goal_info_root"]["info_desc"].text =  m_goal_brief.m_finish_stage_desc;

        int stage_num = m_goal_brief.m_stage_num_list.Count; 
        int star_num = 0;
        // The star count is the last entry of m_star_list, so [1, 2, 3] gives 3. An empty list
        // leaves it at 0, and the star row is hidden.
        if (m_goal_brief.m_star_list.Count > 0)
        {
            star_num = m_goal_brief.m_star_list[m_goal_brief.m_star_list.Count - 1];
        }
        if (star_num >= 1)
        {
            Transform star_info_root = m_ui_container["goal_page"]["star_info_root"].transform;
            m_ui_container[star_info_root].active = true;
            int cur_stage_num = star_num;
            // The count is capped at GOAL_MAX_STAR_NUM, the highest stage root number the loop
            // below walks; the roots are numbered from 1.
            if (cur_stage_num >= BountyModel.GOAL_MAX_STAR_NUM)
            {
                cur_stage_num = BountyModel.GOAL_MAX_STAR_NUM;
            }
            // Only one stage root stays active: the one whose number equals the capped count.
            for (int stage = 1; stage <= BountyModel.GOAL_MAX_STAR_NUM; stage++)
            {
                m_ui_container[star_info_root][Util.AddParam(stage) + "stage_root"].active = stage == cur_stage_num;
            }
            Transform stage_root = m_ui_container[star_info_root][Util.AddParam(cur_stage_num) + "stage_root"].transform;
            // Star items are numbered from 0, and item i is finished when i is below
            // m_finish_stage_star. With 3 stars and m_finish_stage_star 2, items 0 and 1 are
            // finished and item 2 is not.
            for (int i = 0; i < cur_stage_num; i++)
            {
                Transform star_item = m_ui_container[stage_root][Util.AddParam(i) + "star_level_item"].transform;
                bool is_finish = i < m_goal_brief.m_finish_stage_star ? true : false;
                m_ui_container[star_item]["finish_sp"].active = is_finish;
                m_ui_container[star_item]["unfinish_sp"].active = !is_finish;
            }

        }
        else
        {
            m_ui_container["goal_page"]["star_info_root"].active = false;
        }

        // Both checks keep the lookup in range: the stage must have a reward list, and that list
        // must hold at least one reward. Only the first reward is shown.
        if (m_goal_brief.m_reward_list.Count > m_goal_brief.m_finish_stage_idx && m_goal_brief.m_reward_list[m_goal_brief.m_finish_stage_idx].Count > 0)
        {
            Reward reward = m_goal_brief.m_reward_list[m_goal_brief.m_finish_stage_idx][0];
            m_ui_container["goal_page"]["reward_info_root"].active = true;

                // The name and the comma-formatted count go to label 110, joined by '&'.
                m_ui_container["goal_page"]["reward_info_root"]["name_desc"].text = DocmData.GetEscLabel(110, reward.m_name + "&" + Util.LongValueToCommaString(reward.m_num));
                m_ui_container["goal_page"]["reward_info_root"]["icon"].reward = reward;
                RewardUtil.SetReward(m_ui_container["goal_page"]["reward_info_root"]["icon"].transform, reward, false, true, false);

        }
        else
        {
            m_ui_container["goal_page"]["reward_info_root"].active = false;
        }
        // is_last must be a bool in the table; the cast throws if the key is missing.
        bool is_last = (bool)hash_param["is_last"];
        m_ui_container["goal_page"]["base_info_root"]["last_status"].active = is_last;
        m_ui_container["goal_page"]["base_info_root"]["unlast_status"].active = !is_last;

    }
    void UpdateGoalPage()
    {
        // Stops its own repeat once the goal tab is no longer shown.
        if (!m_ui_container["goal_page"].active)
        {
            CancelInvoke("UpdateGoalPage");
            return;
        }
    }
    public void view_close_btn(Hashtable hash_param)
    {
    }
    public void view_check_bounty_btn(Hashtable hash_param)
    {
    }
    public void view_next_bounty_btn(Hashtable hash_param)
    {
    }
    void SetBountyPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateBountyPage");
        m_bounty_reward_tab_group.SetTab("bounty_page");
        m_ui_container["bounty_page"]["bg_left"].icon = DataUtil.GetIconName(1001, 33);
        m_bounty_brief = (BountyBrief)hash_param["bounty_brief"];

        m_ui_container["bounty_page"]["window_title_desc"].text = DocmData.GetLabel(56009);
        m_ui_container["bounty_info_root"]["goal_name_desc"].text = DocmData.GetEscLabel(56010, m_bounty_brief.m_cur_stage.ToString());
        // Fill is current stars over total stars, computed in float; 3 of 10 gives 0.3.
        m_ui_container["bounty_info_root"]["bounty_progress_bar"].sliderValue = (float)m_bounty_brief.m_cur_star / (float)m_bounty_brief.m_total_star;

        // Only the first reward of the bounty's list is drawn; an empty list hides the reward
        // block.
        if (m_bounty_brief.m_reward_list.Count > 0)
        {
            Reward reward = m_bounty_brief.m_reward_list[0];
            m_ui_container["bounty_page"]["reward_info_root"].active = true;
            m_ui_container["bounty_page"]["reward_info_root"]["name_desc"].text = DocmData.GetEscLabel(110, reward.m_name + "&" + Util.LongValueToCommaString(reward.m_num));
            m_ui_container["bounty_page"]["reward_info_root"]["icon"].reward = reward;
            RewardUtil.SetReward(m_ui_container["bounty_page"]["reward_info_root"]["icon"].transform, reward, false, true, false);
        }
        else
        {
            m_ui_container["bounty_page"]["reward_info_root"].active = false;
        }

        MyOffsetProgress progress = m_ui_container["bounty_progress_bar"].transform.GetComponent<MyOffsetProgress>();
        // The bar's MyOffsetProgress is given the bounty's star list and current star count.
        progress.InitProgress(m_bounty_brief.m_star_list, m_bounty_brief.m_cur_star);
    }
    void UpdateBountyPage()
    {
        if (!m_ui_container["bounty_page"].active)
        {
            CancelInvoke("UpdateBountyPage");
            return;
        }
    }
    public void view_ok_bounty_btn(Hashtable hash_param)
    {
    }
}
