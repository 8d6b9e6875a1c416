/*
 * Fills the report window's pages: the collect-tax and tollage reports, a single report detail,
 * and the resource and transport report lists. Each page method selects its tab, reads what the
 * controller put in the Hashtable (status, idx, cache_report_list, ReportDetail or a
 * DetailReportList), and shows previous and next buttons by idx's place in the cached list before
 * filling widgets. The status field is shared across pages and is overwritten only when a map
 * carries "status", so a page can inherit the last one's value. view_report_page resets its
 * per-report parameter objects, calls SetReportParam and then dispatches on the display type. The
 * list pages hand SetItemListByMaxIdx a name list made of a header, one item per report and a
 * trailing drag item while more reports remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ReportView : WindowBaseView {
	#region function
	/// <summary>
	/// Exactly one of the two buttons is left active.
	/// </summary>
	private void SetNextPageBtn(string page_name, bool show_next)
	{
		if (show_next) {
			m_ui_container[page_name]["page_status"]["next_page_btn"].active = true;
			m_ui_container[page_name]["page_status"]["no_next_page_btn"].active = false;	
		} else {
			m_ui_container[page_name]["page_status"]["next_page_btn"].active = false;
			m_ui_container[page_name]["page_status"]["no_next_page_btn"].active = true;
		}
	}


	/// <summary>
	/// Expects at least five entries, in the order of icons 0 to 4. A zero amount shows "-", and
	/// fewer entries make the List indexer throw.
	/// </summary>
	public void SetResourceList(Transform root, List<long> resource_list)
	{
		m_ui_container[root]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);
		m_ui_container[root]["food_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 1);
		m_ui_container[root]["wood_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 2);
		m_ui_container[root]["rock_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 3);
		m_ui_container[root]["roal_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 4);
		m_ui_container[root]["gold_lb"].text = resource_list[0] != 0 ? Util.LongValueToString(resource_list[0], 1) : "-" ;
		m_ui_container[root]["food_lb"].text = resource_list[1] != 0 ? Util.LongValueToString(resource_list[1], 1) : "-" ;
		m_ui_container[root]["wood_lb"].text = resource_list[2] != 0 ? Util.LongValueToString(resource_list[2], 1) : "-" ;
		m_ui_container[root]["rock_lb"].text = resource_list[3] != 0 ? Util.LongValueToString(resource_list[3], 1) : "-" ;
		m_ui_container[root]["roal_lb"].text = resource_list[4] != 0 ? Util.LongValueToString(resource_list[4], 1) : "-" ;
	}

	/// <summary>
	/// Same layout as the long overload, but reads each Resource's m_own.
	/// </summary>
	public void SetResourceList(Transform root, List<Resource> resource_list)
	{
		m_ui_container[root]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);
		m_ui_container[root]["food_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 1);
		m_ui_container[root]["wood_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 2);
		m_ui_container[root]["rock_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 3);
		m_ui_container[root]["roal_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 4);
		m_ui_container[root]["gold_lb"].text = resource_list[0].m_own != 0 ? Util.LongValueToString(resource_list[0].m_own, 1) : "-" ;
		m_ui_container[root]["food_lb"].text = resource_list[1].m_own != 0 ? Util.LongValueToString(resource_list[1].m_own, 1) : "-" ;
		m_ui_container[root]["wood_lb"].text = resource_list[2].m_own != 0 ? Util.LongValueToString(resource_list[2].m_own, 1) : "-" ;
		m_ui_container[root]["rock_lb"].text = resource_list[3].m_own != 0 ? Util.LongValueToString(resource_list[3].m_own, 1) : "-" ;
		m_ui_container[root]["roal_lb"].text = resource_list[4].m_own != 0 ? Util.LongValueToString(resource_list[4].m_own, 1) : "-" ;
	}

	public void view_collect_tax_page(Hashtable map)
	{
		m_page_tab.SetTab(m_ui_container["collect_tax_page"].transform);
		// A map with "chat" gets the gem title tab instead of the page button bar.
		if (map.ContainsKey("chat")) {
			m_ui_container["collect_tax_page"]["gem_title_root"].SetTab();
		} else {
			m_ui_container["collect_tax_page"]["page_status"].SetTab();	
		}

		if (map.Contains("status")) status = (int)map["status"];

		// idx and cache_report_list are read even outside REPORT status, so the map must always
		// carry them; unboxing a missing idx throws.
		int idx = (int)map["idx"];
		List<ReportBrief> cache_report_list = (List<ReportBrief>)map["cache_report_list"];

		string page_name = "collect_tax_page";

		if (status == SYSTEM_MAIL_STATUS.REPORT) {
			if (!IsLastPageBtnShouldShow(idx, cache_report_list)) {
				SetLastPageBtn(page_name, false);
			} else {
				SetLastPageBtn(page_name, true);	
			}
			if (!IsNextPageBtnShouldShow(idx, cache_report_list)) {
				SetNextPageBtn(page_name, false);
			} else {
				SetNextPageBtn(page_name, true);
			}
		} else {
			m_ui_container[page_name]["footer"]["report_delete_share_tab"].active = false;
		}

		m_ui_container[page_name]["mail_page_title"].text = DocmData.GetLabel(38347);
		m_ui_container[page_name]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);

		m_report_detail = (ReportDetail)map["ReportDetail"];
		// m_param must be a ReportParamTax, otherwise the cast throws.
		ReportParamTax tmp_report_param = (ReportParamTax)m_report_detail.m_param;

		m_ui_container[page_name]["tltle_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
		m_ui_container[page_name]["time_desc"].text = Util.GetMonthDayTime(m_report_detail.m_time);
		m_ui_container[page_name]["collect_tax_desc"].text = DocmData.GetEscLabel(38351, Util.LongValueToString(tmp_report_param.m_resource_list[(int)RESOURCE.GOLD], 1));

		m_ui_container[page_name]["gold_lb"].text = Util.LongValueToString(tmp_report_param.m_resource_list[(int)RESOURCE.GOLD], 1);
		m_ui_container[page_name]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);

		List<Transform> t = new List<Transform>();
		// One row is made per entry and ranked as i + 1, so the list is shown in its given order.
		// The player text reads as "(alliance nick)name".
		m_collect_tax_obj.Instantiate(tmp_report_param.m_tax_rank_list.Count, ref t, true);
		for (int i = 0; i < tmp_report_param.m_tax_rank_list.Count; ++i) {
			TaxRank tax_rank = tmp_report_param.m_tax_rank_list[i];
			m_ui_container[t[i]]["rank_desc"].text = (i + 1).ToString();
			m_ui_container[t[i]]["player_desc"].text = "("+ tax_rank.m_al_nick +")"+ tax_rank.m_uname;
			m_ui_container[t[i]]["resource_desc"].text = Util.LongValueToString(tax_rank.m_gold_num, 1);
		}
		UiUtil.SetWidgetUpDown(m_ui_container["collect_tax_page"]["report_status_scroll_view"]["have_report_status"]["info_root"].transform, m_ui_container["collect_tax_page"]["report_status_scroll_view"]["have_report_status"]["tax_list_root"].transform, 5, true);
		m_collect_tax_scroll_view.UpdateView();
	}

	/// <summary>
	/// Reuses ReportParamTax like the collect-tax page but with a different description label,
	/// shows the gold with a leading minus, and adds the king's block.
	/// </summary>
	public void view_tollage_page(Hashtable map)
	{
		m_page_tab.SetTab(m_ui_container["tollage_page"].transform);
		// This tab is set unconditionally and then set again just below, so a "chat" map ends on
		// the gem title tab.
		m_ui_container["tollage_page"]["page_status"].SetTab();
		if (map.ContainsKey("chat")) {
			m_ui_container["tollage_page"]["gem_title_root"].SetTab();
		} else {
			m_ui_container["tollage_page"]["page_status"].SetTab();	
		}

		if (map.Contains("status")) status = (int)map["status"];

		int idx = (int)map["idx"];
		List<ReportBrief> cache_report_list = (List<ReportBrief>)map["cache_report_list"];

		string page_name = "tollage_page";
		
		if (status == SYSTEM_MAIL_STATUS.REPORT) {
			if (!IsLastPageBtnShouldShow(idx, cache_report_list)) {
				SetLastPageBtn(page_name, false);
			} else {
				SetLastPageBtn(page_name, true);	
			}
			if (!IsNextPageBtnShouldShow(idx, cache_report_list)) {
				SetNextPageBtn(page_name, false);
			} else {
				SetNextPageBtn(page_name, true);
			}
		} else {
			m_ui_container[page_name]["footer"]["report_delete_share_tab"].active = false;
		}

		m_report_detail = (ReportDetail)map["ReportDetail"];
		ReportParamTax tmp_report_param = (ReportParamTax)m_report_detail.m_param;

		m_ui_container[page_name]["mail_page_title"].text = DocmData.GetLabel(38347);
		m_ui_container[page_name]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);
		m_ui_container[page_name]["collect_tax_desc"].text = DocmData.GetEscLabel(38350, Util.LongValueToString(tmp_report_param.m_resource_list[(int)RESOURCE.GOLD], 1));

		m_ui_container[page_name]["tltle_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
		m_ui_container[page_name]["time_desc"].text = Util.GetMonthDayTime(m_report_detail.m_time);
		m_ui_container[page_name]["king_info_root"]["king_avatar_icon"].icon = DataUtil.GetIconName(ICON_TYPE.PLAYER, tmp_report_param.m_king_avatar);
		m_ui_container[page_name]["king_info_root"]["king_name_desc"].text = DataUtil.GetFullUserName(tmp_report_param.m_king_name, tmp_report_param.m_ksid, tmp_report_param.m_king_alnick, true);
		
		// Without VIP, the icon is hidden and the name moves 40 units left of
		// tollage_king_name_label. Otherwise the name returns to that stored position, so a reused
		// page does not keep the shift.
		if (tmp_report_param.m_king_vip_level == 0) {
			m_ui_container[page_name]["king_info_root"]["king_vip_icon"].active = false;
			m_ui_container[page_name]["king_info_root"]["king_name_desc"].transform.localPosition = new Vector3(tollage_king_name_label.x -40, tollage_king_name_label.y, tollage_king_name_label.z);
		} else {
			m_ui_container[page_name]["king_info_root"]["king_name_desc"].transform.localPosition = tollage_king_name_label;
			UiUtil.SetVipLevelIcon(m_ui_container[page_name]["king_info_root"]["king_vip_icon"].transform, (int)tmp_report_param.m_king_vip_level, true, false);
		}
		string throne_alocation = string.Empty;
		DocmBaseData.World throne_data = default(DocmBaseData.World);
		// If no world matches m_throne_sid, the location stays empty.
		if (DocmData.TryGetWorldById(tmp_report_param.m_throne_sid, ref throne_data)) {
			throne_alocation = throne_data.svr_name;
		}
		m_ui_container[page_name]["king_info_root"]["king_desc"].text = DocmData.GetEscLabel(38352, throne_alocation);
		Coord c = Util.IntToCoord(tmp_report_param.m_king_pos);
		// The escape label takes its parameters joined by "&", here server id, x and y, the same
		// form used for report positions below.
		string king_text = tmp_report_param.m_sid + "&" + c.m_x + "&" + c.m_y; 
		
		m_ui_container[page_name]["king_info_root"]["king_pos_desc"].text = DocmData.GetEscLabel(86, king_text);

		m_ui_container[page_name]["gold_lb"].text = "-" + Util.LongValueToString(tmp_report_param.m_resource_list[(int)RESOURCE.GOLD], 1);
		m_ui_container[page_name]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);

		m_tollage_scroll_view.UpdateView();
	}

	private bool IsLastPageBtnShouldShow(int idx, List<ReportBrief> cache_report_list)
	{
		// This hides the previous button only at the first index.
		if (idx == 0) return false;
		return true;
	}

	private bool IsNextPageBtnShouldShow(int idx, List<ReportBrief> cache_report_list)
	{
		// For a 3-entry list, idx 2 hides the next button; a single-entry list hides both buttons.
		if (idx == cache_report_list.Count - 1) return false;
		return true;
	}

	// 顯示報告頁
	// [Arg] : map The hash table params.
	// [Ret] :void yield return
	public IEnumerator view_report_page(Hashtable map)
	{
		m_page_tab.SetTab(m_ui_container["report_page"].transform);

		if (map.ContainsKey("status"))  status = (int)map["status"];

		if (status == SYSTEM_MAIL_STATUS.REPORT) {
			m_report_top_tab_status.SetTab(m_ui_container["report_page"]["page_status"].transform);

			int idx = (int)map["idx"];
			List<ReportBrief> cache_report_list = (List<ReportBrief>)map["cache_report_list"];

			string page_name = "report_page";

			// This repeats the first and last index checks of the helpers above inline.
			if (idx == 0) {
				SetLastPageBtn(page_name, false);
			} else {
				SetLastPageBtn(page_name, true);	
			}
			if (idx == cache_report_list.Count - 1) {
				SetNextPageBtn(page_name, false);
			} else {
				SetNextPageBtn(page_name, true);
			}
		} else {
			m_report_top_tab_status.SetTab(m_ui_container["report_page"]["gem_title_root"].transform);
		}

		// Pooled items and the layout list from the previous report are released before new items
		// are added.
		m_item_pool.ReturnItems();
		
		m_need_trans_list.Clear();
		// Fresh parameter objects are made for every report so SetReportParam fills clean ones;
		// the tribe battle also uses ReportParamAggression.
		m_report_param_aggression  			= new ReportParamAggression();
		m_report_param_dispatch  			= new ReportParamDispatch();
		m_report_param_scout				= new ReportParamScout();
		m_report_param_hero_attack 			= new ReportParamDragonAttack();
		m_report_param_tribe_battle			= new ReportParamAggression();
		m_report_param_hero_dispose 		= new ReportParamDragonDispose();
		m_report_param_throne_state 		= new ReportParamThroneState();
		// Without "ReportDetail", the previous m_report_detail is drawn again.
		if (map.ContainsKey("ReportDetail"))  m_report_detail = (ReportDetail)map["ReportDetail"];
		if (m_report_detail.m_category == (int)REPORT_CATEGORY.REPORT_CATEGORY_ACITVITY) {
			m_is_active = true;
		} else {
			m_is_active = false;
		}

		//set detail params
		SetReportParam();
		// Invalid results skip the display-type switch entirely. Display types not listed below
		// add no detail items.
		if (ReportModel.IsInvalidReport(m_report_detail.m_result)) {
			SetReportInvaildDetail();
		} else {
			switch (m_report_detail.m_display_type) {
				// 攻擊成功
				case REPORT_DISPLAY_TYPE.ATTACK:
				case REPORT_DISPLAY_TYPE.RALLY_WAR:	
				case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
				case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
				SetAttackSuccessDetail();
				break;
				case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
				SetAttackIdolSuccessDetail();
				break;
				case REPORT_DISPLAY_TYPE.BATTLE:
				SetAttackBattleDetail();
				break;
				// 攻擊叢林部落
				case REPORT_DISPLAY_TYPE.TRIBE:
				SetAttackTribleDetail();
				break;
				case REPORT_DISPLAY_TYPE.SCOUT_CITY:	
				case REPORT_DISPLAY_TYPE.SCOUT_WILD:	
				case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
				case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
				case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
				case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
				// Activity reports take the scout-other layout, all other reports the scouted
				// layout.
				if (!m_is_active) {
					SetScoutedDetail();
				} else {
					SetScoutOtherDetail();	
				}
				break;
				case REPORT_DISPLAY_TYPE.REINFORCE:
				SetReinforceDetail();
				break;
				case REPORT_DISPLAY_TYPE.THRONE_REINFORCE:
				SetThroneReinforceDetail();
				break;
				// 士兵運送報告
				case REPORT_DISPLAY_TYPE.TRANSPORT:
				SetTransportDetail();
				break;
				// 佔領時出現
				case REPORT_DISPLAY_TYPE.OCCUPY:
				SetOccupyDetail();
				break;
				case REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT:
				SetHeroCollectDetail();
				break;
				case REPORT_DISPLAY_TYPE.DRAGON_FIGHT:
				SetHeroAttackDetail();
				break;
				// 聯盟幫忙
				case REPORT_DISPLAY_TYPE.RALLY_REINFORCE:
				SetRallyReinforceDetail();
				break;
				// 分配
				case REPORT_DISPLAY_TYPE.DRAGON_ASSIGN:
				SetHeroAssignDetail();
				break;
				//郡主
				case REPORT_DISPLAY_TYPE.THRONE_DISPATCH:
				SetThroneDispatch();
				break;
				// 英雄釋放與返回
				case REPORT_DISPLAY_TYPE.DRAGON_RELEASE:
				case REPORT_DISPLAY_TYPE.DRAGON_KILLED:
				SetHeroDisposeDetail();
				break;
				case REPORT_DISPLAY_TYPE.CAMP://阵营战
				SetCampReportDetail();
				break;
				case REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT:
				SetThroneStateDetail();
				break;
			}
		}
		

		// Runs after every detail setter has added its items to m_need_trans_list, so the layout
		// covers all of them.
		SetNeedTransUpDown();
		m_report_page_camera_view.UpdateView();
		
		yield break;
	}


	private void SetThroneStateDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();
		m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
	}

	private void SetCampReportDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();
		// Army items appear only for a NoInvalid result, while the footer tab is the same either
		// way.
		if (m_report_detail.m_result == REPORT_INVALID_REASON.NoInvalid) {
			SetCampReinforceKnightInfoItem();
			SetCampArmyInfoItemContent();
		}

		m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
	}


	// this is for special dispatch scene
	private void SetThroneDispatch()
	{
		SetTitleContent();
		SetHeroAssignStatus();
		SetReinforceKnightInfoItem();
		SetArmyInfoItemContent();
		m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
	}

	private void SetHeroAssignDetail()
	{
		SetTitleContent();
		SetHeroAssignStatus();
		SetReinforceKnightInfoItem();
		SetArmyInfoItemContent();
		switch(m_report_detail.m_result)
		{
			// 沒有報名英雄
			case REPORT_INVALID_REASON.NoHero:
			m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
			break;
			default: 
				m_report_footer_tab.SetTab(m_ui_container["other_report_tab"].transform);
				break;
		}
	}

	private void SetHeroAssignStatus()
	{
		Transform trans = null;
		// The pooled item is registered in m_need_trans_list so SetNeedTransUpDown places it with
		// the others.
		trans = m_item_pool.AddItem("hero_info_item");
		m_need_trans_list.Add(trans);
		NGUITools.SetActive(trans.gameObject, true);
		m_ui_container[trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38371);
		if (m_report_param_dispatch.m_dragon.m_has_dragon) {
			m_ui_container[trans]["item_icon"].icon = m_report_param_dispatch.m_dragon.m_icon_name;
			m_ui_container[trans]["item_num_desc"].text = m_report_param_dispatch.m_dragon.m_name;
			m_ui_container[trans]["dragon_lv_desc"].text = DocmData.GetEscLabel(28139, m_report_param_dispatch.m_dragon.m_level.ToString());
			m_ui_container[trans]["no_hero_desc"].active = false;
		} else {
			m_ui_container[trans]["no_hero_desc"].text = DocmData.GetLabel(38301);
			m_ui_container[trans]["no_hero_desc"].active = true;
			m_ui_container[trans]["hero_item"].active = false;
		}
		// Child positions are computed only after the text and visibility are set.
		CalChildTransPos(trans);
	}

	private void SetHeroDisposeDetail()
	{
		SetTitleContent();
		// Alliance mail gets the alliance footer; every other status gets the hero footer.
		if (status == SYSTEM_MAIL_STATUS.ALLIANCE) {
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		} else {
			m_report_footer_tab.SetTab(m_ui_container["report_hero_tab"].transform);
		}
	}

	// 設定資源圖報告頁
	// [Desc]: 設定佔領的資源報告頁
	// [Arg] : map 參數Hash
	// [Ret] :void yield return
	public IEnumerator view_resource_page(Hashtable map)
	{
		m_resource_report_list = new List<ResourceReport>();
		m_page_tab.SetTab(m_ui_container["resource_page"].transform);
		m_ui_container["resource_page"]["page_status"].SetTab();
		m_detail_report_list = (DetailReportList)map["m_detail_report_list"];
		m_new_report_num = (int)map["new_report"];
		int idx = (int)map["idx"];
		List<ReportBrief> cache_report_list = (List<ReportBrief>)map["cache_report_list"];
		string page_name = "resource_page";
		if (!IsLastPageBtnShouldShow(idx, cache_report_list)) {
			SetLastPageBtn(page_name, false);
		} else {
			SetLastPageBtn(page_name, true);	
		}
		if (!IsNextPageBtnShouldShow(idx, cache_report_list)) {
			SetNextPageBtn(page_name, false);
		} else {
			SetNextPageBtn(page_name, true);
		}
		m_resource_report_list = ReportModel.GetOccupyReportList(m_detail_report_list);
		List<long> id_list = new List<long>();
		for (int i = 0; i < m_resource_report_list.Count; ++i ) {
			id_list.Add(m_resource_report_list[i].m_id);
		}
		// Every report loaded for the list is marked read as soon as the page opens.
		ReportModel.DetailReportListRead(SYSTEM_MAIL_TYPE.RESOURCE, id_list, true);
		m_ui_container["resource_page"]["mail_page_title"].text = DocmData.GetLabel(38144);
		m_ui_container["resource_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38206);
		List<string> tran_name_list = new List<string>();
		tran_name_list.Add("detail_report_bg_icon");
		for (int i = 0; i < m_resource_report_list.Count; ++i ) {
			tran_name_list.Add("report_list_item");
		}
		// For example, 20 loaded reports out of an m_sum of 35 give 22 names: the header, 20 items
		// and the drag item.
		if (m_resource_report_list.Count < m_detail_report_list.m_sum) {
			tran_name_list.Add("drag_item");
		}
		m_resource_report_item.SetItemListByMaxIdx(tran_name_list, true, false, null, true);
		yield break;
	}

	// [Desc]: 設定報告頁的Transform參數
	// [Arg] : trans 物件
	// [Arg] : idx 參數
	// [Ret] :void 
	private void SetResourceValue(Transform trans, int idx)
	{
		// The index is shifted down by one, so slot 1 maps to m_resource_report_list[0], matching
		// the header placed first in the name list.
		idx--;
		if (trans.name.Equals("detail_report_bg_icon")) {
			m_ui_container[trans]["detail_report_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 6);
		} else if (trans.name.Equals("drag_item")) {
			// This looks up the page-level drag item and hides it once every report is loaded.
			if (m_resource_report_list.Count == m_detail_report_list.m_sum) {
				m_ui_container["resource_page"]["drag_item"].active = false;
			}
		} else {
			ResourceReport report = m_resource_report_list[idx];
			// The item's name gains the index and report id ahead of its old name, so later name
			// checks on it no longer see a bare item name.
			trans.name = Util.AddParam(idx) + Util.AddParam(report.m_id) + trans.name;
			// The first m_new_report_num reports get the new marker; with 3 new, indices 0 to 2
			// are marked.
			if (idx < m_new_report_num) {
				m_ui_container[trans]["report_new_root"].active = true;
			} else {
				m_ui_container[trans]["report_new_root"].active = false;
			}
			m_ui_container[trans]["tltle_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(report.m_id));
			m_ui_container[trans]["time_desc"].text = Util.GetMonthDayTime(report.m_time);
			m_ui_container[trans]["target_desc"].text = DocmData.GetEscLabel(43, report.m_source_wild_level + "&" + report.m_source_wild_name);
			m_ui_container[trans]["target_pos"].text = DocmData.GetEscLabel(86, report.m_target_server_id + "&" + report.m_target_coord.m_x + "&" + report.m_target_coord.m_y);
			if (report.m_result == REPORT_INVALID_REASON.NoInvalid) {
				m_ui_container[trans]["valid_status_root"].active = true;
				// Nest targets show a gem count instead of resources. A non-nest report with a
				// null resource list selects neither tab.
				if (report.m_target_wild_type == WILD_KIND.NEST) { // 若為巨龍試煉宮
					m_ui_container[trans]["valid_status_root"]["gems_info_item"].SetTab();
					m_ui_container[trans]["gems_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 43);
					m_ui_container[trans]["gems_lb"].text = report.m_gems_num != 0 ? Util.LongValueToString(report.m_gems_num, 1) : "-" ;
				} else if (report.m_resource_list != null) {
					m_ui_container[trans]["valid_status_root"]["resource_info_item"].SetTab();
					SetResourceList(trans, report.m_resource_list);
				}
				m_ui_container[trans]["invalid_status_root"].active = false;
			} else {
				m_ui_container[trans]["valid_status_root"].active = false;
				m_ui_container[trans]["invalid_status_root"].active = true;
				m_ui_container[trans]["content_lb"].text = report.m_result_desc;
			}
			// 若無道具獎勵，則隱藏獎勵欄
			if (report.m_has_reward) {
				m_ui_container[trans]["reward_info_root"].active = true;
				float scale_size = 94;
				ObjInstantian prefab_obj = new ObjInstantian();
				List<Transform> t = new List<Transform>();
				prefab_obj.Init(m_ui_container[trans]["reward_item_list"].transform, scale_size, 1, 1, false);
				List<Reward> m_reward_list = new List<Reward>();
				// Regular rewards come first, followed by the extra rewards, in one row.
				m_reward_list.AddRange(report.m_reward_list);
				m_reward_list.AddRange(report.m_extra_reward_list);
				prefab_obj.Instantiate(m_reward_list.Count, ref t, true);
				for (int i = 0; i < m_reward_list.Count; ++i) {
					UITransform u = new UITransform(t[i]);
					RewardUtil.SetReward(u["reward_item_icon"].transform, m_reward_list[i], true, false, true);
					u["reward_name_desc"].text = m_reward_list[i].m_name;
					u["reward_num_desc"].text = DocmData.GetEscLabel(48, m_reward_list[i].m_num.ToString());
				}
				Transform a = m_ui_container[trans]["result_status_root"].transform;
				Transform b = m_ui_container[trans]["reward_info_root"].transform;
				UiUtil.SetBackgroundHeight(m_ui_container[trans]["reward_info_root"]["reward_item_list"].transform, m_ui_container[trans]["reward_info_root"]["bg"].transform, 0, 0);
				// The reward block is sized to its items before being placed relative to the
				// result block.
				UiUtil.SetWidgetUpDown(a, b, 5, true);
			} else {
				m_ui_container[trans]["reward_info_root"].active = false;
			}
			Transform bottom_trans = m_ui_container[trans]["info_root"].transform;
			Transform bottom_bg_trans = m_ui_container[trans]["bg"].transform;
			// After content is set, the background is resized to the info root, pinned at (1, 3,
			// 0), and the widget is placed against it.
			UiUtil.SetBackgroundHeight(bottom_trans, bottom_bg_trans, 40, 5);
			bottom_bg_trans.localPosition = new Vector3(1, 3, 0);
			UiUtil.SetWidgetUpDown(m_ui_container[trans]["bg"].transform, m_ui_container[trans]["widget"].transform, 0, true);
		}
	}

	// [Desc]: 添加更多報告
	// [Arg] : 無
	// [Ret] :void 
	public static void AddMoreReport()
	{
		// Sends an empty parameter table to the Report controller's action_add_more_report.
		MsgManager.Broadcast(MsgHelper.Action("Report", "action_add_more_report"), new Hashtable());
	}

	// [Desc]: 報告拖拉狀態(拉中）
	// [Arg] : 無
	// [Ret] :void 
	public void ReportDragStatus()
	{
		// Only the first active drag item gets the label; ReportReleaseStatus is the same loop
		// with a different label.
		List<Transform> trans_list = m_resource_report_item.GetTransfromList();
		for (int i = 0; i < trans_list.Count; ++i) {
			Transform trams = trans_list[i];
			if (trams.name.Contains("drag_item")) {
				if (trams.gameObject.activeSelf)
				{
					m_ui_container[trams]["drag_desc"].text = DocmData.GetLabel(38206);
					break;
				}
			}
		}
	}

	// [Desc]: 報告拖拉狀態(放開、可更新)
	// [Arg] : 無
	// [Ret] :void 
	public void ReportReleaseStatus()
	{
		List<Transform> trans_list = m_resource_report_item.GetTransfromList();
		for (int i = 0; i < trans_list.Count; ++i) {
			Transform trams = trans_list[i];
			if (trams.name.Contains("drag_item")) {
				if (trams.gameObject.activeSelf)
				{
					m_ui_container[trams]["drag_desc"].text = DocmData.GetLabel(38173);
					break;
				}
			}
		}
	}

	// [Desc]: 立即新增報告腳本重設
	// [Arg] : ref_data, 有refresh_flag 及 detail_report_list 參數
	// [Ret] : void
	private void view_add_more_report(Hashtable hash_param)
	{
		bool refresh_flag = (bool)hash_param["refresh_flag"];
		// When refresh_flag is false nothing changes. A refresh neither marks the new reports read
		// nor changes m_new_report_num.
		if (refresh_flag) {
			m_ui_container["resource_page"]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38166);
			m_detail_report_list = (DetailReportList)hash_param["detail_report_list"];
			m_resource_report_list = ReportModel.GetOccupyReportList(m_detail_report_list);
			List<string> tran_name_list = new List<string>();
			tran_name_list.Add("detail_report_bg_icon");
			for (int i = 0; i < m_resource_report_list.Count; ++i ) {
				tran_name_list.Add("report_list_item");
			}
			if (m_resource_report_list.Count < m_detail_report_list.m_sum) {
				tran_name_list.Add("drag_item");
			}
			m_resource_report_item.SetItemListByMaxIdx(tran_name_list, false, false, null, true);
		}
	}

	//===士兵運輸報告===
	private void view_transport_page(Hashtable hash_param)
	{
		m_page_tab.SetTab(m_ui_container["transport_page"].transform);
		m_detail_report_list = (DetailReportList)hash_param["m_detail_report_list"];
		m_new_report_num = (int)hash_param["new_report"];
		// Unlike the resource page, status is taken from the map when present.
		if (hash_param.ContainsKey("status"))  status = (int)hash_param["status"];
		string page_name = "transport_page";
		m_ui_container[page_name]["page_status"].SetTab();
		List<string> p = new List<string>();


		int idx = (int)hash_param["idx"];
		List<ReportBrief> cache_report_list = (List<ReportBrief>)hash_param["cache_report_list"];
		
		if (!IsLastPageBtnShouldShow(idx, cache_report_list)) {
			SetLastPageBtn(page_name, false);
		} else {
			SetLastPageBtn(page_name, true);	
		}
		if (!IsNextPageBtnShouldShow(idx, cache_report_list)) {
			SetNextPageBtn(page_name, false);
		} else {
			SetNextPageBtn(page_name, true);
		}
		List<long> id_list = new List<long>();
		// The transport list uses the detail list's own entries directly, with no occupy
		// filtering.
		for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; ++i ) {
			id_list.Add(m_detail_report_list.m_report_detail_list[i].m_id);
		}
		ReportModel.DetailReportListRead(SYSTEM_MAIL_TYPE.TRANSPORT, id_list, true);
		p.Add("detail_report_bg_icon");
		for (int i = 0; i < m_detail_report_list.m_report_detail_list.Count; ++i) {
			p.Add("report_list_item");
		}
		// A drag item is added while fewer reports are loaded than m_sum, as on the resource page.
		if (m_detail_report_list.m_report_detail_list.Count < m_detail_report_list.m_sum) {
			p.Add("drag_item");
		}
		m_ui_container[page_name]["drag_item"]["drag_desc"].text = DocmData.GetLabel(38206);
		m_transport_list.SetItemListByMaxIdx(p, true, false, null,  true);
		m_ui_container[page_name]["mail_page_title"].text = DocmData.GetLabel(23018);
	}

	#endregion
}
