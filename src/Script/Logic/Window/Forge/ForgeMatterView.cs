/// <summary>
/// Draws the forge matter window from the keys its controller adds. view_open reads page_state and
/// broadcasts back to the ForgeMatter controller, whose actions fill hash_param and render the
/// matching view_ method here. The crystal and material tabs each fill a scrolling grid through
/// InstantianObjList callbacks. Both callbacks read the shared m_crystal_material_mat_list, pad
/// short lists with empty tiles and mark the tile whose id matches the current selection.
/// </summary>
public class ForgeMatterView : WindowBaseView {
    private UIPlayTween m_play_tween;
    private int m_soul_pos_type;
    private int m_parts_buff_type;
    /// <summary>
    /// Widget names prepared before any lookup. Later lookups use these exact strings, including
    /// the "caystal" spelling.
    /// </summary>
    private static string[] needAddWidgetObj = {
        "soul_parts_page", "crystal_material_page", "soul_parts_tab_group", "caystal_material_tab_group",
        "soul_parts_btn_group", "soul_tab_status", "parts_tab_status", "caystal_material_btn_group", "crystal_tab_status",
        "special_crystal_tab_status", "material_tab_status", "soul_type_tab_group", "parts_type_tab_group", "scroll_filter_root"
    };
    /// <summary>
    /// Page-level tabs. Only crystal_material_page is added here.
    /// </summary>
    private TabGroup m_forge_matter_tab_group = new TabGroup();
    private TabGroup m_caystal_material_tab_group = new TabGroup();
    /// <summary>
    /// Crystal and material tabs each have their own grid instance, but both read the same matter
    /// list field.
    /// </summary>
    private InstantianObjList m_crystal_mat_list_panel_inst = new InstantianObjList();
    private InstantianObjList m_material_mat_list_panel_inst = new InstantianObjList();
    private int m_soul_parts_mat_type = (int)MatterType.SOUL;
    private System.Collections.Generic.List<Matter> m_soul_parts_mat_list = new System.Collections.Generic.List<Matter>();
    private int m_crystal_material_mat_type = (int)MatterType.CRYSTAL;



    public override void view_init(System.Collections.Hashtable hash_param) {
        base.view_init(hash_param);
        // Prepare must run before the m_ui_container lookups below.
        m_ui_container.Prepare(needAddWidgetObj);
        //Window open action play
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The open and close tween animates the whole window object.
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_forge_matter_tab_group.AddTab(m_ui_container["crystal_material_page"].transform);
        m_caystal_material_tab_group.AddTab(m_ui_container["caystal_material_tab_group"]["crystal_tab_status"].transform);
        m_caystal_material_tab_group.AddTab(m_ui_container["caystal_material_tab_group"]["material_tab_status"].transform);
        // Each grid uses 184 by 188 cells and the value 4. SetListItem rounds slot counts to the
        // same multiple of 4.
        m_crystal_mat_list_panel_inst.Init(m_ui_container["crystal_mat_list_panel"].transform, m_ui_container["crystal_mat_list_root"].transform, null,
            184f, 188f, 4, InstantianObjList.ScrollDirection.Vertical, true);
        // SetDynamic registers the per-cell fill callback, which is called with each visible slot
        // index.
        m_crystal_mat_list_panel_inst.SetDynamic(SetCrystalMatItem);
        m_material_mat_list_panel_inst.Init(m_ui_container["material_mat_list_panel"].transform, m_ui_container["material_mat_list_root"].transform, null,
            184f, 188f, 4, InstantianObjList.ScrollDirection.Vertical, true);
        m_material_mat_list_panel_inst.SetDynamic(SetMaterialMatItem);
    }

