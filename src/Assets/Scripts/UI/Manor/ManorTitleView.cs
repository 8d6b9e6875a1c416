/*
 * Renders the manor title window from the hashtable the controller builds. view_open switches on
 * page_state: 0 shows the award page with its scrolling honor list, and 1 or 2 show the title
 * page. Both lists are DynamicScrollObjList instances that call SetHonorListItem or
 * DynamicSetTitleValue for each row, reading from m_title_list, so that field must be set before a
 * list is sized. Each row transform is renamed to carry its title id, which the controller parses
 * when a row is clicked. On the title page, a repeating invoke updates the countdown bars every
 * second and asks the controller to refresh when a term ends.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class ManorTitleView : WindowBaseView
{
    /// <summary>
    /// Plays the open and close animation. view_close hides the window directly when this is null.
    /// </summary>
    private UIPlayTween m_play_tween;

    
    //Honor tab
    private TabGroup m_honor_tab_group = new TabGroup();
    
    //忠诚&&叛徒
    private ButtonGroup loyola_traitor_btn_group = new ButtonGroup();

    /// <summary>
    /// Copied from the hash on open. DynamicSetTitleValue uses it to pick the header tips text for
    /// row 0.
    /// </summary>
    private int page_state;
    /// <summary>
    /// Shared by both lists' row callbacks. On the title page, row i shows entry i - 1, because row
    /// 0 is the header.
    /// </summary>
    private List<Title> m_title_list;

    private DynamicScrollObjList m_manor_title_list = new DynamicScrollObjList();
    private DynamicScrollObjList m_honor_list_panel_inst = new DynamicScrollObjList();
    

    public ManorTitleView()
        : base()
    {
    }

    /// <summary>
    /// Passed to m_ui_container.Prepare before the tab group looks these two pages up by name.
    /// </summary>
    private static string[] needAddWidgetObj =
    {
        "award_page", 
        "title_page"
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets the window's own object, so Play(true) and Play(false) animate the
        // whole window.
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_honor_tab_group.AddTab(m_ui_container["award_page"].transform);
        m_honor_tab_group.AddTab(m_ui_container["title_page"].transform);

        // These two buttons are later selected by name through ClickOnObject, from
        // SetHonorInfoRoot and the tab view methods.
        loyola_traitor_btn_group.InitGroup();
        loyola_traitor_btn_group.AddButtonInGroup(m_ui_container["loyola_tab_btn"].transform);
        loyola_traitor_btn_group.AddButtonInGroup(m_ui_container["traitor_tab_btn"].transform);

        // Each list gets a panel, a root and a row callback that receives the row transform and
        // its index.
        m_manor_title_list.Init(m_ui_container["title_page"]["honor_brief_list_panel"].transform, m_ui_container["title_page"]["honor_brief_list_root"].transform, DynamicSetTitleValue);
        
        m_honor_list_panel_inst.Init(m_ui_container["honor_list_panel"].transform, m_ui_container["honor_list_root"].transform, SetHonorListItem);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);


        // Any other page_state renders nothing here; the controller closes the window in that
        // case.
        page_state = (int)hash_param["page_state"];

        switch (page_state)
        {
            case 0:
                SetHonorPage(hash_param);
                break;
            case 1:
            case 2:
                SetManorTitlePage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicks are turned off on the window. If SetClickable returns a collider, that collider
        // is enabled again.
        BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[this.m_trans].active = false;
        }
        yield break;
    }

    #region HonorPage

    private void SetHonorPage(Hashtable hash_param)
    {
        m_honor_tab_group.SetTab("award_page");

        // Only title_type 0 sets a heading, and the controller always passes 0.
        int title_type = (int)hash_param["title_type"];
        if (title_type == 0)
        {
            m_ui_container["award_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(60007);
        }

        SetHonorInfoRoot(hash_param);
    }

    private void UpdateHonorPage()
    {
        // Cancels its own repeating invoke once the award page is hidden.
        if (!m_ui_container["award_page"].active)
        {
            CancelInvoke("UpdateHonorPage");
            return;
        }
    }
    
    public void view_close_btn(Hashtable hash_param)
    {
    }

    #endregion


    #region Honor list

    private void SetHonorInfoRoot(Hashtable hash_param)
    {
        m_title_list = (List<Title>)hash_param["title_list"];
        
        // This expects a non-empty list. The first title's first buff bonus picks which tab shows
        // as selected, with a positive value selecting the loyalty tab.
        if(m_title_list[0].m_buff_list[0].m_bonus > 0) {
            loyola_traitor_btn_group.ClickOnObject("loyola_tab_btn");
        }
        else {
            loyola_traitor_btn_group.ClickOnObject("traitor_tab_btn");
        }

        // When the controller gives a title_index, re_pos stays true and the list scrolls to that
        // row; otherwise re_pos comes from the hash. For example, title_index 3 gives
        // SetLayerMaxIdx(count, true) followed by LookAtItemByIdx(3). Index 0 needs no scroll.
        bool re_pos = true;
        int title_index = 0;
        if(hash_param.ContainsKey("title_index")) {
            title_index = (int)hash_param["title_index"];
        }
        else {
            re_pos = (bool)hash_param["re_pos"];
        }

        m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count, re_pos);
        if(title_index != 0) {
            m_honor_list_panel_inst.LookAtItemByIdx(title_index);
        }
    }

    private void SetHonorListItem(Transform trans, int index)
    {
        Title title = m_title_list[index];
        // The name starts with the encoded id, so the controller's dismiss and entitle handlers
        // can recover it through Util.GetParamList.
        trans.name = Util.AddParam(title.m_id) + "honor_list_item";
        
        // Occupied titles show the dismiss state with the holder's name; free titles show the
        // entitle state.
        if(title.m_occupy_player_id > 0) {
            SetDismissBtnTabStatus(trans, index);
            SetHonorPlayerNameTabStatus(trans, index);
        }
        else {
            SetEntitleBtnTabStatus(trans, index);
            SetHonorNameTabStatus(trans, index);
        }
    }

    private void SetDismissBtnTabStatus(Transform trans, int index) {
        m_ui_container[trans]["dismiss_status"].active = true;
        m_ui_container[trans]["entitle_status"].active = false;
    }

    private void SetHonorNameTabStatus(Transform trans, int index)
    {
        Title title = m_title_list[index];
        m_ui_container[trans]["entitle_status"]["honor_icon"].icon = title.m_icon_name;
        m_ui_container[trans]["entitle_status"]["honor_name_desc"].text = title.m_name;
        m_ui_container[trans]["entitle_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
        
        // The shadow depth is derived from the row index.
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["entitle_status"]["splite_sp"].transform, index);
        
    }

    private void SetHonorPlayerNameTabStatus(Transform trans, int index)
    {
        Title title = m_title_list[index];
        m_ui_container[trans]["dismiss_status"]["honor_icon"].icon = title.m_icon_name;
        m_ui_container[trans]["dismiss_status"]["honor_name_desc"].text = title.m_name;
        m_ui_container[trans]["dismiss_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
        // The alliance nickname is included only when it is non-empty.
        m_ui_container[trans]["dismiss_status"]["player_name_desc"].text = DataUtil.GetFullUserName(title.m_occupy_player_name, title.m_kid,title.m_occupy_al_nick, !String.IsNullOrEmpty(title.m_occupy_al_nick));
        
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["dismiss_status"]["splite_sp"].transform, index);

    }    

    private void SetEntitleBtnTabStatus(Transform trans, int index) {
        m_ui_container[trans]["dismiss_status"].active = false;
        m_ui_container[trans]["entitle_status"].active = true;
    }
    
    /// <summary>
    /// Sets the same toggles as SetEntitleBtnTabStatus.
    /// </summary>
    private void SetCanNotEntitleTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["dismiss_status"].active = false;
        m_ui_container[trans]["entitle_status"].active = true;
    }

    private void view_loyola_tab_btn(Hashtable hash_param)
    {
        m_title_list = (List<Title>)hash_param["title_list"];
        loyola_traitor_btn_group.ClickOnObject("loyola_tab_btn");
        // Resizes the list to the new count without passing re_pos.
        m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count);
    }

    private void view_traitor_tab_btn(Hashtable hash_param)
    {
        m_title_list = (List<Title>)hash_param["title_list"];
        loyola_traitor_btn_group.ClickOnObject("traitor_tab_btn");
        m_honor_list_panel_inst.SetLayerMaxIdx(m_title_list.Count);
    }


    public void view_dismiss_btn(Hashtable hash_param)
    {
    }

    public void view_entitle_btn(Hashtable hash_param)
    {
    }

    #endregion


    #region Honor Page
    
    //刷新戒任命按钮
    public void view_refresh_title_page(Hashtable hash_param) {
        // The old countdown is stopped first so that refreshes never stack two repeating invokes.
        CancelInvoke("UpdateTitleDismissTime");
        
        m_title_list = (List<Title>)hash_param["title_list"];
        
        // Row 0 is the tips header, followed by one brief item per title; for example, 5 titles
        // make 6 rows. This passes false where SetManorTitlePage passes true.
        List<string> layer_info_cfg = new List<string>();
        layer_info_cfg.Add("honor_pop_info_root");
        
        for(int i = 0, cnt = m_title_list.Count; i < cnt; i++) {
            layer_info_cfg.Add("honor_brief_list_item");
        }
        m_manor_title_list.SetItemListByMaxIdx(layer_info_cfg, false);
        
        // The countdown restarts after one second and then repeats every second.
        this.InvokeRepeating("UpdateTitleDismissTime", 1f, 1f);
    }
    
    private void SetManorTitlePage(Hashtable hash_param)
    {
        CancelInvoke("UpdateTitleDismissTime");
        
        m_honor_tab_group.SetTab("title_page");

        m_title_list = (List<Title>)hash_param["title_list"];

        // Page 1 gets its own background icon and heading, and any other page gets the page 2
        // look.
        if (page_state == 1)
        {
            m_ui_container["title_page"]["manor_bonus_bg"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 40);
            m_ui_container["title_page"]["window_title_desc"].text = DocmData.GetLabel(60131);
        }
        else
        {
            m_ui_container["title_page"]["manor_bonus_bg"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 39);
            m_ui_container["title_page"]["window_title_desc"].text = DocmData.GetLabel(60132);
        }
        
        //修改成动态加载
        List<string> layer_info_cfg = new List<string>();
        layer_info_cfg.Add("honor_pop_info_root");
        
        for(int i = 0, cnt = m_title_list.Count; i < cnt; i++) {
            layer_info_cfg.Add("honor_brief_list_item");
        }
        
        m_manor_title_list.SetItemListByMaxIdx(layer_info_cfg, true);
        
        this.InvokeRepeating("UpdateTitleDismissTime", 1f, 1f);
    }
    
        
    private void DynamicSetTitleValue(Transform trans, int index) {
        // Row 0 is the header. Its tips text depends on page_state, and its background is resized
        // to fit that text.
        if(index == 0) {
            if(page_state == 1) {
                m_ui_container[trans]["honor_tips_desc"].text = DocmData.GetLabel(60153);
            }
            else {
                m_ui_container[trans]["honor_tips_desc"].text = DocmData.GetLabel(60154);
            }
            UiUtil.SetBackgroundHeight(m_ui_container[trans]["honor_tips_desc"].transform, m_ui_container[trans]["honor_tip_bg"].transform, 24, 4);
            return;
        }
        
        // Rows from 1 onward map to m_title_list[index - 1]; for example, row 1 shows the first
        // title.
        Title title = m_title_list[index - 1];
        // Uses the same naming scheme as the honor list, read back by the controller's brief item
        // click and by UpdateTitleDismissTime.
        trans.name = Util.AddParam(title.m_id) + "honor_brief_list_item";
        
        m_ui_container[trans]["honor_name_desc"].text = title.m_name;
        m_ui_container[trans]["honor_icon"].icon = title.m_icon_name;
        
        if(title.m_occupy_player_id > 0) {
            SetTitlePlayerNameTabStatus(trans, index);
        }
        else {
            SetTitleNameTabStatus(trans, index);
        }
    }
       
    private void UpdateTitleDismissTime() {
        // Cancels further invokes when the title page is hidden, but the current pass still runs.
        if(!m_ui_container["title_page"].active) {
            CancelInvoke("UpdateTitleDismissTime");
        }
        
        List<Transform> trans_list = m_manor_title_list.GetTransfromList();
        
        foreach(Transform t in trans_list) {
            List<string> param_list = Util.GetParamList(t.name);
            
            // Rows whose name yields fewer than two params are skipped.
            if(param_list.Count < 2) {
                continue;
            }

            int title_id = int.Parse(param_list[0]);
            
            // Finds this row's title in the current list by its id.
            Title title = default(Title);
            
            for(int i = 0; i < m_title_list.Count; i++) {
                if(title_id == m_title_list[i].m_id) {
                    title = m_title_list[i];
                    break;
                }
            }
            
            if(title.m_occupy_player_id > 0) {
                // A duration of -1 or an award time of 0 means no countdown is shown for that
                // title.
                if(title.m_duration_time == -1 || title.m_awarded_time == 0) {
                    continue;
                }
                
                // The term ends at award time plus duration. For example, an award time of 1000, a
                // duration of 600 and a game time of 1300 give an end of 1600 with 300 left, so
                // the bar is 1 - 300/600 = 0.5.
                long end_time = title.m_duration_time + title.m_awarded_time;
                
                if(end_time > TimerManager.GameTime()) {
                    m_ui_container[t]["title_progress_bar"].active = true;
                    m_ui_container[t]["title_progress_bar"].sliderValue = 1 - (float)(end_time - TimerManager.GameTime()) / (float)title.m_duration_time;
                    
                    //卸任的事件
                    m_ui_container[t]["title_progress_bar"]["desc"].text = DocmData.GetEscLabel(60230, Util.SecToDHMS(end_time - TimerManager.GameTime()));
                }
                else {
                    //倒计时到0时，刷新整个title界面
                    MsgManager.Broadcast(MsgHelper.Action("ManorTitle", "action_refresh_title_page"), new Hashtable());
                    // Each expired row sends its own refresh, so several refreshes can go out in
                    // one tick.
                    continue;
                }
            }
        }
        
    }
    
    private void SetTitleNameTabStatus(Transform trans, int index) {
        m_ui_container[trans]["not_assign_status"].active = true;
        m_ui_container[trans]["have_assign_status"].active = false;
        
        Title title = m_title_list[index - 1];
        
        m_ui_container[trans]["not_assign_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["not_assign_status"]["splite_sp"].transform, index);
    }
    
    private void SetTitlePlayerNameTabStatus(Transform trans, int index)
    {
        m_ui_container[trans]["not_assign_status"].active = false;
        m_ui_container[trans]["have_assign_status"].active = true;
        
        Title title = m_title_list[index - 1];
        m_ui_container[trans]["have_assign_status"]["player_name_desc"].text = DataUtil.GetFullUserName(title.m_occupy_player_name, title.m_kid, title.m_occupy_al_nick, title.m_occupy_al_nick != string.Empty);
        m_ui_container[trans]["have_assign_status"]["honor_brief_desc"].text = ManorModel.GetTitleBuffListString(title);
        
        //显示倒计时进度条
        if(title.m_duration_time == -1 || title.m_awarded_time == 0) {
            // There is no countdown for this title, so the bar is hidden.
            m_ui_container[trans]["title_progress_bar"].active = false;
        }
        else {
            // Uses the same end-time formula as UpdateTitleDismissTime.
            long end_time = title.m_duration_time + title.m_awarded_time;
            if(end_time > TimerManager.GameTime()) {
                m_ui_container[trans]["title_progress_bar"].active = true;
                m_ui_container[trans]["title_progress_bar"].sliderValue = 1 - (float)(end_time - TimerManager.GameTime()) / (float)title.m_duration_time;
                
                //卸任的事件
                m_ui_container[trans]["title_progress_bar"]["desc"].text = DocmData.GetEscLabel(60230, Util.SecToDHMS(end_time - TimerManager.GameTime()));
            }
            else {
                // A term that has already ended is drawn as unassigned, which switches the row to
                // not_assign_status.
                SetTitleNameTabStatus(trans, index);
            }
        }
        
        // The shadow depth uses the row index, which counts the header row.
        UiUtil.SetShadowItemDepth(m_ui_container[trans]["have_assign_status"]["splite_sp"].transform, index);
    }
    

    #endregion
}
