/*
 * Drives the hero detail window: it shows a hero's equipment slots, status (normal, marching, dead
 * or captured), energy and experience, a list of experience items to buy, and two skill trees.
 * Each view_* coroutine takes a Hashtable of parameters, stores what it receives in the m_*
 * fields, fills widgets looked up by name through m_ui_container, and ends in one step with yield
 * break. view_open turns its status parameter into a page action broadcast through SetPage, and
 * several handlers broadcast the hero page action again to rebuild that page. Energy and capture
 * countdowns refresh once per second through InvokeRepeating and cancel themselves when their
 * widgets are inactive or their time runs out. The skill-tree handlers share
 * m_skill_tree_tab_status: 2 selects the normal tree and any other value selects the monster tree.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 武将详情界面
 * */
public class HeroView : WindowBaseView
{
    /// <summary>
    /// Four states for the equipment group, numbered from 0 in declaration order.
    /// </summary>
    private enum EQUIP_GROUP_STATUS
    {
        display = 0,
        hide,
        reset_hide,
        reset_display
    }
    /// <summary>
    /// Found on the window's own transform in view_init; when it is null, view_back_btn hides the
    /// window directly instead of playing the tween backwards.
    /// </summary>
    private UIPlayTween play_tween;

    //界面当前数据
    private DragonDetail m_dragon_detail;
    /// <summary>
    /// Fields that hold the data most recently received by the view_* handlers, so later refreshes
    /// and timers can read it without new parameters.
    /// </summary>
    private HeroSkillDetail m_skill_detail;
    /// <summary>
    /// The revive item shown on the dead-status panel. It is only set when the hero page parameters
    /// include "item", and it keeps its previous value otherwise.
    /// </summary>
    private Item m_item;
    private List<Item> m_item_list;
    /// <summary>
    /// The last skill list received for each tree. view_skill_tab_btn and
    /// view_monster_skill_tab_btn each replace one of them as a whole.
    /// </summary>
    private List<HeroSkillBrief> m_normal_skill_brief;
    private List<HeroSkillBrief> m_monster_skill_brief;
    /// <summary>
    /// Which skill tree is shown. view_skill_tab_btn sets 2 and view_monster_skill_tab_btn sets 1,
    /// and view_refresh_skill_point and view_hero_skill_tree_page branch on whether it equals 2.
    /// </summary>
    private int m_skill_tree_tab_status = 0;
    /// <summary>
    /// Remaining points per tree, taken from the page parameters or from the first skill brief of a
    /// refresh.
    /// </summary>
    private int m_skill_remain_point = 0;
    private int m_monster_remain_point = 0;

    #region 属性
    //武将武装组
    private Vector3 m_equip_group_display_pos = new Vector3(320, 0, 0);
    /// <summary>
    /// Starts equal to the display position; view_init replaces it with a device-dependent value.
    /// </summary>
    private Vector3 m_equip_group_hide_pos = new Vector3(320, 0, 0);

    /// <summary>
    /// Tab groups are registered in view_init. Calling SetTab on a transform selects that transform
    /// among the group's registered tabs.
    /// </summary>
    private TabGroup m_page_tab_root = new TabGroup();
    private TabGroup m_hero_point_tab = new TabGroup();
    private TabGroup m_hero_tree_tab = new TabGroup();
    //3D界面Model
    private CameraView m_skill_tree_camera_view = new CameraView();
    private CameraView m_monster_skill_tree_camera_view = new CameraView();

    /// <summary>
    /// Name suffixes. A widget name is built by putting an index or id, passed through AddParam, in
    /// front of one of these suffixes.
    /// </summary>
    private string gem_item_name = "_gem_item";
    private string skill_tree_name = "tech_item";
    /// <summary>
    /// Pages the buy-experience rows; view_hero_buy_experience_page sets its maximum index to the
    /// item count.
    /// </summary>
    private InstantianObjList m_exp_item_list = new InstantianObjList();
    private string equipments_name = "equipment_item";

    private List<DragonEquip> m_dragon_equip_list = new List<DragonEquip>();

    /// <summary>
    /// Rebuilt as an empty dictionary on every SetEquipmentsInfo call.
    /// </summary>
    private Dictionary<Transform, DragonSvrEquipment> m_weared_soul_equips = new Dictionary<Transform, DragonSvrEquipment>();

    #endregion

    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init, which must run before any
    /// handler indexes the container with these names.
    /// </summary>
    private static string[] needAddWidgetObj = { 
        "hero_page" ,"hero_select_equipment_page" , "hero_skill_tree_scroll_view" , 
        "hero_monster_skill_tree_scroll_view","hero_big_icon","hero_big_icon_bg" , 
        "hero_show_status","dragon_exp_root","hero_buy_experience_list_panel" , 
        "hero_buy_experience_list_root" , "level_progress_info","hero_skill_tree_tab" ,
        "hero_monster_skill_tree_tab" ,"hero_skill_root" , "hero_monster_root" ,
        "max_level_status","normal_level_status","have_point_status" , 
        "no_point_status" , "question_btn" , "show_marching_status" , "item_status"
    };

