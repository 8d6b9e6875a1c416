/*
 * Shows a list of reinforcement ActionDetail entries for a building and the troop details of one
 * entry. view_init binds the widgets and sets up two scrolling lists, each with a title template
 * and a troop-row template. It also groups the three pages and the have/none tabs into TabGroups.
 * Each view_open_* method reads a Hashtable, switches the page tab, broadcasts
 * action_set_building_info to the current plugin and fills the widgets. Both list pages store
 * their list in m_reinforce_list before building rows, because SetTroopItemValue reads that field
 * by row index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ConsulateView : BuildingBaseView {
    /// <summary>
    /// Tween taken from the root in view_init. When it is absent, view_close deactivates the root
    /// directly instead of animating.
    /// </summary>
    UIPlayTween play_tween;

    #region 界面状态
    /// <summary>
    /// Holds consulate_page, reinforce_page and encamped_troops_details_page. Calling SetTab with
    /// one of them is how each view_open_* method picks the visible page.
    /// </summary>
    TabGroup m_page_tab_group = new TabGroup();
    /// <summary>
    /// Chooses between the list tab and the empty-state tab of the consulate page. The group on the
    /// next line does the same for the reinforce page.
    /// </summary>
    TabGroup m_have_encamped_troops_tab_group = new TabGroup();
    TabGroup m_reinforce_have_encamped_troops_tab_group = new TabGroup();
    InstantianObjList m_have_encamped_troops_list = new InstantianObjList();//已安营部队列表和联盟名字题栏
    InstantianObjList m_reinforce_troops_list = new InstantianObjList();//已安营部队列表和联盟名字题栏
    InstantianObjList m_encamped_troops_details_list = new InstantianObjList();//部队详情 
    /// <summary>
    /// Shared by both list pages and SetTroopItemValue. It is replaced on every page open, and row
    /// i is filled from entry i, so it must be assigned before rows are built.
    /// </summary>
    List<ActionDetail> m_reinforce_list = new List<ActionDetail>();
    #endregion

    #region 部分列表需要计算高度
    int have_encamped_troops_list_item_height = 150;
    int reinforce_troops_list_item_height = 150;
    int encamped_troops_details_list_item_height = 135;
    #endregion

    /// <summary>
    /// Set back to true on every view_open. It is cleared the first time the consulate page shows a
    /// non-empty reinforcement list during that opening.
    /// </summary>
    bool m_first_set_camera = true;

    public override void view_init(Hashtable map) {
        base.view_init(map);

        m_ui_container.Prepare("consulate_page", "encamped_troops_details_page", "have_encamped_troops_tab", "no_encamped_troops_tab",
            "have_encamped_troops_list_panel", "have_encamped_troops_list_root", 
            "encamped_troops_details_list_panel", "encamped_troops_details_list_root",
     
            "troop_detail_list_icon", "troop_detail_list_troop_type", 
            "troop_detail_lv_desc", "troop_detail_num_desc", "troop_derail_sent_location", 
            "troop_detail_item_icon", "troop_derail_troop_owner", "troop_derail_troop_num"
            );

        // Template 0 is the allies title and template 1 is the troop row, one per line. The page
        // methods pass these indexes to GopInstantiate to choose which template to clone.
        List<InstantianObjList.Item> end_list = new List<InstantianObjList.Item> ();
        end_list.Add (new InstantianObjList.Item () { m_name = "allies_title", m_line_num = 1, });
        end_list.Add (new InstantianObjList.Item () { m_name = "have_encamped_troops_list_item", m_line_num = 1, });
        m_have_encamped_troops_list.Init (m_ui_container ["have_encamped_troops_list_panel"].transform,
            m_ui_container ["have_encamped_troops_list_panel"] ["have_encamped_troops_list_root"].transform, end_list,
                                         InstantianObjList.ScrollDirection.Vertical, false , 1);

        List<InstantianObjList.Item> reinforce_list = new List<InstantianObjList.Item> ();
        reinforce_list.Add (new InstantianObjList.Item () { m_name = "title_root", m_line_num = 1, });
        reinforce_list.Add (new InstantianObjList.Item () { m_name = "reinforce_troops_list_item", m_line_num = 1, });
        m_reinforce_troops_list.Init (m_ui_container ["reinforce_troops_list_panel"].transform,
            m_ui_container ["reinforce_troops_list_panel"] ["reinforce_troops_list_root"].transform, reinforce_list,
                                     InstantianObjList.ScrollDirection.Vertical, false, 1);

        // DynamicLoadNode must run before the details list is initialised, so that the
        // troop_simple_item prefab already sits under encamped_troops_details_list_item.
        DynamicLoadNode ();
        m_encamped_troops_details_list.Init (m_ui_container ["encamped_troops_details_list_panel"].transform,
        m_ui_container ["encamped_troops_details_list_root"].transform,
        null, 0, 0, 3, InstantianObjList.ScrollDirection.Vertical, false);

        m_page_tab_group.AddTab (m_ui_container ["consulate_page"].transform);
        m_page_tab_group.AddTab (m_ui_container ["reinforce_page"].transform);
        m_page_tab_group.AddTab (m_ui_container ["encamped_troops_details_page"].transform);

        m_have_encamped_troops_tab_group.AddTab (m_ui_container ["have_encamped_troops_tab"].transform);
        m_have_encamped_troops_tab_group.AddTab (m_ui_container ["no_encamped_troops_tab"].transform);

        m_reinforce_have_encamped_troops_tab_group.AddTab (m_ui_container ["reinforce_have_encamped_troops_tab"].transform);
        m_reinforce_have_encamped_troops_tab_group.AddTab (m_ui_container ["reinforce_no_encamped_troops_tab"].transform);


        play_tween = m_trans.GetComponent<UIPlayTween> ();
    }

    /// <summary>
    /// Instantiates troop_simple_item from m_item_path and parents it under the details list's item
    /// node.
    /// </summary>
    public void DynamicLoadNode() {
        GameObject obj_load = ResourceManager.LoadInstantiate (m_item_path + "troop_simple_item");
        UiUtil.SetParent (obj_load, m_ui_container ["encamped_troops_details_list_panel"] ["encamped_troops_details_list_item"].transform);
    }

    #region 动画
    public override IEnumerator view_open(Hashtable map) {
        UiUtil.SetClickable (base.transform, true);
        Util.SetActive (m_trans, true);
        if (play_tween != null) {
            play_tween.Play (true);
        }
        m_first_set_camera = true;
        yield break;
    }

    public override IEnumerator view_close(Hashtable map) {
        // Clickability is turned off while closing. The collider that SetClickable returns, if
        // any, is then enabled again.
        BoxCollider box_collider = UiUtil.SetClickable(base.transform, false);
        if (box_collider != null)
        {
            box_collider.enabled = true;
        }
        //播放关闭动画
        if (play_tween != null) {
            play_tween.Play (false);
        } else {
            // Without a tween there is nothing to play, so the root is deactivated directly.
            m_ui_container [m_trans].active = false;
        }
        yield break;
    }
    #endregion

    #region 界面打开
    #region 领事馆主界面
    /// <summary>
    /// Expects map to hold consulate_reinforce_list, re_pos and consulate_space. Unboxing re_pos
    /// throws if that key is missing.
    /// </summary>
    void view_open_consulate_page(Hashtable map) {
        //解析有哪些部队安营
        m_reinforce_list = (List<ActionDetail>)map ["consulate_reinforce_list"];
        bool re_pos = (bool)map["re_pos"];

        //页面换置
        m_page_tab_group.SetTab (m_ui_container ["consulate_page"].transform);

        // Only the page transform is sent here, whereas the reinforce page forwards its whole map
        // to the same action.
        Hashtable building_map = new Hashtable ();
        building_map.Add ("page_trans", m_ui_container ["consulate_page"].transform);
        MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_set_building_info"), building_map);

        // With an empty list no rows are built, and the empty-state tab shows label 22010.
        if (m_reinforce_list.Count == 0) {
            //没有援军
            m_have_encamped_troops_tab_group.SetTab(m_ui_container["no_encamped_troops_tab"].transform);
            m_ui_container["consulate_page"]["no_reinforce_status"].SetTab();
            m_ui_container["no_encamped_troops_tab"]["no_desc"].text = DocmData.GetLabel(22010);
        } else {
            //有援军
            if (m_first_set_camera) {
                re_pos = true;
                m_first_set_camera = false;
            }

            m_have_encamped_troops_tab_group.SetTab(m_ui_container["have_encamped_troops_tab"].transform);
            m_ui_container["consulate_page"]["can_cancel_status"].SetTab();
            // The first GopInstantiate call asks for one title from template 0, and the second
            // asks for one row per reinforcement from template 1. Both calls get the same
            // cur_transform list. For example, 3 entries request 1 title and 3 rows.
            List<Transform> cur_transform = new List<Transform> ();
            //小标题
            m_have_encamped_troops_list.GopInstantiate (1, ref cur_transform, 0, true, true, false, null);
            //列表实例化
            m_have_encamped_troops_list.GopInstantiate(m_reinforce_list.Count, ref cur_transform, 1, false, true, false, null);
            //根据实际消息赋值
            for (int i = 0, max_cout = cur_transform.Count; i < max_cout; i++) {
                // Transform i is paired with m_reinforce_list entry i purely by index.
                SetTroopItemValue (cur_transform [i], i);
            }
        }
        ConsulateSpace space = (ConsulateSpace)map ["consulate_space"];
        // Both tabs get the same used&total text, so the title is right whichever tab is showing.
        // Values are joined with '&' as in every multi-value GetEscLabel argument here; for
        // example, 2 used of 5 gives "2&5".
        m_ui_container ["have_encamped_troops_tab"] ["allies_title"] ["lb"].text = DocmData.GetEscLabel (22004, space.m_used + "&" + space.m_total);
        m_ui_container ["no_encamped_troops_tab"] ["allies_title"] ["lb"].text = DocmData.GetEscLabel (22004, space.m_used + "&" + space.m_total);
    }

    #endregion

    #region 驻扎页面
    /// <summary>
    /// Follows the same flow as the consulate page, but also needs city_name and city_coord for the
    /// page title.
    /// </summary>
    void view_open_reinforce_page(Hashtable map) {
        string city_name = (string)map ["city_name"];
        Coord city_coord = (Coord)map ["city_coord"]; 
        m_reinforce_list = (List<ActionDetail>)map["consulate_reinforce_list"];

        m_page_tab_group.SetTab (m_ui_container ["reinforce_page"].transform);

        MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_set_building_info"), map);   

        // Builds name&x&y; for example, a city named A at (10,20) gives "A&10&20". The char '&'
        // concatenates as text because the left operand is already a string.
        string send_location = city_name + '&' + city_coord.m_x.ToString () + '&' + city_coord.m_y.ToString ();
        m_ui_container ["reinforce_title"].text = DocmData.GetEscLabel (9, send_location);

        // An empty list only switches to the empty tab; the capacity title below is still written.
        if (m_reinforce_list.Count == 0) {
            //没有援军
            m_reinforce_have_encamped_troops_tab_group.SetTab(m_ui_container["reinforce_no_encamped_troops_tab"].transform);

        } else {
            //有援军
            m_reinforce_have_encamped_troops_tab_group.SetTab(m_ui_container["reinforce_have_encamped_troops_tab"].transform);
            List<Transform> cur_transform = new List<Transform> ();
            //标题
            m_reinforce_troops_list.GopInstantiate (1, ref cur_transform, 0, true, true, false, null);
            //列表实例化
            m_reinforce_troops_list.GopInstantiate(m_reinforce_list.Count, ref cur_transform, 1, false, true, false, null);
            //根据实际消息赋值
            for (int i = 0, max_cout = cur_transform.Count; i < max_cout; i++) {
                SetTroopItemValue (cur_transform [i], i);
            }

        }
        ConsulateSpace space = (ConsulateSpace)map ["consulate_space"];
        m_ui_container ["title_root"]["lb"].text = DocmData.GetEscLabel (22004, space.m_used + "&" + space.m_total);
    }
    #endregion

    /// <summary>
    /// Expects map["troop_detail"] to be an ActionDetail whose m_param is an ActionParamMarch,
    /// because that cast throws for any other parameter type.
    /// </summary>
    void view_open_encamped_troops_details_page(Hashtable map) {
        m_page_tab_group.SetTab (m_ui_container ["encamped_troops_details_page"].transform);

        ActionDetail cur_detail = (ActionDetail)map ["troop_detail"];
        ActionParamMarch action_march = (ActionParamMarch)cur_detail.m_param;
        KnightBrief action_knight = action_march.m_knight;

        m_ui_container ["troop_detail_item_icon"]["sp"].icon = cur_detail.m_source_player_icon_name;
        string user_full_name = DataUtil.GetFullUserName (cur_detail.m_source_user_name, cur_detail.m_source_kid,
            cur_detail.m_source_alliance_name, !string.IsNullOrEmpty(cur_detail.m_source_alliance_name));
        // The owner name is shortened with ConstrainStringSafe using limit 15, while list rows
        // show the full name inside label 22005.
        user_full_name = UiUtil.ConstrainStringSafe (user_full_name, 15, true);
        m_ui_container ["troop_derail_troop_owner"].text = user_full_name;
        // Server id, x and y are joined with '&'; for example, server 7 at (100,200) gives
        // "7&100&200" for label 86.
        string your_location = cur_detail.m_svr_id + "&" + cur_detail.m_source_crood.m_x.ToString() + '&' + cur_detail.m_source_crood.m_y.ToString();
        m_ui_container ["troop_derail_sent_location"].text = DocmData.GetEscLabel(86, your_location);
        m_ui_container ["troop_derail_troop_num"].text = DocmData.GetEscLabel(22007, Util.LongValueToCommaString(action_march.m_total_num));

        // Only the Reinforcement status counts as arrived; every other status shows the
        // not-arrived tab.
        if (cur_detail.m_action_status == ActionDetail.Action_Status.Reinforcement) {
            m_ui_container ["arrive_tab_status"].SetTab ();
        } else {
            m_ui_container ["not_arrive_tab_status"].SetTab ();
        }
        // Runs after the location text is set, so the collider matches the label's new bounds. A
        // zero offset makes it exactly the widget bounds.
        SetBoxcllider (m_ui_container ["troop_derail_sent_location"].transform, new Vector2 (0, 0));
        SetTroopDetail (cur_detail);
    }

    #region 真正设置部队
    /// <summary>
    /// Fills one row from m_reinforce_list[idx], so idx must be within that list and the list must
    /// be assigned before rows are built.
    /// </summary>
    void SetTroopItemValue(Transform cur_transform, int idx) {
        ActionDetail cur_allies_troop = m_reinforce_list[idx];
        ActionParamMarch action_march = (ActionParamMarch)cur_allies_troop.m_param;
        KnightBrief action_knight = action_march.m_knight;

        cur_transform.name = Util.AddParam(idx) + "troop_item";
        m_ui_container[cur_transform]["item_general_icon"].icon = cur_allies_troop.m_source_player_icon_name;
        string user_full_name = DataUtil.GetFullUserName(cur_allies_troop.m_source_user_name, cur_allies_troop.m_source_kid, cur_allies_troop.m_source_alliance_name, !string.IsNullOrEmpty(cur_allies_troop.m_source_alliance_name));
        m_ui_container[cur_transform]["item_troop_owner"].text = DocmData.GetEscLabel(22005, user_full_name);
        m_ui_container[cur_transform]["item_troop_num"].text = DocmData.GetEscLabel(22007, Util.LongValueToCommaString(action_march.m_total_num));
        string your_location = cur_allies_troop.m_svr_id + "&" + cur_allies_troop.m_source_crood.m_x.ToString() + '&' + cur_allies_troop.m_source_crood.m_y.ToString();
        m_ui_container[cur_transform]["item_sent_location"].text = DocmData.GetEscLabel(86, your_location);
                                                    
        //设置可以看部队详细的button的碰撞盒
        SetBoxcllider(m_ui_container[cur_transform]["item_sent_location"].transform, new Vector2(0, 0));
        
        // The row index is also passed to SetShadowItemDepth, so each row's bg gets a depth
        // derived from its position.
        UiUtil.SetShadowItemDepth(m_ui_container[cur_transform]["bg"].transform, idx);
    }

    /// <summary>
    /// Builds one details item per TroopSize. Only the count is used by GopInstantiate, so sorting
    /// afterwards is fine, and items are filled in the order SortTroop leaves action_list.
    /// </summary>
    void SetTroopDetail(ActionDetail cur_troop) {
        ActionParamMarch action_march = (ActionParamMarch)cur_troop.m_param;
        KnightBrief action_knight = action_march.m_knight;

        List<TroopSize> action_list = action_march.m_troop_list;

        List<Transform> cur_transform = new List<Transform>();
        Transform item_transform = null;
        m_encamped_troops_details_list.GopInstantiate(action_list.Count, ref cur_transform, true, false, null);

        DataUtil.SortTroop (ref action_list);
        TroopSize cur_troop_size = new TroopSize ();
        for (int j = 0, max_cout = action_list.Count; j < max_cout; j++) {
            cur_troop_size = action_list [j];
            item_transform = cur_transform [j];
            // Every item uses the same 64-size small-texture background; only the icon, name,
            // count and type widgets vary.
            m_ui_container [item_transform] ["troop_bg"].icon = DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, ICON_SIZE.ICON_64);
            m_ui_container [item_transform] ["troop_icon"].icon = cur_troop_size.m_icon_name;
            m_ui_container [item_transform] ["name_desc"].text = cur_troop_size.m_name;
            m_ui_container [item_transform] ["num_desc"].text = Util.LongValueToCommaString (cur_troop_size.m_num);

            UiUtil.SetTroopType (m_ui_container [item_transform] ["troop_type_icon"], cur_troop_size.m_category, cur_troop_size.m_tier, m_ui_container [item_transform] ["gem_root"].transform);
        }
    }

    /// <summary>
    /// Resizes tran's BoxCollider to the NGUI bounds of its widgets plus offset and recentres it,
    /// so the touch area follows text that was just changed. tran must carry a BoxCollider, and the
    /// two-argument Vector3 leaves the z size at 0.
    /// </summary>
    void SetBoxcllider(Transform tran, Vector2 offset) {
        BoxCollider box_collider = tran.GetComponent<BoxCollider>();
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(tran);
        box_collider.size = new Vector3(bounds.size.x + offset.x, bounds.size.y + offset.y);
        box_collider.center = bounds.center;
    }
    #endregion
    #endregion
}