    public override System.Collections.IEnumerator view_open(System.Collections.Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // Clears both selections so no tile opens highlighted from an earlier session.
        m_cur_select_cry_id = -1;
        m_cur_select_mat_id = -1;
        // page_state is required. 0 loads the page with the material tab, 1 loads the filtered
        // crystal tab, and any other value loads nothing.
        int page_state = (int)hash_param["page_state"];
        switch (page_state) {
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("ForgeMatter", "action_crystal_material_page"), hash_param);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("ForgeMatter", "action_crystal_tab_btn"), hash_param);
                break;
            default:
                break;
        }
        yield break;
    }

    public override System.Collections.IEnumerator view_close(System.Collections.Hashtable hash_param) {
        // If SetClickable returns a collider, it is turned back on.
        UnityEngine.BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }
        // When a tween exists it plays in reverse for the close. Without one, the window is hidden
        // immediately.
        if (null != m_play_tween) {
            m_play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    /// <summary>
    /// Fills one soul tile. The name carries the matter id for the click handler, and both
    /// background markers are hidden, so soul tiles never show a selection.
    /// </summary>
    private void SetSoulMatItem(UnityEngine.Transform trans, int index) {
        Matter matter = m_soul_parts_mat_list[index];
        m_ui_container[trans].transform.name = Util.AddParam(matter.m_id) + "soul_mat_item";
        m_ui_container[trans]["icon"].icon = matter.m_icon_name;
        m_ui_container[trans]["quality_icon"].icon = DataUtil.GetIconName((int)IconType.QUALITYBACKGROUD, matter.m_level);
        m_ui_container[trans]["level_desc"].text = DocmData.GetEscLabel(14, matter.m_level.ToString());
        m_ui_container[trans]["name_desc"].text = matter.m_name;
        m_ui_container[trans]["num_desc"].text = Util.LongValueToCommaString(matter.m_num);
        m_ui_container[trans]["tab_selected_bg"].active = false;
        m_ui_container[trans]["tab_unselect_bg"].active = false;
    }

    #region  crystal_material_page
    public void view_crystal_material_page(System.Collections.Hashtable hash_param) {
        SetCrystalMaterialPage(hash_param);
    }

    private void SetCrystalMaterialPage(System.Collections.Hashtable hash_param) {
        // Any running poll is cancelled first, so repeated opens never stack several one-second
        // repeats.
        CancelInvoke("UpdateCrystalMaterialPage");
        m_forge_matter_tab_group.SetTab("crystal_material_page");
        // The filter bar starts hidden and is shown again only when the crystal tab is drawn.
        m_ui_container["scroll_filter_root"].active = false;
        m_ui_container["crystal_material_page"]["window_top_root"]["title"].text = DocmData.GetLabel(49296);
        m_crystal_material_mat_type = (int)hash_param["crystal_material_mat_type"];
        SetCrystalMaterialBtnGroup(hash_param);
        // Polls every second, starting after one second.
        InvokeRepeating("UpdateCrystalMaterialPage", 1.0f, 1.0f);
    }

    void UpdateCrystalMaterialPage() {
        // The poll only stops itself once the page is inactive, so polling ends after the page is
        // hidden.
        if (!m_ui_container["crystal_material_page"].active) {
            CancelInvoke("UpdateCrystalMaterialPage");
            return;
        }
    }

    private void SetCrystalMaterialBtnGroup(System.Collections.Hashtable hash_param) {
        // Only CRYSTAL and MATERIAL pick a tab. Any other type, such as SPECIAL_CRYSTAL, leaves
        // the tab group and title unchanged.
        switch (m_crystal_material_mat_type) {
            case (int)MatterType.CRYSTAL:
                SetCrystalTabBtn(hash_param);
                break;
            case (int)MatterType.MATERIAL:
                SetMaterialTabBtn(hash_param);
                break;
            default:
                break;
        }
    }

    public void view_crystal_tab_btn(System.Collections.Hashtable hash_param) {
        SetCrystalTabBtn(hash_param);
    }

    private void SetCrystalTabBtn(System.Collections.Hashtable hash_param) {
        // Reads the type again, because this also runs directly when the crystal tab is clicked.
        m_crystal_material_mat_type = (int)hash_param["crystal_material_mat_type"];
        m_ui_container["crystal_material_page"]["window_top_root"]["title"].text = DocmData.GetLabel(49297);
        // Only the crystal tab shows the filter bar.
        m_ui_container["scroll_filter_root"].active = true;
        SetCrystalTabStatus(hash_param);
    }

    public void view_material_tab_btn(System.Collections.Hashtable hash_param) {
        SetMaterialTabBtn(hash_param);
    }

    private void SetMaterialTabBtn(System.Collections.Hashtable hash_param) {
        m_crystal_material_mat_type = (int)hash_param["crystal_material_mat_type"];
        m_ui_container["crystal_material_page"]["window_top_root"]["title"].text = DocmData.GetLabel(49296);
        SetMaterialTabStatus(hash_param);
    }

    #region crystal_tab_status
    private System.Collections.Generic.List<Matter> m_crystal_material_mat_list = new System.Collections.Generic.List<Matter>();
    private int m_cur_select_cry_id = -1;
    private void SetCrystalTabStatus(System.Collections.Hashtable hash_param) {
        m_caystal_material_tab_group.SetTab("crystal_tab_status");
        // is_filter_on is cast without a check, so the controller must supply it. Green text marks
        // an active filter and white text marks none.
        bool is_filter_on = (bool)hash_param["is_filter_on"];
        if (is_filter_on) {
            m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel((int)DocmLabel.FILTER_HAS);
            m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.Green24N;
        }
        else {
            m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel((int)DocmLabel.FILTER_NOT_HAVE);
            m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.White24N;
        }
        m_crystal_material_mat_list = (System.Collections.Generic.List<Matter>)hash_param["crystal_material_mat_list"];
        // The grid is sized from the list, and the list must be stored before this call because
        // SetCrystalMatItem reads it for each slot.
        SetListItem(m_crystal_mat_list_panel_inst, m_crystal_material_mat_list.Count);
        // The empty-state marker is hidden here only when the list has items.
        if (m_crystal_material_mat_list.Count > 0) {
            m_ui_container["crystal_tab_status"]["no_material_status"].active = false;
        }
    }

    public void view__d_crystal_mat_item(System.Collections.Hashtable hash_param) {
        m_cur_select_cry_id = (int)hash_param["select_id"];
        // re_pos is false, so the grid redraws the highlight without scrolling back to the top.
        SetListItem(m_crystal_mat_list_panel_inst, m_crystal_material_mat_list.Count, false);
    }

    private void SetListItem(InstantianObjList instan, int count, bool re_pos = true) {
        int i_max = 0;
        if (count > 0) {
            // A non-empty list always fills at least 28 slots. Longer lists round up to a multiple
            // of 4. For example, 5 gives 28, 28 gives 28 and 30 gives (33/4)*4 = 32. An empty list
            // gives 0 slots.
            i_max = count <= 28 ? 28 : (count + 3) / 4 * 4;
        }
        instan.SetLayerMaxIdx(i_max, re_pos);
    }

    private void SetCrystalMatItem(UnityEngine.Transform trans, int index) {
        // Slots past the end of the list become empty tiles. These are the padding slots created
        // by SetListItem's rounding.
        if (index < m_crystal_material_mat_list.Count) {
            m_ui_container[trans]["mat_root"].SetTab();
            Matter matter = m_crystal_material_mat_list[index];
            m_ui_container[trans].transform.name = Util.AddParam(matter.m_id) + "crystal_mat_item";
            m_ui_container[trans]["icon"].icon = matter.m_icon_name;
            m_ui_container[trans]["quality_icon"].icon = DataUtil.GetIconName((int)IconType.QUALITYBACKGROUD, matter.m_level);
            m_ui_container[trans]["level_desc"].text = DocmData.GetEscLabel(14, matter.m_level.ToString());
            m_ui_container[trans]["name_desc"].text = matter.m_name;
            m_ui_container[trans]["num_desc"].text = Util.LongValueToCommaString(matter.m_num);
            // Only the tile whose id equals the selected crystal id shows the selected background.
            // Because view_open sets the id to -1, no tile is highlighted on open.
            m_ui_container[trans]["tab_selected_bg"].active = matter.m_id == m_cur_select_cry_id;
            m_ui_container[trans]["tab_unselect_bg"].active = false;
        }
        else {
            m_ui_container[trans]["empty_mat_root"].SetTab();
        }
    }
    #endregion

    #region material_tab_status
    private int m_cur_select_mat_id = -1;
    private void SetMaterialTabStatus(System.Collections.Hashtable hash_param) {
        m_caystal_material_tab_group.SetTab("material_tab_status");
        // Writes the same list field the crystal tab uses, so whichever tab rendered last owns it.
        m_crystal_material_mat_list = (System.Collections.Generic.List<Matter>)hash_param["crystal_material_mat_list"];
        SetListItem(m_material_mat_list_panel_inst, m_crystal_material_mat_list.Count);
        if (m_crystal_material_mat_list.Count > 0) {
            // The empty-state marker is hidden here only when materials exist.
            m_ui_container["material_tab_status"]["no_material_status"].active = false;
        }
    }

    public void view__d_material_mat_item(System.Collections.Hashtable hash_param) {
        m_cur_select_mat_id = (int)hash_param["select_id"];
        // Highlights the selected material without moving the scroll position.
        SetListItem(m_material_mat_list_panel_inst, m_crystal_material_mat_list.Count, false);
    }

    private void SetMaterialMatItem(UnityEngine.Transform trans, int index) {
        // Padding slots beyond the material count are shown as empty tiles.
        if (index < m_crystal_material_mat_list.Count) {
            m_ui_container[trans]["mat_root"].SetTab();
            Matter matter = m_crystal_material_mat_list[index];
            m_ui_container[trans].transform.name = Util.AddParam(matter.m_id) + "material_mat_item";
            m_ui_container[trans]["icon"].icon = matter.m_icon_name;
            m_ui_container[trans]["quality_icon"].icon = DataUtil.GetIconName((int)IconType.QUALITYBACKGROUD, matter.m_level);
            m_ui_container[trans]["level_desc"].text = DocmData.GetEscLabel(14, matter.m_level.ToString());
            m_ui_container[trans]["name_desc"].text = matter.m_name;
            m_ui_container[trans]["num_desc"].text = Util.LongValueToCommaString(matter.m_num);
            // The selected background follows m_cur_select_mat_id, which is tracked separately
            // from the crystal selection.
            m_ui_container[trans]["tab_selected_bg"].active = matter.m_id == m_cur_select_mat_id;
            m_ui_container[trans]["tab_unselect_bg"].active = false;
        }
        else {
            m_ui_container[trans]["empty_mat_root"].SetTab();
        }
    }
    #endregion
    #endregion
}
