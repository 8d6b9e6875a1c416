/*
 * Drives the alliance window: view_init wires up the tab groups and scroll lists once, and the
 * view_-prefixed handlers then switch among the main, help, gift, comment, management and request
 * pages as each is called with a Hashtable of parameters. Page content comes from static models
 * such as AllianceModel and PlayerModel, or from lists passed in the map. Those lists are cached
 * in fields so that the item callbacks given to the scroll lists can fill items by index. The gift
 * page keeps a stable display order across refreshes and runs a once-a-second countdown that asks
 * for new data when a gift runs out. Pressing a request button grays the widgets and shows a load
 * animation in place of the button until view_reset_btn reports that request type finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Window view whose handlers take a Hashtable of parameters. Most state lives in cached lists and
/// tab groups, and these must be set up by view_init before any handler runs.
/// </summary>
public class AllianceView : WindowBaseView
{
    UIPlayTween m_play_tween;
    /// <summary>
    /// Switches among the six page roots registered in view_init; setting a tab here is how every
    /// handler chooses the visible page.
    /// </summary>
    TabGroup m_alliance_tab_group = new TabGroup();
    TabGroup m_gift_num_status = new TabGroup();
    TabGroup m_edit_notice_status = new TabGroup();
    TabGroup m_comment_status = new TabGroup();
    TabGroup m_help_status = new TabGroup();
    TabGroup m_assitance_status = new TabGroup();
    TabGroup m_mangage_status = new TabGroup();
    /// <summary>
    /// Taken from a component on the flag root rather than constructed, so it depends on that
    /// component being on the prefab.
    /// </summary>
    TabGroupGameobject m_alliance_flag_tab_group;
    TabGroup m_help_list_status = new TabGroup();
    TabGroup m_all_hlep_btn_status = new TabGroup();
    GameObject m_help_item;
    /// <summary>
    /// Help list whose items are filled on demand by SetAllianceActionHelpItemValue through
    /// SetDynamic, using indexes into m_action_help_list.
    /// </summary>
    InstantianObjList m_action_help_obj_list = new InstantianObjList();
    /// <summary>
    /// Replaced wholesale from the map on each help page refresh; the item callback indexes it, so
    /// it must stay in step with SetLayerMaxIdx.
    /// </summary>
    List<ActionDetail> m_action_help_list = new List<ActionDetail>();
    TabGroup m_gift_foot_btn_status = new TabGroup();
    /// <summary>
    /// Gift list holding one item per gift plus a trailing no-gift item; SetAllianceGiftListItem
    /// fills each one by index.
    /// </summary>
    DynamicScrollObjList m_gift_dyn_obj_list = new DynamicScrollObjList();
    /// <summary>
    /// Latest gift list from AllianceModel, in model order; the shown list is m_gift_list_temp,
    /// which is reordered from this one.
    /// </summary>
    List<AllianceGift> m_gift_list = new List<AllianceGift>();
    /// <summary>
    /// Current gift item transforms from the dynamic list; the countdown walks these and reads each
    /// item's index back out of its name.
    /// </summary>
    List<Transform> m_gift_tran_list = new List<Transform>();
    GameObject m_comment_item;
    InstantianObjList m_comment_obg_list = new InstantianObjList();
    /// <summary>
    /// Replaced only when the map carries wall_msg_list, otherwise the previous list is redrawn as
    /// it was.
    /// </summary>
    List<AllianceWallMsg> m_comment_list = new List<AllianceWallMsg>();
    List<Transform> m_comment_tran_list = new List<Transform>();
    TabGroup m_manage_roots_status = new TabGroup();
    TabGroup m_leaver_status = new TabGroup();
    TabGroup m_request_num_status = new TabGroup();
    /// <summary>
    /// Read from config on every comment refresh; it decides whether translated text is shown by
    /// default.
    /// </summary>
    bool m_translate_turn_on = false;
    /// <summary>
    /// Used as a set of message ids (the values are empty strings) whose text is flipped from the
    /// default between original and translation; cleared when the comment page is left.
    /// </summary>
    Hashtable m_no_translate_table = new Hashtable();
    GameObject m_apply_item;
    InstantianObjList m_apply_obj_list = new InstantianObjList();
    List<PlayerBrief> m_apply_list = new List<PlayerBrief>();
    List<Transform> m_apply_tran_list = new List<Transform>();
    public CameraView m_camera_view;
    CameraView m_manage_camera;
    /// <summary>
    /// At most one load animation per button type; the old one is cleaned before a new one is
    /// added, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
    /// <summary>
    /// Reset to NONE on open and set to ALLIANCE_GIFT by the gift handlers; this is the key for the
    /// gray state checks and for the load animation entries.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.NONE;
    /// <summary>
    /// Maps gift id to display position, so gifts keep their slots while the page stays open even
    /// if the model reorders them; cleared on close, on the back button, or when no gifts remain.
    /// </summary>
    Hashtable m_gift_display_order = new Hashtable();
    /// <summary>
    /// Gifts in the order actually shown; the gift item callback and the countdown both index it by
    /// item position.
    /// </summary>
    List<AllianceGift> m_gift_list_temp = new List<AllianceGift>();
    /// <summary>
    /// Gift id whose button last sent a request; that item keeps its weak-load animation when it is
    /// re-bound, while all others have theirs cleared.
    /// </summary>
    long m_last_select_id = -1;
    /// <summary>
    /// Runs once before any open: it registers every tab in a fixed order and builds both camera
    /// views and the three scroll lists. Every name looked up in m_ui_container must exist in the
    /// prefab.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Names registered up front for lookup, including the gift panel and root that the dynamic
        // gift list below needs.
        m_ui_container.Prepare(new string[] { "edit_notice_btn", "alliance_gift_list_panel", "alliance_gift_list_root" });
        m_alliance_tab_group.AddTab(m_ui_container["alliance_help_page"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["alliance_management_page"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["alliance_gift_page"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["alliance_comment_page"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["alliance_main_page"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["request_page"].transform);
        m_gift_num_status.AddTab(m_ui_container["have_gift_status"].transform);
        m_gift_num_status.AddTab(m_ui_container["no_gift_status"].transform);
        m_edit_notice_status.AddTab(m_ui_container["can_edit_status"].transform);
        m_edit_notice_status.AddTab(m_ui_container["not_edit_status"].transform);
        m_comment_status.AddTab(m_ui_container["have_comment_tab"].transform);
        m_comment_status.AddTab(m_ui_container["no_comment_tab"].transform);
        m_help_status.AddTab(m_ui_container["have_help_tab"].transform);
        m_help_status.AddTab(m_ui_container["no_help_tab"].transform);
        m_assitance_status.AddTab(m_ui_container["have_assistance_tab"].transform);
        m_assitance_status.AddTab(m_ui_container["no_assistance_tab"].transform);
        m_mangage_status.AddTab(m_ui_container["have_manage_tab"].transform);
        m_mangage_status.AddTab(m_ui_container["no_manage_tab"].transform);
        m_alliance_flag_tab_group = m_ui_container["alliance_flag_tab_root"].transform.GetComponent<TabGroupGameobject>();
        m_camera_view = new CameraView();
        m_camera_view.Init(m_ui_container["alliance_main_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_help_list_status.AddTab(m_ui_container["have_alliance_help_tab"].transform);
        m_help_list_status.AddTab(m_ui_container["no_alliance_help_tab"].transform);

        m_all_hlep_btn_status.AddTab(m_ui_container["can_help_all_btn_status"].transform);
        m_all_hlep_btn_status.AddTab(m_ui_container["no_help_all_btn_status"].transform);

        m_action_help_obj_list.Init(m_ui_container["have_alliance_help_list_panel"].transform, m_ui_container["have_alliance_help_list_root"].transform, m_help_item, 0, 0, 1, InstantianObjList.ScrollDirection.Vertical);
        // After this, items are filled by SetAllianceActionHelpItemValue only when shown, not all
        // at once.
        m_action_help_obj_list.SetDynamic(SetAllianceActionHelpItemValue);

        m_gift_foot_btn_status.AddTab(m_ui_container["have_expired_gift_tab"].transform);
        m_gift_foot_btn_status.AddTab(m_ui_container["no_expired_gift_tab"].transform);
        m_gift_foot_btn_status.AddTab(m_ui_container["no_gift_tab"].transform);

        // The callback picks the filler by item name, because the list mixes gift items with one
        // no-gift item.
        m_gift_dyn_obj_list.Init(m_ui_container["alliance_gift_list_panel"].transform, m_ui_container["alliance_gift_list_root"].transform,
           SetAllianceGiftListItem, DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50);

        m_request_num_status.AddTab(m_ui_container["have_request_tab"].transform);
        m_request_num_status.AddTab(m_ui_container["no_request_tab"].transform);
        m_manage_roots_status.AddTab(m_ui_container["members_management_tab"].transform);
        m_manage_roots_status.AddTab(m_ui_container["chancellor_people_in_alliance_tab"].transform);

        m_leaver_status.AddTab(m_ui_container["over_one_people_tab"].transform);
        m_leaver_status.AddTab(m_ui_container["only_one_people_tab"].transform);

        m_manage_camera = new CameraView();
        m_manage_camera.Init(m_ui_container["alliance_management_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_comment_obg_list.Init(m_ui_container["alliance_comment_list_panel"].transform, m_ui_container["alliance_comment_list_root"].transform, m_comment_item,
            142f, 0, 1, InstantianObjList.ScrollDirection.Vertical);

        m_apply_obj_list.Init(m_ui_container["request_list_panel"].transform, m_ui_container["request_list_root"].transform, m_apply_item,
            64f, 0, 1, InstantianObjList.ScrollDirection.Vertical);
    }

    /// <summary>
    /// The base open is started as its own coroutine and not awaited, so the page setup below runs
    /// at once.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        // Starting the base open this way means it runs alongside this method rather than before
        // it finishes.
        StartCoroutine(base.view_open(map));
        m_cur_btn_type = BUTTON_TYPE.NONE;
        bool need_open = true;
        // A map without need_open always takes the open path, with no visibility change and no
        // animation.
        if (map.ContainsKey("need_open"))
        {
            need_open = (bool)map["need_open"];
            // Hiding ends the coroutine early, so no page is filled and re_pos is never read.
            if (!need_open)
            {
                Util.SetActive(m_trans, false);
                yield break;
            }
            else
            {
                Util.SetActive(m_trans, true);
                // When need_open is present and true, the map must also carry need_anim, because
                // unboxing a missing key to bool throws.
                if ((bool)map["need_anim"])
                {
                    m_play_tween.Play(true);
                }
            }
        }
        // Pages are filled only for a player who has joined; otherwise only the camera view below
        // is updated.
        if (AllianceModel.HasJoin())
        {
            int status = 0;
            // status chooses the starting page: 0, or a missing key, gives the main page, 1 the
            // help page and 2 the gift page; any other value fills no page.
            if (map.ContainsKey("status")) { status = (int)map["status"]; }
            switch (status)
            {
                case 0:
                    SetAllianceMainPageContent(map);
                    break;
                case 1:
                    m_alliance_tab_group.SetTab(m_ui_container["alliance_help_page"].transform);
                    SetAllianceHelpPageContent(map);
                    break;
                case 2:
                    m_alliance_tab_group.SetTab(m_ui_container["alliance_gift_page"].transform);
                    // The gift progress and tab roots stay hidden here; the gift data comes later
                    // through the broadcast action.
                    m_ui_container["alliance_gift_page"]["progress_root"].active = false;
                    m_ui_container["alliance_gift_page"]["alliance_gift_tab_root"].active = false;
                    m_ui_container["alliance_gift_page"]["alliance_hift_btn_tab_root"].active = false;
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), new Hashtable());
                    break;
            }
        }
        // re_pos is required whenever the window opens, whatever the membership state.
        bool re_pos = (bool)map["re_pos"];
        m_camera_view.UpdateView(re_pos, false, true);

    }

    /// <summary>
    /// Clearing the order makes the next gift page visit rebuild it from the model's current order.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        m_gift_display_order.Clear();
        m_play_tween.Play(false);
        yield break;
    }

    /// <summary>
    /// Builds the hive position text. Without a settable hive it is a plain colored label;
    /// otherwise the kingdom and coordinates are joined as "kingdom&amp;x&amp;y" for label 86,
    /// colored, and wrapped in label 28317. For example, server 12 at coordinate (300, 450) yields
    /// the parameter string "12&amp;300&amp;450".
    /// </summary>
    string GetHivePos(AllianceDetail ad, bool main_page = true)
    {
        string text;
        if (!ad.m_can_set_hive)
        {
            text = UiUtil.InsertColorForString(0, DocmData.GetLabel(28318));
        }
        else
        {
            int color_id;
            // The inner coordinates get color 13 on the main page and color 0 on the management
            // page.
            if (main_page) { color_id = 13; } else { color_id = 0; }
            int kindom_id = ad.m_hive_svr;
            Coord coord = CityModel.IdToCoord(ad.m_hive_pos);
            int X = coord.m_x;
            int Y = coord.m_y;
            text = UiUtil.InsertColorForString(0, DocmData.GetEscLabel(28317, UiUtil.InsertColorForString(color_id, DocmData.GetEscLabel(86, kindom_id + "&" + X + "&" + Y))));
        }
        return text;
    }

    /// <summary>
    /// Fills every part of the main page from the player's own alliance and selects the page.
    /// view_open and view_refresh_alliance_main_page both reach it.
    /// </summary>
    void SetAllianceMainPageContent(Hashtable hash_param)
    {
        m_alliance_tab_group.SetTab(m_ui_container["alliance_main_page"].transform);
        m_ui_container["edit_notice_btn"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 133);
        AllianceDetail self_alliance = AllianceModel.GetSelfAlliance();
        m_ui_container["alliance_main_page"]["alliance_name_lb"].text = DataUtil.GetFullUserName(self_alliance.m_name, self_alliance.m_sid, self_alliance.m_nick_name, true);
        m_ui_container["alliance_main_page"]["alliance_force_lb"].text = Util.LongValueToCommaString(self_alliance.m_force);
        m_ui_container["alliance_main_page"]["alliance_leader_lb"].text = DocmData.GetEscLabel(28088, self_alliance.m_owner_name);
        m_ui_container["alliance_main_page"]["alliance_member_lb"].text = self_alliance.m_member_num + "/" + self_alliance.m_member_limit;
        m_ui_container["alliance_main_page"]["language_lb"].text = DocmData.GetEscLabel(28002, AllianceModel.GetLanguageDesc(self_alliance.m_language_id));
        m_ui_container["alliance_main_page"]["hive_pos_btn"].clickable = self_alliance.m_can_set_hive;
        m_ui_container["alliance_main_page"]["hive_pos_btn"].text = GetHivePos(self_alliance);
        m_ui_container["alliance_main_page"]["hive_pos_btn"].active = false;
        // Gifts waiting: show the count badge and gift animation and hide the info block;
        // otherwise the reverse.
        if (self_alliance.m_gift_num > 0)
        {
            m_gift_num_status.SetTab(m_ui_container["alliance_main_page"]["have_gift_status"].transform);
            m_ui_container["alliance_main_page"]["have_gift_status"].text = self_alliance.m_gift_num.ToString();
            m_ui_container["alliance_main_page"]["gift_info"].active = false;
            ResourceManager.LoadAnimation(m_ui_container["alliance_main_page"]["gift_anim"].transform, "animation/ui-alliancegift", null);
            m_ui_container["alliance_main_page"]["gift_anim"].depth = 22;
        }
        else
        {
            m_gift_num_status.SetTab(m_ui_container["alliance_main_page"]["no_gift_status"].transform);
            m_ui_container["alliance_main_page"]["gift_anim_root"].active = false;
            m_ui_container["alliance_main_page"]["gift_info"].active = true;
        }
        m_ui_container["alliance_main_page"]["gift_level_lb"].text = DocmData.GetEscLabel(6, self_alliance.m_gift_level.ToString());
        float gift_progress;
        // A zero level-up requirement would divide by zero, so progress is set to 0 in that case.
        if (0 == self_alliance.m_gift_level_up_point)
        {
            gift_progress = 0;
        }
        else
        {
            // For example, 30 points toward a 120-point level gives 0.25.
            gift_progress = self_alliance.m_gift_cur_level_point * 1.0f / self_alliance.m_gift_level_up_point;
        }
        // At the top gift level the bar is forced full, whatever the points say.
        m_ui_container["alliance_main_page"]["gift_progress"].sliderValue = self_alliance.m_is_top_gift_level ? 1f : gift_progress;
        SetAllianceNoticeDisplay(self_alliance.m_notice);
        AllianceModel.SetAllianceStar(m_ui_container["alliance_main_page"]["alliance_level_root"].transform, self_alliance.m_al_star);

        // Managers see the editable notice tab and editable flag; members see read-only versions.
        // Both paths set the same big flag icon, limited to 130.
        if (AllianceModel.CanManageAlliance())
        {
            m_edit_notice_status.SetTab(m_ui_container["can_edit_status"].transform);
            Transform alliance_icon_root = m_ui_container["alliance_flag_tab_root"]["can_edit_tab"].transform;
            m_alliance_flag_tab_group.SetTab(alliance_icon_root);
            m_ui_container[alliance_icon_root]["alliance_icon"].icon = AllianceModel.GetSelfAlliance().m_flag_big_icon_name;
            m_ui_container[alliance_icon_root]["alliance_icon"].limit_tex_size = 130;
        }
        else
        {
            m_edit_notice_status.SetTab(m_ui_container["not_edit_status"].transform);
            Transform alliance_icon_root = m_ui_container["alliance_flag_tab_root"]["can_not_edit_tab"].transform;
            m_alliance_flag_tab_group.SetTab(alliance_icon_root);
            m_ui_container[alliance_icon_root]["alliance_icon_not_edit"].icon = AllianceModel.GetSelfAlliance().m_flag_big_icon_name;
            m_ui_container[alliance_icon_root]["alliance_icon_not_edit"].limit_tex_size = 130;
        }
        SetMainPageIcon();
        SetMainPageNum(self_alliance);
        // Must run after the counts, because it restacks the page items under write_info.
        SetListItemPos(self_alliance);

        EventDetail alliacne_mission_detail = AllianceMissionModel.GetMissionDetail();
        // The mission badge shows only when a mission exists (id not -1) and its event status is
        // 1.
        if (alliacne_mission_detail.m_basic.m_id != -1 && alliacne_mission_detail.m_basic.m_event_status == 1)
        {
            m_ui_container["alliance_main_page"]["alliance_mission_list_item"]["task_status_root"]["have_task_status"].SetTab();
        }
        else
        {
            m_ui_container["alliance_main_page"]["alliance_mission_list_item"]["task_status_root"]["no_task_status"].SetTab();
        }
    }

    /// <summary>
    /// Refreshes only while the main page is showing, because filling it also selects it and would
    /// pull the player away from another page.
    /// </summary>
    public void view_refresh_alliance_main_page(Hashtable map)
    {
        if (m_ui_container["alliance_main_page"].active)
        {
            SetAllianceMainPageContent(map);
        }
    }

    /// <summary>
    /// Assigns fixed icons to the main page entries; no alliance data is involved.
    /// </summary>
    void SetMainPageIcon()
    {
        m_ui_container["alliance_main_page"]["gift_info"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.GIFT_1);
        m_ui_container["alliance_main_page"]["alliance_store_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.STORE);
        m_ui_container["alliance_main_page"]["alliance_mission_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.TASK);
        m_ui_container["alliance_main_page"]["alliance_report_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.REPORT);
        m_ui_container["alliance_main_page"]["alliance_help_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.HELP);
        m_ui_container["alliance_main_page"]["alliance_comment_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.COMMENT);
        m_ui_container["alliance_main_page"]["alliance_war_item"]["normal_tab"]["war_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.WAR);
        m_ui_container["alliance_main_page"]["member_info"]["alliance_member_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.MEMBER);
        m_ui_container["alliance_main_page"]["force_info"]["alliance_force_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_TEST_LABEL, 67);
        m_ui_container["alliance_main_page"]["alliance_request_list_item"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON_ID.REQUEST);
    }

    /// <summary>
    /// Shows the notice in the manager or member variant and scrolls it as a marquee when it is
    /// wider than its clip panel.
    /// </summary>
    void SetAllianceNoticeDisplay(string content)
    {
        UITransform tab_ut;
        if (AllianceModel.CanManageAlliance())
        {
            tab_ut = m_ui_container["write_info"]["manager_root"];
        }
        else
        {
            tab_ut = m_ui_container["write_info"]["member_root"];
        }
        tab_ut.SetTab();
        // Newlines become spaces so the notice measures and scrolls as a single line.
        content = content.Replace("\n", " ");
        tab_ut["alliance_notice_desc"].text = content;
        UIPanel notice_panel = tab_ut["alliance_notice_panel"].transform.GetComponent<UIPanel>();
        float panel_width = notice_panel.width;
        Bounds notice_bounds = NGUIMath.CalculateRelativeWidgetBounds(tab_ut["alliance_notice_desc"].transform);
        float notice_width = notice_bounds.size.x;
        Vector3 localpos = tab_ut["alliance_notice_desc"].transform.localPosition;
        TweenPosition notice_tween_pos = tab_ut["alliance_notice_desc"].transform.GetComponent<TweenPosition>();
        // The read button is shown in both cases, whether or not the text scrolls.
        tab_ut["read_notice_btn"].active = true;
        // Text that fits is pinned at x = 0 with its tween off; only wider text scrolls.
        if (notice_width <= panel_width)
        {
            localpos.x = 0;
            tab_ut["alliance_notice_desc"].transform.localPosition = localpos;
            notice_tween_pos.enabled = false;
        }
        else
        {
            notice_tween_pos.enabled = true;
            // The tween runs from just past the right edge of the clip to just past the left edge.
            // For example, with a 400-wide panel and 600-wide text, it goes from clip x + 500 to
            // clip x − 500 over (400 + 600) / 100 = 10 seconds.
            notice_tween_pos.from = new Vector3(notice_panel.baseClipRegion.x + panel_width / 2 + notice_width / 2, localpos.y, 0f);
            notice_tween_pos.to = new Vector3(notice_panel.baseClipRegion.x - panel_width / 2 - notice_width / 2, localpos.y, 0f);
            notice_tween_pos.duration = (panel_width + notice_width) / 100f;
        }
        // The panel is updated after the text, position and tween change so that it redraws with
        // them.
        UiUtil.UpdatePanel(tab_ut["alliance_notice_panel"].transform);
    }

    /// <summary>
    /// Sets each main page badge to a count tab or an empty tab, according to whether that count is
    /// above zero.
    /// </summary>
    void SetMainPageNum(AllianceDetail ad)
    {
        if (ad.m_can_help_num > 0)
        {
            m_help_status.SetTab(m_ui_container["have_help_tab"].transform);
            m_ui_container["have_help_tab"].text = ad.m_can_help_num.ToString();
        }
        else
        {
            m_help_status.SetTab(m_ui_container["no_help_tab"].transform);
        }
        if (ad.m_msg_wall_num > 0)
        {
            m_comment_status.SetTab(m_ui_container["have_comment_tab"].transform);
            m_ui_container["have_comment_tab"].text = ad.m_msg_wall_num.ToString();
        }
        else
        {
            m_comment_status.SetTab(m_ui_container["no_comment_tab"].transform);
        }
        if (ad.m_apply_num > 0)
        {
            m_mangage_status.SetTab(m_ui_container["have_manage_tab"].transform);
            int show_num = ad.m_apply_num;
            m_ui_container["have_manage_tab"].text = show_num.ToString();
        }
        else
        {
            m_mangage_status.SetTab(m_ui_container["no_manage_tab"].transform);
        }
        if (ad.m_assistance_num > 0)
        {
            m_assitance_status.SetTab(m_ui_container["have_assistance_tab"].transform);
            m_ui_container["have_assistance_tab"].text = ad.m_assistance_num.ToString();
        }
        else
        {
            m_assitance_status.SetTab(m_ui_container["no_assistance_tab"].transform);
        }
    }

    /// <summary>
    /// Stacks the optional entries under write_info in order: the manor item (if the alliance holds
    /// a throne), the war item (if wars are under way), then the normal root. base_pos_tran tracks
    /// the last placed item, so each one attaches below the previous.
    /// </summary>
    void SetListItemPos(AllianceDetail ad)
    {
        bool have_war = RallyWarModel.GetCurWarNum() > 0;
        bool have_manor = ad.m_throne_status > 0;
        Transform base_pos_tran = m_ui_container["write_info"].transform;
        if (have_manor)
        {
            m_ui_container["alliance_manor_item"].active = true;
            int kid = ad.m_throne_sid;
            Coord coord = CityModel.IdToCoord(ad.m_throne_pos);
            m_ui_container["alliance_manor_item"]["manor_pos_btn"].text = DocmData.GetEscLabel(86, ad.m_throne_sid + "&" + coord.m_x + "&" + coord.m_y);
            // One specific throne position picks the capital labels and the throne icon; every
            // other position uses the province texts and icon.
            bool is_capital = ad.m_throne_pos == 2500600;
            int kindom_text = is_capital ? 60074 : 60076;
            int manor_text = is_capital ? 60075 : 60077;
            string kindom_name = string.Empty;
            DocmBaseData.World one_kindom = default(DocmBaseData.World);
            // When no world data is found, the kingdom name stays empty in the label.
            if (DocmData.TryGetWorldById(kid, ref one_kindom))
            {
                kindom_name = one_kindom.throne_name;
            }
            m_ui_container["alliance_manor_item"]["kindom_desc"].text = DocmData.GetEscLabel(manor_text, kindom_name);
            m_ui_container["alliance_manor_item"]["throne_desc"].text = DocmData.GetLabel(kindom_text);
            UiUtil.SetWidgetUpDown(base_pos_tran, m_ui_container["alliance_manor_item"].transform, 0, true);
            base_pos_tran = m_ui_container["alliance_manor_item"].transform;
            string icon_name = is_capital ? DataUtil.GetIconName(ICON_TYPE.MAP_THRONE_ICON, ServerModel.GetSerManorResId(kid)) : DataUtil.GetIconName(ICON_TYPE.MAP_PROVINCE_ICON, 0);
            m_ui_container["alliance_manor_item"]["icon"].icon = icon_name;
        }
        else
        {
            m_ui_container["alliance_manor_item"].active = false;
        }

        if (have_war)
        {
            m_ui_container["alliance_war_item"]["ikon_tab"].SetTab();
            m_ui_container["alliance_war_item"]["ikon_tab"]["num"].text = RallyWarModel.GetCurWarNum().ToString();
            m_ui_container["alliance_war_item"]["ikon_tab"]["ikon_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 17);
            UiUtil.SetWidgetUpDown(base_pos_tran, m_ui_container["alliance_war_item"].transform, 0, true);
            base_pos_tran = m_ui_container["alliance_war_item"].transform;
            // The help entry's shadow is shown only when the war item is not stacked above the
            // normal entries.
            m_ui_container["alliance_help_list_item"]["shadow_trans"].active = false;
        }
        else
        {
            m_ui_container["alliance_war_item"]["normal_tab"].SetTab();
            m_ui_container["alliance_help_list_item"]["shadow_trans"].active = true;
        }
        m_ui_container["manor_donate_item"].active = false;
        UiUtil.SetWidgetUpDown(base_pos_tran, m_ui_container["alliance_normal_root"].transform, 0, true);

        // With no war, the war item is moved below the normal root instead of above it.
        if (!have_war)
        {
            UiUtil.SetWidgetUpDown(m_ui_container["alliance_normal_root"].transform, m_ui_container["alliance_war_item"].transform, 0, true);
        }
    }

    /// <summary>
    /// Switches to the comment page with its status area hidden; HandleAllianceNoticeDetail shows
    /// it again once the list is filled.
    /// </summary>
    void preview_alliance_comment_list_item(Hashtable map)
    {
        m_alliance_tab_group.SetTab(m_ui_container["alliance_comment_page"].transform);
        m_ui_container["alliance_comment_page_title"].text = DocmData.GetLabel(28093);
        m_ui_container["alliance_comment_page"]["status_root"].active = false;
    }

    public void view_alliance_comment_list_item(Hashtable map)
    {
        HandleAllianceNoticeDetail(map);
    }

    /// <summary>
    /// Requires repos and language_id in the map. Managers get the chancellor controls, everyone
    /// else the member controls.
    /// </summary>
    public void view_manage_btn(Hashtable map)
    {
        bool re_pos = (bool)map["repos"];
        int my_language_id = (int)map["language_id"];
        m_alliance_tab_group.SetTab(m_ui_container["alliance_management_page"].transform);
        m_ui_container["alliance_management_page_title"].text = DocmData.GetLabel(28160);
        m_manage_camera.UpdateView(re_pos, false, true);
        if (AllianceModel.CanManageAlliance())
        {
            m_manage_roots_status.SetTab(m_ui_container["chancellor_people_in_alliance_tab"].transform);
            AllianceDetail ad = AllianceModel.GetSelfAlliance();
            // The has-members leave tab appears only for the champion of an alliance with more
            // than one member; all other managers get the one-member tab.
            if (AllianceModel.IsAllianceChampions())
            {
                if (ad.m_member_num > 1)
                {
                    m_leaver_status.SetTab(m_ui_container["over_one_people_tab"].transform);
                }
                else
                {
                    m_leaver_status.SetTab(m_ui_container["only_one_people_tab"].transform);
                }
            }
            else
            {
                m_leaver_status.SetTab(m_ui_container["only_one_people_tab"].transform);
            }
            if (ad.m_apply_num > 0)
            {
                m_request_num_status.SetTab(m_ui_container["have_request_tab"].transform);
                m_ui_container["have_request_tab"]["request_num"].text = ad.m_apply_num.ToString();
            }
            else
            {
                m_request_num_status.SetTab(m_ui_container["no_request_tab"].transform);
            }
            m_ui_container["hive_select_info"]["lb"].text = GetHivePos(ad, false);
            m_ui_container["hive_select_info"].active = false;
            UITransform approve_ut = m_ui_container["chancellor_people_in_alliance_tab"]["auto_approve_btn"];
            // The off label shows while joining needs verification, the on label when it does not.
            approve_ut["off_lb"].active = ad.m_need_verify;
            approve_ut["on_lb"].active = !ad.m_need_verify;

            UITransform language_ut = m_ui_container["chancellor_people_in_alliance_tab"]["langauge_select_info"];
            // Alliances for new players hide the language button; nothing in this method shows it
            // again.
            if (ad.m_for_newhand) { language_ut["langauge_select_btn"].active = false; }
            language_ut["lb"].text = DocmData.GetEscLabel(28141, AllianceModel.GetLanguageDesc(my_language_id));
        }
        else
        {
            m_manage_roots_status.SetTab(m_ui_container["members_management_tab"].transform);
        }
    }

    public void view_alliance_help_list_item(Hashtable map)
    {
        m_alliance_tab_group.SetTab(m_ui_container["alliance_help_page"].transform);
        SetAllianceHelpPageContent(map);
    }

    public void view_alliance_item_help_btn(Hashtable map)
    {
        SetAllianceHelpPageContent(map);
    }

    public void view_Help_all_btn(Hashtable map)
    {
        SetAllianceHelpPageContent(map);
    }

    /// <summary>
    /// Works like SetAllianceHelpPageContent but always shows the list tab and a disabled help-all
    /// button, without counting entries.
    /// </summary>
    void SetPreAllianceHelpPageContent(Hashtable map)
    {
        m_ui_container["alliance_help_page_title"].text = DocmData.GetLabel(28095);
        PlayerDetail self_player = PlayerModel.GetSelfPlayerDetail();
        m_ui_container["loyalty_lb"].text = DocmData.GetEscLabel(28011, Util.LongValueToCommaString(self_player.m_today_loyalty) + "&" + Util.LongValueToCommaString(self_player.m_daily_loyalty));
        m_ui_container["alliance_help_loyalty_progress_bar"].sliderValue = (1f * self_player.m_today_loyalty) / self_player.m_daily_loyalty;

        if (map.ContainsKey("help_list")) { m_action_help_list = (List<ActionDetail>)map["help_list"]; } else { m_action_help_list = new List<ActionDetail>(); }

        m_help_list_status.SetTab(m_ui_container["have_alliance_help_tab"].transform);
        m_action_help_obj_list.SetLayerMaxIdx(m_action_help_list.Count);

        m_all_hlep_btn_status.SetTab(m_ui_container["no_help_all_btn_status"].transform);

    }

    /// <summary>
    /// Fills the help page header from the player's loyalty, caches the help list from the map
    /// (empty if absent), and enables help-all only when some entry belongs to another player.
    /// </summary>
    void SetAllianceHelpPageContent(Hashtable map)
    {
        m_ui_container["alliance_help_page_title"].text = DocmData.GetLabel(28095);
        PlayerDetail self_player = PlayerModel.GetSelfPlayerDetail();
        m_ui_container["loyalty_lb"].text = DocmData.GetEscLabel(28011, Util.LongValueToCommaString(self_player.m_today_loyalty) + "&" + Util.LongValueToCommaString(self_player.m_daily_loyalty));
        m_ui_container["alliance_help_loyalty_progress_bar"].sliderValue = (1f * self_player.m_today_loyalty) / self_player.m_daily_loyalty;

        if (map.ContainsKey("help_list")) { m_action_help_list = (List<ActionDetail>)map["help_list"]; } else { m_action_help_list = new List<ActionDetail>(); }

        if (m_action_help_list.Count < 1)
        {
            m_help_list_status.SetTab(m_ui_container["no_alliance_help_tab"].transform);
        }
        else
        {
            m_help_list_status.SetTab(m_ui_container["have_alliance_help_tab"].transform);
            m_action_help_obj_list.SetLayerMaxIdx(m_action_help_list.Count);
        }
        int can_help_num = 0;
        // Counts the run of the player's own requests at the head of the list and stops at the
        // first other one. For example, [self, self, other] gives 2, and 2 < 3 enables help-all;
        // [self, self] gives 2 < 2, which is false, so help-all is disabled; an empty list also
        // gives disabled.
        for (int i = 0; i < m_action_help_list.Count; i++)
        {
            if (self_player.m_user_id == m_action_help_list[i].m_source_user_id)
            {
                can_help_num++;
            }
            else
            {
                break;
            }
        }
        if (can_help_num < m_action_help_list.Count)
        {
            m_all_hlep_btn_status.SetTab(m_ui_container["can_help_all_btn_status"].transform);
        }
        else
        {
            m_all_hlep_btn_status.SetTab(m_ui_container["no_help_all_btn_status"].transform);
        }
    }

    /// <summary>
    /// Item callback: it binds one help request to a recycled item transform, choosing the icon and
    /// description from the action type.
    /// </summary>
    void SetAllianceActionHelpItemValue(Transform tran, int idx)
    {
        ActionDetail ad = m_action_help_list[idx];

        // The item name carries the action id so that click handlers can read which request was
        // pressed.
        tran.name = Util.AddParam(ad.m_action_id) + "alliance_help_item";
        UITransform helper = m_ui_container[tran];
        PlayerDetail self_player = PlayerModel.GetSelfPlayerDetail();
        helper["item_bg_icon"].active = false;
       
        // The player's own request shows the non-help status and a fixed label in place of the
        // user name, which is capped at 45 for others.
        if (self_player.m_user_id == ad.m_source_user_id)
        {
            helper["can_help_status"].active = false;
            helper["no_help_status"].active = true;
            helper["name_desc"].text = DocmData.GetLabel(28186);
        }
        else
        {
            helper["no_help_status"].active = false;
            helper["can_help_status"].active = true;
            helper["name_desc"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(ad.m_source_user_name, UserData.GetKindomId(), string.Empty, false), 45, true);
        }
        string icon_name;
        string desc;
        switch ((ACTION_TYPE)ad.m_action_type)
        {
            case ACTION_TYPE.UPGRADE_BUILDING:
                ActionParamBuild bud_1 = (ActionParamBuild)ad.m_param;
                BuildingAttribute bud_1_att = BuildingModel.GetBuildingAttribute(bud_1.m_id);
                icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, bud_1_att.m_icon_id);
                DocmBaseData.Building d_b_b_1 = default(DocmBaseData.Building);
                // When there is no building data, the building id is shown in place of the name.
                if (!DocmData.TryBuildingById(bud_1.m_id, ref d_b_b_1))
                {
                    d_b_b_1.name = bud_1.m_id.ToString();
                }
                // Target level 1 uses label 28188 and any higher level label 28189, both with
                // "level&name".
                desc = bud_1.m_target_level == 1 ? DocmData.GetEscLabel(28188, bud_1.m_target_level + "&" + d_b_b_1.name) : DocmData.GetEscLabel(28189, bud_1.m_target_level + "&" + d_b_b_1.name);
                break;
            case ACTION_TYPE.DOWNGRADE_BUILDING:
                ActionParamBuild bud_2 = (ActionParamBuild)ad.m_param;
                BuildingAttribute bud_2_att = BuildingModel.GetBuildingAttribute(bud_2.m_id);
                icon_name = DataUtil.GetIconName(ICON_TYPE.BUILDING, bud_2_att.m_icon_id);
                DocmBaseData.Building d_b_b_2 = default(DocmBaseData.Building);
                if (!DocmData.TryBuildingById(bud_2.m_id, ref d_b_b_2))
                {
                    d_b_b_2.name = bud_2.m_id.ToString();
                }
                desc = DocmData.GetEscLabel(28205, bud_2.m_target_level + "&" + d_b_b_2.name);
                break;
            case ACTION_TYPE.BUILD:
                ActionParamBuild bud_3 = (ActionParamBuild)ad.m_param;
                icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 73);
                DocmBaseData.Building d_b_b_3 = default(DocmBaseData.Building);
                if (!DocmData.TryBuildingById(bud_3.m_id, ref d_b_b_3))
                {
                    d_b_b_3.name = bud_3.m_id.ToString();
                }
                desc = DocmData.GetEscLabel(28209, d_b_b_3.name);
                break;
            case ACTION_TYPE.RESEARCH:
                ActionParamResearch research = (ActionParamResearch)ad.m_param;
                icon_name = DataUtil.GetIconName(ICON_TYPE.RESEARCH, research.m_id);
                DocmBaseData.Research d_b_r = default(DocmBaseData.Research);
                // When there is no research data, the name part is empty.
                if (!DocmData.TryGetResearchById(research.m_id, ref d_b_r))
                {
                    d_b_r.name = string.Empty;
                }
                desc = DocmData.GetEscLabel(28187, research.m_target_level + "&" + d_b_r.name);
                break;
            case ACTION_TYPE.REFINE:
                ActionParamEquip refine_com = (ActionParamEquip)ad.m_param;
                GameEquipment game_equip = EquipmentModel.GetGameEquipment(refine_com.m_game_id);
                // Only refine items show the item background.
                helper["item_bg_icon"].active = true;
                icon_name = game_equip.m_baisc.m_icon_name;
                desc = DocmData.GetEscLabel(28206, game_equip.m_baisc.m_name);
                break;
            case ACTION_TYPE.TRAIN:
            case ACTION_TYPE.SELL:
                ActionParamTroop troop = (ActionParamTroop)ad.m_param;
                TroopBrief troopbrief = TrainModel.GetTroopBrief(troop.m_id);
                icon_name = troopbrief.m_icon_name;
                // TRAIN uses label 28322 and SELL 28323, both with "count&name".
                int desc_id = (ACTION_TYPE)ad.m_action_type == ACTION_TYPE.TRAIN ? 28322 : 28323;
                desc = DocmData.GetEscLabel(desc_id, troop.m_num + "&" + troopbrief.m_name);
                break;
            case ACTION_TYPE.HEAL:
            case ACTION_TYPE.REPAIR:
                ActionParamTroop cityWall = (ActionParamTroop)ad.m_param;
                CityWallBrief cityWallBrief = CityWallModel.GetCityWallBrief(cityWall.m_id);
                icon_name = cityWallBrief.m_icon_name;
                // Reuses desc_id, which was declared in the TRAIN section; C# scopes it to the
                // whole switch block, and it is assigned here before use.
                desc_id = (ACTION_TYPE)ad.m_action_type == ACTION_TYPE.HEAL ? 28322 : 28323;
                desc = DocmData.GetEscLabel(desc_id, cityWall.m_num + "&" + cityWallBrief.m_name);
                break;
            default:
                // Unknown action types leave the icon and text empty.
                icon_name = string.Empty;
                desc = string.Empty;
                break;
        }
        helper["item_icon"].icon = icon_name;
        helper["help_info"].text = desc;
        helper["progress_bar"]["count_desc"].text = DocmData.GetEscLabel(28195, ad.m_cur_get_help + "&" + ad.m_total_can_help);
        // For example, 3 helps out of 5 gives a bar of 0.6.
        helper["progress_bar"].sliderValue = (1f * ad.m_cur_get_help) / ad.m_total_can_help;
    }

    /// <summary>
    /// Leaving the gift page drops the saved order, so the next visit orders the gifts as the model
    /// gives them.
    /// </summary>
    IEnumerator view_alliance_gift_page_back_btn(Hashtable map)
    {
        m_gift_display_order.Clear();
        yield break;
    }

    /// <summary>
    /// Requires alliance_detail and re_position in the map; marks the gift button type as current
    /// so the gray and load state keys on it.
    /// </summary>
    public void view_gift_btn(Hashtable map)
    {
        m_cur_btn_type = BUTTON_TYPE.ALLIANCE_GIFT;
        m_alliance_tab_group.SetTab(m_ui_container["alliance_gift_page"].transform);
        m_ui_container["alliance_gift_page_title"].text = DocmData.GetLabel(28034);
        AllianceDetail ad = (AllianceDetail)map["alliance_detail"];
        SetAllianceGiftInfo(ad, map);
    }

    /// <summary>
    /// Same as view_gift_btn; it is used for refreshes of an already open gift page.
    /// </summary>
    public void view_refresh_gift_page(Hashtable map)
    {
        m_cur_btn_type = BUTTON_TYPE.ALLIANCE_GIFT;
        m_alliance_tab_group.SetTab(m_ui_container["alliance_gift_page"].transform);
        m_ui_container["alliance_gift_page_title"].text = DocmData.GetLabel(28034);
        AllianceDetail ad = (AllianceDetail)map["alliance_detail"];
        SetAllianceGiftInfo(ad, map);
    }

    /// <summary>
    /// Rebuilds the gift page. It updates the level bar, rebuilds the shown list in the saved
    /// display order, sets the footer tab, and restarts the countdown.
    /// </summary>
    void SetAllianceGiftInfo(AllianceDetail ad, Hashtable map)
    {
        // Load animations of every type are cleared before the list is rebuilt.
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        if (ad.m_is_top_gift_level)
        {
            m_ui_container["alliance_gift_progress_bar"].sliderValue = 1f;
            m_ui_container["alliance_gift_progress_bar"].text = DocmData.GetLabel(38000);
        }
        else
        {
            float progress = ad.m_gift_cur_level_point * 1.0f / ad.m_gift_level_up_point;
            m_ui_container["alliance_gift_progress_bar"].sliderValue = progress;
            m_ui_container["alliance_gift_progress_bar"].text = DocmData.GetEscLabel(28035, ad.m_gift_level + "&" + Util.LongValueToCommaString(ad.m_gift_cur_level_point) + "&" + Util.LongValueToCommaString(ad.m_gift_level_up_point));
        }
        bool re_position = (bool)map["re_position"];
        // Any running countdown is stopped first, so a refresh never leaves two repeating invokes.
        CancelInvoke("UpdateAllianceGiftTime");

        m_gift_list = AllianceModel.GetAllianceGiftList();
        if (m_gift_list.Count == 0) { m_gift_display_order.Clear(); }

        // A fresh order always reloads the list; an existing order reloads only if re_position
        // asks for it.
        bool reload = m_gift_display_order.Count > 0 ? (bool)map["re_position"] : true;

        // With no saved order, the model's order becomes the order and the list is shown as it is.
        if (m_gift_display_order.Count <= 0)
        {
            for (int i = 0, imax = m_gift_list.Count; i < imax; i++)
            {
                m_gift_display_order.Add(m_gift_list[i].m_gift_id, i);
            }
            m_gift_list_temp = m_gift_list;
        }
        else
        {
            // Otherwise gifts are put back into their saved slots. For example, order {7:0, 9:1,
            // 4:2} with a new list [9, 4, 12] fills slots 1 and 2, drops 12 because it has no
            // slot, and after removing the empty slots shows [9, 4]. New gifts therefore appear
            // only after the order is cleared.
            AllianceGift empty_ag = default(AllianceGift);
            int size = m_gift_display_order.Keys.Count;
            m_gift_list_temp = new List<AllianceGift>();
            // One slot more than the order holds is allocated; every slot still equal to the
            // default value is then removed below.
            for (int i = 0; i < size + 1; i++) { m_gift_list_temp.Add(empty_ag); }
            for (int i = 0, maxi = m_gift_list.Count; i < maxi; i++)
            {
                if (m_gift_display_order.ContainsKey(m_gift_list[i].m_gift_id))
                {
                    int idx = (int)m_gift_display_order[m_gift_list[i].m_gift_id];
                    m_gift_list_temp[idx] = m_gift_list[i];
                }
            }
            // The list is walked backward so that RemoveAt does not shift indexes that have not
            // been checked yet.
            for (int i = m_gift_list_temp.Count - 1; i >= 0; i--)
            {
                if (m_gift_list_temp[i].Equals(empty_ag))
                {
                    m_gift_list_temp.RemoveAt(i);
                }
            }
        }
        UiUtil.SetBackgroundHeight(m_ui_container["alliance_no_gift_item"]["lb"].transform, m_ui_container["alliance_no_gift_item"]["bg_sp"].transform, 40);

        // One gift item name per shown gift, then a single no-gift item always at the end.
        List<string> items = new List<string>();
        for (int i = 0, max = m_gift_list_temp.Count; i < max; ++i)
        {
            items.Add("alliance_gift_item");
        }
        items.Add("alliance_no_gift_item");
        m_gift_dyn_obj_list.SetItemListByMaxIdx(items, reload, false);
        m_gift_tran_list = m_gift_dyn_obj_list.GetTransfromList();
        bool has_opened_or_expire = false;
        // The footer shows the expired tab as soon as any gift is opened or expired.
        for (int i = 0, max = m_gift_list_temp.Count; i < max; ++i)
        {
            if (!m_gift_list_temp[i].m_opened && !m_gift_list_temp[i].m_is_expire)
            {
                continue;
            }
            has_opened_or_expire = true;
            break;
        }
        if (has_opened_or_expire)
        {
            m_gift_foot_btn_status.SetTab(m_ui_container["have_expired_gift_tab"].transform);
        }
        else
        {
            m_gift_foot_btn_status.SetTab(m_ui_container["no_expired_gift_tab"].transform);
        }
        // The countdown starts after one second and repeats every second, but only when gifts are
        // shown.
        if (m_gift_list_temp.Count > 0)
        {
            InvokeRepeating("UpdateAllianceGiftTime", 1, 1);
        }
    }

    /// <summary>
    /// Chooses the filler by item name; the gift index equals the item index, because the no-gift
    /// item is always last.
    /// </summary>
    void SetAllianceGiftListItem(Transform trans, int idx)
    {
        if (trans.name.Contains("alliance_no_gift_item"))
        {
            UiUtil.CleanWeakLoad(trans);
        }
        else if (trans.name.Contains("alliance_gift_item"))
        {
            SetAllianceGiftItemValue(trans, m_gift_list_temp[idx], idx);
        }
    }

    /// <summary>
    /// Ticks every second, rewriting each unopened gift's time left. It stops when the page is
    /// hidden or no unopened gift remains, and it broadcasts a gift refresh once any timer reaches
    /// zero.
    /// </summary>
    void UpdateAllianceGiftTime()
    {
        if (!m_ui_container["alliance_gift_page"].active)
        {
            this.CancelInvoke("UpdateAllianceGiftTime");
            return;
        }
        bool has_unopen = false;
        bool need_update = false;
        for (int i = 0, max = m_gift_tran_list.Count; i < max; i++)
        {
            if (!m_gift_tran_list[i].name.Contains("alliance_gift_item")) { continue; }
            // Parameter 1 of the name is the index that SetAllianceGiftItemValue wrote after the
            // gift id.
            int import_idx = int.Parse(Util.GetParamList(m_gift_tran_list[i].name)[1]);
            AllianceGift ag = m_gift_list_temp[import_idx];
            if (ag.m_opened || ag.m_is_expire) { continue; }
            has_unopen = true;
            long time_left = ag.m_end_time - TimerManager.GameTime();
            m_ui_container[m_gift_tran_list[i]]["time_left"].text = Util.SecToDHMS((int)time_left);
            if (time_left <= 0)
            {
                need_update = true;
            }
        }
        // The refresh passes re_position false so that the list keeps its scroll position when the
        // expired gift changes state.
        if (need_update)
        {
            CancelInvoke("UpdateAllianceGiftTime");
            Hashtable hash_param = new Hashtable();
            hash_param.Add("re_position", false);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), hash_param);
        }
        if (!has_unopen) { CancelInvoke("UpdateAllianceGiftTime"); }
    }

    /// <summary>
    /// Fills one gift item. It returns false only for a gift that is neither opened with rewards
    /// nor expired, and true otherwise.
    /// </summary>
    bool SetAllianceGiftItemValue(Transform tran, AllianceGift ag, int idx)
    {
        if (ag.m_source == (int)ALLIANCE_GIFT_SOURCE.MISSION)
        {
            m_ui_container[tran]["gift_description_info"]["mission_gift_tab_status"].SetTab();
            m_ui_container[tran]["gift_description_info"]["mission_gift_title_lb"].text = ag.m_type_desc;
        }
        else
        {
            m_ui_container[tran]["gift_description_info"]["other_gift_tab_status"].SetTab();
            m_ui_container[tran]["gift_description_info"]["gift_title_lb"].text = ag.m_type_desc;
        }
        // Reads the first reward, so every gift must carry at least one. The last SetReward flag
        // is true only for NORMAL rewards.
        if (ag.m_reward_list[0].m_type != (int)REWARD_TYPE.NORMAL)
        {
            RewardUtil.SetReward(m_ui_container[tran]["gift_img"].transform, ag.m_reward_list[0], false, true, false);
        }
        else
        {
            RewardUtil.SetReward(m_ui_container[tran]["gift_img"].transform, ag.m_reward_list[0], false, true, true);
        }
        bool is_unopen_and_unexpire = true;
        // The name encodes the gift id and then the display index; the countdown parses the index
        // back out.
        tran.name = Util.AddParam(ag.m_gift_id) + Util.AddParam(idx) + "alliance_gift_item";
        // An opened gift with no rewards falls through to the unopened branch.
        if (ag.m_opened && ag.m_reward_list.Count > 0)
        {
            m_ui_container[tran]["alliance_gift_list_open_status"].active = false;
            m_ui_container[tran]["alliance_gift_list_clear_status"].active = true;
            m_ui_container[tran]["alliance_gift_list_clear_status"]["gift_reward_lb"].text = GetAlGiftReward(ag);
            m_ui_container[tran]["alliance_gift_list_clear_status"]["gift_point_lb"].text = DocmData.GetEscLabel(28207, Util.LongValueToCommaString(ag.m_point));
            m_ui_container[tran]["alliance_gift_open_btn"].active = false;
        }
        else
        {
            m_ui_container[tran]["alliance_gift_list_open_status"].active = true;
            m_ui_container[tran]["alliance_gift_list_clear_status"].active = false;
            m_ui_container[tran]["alliance_gift_open_btn"].active = true;
            if (ag.m_is_expire)
            {
                m_ui_container[tran]["gift_open_status"].active = false;
                m_ui_container[tran]["gift_expired_status"].active = true;
                IconCtrl.LoadIcon(m_ui_container[tran]["gift_expired_status"]["expire_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,
                    (int)SMALL_ICON.EXPIRED_STATUS), false);
                m_ui_container[tran]["gift_expired_status"]["gift_reward_lb"].text = GetAlGiftReward(ag);
            }
            else
            {
                is_unopen_and_unexpire = false;
                m_ui_container[tran]["gift_expired_status"].active = false;
                m_ui_container[tran]["gift_open_status"].active = true;
                // Time left is game time to the end stamp in seconds, formatted as days, hours,
                // minutes and seconds.
                long time_left = ag.m_end_time - TimerManager.GameTime();
                m_ui_container[tran]["time_left"].text = Util.SecToDHMS((int)time_left);
                UiUtil.SetWidgetLeftRight(m_ui_container[tran]["time_left"]["lb"].transform, m_ui_container[tran]["time_left"]["desc"].transform, 10, true);
            }
        }
        RestoreGrayColor[] grays = tran.GetComponentsInChildren<RestoreGrayColor>(false);
        // Recycled items take the current gray state, so an item bound during a pending request
        // stays gray.
        SetGrayBtn(grays);
        // The weak-load animation is cleared on every item except the one whose request is
        // pending.
        if (m_last_select_id != ag.m_gift_id)
        {
            UiUtil.CleanWeakLoad(tran);
        }
        UiUtil.SetShadowItemDepth(m_ui_container[tran]["bg_sp"].transform, idx);
        return is_unopen_and_unexpire;
    }

    /// <summary>
    /// Joins the reward labels with ", ". For example, two rewards give "label(A&amp;1),
    /// label(B&amp;5)", each built with label 51 from name&amp;num.
    /// </summary>
    string GetAlGiftReward(AllianceGift ag)
    {
        string result = string.Empty;
        for (int i = 0; i < ag.m_reward_list.Count; i++)
        {
            if (i == 0)
                result += DocmData.GetEscLabel(51, ag.m_reward_list[i].m_name + "&" + ag.m_reward_list[i].m_num);
            else
                result += ", " + DocmData.GetEscLabel(51, ag.m_reward_list[i].m_name + "&" + ag.m_reward_list[i].m_num);
        }
        return result;
    }

    void view_alliance_gift_clear_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_alliance_gift_open_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_gift_expired_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// While a request for the current button type is pending, the given widgets are grayed;
    /// otherwise they are restored.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor item in grays)
            {
                item.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor item in grays)
            {
                item.Reset();
            }
        }
    }

    /// <summary>
    /// Requires type in the map. Gray is lifted and the button is shown again only when the type
    /// matches the current button type, but that type's load animation is always cleaned.
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(false);
            foreach (RestoreGrayColor item in grays)
            {
                item.Reset();
            }
            if (type.m_btn != null) { m_ui_container[type.m_btn].active = true; }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    /// <summary>
    /// Requires button in the map. It grays every active RestoreGrayColor in the window, hides the
    /// pressed button and puts a load animation at its place until view_reset_btn.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map)
    {
        Transform btn_trans = (Transform)map["button"];

        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(false);
        foreach (RestoreGrayColor item in grays)
        {
            item.SetGray();
        }
        // Stored so that the gift item bound to this id keeps its load animation through list
        // refreshes.
        if (map.Contains("last_select_id"))
        {
            m_last_select_id = (long)map["last_select_id"];
        }
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(btn_trans);
            m_ui_container[btn_trans].active = false;
            {
                // The animation is placed in the button's parent at the button's local position
                // and sized to its bounds, so it takes the button's spot.
                GameObject anim = UiUtil.LoadWeadLoad(m_ui_container[btn_trans].parent, btn_trans.localPosition, bounds);
                NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
                m_load_list.Add(m_cur_btn_type, anim);
            }
        }

    }

    /// <summary>
    /// Fills the comment page from the cached wall messages, drawing each item and stacking it
    /// under the previous one.
    /// </summary>
    void HandleAllianceNoticeDetail(Hashtable map)
    {
        m_translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
        m_ui_container["alliance_comment_page"]["status_root"].active = true;
        if (map.ContainsKey("wall_msg_list")) { m_comment_list = (List<AllianceWallMsg>)map["wall_msg_list"]; }
        bool re_pos = true;
        if (map.ContainsKey("re_pos")) { re_pos = (bool)map["re_pos"]; }
        // With no list ever supplied, the status area is shown but left untouched.
        if (null == m_comment_list) { return; }
        if (m_comment_list.Count > 0)
        {
            m_ui_container["alliance_comment_page"]["has_comment"].SetTab();
            // Makes sure there are exactly enough item transforms; re_pos, which defaults to true,
            // decides whether the scroll position resets.
            m_comment_obg_list.GopInstantiate(m_comment_list.Count, ref m_comment_tran_list, re_pos);
            for (int i = 0, imax = m_comment_list.Count; i < imax; i++)
            {
                SetAllianceCommentItemValue(m_comment_tran_list[i], i);
                if (i > 0)
                {
                    // Pinned messages are stacked with an offset of -8; the others sit right below
                    // the previous item.
                    float offest_y = m_comment_list[i].m_is_top ? -8 : 0;
                    UiUtil.SetWidgetUpDown(m_comment_tran_list[i - 1], m_comment_tran_list[i], offest_y, true);
                }
            }
        }
        else
        {
            m_ui_container["alliance_comment_page"]["no_comment"].SetTab();
        }
    }

    /// <summary>
    /// Requires msg_id. Pressing the button flips that message between its default text and the
    /// other text, then asks for a comment refresh with re_pos false so the scroll position stays.
    /// </summary>
    IEnumerator view_translate_btn(Hashtable map)
    {
        long msg_id = (long)map["msg_id"];
        if (m_no_translate_table.ContainsKey(msg_id))
        {
            m_no_translate_table.Remove(msg_id);
        }
        else
        {
            m_no_translate_table.Add(msg_id, string.Empty);
        }

        Hashtable hash_param = new Hashtable();
        hash_param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_refresh_comment_list"), hash_param);

        yield break;
    }

    IEnumerator view_refresh_comment_list(Hashtable map)
    {
        HandleAllianceNoticeDetail(map);
        yield break;
    }

    /// <summary>
    /// Binds one wall message to an item: manager or member controls, the original or translated
    /// text, the elapsed time, and a background sized to the content.
    /// </summary>
    void SetAllianceCommentItemValue(Transform tran, int idx)
    {
        AllianceWallMsg aw = m_comment_list[idx];
        // The name carries the message id for the item's button handlers.
        tran.name = Util.AddParam(aw.m_msg_id) + "alliance_comment_item";
        m_ui_container[tran]["hero_icon"].icon = aw.m_player_icon_name;
        bool can_manage = AllianceModel.CanManageAlliance();
        bool is_self_comment = (aw.m_user_id == UserData.GetUserId());
        m_ui_container[tran]["champion_name_desc"].text = UiUtil.ConstrainStringSafe(aw.m_name, 15, true);
        m_ui_container[tran]["champion_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, aw.m_position);
        
        UITransform html_ut, bottom_ut;
        if (can_manage)
        {
            html_ut = m_ui_container[tran]["top_status_root"]["manage_status"];
            html_ut.SetTab();
            bottom_ut = m_ui_container[tran]["bot_status_root"]["manage_status"];
            m_ui_container[tran]["bot_status_root"]["member_status"].active = false;
            if (aw.m_is_top)
            {
                html_ut["untop_btn"].SetTab();
            }
            else
            {
                html_ut["top_btn"].SetTab();
            }
        }
        else
        {
            html_ut = m_ui_container[tran]["top_status_root"]["member_status"];
            html_ut.SetTab();
            bottom_ut = m_ui_container[tran]["bot_status_root"]["member_status"];
            m_ui_container[tran]["bot_status_root"]["manage_status"].active = false;
            // Members can delete only their own messages; managers get the pin controls instead.
            bottom_ut["alliance_comment_delete_btn"].active = is_self_comment;
        }
        bottom_ut["translate_root"].active = !is_self_comment;
        if (!is_self_comment)
        {
            
            // Original text is shown with no translate button when there is no translation, when
            // it equals the original, or when it is already in the player's language.
            if (string.IsNullOrEmpty(aw.m_translate_content) || aw.m_translate_content == aw.m_content || aw.m_raw_language == UserData.GetLanguageId())
            {
                m_ui_container[tran]["content_lb"].text = aw.m_content;
                bottom_ut["translate_root"].active = false;
            }
            else if (m_translate_turn_on)
            {
                if (!m_no_translate_table.ContainsKey(aw.m_msg_id))
                {
                    m_ui_container[tran]["content_lb"].text = aw.m_translate_content;
                    bottom_ut["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(aw.m_raw_language));
                }
                else
                {
                    m_ui_container[tran]["content_lb"].text = aw.m_content;
                    bottom_ut["translate_root"]["translate_desc"].text =  DocmData.GetLabel(28311);
                }
            }
            else
            {
                if (m_no_translate_table.ContainsKey(aw.m_msg_id))
                {
                    m_ui_container[tran]["content_lb"].text = aw.m_translate_content;
                    bottom_ut["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(28310, GetLanguageName(aw.m_raw_language));
                }
                else
                {
                    m_ui_container[tran]["content_lb"].text = aw.m_content;
                    bottom_ut["translate_root"]["translate_desc"].text = DocmData.GetLabel(28311);
                }
            }
        }
        else
        {
            m_ui_container[tran]["content_lb"].text = aw.m_content;
        }
        // Elapsed time is game time minus the message time, in seconds.
        html_ut["champion_daycount_desc"].text = Util.TimeToFormatString((int)(TimerManager.GameTime() - (long)aw.m_time));
        UiUtil.SetWidgetUpDown(m_ui_container[tran]["content_lb"].transform, bottom_ut.transform, 0, true);
        // Both sprites are hidden while info_root is measured and turned back on after the resize.
        m_ui_container[tran]["bg_sp"].active = false;
        m_ui_container[tran]["top_sp"].active = false;
        Bounds content_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[tran]["info_root"].transform);
        Vector2 bg_size = m_ui_container[tran]["bg_sp"].tex_size;
        Vector3 bg_pos;
        // The background is 26 taller than the content and centered on it. For example, content
        // 100 tall centered at −50 gives a background 126 tall at y −50.
        bg_size.y = content_bounds.size.y + 26;
        m_ui_container[tran]["bg_sp"].tex_size = bg_size;
        bg_pos = m_ui_container[tran]["bg_sp"].transform.localPosition;
        bg_pos.y = content_bounds.center.y;
        m_ui_container[tran]["bg_sp"].transform.localPosition = bg_pos;
        m_ui_container[tran]["bg_sp"].active = true;
        m_ui_container[tran]["top_sp"].active = aw.m_is_top;
        UiUtil.SetShadowItemDepth(m_ui_container[tran]["bg_sp"].transform, idx);
    }

    /// <summary>
    /// Leaving the page resets all translate choices, so every message starts at its default next
    /// time.
    /// </summary>
    void view_alliance_comment_page_back_btn(Hashtable map)
    {
        m_no_translate_table.Clear();
    }

    /// <summary>
    /// When init is true, only the page shell shows, with its content hidden. Otherwise the map
    /// must carry apply_list, re_pos and is_all_select, and the applicant list is drawn.
    /// </summary>
    void view_alliance_request_btn(Hashtable map)
    {
        bool init_odd = (bool)map["init"];
        m_alliance_tab_group.SetTab(m_ui_container["request_page"].transform);
        m_ui_container["request_page_title"].text = DocmData.GetLabel(28100);
        m_ui_container["request_page"]["title_info"]["all_select_status"].active = false;
        if (init_odd)
        {
            m_ui_container["request_page"]["content"].active = false;
        }
        else
        {
            m_apply_list = (List<PlayerBrief>)map["apply_list"];
            bool re_pos = (bool)map["re_pos"];
            bool is_all_select = (bool)map["is_all_select"];
            if (m_apply_list.Count > 0)
            {
                m_ui_container["request_page"]["no_request_lb"].active = false;
                m_ui_container["request_page"]["request_list_panel"].active = true;
                m_apply_obj_list.GopInstantiate(m_apply_list.Count, ref m_apply_tran_list, re_pos);
                for (int i = 0; i < m_apply_list.Count; i++)
                {
                    PlayerBrief apply_player = m_apply_list[i];
                    Transform tran = m_apply_tran_list[i];
                    // The name encodes the user id and user name for the item's handlers; the name
                    // shown on the item is capped at 10.
                    tran.name = Util.AddParam(apply_player.m_user_id) + Util.AddParam(apply_player.m_user_name) + "alliance_apply_item";
                    m_ui_container[tran]["name_desc"].text = UiUtil.ConstrainStringSafe(apply_player.m_user_name, 10, true);
                    m_ui_container[tran]["level_desc"].text = apply_player.m_level.ToString();
                    m_ui_container[tran]["force_desc"].text = Util.LongValueToCommaString(apply_player.m_force);
                    // Every item starts in the select state given by is_all_select.
                    m_ui_container[tran]["select_status"].active = is_all_select;
                    m_ui_container[tran]["unselect_status"].active = !is_all_select;
                    UiUtil.SetShadowItemDepth(m_ui_container[tran]["item_bg"].transform, i);
                }
            }
            else
            {
                m_ui_container["request_page"]["request_list_panel"].active = false;
            }
        }
    }

    /// <summary>
    /// Flips one applicant's selected state; the overall all-select indicator comes from the map
    /// rather than from a count of the items.
    /// </summary>
    void view__d__d_alliance_apply_item(Hashtable map)
    {
        Transform tran = (Transform)map["trans"];
        bool is_all_select = (bool)map["is_all_select"];
        m_ui_container[tran]["select_status"].active = !m_ui_container[tran]["select_status"].active;
        m_ui_container[tran]["unselect_status"].active = !m_ui_container[tran]["unselect_status"].active;
        m_ui_container["request_page"]["all_select_status"].active = is_all_select;
        m_ui_container["request_page"]["all_unselect_status"].active = !is_all_select;
    }

    /// <summary>
    /// Sets every applicant item and the overall indicator to the same state.
    /// </summary>
    void view_all_click_under_btn(Hashtable map)
    {
        bool is_all_select = (bool)map["is_all_select"];
        m_ui_container["request_page"]["all_select_status"].active = is_all_select;
        m_ui_container["request_page"]["all_unselect_status"].active = !is_all_select;
        foreach (Transform tran in m_apply_tran_list)
        {
            m_ui_container[tran]["select_status"].active = is_all_select;
            m_ui_container[tran]["unselect_status"].active = !is_all_select;
        }
    }

    /// <summary>
    /// The labels change only when the map reports need_verify: off shows while verification is
    /// needed.
    /// </summary>
    void view_auto_approve_btn(Hashtable map)
    {
        if (map.ContainsKey("need_verify"))
        {
            bool need_check = (bool)map["need_verify"];
            UITransform approve_ut = m_ui_container["chancellor_people_in_alliance_tab"]["auto_approve_btn"];
            approve_ut["off_lb"].active = need_check;
            approve_ut["on_lb"].active = !need_check;
        }
    }

    /// <summary>
    /// Scrolls the main page camera so that the named child of the main page comes into view.
    /// </summary>
    public void PreviewResearchItem(string item_id)
    {
        CameraView camera_view = m_camera_view;
        Transform target_trans = m_ui_container["alliance_main_page"][item_id].transform;
        camera_view.LookAtVertical(target_trans);
    }

    /// <summary>
    /// Returns the language name, or an empty string when there is no entry for the id.
    /// </summary>
    public string GetLanguageName(int id)
    {
        string name = string.Empty;
        DocmBaseData.Lang doc_lang = default(DocmBaseData.Lang);
        if (DocmData.TryLangById(id, ref doc_lang))
        {
            name = doc_lang.name;
        }
        return name;
    }
}
