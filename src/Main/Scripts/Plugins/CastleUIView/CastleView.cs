/*
 * Drives a castle information window with four pages: details overview, production breakdown,
 * troop totals and building list. One tab group swaps between the pages. Each view_ handler takes
 * a Hashtable from its controller, selects its page and fills labels from the data it carries. It
 * then stacks the filled widgets with UiUtil.SetWidgetUpDown and calls UpdateView on that page's
 * CameraView last, so the scroll area sees the final layout. view_init must run first, since it
 * registers the tabs, loads the row prefabs and creates every CameraView and ObjInstantian the
 * handlers use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleView : BuildingBaseView
{
	/// <summary>
	/// Holds the four top-level pages registered in view_init; SetTab on it shows one page at a
	/// time.
	/// </summary>
	private TabGroup m_castle_page = new TabGroup();

	/// <summary>
	/// Switches the troops page between its list and its empty-state panel.
	/// </summary>
	private TabGroup m_troop_status = new TabGroup();

	private UIPlayTween m_play_tween;

	private CameraView m_camera_view;

	private CameraView m_camera_castle = new CameraView();

	private CameraView m_troops_camera_view;

	private InstantianObjList m_overview_obj_list = new InstantianObjList();

	private ObjInstantian m_total_troops_obj_list = new ObjInstantian();

	private ObjInstantian m_total_fort_obj_list = new ObjInstantian();

	/// <summary>
	/// Set by view_overview_troops_item before SetTotalTroopItemDetail reads entries by index; the
	/// fort list below is used the same way by SetTotalFortItemDetail.
	/// </summary>
	private List<TroopBrief> m_total_troop_brief_list = new List<TroopBrief>();

	private List<CityWallBrief> m_total_fort_brief_list = new List<CityWallBrief>();

	private long m_total_troops_num;

	private long m_total_fort_num;

	private CameraView m_building_camera_view;

	/// <summary>
	/// Creates one section item per building category on the building page;
	/// view_building_list_back_btn returns them all.
	/// </summary>
	private ObjInstantian m_building_obj;

	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		// May be null; view_open skips the tween then, and view_close falls back to hiding the
		// object directly.
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare("castle_detail_page", "castle_detail_btn_group", "overview_group_btn", "conquest_group_btn", "castle_detail_tab_root", "overview_tab", "overview_item_list_root", "conquest_tab", "conquest_occupy_status_root", "conquest_none_status", "conquest_occupied_status", "conquest_occupied_list_panel", "conquest_occupied_list_root", "detail_list_scroll_view", "production_page", "production_page_back_btn", "production_resource_icon", "production_resource_title_desc", "total_production_desc", "base_production_info", "research_bonus_info", "item_bonus_info", "hero_bonus_info", "vip_bonus_info", "other_bonus_info", "total_bonus_info", "total_bonus_amount_info",
			"troops_page", "troops_page_back_btn", "troops_content_list_panel", "troops_content_item_list_root", "have_troop_status", "do_not_have_troop_status", "overview_info_scroll_view");
		// The registration order gives the tab group its four pages; every handler below selects
		// one of them by its transform.
		m_castle_page.AddTab(m_ui_container["castle_detail_page"].transform);
		m_castle_page.AddTab(m_ui_container["production_page"].transform);
		m_castle_page.AddTab(m_ui_container["troops_page"].transform);
		m_castle_page.AddTab(m_ui_container["building_list_page"].transform);
		m_troop_status.AddTab(m_ui_container["have_troop_status"].transform);
		m_troop_status.AddTab(m_ui_container["do_not_have_troop_status"].transform);
		string in_name = "troop_list_item";
		// Troop and fort rows come from separate prefabs loaded from m_item_path, each parented
		// under its own root.
		GameObject original = ResourceManager.Load(m_item_path + in_name) as GameObject;
		m_total_troops_obj_list.Init(m_ui_container["total_troops_info_root"].transform, original, 320f, 240f);
		in_name = "fort_list_item";
		original = (ResourceManager.Load(m_item_path + in_name) as GameObject);
		m_total_fort_obj_list.Init(m_ui_container["total_fort_info_root"].transform, original, 320f, 240f);
		// Each scrollable area gets its own CameraView, so a handler refreshes only the one its
		// page uses.
		m_camera_view = new CameraView();
		m_camera_view.Init(m_ui_container["detail_list_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_camera_castle.Init(m_ui_container["overview_info_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_troops_camera_view = new CameraView();
		m_troops_camera_view.Init(m_ui_container["have_troop_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_building_obj = new ObjInstantian();
		m_building_obj.Init(m_ui_container["building_list_page"]["building_info_root"].transform, 0f, 0f, 1, false);
		m_building_camera_view = new CameraView();
		m_building_camera_view.Init(m_ui_container["building_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
	}

	/// <summary>
	/// Makes the window clickable and visible, plays the open tween if there is one, and resets to
	/// the details page. It then asks the controller to fill building info into that page and fills
	/// the overview from the required "castle_list_brief" entry.
	/// </summary>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(base.transform);
		Util.SetActive(m_trans, true);
		if (m_play_tween != null)
		{
			m_play_tween.Play(true);
		}
		m_castle_page.SetTab(m_ui_container["castle_detail_page"].transform);
		Hashtable hashtable = new Hashtable();
		hashtable.Add("page_trans", m_ui_container["castle_detail_page"].transform);
		// Sent to the action_set_building_info handler of m_cur_plugin, with the page transform so
		// the handler knows which page to write into.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), hashtable);
		CastleListBrief brief = (CastleListBrief)hash_param["castle_list_brief"];
		SetOverviewList(brief);
		yield break;
	}

	public override IEnumerator view_close(Hashtable map)
	{
		// Turns clicking off; the collider SetClickable returns is switched back on right after.
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (null != max_box_collider)
		{
			max_box_collider.enabled = true;
		}
		// With a tween the close plays it backwards; without one the object is hidden at once.
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			Util.SetActive(m_trans, false);
		}
		yield break;
	}

	/// <summary>
	/// Returns to the details page from another tab. "castle_list_brief" must be present;
	/// "re_position" is optional, defaults to true and is passed to the overview CameraView's
	/// UpdateView.
	/// </summary>
	private void view_overview_group_btn(Hashtable hash_param)
	{
		m_castle_page.SetTab(m_ui_container["castle_detail_page"].transform);
		bool re_position = true;
		if (hash_param.Contains("re_position"))
		{
			re_position = (bool)hash_param["re_position"];
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("page_trans", m_ui_container["castle_detail_page"].transform);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), hashtable);
		CastleListBrief castle_list_brief = (CastleListBrief)hash_param["castle_list_brief"];
		SetOverviewList(castle_list_brief, re_position);
	}

	/// <summary>
	/// Updates only the city name label on the overview city item and leaves the rest of the
	/// overview as it was.
	/// </summary>
	private void view_refresh_city_name(Hashtable hash_param)
	{
		UITransform overviewCityItem = m_ui_container["overview_item_list_root"]["overview_city_item"];
		overviewCityItem["city_name_lb"].text = DocmData.GetEscLabel(19053, UserData.GetCityName());
	}

	/// <summary>
	/// Shows the production page for the resource in "res_bonus". Amounts go through label 4 as
	/// comma-grouped values. Bonuses are fractions scaled by 100 for label 5, so 0.25 is shown as
	/// 25.
	/// </summary>
	private void view__d_production_detail(Hashtable hash_param)
	{
		m_castle_page.SetTab(m_ui_container["production_page"].transform);
		ResourceBonusDetail resource_bonus_detail = (ResourceBonusDetail)hash_param["res_bonus"];
		m_ui_container["production_resource_icon"].icon = resource_bonus_detail.m_resource_base.m_icon_name;
		m_ui_container["production_resource_title_desc"].text = resource_bonus_detail.m_resource_base.m_name;
		m_ui_container["total_production_desc"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(resource_bonus_detail.m_final_production));
		m_ui_container["base_production_info"]["desc"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(resource_bonus_detail.m_base_production));
		m_ui_container["research_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_research_bonus * 100f).ToString());
		m_ui_container["item_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_item_bonus * 100f).ToString());
		m_ui_container["hero_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_hero_bonus * 100f).ToString());
		m_ui_container["vip_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_vip_bonus * 100f).ToString());
		m_ui_container["other_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_other_bonus * 100f).ToString());
		m_ui_container["lord_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_lord_bonus * 100f).ToString());
		m_ui_container["total_bonus_info"]["desc"].text = DocmData.GetEscLabel(5, (resource_bonus_detail.m_total_bonus * 100f).ToString());
		m_ui_container["total_bonus_amount_info"]["desc"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(resource_bonus_detail.m_total_bonus_amount));
		m_camera_view.UpdateView();
	}

	/// <summary>
	/// Shows the troops page. Both lists and both totals must be in the Hashtable, and the lists
	/// are stored in fields before the row setters read them.
	/// </summary>
	private void view_overview_troops_item(Hashtable hash_param)
	{
		m_castle_page.SetTab(m_ui_container["troops_page"].transform);
		m_total_troop_brief_list = (List<TroopBrief>)hash_param["total_troop_brief_list"];
		m_total_fort_brief_list = (List<CityWallBrief>)hash_param["total_fort_brief_list"];
		m_total_troops_num = (long)hash_param["total_troops_num"];
		m_total_fort_num = (long)hash_param["total_fort_num"];
		m_ui_container["troops_page"]["total_troops_item_lb"].text = DocmData.GetLabel(19050) + Util.LongValueToCommaString(m_total_troops_num);
		m_ui_container["troops_page"]["total_fort_item_lb"].text = DocmData.GetLabel(19051) + Util.LongValueToCommaString(m_total_fort_num);
		// One non-empty list is enough for the list view; zero troop types with two fort types
		// still shows the list, with no troop rows.
		if (m_total_troop_brief_list.Count > 0 || m_total_fort_brief_list.Count > 0)
		{
			m_troop_status.SetTab(m_ui_container["have_troop_status"].transform);
			List<Transform> outList = new List<Transform>();
			// outList is read by position, so the i-th instance shows the i-th brief.
			m_total_troops_obj_list.Instantiate(m_total_troop_brief_list.Count, ref outList);
			for (int i = 0; i < m_total_troop_brief_list.Count; i++)
			{
				SetTotalTroopItemDetail(outList[i], i);
			}
			List<Transform> outList2 = new List<Transform>();
			m_total_fort_obj_list.Instantiate(m_total_fort_brief_list.Count, ref outList2);
			for (int j = 0; j < m_total_fort_brief_list.Count; j++)
			{
				SetTotalFortItemDetail(outList2[j], j);
			}
			// The fort block is placed under the troop block before the scroll view refreshes, so
			// the refresh sees the final height.
			UiUtil.SetWidgetUpDown(m_ui_container["total_troops_info_root"].transform, m_ui_container["total_fort_info_root"].transform);
			m_troops_camera_view.UpdateView();
		}
		else
		{
			m_troop_status.SetTab(m_ui_container["do_not_have_troop_status"].transform);
		}
	}

	/// <summary>
	/// Fills the five overview sections, then stacks them. resource_list_brief.m_resource_list
	/// needs at least five entries. Entries 0 to 3 fill "[1]" to "[4]" and entry 4 fills "[0]",
	/// which SetOverviewPos places last.
	/// </summary>
	private void SetOverviewList(CastleListBrief castle_list_brief, bool re_position = true)
	{
		SetOverviewCityItemDetail(m_ui_container["overview_item_list_root"]["overview_city_item"].transform, castle_list_brief);
		SetOverviewTroopsItemDetail(m_ui_container["overview_item_list_root"]["overview_troops_item"].transform, castle_list_brief);
		SetOverviewBuildingItemDetail(m_ui_container["overview_item_list_root"]["overview_building_item"].transform, castle_list_brief);
		SetOverviewProductionItemDetail(m_ui_container["overview_item_list_root"]["[1]production_detail"].transform, castle_list_brief.resource_list_brief.m_resource_list[0], "[1]production_detail");
		SetOverviewProductionItemDetail(m_ui_container["overview_item_list_root"]["[2]production_detail"].transform, castle_list_brief.resource_list_brief.m_resource_list[1], "[2]production_detail");
		SetOverviewProductionItemDetail(m_ui_container["overview_item_list_root"]["[3]production_detail"].transform, castle_list_brief.resource_list_brief.m_resource_list[2], "[3]production_detail");
		SetOverviewProductionItemDetail(m_ui_container["overview_item_list_root"]["[4]production_detail"].transform, castle_list_brief.resource_list_brief.m_resource_list[3], "[4]production_detail");
		SetOverviewProductionItemDetail(m_ui_container["overview_item_list_root"]["[0]production_detail"].transform, castle_list_brief.resource_list_brief.m_resource_list[4], "[0]production_detail");
		SetOverviewPos(re_position);
	}

	/// <summary>
	/// Chains each item under the one before it in a fixed order: city, troops, buildings,
	/// production [1] to [4], then [0]. The order is finished before the CameraView updates.
	/// </summary>
	private void SetOverviewPos(bool re_position = true)
	{
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["overview_city_item"].transform, m_ui_container["overview_item_list_root"]["overview_troops_item"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["overview_troops_item"].transform, m_ui_container["overview_item_list_root"]["overview_building_item"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["overview_building_item"].transform, m_ui_container["overview_item_list_root"]["[1]production_detail"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["[1]production_detail"].transform, m_ui_container["overview_item_list_root"]["[2]production_detail"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["[2]production_detail"].transform, m_ui_container["overview_item_list_root"]["[3]production_detail"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["[3]production_detail"].transform, m_ui_container["overview_item_list_root"]["[4]production_detail"].transform);
		UiUtil.SetWidgetUpDown(m_ui_container["overview_item_list_root"]["[4]production_detail"].transform, m_ui_container["overview_item_list_root"]["[0]production_detail"].transform);
		m_camera_castle.UpdateView(re_position);
	}

	private void SetOverviewCityItemDetail(Transform cur_trans, CastleListBrief brief)
	{
		m_ui_container[cur_trans]["overview_city_item"].SetTab();
		// Ages 0, 1 and 3 pick the icon variant with the same number; every other value, 2
		// included, uses variant 2, so an age of 5 shows variant 2.
		if (PlayerModel.Age() == 3)
		{
			m_ui_container[cur_trans]["overview_city_item"]["icon"].icon = DataUtil.GetIconName(95, 3);
		}
		else if (PlayerModel.Age() == 0)
		{
			m_ui_container[cur_trans]["overview_city_item"]["icon"].icon = DataUtil.GetIconName(95, 0);
		}
		else if (PlayerModel.Age() == 1)
		{
			m_ui_container[cur_trans]["overview_city_item"]["icon"].icon = DataUtil.GetIconName(95, 1);
		}
		else
		{
			m_ui_container[cur_trans]["overview_city_item"]["icon"].icon = DataUtil.GetIconName(95, 2);
		}
		UITransform overview_city_item = m_ui_container[cur_trans]["overview_city_item"];
		string cityName = UserData.GetCityName();
		overview_city_item["city_name_lb"].text = DocmData.GetEscLabel(19053, UserData.GetCityName());
		DocmBaseData.World result = default(DocmBaseData.World);
		// The server label is written only when the kingdom id resolves to a world; otherwise it
		// keeps its earlier text.
		if (DocmData.TryGetWorldById(PlayerModel.GetSelfPlayerDetail().m_kindom_id, ref result))
		{
			overview_city_item["svr_lb"].text = DocmData.GetEscLabel(19054, result.svr_name);
		}
		// Util.IntToCoord turns the packed m_city_pos into x and y. The server id and both
		// coordinates go to label 19055 as one "&"-joined string, like the other multi-value
		// labels here.
		int cityPos = PlayerModel.GetSelfPlayerDetail().m_city_pos;
		Coord coord = Util.IntToCoord(cityPos);
		string param = PlayerModel.GetSelfPlayerDetail().m_svr_id + "&" + coord.m_x + "&" + coord.m_y;
		overview_city_item["city_pos_lb"].text = DocmData.GetEscLabel(19055, param);
	}

	private void SetOverviewTroopsItemDetail(Transform cur_trans, CastleListBrief brief)
	{
		m_ui_container[cur_trans]["overview_troops_item"].SetTab();
		UITransform overview_troops_item = m_ui_container[cur_trans]["overview_troops_item"];
		// These counts come from the overview brief, not from the totals the troops page receives.
		overview_troops_item["total_troop_desc"].text = Util.LongValueToCommaString(brief.troops_num);
		overview_troops_item["total_fort_desc"].text = Util.LongValueToCommaString(brief.fort_num);
		overview_troops_item["troop_sp"].icon = DataUtil.GetIconName(1000, 42);
	}

	private void SetOverviewBuildingItemDetail(Transform cur_trans, CastleListBrief brief)
	{
		m_ui_container[cur_trans]["overview_building_item"].SetTab();
		m_ui_container[cur_trans]["overview_building_item"]["icon"].icon = DataUtil.GetIconName(1000, 47);
		UITransform overview_building_item = m_ui_container[cur_trans]["overview_building_item"]["normal_tab_group"];
		overview_building_item.SetTab();
		// A count at or above its maximum picks the "red_desc" child, and below it picks
		// "normal_desc"; 3 of 3 is red and 2 of 3 is normal. The chosen child becomes the active
		// tab and gets "cur&max" as its text.
		string buildingColorDesc = GetBuildingColorDesc(brief.cur_can_unlock_space >= brief.max_can_unlock_space);
		overview_building_item["can_unlock_space_desc_state_root"][buildingColorDesc].SetTab();
		overview_building_item["can_unlock_space_desc_state_root"][buildingColorDesc].text = DocmData.GetEscLabel(8, brief.cur_can_unlock_space + "&" + brief.max_can_unlock_space);
		buildingColorDesc = GetBuildingColorDesc(brief.cur_can_building_outside >= brief.max_can_building_outside);
		overview_building_item["can_building_outside_desc_state_root"][buildingColorDesc].SetTab();
		overview_building_item["can_building_outside_desc_state_root"][buildingColorDesc].text = DocmData.GetEscLabel(8, brief.cur_can_building_outside + "&" + brief.max_can_building_outside);
		buildingColorDesc = GetBuildingColorDesc(brief.cur_can_building_inside >= brief.max_can_building_inside);
		overview_building_item["can_building_inside_desc_state_root"][buildingColorDesc].SetTab();
		overview_building_item["can_building_inside_desc_state_root"][buildingColorDesc].text = DocmData.GetEscLabel(8, brief.cur_can_building_inside + "&" + brief.max_can_building_inside);
	}

	/// <summary>
	/// Turns the at-maximum flag into the child name that the state roots above look up.
	/// </summary>
	private string GetBuildingColorDesc(bool is_max)
	{
		string result = "normal_desc";
		if (is_max)
		{
			result = "red_desc";
		}
		return result;
	}

	private string GetBuildingColorDesc(string trans_name, bool is_max)
	{
		string result = trans_name;
		if (is_max)
		{
			result = "red" + trans_name;
		}
		return result;
	}

	private void SetOverviewProductionItemDetail(Transform cur_trans, ResourceItemBrief resource_brief, string name)
	{
		m_ui_container[cur_trans][name].SetTab();
		UITransform uITransform = m_ui_container[cur_trans][name];
		uITransform["production_icon"].icon = resource_brief.m_icon_name;
		int id = 0;
		// Resource ids 0 to 4 each select their own title label; any other id falls back to 19005.
		switch (resource_brief.m_id)
		{
		case 0:
			id = 19010;
			break;
		case 1:
			id = 19006;
			break;
		case 2:
			id = 19007;
			break;
		case 3:
			id = 19008;
			break;
		case 4:
			id = 19009;
			break;
		default:
			id = 19005;
			break;
		}
		uITransform["production_title_desc"].text = DocmData.GetLabel(id);
		uITransform["cur_production_desc"].text = DocmData.GetEscLabel(4, Util.LongValueToCommaString(resource_brief.m_production));
		uITransform["you_own_desc"].text = DocmData.GetEscLabel(19015, Util.LongValueToCommaString(resource_brief.m_own));
		uITransform["capacity_desc"].text = Util.LongValueToCommaString(resource_brief.m_capacity);
		// Id 1 shows upkeep only when m_is_upkeep is set, and id 0 always shows it. Every other id
		// shows the non-upkeep panel.
		if (resource_brief.m_is_upkeep && resource_brief.m_id == 1)
		{
			uITransform["has_upkeep_status"].active = true;
			uITransform["non_upkeep_status"].active = false;
			uITransform["upkeep_lb"].text = DocmData.GetEscLabel(19014, Util.LongValueToCommaString(resource_brief.m_upkeep));
		}
		else if (resource_brief.m_id == 0)
		{
			uITransform["has_upkeep_status"].active = true;
			uITransform["non_upkeep_status"].active = false;
			uITransform["upkeep_lb"].text = DocmData.GetEscLabel(19014, Util.LongValueToCommaString(resource_brief.m_upkeep));
		}
		else
		{
			uITransform["has_upkeep_status"].active = false;
			uITransform["non_upkeep_status"].active = true;
		}
	}

	private void SetTotalTroopItemDetail(Transform cur_trans, int index)
	{
		// Prefixes the row's name with Util.AddParam of the troop id, so the row carries that id
		// in its name.
		cur_trans.name = Util.AddParam(m_total_troop_brief_list[index].m_id) + m_ui_container[cur_trans].gameObject.name;
		m_ui_container[cur_trans]["troop_icon"].icon = m_total_troop_brief_list[index].m_icon_name;
		m_ui_container[cur_trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 63);
		m_ui_container[cur_trans]["item_own_lb"].text = Util.LongValueToCommaString(m_total_troop_brief_list[index].m_own);
		m_ui_container[cur_trans]["troop_name_desc"].text = m_total_troop_brief_list[index].m_name;
		UiUtil.SetTroopType(m_ui_container[cur_trans]["troop_type_icon"], m_total_troop_brief_list[index].m_category, m_total_troop_brief_list[index].m_tier, m_ui_container[cur_trans]["gem_root"].transform);
	}

	/// <summary>
	/// Same layout as the troop row, reading the fort list with its own child names and background
	/// icon.
	/// </summary>
	private void SetTotalFortItemDetail(Transform cur_trans, int index)
	{
		cur_trans.name = Util.AddParam(m_total_fort_brief_list[index].m_id) + m_ui_container[cur_trans].gameObject.name;
		m_ui_container[cur_trans]["fort_icon"].icon = m_total_fort_brief_list[index].m_icon_name;
		m_ui_container[cur_trans]["fort_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 44);
		m_ui_container[cur_trans]["item_own_lb"].text = Util.LongValueToCommaString(m_total_fort_brief_list[index].m_own);
		m_ui_container[cur_trans]["fort_name_desc"].text = m_total_fort_brief_list[index].m_name;
		UiUtil.SetTroopType(m_ui_container[cur_trans]["fort_type_icon"], m_total_fort_brief_list[index].m_category, m_total_fort_brief_list[index].m_tier, m_ui_container[cur_trans]["gem_root"].transform);
	}

	private void SetBoxcllider(Transform tran, Vector2 offset)
	{
		BoxCollider component = tran.GetComponent<BoxCollider>();
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(tran);
		component.size = new Vector3(bounds.size.x + offset.x, bounds.size.y + offset.y);
		component.center = bounds.center;
	}

	/// <summary>
	/// Builds the building page from four categories in the map; each needs its cur, max and list
	/// keys. One last_trans is shared by all four calls, so the dragon, special, economic and civil
	/// sections stack in that order and a skipped category leaves no gap.
	/// </summary>
	private void view_overview_building_item(Hashtable map)
	{
		Transform last_trans = null;
		m_castle_page.SetTab(m_ui_container["building_list_page"].transform);
		m_ui_container["building_list_page"]["building_info_root"].active = false;
		m_ui_container["building_list_page"]["building_info_root"].selfActive = true;
		int cur_num = (int)map["dragon_cur_num"];
		int max_num = (int)map["dragon_max_num"];
		List<BuildingAbout> building_list = (List<BuildingAbout>)map["dragon_list"];
		SetBuildingAboutList(building_list, cur_num, max_num, ref last_trans, "dragon_building_item", 16060);
		int cur_num2 = (int)map["special_cur_num"];
		int max_num2 = (int)map["special_max_num"];
		List<BuildingAbout> building_list2 = (List<BuildingAbout>)map["special_list"];
		SetBuildingAboutList(building_list2, cur_num2, max_num2, ref last_trans, "special_building_item", 16029);
		int cur_num3 = (int)map["economic_cur_num"];
		int max_num3 = (int)map["economic_max_num"];
		List<BuildingAbout> building_list3 = (List<BuildingAbout>)map["economic_list"];
		SetBuildingAboutList(building_list3, cur_num3, max_num3, ref last_trans, "economic_building_item", 16009);
		int cur_num4 = (int)map["civil_cur_num"];
		int max_num4 = (int)map["civil_max_num"];
		List<BuildingAbout> building_list4 = (List<BuildingAbout>)map["civil_list"];
		SetBuildingAboutList(building_list4, cur_num4, max_num4, ref last_trans, "civil_building_item", 16010);
		m_building_camera_view.UpdateView();
	}

	/// <summary>
	/// Adds one section for a category and moves last_trans to its list root, so the next section
	/// stacks below it. A max_num of zero or less adds no section and leaves last_trans unchanged.
	/// </summary>
	private void SetBuildingAboutList(List<BuildingAbout> building_list, int cur_num, int max_num, ref Transform last_trans, string trans_name, int title_id)
	{
		if (max_num <= 0)
		{
			return;
		}
		Transform transform = m_building_obj.AddItem();
		transform.name = trans_name;
		m_ui_container[transform]["headline_item"].text = DocmData.GetEscLabel(title_id, cur_num + "&" + max_num);
		// The first section shown starts at the origin; later ones go under the previous section's
		// list root.
		if (null == last_trans)
		{
			m_ui_container[transform]["headline_item"].transform.localPosition = Vector3.zero;
		}
		else
		{
			UiUtil.SetWidgetUpDown(last_trans, m_ui_container[transform]["headline_item"].transform);
		}
		last_trans = m_ui_container[transform]["headline_item"].transform;
		// With a cur_num of zero or less the title and list are hidden, but they are still
		// positioned and last_trans still passes through them.
		if (cur_num <= 0)
		{
			m_ui_container[transform]["title_item"].active = false;
			m_ui_container[transform]["building_list_root"].active = false;
		}
		else
		{
			m_ui_container[transform]["title_item"].active = true;
			m_ui_container[transform]["building_list_root"].active = true;
		}
		UiUtil.SetWidgetUpDown(last_trans, m_ui_container[transform]["title_item"].transform);
		last_trans = m_ui_container[transform]["title_item"].transform;
		List<Transform> outList = new List<Transform>();
		// Each section gets its own ObjInstantian on its list root, and row depths are set by
		// index through SetShadowItemDepth.
		ObjInstantian objInstantian = new ObjInstantian();
		objInstantian.Init(m_ui_container[transform]["building_list_root"].transform, 58f, 0f, 1);
		objInstantian.Instantiate(building_list.Count, ref outList);
		for (int i = 0; i < building_list.Count; i++)
		{
			SetBuildingItemValue(outList[i], building_list[i]);
			UiUtil.SetShadowItemDepth(m_ui_container[outList[i]]["bg"].transform, i);
		}
		UiUtil.SetWidgetUpDown(last_trans, m_ui_container[transform]["building_list_root"].transform);
		last_trans = m_ui_container[transform]["building_list_root"].transform;
	}

	/// <summary>
	/// Buildings flagged m_without_level show label 109 in place of a level number.
	/// </summary>
	private void SetBuildingItemValue(Transform trans, BuildingAbout ba)
	{
		m_ui_container[trans]["building_desc"].text = ba.m_name;
		string text = (!ba.m_without_level) ? ba.m_level.ToString() : DocmData.GetLabel(109);
		m_ui_container[trans]["level_desc"].text = text;
		m_ui_container[trans]["amount_desc"].text = DocmData.GetEscLabel(48, ba.m_own.ToString());
	}

	/// <summary>
	/// Returns every section item that SetBuildingAboutList added through AddItem, so the next
	/// visit builds the page from scratch.
	/// </summary>
	private void view_building_list_back_btn()
	{
		m_building_obj.ReturnAllItem();
	}
}
