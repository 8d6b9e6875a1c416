/*
 * Drives a three-page march setup window: hero, troops and resources, switched through m_page_tab.
 * The view_* entry points receive Hashtables with a MarchSelectParam, lists and limits, store them
 * in fields and redraw the matching widgets. Troop and resource rows carry their index and id in
 * the transform name; the input and slider callbacks parse these back, clamp the count against the
 * capacity left, write a TroopSize or Resource entry into m_march_param, and refresh the capacity
 * bars and march time. view_init must run before any page method, and the knight, dragon and
 * capacity refreshes read m_map_tile_base, which is assigned only when the troops page message
 * carries it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extends WindowBaseView; m_ui_container, m_trans and m_item_path, used throughout, are not
/// declared here and so come from the base class.
/// </summary>
public class MarchSelectView : WindowBaseView
{
    // March types of the march select window (MarchSelectParam.m_march_type), as MARCH_TYPE where they meet
    public enum TroopType
    {
        /// <summary>
        /// Compared as ints against m_march_param.m_march_type, so each value must equal the number
        /// the caller sends; the gaps in the numbering are deliberate values, not defaults.
        /// </summary>
        TT_ATTACK = 0,
        TT_TRANSPORT = 2,
        TT_REINFORCE = 3,
        TT_OCCUPY = 4,
        TT_RALLY = 7,
        TT_STATE_ASSIGN = 9,
        TT_HOLD = 18,
        TT_MATERIAL_HOLD = 19,
        TT_MATERIAL_ATTACK = 20,
        TT_MATERIAL_REINFORCE = 21,
        TT_CALL = 22,
    }

    // Select types of a march limit (MarchSelectLimit.m_select_type), as MARCH_SELECT_TYPE
    public enum ST
    {
        /// <summary>
        /// A limit whose m_select_type equals this value makes the matching part of the page skip
        /// or hide its selector: knight row, dragon tab or troop capacity bar.
        /// </summary>
        ST_SELECT_DISABLE = 2,
    }

    private UIPlayTween play_tween; // 主面板播放动画组件
    private GameObject resource_obj; // 资源载入有关
    /// <summary>
    /// Layout variant of the troop queue panel, chosen by GetMarchQueueStatus; each variant picks
    /// its own tab, panel x offset and queue position list.
    /// </summary>
    private enum MARCH_QUEUE_STATUS
    {
        REINFORCE = 0,
        LOCK_DRAGON = 1,
        UNLOCK_DRAGON = 2,
    }

    /// <summary>
    /// The six tab groups are filled with their alternative transforms in view_init, and SetTab
    /// later switches between them by transform.
    /// </summary>
    private TabGroup m_page_tab = new TabGroup();
    private TabGroup m_hero_status_tab = new TabGroup();
    private TabGroup m_troop_list_tab = new TabGroup();
    private TabGroup m_troop_capacity_tab = new TabGroup();
    private TabGroup m_troop_load_tab = new TabGroup();
    private TabGroup m_resource_status_tab = new TabGroup();

    /// <summary>
    /// Selection being built; every page or refresh message replaces it with the caller's object,
    /// while the slider callbacks change it in place through AddTroopsListInParam and
    /// AddResourceListInParam.
    /// </summary>
    private MarchSelectParam m_march_param = new MarchSelectParam();
    private CameraView m_knight_troop_list = new CameraView();
    private ObjInstantian m_troop_list = new ObjInstantian();
    /// <summary>
    /// Slider fractions from the last quick select, indexed like the troop rows; its length comes
    /// from TrainModel.GetTroopTypeNum, not from m_brief_list.
    /// </summary>
    private List<float> m_troop_list_value = new List<float>();

    private string resource_item_name = "resource_list_item";
    private InstantianObjList resource_list = new InstantianObjList();
    private InstantianObjList knight2_list = new InstantianObjList();

    private CameraView m_no_troops_status = new CameraView();
    private CameraView m_troops_queue_camera_view = new CameraView();
    private ObjInstantian m_troops_queue = new ObjInstantian();
    /// <summary>
    /// Quick select toggle: false means the next press fills the sliders, true means it clears
    /// them; view_open resets it to false.
    /// </summary>
    private bool has_quick_select = false;
    /// <summary>
    /// Only used inside OnTroopsItemSliderChange, where it is reset on every call before deciding
    /// whether the queue icons must be redrawn.
    /// </summary>
    private bool need_change_troops_queue = false;
    private List<string> m_drag_camera_without_list = new List<string>();
    /// <summary>
    /// Message names kept from the last dragon select or unselect; each is broadcast with an empty
    /// table right after being stored.
    /// </summary>
    private string m_select_dragon_callback = String.Empty;
    private string m_unselect_dragon_callback = String.Empty;

    private List<KnightDetail> m_knight_list = new List<KnightDetail>();
    private List<Transform> m_knight_trans_list = new List<Transform>();
    private List<TroopBrief> m_brief_list = new List<TroopBrief>();
    /// <summary>
    /// Troop capacity for this march; it is the denominator of the capacity bar and the ceiling
    /// used by every troop clamp and optimizer.
    /// </summary>
    private long m_max_troop_num;
    /// <summary>
    /// Troop types shown as icons in the queue panel, in the order their sliders first became
    /// non-zero; cleared whenever the troops page is opened.
    /// </summary>
    private List<TroopSize> m_troops_queue_list = new List<TroopSize>();
    private MapTileBase m_map_tile_base;
    private List<Transform> m_brief_trans_list = new List<Transform>();
    /// <summary>
    /// -1 means no load limit; SetLoadCapacityInfo treats any value at or below zero as unlimited.
    /// </summary>
    private int m_troop_load_max = -1;
    /// <summary>
    /// m_troop_load_max divided by m_rate with integer division, e.g. 1000 / 3 gives 333;
    /// recomputed whenever either input changes.
    /// </summary>
    private int m_real_troop_load_max = -1;
    /// <summary>
    /// Divisor for the displayed load; it must be non-zero because it divides ints when
    /// m_real_troop_load_max is computed.
    /// </summary>
    private int m_rate = 1;

    private List<Resource> m_resource_list = new List<Resource>();
    /// <summary>
    /// Total resource amount the march can carry; each row's clamp is this value minus what the
    /// other rows already hold.
    /// </summary>
    private long m_resource_limit;
    private int m_march_time;
    private List<Transform> m_resource_trans_list = new List<Transform>();

    public MarchSelectView()
    {
    }

    /// <summary>
    /// Widget names registered with m_ui_container.Prepare so they can be looked up by name on the
    /// container root.
    /// </summary>
    private static string[] needAddWidgetObj = {  
        "title",
        "select_hero_page",
        "select_troops_page",
        "select_resources_page", 

        "no_qishi_list_status",
        "no_need_list_status",
        "normal_list_status",

        "no_hero_knight_list_status",
        "no_hero_no_knight_list_status",  
            
        "no_availabe_hero_status",
        "availabe_hero_status",
        "no_need_hero_status",

        "hero_select_box_btn",

        "qishi_list_panel",
        "qishi_list_root",
        "knight_list_panel",
        "knight_list_root",

        "troops_list_panel",
        "troops_list_root",
        "no_troops_status",
        "troops_list_status",

        "troops_capacity_status_root",
        "load_capacity_status_root",

        "troops_within_the_limit",
        "troops_beyond_the_limit",

        "load_beyond_the_limit",
        "load_within_the_limit",

        "resource_list_panel",
        "resource_list_root",

        "resource_beyond_the_limit",
        "resource_within_the_limit",

        "time_root",
        "tax_rate_desc",

        "exp_btn",

        "back_btn",
        "next_btn",

        "none_status",
        "attack_status",
        "reinforce_status",
        "transport_status",
        "occupy_status",
        "next_status",
        "next_gray_status",
        "knight_list_item",
        "troops_up_pos",
        "troops_down_pos",
    };

    /// <summary>
    /// Builds the widgets once per view: registers names, loads the dynamic row, initialises the
    /// scroll lists and fills each tab group in a fixed order.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(needAddWidgetObj);
        // Runs before the list Init calls so that the loaded troop row already sits under
        // troop_item_list_root when that root is handed to m_troop_list.
        DynamicLoadNode();
        m_knight_troop_list.Init(m_ui_container["troops_list_panel"].transform, CameraView.ScrollDirection.Vertical);
        m_troop_list.Init(m_ui_container["troops_list_panel"]["troop_item_list_root"].transform, 0, 0, 1, false);
        // The resource row prefab is loaded from the item path and handed to resource_list, which
        // instantiates one copy per resource.
        resource_obj = (GameObject)ResourceManager.Load(m_item_path + resource_item_name);
        resource_list.Init(m_ui_container["resource_list_panel"].transform,
           m_ui_container["resource_list_root"].transform,
           resource_obj, 150, 0, 1,
           InstantianObjList.ScrollDirection.Vertical, false);

        // SetTab is always called with one of these transforms, so every page name used by
        // SetBtnStatus must be among the ones added here.
        m_page_tab.AddTab(m_ui_container["select_hero_page"].transform);
        m_page_tab.AddTab(m_ui_container["select_troops_page"].transform);
        m_page_tab.AddTab(m_ui_container["select_resources_page"].transform);

        m_hero_status_tab.AddTab(m_ui_container["no_availabe_hero_status"].transform);
        m_hero_status_tab.AddTab(m_ui_container["availabe_hero_status"].transform);
        m_hero_status_tab.AddTab(m_ui_container["no_need_hero_status"].transform);

        // Switches between the empty-state scroll view and the filled troop list, depending on
        // whether any troop type is available.
        m_troop_list_tab.AddTab(m_ui_container["no_troops_status_scroll_view"].transform);
        m_troop_list_tab.AddTab(m_ui_container["troops_list_status"].transform);

        m_troop_capacity_tab.AddTab(m_ui_container["troops_within_the_limit"].transform);
        m_troop_capacity_tab.AddTab(m_ui_container["troops_beyond_the_limit"].transform);

        // Note the order here and for resources: the "beyond" state is added before "within",
        // unlike the troop capacity group above.
        m_troop_load_tab.AddTab(m_ui_container["load_beyond_the_limit"].transform);
        m_troop_load_tab.AddTab(m_ui_container["load_within_the_limit"].transform);

        m_resource_status_tab.AddTab(m_ui_container["resource_beyond_the_limit"].transform);
        m_resource_status_tab.AddTab(m_ui_container["resource_within_the_limit"].transform);

        m_no_troops_status.Init(m_ui_container["no_troops_status_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        m_troops_queue.Init(m_ui_container["troops_queue_root"].transform, 0, 0, 1, false);

        // 这个滚动条是空的,禁用掉不然有空白拖拽触发
        BoxCollider no_troop_sp = m_ui_container["no_troops_status_scroll_view_scroll_camera"].transform.GetComponent<BoxCollider>();
        no_troop_sp.enabled = false;

        m_drag_camera_without_list = new List<string>();
        m_drag_camera_without_list.Add("item_slider");
        m_drag_camera_without_list.Add("slider_thumb");
    }

    public void DynamicLoadNode()
    {
        // Instantiates the simple troop row and parents it under the list root's
        // simple_troop_list_item node, where m_troop_list can find it.
        GameObject troops_list_panel = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(troops_list_panel, m_ui_container["troops_list_panel"]["troop_item_list_root"]["simple_troop_list_item"].transform);
    }

    /// <summary>
    /// Shows the window, resets the selection and asks for the first page by broadcasting an action
    /// built from "MarchSelect" and the first_page value.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        play_tween.Play(true);
        // A fresh MarchSelectParam drops any selection left from the previous time the window was
        // open.
        m_march_param = new MarchSelectParam();
        string first_page = (string)map["first_page"];
        MsgManager.Broadcast(MsgHelper.Action("MarchSelect", first_page), null);

        // Every open starts with the quick select button in fill mode.
        has_quick_select = false;
        yield break;
    }

    /// <summary>
    /// Plays the panel tween backwards when one exists; without a tween the root widget is simply
    /// deactivated.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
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

    /// <summary>
    /// Shows the hero page; is_first_page and is_end_page must be present, because unboxing a
    /// missing (null) entry to bool throws.
    /// </summary>
    IEnumerator view_select_hero_page(Hashtable map)
    {
        // 英雄选择页面
        m_page_tab.SetTab(m_ui_container["select_hero_page"].transform);
        m_march_param = (MarchSelectParam)map["march_param"];
        m_knight_list = (List<KnightDetail>)map["knight_list"];
        bool is_first = (bool)map["is_first_page"];
        bool is_end = (bool)map["is_end_page"];

        SetBtnStatus("select_hero_page", is_first, is_end, m_march_param.m_march_type);

        m_ui_container["select_hero_page"]["title"].text = DocmData.GetLabel(33034);

        yield break;
    }

    /// <summary>
    /// Dragon unselect: caches the new selection and capacity, redraws dragon, capacity and march
    /// time, then broadcasts the stored callback name if the table provides a non-empty one.
    /// </summary>
    void view_unselect_dragon_btn(Hashtable hash_param)
    {
        // 选择骑士圣物
        m_march_param = (MarchSelectParam)hash_param["march_param"];
        // The entry must be a boxed long; a boxed int here throws InvalidCastException on
        // unboxing.
        m_max_troop_num = (long)hash_param["max_troop_num"];
        SetDragonInfo(hash_param);
        SetTroopsCapacity();
        SetMarchTimeBuffInfo();

        if (hash_param.ContainsKey("unselect_dragon_callback"))
        {
            m_unselect_dragon_callback = (string)hash_param["unselect_dragon_callback"];
            if (!string.IsNullOrEmpty(m_unselect_dragon_callback))
            {
                Hashtable hash = new Hashtable();
                MsgManager.Broadcast(m_unselect_dragon_callback, hash);
            }
        }        
    }

    /// <summary>
    /// When there are no troop types the knight row lives inside the empty-state scroll view, so
    /// the transform overload is used; otherwise the troop list panel's knight row is updated.
    /// </summary>
    void view_unselect_dragon_callback(Hashtable hash_param)
    {
        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(hash_param, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(hash_param);
        }

        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, hash_param);
    }

    void view_select_dragon_btn(Hashtable hash_param)
    {
        // 选择骑士圣物
        m_march_param = (MarchSelectParam)hash_param["march_param"];
        m_max_troop_num = (long)hash_param["max_troop_num"];
        SetDragonInfo(hash_param);
        SetTroopsCapacity();
        SetMarchTimeBuffInfo();

        if (hash_param.ContainsKey("select_dragon_callback"))
        { 
            m_select_dragon_callback = (string)hash_param["select_dragon_callback"];
            if (!string.IsNullOrEmpty(m_select_dragon_callback))
            {
                Hashtable hash = new Hashtable();
                MsgManager.Broadcast(m_select_dragon_callback, hash);
            }
        }
    }

    void view_select_dragon_callback(Hashtable hash_param)
    {
        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(hash_param, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(hash_param);
        }

        //这里要判断能否选择骑士
        if (KnightModel.GetUnAssignKnightList().Count <= 1)
        {
            m_ui_container["troops_list_status"]["select_knight_btn"].active = false;
        }

        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, hash_param);
    }

    void view_knight_upgrade_callback(Hashtable hash_param)
    {
        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(hash_param, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(hash_param);
        }
    }

    void view_select_knight_callback(Hashtable hash_param)
    {
        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(hash_param, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(hash_param);
        }
    }

    void view_call_knight_callback(Hashtable hash_param)
    {
        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(hash_param, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(hash_param);
        }

        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type);
    }

    /// <summary>
    /// Only the unlocked-dragon layout is drawn here; the dragon tab group is re-enabled first so
    /// that a king-case hide from an earlier call does not persist.
    /// </summary>
    void SetDragonInfo(Hashtable hash_param)
    {
        MARCH_QUEUE_STATUS status = GetMarchQueueStatus();
        m_ui_container["unlock_dragon_tab_status"]["dragon_info_root"]["select_dragon_tab_group"].selfActive = true;

        if (status == MARCH_QUEUE_STATUS.UNLOCK_DRAGON)
        {   // 有骑士圣物面板下的初始化
            UITransform unlock_dragon_tab_trans = m_ui_container["unlock_dragon_tab_status"]["dragon_info_root"];
            // Required in the unlocked layout; status 0 together with an unlocked dragon system is
            // the only case that shows the dragon role.
            int dragonStatus = (int)hash_param["dragon_status"];
            unlock_dragon_tab_trans["dragon_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 108);

            if (hash_param.ContainsKey("march_param"))
            {
                m_march_param = (MarchSelectParam)hash_param["march_param"];
            }

            GameObject parent = m_ui_container["troops_queue_info_root"]["dragon_role_root"].gameObject;

            if (dragonStatus == 0 && DragonModel.IsSelfDragonUnlock())
            {   // 被选择了（状态标识位为这个且解锁骑士圣物系统）
                Util.SetActive(parent, true);
                // The two prefab names select the selected and unselected dragon animations; the
                // unselected one also shows anim_root.
                if (m_march_param.m_has_dragon)
                {
                    LoadDragonPrefab("62-3-extra-a2");
                    unlock_dragon_tab_trans["select_dragon_tab_status"].SetTab();
                    unlock_dragon_tab_trans["anim_root"].active = false;
                    
                }
                else
                {
                    LoadDragonPrefab("62-3-extra-a3");
                    unlock_dragon_tab_trans["not_select_dragon_tab_status"].SetTab();
                    unlock_dragon_tab_trans["anim_root"].active = true;
                }

                //国王状态下，2级时，不能选圣物（强制选骑士)
                if (hash_param.ContainsKey("march_param") && ManorModel.IsKing(UserData.GetUserId(), true) &&
                   m_march_param.m_march_type == (int)TroopType.TT_CALL &&
                   hash_param.ContainsKey("knight_select_status") && (int)hash_param["knight_select_status"] == 1)
                {
                    m_ui_container["unlock_dragon_tab_status"]["dragon_info_root"]["select_dragon_tab_group"].selfActive = false;
                }
            }
            else
            {
                Util.SetActive(parent, false);
                unlock_dragon_tab_trans["not_select_dragon_tab_status"].SetTab();
                unlock_dragon_tab_trans["anim_root"].active = false;
            }
        }
    }

    /// <summary>
    /// Updates the knight row in the troop list panel; when the knight limit is disabled it returns
    /// before touching either the row or the queue tab's knight role.
    /// </summary>
    void SetKnightInfo(Hashtable hash_param)
    {
        if (m_map_tile_base.m_knight_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
        {
            return;
        }
        // Status mapping here: 0 knight chosen, 2 assigned, 1 none, 3 locked, and any other value
        // falls to the dispatched tab.
        int knight_select_status = (int)hash_param["knight_select_status"];
        UITransform knight_list_tab_trans = m_ui_container["troops_list_panel"]["knight_list_tab_group"];
        if (knight_select_status == 0)
        {
            knight_list_tab_trans["have_knight_status"].SetTab();
            KnightDetail knight_detail = (KnightDetail)hash_param["knight_detail"];
            knight_list_tab_trans["knight_icon"].icon = knight_detail.m_icon_name_small;
            // The label takes its arguments as one '&'-joined string, here the knight name and
            // level.
            knight_list_tab_trans["knight_name_desc"].text = DocmData.GetEscLabel(55004, knight_detail.m_name + "&" + knight_detail.m_level.ToString());
        }
        else if (knight_select_status == 2)
        {
            knight_list_tab_trans["have_assign_knight_status"].SetTab();
        }
        else if (knight_select_status == 1)
        {
            knight_list_tab_trans["no_knight_status"].SetTab();
        }
        else if (knight_select_status == 3)
        {
            knight_list_tab_trans["lock_knight_status"].SetTab();
            knight_list_tab_trans["lock_knight_status"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 139);
        }
        else
        {   // idx = 4
            knight_list_tab_trans["dispatched_knight_status"].SetTab();
        }

        SetKnightRoleInfo(knight_select_status, hash_param);
    }

    /// <summary>
    /// Same drawing for an explicit row transform, without the knight-limit check;
    /// SetTroopKnightInfo hides the row itself when knights are disabled.
    /// </summary>
    void SetKnightInfo(Hashtable hash_param, Transform trans)
    {
        int knight_select_status = (int)hash_param["knight_select_status"];
        UITransform knight_list_tab_trans = m_ui_container[trans];

        // Here 4 is matched explicitly and any unknown status falls to no_knight, so a status
        // outside 0–4 draws differently from the other overload.
        if (knight_select_status == 0)
        {
            knight_list_tab_trans["have_knight_status"].SetTab();
            KnightDetail knight_detail = (KnightDetail)hash_param["knight_detail"];
            knight_list_tab_trans["knight_icon"].icon = knight_detail.m_icon_name_small;
            knight_list_tab_trans["knight_name_desc"].text = DocmData.GetEscLabel(55004, knight_detail.m_name + "&" + knight_detail.m_level.ToString());
        }
        else if (knight_select_status == 2)
        {
            knight_list_tab_trans["have_assign_knight_status"].SetTab();
        }
        else if (knight_select_status == 4)
        {
            knight_list_tab_trans["dispatched_knight_status"].SetTab();
        }
        else if (knight_select_status == 3)
        {
            knight_list_tab_trans["lock_knight_status"].SetTab();
            knight_list_tab_trans["lock_knight_status"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 139);
        }
        else
        {   // idx = 1
            knight_list_tab_trans["no_knight_status"].SetTab();
        }

        SetKnightRoleInfo(knight_select_status, hash_param);
    }
   
    /// <summary>
    /// Marks the knight row whose id matches the message and clears all others.
    /// </summary>
    IEnumerator view_select_box_btn(Hashtable map)
    {
        int knight_id = (int)map["knight_id"];
        SetItemSelectById(knight_id);
        yield break;
    }

    /// <summary>
    /// Shows the dragon check mark from the new selection; max_troop_num is optional here and the
    /// previous capacity is kept when absent.
    /// </summary>
    IEnumerator view_hero_select_box_btn(Hashtable map)
    {
        m_march_param = (MarchSelectParam)map["march_param"];
        m_ui_container["hero_select_box_btn"]["select_sp"].active = m_march_param.m_has_dragon;
        if (map.ContainsKey("max_troop_num"))
        {
            m_max_troop_num = (long)map["max_troop_num"];
        }
        SetTroopsCapacity();
        SetMarchTimeBuffInfo();
        yield break;
    }

    /// <summary>
    /// Picks the queue layout from march type, king status and dragon availability; reinforce-like
    /// marches win first.
    /// </summary>
    MARCH_QUEUE_STATUS GetMarchQueueStatus()
    {
        int march_type = m_march_param.m_march_type;
        // 增援 返回 MARCH_QUEUE_STATUS.REINFORCE

        if (march_type == (int)TroopType.TT_REINFORCE ||
            march_type == (int)TroopType.TT_MATERIAL_REINFORCE ||
            (march_type == (int)TroopType.TT_CALL && !ManorModel.IsKing(UserData.GetUserId(), true)))
        {
            return MARCH_QUEUE_STATUS.REINFORCE;
        }

        // 没有骑士圣物 返回 MARCH_QUEUE_STATUS.LOCK_DRAGON
        if (!DragonModel.IsSelfDragonUnlock() && !ManorModel.IsKing(UserData.GetUserId(), true) || m_map_tile_base.m_dragon_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
        {
            return MARCH_QUEUE_STATUS.LOCK_DRAGON;
        }

        // 骑士圣物 返回 MARCH_QUEUE_STATUS.UNLOCK_DRAGON
        return MARCH_QUEUE_STATUS.UNLOCK_DRAGON;
    }

    /// <summary>
    /// Moves the queue panel horizontally and selects the layout tab; only x changes, y and z keep
    /// their current values.
    /// </summary>
    void SetMarchQueueStatusInfo()
    {
        MARCH_QUEUE_STATUS status = GetMarchQueueStatus();
        Vector3 pos = m_ui_container["troops_queue_panel"].transform.localPosition;

        switch (status)
        {
            case MARCH_QUEUE_STATUS.REINFORCE:
                pos.x = 73;
                m_ui_container["troops_queue_panel"].transform.localPosition = pos;
                m_ui_container["troops_queue_tab_group"]["reinforce_tab_status"].SetTab();
                break;
            case MARCH_QUEUE_STATUS.LOCK_DRAGON:
                pos.x = -44;
                m_ui_container["troops_queue_panel"].transform.localPosition = pos;
                m_ui_container["troops_queue_tab_group"]["lock_dragon_tab_status"].SetTab();
                break;
            case MARCH_QUEUE_STATUS.UNLOCK_DRAGON:
                pos.x = 200;
                m_ui_container["troops_queue_panel"].transform.localPosition = pos;
                m_ui_container["troops_queue_tab_group"]["unlock_dragon_tab_status"].SetTab();
                break;
        }
    }

    /// <summary>
    /// Rebuilds the queue icons from scratch: every item is returned, then one is added per queued
    /// troop type and placed at the layout's position with the same index.
    /// </summary>
    void SetTroopsQueueInfo()
    {
        m_troops_queue.ReturnAllItem();
        List<MarchQueuePosBrief> pos_list = GetCurMarchQueueList();

        for (int i = 0; i < m_troops_queue_list.Count; i++)
        {
            TroopSize info = m_troops_queue_list[i];

            Transform trans = m_troops_queue.AddItem();

            // The position list bounds how many icons get placed; the loop stops as soon as it
            // runs out of positions.
            if (i >= pos_list.Count)
                break;

            MarchQueuePosBrief item = pos_list[i];

            trans.localPosition = item.pos;
            trans.localScale = item.scale;
            m_ui_container[trans].alpha = item.alpha;
            m_ui_container[trans]["troops_icon"].depth = item.order;
            m_ui_container[trans]["troops_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TROOPS_ROLE, info.m_id);
        }
    }

    /// <summary>
    /// Returns the position list for the current layout from MarchSelectModel; the empty list is
    /// only kept if the status matches no case.
    /// </summary>
    List<MarchQueuePosBrief> GetCurMarchQueueList()
    {
        List<MarchQueuePosBrief> pos_list = new List<MarchQueuePosBrief>();
        MARCH_QUEUE_STATUS status = GetMarchQueueStatus();

        switch (status)
        {
            case MARCH_QUEUE_STATUS.REINFORCE:
                pos_list = MarchSelectModel.GetReinforceMarchQueueBriefList();
                break;
            case MARCH_QUEUE_STATUS.LOCK_DRAGON:
                pos_list = MarchSelectModel.GetNoDragonMarchQueueBriefList();
                break;
            case MARCH_QUEUE_STATUS.UNLOCK_DRAGON:
                pos_list = MarchSelectModel.GetHaveDragonMarchQueueBriefList();
                break;
        }
        return pos_list;
    }

    /// <summary>
    /// Returns the tab transform of the current layout, defaulting to the reinforce tab, so
    /// SetKnightRoleInfo draws into the visible tab.
    /// </summary>
    Transform GetCurMarchQueueTab()
    {
        Transform trans = m_ui_container["troops_queue_tab_group"]["reinforce_tab_status"].transform;
        MARCH_QUEUE_STATUS status = GetMarchQueueStatus();

        switch (status)
        {
            case MARCH_QUEUE_STATUS.REINFORCE:
                trans = m_ui_container["troops_queue_tab_group"]["reinforce_tab_status"].transform;
                break;
            case MARCH_QUEUE_STATUS.LOCK_DRAGON:
                trans = m_ui_container["troops_queue_tab_group"]["lock_dragon_tab_status"].transform;
                break;
            case MARCH_QUEUE_STATUS.UNLOCK_DRAGON:
                trans = m_ui_container["troops_queue_tab_group"]["unlock_dragon_tab_status"].transform;
                break;
        }
        return trans;
    }

    /// <summary>
    /// Status 0 shows the chosen knight's large icon in the queue tab; every other status shows the
    /// no-knight tab.
    /// </summary>
    void SetKnightRoleInfo(int status, Hashtable hash_param)
    {
        Transform trans = GetCurMarchQueueTab();

        if (status == 0)
        {
            m_ui_container[trans]["have_knight_tab_status"].SetTab();
            KnightDetail knight_detail = (KnightDetail)hash_param["knight_detail"];
            m_ui_container[trans]["knight_icon"].icon = knight_detail.m_icon_name;
        }
        else
        {
            m_ui_container[trans]["no_knight_tab_status"].SetTab();
        }
    }

    /// <summary>
    /// Keeps the current dragon animation when the first child's name already contains anim_name;
    /// otherwise replaces it.
    /// </summary>
    void LoadDragonPrefab(string anim_name)
    {
        GameObject parent = m_ui_container["troops_queue_info_root"]["dragon_role_root"].gameObject;
        if (parent.transform.childCount > 0)
        {
            GameObject child = parent.transform.GetChild(0).gameObject;
            if (child.name.Contains(anim_name))
            {
                return;
            }
            else
            {
                //需要Destroy
                GameObject.DestroyImmediate(child);
            }
        }

        GameObject dragon_prefab = ResourceManager.Load("prefab/scene/FreeMap/BuildingAnimation/" + anim_name) as GameObject;

        // If the prefab cannot be loaded the root is left empty, since any old child has already
        // been destroyed.
        if (dragon_prefab == null)
        {
            return;
        }

        GameObject prefab = Util.AddChild(m_ui_container[parent].gameObject, dragon_prefab);
        // Each animation has its own local offset; any name other than the selected one uses the
        // second position.
        if (anim_name == "62-3-extra-a2")
        {
            prefab.transform.localPosition = new Vector3(22, -5, 3);
        }
        else
        {
            prefab.transform.localPosition = new Vector3(22, 4, 1);
        }
        m_ui_container[prefab.transform].sortingLayerID = 5;
    }

    /// <summary>
    /// Shows the troops page: caches selection, troop list, load limit, rate, tile limits and
    /// capacity, then redraws queue layout, capacity, dragon, knight, quick select, march time and
    /// buttons in that order.
    /// </summary>
    IEnumerator view_select_troops_page(Hashtable map)
    {
        m_march_param = (MarchSelectParam)map["march_param"];

        m_page_tab.SetTab(m_ui_container["select_troops_page"].transform);
        // The queue starts empty on each entry; icons come back only as sliders change.
        m_troops_queue_list.Clear();
        m_troops_queue.ReturnAllItem();
        m_ui_container["troops_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 14);
        bool is_first = (bool)map["is_first_page"];
        bool is_end = (bool)map["is_end_page"];
        m_brief_list = (List<TroopBrief>)map["brief_list"];
        if (map.ContainsKey("load_max_num"))
        {
            m_troop_load_max = (int)map["load_max_num"];
        }
        else
        {
            m_troop_load_max = -1;
        }
        if (map.ContainsKey("rate"))
        {
            m_rate = (int)map["rate"];
        }
        else
        {
            m_rate = 1;
        }
        // Example: load_max_num 9000 and rate 3 give 3000; without either key, -1 / 1 = -1, which
        // later reads as unlimited.
        m_real_troop_load_max = m_troop_load_max / m_rate;
        if (map.ContainsKey("map_tile_base"))
        {
            m_map_tile_base = (MapTileBase)map["map_tile_base"];
        }
        if (map.ContainsKey("max_troop_num"))
        {
            m_max_troop_num = (long)map["max_troop_num"];
        }

        // The fields above must be set before these calls, since GetMarchQueueStatus,
        // SetTroopsCapacity and SetKnightInfo all read m_march_param and m_map_tile_base.
        SetMarchQueueStatusInfo();
        SetTroopsCapacity();
        SetDragonInfo(map);
        SetTroopKnightInfo(map);

        SetQuickSelectBtnStatus();
        SetMarchTimeBuffInfo();

        SetBtnStatus("select_troops_page", is_first, is_end, m_march_param.m_march_type, map);

        yield break;
    }

    /// <summary>
    /// Draws either the empty state with only a knight row or the troop rows with a knight row
    /// stacked above; re_pos is forwarded to the scroll view's UpdateView.
    /// </summary>
    void SetTroopKnightInfo(Hashtable map, bool re_pos = true)
    {
        if (m_brief_list.Count == 0)
        {
            m_troop_list_tab.SetTab(m_ui_container["no_troops_status_scroll_view"].transform);

            bool is_hide_knight = false;
            // When knights are disabled the empty-state knight row is hidden instead of drawn.
            if (m_map_tile_base.m_knight_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
            {
                m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].active = false;
            }
            else
            {
                m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].active = true;
                SetKnightInfo(map, m_ui_container["no_troops_status_scroll_view"]["knight_list_item"].transform);
            }

            m_no_troops_status.UpdateView(true, false, false);
            if (map.ContainsKey("hide_knight_select_bt"))
            {
                m_ui_container["no_troops_status_scroll_view"]["select_knight_btn"].active = false;
            }
        }
        else
        {
            m_troop_list_tab.SetTab(m_ui_container["troops_list_status"].transform);
            bool is_hide_knight = false;
            if (m_map_tile_base.m_knight_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
            {
                is_hide_knight = true;
                m_ui_container["troops_list_panel"]["knight_list_item"].active = false;
            }
            else
            {
                m_ui_container["troops_list_panel"]["knight_list_item"].active = true;
                SetKnightInfo(map);
            }

            if (m_brief_list.Count > 0)
            {
                // Instantiate fills m_brief_trans_list by ref with one row per troop type,
                // index-aligned with m_brief_list.
                m_troop_list.Instantiate(m_brief_list.Count, ref m_brief_trans_list, true);
                for (int i = 0; i < m_brief_list.Count; i++)
                {
                    SetTroopItemValue(m_brief_trans_list[i], i);
                }
            }
            if (map.ContainsKey("hide_knight_select_bt"))
            {
                m_ui_container["troops_list_status"]["select_knight_btn"].active = false;
            }

            // Places the knight row relative to the troop row root so the list scrolls as one
            // block.
            UiUtil.SetWidgetUpDown(
                m_ui_container["troops_list_panel"]["knight_list_item"].transform,
                m_ui_container["troops_list_panel"]["troop_item_list_root"].transform,
                0,
                true);

            m_knight_troop_list.UpdateView(re_pos, false, true);
        }
    }

    /// <summary>
    /// With the troop limit disabled the quick select button is always enabled; otherwise it turns
    /// grey when there are no troop types or no capacity.
    /// </summary>
    void SetQuickSelectBtnStatus()
    {
        if (m_map_tile_base.m_troop_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
        {
            m_ui_container["select_troops_page"]["grey_btn"].active = false;
            m_ui_container["select_troops_page"]["quick_select_btn"].active = true;
        }
        else
        {
            if (m_brief_list.Count == 0 || m_max_troop_num == 0)
            {
                m_ui_container["select_troops_page"]["grey_btn"].active = true;
                m_ui_container["select_troops_page"]["quick_select_btn"].active = false;
            }
            else
            {
                m_ui_container["select_troops_page"]["grey_btn"].active = false;
                m_ui_container["select_troops_page"]["quick_select_btn"].active = true;
            }
        }
    }

    /// <summary>
    /// MarchSelectModel computes the seconds from the current selection, and the label shows them
    /// as days, hours, minutes and seconds.
    /// </summary>
    void SetMarchTimeBuffInfo()
    {
        float buff_percent = 0;
        int sec = MarchSelectModel.GetMarchTime(ref m_march_param, ref buff_percent);
        m_ui_container["troop_info_root"]["march_time_root"]["time_lb"].text = Util.SecToDHMS(sec);

    }

    /// <summary>
    /// Suggests a count for one troop row from the capacity left and writes it as the row's slider
    /// fraction.
    /// </summary>
    IEnumerator view_troop_fit_btn(Hashtable map)
    {
        int idx = (int)map["troop_idx"];
        // Unboxed as int and widened, so the table must hold a boxed int.
        long troop_id = (int)map["troop_id"];

        // 计算推荐方案的兵种数
        long troops_capacity = GetTroopsCapacity();
        long troops_limit = m_max_troop_num;

        // 获得要推举的兵种数量
        long troop_num = 0;
        long select_troop_num = 0;

        troop_num = m_brief_list[idx].m_own;

        for (int i = 0; i < m_march_param.m_troop_list.Count; i++)
        {
            if (troop_id == m_march_param.m_troop_list[i].m_id)
            {
                select_troop_num = m_march_param.m_troop_list[i].m_num;
                break;
            }
        }

        // Example: capacity 1000, selected total 700, own 500, already chosen 100: room 300, this
        // troop could add 400, which is more than 300, so result = 300 + 100 = 400 and the slider
        // becomes 0.8.
        long promote_total_num = troops_limit - troops_capacity;  // 总共距离当前容量还能推举的数量
        long promote_num = troop_num - select_troop_num; // 这个兵种还能最大推举的数量
        long result = 0;

        // 容量没有满
        if (promote_total_num > 0)
        {
            // 推举的数量足够
            if (promote_num <= promote_total_num)
            {
                result = troop_num;
            }
            else // 推举不够则额外计算推举
            {
                // When the whole own count fits (promote_num at most the room), the result is
                // every owned unit.
                result = promote_total_num + select_troop_num;
            }
        }
        else
        {
            // 当前总容量已经大于可推举量了则减少推举值

            // 恢复正数
            promote_total_num = -promote_total_num;
            // Example: selected total 1200 over capacity 1000 gives excess 200; a row with 300
            // chosen drops to 100, a row with 150 drops to 0.
            if (select_troop_num > promote_total_num)
            {
                // 已经选择的数量大于差值则减去
                result = select_troop_num - promote_total_num;
            }
            else
            {
                result = 0;
            }
        }

        // The fraction is relative to the owned count, matching how the slider callback turns
        // fractions back into counts.
        m_ui_container[m_brief_trans_list[idx]]["item_slider"].sliderValue = (result * 1.0f) / troop_num;

        yield break;
    }

    /// <summary>
    /// Toggles between filling all troop sliders with an optimised mix and clearing them, then
    /// redraws knight and dragon state from the message.
    /// </summary>
    IEnumerator view_quick_select_btn(Hashtable map)
    {
        m_march_param = (MarchSelectParam)map["march_param"];
        // The optimizers write reduced m_own values back into their list and compare them with
        // m_brief_list's original counts, so they work on a copy.
        List<TroopBrief> brief_list = new List<TroopBrief>(m_brief_list);

        // 尽量大
        if (!has_quick_select)
        {
            // Occupy and transport marches fill by carry load; every other type fills by troop
            // tier.
            if (m_march_param.m_march_type == (int)TroopType.TT_OCCUPY ||
                m_march_param.m_march_type == (int)TroopType.TT_TRANSPORT)
            {
                m_troop_list_value = GetOptimizedSelectMaxLoaList(brief_list, m_max_troop_num, m_troop_load_max, m_march_param.m_has_dragon);
            }
            else{
                m_troop_list_value = GetOptimizedSelectList(brief_list, m_max_troop_num);
            }
             
            // Cleared before the sliders are set so the selection is rebuilt only from the new
            // values.
            m_march_param.m_troop_list.Clear();
            for (int i = 0; i < brief_list.Count; i++)
            {
                //解决快速选择与Input选择生成相同的值造成的UI刷新不了的问题
                if (m_ui_container[m_brief_trans_list[i]]["item_slider"].sliderValue == m_troop_list_value[i] && m_troop_list_value[i] != 0)
                {
                    m_ui_container[m_brief_trans_list[i]]["item_slider"].sliderValue = m_troop_list_value[i] / 2;
                }
                // Rows past the length of m_troop_list_value would fail here, so the number of
                // troop rows must not exceed the troop type count.
                m_ui_container[m_brief_trans_list[i]]["item_slider"].sliderValue = m_troop_list_value[i];
            }

            has_quick_select = true;
        }
        else
        {
            for (int i = 0; i < brief_list.Count; i++)
            {
                m_ui_container[m_brief_trans_list[i]]["item_slider"].sliderValue = 0;
            }

            has_quick_select = false;
        }

        if (m_brief_list.Count == 0)
        {
            SetKnightInfo(map, m_ui_container["no_troops_status"]["knight_list_item"].transform);
        }
        else
        {
            SetKnightInfo(map);
        }
        SetDragonInfo(map);
        yield break;
    }

    /// <summary>
    /// Fills capacity from the highest tier down; within a tier it repeatedly takes the smallest
    /// remaining own count from every troop still holding units, and returns each row's chosen
    /// share of its original count.
    /// </summary>
    List<float> GetOptimizedSelectList(List<TroopBrief> brief_list, long max_troop_num)
    {
        List<float> rt_list = new List<float>();

        for (int i = 0, num = TrainModel.GetTroopTypeNum(); i < num; i++)
        {
            rt_list.Insert(i, 0);
        }

        // Reads the field m_max_troop_num, not the max_troop_num parameter.
        long reserve_num = m_max_troop_num;
        bool end = false;
        int troop_tier_max = TrainModel.GetTroopMaxTier();
        for (int i = troop_tier_max; i > 0; i--)
        {
            if (end) break;
            bool next_tier = true;
            while (next_tier)
            {
                if (end)
                    break;
                next_tier = false;
                // Example: capacity 100, tier 3 owns 30 and 50: first pass takes 30 each, leaving
                // 0 and 20 with reserve 40 (rows 1.0 and 0.6); second pass takes the last 20 (row
                // 1.0), leaving reserve 20 for the next tier.
                long current_min = m_max_troop_num;
                int troop_num_in_this_tier = 0;
                int extra_num = 0;
                for (int j = 0; j < brief_list.Count; j++)
                {
                    if (i == brief_list[j].m_tier)
                    {
                        TroopBrief item = brief_list[j];
                        if (item.m_own != 0)
                        {
                            if (current_min > brief_list[j].m_own)
                            {
                                TroopBrief item_temmp = brief_list[j];
                                current_min = item_temmp.m_own;
                            }
                            ++troop_num_in_this_tier;
                        }
                    }
                }
                // When the tier cannot take min per troop, the reserve is split evenly: reserve 25
                // over 3 troops gives 8 each plus one extra for the first troop, i.e. 9, 8, 8.
                if (reserve_num - current_min * troop_num_in_this_tier < 0)
                {
                    current_min = reserve_num / troop_num_in_this_tier;
                    extra_num = (int)reserve_num % troop_num_in_this_tier;
                }
                for (int j = 0; j < brief_list.Count; j++)
                {
                    TroopBrief item = new TroopBrief();
                    item = brief_list[j];
                    if (i == item.m_tier && item.m_own != 0)
                    {
                        item.m_own -= (int)current_min;
                        reserve_num -= current_min;
                        if (extra_num > 0 && brief_list[j].m_own > 0)
                        {
                            reserve_num--;
                            --item.m_own;
                            --extra_num;
                        }
                        if (item.m_own != 0)
                        {
                            // Reaching zero reserve ends both loops, and the fraction is written
                            // from the reduced count before breaking.
                            if (reserve_num == 0)
                            {
                                TroopBrief ti = m_brief_list[j];
                                float end_value = ((ti.m_own - item.m_own) * 1.0f) / m_brief_list[j].m_own;
                                rt_list[j] = end_value;
                                end = true;
                                break;
                            }
                            // A troop with units left keeps the tier loop going for another round
                            // at this tier.
                            next_tier = true;
                            brief_list[j] = item;
                            TroopBrief tn = m_brief_list[j];
                            float value = ((tn.m_own - item.m_own) * 1.0f) / m_brief_list[j].m_own;
                            rt_list[j] = value;
                        }
                        else
                        {
                            rt_list[j] = 1;
                            if (reserve_num == 0)
                            {
                                end = true;
                            }
                            brief_list[j] = item;
                        }
                    }
                }
            }
        }
        return rt_list;
    }
    /// <summary>
    /// 尽量满载
    /// </summary>
    /// <param name="brief_list">所有兵力信息</param>
    /// <param name="max_troop_num">兵力容量</param>
    /// <param name="max_load">最大负重 </param>
    /// <param name="over">超出限制是否加1</param>
    /// <returns>输出结果</returns>
    List<float> GetOptimizedSelectMaxLoaList(List<TroopBrief> brief_list, long max_troop_num, long max_load, bool has_hero = true,bool over = true)
    {
        List<float> rt_list = new List<float>();
        List<int> troop_list = new List<int>();
        for (int i = 0; i < TrainModel.GetTroopTypeNum(); i++)
        {
            rt_list.Insert(i, 0);
        }

        long current_load = 0;
        // The bag buff is in hundredths of a percent: 2500 scales unit load by 1.25. A scaled load
        // of zero or less falls back to the base load.
        int buff = BuffModel.GetTotalBuff((int)EffectType.ET_BAG, has_hero);
        long current_load_percentage = 0;
        long sum_troop = 0;
        for (int j = 0; j < brief_list.Count; j++)
        {
            bool extra = false;
            if (current_load != max_load)
            {
                TroopSize size;
                size = new TroopSize();
                float load;
                load = brief_list[j].m_load * (1 + buff * 0.0001f);
                if (load <= 0)
                {
                    load = brief_list[j].m_load;
                }
                // If taking the whole own count would pass troop capacity, only the capacity left
                // is counted and the row is marked as partial.
                current_load_percentage = sum_troop + (int)brief_list[j].m_own;
                if (current_load_percentage > max_troop_num)
                {
                    current_load_percentage = current_load + (int)(load * (max_troop_num - sum_troop));
                    extra = true;
                }
                else
                {
                    current_load_percentage = current_load + (int)(brief_list[j].m_own * load);
                }
                if (current_load_percentage > max_load)
                {
                    size.m_id = brief_list[j].m_id;
                    // Example: max load 1000, nothing loaded yet, unit load 30 and own 50 (1500
                    // load): 1000 / 30 = 33.3, plus 1 with over, truncates to 34; current load is
                    // then pinned to the maximum, so the next row ends the walk.
                    size.m_num = (int)((max_load - current_load) / load + (over ? 1 : 0));
                    current_load = max_load;
                }
                else
                {
                    current_load += (int)(brief_list[j].m_own * load);
                    size.m_id = brief_list[j].m_id;
                    size.m_num = extra ? (int)(max_troop_num - sum_troop) : brief_list[j].m_own;
                }
                // Divides by the original counts in m_brief_list, so the fraction is relative to
                // what the player owns.
                rt_list[j] = (size.m_num * 1.0f) / m_brief_list[j].m_own;
                sum_troop += size.m_num;
                if (sum_troop == max_troop_num)
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
        return rt_list;
    }

    /// <summary>
    /// Shows the resource page; resource_list, resource_limit (boxed long), march_time (boxed int)
    /// and tax_rate (boxed float) must all be present with those exact types.
    /// </summary>
    IEnumerator view_select_resources_page(Hashtable map)
    {
        m_march_param = (MarchSelectParam)map["march_param"];
        m_page_tab.SetTab(m_ui_container["select_resources_page"].transform);

        bool is_first = (bool)map["is_first_page"];
        bool is_end = (bool)map["is_end_page"];
        m_resource_list = (List<Resource>)map["resource_list"];
        m_resource_limit = (long)map["resource_limit"];
        m_march_time = (int)map["march_time"];
        float tax_rate = (float)map["tax_rate"];

        SetBtnStatus("select_resources_page", is_first, is_end, m_march_param.m_march_type);

        // GopInstantiate fills m_resource_trans_list by ref, index-aligned with m_resource_list,
        // before each row is drawn.
        resource_list.GopInstantiate(m_resource_list.Count, ref m_resource_trans_list, true);
        for (int i = 0; i < m_resource_list.Count; i++)
        {
            SetResourceItem(m_resource_trans_list[i], i);
        }

        // Capacity is drawn after the rows, because restoring a row can change the selected
        // resource totals.
        SetResourceCapacity();
        m_ui_container["time_root"]["time_lb"].text = Util.SecToDHMS(m_march_time);
        m_ui_container["tax_rate_desc"].text = DocmData.GetEscLabel(33039, tax_rate.ToString());
        m_ui_container["select_resources_page"]["title"].text = DocmData.GetLabel(33038);
        m_ui_container["resource_within_the_limit"]["limit_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TALENT_ICON, GlobalParam.CARRY_RESOURCE_CHEST_KEY);
        m_ui_container["resource_beyond_the_limit"]["limit_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TALENT_ICON, GlobalParam.CARRY_RESOURCE_CHEST_KEY);

        yield break;
    }

    /// <summary>
    /// Sums every selected resource amount; this is the value compared with m_resource_limit.
    /// </summary>
    long GetSelectedResourceNum()
    {
        long num = 0;
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            long item = m_march_param.m_resource_list[i].m_own;
            num += item;
        }
        return num;
    }

    /// <summary>
    /// Sums all selected resources except one id, so a row's ceiling is the limit minus what the
    /// other rows hold: limit 10000 with 7000 elsewhere leaves 3000.
    /// </summary>
    long GetSelectedResourceNum(int except_id)
    {
        long num = 0;
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            Resource info = m_march_param.m_resource_list[i];
            if (info.m_id != except_id)
            {
                long item = m_march_param.m_resource_list[i].m_own;
                num += item;
            }
        }
        return num;
    }

    /// <summary>
    /// Troop version of the same sum, giving a row's room as capacity minus the other troop types'
    /// counts.
    /// </summary>
    long GetSelectedTroopNum(int except_id)
    {
        long num = 0;
        for (int i = 0; i < m_march_param.m_troop_list.Count; i++)
        {
            TroopSize info = m_march_param.m_troop_list[i];
            if (info.m_id != except_id)
            {
                long item = m_march_param.m_troop_list[i].m_num;
                num += item;
            }
        }
        return num;
    }

    /// <summary>
    /// Equal to the limit still counts as within; one unit more switches to the beyond tab with the
    /// same "current&amp;limit" text.
    /// </summary>
    void SetResourceCapacity()
    {
        long current_num = GetSelectedResourceNum();
        if (current_num <= m_resource_limit)
        {
            m_resource_status_tab.SetTab(m_ui_container["resource_within_the_limit"].transform);
            m_ui_container["resource_within_the_limit"]["limit_lb"].text =
                DocmData.GetEscLabel(8, Util.LongValueToCommaString(current_num) + "&" + Util.LongValueToCommaString(m_resource_limit));

        }
        else
        {
            m_resource_status_tab.SetTab(m_ui_container["resource_beyond_the_limit"].transform);
            m_ui_container["resource_beyond_the_limit"]["limit_lb"].text =
                DocmData.GetEscLabel(8, Util.LongValueToCommaString(current_num) + "&" + Util.LongValueToCommaString(m_resource_limit));
        }
    }

    /// <summary>
    /// Prefixes the row name with its index and knight id, clears the check mark and shows the exp
    /// button only for knights that can level up.
    /// </summary>
    void SetKnightItem(Transform trans, int idx)
    {
        if (idx >= m_knight_list.Count)return;
        trans.name = Util.AddParam(idx) + Util.AddParam(m_knight_list[idx].m_id) + trans.name;
        m_ui_container[trans]["item_level"].text = DocmData.GetEscLabel(6, m_knight_list[idx].m_level.ToString());
        m_ui_container[trans]["item_name"].text = m_knight_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_knight_list[idx].m_icon_name;
        m_ui_container[trans]["select_box_btn"]["select_sp"].active = false;
        if (!m_knight_list[idx].m_can_level_up)
        {
            m_ui_container[trans]["exp_btn"].active = false;
        }
        else
        {
            m_ui_container[trans]["exp_btn"].active = true;
        }
    }

    void SetTroopItemValue(Transform trans, int idx)
    {
        if (idx >= m_brief_list.Count) return;
        // The index and id stored in the name are what the input and slider callbacks parse back
        // with Util.GetParamList.
        trans.name = Util.AddParam(idx) + Util.AddParam(m_brief_list[idx].m_id) + trans.name;

        m_ui_container[trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);

        m_ui_container[trans]["item_name"].text = m_brief_list[idx].m_name;
        m_ui_container[trans]["own_num"].text = Util.LongValueToCommaString(m_brief_list[idx].m_own);
        m_ui_container[trans]["troop_icon"].icon = m_brief_list[idx].m_icon_name;
        UiUtil.SetTroopType(m_ui_container[trans]["troop_type_icon"],
                            m_brief_list[idx].m_category,
                            m_brief_list[idx].m_tier,
                            m_ui_container[trans]["gem_root"].transform);
        // Handlers are detached before the input and slider are zeroed, so the reset does not run
        // the callbacks, then reattached.
        m_ui_container[trans]["item_input"].inputCallBack = null;
        m_ui_container[trans]["item_slider"].sliderCallBack = null;
        m_ui_container[trans]["item_input"].input.value = "0";
        m_ui_container[trans]["item_slider"].sliderValue = 0;
        m_ui_container[trans]["item_input"].inputCallBack = TroopsInputOverCallBack;
        m_ui_container[trans]["item_slider"].sliderCallBack = OnTroopsItemSliderChange;
        // A troop already in the selection is restored by writing its count and running the input
        // callback with UIInput.current pointed at this row, since the callback locates its row
        // through UIInput.current.
        for (int j = 0; j < m_march_param.m_troop_list.Count; j++)
        {
            TroopSize info = m_march_param.m_troop_list[j];
            if (info.m_id == m_brief_list[idx].m_id)
            {
                // The row line's depth is offset by -10000 from the index for selected troops.
                m_ui_container[trans]["item_line"].depth = (idx - 10000);
                UIInput input = m_ui_container[trans]["item_input"].input;
                TroopSize tmp = m_march_param.m_troop_list[j];
                input.value = tmp.m_num.ToString();
                UIInput.current = m_ui_container[trans]["item_input"].input;
                TroopsInputOverCallBack();
                UIInput.current = null;
            }
        }
    }

    //UI资源列表 与 每个UI上绑定的UIInput触发的 OnChange的回调方法
    void SetResourceItem(Transform trans, int idx)
    {
        if (idx >= m_resource_list.Count) return;
        trans.name = Util.AddParam(idx) + Util.AddParam(m_resource_list[idx].m_id) + trans.name;
        m_ui_container[trans]["item_name"].text = m_resource_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_resource_list[idx].m_icon_name;
        m_ui_container[trans]["item_max_num"].text = Util.LongValueToCommaString(m_resource_list[idx].m_own);
        m_ui_container[trans]["item_input"].inputCallBack = null;
        m_ui_container[trans]["item_slider"].sliderCallBack = null;

        if (m_march_param.m_resource_list.Count > 0)
        {
            for (int j = 0; j < m_march_param.m_resource_list.Count; j++)
            {
                Resource info = m_march_param.m_resource_list[j];
                if (info.m_id == m_resource_list[idx].m_id)
                {
                    UIInput input = m_ui_container[trans]["item_input"].input;
                    Resource tmp = m_march_param.m_resource_list[j];
                    input.value = tmp.m_own.ToString();
                    UIInput.current = m_ui_container[trans]["item_input"].input;
                    ResourceInputOverCallBack();
                    UIInput.current = null;
                }
            }
        }
        else
        {
            m_ui_container[trans]["item_input"].input.value = "0";
            m_ui_container[trans]["item_slider"].sliderValue = 0;
        }
        m_ui_container[trans]["item_input"].inputCallBack = ResourceInputOverCallBack;
        m_ui_container[trans]["item_slider"].sliderCallBack = OnResourceItemSliderChange;
    }

    /// <summary>
    /// Parses the typed amount with commas removed, clamps it to the room left under the resource
    /// limit and to the owned amount, then writes back the formatted text and the matching slider
    /// fraction.
    /// </summary>
    void ResourceInputOverCallBack()
    {
        Transform trans = UIInput.current.transform.parent;
        List<string> param_list = Util.GetParamList(trans.name);
        int idx = int.Parse(param_list[0]);
        string num_str = m_ui_container[trans]["item_input"].text;
        num_str = Util.CommaStringToLongValue(num_str).ToString();
        long num = 0;
        if (string.IsNullOrEmpty(num_str))
        {
            num_str = "0";
        }
        // A value that does not parse becomes the full owned amount before the clamps below.
        if (!long.TryParse(num_str, out num))
        {
            Resource info = m_resource_list[idx];
            num = info.m_own;
        }

        long max_num = m_resource_limit - GetSelectedResourceNum(m_resource_list[idx].m_id);

        // Example: limit 10000, 7000 elsewhere, own 5000, typed 4000: capped to 3000, slider 0.6.
        // The limit cap is skipped for rows owning nothing.
        if (m_resource_list[idx].m_own != 0 && max_num < num)
        {
            num = max_num;
        }

        if (num < 0)
        {
            num = 0;
        }
        else if (num > m_resource_list[idx].m_own)
        {
            Resource info = m_resource_list[idx];
            num = info.m_own;
        }
        float val = 0;
        if (m_resource_list[idx].m_own > 0)
        {
            val = (float)num / (float)m_resource_list[idx].m_own;
        }

        UIInput.current.value = Util.LongValueToCommaString(num);
        m_ui_container[trans]["item_slider"].sliderValue = val;
    }

    /// <summary>
    /// Caps the slider at the room left under the resource limit, converts the fraction to an
    /// amount, shows it and records it in the selection.
    /// </summary>
    void OnResourceItemSliderChange()
    {
        Transform trans = UIProgressBar.current.transform.parent;
        List<string> param_list = Util.GetParamList(trans.name);
        int idx = int.Parse(param_list[0]);
        int resource_id = int.Parse(param_list[1]);

        long max_num = m_resource_limit - GetSelectedResourceNum(resource_id);

        if (m_resource_list[idx].m_own != 0)
        {
            float max_percent = (float)max_num / (float)m_resource_list[idx].m_own;
            if (m_ui_container[trans]["item_slider"].sliderValue > max_percent)
            {
                m_ui_container[trans]["item_slider"].sliderValue = max_percent;
            }
        }

        // Rounded to the nearest unit: own 5000 at 0.6 gives 3000.
        int res = Mathf.RoundToInt(m_resource_list[idx].m_own * m_ui_container[trans]["item_slider"].sliderValue);
        m_ui_container[trans]["item_input"].input.value = Util.LongValueToCommaString(res);

        Resource item = new Resource();
        item.m_id = resource_id;
        item.m_own = res;
        
        // Records the amount even when it is zero, then refreshes the capacity tab.
        AddResourceListInParam(item);
        SetResourceCapacity();
    }

    /// <summary>
    /// Troop version of the input handler; the count is parsed as int, so a number beyond int range
    /// fails to parse and becomes the full owned count.
    /// </summary>
    void TroopsInputOverCallBack()
    {
        Transform trans = UIInput.current.transform.parent;
        List<string> param_list = Util.GetParamList(trans.name);
        int idx = int.Parse(param_list[0]);
        string num_str = m_ui_container[trans]["item_input"].text;
        num_str = Util.CommaStringToLongValue(num_str).ToString();
        int num = 0;
        if (string.IsNullOrEmpty(num_str))
        {
            num_str = "0";
        }
        if (!int.TryParse(num_str, out num))
        {
            TroopBrief info = m_brief_list[idx];
            num = info.m_own;
        }

        long max_num = m_max_troop_num - GetSelectedTroopNum(m_brief_list[idx].m_id);

        // Room is capacity minus the other troop types: capacity 1000, 800 elsewhere and 500 typed
        // gives 200.
        if (m_brief_list[idx].m_own != 0 && max_num < num)
        {
            num = (int)max_num;
        }

        if (num < 0)
        {
            num = 0;
        }
        else if (num > m_brief_list[idx].m_own)
        {
            TroopBrief info = m_brief_list[idx];
            num = info.m_own;
        }
        float val = 0;
        if (m_brief_list[idx].m_own > 0)
        {
            val = (float)num / (float)m_brief_list[idx].m_own;
        }

        UIInput.current.value = Util.LongValueToCommaString(num);
        m_ui_container[trans]["item_slider"].sliderValue = val;
    }

    /// <summary>
    /// Caps the slider at the room left under troop capacity, turns the fraction into a count,
    /// updates the queue icons, records the TroopSize and refreshes capacity and march time.
    /// </summary>
    void OnTroopsItemSliderChange()
    {
        Transform trans = UIProgressBar.current.transform.parent;
        List<string> param_list = Util.GetParamList(trans.name);
        int idx = int.Parse(param_list[0]);
        int troops = int.Parse(param_list[1]);

        long max_num = m_max_troop_num - GetSelectedTroopNum(troops);
        if (m_brief_list[idx].m_own != 0)
        {
            float max_percent = (float)max_num / (float)m_brief_list[idx].m_own;
            if (m_ui_container[trans]["item_slider"].sliderValue > max_percent)
            {
                m_ui_container[trans]["item_slider"].sliderValue = max_percent;
            }
        }

        int res = Mathf.RoundToInt(m_brief_list[idx].m_own * m_ui_container[trans]["item_slider"].sliderValue);
        m_ui_container[trans]["item_input"].input.value = Util.LongValueToCommaString(res);

        TroopSize item = new TroopSize();
        item.m_id = troops;
        item.m_num = res;

        TroopDetail info = TrainModel.GetTroopDetail(troops);
        // Force is stored as the troop's per-unit force multiplied by the chosen count.
        item.m_force = info.m_attribute.m_force * res;
        item.m_icon_name = info.m_icon_name;

        need_change_troops_queue = true;
        // Queue rules: a listed type dropping to zero is removed and redrawn; a listed type with
        // units leaves icons untouched; an unlisted type with units is appended and redrawn.
        for (int i = m_troops_queue_list.Count - 1; i >= 0; i--)
        {
            if (item.m_id == m_troops_queue_list[i].m_id)
            {
                if (item.m_num <= 0)
                {
                    m_troops_queue_list.RemoveAt(i);
                }
                else
                {
                    need_change_troops_queue = false;
                }
                break;
            }
        }

        if (need_change_troops_queue)
        {
            if (item.m_num > 0)
            {
                m_troops_queue_list.Add(item);
            }
            SetTroopsQueueInfo();

        }
        AddTroopsListInParam(item);
        SetTroopsCapacity();
        SetMarchTimeBuffInfo();
    }

    /// <summary>
    /// Sums selected counts in an int, which is compared with m_max_troop_num.
    /// </summary>
    int GetTroopsCapacity()
    {
        int num = 0;

        for (int i = 0; i < m_march_param.m_troop_list.Count; i++)
        {
            int item = m_march_param.m_troop_list[i].m_num;
            num += item;
        }
        return num;
    }

    /// <summary>
    /// Reads counts back from the row input text and weights each by its unit load; bounded by both
    /// list lengths in case they differ.
    /// </summary>
    long GetTroopsLoad()
    {
        long num = 0;
        for (int i = 0; i < m_brief_trans_list.Count && i < m_brief_list.Count; i++)
        {
            long own = Util.CommaStringToLongValue(m_ui_container[m_brief_trans_list[i]]["item_input"].input.value);
            num += own * m_brief_list[i].m_load;
        }
        return num;
    }

    /// <summary>
    /// With the troop limit disabled the capacity area is hidden and the bottom-right block moves
    /// to the lower anchor; otherwise it moves up and both bars are redrawn.
    /// </summary>
    void SetTroopsCapacity()
    {
        if (m_map_tile_base.m_troop_limit.m_select_type == (int)ST.ST_SELECT_DISABLE)
        {
            m_ui_container["no_capacity_tab_status"].SetTab();
            m_ui_container["capacity_status_root"].active = false;
            m_ui_container["troops_list_panel"]["bottom_right"].transform.position = m_ui_container["troops_down_pos"].transform.position;
        }
        else
        {
            m_ui_container["capacity_tab_status"].SetTab();
            m_ui_container["capacity_status_root"].active = true;
            m_ui_container["troops_list_panel"]["bottom_right"].transform.position = m_ui_container["troops_up_pos"].transform.position;
            SetTroopsCapacityInfo();
            SetLoadCapacityInfo();
        }
    }

    void SetTroopsCapacityInfo()
    {
        UITransform t = m_ui_container["troops_capacity_status_root"];
        t["limit_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TALENT_ICON, GlobalParam.CARRY_TROOP_SPACE_KEY);
        int troops_capacity = GetTroopsCapacity();
        // Float division: zero capacity gives infinity, or NaN when nothing is selected either.
        float val = troops_capacity * 1.0f / m_max_troop_num;
        t["troops_limit_progress_bar"].sliderValue = val;
        t["troops_limit_progress_bar"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(troops_capacity) + "&" + Util.LongValueToCommaString(m_max_troop_num));
        // Reinforce-type marches also show the reinforce count against its limit in the reinforce
        // tab.
        if (m_march_param.m_march_type == (int)TroopType.TT_REINFORCE ||
           m_march_param.m_march_type == (int)TroopType.TT_MATERIAL_REINFORCE ||
            m_march_param.m_march_type == (int)TroopType.TT_CALL)
        {
            string s = DocmData.GetLabel(60039) + ":" + DocmData.GetEscLabel(60052, Util.LongValueToCommaString(m_march_param.m_reinforce_num) + "&" + Util.LongValueToCommaString(m_march_param.m_reinforce_limit));
            m_ui_container["select_troops_page"]["reinforce_tab_status"]["reinforce_troops_desc"].text = s;
        }

        //这里是优化使用出兵界面右上角兵力容量的显示格式
        m_ui_container["select_troops_page"]["unlock_dragon_tab_status"]["bg"].active = false;
        m_ui_container["select_troops_page"]["unlock_dragon_tab_status"]["reinforce_troops_desc"].active = false;

        if (m_march_param.m_march_type == (int)TroopType.TT_CALL)
        {
            m_ui_container["select_troops_page"]["unlock_dragon_tab_status"]["bg"].active = true;
            m_ui_container["select_troops_page"]["unlock_dragon_tab_status"]["reinforce_troops_desc"].active = true;
            string s = DocmData.GetLabel(60039) + ":" + DocmData.GetEscLabel(60052, Util.LongValueToCommaString(m_march_param.m_reinforce_num) + "&" + Util.LongValueToCommaString(m_march_param.m_reinforce_limit));
            m_ui_container["select_troops_page"]["unlock_dragon_tab_status"]["reinforce_troops_desc"].text = s;
        }
    }

    /// <summary>
    /// Draws the load bar; it is hidden for reinforce, rally and call marches but still updated.
    /// </summary>
    void SetLoadCapacityInfo()
    {
        UITransform l = m_ui_container["load_capacity_status_root"];
        if (m_march_param.m_march_type == (int)TroopType.TT_REINFORCE ||
            m_march_param.m_march_type == (int)TroopType.TT_MATERIAL_REINFORCE ||
            m_march_param.m_march_type == (int)TroopType.TT_RALLY || 
            m_march_param.m_march_type == (int)TroopType.TT_CALL)
        {
            l.active = false;
        }
        else
        {
            l.active = true;
        }
        l["limit_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TALENT_ICON, GlobalParam.CARRY_RESOURCE_CHEST_KEY);
        long load = MarchSelectModel.GetLoadNum(m_march_param.m_troop_list, m_march_param.m_has_dragon);
        // Without a load limit the bar stays empty and only the raw load is shown.
        if (m_troop_load_max <= 0)
        {
            l["load_limit_progress_bar"].sliderValue = 0;
            l["load_limit_progress_bar"].text = Util.LongValueToString(load, 1);
        }
        else
        {
            // The load is divided by m_rate in integers before the ratio: load 9000, rate 3, real
            // max 3000 gives 1.0.
            float val = (load / m_rate) * 1.0f / m_real_troop_load_max;
            l["load_limit_progress_bar"].sliderValue = val;
            l["load_limit_progress_bar"].text = DocmData.GetEscLabel(8, Util.LongValueToString(load / m_rate, 1) + "&" + Util.LongValueToString(m_real_troop_load_max, 1));
        }
    }

    /// <summary>
    /// Replaces any entry with the same id by the new size, appended at the end, so a changed troop
    /// moves to the back of the list; zero counts are kept.
    /// </summary>
    void AddTroopsListInParam(TroopSize size)
    {
        for (int i = 0; i < m_march_param.m_troop_list.Count; i++)
        {
            if (size.m_id == m_march_param.m_troop_list[i].m_id)
            {
                m_march_param.m_troop_list.RemoveAt(i);
            }
        }
        m_march_param.m_troop_list.Add(size);
    }

    /// <summary>
    /// Same replace-by-id rule for resources; the updated entry is appended last.
    /// </summary>
    void AddResourceListInParam(Resource item)
    {
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            if (item.m_id == m_march_param.m_resource_list[i].m_id)
            {
                m_march_param.m_resource_list.RemoveAt(i);
            }
        }
        m_march_param.m_resource_list.Add(item);
    }

    /// <summary>
    /// Exclusive highlight: m_knight_trans_list is read with the same index as m_knight_list.
    /// </summary>
    void SetItemSelectById(int id)
    {
        for (int i = 0; i < m_knight_list.Count; i++)
        {
            if (m_knight_list[i].m_id != id)
            {
                m_ui_container[m_knight_trans_list[i]]["select_box_btn"]["select_sp"].active = false;
            }
            else
            {
                m_ui_container[m_knight_trans_list[i]]["select_box_btn"]["select_sp"].active = true;
            }
        }
    }

    /// <summary>
    /// Returns the id of the first highlighted knight, or -1 when none is.
    /// </summary>
    int GetListSelectedId()
    {
        for (int i = 0; i < m_knight_list.Count; i++)
        {
            if (m_ui_container[m_knight_trans_list[i]]["select_box_btn"]["select_sp"].active)
            {
                return m_knight_list[i].m_id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Shows back and next buttons; on the last page the next button's state and label depend on
    /// march type and on whether any troop types are available.
    /// </summary>
    void SetBtnStatus(string page_name, bool is_first, bool is_end, int next_type, Hashtable map = null)
    {
        m_ui_container[page_name]["back_btn"].active = true;
        if (is_end)
        {
            m_ui_container[page_name]["next_btn"].active = true;
            // Counts available troop types, not selected units, so the button can be active with
            // nothing selected.
            int troops_num = m_brief_list.Count;

            switch (next_type)
            {
                // Hold marches are not expected here; they only log an error and leave the buttons
                // unchanged.
                case (int)TroopType.TT_HOLD:
                case (int)TroopType.TT_MATERIAL_HOLD:
                    Debug.LogError("fatal---------------error next_type");
                    break;
                case (int)TroopType.TT_ATTACK:
                case (int)TroopType.TT_MATERIAL_ATTACK:
                    if (troops_num == 0)
                    {
                        m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33004);
                        m_ui_container[page_name]["next_btn"].active = false;
                    }
                    else
                    {
                        m_ui_container[page_name]["attack_status"].SetTab();
                        m_ui_container[page_name]["next_gray_status"].active = false;
                    }
                    break;
                case (int)TroopType.TT_REINFORCE:
                case (int)TroopType.TT_MATERIAL_REINFORCE:
                case (int)TroopType.TT_CALL:
                    if (troops_num == 0)
                    {
                        m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33007);
                        m_ui_container[page_name]["next_btn"].active = false;
                    }
                    else
                    {
                        m_ui_container[page_name]["reinforce_status"].SetTab();
                        m_ui_container[page_name]["next_gray_status"].active = false; 
                    }
                    
                    //国王状态时，不能选择圣物，只能选择坐骑
                    if (ManorModel.IsKing(UserData.GetUserId(), true) && map != null &&
                        map.ContainsKey("knight_select_status") && (int)map["knight_select_status"] == 2)
                    {
                        m_ui_container[page_name]["next_btn"].active = false;
                        m_ui_container[page_name]["next_gray_status"].active = true;
                        m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33007); // 派遣增援
                    }
                    break;
                case (int)TroopType.TT_TRANSPORT:
                    if (troops_num == 0)
                    {
                        m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33006);
                        m_ui_container[page_name]["next_btn"].active = false;
                    }
                    else
                    {
                        m_ui_container[page_name]["transport_status"].SetTab();
                    }
                    break;
                case (int)TroopType.TT_OCCUPY:
                    if (troops_num == 0)
                    {
                        m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33018);
                        m_ui_container[page_name]["next_btn"].active = false;
                    }
                    else
                    {
                        m_ui_container[page_name]["occupy_status"].SetTab();
                        m_ui_container[page_name]["next_gray_status"].active = false;
                    }
                    break;
                case (int)TroopType.TT_STATE_ASSIGN:
                    m_ui_container[page_name]["assign_status"].SetTab();
                    m_ui_container[page_name]["next_gray_status"].active = false;
                    break;
                case (int)TroopType.TT_RALLY:
                    { 
                        if (troops_num == 0)
                        {
                            m_ui_container[page_name]["next_gray_status"]["next_btn_lb"].text = DocmData.GetLabel(33189);
                            m_ui_container[page_name]["next_btn"].active = false;
                        }
                        else
                        {
                            m_ui_container[page_name]["camp_status"].SetTab();
                            m_ui_container[page_name]["next_gray_status"].active = false;
                        } 
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Pages before the last always offer a plain next button.
            m_ui_container[page_name]["next_btn"].active = true;
            m_ui_container[page_name]["next_status"].SetTab();
            m_ui_container[page_name]["next_gray_status"].active = false;
        }
    }

    /// <summary>
    /// Sets the row's slider to its full owned amount; the resource limit applies through the
    /// slider handler's cap.
    /// </summary>
    IEnumerator view_resource_max_btn(Hashtable map)
    {
        int idx = (int)map["resource_idx"];
        m_ui_container[m_resource_trans_list[idx]]["item_slider"].sliderValue = 1;
        yield break;
    }

    /// <summary>
    /// Only redraws the capacity bars with the new maximum; troop rows and queue stay as they are.
    /// </summary>
    IEnumerator view_refresh_troop_capacity(Hashtable map)
    {
        m_max_troop_num = (long)map["max_troop_num"];
        SetTroopsCapacity();
        yield break;
    }

    /// <summary>
    /// Refreshes after troop counts change: replaces list and selection, drops queue icons whose
    /// selected count fell to zero, and redraws rows, knight and buttons.
    /// </summary>
    void view_refresh_troop_status(Hashtable map)
    {
        m_brief_list = (List<TroopBrief>)map["brief_list"];
        bool no_troop = false;

        if (m_brief_list.Count == 0)
        {
            no_troop = true;
        }

        m_march_param = (MarchSelectParam)map["march_param"];
        SetTroopsCapacity();

        bool queue_del = false;
        for (int j = 0; j < m_march_param.m_troop_list.Count; j++)
        {
            TroopSize size = m_march_param.m_troop_list[j];

            for (int i = m_troops_queue_list.Count - 1; i >= 0; i--)
            {
                if (size.m_id == m_troops_queue_list[i].m_id)
                {
                    if (size.m_num <= 0)
                    {
                        m_troops_queue_list.RemoveAt(i);
                        queue_del = true;
                    }
                    break;
                }
            }
        }

        if (queue_del)
        {
            SetTroopsQueueInfo();
        }
        
        // The no-troop flag doubles as re_pos, so the scroll view resets only when the list became
        // empty.
        SetTroopKnightInfo(map, no_troop);
        SetQuickSelectBtnStatus();
        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, map);
    }

    /// <summary>
    /// Redraws dragon, knight rows, quick select and buttons from the message without replacing
    /// m_march_param.
    /// </summary>
    void view_refresh_knight_status(Hashtable hash_param)
    {
        SetDragonInfo(hash_param);
        SetTroopKnightInfo(hash_param, false);
        SetQuickSelectBtnStatus();
        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, hash_param);
    }

    /// <summary>
    /// Re-reads load limit and rate, which fall back to -1 and 1 when absent, then redraws
    /// capacity, dragon, knight, march time, quick select and buttons.
    /// </summary>
    void view_refresh_dragon_status(Hashtable hash_param)
    {
        if (hash_param.ContainsKey("load_max_num"))
        {
            m_troop_load_max = (int)hash_param["load_max_num"];
        }
        else
        {
            m_troop_load_max = -1;
        }

        if (hash_param.ContainsKey("rate"))
        {
            m_rate = (int)hash_param["rate"];
        }
        else
        {
            m_rate = 1;
        }

        m_real_troop_load_max = m_troop_load_max / m_rate;

        SetTroopsCapacity();
        SetDragonInfo(hash_param);
        SetTroopKnightInfo(hash_param, false);
        SetMarchTimeBuffInfo();
        SetQuickSelectBtnStatus();

        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, hash_param);
    }


    /// <summary>
    /// Takes the new selection and optional capacity, then redraws capacity, quick select and
    /// buttons only.
    /// </summary>
    void view_real_refresh_reinforce_detail_page(Hashtable hash_param)
    {
        m_march_param = (MarchSelectParam)hash_param["march_param"];
        if(hash_param.ContainsKey("max_troop_num"))
        {
            m_max_troop_num = (long)hash_param["max_troop_num"];
        }

        SetTroopsCapacity();
        SetQuickSelectBtnStatus();

        SetBtnStatus("select_troops_page", true, true, m_march_param.m_march_type, hash_param);
    }
}
