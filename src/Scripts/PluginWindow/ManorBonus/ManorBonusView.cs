/*
 * Renders the manor bonus popup for ManorBonusCtl. view_init prepares the manor_buff_page widgets,
 * the tween that animates the popup and a vertical scroll view; view_open then plays the tween
 * forward and, for page_state 0, fills the buff page from the tile data, alliance brief and bonus
 * list the controller put into the parameters. Filling runs content first and layout last: the
 * occupier and bonus sections are written, then the tip background is sized and the sections are
 * stacked top to bottom before the scroll view updates. view_select_box_btn redraws the tax level
 * and selection marks from tex_data.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using static DataTable;

/// <summary>
/// 采邑详情弹框
/// </summary>
public class ManorBonusView : WindowBaseView
{
	/// <summary>
	/// Plays the open and close animation; view_close hides the root directly when this is null.
	/// </summary>
	private UIPlayTween m_play_tween;
	/// <summary>
	/// Tile data from the last SetBuffPage; the bonus rows read its alliance id to pick their
	/// style.
	/// </summary>
	private ManorTileNeedData m_tile_data;
	private Vector3 m_title_list_top_left_pos;
	private CameraView m_buff_view = new CameraView ();
	
	private int page_state;
	private CameraView m_tax_view = new CameraView ();
	private TabGroup m_manor_pop_tab_group = new TabGroup ();

	public ManorBonusView ()
	{
	}

	/// <summary>
	/// Widget names m_ui_container prepares in view_init before any lookup by name.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]
	{
		"manor_buff_page",
	};
	/// <summary>
	/// 初始化界面
	/// </summary>
	public override void view_init (Hashtable hash_param)
	{
		base.view_init (hash_param);
		m_ui_container.Prepare (needAddWidgetObj);
		// The tween targets the popup's own root object, so Play(true) and Play(false) animate the
		// whole window.
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_manor_pop_tab_group.AddTab (m_ui_container ["manor_buff_page"].transform);

		// The scroll view is set up once here; SetBuffPage refreshes it after each fill.
		m_buff_view.Init (m_ui_container ["manor_buff_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
	}
	#region 加载

	/// <summary>
	/// 开启弹框的表现
	/// </summary>
	/// <returns>The open.</returns>
	/// <param name="hash_param">Hash parameter.</param>
	public override IEnumerator view_open (Hashtable hash_param)
	{
		UiUtil.SetClickable (m_trans, true);
		m_ui_container [m_trans].active = true;
		m_play_tween.Play (true);

		// page_state is cast without a check, so the controller has to supply it; only page 0 has
		// content to fill here.
		page_state = (int)hash_param ["page_state"];
		if (page_state == 0) {
			SetBuffPage (hash_param);
		}		
		yield break;
	}
	
	/// <summary>
	/// 关闭弹框的表现
	/// </summary>
	/// <returns>The close.</returns>
	/// <param name="hash_param">Hash parameter.</param>
	public override IEnumerator view_close (Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable (transform, false);
		if (max_box_collider != null) {
			max_box_collider.enabled = true;
		}
		if (m_play_tween != null) {
			m_play_tween.Play (false);
		} else {
			m_ui_container [m_trans].active = false;
		}
		yield break;
	}

	#endregion
	
	#region tab_item
	/// <summary>
	/// 设置加成面板
	/// </summary>
	private void SetBuffPage (Hashtable hash_param)
	{
		m_manor_pop_tab_group.SetTab ("manor_buff_page");

		m_tile_data = (ManorTileNeedData)hash_param ["map_tile_data"];

		// Manor tiles get the illustration background and tip text 60001; any other tile type sets
		// the province icon and tip text 61009 instead.
		if (m_tile_data.m_type == (int)TileType.TILE_MANOR) {
			m_ui_container ["manor_buff_page"] ["manor_bonus_bg"].icon = DataUtil.GetIconName (ICON_TYPE.REPORT_ILLUST, 25);			
			m_ui_container ["manor_buff_page"] ["buff_tips_desc"].text = DocmData.GetLabel (60001);			
		} else {
			m_ui_container ["manor_buff_page"] ["buff_icon"].icon = DataUtil.GetIconName (ICON_TYPE.MAP_PROVINCE_ICON, 0);
			m_ui_container ["manor_buff_page"] ["buff_tips_desc"].text = DocmData.GetLabel (61009); 
		}


		// Both sections are filled before the layout calls below, so sizing and stacking work on
		// their final content.
		SetOccupyAllianceInfoRoot (hash_param);
		SetBuffPopInfoRoot (hash_param);
		
		// Sizes the tip background to the tip text written above, so it has to follow that
		// assignment.
		UiUtil.SetBackgroundHeight (m_ui_container ["manor_buff_page"] ["buff_tips_desc"].transform, m_ui_container ["manor_buff_page"] ["buff_tip_bg"].transform, 24, 4);
				
		
		// Stacks the sections as a chain: top_info, buff_pop_info_root,
		// occupy_alliance_status_root, buff_detail_root; each call positions the second widget
		// against the first, so the calls follow the chain's order.
		UiUtil.SetWidgetUpDown (m_ui_container ["manor_buff_page"] ["top_info"].transform, m_ui_container ["manor_buff_page"] ["buff_pop_info_root"].transform, 0);
		UiUtil.SetWidgetUpDown (m_ui_container ["manor_buff_page"] ["buff_pop_info_root"].transform, m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"].transform, 2);
		UiUtil.SetWidgetUpDown (m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"].transform, m_ui_container ["manor_buff_page"] ["buff_detail_root"].transform, 0);

		// Runs last, after content and layout are set.
		m_buff_view.UpdateView (true, false, true);
	}

	/// <summary>
	/// 设置加成面板底部信息
	/// </summary>
	private void SetBuffPopInfoRoot (Hashtable hash_param)
	{
			
		// The list comes from ManorModel.GetOccupyBounds in the controller; one row is built per
		// entry, so an empty list leaves no rows.
		List<BuffInfoBrief> buff_info_list = (List<BuffInfoBrief>)hash_param ["buff_info_list"];
		
		ObjInstantian inst = new ObjInstantian ();
		List<Transform> list = new List<Transform> ();
		inst.Init (m_ui_container ["manor_buff_page"] ["buff_info_root"].transform, 72f, 1, 1, false);
		inst.Instantiate (buff_info_list.Count, ref list, true);
		
		for (int i = 0; i < list.Count; i++) {
			UITransform temp = new UITransform (list [i]);
			// The bonus value is passed into label 2 as text; the name falls back to the raw buff
			// id when no buff config entry is found.
			temp ["buff_num"].text = DocmData.GetEscLabel (2, buff_info_list [i].m_bonus.ToString ());
			DocmBaseData.BuffInfo buff_info = default(DocmBaseData.BuffInfo);
			if (DocmData.TryBuffInfoById (buff_info_list [i].m_id, ref buff_info)) {
				temp ["buff_name"].text = buff_info.name;				
			} else {
				temp ["buff_name"].text = buff_info_list[i].m_id.ToString ();								
			}
			temp ["buff_icon"].icon = DataUtil.GetIconName (ICON_TYPE.BUFF_SMALL_ICON, buff_info_list [i].m_id);
			// Rows look greyed when no alliance holds the tile (id 0): the white background is
			// hidden and the off style used; otherwise the grey background is hidden and the brown
			// style used. The visible background gets a depth from the row index.
			if (m_tile_data.m_al_brief.m_id == 0) {
				temp ["white_bg_status"].active = false;
				temp ["buff_num"].labelStyle = LabelStyle.AltarBoostOff24B;
				temp ["buff_name"].labelStyle = LabelStyle.AltarBoostOff24B;
				UiUtil.SetShadowItemDepth (temp ["grey_bg_status"].transform, i);
			} else {
				temp ["grey_bg_status"].active = false;
				temp ["buff_num"].labelStyle = LabelStyle.Brown24B;
				temp ["buff_name"].labelStyle = LabelStyle.Brown24B;
				UiUtil.SetShadowItemDepth (temp ["white_bg_status"].transform, i);
			}
		}
		// Placed after the rows are built, so buff_info_root is positioned below buff_title with
		// its final content.
		UiUtil.SetWidgetUpDown (m_ui_container ["manor_buff_page"] ["buff_title"].transform, m_ui_container ["manor_buff_page"] ["buff_info_root"].transform, 0);
	}

	/// <summary>
	/// 设置采邑占领部落信息
	/// </summary>
	private void SetOccupyAllianceInfoRoot (Hashtable hash_param)
	{			
		
		// The have and no alliance tabs switch which state shows; al_brief is read only on this
		// branch, where the controller has fetched it.
		if (m_tile_data.m_al_brief.m_id > 0) {
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"].SetTab ();
			AllianceBrief brief = (AllianceBrief)hash_param ["al_brief"];
			// The label's arguments are joined with '&' into one string, here the alliance
			// nickname and name.
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["title"].text = DocmData.GetEscLabel (60134, brief.m_nick_name + "&" + brief.m_name);
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["chancellor_lb"].text = DocmData.GetEscLabel (28088, DataUtil.GetFullUserName(brief.m_owner_name, brief.m_kid, brief.m_nick_name));
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["alliance_icon"].icon = brief.m_flag_big_icon_name;
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["alliance_force_icon"].icon = DataUtil.GetIconName (ICON_TYPE.ICON_MISSING, (int)ICON_MISSING.PROVINCE_DETILA_FORCE);
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["alliance_force_lb"].text = Util.LongValueToCommaString (brief.m_force);
			// Shows the member count beside GetBasicFactor(7), both joined into label 8.
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["alliance_member_lb"].text = DocmData.GetEscLabel (8, brief.m_member_num.ToString () + "&" + GameData.GetBasicFactor (7));
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["have_alliance_status"] ["alliance_member_icon"].icon = DataUtil.GetIconName (ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON.ALLIANCE_BIG_ICON_MEMBER);
		} else {
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["no_alliance_status"].SetTab ();
			m_ui_container ["manor_buff_page"] ["occupy_alliance_status_root"] ["no_alliance_status"] ["no_alliance_desc"].text = DocmData.GetLabel (60135);
		}
	}



	/// <summary>
	/// 设置国王信息
	/// </summary>
	private void SetKingInfo (Transform root)
	{
		// Fills owner details under the given root: avatar, name on the VIP or non-VIP tab by
		// whether m_vip_level is above 0, server id and coordinates, and a kingdom name chosen by
		// whether the tile is a country capital.
		m_ui_container [root] ["king_root"] ["have_king_status"] ["player_icon"].icon = DataUtil.GetIconName (ICON_TYPE.PLAYER, m_tile_data.m_owner_data.m_avatar);
		if (m_tile_data.m_owner_data.m_vip_level <= 0) {
			m_ui_container [root] ["have_not_vip_tab_status"].SetTab ();
			m_ui_container [root] ["have_not_vip_tab_status"] ["player_name_desc"].text = m_tile_data.m_owner_data.m_name;
		} else {			
			m_ui_container [root] ["have_vip_tab_status"].SetTab ();
			m_ui_container [root] ["have_vip_tab_status"] ["player_name_desc"].text = m_tile_data.m_owner_data.m_name;
			UiUtil.SetVipLevelIcon (m_ui_container [root] ["leader_tab_status"] ["vip_icon"].transform, m_tile_data.m_owner_data.m_vip_level, true, false);
		}
		
		
		Coord coord = m_tile_data.m_player_coord;
		m_ui_container [root] ["leader_tab_status"] ["kingdom_location_desc"].text = DocmData.GetEscLabel (60048, m_tile_data.m_owner_data.m_sid + "&" + coord.m_x + "&" + coord.m_y);
			
		if (m_tile_data.m_type == (int)TileType.TILE_COUNTRY_CAPITAL) {
			m_ui_container [root] ["kingdom_name_desc"].text = DocmData.GetLabel (60047);
		} else {
			m_ui_container [root] ["kingdom_name_desc"].text = DocmData.GetLabel (61006);
		}		
	}

	#endregion
	
	#region 改变
	public void view_select_box_btn (Hashtable hash_param)
	{
		TaxData tax_data = (TaxData)hash_param ["tex_data"];
		// m_cur_tax is an index into m_tax_level_list, not a percentage: with a list of 5, 10, 15
		// and m_cur_tax 1 the label reads 10%.
		int level = tax_data.m_cur_tax;
		m_ui_container ["throne_tax_page"] ["tex_root"] ["tex_level_num"].text = tax_data.m_tax_level_list [level].ToString () + "%";
		// Exactly three item children are read; only the child whose index equals the current
		// level shows its select mark.
		for (int i = 0; i<3; i++) {
			Transform temp_item = m_ui_container ["throne_tax_page"] ["tex_root"] ["item_list_root"].transform.GetChild (i);
			if (i == level) {
				m_ui_container [temp_item] ["select_box_btn"] ["select_sp"].active = true;
			} else {
				m_ui_container [temp_item] ["select_box_btn"] ["select_sp"].active = false;
			}
		}
	}
	#endregion


}
