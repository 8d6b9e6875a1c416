/*
 * Runs a tabbed VIP window with a main page, a detail page, an activation-item page and an
 * add-points page, each filled from Hashtable arguments whose keys are cast directly. Several
 * view_ methods broadcast further VIP actions through MsgManager, so opening a page and refreshing
 * its parts are separate steps. Fields keep the last shown level and points, the target points and
 * the stage bounds, so a later call can animate from the old values to the new ones. Update moves
 * the point bars frame by frame, while coroutines play per-level effects and set
 * m_is_scale_changing to pause Update until they finish. Use and buy buttons are greyed and
 * replaced by one loading image per button type until view_reset_btn restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class VIPView : WindowBaseView {

    #region data member
    /// <summary>
    /// Share of one level's point span the bar advances per second. At 60 fps with a span of 1000
    /// points, each frame adds round(0.0167 * 1000 * 0.6) = 10 points, so a full span takes about
    /// 1.7 seconds.
    /// </summary>
    const float speed = 0.6f;
    //VIP页面
    UIPlayTween play_tween = null;
    TabGroupGameobject m_page_tab_group = null;

    //VIP详情页
    InstantianObjList m_buff_list = new InstantianObjList();
    String buff_prefab = "vip_detail_list_item";
    float buff_item_height = 40f;
    TabGroupGameobject m_footer_status_tab_group = null;
    
    InstantianObjList m_footer_empty_buff_list = new InstantianObjList();
    String empty_buff_prefab = "empty_vip_detail_list_item";
    TabGroupGameobject m_buff_item_status_tab_group = null;

    //VIP增加VIP处
    InstantianObjList m_active_item_list = new InstantianObjList();
    String active_prefab = "point_item_nomal_list_item";
    float active_item_height = 145f;
    TabGroupGameobject m_active_item_tab_group = null;

    //VIP增加点数处
    InstantianObjList m_point_item_list = new InstantianObjList();
    String point_prefab = "active_item_nomal_list_item";
    float point_item_height = 142f;
    TabGroupGameobject m_point_item_tab_group = null;

    /// <summary>
    /// Scroll view of the main page; its UpdateView is called after main page content or stage
    /// cards change.
    /// </summary>
    CameraView m_vip_camera_view = new CameraView();

    /// <summary>
    /// Effects spawned by loadAnimEffect, oldest first. Each spawn schedules exactly one
    /// DelayDestroyAnim, and each of those dequeues one entry.
    /// </summary>
    private Queue<GameObject> m_anim_queue = new Queue<GameObject>();
    /// <summary>
    /// Length of the effect loaded most recently. Coroutines read it to time their waits, so a
    /// loadAnimEffect call must come before those waits; a failed load leaves the previous value.
    /// </summary>
    private float anim_length = 0.0f;
    /// <summary>
    /// -1 after init and after close means no level has been shown yet. Otherwise it holds the
    /// level drawn last, and the gap to a new level decides how many level-up effects play.
    /// </summary>
    private int m_last_vip_level;
    /// <summary>
    /// End time that UpdateActivingTime counts down to every second.
    /// </summary>
    private long m_activing_end_time = 0;
    /// <summary>
    /// First and last level of the current stage. Icon loops run from min to max inclusive and map
    /// a level to slot level % 10, with 0 mapped to 10, so levels 11 to 20 use slots 01 to 10.
    /// </summary>
    private int max_vip_lv;
    private int min_vip_lv;
    /// <summary>
    /// Stage number, shown as a Roman numeral through IntegerToRoma.
    /// </summary>
    private int m_cur_stage;
    TabGroupGameobject m_active_status_tab_group = null;
    ButtonGroupGameobject m_detail_select_icon_btn_group = null;
    List<Transform> m_buff_child = new List<Transform>();
    List<Transform> m_active_child = new List<Transform>();
    List<Transform> m_point_child = new List<Transform>();

    /// <summary>
    /// m_cur_point is the target points after the latest success callback. m_last_point is the
    /// value the bar currently draws, and the animations move it toward m_cur_point.
    /// </summary>
    int m_cur_point;
    int m_cur_level;
    int m_last_point;
    /// <summary>
    /// m_play_ani drives the add-point bar in Update; m_stage_change_ani drives the main page bar.
    /// </summary>
    bool m_play_ani = false;
    /// <summary>
    /// Button type of the open item page. It keys the loading images and the grey state of the
    /// buttons.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type;
    bool m_stage_change_ani = false;
    /// <summary>
    /// Holds at most one loading image per button type. Because Dictionary.Add throws on a
    /// duplicate key, CleanLoadAnim must run before each Add.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

    Vector3 m_down_item_position = new Vector3();
    Vector3 m_up_item_position = new Vector3();
    /// <summary>
    /// True while a level-up coroutine scales the labels. Update returns early then, so the bar
    /// waits until the scaling ends.
    /// </summary>
    bool m_is_scale_changing = false;
    /// <summary>
    /// m_vip_data is the payload for the level-up tip, and m_is_lv_up marks that a tip is pending
    /// until an animation finishes.
    /// </summary>
    private string m_vip_data;
    private bool m_is_lv_up = false;
    #endregion

    #region MSG
    /// <summary>
    /// Resolves the named widgets and builds the four lists once. Later handlers rely on these
    /// groups and lists being set, and the -1 level makes the first opening play no level-up
    /// effects.
    /// </summary>
    public override void view_init(Hashtable map) {
        //VIP页面
        m_ui_container.Prepare(new string[] {
            //主界面
            "vip_main_page",
            //详情页
            "vip_detail_page",
            //激活道具使用界面
            "active_page",
            //增加积分界面
            "add_point_page", 
            //按钮组
            "btn_status_tab_group",
            "btn_can_add_point_tab",
            "btn_can_not_add_point_tab",
            //等级IconRoot             
            "level_icon_root",
            //Icon选中--主界面
            "select_icon_btn_group",
            //主页面标题
            "main_page_title",
            //主界面--明日获取标题说明
            "tomorrow_get_lb",
            //主界面--今天获取值
            "today_get_lb",
            //主界面--已连续登录X天
            "continous_days_lb",
            //已累计积分自身
            "total_points_lb",
            //到达下一级所需点数
            "level_progress_bar_root",


            //详情页
            "detail_level_icon_root",
            "detail_select_icon_btn_group",
            "vip_detail_tab",
            "footer_empty_tab",
            "footer_not_empty_tab",
            "vip_detail_list_panel",
            "vip_detail_list_root",
            "empty_vip_detail_list_panel",
            "empty_vip_detail_list_root",
            "footer_status_root",
            "detail_vip_not_active_tab",
            "detail_vip_not_reach_tab",
            "detail_vip_empty_tab",
            "detail_vip_need_points_desc",
            "detail_vip_not_active_lb",
            "detail_cur_level_lb",

            //激活道具使用界面
            "active_item_nomal_list_panel",
            "active_item_nomal_list_root",
            "active_item_nomal_tab_root",
            "active_item_use_tab",
            "active_item_buy_tab",
            "active_item_icon",
            "active_item_title",
            "active_item_desc",

            //增加积分界面
            "point_item_nomal_list_panel",
            "point_item_nomal_list_root",
            "point_item_nomal_tab_root",
            "point_item_use_tab",
            "point_item_buy_tab",
            "point_item_icon",
            "point_item_title",
            "point_item_desc",
            "addpoint_level_progress_bar",
            "ani_root",
            "lock_ani_root",
        });

        //VIP页面
        play_tween = m_trans.GetComponent<UIPlayTween>();
        m_page_tab_group = m_trans.GetComponent<TabGroupGameobject>();
        m_detail_select_icon_btn_group = m_ui_container["detail_select_icon_btn_group"].transform.GetComponent<ButtonGroupGameobject>();
        m_buff_item_status_tab_group = m_ui_container["vip_detail_tab"].transform.GetComponent<TabGroupGameobject>();

        //最大特权详细列表初始化
        GameObject goo = ResourceManager.Load(m_item_path + buff_prefab) as GameObject;
        // The max-privilege list is built from two parts, a title 120 high and an item root 76
        // high, each one line. The empty-footer list below uses the same layout under its own root
        // names.
        List<InstantianObjList.Item> cur_list_part = new List<InstantianObjList.Item>();
        cur_list_part.Add(new InstantianObjList.Item() { m_name = "list_title", m_height = 120f, m_line_num = 1 });
        cur_list_part.Add(new InstantianObjList.Item() { m_name = "list_item_root", m_height = 76f, m_line_num = 1 });
        m_buff_list.Init(m_ui_container["vip_detail_list_panel"].transform, m_ui_container["vip_detail_list_root"].transform,
            cur_list_part, InstantianObjList.ScrollDirection.Vertical);

        //空白详细列表初始化
        GameObject goo_ = ResourceManager.Load(m_item_path + empty_buff_prefab) as GameObject;
        List<InstantianObjList.Item> empty_cur_list_part = new List<InstantianObjList.Item>();
        empty_cur_list_part.Add(new InstantianObjList.Item() { m_name = "empty_list_title", m_height = 120f, m_line_num = 1 });
        empty_cur_list_part.Add(new InstantianObjList.Item() { m_name = "empty_tiem_list_root", m_height = 76f, m_line_num = 1 });
        m_footer_empty_buff_list.Init(m_ui_container["empty_vip_detail_list_panel"].transform, m_ui_container["empty_vip_detail_list_root"].transform,
            empty_cur_list_part, InstantianObjList.ScrollDirection.Vertical);
        m_footer_status_tab_group = m_ui_container["footer_status_root"].transform.GetComponent<TabGroupGameobject>();

        
        
        //激活道具使用界面 - 激活道具列表初始化
        GameObject active_goo = ResourceManager.Load(m_item_path + active_prefab) as GameObject;
        // The activation and point lists each take one prefab with a fixed row height.
        m_active_item_list.Init(m_ui_container["active_item_nomal_list_panel"].transform, m_ui_container["active_item_nomal_list_root"].transform,
            active_goo, active_item_height);

        //VIP界面 - 增加点数界面 - 增加点数道具列表初始化
        GameObject point_goo = ResourceManager.Load(m_item_path + point_prefab) as GameObject;
        m_point_item_list.Init(m_ui_container["point_item_nomal_list_panel"].transform, m_ui_container["point_item_nomal_list_root"].transform,
            point_goo, point_item_height);

        m_vip_camera_view.Init(m_ui_container["vip_main_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_ui_container["cur_stage_item"]["cur_stage_bg"].icon = DataUtil.GetIconName(1002, 36);
        m_ui_container["next_stage_item"]["cur_stage_bg"].icon = DataUtil.GetIconName(1002, 36);
        m_last_vip_level = -1;
    }

    /// <summary>
    /// Shows the window, plays the opening tween forward, then broadcasts the action for the
    /// requested page. Any value outside the four listed pages falls back to the main page. The
    /// page content comes from those broadcasts, not from this method.
    /// </summary>
    public override IEnumerator view_open(Hashtable map) {
        Util.SetActive(m_trans, true);
        if (null != play_tween) {
            play_tween.Play(true);
        }

        VIP_PAGE page_status = (VIP_PAGE)map["page_status"];
        switch (page_status) {
            case VIP_PAGE.VIP_MAIN_PAGE:
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_vip_main_page"));
                break;
            case VIP_PAGE.VIP_DETAIL_PAGE:
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_vip_detail_page"));
                break;
            case VIP_PAGE.ACTIVE_PAGE:
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_active_page"));
                break;
            case VIP_PAGE.ADD_POINT_PAGE:
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_add_point_page"));
                break;
            default:
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_vip_main_page"));
                break;
        }

        yield break;
    }
    public override IEnumerator view_close(Hashtable map) {
        // Clearing the remembered level makes the next opening treat every level as unseen, so no
        // catch-up effect plays. Without a tween the window is hidden directly.
        m_last_vip_level = -1;
        m_is_scale_changing = false;
        if (null != play_tween) {
            play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    #endregion

    #region Main_Behaviors
    private IEnumerator view_open_vip_main_page(Hashtable map) {
        // Both animation flags are cleared so Update does not keep moving a bar from an earlier
        // run while the page is rebuilt.
        m_play_ani = false;
        m_stage_change_ani = false;
        m_page_tab_group.SetTab(m_ui_container["vip_main_page"].transform);
        // The second stage card is only used during the stage-unlock slide, so it stays hidden
        // here.
        m_ui_container["next_stage_item"].active = false;

        IconCtrl.LoadIcon(m_ui_container["cur_stage_item"]["stage_root"]["cur_stage_hengfu"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 12), false);

        IconCtrl.LoadIcon(m_ui_container["cur_stage_item"]["next_stage_root"]["next_stage_hengfu"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 39), false);

        VipGain vip_gain = (VipGain)map["vip_gain"];
        int cur_vip_level = (int)map["cur_vip_level"];
        int cur_real_vip_level = (int)map["cur_real_vip_level"];
        int cur_vip_point = (int)map["cur_vip_point"];
        int cur_stage_max_vip_level = (int)map["cur_stage_max_vip_level"];
        int cur_stage_min_vip_level = (int)map["cur_stage_min_vip_level"];
        long cur_vip_end_time = (long)map["cur_vip_end_time"];
        int max_vip_level = (int)map["max_vip_level"];
        int cur_level_vip_point = (int)map["cur_level_vip_point"];

        // The stage and its bounds are stored in fields because LoadVipIcon, LoadVipFrame and the
        // animations read them later.
        m_cur_stage = (int)map["cur_vip_stage"];
        max_vip_lv = cur_stage_max_vip_level;
        min_vip_lv = cur_stage_min_vip_level;
        // Baseline for a later point animation.
        m_last_point = cur_vip_point;

        // VIP counts as active unless the end time has already passed.
        long time_left = cur_vip_end_time - TimerManager.GameTime();
        bool active = true;
        if (time_left < 0) {
            active = false;
        }

        //主页面标题刷新
        m_ui_container["main_page_title"].text = DocmData.GetEscLabel(12020, cur_vip_level.ToString());

        Transform btn_group_tran_root = m_ui_container["cur_stage_item"]["select_icon_btn_group"].transform;
        Transform icon_group_tran_root = m_ui_container["cur_stage_item"]["level_icon_root"].transform;
        Transform cur_item = m_ui_container["vip_main_page"]["cur_stage_item"].transform;
        ButtonGroupGameobject select_icon_btn_group = m_ui_container["cur_stage_item"]["select_icon_btn_group"].transform.GetComponent<ButtonGroupGameobject>();
        LoadStageIcon(cur_item,m_cur_stage);
        ///刷新特权持续时间
        SetVipActiveStatus(cur_vip_end_time);
        //刷新VIP等级及进度条
        SetVipProgressBar(cur_item, cur_vip_level, max_vip_level, cur_vip_point, cur_level_vip_point); 
        //按钮组判断
        SetVipBtnGroup(cur_real_vip_level, max_vip_level, cur_stage_max_vip_level,cur_item);
        //刷新VIP等级集合
        SetVipLevelBtnGroup(select_icon_btn_group, btn_group_tran_root, icon_group_tran_root, m_last_vip_level != -1 ? m_last_vip_level : cur_vip_level, cur_vip_level % 10 != 0 ? (cur_vip_level) % 10 : 10);

        m_ui_container["cur_stage_item"]["cur_vip_stage_desc"].text = DocmData.GetEscLabel(12036, IntegerToRoma(m_cur_stage));
        m_ui_container["cur_stage_item"]["next_vip_stage_desc"].text = DocmData.GetEscLabel(12036, IntegerToRoma(m_cur_stage + 1));

        //刷新VIP收益
        SetVipGain(vip_gain, cur_vip_level, cur_vip_level == max_vip_level, active);

        // The previous level is kept locally and the new one stored before any animation starts,
        // so a later call compares against the new level.
        int cur_level = m_last_vip_level;
        m_last_vip_level = cur_vip_level;

        m_vip_camera_view.UpdateView();
        // If level 12 was shown and the level is now 14, effects play for 13 and 14. On a first
        // opening, or with an equal or lower level, the current slot is only marked as current.
        if (cur_level != -1 && cur_vip_level > cur_level) {
            Hashtable param = new Hashtable();
            param.Add("cur_vip_level",cur_vip_level);
            param.Add("cur_level", cur_level);
            param.Add("icon_group_tran_root", icon_group_tran_root);
            yield return StartCoroutine("PlayVipLevelUpAnim",param);
            // When the new level is the stage cap, a second effect plays over the whole stage card
            // after the per-level effects.
            if (cur_vip_level == max_vip_lv) {
                loadAnimEffect(m_ui_container["cur_stage_item"].transform, "march_vip_ef02");
            }
        } else {
            string child_root_name = string.Format("level_{0,2:D2}_root", (cur_vip_level) % 10 != 0 ? (cur_vip_level) % 10 : 10);
            m_ui_container[icon_group_tran_root][child_root_name]["is_cur_level_status"].active = true;
            m_ui_container[icon_group_tran_root][child_root_name]["is_not_cur_level_status"].active = false;
        }
        yield break;

    }

    /// <summary>
    /// Builds numerals 0 to 10 from I, V and X, and returns empty above 10. Traces: 4 gives current
    /// 1, so "I" then "V" is "IV"; 7 gives current 2, so "V" before "II" is "VII"; 9 gives "I" +
    /// "X" = "IX"; 10 gives "X"; 0 gives empty.
    /// </summary>
    String IntegerToRoma(int num) {
        if (num > 10) {
            return String.Empty;
        }
        string result = String.Empty;
        if (num > 8) {
            result = appendRoma(10 - num);
            result += "X";
        }
        else if (num > 3) {
            int current = Mathf.Abs(num - 5);
            result = appendRoma(current);
            if (num - 5 > 0) {
                result = "V" + result;
            }
            else {
                result += "V";
            }
        }
        else {
            result = appendRoma(num);
        }
        return result;

    }

    /// <summary>
    /// Repeats "I" count times; a zero or negative count gives an empty string.
    /// </summary>
    string appendRoma(int count) {
        string result = string.Empty;
        for (int i = 0; i < count; i++) {
            result += "I";
        }
        return result;
    }

    /// <summary>
    /// Instantiates an effect under root with identity local position, rotation and scale and the
    /// root's layer, then queues it for destruction after its own animation length. If loading
    /// fails it returns false and changes nothing, including anim_length.
    /// </summary>
    bool loadAnimEffect( Transform root ,string anim_name) {

        GameObject anim_vip = ResourceManager.LoadInstantiate("animation/" + anim_name);

        if (null == anim_vip) {
            return false;
        }

        // anim_length is set before Invoke, so the destroy timer uses this effect's length.
        anim_length = Util.GetAnimtorLength(anim_vip.transform);
        anim_vip.transform.parent = root;
        anim_vip.transform.localScale = Vector3.one;
        anim_vip.transform.localPosition = Vector3.zero;
        anim_vip.transform.localEulerAngles = Vector3.zero;
        m_ui_container[anim_vip].layer = root.gameObject.layer;
        m_ui_container[anim_vip].active = true;
        m_anim_queue.Enqueue(anim_vip);
        Invoke("DelayDestroyAnim", anim_length);
        return true;
    }

    /// <summary>
    /// Removes the oldest queued effect. Removal is first in, first out, so when effects have equal
    /// lengths, each timer removes the effect it was scheduled for.
    /// </summary>
    void DelayDestroyAnim(){
        GameObject current = m_anim_queue.Dequeue();
        if (null != current) {
            GameObject.DestroyImmediate(current);
        }
    }

    /// <summary>
    /// Shows either the remaining-time text or the inactive label. A zero or negative remainder
    /// counts as inactive here. CancelInvoke before InvokeRepeating keeps a single per-second
    /// countdown when this is called repeatedly, and no countdown is started when time has run out.
    /// </summary>
    void SetVipActiveStatus(long cur_vip_end_time) {
        long time_left = cur_vip_end_time - TimerManager.GameTime();
        if (time_left <= 0) {
            m_ui_container["actived_time_desc"].active = false;
            m_ui_container["InActived_time_lb"].active = true;
        }
        else {
            m_ui_container["actived_time_desc"].active = true;
            m_ui_container["InActived_time_lb"].active = false;
            m_ui_container["actived_time_desc"].text = DocmData.GetEscLabel(12021, Util.SecToDHMS(time_left));
            m_activing_end_time = cur_vip_end_time;
            CancelInvoke("UpdateActivingTime");
            InvokeRepeating("UpdateActivingTime", 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Unlocks a stage. It fills the hidden next card, slides both cards up, swaps their roles,
    /// refreshes the header, plays an effect on slot 01, then sets m_stage_change_ani so Update
    /// animates the bar of the new card.
    /// </summary>
    private IEnumerator view_unlock_stage_callback(Hashtable map) {
        // Keeps the old cap before the fields take the new stage bounds. With an old cap of 10,
        // the new stage starts at level 11.
        int max_stage_level = max_vip_lv;
        max_vip_lv = (int)map["cur_stage_max_vip_level"];
        min_vip_lv = (int)map["cur_stage_min_vip_level"];
        m_ui_container["next_stage_item"].active = true;
        IconCtrl.LoadIcon(m_ui_container["next_stage_item"]["stage_root"]["cur_stage_hengfu"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 12), false);

        IconCtrl.LoadIcon(m_ui_container["next_stage_item"]["next_stage_root"]["next_stage_hengfu"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 39), false);
        m_down_item_position = m_ui_container["next_stage_item"].transform.localPosition;
        m_up_item_position = m_ui_container["cur_stage_item"].transform.localPosition;
        // Offset from the lower slot to the upper one. Both cards move by it, so the new card
        // lands where the old card was.
        Vector3 move_value = m_up_item_position - m_down_item_position;
        Transform btn_group_tran_root = m_ui_container["next_stage_item"]["select_icon_btn_group"].transform;
        Transform icon_group_tran_root = m_ui_container["next_stage_item"]["level_icon_root"].transform;
        ButtonGroupGameobject select_icon_btn_group = m_ui_container["next_stage_item"]["select_icon_btn_group"].transform.GetComponent<ButtonGroupGameobject>();
        // With level 0, max 1 and stage cap 1, both 0 >= 1 tests fail, so the new card shows the
        // can-add-point tab.
        SetVipBtnGroup(0, 1, 1,m_ui_container["next_stage_item"].transform);
        LoadStageIcon(m_ui_container["next_stage_item"].transform, m_cur_stage + 1);
        m_ui_container["next_stage_item"]["cur_vip_stage_desc"].text = DocmData.GetEscLabel(12036, IntegerToRoma(m_cur_stage + 1));
        m_ui_container["next_stage_item"]["next_vip_stage_desc"].text = DocmData.GetEscLabel(12036, IntegerToRoma(m_cur_stage + 2));

        VipBrief vip_brief = VipModel.GetVipBrief(max_stage_level + 1);
        // Span of the first level in the new stage, need(cap+1) - need(cap). It is shown as 0 of
        // that span and labelled level cap+1.
        int next_point = vip_brief.m_need_point - VipModel.GetVipBrief(max_stage_level).m_need_point;
        setProgressValue(m_ui_container["next_stage_item"].transform, 0, next_point, max_stage_level + 1);
        // LoadVipIcon loops over the new stage's bounds and lights levels up to the old cap, so
        // every icon of the new stage starts unlit. Slot 1 is selected.
        SetVipLevelBtnGroup(select_icon_btn_group, btn_group_tran_root, icon_group_tran_root, max_stage_level, 1);
        
        yield return new WaitForSeconds(0.3f);
        Hashtable param = new Hashtable();
        param.Add("status", 1);
        // The mask opens with status 1 for the slide and closes afterwards with the same table.
        // The wait below matches the 0.75 s tween.
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"),param);
        m_ui_container["next_stage_item"].transform.DOLocalMove(m_down_item_position + move_value, 0.75f).SetEase(Ease.InQuint);
        m_ui_container["cur_stage_item"].transform.DOLocalMove(m_up_item_position + move_value, 0.75f).SetEase(Ease.InQuint);
        yield return new WaitForSeconds(0.75f);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), param);

        ///切换
        Transform next_tran = m_ui_container["next_stage_item"].transform;
        Transform cur_tran = m_ui_container["cur_stage_item"].transform;
        next_tran.name = "cur_stage_item";
        cur_tran.name = "next_stage_item";

        // The old card, now named next_stage_item, goes back to the lower slot and is hidden for
        // the next unlock.
        m_ui_container["next_stage_item"].transform.localPosition = m_down_item_position; 
        // New points, level and stage for Update's main-page animation. The remembered level is
        // set too, so a later main page opening plays no duplicate effects.
        m_cur_point = (int)map["cur_point"];
        m_cur_level = (int)map["cur_level"];
        m_cur_stage = (int)map["cur_stage"];
        m_last_vip_level = m_cur_level;
        m_ui_container["next_stage_item"].active = false;
        //特权时间

        long cur_vip_end_time = (long)map["cur_vip_end_time"];
        SetVipActiveStatus(cur_vip_end_time);
        //特权等级Icon
        UiUtil.SetVipLevelIcon(m_ui_container["icon_root"]["level_icon"].transform, m_cur_level, ((cur_vip_end_time > TimerManager.GameTime())), false);

        m_vip_camera_view.UpdateView();

        // The first slot of the new stage gets the effect, and its icon is lit for level cap+1.
        Transform root = m_ui_container["cur_stage_item"]["level_" + (1).ToString("D2") + "_root"].transform;
        //特效
        loadAnimEffect(root, "march_vip_ef01");
        UiUtil.SetVipLevelIcon(m_ui_container[root]["level_icon"].transform, max_stage_level + 1, true);

        // The bar animation starts two thirds of the way through that effect.
        yield return new WaitForSeconds((anim_length * 2) /3);
        m_stage_change_ani = true;
    }

    /// <summary>
    /// Fills a bar in one of three ways. At or above the overall max it shows a full bar and the
    /// labels max_vip_lv-1 and max_vip_lv. At or above the stage cap it shows the previous level's
    /// span as full. Otherwise it shows progress inside the current level.
    /// </summary>
    private void SetVipProgressBar(Transform cur_item, int cur_vip_level, int max_vip_level, int cur_vip_point, int cur_level_vip_point) {
        if (cur_vip_level >= max_vip_level) {
            m_ui_container[cur_item]["progress_bar"].sliderValue = 1.0f;
            m_ui_container[cur_item]["progress_bar"].text = DocmData.GetLabel(40);
            m_ui_container[cur_item]["cur_level_lb"].text = DocmData.GetEscLabel(12004, (max_vip_lv - 1).ToString());
            m_ui_container[cur_item]["next_level_lb"].text = DocmData.GetEscLabel(12004, max_vip_lv.ToString());
        }
        else {

            // At the stage cap but below the overall max, the same value is passed as current and
            // target, so the bar reads the previous level's span as complete. The labels show L-1
            // and L, and the span is computed only for levels above 2, otherwise it is 0.
            if (cur_vip_level >= max_vip_lv)
            {
                int cur_min_point = 0;
                if (cur_vip_level > 1 && cur_vip_level > 2)
                {
                    VipBrief cur_brief = VipModel.GetVipBrief(cur_vip_level - 1);
                    cur_min_point = cur_brief.m_need_point - VipModel.GetVipBrief(cur_vip_level - 2).m_need_point;
                }
                setProgressValue(cur_item, cur_min_point, cur_min_point, cur_vip_level - 1);
            }
            else {
                // Normal case, with need(L-1) as the floor. Example: floor 1000, 1300 points and
                // cur_level_vip_point 2000 give 300 of 1000, a bar at 0.3.
                int cur_min_point = 0;
                if (cur_vip_level > 1) {
                    VipBrief last_vip_brief = VipModel.GetVipBrief(cur_vip_level - 1);
                    cur_min_point = last_vip_brief.m_need_point;
                }
                int next_point = cur_vip_point - cur_min_point;
                int cur_next_point = cur_level_vip_point - cur_min_point;
                setProgressValue(cur_item, next_point, cur_next_point, cur_vip_level);

            }
        }
        // Resets the label scale that the level-up coroutines enlarge with DOScale.
        m_ui_container[cur_item]["next_level_lb"].transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Labels level L and L+1. The fill is a float division cur_point / next_point, and the text
    /// passes both formatted numbers, joined by '&amp;', as the argument of label 8.
    /// </summary>
    void setProgressValue(Transform cur_item, int cur_point, int next_point, int cur_vip_level) {
        m_ui_container[cur_item]["cur_level_lb"].text = DocmData.GetEscLabel(12004, cur_vip_level.ToString());
        m_ui_container[cur_item]["next_level_lb"].text = DocmData.GetEscLabel(12004, (cur_vip_level + 1).ToString());
        m_ui_container[cur_item]["progress_bar"].sliderValue = 1.0f * cur_point / next_point; ;
        string point = Util.LongValueToCommaString(cur_point) + '&' + Util.LongValueToCommaString(next_point);
        m_ui_container[cur_item]["progress_bar"].text = DocmData.GetEscLabel(8, point);
    }

    /// <summary>
    /// Chooses the button tab by priority. The unlock tab shows when the stage cap is reached and a
    /// later stage exists. Otherwise the no-points tab shows at the overall max, and the add-points
    /// tab in every other case.
    /// </summary>
    void SetVipBtnGroup(int cur_vip_level, int max_vip_level, int cur_stage_max_vip_level,Transform cur_item) {
        //判断显示未达下一阶段还是所需积分
        if (cur_vip_level >= cur_stage_max_vip_level && m_cur_stage < VipModel.GetVipMaxStage()) {
            m_ui_container[cur_item]["btn_unlock_vip_stage_tab"].SetTab();
        }
        else if (cur_vip_level >= max_vip_level) {
            m_ui_container[cur_item]["btn_can_not_add_point_tab"].SetTab();
        }
        else {
            m_ui_container[cur_item]["btn_can_add_point_tab"].SetTab();
        }
    }

    private void SetVipLevelBtnGroup(ButtonGroupGameobject select_icon_btn_group, Transform btn_group_tran_root, Transform icon_group_tran_root, int cur_vip_level, int cur_select_leve) {
        LoadVipIcon(icon_group_tran_root, cur_vip_level);
        ClickOnIcon(select_icon_btn_group, btn_group_tran_root, cur_select_leve);
    }
    
    /// <summary>
    /// The existence check on the select_btn name decides which of the two naming patterns this
    /// group uses.
    /// </summary>
    void ClickOnIcon(ButtonGroupGameobject select_icon_btn_group, Transform btn_group_tran_root, int cur_select_leve) {
        //默认点击--主页面跟详细页的共享按钮，需要按主界面格式来匹配才行
        string select_stat_name = Util.AddParam(cur_select_leve) + "select_btn";
        string detail_select_stat_name = Util.AddParam(cur_select_leve) + "detail_select_btn";
        if (Util.GetTrans(btn_group_tran_root, select_stat_name) != null) {
            select_icon_btn_group.ClickOnObject(m_ui_container[btn_group_tran_root][select_stat_name].transform);
        }
        else {
            select_icon_btn_group.ClickOnObject(m_ui_container[btn_group_tran_root][detail_select_stat_name].transform);
        }
    }

    /// <summary>
    /// Sets the stage badge. The next-stage badge, bottom info and background show only while a
    /// higher stage exists; at the last stage the no-next background shows instead.
    /// </summary>
    void LoadStageIcon(Transform cur_item, int cur_stage) {
        m_ui_container[cur_item]["stage_root"]["level_icon"].icon = DataUtil.GetIconName(ICON_TYPE.VIP_BIG, cur_stage);
        m_ui_container[cur_item]["stage_root"]["stage_icon"].icon = DataUtil.GetIconName(ICON_TYPE.VIP_NUM, "vip");

        if (VipModel.GetVipMaxStage() > cur_stage) {
            m_ui_container[cur_item]["bottom_info_part"].active = true;
            m_ui_container[cur_item]["have_next_stage_bg"].active = true;
            m_ui_container[cur_item]["not_next_stage_bg"].active = false;
            m_ui_container[cur_item]["next_stage_root"]["level_icon"].icon = DataUtil.GetIconName(ICON_TYPE.VIP_BIG, cur_stage + 1);
            m_ui_container[cur_item]["next_stage_root"]["stage_icon"].icon = DataUtil.GetIconName(ICON_TYPE.VIP_NUM, "vip");
            m_ui_container[cur_item]["next_stage_bg"].icon = DataUtil.GetIconName(1002, 35);
        } else {
            m_ui_container[cur_item]["bottom_info_part"].active = false;
            m_ui_container[cur_item]["have_next_stage_bg"].active = false;
            m_ui_container[cur_item]["not_next_stage_bg"].active = true;
        }
    }

    /// <summary>
    /// Lights icons up to cur_vip_level and marks every slot as not current; callers mark the
    /// current slot afterwards. Example: stage 11 to 20 with level 14 lights slots 01 to 04 and
    /// leaves 05 to 10 unlit.
    /// </summary>
    void LoadVipIcon(Transform icon_group_tran_root, int cur_vip_level) {
        ///根据阶段开始VIP等级、结束VIP等级、当前VIP等级加载
        string child_root_name = String.Empty;
        for (int i = min_vip_lv; i <= max_vip_lv; i++) {
            child_root_name = string.Format("level_{0,2:D2}_root", (i) % 10 != 0 ? (i) % 10 : 10);
            UiUtil.SetVipLevelIcon(m_ui_container[icon_group_tran_root][child_root_name]["level_icon"].transform, i, (i <= cur_vip_level));
            m_ui_container[icon_group_tran_root][child_root_name]["is_cur_level_status"].active = false;
            m_ui_container[icon_group_tran_root][child_root_name]["is_not_cur_level_status"].active = true;
        }
    }

    /// <summary>
    /// At the max level, tomorrow's gain shows a fixed label instead of a number. The header level
    /// icon shows the inactive look when active is false.
    /// </summary>
    private void SetVipGain(VipGain vip_gain, int cur_vip_level, bool reach_max_point = false, bool active = true) {
        if (reach_max_point) {
            m_ui_container["tomorrow_get_desc"].text = DocmData.GetEscLabel(12023, DocmData.GetLabel(25));
        }
        else {
            m_ui_container["tomorrow_get_desc"].text = DocmData.GetEscLabel(12023, vip_gain.m_tomorrow_point.ToString());
        }

        ///已经连续X天高品质顾客登场时的积分
        m_ui_container["continous_days_desc"].text = DocmData.GetEscLabel(12010, vip_gain.m_login_days.ToString());
        UiUtil.SetVipLevelIcon(m_ui_container["icon_root"]["level_icon"].transform, cur_vip_level, active);
    }

    /// <summary>
    /// Switches to the detail tab and sets the title, then broadcasts three refresh actions with
    /// empty tables for the header, content and footer.
    /// </summary>
    private void view_open_vip_detail_page(Hashtable map) {
        m_page_tab_group.SetTab(m_ui_container["vip_detail_page"].transform);

        m_ui_container["vip_detail_title"].text = DocmData.GetLabel(12000);

        //刷新详细页头部内容
        Hashtable msg = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("VIP", "action_refresh_detail_header_part"), msg);
        //刷新详细页最大特权部分
        Hashtable msg_2 = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("VIP", "action_refresh_detail_content_part"), msg_2);
        //刷新详细页底部状态
        Hashtable msg_3 = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("VIP", "action_refresh_detail_footer_part"), msg_3);
    }


    /// <summary>
    /// Uses the same remembered-level comparison as the main page, so a rise in level plays effects
    /// here too. The selected slot comes from cur_select_level % 10, with 0 mapped to 10.
    /// </summary>
    private IEnumerator view_refresh_detail_header_part(Hashtable map) {
        int cur_vip_level = (int)map["cur_vip_level"];
        int cur_select_level = (int)map["cur_select_level"];

        int cur_level = m_last_vip_level;
        m_last_vip_level = cur_vip_level;
        Transform btn_group_tran_root = m_ui_container["detail_select_icon_btn_group"].transform;
        Transform icon_group_tran_root = m_ui_container["detail_level_icon_root"].transform;

        //加载框体
        LoadVipFrame(btn_group_tran_root);
        SetVipLevelBtnGroup(m_detail_select_icon_btn_group, btn_group_tran_root, icon_group_tran_root, cur_level != -1 ? cur_level : cur_vip_level, cur_select_level % 10 != 0 ? cur_select_level % 10 : 10);

        if (cur_level != -1 && cur_vip_level > cur_level) {
            Hashtable param = new Hashtable();
            param.Add("cur_vip_level", cur_vip_level);
            param.Add("cur_level", cur_level);
            param.Add("icon_group_tran_root", m_ui_container["detail_level_icon_root"].transform);
            yield return StartCoroutine("PlayVipLevelUpAnim", param);
        } else {
            string child_root_name = string.Format("level_{0,2:D2}_root", (cur_vip_level) % 10 != 0 ? (cur_vip_level) % 10 : 10);
            m_ui_container["detail_level_icon_root"][child_root_name]["is_cur_level_status"].active = true;
            m_ui_container["detail_level_icon_root"][child_root_name]["is_not_cur_level_status"].active = false;

        }
    }
    /// <summary>
    /// Plays effects for each level after cur_level up to cur_vip_level. Example: 12 to 14 uses
    /// slots level_03_root and level_04_root.
    /// </summary>
    private IEnumerator PlayVipLevelUpAnim(Hashtable param) {
        int last_vip_level = (int)param["cur_level"];
        int cur_vip_level = (int)param["cur_vip_level"];
        Transform root = (Transform)param["icon_group_tran_root"];
        for (int i = last_vip_level + 1; i <= cur_vip_level; i++) {
          
            int index = i % 10 != 0 ? i % 10 : 10;
            Transform parent = m_ui_container[root]["level_" + index.ToString("D2") + "_root"].transform;
            loadAnimEffect(parent, "march_vip_ef01");
            UiUtil.SetVipLevelIcon(m_ui_container[parent]["level_icon"].transform, i, true);
            // Each wait uses the anim_length of the effect just loaded. If the root is hidden the
            // loop stops and leaves later levels unlit; only the final level is marked current.
            yield return new WaitForSeconds((anim_length * 2) / 3);
            if (!m_ui_container[root].active) {
                break;
            }
            if (i == cur_vip_level) {
                m_ui_container[parent]["is_cur_level_status"].active = true;
                m_ui_container[parent]["is_not_cur_level_status"].active = false;
            }
        }
    }

    /// <summary>
    /// Sets the selected-frame icon on each level button of the current stage, using the main-page
    /// select_btn naming.
    /// </summary>
    void LoadVipFrame(Transform root) {
        string child_root_name = String.Empty;
        for (int i = min_vip_lv; i <= max_vip_lv; i++) {
            int cur_child_root_name = (i) % 10 != 0 ? (i) % 10 : 10;
            child_root_name = Util.AddParam(cur_child_root_name) + "select_btn";
            m_ui_container[root][child_root_name]["tab_selected_bg"].icon = DataUtil.GetIconName(ICON_TYPE.VIP_FRAME, 0);
        }
    }

    /// <summary>
    /// Rebuilds the bonus list of the selected level. The first m_top_buff_num rows get the TOP
    /// style, and the backgrounds and camera are sized after the rows exist.
    /// </summary>
    private void view_refresh_detail_content_part(Hashtable map) {
        VipBrief vip_brif = (VipBrief)map["vip_brif"];
        bool is_active = (bool)map["is_active"]; 
        Transform tran = null;

        List<BuffReward> list = vip_brif.m_vip_bonus; 
        int top_buff_length = vip_brif.m_top_buff_num;

        List<Transform> buff_list_child = new List<Transform>();
        ObjInstantian item_ins; bool is_top;
        
        // Status 1 or 2 with active VIP uses the empty-footer list; any other status, or inactive
        // VIP, uses the normal list. In both lists the header uses label 12016 for status 1 and
        // 12004 otherwise.
        if ((vip_brif.m_status == 1 || vip_brif.m_status == 2) && is_active) {
            m_buff_item_status_tab_group.SetTab(m_ui_container["footer_empty_tab"].transform);
            //实例化该头的大部分
            m_footer_empty_buff_list.GopInstantiate(1, ref buff_list_child, 0, true, true);
            if (vip_brif.m_status == 1) {
                m_ui_container[buff_list_child[0]]["detail_cur_level_lb"].text = DocmData.GetEscLabel(12016, vip_brif.m_level.ToString());
            }
            else {
                m_ui_container[buff_list_child[0]]["detail_cur_level_lb"].text = DocmData.GetEscLabel(12004, vip_brif.m_level.ToString());
            }
            //实例化该头另外一个
            buff_list_child = new List<Transform>();
            m_footer_empty_buff_list.GopInstantiate(1, ref buff_list_child, 1, false, true);
            item_ins = new ObjInstantian();
            item_ins.Init(m_ui_container["empty_vip_detail_list_panel"]["empty_list_root"].transform, 0f, 0f, 1, false);
            // One row per bonus goes into m_buff_child, which both branches share. With 2 top
            // buffs and 5 bonuses, rows 0 and 1 get the TOP style.
            item_ins.Instantiate(list.Count, ref m_buff_child);
            for (int i = 0; i < list.Count; i++) {
                is_top = false;
                if (i < top_buff_length) {
                    is_top = true;
                }
                tran = m_buff_child[i];
                SetBuffValue(ref tran, list[i], i, is_top);
            }
            // The background and frame follow the list root's height, and the title spacing is set
            // before the list camera updates.
            UiUtil.SetBackgroundHeight(m_ui_container["empty_vip_detail_list_panel"]["empty_list_root"].transform, m_ui_container["empty_vip_detail_list_panel"]["big_bg"].transform, 30, 0f);
            //设置边框大小
            UiUtil.SetBackgroundHeight(m_ui_container["empty_vip_detail_list_panel"]["empty_list_root"].transform, m_ui_container["empty_vip_detail_list_panel"]["frame_bg"].transform, 4, 0f);
            //设置边框相对于标题的高度
            UiUtil.SetWidgetUpDown(m_ui_container["empty_vip_detail_list_panel"]["empty_list_title"].transform, m_ui_container["empty_vip_detail_list_panel"]["empty_tiem_list_root"].transform, 0f, true);
            m_footer_empty_buff_list.UpdateCamera(true);
        }
        else {
            m_buff_item_status_tab_group.SetTab(m_ui_container["footer_not_empty_tab"].transform);
            //实例化该头的大部分
            m_buff_list.GopInstantiate(1, ref buff_list_child, 0, true, true);
            if (vip_brif.m_status == 1) {
                m_ui_container[buff_list_child[0]]["detail_cur_level_lb"].text = DocmData.GetEscLabel(12016, vip_brif.m_level.ToString());
            }
            else {
                m_ui_container[buff_list_child[0]]["detail_cur_level_lb"].text = DocmData.GetEscLabel(12004, vip_brif.m_level.ToString());
            }
            //实例化该头另外一个
            buff_list_child = new List<Transform>();
            m_buff_list.GopInstantiate(1, ref buff_list_child, 1, false, true);
            ObjInstantian item_ins_ = new ObjInstantian();
            item_ins_.Init(m_ui_container["vip_detail_list_panel"]["list_root"].transform, 0f, 0f, 1, false);
            item_ins_.Instantiate(list.Count, ref m_buff_child);
            for (int i = 0; i < list.Count; i++) {
                is_top = false;
                if (i < top_buff_length) {
                    is_top = true;
                }
                tran = m_buff_child[i];
                SetBuffValue(ref tran, list[i], i, is_top);
            }
            UiUtil.SetBackgroundHeight(m_ui_container["vip_detail_list_panel"]["list_root"].transform, m_ui_container["vip_detail_list_panel"]["big_bg"].transform, 30, 0f);
            //设置边框大小
            UiUtil.SetBackgroundHeight(m_ui_container["vip_detail_list_panel"]["list_root"].transform, m_ui_container["vip_detail_list_panel"]["frame_bg"].transform, 4, 0f);
            //设置边框相对于标题的高度
            UiUtil.SetWidgetUpDown(m_ui_container["vip_detail_list_panel"]["list_title"].transform, m_ui_container["vip_detail_list_panel"]["list_item_root"].transform, 0f, true);
            m_buff_list.UpdateCamera(true);
        }
    }

    /// <summary>
    /// Prefixes the row name with the buff id, fills the description and bonus text from one string
    /// split on ':', styles top rows and shades alternate rows.
    /// </summary>
    private void SetBuffValue(ref Transform cur_tran, BuffReward buff_item , int index,bool is_top = false) {
        cur_tran.name = Util.AddParam(buff_item.m_id) + cur_tran.name;
        // Buff 91 adds basic factor 37 to its value and formats it as time through its description
        // key. This branch reads prefix[1] without a check, so that text must contain a colon.
        if (buff_item.m_id == 91) {
            buff_item.m_val = buff_item.m_val + GameData.GetBasicFactor(37);
            string desc_key = DataUtil.GetBuffRewardDesc(buff_item.m_id);
            string buff_desc = DocmData.GetEscLabel(desc_key, Util.SecToString(buff_item.m_val));
            string[] prefix = buff_desc.Split(':');
            m_ui_container[cur_tran]["detail_list_item_desc"].text = prefix[0];
            m_ui_container[cur_tran]["buff_bonus_desc"].text = prefix[1];
        } else {
            string buff_desc = DataUtil.GetBuffRewardDesc(buff_item);
            string[] prefix = buff_desc.Split(':');
            m_ui_container[cur_tran]["detail_list_item_desc"].text = prefix[0];
            // Here a missing colon leaves the bonus text empty.
            if (prefix.Length == 2) {
                m_ui_container[cur_tran]["buff_bonus_desc"].text = prefix[1];
            } else {
                m_ui_container[cur_tran]["buff_bonus_desc"].text = string.Empty;
            }
        }
        m_ui_container[cur_tran]["detail_list_item_desc"].labelStyle = is_top ? LabelStyle.TOP : LabelStyle.NORMAL;
        m_ui_container[cur_tran]["buff_bonus_desc"].labelStyle = is_top ? LabelStyle.TOP : LabelStyle.NORMAL;
        
        // Even rows show mask_bg, so rows 0, 2 and 4 are shaded.
        if (index % 2 == 0) {
            m_ui_container[cur_tran]["mask_bg"].active = true;
        } else {
            m_ui_container[cur_tran]["mask_bg"].active = false;
        }
    }

    /// <summary>
    /// BEYOND shows the points still needed. CURRENT and LOCK share one branch that shows the empty
    /// tab when active and the not-active text otherwise. Other values only log.
    /// </summary>
    private void view_refresh_detail_footer_part(Hashtable map) {
        VIP_STATUS vip_status = (VIP_STATUS)map["vip_status"];
        int need_point = (int)map["need_point"];
        bool is_active = (bool)map["is_active"];
        
        switch (vip_status) { 
            case VIP_STATUS.BEYOND:
                m_footer_status_tab_group.SetTab(m_ui_container["detail_vip_not_reach_tab"].transform);
                string need_point_desc = Util.LongValueToString(need_point, 1);
                m_ui_container["detail_vip_need_points_desc"].text = DocmData.GetEscLabel(12001, need_point_desc);
                break;
            case VIP_STATUS.CURRENT:
            case VIP_STATUS.LOCK:
                if (is_active) {
                    m_footer_status_tab_group.SetTab(m_ui_container["detail_vip_empty_tab"].transform);
                }
                else {
                    m_footer_status_tab_group.SetTab(m_ui_container["detail_vip_not_active_tab"].transform);
                    m_ui_container["detail_vip_not_active_lb"].text = DocmData.GetLabel(12003);
                }
                break;
            default:
                Debug.Log("VIP_STATUS erro");
                break;
        }
    }

    /// <summary>
    /// Sets the button type first, so gray state and loading images refer to activation items, and
    /// removes any leftover loading image for it.
    /// </summary>
    private void view_open_active_page(Hashtable map) {
        m_cur_btn_type = BUTTON_TYPE.VIP_ACTIVE;
        CleanLoadAnim(m_cur_btn_type);
        
        m_page_tab_group.SetTab(m_ui_container["active_page"].transform);
        m_ui_container["active_title"].text = DocmData.GetLabel(12013);
        // Defaults to true when the key is absent; the success callback sends false.
        bool repos = true;
        ///设置列表数据
        if (map.ContainsKey("repos")) {
            repos = (bool)map["repos"];
        }

        List<Item> active_mst_list = (List<Item>)map["active_item_list"];
        Transform tran = null; Item temp = new Item();
        m_active_item_list.GopInstantiate(active_mst_list.Count, ref m_active_child, repos);
        for (int i = 0; i < active_mst_list.Count; i++) {
            tran = m_active_child[i];
            temp = active_mst_list[i];
            SetActiveItemValue(ref tran, temp);
            // Each row's line depth follows its index.
            UiUtil.SetShadowItemDepth(m_ui_container[tran]["line"].transform, i);
        }
    }
    /// <summary>
    /// Refreshes whichever page is visible: the activation page is rebuilt with repos false, and
    /// the main page is reopened through VIP action_open.
    /// </summary>
    void view_active_success_callback(Hashtable map) {
        if (m_ui_container["active_page"].active) {
            Hashtable param = new Hashtable();
            param.Add("repos", false);
            MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_active_page"), param);
        } else if (m_ui_container["vip_main_page"].active) {
            Hashtable param = new Hashtable();
            param.Add("page_status", VIP_PAGE.VIP_MAIN_PAGE);
            MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open"),param);
        }
    }

    /// <summary>
    /// Fills one activation row. Owned items show the use tab; the rest show the buy tab with the
    /// current gem price.
    /// </summary>
    private void SetActiveItemValue(ref Transform cur_tran, Item active_item) {
        cur_tran.name = Util.AddParam(active_item.m_id) + cur_tran.name;
        m_ui_container[cur_tran]["active_item_icon"].icon = active_item.m_icon_name;
        m_ui_container[cur_tran]["active_item_title"].text = active_item.m_name;
        m_ui_container[cur_tran]["active_item_desc"].text = active_item.m_desc;
        m_ui_container[cur_tran]["own_num_lb"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(active_item.m_own));
        // The field is overwritten for each row, so after a rebuild it refers to the last row's
        // group.
        m_active_item_tab_group = m_ui_container[cur_tran]["active_item_nomal_tab_root"].transform.GetComponent<TabGroupGameobject>();
        if (active_item.m_own > 0) {
            //使用道具
            m_active_item_tab_group.SetTab(m_ui_container[cur_tran]["active_item_use_tab"].transform);
        }
        else {
            //购买并使用道具
            m_active_item_tab_group.SetTab(m_ui_container[cur_tran]["active_item_buy_tab"].transform);
            m_ui_container[cur_tran]["gems_cost_lb"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(active_item.m_id));
        }
        //设置灰色按钮
        var grays = cur_tran.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    /// <summary>
    /// Resets the level-up effect root and label scale, stops both animations, draws the bar from
    /// current values and rebuilds the item list.
    /// </summary>
    private void view_open_add_point_page(Hashtable map) {
        m_cur_btn_type = BUTTON_TYPE.VIP_ADD_POINT;
        CleanLoadAnim(m_cur_btn_type);

        m_page_tab_group.SetTab(m_ui_container["add_point_page"].transform);
        m_ui_container["ani_root"].active = false;
        m_ui_container["addpoint_level_progress_bar"]["next_level_lb"].transform.localScale = Vector3.one;
        m_ui_container["add_point_title"].text = DocmData.GetLabel(12014);
        int cur_vip_level = (int)map["cur_vip_level"];
        int cur_vip_point = (int)map["cur_vip_point"];
        int max_vip_level = (int)map["max_vip_level"];
        int cur_level_point = (int)map["cur_level_vip_point"];
        m_play_ani = false;
        m_stage_change_ani = false;
        // Baseline for the animation that view_add_point_success_callback starts.
        m_last_point = cur_vip_point;
        Transform root = m_ui_container["addpoint_level_progress_bar"].transform;
        SetVipProgressBar(root, cur_vip_level, max_vip_level, cur_vip_point, cur_level_point);

        ///设置列表数据
        List<Item> point_mst_list = (List<Item>)map["point_item_list"];
        Transform tran = null; Item temp = new Item();
        m_point_item_list.GopInstantiate(point_mst_list.Count, ref m_point_child);
        for (int i = 0; i < point_mst_list.Count; i++) {
            tran = m_point_child[i];
            temp = point_mst_list[i];
            SetPointItemValue(ref tran, temp);
            UiUtil.SetShadowItemDepth(m_ui_container[tran]["line"].transform, i);
        }

    }

    /// <summary>
    /// Stores the new stage, bounds, level and points. If the add-point page is visible it starts
    /// the bar animation and rebuilds the list without repositioning; if the main page is visible
    /// it starts the main-page animation instead.
    /// </summary>
    private void view_add_point_success_callback(Hashtable map) {
        m_cur_stage = (int)map["cur_vip_stage"];
        max_vip_lv = (int)map["cur_stage_max_vip_level"];
        min_vip_lv = (int)map["cur_stage_min_vip_level"];
        m_cur_level = (int)map["cur_vip_level"];
        m_cur_point = (int)map["cur_vip_point"];
        if (m_ui_container["add_point_page"].active) {
            m_play_ani = true;
            ///设置列表数据
            List<Item> point_mst_list = (List<Item>)map["point_item_list"];
            Transform tran = null; Item temp = new Item();
            m_point_item_list.GopInstantiate(point_mst_list.Count, ref m_point_child, false);
            for (int i = 0; i <  point_mst_list.Count; i++) {
                tran = m_point_child[i];
                temp = point_mst_list[i];
                SetPointItemValue(ref tran, temp);
                UiUtil.SetShadowItemDepth(m_ui_container[tran]["line"].transform, i);
            }
        }
        else if (m_ui_container["vip_main_page"].active) {
            
            m_stage_change_ani = true;
            m_last_vip_level = m_cur_level;
        }
    }

    void SetPointItemValue(ref Transform cur_tran, Item point_item) {
        cur_tran.name = Util.AddParam(point_item.m_id) + cur_tran.name;
        m_ui_container[cur_tran]["point_item_icon"].icon = point_item.m_icon_name;
        m_ui_container[cur_tran]["point_item_title"].text = point_item.m_name;
        m_ui_container[cur_tran]["point_item_desc"].text = point_item.m_desc;
        m_ui_container[cur_tran]["own_num_lb"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(point_item.m_own));
        m_point_item_tab_group = m_ui_container[cur_tran]["point_item_nomal_tab_root"].transform.GetComponent<TabGroupGameobject>();
        if (point_item.m_own > 0) {
            //使用道具
            m_point_item_tab_group.SetTab(m_ui_container[cur_tran]["point_item_use_tab"].transform);
        }
        else {
            //购买并使用道具
            m_point_item_tab_group.SetTab(m_ui_container[cur_tran]["point_item_buy_tab"].transform);
            m_ui_container[cur_tran]["gems_cost_lb"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(point_item.m_id));
        }

        //设置灰色按钮
        var grays = cur_tran.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    /// <summary>
    /// Per-second countdown. It stops itself when the main page is hidden. When time runs out it
    /// stops and reopens the main page, so the inactive state is redrawn.
    /// </summary>
    private void UpdateActivingTime() {
        if (!m_ui_container["vip_main_page"].active) {
            CancelInvoke("UpdateActivingTime");
            return;
        }

        long time_left = m_activing_end_time - TimerManager.GameTime();
        if (time_left < 0) {
            CancelInvoke("UpdateActivingTime");

            ///刷新VIP主界面
            MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open_vip_main_page"));
            return;
        }
        m_ui_container["actived_time_desc"].text = DocmData.GetEscLabel(12021, Util.SecToDHMS(time_left));
    }
    #endregion

    /// <summary>
    /// Stores the tip payload when the table has a "vip" key and clears the pending flag otherwise.
    /// The tip is shown when an animation finishes in Update.
    /// </summary>
    public void view_vip_level_up(Hashtable map) {
        if (map.ContainsKey("vip")) {
            m_vip_data = (string)map["vip"];
            m_is_lv_up = true;
        }
        else {
            m_is_lv_up = false;
        }
    }
    #region Animation
    /// <summary>
    /// Advances whichever bar animation is on, unless a level-up coroutine is scaling labels.
    /// </summary>
    void Update() {
        if (m_is_scale_changing) {
            return;
        }

        if (m_play_ani) {
            // At the value SetProgressAnimation jumps to at the stage cap, the main page is
            // reopened. The checks below still run in the same frame.
            if (m_last_point == VipModel.GetVipBrief(max_vip_lv - 1).m_need_point) {
                m_play_ani = false;
                var msg = new Hashtable();
                msg.Add("page_status", VIP_PAGE.VIP_MAIN_PAGE);
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open"), msg);
            }

            // Below the target the bar keeps moving. At the target it draws one final frame, stops
            // and shows any pending tip.
            if (m_cur_point > m_last_point) {
                SetProgressAnimation();
            }
            else if (m_last_point == m_cur_point) {
                SetProgressAnimation();
                m_play_ani = false;
                if (m_is_lv_up) {
                    TipModel.AddTips(TipModel.ParseVipLevelUpTip(54, m_vip_data));
                    m_is_lv_up = false;
                }
            }
        }

        if (m_stage_change_ani) {
            
            // Same steps for the main page. At the target it marks the current slot, shows any
            // pending tip and reopens the main page.
            if (m_cur_point > m_last_point) {
                SetMainPageAnimation();
            }
            else if (m_last_point == m_cur_point) {
                string child_root_name = string.Format("level_{0,2:D2}_root", (m_cur_level) % 10 != 0 ? (m_cur_level) % 10 : 10);
                m_ui_container["cur_stage_item"]["level_icon_root"][child_root_name]["is_cur_level_status"].active = true;
                m_ui_container["cur_stage_item"]["level_icon_root"][child_root_name]["is_not_cur_level_status"].active = false;
                m_stage_change_ani = false;
                if (m_is_lv_up) {
                    TipModel.AddTips(TipModel.ParseVipLevelUpTip(54, m_vip_data));
                    m_is_lv_up = false;
                }
                Hashtable msg = new Hashtable();
                msg.Add("page_status", VIP_PAGE.VIP_MAIN_PAGE);
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open"), msg);
            }else if(m_last_point == VipModel.GetVipBrief(max_vip_lv-1).m_need_point){
                m_stage_change_ani = false;
                string child_root_name = string.Format("level_{0,2:D2}_root", 10);
                m_ui_container["cur_stage_item"]["level_icon_root"][child_root_name]["is_cur_level_status"].active = true;
                m_ui_container["cur_stage_item"]["level_icon_root"][child_root_name]["is_not_cur_level_status"].active = false;
                Hashtable msg = new Hashtable();
                msg.Add("page_status", VIP_PAGE.VIP_MAIN_PAGE);
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_open"), msg);
                if (m_is_lv_up) {
                    TipModel.AddTips(TipModel.ParseVipLevelUpTip(54, m_vip_data));
                    m_is_lv_up = false;
                }
            }
        }
    }

    /// <summary>
    /// One frame of the main-page bar. It works out the level of the drawn points and their place
    /// in that level's span, adds a speed-based step and clamps it to the target. At a level
    /// boundary it starts MainLevelUpAnim and jumps the drawn value ahead.
    /// </summary>
    void SetMainPageAnimation() {
        int cur_level = VipModel.VipPointToLevel(m_last_point);

       
        VipBrief max = VipModel.GetVipBrief(cur_level);
        int next_point = max.m_need_point;

        int cur_min_point = 0;
        if (cur_level > 1) {
            VipBrief cur_max = VipModel.GetVipBrief(cur_level - 1);
            cur_min_point = cur_max.m_need_point;
        }

        int cur_point = m_last_point - cur_min_point;
        int next_level_point = next_point - cur_min_point;

        // Example: span 1000 and deltaTime 0.02 give round(12) = 12 points this frame.
        int delta = Mathf.RoundToInt(Time.deltaTime * next_level_point * speed);
        cur_point += delta;
        m_last_point += delta;

        // Clamped so neither value passes m_cur_point.
        cur_point = Mathf.Min(cur_point, m_cur_point - cur_min_point);
        m_last_point = Mathf.Min(m_last_point, m_cur_point);

        // A full span starts the catch-up coroutine from this level and jumps to the floor of
        // m_cur_level, or to the cap's need point when the target is at or beyond the stage cap.
        if (cur_point >= next_level_point) {
            cur_point = next_level_point;

            int index = cur_level % 10 != 0 ? (cur_level) % 10 : 10;
            Transform root = m_ui_container["cur_stage_item"]["level_" + (index).ToString("D2") + "_root"].transform;
            m_ui_container[root]["is_cur_level_status"].active = false;
            m_ui_container[root]["is_not_cur_level_status"].active = true;
            StartCoroutine("MainLevelUpAnim", cur_level);
            if (m_cur_level < max_vip_lv) {
                m_last_point = VipModel.GetVipBrief(m_cur_level - 1).m_need_point;
            } else {
                m_last_point = VipModel.GetVipBrief(max_vip_lv - 1).m_need_point;
            }
        }

        float progresss = 0.0f;
        string progresss_desc = string.Empty;

        // At the overall max the drawn value snaps to the target and the bar shows full with label
        // 40.
        if (cur_level == VipModel.GetVipMaxLevel()) {
            m_last_point = m_cur_point;
            progresss = 1.0f;
            progresss_desc = DocmData.GetLabel(40);
        } else {
            progresss = 1.0f * cur_point / next_level_point;
            progresss_desc = DocmData.GetEscLabel(8, Util.LongValueToCommaString(cur_point) + '&' + Util.LongValueToCommaString(next_level_point));
        }
        m_ui_container["cur_stage_item"]["progress_bar"].sliderValue = progresss;
        m_ui_container["cur_stage_item"]["progress_bar"].text = progresss_desc;
    }

    /// <summary>
    /// Steps from level+1 to m_cur_level. Example: 12 to 15 runs three times, for 13, 14 and 15.
    /// Each step waits about a third plus a half of anim_length. The stage cap gets a larger scale
    /// and a card effect; other levels update their labels. A hidden card ends the loop, and the
    /// flag is cleared either way.
    /// </summary>
    IEnumerator MainLevelUpAnim(int level) {
        m_is_scale_changing = true;
        int cur_level = level;
        for (int i = 0; i < m_cur_level - level; i++) {
            if(!m_ui_container["cur_stage_item"].active){
                break;
            }

            cur_level++;
            int index = cur_level % 10 != 0 ? (cur_level) % 10 : 10;
            Transform root = m_ui_container["cur_stage_item"]["level_" + (index).ToString("D2") + "_root"].transform;

            loadAnimEffect(root, "march_vip_ef01");
            UiUtil.SetVipLevelIcon(m_ui_container[root]["level_icon"].transform, cur_level, true);

            if (cur_level == max_vip_lv) {
                m_ui_container["cur_stage_item"]["next_level_lb"].transform.DOScale(new Vector3(2.0f, 2.0f, 2.0f), anim_length / 3);
                yield return new WaitForSeconds(anim_length / 3);
                loadAnimEffect(m_ui_container["cur_stage_item"].transform, "march_vip_ef02");
            }
            else {
                m_ui_container["cur_stage_item"]["cur_level_lb"].text = DocmData.GetEscLabel(12004, cur_level.ToString());
                m_ui_container["cur_stage_item"]["next_level_lb"].text = DocmData.GetEscLabel(12004, (cur_level + 1).ToString());

                m_ui_container["cur_stage_item"]["next_level_lb"].transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), anim_length / 4);
                yield return new WaitForSeconds(anim_length / 3);
            }
            m_ui_container["cur_stage_item"]["next_level_lb"].transform.DOScale(Vector3.one, anim_length / 2);
            yield return new WaitForSeconds(anim_length / 2);
        }
        m_is_scale_changing = false;
    }

    /// <summary>
    /// Add-point version of SetMainPageAnimation with the same point arithmetic. It drives
    /// addpoint_level_progress_bar and starts VipLevelUpAnim.
    /// </summary>
    void SetProgressAnimation() {
        int cur_level = VipModel.VipPointToLevel(m_last_point);

        VipBrief max = VipModel.GetVipBrief(cur_level);
        int next_point = max.m_need_point;

        int cur_min_point = 0;
        if (cur_level > 1) {
            VipBrief cur_max = VipModel.GetVipBrief(cur_level - 1);
            cur_min_point = cur_max.m_need_point;
        }

        int cur_point = m_last_point - cur_min_point;
        int next_level_point = next_point - cur_min_point;

        int delta = Mathf.RoundToInt(Time.deltaTime * next_level_point * speed);
        cur_point += delta;
        m_last_point += delta;

        cur_point = Mathf.Min(cur_point, m_cur_point - cur_min_point);
        m_last_point = Mathf.Min(m_last_point, m_cur_point);

        if (cur_point >= next_level_point) {
            cur_point = next_level_point;

            // ani_root is turned off before on so it is enabled again even if it was already
            // active.
            if (m_ui_container["ani_root"].active) {
                m_ui_container["ani_root"].active = false;
            }
            m_ui_container["ani_root"].active = true;
            StartCoroutine("VipLevelUpAnim", cur_level);
            if (m_cur_level < max_vip_lv) {
                m_last_point = VipModel.GetVipBrief(m_cur_level - 1).m_need_point;
            } else {
                m_last_point = VipModel.GetVipBrief(max_vip_lv - 1).m_need_point;
            }
        }

        float progresss = 0.0f;
        string progresss_desc = string.Empty;

        if (cur_level == VipModel.GetVipMaxLevel()) {
            m_last_point = m_cur_point;
            progresss = 1.0f;
            progresss_desc = DocmData.GetLabel(40);
        } else {
            progresss = 1.0f * cur_point / next_level_point;
            progresss_desc = DocmData.GetEscLabel(8, Util.LongValueToCommaString(cur_point) + '&' + Util.LongValueToCommaString(next_level_point));
        }

        m_ui_container["addpoint_level_progress_bar"]["progress_bar"].sliderValue = progresss;
        m_ui_container["addpoint_level_progress_bar"]["progress_bar"].text = progresss_desc;


    }

    /// <summary>
    /// Takes a fixed 1 s per level, 0.5 s to grow the label and 0.5 s to shrink it. At the stage
    /// cap the labels are left unchanged and the scale is 2 instead of 1.5.
    /// </summary>
    IEnumerator VipLevelUpAnim(int level) {
        m_is_scale_changing = true;
        int cur_level = level;
        for (int i = 0; i < m_cur_level - level; i++) {
            cur_level++;
            if (cur_level == max_vip_lv) {
                m_ui_container["addpoint_level_progress_bar"]["next_level_lb"].transform.DOScale(new Vector3(2.0f, 2.0f, 2.0f), 0.5f);
            }
            else {
                m_ui_container["addpoint_level_progress_bar"]["next_level_lb"].transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f);
            }

            if (cur_level != max_vip_lv) {
                m_ui_container["addpoint_level_progress_bar"]["cur_level_lb"].text = DocmData.GetEscLabel(12004, cur_level.ToString());
                m_ui_container["addpoint_level_progress_bar"]["next_level_lb"].text = DocmData.GetEscLabel(12004, (cur_level + 1).ToString());
            }

            yield return new WaitForSeconds(0.5f);

            m_ui_container["addpoint_level_progress_bar"]["next_level_lb"].transform.DOScale(Vector3.one, 0.5f);

            yield return new WaitForSeconds(0.5f);
        }
        m_is_scale_changing = false;
    }
    #endregion

    private void view_active_item_use_btn(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    private void view_active_item_buy_use_btn_callback(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    private void view_point_item_use_btn(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    private void view_point_item_buy_use_btn_callback(Hashtable map) {
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// Greys every RestoreGrayColor in the window, hides the pressed button and puts a loading
    /// image at its position and bounds. The image is recorded under the current button type after
    /// any old one is removed.
    /// </summary>
    private void SetBtnGrayRequest(Hashtable map) {
        Transform btn_tran = (Transform)map["button"];
        var grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays) {
            gray.SetGray();
        }

        Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(btn_tran);
        m_ui_container[btn_tran].active = false;
        GameObject loading_img = UiUtil.LoadWeadLoad(m_ui_container[btn_tran].parent, btn_tran.localPosition, bound);
        CleanLoadAnim(m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, loading_img);
    }

    /// <summary>
    /// Destroys the stored loading image for this type and removes its entry; it does nothing if
    /// there is none.
    /// </summary>
    private void CleanLoadAnim(BUTTON_TYPE type) {
        if (m_load_list.ContainsKey(type)) {
            if (null != m_load_list[type]) {
                GameObject.DestroyImmediate(m_load_list[type]);
            }
            m_load_list.Remove(type);
        }
    }

    /// <summary>
    /// Greys the buttons while a request of the current button type is pending and restores them
    /// otherwise.
    /// </summary>
    private void SetGrayBtn(RestoreGrayColor[] grays) {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type)) {
            foreach (RestoreGrayColor gray in grays) {
                gray.SetGray();
            }
        }
        else {
            foreach (RestoreGrayColor gray in grays) {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// Colours and the button come back only when the reply type matches the open page's button
    /// type. The loading image of that type is cleared in every case.
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map) {
        SeqType type = (SeqType)map["type"];
        if (m_cur_btn_type == type.m_type) {
            var grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
            foreach (RestoreGrayColor gray in grays) {
                gray.Reset();
            }
            if (null != type.m_btn) {
                m_ui_container[type.m_btn].active = true;
            }
        }
        CleanLoadAnim(type.m_type);
        yield break;
    }
}
