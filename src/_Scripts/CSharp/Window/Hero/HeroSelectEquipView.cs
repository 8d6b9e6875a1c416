/*
 * Runs the hero equipment picker for one equipment slot. It lists the player's items in a
 * four-column grid, marks each one as selected, worn here, worn elsewhere or unworn, and shows a
 * buff comparison list and an action panel for the selected item. view_init builds the tab groups
 * and the two scroll lists once. view_hero_select_equip_page and view__d_equip_item store the
 * slot, list, selection and comparison data in fields that the list callbacks SetEquipItem and
 * SetEquipBuffItem read whenever rows are drawn. A one-second timer closes the window while the
 * dragon is marching.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroSelectEquipView : WindowBaseView
{
    /// <summary>
    /// Set up in view_init with the window root as its target, then played forward in view_open and
    /// backward in view_close.
    /// </summary>
    private UIPlayTween m_play_tween;
    private TabGroup m_hero_select_equip_tab_group = new TabGroup();
    private TabGroup m_select_equip_tab_group = new TabGroup();
    /// <summary>
    /// Holds the six action panels under hero_select_equip_page: put off, can wear, not wear, not
    /// select, can replace and not replace.
    /// </summary>
    private TabGroup m_select_equip_status_root = new TabGroup();
    /// <summary>
    /// Grid of equipment items drawn through SetEquipItem. Its slot count comes from SetListItem
    /// and can exceed the item count, which leaves padded empty slots.
    /// </summary>
    private InstantianObjList m_equip_list_panel_inst = new InstantianObjList();
    private DynamicScrollObjList m_equip_buff_dyn_list = new DynamicScrollObjList();

    /// <summary>
    /// Equipment part id of the slot being edited. It is used for the title lookup and compared
    /// with each item's m_pos to tell whether the item is worn here.
    /// </summary>
    private int m_equip_pos;
    /// <summary>
    /// Whether something is already worn in this slot. It switches the action panel between the
    /// wear and replace variants.
    /// </summary>
    private bool m_has_dressed;
    private List<SvrEquipment> m_svr_equip_list = new List<SvrEquipment>();
    /// <summary>
    /// Currently selected item. An m_svr_equip_id equal to Define.INVALID_ID means nothing is
    /// selected.
    /// </summary>
    private SvrEquipment m_cur_select_equip = new SvrEquipment();
    /// <summary>
    /// Buff comparison entries keyed by display order. SetEquipBuffListScrollView flattens and
    /// re-sorts them, so the keys' enumeration order does not decide what is shown.
    /// </summary>
    private Dictionary<int, List<EquipBuffBrief>> m_equip_compare_dic = new Dictionary<int, List<EquipBuffBrief>>();
    /// <summary>
    /// After SetEquipBuffListScrollView runs, this holds one entry per buff list row, title rows
    /// included, so a row index from the list callback indexes it directly.
    /// </summary>
    private List<EquipBuffBrief> m_buff_cmp_brief_list = new List<EquipBuffBrief>();

	private static string[] needAddWidgetObj = { 
			"hero_select_equip_page",
			"select_equip_tab_group", 
			"have_equip_tab_status",
			"no_equip_tab_status",
			"lock_item_bg",
			"filter_root",
			"footer_bg",			
    	};

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
		
		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		// Points the tween at this window's own object, so Play(true) and Play(false) animate the
		// window itself.
		m_play_tween.tweenTarget = m_trans.gameObject;
		
        m_hero_select_equip_tab_group.AddTab(m_ui_container["hero_select_equip_page"].transform);

        // Two alternative layouts: the equipment grid and the empty state. SetHeroSelectEquipPage
        // picks one based on whether the item list has entries.
        m_select_equip_tab_group.AddTab(m_ui_container["select_equip_tab_group"]["have_equip_tab_status"].transform);
        m_select_equip_tab_group.AddTab(m_ui_container["select_equip_tab_group"]["no_equip_tab_status"].transform);

        // The 240, 184 and 4 arguments set the grid layout, and the 4 matches the rounding to
        // multiples of four in SetListItem. Cells are drawn through the SetEquipItem callback
        // registered next.
        m_equip_list_panel_inst.Init(m_ui_container["equip_list_panel"].transform,
                                     m_ui_container["equip_list_root"].transform,
                                     null,
                                     240f,
                                     184f,
                                     4,
                                     InstantianObjList.ScrollDirection.Vertical,
                                     false);
        m_equip_list_panel_inst.SetDynamic(SetEquipItem);

        // Registration order does not affect selection, because every SetTab call on this group
        // passes a transform rather than an index.
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_put_off_tab_status"].transform);
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_can_wear_tab_status"].transform);
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_not_wear_tab_status"].transform);
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_not_select_tab_status"].transform);
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_can_replace_tab_status"].transform);
        m_select_equip_status_root.AddTab(m_ui_container["hero_select_equip_page"]["equip_not_replace_tab_status"].transform);

        // Buff rows are drawn by SetEquipBuffItem, which picks the row layout from the row's
        // transform name.
        m_equip_buff_dyn_list.Init(m_ui_container["buff_list_panel"].transform,
                                   m_ui_container["buff_list_root"].transform,
                                   SetEquipBuffItem,
                                   DynamicScrollObjList.ScrollDirection.Vertical);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // Turns clicks back on, which view_close turns off for the window.
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;

        switch (page_state)
        {
            case 0:
                // page_state is 0, so this is the only case taken, and the opening parameters are
                // forwarded unchanged with the page action.
                MsgManager.Broadcast(MsgHelper.Action("HeroSelectEquip", "action_hero_select_equip_page"), hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Turns off clicking for the closing window. The collider returned by SetClickable is then
        // switched back on when there is one.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);

        if (max_box_collider != null)
            max_box_collider.enabled = true;

        // With a tween only the reverse animation is played. Without one the root is hidden at
        // once.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    #region HeroSelectEquipPage

    public void view_hero_select_equip_page(Hashtable hash_param)
    {
        SetHeroSelectEquipPage(hash_param);
    }

    private void SetHeroSelectEquipPage(Hashtable hash_param)
    {
        // Stops any repeater left by an earlier call, so re-entering the page does not stack a
        // second one-second timer.
        CancelInvoke("UpdateHeroSelectEquipPage");

        IconCtrl.LoadIcon(m_ui_container["footer_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 65), false);
        IconCtrl.LoadIcon(m_ui_container["filter_root"]["filter_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 20), false);
        m_hero_select_equip_tab_group.SetTab("hero_select_equip_page");

        // equip_pos and has_dressed are unboxed, so both keys must be present with int and bool
        // values or the casts throw. The other three are reference casts, but a null equipment
        // list fails at the Count check below.
        m_equip_pos = (int)hash_param["equip_pos"];
        m_has_dressed = (bool)hash_param["has_dressed"];

        m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
        m_cur_select_equip = (SvrEquipment)hash_param["cur_select_equip"];
        m_equip_compare_dic = (Dictionary<int, List<EquipBuffBrief>>)hash_param["compare_dic"];

        // An unknown part id does not stop the page. The title falls back to a text that shows the
        // raw id.
        DocmBaseData.EquipmentParts equipment_parts = new DocmBaseData.EquipmentParts();
        if (DocmData.TryEquipmentPartsById(m_equip_pos, ref equipment_parts))
        {
            m_ui_container["window_top_root"]["title_desc"].text = equipment_parts.name;
        }
        else
        {
            m_ui_container["window_top_root"]["title_desc"].text = "parts name : " + m_equip_pos + " not exist";
        }

        // An empty list takes the no-equipment layout, which hides the selection info and shows
        // the not-selected panel.
        if (m_svr_equip_list.Count > 0)
        {
            SetHaveEquipTabStatus(hash_param);
        }
        else
        {
            SetNoEquipTabStatus(hash_param);
        }

        // Starts polling after one second and then runs every second. UpdateHeroSelectEquipPage
        // stops it once the page is hidden.
        InvokeRepeating("UpdateHeroSelectEquipPage", 1.0f, 1.0f);
    }

    private void UpdateHeroSelectEquipPage()
    {
        // Cancels itself when the page is inactive, so the timer does not outlive the page.
        if (!m_ui_container["hero_select_equip_page"].active)
        {
            CancelInvoke("UpdateHeroSelectEquipPage");
            return;
        }

        int dragon_status = DragonModel.GetSelfDragonStatus();

        // Any of the four march states closes the window. The close broadcast repeats every second
        // for as long as the page stays active and the dragon keeps marching.
        if ((dragon_status == Define.ECITY_STATE.MARCH_SENT) ||
            (dragon_status == Define.ECITY_STATE.MARCH_RETREAT) ||
            (dragon_status == Define.ECITY_STATE.MARCH_BACK) ||
            (dragon_status == Define.ECITY_STATE.MARCH_ARRIVED))
        {
            MsgManager.Broadcast(MsgHelper.Action("HeroSelectEquip", "action_close"), null);
        }
    }

    public void view_hero_select_equip_back_btn(Hashtable hash_param)
    {
    }

    #endregion //HeroSelectEquipPage

    #region HaveEquipTabStatus

    /// <summary>
    /// Fills the grid with re_pos true. It then shows either the selected item's info and action
    /// panel, or, when m_svr_equip_id is Define.INVALID_ID, hides the info and shows the
    /// not-selected panel.
    /// </summary>
    private void SetHaveEquipTabStatus(Hashtable hash_param)
    {
        m_select_equip_tab_group.SetTab("have_equip_tab_status");
        SetListItem(m_equip_list_panel_inst, m_svr_equip_list.Count, true, true);

        if (m_cur_select_equip.m_svr_equip_id != Define.INVALID_ID)
        {
            SetSelectEquipInfoRoot(hash_param);
            SetSelectEquipStatusRoot();
        }
        else
        {
            m_ui_container["select_equip_info_root"].active = false;
            m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_not_select_tab_status"].transform);
        }
    }

    /// <summary>
    /// Draws the selected item's name and required level, colored by whether the dragon level meets
    /// it, then picks one of five action panels. For example, with dragon level 10, requirement 12,
    /// the item not in use and m_has_dressed true, the result is equip_not_replace_tab_status; with
    /// m_has_dressed false it is equip_not_wear_tab_status.
    /// </summary>
    private void SetSelectEquipStatusRoot()
    {
        int dragon_level = DragonModel.GetSelfDragonLevel();

        m_ui_container["select_equip_info_root"]["equip_name_desc"].text = m_cur_select_equip.m_baisc.m_name;
        m_ui_container["select_equip_info_root"]["equip_lv_desc"].text = DocmData.GetEscLabel(eSYS_DIC_ID.EQUIP_REQUIRE_LEVEL, m_cur_select_equip.m_ge.m_require_level.ToString());
        // Uses >=, so a dragon exactly at the required level counts as meeting it.
        if (dragon_level >= m_cur_select_equip.m_ge.m_require_level)
        {
            m_ui_container["select_equip_info_root"]["equip_lv_desc"].color = UiUtil.IntToColor("#005A05");
        }
        else
        {
            m_ui_container["select_equip_info_root"]["equip_lv_desc"].color = UiUtil.IntToColor("#8A0808");
        }
        UiUtil.MergeTwoLabels(m_ui_container["select_equip_info_root"]["equip_name_desc"].transform, m_ui_container["select_equip_info_root"]["equip_lv_desc"].transform);

        // For items in use the dragon level is not checked, and only m_has_dressed decides the
        // panel.
        if (m_cur_select_equip.m_status == Define.EItemStatus.USING)
        {
            // self using equip
            if (m_has_dressed)
            {
                m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_put_off_tab_status"].transform);
            }
            // other using equip
            else
            {
                m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_not_wear_tab_status"].transform);
            }
        }
        else
        {
            if (dragon_level >= m_cur_select_equip.m_ge.m_require_level)
            {
                if (m_has_dressed)
                {
                    m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_can_replace_tab_status"].transform);
                }
                else
                {
                    m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_can_wear_tab_status"].transform);
                }
            }
            else
            {
                if (m_has_dressed)
                {
                    m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_not_replace_tab_status"].transform);
                }
                else
                {
                    m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_not_wear_tab_status"].transform);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the selection and comparison data from the message and rebuilds the buff list,
    /// which reads m_equip_compare_dic, so it must run after that field is replaced. It then
    /// redraws the grid with re_pos false, where the first fill passes true, so the selected
    /// highlight moves, and finally updates the action panel. SetSelectEquipInfoRoot also re-shows
    /// the info block in case it was hidden while nothing was selected.
    /// </summary>
    public void view__d_equip_item(Hashtable hash_param)
    {
        m_cur_select_equip = (SvrEquipment)hash_param["cur_select_equip"];
        m_equip_compare_dic = (Dictionary<int, List<EquipBuffBrief>>)hash_param["compare_dic"];

        SetSelectEquipInfoRoot(hash_param);
        SetListItem(m_equip_list_panel_inst, m_svr_equip_list.Count, false, true);
        SetSelectEquipStatusRoot();
    }

    /// <summary>
    /// Callback for each grid slot. Indexes at or past m_svr_equip_list.Count are padding slots
    /// from SetListItem and get the empty layout.
    /// </summary>
    private void SetEquipItem(Transform trans, int index)
    {
        if (index < m_svr_equip_list.Count)
        {
            m_ui_container[trans]["mat_root"].SetTab();

            SvrEquipment svr_equip = m_svr_equip_list[index];

            trans.name = Util.AddParam(svr_equip.m_svr_equip_id) + "equip_item";

            m_ui_container[trans]["icon"].icon = svr_equip.m_baisc.m_icon_name;
            m_ui_container[trans]["quality_icon"].icon = svr_equip.m_baisc.m_quality_icon;

            // Draws at most three crystal slots. A crystal whose m_id is Define.INVALID_ID hides
            // its slot instead of showing an icon.
            for (int cyrstal_index = 0; cyrstal_index < svr_equip.m_crystal_list.Count && cyrstal_index < 3; cyrstal_index++)
            {
                Matter matter = svr_equip.m_crystal_list[cyrstal_index];
                if (matter.m_id == Define.INVALID_ID)
                {
                    m_ui_container[trans][Util.AddParam(cyrstal_index) + "slot_crystal_info"].active = false;
                    continue;
                }

                m_ui_container[trans][Util.AddParam(cyrstal_index) + "slot_crystal_info"].active = true;
                m_ui_container[trans][Util.AddParam(cyrstal_index) + "slot_crystal_info"]["icon"].icon = matter.m_icon_name;
            }

            // Compares by id, so the highlight follows the selected item even when
            // m_cur_select_equip is a different object.
            bool is_cur_select_equip = svr_equip.m_svr_equip_id == m_cur_select_equip.m_svr_equip_id;
            m_ui_container[trans]["tab_selected_status"].active = is_cur_select_equip;
            m_ui_container[trans]["tab_unselect_status"].active = !is_cur_select_equip;

            bool equip_status_is_using = svr_equip.m_status == Define.EItemStatus.USING;
            // pos equal use
            bool is_use_on_this_hero = svr_equip.m_pos == m_equip_pos;

            m_ui_container[trans]["normal_status"].active = true;
            // Exactly one of wear, other-wear and unwear is shown: in use at this m_pos, in use at
            // a different m_pos, or not in use.
            m_ui_container[trans]["wear_status"].active = equip_status_is_using ? is_use_on_this_hero : false;
            m_ui_container[trans]["other_wear_status"].active = equip_status_is_using ? !is_use_on_this_hero : false;
            m_ui_container[trans]["unwear_status"].active = !equip_status_is_using;
            m_ui_container[trans]["equip_name_desc"].text = svr_equip.m_baisc.m_name;

            // Items in use at a different position cannot be clicked. Items in use here and unused
            // items can.
            m_ui_container[trans].clickable = equip_status_is_using ? is_use_on_this_hero : true;

            int dragon_level = DragonModel.GetSelfDragonLevel();

            m_ui_container[trans]["require_level_desc"].text = DocmData.GetEscLabel(eSYS_DIC_ID.REQUIRE_LEVEL, svr_equip.m_ge.m_require_level.ToString());
			// Unmet requirements get the red style, followed by an explicit color applied on top
			// of it.
			if (dragon_level >= svr_equip.m_ge.m_require_level)
            {
                m_ui_container[trans]["require_level_desc"].labelStyle = LabelStyle.Green20N;
            }
            else
            {
                m_ui_container[trans]["require_level_desc"].labelStyle = LabelStyle.Red20N;
                m_ui_container[trans]["require_level_desc"].color = UiUtil.IntToColor("#FF2A00");
            }
        }
        else
        {
            m_ui_container[trans]["empty_mat_root"].SetTab();
        }
    }

    /// <summary>
    /// Sets the grid's slot count: zero for an empty list, otherwise at least 28 and rounded up to
    /// a multiple of four. For example, 10 items give 28 slots, 28 give 28, 30 give (33 / 4) * 4 =
    /// 32, and 32 give 32.
    /// </summary>
    private void SetListItem(InstantianObjList instan, int count, bool re_pos = true, bool is_muti_camera = false)
    {
        int max_idx = 0;
        if (count > 0)
            max_idx = count <= 28 ? 28 : (count + 3) / 4 * 4;
        instan.SetLayerMaxIdx(max_idx, re_pos, is_muti_camera);
    }

    #endregion //HaveEquipTabStatus

    #region NoEquipTabStatus

    /// <summary>
    /// Hides the info block and shows the not-selected panel, so no action panel is offered when
    /// there is nothing to pick.
    /// </summary>
    private void SetNoEquipTabStatus(Hashtable hash_param)
    {
        m_select_equip_tab_group.SetTab("no_equip_tab_status");

        m_ui_container["select_equip_info_root"].active = false;
        m_select_equip_status_root.SetTab(m_ui_container["hero_select_equip_page"]["equip_not_select_tab_status"].transform);
    }

    #endregion //NoEquipTabStatus

    #region SelectEquipInfoRoot

    /// <summary>
    /// Shows the info block and rebuilds its buff list. Both callers run it only when a selection
    /// exists.
    /// </summary>
    private void SetSelectEquipInfoRoot(Hashtable hash_param)
    {
        m_ui_container["select_equip_info_root"].active = true;
        SetEquipBuffListScrollView(hash_param);
    }

    /// <summary>
    /// Flattens every comparison list, sorts by m_display_category and then by
    /// m_buff_equip_attr_order, and inserts a title entry before each new category. For example,
    /// categories 2, 1, 1 sort to 1, 1, 2 and become title 1, buff, buff, title 2, buff. The names
    /// list is built in step, so both lists share indexes.
    /// </summary>
    private void SetEquipBuffListScrollView(Hashtable hash_param)
    {
        m_buff_cmp_brief_list.Clear();
        List<Transform> equip_buff_list = new List<Transform>();

        int equip_buff_cmp_status = 0;

        // Dictionary enumeration order is not relied on, because the sort below fixes the final
        // order.
        foreach (int display_order in m_equip_compare_dic.Keys)
        {
            m_buff_cmp_brief_list.AddRange(m_equip_compare_dic[display_order]);
        }

        m_buff_cmp_brief_list.Sort((x, y) => 
        {
            return  x.m_display_category == y.m_display_category ? x.m_buff_equip_attr_order.CompareTo(y.m_buff_equip_attr_order) : x.m_display_category.CompareTo(y.m_display_category);
        });

        List<EquipBuffBrief> live_buff_brief_list = new List<EquipBuffBrief>();
        List<string> live_buff_name_list = new List<string>();
        // Starts at -1 so that the first entry opens a title row, provided no real category equals
        // -1.
        int display_category = -1;
        for (int idx = 0; idx < m_buff_cmp_brief_list.Count; idx++)
        {
            if (display_category != m_buff_cmp_brief_list[idx].m_display_category)
            {
                live_buff_name_list.Add("buff_title_item");
                // Title rows are placeholder briefs that carry only the category, which is all
                // SetEquipBuffItem reads for them.
                EquipBuffBrief buff_title_brief = new EquipBuffBrief();
                buff_title_brief.m_display_category = m_buff_cmp_brief_list[idx].m_display_category;
                live_buff_brief_list.Add(buff_title_brief);

                display_category = m_buff_cmp_brief_list[idx].m_display_category;
            }

            live_buff_name_list.Add("buff_item");
            live_buff_brief_list.Add(m_buff_cmp_brief_list[idx]);
        }

        // Replaces the flat list with the titled one, so item_idx in SetEquipBuffItem lines up
        // with the row names given to the scroll list.
        m_buff_cmp_brief_list = live_buff_brief_list;

        m_equip_buff_dyn_list.SetItemListByMaxIdx(live_buff_name_list);
    }

    /// <summary>
    /// Row callback for the buff list. Rows whose transform name is neither string are left
    /// untouched. Buff rows get one color for EQUAL, one for UP and one for DOWN, and any other
    /// m_cmp_status keeps the row's current color.
    /// </summary>
    private void SetEquipBuffItem(Transform trans, int item_idx)
    {
        if (trans.name == "buff_title_item")
        {
            EquipBuffBrief buff_brief = m_buff_cmp_brief_list[item_idx];

            m_ui_container[trans]["boost_type_name"].text = BuffInfoModel.GetBuffTitleNameByDisplayCategory(buff_brief.m_display_category);
        }
        else if (trans.name == "buff_item")
        {
            EquipBuffBrief buff_brief = m_buff_cmp_brief_list[item_idx];

            m_ui_container[trans]["name_desc"].text = buff_brief.m_name;
            m_ui_container[trans]["sel_desc"].text = DataUtil.GetBuffNumDesc(buff_brief.m_id, buff_brief.m_type, buff_brief.m_max_num);

            if (buff_brief.m_cmp_status == Define.EUp_Down.EQUAL)
            {
                m_ui_container[trans]["name_desc"].color = UiUtil.IntToColor("#4B340EFF");
                m_ui_container[trans]["sel_desc"].color = UiUtil.IntToColor("#4B340EFF");
            }
            else if (buff_brief.m_cmp_status == Define.EUp_Down.UP)
            {
                m_ui_container[trans]["name_desc"].color = UiUtil.IntToColor("#127807");
                m_ui_container[trans]["sel_desc"].color = UiUtil.IntToColor("#127807");
            }
            else if (buff_brief.m_cmp_status == Define.EUp_Down.DOWN)
            {
                m_ui_container[trans]["name_desc"].color = UiUtil.IntToColor("#B50D00");
                m_ui_container[trans]["sel_desc"].color = UiUtil.IntToColor("#B50D00");
            }
        }
    }

    private void SetBuffItem(Transform trans, int idx, int buff_compare_status, EquipBuffBrief buff)
    {
        m_ui_container[trans]["name_desc"].text = buff.m_name;
        m_ui_container[trans]["sel_desc"].text = DataUtil.GetBuffNumDesc(buff.m_id, buff.m_type, buff.m_max_num);

        if (buff_compare_status == Define.EUp_Down.EQUAL)
        {
            m_ui_container[trans]["name_desc"].labelStyle = LabelStyle.Brown24N;
            m_ui_container[trans]["sel_desc"].labelStyle = LabelStyle.Brown24N;
        }
        else if (buff_compare_status == Define.EUp_Down.UP)
        {
            m_ui_container[trans]["name_desc"].labelStyle = LabelStyle.Green24N;
            m_ui_container[trans]["sel_desc"].labelStyle = LabelStyle.Green24N;
        }
        else if (buff_compare_status == Define.EUp_Down.DOWN)
        {
            m_ui_container[trans]["name_desc"].labelStyle = LabelStyle.Red24N;
            m_ui_container[trans]["sel_desc"].labelStyle = LabelStyle.Red24N;
        }
    }

    #endregion //SelectEquipInfoRoot

    #region hero_select_equip_page_status

    public void view_check_detail_btn(Hashtable hash_param)
    {
    }

    public void view_unload_btn(Hashtable hash_param)
    {
        
    }

    public void view_wear_btn(Hashtable hash_param)
    {
        
    }

    #endregion //hero_select_equip_page_status
}
