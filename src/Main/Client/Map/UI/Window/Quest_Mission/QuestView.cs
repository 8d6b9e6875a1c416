/*
 * Draws the quest window for four quest kinds (empire, daily, alliance and vip), which share one
 * list page and one detail page. The Quest controller's calls arrive as view_* methods with their
 * data in a Hashtable. view_open draws the badges and broadcasts the tab stored in status. Each
 * tab handler builds m_data_list beside a parallel list of prefab names, and the scroll list calls
 * SetQuestAllValue for each row. Per-second InvokeRepeating timers count down and broadcast
 * action_login_get once a deadline passes. A button that sends a request is grayed and replaced by
 * a loading marker until view_reset_btn or the failure callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class QuestView : WindowBaseView
{
    const string TOP_QUEST_NAME = "top_quest_to_claim_item";
    const string NORMAL_QUEST_NAME = "time_quest_normal_item";
    const string QUEST_SPLIT_NAME = "quest_recommended_split_item";
    const string ONGOING_QUEST_NAME = "time_quest_ongoing_item";

    UIPlayTween m_tween;
    GameObject m_quest_reward_item;
    /// <summary>
    /// Row data for the scroll list, parallel to the prefab names given to SetItemListByMaxIdx.
    /// Index i holds a header string, a Quest or a TimeQuestBrief, matching the prefab at i. It is
    /// rebuilt on every tab draw.
    /// </summary>
    List<object> m_data_list;
    TabGroupGameobject m_daily_collect_status;
    TabGroupGameobject m_alliance_collect_status;
    TabGroupGameobject m_vip_collect_status;
    /// <summary>
    /// The current tab as a number: 0 empire, 1 daily, 2 alliance, 6 vip. These are the numbers
    /// view_open reads from status and the back buttons send as status. Every timer compares
    /// against it to notice a tab change.
    /// </summary>
    int m_last_select_tab;
    /// <summary>
    /// The game time, in TimerManager.GameTime() units, at which the current time-quest tab
    /// refreshes. It is read from refresh_time on the daily, alliance and vip tabs.
    /// </summary>
    long m_refresh_time;
    Vector3 m_header_con_default_pos;
    Vector3 m_empire_bottom_right_default_pos;
    Vector3 m_other_bottom_right_default_pos;
    /// <summary>
    /// Request type of the current tab. It is the key into m_load_list and the value checked with
    /// NetParamCtlModel.IsWaitingForReq to decide gray buttons.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type;
    UITransform m_last_trans;
    /// <summary>
    /// The tab in effect when CheckDailyEmptyRefreshStatus started. When time runs out, the refetch
    /// is sent only if this still equals m_last_select_tab.
    /// </summary>
    int m_check_refresh;
    /// <summary>
    /// m_idx of the running quest on the detail page; CheckRunningQuestDetailStatus looks the quest
    /// up again by it every second.
    /// </summary>
    int m_running_quest_idx;
    /// <summary>
    /// Becomes false once the time-quest list has any finished or running quest. Waiting rows then
    /// show the unstart state, and the detail page shows wait instead of can-start.
    /// </summary>
    bool m_can_start;
    /// <summary>
    /// The tab in effect when CheckAutoRefresh started. After a tab switch the timer stops on its
    /// next tick without refetching.
    /// </summary>
    int m_check_refresh_tab;
    /// <summary>
    /// The tab in effect when the running row's CheckTaskStatus timer started. It also gates the
    /// redraw in CheckRunningQuestDetailStatus.
    /// </summary>
    int m_chek_task_tab;
    DynamicScrollObjList m_quest_obj_list = new DynamicScrollObjList();
    InstantianObjList m_reward_list = new InstantianObjList();
    float m_item_height = 104f;
    /// <summary>
    /// Rewards of the quest on the detail page. SetRewardItemValue reads entries from it by row
    /// index, so it must be set before SetRewardDetail.
    /// </summary>
    List<Reward> m_need_reward_list = new List<Reward>();
    ButtonGroup m_quest_type_btngrp = new ButtonGroup();
    TabGroup m_empire_collect_status = new TabGroup();
    TabGroup m_daily_waitstart_status = new TabGroup();
    TabGroup m_alliance_waitstart_status = new TabGroup();
    TabGroup m_vip_waitstart_status = new TabGroup();
    TabGroup m_quest_list_head_tab = new TabGroup();
    TabGroup m_quest_type_tabgrp = new TabGroup();
    TabGroup m_daily_status_tabgrp = new TabGroup();
    TabGroup m_alliance_status_tabgrp = new TabGroup();
    TabGroup m_alliance_quest_status = new TabGroup();
    TabGroup m_vip_status_tabgrp = new TabGroup();
    TabGroup m_vip_quest_status = new TabGroup();
    TabGroup m_quest_list_footer_tabgrp = new TabGroup();
    TabGroup m_time_quest_footer_status = new TabGroup();
    TabGroup m_detail_tab = new TabGroup();
    TabGroup m_empire_detail_status = new TabGroup();
    TabGroup m_daily_detail_status = new TabGroup();
    /// <summary>
    /// One loading marker per request type. SetBtnGrayRequest adds entries, and
    /// NetParamCtlModel.CleanLoadAnim is called with this dictionary to clear them.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
    /// <summary>
    /// Name of the scroll row that shows the running quest's progress bar, or empty when there is
    /// none. Rows are renamed on every fill, so the name points at the row currently drawn for that
    /// quest.
    /// </summary>
    string m_running_time_quest_trans_name = string.Empty;
    /// <summary>
    /// Id sent with the last button request (last_select_id). Rows with a different id drop their
    /// loading marker when redrawn, so a reused row does not keep a marker that belongs to another
    /// quest.
    /// </summary>
    int m_last_request_id = -1;

    /// <summary>
    /// Looks up the widgets once and wires the scroll list, the reward list, the tab button group
    /// and every TabGroup that later SetTab calls switch between. Runs before view_open.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        m_tween = m_trans.GetComponent<UIPlayTween>();

        string[] compontent_name_array = {"quest_list_page_title_desc","quest_detail_page_title_desc","quest_list_page","empire_tab_btn","daily_tab_btn","alliance_tab_btn","vip_tab_btn","alliance_collect_num_label","vip_collect_num_label"
            ,"daily_collect_num_label","empire_have_collect_status","empire_no_collect_status","daily_collect_status_root","daily_have_collect_status","daily_no_collect_status","alliance_collect_status_root"
            ,"alliance_have_collect_status","alliance_no_collect_status","vip_collect_status_root"
            ,"vip_have_collect_status","vip_no_collect_status","daily_have_waitstart_status","daily_no_waitstart_status","alliance_have_waitstartt_status"
            ,"alliance_waitstart_status","vip_have_waitstart_status","vip_no_waitstart_status","daily_refresh_clock_tab","empire_refresh_clock_tab","join_alliance_refresh_clock_tab","no_join_alliance_refresh_clock_tab"
            ,"join_vip_refresh_clock_tab","no_join_vip_refresh_clock_tab","empire_quest_tab","daily_quest_tab","alliance_quest_tab","vip_quest_tab","quest_scroll_view"
            ,"have_daily_quest_status","no_daily_quest_status","join_alliance_quest_status","no_join_alliance_quest_status","no_time_quest_footer_tab","time_quest_footer_tab"
            ,"time_quest_refresh_use_status","time_quest_refresh_buy_status","no_daily_quest_label","time_quest_refresh_item_desc"
            ,"daily_refresh_time_cost","no_alliance_quest_label","alliance_refresh_time_cost"
            ,"quest_detail_page","empire_detail_tab","daily_detail_tab","normal_status","have_guide_status","can_claim_status","daily_wait_status","daily_can_start_status","daily_can_claim_status"
            ,"daily_ongoing_status","daily_detail_progress_scroll","item_example_root","empire_bottom","other_bottom"};

        m_ui_container.Prepare(compontent_name_array);
        
        // SetQuestAllValue is the fill callback: the list hands it each row's transform and that
        // row's index into m_data_list.
        m_quest_obj_list.Init(m_ui_container["quest_scroll_view"].transform,
                              m_ui_container["quest_list_root"].transform,
                              SetQuestAllValue,
                              DynamicScrollObjList.ScrollDirection.Vertical,
                              null,
                              null,
                              null,
                              0,
                              50,
                              false);

        m_empire_bottom_right_default_pos = m_ui_container["empire_bottom"].transform.localPosition;
        m_other_bottom_right_default_pos = m_ui_container["other_bottom"].transform.localPosition;

        // Template order matters: SetRewardDetail instantiates by index, 0 for reward_split and 1
        // for quest_reward_item.
        List<InstantianObjList.Item> item_list = new List<InstantianObjList.Item>();
        item_list.Add(new InstantianObjList.Item { m_name = "reward_split", m_line_num = 1 });
        item_list.Add(new InstantianObjList.Item { m_name = "quest_reward_item", m_line_num = 1});
        m_reward_list.Init(m_ui_container["reward_list_panel"].transform,
                           m_ui_container["reward_list_panel"]["reward_list_root"].transform,
                           item_list,
                           InstantianObjList.ScrollDirection.Vertical,
                           false,
                           1);

        // Buttons are registered in tab order (empire, daily, alliance, vip); each tab handler
        // later selects its own with ClickOnObject.
        m_quest_type_btngrp.InitGroup();
        m_quest_type_btngrp.AddButtonInGroup(m_ui_container["empire_tab_btn"].transform);
        m_quest_type_btngrp.AddButtonInGroup(m_ui_container["daily_tab_btn"].transform);
        m_quest_type_btngrp.AddButtonInGroup(m_ui_container["alliance_tab_btn"].transform);
        m_quest_type_btngrp.AddButtonInGroup(m_ui_container["vip_tab_btn"].transform);

        m_empire_collect_status.AddTab(m_ui_container["empire_have_collect_status"].transform);
        m_empire_collect_status.AddTab(m_ui_container["empire_no_collect_status"].transform);

        // The daily, alliance and vip badge roots use a TabGroupGameobject component from the
        // prefab rather than a TabGroup built here.
        m_daily_collect_status = m_ui_container["daily_collect_status_root"].transform.GetComponent<TabGroupGameobject>();

        m_alliance_collect_status = m_ui_container["alliance_collect_status_root"].transform.GetComponent<TabGroupGameobject>();

        m_vip_collect_status = m_ui_container["vip_collect_status_root"].transform.GetComponent<TabGroupGameobject>();

        m_daily_waitstart_status.AddTab(m_ui_container["daily_have_waitstart_status"].transform);
        m_daily_waitstart_status.AddTab(m_ui_container["daily_no_waitstart_status"].transform);

        m_alliance_waitstart_status.AddTab(m_ui_container["alliance_have_waitstart_status"].transform);
        m_alliance_waitstart_status.AddTab(m_ui_container["alliance_no_waitstart_status"].transform);

        m_vip_waitstart_status.AddTab(m_ui_container["vip_have_waitstart_status"].transform);
        m_vip_waitstart_status.AddTab(m_ui_container["vip_no_waitstart_status"].transform);

        // Six header variants: one for daily and one for empire, plus joined and not-joined
        // versions for alliance and for vip.
        m_quest_list_head_tab.AddTab(m_ui_container["daily_refresh_clock_tab"].transform);
        m_quest_list_head_tab.AddTab(m_ui_container["empire_refresh_clock_tab"].transform);
        m_quest_list_head_tab.AddTab(m_ui_container["join_alliance_refresh_clock_tab"].transform);
        m_quest_list_head_tab.AddTab(m_ui_container["no_join_alliance_refresh_clock_tab"].transform);
        m_quest_list_head_tab.AddTab(m_ui_container["join_vip_refresh_clock_tab"].transform);
        m_quest_list_head_tab.AddTab(m_ui_container["no_join_vip_refresh_clock_tab"].transform);

        m_quest_type_tabgrp.AddTab(m_ui_container["empire_quest_tab"].transform);
        m_quest_type_tabgrp.AddTab(m_ui_container["daily_quest_tab"].transform);
        m_quest_type_tabgrp.AddTab(m_ui_container["alliance_quest_tab"].transform);
        m_quest_type_tabgrp.AddTab(m_ui_container["vip_quest_tab"].transform);

        m_daily_status_tabgrp.AddTab(m_ui_container["have_daily_quest_status"].transform);
        m_daily_status_tabgrp.AddTab(m_ui_container["no_daily_quest_status"].transform);

        m_alliance_status_tabgrp.AddTab(m_ui_container["join_alliance_quest_status"].transform);
        m_alliance_status_tabgrp.AddTab(m_ui_container["no_join_alliance_quest_status"].transform);
        m_alliance_quest_status.AddTab(m_ui_container["no_have_alliance_quest_status"].transform);
        m_alliance_quest_status.AddTab(m_ui_container["have_alliance_quest_status"].transform);

        m_vip_status_tabgrp.AddTab(m_ui_container["join_vip_quest_status"].transform);
        m_vip_status_tabgrp.AddTab(m_ui_container["no_join_vip_quest_status"].transform);
        m_vip_quest_status.AddTab(m_ui_container["no_have_vip_quest_status"].transform);
        m_vip_quest_status.AddTab(m_ui_container["have_vip_quest_status"].transform);
        m_quest_list_footer_tabgrp.AddTab(m_ui_container["no_time_quest_footer_tab"].transform);
        m_quest_list_footer_tabgrp.AddTab(m_ui_container["time_quest_footer_tab"].transform);

        m_time_quest_footer_status.AddTab(m_ui_container["time_quest_refresh_use_status"].transform);
        m_time_quest_footer_status.AddTab(m_ui_container["time_quest_refresh_buy_status"].transform);

        m_detail_tab.AddTab(m_ui_container["empire_detail_tab"].transform);
        m_detail_tab.AddTab(m_ui_container["daily_detail_tab"].transform);

        m_empire_detail_status.AddTab(m_ui_container["normal_status"].transform);
        m_empire_detail_status.AddTab(m_ui_container["have_guide_status"].transform);
        m_empire_detail_status.AddTab(m_ui_container["can_claim_status"].transform);

        m_daily_detail_status.AddTab(m_ui_container["daily_wait_status"].transform);
        m_daily_detail_status.AddTab(m_ui_container["daily_can_start_status"].transform);
        m_daily_detail_status.AddTab(m_ui_container["daily_can_claim_status"].transform);
        m_daily_detail_status.AddTab(m_ui_container["daily_ongoing_status"].transform);
        m_daily_detail_status.AddTab(m_ui_container["daily_auto_finish_status"].transform);

        m_header_con_default_pos = m_ui_container["header_con_root"].transform.localPosition;
    }

    /// <summary>
    /// Shows the window on the list page, draws all four badges, then asks the Quest controller to
    /// open the tab stored in status. status and re_pos must be present, because unboxing a missing
    /// key's null throws.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;

        if (m_tween != null)
        {
            m_tween.Play(true);
        }

        m_ui_container["quest_list_page"].active = true;
        m_ui_container["quest_detail_page"].active = false;

        int status = (int)map["status"];
        bool re_pos = (bool)map["re_pos"];
        QuestList empire_list = (QuestList)map["empire_list"];
        TimeQuestList daily_list = (TimeQuestList)map["daily_list"];
        TimeQuestList alliance_list = (TimeQuestList)map["alliance_list"];
        TimeQuestList vip_list = (TimeQuestList)map["vip_list"];
        #region 红点存在与否

        // Badges for all four tabs are drawn here, whichever tab opens.
        SetCanCollectNum(empire_list, daily_list, alliance_list, vip_list);

        #endregion 

        // Runs before the tab broadcast, so the tab handler's ClickOnObject is the last change to
        // the group.
        m_quest_type_btngrp.ResetButton();
        Hashtable param = new Hashtable();
        param.Add("re_pos", re_pos);
        // Only 0, 1, 2 and 6 open a tab; any other status leaves the list page without running a
        // tab handler.
        switch (status)
        {
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_empire_tab_btn"), param);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_daily_tab_btn"), param);
                break;
            case 2:
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_alliance_tab_btn"), param);
                break;
            case 6:
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_vip_tab_btn"), param);
                break;
        }

        
        yield break;
    }

    /// <summary>
    /// Redraws the badges after a request succeeds, but only while the list page is showing; on the
    /// detail page they are left alone.
    /// </summary>
    void view_request_success_callback(Hashtable map)
    {
        #region 在任务列表页刷新红点时隐含处理
        
        if (m_ui_container["quest_list_page"].active)
        {
            QuestList empire_list = (QuestList)map["empire_list"];
            TimeQuestList daily_list = (TimeQuestList)map["daily_list"];
            TimeQuestList alliance_list = (TimeQuestList)map["alliance_list"];
            TimeQuestList vip_list = (TimeQuestList)map["vip_list"];

            SetCanCollectNum(empire_list, daily_list, alliance_list, vip_list);
        }

        #endregion

    }

    /// <summary>
    /// Shows again the button that SetBtnGrayRequest hid, taken from the map's button entry.
    /// </summary>
    void view_request_failed_callback(Hashtable map)
    {
        m_ui_container[(Transform)map["button"]].active = true;
    }
    /// <summary>
    /// Draws the empire tab from quest_list. This tab has no refresh countdown: the no-time-quest
    /// footer shows, and no refresh timer is started.
    /// </summary>
    IEnumerator view_empire_tab_btn(Hashtable map)
    {
        m_last_select_tab = 0;
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        m_cur_btn_type = BUTTON_TYPE.QUEST_BEGIN;
        // Empire places the scroll view's bottom_right marker from empire_bottom; the other three
        // tabs use other_bottom.
        m_ui_container["quest_scroll_view"]["bottom_right"].transform.localPosition = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["empire_bottom"].transform, m_ui_container["quest_list_root"].transform, m_ui_container["quest_list_page"].transform);

        bool re_pos = (bool)map["re_pos"];

        m_quest_list_footer_tabgrp.SetTab(m_ui_container["no_time_quest_footer_tab"].transform);
        m_quest_list_head_tab.SetTab(m_ui_container["empire_refresh_clock_tab"].transform);

        m_quest_type_tabgrp.SetTab(m_ui_container["empire_quest_tab"].transform);
        m_quest_type_btngrp.ClickOnObject(m_ui_container["empire_tab_btn"].transform);
        QuestList quest_list = (QuestList)map["quest_list"];
        


        // All six lists count toward has_quest; the rows themselves are built in
        // SetDynamicEmpireObjList.
        bool has_quest = quest_list.m_army_list.Count > 0 || quest_list.m_research_list.Count > 0 || quest_list.m_finish_list.Count > 0
                        || quest_list.m_war_list.Count > 0 || quest_list.m_other_list.Count > 0 || quest_list.m_economy_list.Count > 0;

        if (has_quest)
        {
            m_ui_container["quest_scroll_view"].active = true;
            m_ui_container["no_empire_quest_status"].active = false;
            m_ui_container["empire_refresh_clock_tab"].active = true;
            SetDynamicEmpireObjList(quest_list, map);
            
        }
        else
        {
            m_ui_container["quest_scroll_view"].active = false;
            m_ui_container["no_empire_quest_status"].active = true;
            m_ui_container["empire_refresh_clock_tab"].active = false;
        }

        // The footer gray state follows any pending QUEST_BEGIN request, so coming back to this
        // tab mid-request keeps the footer gray.
        SetFooterBtnGray();
        SetEmpCollectNum(quest_list);
        yield break;
    }

    /// <summary>
    /// Draws the daily tab. It reads refresh_time and the quest list, draws the daily badge and
    /// refresh footer, restarts the countdown and builds the rows.
    /// </summary>
    IEnumerator view_daily_tab_btn(Hashtable map)
    {
        m_ui_container["quest_scroll_view"]["bottom_right"].transform.localPosition = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["other_bottom"].transform, m_ui_container["quest_list_root"].transform, m_ui_container["quest_list_page"].transform);
    
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        m_quest_list_footer_tabgrp.SetTab(m_ui_container["time_quest_footer_tab"].transform);
        m_quest_list_head_tab.SetTab(m_ui_container["daily_refresh_clock_tab"].transform);


        m_quest_type_tabgrp.SetTab(m_ui_container["daily_quest_tab"].transform);
        m_quest_type_btngrp.ClickOnObject(m_ui_container["daily_tab_btn"].transform);
        m_last_select_tab = 1;
        m_cur_btn_type = BUTTON_TYPE.QUEST_DAILY;

        // Must be a boxed long; an int stored under refresh_time throws InvalidCastException on
        // unboxing.
        m_refresh_time = (long)map["refresh_time"];
        bool re_pos = (bool)map["re_pos"];
        TimeQuestList time_quest_list = (TimeQuestList)map["time_quest_list"];

        SetDailyCollectNum(time_quest_list);
        SetTimeQuestRefreash();

        // CancelInvoke first keeps at most one CheckAutoRefresh running. The direct call paints
        // the countdown at once instead of after the 1 s delay.
        CancelInvoke("CheckAutoRefresh");
        m_check_refresh_tab = m_last_select_tab;
        CheckAutoRefresh();
        InvokeRepeating("CheckAutoRefresh", 1f, 1f); 

        // The tab counts as empty only when the finished, running and waiting lists are all empty;
        // label 27000 then fills the empty state.
        if ((time_quest_list.m_finish_list.Count == 0 && time_quest_list.m_running_list.Count == 0) && time_quest_list.m_waitstart_list.Count == 0)
        {
            m_daily_status_tabgrp.SetTab(m_ui_container["no_daily_quest_status"].transform);
            m_ui_container["no_daily_quest_label"].text = DocmData.GetLabel(27000);
            m_ui_container["quest_scroll_view"].active = false;
        }
        else
        {
            m_daily_status_tabgrp.SetTab(m_ui_container["have_daily_quest_status"].transform);
            m_ui_container["quest_scroll_view"].active = true;
            SetDynamicTimeQuestObjList(time_quest_list, map);
        }

        SetFooterBtnGray();
        yield break;
    }
    /// <summary>
    /// Like the daily tab, but a player outside an alliance gets the not-joined header and status,
    /// the plain footer, no timer and no rows. refresh_time and time_quest_list are read only when
    /// the player has joined.
    /// </summary>
    IEnumerator view_alliance_tab_btn(Hashtable map)
    {
        m_ui_container["quest_scroll_view"]["bottom_right"].transform.localPosition = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["other_bottom"].transform, m_ui_container["quest_list_root"].transform, m_ui_container["quest_list_page"].transform);
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        m_quest_type_tabgrp.SetTab(m_ui_container["alliance_quest_tab"].transform);
        m_quest_type_btngrp.ClickOnObject(m_ui_container["alliance_tab_btn"].transform);
        m_last_select_tab = 2;
        m_cur_btn_type = BUTTON_TYPE.QUEST_ALLIANCE;
        // The badge is drawn only on the joined branch, after SetTimeQuestRefreash.
        if (!AllianceModel.HasJoin())
        {
            m_alliance_status_tabgrp.SetTab(m_ui_container["no_join_alliance_quest_status"].transform);
            m_quest_list_head_tab.SetTab(m_ui_container["no_join_alliance_refresh_clock_tab"].transform);
            m_quest_list_footer_tabgrp.SetTab(m_ui_container["no_time_quest_footer_tab"].transform);
            m_ui_container["quest_scroll_view"].active = false;
        }
        else
        {
            m_alliance_status_tabgrp.SetTab(m_ui_container["join_alliance_quest_status"].transform);
            m_quest_list_head_tab.SetTab(m_ui_container["join_alliance_refresh_clock_tab"].transform);
            m_quest_list_footer_tabgrp.SetTab(m_ui_container["time_quest_footer_tab"].transform);
            m_refresh_time = (long)map["refresh_time"];
            bool re_pos = (bool)map["re_pos"];


            TimeQuestList time_quest_list = (TimeQuestList)map["time_quest_list"];
            SetTimeQuestRefreash();

            SetAlliCollectNum(time_quest_list);
            CancelInvoke("CheckAutoRefresh");

            m_check_refresh_tab = m_last_select_tab;
            CheckAutoRefresh();
            InvokeRepeating("CheckAutoRefresh", 1f, 1f); 

            if ((time_quest_list.m_finish_list.Count == 0 && time_quest_list.m_running_list.Count == 0) && time_quest_list.m_waitstart_list.Count == 0)
            {
                m_alliance_quest_status.SetTab(m_ui_container["no_have_alliance_quest_status"].transform);
                m_ui_container["no_alliance_quest_label"].text = DocmData.GetLabel(27000);
                m_ui_container["quest_scroll_view"].active = false;
            }
            else
            {
                m_alliance_quest_status.SetTab(m_ui_container["have_alliance_quest_status"].transform);
                m_ui_container["quest_scroll_view"].active = true;

                SetDynamicTimeQuestObjList(time_quest_list, map);
            }
        }
        SetFooterBtnGray();
        yield break;
    }
    /// <summary>
    /// Follows the alliance tab's pattern, with VipModel.IsSelfVipActive in place of alliance
    /// membership and 6 as the tab number.
    /// </summary>
    IEnumerator view_vip_tab_btn(Hashtable map)
    {
        m_ui_container["quest_scroll_view"]["bottom_right"].transform.localPosition = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["other_bottom"].transform, m_ui_container["quest_list_root"].transform, m_ui_container["quest_list_page"].transform);
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        m_quest_type_tabgrp.SetTab(m_ui_container["vip_quest_tab"].transform);
        m_quest_type_btngrp.ClickOnObject(m_ui_container["vip_tab_btn"].transform);
        m_last_select_tab = 6;
        m_cur_btn_type = BUTTON_TYPE.QUEST_VIP;
        if (!VipModel.IsSelfVipActive())
        {
            m_vip_status_tabgrp.SetTab(m_ui_container["no_join_vip_quest_status"].transform);
            m_quest_list_head_tab.SetTab(m_ui_container["no_join_vip_refresh_clock_tab"].transform);
            m_quest_list_footer_tabgrp.SetTab(m_ui_container["no_time_quest_footer_tab"].transform);
            m_ui_container["quest_scroll_view"].active = false;
        }
        else
        {
            m_vip_status_tabgrp.SetTab(m_ui_container["join_vip_quest_status"].transform);
            m_quest_list_head_tab.SetTab(m_ui_container["join_vip_refresh_clock_tab"].transform);
            m_quest_list_footer_tabgrp.SetTab(m_ui_container["time_quest_footer_tab"].transform);
            m_refresh_time = (long)map["refresh_time"];
            bool re_pos = (bool)map["re_pos"];


            TimeQuestList time_quest_list = (TimeQuestList)map["time_quest_list"];
            SetVipCollectNum(time_quest_list);
            SetTimeQuestRefreash();

            CancelInvoke("CheckAutoRefresh");
            m_check_refresh_tab = m_last_select_tab;
            CheckAutoRefresh();
            InvokeRepeating("CheckAutoRefresh", 1f, 1f);

            if ((time_quest_list.m_finish_list.Count == 0 && time_quest_list.m_running_list.Count == 0) && time_quest_list.m_waitstart_list.Count == 0)
            {
                m_vip_quest_status.SetTab(m_ui_container["no_have_vip_quest_status"].transform);
                m_ui_container["no_vip_quest_label"].text = DocmData.GetLabel(27000);
                m_ui_container["quest_scroll_view"].active = false;
            }
            else
            {
                m_vip_quest_status.SetTab(m_ui_container["have_vip_quest_status"].transform);
                m_ui_container["quest_scroll_view"].active = true;

                SetDynamicTimeQuestObjList(time_quest_list, map);
            }
        }
        SetFooterBtnGray();
        yield break;
    }
    /// <summary>
    /// Builds the empire rows: one header, then one TOP_QUEST_NAME row per finished quest. With no
    /// finished quests, both lists stay empty and the scroll list gets no rows.
    /// </summary>
    void SetDynamicEmpireObjList(QuestList quest_list,Hashtable hash_param)
    {
        bool re_pos = (bool)hash_param["re_pos"];
        List<string> prefab_name_list = new List<string>();
        m_data_list = new List<object>();
        if (quest_list.m_finish_list != null && quest_list.m_finish_list.Count > 0)
        {
            prefab_name_list.Add(QUEST_SPLIT_NAME);
            m_data_list.Add(DocmData.GetLabel(27020));
            for (int i = 0; i < quest_list.m_finish_list.Count; i++)
            {
                prefab_name_list.Add(TOP_QUEST_NAME);
                m_data_list.Add(quest_list.m_finish_list[i]);
            }
        
        }

        // prefab_name_list and m_data_list grow in step, so the callback's index finds its data at
        // the same position.
        m_quest_obj_list.SetItemListByMaxIdx(prefab_name_list, re_pos, false, null, true);
    }

    /// <summary>
    /// Builds time-quest rows in three sections (finished, running, waiting), each with a header.
    /// For example, 1 finished, 0 running and 2 waiting give prefabs [split, ongoing, split,
    /// normal, normal] and set m_can_start to false.
    /// </summary>
    void SetDynamicTimeQuestObjList(TimeQuestList time_quest_list, Hashtable hash_param)
    {
        // Starts true; a finished or running section clears it. Only then can waiting quests show
        // as startable.
        m_can_start = true;
        bool re_pos = (bool)hash_param["re_pos"];
        m_data_list = new List<object>();
        List<string> prefab_name_list = new List<string>();

        if (time_quest_list.m_finish_list.Count > 0)
        {
            prefab_name_list.Add(QUEST_SPLIT_NAME);
            m_data_list.Add(DocmData.GetLabel(27031));
            for (int i = 0; i < time_quest_list.m_finish_list.Count; i++)
            {
                // Finished quests use the ongoing prefab too; SetRunningOrFinishTimeQuestItem
                // tells the two apart by m_status.
                prefab_name_list.Add(ONGOING_QUEST_NAME);
                m_data_list.Add(time_quest_list.m_finish_list[i]);
            }
            m_can_start = false;
        }
        if (time_quest_list.m_running_list.Count > 0)
        {
            prefab_name_list.Add(QUEST_SPLIT_NAME);
            m_data_list.Add(DocmData.GetLabel(27007));
            for (int i = 0; i < time_quest_list.m_running_list.Count; i++)
            {
                prefab_name_list.Add(ONGOING_QUEST_NAME);
                m_data_list.Add(time_quest_list.m_running_list[i]);
            }
            m_can_start = false;
        }
        if (time_quest_list.m_waitstart_list.Count > 0)
        {
            prefab_name_list.Add(QUEST_SPLIT_NAME);
            m_data_list.Add(DocmData.GetLabel(27008));
            for (int i = 0; i < time_quest_list.m_waitstart_list.Count; i++)
            {
                prefab_name_list.Add(NORMAL_QUEST_NAME);
                m_data_list.Add(time_quest_list.m_waitstart_list[i]);
            }
        }
        m_quest_obj_list.SetItemListByMaxIdx(prefab_name_list, re_pos, false, null, true);
    }

    const int x_pos = 375;

    /// <summary>
    /// Fill callback of the scroll list. It dispatches by the prefab name inside the row's name.
    /// Row setters rename rows to an id prefix plus the same prefab name, so the Contains match
    /// still works when a row is reused.
    /// </summary>
    void SetQuestAllValue(Transform trans, int item_idx)
    {
        if (trans.name.Contains(QUEST_SPLIT_NAME))
        {
            SetSplitItem(trans, item_idx);
        }
        else if (trans.name.Contains(TOP_QUEST_NAME))
        {
            SetTopQuestToClaimItemValue(trans, item_idx);
        }
        else if (trans.name.Contains(ONGOING_QUEST_NAME))
        {
            SetRunningOrFinishTimeQuestItem(trans, item_idx);
        }
        else if (trans.name.Contains(NORMAL_QUEST_NAME))
        {
            SetNormalQuestItem(trans, item_idx);
        }
    }

    /// <summary>
    /// Plays the tween backwards when there is one; otherwise the window is hidden at once.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        if (m_tween != null)
        {
            m_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield return false;
    }



    /// <summary>
    /// Acts only on the detail page: it asks the controller to reopen the list at m_last_select_tab
    /// with re_pos false.
    /// </summary>
    IEnumerator view_window_reset(Hashtable map)
    {
        if (m_ui_container["quest_detail_page"].active)
        {
            bool re_pos = false;
            Hashtable hash_table = new Hashtable();
            hash_table.Add("status", m_last_select_tab);
            hash_table.Add("re_pos", re_pos);
            MsgManager.Broadcast(MsgHelper.Action("Quest", "action_open"), hash_table);
        }
        yield break;
    }
    /// <summary>
    /// The list page's back button closes the window the same way view_close does.
    /// </summary>
    IEnumerator view_quest_list_page_back_btn(Hashtable map)
    {
        if (m_tween != null)
        {
            m_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield return false;
    }

    /// <summary>
    /// Opens the detail page for a recommended empire quest. The status tab shows the guide version
    /// when QuestGuideModel.HasQuestGuide finds a guide for the quest's relate type and id.
    /// </summary>
    IEnumerator view__d_quest_recommended_item(Hashtable map)
    {
        m_ui_container["quest_list_page"].active = false;
        m_ui_container["quest_detail_page"].active = true;

        m_detail_tab.SetTab(m_ui_container["empire_detail_tab"].transform);

        QuestDetail quest_detail = (QuestDetail)map["quest_detail"];
        m_ui_container["quest_detail_page"]["quest_icon"]["icon_img"].icon = quest_detail.m_icon_name;
        m_ui_container["quest_detail_page"]["normal_desc_label"].text = quest_detail.m_desc;

        if (!QuestGuideModel.HasQuestGuide(quest_detail.m_relate_type, quest_detail.m_relate_id))
        {
            m_empire_detail_status.SetTab(m_ui_container["normal_status"].transform);
        }
        else
        {
            m_empire_detail_status.SetTab(m_ui_container["have_guide_status"].transform);
        }

        
        m_ui_container["quest_detail_page"]["title_label"].text = quest_detail.m_name;
        // Stored before SetRewardDetail, because SetRewardItemValue reads m_need_reward_list by
        // index.
        m_need_reward_list = quest_detail.m_reward_list;

        SetRewardDetail(m_need_reward_list);
        // Header buttons take the gray state of any pending request for m_cur_btn_type.
        RestoreGrayColor[] grays = m_ui_container["quest_detail_page"]["header"].transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        yield break;
    }

    /// <summary>
    /// Instantiates one reward_split from template 0 and then list.Count quest_reward_item rows
    /// from template 1 into father_trans_list, then fills each returned transform by its position.
    /// </summary>
    void SetRewardDetail(List<Reward> list)
    {
        List<Transform> father_trans_list = new List<Transform>();
        m_reward_list.GopInstantiate(1, ref father_trans_list, 0, true, true, false, null);
        m_reward_list.GopInstantiate(list.Count, ref father_trans_list, 1, false, true, false, null);
        for (int i = 0; i < father_trans_list.Count; i++)
        {
            SetRewardItemValue(father_trans_list[i], i);
        }
    }

    /// <summary>
    /// Detail page for a normal empire quest: always the plain status, with the title from m_name.
    /// </summary>
    IEnumerator view__d_normal_quest(Hashtable map)
    {
        m_ui_container["quest_list_page"].active = false;
        m_ui_container["quest_detail_page"].active = true;


        m_detail_tab.SetTab(m_ui_container["empire_detail_tab"].transform);
        m_empire_detail_status.SetTab(m_ui_container["normal_status"].transform);

        QuestDetail quest_detail = (QuestDetail)map["quest_detail"];
        m_ui_container["quest_detail_page"]["quest_icon"]["icon_img"].icon = quest_detail.m_icon_name;
        m_ui_container["quest_detail_page"]["title_label"].text = quest_detail.m_name;
        
        m_ui_container["quest_detail_page"]["normal_desc_label"].text = quest_detail.m_desc;
        m_need_reward_list = quest_detail.m_reward_list;

        SetRewardDetail(m_need_reward_list);
        RestoreGrayColor[] grays = m_ui_container["quest_detail_page"]["header"].transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        yield break;
    }
    IEnumerator view_quest_guide_btn(Hashtable map)
    {
        yield break;
    }
    /// <summary>
    /// The detail page's back button asks the controller to reopen the window at m_last_select_tab
    /// with re_pos false; the returning tab handler then redraws the list.
    /// </summary>
    IEnumerator view_quest_detail_page_back_btn(Hashtable map)
    {
        bool re_pos = false;
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", m_last_select_tab);
        hash_table.Add("re_pos", re_pos);
        MsgManager.Broadcast(MsgHelper.Action("Quest", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Ongoing, finished and waiting time-quest rows all open the same detail page;
    /// SetDailyQuestDetail picks the state from m_status.
    /// </summary>
    IEnumerator view__d_time_quest_ongoing_item(Hashtable map)
    {
        TimeQuestDetail time_quest_detail = (TimeQuestDetail)map["time_quest_detail"];
        SetTimeQuestDetail(time_quest_detail);
        yield break;
    }

    IEnumerator view__d_time_quest_normal_item(Hashtable map)
    {
        TimeQuestDetail time_quest_detail = (TimeQuestDetail)map["time_quest_detail"];
        SetTimeQuestDetail(time_quest_detail);
        yield break;
    }

    /// <summary>
    /// Claimable empire quest: can_claim status, with the title showing m_short_desc instead of
    /// m_name.
    /// </summary>
    IEnumerator view__d_top_quest_to_claim_item(Hashtable map)
    {
        m_ui_container["quest_list_page"].active = false;
        m_ui_container["quest_detail_page"].active = true;

        m_detail_tab.SetTab(m_ui_container["empire_detail_tab"].transform);
        m_empire_detail_status.SetTab(m_ui_container["can_claim_status"].transform);
        QuestDetail quest_detail = (QuestDetail)map["quest_detail"];
        m_ui_container["quest_detail_page"]["quest_icon"]["icon_img"].icon = quest_detail.m_icon_name;
       
        m_ui_container["quest_detail_page"]["title_label"].text = quest_detail.m_short_desc;
        m_ui_container["quest_detail_page"]["normal_desc_label"].text = quest_detail.m_desc;
        m_need_reward_list = quest_detail.m_reward_list;

        SetRewardDetail(m_need_reward_list);
        RestoreGrayColor[] grays = m_ui_container["quest_detail_page"]["header"].transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        yield break;
    }
    /// <summary>
    /// Draws the refresh footer for the current time-quest tab. If the player owns the tab's
    /// refresh item, it shows the use state with the owned count; otherwise it shows the buy state
    /// with the item's price. It also restarts CheckDailyEmptyRefreshStatus and stamps the tab in
    /// m_check_refresh.
    /// </summary>
    private void SetTimeQuestRefreash()
    {
        // Tabs 1 and 2 each get their own item id; every other tab, vip included, gets the else
        // id.
        int id = -1;
        if (m_last_select_tab == 1)
        {
            id = 126;
        }
        else if (m_last_select_tab == 2)
        {
            id = 156;
        }
        else
        {
            id = 240;
        }

        Item item = ItemModel.GetItemById(id);

        // m_own is read straight away, so GetItemById has to return an item for the chosen id.
        if (item.m_own > 0)
        {
            m_time_quest_footer_status.SetTab(m_ui_container["time_quest_refresh_use_status"].transform);
            m_ui_container["time_quest_refresh_item_desc"].text = DocmData.GetEscLabel(123, item.m_own.ToString());
            DataUtil.SetBtnInnerInfo(m_ui_container["time_quest_refresh_status_root"]["refresh_item"].transform);
        }
        else
        {
            m_time_quest_footer_status.SetTab(m_ui_container["time_quest_refresh_buy_status"].transform);
            m_ui_container["time_quest_refresh_gem_num"].text = item.m_price.ToString();
            DataUtil.SetBtnInnerInfo(m_ui_container["time_quest_refresh_buy_status"]["gem_info"].transform);
        }

        CancelInvoke("CheckDailyEmptyRefreshStatus");
        m_check_refresh = m_last_select_tab;
        // The first tick comes after 0.01 s, then one every second.
        InvokeRepeating("CheckDailyEmptyRefreshStatus", 0.01f, 1f); 
    }
    /// <summary>
    /// Per-second countdown into daily_refresh_time_cost. It stops once the refresh time is reached
    /// or the window is hidden. For example, m_refresh_time 5000 at game time 4939 shows 61
    /// seconds.
    /// </summary>
    public void CheckDailyEmptyRefreshStatus()
    {
        long time_pass = m_refresh_time - TimerManager.GameTime();
        if (time_pass <= 0 || !Util.GetActive(m_trans.gameObject))
        {
            CancelInvoke("CheckDailyEmptyRefreshStatus");

            // A refetch is sent only when time ran out, the window is shown and the tab is still
            // the one stamped in m_check_refresh; merely hiding the window stops the timer
            // silently.
            if (time_pass <= 0 && Util.GetActive(m_trans.gameObject) && m_check_refresh == m_last_select_tab)
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
            }
        }
        else
        {
            m_ui_container["daily_refresh_time_cost"].text = Util.SecToDHMS(time_pass);
        }
    }

    /// <summary>
    /// Same rules as CheckDailyEmptyRefreshStatus, writing into alliance_refresh_time_cost.
    /// </summary>
    public void CheckAllianceEmptyRefreshStatus()
    {
        long time_pass = m_refresh_time - TimerManager.GameTime();
        if (time_pass <= 0 || !Util.GetActive(m_trans.gameObject))
        {
            CancelInvoke("CheckAllianceEmptyRefreshStatus");

            if (time_pass <= 0 && Util.GetActive(m_trans.gameObject) && m_check_refresh == m_last_select_tab)
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
            }
        }
        else
        {
            m_ui_container["alliance_refresh_time_cost"].text = Util.SecToDHMS(time_pass);
        }
    }

    /// <summary>
    /// Same rules as CheckDailyEmptyRefreshStatus, writing into vip_refresh_time_cost.
    /// </summary>
    public void CheckVipEmptyRefreshStatus()
    {
        long time_pass = m_refresh_time - TimerManager.GameTime();
        if (time_pass <= 0 || !Util.GetActive(m_trans.gameObject))
        {
            CancelInvoke("CheckVipEmptyRefreshStatus");

            if (time_pass <= 0 && Util.GetActive(m_trans.gameObject) && m_check_refresh == m_last_select_tab)
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
            }
        }
        else
        {
            m_ui_container["vip_refresh_time_cost"].text = Util.SecToDHMS(time_pass);
        }
        
    }

    /// <summary>
    /// Fills the detail page for any time quest and picks one of five status tabs. Status 2 with
    /// time left shows ongoing and starts CheckRunningQuestDetailStatus; status 2 with no time
    /// left, or status 3, shows claim; status 1 shows auto-finish, can-start or wait.
    /// </summary>
    private void SetDailyQuestDetail(TimeQuestDetail time_quest_detail)
    {
        m_detail_tab.SetTab(m_ui_container["daily_detail_tab"].transform);
        m_ui_container["quest_detail_page"]["quest_icon"]["icon_img"].icon = time_quest_detail.m_icon_name;
        m_ui_container["quest_detail_page"]["title_label"].text = time_quest_detail.m_name;

        m_need_reward_list = time_quest_detail.m_reward_list;
        SetRewardDetail(m_need_reward_list);


        if (time_quest_detail.m_status == 2)
        {
            // Remaining seconds = m_cost + m_begin_time - now. For example, begin 1000 and cost
            // 600 at now 1500 leave 100, so ongoing; at 1600 nothing is left and the claim state
            // shows.
            long time_pass = time_quest_detail.m_cost + time_quest_detail.m_begin_time - TimerManager.GameTime();
            if (time_pass > 0)
            {
                m_daily_detail_status.SetTab(m_ui_container["daily_ongoing_status"].transform);
                m_ui_container["quest_detail_page"]["daily_ongoing_desc_label"].text = time_quest_detail.m_desc;
                // Saved, and the timer restarted, so CheckRunningQuestDetailStatus can reload this
                // quest by m_idx every second.
                m_running_quest_idx = (int)time_quest_detail.m_idx;
                CancelInvoke("CheckRunningQuestDetailStatus");
                InvokeRepeating("CheckRunningQuestDetailStatus", 0.01f, 1f);
            }
            else
            {
                m_daily_detail_status.SetTab(m_ui_container["daily_can_claim_status"].transform);
                m_ui_container["quest_detail_page"]["daily_can_claim_desc_label"].text = time_quest_detail.m_desc;
                m_ui_container["quest_detail_clock_root"].text = Util.SecToDHMS(time_quest_detail.m_cost);
            }
        }
        else if (time_quest_detail.m_status == 3)
        {
            // Status 3 shows the claim state without checking time.
            m_daily_detail_status.SetTab(m_ui_container["daily_can_claim_status"].transform);
            m_ui_container["quest_detail_page"]["daily_can_claim_desc_label"].text = time_quest_detail.m_desc;
            m_ui_container["quest_detail_clock_root"].text = Util.SecToDHMS(time_quest_detail.m_cost);
        }
        else if (time_quest_detail.m_status == 1)
        {
            // Auto-finish takes precedence over m_can_start. m_can_start comes from the last list
            // build, so it reflects the list the detail was opened from.
            if (time_quest_detail.m_is_auto_finish)
            {
                m_ui_container["quest_detail_page"]["daily_auto_finish_time_cost"].text = Util.SecToDHMS(time_quest_detail.m_cost);
                m_daily_detail_status.SetTab(m_ui_container["daily_auto_finish_status"].transform);
                m_ui_container["quest_detail_page"]["daily_auto_finish_desc_label"].text = time_quest_detail.m_desc;
            }
            else if (m_can_start)
            {
                m_ui_container["quest_detail_page"]["daily_can_start_time_cost"].text = Util.SecToDHMS(time_quest_detail.m_cost);
                m_daily_detail_status.SetTab(m_ui_container["daily_can_start_status"].transform);
                m_ui_container["quest_detail_page"]["daily_can_start_desc_label"].text = time_quest_detail.m_desc;
            }
            else
            {
                m_ui_container["quest_detail_page"]["daily_wait_time_cost"].text = Util.SecToDHMS(time_quest_detail.m_cost);
                m_daily_detail_status.SetTab(m_ui_container["daily_wait_status"].transform);
                m_ui_container["quest_detail_page"]["daily_wait_desc_label"].text = time_quest_detail.m_desc;
            }

            m_ui_container["quest_detail_clock_root"].text = Util.SecToDHMS(time_quest_detail.m_cost);
        }
    }

    /// <summary>
    /// Switches to the detail page, fills it, then applies the pending-request gray to the header
    /// buttons.
    /// </summary>
    private void SetTimeQuestDetail(TimeQuestDetail time_quest_detail)
    {
        m_ui_container["quest_list_page"].active = false;
        m_ui_container["quest_detail_page"].active = true;
        SetDailyQuestDetail(time_quest_detail);
        RestoreGrayColor[] grays = m_ui_container["quest_detail_page"]["header"].transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    /// <summary>
    /// Per-second check while the detail page shows a running quest. It stops when the page is
    /// hidden; otherwise it reloads the quest by m_running_quest_idx and updates the bar. When time
    /// is up, it redraws the page in its finished state, provided the window is shown and the tab
    /// matches m_chek_task_tab.
    /// </summary>
    public void CheckRunningQuestDetailStatus()
    {
        if (!Util.GetActive(m_ui_container["quest_detail_page"].gameObject))
        {
            CancelInvoke("CheckRunningQuestDetailStatus");
        }
        else
        {
            TimeQuestDetail time_quest_detail = new TimeQuestDetail();
            // When the tab has no running quest, the newly constructed TimeQuestDetail is used as
            // is.
            TimeQuest time_quest = QuestModel.GetTimeQuest(m_last_select_tab);
            if (time_quest.m_time_quest_list.m_running_list.Count > 0)
            {
                time_quest_detail = QuestModel.GetTimeQuestDetailByIdx(m_last_select_tab, m_running_quest_idx);
            }

            long time_pass = time_quest_detail.m_cost + time_quest_detail.m_begin_time - TimerManager.GameTime();

            if (time_pass <= 0)
            {
                CancelInvoke("CheckRunningQuestDetailStatus");

                if (Util.GetActive(m_trans.gameObject) && m_chek_task_tab == m_last_select_tab)
                {
                    SetTimeQuestDetail(time_quest_detail);
                }

            }
            else
            {
                UpdateRunningQuestDetailProgress(time_quest_detail);
            }
        }
    }

    public void UpdateRunningQuestDetailProgress(TimeQuestDetail time_quest_detail)
    {
        long time_pass = time_quest_detail.m_cost + time_quest_detail.m_begin_time - TimerManager.GameTime();

        m_ui_container["daily_detail_progress_scroll"].text = Util.SecToDHMS(time_pass);
        // The float cast makes this a float division; long / long would truncate to 0. For
        // example, begin 1000, cost 600 and now 1300 give 0.5.
        m_ui_container["daily_detail_progress_scroll"].sliderValue = (TimerManager.GameTime() - time_quest_detail.m_begin_time) / (float)time_quest_detail.m_cost;
    }
    /// <summary>
    /// Per-second countdown in the tab header. The label is chosen by tab. The timer stops when the
    /// tab has changed since it started, the refresh time is reached, the window is hidden or the
    /// detail page is shown. It refetches only when time was reached with the window shown and the
    /// tab unchanged.
    /// </summary>
    void CheckAutoRefresh()
    {
        UITransform refresh_time = null;
        if (m_last_select_tab == 1)
        {
            refresh_time = m_ui_container["daily_refresh_time_cost"];
        }
        else if (m_last_select_tab == 2)
        {
            refresh_time = m_ui_container["alliance_refresh_time_cost"];
        }
        else if (m_last_select_tab == 6)
        {
            refresh_time = m_ui_container["vip_refresh_time_cost"];
        }
        else
        {
            CancelInvoke("CheckAutoRefresh");
        }


        // Opening the detail page stops this countdown; returning to the list redraws the tab,
        // whose handler starts it again.
        if (m_check_refresh_tab != m_last_select_tab || TimerManager.GameTime() >= m_refresh_time || !Util.GetActive(m_trans.gameObject) || Util.GetActive(m_ui_container["quest_detail_page"].gameObject))
        {
            CancelInvoke("CheckAutoRefresh");

            if (TimerManager.GameTime() >= m_refresh_time && Util.GetActive(m_trans.gameObject) && m_check_refresh_tab == m_last_select_tab)
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
                Debug.Log("[time quest refresh]");
            }
        }
        else
        {
            // For example, m_refresh_time 10000 at game time 6400 shows SecToDHMS(3600).
            refresh_time.text = Util.SecToDHMS(m_refresh_time - TimerManager.GameTime());
        }
    }

    /// <summary>
    /// Fills a row for a finished or running time quest. A running quest with time left shows its
    /// progress bar and becomes the one row that CheckTaskStatus updates. When no time is left, or
    /// at status 3, the row shows the finished state and the reward text.
    /// </summary>
    void SetRunningOrFinishTimeQuestItem(Transform trans, int idx)
    {
        TimeQuestBrief time_quest_brief = (TimeQuestBrief)m_data_list[idx];
        m_ui_container[trans]["time_quest_name"].text = time_quest_brief.m_name;
        m_ui_container[trans]["time_quest_icon"].icon = time_quest_brief.m_icon_name;
        m_ui_container[trans]["brief_desc"].text = time_quest_brief.m_reward_str;

        // This transform may have been the tracked running row for another quest; its timer is
        // stopped and the name forgotten before the row is refilled.
        if (trans.name == m_running_time_quest_trans_name)
        {
            CancelInvoke("CheckTaskStatus");
            m_running_time_quest_trans_name = string.Empty;
        }
        // The new name is the one m_running_time_quest_trans_name stores and
        // GetTabPrograssbarTransRoot looks up; the suffix keeps SetQuestAllValue's match.
        trans.name = Util.AddParam(time_quest_brief.m_idx) + ONGOING_QUEST_NAME;

        if (time_quest_brief.m_status == 2)
        {
            
            long time_pass = time_quest_brief.m_cost + time_quest_brief.m_begin_time - TimerManager.GameTime();
            
            if (time_pass > 0)
            {
                m_ui_container[trans]["quest_finish_status"].active = false;
                m_ui_container[trans]["quest_runing_status"].active = true;
                // Only one running row is tracked; drawing a second running row replaces the
                // first.
                m_running_time_quest_trans_name = trans.name;
                m_chek_task_tab = m_last_select_tab;
                Debug.LogError("m_chek_task_tab = " + m_chek_task_tab);
                CancelInvoke("CheckTaskStatus");
                InvokeRepeating("CheckTaskStatus", 0.01f, 1f);
                m_ui_container[trans]["brief_desc"].active = false;

            }
            else
            {
                m_ui_container[trans]["quest_runing_status"].active = false;
                m_ui_container[trans]["quest_finish_status"].active = true;
                m_ui_container[trans]["brief_desc"].active = true;
            }
        }
        else if (time_quest_brief.m_status == 3)
        {
            m_ui_container[trans]["quest_runing_status"].active = false;
            m_ui_container[trans]["quest_finish_status"].active = true;
            m_ui_container[trans]["brief_desc"].active = true;
        }

        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        // Only the row whose quest id was last requested keeps its loading marker.
        if (time_quest_brief.m_idx != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(trans);
        }
        // Depth is taken from the row index, so each row gets its own depth; for example, idx 0
        // gets -10000 and idx 3 gets -9997.
        m_ui_container[trans]["bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
    }

    /// <summary>
    /// Fills a waiting-quest row, showing exactly one of the instant_finish, start and unstart
    /// states. Auto-finish comes first; after that, m_can_start chooses start over unstart. Both of
    /// those show the quest's time cost.
    /// </summary>
    void SetNormalQuestItem(Transform trans, int idx)
    {
        TimeQuestBrief time_quest_brief = (TimeQuestBrief)m_data_list[idx];
        m_ui_container[trans]["quest_icon"].icon = time_quest_brief.m_icon_name;
        m_ui_container[trans]["quest_name"].text = time_quest_brief.m_name;
        m_ui_container[trans]["brief_desc"].text = time_quest_brief.m_reward_str;

        if (time_quest_brief.m_is_auto_finish)
        {
            m_ui_container[trans]["statrt_btn_status_root"]["instant_finish_status"].active = true;
            m_ui_container[trans]["statrt_btn_status_root"]["start_status"].active = false;
            m_ui_container[trans]["statrt_btn_status_root"]["unstart_status"].active = false;
        }
        else if (m_can_start)
        {
            
            m_ui_container[trans]["statrt_btn_status_root"]["instant_finish_status"].active = false;
            m_ui_container[trans]["statrt_btn_status_root"]["start_status"].active = true;
            m_ui_container[trans]["statrt_btn_status_root"]["unstart_status"].active = false;
            m_ui_container[trans]["start_status"]["time_cost"].text = Util.SecToDHMS(time_quest_brief.m_cost);
        }
        else
        {
            m_ui_container[trans]["statrt_btn_status_root"]["instant_finish_status"].active = false;
            m_ui_container[trans]["statrt_btn_status_root"]["start_status"].active = false;
            m_ui_container[trans]["statrt_btn_status_root"]["unstart_status"].active = true;
            m_ui_container[trans]["unstart_status"]["time_cost"].text = Util.SecToDHMS(time_quest_brief.m_cost);
        }
        // Renamed to the quest id plus the prefab name, so a reused row still matches in
        // SetQuestAllValue.
        trans.name = Util.AddParam(time_quest_brief.m_idx) + NORMAL_QUEST_NAME;
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        if (time_quest_brief.m_idx != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(trans);
        }
        m_ui_container[trans]["bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
    }

    /// <summary>
    /// For header rows, m_data_list holds the header text at this index.
    /// </summary>
    void SetSplitItem(Transform trans, int idx)
    {
        m_ui_container[trans]["bar_title"].text = (string)m_data_list[idx];
    }

    /// <summary>
    /// Per-second update of the running row's progress bar, using the tab's first running quest
    /// from QuestModel. It stops when the window is hidden, the empire tab is current, or the tab
    /// differs from m_chek_task_tab.
    /// </summary>
    public void CheckTaskStatus()
    {
        if (!m_ui_container[m_trans].active || m_last_select_tab == 0 || m_chek_task_tab != m_last_select_tab)
        {
            CancelInvoke("CheckTaskStatus");
            return;
        }

        UITransform progress_root = GetTabPrograssbarTransRoot(m_last_select_tab);
        TimeQuest time_quest = QuestModel.GetTimeQuest(m_last_select_tab);
        if (time_quest.m_time_quest_list.m_running_list.Count > 0)
        {
            TimeQuestBrief time_quest_brief = QuestModel.GetTimeQuest(m_last_select_tab).m_time_quest_list.m_running_list[0];
            long end_time = time_quest_brief.m_cost + time_quest_brief.m_begin_time;
            // The stop test uses > but the refetch test uses >=. At now equal to end_time, the bar
            // is drawn once more with nothing left; the next tick stops the timer and refetches.
            if (TimerManager.GameTime() > end_time || !Util.GetActive(m_trans.gameObject) || Util.GetActive(m_ui_container["quest_detail_page"].gameObject))
            {
                CancelInvoke("CheckTaskStatus");

                if (TimerManager.GameTime() >= end_time && Util.GetActive(m_trans.gameObject) && m_chek_task_tab == m_last_select_tab)
                {
                    MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
                }
            }
            else
            {
                UpdateTimeQuestProgress(time_quest_brief);
            }
        }
        else if (progress_root != null && progress_root.active)
        {
            // Nothing is running any more but the bar row is still shown, so the data is fetched
            // again to redraw it.
            MsgManager.Broadcast(MsgHelper.Action("Quest", "action_login_get"), null);
        }
    }

    /// <summary>
    /// Progress bar of the tracked running row, found by the row's name; null when no row is
    /// tracked.
    /// </summary>
    public UITransform GetTabPrograssbarTransRoot(int select_tab)
    {
        if (!string.IsNullOrEmpty(m_running_time_quest_trans_name))
        {
            return m_ui_container[m_running_time_quest_trans_name]["ongoing_status_root"]["quest_runing_status"]["progress_scroll"];
        }
        return null;
    }

    public void UpdateTimeQuestProgress(TimeQuestBrief time_quest_brief)
    {
        long time_pass = time_quest_brief.m_cost + time_quest_brief.m_begin_time - TimerManager.GameTime();
        UITransform progress_root = GetTabPrograssbarTransRoot(m_last_select_tab);
        progress_root["rest_time_label"].text = Util.SecToDHMS(time_pass);
        // For example, begin 1000, cost 600 and now 1300 give 300 left and a slider of 0.5.
        progress_root.sliderValue = (TimerManager.GameTime() - time_quest_brief.m_begin_time) / (float)time_quest_brief.m_cost;
    }

    /// <summary>
    /// Fills a claimable empire quest row. Icons whose name starts with "7-" get a 116x137 size and
    /// all others 100x100, so a reused row is always resized.
    /// </summary>
    void SetTopQuestToClaimItemValue(Transform trans, int idx)
    {
        Quest quest = (Quest)m_data_list[idx];
        m_ui_container[trans]["time_quest_icon"].icon = quest.m_icon_name;
        if (quest.m_icon_name.StartsWith("7-"))
        {
            m_ui_container[trans]["time_quest_icon"].widget_size = new Vector2(116f, 137f);
        }
        else
        {
            m_ui_container[trans]["time_quest_icon"].widget_size = new Vector2(100f, 100f);
        }

        string quest_name;
        // Non-release builds prefix the quest id; for example, id 42 named Gold shows "42-Gold".
        if (!Const.IS_RELEASE)
        {
            quest_name = quest.m_id + "-" + quest.m_name;
        }
        else
        {
            quest_name = quest.m_name;
        }
        m_ui_container[trans]["time_quest_name"].text = quest_name;
        // The short description comes from QuestModel.GetQuestDetailById, not from the Quest in
        // m_data_list.
        m_ui_container[trans]["brief_desc"].text = QuestModel.GetQuestDetailById(quest.m_id).m_short_desc;
        trans.name = Util.AddParam(quest.m_id) + TOP_QUEST_NAME;
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        if (quest.m_id != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(trans);
        }
        m_ui_container[trans]["bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
    }

    /// <summary>
    /// Fills one reward row from m_need_reward_list at the same index.
    /// </summary>
    void SetRewardItemValue(Transform cur_tran, int idx)
    {
        Reward reward = m_need_reward_list[idx];
        m_ui_container[cur_tran]["item_item_img"].reward = reward;
        m_ui_container[cur_tran]["item_name"].text = reward.m_name;
        m_ui_container[cur_tran]["item_num"].text = DocmData.GetEscLabel(48, Util.LongValueToCommaString(reward.m_num));
        // Type 5 rewards get an extra background icon; all others hide it, so a reused row loses
        // it.
        if (reward.m_type == 5)
        {
            m_ui_container[cur_tran]["item_item_bg_icon"].active = true;
            m_ui_container[cur_tran]["item_item_bg_icon"].icon = DataUtil.GetIconName(1002, 58);
        }
        else
        {
            m_ui_container[cur_tran]["item_item_bg_icon"].active = false;
        }
        m_ui_container[cur_tran]["item_bg"].transform.GetComponent<UISprite>().depth = idx - 10000;
    }

    /// <summary>
    /// Detail-page claim and start buttons set is_scene_camera true, while list-row buttons set it
    /// false. Each key is removed first because Hashtable.Add throws on a key that already exists.
    /// </summary>
    void view_quest_detail_claim_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", true);
        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        SetBtnGrayRequest(map);
    }

    void view_daily_detail_claim_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", true);
        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        SetBtnGrayRequest(map);
    }

    void view_quest_detail_start_btn(Hashtable map)
    {

        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", true);
        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        SetBtnGrayRequest(map);
    }

    void view_daily_detail_start_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", true);
        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// List-row collect: handled like the detail buttons, but with is_scene_camera false.
    /// </summary>
    void view_top_quest_collect_btn(Hashtable map)
    {
        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    void view_quest_finish_collect_btn(Hashtable map)
    {
       

        if (map.ContainsKey("list_root_trans"))
        {
            map.Remove("list_root_trans");
        }

        map.Add("list_root_trans", m_ui_container["quest_list_root"].transform);
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// Sets is_scene_camera false, then goes through view_quest_finish_collect_btn, which sets it
    /// false again before graying.
    /// </summary>
    void view_quest_list_start_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }

        map.Add("is_scene_camera", false);
        view_quest_finish_collect_btn(map);
    }

    /// <summary>
    /// Marks a request as pending. It records last_select_id, grays every active RestoreGrayColor
    /// under the list and the footer, hides the pressed button, and puts a loading marker in its
    /// place, sized from the button's bounds.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map)
    {
        Transform btn_trans = (Transform)map["button"];

        Transform template_trans = m_ui_container["quest_list_root"].transform;
        Transform template_footer_trans = m_ui_container["footer_tab_root"].transform;

        // last_select_id must be a boxed int; rows whose id equals it keep their marker when
        // redrawn.
        m_last_request_id = (int)map["last_select_id"];
        RestoreGrayColor[] grays = template_trans.GetComponentsInChildren<RestoreGrayColor>(false);
        foreach (RestoreGrayColor color in grays)
        {
            color.SetGray();
        }
        grays = template_footer_trans.GetComponentsInChildren<RestoreGrayColor>(false);
        foreach (RestoreGrayColor color in grays)
        {
            color.SetGray();
        }
        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(btn_trans);
        m_ui_container[btn_trans].active = false;
        GameObject weak_loading = UiUtil.LoadWeadLoad(m_ui_container[btn_trans].parent, btn_trans.localPosition, bound);
        // The earlier marker of this request type is cleaned first, and Dictionary.Add throws if
        // the key is still present, so CleanLoadAnim must leave the key gone.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, weak_loading);
    }


    /// <summary>
    /// Ends a pending request. Buttons are un-grayed only when the finished request's type is the
    /// current tab's, so a reply for another tab leaves this tab's gray state alone. That type's
    /// loading marker is cleaned either way.
    /// </summary>
    void view_reset_btn(Hashtable map)
    {
        SeqType seq_type = (SeqType)map["type"];
        if (m_cur_btn_type == seq_type.m_type)
        {
            Transform template_trans = m_ui_container["quest_list_root"].transform;
            Transform template_footer_trans = m_ui_container["footer_tab_root"].transform;
            RestoreGrayColor[] grays = template_trans.GetComponentsInChildren<RestoreGrayColor>(false);
            foreach (RestoreGrayColor color in grays)
            {
                color.Reset();
            }
            grays = template_footer_trans.GetComponentsInChildren<RestoreGrayColor>(false);
            foreach (RestoreGrayColor color in grays)
            {
                color.Reset();
            }
        }

        NetParamCtlModel.CleanLoadAnim(m_load_list, seq_type.m_type);
    }

    /// <summary>
    /// Grays the footer buttons while a request of the current tab's type is pending, and restores
    /// them otherwise; only active widgets are affected.
    /// </summary>
    void SetFooterBtnGray()
    {
        Transform template_footer_trans = m_ui_container["footer_tab_root"].transform;
        RestoreGrayColor[] grays = template_footer_trans.GetComponentsInChildren<RestoreGrayColor>(false);

        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor color in grays)
            {
                color.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor color in grays)
            {
                color.Reset();
            }
        }

    }

    /// <summary>
    /// Same pending-request rule as the footer, applied to the given widgets, so redrawn rows and
    /// headers match the request state.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor color in grays)
            {
                color.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor color in grays)
            {
                color.Reset();
            }
        }
    }

    /// <summary>
    /// Draws the vip badges: a collect badge when anything can be collected, and a waiting count
    /// when quests wait and none is running.
    /// </summary>
    void SetVipCollectNum(TimeQuestList vip_list)
    {
        int finish_num = vip_list.m_finish_list.Count;
        int ongoing_num = vip_list.m_waitstart_list.Count;
        // If the first waiting quest auto-finishes, all waiting quests count as collectable,
        // replacing the finished count, and none count as waiting. For example, finished 0 and 3
        // waiting auto-finish give finish_num 3 and ongoing_num 0.
        if (ongoing_num > 0)
        {
            if (vip_list.m_waitstart_list[0].m_is_auto_finish)
            {
                finish_num = vip_list.m_waitstart_list.Count;
                ongoing_num = 0;
            }
        }

        if (finish_num > 0)
        {
            m_vip_collect_status.SetTab(m_ui_container["vip_have_collect_status"].transform);
        }
        else
        {
            
            m_vip_collect_status.SetTab(m_ui_container["vip_no_collect_status"].transform);
        }

        // The waiting badge shows only when nothing is running; for example, 2 waiting with 1
        // running shows no count.
        if (ongoing_num > 0 && vip_list.m_running_list.Count == 0)
        {
            m_vip_waitstart_status.SetTab(m_ui_container["vip_have_waitstart_status"].transform);
            m_ui_container["vip_waitstart_num_label"].text = ongoing_num.ToString();
        }
        else
        {
            m_vip_waitstart_status.SetTab(m_ui_container["vip_no_waitstart_status"].transform);
        }
    }

    /// <summary>
    /// Same rules as SetVipCollectNum, applied to the alliance badges.
    /// </summary>
    void SetAlliCollectNum(TimeQuestList alliance_list)
    {
        int finish_num = alliance_list.m_finish_list.Count;
        int ongoing_num = alliance_list.m_waitstart_list.Count;
        if (ongoing_num > 0)
        {
            if (alliance_list.m_waitstart_list[0].m_is_auto_finish)
            {
                finish_num = alliance_list.m_waitstart_list.Count;
                ongoing_num = 0;
            }
        }

        if (finish_num > 0)
        {
            m_alliance_collect_status.SetTab(m_ui_container["alliance_have_collect_status"].transform);
        }
        else
        {
            m_alliance_collect_status.SetTab(m_ui_container["alliance_no_collect_status"].transform);
        }

        if (ongoing_num > 0 && alliance_list.m_running_list.Count == 0)
        {
            m_alliance_waitstart_status.SetTab(m_ui_container["alliance_have_waitstart_status"].transform);
            m_ui_container["alliance_waitstart_num_label"].text = ongoing_num.ToString();
        }
        else
        {
            m_alliance_waitstart_status.SetTab(m_ui_container["alliance_no_waitstart_status"].transform);
        }
    }

    /// <summary>
    /// Empire has no waiting quests; only the finished count decides its badge.
    /// </summary>
    void SetEmpCollectNum(QuestList empire_list)
    {
        int finish_num = empire_list.m_finish_list.Count;
        
        if (finish_num > 0)
        {
            m_empire_collect_status.SetTab(m_ui_container["empire_have_collect_status"].transform);
        }
        else
        {
            m_empire_collect_status.SetTab(m_ui_container["empire_no_collect_status"].transform);
        }
    }

    /// <summary>
    /// Same rules as SetVipCollectNum, applied to the daily badges.
    /// </summary>
    void SetDailyCollectNum(TimeQuestList daily_list)
    {
        int finish_num = daily_list.m_finish_list.Count;
        int ongoing_num = daily_list.m_waitstart_list.Count;
        if (ongoing_num > 0)
        {
            if (daily_list.m_waitstart_list[0].m_is_auto_finish)
            {
                finish_num = daily_list.m_waitstart_list.Count;
                ongoing_num = 0;
            }
        }

        if (finish_num > 0)
        {
            m_daily_collect_status.SetTab(m_ui_container["daily_have_collect_status"].transform);
        }
        else
        {
            m_daily_collect_status.SetTab(m_ui_container["daily_no_collect_status"].transform);
        }

        if (ongoing_num > 0 && daily_list.m_running_list.Count == 0)
        {
            m_daily_waitstart_status.SetTab(m_ui_container["daily_have_waitstart_status"].transform);
            m_ui_container["daily_waitstart_num_label"].text = ongoing_num.ToString();
        }
        else
        {
            m_daily_waitstart_status.SetTab(m_ui_container["daily_no_waitstart_status"].transform);
        }
    }

    /// <summary>
    /// Draws all four tab badges at once; called on open and after a successful request while the
    /// list page is showing.
    /// </summary>
    void SetCanCollectNum(QuestList empire_list, TimeQuestList daily_list, TimeQuestList alliance_list, TimeQuestList vip_list)
    {
        SetDailyCollectNum(daily_list);
        SetEmpCollectNum(empire_list);
        SetAlliCollectNum(alliance_list);
        SetVipCollectNum(vip_list);
    }
}
