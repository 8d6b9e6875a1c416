/*
 * Shows a vertical, recycled list of scroll entries for equipment, with each entry built from a
 * ScrollsEquipBrief. view_init prepares the widgets, the single tab and six position buttons.
 * view_open broadcasts the design-page action, and view_scrolls_design_page receives the page data
 * and fills the list. The list holds only template names; SetScrollsEquipItem is called back per
 * row and reads m_scrolls_equip_list, m_select_quality_dic and m_require_display_dic, so all three
 * must be in place before rows draw. Button actions replace those dictionaries and redraw one row
 * or the whole list, and the get-scrolls action greys the list and toggles a mask in two steps.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ForgeScrollsDesignView : WindowBaseView
{
	/// <summary>
	/// Persists across page setups: SetScrollsDesignPage only overwrites it when the parameters
	/// carry "is_filter", and it decides where the list's bottom edge sits.
	/// </summary>
	private bool m_is_filter = false;

	/// <summary>
	/// Captured once in view_open and written into the window title on every page setup.
	/// </summary>
	private string m_title_desc = string.Empty;

	#region widget

	private TabGroup m_forge_scrolls_design_window_tab_group = new TabGroup();

	/// <summary>
	/// Handed to m_ui_container.Prepare in view_init, which runs before any of these names are
	/// looked up.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]
	{
		"scrolls_design_page",
		"scrolls_equip_list_panel",
		"scrolls_equip_list_root",
		"set_filter_root",
		"pos_sentry_widget"
	};

	#endregion

	/// <summary>
	/// Drives the open and close animation; view_close falls back to deactivating the window when
	/// it is null.
	/// </summary>
	private UIPlayTween m_play_tween = null;

	//transform,item_index
	private DynamicScrollObjList m_scrolls_equip_list_panel_inst = new DynamicScrollObjList();

	/// <summary>
	/// Row index i from the recycled list reads entry i here, so it must stay the same length as
	/// m_tran_name_list.
	/// </summary>
	private List<ScrollsEquipBrief> m_scrolls_equip_list = null;

	private ButtonGroup m_equip_pos_btn_group = new ButtonGroup();

	#region T_NEW
	/// <summary>
	/// Keyed by scroll id (m_sb.m_id); the value is a 1-based quality index, so value 3 selects
	/// m_buff_list[2]. A scroll id missing here throws when its row is drawn.
	/// </summary>
	private Dictionary<int,int> m_select_quality_dic= new Dictionary<int, int>();

	/// <summary>
	/// Keyed by scroll id; true lets the requirement block branch run for that row.
	/// </summary>
	private Dictionary<int, bool> m_require_display_dic = new Dictionary<int, bool>();

	/// <summary>
	/// One template name per entry; the count of names is what sets how many rows the list shows.
	/// </summary>
	private List<string> m_tran_name_list = new List<string>();
	#endregion

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		// Must run before the container lookups below.
		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

		m_forge_scrolls_design_window_tab_group.AddTab(m_ui_container["scrolls_design_page"].transform);

		// SetScrollsEquipItem becomes the per-row callback that fills each recycled item.
		m_scrolls_equip_list_panel_inst.Init(m_ui_container["scrolls_equip_list_panel"].transform,
		                                     m_ui_container["scrolls_equip_list_root"].transform,
		                                     SetScrollsEquipItem,
		                                     DynamicScrollObjList.ScrollDirection.Vertical);

		m_equip_pos_btn_group.InitGroup();
		// Adds six buttons, 0 through 5, found by the prefixed name "pos_tab_btn"; the same naming
		// is used to click one by "cur_select_pos", so that value has to fall in 0..5.
		for (int i = 0; i <= 5; ++ i)
		{
			m_equip_pos_btn_group.AddButtonInGroup(m_ui_container["scrolls_design_page"][i.AddParam() + "pos_tab_btn"].transform);
		}
	}

	public override IEnumerator view_open( Hashtable hash_param )
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);

		// A missing key yields null, which leaves the title empty on the next page setup.
		m_title_desc = (string)hash_param[ "title_desc" ];
		
		// page_state is always 0, so opening always broadcasts the design-page action with the
		// caller's parameters.
		int page_state = 0;
		switch (page_state)
		{
		case 0:
			MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDesign", "action_scrolls_design_page"), hash_param);
			break;
		}

		yield break;
	}

	public override IEnumerator view_close( Hashtable hash_param )
	{
		var coll = UiUtil.SetClickable(transform, false);
		if( coll != null )
			coll.enabled = true;
		
		// Plays the tween in reverse when there is one; otherwise the window is hidden at once.
		if( m_play_tween != null )
			m_play_tween.Play( false );
		else
			m_ui_container[m_trans].active = false;
		
		// With no argument this stops every pending Invoke on this component, including
		// UpdateScrollsDesignPage.
		CancelInvoke();
		yield break;
	}

	#region ACTION view_scrolls_design_page:设计卷轴页面
	public void view_scrolls_design_page( Hashtable hash_param )
	{
		SetScrollsDesignPage(hash_param);
	}

	/// <summary>
	/// Expects "scrolls_equip_list", "select_quality_dic", "require_display_dic" and
	/// "cur_select_pos"; a missing list or position throws on its cast or use. "is_filter" and
	/// "re_pos" are optional.
	/// </summary>
	private void SetScrollsDesignPage(Hashtable hash_param)
	{
		// Stops any pending page update before the page is rebuilt.
		CancelInvoke("UpdateScrollsDesignPage");
		
		m_forge_scrolls_design_window_tab_group.SetTab("scrolls_design_page");

		if (hash_param.Contains("is_filter"))
			m_is_filter = (bool)hash_param["is_filter"];

		//pos_sentry_widget
		Vector3 pos_sentry_widget_pos = UiUtil.GetLocalPostionByCommonRoot(m_ui_container["pos_sentry_widget"].transform, m_ui_container["scrolls_equip_list_root"].transform, m_ui_container["scrolls_design_page"].transform);
		//bottom_right
		Vector3 item_bottom_right_pos = m_ui_container["scrolls_equip_list_panel"]["bottom_right"].transform.localPosition;
		
		// The bottom edge follows the sentry widget's y, measured in the page's space. Without the
		// filter, the filter root is hidden and the edge drops 115 more, so a sentry at y -300
		// gives -300 with the filter and -415 without.
		if (m_is_filter)
			item_bottom_right_pos = new Vector3(item_bottom_right_pos.x, pos_sentry_widget_pos.y, item_bottom_right_pos.z);
		else
		{
			m_ui_container["set_filter_root"].active = false;
			item_bottom_right_pos = new Vector3(item_bottom_right_pos.x, pos_sentry_widget_pos.y - 115f, item_bottom_right_pos.z);
		}
		
		m_ui_container["scrolls_equip_list_panel"]["bottom_right"].transform.localPosition = item_bottom_right_pos;
		
		
		m_ui_container["window_top_root"]["title"].text = m_title_desc;

		// Replaces the entries that rows index into; the dictionaries below must hold every scroll
		// id in this list.
		m_scrolls_equip_list = (List<ScrollsEquipBrief>)hash_param["scrolls_equip_list"];

		m_select_quality_dic = (Dictionary<int, int>)hash_param["select_quality_dic"];

		m_require_display_dic = (Dictionary<int, bool>)hash_param["require_display_dic"];

		// Rebuilt on each setup. For example, three briefs give three "scrolls_equip_item" names,
		// and so three rows.
		m_tran_name_list = new List<string>();
		for (int i = 0; i < m_scrolls_equip_list.Count; i++)
		{
			m_tran_name_list.Add("scrolls_equip_item");
		}

		// Defaults to true when the caller leaves out "re_pos".
		bool re_pos = hash_param.ContainsKey("re_pos") ? (bool)hash_param["re_pos"] : true;
		m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx(m_tran_name_list, re_pos);

		// The empty-state widget shows only when there are no entries.
		m_ui_container["non_scrolls_list_status"].active = (m_scrolls_equip_list.Count > 0) ? false : true;
		
		// Clicks the matching position button so the group shows it as selected.
		int eqiment_pos = (int)hash_param["cur_select_pos"];
		m_equip_pos_btn_group.ClickOnObject(m_ui_container["scrolls_design_page"][eqiment_pos.AddParam() + "pos_tab_btn"].transform);
	}

	/// <summary>
	/// Cancels its own pending invoke once the design page is inactive; while the page is active it
	/// does nothing further.
	/// </summary>
	private void UpdateScrollsDesignPage()
	{
		if (!m_ui_container["scrolls_design_page"].active)
		{
			CancelInvoke("UpdateScrollsDesignPage");
			return;
		}
	}
	#endregion 
	
	public void view_scrolls_design_page_back_btn(Hashtable hash_param)
	{
	}

	/// <summary>
	/// Shows the count only when it is above zero and the FORGE_SCROLL_NUM config flag is on. The
	/// background is first cut to width 15 so that the old width does not enlarge the measured
	/// bounds, and is then set to the label bounds plus 5: bounds 60 wide give a 65 by 34
	/// background.
	/// </summary>
	private void SetScrollNumInfo(Hashtable hash_param)
	{
		int scrolls_num = (int)hash_param["scrolls_num"];

		m_ui_container["footer"]["scroll_num_desc"].text = scrolls_num.ToString();
		m_ui_container["footer"]["scroll_num_desc"].active = (scrolls_num <= 0 || !ConfigUtil.GetBoolField(ConfigType.FORGE_SCROLL_NUM)) ? false : true;
		m_ui_container["footer"]["scroll_num_desc"]["bg"].tex_size = new Vector2(15f, 34f);
		Bounds bounds =  NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["footer"]["scroll_num_desc"].transform);
		m_ui_container["footer"]["scroll_num_desc"]["bg"].tex_size = new Vector2(bounds.size.x + 5f, 34f);
	}

	/// <summary>
	/// Skips any transform not named "scrolls_equip_item". Otherwise it fills the row for entry
	/// index, then stacks its sections and sizes its background.
	/// </summary>
	private void SetScrollsEquipItem(Transform trans,int index)
	{

		if (trans.name == "scrolls_equip_item")
		{
			ScrollsEquipBrief scrolls_equip_brief = m_scrolls_equip_list[index];
			m_ui_container[trans].transform.name = scrolls_equip_brief.m_sb.m_id.AddParam() + "scrolls_equip_item";
			
			Transform equip_base_root = m_ui_container[trans]["equip_base_root"].transform;
			SetEquipBaseRoot(equip_base_root, scrolls_equip_brief.m_sb, scrolls_equip_brief.m_ge);

			// The selected quality is 1-based: a value of 2 reads m_buff_list[1].
			List<EquipBuffBrief> select_buff_list = scrolls_equip_brief.m_ge.m_buff_list[m_select_quality_dic[scrolls_equip_brief.m_sb.m_id] - 1];
			Transform equip_buff_root = m_ui_container[trans]["equip_buff_root"].transform;
			// Passing 0 when requirements are unmet keeps the default buff title instead of a
			// quality name.
			int max_quality_index = scrolls_equip_brief.m_ge.m_is_meeted == false ? 0 : scrolls_equip_brief.m_max_chance_index;
			SetEquipBuffRoot(equip_buff_root, select_buff_list, max_quality_index);

			Transform equip_quality_root = m_ui_container[trans]["equip_quality_root"].transform;
			// Both this call and the forge-root call below hide their roots whatever arguments
			// they are given.
			SetEquipQualityRoot(equip_quality_root, m_select_quality_dic[scrolls_equip_brief.m_sb.m_id], scrolls_equip_brief.m_forge_chance_list);

			Transform equip_forge_root = m_ui_container[trans]["equip_forge_root"].transform;
			SetEquipForgeRoot(equip_forge_root, scrolls_equip_brief.m_ge.m_is_meeted, m_require_display_dic[scrolls_equip_brief.m_sb.m_id]);
			
			Transform require_status_root = m_ui_container[trans]["equip_require_status_root"].transform;
			SetEquipRequireStatusRoot(require_status_root, scrolls_equip_brief);

			Transform require_root = m_ui_container[trans]["equip_require_root"].transform;
			// When the flag is true the block goes through SetNormalRequireRoot, and when false it
			// is hidden here; in both cases the root ends up inactive.
			if (m_require_display_dic[scrolls_equip_brief.m_sb.m_id])
			{
				SetNormalRequireRoot(require_root, scrolls_equip_brief.m_ge.m_require_list, scrolls_equip_brief.m_mat_list);
			}
			else
			{
				m_ui_container[require_root].active = false;
			}

			// Stacks base, then status, then buff with 20-unit gaps; each placement depends on the
			// one above, so the order matters.
			UiUtil.SetWidgetUpDown(equip_base_root, require_status_root, 20f, true);
			UiUtil.SetWidgetUpDown(require_status_root, equip_buff_root, 20f, true);

			// Shrinks the background to height 10 before measuring so that its old height does not
			// inflate the bounds. Content 300 tall then yields a height of 315.
			m_ui_container[trans]["item_bg"].tex_size = new Vector2(722f, 10f);
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(trans);
			m_ui_container[trans]["item_bg"].tex_size = new Vector2(722f, bounds.size.y + 15f);
		}
	}

	/// <summary>
	/// Fills the icon, name, owned count and gem cost (both with thousands separators) and the
	/// forge level. An unknown part id shows fallback text with the raw id.
	/// </summary>
	private void SetEquipBaseRoot(Transform equip_base_root, ScrollsBrief sb, GameEquipment ge)
	{
		m_ui_container[equip_base_root]["equip_icon"].icon = sb.m_icon_name;

		m_ui_container[equip_base_root]["name_desc"].text = sb.m_name;

		m_ui_container[equip_base_root]["own_num_desc"].text = DocmData.GetEscLabel(38, sb.m_own_num.LongValueToCommaString());
		m_ui_container[equip_base_root]["lack_status"]["cannot_get_status"].active = false;

		m_ui_container[equip_base_root]["can_get_status"]["gem_num_desc"].text = sb.m_cost_gem.LongValueToCommaString();

		DocmBaseData.EquipmentParts epr = new DocmBaseData.EquipmentParts();
		if (DocmData.TryEquipmentPartsById(ge.m_pos, ref epr))
		{
			m_ui_container[equip_base_root]["pos_desc"].text = epr.name;
		}
		else
		{
			m_ui_container[equip_base_root]["pos_desc"].text = "parts name : " + ge.m_pos + " not exist";
		}
		
		m_ui_container[equip_base_root]["forge_lv_desc"].text = DocmData.GetEscLabel(49356,ge.m_forge_level.ToString());
	}
	
	private void SetEquipForgeRoot(Transform equip_forge_root, bool can_forge, bool show_display)
	{
		m_ui_container[equip_forge_root].active = false;
	}

	private void SetEquipQualityRoot(Transform quality_root,int select_quality_index, List<float> forge_chance_list, bool set_size = true)
	{
		m_ui_container[quality_root].active = false;
	}

	/// <summary>
	/// The title shows label 49354 unless max_quality_idx is above 0, in which case it shows that
	/// quality's name. Each call builds an instantiator over the buff list root and makes one item
	/// per buff.
	/// </summary>
	private void SetEquipBuffRoot(Transform buff_root, List< EquipBuffBrief> equip_buff_list, int max_quality_idx)
	{
		Transform buff_title_item = m_ui_container[buff_root]["buff_title_item"].transform;
		m_ui_container[buff_title_item]["num_lb"].text = DocmData.GetLabel(49354);
		if (max_quality_idx > 0)
		{
			m_ui_container[buff_title_item]["num_lb"].text = EquipmentModel.GetEquipmentQualityName(max_quality_idx);
		}

		ObjInstantian object_inst = new ObjInstantian();
		
		object_inst.Init(m_ui_container[buff_root]["buff_item_list_root"].transform, 0f, 0f, 1, false);
		
		List<Transform> buff_title_list = new List<Transform>();
		object_inst.Instantiate(equip_buff_list.Count, ref buff_title_list, true);
		
		for (int i = 0; i < equip_buff_list.Count; ++i)
		{
			Transform buff_item = buff_title_list[i];
			EquipBuffBrief buff_brief = equip_buff_list[i];
			
			m_ui_container[buff_item]["name_desc"].text = buff_brief.m_name;
			m_ui_container[buff_item]["num_desc"].text = DataUtil.GetBuffNumDesc(buff_brief.m_id, buff_brief.m_type, buff_brief.m_min_num);

			// Alternates backgrounds by 1-based position: i 0 uses odd_bg and i 1 uses even_bg.
			bool eveb_num = ((i + 1) % 2) == 0;
			m_ui_container[buff_item]["even_bg"].active = eveb_num;
			m_ui_container[buff_item]["odd_bg"].active = !eveb_num;
		}

		// Resizes bg_big to the laid-out rows with 10 padding before stacking the item root under
		// the title.
		UiUtil.SetBackgroundHeight(m_ui_container[buff_root]["buff_item_list_root"].transform, m_ui_container[buff_root]["bg_big"].transform, 10);

		UiUtil.SetWidgetUpDown(m_ui_container[buff_root]["buff_title_item"].transform, m_ui_container[buff_root]["buff_item_root"].transform, 0f, true);
	}

	/// <summary>
	/// Checks run in priority order: a dragon-level shortfall wins over missing material, which
	/// wins over the can-forge state. Any other combination only logs an error and leaves the tab
	/// as it was.
	/// </summary>
	private void SetEquipRequireStatusRoot(Transform require_status_root, ScrollsEquipBrief scroll_brief)
	{
		TabGroupGameobject tab_group_obj = require_status_root.GetComponent<TabGroupGameobject>();
		if (scroll_brief.m_ge.m_is_dragon_lv_meeted == false)
		{
			tab_group_obj.SetTab("dragon_lv_not_meet_status");
			m_ui_container[require_status_root]["dragon_lv_not_meet_status"].text = DocmData.GetEscLabel(49360,scroll_brief.m_ge.m_forge_level.ToString());
		}
		else if (scroll_brief.m_ge.m_is_mat_meeted == false)
		{
			tab_group_obj.SetTab("lack_material_status");
		}
		else if (scroll_brief.m_ge.m_is_meeted == true)
		{
			tab_group_obj.SetTab("can_forge_status");
			int max_idx = scroll_brief.m_max_chance_index;
			string value = scroll_brief.m_forge_chance_list[scroll_brief.m_max_chance_index].ToString();
			// Joins the chance and the quality name with '&' as one label argument; for example a
			// chance of 0.25 gives "0.25&" followed by the name.
			m_ui_container[require_status_root]["max_quality_lb"].text = DocmData.GetEscLabel(49357,value + '&' + EquipmentModel.GetEquipmentQualityName(max_idx));
		}
		else
		{
			Debug.LogError("Unkown Require not Meet for Equipment");
		}
	}

	private void SetNormalRequireRoot(Transform require_root , List< Requirement> require_list, List<Matter> mat_list)
	{
		m_ui_container[require_root].active = false;
	}

	#region ACTION view_scrolls_detail_btn:查看卷轴详情页面
	public void view_scrolls_detail_btn( Hashtable hash_param )
	{
	}

	#endregion

	#region ACTION view_get_scrolls_btn:获取卷轴的按钮
	/// <summary>
	/// Expects "request_step" and "button" in the parameters.
	/// </summary>
	private void view_get_scrolls_btn( Hashtable map )
	{
		SetBtnGrayRequest(map);
	}

	private void SetBtnGrayRequest(Hashtable map)
	{
		// Step 0 greys every RestoreGrayColor under the list, including inactive ones, hides the
		// button and opens the mask over it. Step 1 restores the colours, shows the button and
		// closes the mask. Any other step does nothing.
		int step = (int)map["request_step"];

		Transform btn = (Transform)map["button"];

		if (step == 0)
		{
			RestoreGrayColor[] gray_color = m_ui_container["scrolls_equip_list_root"].transform.GetComponentsInChildren<RestoreGrayColor>(true);

			int count = gray_color.Length;
			for(int i = 0 ; i < count ; ++i)
			{
				gray_color[i].SetGray();
			}

			Hashtable show_hash = new Hashtable();
			Camera list_camera = Util.FindListCamera(btn);
			// Uses the camera that renders the list, so the mask gets the button's actual screen
			// position.
			Vector3 screen_pos = list_camera.WorldToScreenPoint(btn.position);
			show_hash.Add("status", 2);
			show_hash.Add("button", btn);
			show_hash.Add("bounds", NGUIMath.CalculateRelativeWidgetBounds(btn));
			show_hash.Add("screen_pos", screen_pos);
			show_hash.Add("camera", list_camera);
			m_ui_container[btn].active = false;
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), show_hash);
		}
		else if (step == 1)
		{
			RestoreGrayColor[] gray_color = m_ui_container["scrolls_equip_list_root"].transform.GetComponentsInChildren<RestoreGrayColor>(true);

			int count = gray_color.Length;
			for(int i = 0 ; i < count ; ++i)
			{
				gray_color[i].Reset();
			}

			m_ui_container[btn].active = true;
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
		}
	}
	#endregion

	private void SetBuffItem(Transform trans,int index)
	{
		m_ui_container[trans]["name_desc"].text = "name_desc";
		m_ui_container[trans]["num_desc"].text = "num_desc";
	}

	#region ACTION view__d_equip_item_quality_btn:装备部件品质点击按钮
	/// <summary>
	/// Takes the whole new dictionary from the parameters and redraws only the clicked row's buff
	/// and quality sections. The selected quality doubles as the title index, so any value above 0
	/// shows that quality's name.
	/// </summary>
	public void view__d_equip_item_quality_btn(Hashtable hash_param)
	{
		m_select_quality_dic = (Dictionary< int, int> )hash_param["select_quality_dic"];
		ScrollsEquipBrief scroll_brief = (ScrollsEquipBrief)hash_param["scrolls_equip_brief"];
		Transform trans = (Transform)hash_param["trans"];

		List<EquipBuffBrief> select_buff_list = scroll_brief.m_ge.m_buff_list[m_select_quality_dic[scroll_brief.m_sb.m_id] - 1];
		Transform equip_buff_root = m_ui_container[trans]["equip_buff_root"].transform;
		SetEquipBuffRoot(equip_buff_root, select_buff_list, m_select_quality_dic[scroll_brief.m_sb.m_id]);

		Transform equip_quality_root = m_ui_container[trans]["equip_quality_root"].transform;
		SetEquipQualityRoot(equip_quality_root, m_select_quality_dic[scroll_brief.m_sb.m_id], scroll_brief.m_forge_chance_list, false);
	}
	#endregion 
	
	#region ACTION view_display_btn:右侧需求卷轴低啊一防按钮
	/// <summary>
	/// Replaces the display flags and re-lays the list with the same names, so every row runs
	/// SetScrollsEquipItem again. Here "re_pos" is required, and its cast throws if it is absent.
	/// </summary>
	public void view_display_btn(Hashtable hash_param)
	{
		m_require_display_dic = (Dictionary<int, bool>)hash_param["require_display_dic"];
		
		
		bool re_pos = (bool)hash_param["re_pos"];
		m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx(m_tran_name_list, re_pos);
	}
	#endregion 
	
	private void SetRequireItem(Transform trans, int index)
	{
		m_ui_container[trans]["icon"].icon = string.Empty;
		m_ui_container[trans]["name_desc"].text = "name_desc";
		m_ui_container[trans]["guide_btn"]["desc"].text = "desc";
		m_ui_container[trans]["matter_status"]["quality_icon"].icon = string.Empty;
	}

	#region ACTION view_guide_btn:指引点击按钮
	public void view_guide_btn(Hashtable hash_param)
	{
	}
	#endregion 

	#region ACTION view_scrolls_design_help_btn:满足矿的帮助按钮
	public void view_scrolls_design_help_btn(Hashtable hash_param)
	{
	}
	#endregion 

	#region ACTION view_scrolls_bag_btn:背包访问按钮
	public void view_scrolls_bag_btn(Hashtable hash_param)
	{
	}
	#endregion 
}
