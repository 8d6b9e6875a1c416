/*
 * Draws the altar window's two pages, the buff page and the execution history page, from tables
 * the controller renders to its view_ methods. view_init looks up every widget once and wires the
 * tab groups, button groups and two scrolling lists; view_open then picks a page from page_state.
 * The buff page shows a countdown refreshed each second by InvokeRepeating until the buff ends or
 * the page is hidden, and it reopens the window when time runs out. The history page switches
 * between executor and executed tabs, each showing either a scrolling list or an empty state. Both
 * lists fill their rows from the shared m_execute_history_list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AltarView : BuildingBaseView {

    /// <summary>
    /// Stored as ints under page_state; any other value makes view_open draw nothing.
    /// </summary>
    public enum PageState
    {
        AltarPage,
        ExecuteHistoryPage,
    };

    /// <summary>
    /// Stored as ints under btn_status to choose which history tab is shown first.
    /// </summary>
    public enum ExecuteHistoryBtnStatus
    {
        ExecuteStatusBtn,
        BeExecuteStatusBtn,
    }

    private UIPlayTween m_play_tween;
    private TabGroup m_altar_tab_group = new TabGroup();
    private CameraView m_altar_buff_info_scroll_view = new CameraView();
    private ObjInstantian m_buff_info_panel_obj = new ObjInstantian();

    private Vector3 m_altar_scroll_view_default_pos;
    private Vector3 m_altar_scroll_view_bottom_right_default_pos;

    private AltarDetail m_altar_detail;
    private LevelHelpInfo m_help_info;
 
    private ButtonGroup m_execute_history_btn_group = new ButtonGroup();
    private TabGroup m_execute_history_tab_group = new TabGroup();

    private TabGroup m_have_execute_tab_group = new TabGroup();
    private DynamicScrollObjList m_execute_list = new DynamicScrollObjList();

    private TabGroup m_have_be_execute_tab_group = new TabGroup();
    private DynamicScrollObjList m_be_execute_list = new DynamicScrollObjList();
    /// <summary>
    /// Shared by the row callback of both scrolling lists; it holds whichever list the executor or
    /// executed tab assigned last.
    /// </summary>
    private List<AltarExecuteHistory> m_execute_history_list;


    /// <summary>
    /// Widget names handed to the container's Prepare before view_init looks any of them up.
    /// </summary>
    private readonly static string[] needAddWidgetObj = 
    {
        "altar_page",
        "execute_history_page",
        "execute_history_tab_group",
        "execute_history_btn_group",
        "execute_tab_status",
        "be_execute_tab_status",
        "buff_time_progress_bar",
        "have_execute_tab_group",
        "have_be_execute_tab_group",
        "have_execute_tab_status",
        "have_not_execute_tab_status",
        "have_be_execute_tab_status",
        "have_not_be_execute_tab_status",
        "progress_bar",
    };

     /// <summary>
    /// 界面初始化
    /// </summary>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets this view's own root, which view_open and view_close play forward and
        // back.
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_altar_tab_group.AddTab(m_ui_container["altar_page"].transform);
        m_altar_tab_group.AddTab(m_ui_container["execute_history_page"].transform);
            
        m_altar_buff_info_scroll_view.Init(m_ui_container["altar_buff_info_scroll_view"].transform);
        m_buff_info_panel_obj.Init(m_ui_container["buff_info_root"].transform, 80.0f, 0.0f, 1);

        m_execute_history_btn_group.AddButtonInGroup(
            m_ui_container["execute_history_btn_group"]["execute_tab_btn"].transform);
        m_execute_history_btn_group.AddButtonInGroup(
            m_ui_container["execute_history_btn_group"]["be_execute_tab_btn"].transform);

        m_execute_history_tab_group.AddTab(m_ui_container["execute_history_tab_group"]["execute_tab_status"].transform);
        m_execute_history_tab_group.AddTab(m_ui_container["execute_history_tab_group"]["be_execute_tab_status"].transform);

        m_have_execute_tab_group.AddTab(m_ui_container["have_execute_tab_group"]["have_execute_tab_status"].transform);
        m_have_execute_tab_group.AddTab(m_ui_container["have_execute_tab_group"]["have_not_execute_tab_status"].transform);
        // Both lists share SetExecuteListItem, so their rows come from m_execute_history_list,
        // which must hold the matching list whenever either list asks for rows.
        m_execute_list.Init(
            m_ui_container["execute_list_panel"].transform,
            m_ui_container["execute_list_root"].transform,
            SetExecuteListItem);

        m_have_be_execute_tab_group.AddTab(m_ui_container["have_be_execute_tab_group"]["have_be_execute_tab_status"].transform);
        m_have_be_execute_tab_group.AddTab(m_ui_container["have_be_execute_tab_group"]["have_not_be_execute_tab_status"].transform);


        m_altar_scroll_view_default_pos = m_ui_container["altar_buff_info_scroll_view"].transform.localPosition;
        m_altar_scroll_view_bottom_right_default_pos =
            m_ui_container["altar_buff_info_scroll_view"]["bottom_right"].transform.localPosition;

        m_be_execute_list.Init(
            m_ui_container["be_execute_list_panel"].transform,
            m_ui_container["be_execute_list_root"].transform,
            SetExecuteListItem);
    }

    /// <summary>
    /// 界面打开回调
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        // The root is activated here, while view_close deactivates it only when there is no tween.
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);

        // page_state is one of the keys AltarCtl adds with AddParam; if the key is missing, the
        // unboxing cast throws.
        int page_state = (int)hash_param["page_state"];
        switch(page_state)
        {
            case (int)PageState.AltarPage :
                {
                    SetAltarPage(hash_param);
                    break;
                }
            case (int)PageState.ExecuteHistoryPage :
                {
                    SetExecuteHistoryPage(hash_param);
                    break;
                }
            default:
                break;
        }
        yield break;
    }

    /// <summary>
    /// 界面关闭回调
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        // SetClickable is called with false, and the collider it returns, if any, is enabled
        // again.
        BoxCollider tween_max_box_collider = UiUtil.SetClickable(transform, false);
        if (tween_max_box_collider != null)
        {
            tween_max_box_collider.enabled = true;
        }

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

    /// <summary>
    /// 贡品祭坛页
    /// </summary>
    private void SetAltarPage(Hashtable hash_param)
    {
        // Cancelled first because SetBuffTimeProgressBar may start the same repeating call again,
        // and two running copies would tick twice a second.
        CancelInvoke("UpdateAltarPage");

        m_altar_tab_group.SetTab("altar_page");
        m_help_info = (LevelHelpInfo)hash_param["help_info"];

        Hashtable ht = new Hashtable();
        ht.Add("page_trans", m_ui_container["altar_page"].transform);
        // Asks this window's own controller to fill building info into the altar page transform.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), ht);

        // Must be set before SetAltarBuffInfoScrollView, which reads it for the countdown and the
        // buff rows.
        m_altar_detail = (AltarDetail)hash_param["altar_detail"];
        SetAltarBuffInfoScrollView(hash_param);
        m_altar_buff_info_scroll_view.UpdateView();
    }

    /// <summary>
    /// 更新贡品祭坛页
    /// </summary>
    private void UpdateAltarPage()
    {
        // Stops ticking once the page or the scroll view is hidden, so leaving the page needs no
        // explicit cancel.
        if (!m_ui_container["altar_page"].active || !m_ui_container["altar_buff_info_scroll_view"].active)
        {
            CancelInvoke("UpdateAltarPage");
            return;
        }

        // Same difference as in SetBuffTimeProgressBar. At exactly zero the bar still draws full
        // with a zero duration, and the next tick goes negative.
        long remain_time = m_altar_detail.m_end_time - TimerManager.GameTime();
        if (remain_time < 0)
        {
            CancelInvoke("UpdateAltarPage");
            // After expiry, action_open is broadcast to the Altar plugin so the page is built
            // again from fresh data.
            MsgManager.Broadcast(MsgHelper.Action("Altar", "action_open"), null);
            return;
        }

        // Fraction of the buff time used: with m_cost_time 3600 and 900 left, the slider shows 1 -
        // 900/3600 = 0.75. The division is done in float, so a zero m_cost_time gives an infinite
        // or NaN value rather than an exception.
        m_ui_container["buff_time_detail_root"]["buff_time_progress_bar"].sliderValue
            = 1.0f - 1.0f * remain_time / m_altar_detail.m_cost_time;

        m_ui_container["buff_time_progress_bar"]["desc"].text = Util.SecToDHMS((int)remain_time);
    }

    /// <summary>
    /// 返回按钮
    /// </summary>
    public void view_back_btn(Hashtable hash_param)
    {
    }

    /// <summary>
    /// 设置祭坛Buff信息
    /// </summary>
    private void SetAltarBuffInfoScrollView(Hashtable hash_param)
    {
        // Draws the countdown first, which also decides whether the repeating update starts.
        SetBuffTimeProgressBar();
        List<Transform> trans_list = new List<Transform>();
        // Fills trans_list with one row transform per buff, which the loop below indexes in order.
        m_buff_info_panel_obj.Instantiate(m_altar_detail.buff_brief_list.Count, ref trans_list);
        for (int i = 0; i < m_altar_detail.buff_brief_list.Count; ++i)
        {
            SetBuffInfoItem(trans_list[i], i);
        }

        // Runs after the rows are filled, laying out the time block and the buff block with a zero
        // offset.
        UiUtil.SetWidgetUpDown(m_ui_container["altar_page"]["buff_time_detail_root"].transform, m_ui_container["altar_page"]["buff_info_detail_root"].transform, 
            0.0f, true);
    }

    /// <summary>
    /// 是否激活
    /// </summary>
    private bool GetIsActibate()
    {
        // Only a strictly positive remaining time counts as active. SetBuffTimeProgressBar uses
        // the same test, so row styles and the countdown agree.
        long remain_time = m_altar_detail.m_end_time - TimerManager.GameTime();
        if (remain_time > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 设置时间进度条
    /// </summary>
    private void SetBuffTimeProgressBar()
    {
        long remain_time = m_altar_detail.m_end_time - TimerManager.GameTime();
        if (remain_time > 0)
        {

            m_ui_container["active_tab_status"].SetTab();
            m_ui_container["buff_time_detail_root"]["buff_time_progress_bar"].sliderValue 
                = 1.0f - 1.0f * remain_time / m_altar_detail.m_cost_time;

            m_ui_container["buff_time_progress_bar"]["desc"].text = Util.SecToDHMS((int)remain_time);
            
            // The first tick comes after one second, then one every second, until UpdateAltarPage
            // cancels it.
            InvokeRepeating("UpdateAltarPage", 1.0f, 1.0f);           
        }
        else
        {
            // Expired or zero time shows the inactive state with an empty bar and a zero duration.
            m_ui_container["unactive_tab_status"].SetTab();
            m_ui_container["buff_time_detail_root"]["buff_time_progress_bar"].sliderValue = 0.0f;
            m_ui_container["buff_time_progress_bar"]["desc"].text = Util.SecToDHMS(0);
        }
    }

    /// <summary>
    /// 设置Buff子条目信息 
    /// </summary>
    private void SetBuffInfoItem(Transform trans, int index)
    {
        AltarBuffBrief altar_info = m_altar_detail.buff_brief_list[index];

        m_ui_container[trans]["buff_icon"].icon = altar_info.m_icon_name;
        m_ui_container[trans]["buff_name_desc"].text = altar_info.m_name;

        // Active rows show the bonus with label 21041. Inactive rows join the bonus and the dragon
        // level coefficient with "&" into label 21042.
        if (GetIsActibate())
        {
            m_ui_container[trans]["buff_num_desc"].labelStyle = LabelStyle.Brown24B;
            m_ui_container[trans]["buff_num_desc"].text = DocmData.GetEscLabel(21041, altar_info.m_bonus.ToString());

            m_ui_container[trans]["buff_name_desc"].labelStyle = LabelStyle.Brown24B;

            m_ui_container[trans]["buff_active_frame_bg"].active = true;
            
        }
        else
        {
            m_ui_container[trans]["buff_num_desc"].labelStyle = LabelStyle.AltarBoostOff24B;
            m_ui_container[trans]["buff_num_desc"].text = DocmData.GetEscLabel(21042, 
                altar_info.m_bonus.ToString() + "&" + m_altar_detail.m_dragon_level_coefficient.ToString());

            m_ui_container[trans]["buff_name_desc"].labelStyle = LabelStyle.AltarBoostOff24B;

            m_ui_container[trans]["buff_active_frame_bg"].active = false;
        }

        // Depth follows the index, so row 0 gets -10000 and row 3 gets -9997, keeping the row
        // backgrounds in a fixed order.
        m_ui_container[trans]["buff_bg"].transform.GetComponent<UISprite>().depth = index - 10000;
    }

    /// <summary>
    /// 点击记录按钮,打开执行记录界面
    /// </summary>
    public void view_history_btn(Hashtable hash_param)
    {
        // Reached through AltarCtl.action_history_btn, which has just put the executor list and
        // btn_status into the table.
        SetExecuteHistoryPage(hash_param);
    }

    /// <summary>
    /// 执行记录界面初始化
    /// </summary>
    private void SetExecuteHistoryPage(Hashtable hash_param)
    {
        // Cancelled first, so reopening the page never leaves two repeating updates running.
        CancelInvoke("UpdateExecuteHistoryPage");
        m_altar_tab_group.SetTab("execute_history_page");
        SetExecuteHistoryBtnGroup(hash_param);
        // The repeating call only stops itself once the page is hidden; while the page is shown it
        // draws nothing.
        InvokeRepeating("UpdateExecuteHistoryPage", 1.0f, 1.0f);
    }

    /// <summary>
    /// 更新执行记录界面
    /// </summary>
    private void UpdateExecuteHistoryPage()
    {
        if (!m_ui_container["execute_history_page"].active)
        {
            CancelInvoke("UpdateExecuteHistoryPage");
            return;
        }
    }

    /// <summary>
    /// 点击返回按钮,返回到贡品祭坛页
    /// </summary>
    public void view_execute_back_btn(Hashtable hash_param)
    {
    }

    /// <summary>
    /// 记录界面按钮组设置
    /// </summary>
    private void SetExecuteHistoryBtnGroup(Hashtable hash_param)
    {
        // btn_status must be present for this unboxing cast, and AltarCtl ensures it when opening
        // this page; an unknown value leaves the tabs untouched.
        int tab_group = (int)hash_param["btn_status"];

        switch(tab_group)
        {
            case (int)ExecuteHistoryBtnStatus.ExecuteStatusBtn:
                {
                    SetExecuteTabBtn(hash_param);
                    break;
                }
            case (int)ExecuteHistoryBtnStatus.BeExecuteStatusBtn:
                {
                    SetBeExecuteTabBtn(hash_param);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// 点击执行者按钮
    /// </summary>
    public void view_execute_tab_btn(Hashtable hash_param)
    {
        SetExecuteTabBtn(hash_param);
    }

    /// <summary>
    /// 设置执行者选项卡
    /// </summary>
    private void SetExecuteTabBtn(Hashtable hash_param)
    {
        // Marks the executor button as selected before drawing its tab content.
        m_execute_history_btn_group.ClickOnObject("execute_tab_btn");
        SetExecuteTabStatus(hash_param);
    }

    /// <summary>
    /// 点击被执行者按钮
    /// </summary>
    public void view_be_execute_tab_btn(Hashtable hash_param)
    {
        SetBeExecuteTabBtn(hash_param);
    }

     /// <summary>
    /// 设置被执行者选项卡
    /// </summary>
    private void SetBeExecuteTabBtn(Hashtable hash_param)
    {
        m_execute_history_btn_group.ClickOnObject("be_execute_tab_btn");
        SetBeExecuteTabStatus(hash_param);
    }

    /// <summary>
    /// 设置执行者列表
    /// </summary>
    private void SetExecuteTabStatus(Hashtable hash_param)
    {
        m_execute_history_tab_group.SetTab("execute_tab_status");
        // Overwrites the shared list the row callback reads. A missing key leaves it null, and the
        // Count check below then throws.
        m_execute_history_list = (List<AltarExecuteHistory>)hash_param["execute_history_list"];

        if (m_execute_history_list.Count <= 0)
        {
            SetHaveNotExecuteTabStatus(hash_param);
        }
        else
        {
            SetHaveExecuteTabStatus(hash_param);
        }
    }

    /// <summary>
    /// 设置已有记录状态
    /// </summary>
    private void SetHaveExecuteTabStatus(Hashtable hash_param)
    {
        m_have_execute_tab_group.SetTab("have_execute_tab_status");
        // Hands the record count to the scroll list, whose rows are filled by index through
        // SetExecuteListItem.
        m_execute_list.SetLayerMaxIdx(m_execute_history_list.Count);
    }

    /// <summary>
    /// 设置ExecuteList子对象的信息
    /// </summary>
    private void SetExecuteListItem(Transform trans, int index)
    {
        // index must be below the current list's count; rows of both lists read this shared field.
        AltarExecuteHistory execute_history = m_execute_history_list[index];

        m_ui_container[trans]["icon"].icon = execute_history.m_dragon_small_icon_name;
        m_ui_container[trans]["hero_name_level_desc"].text = DocmData.GetEscLabel(21030, 
            execute_history.m_dragon_name + "&" + execute_history.m_dragon_level);

        string player = string.Empty;
        // The alliance part is requested only when the nickname is non-empty.
        player = DataUtil.GetFullUserName(execute_history.m_player_name, 
            execute_history.m_kid, execute_history.m_alliance_nickname, 
            !string.IsNullOrEmpty(execute_history.m_alliance_nickname));

        m_ui_container[trans]["player_name_root"]["desc"].text = player;

        // Despite its name, this is the time elapsed since the execution: for example, now 1000
        // and executed at 400 give 600.
        long remain_time = (int)(TimerManager.GameTime() - execute_history.m_execute_time);
        m_ui_container[trans]["execute_time_root"]["desc"].text = Util.TimeToFormat((int)remain_time);

        // Same index-based depth scheme as the buff rows: row 0 gets -10000.
        m_ui_container[trans]["split_sp"].transform.GetComponent<UISprite>().depth = index - 10000;
    }

    /// <summary>
    /// 设置没有记录状态
    /// </summary>
    private void SetHaveNotExecuteTabStatus(Hashtable hash_param)
    {
        m_have_execute_tab_group.SetTab("have_not_execute_tab_status");
    }

    /// <summary>
    /// 设置被执行列表
    /// </summary>
    private void SetBeExecuteTabStatus(Hashtable hash_param)
    {
        m_execute_history_tab_group.SetTab("be_execute_tab_status");
        // Reads the executed list that AltarCtl stores under its own key, then reuses the shared
        // field so the rows show it.
        m_execute_history_list = (List<AltarExecuteHistory>)hash_param["be_execute_history_list"];

        if (m_execute_history_list.Count <= 0)
        {
            SetHaveNotBeExecuteTabStatus(hash_param);
        }
        else
        {
            SetHaveBeExecuteTabStatus(hash_param);
        }
    }

    /// <summary>
    /// 设置有被执行记录
    /// </summary>
    private void SetHaveBeExecuteTabStatus(Hashtable hash_param)
    {
        m_have_be_execute_tab_group.SetTab("have_be_execute_tab_status");
        // Rows of the executed list also come from SetExecuteListItem, reading the list assigned
        // just above.
        m_be_execute_list.SetLayerMaxIdx(m_execute_history_list.Count);
    }

    /// <summary>
    /// 设置没有被执行记录
    /// </summary>
    private void SetHaveNotBeExecuteTabStatus(Hashtable hash_param)
    {
        m_have_be_execute_tab_group.SetTab("have_not_be_execute_tab_status");
    }
}
