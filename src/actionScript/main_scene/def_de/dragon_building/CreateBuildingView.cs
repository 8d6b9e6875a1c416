/*
 * Builds the create-building window from the map the controller fills: a dragon/animal section,
 * then special, economic and civil sections, each hidden when its area is full and cannot take
 * multiples. Each Set*InfoValue call caches that section's brief list in a field, writes its title
 * and fills item transforms from the briefs, naming each item with the building id so the
 * controller can read it back on click. view_open chains the visible sections from a starting
 * anchor, moves the scroll view's top-left marker depending on whether the dragon section shows,
 * and then refreshes the scroll view. view_init must run first, since it sets up the spawners,
 * scroll view and tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CreateBuildingView : WindowBaseView {
    /// <summary>
    /// Dragon items get this fixed text after the id prefix; PreviewBuildingItem looks items up by
    /// id plus the same text.
    /// </summary>
    private static string BUILD_ITEM_NAME = "building_list_item";
    //--------------------------------------------
    //   Init
    //--------------------------------------------
    public override void view_init(Hashtable map) {
        base.view_init(map);
        m_ui_container.Prepare("back_btn", "gem_btn", "gems_num_desc", "build_list_panel", "build_list_item_root", "title_desc", "edit_btn");
        // The three list spawners are bound to their item roots here. The Set*InfoValue methods
        // later ask them for one transform per brief, so this must run before view_open.
        m_special_obj_inst.Init(m_ui_container["special_list_item_root"].transform, 210, 0, 1);
        m_economic_obj_inst.Init(m_ui_container["economic_list_item_root"].transform, 210, 0, 1);
        m_civil_obj_inst.Init(m_ui_container["civil_list_item_root"].transform, 210, 0, 1);

        m_camera_view.Init(m_ui_container["create_buliding_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    private void SetDragonBuildingItemValue(Transform tran, int idx) {
        BuildingBrief building_brief = m_dragon_list[idx];
        // The name is rebuilt from the id prefix and the fixed text each time, so the controller's
        // Util.GetParamList(name)[0] yields this brief's id.
        tran.name = Util.AddParam(building_brief.m_id) + BUILD_ITEM_NAME;
        m_ui_container[tran]["building_icon"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["building_name_desc"].text = building_brief.m_name;
        m_ui_container[tran]["building_info_desc"].text = building_brief.m_short_desc;
        // Exactly one of the two tabs is active: the not-met tab when the building can't be built,
        // the met tab otherwise.
        m_ui_container[tran]["requirements_not_meet_tab"].active = !building_brief.m_can_build;
        m_ui_container[tran]["requirements_not_meet_tab"]["mask_sp"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["requirements_meet_tab"].active = building_brief.m_can_build;
        // Label 11003 is formatted with the owned count.
        m_ui_container[tran]["own_lb"].text = DocmData.GetEscLabel(11003, building_brief.m_own.ToString());
    }
    private void SetSpecialBuildingItemValue(Transform tran, int idx) {
        BuildingBrief building_brief = m_special_list[idx];
        tran.name = Util.AddParam(building_brief.m_id) + tran.name;
        m_ui_container[tran]["building_icon"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["building_name_desc"].text = building_brief.m_name;
        m_ui_container[tran]["building_info_desc"].text = building_brief.m_short_desc;
        m_ui_container[tran]["requirements_not_meet_tab"].active = !building_brief.m_can_build;
        m_ui_container[tran]["requirements_not_meet_tab"]["mask_sp"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["requirements_meet_tab"].active = building_brief.m_can_build;
        m_ui_container[tran]["own_lb"].text = DocmData.GetEscLabel(11003, building_brief.m_own.ToString());
    }
    private void SetEconomicBuildingItemValue(Transform tran, int idx) {
        BuildingBrief building_brief = m_economic_list[idx];
        tran.name = Util.AddParam(building_brief.m_id) + tran.name;
        m_ui_container[tran]["building_icon"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["building_name_desc"].text = building_brief.m_name;
        m_ui_container[tran]["building_info_desc"].text = building_brief.m_short_desc;
        m_ui_container[tran]["requirements_not_meet_tab"].active = !building_brief.m_can_build;
        m_ui_container[tran]["requirements_not_meet_tab"]["mask_sp"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["requirements_meet_tab"].active = building_brief.m_can_build;
        m_ui_container[tran]["own_lb"].text = DocmData.GetEscLabel(11003, building_brief.m_own.ToString());
    }
    private void SetCivilBuildingItemValue(Transform tran, int idx) {
        BuildingBrief building_brief = m_civil_list[idx];
        tran.name = Util.AddParam(building_brief.m_id) + tran.name;
        m_ui_container[tran]["building_icon"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["building_name_desc"].text = building_brief.m_name;
        m_ui_container[tran]["building_info_desc"].text = building_brief.m_short_desc;
        m_ui_container[tran]["requirements_not_meet_tab"].active = !building_brief.m_can_build;
        m_ui_container[tran]["requirements_not_meet_tab"]["mask_sp"].icon = building_brief.m_icon_name;
        m_ui_container[tran]["requirements_meet_tab"].active = building_brief.m_can_build;
        m_ui_container[tran]["own_lb"].text = DocmData.GetEscLabel(11003, building_brief.m_own.ToString());
    }

    //--------------------------------------------
    //   Anim
    //--------------------------------------------	
    public override IEnumerator view_open(Hashtable map) {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);

        IconCtrl.LoadIcon(m_ui_container["edit_btn"]["Background"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, (int)ICON_SMALL_TEXTURE.EDIT_BUTTON));
        m_ui_container["title_desc"].text = DocmData.GetLabel(16001);
        m_ui_container["gems_num_desc"].text = string.Empty + (int)map["gems_num"];

        // cur_trans is the anchor the next visible section is chained to; it starts at
        // up_down_root.
        Transform cur_trans = m_ui_container["up_down_root"].transform;

        // If either the civil or the economic area needs a warning title, the warning root is
        // shown and the chain starts from it instead of up_down_root.
        if (BuildingModel.NeedShowWaringTitle(CanBuildAreaType.CIVIL) || BuildingModel.NeedShowWaringTitle(CanBuildAreaType.ECONOMIC)) {
            cur_trans = m_ui_container["building_warning_root"].transform;
            m_ui_container["building_warning_root"].active = true;
        }
        else {
            m_ui_container["building_warning_root"].active = false;
        }

        // The dragon section is not in the anchor chain; whether it shows only picks which of two
        // preset markers the scroll view's top_left moves to.
        if (SetDragonInfoValue(map)) {//有巨龙动物
            m_ui_container["create_buliding_scroll_view"]["top_left"].transform.position = m_ui_container["has_dragon_top_left"].transform.position;
        }
        else {
            m_ui_container["create_buliding_scroll_view"]["top_left"].transform.position = m_ui_container["no_dragon_top_left"].transform.position;
        }

        if (SetSpecialInfoValue(map)) {

            // Within a visible section, the title root and the item root go through
            // SetWidgetUpDown with argument 2. Then the section goes through it with the current
            // anchor and becomes the new anchor. For example, with special hidden and economic
            // shown, economic chains off up_down_root (or the warning root) and civil then chains
            // off economic.
            UiUtil.SetWidgetUpDown(m_ui_container["special_info_root"]["special_title_root"].transform, m_ui_container["special_info_root"]["special_list_item_root"].transform, 2);
            UiUtil.SetWidgetUpDown(cur_trans, m_ui_container["special_info_root"].transform, 2);
            cur_trans = m_ui_container["special_info_root"].transform;
        }

        if (SetEconomicInfoValue(map)) {

            UiUtil.SetWidgetUpDown(m_ui_container["economic_info_root"]["economic_title_root"].transform, m_ui_container["economic_info_root"]["economic_list_item_root"].transform, 2);
            UiUtil.SetWidgetUpDown(cur_trans, m_ui_container["economic_info_root"].transform, 2);
            cur_trans = m_ui_container["economic_info_root"].transform;
        }
        if (SetCivilInfoValue(map)) {

            UiUtil.SetWidgetUpDown(m_ui_container["civil_info_root"]["civil_title_root"].transform, m_ui_container["civil_info_root"]["civil_list_item_root"].transform, 2);
            UiUtil.SetWidgetUpDown(cur_trans, m_ui_container["civil_info_root"].transform, 2);
            cur_trans = m_ui_container["civil_info_root"].transform;
        }
         

        // Runs after every section is filled and chained, so the refresh sees the final content.
        m_camera_view.UpdateView(true);
        yield break;
    }

    private bool SetDragonInfoValue(Hashtable map) {
        m_dragon_list = (List<BuildingBrief>)map["dragon_list"];
        int cur_num = (int)map["dragon_cur_num"];
        int max_num = (int)map["dragon_max_num"];
        bool has_multiple = (bool)map["dragon_has_multple"];
        // The section is hidden when the area is full and cannot take multiples, or when the list
        // is empty. For example, cur 3, max 3 and has_multiple false hides it; the same counts
        // with has_multiple true keep it shown.
        if ((max_num == cur_num && !has_multiple) || m_dragon_list.Count == 0) {
            m_ui_container["dragon_info_root"].active = false;
            return false;
        }
        // The title receives "0&" plus the list count, e.g. "0&4" for four briefs.
        m_ui_container["dragon_title_lb"].text = DocmData.GetEscLabel(16060, "0&" + m_dragon_list.Count);

        // Only the first child of the dragon item root is filled, with brief 0; the empty-list
        // check above guarantees brief 0 exists.
        Transform tran = m_ui_container["dragon_list_item_root"].transform.GetChild(0);
        SetDragonBuildingItemValue(tran, 0);
        return true;
    }
    private bool SetSpecialInfoValue(Hashtable map) {
        m_special_list = (List<BuildingBrief>)map["special_list"];
        int cur_num = (int)map["special_cur_num"];
        int max_num = (int)map["special_max_num"];
        bool has_multiple = (bool)map["special_has_multple"];
        // Same rule as the dragon section: full with no multiples, or an empty list, hides it.
        if ((max_num == cur_num && !has_multiple) || m_special_list.Count == 0) { //帝国建筑最大了
            m_ui_container["special_info_root"].active = false;
            return false;
        }
        m_ui_container["special_title_lb"].text = DocmData.GetEscLabel(16029, "0&" + m_special_list.Count);

        List<Transform> list = new List<Transform>();
        // Asks the spawner for one transform per brief into list, which the loop then fills by
        // index.
        m_special_obj_inst.Instantiate(m_special_list.Count, ref list);
        for (int i = 0; i < m_special_list.Count; i++) {
            SetSpecialBuildingItemValue(list[i], i);
        }
        return true;
    }
    private bool SetEconomicInfoValue(Hashtable map) {
        int cur_num = (int)map["economic_cur_num"];
        int max_num = (int)map["economic_max_num"];
        bool has_multiple = (bool)map["economic_has_multple"];
        // Unlike the dragon and special sections, an empty list alone does not hide this section;
        // only full with no multiples does.
        if (max_num == cur_num && !has_multiple) { //经济建筑最大了
            m_ui_container["economic_info_root"].active = false;
            return false;
        }
        // The title shows the counts as "cur&max", e.g. "2&5". The list is read from the map only
        // after the visibility check, so a hidden section leaves m_economic_list as it was.
        m_ui_container["economic_title_lb"].text = DocmData.GetEscLabel(16009, (cur_num + "&" + max_num));
        m_economic_list = (List<BuildingBrief>)map["economic_list"];
        
        List<Transform> list = new List<Transform>();
        m_economic_obj_inst.Instantiate(m_economic_list.Count, ref list);
        for (int i = 0; i < m_economic_list.Count; i++) {
            SetEconomicBuildingItemValue(list[i], i);
        }
        return true;
    }
    private bool SetCivilInfoValue(Hashtable map) {
        int cur_num = (int)map["civil_cur_num"];
        int max_num = (int)map["civil_max_num"];
        bool has_multiple = (bool)map["civil_has_multple"];
        if (max_num == cur_num && !has_multiple) { //民用建筑最大了
            m_ui_container["civil_info_root"].active = false;
            return false;
        }
        // Same pattern as the economic section, with label 16010 and the civil spawner.
        m_ui_container["civil_title_lb"].text = DocmData.GetEscLabel(16010, (cur_num + "&" + max_num));
        m_civil_list = (List<BuildingBrief>)map["civil_list"];

        List<Transform> list = new List<Transform>();
        m_civil_obj_inst.Instantiate(m_civil_list.Count, ref list);
        for (int i = 0; i < m_civil_list.Count; i++) {
            SetCivilBuildingItemValue(list[i], i);
        }
        return true;
    }


    public override IEnumerator view_close(Hashtable map) {
        // Plays the tween backwards, mirroring Play(true) in view_open.
        m_play_tween.Play(false);
        yield break;
    }

    public void PreviewBuildingItem(int build_id) {
        // Finds the item named with the id prefix plus "building_list_item", the form the dragon
        // items are given, and scrolls the vertical view to it.
        Transform tran = m_ui_container[Util.AddParam(build_id) + "building_list_item"].transform;
        m_camera_view.LookAtVertical(tran);
    }

    //--------------------------------------------
    //  数据
    //--------------------------------------------
    private UIPlayTween m_play_tween;
    private List<BuildingBrief> m_dragon_list;
    private List<BuildingBrief> m_special_list;
    private List<BuildingBrief> m_economic_list;
    private List<BuildingBrief> m_civil_list;
    private ObjInstantian m_special_obj_inst = new ObjInstantian();
    private ObjInstantian m_economic_obj_inst = new ObjInstantian();
    private ObjInstantian m_civil_obj_inst = new ObjInstantian();
    /// <summary>
    /// Bound to the scroll view in view_init and refreshed at the end of view_open.
    /// </summary>
    public CameraView m_camera_view = new CameraView();
}
