/*
 * Draws the scroll-forging window for its controller. Opening plays a tween and asks the
 * controller for the design-page data, which arrives in view_scrolls_design_page. The page feeds a
 * virtualized vertical list that calls SetScrollsEquipItem for each row, using the scroll list and
 * the two id-keyed dictionaries held in fields. Each row stacks base info, quality tabs,
 * requirement status and buffs, and its background is then resized to fit. A quality click redraws
 * only the clicked row, while expanding requirements refreshes the whole list without
 * repositioning it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeScrollsForgeView : WindowBaseView{
	private UIPlayTween m_play_tween;
	
	private TabGroup m_forge_scrolls_forge_window_tab_group = new TabGroup ();
	/// <summary>
	/// Virtualized list. It creates rows from m_tran_name_list and fills each one through
	/// SetScrollsEquipItem, using the row index into m_scrolls_equip_list.
	/// </summary>
	private DynamicScrollObjList m_scrolls_equip_list_panel_inst = new DynamicScrollObjList ();

	private List<ScrollsEquipBrief> m_scrolls_equip_list;
	/// <summary>
	/// Received through the Hashtable from the controller and keyed by scroll id.
	/// </summary>
	private Dictionary<int,int> m_select_quality_dic = new Dictionary<int, int> ();
	private Dictionary<int,bool> m_require_display_dic = new Dictionary<int, bool> ();
	

	/// <summary>
	/// One prefab name per scroll, kept so view_display_btn can reissue the same list.
	/// </summary>
	private List<string> m_tran_name_list = new List<string> ();

	private static readonly string[] needAddWidgetObj =  {"scrolls_design_page"}; 
	public override void view_init (Hashtable hash_param)
	{
		base.view_init (hash_param);
		m_ui_container.Prepare (needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		m_play_tween.tweenTarget = m_trans.gameObject;
		
		m_forge_scrolls_forge_window_tab_group.AddTab (m_ui_container ["scrolls_design_page"].transform);

		m_scrolls_equip_list_panel_inst.Init(m_ui_container["scrolls_equip_list_panel"].transform,m_ui_container["scrolls_equip_list_root"].transform,
		                                     SetScrollsEquipItem,DynamicScrollObjList.ScrollDirection.Vertical,null,null,null,0,50);
	}

	public override IEnumerator view_open (Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		// Played forward here and backward in view_close.
		m_play_tween.Play (true);
		int page_state= 0;
		switch(page_state){
		case 0:
			// Asks the controller to load the design page, forwarding hash_param unchanged.
			MsgManager.Broadcast (MsgHelper.Action("ForgeScrollsForge", "action_scrolls_design_page"), hash_param);
			break;
		}
		yield break;
	}
	
	public override IEnumerator view_close (Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable (base.transform, false);
		if (max_box_collider != null) {
			max_box_collider.enabled = true;
		}
		
		// Without a tween, the window is hidden directly.
		if(m_play_tween != null){
			m_play_tween.Play (false);
		}else{
			m_ui_container[m_trans].active = false;
		}
		CancelInvoke ();
		yield break;
	}

	public void view_scrolls_design_page(Hashtable hash_param){
		SetScrollsDesignPage (hash_param);
	}

	private void SetScrollsDesignPage(Hashtable hash_param){
		// Cancels any earlier repeating check before a new one starts at the end, so repeated
		// renders do not stack timers.
		CancelInvoke ("UpdateScrollsDesignPage");
		m_forge_scrolls_forge_window_tab_group.SetTab ("scrolls_design_page");
		m_ui_container ["window_top_root"] ["title"].text = DocmData.GetLabel (49350);
		m_scrolls_equip_list = (List<ScrollsEquipBrief>)hash_param ["scrolls_equip_list"];
		m_select_quality_dic = (Dictionary<int,int>)hash_param ["select_quality_dic"];
		m_require_display_dic = (Dictionary<int,bool>)hash_param ["require_display_dic"];
		
		m_tran_name_list = new List<string>();
		// Every row uses the same prefab name, so the list length equals the scroll count.
		for (int i=0; i<m_scrolls_equip_list.Count; i++) {
			m_tran_name_list.Add("scrolls_equip_item");
		}


		bool re_pos = hash_param.ContainsKey ("re_pos") ? (bool)hash_param ["re_pos"] : true;
		m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx (m_tran_name_list,re_pos);
		// The empty-state marker shows only when there are no scrolls.
		m_ui_container["non_scrolls_list_status"].active = m_scrolls_equip_list.Count > 0 ? false : true;

		// First runs after one second, then every second until the page is no longer active.
		InvokeRepeating("UpdateScrollsDesignPage",1,1);
	}

	private void UpdateScrollsDesignPage(){
		if (!m_ui_container ["scrolls_design_page"].active) {
			CancelInvoke("UpdateScrollsDesignPage");
			return;
		}
	}

	public void view_scrolls_design_page_back_btn(Hashtable hash_param){

	}

	private void SetScrollsEquipItem(Transform trans,int index){
		// Only rows with this prefab name are filled.
		if(trans.name == "scrolls_equip_item"){
			ScrollsEquipBrief scrolls_equip_brief = m_scrolls_equip_list[index];
			// Renames the row so its name carries the scroll id. The controller's button handlers
			// parse the id back from this name.
			m_ui_container[trans].transform.name = Util.AddParam(scrolls_equip_brief.m_sb.m_id) + "scrolls_equip_item";
			Transform equip_base_root = m_ui_container[trans]["equip_base_root"].transform;
			SetEquipBaseRoot(equip_base_root,scrolls_equip_brief.m_sb,scrolls_equip_brief.m_ge,scrolls_equip_brief.m_can_forge);

			// The selected quality is 1-based: index 3 reads m_buff_list[2]. Both dictionaries
			// must hold this scroll's id, or the lookup throws.
			List<EquipBuffBrief> ebb_list = scrolls_equip_brief.m_ge.m_buff_list[m_select_quality_dic[scrolls_equip_brief.m_sb.m_id] - 1];
			Transform equip_buff_root = m_ui_container[trans]["equip_buff_root"].transform;
			// The buff title shows the max-chance quality only when every requirement is met.
			// Passing 0 makes SetEquipBuffRoot keep its default label.
			int frc_index = scrolls_equip_brief.m_ge.m_is_meeted ? scrolls_equip_brief.m_max_chance_index : 0;
			SetEquipBuffRoot (equip_buff_root, ebb_list, frc_index);
			
			//equip_quality_root
			Transform equip_quality_root = m_ui_container[trans]["equip_quality_root"].transform;
			SetEquipQualityRoot(equip_quality_root ,m_select_quality_dic[scrolls_equip_brief.m_sb.m_id],scrolls_equip_brief.m_forge_chance_list,true,scrolls_equip_brief.m_ge.m_is_meeted);

			Transform equip_forge_root = m_ui_container[trans]["equip_forge_root"].transform;
			SetEquipForgeRoot(equip_forge_root,scrolls_equip_brief.m_ge.m_is_meeted,m_require_display_dic[scrolls_equip_brief.m_sb.m_id]);

			Transform equip_require_root = m_ui_container[trans]["equip_require_root"].transform;
			// The requirement section stays hidden until the display button sets this id to true.
			if(m_require_display_dic[scrolls_equip_brief.m_sb.m_id]){
				SetNormalRequireRoot(equip_require_root,scrolls_equip_brief.m_ge.m_require_list,scrolls_equip_brief.m_mat_list);
			}else{
				m_ui_container[equip_require_root].active = false;
			}
			Transform equip_require_status_root = m_ui_container[trans]["equip_require_status_root"].transform;
			SetEquipRequireStatusRoot(equip_require_status_root , scrolls_equip_brief);

			
			// Chains the sections top to bottom (base, quality, requirement status, buffs) with a
			// gap of 10 between each.
			UiUtil.SetWidgetUpDown (equip_base_root, equip_quality_root, 10, true);
			UiUtil.SetWidgetUpDown (equip_quality_root, equip_require_status_root, 10, true);
			UiUtil.SetWidgetUpDown (equip_require_status_root, equip_buff_root, 10, true);

			// The background is first set to height 10 so its old size does not enlarge the
			// measured bounds. It is then set to the content height plus 15; for example, content
			// 300 tall gives 315.
			m_ui_container[trans]["item_bg"].tex_size = new Vector2(722, 10);
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(trans);
			m_ui_container[trans]["item_bg"].tex_size = new Vector2(722, bounds.size.y + 15);
		}
	}

	private void SetEquipRequireStatusRoot(Transform require_status_root, ScrollsEquipBrief scroll_brief){
		// Shown by default and hidden only when every requirement is met.
		m_ui_container [require_status_root].active = true;
		if (scroll_brief.m_ge.m_is_meeted) {
			m_ui_container[require_status_root].active = false;
			return;
		}

		TabGroupGameobject tab_root = require_status_root.GetComponent<TabGroupGameobject>();
		
		// Dragon level is checked before materials. A scroll failing both shows only the level
		// message, with the required forge level filled in.
		if(!scroll_brief.m_ge.m_is_dragon_lv_meeted){
			tab_root.SetTab("dragon_lv_not_meet_status");
			m_ui_container[require_status_root]["dragon_lv_not_meet_status"].text = DocmData.GetEscLabel(49360,scroll_brief.m_ge.m_forge_level.ToString());
		}else if(!scroll_brief.m_ge.m_is_mat_meeted){
			tab_root.SetTab("lack_material_status");
		}else if(scroll_brief.m_ge.m_is_meeted){
			tab_root.SetTab("can_forge_status");
			int frc_idx = scroll_brief.m_max_chance_index;
			string quality_name = scroll_brief.m_forge_chance_list[scroll_brief.m_max_chance_index].ToString();
			m_ui_container[require_status_root]["max_quality_lb"].text = DocmData.GetEscLabel(49357,quality_name + "&" + frc_idx);
		}else{
			Debug.LogError("Unkown Require not Meet for Equipment");
		}
	}

	private void SetEquipBaseRoot(Transform equip_base_root, ScrollsBrief sb, GameEquipment ge, bool can_forge){
		m_ui_container[equip_base_root]["equip_icon"].icon = sb.m_icon_name;
		m_ui_container[equip_base_root]["name_desc"].text = sb.m_name;
		m_ui_container[equip_base_root]["can_forge_status"].active = can_forge;
		m_ui_container[equip_base_root]["cannot_forge_status"].active = !can_forge;
		m_ui_container[equip_base_root]["own_num_desc"].text = DocmData.GetEscLabel(38,Util.LongValueToCommaString(sb.m_own_num));

		DocmBaseData.EquipmentParts ep = new DocmBaseData.EquipmentParts();
		// An unknown part id falls back to a text naming that id.
		if(DocmData.TryEquipmentPartsById(ge.m_pos,ref ep)){
			m_ui_container[equip_base_root]["pos_desc"].text = ep.name;
		}else{
			m_ui_container[equip_base_root]["pos_desc"].text = "parts name : " + ge.m_pos + " not exist";
		}

		m_ui_container[equip_base_root]["forge_lv_desc"].text = DocmData.GetEscLabel(49356,ge.m_forge_level.ToString());
	}

	private void SetEquipForgeRoot(Transform equip_forge_root, bool can_forge, bool show_display){
		m_ui_container [equip_forge_root].active = false;
	}

	private void SetEquipQualityRoot(Transform quality_root, int select_quality_index, List<float> forge_chance_list, bool set_size = true, bool show_quality = true){
		// Quality tabs are hidden for scrolls whose requirements are not met.
		if (!show_quality) {
			m_ui_container [quality_root].active = false;
			return;
		}

		List<int> qualitybgsize_list = EquipmentModel.GetQualityBgSize (forge_chance_list, 665);
		UITransform selectedQualityUITransform = null;
		// Tabs 1 to 6 read forge_chance_list[i] and qualitybgsize_list[i], so both lists need at
		// least seven entries. Entry 0 is never shown.
		for (int i = 1; i<=6; i++) {
			Transform equip_item_quality_btn = m_ui_container [quality_root] [Util.AddParam(i) + "equip_item_quality_btn"].transform;
			m_ui_container [equip_item_quality_btn] ["desc"].text = DocmData.GetEscLabel (5,forge_chance_list[i].ToString());

			bool is_selected = i == select_quality_index;
			if(is_selected){
				selectedQualityUITransform = m_ui_container[equip_item_quality_btn]["tab_selected_bg"];
			}
			// Both backgrounds are hidden on every tab. After the loop, only the selected tab's
			// selected background is turned back on.
			m_ui_container[equip_item_quality_btn]["tab_selected_bg"].active = false;
			m_ui_container[equip_item_quality_btn]["tab_unselect_bg"].active = false;

			// With set_size false, as on quality clicks, the current widths and positions are
			// kept.
			if(set_size){
				m_ui_container[equip_item_quality_btn]["tab_selected_bg"].tex_size = new Vector2(qualitybgsize_list[i]+12,50);
				m_ui_container[equip_item_quality_btn].tex_size = new Vector2(qualitybgsize_list[i],38);
				m_ui_container[equip_item_quality_btn].boxcollider.size = new Vector3(qualitybgsize_list[i],50,0);
				if(i == 1){
					// The first tab's x shifts by half its width beyond 90, using integer
					// division. Width 110 gives 69 + 10 = 79, and width 80 gives 69 - 5 = 64.
					m_ui_container[equip_item_quality_btn].transform.localPosition = new Vector3(69 + (qualitybgsize_list[i]-90)/2,0f,0f);
				}else{
					// Each later tab is placed to the right of the previous one with a gap of 3.
					UiUtil.SetWidgetLeftRight(m_ui_container[quality_root][Util.AddParam(i-1) + "equip_item_quality_btn"].transform,m_ui_container[equip_item_quality_btn].transform,3,true);
				}
			}
		}

		if (selectedQualityUITransform != null) {
			selectedQualityUITransform.active = true;
		}
	}
	
	private void SetEquipBuffRoot(Transform buff_root,List<EquipBuffBrief> equip_buff_list, int max_quality_idx){
		ObjInstantian oi = new ObjInstantian ();
		// Buff rows are instantiated under item_list_root, one per entry in equip_buff_list.
		oi.Init (m_ui_container [buff_root] ["item_list_root"].transform, 0, 0, 1);

		Transform buff_title_item = m_ui_container [buff_root] ["buff_title_item"].transform;


		m_ui_container [buff_title_item] ["num_lb"].text = DocmData.GetLabel (49354);
		// Index 0 keeps the default label; any positive index shows that quality's name.
		if (max_quality_idx > 0) {
			m_ui_container [buff_title_item] ["num_lb"].text = EquipmentModel.GetEquipmentQualityName (max_quality_idx);
		}

		List<Transform> list_tran = new List<Transform> ();

		oi.Instantiate (equip_buff_list.Count, ref list_tran);
		for (int i = 0; i < equip_buff_list.Count; i++) {
			list_tran[i].localScale = Vector3.one;
			Transform equip_buff_item = list_tran [i];
			EquipBuffBrief ebb = equip_buff_list [i];
			m_ui_container [equip_buff_item] ["name_desc"].text = ebb.m_name;
			m_ui_container [equip_buff_item] ["num_desc"].text = DataUtil.GetBuffNumDesc(ebb.m_id,ebb.m_type,ebb.m_min_num);

			// is_odd is true for the second, fourth and later even-numbered rows (i = 1, 3, ...),
			// which get even_bg; the first row (i = 0) gets odd_bg.
			bool is_odd = ((i + 1) % 2) == 0;
			m_ui_container [equip_buff_item] ["even_bg"].active = is_odd;
			m_ui_container [equip_buff_item] ["odd_bg"].active = !is_odd;
		}
		// Fits the list background to the rows, then places item_root below the title.
		UiUtil.SetBackgroundHeight (m_ui_container [buff_root] ["item_list_root"].transform, m_ui_container [buff_root] ["item_root"]["item_bg"].transform, 6,0);
		UiUtil.SetWidgetUpDown (m_ui_container [buff_root] ["buff_title_item"].transform, m_ui_container [buff_root] ["item_root"].transform);
	}

	
	private void SetNormalRequireRoot(Transform require_root,List<Requirement> require_list,List<Matter> mat_list){
		m_ui_container [require_root].active = false;
	}
	
	public void view_normal_can_forge_btn(Hashtable hash_param){

	}
	
	private void SetBuffItem(Transform trans,int index){
		m_ui_container [trans] ["name_desc"].text = "name_desc";
		m_ui_container [trans] ["num_desc"].text = "num_desc";
	}
	
	public void view__d_equip_item_quality_btn(Hashtable hash_param){
		m_select_quality_dic = (Dictionary<int,int>)hash_param ["select_quality_dic"];
		ScrollsEquipBrief ge = (ScrollsEquipBrief)hash_param ["scrolls_equip_brief"];

		Transform root = (Transform)hash_param["trans"];
		
		// Same 1-based lookup as the full row fill, applied only to the row passed in trans.
		List<EquipBuffBrief> ebb_list = ge.m_ge.m_buff_list[m_select_quality_dic[ge.m_sb.m_id] - 1];
		Transform equip_buff_root = m_ui_container[root]["equip_buff_root"].transform;
		// Here the title shows the selected quality, not the max-chance quality used when the
		// whole row is filled.
		SetEquipBuffRoot (equip_buff_root, ebb_list,m_select_quality_dic[ge.m_sb.m_id]);
		
		Transform equip_quality_root = m_ui_container[root]["equip_quality_root"].transform;
		// set_size is false, so only the selection highlight changes; widths and positions stay.
		SetEquipQualityRoot(equip_quality_root , m_select_quality_dic[ge.m_sb.m_id],ge.m_forge_chance_list,false);

	}
	
	public void view_display_btn(Hashtable hash_param){

		m_require_display_dic = (Dictionary<int,bool>)hash_param ["require_display_dic"];
		// Must be present in the table; the controller always sets it to false for this action.
		bool re_pos = (bool)hash_param ["re_pos"];
		
		// Rebuilds all rows with the same names so the expanded requirement section is applied,
		// keeping the scroll position when re_pos is false.
		m_scrolls_equip_list_panel_inst.SetItemListByMaxIdx (m_tran_name_list,re_pos);
	}
	
	private void SetRequireItem(Transform trans ,int index){
		m_ui_container [trans] ["icon"].icon = string.Empty;
		m_ui_container [trans] ["name_desc"].text = "name_desc";
		m_ui_container [trans] ["guide_btn"] ["desc"].text = "desc";
		m_ui_container [trans] ["matter_status"] ["quality_icon"].icon = string.Empty;
	}
	
	public void view_guide_btn(Hashtable hash_param){

	}
	
	public void view_scrolls_design_help_btn(Hashtable hash_param){

	}
	
	public void view_filter_btn(Hashtable hash_param){

	}
	
	public void view_scrolls_bag_btn(Hashtable hash_param){

	}
}
