/*
 * Renders the building edit window, which has a free-edit page for rearranging many buildings and
 * a single-edit page for moving the building at one position. Opening broadcasts the page action
 * for the given status, then a building list update; the view_ methods here apply the results.
 * Lists arrive as the current category's list plus five per-category lists. The current list fills
 * a horizontally scrolling set of pooled item objects, and each category's total position count
 * becomes a badge on its tab button. The editing mode is stored in EditModel (0 free, 1 single)
 * and read back when a building moves, so the right page's info panel is updated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EditView : WindowBaseView
{
    private int m_remain_num;
    /// <summary>
    /// Category index from the last list update: 0 build, 1 small, 2 medium, 3 large, 4 huge,
    /// matched to tab buttons in check_set_cur_list.
    /// </summary>
    private int m_cur_building_type;
    private TabGroup m_page_tabs = new TabGroup ();
    private InstantianObjList m_building_obj_list = new InstantianObjList ();

    /// <summary>
    /// List for the selected category; index i of it fills pooled transform i in m_trans_list.
    /// </summary>
    List<EditBuildingBasic> m_curr_basic_list = new List<EditBuildingBasic> ();

    /// <summary>
    /// Build-category entries; a non-empty list blocks saving in view_moving_building.
    /// </summary>
    List<EditBuildingBasic> m_curr_build_list = new List<EditBuildingBasic> ();

    List<EditBuildingBasic> m_curr_small_list = new List<EditBuildingBasic> ();

    List<EditBuildingBasic> m_curr_medium_list = new List<EditBuildingBasic> ();

    List<EditBuildingBasic> m_curr_large_list = new List<EditBuildingBasic> ();

    List<EditBuildingBasic> m_curr_huge_list = new List<EditBuildingBasic> ();

    private ButtonGroup m_btn_group = new ButtonGroup ();

    /// <summary>
    /// Pooled item transforms sized by GopInstantiate to one per entry in m_curr_basic_list.
    /// </summary>
    private List<Transform> m_trans_list = new List<Transform> ();

    /// <summary>
    /// False while a moved building leaves the scene unsaveable; reset to true on every open.
    /// </summary>
    private bool m_scene_can_save = true;

    public override void view_init (Hashtable map)
    {
        m_ui_container.Prepare (new string[] {
            "erase_model_btn",
            "pick_up_all_btn",
            "close_btn",
            "free_edit_info_root",
            "single_edit_info_root",
            "building_list_panel",
            "building_list_root",
            "window_top_root",
            "free_edit_page",
            "single_edit_page"
        });

        m_page_tabs.AddTab (m_ui_container ["free_edit_page"].transform);
        m_page_tabs.AddTab (m_ui_container ["single_edit_page"].transform);

        m_btn_group.AddButtonInGroup (m_ui_container ["build_tab_btn"].transform);
        m_btn_group.AddButtonInGroup (m_ui_container ["small_tab_btn"].transform);
        m_btn_group.AddButtonInGroup (m_ui_container ["medium_tab_btn"].transform);
        m_btn_group.AddButtonInGroup (m_ui_container ["large_tab_btn"].transform);
        m_btn_group.AddButtonInGroup (m_ui_container ["huge_tab_btn"].transform);

        m_building_obj_list.Init (m_ui_container ["building_list_panel"].transform, m_ui_container ["building_list_root"].transform, null, 0, 0, 80, InstantianObjList.ScrollDirection.Horizontal);
    }

    public override IEnumerator view_open (Hashtable map)
    {
        m_ui_container [m_trans].active = true;

        IconCtrl.LoadIcon (m_ui_container["pick_up_btn"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 13), false);

        // Status 0 opens the free page and 1 opens the single page; any other value opens neither
        // page but the list update below still runs.
        int status = (int)map["status"];

        switch (status) {
        case 0:
            MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_free_edit_page"), new Hashtable ());
            break;

        case 1:
            Hashtable param = new Hashtable ();

            // For status 1 the map must carry action_param with a pos_id; if action_param is
            // absent the lookup on null throws.
            Hashtable action_param = (Hashtable)map ["action_param"];

            param.Add ("pos_id", action_param ["pos_id"]);

            MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_single_edit_page"), param);

            break;
        }

        m_scene_can_save = true;

        MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_update_building_list"), new Hashtable ());

        yield break;
    }

    public override IEnumerator view_close (Hashtable map)
    {
        m_ui_container [m_trans].active = false;

        yield break;
    }

    void view_erase_model_btn (Hashtable map)
    {
        m_ui_container ["window_top_root"] ["select_bg"].active = (bool)map ["is_erase_model"];
        m_ui_container["free_edit_page"]["edit_info_root"].active = false;
    }

    void view_building_click_handle (Hashtable map)
    {
    }

    void view_moving_building (Hashtable map)
    {
        // Saving is offered only when no build-category entries remain and the scene reports it
        // can save; for example one unplaced build entry with can_save true still shows
        // not_save_status.
        m_scene_can_save = (bool)map ["can_save"];

        if (m_curr_build_list.Count == 0 && m_scene_can_save) {
            m_ui_container ["can_save_status"].SetTab ();
        } else {
            m_ui_container ["not_save_status"].SetTab ();
        }

        bool moving = (bool)map ["moving"];

        // The mode in EditModel picks which page's info panel this update toggles.
        string widget_root = EditModel.GetEditStatus () == 0 ? "free_edit_page" : "single_edit_page";

        if (moving) {
            m_ui_container[widget_root]["edit_info_root"].active = true;

            BuildingBasic bb = (BuildingBasic)map ["building_basic"];
            BuildingAttribute ba = (BuildingAttribute)map ["building_attribute"];

            // The name label is written only in free mode; the level suffix from label 6 is added
            // unless the attribute marks the building as without level.
            if (EditModel.GetEditStatus () == 0) {
                if (ba.m_without_level) {
                    m_ui_container [widget_root] ["edit_info_root"] ["building_name_desc"].text = bb.m_name;
                } else {
                    m_ui_container [widget_root] ["edit_info_root"] ["building_name_desc"].text = bb.m_name + "  " + DocmData.GetEscLabel (6, bb.m_level.ToString ());
                }
            }
        } else {
            m_ui_container[widget_root]["edit_info_root"].active = false;
        }
    }

    /// <summary>
    /// Fills pooled item idx from m_curr_basic_list[idx], prefixing the transform name with
    /// Util.AddParam(idx) and setting icon and name.
    /// </summary>
    void SetBuildingItemValue (Transform trans, int idx)
    {
        EditBuildingBasic ebb = m_curr_basic_list [idx];

        BuildingBasic bb = ebb.m_building_basic;

        trans.name = Util.AddParam (idx) + trans.name;

        m_ui_container [trans] ["item_icon"].icon = bb.m_icon_name;
        m_ui_container [trans] ["item_name"].text = bb.m_name;

        int num = ebb.m_pos_list.Count;

        // The count badge shows only for more than one position; for example 3 positions shows
        // label 48 filled with "3".
        if (num > 1) {
            m_ui_container [trans] ["item_lv_num"].active = true;
            m_ui_container [trans] ["item_lv_num"].text = DocmData.GetEscLabel (48, num.ToString ());
        } else {
            m_ui_container [trans] ["item_lv_num"].active = false;
        }
    }

    void view_update_building_list (Hashtable map)
    {
        // Must run first: it replaces the lists and resizes the pooled items that the rest of this
        // method reads.
        check_set_cur_list (map);

        setRemainNum (m_curr_build_list, "build_tab_btn");
        setRemainNum (m_curr_small_list, "small_tab_btn");
        setRemainNum (m_curr_medium_list, "medium_tab_btn");
        setRemainNum (m_curr_large_list, "large_tab_btn");
        setRemainNum (m_curr_huge_list, "huge_tab_btn");

        // With an empty current list, the message is label 66032 for the build category and 66033
        // for any other.
        if (m_curr_basic_list.Count == 0) {
            m_ui_container["free_edit_page"]["empty_build_desc"].active = true;

            if (m_cur_building_type == 0) {
                m_ui_container ["free_edit_page"] ["empty_build_desc"].text = DocmData.GetLabel (66032);
            } else {
                m_ui_container ["free_edit_page"] ["empty_build_desc"].text = DocmData.GetLabel (66033);
            }
        } else {
            m_ui_container["free_edit_page"]["empty_build_desc"].active = false;
        }

        // m_trans_list was sized to the current list by GopInstantiate, so every index here is
        // valid in m_curr_basic_list.
        for (int i = 0; i < m_trans_list.Count; i ++) {
            SetBuildingItemValue (m_trans_list [i], i);
        }
    }

    void view_free_edit_page (Hashtable map)
    {
        // The mode is stored before the page switch so later view_moving_building calls target the
        // free page root.
        EditModel.SetEditStatus (0);
        m_page_tabs.SetTab (m_ui_container ["free_edit_page"].transform);
        m_ui_container ["free_edit_page"] ["window_top_root"] ["select_bg"].active = false;
        m_ui_container ["free_edit_page"] ["edit_info_root"].active = false;

        m_ui_container ["can_save_status"].SetTab();

        // Reselects the build tab whenever the free page opens.
        m_btn_group.ClickObjectLabel ("build_tab_btn");
        m_ui_container ["free_edit_page"] ["quest_num_root"].active = false;
    }

    void view_single_edit_page (Hashtable map)
    {
        EditModel.SetEditStatus (1);
        m_page_tabs.SetTab (m_ui_container ["single_edit_page"].transform);

        // pos_id must be present as an int or the unboxing cast throws.
        int pos_id = (int)map ["pos_id"];

        Hashtable param = new Hashtable ();
        param.Add ("moving", true);
        param.Add ("pos_id", pos_id);

        // The building is marked as moving first, then FreeMap is told to begin the single edit at
        // the same position.
        MsgManager.Broadcast (MsgHelper.Action ("Edit", "action_moving_building"), param);

        Hashtable single_edit_begin = new Hashtable ();

        single_edit_begin.Add ("pos_id", pos_id);

        MsgManager.Broadcast (MsgHelper.Action ("FreeMap", "action_single_edit_begin"), single_edit_begin);
    }

    void check_set_cur_list (Hashtable map)
    {
        bool re_pos = (bool)map ["re_pos"];

        m_curr_basic_list = (List<EditBuildingBasic>)map ["building_list"];

        m_curr_build_list = (List<EditBuildingBasic>)map ["build_type_list"];
        m_curr_small_list = (List<EditBuildingBasic>)map ["small_list"];
        m_curr_medium_list = (List<EditBuildingBasic>)map ["medium_list"];
        m_curr_large_list = (List<EditBuildingBasic>)map ["large_list"];
        m_curr_huge_list = (List<EditBuildingBasic>)map ["huge_list"];

        // The pooled objects are resized to the new list count before any item is filled.
        m_building_obj_list.GopInstantiate (m_curr_basic_list.Count, ref m_trans_list, re_pos);

        m_cur_building_type = (int)map ["m_cur_building_type"];

        string tab_btn_name = string.Empty;

        // Unknown categories fall back to the build tab, so some tab is always selected.
        switch (m_cur_building_type) {
        case 0:
            tab_btn_name = "build_tab_btn";
            break;

        case 1:
            tab_btn_name = "small_tab_btn";
            break;

        case 2:
            tab_btn_name = "medium_tab_btn";
            break;

        case 3:
            tab_btn_name = "large_tab_btn";
            break;

        case 4:
            tab_btn_name = "huge_tab_btn";
            break;

        default:
            tab_btn_name = "build_tab_btn";
            break;
        }

        m_btn_group.ClickObjectLabel (tab_btn_name);
    }

    /// <summary>
    /// Hides the badge for an empty category; otherwise shows the total positions over all entries,
    /// for example entries with 2 and 3 positions show "5", then resizes the background with 32 and
    /// realigns the badge.
    /// </summary>
    void setRemainNum (List<EditBuildingBasic> list, string tab_btn_name)
    {
        if (list.Count == 0) {
            m_ui_container [tab_btn_name] ["quest_num_root"].active = false;
        } else {
            m_ui_container [tab_btn_name] ["quest_num_root"].active = true;            
            int rewardNum = 0;
            for (int i = 0; i < list.Count; i++) {
                rewardNum += list [i].m_pos_list.Count;
            }
            m_ui_container [tab_btn_name] ["uncomplete_build_desc"].text = rewardNum.ToString ();

            UiUtil.SetBackgroundWidth (m_ui_container [tab_btn_name] ["uncomplete_build_desc"].transform, m_ui_container [tab_btn_name] ["bg"].transform, 32);
            UiUtil.SetWidgetLeftRight (m_ui_container [tab_btn_name] ["quest_num_root"].transform, m_ui_container [tab_btn_name] ["top_right_wight"].transform);
        }

    }
}
