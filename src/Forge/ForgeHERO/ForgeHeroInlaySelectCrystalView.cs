/*
 * Renders the crystal selection window from the tables its controller passes in. view_init binds
 * named widgets, two tab groups and two recycled lists, the crystal grid and the selected
 * crystal's buff list, whose items are filled on demand by SetCrystalListItem and
 * SetCrystalBuffListItem. view_open plays the open tween and broadcasts the controller's page
 * action. The resulting view_select_crystal_page copies list, selection and equipment into fields
 * that the item callbacks read, then shows the has-crystal or no-crystal state.
 * view__d_crystal_list_item only swaps the selection and refreshes the highlights and the detail
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeHeroInlaySelectCrystalView : WindowBaseView {

    UIPlayTween m_play_tween = null;

    private TabGroup m_forge_hero_inlay_select_crystal_tab_group = new TabGroup();
    private TabGroup m_crystal_tab_group = new TabGroup();

    InstantianObjList m_crystal_list_panel_inst = new InstantianObjList();
    InstantianObjList m_crystal_buff_list_panel_inst = new InstantianObjList();

    /// <summary>
    /// Copies of controller data; the item callbacks index into these, so they must be set before a
    /// list is refreshed.
    /// </summary>
    private List<Matter> m_crystal_list = new List<Matter>();
    private Matter m_cur_select_crystal = new Matter();
    private SvrEquipment m_svr_equip = new SvrEquipment();

    /// <summary>
    /// Names handed to Prepare in view_init before any of them is looked up.
    /// </summary>
    static private string[] needAddWidgetObj = {
        "select_crystal_page", "crystal_tab_group","has_crystal_tab_status", "no_crystal_tab_status" };

    public override void view_init(Hashtable hash_param) {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween plays on the window's own object, forward on open and backward on close.
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_hero_inlay_select_crystal_tab_group.AddTab(m_ui_container["select_crystal_page"].transform);

        // The crystal area has three states; SetTab picks one of them by its object name.
        m_crystal_tab_group.AddTab(m_ui_container["crystal_tab_group"]["has_crystal_tab_status"].transform);
        m_crystal_tab_group.AddTab(m_ui_container["crystal_tab_group"]["no_crystal_tab_status"].transform);
        m_crystal_tab_group.AddTab(m_ui_container["crystal_tab_group"]["no_special_crystal_tab_status"].transform);

        // Items are created under crystal_list_root inside crystal_list_panel, scroll vertically,
        // and are filled by SetCrystalListItem with each item's transform and its index into
        // m_crystal_list.
        m_crystal_list_panel_inst.Init(m_ui_container["crystal_list_panel"].transform, m_ui_container["crystal_list_root"].transform, null, 150, 145.5f, 4, InstantianObjList.ScrollDirection.Vertical, true);
        m_crystal_list_panel_inst.SetDynamic(SetCrystalListItem);

        // The buff list is filled by SetCrystalBuffListItem with indexes into the selected
        // crystal's m_ebb_list.
        m_crystal_buff_list_panel_inst.Init(m_ui_container["crystal_buff_list_panel"].transform, m_ui_container["crystal_buff_list_root"].transform, null, 0, 0, 1, InstantianObjList.ScrollDirection.Vertical, false);
        m_crystal_buff_list_panel_inst.SetDynamic(SetCrystalBuffListItem);
    }

    public override IEnumerator view_open(Hashtable hash_param) {

        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // page_state is always 0, so every open broadcasts the controller's page action with the
        // open table.
        int page_state = 0;
        switch (page_state) {
            case 0:     MsgManager.Broadcast(MsgHelper.Action("ForgeHeroInlaySelectCrystal", "action_select_crystal_page"), hash_param); break;
            default:    break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param) {
        // Clicks are switched off while the returned BoxCollider is enabled again; without a tween
        // the window is hidden at once.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    // 选择机关页面
    public void view_select_crystal_page(Hashtable hash_param) {
        SetSelectCrystalPage(hash_param);
    }

    private void SetSelectCrystalPage(Hashtable hash_param) {

        // Stops any pending UpdateSelectCrystalPage invoke before the page is redrawn.
        CancelInvoke("UpdateSelectCrystalPage");
        m_forge_hero_inlay_select_crystal_tab_group.SetTab("select_crystal_page");

        // All four keys are cast without a check; the controller's page action always adds them.
        m_crystal_list = (List<Matter>)hash_param["crystal_list"];
        m_cur_select_crystal = (Matter)hash_param["cur_select_crystal"];
        m_svr_equip = (SvrEquipment)hash_param["svr_equip"];
        bool is_special_crystal = (bool)hash_param["is_special_crystal"];

        if (is_special_crystal) {
            m_ui_container["select_crystal_page"]["window_title_desc"].text = DocmData.GetLabel(49281);
        } else {
            m_ui_container["select_crystal_page"]["window_title_desc"].text = DocmData.GetLabel(49221);
        }

        // An empty list, for example after a strict filter, shows the no-crystal state instead of
        // the grid.
        if (m_crystal_list.Count > 0) {
            SetHasCrystalTabStatus(hash_param);
        } else {
            SetNoCrystalTabStatus(hash_param);
        }
    }

    private void UpdateSelectCrystalPage() {

        // Cancels its own invoke once the page is hidden.
        if (!m_ui_container["select_crystal_page"].active) {
            CancelInvoke("UpdateSelectCrystalPage");
            return;
        }

    }

    // 关闭按钮的回调
    public void view_close_btn(Hashtable hash_param) {

    }

    // 有机关的状态
    private void SetHasCrystalTabStatus(Hashtable hash_param) {

        m_crystal_tab_group.SetTab("has_crystal_tab_status");

        // The count is set to the list length; with 6 crystals, indexes 0 to 5 reach
        // SetCrystalListItem.
        m_crystal_list_panel_inst.SetLayerMaxIdx(m_crystal_list.Count, true);

        SetSelectCrystalInfoRoot(hash_param);
        SetInlayStatusRoot(hash_param);

        // The soul and normal status objects are shown one at a time, chosen by the equipment's
        // category.
        bool show_soul_state = m_svr_equip.m_ge.m_category == (int)eEquipType.SOUL_EQUIP;
        m_ui_container["soul_equip_status"].active = show_soul_state;
        m_ui_container["normal_equip_status"].active = !show_soul_state;
    }

    // 左侧机构列表的回调
    public void view__d_crystal_list_item(Hashtable hash_param) {
        // Only the selection changes; the grid is refreshed with the same count so that highlights
        // are redrawn.
        m_cur_select_crystal = (Matter)hash_param["cur_select_crystal"];

        m_crystal_list_panel_inst.SetLayerMaxIdx(m_crystal_list.Count);

        SetSelectCrystalInfoRoot(hash_param);
        SetInlayStatusRoot(hash_param);
    }

    private void SetCrystalListItem(Transform trans, int index) {

        Matter single_matter = m_crystal_list[index];
        // The id is stored in the item's name; the controller's action__d_crystal_list_item parses
        // it back on click.
        trans.name = Util.AddParam(single_matter.m_id) + "crystal_list_item";
        m_ui_container[trans]["icon"].icon = single_matter.m_icon_name;
        m_ui_container[trans]["quality_icon"].icon = DataUtil.GetIconName(75, single_matter.m_level);

        m_ui_container[trans]["num_info"]["num_desc"].text = single_matter.m_num.ToString();

        // A -1 selection highlights no item at all, even one whose id is also -1.
        bool selected = m_cur_select_crystal.m_id != -1 && m_cur_select_crystal.m_id == single_matter.m_id;
        m_ui_container[trans]["tab_selected_bg"].active = selected;
        m_ui_container[trans]["tab_unselect_bg"].active = !selected;
    }

    private void SetSelectCrystalInfoRoot(Hashtable hash_param) {

        if (m_cur_select_crystal.m_id != -1) {
            m_ui_container["select_crystal_info_root"].active = true;
            // Name and level are passed to GetEscLabel as one string joined with "&".
            m_ui_container["select_crystal_info_root"]["crystal_name_desc"].text = DocmData.GetEscLabel(84, m_cur_select_crystal.m_name + "&" + m_cur_select_crystal.m_level);
            // The buff list is sized from the selected crystal's m_ebb_list, which
            // SetCrystalBuffListItem then indexes.
            m_crystal_buff_list_panel_inst.SetLayerMaxIdx(m_cur_select_crystal.m_ebb_list.Count, true);
        } else {
            m_ui_container["select_crystal_info_root"].active = false;
        }

    }

    public void view_crystal_buff_list_item(Hashtable hash_param) {

    }

    private void SetCrystalBuffListItem(Transform trans, int index) {
        EquipBuffBrief single_crystal_buff = m_cur_select_crystal.m_ebb_list[index];
        m_ui_container[trans]["name_desc"].text = single_crystal_buff.m_name;
        m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(single_crystal_buff.m_id, single_crystal_buff.m_type, single_crystal_buff.m_min_num);
    }

    // 没有机构的状态
    private void SetNoCrystalTabStatus(Hashtable hash_param) {

        // With no crystals, the special flag decides which empty-state tab is shown.
        bool is_special_crystal = (bool)hash_param["is_special_crystal"];
        if (is_special_crystal) {
            m_crystal_tab_group.SetTab("no_special_crystal_tab_status");
        } else {
            m_crystal_tab_group.SetTab("no_crystal_tab_status");
        }
        SetInlayStatusRoot(hash_param);
    }

    private void SetInlayStatusRoot(Hashtable hash_param) {
        // Exactly one of can_inlay_status and cannot_inlay_status is shown, depending on whether a
        // crystal is selected.
        bool show_inlay_status = m_cur_select_crystal.m_id != -1;
        m_ui_container["inlay_status_root"]["can_inlay_status"].active = show_inlay_status;
        m_ui_container["inlay_status_root"]["cannot_inlay_status"].active = !show_inlay_status;
    }

    // 膜拜机构的回调
    public void view_get_crystal_btn(Hashtable hash_param) {

    }

    // 取消按钮的回调
    public void view_cancel_btn(Hashtable hash_param) {

    }

    // 镶嵌按钮的回调
    public void view_inlay_btn(Hashtable hash_param) {

    }
}
