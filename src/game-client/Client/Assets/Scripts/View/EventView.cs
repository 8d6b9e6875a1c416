/*
 * Drives an events window with three pages: a scrolling event list, a detail page and an alliance
 * member page. Opening it broadcasts "action_load_event_page_data"; view_load_event_page_data
 * later routes the reply to the builder for the requested page, and tab-button handlers pick which
 * detail section to fill. Each builder stores the received data in fields (event list, theme
 * details, m_event_detail, history list) that per-row callbacks and one-second timers read later.
 * The timers are started with InvokeRepeating and stopped with CancelInvoke by method name. They
 * recount remaining times and broadcast a refresh once a countdown passes zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventView : WindowBaseView
{
    /// <summary>
    /// Tween on the window root; view_open plays it forward and view_close plays it in reverse. The
    /// tween target is set to the window's own GameObject in view_init.
    /// </summary>
    UIPlayTween m_play_tween = null;
    ButtonGroup m_solo_event_btn_group = new ButtonGroup();
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init before any lookup by name.
    /// </summary>
    static readonly string[] needAddWidgetObj =
    {
        "event_list_page",
        "event_detail_page",
        "alliance_member_page",
        "solo_event_tab_group",
        "event_tab_group",
        "event_tab_status",
        "history_tab_status",

        "progress_bar",
        "event_desc_root"
    };
    /// <summary>
    /// Event type of the current detail or history view; 0, 1 and 2 each choose different labels
    /// and sections below. Set by SetEventDetailPage, SetEventTabStatus and SetHistoryTabStatus.
    /// </summary>
    int m_event_type;

    DragonTrialBaseInfo m_dragon_trial_base_info = null;
    TabGroup m_event_tab_group = new TabGroup();
    TabGroup m_event_status_group = new TabGroup();
    TabGroup m_history_status_group = new TabGroup();

    DynamicScrollObjList m_event_list_panel_inst = new DynamicScrollObjList();
    List<EventBrief> m_event_list = new List<EventBrief>();
    /// <summary>
    /// Row transforms of the event list in template order, so slot 0 is the description row and
    /// event i sits at slot i + 1.
    /// </summary>
    List<Transform> m_event_list_panel_trans_list = new List<Transform>();
    Vector3 m_head_default_pos;
    Vector3 m_scroll_view_default_pos;
    Vector3 m_scroll_view_bottom_right_default_pos;

    EventDetail m_event_detail = new EventDetail();
    TabGroup m_solo_event_tab_group = new TabGroup();
    CameraView m_event_scroll_view = new CameraView();
    /// <summary>
    /// World positions captured once in view_init; SetEventTabStatus moves the scroll view's
    /// top_left anchor to one of them, depending on whether a running or upcoming event exists.
    /// </summary>
    Vector3 m_no_event_top_left;
    Vector3 m_have_event_top_left;

    DynamicScrollObjList m_history_list_panel_inst = new DynamicScrollObjList();
    ThemeEventDetail m_theme_detail = new ThemeEventDetail();
    /// <summary>
    /// Last detail tab chosen by a view_solo_*_tab_btn handler, reused by
    /// view_refresh_event_detail; -1 until one of them runs, and then SetEventScrollView matches no
    /// tab.
    /// </summary>
    int m_cur_tab = -1;
    ThemeEventDetail m_alliance_theme_detail = new ThemeEventDetail();
    ThemeEventDetail m_kvk_theme_detail = new ThemeEventDetail();

    List<HistoryDetail> m_history_detail_list = new List<HistoryDetail>();

    AdvDetail m_adv_detail;

    InstantianObjList m_member_list_panel_inst = new InstantianObjList();

    /// <summary>
    /// True after view_close has started the reverse tween, so view_refresh_event_list knows it
    /// must play the window forward again.
    /// </summary>
    bool m_is_play_reverse = false;

    /// <summary>
    /// Builds every tab and button group and list binding once. Tab groups are later switched by
    /// name ("event_list_page", "event_tab_status" ...), so the names added here must match the
    /// ones used by SetTab.
    /// </summary>
    public override void view_init(Hashtable hash_param)
    {
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        //Event Tab Group
        m_event_tab_group.AddTab(m_ui_container["event_list_page"].transform);
        // Tab order in m_event_tab_group is list, detail, member.
        m_event_tab_group.AddTab(m_ui_container["event_detail_page"].transform);
        m_event_tab_group.AddTab(m_ui_container["alliance_member_page"].transform);

        //Event List Panel
        m_event_list_panel_inst.Init(m_ui_container["event_list_panel"].transform, m_ui_container["event_list_root"].transform, SetEventListItem);
        //Event Detail Tab Group
        m_solo_event_btn_group.AddButtonInGroup(m_ui_container["solo_event_tab_group"]["solo_detail_tab_btn"].transform);
        m_solo_event_btn_group.AddButtonInGroup(m_ui_container["solo_event_tab_group"]["solo_goal_tab_btn"].transform);
        m_solo_event_btn_group.AddButtonInGroup(m_ui_container["solo_event_tab_group"]["solo_rank_tab_btn"].transform);

        //Event Page Tab Group
        m_solo_event_tab_group.AddTab(m_ui_container["event_tab_group"]["event_tab_status"].transform);
        m_solo_event_tab_group.AddTab(m_ui_container["event_tab_group"]["history_tab_status"].transform);

        //Event Status Tab Group
        m_event_status_group.AddTab(m_ui_container["event_tab_status"]["have_event_status"].transform);
        m_event_status_group.AddTab(m_ui_container["event_tab_status"]["no_event_status"].transform);
        m_history_status_group.AddTab(m_ui_container["history_tab_status"]["have_history_status"].transform);
        m_history_status_group.AddTab(m_ui_container["history_tab_status"]["have_no_history_status"].transform);

        //Scroll view
        m_event_scroll_view.Init(m_ui_container["event_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        //History list panel
        m_history_list_panel_inst.Init(m_ui_container["history_list_panel"].transform, m_ui_container["history_list_panel"]["history_list_root"].transform, SetHistoryItemValue);

        // Created without an item callback; SetDynamic right after binds SetMemberListItem, which
        // SetAllianceMemberPage's SetLayerMaxIdx then drives per member index.
        m_member_list_panel_inst.Init(m_ui_container["alliance_member_page"]["member_list_panel"].transform, m_ui_container["alliance_member_page"]["member_list_root"].transform, null, 0, 0);
        m_member_list_panel_inst.SetDynamic(SetMemberListItem);

        // Read before any layout change, so these stay the design-time anchor positions for the
        // two header states.
        m_no_event_top_left = m_ui_container["event_detail_page"]["header"]["event_status_root"]["no_event_top_status"]["top_left_no_event"].transform.position;
        m_have_event_top_left = m_ui_container["event_detail_page"]["header"]["event_status_root"]["have_event_top_status"]["top_left_have_event"].transform.position;
    }

    /// <summary>
    /// Only the list page reacts: it asks for a list refresh with net_request false, unlike the
    /// theme countdowns, which send true.
    /// </summary>
    void view_handle_event_update(Hashtable map)
    {
        if (m_ui_container["event_list_page"].active)
        {
            //btn refresh
            Hashtable btn_table = new Hashtable();
            btn_table.Add("net_request", false);
            MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"), btn_table);
        }

        if (m_ui_container["event_detail_page"]["event_tab_status"].active)
        {

        }

        if (m_ui_container["event_detail_page"]["history_tab_status"].active)
        {

        }
    }

    /// <summary>
    /// The base open runs as its own coroutine; this one returns at once after showing the window
    /// and asking for data.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param)
    {
         StartCoroutine(base.view_open(hash_param));

        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;

        m_play_tween.Play(true);
        m_is_play_reverse = false;

        // Clearing the tab first hides all pages; then only the requested page is shown, with its
        // data panel hidden until data arrives.
        m_event_tab_group.SetTab((Transform)null);
        // hash_param must hold "page_state" as a boxed int; a missing key unboxes null and throws.
        EVENT_PAGE page_state = (EVENT_PAGE)(int)hash_param["page_state"];
        switch (page_state)
        {
            case EVENT_PAGE.EVENT_LIST_PAGE:
                m_event_tab_group.SetTab("event_list_page");
                m_ui_container["event_list_page"]["event_list_panel"].active = false;
                break;
            // The detail case leaves every page tab cleared; SetEventDetailPage later selects
            // "event_detail_page" and re-activates event_tab_group.
            case EVENT_PAGE.EVENT_DETAIL_PAGE:
                m_solo_event_tab_group.SetTab((Transform)null);
                m_ui_container["event_detail_page"]["event_tab_group"].active = false;
                break;
            case EVENT_PAGE.ALLI_MEMBER_PAGE:
                m_event_tab_group.SetTab("alliance_member_page");
                m_ui_container["alliance_member_page"]["member_list_panel"].active = false;
                break;

        }

        // The reply handler needs these keys: re_pos is unboxed as bool by SetEventListPage, and
        // event_type as int by SetEventDetailPage. Any absent key is forwarded as null.
        Hashtable map = new Hashtable();
        map.Add("page_state", page_state);
        map.Add("re_pos", hash_param["re_pos"]);
        map.Add("refresh_adv", hash_param["refresh_adv"]);
        map.Add("tab_state", hash_param["tab_state"]);
        map.Add("event_type", hash_param["event_type"]);

        MsgManager.Broadcast(MsgHelper.Action("Event", "action_load_event_page_data"), map);

        yield break;
    }

    /// <summary>
    /// A missing "refresh_adv" key counts as true. With false, the stored m_adv_detail is reused,
    /// and no "action_set_adv_info" broadcast is sent; m_adv_detail must then already be set, or
    /// the m_id check dereferences null.
    /// </summary>
    void DealWithAD(Hashtable map)
    {
        bool refresh_ad_res = true;
        if (map.ContainsKey("refresh_adv"))
        {
            refresh_ad_res = (bool)map["refresh_adv"];
        }

        if(refresh_ad_res)
        {
            m_adv_detail = (AdvDetail)map["adv_detail"];
        }

        if (m_adv_detail.m_id != AdvModel.INVALID_ID)
        {
            SetHasAdvStatus();
        }
        else
        {
            SetNoAdvStatus();
        }

        if(refresh_ad_res)
        {
            Hashtable adv_map = new Hashtable();
            adv_map.Add("adv_detail", m_adv_detail);
            adv_map.Add("cur_plugin", "Event");
            MsgManager.Broadcast(MsgHelper.Action("Event", "action_set_adv_info"), adv_map);
        }
    }

    /// <summary>
    /// Keeps at most one ad child under adv_info_content_root. If the first parameter in the
    /// current child's name equals the ad type as text, nothing is rebuilt. Otherwise the old child
    /// is destroyed, a new ad object is created, and the list is pushed down by the ad's height.
    /// </summary>
    void SetHasAdvStatus()
    {
        m_ui_container["adv_info_content_root"].active = true;

        string cur_ad_name = String.Empty;
        if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
        {
            Transform child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
            List<string> name_param_list = Util.GetParamList(child.name);
            if (name_param_list.Count > 0)
                cur_ad_name = name_param_list[0];
        }

        if (cur_ad_name == m_adv_detail.m_type.ToString())
            return;

        if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
        {
            Transform child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
            child.gameObject.SetActive(false);
            // DestroyImmediate removes the child in this frame, so the bounds measured below cover
            // only the new ad object.
            GameObject.DestroyImmediate(child.gameObject);
        }

        GameObject go = AdvUtil.GetAdItemObject(m_adv_detail.m_type, m_trans.gameObject.layer, m_ui_container["adv_info_content_root"].transform);
        if (go == null)
        {
            Debug.Log("Can't find " + AdvUtil.adv_item_name + "_" + m_adv_detail.m_type + "prefab!");
            return;
        }

        m_ui_container["adv_info_content_root"].active = true;
        // Worked example: bounds height 120 puts the ad's centre at y = -60. The list description
        // moves 120 below m_head_default_pos and the panel's y becomes the default minus 120.
        // bottom_right goes 120 above its default, so the panel's lower edge stays where it was
        // while its top moves down.
        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["adv_info_content_root"].transform);
        float ad_height = bound.size.y;
        go.transform.localPosition = new Vector3(0, -ad_height * 0.5f, 0);
        m_ui_container["event_list_desc"].transform.localPosition = m_head_default_pos + new Vector3(0, -ad_height, 0);
        Vector3 tmp_scroll_pos = m_ui_container["event_list_panel"].transform.localPosition;
        tmp_scroll_pos.y = m_scroll_view_default_pos.y - ad_height;
        m_ui_container["event_list_panel"].transform.localPosition = tmp_scroll_pos;
        m_ui_container["event_list_panel"]["bottom_right"].transform.localPosition = m_scroll_view_bottom_right_default_pos + new Vector3(0, ad_height, 0);
    }

    /// <summary>
    /// Puts the description, list panel and bottom_right back at their default positions, then
    /// destroys any ad child, undoing SetHasAdvStatus.
    /// </summary>
    void SetNoAdvStatus()
    {
        float ad_height = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["adv_info_content_root"].transform).size.y;
        m_ui_container["event_list_desc"].transform.localPosition = m_head_default_pos;
        Vector3 tmp_scroll_pos = m_ui_container["event_list_panel"].transform.localPosition;
        tmp_scroll_pos.y = m_scroll_view_default_pos.y;
        m_ui_container["event_list_panel"].transform.localPosition = tmp_scroll_pos;
        m_ui_container["event_list_panel"]["bottom_right"].transform.localPosition = m_scroll_view_bottom_right_default_pos;

        if (m_ui_container["adv_info_content_root"].transform.childCount > 0)
        {
            Transform child = m_ui_container["adv_info_content_root"].transform.GetChild(0);
            child.gameObject.SetActive(false);
            GameObject.DestroyImmediate(child.gameObject);
        }
    }

    /// <summary>
    /// SetClickable(false) returns a collider, which is switched back on here. With a tween, the
    /// close plays as a reverse animation and m_is_play_reverse records it; without one, the window
    /// is hidden at once.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        //close esc
        BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
            m_is_play_reverse = true;
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    //page data
    public void view_load_event_page_data(Hashtable hash_param)
    {
        EVENT_PAGE page_state = (EVENT_PAGE)(int)hash_param["page_state"];
        switch (page_state)
        {
            case EVENT_PAGE.EVENT_LIST_PAGE:
                SetEventListPage(hash_param);
                break;
            case EVENT_PAGE.EVENT_DETAIL_PAGE:
                SetEventDetailPage(hash_param);
                break;
            case EVENT_PAGE.ALLI_MEMBER_PAGE:
                SetAllianceMemberPage(hash_param);
                break;
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch and restarts the one-second countdown timer. The earlier
    /// timer is cancelled first so that two repeats never run together.
    /// </summary>
    void SetEventListPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateEventListPage");
        m_event_tab_group.SetTab("event_list_page");

        m_ui_container["event_list_page"]["event_list_panel"].active = true;

        // The table must carry all five data keys plus a boxed bool "re_pos"; the theme details
        // may hold an invalid m_id, which hides their rows.
        m_event_list = (List<EventBrief>)hash_param["event_list"];
        m_dragon_trial_base_info = (DragonTrialBaseInfo)hash_param["dragon_trial_base_info"];
        m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
        m_alliance_theme_detail = (ThemeEventDetail)hash_param["alliance_theme_detail"];
        m_kvk_theme_detail = (ThemeEventDetail)hash_param["kvk_theme_detail"];
        bool re_pos = (bool)hash_param["re_pos"];

        // Template layout: one description row, one row per event, then three theme rows. With 2
        // events that gives 6 templates at indices 0–5: 1–2 are events, 3 is the kvk theme, 4 the
        // theme (999) and 5 the alliance theme (1000), as mapped in SetEventListItem.
        List<string> item_template_list = new List<string>();
        item_template_list.Add("event_list_desc_item");
        for (int i = 0, count = m_event_list.Count; i < count; ++i)
        {
            item_template_list.Add("event_list_item");
        }
        item_template_list.Add("event_list_item");
        item_template_list.Add("event_list_item");
        item_template_list.Add("event_list_item");

        m_event_list_panel_inst.SetItemListByMaxIdx(item_template_list, true, false);
        m_event_list_panel_trans_list = m_event_list_panel_inst.GetTransfromList();
        // InvokeRepeating calls UpdateEventListPage by name after 1 second and then every second,
        // until a CancelInvoke with the same name.
        InvokeRepeating("UpdateEventListPage", 1, 1);
    }

    /// <summary>
    /// Per-second tick: stops itself once the list page is hidden, otherwise refreshes each event's
    /// countdown and progress. When any countdown goes below zero, it stops and requests a refresh,
    /// and SetEventListPage restarts the timer on the new data.
    /// </summary>
    void UpdateEventListPage()
    {
        if (!m_ui_container["event_list_page"].active)
        {
            CancelInvoke("UpdateEventListPage");
            return;
        }
        for (int i = 0; i < m_event_list.Count; ++i)
        {
            EventBrief e = m_event_list[i];
            // Skips slot 0, the description row, so event i uses slot i + 1.
            Transform trans = m_ui_container[m_event_list_panel_trans_list[i + 1]].transform;
            long left_time = 0;
            switch (e.m_event_status)
            {
                case -1:
                    m_ui_container[trans]["status_root"]["empty_status"].SetTab();
                    break;
                case (int)EVENT_STATUS.EVENT_STARTED:
                    // Worked example: end 5000 with game time 4200 leaves 800 seconds for
                    // SecToDHMS. At game time 5001 the value is -1, and the list refresh fires.
                    left_time = e.m_end_time - TimerManager.GameTime();
                    if (left_time >= 0)
                    {
                        m_ui_container[trans]["end_status"]["progress_bar"]["desc"].text = Util.SecToDHMS((int)left_time);
                        m_ui_container[trans]["end_status"]["progress_bar"].sliderValue = GetEventProgress(e);
                    }
                    else
                    {
                        CancelInvoke("UpdateEventListPage");
                        MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"), new Hashtable());
                    }
                    break;
                case (int)EVENT_STATUS.EVENT_NOT_BEGAN:
                    left_time = e.m_begin_time - TimerManager.GameTime();
                    if (left_time >= 0)
                    {
                        m_ui_container[trans]["start_status"]["desc"].text = Util.SecToDHMS((int)left_time);
                    }
                    else
                    {
                        CancelInvoke("UpdateEventListPage");
                        MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"), new Hashtable());
                    }
                    break;
            }
        }

        // The theme rows are found by the id prefix SetEventListItem put in their names, so the
        // lookup depends on those rows having been renamed first.
        ThemeEventBrief tb = m_theme_detail.m_basic;
        if (tb.m_id != ThemeEventBrief.INVALID_ID)
        {
            UITransform ut = m_ui_container[Util.AddParam(999) + "event_list_item"];
            UpdateThemeEventListItem(tb, ut);
        }

        ThemeEventBrief ab = m_alliance_theme_detail.m_basic;
        if (ab.m_id != ThemeEventBrief.INVALID_ID)
        {
            UITransform ut = m_ui_container[Util.AddParam(1000) + "event_list_item"];
            UpdateThemeEventListItem(ab, ut);
        }

        ThemeEventBrief kvkb = m_kvk_theme_detail.m_basic;
        if (kvkb.m_id != ThemeEventBrief.INVALID_ID)
        {
            UITransform ut = m_ui_container[Util.AddParam(1001) + "event_list_item"];
            UpdateThemeEventListItem(kvkb, ut);
        }
    }

    /// <summary>
    /// Ticks one theme row. Preview counts down to m_begin_time and on-going to m_end_time; both
    /// ask for a network refresh (net_request true) once the time reaches zero. Ended rows turn
    /// grey after m_lable_end, which stands for the whole row.
    /// </summary>
    void UpdateThemeEventListItem(ThemeEventBrief basic, UITransform theme_event)
    {
        if (basic.m_theme_status == (int)THEME_EVENT_STATUS.PREVIEW)
        {
            long left_time = basic.m_begin_time - TimerManager.GameTime();
            if (left_time > 0)
            {
                theme_event["theme_event_status"]["preview_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
                // After the text changes length, the label and time text are re-spaced 10 apart
                // and the time background is resized to fit.
                UiUtil.SetWidgetLeftRight(theme_event["theme_event_status"]["preview_status"]["preview_lb"].transform, theme_event["theme_event_status"]["preview_status"]["time_desc"].transform, 10);
                UiUtil.SetBackgroundWidth(theme_event["theme_event_status"]["preview_status"]["time_desc"].transform, theme_event["theme_event_status"]["preview_status"]["time_bg"].transform, 24, 4);
            }
            else
            {
                CancelInvoke("UpdateEventListPage");
                Hashtable btn_table = new Hashtable();
                btn_table.Add("net_request", true);
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"), btn_table);
            }
        }
        else if (basic.m_theme_status == (int)THEME_EVENT_STATUS.ON_GOING)
        {
            long left_time = basic.m_end_time - TimerManager.GameTime();
            if (left_time > 0)
            {
                theme_event["theme_event_status"]["ongoing_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
                UiUtil.SetWidgetLeftRight(theme_event["theme_event_status"]["ongoing_status"]["ongoing_lb"].transform, theme_event["theme_event_status"]["ongoing_status"]["time_desc"].transform, 10);
                UiUtil.SetBackgroundWidth(theme_event["theme_event_status"]["ongoing_status"]["time_desc"].transform, theme_event["theme_event_status"]["ongoing_status"]["time_bg"].transform, 24, 4);
            }
            else
            {
                CancelInvoke("UpdateEventListPage");
                Hashtable btn_table = new Hashtable();
                btn_table.Add("net_request", true);
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_list"), btn_table);
            }
        }
        else if (basic.m_theme_status == (int)THEME_EVENT_STATUS.END)
        {
            long left_time = basic.m_lable_end - TimerManager.GameTime();
            if (left_time < 0)
            {
                SetPictureGray(theme_event.transform);
            }
        }
    }

    public void view_back_btn(Hashtable hash_param)
    {
    }

    public void view__d_event_list_item(Hashtable hash_param)
    {
        SetEventDetailPage(hash_param);
    }

    //normal event
    public void view_normal_event_status(Hashtable hash_param)
    {
        SetEventDetailPage(hash_param);
    }

    /// <summary>
    /// Row callback that maps the template index to content. Index 0 (or a description-named row)
    /// is skipped. Count+1 is kvk (1001), Count+2 the theme (999) and Count+3 the alliance theme
    /// (1000); every other index is event index - 1.
    /// </summary>
    void SetEventListItem(Transform trans, int index)
    {
        if (trans.name.Contains("event_list_desc_item"))
            return;

        if (index == m_event_list.Count + 1)// kvk
        {
            ThemeEventBrief theme_basic = m_kvk_theme_detail.m_basic;
            // A theme row with id -1 is hidden instead of filled, so an absent theme takes no
            // visible slot.
            if (theme_basic.m_id != -1)
            {
                // The numeric prefix is the key UpdateEventListPage uses to find this row again by
                // name.
                trans.name = Util.AddParam(1001) + trans.name;
                SetThemeEventListItem(theme_basic, trans, 1001);
            }
            else
            {
                m_ui_container[trans].active = false;
            }
        }
        else if (index == m_event_list.Count + 2)
        {
            ThemeEventBrief theme_basic = m_theme_detail.m_basic;
            if (theme_basic.m_id != -1)
            {
                trans.name = Util.AddParam(999) + trans.name;
                SetThemeEventListItem(theme_basic, trans, 999);
            }
            else
            {
                m_ui_container[trans].active = false;
            }
        }
        else if (index == m_event_list.Count + 3)
        {
            ThemeEventBrief theme_basic = m_alliance_theme_detail.m_basic;
            if (theme_basic.m_id != -1)
            {
                trans.name = Util.AddParam(1000) + trans.name;
                SetThemeEventListItem(theme_basic, trans, 1000);
            }
            else
            {
                m_ui_container[trans].active = false;
            }
        }
        else
        {
            index -= 1;
            m_ui_container[trans]["normal_event_status"].SetTab();
            EventBrief e = m_event_list[index];
            m_ui_container[trans]["normal_event_status"]["item_icon"].icon = e.m_icon_name;
            m_ui_container[trans]["normal_event_status"]["name_desc"].text = e.m_name;

            // Prefixes the row name with the event type, so the click handler can tell which event
            // a row belongs to.
            trans.name = trans.name = Util.AddParam(e.m_event_type) + trans.name;

            long left_time = 0;
            // Status -1 and any unknown status both show the empty status; started rows show time
            // to end and progress, not-yet-began rows show time to start.
            switch (e.m_event_status)
            {
                case -1:
                    m_ui_container[trans]["normal_event_status"]["status_root"]["empty_status"].SetTab();
                    break;
                case (int)EVENT_STATUS.EVENT_STARTED:
                    left_time = e.m_end_time - TimerManager.GameTime();
                    m_ui_container[trans]["normal_event_status"]["status_root"]["end_status"].SetTab();
                    m_ui_container[trans]["normal_event_status"]["end_status"]["progress_bar"]["desc"].text = Util.SecToDHMS((int)left_time);
                    m_ui_container[trans]["normal_event_status"]["end_status"]["progress_bar"].sliderValue = GetEventProgress(e);
                    break;
                case (int)EVENT_STATUS.EVENT_NOT_BEGAN:
                    left_time = e.m_begin_time - TimerManager.GameTime();
                    m_ui_container[trans]["normal_event_status"]["status_root"]["start_status"].SetTab();
                    m_ui_container[trans]["normal_event_status"]["start_status"]["desc"].text = Util.SecToDHMS((int)left_time);
                    break;
                default:
                    m_ui_container[trans]["normal_event_status"]["status_root"]["empty_status"].SetTab();
                    break;
            }
        }
    }

    /// <summary>
    /// Fills a theme row. First the colours are reset, then a kingdom badge shown only when
    /// m_is_kingdom is non-zero, and the corner mark and name background are chosen by event_type
    /// (999 has no corner mark). Then the status tab and countdown are set by m_theme_status.
    /// </summary>
    void SetThemeEventListItem(ThemeEventBrief basic, Transform trans, int event_type)
    {
        m_ui_container[trans].active = true;
        m_ui_container[trans]["theme_event_status"].SetTab();
        m_ui_container[trans]["theme_event_status"]["name_desc"].text = basic.m_title;
        m_ui_container[trans]["theme_event_status"]["theme_event_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, basic.m_ui_name);
        // Restores full colour first, so a row greyed for an earlier ended theme does not stay
        // grey when it now shows a live one.
        SetPictureNormalColor(trans);
        if (basic.m_is_kingdom == 0)
        {
            m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["kingdows_status"].active = false;
        }
        else
        {
            m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["kingdows_status"].active = true;
            m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["kingdows_status"]["lb"].text = DocmData.GetLabel("65057");
        }

        if (event_type == 999)
        {
            m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"].active = false;
            IconCtrl.LoadIcon(m_ui_container[trans]["theme_event_status"]["name_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 76), false);
        }
        else
        {
            m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"].active = true;
            if (event_type == 1000)
            {
                m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"]["cornermark_lb"].text = DocmData.GetLabel("65060");
                IconCtrl.LoadIcon(m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"]["cornermark_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 47), false);
                IconCtrl.LoadIcon(m_ui_container[trans]["theme_event_status"]["name_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 76), false);
            }
            else
            {
                m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"]["cornermark_lb"].text = DocmData.GetLabel("65119");
                IconCtrl.LoadIcon(m_ui_container[trans]["theme_event_status"]["cornermark_status_root"]["show_status"]["cornermark_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 74), false);
                IconCtrl.LoadIcon(m_ui_container[trans]["theme_event_status"]["name_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 75), false);
            }
        }

        long left_time = 0;
        if (basic.m_theme_status == (int)THEME_EVENT_STATUS.PREVIEW)
        {
            m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"].SetTab();
            left_time = basic.m_begin_time - TimerManager.GameTime();
            m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
            UiUtil.SetWidgetLeftRight(m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["preview_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["time_desc"].transform, 10);
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["preview_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["label_bg"].transform, 24, 4);
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["time_desc"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["preview_status"]["time_bg"].transform, 24, 4);
        }
        else if (basic.m_theme_status == (int)THEME_EVENT_STATUS.ON_GOING)
        {
            m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"].SetTab();
            left_time = basic.m_end_time - TimerManager.GameTime();
            m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
            UiUtil.SetWidgetLeftRight(m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["ongoing_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["time_desc"].transform, 10);
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["ongoing_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["label_bg"].transform, 24, 4);
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["time_desc"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["ongoing_status"]["time_bg"].transform, 24, 4);
        }
        else if (basic.m_theme_status == (int)THEME_EVENT_STATUS.END)
        {
            m_ui_container[trans]["theme_event_status"]["status_root"]["ended_status"].SetTab();
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["ended_status"]["ended_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["ended_status"]["label_bg"].transform, 24, 4);
            left_time = basic.m_lable_end - TimerManager.GameTime();
            // An ended theme stays in colour until m_lable_end passes; after that the row is
            // greyed.
            if (left_time < 0)
            {
                SetPictureGray(trans);
            }
        }

        // For the alliance theme (1000) without a joined alliance, the join prompt replaces
        // whichever status tab was chosen above.
        if (event_type == 1000 && !AllianceModel.HasJoin())
        {
            m_ui_container[trans]["theme_event_status"]["status_root"]["join_alliance_status"].SetTab();
            UiUtil.SetBackgroundWidth(m_ui_container[trans]["theme_event_status"]["status_root"]["join_alliance_status"]["join_alliance_lb"].transform, m_ui_container[trans]["theme_event_status"]["status_root"]["join_alliance_status"]["join_alliance_bg"].transform, 24, 4);
            return;
        }
    }

    /// <summary>
    /// Fraction of the event's span already elapsed. Example: begin 1000, end 4600, now 2200 gives
    /// left 2400 and total 3600, so (3600 - 2400) / 3600 ≈ 0.33. Before the start the value is
    /// negative and becomes 0; only the lower bound is clamped.
    /// </summary>
    float GetEventProgress(EventBrief event_brief)
    {
        long left_time = event_brief.m_end_time - TimerManager.GameTime();
        long total_time = event_brief.m_end_time - event_brief.m_begin_time;
        float progress = (float)(total_time - left_time) / (float)total_time;
        if (progress < 0)
            progress = 0;
        return progress;
    }

    /// <summary>
    /// Rebuilds the list, and if the window was closing, makes it clickable and plays the tween
    /// forward again.
    /// </summary>
    void view_refresh_event_list(Hashtable hash_param)
    {
        SetEventListPage(hash_param);
        if (m_is_play_reverse)
        {
            UiUtil.SetClickable(m_trans, true);
            m_play_tween.Play(true);
        }
    }

    //redirect to event detail page
    void SetEventDetailPage(Hashtable hash_param)
    {
        // Stops any running detail countdown before the detail page is rebuilt for a new event.
        CancelInvoke("UpdateEventDetailPage");
        m_solo_event_tab_group.SetTab((Transform)null);
        m_ui_container["event_detail_page"]["event_tab_group"].active = true;
        EVENT_TAB_STATUS event_tab = EVENT_TAB_STATUS.EVENT_DETAIL_TAB;
        // "event_type" is required as a boxed int; "tab_state" is optional and defaults to the
        // detail tab.
        m_event_type = (int)hash_param["event_type"];
        SetEventDetailPageTitle(m_event_type);
        if (hash_param.ContainsKey("tab_state"))
        {
            event_tab = (EVENT_TAB_STATUS)(int)hash_param["tab_state"];
        }
        switch (event_tab)
        {
            // The detail tab selects the page and highlights the detail button, then asks for
            // detail data; the history tab asks for history data, and SetHistoryTabStatus then
            // selects the page.
            case EVENT_TAB_STATUS.EVENT_DETAIL_TAB:
                m_event_tab_group.SetTab("event_detail_page");
                m_solo_event_btn_group.ClickOnObject("solo_detail_tab_btn");
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_solo_detail_tab_btn"), null);
                break;
            case EVENT_TAB_STATUS.EVENT_HISTORY_TAB:
                m_solo_event_btn_group.ClickOnObject("solo_detail_tab_btn");
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_solo_history_btn"), null);
                break;
            default:
                Debuger.LogError("Event tab error!");
                break;
        }
    }

    /// <summary>
    /// Per-second tick for the detail page's countdown. It stops once the event status tab is
    /// hidden. When the countdown passes zero it asks for fresh detail data with
    /// "action_refresh_event_detail".
    /// </summary>
    void UpdateEventDetailPage()
    {
        if (!m_ui_container["event_detail_page"]["event_tab_status"].active)
        {
            CancelInvoke("UpdateEventDetailPage");
            return;
        }
        EventBrief basic = m_event_detail.m_basic;
        long left_time = 0;
        if (basic.m_event_status == (int)EVENT_STATUS.EVENT_STARTED)
        {
            left_time = basic.m_end_time - TimerManager.GameTime();
            if (left_time >= 0)
            {
                m_ui_container["time_root"]["end_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
            }
            else
            {
                CancelInvoke("UpdateEventDetailPage");
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_detail"), null);
            }
        }
        else if (basic.m_event_status == (int)EVENT_STATUS.EVENT_NOT_BEGAN)
        {
            left_time = basic.m_begin_time - TimerManager.GameTime();
            if (left_time >= 0)
            {
                m_ui_container["time_root"]["start_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
            }
            else
            {
                CancelInvoke("UpdateEventDetailPage");
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_refresh_event_detail"), null);
            }
        }
    }

    /// <summary>
    /// Redraws the detail page with new data on the last tab chosen by the player (m_cur_tab).
    /// </summary>
    void view_refresh_event_detail(Hashtable hash_param)
    {
        m_event_tab_group.SetTab("event_detail_page");
        SetEventTabStatus(hash_param, m_cur_tab);
    }

    /// <summary>
    /// Each tab handler records its tab before drawing, so that later refreshes return to it.
    /// </summary>
    public void view_solo_detail_tab_btn(Hashtable hash_param)
    {
        m_cur_tab = (int)EVENT_TAB_STATUS.EVENT_DETAIL_TAB;
        SetEventTabStatus(hash_param, (int)EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
    }

    public void view_solo_goal_tab_btn(Hashtable hash_param)
    {
        m_cur_tab = (int)EVENT_TAB_STATUS.EVENT_GOAL_TAB;
        SetEventTabStatus(hash_param, (int)EVENT_TAB_STATUS.EVENT_GOAL_TAB);
    }

    public void view_solo_rank_tab_btn(Hashtable hash_param)
    {
        m_cur_tab = (int)EVENT_TAB_STATUS.EVENT_RANK_TAB;
        SetEventTabStatus(hash_param, (int)EVENT_TAB_STATUS.EVENT_RANK_TAB);
    }

    public void view_solo_history_btn(Hashtable hash_param)
    {
        SetHistoryTabStatus(hash_param);
    }

    void SetEventDetailPageTitle(int event_type)
    {
        m_ui_container["event_detail_page"]["window_title_desc"].text = EventModel.GetEventTypeTitle(event_type);
    }

    /// <summary>
    /// Loads m_event_detail from hash_param (the key is required) and chooses the header. A valid
    /// id with a started or not-yet-began status shows the goal progress header; every other case
    /// shows the no-event header. The title follows the event detail's own type, and may differ
    /// from m_event_type.
    /// </summary>
    void SetEventTabStatus(Hashtable hash_param, int tab)
    {
        CancelInvoke("UpdateEventDetailPage");
        m_solo_event_tab_group.SetTab("event_tab_status");
        m_event_detail = (EventDetail)hash_param["event_detail"];
        if (hash_param.ContainsKey("event_type"))
        {
            m_event_type = (int)hash_param["event_type"];
        }
        if (m_event_detail.m_basic.m_id != EventBrief.INVALID_ID && (m_event_detail.m_basic.m_event_status == (int)EVENT_STATUS.EVENT_STARTED || m_event_detail.m_basic.m_event_status == (int)EVENT_STATUS.EVENT_NOT_BEGAN))
        {
            m_ui_container["event_detail_page"]["header"]["event_status_root"]["have_event_top_status"].SetTab();
            // The progress bar gets each goal's m_to threshold in list order, plus the current
            // score.
            List<EventReward> goals = m_event_detail.m_goal_reward;
            List<int> goal_list = new List<int>();
            for (int i = 0; i < goals.Count; ++i)
            {
                goal_list.Add(goals[i].m_to);
            }
            long score = m_event_detail.m_result.m_score;
            //progress bar
            Transform progressbar_trans = m_ui_container["event_detail_page"]["header"]["goal_root"]["point_progress_bar"].transform;
            SetProgressBar(progressbar_trans, goal_list, score);
            m_ui_container["event_detail_page"]["header"]["goal_root"]["cur_points"].text = Util.LongValueToCommaString(score);
            m_ui_container["event_detail_page"]["event_scroll_view"]["top_left"].transform.position = m_have_event_top_left;
        }
        else
        {
            m_ui_container["event_detail_page"]["header"]["event_status_root"]["no_event_top_status"].SetTab();
            m_ui_container["event_detail_page"]["event_scroll_view"]["top_left"].transform.position = m_no_event_top_left;

        }

        SetEventDetailPageTitle(m_event_detail.m_basic.m_event_type);
        SetEventScrollView(hash_param, tab);
        m_ui_container["event_detail_page"]["history_btn_root"].active = true;
        m_ui_container["footer_status_root"]["detail_status"].SetTab();
        // The scroll view is updated last, once all the content sizes and the top_left anchor are
        // set.
        m_event_scroll_view.UpdateView();
    }

    /// <summary>
    /// Uses the same valid-and-active test as SetEventTabStatus. With an event, one section is
    /// shown per tab, and the alliance member block appears only for type 0. Without one, a
    /// type-specific message is shown; types other than 0–2 leave the old text.
    /// </summary>
    void SetEventScrollView(Hashtable hash_param, int tab)
    {
        if (m_event_detail.m_basic.m_id != EventBrief.INVALID_ID && (m_event_detail.m_basic.m_event_status == (int)EVENT_STATUS.EVENT_STARTED || m_event_detail.m_basic.m_event_status == (int)EVENT_STATUS.EVENT_NOT_BEGAN))
        {
            m_event_status_group.SetTab(m_ui_container["event_tab_status"]["have_event_status"].transform);
            EVENT_TAB_STATUS tab_status = (EVENT_TAB_STATUS)tab;
            switch (tab_status)
            {
                case EVENT_TAB_STATUS.EVENT_DETAIL_TAB:
                    m_ui_container["event_tab_status"]["have_event_status"]["info_root"].SetTab();
                    m_solo_event_btn_group.ClickOnObject("solo_detail_tab_btn");
                    SetEventInfoRoot(hash_param);
                    break;
                case EVENT_TAB_STATUS.EVENT_GOAL_TAB:
                    m_ui_container["event_tab_status"]["have_event_status"]["goals_rewards_root"].SetTab();
                    m_solo_event_btn_group.ClickOnObject("solo_goal_tab_btn");
                    SetGoalsRewards(hash_param);
                    break;
                case EVENT_TAB_STATUS.EVENT_RANK_TAB:
                    m_ui_container["event_tab_status"]["have_event_status"]["rank_rewards_root"].SetTab();
                    m_solo_event_btn_group.ClickOnObject("solo_rank_tab_btn");
                    SetRankRewards(hash_param);
                    break;
            }

            if (m_event_type == 0)
            {
                m_ui_container["alliance_member_root"].active = true;
                SetMemberInfoRoot(hash_param);
            }
            else
            {
                m_ui_container["alliance_member_root"].active = false;
            }
        }
        else
        {
            m_event_status_group.SetTab(m_ui_container["event_tab_status"]["no_event_status"].transform);
            switch (m_event_type)
            {
                case 2:
                    m_ui_container["no_event_status"]["info_desc"].text = DocmData.GetLabel(14141);
                    break;
                case 0:
                    m_ui_container["no_event_status"]["info_desc"].text = DocmData.GetLabel(14142);
                    break;
                case 1:
                    m_ui_container["no_event_status"]["info_desc"].text = DocmData.GetLabel(14160);
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the info section: icon, countdown, difficulty label, score, description and the
    /// scoring guide, then stacks info, description and guide vertically in that order.
    /// </summary>
    void SetEventInfoRoot(Hashtable hash_param)
    {
        EventBrief basic = m_event_detail.m_basic;
        m_ui_container["event_info_root"]["event_icon"].icon = basic.m_icon_name;
        long left_time = 0;
        if (basic.m_event_status == (int)EVENT_STATUS.EVENT_STARTED)
        {
            m_ui_container["time_root"]["end_status"].SetTab();
            left_time = basic.m_end_time - TimerManager.GameTime();
            m_ui_container["time_root"]["end_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
        }
        else if (basic.m_event_status == (int)EVENT_STATUS.EVENT_NOT_BEGAN)
        {
            m_ui_container["time_root"]["start_status"].SetTab();
            left_time = basic.m_begin_time - TimerManager.GameTime();
            m_ui_container["time_root"]["start_status"]["time_desc"].text = Util.SecToDHMS((int)left_time);
        }

        // Difficulties other than NORMAL and HARD all fall to the last label.
        if (basic.m_difficulty == (int)EVENT_DIFFICULTY.NORMAL)
        {
            m_ui_container["event_detail_page"]["difficulty_desc"].text = DocmData.GetLabel(65008);
        }
        else if (basic.m_difficulty == (int)EVENT_DIFFICULTY.HARD)
        {
            m_ui_container["event_detail_page"]["difficulty_desc"].text = DocmData.GetLabel(65009);
        }
        else
        {
            m_ui_container["event_detail_page"]["difficulty_desc"].text = DocmData.GetLabel(65010);
        }

        // left_time stays 0 for any other status, which still passes this test; the per-second
        // countdown starts unless the time already ran out.
        if (left_time >= 0)
        {
            InvokeRepeating("UpdateEventDetailPage", 1, 1);
        }
        // "n0" formats with group separators and no decimals, such as 1234567 shown as 1,234,567
        // under an invariant or English culture.
        m_ui_container["point_root"]["point_desc"].text = m_event_detail.m_result.m_score.ToString("n0");

        switch (basic.m_event_type)
        {
            case 2:
                if (EventModel.HasGetAllGoalRewards(m_event_detail.m_goal_reward))
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(65048);
                else
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(65048);
                m_ui_container["point_root"]["point_lb"].text = DocmData.GetLabel(14067);
                break;
            case 1:
                if (EventModel.HasGetAllGoalRewards(m_event_detail.m_goal_reward))
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(65049);
                else
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(65049);
                break;
            case 0:
                // Only type 0 changes its description depending on whether all goal rewards were
                // collected.
                if (EventModel.HasGetAllGoalRewards(m_event_detail.m_goal_reward))
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(14135);
                else
                    m_ui_container["event_desc_root"]["desc1"].text = DocmData.GetLabel(14101);
                m_ui_container["point_root"]["point_lb"].text = DocmData.GetLabel(14151);
                break;
        }

        UiUtil.SetBackgroundHeight(m_ui_container["event_desc_root"]["desc1"].transform, m_ui_container["event_desc_root"]["cue_sp"].transform, 24, 4);

        UiUtil.SetWidgetUpDown(m_ui_container["event_info_root"].transform, m_ui_container["event_desc_root"].transform, 0, true);
        UiUtil.SetWidgetUpDown(m_ui_container["event_desc_root"].transform, m_ui_container["guide_root"].transform, 5, true);
        SetGuideInfoRoot(hash_param);
    }

    /// <summary>
    /// Looks up the MyOffsetProgress on a child named point_progress_bar under trans and
    /// initialises it with the goal thresholds and the score; get_point defaults to 0.
    /// </summary>
    void SetProgressBar(Transform trans, List<int> goals_list, long get_point = 0)
    {
        MyOffsetProgress mop = m_ui_container[trans]["point_progress_bar"].transform.GetComponent<MyOffsetProgress>();
        mop.InitProgress(goals_list, get_point);
    }

    /// <summary>
    /// One guide row per scoring rule, 74 units apart. Scores above 1 use one label format and 0 or
    /// 1 use another, both passed the "n0" formatted score.
    /// </summary>
    void SetGuideInfoRoot(Hashtable hash_param)
    {
        m_ui_container["guide_info_root"]["title_root"]["title_desc"].text = DocmData.GetLabel(14070);
        List<EventScoreRule> rule_list = m_event_detail.m_score_rule;
        float cell_width = 74;
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> cur_trans_list = new List<Transform>();
        Transform panel_trans = m_ui_container["guide_info_root"]["list_root"].transform;
        instantians.Init(panel_trans, cell_width, 1, 1);
        instantians.Instantiate(rule_list.Count, ref cur_trans_list);
        for (int i = 0; i < rule_list.Count; ++i)
        {
            EventScoreRule esr = rule_list[i];
            cur_trans_list[i].localScale = Vector3.one;
            Transform cur_tran = cur_trans_list[i];
            m_ui_container[cur_tran]["name_desc"].text = esr.m_desc;
            if (esr.m_score > 1)
            {
                m_ui_container[cur_tran]["point_desc"].text = DocmData.GetEscLabel(14152, esr.m_score.ToString("n0"));
            }
            else
            {
                m_ui_container[cur_tran]["point_desc"].text = DocmData.GetEscLabel(14072, esr.m_score.ToString("n0"));
            }
            // Depth i - 10000 gives row 0 depth -10000 and row 1 depth -9999. In NGUI a higher
            // depth draws on top, so each later row's line sprite is above the earlier ones.
            m_ui_container[cur_tran]["line_sp"].transform.GetComponent<UISprite>().depth = i - 10000;
        }
        UiUtil.SetWidgetUpDown(m_ui_container["guide_info_root"]["title_root"].transform, m_ui_container["guide_info_root"]["list_root"].transform, 0, true);
    }

    /// <summary>
    /// The header text depends on the detail's own event type, but each goal line depends on
    /// m_event_type. Each row is filled with its rewards and then stacked under the previous row.
    /// </summary>
    void SetGoalsRewards(Hashtable hash_param)
    {
        switch (m_event_detail.m_basic.m_event_type)
        {
            case 1:
            case 2:
                m_ui_container["goals_rewards_root"]["goals_rewards_info_desc"].text = DocmData.GetLabel(14075);
                break;
            case 0:
                m_ui_container["goals_rewards_root"]["goals_rewards_info_desc"].text = DocmData.GetLabel(14150);
                break;
        }
        List<EventReward> goal_reward_list = m_event_detail.m_goal_reward;
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> cur_trans_list = new List<Transform>();
        Transform panel_trans = m_ui_container["goals_rewards_root"]["goal_list_root"].transform;
        instantians.Init(panel_trans, 0, 0, 1);
        instantians.Instantiate(goal_reward_list.Count, ref cur_trans_list);
        for (int i = 0; i < goal_reward_list.Count; ++i)
        {
            EventReward cur_reward = goal_reward_list[i];
            cur_trans_list[i].localScale = Vector3.one;
            Transform cur_tran = cur_trans_list[i];
            switch (m_event_type)
            {
                case 2:
                    // The label gets "goal number&threshold", such as "2&50,000" for the second
                    // goal at 50000 points.
                    m_ui_container[cur_tran]["goal_desc"].text = DocmData.GetEscLabel(65045, (i + 1) + "&" + cur_reward.m_to.ToString("n0"));
                    break;
                case 1:
                    m_ui_container[cur_tran]["goal_desc"].text = DocmData.GetEscLabel(65052, (i + 1) + "&" + cur_reward.m_to.ToString("n0"));
                    break;
                case 0:
                    m_ui_container[cur_tran]["goal_desc"].text = DocmData.GetEscLabel(14107, (i + 1) + "&" + cur_reward.m_to.ToString("n0"));
                    break;
            }
            SetGoalRewardItem(cur_tran, cur_reward, i);
            UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["reward_desc_root"].transform, m_ui_container[cur_tran]["reward_list_root"].transform, 0, true);
            // Rows are chained from the first down, so each row's position depends on the row
            // above it, which is already placed.
            if (i > 0)
            {
                Transform pre_tran = cur_trans_list[i - 1];
                UiUtil.SetWidgetUpDown(pre_tran, cur_tran, 0, true);
            }
        }
        UiUtil.SetBackgroundHeight(m_ui_container["title_root"]["goals_rewards_info_desc"].transform, m_ui_container["title_root"]["title_bg"].transform, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["title_root"].transform, m_ui_container["goal_list_root"].transform, 0, true);
    }

    /// <summary>
    /// Lays out one goal's rewards 106 units apart. Quest rewards pass true as the last SetReward
    /// flag. Every reward in the goal shows the same collected or not-collected mark, taken from
    /// m_has_get.
    /// </summary>
    void SetGoalRewardItem(Transform cur_tran, EventReward goal_reward, int index)
    {
        List<Reward> reward_list = goal_reward.m_reward_list;
        float cell_width = 104 + 2;
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> cur_trans_list = new List<Transform>();
        Transform panel_trans = m_ui_container[cur_tran]["reward_list_root"].transform;
        instantians.Init(panel_trans, cell_width, 1, 1);
        instantians.Instantiate(reward_list.Count, ref cur_trans_list);
        for (int i = 0; i < reward_list.Count; ++i)
        {
            Reward r = reward_list[i];
            cur_trans_list[i].localScale = Vector3.one;
            Transform item_tran = cur_trans_list[i];
            m_ui_container[item_tran]["num_desc"].text = "*" + r.m_num.ToString("n0");
            if (r.m_type == (int)REWARD_TYPE.QUEST)
            {
                RewardUtil.SetReward(m_ui_container[item_tran]["reward_icon"].transform, r, true, true);

            }
            else
            {
                RewardUtil.SetReward(m_ui_container[item_tran]["reward_icon"].transform, r, true, false);

            }
            // Release builds show just the name; other builds prefix type and id, such as
            // "(3)(17)" before the name.
            if (Const.IS_RELEASE)
            {
                m_ui_container[item_tran]["name_desc"].text = r.m_name;
            }
            else
            {
                m_ui_container[item_tran]["name_desc"].text = "(" + r.m_type + ")" + "(" + r.m_id + ")" + r.m_name;
            }
            UiUtil.SetWidgetLeftRight(m_ui_container[item_tran]["reward_icon"].transform, m_ui_container[item_tran]["name_desc"].transform, 10, true);

            if (goal_reward.m_has_get)
            {
                m_ui_container[item_tran]["result_icon_root"]["has_get"].active = true;
                m_ui_container[item_tran]["result_icon_root"]["not_get"].active = false;
            }
            else
            {
                m_ui_container[item_tran]["result_icon_root"]["has_get"].active = false;
                m_ui_container[item_tran]["result_icon_root"]["not_get"].active = true;
            }
            m_ui_container[item_tran]["goals_rewards_bg"].transform.GetComponent<UISprite>().depth = i - 10000;
        }

    }

    /// <summary>
    /// One row per rank band. Type 2 and all other types use different label pairs. A band with
    /// equal m_from and m_to gets the single-rank label, such as "4"; otherwise both ends are
    /// joined, such as "4&amp;10". Each row holds its rewards 104 apart and sits 2 units below the
    /// previous row.
    /// </summary>
    void SetRankRewards(Hashtable hash_param)
    {
        m_ui_container["rank_rewards_root"]["rank_rewards_info_desc"].text = DocmData.GetLabel(14109);
        List<EventReward> rank_reward_list = m_event_detail.m_rank_reward;
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> cur_trans_list = new List<Transform>();
        Transform panel_trans = m_ui_container["rank_rewards_root"]["rank_list_root"].transform;
        instantians.Init(panel_trans, 0, 0, 1);
        instantians.Instantiate(rank_reward_list.Count, ref cur_trans_list);
        for (int i = 0; i < rank_reward_list.Count; ++i)
        {
            EventReward rr = rank_reward_list[i];
            cur_trans_list[i].localScale = Vector3.one;
            Transform cur_tran = cur_trans_list[i];
            if (m_event_detail.m_basic.m_event_type == 2)
            {
                if (rr.m_from == rr.m_to)
                {
                    m_ui_container[cur_tran]["rank_desc"].text = DocmData.GetEscLabel(65046, rr.m_from.ToString());
                }
                else
                {
                    m_ui_container[cur_tran]["rank_desc"].text = DocmData.GetEscLabel(65047, rr.m_from.ToString() + "&" + rr.m_to.ToString());
                }
            }
            else
            {
                if (rr.m_from == rr.m_to)
                {
                    m_ui_container[cur_tran]["rank_desc"].text = DocmData.GetEscLabel(65053, rr.m_from.ToString());
                }
                else
                {
                    m_ui_container[cur_tran]["rank_desc"].text = DocmData.GetEscLabel(65054, rr.m_from.ToString() + "&" + rr.m_to.ToString());
                }
            }


            List<Reward> reward_list = rr.m_reward_list;
            float cell_width = 104;
            ObjInstantian reward_instantian = new ObjInstantian();
            List<Transform> reward_trans_list = new List<Transform>();
            Transform reward_panel_trans = m_ui_container[cur_tran]["reward_list_root"].transform;
            reward_instantian.Init(reward_panel_trans, cell_width, 1, 1);
            reward_instantian.Instantiate(reward_list.Count, ref reward_trans_list);
            for (int j = 0; j < reward_list.Count; ++j)
            {
                Reward r = reward_list[j];
                reward_trans_list[j].localScale = Vector3.one;
                Transform reward_trans = reward_trans_list[j];
                SetRewardItem(reward_trans, r);
                m_ui_container[reward_trans]["rank_rewards_bg"].transform.GetComponent<UISprite>().depth = j - 10000;
            }
            UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["rank_desc_root"].transform, m_ui_container[cur_tran]["reward_list_root"].transform, 0, true);
            if (i > 0)
            {
                Transform pre_tran = cur_trans_list[i - 1];
                UiUtil.SetWidgetUpDown(pre_tran, cur_tran, 2, true);
            }
        }
        UiUtil.SetBackgroundHeight(m_ui_container["rank_rewards_root"]["title_root"]["rank_rewards_info_desc"].transform, m_ui_container["rank_rewards_root"]["title_root"]["title_bg"].transform, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_rewards_root"]["title_root"].transform, m_ui_container["rank_rewards_root"]["rank_list_root"].transform, 0, true);
    }

    /// <summary>
    /// Unlike the goal reward items, the count here is written without grouping, such as "*1500"
    /// rather than "*1,500".
    /// </summary>
    void SetRewardItem(Transform trans, Reward reward)
    {
        if (Const.IS_RELEASE)
        {
            m_ui_container[trans]["name_desc"].text = reward.m_name;
        }
        else
        {
            m_ui_container[trans]["name_desc"].text = "(" + reward.m_type + ")" + "(" + reward.m_id + ")" + reward.m_name;
        }

        RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, reward, true, false);

        m_ui_container[trans]["num_desc"].text = "*" + reward.m_num.ToString();
    }

    /// <summary>
    /// Leaving the detail page stops its countdown; the list page timer is not touched here.
    /// </summary>
    public void view_event_list_back_btn(Hashtable hash_param)
    {
        CancelInvoke("UpdateEventDetailPage");
    }

    /// <summary>
    /// Shows at most the first three members, 70 units apart. Then it sizes the background to the
    /// content and places the whole member block 30 units under the rank rewards section.
    /// </summary>
    void SetMemberInfoRoot(Hashtable hash_param)
    {
        m_ui_container["alliance_member_root"]["member_info_desc"].text = DocmData.GetLabel(14112);
        List<AlMemberInfo> member_info_list = m_event_detail.m_al_member;
        float cell_width = 80 - 10;
        int member_num = Mathf.Min(3, member_info_list.Count);
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> member_list = new List<Transform>();
        Transform panel_trans = m_ui_container["alliance_member_root"]["member_list_root"].transform;
        instantians.Init(panel_trans, cell_width, 1, 1);
        instantians.Instantiate(member_num, ref member_list);
        for (int i = 0; i < member_num; ++i)
        {
            AlMemberInfo member_info = member_info_list[i];
            member_list[i].localScale = Vector3.one;
            Transform member_tran = member_list[i];
            m_ui_container[member_tran]["name_desc"].text = member_info.m_name;
            m_ui_container[member_tran]["num_desc"].text = member_info.m_score.ToString("n0");
        }
        UiUtil.SetWidgetUpDown(m_ui_container["alliance_member_root"]["member_list_root"].transform, m_ui_container["alliance_member_root"]["member_view_btn"].transform, 10, true);
        Transform bg_trans = m_ui_container["alliance_member_root"]["member_info_root"]["member_bg"].transform;
        Transform bottom_trans = m_ui_container["alliance_member_root"]["member_info_root"]["member_content"].transform;
        UiUtil.SetBackgroundHeight(bottom_trans, bg_trans, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["alliance_member_root"]["member_info_desc"].transform, m_ui_container["alliance_member_root"]["member_info_root"].transform, 30, true);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_rewards_root"].transform, m_ui_container["alliance_member_root"].transform, 30, true);
    }

    //seen all member view
    public void view_member_view_btn(Hashtable hash_param)
    {
        SetAllianceMemberPage(hash_param);
    }

    /// <summary>
    /// Switches the detail page to history mode: history header and footer, no history button. Then
    /// it shows either a per-type empty message or one list template per history entry.
    /// </summary>
    void SetHistoryTabStatus(Hashtable hash_param)
    {
        CancelInvoke("UpdateEventDetailPage");
        m_solo_event_btn_group.ClickOnObject("solo_history_tab_btn");
        m_event_tab_group.SetTab("event_detail_page");
        m_solo_event_tab_group.SetTab("history_tab_status");
        m_ui_container["event_detail_page"]["header"]["event_status_root"]["history_top_status"].SetTab();

        // Reads the list under the key "histort_detail_list" as spelt; "event_type" is required,
        // and "re_pos" is unboxed only when the list is non-empty.
        m_history_detail_list = (List<HistoryDetail>)hash_param["histort_detail_list"];
        m_event_type = (int)hash_param["event_type"];
        SetEventDetailPageTitle(m_event_type);
        m_ui_container["event_detail_page"]["history_btn_root"].active = false;
        m_ui_container["footer_status_root"]["history_status"].SetTab();

        if (m_history_detail_list.Count <= 0)
        {
            m_history_status_group.SetTab(m_ui_container["history_tab_status"]["have_no_history_status"].transform);
            if (m_event_type == 0)
            {
                m_ui_container["have_no_history_status"]["history_info_desc"].text = DocmData.GetLabel(14140);
            }
            else
            {
                m_ui_container["have_no_history_status"]["history_info_desc"].text = DocmData.GetLabel(14138);
            }
        }
        else
        {
            m_history_status_group.SetTab(m_ui_container["history_tab_status"]["have_history_status"].transform);

            bool re_pos = (bool)hash_param["re_pos"];
            List<string> itemTemplateList = new List<string>();
            for (int i = 0; i < m_history_detail_list.Count; ++i)
            {
                itemTemplateList.Add("history_list_item");
            }

            m_history_list_panel_inst.SetItemListByMaxIdx(itemTemplateList, re_pos, false);
        }
    }

    /// <summary>
    /// List callback for one history entry: the title, the time range and up to ten ranked players,
    /// 72 units apart.
    /// </summary>
    void SetHistoryItemValue(Transform trans, int index)
    {
        
        HistoryDetail history_detail = m_history_detail_list[index];

        m_ui_container[trans]["title_root"]["title_desc"].text = EventModel.GetEventTypeTitle(m_event_type);
        m_ui_container[trans]["time_desc"].text = DocmData.GetEscLabel(14085, history_detail.m_start_str + "&" + history_detail.m_end_str);
        List<SelfResult> sr = history_detail.m_result;
        int player_num = Mathf.Min(10, sr.Count);
        float cell_width = 72;
        ObjInstantian instantians = new ObjInstantian();
        List<Transform> cur_trans_list = new List<Transform>();
        Transform panel_trans = m_ui_container[trans]["player_list_root"].transform;
        instantians.Init(panel_trans, cell_width, 1, 1);
        instantians.Instantiate(player_num, ref cur_trans_list);
        for (int i = 0; i < player_num; ++i)
        {
            SelfResult self_result = sr[i];
            // Rows are named with the entry index and the player index, such as entry 2 and player
            // 0, so clicks can be traced back to both.
            cur_trans_list[i].name = Util.AddParam(index) + Util.AddParam(i) + "player_item";
            cur_trans_list[i].localScale = Vector3.one;
            Transform cur_tran = cur_trans_list[i];
            // For type 0 the label joins the alliance short name and player name with "&"; other
            // types show the plain name.
            if (history_detail.m_event_type == 0)
            {
                m_ui_container[cur_tran]["name_desc"].text = DocmData.GetEscLabel(76, self_result.m_al_short_name + "&" + self_result.m_name);
            }
            else
            {
                m_ui_container[cur_tran]["name_desc"].text = self_result.m_name;
            }
            // The first three places show a rank icon picked by index 0–2 and hide the number;
            // from fourth place on, the number i + 1 is shown and the icon is hidden.
            if ((i + 1) <= 3)
            {
                m_ui_container[cur_tran]["num_desc"].active = false;
                m_ui_container[cur_tran]["serial_icon"].icon = DataUtil.GetIconName(92, i);
            }
            else
            {
                m_ui_container[cur_tran]["num_desc"].text = (i + 1).ToString();
                m_ui_container[cur_tran]["serial_icon"].active = false;
            }
            m_ui_container[cur_tran]["king_num_desc"].text = "K" + self_result.m_sid.ToString();
            m_ui_container[cur_tran]["bg_sp"].transform.GetComponent<UISprite>().depth = i - 10000;
        }

        UiUtil.SetWidgetUpDown(m_ui_container[trans]["title_root"].transform, m_ui_container[trans]["player_list_root"].transform, 0, true);
    }

    public void view_history_list_item(Hashtable hash_param)
    {

    }

    void SetHistoryListItem(Transform trans, int index)
    {
        m_ui_container[trans]["title_root"]["title_desc"].text = "title_desc";
        m_ui_container[trans]["title_root"]["time_desc"].text = "time_desc";
    }

    public void view__d__d_player_item(Hashtable hash_param)
    {
    }

    void SetPlayerItem(Transform trans, int index)
    {
        m_ui_container[trans]["name_desc"].text = "name_desc";
        m_ui_container[trans]["king_name_desc"].text = "king_name_desc";
        m_ui_container[trans]["view_desc"].text = "view_desc";
        m_ui_container[trans]["serial_icon"].icon = string.Empty;
        m_ui_container[trans]["num_desc"].text = "num_desc";
    }

    /// <summary>
    /// Opens the member page for the members in m_event_detail, so SetEventTabStatus must have
    /// loaded the detail first. The list size set here drives SetMemberListItem once per index.
    /// </summary>
    void SetAllianceMemberPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateAllianceMemberPage");
        m_event_tab_group.SetTab("alliance_member_page");
        m_ui_container["alliance_member_page"]["member_list_panel"].active = false;
        m_ui_container["alliance_member_page"]["window_title_desc"].text = DocmData.GetLabel(14094);
        m_ui_container["alliance_member_page"]["header"]["info_desc"].text = DocmData.GetLabel(14095);

        List<AlMemberInfo> member_info_list = m_event_detail.m_al_member;
        m_member_list_panel_inst.SetLayerMaxIdx(member_info_list.Count, true, false);
        InvokeRepeating("UpdateAllianceMemberPage", 1, 1);

    }

    /// <summary>
    /// Only stops its own repeat once the member page is hidden; it updates nothing while the page
    /// is visible.
    /// </summary>
    void UpdateAllianceMemberPage()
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

    /// <summary>
    /// Prefixes the row name with the member id. Members who are still present show their plain
    /// name; departed ones show the name through label 14133 and the exit status tab.
    /// </summary>
    void SetMemberListItem(Transform trans, int index)
    {
        AlMemberInfo amember_info = m_event_detail.m_al_member[index];
        trans.name = Util.AddParam(amember_info.m_id) + trans.name;
        m_ui_container[trans]["num_desc"].text = amember_info.m_score.ToString("n0");
        if (amember_info.m_exist)
        {
            m_ui_container[trans]["name_desc"].text = amember_info.m_name;
            m_ui_container[trans]["normal_status"].SetTab();

        }
        else
        {
            m_ui_container[trans]["name_desc"].text = DocmData.GetEscLabel(14133, amember_info.m_name);
            m_ui_container[trans]["exit_status"].SetTab();
        }
    }

    /// <summary>
    /// Builds one rank band row like SetRankRewards, but with different labels, rewards 70 apart, a
    /// 30-unit gap and a background sized to its content.
    /// </summary>
    void SetSoloEventRankItemValue(Transform cur_trans, int index)
    {
        EventReward rr = m_event_detail.m_rank_reward[index];
        if (rr.m_from == rr.m_to)
        {
            m_ui_container[cur_trans]["rank_desc"].text = DocmData.GetEscLabel(14143, rr.m_from.ToString());
        }
        else
        {
            m_ui_container[cur_trans]["rank_desc"].text = DocmData.GetEscLabel(14149, rr.m_from.ToString() + "&" + rr.m_to.ToString());
        }
        List<Reward> reward_list = rr.m_reward_list;
        float cell_width = 70;
        ObjInstantian reward_instantian = new ObjInstantian();
        List<Transform> reward_trans_list = new List<Transform>();
        Transform reward_panel_trans = m_ui_container[cur_trans]["reward_list_root"].transform;
        reward_instantian.Init(reward_panel_trans, cell_width, 1, 1);
        reward_instantian.Instantiate(reward_list.Count, ref reward_trans_list);
        for (int j = 0; j < reward_list.Count; ++j)
        {
            Reward r = reward_list[j];
            reward_trans_list[j].localScale = Vector3.one;
            Transform reward_trans = reward_trans_list[j];
            SetRewardItem(reward_trans, r);
            m_ui_container[reward_trans]["rank_rewards_bg"].transform.GetComponent<UISprite>().depth = j - 10000;
        }
        UiUtil.SetWidgetUpDown(m_ui_container[cur_trans]["rank_desc_root"].transform, m_ui_container[cur_trans]["reward_list_root"].transform, 30, true);
        Transform bg_trans = m_ui_container[cur_trans]["rank_rewards_bg"].transform;
        Transform bottom_trans = m_ui_container[cur_trans]["reward_content"].transform;
        UiUtil.SetBackgroundHeight(bottom_trans, bg_trans, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["rank_rewards_root"]["rank_rewards_info_desc"].transform, m_ui_container["rank_rewards_root"]["rank_list_root"].transform, 0, true);
    }

    /// <summary>
    /// Skips the description row and passes index - 1 on to SetEventListItem.
    /// </summary>
    void SetEventListItemValue(Transform trans, int index)
    {
        if (index == 0 || trans.name=="event_list_desc_item")
        {
            return;
        }
        SetEventListItem(trans, index - 1);
    }

    /// <summary>
    /// Tints the icon, corner mark, name background and arrow of a theme row to 100/255 of full
    /// brightness (about 0.39) on each colour channel.
    /// </summary>
    void SetPictureGray(Transform trans)
    {
        UITexture ut_icon = m_ui_container[trans]["theme_event_status"]["theme_event_icon"].gameObject.GetComponent<UITexture>();
        ut_icon.color = new Color(100f / 255, 100f / 255, 100f / 255);
        UITexture ut_corner_sp = m_ui_container[trans]["theme_event_status"]["cornermark_sp"].gameObject.GetComponent<UITexture>();
        ut_corner_sp.color = new Color(100f / 255, 100f / 255, 100f / 255);
        UITexture ut_name_bg = m_ui_container[trans]["theme_event_status"]["name_bg"].gameObject.GetComponent<UITexture>();
        ut_name_bg.color = new Color(100f / 255, 100f / 255, 100f / 255);
        UISprite uis = m_ui_container[trans]["theme_event_status"]["arrow_sp"].gameObject.GetComponent<UISprite>();
        uis.color = new Color(100f / 255, 100f / 255, 100f / 255);
    }

    /// <summary>
    /// Sets the same four widgets back to full colour, undoing SetPictureGray on a row that is
    /// filled again.
    /// </summary>
    void SetPictureNormalColor(Transform trans)
    {
        UITexture ut_icon = m_ui_container[trans]["theme_event_status"]["theme_event_icon"].gameObject.GetComponent<UITexture>();
        ut_icon.color = new Color(255, 255, 255);
        UITexture ut_corner_sp = m_ui_container[trans]["theme_event_status"]["cornermark_sp"].gameObject.GetComponent<UITexture>();
        ut_corner_sp.color = new Color(255, 255, 255);
        UITexture ut_name_bg = m_ui_container[trans]["theme_event_status"]["name_bg"].gameObject.GetComponent<UITexture>();
        ut_name_bg.color = new Color(255, 255, 255);
        UISprite uis = m_ui_container[trans]["theme_event_status"]["arrow_sp"].gameObject.GetComponent<UISprite>();
        uis.color = new Color(255, 255, 255);
    }
}
