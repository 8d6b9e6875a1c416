/*
 * Renders the forge scroll store window from the hash parameters each handler receives. view_init
 * binds the tab groups, the button group and three scroll lists to named widgets, and view_open
 * broadcasts the ForgeScrollsStore series-page action. The series page switches between a store
 * tab that lists series and a bag tab that lists scroll equipment. The theme page lists the
 * sub-series of one series. Each list first copies its data into a field and then fills rows
 * through a per-index callback, so that field must be set before the list is sized or refreshed.
 * Quality and display toggles come back through view__d_equip_item_quality_btn and
 * view_display_btn, which replace the stored dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeScrollsStoreView : WindowBaseView {
    /// <summary>
    /// Open and close tween on the window root; view_close hides the root directly only when this
    /// is null.
    /// </summary>
    private UIPlayTween m_play_tween = null;

    /// <summary>
    /// Switches between the series page and the theme page by name.
    /// </summary>
    private TabGroup m_forge_scrolls_store_window_tab_group = new TabGroup();
    /// <summary>
    /// Series rows, filled by SetSeriesListItem once SetSelectSeriesTab binds it with SetDynamic.
    /// </summary>
    private InstantianObjList m_series_dyn_list_panel_inst = new InstantianObjList();
    private InstantianObjList m_theme_dyn_list_panel_inst = new InstantianObjList();

    private TabGroup m_scrolls_store_tab_group = new TabGroup();
    private ButtonGroup m_scrolls_store_btn_group = new ButtonGroup();
    /// <summary>
    /// Bag list, created in view_init with SetScrollsEquipItem as its fill callback.
    /// </summary>
    private DynamicScrollObjList m_scrolls_equip_list_panel_inst = new DynamicScrollObjList();

    /// <summary>
    /// Scroll equipment shown on the bag tab and indexed by SetScrollsEquipItem; it stays null
    /// until SetScrollsDesignTab runs.
    /// </summary>
    private List<ScrollsEquipBrief> m_scrolls_equip_list = null;
    private List<SeriesBrief> m_series_brief_list = new List<SeriesBrief>();
    /// <summary>
    /// Selected quality per scroll id, counted from 1: SetScrollsEquipItem subtracts one to pick
    /// the buff list, so quality 1 reads m_buff_list[0] and quality 3 reads m_buff_list[2].
    /// </summary>
    private Dictionary<int, int> m_select_quality_dic = new Dictionary<int, System.Int32>();
    /// <summary>
    /// Per scroll id, whether the requirement section is shown; every scroll in the list needs an
    /// entry here, or the dictionary lookup in SetScrollsEquipItem throws.
    /// </summary>
    private Dictionary<int, bool> m_require_display_dic = new Dictionary<int, bool>();
    /// <summary>
    /// One "scrolls_equip_item" name per bag entry, passed to SetItemListByMaxIdx;
    /// SetScrollsEquipItem checks for this same name before filling a row.
    /// </summary>
    private List<string> m_tran_name_list = new List<string>();
    private List<SubSeriesBrief> m_subseries_list = new List<SubSeriesBrief>();

    #region Core Methods
    /// <summary>
    /// Names handed to m_ui_container.Prepare in view_init before any of those pages are looked up.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { "select_series_page", "select_theme_page", "scroll_filter_root" };

    /// <summary>
    /// After base initialisation, binds every group and list to its widgets; the other handlers use
    /// these groups and lists and assume this has already run.
    /// </summary>
    public override void view_init(Hashtable hash_param) {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_scrolls_store_window_tab_group.AddTab(m_ui_container["select_series_page"].transform);
        m_forge_scrolls_store_window_tab_group.AddTab(m_ui_container["select_theme_page"].transform);

        m_series_dyn_list_panel_inst.Init(m_ui_container["series_dyn_list_panel"].transform,
                                                m_ui_container["series_list_root"].transform,
                                                null,
                                                0, 0,
                                                1,
                                                InstantianObjList.ScrollDirection.Vertical,
                                                false);

        m_theme_dyn_list_panel_inst.Init(m_ui_container["theme_dyn_list_panel"].transform,
                                                m_ui_container["theme_list_root"].transform,
                                                null,
                                                0, 0,
                                                1,
                                                InstantianObjList.ScrollDirection.Vertical,
                                                false);

        m_scrolls_store_tab_group.AddTab(m_ui_container["select_series_page"]["select_series_tab"].transform);
        m_scrolls_store_tab_group.AddTab(m_ui_container["select_series_page"]["scrolls_design_tab"].transform);

        m_scrolls_store_btn_group.InitGroup();
        m_scrolls_store_btn_group.AddButtonInGroup(m_ui_container["select_series_page"]["store_group_btn"].transform); 
        m_scrolls_store_btn_group.AddButtonInGroup(m_ui_container["select_series_page"]["bag_group_btn"].transform);

        // Only the bag list gets its fill callback here; the series and theme lists receive theirs
        // later through SetDynamic.
        m_scrolls_equip_list_panel_inst.Init(m_ui_container["scrolls_equip_list_panel"].transform,
                                                m_ui_container["scrolls_equip_list_root"].transform,
                                                SetScrollsEquipItem,
                                                DynamicScrollObjList.ScrollDirection.Vertical,
                                                null, null, null,
                                                0, 50,
                                                false);
    }

    /// <summary>
    /// Makes the window clickable and visible, plays the tween forward, then broadcasts the
    /// series-page action with the same open parameters.
    /// </summary>
    public override IEnumerator view_open(Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        switch (page_state) {
            case 0:
                MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_select_series_page"), hash_param);
                break;
            case 1:
                MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_select_theme_page"), hash_param);
                break;
        }
        yield break;
    }

    /// <summary>
    /// Turns clickability off, re-enables the collider that SetClickable returns, and reverses the
    /// tween, or hides the root if there is no tween. CancelInvoke with no argument also stops the
    /// page update loops.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param) {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null) {
            m_play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }
        CancelInvoke();
        yield break;
    }
    #endregion

    #region Dynamic Methods
    // UI Controller
    // Select Series Page
    public void view_select_series_page(Hashtable hash_param) {
        SetSelectSeriesPage(hash_param);
    }

    /// <summary>
    /// Shows the series page with its title, then forwards the same parameters as the store action
    /// when btn_type is 0 and as the bag action for any other value. hash_param must hold an int
    /// under btn_type, or the cast throws.
    /// </summary>
    private void SetSelectSeriesPage(Hashtable hash_param) {
        CancelInvoke("UpdateSelectSeriesPage");
        m_forge_scrolls_store_window_tab_group.SetTab("select_series_page");
        m_ui_container["select_series_page"]["window_top_root"]["title"].text =  DocmData.GetLabel(49300);
        int btn_type = (int)hash_param["btn_type"];
        if (btn_type == 0) {
            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_store_group_btn"), hash_param);
        }
        else {
            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_bag_group_btn"), hash_param);
        }
    }

    #region Update Select Series Page
    /// <summary>
    /// Stops its own repeating call once the series page is hidden.
    /// </summary>
    private void UpdateSelectSeriesPage() {
        if (!m_ui_container["select_series_page"].active) {
            CancelInvoke("UpdateSelectSeriesPage");
            return;
        }

    }
    #endregion

    /// <summary>
    /// Sets the count label and shows it only when the count is positive and the FORGE_SCROLL_NUM
    /// config flag is on. The background is first shrunk to width 5, so its old width cannot
    /// enlarge the bounds measured over the label and its children. It is then set to the measured
    /// width plus 5; a label 60 wide ends with a 65 by 34 background.
    /// </summary>
    private void SetScrollNumInfo(Transform tran, Hashtable hash_param) {
        int scrolls_num = (int)hash_param["scrolls_num"];
        m_ui_container[tran]["scroll_num_desc"].text = scrolls_num.ToString();
        m_ui_container[tran]["scroll_num_desc"].active = ( scrolls_num > 0 && ConfigUtil.GetBoolField(ConfigType.FORGE_SCROLL_NUM)) ? true : false;
        m_ui_container[tran]["scroll_num_desc"]["bg"].tex_size = new Vector2(5, 34);
        Bounds tran_bound = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[tran]["scroll_num_desc"].transform);
        m_ui_container[tran]["scroll_num_desc"]["bg"].tex_size = new Vector2(tran_bound.size.x+5, 34);
    }

    public void view_series_page_back_btn(Hashtable hash_param) {

    }

    #region Series Store List
    public void view_series_list_item(Hashtable hash_param) {

    }

    /// <summary>
    /// A btn_type of 0 highlights the store button, shows the filter root and fills the series tab.
    /// Any other value highlights the bag button, hides the filter and fills the bag tab. Both the
    /// store and bag handlers call this, so the parameter decides the result, not the button that
    /// was pressed.
    /// </summary>
    private void SetScrollStoreBtnGroup(Hashtable hash_param) {
        int btn_type = (int)hash_param["btn_type"];
        if (btn_type == 0) {
            m_scrolls_store_btn_group.ClickOnObject(m_ui_container["select_series_page"]["store_group_btn"].transform);
            m_ui_container["scroll_filter_root"].active = true;
            SetSelectSeriesTab(hash_param);
        }
        else {
            m_scrolls_store_btn_group.ClickOnObject(m_ui_container["select_series_page"]["bag_group_btn"].transform);
            m_ui_container["scroll_filter_root"].active = false;
            SetScrollsDesignTab(hash_param);
        }
    }

    public void view_store_group_btn(Hashtable hash_param) {
        SetScrollStoreBtnGroup(hash_param);
    }

    /// <summary>
    /// Stores the new series list before SetDynamic and SetLayerMaxIdx, so the row callback indexes
    /// the new data. The empty status is hidden when series exist and left as it was otherwise. The
    /// bag label is always hidden on this tab.
    /// </summary>
    private void SetSelectSeriesTab(Hashtable hash_param) {
        m_scrolls_store_tab_group.SetTab(m_ui_container["select_series_page"]["select_series_tab"].transform);
        m_series_brief_list = (List<SeriesBrief>)hash_param["series_brief_list"];

        m_series_dyn_list_panel_inst.SetDynamic(SetSeriesListItem);
        m_series_dyn_list_panel_inst.SetLayerMaxIdx(m_series_brief_list.Count);

        if (m_series_brief_list.Count > 0) {
            m_ui_container["select_series_page"]["non_series_list_status"].active = false;
        }
        m_ui_container["select_series_page"]["bag_lb"].active = false;
    }

    /// <summary>
    /// Renames the row to the series id passed through Util.AddParam followed by
    /// "series_list_item", then fills icon, name and description; index must lie within
    /// m_series_brief_list.
    /// </summary>
    private void SetSeriesListItem(Transform trans, int index) {
        SeriesBrief series_brief = m_series_brief_list[index];
        m_ui_container[trans].transform.name = Util.AddParam(series_brief.m_id) + "series_list_item";
        m_ui_container[trans]["icon"].icon = series_brief.m_icon_name;
        m_ui_container[trans]["name_desc"].text = series_brief.m_name;
        m_ui_container[trans]["info_desc"].text = series_brief.m_desc;
    }
    #endregion
	
    // Scroll Bag
    public void view_bag_group_btn(Hashtable hash_param) {
        SetScrollStoreBtnGroup(hash_param);
    }

    /// <summary>
    /// Copies the bag list and both per-scroll dictionaries from the parameters, rebuilds the name
    /// list with one entry per scroll, then refreshes the list; three scrolls give three
    /// "scrolls_equip_item" names. re_pos is true when the key is missing, so it is false only when
    /// a false value is passed. The empty status and the bag label are always set opposite to each
    /// other.
    /// </summary>
    private void SetScrollsDesignTab(Hashtable hash_param) {
        m_scrolls_store_tab_group.SetTab(m_ui_container["select_series_page"]["scrolls_design_tab"].transform);
        m_scrolls_equip_list = (List<ScrollsEquipBrief>)hash_param["scrolls_equip_list"];
        m_select_quality_dic = (Dictionary<int, int>)hash_param["select_quality_dic"];
        m_require_display_dic = (Dictionary<int, bool>)hash_param["require_display_dic"];
        m_tran_name_list = new List<string>();
        for (int i = 0; i < m_scrolls_equip_list.Count; ++i) {
            m_tran_name_list.Add("scrolls_equip_item");
        }

        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx(m_tran_name_list, re_pos);
        m_ui_container["non_scrolls_list_status"].active = (m_scrolls_equip_list.Count > 0) ? false : true;
        m_ui_container["select_series_page"]["bag_lb"].active = (m_scrolls_equip_list.Count > 0) ? true : false;
    }

    /// <summary>
    /// Fills one bag row in a fixed order: base info, buffs for the selected quality, then the
    /// quality, forge and requirement sections, then the requirement status. It then stacks base,
    /// quality, status and buffs with gaps of 20, 7 and 20 and resizes the background. Rows with
    /// any other name are left untouched.
    /// </summary>
    private void SetScrollsEquipItem(Transform trans, int index) {
        if (trans.name == "scrolls_equip_item") {
            ScrollsEquipBrief scroll_brief = m_scrolls_equip_list[index];
            m_ui_container[trans].transform.name = Util.AddParam(scroll_brief.m_sb.m_id) + "scrolls_equip_item";
            Transform equip_base_root = m_ui_container[trans]["equip_base_root"].transform;
            SetEquipBaseRoot(equip_base_root, scroll_brief.m_sb, scroll_brief.m_ge);

            // The selected quality for this scroll id must be between 1 and the number of buff
            // lists, or the index is out of range.
            List<EquipBuffBrief> equip_buff_list = scroll_brief.m_ge.m_buff_list[m_select_quality_dic[scroll_brief.m_sb.m_id] - 1];
            Transform equip_buff_root = m_ui_container[trans]["equip_buff_root"].transform;
            SetEquipBuffRoot(equip_buff_root, equip_buff_list, scroll_brief.m_max_chance_index);

            Transform equip_quality_root = m_ui_container[trans]["equip_quality_root"].transform;
            SetEquipQualityRoot(equip_quality_root, m_select_quality_dic[scroll_brief.m_sb.m_id], scroll_brief.m_forge_chance_list, true);

            Transform equip_forge_root = m_ui_container[trans]["equip_forge_root"].transform;
            SetEquipForgeRoot(equip_forge_root, scroll_brief.m_ge.m_is_meeted, m_require_display_dic[scroll_brief.m_sb.m_id]);

            Transform equip_require_root = m_ui_container[trans]["equip_require_root"].transform;
            if (m_require_display_dic[scroll_brief.m_sb.m_id]) {
                SetNormalRequireRoot(equip_require_root, scroll_brief.m_ge.m_require_list, scroll_brief.m_mat_list);
            }
            else {
                m_ui_container[equip_require_root].active = false;
            }

            Transform equip_require_status_root = m_ui_container[trans]["equip_require_status_root"].transform;
            SetEquipRequireStatusRoot(equip_require_status_root, scroll_brief);

            UiUtil.SetWidgetUpDown(equip_base_root, equip_quality_root, 20, true);
            UiUtil.SetWidgetUpDown(equip_quality_root, equip_require_status_root, 7, true);
            UiUtil.SetWidgetUpDown(equip_require_status_root, equip_buff_root, 20, true);
            // The background is shrunk to height 10 before measuring, so it does not inflate the
            // bounds, and is then set to the row height plus 15 at a fixed width of 722; a
            // 300-high row gets 315.
            m_ui_container[trans]["item_bg"].tex_size = new Vector2(722, 10);
            Bounds trans_bound = NGUIMath.CalculateRelativeWidgetBounds(trans);
            m_ui_container[trans]["item_bg"].tex_size = new Vector2(722, trans_bound.size.y + 15);
        }
    }

    /// <summary>
    /// Picks one status tab by precedence: unmet dragon level first, then missing materials, then
    /// the can-forge state. The can-forge state joins the chance at m_max_chance_index and that
    /// index's quality name with '&amp;' for label 49357. If every check passes but m_is_meeted is
    /// false, no tab is set and an error is logged.
    /// </summary>
    private void SetEquipRequireStatusRoot(Transform require_status_root, ScrollsEquipBrief scroll_brief) {
        TabGroupGameobject equip_require_status_root_tab_group = require_status_root.GetComponent<TabGroupGameobject>();
        if (!scroll_brief.m_ge.m_is_dragon_lv_meeted) {
            equip_require_status_root_tab_group.SetTab("dragon_lv_not_meet_status");
            m_ui_container[require_status_root]["dragon_lv_not_meet_status"].text = DocmData.GetEscLabel(49360, scroll_brief.m_ge.m_forge_level.ToString());
        }
        else if (!scroll_brief.m_ge.m_is_mat_meeted) {
            equip_require_status_root_tab_group.SetTab("lack_material_status");
        }
        else if (scroll_brief.m_ge.m_is_meeted) {
            equip_require_status_root_tab_group.SetTab("can_forge_status");
            int max_quality_index = scroll_brief.m_max_chance_index;
            string forge_chance = scroll_brief.m_forge_chance_list[scroll_brief.m_max_chance_index].ToString();
            m_ui_container[require_status_root]["max_quality_lb"].text = DocmData.GetEscLabel(49357, forge_chance + "&" + EquipmentModel.GetEquipmentQualityName(max_quality_index));
        }
        else {
            Debug.LogError("Unkown Require not Meet for Equipment");
        }
    }

    /// <summary>
    /// Fills icon, name, comma-formatted owned count and forge level; a position id with no parts
    /// entry shows a text naming that id instead of a part name.
    /// </summary>
    private void SetEquipBaseRoot(Transform equip_base_root, ScrollsBrief sb, GameEquipment ge) {
        m_ui_container[equip_base_root]["equip_icon"].icon = sb.m_icon_name;
        m_ui_container[equip_base_root]["name_desc"].text = sb.m_name;
        m_ui_container[equip_base_root]["own_num_desc"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(sb.m_own_num));
        DocmBaseData.EquipmentParts equipment_parts = new DocmBaseData.EquipmentParts();
        if (DocmData.TryEquipmentPartsById(ge.m_pos, ref equipment_parts)) {
            m_ui_container[equip_base_root]["pos_desc"].text = equipment_parts.name;
        }
        else {
            m_ui_container[equip_base_root]["pos_desc"].text = "parts name : " + ge.m_pos + " not exist";
        }
        m_ui_container[equip_base_root]["forge_lv_desc"].text = DocmData.GetEscLabel(49356, ge.m_forge_level.ToString());
    }

    /// <summary>
    /// Only hides the forge section of the row.
    /// </summary>
    private void SetEquipForgeRoot(Transform equip_forge_root, bool can_forge, bool show_display) {
        m_ui_container[equip_forge_root].active = false;
    }

    /// <summary>
    /// Only hides the quality section of the row.
    /// </summary>
    private void SetEquipQualityRoot(Transform quality_root, int select_quality_index, List<float> forge_chance_list, bool set_size = true) {
        m_ui_container[quality_root].active = false;
    }

    /// <summary>
    /// The title defaults to label 49354 and is replaced by the quality name when max_quality_idx
    /// is below 6. The method instantiates one row per buff under buff_item_list_root and
    /// alternates backgrounds by position counted from 1: i = 0 gets odd_bg, i = 1 gets even_bg.
    /// Finally it fits the big background to the list with a margin of 10 and places the item root
    /// under the title.
    /// </summary>
    private void SetEquipBuffRoot(Transform buff_root, List<EquipBuffBrief> equip_buff_list, int max_quality_idx) {
        Transform buff_title_item = m_ui_container[buff_root]["buff_title_item"].transform;
        m_ui_container[buff_title_item]["num_lb"].text = DocmData.GetLabel(49354);
        if (max_quality_idx < 6) {
            m_ui_container[buff_title_item]["num_lb"].text = EquipmentModel.GetEquipmentQualityName(max_quality_idx);
        }

        // 属性列表
        ObjInstantian buff_item_obj_inst = new ObjInstantian();
        buff_item_obj_inst.Init(m_ui_container[buff_root]["buff_item_list_root"].transform);

        List<Transform> buff_item_transform_list = new List<Transform>();
        buff_item_obj_inst.Instantiate(equip_buff_list.Count, ref buff_item_transform_list);
        for (int i = 0; i < equip_buff_list.Count; ++i) {
            Transform trans = buff_item_transform_list[i];
            EquipBuffBrief buff_brief = equip_buff_list[i];
            m_ui_container[trans]["name_desc"].text = buff_brief.m_name;
            m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(buff_brief.m_id, buff_brief.m_type, buff_brief.m_min_num);

            bool even_bg = (i + 1) % 2 == 0;
            m_ui_container[trans]["even_bg"].active = even_bg;
            m_ui_container[trans]["odd_bg"].active = !even_bg;
        }
        UiUtil.SetBackgroundHeight(m_ui_container[buff_root]["buff_item_list_root"].transform, m_ui_container[buff_root]["bg_big"].transform, 10);
        UiUtil.SetWidgetUpDown(m_ui_container[buff_root]["buff_title_item"].transform, m_ui_container[buff_root]["buff_item_root"].transform, 0);
    }

    /// <summary>
    /// Only hides the requirement section of the row.
    /// </summary>
    private void SetNormalRequireRoot(Transform require_root, List<Requirement> require_list, List<Matter> mat_list) {
        m_ui_container[require_root].active = false;
    }

    /// <summary>
    /// Replaces the whole quality dictionary, then redraws only the buff and quality sections of
    /// the row passed as "trans". The vertical stacking and background sizing from
    /// SetScrollsEquipItem are not redone here.
    /// </summary>
    public void view__d_equip_item_quality_btn(Hashtable hash_param) {
        m_select_quality_dic = (Dictionary<int, int>)hash_param["select_quality_dic"];
        ScrollsEquipBrief scrolls_equip_brief = (ScrollsEquipBrief)hash_param["scrolls_equip_brief"];
        Transform trans = (Transform)hash_param["trans"];
        List<EquipBuffBrief> equip_buff_list = scrolls_equip_brief.m_ge.m_buff_list[m_select_quality_dic[scrolls_equip_brief.m_sb.m_id] - 1];
        Transform equip_buff_root = m_ui_container[trans]["equip_buff_root"].transform;
        SetEquipBuffRoot(equip_buff_root, equip_buff_list, scrolls_equip_brief.m_max_chance_index);
        Transform equip_quality_root = m_ui_container[trans]["equip_quality_root"].transform;
        SetEquipQualityRoot(equip_quality_root, m_select_quality_dic[scrolls_equip_brief.m_sb.m_id], scrolls_equip_brief.m_forge_chance_list, false);
    }

    /// <summary>
    /// Replaces the display dictionary and refreshes the bag list with the unchanged name list.
    /// Unlike SetScrollsDesignTab, this requires re_pos to be present.
    /// </summary>
    public void view_display_btn(Hashtable hash_param) {
        m_require_display_dic = (Dictionary<int, bool>)hash_param["require_display_dic"];
        bool re_pos = (bool)hash_param["re_pos"];
        m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx(m_tran_name_list, re_pos);
    }

    // Select Theme Page
    public void view_select_theme_page(Hashtable hash_param) {
        SetSelectThemePage(hash_param);
    }

    /// <summary>
    /// Requires re_pos, series_brief and subseries_list in the parameters. It stores the sub-series
    /// before binding SetThemeListItem, then starts UpdateSelectThemePage once per second after a
    /// one-second delay. The CancelInvoke at the start stops repeated opens from stacking several
    /// loops.
    /// </summary>
    private void SetSelectThemePage(Hashtable hash_param) {
        CancelInvoke("UpdateSelectThemePage");
        bool re_pos = (bool)hash_param["re_pos"];
        m_forge_scrolls_store_window_tab_group.SetTab("select_theme_page");
        SeriesBrief series_brief = (SeriesBrief)hash_param["series_brief"];
        m_ui_container["select_theme_page"]["window_top_root"]["title"].text = series_brief.m_name;
        m_subseries_list = (List<SubSeriesBrief>)hash_param["subseries_list"];
        m_theme_dyn_list_panel_inst.SetDynamic(SetThemeListItem);
        m_theme_dyn_list_panel_inst.SetLayerMaxIdx(m_subseries_list.Count, re_pos);
        if (m_subseries_list.Count > 0) {
            m_ui_container["select_theme_page"]["non_theme_list_status"].active = false;
        }
        InvokeRepeating("UpdateSelectThemePage", 1f, 1f);
    }

    #region Update Select Theme Page
    /// <summary>
    /// Ends its repeating call as soon as the theme page is no longer active.
    /// </summary>
    private void UpdateSelectThemePage() {
        if (!m_ui_container["select_theme_page"].active) {
            CancelInvoke("UpdateSelectThemePage");
            return;
        }
    }
    #endregion

    public void view_theme_page_back_btn(Hashtable hash_param) {

    }

    #region Theme List Store
    /// <summary>
    /// Renames the row to the sub-series id passed through Util.AddParam followed by
    /// "theme_list_item", then fills icon, name and description; index must lie within
    /// m_subseries_list.
    /// </summary>
    private void SetThemeListItem(Transform trans, int index) {
        SubSeriesBrief subseries_brief = m_subseries_list[index];
        m_ui_container[trans].transform.name = Util.AddParam(subseries_brief.m_id) + "theme_list_item";
        m_ui_container[trans]["icon"].icon = subseries_brief.m_icon_name;
        m_ui_container[trans]["name_desc"].text = subseries_brief.m_name;
        m_ui_container[trans]["info_desc"].text = subseries_brief.m_desc;
    }
    #endregion
    #endregion
}
