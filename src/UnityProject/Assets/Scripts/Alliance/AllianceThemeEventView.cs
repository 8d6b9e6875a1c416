/*
 * Drives the alliance theme event window, which switches between seven pages: an event
 * description, alliance goals, alliance rankings and member contributions for ordinary events,
 * plus event, kingdom-versus-kingdom ranking and contribution pages for KVK events. view_open
 * reads the event detail and the starting page from the hash and broadcasts the matching tab
 * action, and each view_*_tab_btn handler redraws its page from a ThemeEventDetail passed under
 * "theme_detail". Every handler first cancels both repeating timers, records its page in
 * m_page_state, and then calls SetEventInfoRoot for the shared header, which restarts the
 * one-second countdown. UpdateThemeDetailPage and UpdateThemeRankPage run through Unity's
 * InvokeRepeating and stop themselves once their page is hidden or the event phase changes, so the
 * shared fields must always describe the page being shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceThemeEventView : WindowBaseView
{
    /// <summary>
    /// Tween on the window root, played forward on open and backward on close; view_close only
    /// falls back to hiding the root when it is null.
    /// </summary>
    private UIPlayTween m_play_tween;
    /// <summary>
    /// True while SetPictureGray's tint is applied to the header art; UpdateThemeDetailPage checks
    /// it so an ended event is greyed once rather than on every tick.
    /// </summary>
    private bool m_theme_btn_gray = false;
    private bool force_set = false;
    private bool m_is_kvk_evnet = false;
    /// <summary>
    /// Written by view_open from the hash and by each tab handler before it draws; SetEventInfoRoot
    /// and view_refresh_window branch on it, so it must match the page currently on screen.
    /// </summary>
    private int m_page_state = 0; //0-事件页 1-目标分子页 2-排行页面 3-贡献页面 4-kvk事件页 5-kvk阵营页 6-kvk贡献页

    /// <summary>
    /// One scroll view per page; each tab handler calls UpdateView only on its own view after
    /// filling the page content.
    /// </summary>
    private CameraView m_event_scroll_view = new CameraView();
    private CameraView m_goals_scroll_view = new CameraView();
    private CameraView m_rank_scroll_view = new CameraView();
    private CameraView m_contribution_scroll_view = new CameraView();
    private CameraView m_kvk_event_scroll_view = new CameraView();
    private CameraView m_kvk_rank_scroll_view = new CameraView();
    private CameraView m_kvk_contribution_scroll_view = new CameraView();
    /// <summary>
    /// Replaced by every tab handler from hash_param["theme_detail"], so the timers and the Set*
    /// helpers always read the most recently delivered detail.
    /// </summary>
    private ThemeEventDetail m_theme_detail = new ThemeEventDetail();

    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init before any lookup by name takes
    /// place.
    /// </summary>
    private static string[] needAddWidgetObj =
    {
        "theme_detail_page",
        "theme_event_tab_group",
        "point_progress_bar",
        "bottom_bar_status_group",
    };

    /// <summary>
    /// Runs once before the window is first opened and binds the tween and the seven scroll views
    /// to their widgets by name.
    /// </summary>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // Prepare must run before the name lookups below, because the scroll view widgets are
        // found through the same container.
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween animates the window's own GameObject, so view_open and view_close show and
        // hide the whole window with it.
        m_play_tween.tweenTarget = m_trans.gameObject;
        // All seven views scroll vertically; they are created empty and only get content when a
        // tab handler calls UpdateView.
        m_event_scroll_view.Init(m_ui_container["event_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_goals_scroll_view.Init(m_ui_container["goals_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_rank_scroll_view.Init(m_ui_container["rank_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_contribution_scroll_view.Init(m_ui_container["contribution_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_kvk_event_scroll_view.Init(m_ui_container["kvk_event_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_kvk_rank_scroll_view.Init(m_ui_container["kvk_rank_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_kvk_contribution_scroll_view.Init(m_ui_container["kvk_contribution_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }

    /// <summary>
    /// Each of the keys "theme_detail", "theme_detail_page" and "is_kvk_event" must be present,
    /// because unboxing a missing null value to int or bool throws. The window is made clickable
    /// and visible, the tab group and title are chosen by event kind, and the page is then opened
    /// through a broadcast rather than a direct call.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // Stored before the broadcast because the map built below carries this same detail under
        // the "theme_detail" key that every tab handler reads.
        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
        m_page_state = (int)hash_param["theme_detail_page"];
        m_is_kvk_evnet = (bool)hash_param["is_kvk_event"];

        // KVK and ordinary events use separate tab groups and title labels; the page number in the
        // hash is expected to fall in the matching range (4 to 6 for KVK, 0 to 3 otherwise).
        if (m_is_kvk_evnet)
        {
            m_ui_container["button_tab_group_status"]["kvk_theme_event_tab_group"].SetTab();
            m_ui_container["window_top_root"]["window_title_lb"].text = DocmData.GetLabel(65139);
        }
        else
        {
            m_ui_container["button_tab_group_status"]["theme_event_tab_group"].SetTab();
            m_ui_container["window_top_root"]["window_title_lb"].text = DocmData.GetLabel(65098);
        }

        // A fresh map is sent with each broadcast, holding only the detail plus, for the rank
        // page, one extra flag.
        Hashtable map = new Hashtable();
        map.Add("theme_detail", m_theme_detail);

        // Page numbers outside 0 to 6 match no case, so nothing is broadcast and no page content
        // is drawn.
        switch (m_page_state)
        {
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_event_tab_btn"), map);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_goal_tab_btn"), map);
                break;
            case 2:
                // Only the rank tab carries "get_svr_data", set to false here when the window
                // opens straight onto rankings.
                map.Add("get_svr_data", false);
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_rank_tab_btn"), map);
                break;
            case 3:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_contribution_tab_btn"), map);
                break;
            case 4:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_kvk_event_tab_btn"), map);
                break;
            case 5:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_kvk_kingdom_tab_btn"), map);
                break;
            case 6:
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_kvk_contribution_tab_btn"), map);
                break;
        }

        yield break;
    }

    /// <summary>
    /// Closing turns off clicks, plays the tween backward or hides the root, and stops every
    /// pending timer on this component.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        // SetClickable returns a BoxCollider, which is enabled again right after clicks are turned
        // off.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        // Without a tween there is no closing animation, so the root is hidden directly.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        // The overload with no arguments cancels every Invoke and InvokeRepeating on this
        // component, so neither the countdown nor the rank refresh keeps running once the window
        // is closed.
        CancelInvoke();
        yield break;
    }

    /// <summary>
    /// Draws the header shared by all pages: the highlighted tab, title, illustration, score,
    /// corner badge, kingdom tag and the phase countdown. It depends on m_page_state already being
    /// set by the calling tab handler, and it finishes by starting the one-second
    /// UpdateThemeDetailPage timer.
    /// </summary>
    private void SetEventInfoRoot(Hashtable hash_param)
    {
        // Cancelled before the timer is rescheduled at the end, so repeated header redraws do not
        // stack extra repeating calls of UpdateThemeDetailPage.
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
        ThemeEventBrief basic = m_theme_detail.m_basic;
        // Highlights the tab button of the current page; pages 0 to 3 live in the ordinary tab
        // group and 4 to 6 in the KVK group.
        switch (m_page_state)
        {
            case 0:
                m_ui_container["theme_event_tab_group"]["event_tab_btn"].SetButton();
                break;
            case 1:
                m_ui_container["theme_event_tab_group"]["goal_tab_btn"].SetButton();
                break;
            case 2:
                m_ui_container["theme_event_tab_group"]["rank_tab_btn"].SetButton();
                break;
            case 3:
                m_ui_container["theme_event_tab_group"]["contribution_tab_btn"].SetButton();
                break;
            case 4:
                m_ui_container["kvk_theme_event_tab_group"]["kvk_event_tab_btn"].SetButton();
                break;
            case 5:
                m_ui_container["kvk_theme_event_tab_group"]["kvk_kingdom_tab_btn"].SetButton();
                break;
            case 6:
                m_ui_container["kvk_theme_event_tab_group"]["kvk_contribution_tab_btn"].SetButton();
                break;
        }

        m_ui_container["event_info_root"]["name_desc"].text = basic.m_title;
        m_ui_container["event_info_root"]["theme_event_item_bg_icon"].icon =
            DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, basic.m_ui_name);
        // A KVK header shows the player's own score from m_self_result, while an ordinary header
        // shows the alliance score from m_alliance_result, each with its own label.
        if (m_is_kvk_evnet)
        {
            m_ui_container["event_info_root"]["point_root"]["point_desc"].text = m_theme_detail.m_self_result.m_score + "";
            m_ui_container["event_info_root"]["point_root"]["point_lb"].text = DocmData.GetLabel(14009);
        }
        else
        {
            m_ui_container["event_info_root"]["point_root"]["point_desc"].text = m_theme_detail.m_alliance_result.m_score + "";
            m_ui_container["event_info_root"]["point_root"]["point_lb"].text = DocmData.GetLabel(65145);
        }

        // The label backgrounds are resized to fit the new texts, with 20 units of padding for the
        // score and 40 for the label.
        UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["point_root"]["point_desc"].transform,
                                  m_ui_container["event_info_root"]["point_root"]["desc_bg"].transform,
                                  20, 0);
        UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["point_root"]["point_lb"].transform,
                                  m_ui_container["event_info_root"]["point_root"]["label_bg"].transform,
                                  40, 0);

        if (m_is_kvk_evnet)
        {
            IconCtrl.LoadIcon(m_ui_container["event_info_root"]["name_bg"].transform,
                              DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 75), false);
            IconCtrl.LoadIcon(m_ui_container["event_info_root"]["cornermark_status_root"]["show_status"]
                              ["cornermark_sp"].transform,
                              DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,
                                                   74), false);
            m_ui_container["event_info_root"]["cornermark_status_root"]["show_status"]["cornermark_lb"].text = DocmData.GetLabel(65119);
        }
        else
        {
            IconCtrl.LoadIcon(m_ui_container["event_info_root"]["name_bg"].transform,
                              DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,
                                                   76), false);
            IconCtrl.LoadIcon(m_ui_container["event_info_root"]["cornermark_status_root"]["show_status"]["cornermark_sp"].transform,
                              DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 47), false);
            m_ui_container["event_info_root"]["cornermark_status_root"]["show_status"]["cornermark_lb"].text = DocmData.GetLabel(65060);
        }
        // Every header draw first resets the art to normal colour and clears m_theme_btn_gray, so
        // the ended branch below is the only way the art can end up grey.
        SetPictureNormalColor(m_ui_container["event_info_root"].transform);

        // The kingdom tag is shown for any non-zero m_is_kingdom.
        if (basic.m_is_kingdom == 0)
        {
            m_ui_container["event_info_root"]["cornermark_status_root"]["kingdows_status"].active = false;
        }
        else
        {
            m_ui_container["event_info_root"]["cornermark_status_root"]["kingdows_status"].active = true;
            m_ui_container["event_info_root"]["cornermark_status_root"]["kingdows_status"]["lb"].
                text = DocmData.GetLabel("65057");
        }

        // Seconds remaining, taken from the game clock so that it matches what
        // UpdateThemeDetailPage later counts down.
        long sec = 0;

        // Status 0 counts down to the start time, 1 to the end time, and any other value is
        // treated as ended and shows no countdown.
        if (basic.m_theme_status == 0)
        {
            m_ui_container["event_info_root"]["time_root"]["preview_status"].SetTab();
            // For example, a start time 3700 s after GameTime gives sec = 3700, which is passed to
            // SecToDHMS as an int.
            sec = basic.m_begin_time - TimerManager.GameTime();
            m_ui_container["event_info_root"]["time_root"]["preview_status"]
                ["time_desc"].text = Util.SecToDHMS((int)sec);
            UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].transform,
                                      m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_bg"].transform,
                                      40, 0);
            UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["preview_lb"].transform,
                                      m_ui_container["event_info_root"]["time_root"]["preview_status"]["label_bg"].transform,
                                      40, 0);
        }
        else if (basic.m_theme_status == 1)
        {
            m_ui_container["event_info_root"]["time_root"]["ongoing_status"].SetTab();
            sec = basic.m_end_time - TimerManager.GameTime();
            m_ui_container["event_info_root"]["time_root"]["ongoing_status"]
                ["time_desc"].text = Util.SecToDHMS((int)sec);
            UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].transform,
                                      m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_bg"].transform,
                                      40, 0);
            UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["ongoing_lb"].transform,
                                      m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["label_bg"].transform,
                                      40, 0);
        }
        else
        {
            m_ui_container["event_info_root"]["time_root"]["ended_status"].SetTab();
            UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ended_status"]["ended_lb"].transform,
                                      m_ui_container["event_info_root"]["time_root"]["ended_status"]["label_bg"].transform,
                                      40, 0);
            // After an ended event, the art is greyed only once m_lable_end has passed; before
            // that moment the ended header keeps its normal colour.
            sec = basic.m_lable_end - TimerManager.GameTime();
            if (sec < 0)
            {
                SetPictureGray(m_ui_container["event_info_root"].transform);
            }
        }

        // The first tick comes one second after the draw and then one per second; each tick
        // updates the same countdown that was drawn above.
        InvokeRepeating("UpdateThemeDetailPage", 1, 1f);
    }

    /// <summary>
    /// Redraws the event description page: header, description text, up to five top rewards and the
    /// scoring guide. The -1 check skips all content for a detail without a valid id, but the
    /// scroll view is still refreshed.
    /// </summary>
    public void view_event_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        // Set before SetEventInfoRoot runs, because that method reads m_page_state to pick which
        // tab button to highlight.
        m_page_state = 0;
        m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
        m_ui_container["theme_tab_root"]["event_root"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
        ThemeEventBrief basic = m_theme_detail.m_basic;

        // The description background grows with the text height (24 units of padding), and the
        // guide section is then laid out beneath the rewards.
        if (basic.m_id != -1)
        {
            SetEventInfoRoot(hash_param);

            m_ui_container["event_root"]["event_desc_root"]["event_info_desc"].text = basic.m_content;
            UiUtil.SetBackgroundHeight(m_ui_container["event_root"]["event_desc_root"]["event_info_desc"].transform,
                                       m_ui_container["event_root"]["event_desc_root"]["cue_sp"].transform,
                                       24, 4.0f);
            SetEventTopRewards();
            SetGuideInfo(m_ui_container["event_root"].transform);
        }

        // The first argument repositions the scroll view, so switching to this tab always starts
        // from the top.
        m_event_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// Redraws the goals page: the header, a progress bar marked at every goal threshold, and one
    /// row per goal with its rewards and claim state.
    /// </summary>
    public void view_goal_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 1;
        m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
        m_ui_container["theme_tab_root"]["goals_root"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

        // The invalid id guard leaves the page without content while still refreshing the scroll
        // view below.
        if (m_theme_detail.m_basic.m_id != ThemeEventBrief.INVALID_ID)
        {
            SetEventInfoRoot(hash_param);

            UiUtil.SetBackgroundHeight(m_ui_container["goals_root"]["goals_rewards_info_lb"].transform,
                                       m_ui_container["goals_root"]["title_bg"].transform,
                                       24, 4.0f);
            // Places the progress block three units beneath the title, before the bar and the list
            // are filled.
            UiUtil.SetWidgetUpDown(m_ui_container["goals_root"]["point_progress_root"].transform,
                                   m_ui_container["goals_root"]["title_root"].transform,
                                   3, true);
            SetPointProgress();
            SetGoalList();
        }

        m_goals_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// Redraws the alliance ranking page for the event's current phase. The hash may carry "re_pos"
    /// to keep the scroll position, which the periodic refresh uses.
    /// </summary>
    public void view_rank_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 2;
        m_ui_container["bottom_bar_status_group"]["rank_bottom_bar_status"].SetTab();
        m_ui_container["theme_tab_root"]["rank_root"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

        if (m_theme_detail.m_basic.m_id != ThemeEventBrief.INVALID_ID)
        {
            SetEventInfoRoot(hash_param);
            ThemeEventBrief basic = m_theme_detail.m_basic;
            // Preview shows the rank reward tiers, ongoing shows live ranks and starts a periodic
            // refresh, and ended shows the final ranks without any timer.
            if (basic.m_theme_status == 0)
            {
                SetRankTabRewardInfo();
            }
            else if (basic.m_theme_status == 1)
            {
                //活动进行中
                SetRankTabRankInfo();
                // The refresh interval comes from the event brief in seconds; for example, a value
                // of 30 first fires after 30 s and then every 30 s until UpdateThemeRankPage
                // cancels itself.
                float second = basic.m_auto_refresh_interval * 1f;
                InvokeRepeating("UpdateThemeRankPage", second, second);
            }
            else if (basic.m_theme_status == 2)
            {
                //活动结束
                SetRankTabRankInfo();
            }
        }

        // Defaults to true, so a user switching tabs lands at the top, while the timer's refresh
        // passes false to keep the list where the user left it.
        bool re_pos = true;
        if (hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        m_rank_scroll_view.UpdateView(re_pos, false, true);
    }

    /// <summary>
    /// Redraws the alliance member contribution page, or an empty state when no member has
    /// contributed.
    /// </summary>
    public void view_contribution_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 3;
        m_ui_container["theme_tab_root"]["contribution_root"].SetTab();
        m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

        if (m_theme_detail.m_basic.m_id != ThemeEventBrief.INVALID_ID)
        {
            SetEventInfoRoot(hash_param);
            // With contributions, the member list is filled and laid out three units below the
            // title; with none, the empty-state panel is shown instead.
            if (m_theme_detail.m_alliance_contribution.Count > 0)
            {
                m_ui_container["contribution_root"]["have_contribution_root"].SetTab();
                UiUtil.SetBackgroundHeight(m_ui_container["contribution_root"]["member_info_lb"].transform,
                                           m_ui_container["contribution_root"]["title_bg"].transform,
                                           24, 4.0f);
                SetContributionList();
                UiUtil.SetWidgetUpDown(m_ui_container["contribution_root"]["have_contribution_root"]["title_root"].transform,
                                       m_ui_container["contribution_root"]["have_contribution_root"]["member_list_root"].transform,
                                       3, true);
            }
            else
            {
                // The tab button is highlighted again and the per-second header timer is started
                // for the empty state as well.
                m_ui_container["theme_event_tab_group"]["contribution_tab_btn"].SetButton();
                m_ui_container["contribution_root"]["no_contribution_root"].SetTab();
                InvokeRepeating("UpdateThemeDetailPage", 1, 1f);
            }
        }

        m_contribution_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// KVK counterpart of the event page: the description, a single victory reward block in place
    /// of the top reward list, and the scoring guide.
    /// </summary>
    public void view_kvk_event_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 4;
        m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
        m_ui_container["theme_tab_root"]["kvk_event_root"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
        ThemeEventBrief basic = m_theme_detail.m_basic;

        if (basic.m_id != -1)
        {
            SetEventInfoRoot(hash_param);

            m_ui_container["kvk_event_root"]["event_desc_root"]["event_info_desc"].text = basic.m_content;
            UiUtil.SetBackgroundHeight(m_ui_container["kvk_event_root"]["event_desc_root"]["event_info_desc"].transform,
                                       m_ui_container["kvk_event_root"]["event_desc_root"]["cue_sp"].transform,
                                       24, 4.0f);
            SetKVKEventVictoryReward();
            SetGuideInfo(m_ui_container["kvk_event_root"].transform);
        }

        m_kvk_event_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// Redraws the kingdom-versus-kingdom ranking page; the head-to-head contest panel appears only
    /// when the event lists exactly two kingdoms.
    /// </summary>
    public void view_kvk_kingdom_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 5;
        m_ui_container["bottom_bar_status_group"]["rank_bottom_bar_status"].SetTab();
        m_ui_container["rank_bottom_bar_status"]["preview_bottom_bar_root"].SetTab();
        m_ui_container["theme_tab_root"]["kvk_rank_root"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

        if (m_theme_detail.m_basic.m_id != ThemeEventBrief.INVALID_ID)
        {
            SetEventInfoRoot(hash_param);
            SetKVKRankInfo();
            // With two kingdoms the layout runs description, contest panel, rank list, each one
            // unit below the previous; otherwise the contest panel is hidden and the rank list
            // sits directly under the description.
            if (m_theme_detail.m_basic.m_sid_list.Count == 2)
            {
                m_ui_container["kvk_rank_root"]["kingdom_contest_root"].active = true;
                SetKVKKingdomContestInfo();
                UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_desc_root"].transform,
                                       m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"].transform,
                                       1, true);
                UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"].transform,
                                       m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"].transform,
                                       1, true);
            }
            else
            {
                m_ui_container["kvk_rank_root"]["kingdom_contest_root"].active = false;
                UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_desc_root"].transform,
                                       m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"].transform,
                                       1, true);
            }
        }

        // Same "re_pos" handling as the alliance ranking page: the position resets unless the hash
        // supplies false.
        bool re_pos = true;
        if (hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        m_kvk_rank_scroll_view.UpdateView(re_pos, false, true);
    }

    /// <summary>
    /// Redraws the KVK player contribution page, or an empty state with the per-second header timer
    /// when the list is empty.
    /// </summary>
    public void view_kvk_contribution_tab_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateThemeDetailPage");
        CancelInvoke("UpdateThemeRankPage");
        m_page_state = 6;
        m_ui_container["theme_tab_root"]["kvk_contribution_root"].SetTab();
        m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();

        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

        if (m_theme_detail.m_basic.m_id != ThemeEventBrief.INVALID_ID)
        {
            SetEventInfoRoot(hash_param);
            // Title and refresh-time texts are filled before SetKVKContributionList builds the
            // rows, and the three blocks are then stacked three units apart.
            if (m_theme_detail.m_kindom_contribution.Count > 0)
            {
                m_ui_container["kvk_contribution_root"]["have_contribution_root"].SetTab();
                UiUtil.SetBackgroundHeight(m_ui_container["kvk_contribution_root"]["desc_root"]["contribution_lb"].transform,
                                           m_ui_container["kvk_contribution_root"]["desc_root"]["desc_bg"].transform,
                                           24, 4.0f);
                // The title label takes the number of contributors as its parameter; for example,
                // 12 entries pass "12".
                m_ui_container["kvk_contribution_root"]["have_contribution_root"]["title_root"]["title_lb"].text = DocmData.GetEscLabel(
                    65126, m_theme_detail.m_kindom_contribution.Count + "");
                m_ui_container["kvk_contribution_root"]["have_contribution_root"]["title_root"]["refresh_time_desc"].text =
                    DocmData.GetEscLabel(30003, Util.SecToYMDHMS(m_theme_detail.m_basic.m_last_update_time));
                SetKVKContributionList();
                UiUtil.SetWidgetUpDown(m_ui_container["kvk_contribution_root"]["have_contribution_root"]["desc_root"].transform,
                                       m_ui_container["kvk_contribution_root"]["have_contribution_root"]["title_root"].transform,
                                       3, true);
                UiUtil.SetWidgetUpDown(m_ui_container["kvk_contribution_root"]["have_contribution_root"]["title_root"].transform,
                                       m_ui_container["kvk_contribution_root"]["have_contribution_root"]["member_list_root"].transform,
                                       3, true);
            }
            else
            {
                m_ui_container["kvk_contribution_root"]["no_contribution_root"].SetTab();
                InvokeRepeating("UpdateThemeDetailPage", 1, 1f);
            }
        }

        m_kvk_contribution_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// Re-runs whichever tab handler matches m_page_state with the new hash, so a refresh redraws
    /// the page already on screen instead of returning to the first tab.
    /// </summary>
    public void view_refresh_window(Hashtable hash_param)
    {
        switch (m_page_state)
        {
            case 0:
                view_event_tab_btn(hash_param);
                break;
            case 1:
                view_goal_tab_btn(hash_param);
                break;
            case 2:
                view_rank_tab_btn(hash_param);
                break;
            case 3:
                view_contribution_tab_btn(hash_param);
                break;
            case 4:
                view_kvk_event_tab_btn(hash_param);
                break;
            case 5:
                view_kvk_kingdom_tab_btn(hash_param);
                break;
            case 6:
                view_kvk_contribution_tab_btn(hash_param);
                break;
        }
    }

    /// <summary>
    /// Fills five fixed slots named "[1]top_reward_icon" to "[5]top_reward_icon" from m_top_reward
    /// in order and hides the unused slots.
    /// </summary>
    private void SetEventTopRewards()
    {
        UiUtil.SetWidgetUpDown(m_ui_container["event_root"]["event_desc_root"].transform,
                               m_ui_container["event_root"]["top_rewards_root"].transform,
                               0, true);

        List<Reward> top_rewards = m_theme_detail.m_top_reward;
        // Only five slots are read, so any rewards beyond the fifth are not shown.
        const int MAX_REWARD_COUNT = 5;
        for (int i = 0; i < MAX_REWARD_COUNT; ++i)
        {
            // Slot names count from 1: index 0 fills "[1]top_reward_icon". With three rewards,
            // slots 1 to 3 are shown and slots 4 and 5 are hidden.
            string item_name = string.Format("[{0}]top_reward_icon", i + 1);
            if (i < top_rewards.Count)
            {
                Reward reward = top_rewards[i];
                m_ui_container["event_root"]["top_rewards_root"]["item_root"][item_name].gameObject.SetActive(true);
                m_ui_container["event_root"]["top_rewards_root"]["item_root"][item_name].icon =
                    DataUtil.GetIconName(reward.m_type, reward.m_icon_name);
                // The only difference between the two calls is the fourth SetReward argument,
                // which is true for rewards of type 1.
                if (reward.m_type == 1)
                {
                    RewardUtil.SetReward(m_ui_container["event_root"]["top_rewards_root"]["item_root"][item_name].transform,
                                         reward, true, true, true);
                }
                else
                {
                    RewardUtil.SetReward(m_ui_container["event_root"]["top_rewards_root"]["item_root"][item_name].transform,
                                         reward, true, false, true);
                }
            }
            else
            {
                m_ui_container["event_root"]["top_rewards_root"]["item_root"][item_name].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds one row per scoring rule under the given page root, shared by the event and KVK event
    /// pages, then stacks the guide below the top reward block.
    /// </summary>
    private void SetGuideInfo(Transform parent)
    {
        List<ThemeEventScoreRule> score_rule = m_theme_detail.m_score_rule;
        const int ITEM_HEIGHT = 74;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> transform_list = new List<Transform>();
        Transform grid = m_ui_container[parent]["guide_info_root"]["list_root"].transform;
        // Rows are 74 units apart in a single column, and Instantiate fills transform_list with
        // one transform per rule.
        instantian.Init(grid, ITEM_HEIGHT, 1f, 1, false);
        instantian.Instantiate(score_rule.Count, ref transform_list, true);

        for (int idx = 0; idx < score_rule.Count; idx++)
        {
            ThemeEventScoreRule scoreRule = score_rule[idx];
            transform_list[idx].localScale = Vector3.one;
            Transform theTransform = transform_list[idx];
            m_ui_container[theTransform]["name_desc"].text = scoreRule.m_doc;
            // Points above 1 use label 14152 and everything else uses 14072; for example, 5 points
            // becomes "5" through label 14152, while 1 point goes through label 14072.
            if (scoreRule.m_points > 1)
            {
                m_ui_container[theTransform]["point_desc"].text = DocmData.GetEscLabel(14152, scoreRule.m_points.ToString("n0"));
            }
            else
            {
                m_ui_container[theTransform]["point_desc"].text = DocmData.GetEscLabel(14072, scoreRule.m_points.ToString("n0"));
            }
        }
        // The list is placed under the guide title, and the whole guide is then placed under the
        // parent's top reward block.
        UiUtil.SetWidgetUpDown(m_ui_container[parent]["guide_info_root"]["title_root"].transform,
                               m_ui_container[parent]["guide_info_root"]["list_root"].transform,
                               0, true);
        UiUtil.SetWidgetUpDown(m_ui_container[parent]["top_rewards_root"].transform,
                               m_ui_container[parent]["guide_root"].transform,
                               0, true);
    }

    /// <summary>
    /// Per-second tick started by SetEventInfoRoot. It redraws the countdown of the current phase,
    /// and when that countdown passes zero it stops and broadcasts a window refresh so the page is
    /// drawn again for the new phase.
    /// </summary>
    private void UpdateThemeDetailPage()
    {
        // The timer stops itself as soon as the header is no longer active, so a hidden page does
        // not keep ticking.
        if (m_ui_container["alliance_theme_detail_page"]["event_info_root"].active == false)
        {
            CancelInvoke("UpdateThemeDetailPage");
            return;
        }

        ThemeEventBrief basic = m_theme_detail.m_basic;

        long sec = 0;
        // Ongoing: while time remains, only the countdown text and its background width are
        // updated.
        if (basic.m_theme_status == 1)
        {
            // Ongoing
            sec = basic.m_end_time - TimerManager.GameTime();
            if (sec >= 0)
            {
                force_set = false;
                m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].
                    text = Util.SecToDHMS((int)sec);
                UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].
                                          transform,
                                          m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_bg"].
                                          transform,
                                          40, 0);
            }
            else
            {
                // The timer is cancelled before the refresh broadcast so that the redraw, which
                // starts a new timer through SetEventInfoRoot, is not followed by ticks from this
                // one.
                CancelInvoke("UpdateThemeDetailPage");
                force_set = true;
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_refresh_window"), null);
            }
        }
        else if (basic.m_theme_status == 0)
        {
            // Preview
            sec = basic.m_begin_time - TimerManager.GameTime();
            if (sec >= 0)
            {
                m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].
                    text = Util.SecToDHMS((int)sec);
                UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].
                                          transform,
                                          m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_bg"].
                                          transform,
                                          40, 0);
            }
            else
            {
                // The preview countdown ending triggers the same refresh, and the redraw shows
                // whatever status the detail then holds.
                CancelInvoke("UpdateThemeDetailPage");
                MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_refresh_window"), null);
            }
        }
        else if (basic.m_theme_status == 2)
        {
            // Ended
            sec = basic.m_lable_end - TimerManager.GameTime();
            // Ended: the art is greyed once m_lable_end has passed; m_theme_btn_gray then stops
            // SetPictureGray from running again on later ticks.
            if (sec < 0 && m_theme_btn_gray == false)
            {
                force_set = true;
                SetPictureGray(m_ui_container["event_info_root"].transform);
            }
        }
    }

    /// <summary>
    /// Periodic tick for the live alliance ranking, started by view_rank_tab_btn at the event's
    /// refresh interval.
    /// </summary>
    private void UpdateThemeRankPage()
    {
        // Stops when the ranking page is hidden or the event is no longer ongoing, so it only runs
        // during status 1 on a visible rank page.
        if (m_ui_container["theme_tab_root"]["rank_root"].active == false || m_theme_detail.m_basic.m_theme_status !=
            1)
        {
            CancelInvoke("UpdateThemeRankPage");
            return;
        }

        // Broadcasts the rank tab action with "re_pos" false so the rank page is refreshed without
        // jumping the list back to the top.
        Hashtable hashtable = new Hashtable() { { "re_pos", false } };
        MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_rank_tab_btn"), hashtable);
    }

    /// <summary>
    /// Turns the alliance goal thresholds and the current alliance score into the goals progress
    /// bar and its comma-grouped score text.
    /// </summary>
    private void SetPointProgress()
    {
        // Each goal's m_to becomes one threshold in list order; for example, goals ending at 1000,
        // 5000 and 20000 give the thresholds [1000, 5000, 20000].
        List<ThemeEventReward> alliance_goal_rewards = m_theme_detail.m_alliance_goal_reward;
        List<int> goals_list = new List<int>();
        for (int i = 0; i < alliance_goal_rewards.Count; i++)
        {
            goals_list.Add(alliance_goal_rewards[i].m_to);
        }

        long cur_points = m_theme_detail.m_alliance_result.m_score;

        Transform prog1 = m_ui_container["theme_tab_root"]["goals_root"]["point_progress_bar"].transform;
        SetProgressBar(prog1, goals_list, cur_points);
        m_ui_container["theme_tab_root"]["goals_root"]["point_progress_root"]["cur_points_desc"].text =
            Util.LongValueToCommaString(cur_points);
    }

    /// <summary>
    /// get_point defaults to 0 and is handed, together with the thresholds, to the MyOffsetProgress
    /// component on the given transform.
    /// </summary>
    private void SetProgressBar(Transform trans, List<int> goals_list, long get_point = 0)
    {
        MyOffsetProgress myOffsetProgress = trans.GetComponent<MyOffsetProgress>();
        myOffsetProgress.InitProgress(goals_list, get_point);
    }

    /// <summary>
    /// Builds one row per alliance goal, with its target, rewards and claim state, and chains the
    /// rows vertically under the goals title.
    /// </summary>
    private void SetGoalList()
    {
        List<ThemeEventReward> list = m_theme_detail.m_alliance_goal_reward;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["goals_root"]["goal_list_root"].transform;
        // A spacing of 0 leaves row placement to the SetWidgetUpDown calls in the loop.
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(list.Count, ref translist, true);
        for (int i = 0; i < list.Count; i++)
        {
            ThemeEventReward reward = (ThemeEventReward)list[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];
            // Label 65101 receives the goal number and target joined by "&"; for example, the
            // first goal with m_to 10000 passes "1&10,000" when the culture groups thousands with
            // commas.
            m_ui_container[theTransform]["goal_desc"].text = DocmData.GetEscLabel(65101, (i + 1) + "&" + reward.m_to.ToString("n0"));
            SetGoalRewardItem(theTransform, reward, i);
            UiUtil.SetWidgetUpDown(m_ui_container[theTransform]["reward_desc_root"].transform,
                                   m_ui_container[theTransform]["reward_list_root"].transform,
                                   0, true);
            // Each row after the first is placed directly under the previous one, so the order of
            // m_alliance_goal_reward is the displayed order.
            if (i > 0)
            {
                Transform lastTransform = translist[i - 1];
                UiUtil.SetWidgetUpDown(lastTransform, theTransform, 0, true);
            }
        }

        // After the loop, the list root is placed one unit under the title.
        UiUtil.SetWidgetUpDown(m_ui_container["goals_root"]["title_root"].transform,
                               m_ui_container["goal_list_root"].transform,
                               1, true);
    }

    /// <summary>
    /// Fills the reward row of one goal. index is not read in this method.
    /// </summary>
    private void SetGoalRewardItem(Transform cur_tran, ThemeEventReward goal_reward, int index)
    {
        List<Reward> reward_list = goal_reward.m_reward_list;
        // Reward icons are instantiated 106 units apart.
        const int space = 106;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container[cur_tran]["reward_list_root"].transform;
        instantian.Init(grid, space, 1f, 1, false);
        instantian.Instantiate(reward_list.Count, ref translist, true);
        for (int i = 0; i < reward_list.Count; i++)
        {
            Reward reward = reward_list[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];

            m_ui_container[theTransform]["num_desc"].text = "*" + reward.m_num.ToString("n0");
            if (reward.m_type == 1)
            {
                RewardUtil.SetReward(m_ui_container[theTransform]["reward_icon"].transform,
                                     reward, true, true, true);
            }
            else
            {
                RewardUtil.SetReward(m_ui_container[theTransform]["reward_icon"].transform,
                                     reward, true, false, true);
            }

            // Release builds show just the reward name; other builds prefix its type and id, so
            // type 2 with id 5 appears as "(2)(5)" followed by the name.
            if (Const.IS_RELEASE)
            {
                m_ui_container[theTransform]["name_desc"].text = reward.m_name;
            }
            else
            {
                m_ui_container[theTransform]["name_desc"].text = "(" + reward.m_type + ")(" + reward.m_id + ")" + reward.m_name;
            }

            UiUtil.SetWidgetLeftRight(m_ui_container[theTransform]["reward_icon"].transform,
                                      m_ui_container[theTransform]["name_desc"].transform,
                                      10, true);

            // The claim mark comes from the goal, not the reward, so every reward row in a goal
            // shows the same has_get or not_get icon.
            if (goal_reward.m_has_get)
            {
                m_ui_container[theTransform]["result_icon_root"]["has_get"].active = true;
                m_ui_container[theTransform]["result_icon_root"]["not_get"].active = false;
            }
            else
            {
                m_ui_container[theTransform]["result_icon_root"]["has_get"].active = false;
                m_ui_container[theTransform]["result_icon_root"]["not_get"].active = true;
            }
        }
    }

    /// <summary>
    /// Preview rank page: for every reward tier it shows the rank range and a nested list of the
    /// rewards in that tier, with the tiers stacked in list order.
    /// </summary>
    private void SetRankTabRewardInfo()
    {
        m_ui_container["rank_root"]["rank_list_root"]["preview_status"].SetTab();
        m_ui_container["rank_bottom_bar_status"]["preview_bottom_bar_root"].SetTab();
        UiUtil.SetBackgroundHeight(m_ui_container["rank_root"]["preview_status"]["rank_rewards_info_lb"].transform,
                                   m_ui_container["rank_root"]["preview_status"]["title_bg"].transform,
                                   24, 4.0f);

        List<ThemeEventReward> list = m_theme_detail.m_rank_reward;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["rank_root"]["preview_reward_list_root"]["reward_list_panel"].transform;
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(list.Count, ref translist, true);

        for (int idx = 0; idx < list.Count; idx++)
        {
            ThemeEventReward reward_item = (ThemeEventReward)list[idx];
            translist[idx].localScale = Vector3.one;
            Transform theTransform = translist[idx];
            // A single-rank tier uses label 65103 with one number; a range uses 65106 with both
            // ends joined by "&", for example 4 to 10 passes "4&10".
            if (reward_item.m_from == reward_item.m_to)
            {
                m_ui_container[theTransform]["reward_desc"].text = DocmData.GetEscLabel(65103, reward_item.m_from.ToString());
            }
            else
            {
                m_ui_container[theTransform]["reward_desc"].text = DocmData.GetEscLabel(65106, reward_item.m_from.ToString() + "&" + reward_item.m_to.ToString());
            }
            List<Reward> reward_list = reward_item.m_reward_list;

            // Rewards inside a tier are placed 104 units apart, with a second ObjInstantian for
            // each tier row.
            const int REWARD_ITEM_HEIGHT = 104;
            ObjInstantian instantian_s = new ObjInstantian();
            List<Transform> translist_s = new List<Transform>();
            Transform grid_s = m_ui_container[theTransform]["reward_list_root"].transform;
            instantian_s.Init(grid_s, REWARD_ITEM_HEIGHT, 1f, 1, false);
            instantian_s.Instantiate(reward_list.Count, ref translist_s, true);
            for (int i = 0; i < reward_list.Count; i++)
            {
                Reward reward = (Reward)reward_list[i];
                translist_s[i].localScale = Vector3.one;
                Transform tran = translist_s[i];
                SetRewardItem(tran, reward);
            }
            UiUtil.SetWidgetUpDown(m_ui_container[theTransform]["reward_desc_root"].transform,
                                   m_ui_container[theTransform]["reward_list_root"].transform,
                                   0, true);
            // Each tier sits two units below the previous one, and the first tier is placed by the
            // title layout after the loop.
            if (idx > 0)
            {
                Transform lastTransform = translist[idx - 1];
                UiUtil.SetWidgetUpDown(lastTransform, theTransform, 2, true);
            }
        }

        // Finally, the tier panel is placed under the preview title.
        UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["preview_status"]["title_root"].transform,
                               m_ui_container["rank_root"]["preview_status"]["reward_list_panel"].transform,
                               0, true);
    }

    /// <summary>
    /// Live or final rank page: shows the refresh time, the alliance's own standing and then the
    /// full rank list.
    /// </summary>
    private void SetRankTabRankInfo()
    {
        m_ui_container["rank_bottom_bar_status"]["ongoing_bottom_bar_root"].SetTab();
        m_ui_container["rank_root"]["rank_list_root"]["ongoing_status"].SetTab();
        UiUtil.SetBackgroundHeight(m_ui_container["rank_root"]["ongoing_status"]["rank_rewards_info_lb"].transform,
                                   m_ui_container["rank_root"]["ongoing_status"]["title_bg"].transform,
                                   24, 4.0f);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["title_root"].transform,
                               m_ui_container["rank_root"]["ongoing_status"]["rank_desc_root"].transform,
                               1, true);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["rank_desc_root"].transform,
                               m_ui_container["rank_root"]["ongoing_status"]["self_rank_root"].transform,
                               1, true);

        ThemeEventBrief basic = m_theme_detail.m_basic;
        List<AllianceResult> ranks = m_theme_detail.m_alliance_rank_result;
        AllianceResult selfRank = m_theme_detail.m_alliance_result;
        m_ui_container["ongoing_rank_list_root"]["rank_desc_root"]["refresh_time_desc"].text = DocmData.GetEscLabel(30003, Util.SecToYMDHMS(basic.m_last_update_time));
        // An empty rank list shows the 65116 tip and hides the list; otherwise the own-alliance
        // block is filled and SetRankItem builds the rows.
        if (ranks.Count > 0)
        {
            // A self rank of 0 means the alliance has no placing and gets the 65112 tip instead of
            // a rank row.
            if (selfRank.m_rank == 0)
            {
                m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
                m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetLabel(65112);
            }
            else if (selfRank.m_is_accurate == 1)
            {
                // Only an m_is_accurate value of 1 shows the full own row, with rank, server,
                // optional score and name.
                m_ui_container["ongoing_rank_list_root"]["have_rank_status"].SetTab();
                m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["rank_desc"].text = selfRank.m_rank.ToString();
                m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["server_desc"].text = "K" + selfRank.m_sid;
                if (m_theme_detail.m_basic.m_show_rank_score)
                {
                    m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].active = true;
                    m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].text = Util.LongValueToCommaString(selfRank.m_score);
                }
                else
                {
                    m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].active = false;
                }
                // With a short name, label 92 formats it and the full name is appended after it;
                // otherwise only the full name is shown.
                if (string.IsNullOrEmpty(selfRank.m_al_short_name))
                {
                    m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["name_desc"].text = selfRank.m_al_name;
                }
                else
                {
                    m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["name_desc"].text = DocmData.GetEscLabel(
                                                                                                          92, selfRank.m_al_short_name) + selfRank.m_al_name;
                }
            }
            else
            {
                // A rank that is not flagged accurate is only quoted inside the 65113 tip; for
                // example, rank 57 passes "57".
                m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
                m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetEscLabel(65113, selfRank.m_rank.
                    ToString());
            }
            m_ui_container["ongoing_rank_list_root"]["rank_list_root"].active = true;
            SetRankItem();
        }
        else
        {
            m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
            m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetLabel(65116);
            m_ui_container["ongoing_rank_list_root"]["rank_list_root"].active = false;
        }
    }

    /// <summary>
    /// Fills one reward cell: a name, debug-prefixed outside release builds, the icon, and the
    /// amount as "*" plus the number without grouping, for example "*1500".
    /// </summary>
    private void SetRewardItem(Transform trans, Reward reward)
    {
        if (Const.IS_RELEASE)
        {
            m_ui_container[trans]["name_desc"].text = reward.m_name;
        }
        else
        {
            m_ui_container[trans]["name_desc"].text = "(" + reward.m_type + ")(" + reward.m_id + ")" + reward.m_name;
        }
        RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, reward, true, false, true);
        m_ui_container[trans]["num_desc"].text = "*" + reward.m_num.ToString();
    }

    /// <summary>
    /// Builds the alliance ranking rows from m_alliance_rank_result in list order and places the
    /// list under the own-alliance block.
    /// </summary>
    private void SetRankItem()
    {
        List<AllianceResult> ranks = m_theme_detail.m_alliance_rank_result;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["ongoing_rank_list_root"]["rank_list_root"]["rank_list_panel"].transform;
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(ranks.Count, ref translist, true);

        for (int i = 0; i < ranks.Count; i++)
        {
            AllianceResult rank = (AllianceResult)ranks[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];

            // Ranks 1 to 3 get an icon chosen by rank minus one from icon type 92 and hide the
            // number; for example, rank 2 asks for icon 1. Any other rank shows its number and
            // hides the icon.
            if (rank.m_rank >= 1 && rank.m_rank <= 3)
            {
                //金银铜icon
                m_ui_container[theTransform]["rank_icon"].icon = DataUtil.GetIconName(92, rank.m_rank - 1);
                m_ui_container[theTransform]["rank_desc"].active = false;
            }
            else
            {
                m_ui_container[theTransform]["rank_desc"].text = rank.m_rank.ToString();
                m_ui_container[theTransform]["rank_icon"].active = false;
            }
            m_ui_container[theTransform]["server_desc"].text = "K" + rank.m_sid;
            if (string.IsNullOrEmpty(rank.m_al_short_name))
            {
                m_ui_container[theTransform]["name_desc"].text = rank.m_al_name;
            }
            else
            {
                m_ui_container[theTransform]["name_desc"].text = DocmData.GetEscLabel(92,
                                                                                            rank.m_al_short_name) + rank.m_al_name;
            }
            if (m_theme_detail.m_basic.m_show_rank_score)
            {
                m_ui_container[theTransform]["points_desc"].active = true;
                m_ui_container[theTransform]["points_desc"].text = Util.LongValueToCommaString(rank.m_score);
            }
            else
            {
                m_ui_container[theTransform]["points_desc"].active = false;
            }
            // Each row is renamed to include the alliance's m_aid in square brackets, so the rows
            // can be told apart by id.
            theTransform.gameObject.name = "[" + rank.m_aid + "]rank_list_item";
            // Rows are chained two units apart, so the displayed order follows the list order.
            if (i > 0)
            {
                Transform lastTransform = translist[i - 1];
                UiUtil.SetWidgetUpDown(lastTransform, theTransform, 2, true);
            }
        }

        // Finally, the whole list is placed two units under the own-alliance block.
        UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["self_rank_root"].transform,
                               m_ui_container["rank_root"]["ongoing_status"]["rank_list_root"].transform,
                               2, true);
    }

    /// <summary>
    /// Fills the single KVK victory reward block from the detail and places it under the
    /// description.
    /// </summary>
    private void SetKVKEventVictoryReward()
    {
        UiUtil.SetWidgetUpDown(m_ui_container["kvk_event_root"]["event_desc_root"].transform,
                               m_ui_container["kvk_event_root"]["top_rewards_root"].transform,
                               0, true);

        // The icon is taken from m_icon_name as it is, without going through DataUtil.GetIconName
        // as the other icons do.
        m_ui_container["kvk_event_root"]["top_rewards_root"]["item_root"]["reward_icon"].icon = m_theme_detail.m_kindom_reward.m_icon_name;
        m_ui_container["kvk_event_root"]["top_rewards_root"]["item_root"]["reward_title_desc"].text =
            m_theme_detail.m_basic.m_victory_reward_title;
        m_ui_container["kvk_event_root"]["top_rewards_root"]["item_root"]["reward_info_desc"].text =
            m_theme_detail.m_basic.m_victory_reward_info;
    }

    /// <summary>
    /// Sets the KVK ranking texts for the current phase, builds the kingdom rows and lays out the
    /// list under its title.
    /// </summary>
    private void SetKVKRankInfo()
    {
        ThemeEventBrief basic = m_theme_detail.m_basic;
        // Only the preview phase hides the refresh time; the ongoing and ended phases show it,
        // formatted from m_last_update_time.
        if (basic.m_theme_status == 0)
        {
            // 预览页
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_desc_root"]["kingdom_info_lb"].text =
                DocmData.GetLabel(65146);
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["title_lb"].text = DocmData.GetLabel(65136);
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["refresh_time_desc"].active = false;
        }
        else
        {
            // 活动进行中 or 活动结束
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_desc_root"]["kingdom_info_lb"].text =
                DocmData.GetLabel(65141);
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["title_lb"].text = DocmData.GetLabel(65137);
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["refresh_time_desc"].active = true;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["refresh_time_desc"].text = DocmData.GetEscLabel(
                65134, Util.SecToYMDHMS(basic.m_last_update_time));
        }

        UiUtil.SetBackgroundHeight(m_ui_container["kvk_rank_root"]["kingdom_desc_root"]["kingdom_info_lb"].transform,
                                   m_ui_container["kvk_rank_root"]["kingdom_desc_root"]["cue_sp"].transform,
                                   24, 4.0f);
        // SetKVKRankItem runs before the layout call so the list root already holds its rows when
        // it is placed.
        SetKVKRankItem();
        UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["title_root"].transform,
                               m_ui_container["theme_tab_root"]["kvk_rank_root"]["rank_info_root"]["list_root"].transform,
                               1, true);
    }

    /// <summary>
    /// Builds alliance member contribution rows; the displayed rank is the list position plus one,
    /// so the order of m_alliance_contribution is the ranking shown.
    /// </summary>
    private void SetContributionList()
    {
        List<ThemeAlMember> members = m_theme_detail.m_alliance_contribution;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["contribution_root"]["member_list_root"].transform;
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(members.Count, ref translist, true);

        for (int i = 0; i < members.Count; i++)
        {
            ThemeAlMember member = (ThemeAlMember)members[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];
            // Each row is renamed from Util.AddParam of the member id followed by "member_item".
            theTransform.gameObject.name = Util.AddParam(member.m_id) + "member_item";
            // The rank is the position in the list, not a field of the member: the third entry
            // shows "3".
            m_ui_container[theTransform]["rank_desc"].text = (i + 1) + "";
            m_ui_container[theTransform]["name_desc"].text = member.m_name;
            if (m_theme_detail.m_basic.m_show_contribution_score)
            {
                m_ui_container[theTransform]["points_desc"].active = true;
                m_ui_container[theTransform]["points_desc"].text = Util.LongValueToCommaString(member.m_score);
            }
            else
            {
                m_ui_container[theTransform]["points_desc"].active = false;
            }
        }
    }

    /// <summary>
    /// Builds the KVK player contribution rows in the same way as the alliance list, numbering the
    /// rows by position.
    /// </summary>
    private void SetKVKContributionList()
    {
        List<UserResult> users = m_theme_detail.m_kindom_contribution;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["kvk_contribution_root"]["member_list_root"].transform;
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(users.Count, ref translist, true);

        for (int i = 0; i < users.Count; i++)
        {
            UserResult user = (UserResult)users[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];
            theTransform.gameObject.name = Util.AddParam(user.m_uid) + "member_item";
            m_ui_container[theTransform]["rank_desc"].text = (i + 1) + "";
            // With a short name, label 76 receives the short name and the user name joined by "&";
            // otherwise only the user name is shown.
            if (!string.IsNullOrEmpty(user.m_al_short_name))
            {
                m_ui_container[theTransform]["name_desc"].text = DocmData.GetEscLabel(76, (user.m_al_short_name + "&" + user.m_uname));
            }
            else
            {
                m_ui_container[theTransform]["name_desc"].text = user.m_uname;
            }
            if (m_theme_detail.m_basic.m_show_contribution_score)
            {
                m_ui_container[theTransform]["points_desc"].active = true;
                m_ui_container[theTransform]["points_desc"].text = Util.LongValueToCommaString(user.m_score);
            }
            else
            {
                m_ui_container[theTransform]["points_desc"].active = false;
            }
        }
    }

    private void SetKVKKingdomContestInfo()
    {
        ThemeEventBrief basic = m_theme_detail.m_basic;
        // Both sides start as empty results, so if no entry matches the player's kingdom id the
        // own side is drawn from a blank KindomResult.
        KindomResult self_result = new KindomResult();
        KindomResult enemy_result = new KindomResult();
        int self_sid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
        // The ranking results are used when they hold exactly two kingdoms; otherwise the sides
        // come from the brief's m_sid_list. In both cases an entry whose m_sid equals the player's
        // kingdom is the own side, and any other entry becomes the enemy, the last one winning.
        if (m_theme_detail.m_kindom_rank_result.Count != 2)
        {
            for (int i = 0; i < m_theme_detail.m_basic.m_sid_list.Count; i++)
            {
                if (m_theme_detail.m_basic.m_sid_list[i].m_sid == self_sid)
                {
                    self_result = m_theme_detail.m_basic.m_sid_list[i];
                }
                else
                {
                    enemy_result = m_theme_detail.m_basic.m_sid_list[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < m_theme_detail.m_kindom_rank_result.Count; i++)
            {
                if (m_theme_detail.m_kindom_rank_result[i].m_sid == self_sid)
                {
                    self_result = m_theme_detail.m_kindom_rank_result[i];
                }
                else
                {
                    enemy_result = m_theme_detail.m_kindom_rank_result[i];
                }
            }
        }

        // The win icons, the versus icon and the progress bar pieces are reloaded on every draw;
        // only the flags and names depend on the two results.
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"]["enemy_win_icon"].icon
            = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 72);
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"]["win_icon"].icon
            = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 72);
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["vs_icon"].icon =
            DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 71);
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_side_info_root"]["flag_icon"].
            icon = self_result.m_icon_name;
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_side_info_root"]["kindom_desc"].
            text = "K" + self_result.m_sid
                   + " " + self_result.m_name;
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_side_info_root"]["flag_icon"].
            icon = enemy_result.m_icon_name;
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_side_info_root"]["kindom_desc"].
            text = "K" +
                   enemy_result.m_sid
                   + " " + enemy_result.m_name;
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"]["foreground_bg"].icon =
            DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 68);
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"]["background_bg"].icon =
            DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 69);
        m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"]["frame_bg"].icon =
            DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 70);

        Transform thumb_sp = m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"]["thumb_bg"].
            transform;
        // The effect is loaded only when the thumb has no children, so repeated redraws do not add
        // another copy; it inherits the thumb's layer and is placed at its origin at unit scale.
        if (thumb_sp.childCount == 0)
        {
            GameObject effect_obj = ResourceManager.LoadInstantiate("animation/kvk_vs_effect");
            if (effect_obj != null)
            {
                effect_obj.transform.parent = thumb_sp;
                effect_obj.transform.localPosition = Vector3.zero;
                m_ui_container[effect_obj].layer = thumb_sp.gameObject.layer;
                effect_obj.transform.localScale = Vector3.one;
            }
        }

        // Preview hides the scores and centres the bar at 0.5; the ongoing and ended phases show
        // both percentages.
        if (basic.m_theme_status == 0)
        {
            // 预览页
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"].active = false;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_point_desc"].active = false;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_point_desc"].active = false;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"].sliderValue = 0.5f;
        }
        else
        {
            // 活动进行中 or 活动结束
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"].active = false;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_point_desc"].active = true;
            m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_point_desc"].active = true;
            // With both scores at 0 the bar stays centred and each side is labelled "50", which
            // also avoids dividing by a zero total.
            if (self_result.m_score == 0 && enemy_result.m_score == 0)
            {
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"].sliderValue = 0.5f;
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_point_desc"].text = DocmData.
                    GetEscLabel(69, "50");
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_point_desc"].text = DocmData.
                    GetEscLabel(69, "50");
            }
            else
            {
                // The own share of the combined score fills the bar; for example, 300 against 100
                // gives 0.75, so the labels read "75.00" and "25.00".
                float self_value = (float)self_result.m_score / (float)(self_result.m_score + enemy_result.m_score);
                float enemy_value = 1 - self_value;
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["progress_bar"].sliderValue = self_value;
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["self_point_desc"].text = DocmData.
                    GetEscLabel(69,
                    (self_value * 100).ToString("f2"));
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["enemy_point_desc"].text = DocmData.
                    GetEscLabel(69,
                    (enemy_value * 100).ToString("f2"));
            }
            // The win icons appear only after the event has ended, and the own icon is chosen when
            // the own side holds rank 1, otherwise the enemy's.
            if (basic.m_theme_status == 2)
            {
                // 活动已结束
                m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"].active = true;
                if (self_result.m_rank == 1)
                {
                    m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"]["win_icon"].
                        SetTab();
                }
                else
                {
                    m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["win_icon_group_status"]["enemy_win_icon"].
                        SetTab();
                }
            }
        }

        // The contest items go one unit below the contest title, and the contest panel one unit
        // below the kingdom description.
        UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["title_root"].transform,
                               m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"]["item_root"].transform, 1,
                               true);
        UiUtil.SetWidgetUpDown(m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_desc_root"].transform,
                               m_ui_container["theme_tab_root"]["kvk_rank_root"]["kingdom_contest_root"].transform,
                               1, true);
    }

    /// <summary>
    /// Builds the kingdom rank rows, using the simple preview layout before the event starts and
    /// the ranked layout afterwards, with the rows chained two units apart.
    /// </summary>
    private void SetKVKRankItem()
    {
        List<KindomResult> ranks = m_theme_detail.m_kindom_rank_result;
        ObjInstantian instantian = new ObjInstantian();
        List<Transform> translist = new List<Transform>();
        Transform grid = m_ui_container["kvk_rank_root"]["rank_info_root"]["list_root"].transform;
        instantian.Init(grid, 0f, 0f, 1, false);
        instantian.Instantiate(ranks.Count, ref translist, true);

        for (int i = 0; i < ranks.Count; i++)
        {
            KindomResult rank = (KindomResult)ranks[i];
            translist[i].localScale = Vector3.one;
            Transform theTransform = translist[i];
            // The preview rows show only the flag and "K" plus server id and name, for example
            // "K12 " followed by the kingdom name for server 12.
            if (m_theme_detail.m_basic.m_theme_status == 0)
            {
                m_ui_container[theTransform]["preview_status_root"].SetTab();
                m_ui_container[theTransform]["preview_status_root"]["kindom_sp"].icon = rank.m_icon_name;
                m_ui_container[theTransform]["preview_status_root"]["name_desc"].text = "K" + rank.m_sid + " " + rank.m_name;
            }
            else
            {
                m_ui_container[theTransform]["ongoing_status_root"].SetTab();
                m_ui_container[theTransform]["ongoing_status_root"]["frame_sp"].active = false;
                m_ui_container[theTransform]["ongoing_status_root"]["kindom_sp"].icon = rank.m_icon_name;
                // As with the alliance ranks, ranks 1 to 3 use a sprite from icon type 97 indexed
                // by rank minus one and hide the number, while other ranks show the number and
                // hide the sprite.
                if (rank.m_rank >= 1 && rank.m_rank <= 3)
                {
                    m_ui_container[theTransform]["ongoing_status_root"]["rank_sp"].icon = DataUtil.GetIconName(
                        97, rank.m_rank - 1);
                    m_ui_container[theTransform]["ongoing_status_root"]["rank_desc"].active = false;
                }
                else
                {
                    m_ui_container[theTransform]["ongoing_status_root"]["rank_desc"].text = rank.m_rank.ToString();
                    m_ui_container[theTransform]["ongoing_status_root"]["rank_sp"].active = false;
                }

                m_ui_container[theTransform]["ongoing_status_root"]["name_desc"].text = "K" + rank.m_sid + " " + rank.m_name;
                if (m_theme_detail.m_basic.m_show_rank_score)
                {
                    m_ui_container[theTransform]["ongoing_status_root"]["point_desc"].active = true;
                    m_ui_container[theTransform]["ongoing_status_root"]["point_desc"].text = Util.LongValueToCommaString(rank.m_score);
                }
                else
                {
                    m_ui_container[theTransform]["ongoing_status_root"]["point_desc"].active = false;
                }
            }
            // Each row goes two units under the previous one, so m_kindom_rank_result order is the
            // displayed order.
            if (i > 0)
            {
                Transform lastTransform = translist[i - 1];
                UiUtil.SetWidgetUpDown(lastTransform, theTransform, 2, true);
            }
        }
    }

    /// <summary>
    /// Tints the four header images with the same grey and records that through m_theme_btn_gray;
    /// each of the four named widgets must carry the component fetched for it.
    /// </summary>
    private void SetPictureGray(Transform trans)
    {
        UITexture theEventBgIconTexture = m_ui_container[trans]["theme_event_item_bg_icon"].gameObject.GetComponent<UITexture>() as UITexture;
        // Unity colour channels run from 0 to 1, so 140/255 (about 0.55) darkens each image to
        // roughly half brightness.
        theEventBgIconTexture.color = new Color(140f / 255f, 140f / 255.0f, 140f / 255.0f);
        UITexture CornermarkIonTexture = m_ui_container[trans]["cornermark_sp"].gameObject.GetComponent<UITexture>() as UITexture;
        CornermarkIonTexture.color = new Color(140f / 255f, 140f / 255.0f, 140f / 255.0f);
        UITexture theNameBgTexture = m_ui_container[trans]["name_bg"].gameObject.GetComponent<UITexture>() as UITexture;
        theNameBgTexture.color = new Color(140f / 255f, 140f / 255.0f, 140f / 255.0f);
        UISprite theKingdomBgSprite = m_ui_container[trans]["kingdom_bg"].gameObject.GetComponent<UISprite>() as UISprite;
        theKingdomBgSprite.color = new Color(140f / 255f, 140f / 255.0f, 140f / 255.0f);

        // Read by UpdateThemeDetailPage so the ended state is greyed only once per header draw.
        m_theme_btn_gray = true;
    }

    /// <summary>
    /// Restores the header images' colour and clears m_theme_btn_gray; SetEventInfoRoot calls it on
    /// every draw before it decides whether to grey the header again.
    /// </summary>
    private void SetPictureNormalColor(Transform trans)
    {
        UITexture theEventBgIconTexture = m_ui_container[trans]["theme_event_item_bg_icon"].gameObject.GetComponent<UITexture>() as UITexture;
        theEventBgIconTexture.color = new Color(255, 255, 255);
        UITexture CornermarkIonTexture = m_ui_container[trans]["cornermark_sp"].gameObject.GetComponent<UITexture>() as UITexture;
        CornermarkIonTexture.color = new Color(255, 255, 255);
        UITexture theNameBgTexture = m_ui_container[trans]["name_bg"].gameObject.GetComponent<UITexture>() as UITexture;
        theNameBgTexture.color = new Color(255, 255, 255);
        UISprite theKingdomBgSprite = m_ui_container[trans]["kingdom_bg"].gameObject.GetComponent<UISprite>() as UISprite;
        theKingdomBgSprite.color = new Color(255, 255, 255);

        // Clearing the flag lets the next ended-state tick grey the header again after a redraw.
        m_theme_btn_gray = false;
    }
}