    /// <summary>
    /// One-time setup. It must run before view_open, because it prepares the widget container and
    /// registers the tab transforms that later SetTab calls choose among.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        // May be null when the window has no UIPlayTween component.
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_ui_container.Prepare(needAddWidgetObj);
        m_page_tab_root.AddTab(m_ui_container["hero_page"].transform);
        m_hero_point_tab.AddTab(m_ui_container["have_point_status"].transform);
        m_hero_point_tab.AddTab(m_ui_container["no_point_status"].transform);
        m_hero_tree_tab.AddTab(m_ui_container["hero_skill_tree_tab"].transform);
        m_hero_tree_tab.AddTab(m_ui_container["hero_monster_skill_tree_tab"].transform);
        // Fixed window depth for this window.
        window_depth = 4;
        //调整窗口大小
        if (Util.IsIpad())
        {
            // iPad layouts use a smaller hide offset than other devices.
            m_equip_group_hide_pos = new Vector3(410, 0, 0);
        }
        else
        {
            //两边151借位,320位移  431-320=111,两边111
            m_equip_group_hide_pos = new Vector3(431, 0, 0);
        }
    }

    /// <summary>
    /// Opens the window and selects the first page from map["status"], which defaults to 0 when the
    /// key is missing. Statuses 1, 2 and 3 copy one parameter into a fresh map: 1 copies "pos", and
    /// 2 and 3 copy "re_pos". SetPage then routes 2 to the buy-experience page and every other
    /// value to the hero page.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        // Missing status defaults to 0, so the plain hero page is shown with an empty parameter
        // map.
        int status = 0;
        if(map.ContainsKey("status"))
            status = (int)map["status"];

		Hashtable hash_map = new Hashtable();
        if (status == 1)
        {
            if (map.ContainsKey("pos"))
            {
                // The cast requires "pos" to be a boxed int; a value of another type throws
                // InvalidCastException.
                int pos = (int)map["pos"];
                // Clear runs before Add, so the map holds only the single copied key.
                // Hashtable.Add would throw on a duplicate key.
                hash_map.Clear();
                hash_map.Add("pos", pos);
            }
        }
        else if (status == 2)
        {
            if (map.ContainsKey("re_pos"))
            {
                bool re_pos = (bool)map["re_pos"];
                hash_map.Clear();
                hash_map.Add("re_pos", re_pos);
            }
        }
        else if (status == 3)
        {
            if (map.ContainsKey("re_pos"))
            {
                bool re_pos = (bool)map["re_pos"];
                hash_map.Clear();
                hash_map.Add("re_pos", re_pos);
            }
        }
            // Broadcast before the open-end message below, so page setup is requested before
            // listeners learn the open has finished.
            SetPage(status, hash_map);

        Hashtable temp = new Hashtable();
        // The plugin name is the transform name with WindowManager.WINDOW_END removed. The same
        // string prefixes the ":action_open:end" message.
        temp.Add("plugin", m_trans.name.Replace(WindowManager.WINDOW_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(WindowManager.WINDOW_END, string.Empty) + ":action_open:end", temp);
        yield break;
    }

    /// <summary>
    /// Hides the window at once and then announces ":action_close:end" under the same plugin-name
    /// scheme as view_open.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = false;

        //通知关闭完成
        Hashtable temp = new Hashtable();
        temp.Add("plugin", m_trans.name.Replace(WindowManager.WINDOW_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(WindowManager.WINDOW_END, string.Empty) + ":action_close:end", temp);
        yield break;
    }
    /// <summary>
    /// Back button: plays the window tween in reverse when one exists; otherwise it just
    /// deactivates the window.
    /// </summary>
    private IEnumerator view_back_btn(Hashtable hash_param)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }
    #region hero page
    /// <summary>
    /// Switches to the hero page and, only if "hero_detail" is present, stores the hero, its
    /// equipment list and the optional revive item, then fills the equipment slots and the status
    /// panels. Without "hero_detail" only the tab switch happens.
    /// </summary>
    private IEnumerator view_hero_page(Hashtable hash_param)
    {
        m_page_tab_root.SetTab(m_ui_container["hero_page"].transform);
        if (!hash_param.ContainsKey("hero_detail"))
        {
            yield break;
        }
        m_dragon_detail = (DragonDetail)hash_param["hero_detail"];
        // Read without a key check. When the key is absent the indexer returns null, and
        // SetEquipmentsInfo then fails on .Count.
        m_dragon_equip_list = (List<DragonEquip>)hash_param["hero_equip_list"];
        if (hash_param.ContainsKey("item"))
        {
            m_item = (Item)hash_param["item"];
        }

        //武装信息
        SetEquipmentsInfo();

        //武将状态
        SetHeroInfo();

        yield break;
    }
    /// <summary>
    /// Fills one slot widget per DragonEquip, named from the slot position plus "equipment_item". A
    /// position status of 0 means equipped, 1 means empty, and anything else shows the lock tab.
    /// The empty-slot hint is only computed when the hero's user id matches the current user;
    /// otherwise the hint is hidden.
    /// </summary>
    private void SetEquipmentsInfo()
    {
        bool is_self = m_dragon_detail.m_user_id == UserData.GetUserId() ? true : false;

        m_weared_soul_equips = new Dictionary<Transform, DragonSvrEquipment>();
        UITransform trans;
        for (int i = 0; i < m_dragon_equip_list.Count; i++)
        {
            DragonEquip equip = m_dragon_equip_list[i];
            DragonEquipPos pos = equip.m_equip_pos;
            // The slot widget is picked by the equipment position, not by list order, so list
            // order does not affect layout.
            trans = m_ui_container[pos.m_pos.AddParam() + equipments_name];
            //显示配置
            if (pos.m_status == 0)
            {
                //有装备，并且点击去详细查看装备信息
                DragonSvrEquipment svc_equip = m_dragon_equip_list[i].m_svr_equip;
                // Icon data comes from the static game-equipment table keyed by the server
                // equipment id; quality art comes from the equipment level.
                GameEquipment dd_equip = EquipmentModel.GetGameEquipment(svc_equip.m_id);
                trans["equipment_status"].SetTab();
                trans["equipment_status"]["item_icon"].icon = dd_equip.m_baisc.m_icon_name;
                trans["equipment_status"]["item_quality"].icon = DataUtil.GetIconName(
                                    ICON_TYPE.SOUL_QUALITY, svc_equip.m_level);

                // At most three gem slots are filled even when the crystal list is longer. Slots
                // past a shorter list are left untouched, so they keep whatever they showed
                // before.
                for (int j = 0; j < svc_equip.m_crystal_list.Count && j < 3; j++)
                {
                    string temp_str = j.AddParam() + gem_item_name;
                    Matter m = svc_equip.m_crystal_list[j];
                    // A crystal id of -1 marks an empty socket, so its icon is hidden rather than
                    // given a name.
                    if (m.m_id == -1)
                    {
                        trans["equipment_status"]["bottom_gem_info"][temp_str]["icon"].active = false;
                    }
                    else
                    {
                        trans["equipment_status"]["bottom_gem_info"][temp_str]["icon"].active = true;
                        trans["equipment_status"]["bottom_gem_info"][temp_str]["icon"].icon = m.m_icon_name;
                    }
                }
            }
            else if (pos.m_status == 1)
            {
                //没有装备
                trans["no_equipment_status"].SetTab();
                // An empty slot shows the default art for its position type.
                trans["no_equipment_status"]["item_icon"].icon = DataUtil.GetIconName(ICON_TYPE.EUIPMENT_DEFAULT_TYPE, pos.m_pos);

                if (is_self)
                {
                    // For the player's own hero, the hint shows when EquipmentModel reports more
                    // equipment of this slot type.
                    bool has_more_equip = EquipmentModel.HasMoreEquipByType(pos.m_pos);
                    trans["no_equipment_status"]["has_equip_status"].active = has_more_equip;
                }
                else
                    trans["no_equipment_status"]["has_equip_status"].active = false;

            }
            else
            {
                //锁定未开启
                trans["lock_status"].SetTab();
            }
        }
    }
    /// <summary>
    /// Refreshes only the equipment slots, and only while the hero page widget is active, so an
    /// update that arrives while another page is shown is ignored.
    /// </summary>
    private IEnumerator view_refresh_hero_equips(Hashtable hash_param)
    {
        if (m_ui_container["hero_page"].active == false)
        {
            yield break;
        }
        if (!hash_param.ContainsKey("hero_detail"))
        {
            yield break;
        }
        m_dragon_detail = (DragonDetail)hash_param["hero_detail"];
        m_dragon_equip_list = (List<DragonEquip>)hash_param["hero_equip_list"];
        //武装信息
        SetEquipmentsInfo();
        yield break;
    }
    /// <summary>
    /// Basic info and energy are always refreshed. The status tab is chosen from m_status: 0
    /// normal, 1 marching, 2 dead, and 3 to 5 captured. Any other value leaves the status tab as it
    /// was.
    /// </summary>
    private void SetHeroInfo()
    {
        SetHeroBasicInfo();

        //武将体力
        SetHeroEnergy();

        switch (m_dragon_detail.m_status)
        {
            case 2:
                m_ui_container["hero_show_status"]["show_dead_status"].SetTab();
                SetHeroDeadStatus();
                break;
            // Statuses 3, 4 and 5 share the captured panel. SetHeroReleaseStatus tells them apart.
            case 3:
            case 4:
            case 5:
                m_ui_container["hero_show_status"]["show_captured_status"].SetTab();
                SetHeroReleaseStatus();
                break;
            case 0:
                m_ui_container["hero_show_status"]["show_normal_status"].SetTab();
                break;
            case 1:
                m_ui_container["hero_show_status"]["show_marching_status"].SetTab();
                SetHeroMarchingStatus();
                break;
        }
        m_ui_container["question_btn"].active = true;

    }
    /// <summary>
    /// Shows current and maximum energy, the fill ratio and, when not full, the time left until
    /// recovery. It then starts a one-second repeating UpdateHeroEnergy so the bar keeps ticking
    /// while energy is below maximum.
    /// </summary>
    private void SetHeroEnergy()
    {
        //武将体力图标
        m_ui_container["hero_page"]["energy_progress_info"]["energy_icon"].icon =
            DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 77); ;

        int hero_max_energy = UserData.GetHeroMaxEnergy();
        int hero_energy = UserData.GetHeroEnergy();
        // Energy above the maximum is clamped for display. For example, 150 of 100 shows as
        // 100/100 with ratio 1.
        hero_energy = hero_energy <= hero_max_energy ? hero_energy : hero_max_energy;
        float ratio = hero_energy * 1.0f / hero_max_energy;
        Transform temp_trans = m_ui_container["hero_page"]["energy_progress_bar"]["energy_num_desc"].transform;
        m_ui_container[temp_trans].text = DocmData.GetEscLabel(8, hero_energy.LongValueToCommaString() + "&" + hero_max_energy.LongValueToCommaString());
        m_ui_container["hero_page"]["energy_progress_bar"].sliderValue = ratio;
        // Seconds until recovery, clamped at zero. For example, a recovery time of 1000 and a game
        // time of 940 gives 60; a game time of 1010 gives 0.
        long recovery_time = UserData.GetEnergyRecoveryTime() < TimerManager.GameTime() ?
            0 : (UserData.GetEnergyRecoveryTime() - TimerManager.GameTime());
        // At full energy the number label is centred and the timer is hidden; otherwise the label
        // moves to the left anchor to make room for the countdown.
        if (hero_energy >= hero_max_energy)
        {
            temp_trans.localPosition = m_ui_container["energy_progress_bar"]["progress_center"].transform.localPosition;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].active = false;
        }
        else
        {
            temp_trans.localPosition = m_ui_container["energy_progress_bar"]["progress_left"].transform.localPosition;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].active = true;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].text = Util.SecToDHMS(recovery_time);
        }
        if (hero_energy < hero_max_energy)
        {
            // InvokeRepeating schedules another repetition on every call, so any earlier schedule
            // is cancelled first and only one timer runs.
            CancelInvoke("UpdateHeroEnergy");
            InvokeRepeating("UpdateHeroEnergy", 1.0f, 1.0f);
        }
    }
    //更新体力
    private void UpdateHeroEnergy()
    {
        // Stops the timer once the energy bar is inactive, for example after the page changes or
        // the window closes.
        if (m_ui_container["hero_page"]["energy_progress_bar"].active == false)
        {
            CancelInvoke("UpdateHeroEnergy");
            return;
        }
        int hero_max_energy = UserData.GetHeroMaxEnergy();
        int hero_energy = UserData.GetHeroEnergy();
        hero_energy = hero_energy <= hero_max_energy ? hero_energy : hero_max_energy;
        float ratio = hero_energy * 1.0f / hero_max_energy;
        Transform temp_trans = m_ui_container["hero_page"]["energy_progress_bar"]["energy_num_desc"].transform;
        m_ui_container[temp_trans].text = DocmData.GetEscLabel(8, hero_energy.LongValueToCommaString() + "&" + hero_max_energy.LongValueToCommaString());
        m_ui_container["hero_page"]["energy_progress_bar"].sliderValue = ratio;
        long recovery_time = UserData.GetEnergyRecoveryTime() < TimerManager.GameTime() ?
            0 : (UserData.GetEnergyRecoveryTime() - TimerManager.GameTime());
        // Repeats SetHeroEnergy's layout each second, taking the anchor positions from the
        // container's top-level "progress_center" and "progress_left" entries.
        if (hero_energy >= hero_max_energy)
        {
            temp_trans.localPosition = m_ui_container["progress_center"].transform.localPosition;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].active = false;
        }
        else
        {
            temp_trans.localPosition = m_ui_container["progress_left"].transform.localPosition;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].active = true;
            m_ui_container["hero_page"]["energy_progress_bar"]["energy_time_desc"].text = Util.SecToDHMS(recovery_time);
        }
        // Stops ticking once energy reaches the maximum; SetHeroEnergy starts it again the next
        // time energy is below maximum.
        if (hero_energy >= hero_max_energy)
        {
            CancelInvoke("UpdateHeroEnergy");
        }
    }
    /// <summary>
    /// The marching panel shows the target server id and the x and y of the target position,
    /// converted from the hero's target position id by IntToCoord.
    /// </summary>
    private void SetHeroMarchingStatus()
    {
        int server_id = UserData.GetServerId();
        m_ui_container["show_marching_status"]["bg"].icon =
            DataUtil.GetIconName(ICON_TYPE.REPORT_STATUS, 32);
        Coord coord = m_dragon_detail.m_target_pos_id.IntToCoord();
        m_ui_container["show_marching_status"]["march_target_desc"].text =
            DocmData.GetEscLabel(86, m_dragon_detail.m_target_sid + "&" + coord.m_x + "&" + coord.m_y);
    }
    /// <summary>
    /// Fills the captured panel with the captor's name, captor location and a substate. Status 3
    /// shows only a label. Status 4 counts down from join time to can-kill time, and status 5 from
    /// can-kill time to auto-release time; both start a one-second RefreshHeroReleaseInfo timer.
    /// </summary>
    private void SetHeroReleaseStatus()
    {
        HeroCaptorBrief captor = m_dragon_detail.m_hero_captor_brief;
        string playerName = string.Empty;
        if (string.IsNullOrEmpty(captor.m_alliance_nickname))
        {
            playerName = captor.m_playr_name;
        }
        else
        {
            playerName = DocmData.GetEscLabel(46057, captor.m_alliance_nickname + "&" + captor.m_playr_name);
        }
        // The label shows this GetFullUserName result, which is given the captor's name, ksid and
        // alliance nickname, plus a flag that is true when the nickname is not empty.
        playerName = DataUtil.GetFullUserName(captor.m_playr_name, captor.m_ksid, captor.m_alliance_nickname, !string.IsNullOrEmpty(captor.m_alliance_nickname));

        m_ui_container["show_captured_status"]["captured_by_desc"].text = playerName;

        m_ui_container["show_captured_status"]["status_icon"].icon =
            DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 26);
        m_ui_container["show_captured_status"]["status_icon"].limit_tex_size = 600f;
        // The captor position comes from CityModel.IdToCoord, not from the IntToCoord extension
        // used for marching.
        Coord temp_coord = CityModel.IdToCoord(m_dragon_detail.m_hero_captor_brief.m_pos_id);
        m_ui_container["show_captured_status"]["captured_by_position_desc"].text =
            DocmData.GetEscLabel(86, m_dragon_detail.m_hero_captor_brief.m_sid + "&" + temp_coord.m_x + "&" + temp_coord.m_y);

        long temp_left_time = 0;
        float temp_percent = 0f;
        switch (m_dragon_detail.m_status)
        {
            case 3:
                m_ui_container["show_captured_status"]["captured_status_root"]["marching_root"].SetTab();
                m_ui_container["show_captured_status"]["captured_status_root"]["marching_root"]["status_desc"].text =
                    DocmData.GetLabel(61011);
                break;
            case 4:
                m_ui_container["show_captured_status"]["captured_status_root"]["killed_root"].SetTab();
                m_ui_container["show_captured_status"]["captured_status_root"]["killed_root"]["status_desc"].text =
                    DocmData.GetLabel(55022);
                // Remaining time is clamped at 0 so the label never shows a negative countdown.
                temp_left_time = captor.m_can_kill_time - TimerManager.GameTime();
                if (temp_left_time < 0)
                {
                    temp_left_time = 0;
                }
                m_ui_container["show_captured_status"]["progress_bar"].text = Util.SecToDHMS(temp_left_time);
                // Elapsed share of the join to can-kill window. For example, join 1000, can-kill
                // 1600 and now 1300 gives 300/600 = 0.5.
                temp_percent = (TimerManager.GameTime() - captor.m_join_time) * 1.0f / (captor.m_can_kill_time - captor.m_join_time);
                m_ui_container["show_captured_status"]["killed_root"]["progress_bar"].sliderValue = temp_percent;
                // Cancelled before rescheduling so a repeated page refresh does not stack timers.
                CancelInvoke("RefreshHeroReleaseInfo");
                InvokeRepeating("RefreshHeroReleaseInfo", 1.0f, 1.0f);
                break;
            case 5:
                m_ui_container["show_captured_status"]["captured_status_root"]["killed_root"].SetTab();
                m_ui_container["show_captured_status"]["captured_status_root"]["killed_root"]["status_desc"].text =
                    DocmData.GetLabel(55023);
                temp_left_time = captor.m_auto_release_time - TimerManager.GameTime();
                if (temp_left_time < 0)
                {
                    temp_left_time = 0;
                }
                m_ui_container["show_captured_status"]["progress_bar"].text = Util.SecToDHMS(temp_left_time);
                // Elapsed share of the can-kill to auto-release window. For example, can-kill
                // 1600, release 2200 and now 1900 gives 0.5.
                temp_percent = (TimerManager.GameTime() - captor.m_can_kill_time) * 1.0f / (captor.m_auto_release_time - captor.m_can_kill_time);
                m_ui_container["show_captured_status"]["killed_root"]["progress_bar"].sliderValue = temp_percent;
                CancelInvoke("RefreshHeroReleaseInfo");
                InvokeRepeating("RefreshHeroReleaseInfo", 1.0f, 1.0f);
                break;
        }
    }
    /// <summary>
    /// Each second, recomputes the countdown and progress for status 4 or 5 from m_dragon_detail
    /// and the game clock. It stops when the captured panel is inactive.
    /// </summary>
    private void RefreshHeroReleaseInfo()
    {
        if (m_ui_container["hero_page"]["show_captured_status"].active == false )
        {
            CancelInvoke("RefreshHeroReleaseInfo");
            return;
        }
        long temp_left_time = 0;
        long temp_total_time = 0;
        float temp_percent = 0f;
        HeroCaptorBrief captor = m_dragon_detail.m_hero_captor_brief;
        if (m_dragon_detail.m_status == 4)
        {
            //可以被截杀
            temp_left_time = captor.m_can_kill_time - TimerManager.GameTime();
            temp_total_time = captor.m_can_kill_time - captor.m_join_time;
        }
        else if (m_dragon_detail.m_status == 5)
        {
            //自动释放
            temp_left_time = captor.m_auto_release_time - TimerManager.GameTime();
            temp_total_time = captor.m_auto_release_time - captor.m_can_kill_time;
        }
        // When time has run out, or when the status is no longer 4 or 5 so the left time stays 0,
        // the timer stops and the hero page action is broadcast to rebuild the page with fresh
        // state.
        if (temp_left_time <= 0)
        {
            CancelInvoke("RefreshHeroReleaseInfo");
            MsgManager.Broadcast(MsgHelper.Action("Hero", "action_hero_page"), new Hashtable());
            return;
        }
        m_ui_container["show_captured_status"]["killed_root"]["progress_bar"].text = Util.SecToDHMS(temp_left_time);
        // Progress is elapsed over total. For example, total 600 and 300 left gives (600-300)/600
        // = 0.5.
        m_ui_container["show_captured_status"]["killed_root"]["progress_bar"].sliderValue = (temp_total_time-temp_left_time)*1.0f/temp_total_time;

    }
    /// <summary>
    /// The dead panel either shows how many revive items are owned or, when none are owned, the
    /// revive button with the item price. It reads m_item, so it relies on the page parameters
    /// having supplied "item".
    /// </summary>
    private void SetHeroDeadStatus()
    {
        //武将状态图标
        m_ui_container["show_dead_status"]["status_icon"].icon =
            DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 9); ;
        m_ui_container["show_dead_status"]["status_icon"].limit_tex_size = 600f;

        if (m_item.m_own > 0)
        {
            m_ui_container["item_status"]["have_item_status"].SetTab();
            m_ui_container["item_status"]["have_item_status"]["item_desc"].text = m_item.m_own.ToString();
        }
        else
        {
            m_ui_container["item_status"]["not_have_item_status"].SetTab();
            m_ui_container["item_status"]["not_have_item_status"]["instant_revive_btn"]["sp_info"]["gem_desc"].text = m_item.m_price.ToString();
            DataUtil.SetBtnInnerInfo(m_ui_container["item_status"]["not_have_item_status"]["instant_revive_btn"]["sp_info"].transform);
        }
    }

    /// <summary>
    /// Fills the name, level and experience bar. At or above the top level the bar is full and the
    /// add-experience button is hidden. For statuses 2 to 5 the bar shows progress but the button
    /// is hidden. In all other cases the button is shown.
    /// </summary>
    private void SetHeroBasicInfo()
    {
        m_ui_container["hero_info_root"]["info_root"]["hero_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 129); ;
        m_ui_container["hero_info_root"]["info_root"]["name_desc"].text = m_dragon_detail.m_name;
        m_ui_container["hero_info_root"]["info_root"]["lv_desc"].text = m_dragon_detail.m_level.ToString();

        IconCtrl.LoadIcon(m_ui_container["dragon_exp_root"]["bg_down_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 49));
        IconCtrl.LoadIcon(m_ui_container["window_top_root"]["title_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 50));
        IconCtrl.LoadIcon(m_ui_container["window_top_root"]["title_b_left"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 50));
        IconCtrl.LoadIcon(m_ui_container["dragon_exp_root"]["bg_top"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 53));

        // The top-level check comes first, so a top-level hero never reaches the status branches.
        if (m_dragon_detail.m_level >= m_dragon_detail.m_top_level)
        {
            m_ui_container["dragon_exp_root"]["exp_progress_bar"].text = DocmData.GetLabel(47000);//"英雄已达最高等级";
            m_ui_container["dragon_exp_root"]["exp_progress_bar"].sliderValue = 1f;
            //暂时隐藏
            m_ui_container["dragon_exp_root"]["add_exp_btn"].active = false;
            
        }
        else if (m_dragon_detail.m_status == 4 || m_dragon_detail.m_status == 5 ||
            m_dragon_detail.m_status == 2 || m_dragon_detail.m_status == 3)
        {
            m_ui_container["dragon_exp_root"]["exp_progress_bar"].text = DocmData.GetEscLabel(8, 
                m_dragon_detail.m_cur_level_exp.LongValueToCommaString() + "&" + m_dragon_detail.m_next_level_exp.LongValueToCommaString());
            // A next-level requirement of 0 gives an empty bar instead of a float division by
            // zero.
            if (m_dragon_detail.m_next_level_exp == 0)
            {
                m_ui_container["dragon_exp_root"]["exp_progress_bar"].sliderValue = 0f;
            }
            else
            {
                m_ui_container["dragon_exp_root"]["exp_progress_bar"].sliderValue =
                    m_dragon_detail.m_cur_level_exp * 1.0f / m_dragon_detail.m_next_level_exp;
            }
            m_ui_container["dragon_exp_root"]["add_exp_btn"].active = false;
        }
        else
        {
            m_ui_container["dragon_exp_root"]["exp_progress_bar"].text = DocmData.GetEscLabel(8,
                m_dragon_detail.m_cur_level_exp.LongValueToCommaString() + "&" + m_dragon_detail.m_next_level_exp.LongValueToCommaString());
            if (m_dragon_detail.m_next_level_exp == 0)
            {
                m_ui_container["dragon_exp_root"]["exp_progress_bar"].sliderValue = 0f;
            }
            else
            {
                m_ui_container["dragon_exp_root"]["exp_progress_bar"].sliderValue =
                    m_dragon_detail.m_cur_level_exp * 1.0f / m_dragon_detail.m_next_level_exp;
            }
            m_ui_container["dragon_exp_root"]["add_exp_btn"].active = true;
        }
    }
    #endregion
    /// <summary>
    /// Placeholder page handler: it does nothing and ends immediately.
    /// </summary>
    private IEnumerator view_hero_select_equipment_page(Hashtable hash_param)
    {
        yield break;
    }

    #region hero_buy_exp_page
    /// <summary>
    /// Shows the buy-experience page and the level progress, then sizes the item list to
    /// m_item_list. For a hero at or above the top level it returns before the progress and the
    /// list are set, leaving those widgets unchanged.
    /// </summary>
    private IEnumerator view_hero_buy_experience_page(Hashtable hash_param)
    {
        m_page_tab_root.SetTab(m_ui_container["hero_buy_experience_page"].transform);
        m_item_list = (List<Item>)hash_param["item_list"];
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            // re_pos defaults to true when it is not given and is passed through to the item list.
            re_pos = (bool)hash_param["re_pos"];
        }
        // Read without a key check, so the caller must always supply "hero_detail".
        DragonDetail hero_detail = (DragonDetail)hash_param["hero_detail"];
        if (hero_detail.m_level >= hero_detail.m_top_level)
        {
            yield break;
        }
        if (hero_detail.m_level < hero_detail.m_top_level)
        {
            m_ui_container["level_progress_info"]["level_lb"].text = 
                DocmData.GetEscLabel(6,hero_detail.m_level.ToString());
            m_ui_container["level_progress_info"]["progress_bar"]["count_desc"].text = DocmData.GetEscLabel(8, 
                hero_detail.m_cur_level_exp.LongValueToCommaString() + "&" + hero_detail.m_next_level_exp.LongValueToCommaString());
            // Here a next-level requirement of 0 shows a full bar, unlike SetHeroBasicInfo, which
            // shows it empty.
            if (hero_detail.m_next_level_exp == 0)
            {
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = 1f;
            }
            else
            {
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue =
                    hero_detail.m_cur_level_exp * 1.0f / hero_detail.m_next_level_exp;
            }
        }
        // Gives the item list the item count and the re_pos flag; rows are filled through
        // SetExpItemValue.
        m_exp_item_list.SetLayerMaxIdx(m_item_list.Count, re_pos);
        yield break;
    }
    /// <summary>
    /// Re-runs SetHeroBasicInfo against the stored m_dragon_detail; the parameters are ignored.
    /// </summary>
    private IEnumerator view_refresh_exp_progress(Hashtable hash_param)
    {
        SetHeroBasicInfo();
        yield break;
    }
    #endregion
    //刷新武将技能树信息
    private IEnumerator view_refresh_skill_point(Hashtable hash_param)
    {
        // Updates one skill after a point is spent. The tab status picks the normal tree (2) or
        // the monster tree (any other value), the brief's remaining points update that tree's
        // badge and text, and the reset button shows only when points have been consumed. When
        // "is_unlock" is true the item plays an effect and a sound.
        HeroSkillBrief hero_skill_brief = (HeroSkillBrief)hash_param["hero_skill_brief"];
        bool is_need_anim = (bool)hash_param["is_unlock"];
        Transform item_root = null;
        if (m_skill_tree_tab_status == 2)
        {
            m_skill_remain_point = hero_skill_brief.m_remain_point;
            item_root = m_ui_container["hero_skill_tree_scroll_view"].transform;
            if (hero_skill_brief.m_remain_point > 0)
            {
                m_ui_container["hero_skill_root"]["num_lb"].text = hero_skill_brief.m_remain_point.ToString();
            }
            else
            {
                // The badge is hidden at zero remaining points and is only made visible again by
                // other code.
                m_ui_container["hero_skill_root"].active = false;
            }
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, hero_skill_brief.m_remain_point.ToString());
            if (HeroSkillModel.GetHeroConsumedSkillPoint() == 0)
            {
                m_ui_container[item_root]["reset_skill_btn"].active = false;
            }
            else
            {
                m_ui_container[item_root]["reset_skill_btn"].active = true;
            }
        }
        else
        {
            m_monster_remain_point = hero_skill_brief.m_remain_point;
            item_root = m_ui_container["hero_monster_skill_tree_scroll_view"].transform;
            if (hero_skill_brief.m_remain_point > 0)
            {
                m_ui_container["hero_monster_root"]["num_lb"].text = hero_skill_brief.m_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_monster_root"].active = false;
            }
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, hero_skill_brief.m_remain_point.ToString());
            if (HeroSkillModel.GetMonsterConsumedSkillPoint() == 0)
            {
                m_ui_container[item_root]["reset_skill_btn"].active = false;
            }
            else
            {
                m_ui_container[item_root]["reset_skill_btn"].active = true;
            }
        }



        //连接线控件字典
        Dictionary<string, Transform> line_item_tran_dic = new Dictionary<string, Transform>();

        //不随技能解锁建变化的技能线控件字典
        Dictionary<string, Transform> common_line_item_tran_dic = new Dictionary<string, Transform>();

        Transform line_root = m_ui_container[item_root]["line_wall_tech_tree_sp_root"].transform;
        // Line widgets are sorted by name suffix. Only the dictionary keys are read later, to find
        // line widgets by name, and the stored values are never used.
        for (int i = 0; i < line_root.childCount; i++)
        {
            Transform temp_child = line_root.GetChild(i);
            if (temp_child.name.EndsWith("line_item"))
            {
                // Dictionary.Add throws when two children share a name, so line widget names must
                // be unique under the root.
                line_item_tran_dic.Add(temp_child.name, this.transform);
            }
            else if (temp_child.name.EndsWith("line_item_common"))
            {
                common_line_item_tran_dic.Add(temp_child.name, this.transform);
            }
        }

        // Returns the skill item's transform so the animation root can be toggled on it.
        Transform trans = SetSkillTreeItemValue(hero_skill_brief, item_root, line_item_tran_dic, common_line_item_tran_dic);
        if (is_need_anim)
        {
            MusicManager.Play(Enum_Music.herojiadian.ToString(), false);
            ResourceManager.LoadAnimation(m_ui_container[trans]["status_root"]["anim_root"].transform, "animation/HeroSkill_effect01", null);
            m_ui_container[trans]["status_root"]["anim_root"].active = true;
        }
        else
        {
            m_ui_container[trans]["status_root"]["anim_root"].active = false;
        }
        yield break;
    }
    /// <summary>
    /// Stores the new hero detail only; no widgets are redrawn here.
    /// </summary>
    private IEnumerator view_refresh_hero_name(Hashtable hash_param)
    {
        m_dragon_detail = (DragonDetail)hash_param["hero_detail"];
        yield break;
    }

    private IEnumerator view_refresh_hero_icon(Hashtable hash_param)
    {
        m_dragon_detail = (DragonDetail)hash_param["hero_detail"];
        yield break;
    }
    /// <summary>
    /// Rebuilds the hero page by broadcasting its action, but only while that page is visible.
    /// </summary>
    private IEnumerator view_refresh_hero_status(Hashtable hash_param)
    {
        if (m_ui_container["hero_page"].active == true)
        {
            MsgManager.Broadcast(MsgHelper.Action("Hero", "action_hero_page"), null);
        }
        yield break;
    }

    #region 武将购买经验界面

    /// <summary>
    /// Fills one experience-item row for list index idx; indices past the list are ignored. Owned
    /// items show the owned count; otherwise the row shows the current price from ItemModel.
    /// </summary>
    private void SetExpItemValue(Transform trans, int idx)
    {
        if (idx >= m_item_list.Count)
        {
            return;
        }
        // Prefixes the row's name with the item id, so the row's name carries the id of the item
        // it shows.
        trans.name = m_item_list[idx].m_id.AddParam() + trans.name;
        /*==================================================================
         * 道具图标     	--m_icon_name;
         * 道具等级名称 m_name;
         * 
         * 道具描述     m_desc;
         ==================================================================*/
        m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;
        m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;
        if (m_item_list[idx].m_own > 0)
        {
            m_ui_container[trans]["have_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"].active = false;
            m_ui_container[trans]["have_item_status"]["own_lb"].text =
                DocmData.GetEscLabel(38, m_item_list[idx].m_own.LongValueToCommaString());
        }
        else
        {
            m_ui_container[trans]["have_item_status"].active = false;
            m_ui_container[trans]["buy_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"]["need_lb"].text = ItemModel.GetItemNowPrice(m_item_list[idx].m_id).LongValueToCommaString();
        }
    }

    #endregion

    #region 武将技能树界面

    //武将技能树界面
    private IEnumerator view_hero_skill_tree_page(Hashtable hash_param)
    {
        // Opens the skill tree page, sets the point badges for both trees (hidden when the points
        // are missing or zero), then broadcasts the action for the current tab.
        // m_skill_tree_tab_status keeps its old value when "tab_status" is absent, and any value
        // other than 2, including the initial 0, opens the monster tab.
        m_page_tab_root.SetTab(m_ui_container["hero_skill_tree_page"].transform);

        if (hash_param.ContainsKey("skill_remain_point"))
        {
            m_skill_remain_point = (int)hash_param["skill_remain_point"];
            if (m_skill_remain_point > 0)
            {
                m_ui_container["hero_skill_root"]["num_lb"].text = m_skill_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_skill_root"].active = false;
            }
        }
        else
        {
            m_ui_container["hero_skill_root"].active = false;
        }

        if (hash_param.ContainsKey("monster_remain_point"))
        {
            m_monster_remain_point = (int)hash_param["monster_remain_point"];
            if (m_monster_remain_point > 0)
            {
                m_ui_container["hero_monster_root"]["num_lb"].text = m_monster_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_monster_root"].active = false;
            }
        }
        else
        {
            m_ui_container["hero_monster_root"].active = false;
        }

        if (hash_param.ContainsKey("tab_status"))
        {
            m_skill_tree_tab_status = (int)hash_param["tab_status"];
        }
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        // re_pos defaults to true and is forwarded so the chosen tab handler can pass it on to its
        // camera view.
        Hashtable hash_map = new Hashtable();
        hash_map.Add("re_pos", re_pos);
        if (m_skill_tree_tab_status == 2)
        {
            MsgManager.Broadcast(MsgHelper.Action("Hero", "action_skill_tab_btn"), hash_map);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("Hero", "action_monster_skill_tab_btn"), hash_map);
        }
        yield break;
    }

    //武将能力
    private IEnumerator view_skill_tab_btn(Hashtable hash_param)
    {

        // Selects the normal skill tab, both in the tab group and in the button group, and marks
        // the state as 2. It then draws the tree only when "hero_skill_brief" is present.
        ButtonGroupGameobject m_hero_tree_btn_grp = m_ui_container["hero_skill_tab_group"].transform.GetComponent<ButtonGroupGameobject>();
        m_hero_tree_tab.SetTab(m_ui_container["hero_skill_tree_tab"].transform);
        m_hero_tree_btn_grp.ClickOnObject(m_ui_container["skill_tab_btn"].transform);

        m_skill_tree_tab_status = 2;

        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        if (!hash_param.ContainsKey("hero_skill_brief"))
        {
            yield break;
        }
        // Remaining points are read from the first brief, so every entry is expected to carry the
        // same remaining count. An empty list shows 0 and hides the badge.
        m_normal_skill_brief = (List<HeroSkillBrief>)hash_param["hero_skill_brief"];
        Transform item_root = m_ui_container["hero_skill_tree_scroll_view"].transform;
        SetHeroSkillTree(m_normal_skill_brief, item_root);
        if (m_normal_skill_brief.Count > 0)
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, m_normal_skill_brief[0].m_remain_point.ToString());
            if (m_normal_skill_brief[0].m_remain_point > 0)
            {
                m_ui_container["hero_skill_root"]["num_lb"].text = m_normal_skill_brief[0].m_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_skill_root"].active = false;
            }
        }
        else
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, "0");
            m_ui_container["hero_skill_root"].active = false;
        }
        // The reset button appears only when HeroSkillModel reports some consumed hero skill
        // points.
        if (HeroSkillModel.GetHeroConsumedSkillPoint() == 0)
        {
            m_ui_container[item_root]["reset_skill_btn"].active = false;
        }
        else
        {
            m_ui_container[item_root]["reset_skill_btn"].active = true;
        }
        // Refreshes the tree camera; re_pos comes from the parameters and defaults to true.
        m_skill_tree_camera_view.UpdateView(re_pos);
        yield break;
    }
    private IEnumerator view_monster_skill_tab_btn(Hashtable hash_param)
    {

        // Same flow as view_skill_tab_btn for the monster tree: tab state 1, its own scroll view,
        // the monster badge and the monster consumed-points check.
        ButtonGroupGameobject m_hero_tree_btn_grp = m_ui_container["hero_skill_tab_group"].transform.GetComponent<ButtonGroupGameobject>();
        m_hero_tree_tab.SetTab(m_ui_container["hero_monster_skill_tree_tab"].transform);
        m_hero_tree_btn_grp.ClickOnObject(m_ui_container["monster_skill_tab_btn"].transform);

        m_skill_tree_tab_status = 1;

        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        if (!hash_param.ContainsKey("hero_skill_brief"))
        {
            yield break;
        }
        m_monster_skill_brief = (List<HeroSkillBrief>)hash_param["hero_skill_brief"];
        Transform item_root = m_ui_container["hero_monster_skill_tree_scroll_view"].transform;
        SetHeroSkillTree(m_monster_skill_brief, item_root);
        if (m_monster_skill_brief.Count > 0)
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, m_monster_skill_brief[0].m_remain_point.ToString());
        }
        else
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, "0");
        }
        if (m_monster_skill_brief.Count > 0)
        {
            if (m_monster_skill_brief[0].m_remain_point > 0)
            {
                m_ui_container["hero_monster_root"]["num_lb"].text = m_monster_skill_brief[0].m_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_monster_root"].active = false;
            }
        }
        else
        {
            m_ui_container["hero_monster_root"].active = false;
        }
        if (HeroSkillModel.GetMonsterConsumedSkillPoint() == 0)
        {
            m_ui_container[item_root]["reset_skill_btn"].active = false;
        }
        else
        {
            m_ui_container[item_root]["reset_skill_btn"].active = true;
        }
        m_monster_skill_tree_camera_view.UpdateView(re_pos);

        yield break;
    }
    /// <summary>
    /// Indexes the tree's line widgets by name suffix once, then updates every skill item with
    /// those indexes. Both dictionaries start empty on each call.
    /// </summary>
    private void SetHeroSkillTree(List<HeroSkillBrief> skill_brief_list, Transform item_root)
    {
        //连接线控件字典
        Dictionary<string, Transform> line_item_tran_dic = new Dictionary<string, Transform>();
        //不随技能解锁建变化的技能线控件字典
        Dictionary<string, Transform> common_line_item_tran_dic = new Dictionary<string, Transform>();
        Transform line_root = m_ui_container[item_root]["line_wall_tech_tree_sp_root"].transform;
        for (int i = 0; i < line_root.childCount; i++)
        {
            Transform temp_child = line_root.GetChild(i);
            if (temp_child.name.EndsWith("line_item"))
            {
                line_item_tran_dic.Add(temp_child.name, this.transform);
            }
            else if (temp_child.name.EndsWith("line_item_common"))
            {
                common_line_item_tran_dic.Add(temp_child.name, this.transform);
            }
        }

        for (int i = 0; i < skill_brief_list.Count; i++)
        {
            SetSkillTreeItemValue(skill_brief_list[i], item_root, line_item_tran_dic, common_line_item_tran_dic);
        }
    }
    /// <summary>
    /// Fills one skill item, found under item_root by its show id plus "tech_item", with name,
    /// points, progress and state. Only a full-level or valid status counts as unlocked; any other
    /// status shows the lock. That unlocked flag also switches the item's own line and the first
    /// shared line whose name contains the id.
    /// </summary>
    private Transform SetSkillTreeItemValue(HeroSkillBrief skill_brief, Transform item_root, Dictionary<string, Transform> line_item_tran_dic,
        Dictionary<string, Transform> common_line_item_tran_dic)
    {
        string temp_name_param = string.Empty;
        int show_id = skill_brief.m_show_id;
        temp_name_param = show_id.AddParam() + skill_tree_name;
        Transform trans = m_ui_container[item_root][temp_name_param].transform;

        m_ui_container[trans]["tech_name_desc"].text = skill_brief.m_name;
        m_ui_container[trans]["tech_level_desc"].text =
            DocmData.GetEscLabel(8, skill_brief.m_cur_point + "&" + skill_brief.m_top_point);
        // Progress is current over top points. For example, 3 of 5 gives 0.6.
        m_ui_container[trans]["progress_bar"].sliderValue =
            skill_brief.m_cur_point * 1f / skill_brief.m_top_point;

        m_ui_container[trans]["tech_icon"].icon = skill_brief.m_icon_name;

        bool is_valid = true;
        if (skill_brief.m_status == (int)HERO_SKILL_STATUS.SKILL_FULL_LV)
        {
            m_ui_container[trans]["full_level_status"].active = true;
            m_ui_container[trans]["can_upgrade_status"].active = false;
            m_ui_container[trans]["lock_status"].active = false;
        }
        else if (skill_brief.m_status == (int)HERO_SKILL_STATUS.VALID)
        {
            m_ui_container[trans]["can_upgrade_status"].active = true;
            m_ui_container[trans]["full_level_status"].active = false;
            m_ui_container[trans]["lock_status"].active = false;
        }
        else
        {
            is_valid = false;
            m_ui_container[trans]["lock_status"].active = true;
            m_ui_container[trans]["full_level_status"].active = false;
            m_ui_container[trans]["can_upgrade_status"].active = false;
        }
        // The effect root is always hidden here; view_refresh_skill_point turns it back on for a
        // newly unlocked skill.
        m_ui_container[trans]["status_root"]["anim_root"].active = false;

        string temp_name = show_id.AddParam() + "line_item";
        if (line_item_tran_dic.ContainsKey(temp_name))
        {
            // The item's own line widget is named from the show id plus "line_item" and is
            // switched only when such a widget exists.
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][temp_name]["unlock_status"].active = is_valid;
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][temp_name]["lock_status"].active = !is_valid;
        }
        string temp_id = show_id.AddParam();
        foreach (string str in common_line_item_tran_dic.Keys)
        {
            // The match is a plain substring test and stops at the first matching key, so at most
            // one shared line is updated per skill.
            if (str.Contains(temp_id))
            {
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][str]["unlock_status"].active = is_valid;
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][str]["lock_status"].active = !is_valid;
                break;
            }
        }
        return trans;
    }
    #endregion

    /// <summary>
    /// Status 2 broadcasts the buy-experience page action; every other value, including 1 and 3,
    /// broadcasts the hero page action with the same map.
    /// </summary>
    private void SetPage(int idx, Hashtable hash_map)
    {
        switch (idx)
        {
            case 2:
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_hero_buy_experience_page"), hash_map);
                break;
            default:
                MsgManager.Broadcast(MsgHelper.Action("Hero", "action_hero_page"), hash_map);
                break;
        }
    }
}
