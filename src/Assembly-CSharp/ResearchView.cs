/*
 * Drives a research screen with three pages (a category list, a per-category tech tree and a
 * single tech's detail), shown one at a time through m_page_tabs. Each view_ method receives a
 * Hashtable from a message broadcast and rebuilds its page from that data; the pages do not query
 * each other. Countdowns run as one-second InvokeRepeating timers that read shared fields such as
 * m_cur_research_action, m_detail_end_time and m_researching_tech_end_time. When a countdown
 * reaches zero, the timer broadcasts the matching action so the page is reopened with fresh data.
 * view_close cancels every timer, returns pooled tree items and destroys the loaded tree prefab.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResearchView : BuildingBaseView {
	/// <summary>
	/// Folder prefix for tech tree prefabs; LoadTechTreeRoot appends the category-tagged name
	/// "tech_tree_root" to it.
	/// </summary>
	const string m_tech_prefab_path = "prefab/ui/ui_research_tree/";
	protected UIPlayTween m_play_tween;

	/// <summary>
	/// Filled by view_research_list_page and read by SetTechTypeItem, which relies on it holding
	/// one entry per instantiated list item.
	/// </summary>
	List<ResearchCategoryBrief> m_tech_type_list;

	public InstantianObjList m_tect_type_ui_list = new InstantianObjList();
	protected TabGroup m_page_tabs = new TabGroup();
	protected TabGroup m_tech_tree_tab = new TabGroup();
	/// <summary>
	/// Holds the six detail status roots, so only one of them is visible at a time;
	/// view_open_research_detail picks which one.
	/// </summary>
	protected TabGroup m_detail_page_status_tabs = new TabGroup();

	ObjInstantian m_require_list;
	ObjInstantian m_reward_list;

	List<ResearchBrief> m_tech_list;
	CameraView m_economics_camera_view;
	CameraView m_wall_camera_view;
	CameraView m_troop_camera_view;
	CameraView m_concent_camera_view;
	CameraView m_tech_tree_camera_view;

	/// <summary>
	/// Set on every list page open; UpdateResearchListPage only advances the progress bar while it
	/// is true.
	/// </summary>
	bool m_is_researching;
	/// <summary>
	/// Remembered so that timer callbacks can re-request the detail page for the same tech when a
	/// countdown ends.
	/// </summary>
	int m_cur_tech_id;
	/// <summary>
	/// Pool of tech tree item instances; InitTechTreeItem returns all items before refilling, so
	/// reopening the tree reuses instances instead of stacking new ones.
	/// </summary>
	ObjInstantian m_tech_tree_item_inst = new ObjInstantian();
	/// <summary>
	/// Current research action, copied from the list page data; SetResearchingProgressBar reads its
	/// end time, cost and help fields on every tick.
	/// </summary>
	ActionDetail m_cur_research_action = new ActionDetail();

	public override void view_init(Hashtable map) {
		base.view_init(map);
		m_ui_container.Prepare(
			"gem_num_desc", "research_list_page", "research_tree_page", "research_detail_page",
			"construction_icon", "tree_page_title_desc", "research_list_panel", "research_list_root",
			"economics_tech_tree_scroll_view", "wall_tech_tree_scroll_view", "troop_tech_tree_scroll_view",
			"detail_page_title_desc", "detail_tech_icon", "detail_tech_info_desc", "require_list_root",
			"reward_list_root", "top_info", "require_info_root", "reward_info_root",
			"requirements_met_status", "researching_other_status", "lack_resources_status",
			"lack_rely_status", "concent_scroll_view",
			"selected_frame", "research_level_progress_bar", "tech_tree_use_item_root",
			"have_researching_top_left_pos", "no_researching_top_left_pos");

		// Two templates: a single split_bg header row and the repeated research_list_item row used
		// for each category.
		List<InstantianObjList.Item> model_list = new List<InstantianObjList.Item>();
		model_list.Add(new InstantianObjList.Item{ m_name = "split_bg", m_line_num = 1 });
		model_list.Add(new InstantianObjList.Item{ m_name = "research_list_item", m_line_num = 1 });
		m_tect_type_ui_list.Init(m_ui_container["research_list_panel"].transform, m_ui_container["research_list_panel"]["research_list_root"].transform,
			                         model_list, InstantianObjList.ScrollDirection.Vertical, false, 1);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_page_tabs.AddTab(m_ui_container["research_list_page"].transform);
		m_page_tabs.AddTab(m_ui_container["research_tree_page"].transform);
		m_page_tabs.AddTab(m_ui_container["research_detail_page"].transform);

		m_tech_tree_tab.AddTab(m_ui_container["economics_tech_tree_scroll_view"].transform);
		m_tech_tree_tab.AddTab(m_ui_container["wall_tech_tree_scroll_view"].transform);
		m_tech_tree_tab.AddTab(m_ui_container["troop_tech_tree_scroll_view"].transform);

		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["requirements_met_status"].transform);
		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["researching_other_status"].transform);
		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["lack_resources_status"].transform);
		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["lack_rely_status"].transform);
		// The last two status roots are registered even though they are not in the Prepare list
		// above; the detail page selects them for the upgrading and max-level cases.
		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["research_upgrading_status_root"].transform);
		m_detail_page_status_tabs.AddTab(m_ui_container["research_detail_page"]["max_level_status_root"].transform);

		m_require_list = new ObjInstantian();
		m_require_list.Init(m_ui_container["require_list_root"].transform, 68, 0, 1, false);
		m_reward_list = new ObjInstantian();
		m_reward_list.Init(m_ui_container["reward_list_root"].transform, 68, 0, 1, false);

		m_concent_camera_view = new CameraView();
		m_concent_camera_view.Init(m_ui_container["concent_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_tech_tree_camera_view = new CameraView();
		m_tech_tree_camera_view.Init(m_ui_container["research_tree_page"]["tech_tree_scroll_view"].transform, CameraView.ScrollDirection.Vertical);


	
		string tech_tree_use_item_prefab_path = "prefab/ui/ui_use_item/research_status_root";
		// The "use item" panel is loaded once here and pooled; SetResearchTreeDetail hides its
		// root each time the tree opens.
		m_tech_tree_item_inst.Init(m_ui_container["tech_tree_use_item_root"].transform,(GameObject) ResourceManager.Load(tech_tree_use_item_prefab_path), 0, 0, 1);
	}

	public override IEnumerator view_open(Hashtable map) {
		UiUtil.SetClickable(transform, true);
		m_ui_container[this.m_trans].active = true;
		if (m_play_tween != null) {
			m_play_tween.Play(true);
		}
		// The unboxing cast requires map to hold an int under "page_status". A value of 2 opens
		// the detail page and 0 opens the list page; any other value broadcasts nothing, so the
		// view opens without filling a page.
		int page_status = (int)map["page_status"];
		if (page_status == 2) {
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_open_research_detail"), map);
		} else if (page_status == 0) {
			MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_list_page"), map);			
		}
		yield break;
	}
	
	
	void view_research_list_page(Hashtable map) {
		m_page_tabs.SetTab(m_ui_container["research_list_page"].transform);

		Hashtable param = new Hashtable();
		param.Add("page_trans", m_ui_container["research_list_page"].transform);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), param);

		// Prefixing string.Empty makes the int concatenate as text.
		m_ui_container["gem_num_desc"].text = string.Empty + (int)map["gems"];

		m_is_researching = (bool)map["is_researching"];
		Transform selected_frame = m_ui_container["selected_frame"].transform;
	

		// The list panel's top_left anchor moves to one of two marker positions, so the category
		// list shifts down to make room when the researching banner is shown.
		if (m_is_researching) {
			m_ui_container["research_list_page"]["researching_info_root"].active = true;
			m_ui_container["research_list_panel"]["top_left"].transform.position = m_ui_container["have_researching_top_left_pos"].transform.position;
		} else {
			m_ui_container["research_list_page"]["researching_info_root"].active = false;
			m_ui_container["research_list_panel"]["top_left"].transform.position = m_ui_container["no_researching_top_left_pos"].transform.position;
		}

		m_tech_type_list = (List<ResearchCategoryBrief>)map["tech_type_list"];
		List<Transform> transList = new List<Transform>();
		// The header row is placed first and the list is cleared afterwards. This leaves transList
		// holding only the category rows, so index i in the loop below matches
		// m_tech_type_list[i].
		m_tect_type_ui_list.GopInstantiate(1, ref transList, 0, true);
		transList.Clear();
		m_tect_type_ui_list.GopInstantiate(m_tech_type_list.Count, ref transList, 1);
		for (int i = 0; i < transList.Count; i++) {
			SetTechTypeItem(transList[i], i);
		}

		if (m_is_researching) {
			// Only read when is_researching is true, so the map needs "cur_research_action" only
			// in that case.
			m_cur_research_action = (ActionDetail)map["cur_research_action"];
			ActionParamResearch param_research = (ActionParamResearch)m_cur_research_action.m_param;
			ResearchBrief rb = ResearchModel.GetResearchBrief(param_research.m_id);
			m_ui_container["research_list_page"]["researching_info_root"]["icon"].icon = rb.m_icon_name;
			// This lookup works because SetTechTypeItem renames each row by prefixing its category
			// tag. The selected frame is then reparented under the anim_root of the row for the
			// category being researched.
			string item_name = Util.AddParam(rb.m_category) + "research_list_item";
			ResourceManager.LoadAnimation(m_ui_container[selected_frame].transform, "animation/CamlanThrone-ef01", null);
			m_ui_container[selected_frame].parent = m_ui_container[item_name]["anim_root"].transform;
			SetResearchingProgressBar();
			// Cancelling first keeps repeated page opens from stacking several one-second timers.
			CancelInvoke("UpdateResearchListPage");
			InvokeRepeating("UpdateResearchListPage", 1, 1);
		} else {
			m_ui_container[selected_frame].active = false;
		}
	}
	
	void SetResearchingProgressBar() {
		// Time left is clamped at zero, so an overdue action shows a full bar and a zero countdown
		// rather than a negative one.
		long research_left_time = m_cur_research_action.m_time_end - TimerManager.GameTime();
		if (research_left_time < 0) research_left_time = 0;
		int research_free_time = DataUtil.GetFreeInstantTime();
		
		// If the free instant time covers what remains, the bar turns purple and only the free
		// button shows. For example, 300 free seconds with 200 left gives the free status.
		if (research_free_time >= research_left_time) {
			m_ui_container["researching_info_root"]["speed_up_status"].active = false;
			m_ui_container["researching_info_root"]["free_status"].active  = true;
			m_ui_container["researching_info_root"]["help_status"].active  = false;
			m_ui_container["researching_progress_bar"]["fg_sp"].sprite = "progressbar_purple";
		} else {
			m_ui_container["researching_progress_bar"]["fg_sp"].sprite = "progressbar_green";
			// The help button replaces speed-up only when the player is in an alliance and the
			// action has no help count and no source alliance recorded.
			if (AllianceModel.HasJoin() && m_cur_research_action.m_total_can_help == 0 && m_cur_research_action.m_source_alliance_id == 0) {
				m_ui_container["researching_info_root"]["speed_up_status"].active = false;
				m_ui_container["researching_info_root"]["free_status"].active  = false;
				m_ui_container["researching_info_root"]["help_status"].active  = true;
			} else {
				m_ui_container["researching_info_root"]["speed_up_status"].active = true;
				m_ui_container["researching_info_root"]["free_status"].active  = false;
				m_ui_container["researching_info_root"]["help_status"].active = false;
			}
		}
		
		// The fraction is elapsed over total time. With m_time_cost 600 and 150 seconds left, the
		// value is (600 - 150) / 600 = 0.75.
		m_ui_container["researching_info_root"]["researching_progress_bar"].sliderValue = (float)(m_cur_research_action.m_time_cost - research_left_time) / (float)m_cur_research_action.m_time_cost;
		m_ui_container["researching_info_root"]["researching_progress_bar"].text = Util.SecToDHMS(research_left_time);

		// The guide check runs last, so it overrides whichever button was chosen above and hides
		// all three while the bar and time still update.
		if (GuideModel.IsGuideing()) {
			m_ui_container["researching_info_root"]["speed_up_status"].active = false;
			m_ui_container["researching_info_root"]["free_status"].active  = false;
			m_ui_container["researching_info_root"]["help_status"].active  = false;
		}
	}

	/// <summary>
	/// One-second tick started by view_research_list_page. It stops itself once the list page or
	/// its researching banner is hidden, so the timer never updates a page that is not shown.
	/// </summary>
	void UpdateResearchListPage() {
		if (!m_ui_container["research_list_page"].active || !m_ui_container["researching_info_root"].active) {
			CancelInvoke("UpdateResearchListPage");
			return;
		}

		if (m_is_researching) {
			long time_left = m_cur_research_action.m_time_end - TimerManager.GameTime();
			if (time_left <= 0) {
				CancelInvoke("UpdateResearchListPage");
				// At expiry the list page action is re-broadcast, so the controller supplies fresh
				// data (for example is_researching false) and the page is rebuilt.
				MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_list_page"), new Hashtable());
				return;
			}
			SetResearchingProgressBar();
		}
	}

	void view_fake_btn(Hashtable map) {
		m_ui_container["[1]tech_tree_root"]["[1]tech_item"]["researching_status"].active = true;
	}
	
	/// <summary>
	/// Rebuilds the detail page for one tech from a ResearchDetail. The status and layout are
	/// chosen by m_level versus m_top_level and by m_research_status. It may start one of two
	/// timers, RefreshDetailTimeLeft or UpdateResearchUpgradingTime, that reopen this page when
	/// time runs out.
	/// </summary>
	void view_open_research_detail(Hashtable map) {
		m_ui_container[this.m_trans].active = true;
		m_page_tabs.SetTab(m_ui_container["research_detail_page"].transform);

		ResearchDetail detail = (ResearchDetail)map["tech_detail"];
		m_cur_tech_id = detail.m_id;

		m_ui_container["research_level_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, detail.m_level + "&" + detail.m_top_level);
		// For level 3 of 10, the bar shows 3 * 1.0 / 10 = 0.3; the multiply by 1.0 avoids integer
		// division.
		m_ui_container["research_level_progress_bar"].sliderValue = (float)(detail.m_level * 1.0 / detail.m_top_level);

		// Status 7 is also the case that selects lack_rely_status below, and here it shows the
		// tech icon greyed.
		if (detail.m_research_status == 7) {
			m_ui_container["basic_info_root"]["top_info"]["detail_tech_icon"].color  = Color.gray;
		} else {
			m_ui_container["basic_info_root"]["top_info"]["detail_tech_icon"].color  = Color.white;
		}

		if (detail.m_need_show_level_buff) {
			m_ui_container["basic_info_root"]["top_info"]["buff_desc_root"].active = true;
			// A non-zero bonus type wraps the value in label 5; otherwise the raw number is shown.
			string cur_buff_value = detail.m_cur_level_bonus_type != 0 ?  DocmData.GetEscLabel(5, detail.m_cur_level_buff_value.ToString()) : detail.m_cur_level_buff_value.ToString();
			string next_level_buff_value = detail.m_next_level_bonus_type != 0 ?  DocmData.GetEscLabel(5,detail.m_next_level_buff_value.ToString()) : detail.m_next_level_buff_value.ToString();
			m_ui_container["basic_info_root"]["top_info"]["buff_desc_root"]["cur_desc"].text = DocmData.GetEscLabel(18041, cur_buff_value);
			m_ui_container["basic_info_root"]["top_info"]["buff_desc_root"]["next_desc"].text = DocmData.GetEscLabel(18042, next_level_buff_value);
		} else {
			m_ui_container["basic_info_root"]["top_info"]["buff_desc_root"].active = false;
		}

		UITransform detail_trans = m_ui_container["research_detail_page"];
		detail_trans["detail_page_title_desc"].text = detail.m_name;
		detail_trans["detail_tech_icon"].icon = detail.m_icon_name;
		detail_trans["detail_tech_info_desc"].text = detail.m_desc;

		// Sizes the description background to fit the text that was just set, so this must follow
		// the text assignment.
		UiUtil.SetBackgroundHeight(detail_trans["detail_tech_info_desc"].transform, detail_trans["detail_tech_info_root"]["desc_bg"].transform);

		List<Transform> require_trans_list = new List<Transform>();
		m_require_list.Instantiate(detail.m_requirement.Count, ref require_trans_list, true);
		DataUtil.SetRequireListValues(require_trans_list, detail.m_requirement, true);

		// Buffs and item rewards share one instantiated list, so the count is their sum and
		// SetUpgradeRewardsListValues fills buffs and rewards into it together.
		int reward_num = detail.m_buff_list.Count + detail.m_reward_list.Count;
		List<Transform> reward_trans_list = new List<Transform>();
		m_reward_list.Instantiate(reward_num, ref reward_trans_list, true);
		DataUtil.SetUpgradeRewardsListValues(reward_trans_list, detail.m_buff_list, detail.m_reward_list);

		// At max level the requirement and reward sections and the next-level buff row are hidden.
		// The mastered text shows the current buff if there is one, otherwise a fixed label.
		if (detail.m_level == detail.m_top_level) {
			m_detail_page_status_tabs.SetTab(detail_trans["max_level_status_root"].transform);
			m_ui_container["basic_info_root"]["top_info"]["buff_desc_root"].active = false;
			detail_trans["require_info_root"].active = false;
			detail_trans["reward_info_root"].active = false;
			if (detail.m_need_show_level_buff) {
				string cur_buff_value = detail.m_cur_level_bonus_type != 0 ?  DocmData.GetEscLabel(5, detail.m_cur_level_buff_value.ToString()) : detail.m_cur_level_buff_value.ToString();
				detail_trans["max_level_status_root"]["mastered_plus_desc"].text = DocmData.GetEscLabel(18041, cur_buff_value);
			} else {
				detail_trans["max_level_status_root"]["mastered_plus_desc"].text = DocmData.GetLabel(38000);
			}
			UiUtil.SetWidgetUpDown(detail_trans["detail_tech_info_root"].transform, detail_trans["help_info_root"].transform, 10);
		} else {
			detail_trans["require_info_root"].active = true;
			detail_trans["reward_info_root"].active = true;
			// Status values not listed here leave the status tab as it was and only apply the
			// layout below.
			switch (detail.m_research_status) {
			case 0:
				m_detail_page_status_tabs.SetTab(detail_trans["requirements_met_status"].transform);
				detail_trans["requirements_met_status"]["gem_info"].text = Util.LongValueToCommaString(detail.m_gem_cost);
				DataUtil.SetBtnInnerInfo(detail_trans["requirements_met_status"]["gem_info"].transform);
				detail_trans["requirements_met_status"]["time_info"].text = Util.SecToDHMS(detail.m_upgrade_time);
				DataUtil.SetBtnInnerInfo(detail_trans["requirements_met_status"]["time_info"].transform);
				detail_trans["requirements_met_status"]["bound_time_info_root"]["basic_time_root"]["time_desc"].text = Util.SecToDHMS(detail.m_basic_upgrade_time);
				break;
			case 3:
			case 4:
				m_detail_page_status_tabs.SetTab(detail_trans["researching_other_status"].transform);
				if (detail.m_research_status == 4) {
					detail_trans["researching_other_status"]["lack_res_status"].active = true;
					detail_trans["researching_other_status"]["normal_status"].active = false;
				} else {
					detail_trans["researching_other_status"]["normal_status"].active = true;
					detail_trans["researching_other_status"]["lack_res_status"].active = false;
					detail_trans["researching_other_status"]["normal_status"]["gem_info"].text = Util.LongValueToCommaString(detail.m_gem_cost);
					DataUtil.SetBtnInnerInfo(detail_trans["researching_other_status"]["normal_status"]["gem_info"].transform);
				}
				// Time left is shown at once, because the timer started below first fires after
				// one second.
				detail_trans["researching_other_status"]["researching_time_desc"].text = Util.SecToDHMS(detail.m_end_time - TimerManager.GameTime());
				// Stored for RefreshDetailTimeLeft, which counts down against this field rather
				// than the detail object.
				m_detail_end_time = detail.m_end_time;
				InvokeRepeating("RefreshDetailTimeLeft", 1, 1);
				break;
			case 5:
				m_detail_page_status_tabs.SetTab(detail_trans["lack_resources_status"].transform);
				break;
			case 7:
				m_detail_page_status_tabs.SetTab(detail_trans["lack_rely_status"].transform);
				break;
			case 1:
				m_detail_page_status_tabs.SetTab(detail_trans["research_upgrading_status_root"].transform);
				SetUpgradingValue(detail);
				break;
			}
			// Each SetWidgetUpDown call places the second widget under the first; the order of the
			// calls builds the vertical stack from the info box down to help_info_root.
			UiUtil.SetWidgetUpDown(detail_trans["require_info_root"]["require_title"].transform, detail_trans["require_info_root"]["require_list_root"].transform);
			UiUtil.SetWidgetUpDown(detail_trans["reward_info_root"]["reward_title"].transform, detail_trans["reward_info_root"]["reward_list_root"].transform);
			// Status 1 hides requirements, so rewards are placed directly under the info box
			// instead of under the requirement block.
			if (detail.m_research_status == 1) {
				detail_trans["require_info_root"].active = false;
				UiUtil.SetWidgetUpDown(detail_trans["detail_tech_info_root"].transform, detail_trans["reward_info_root"].transform, 10);
			}
			else {
				UiUtil.SetWidgetUpDown(detail_trans["detail_tech_info_root"].transform, detail_trans["require_info_root"].transform, 10);
				UiUtil.SetWidgetUpDown(detail_trans["require_info_root"].transform, detail_trans["reward_info_root"].transform);
			}
			UiUtil.SetWidgetUpDown(detail_trans["reward_info_root"].transform, detail_trans["help_info_root"].transform, 10);
		}
		// Requires a bool under "re_pos"; timer callbacks send false so the scroll position is
		// kept on refresh.
		bool re_pos = (bool)map["re_pos"];
		m_concent_camera_view.UpdateView(re_pos);
	}
	
	
	/// <summary>
	/// Action shown on the upgrading status; SetConstructionTime replaces it with a fresh lookup by
	/// its own id on every call.
	/// </summary>
	ActionDetail m_action_detail;
	private void SetUpgradingValue (ResearchDetail detail)
	{
		// Seeds m_action_detail from the tech's action id, which SetConstructionTime needs for its
		// re-fetch.
		m_action_detail = ActionModel.GetActionDetail(detail.m_action_id, 4);
		SetConstructionTime(m_ui_container["research_detail_page"]["research_upgrading_status_root"].transform);
		this.CancelInvoke("UpdateResearchUpgradingTime");
		this.InvokeRepeating("UpdateResearchUpgradingTime",1,1);
	}
	
	/// <summary>
	/// Refreshes the upgrading countdown, bar and button choice under root. It returns true when
	/// the action is gone (id -1) or its time has run out, which tells the caller to stop ticking
	/// and reload.
	/// </summary>
	private bool SetConstructionTime(Transform root)
	{
		m_action_detail = ActionModel.GetActionDetail(m_action_detail.m_action_id, 0);
		if (m_action_detail.m_action_id == -1) {
			return true;
		}
		bool isFinish = false;
		long time_left = m_action_detail.m_time_end - TimerManager.GameTime();
		if (time_left <= 0)  {
			isFinish = true;
		}

		int free_time = DataUtil.GetFreeInstantTime();
		// Uses the same button rule as SetResearchingProgressBar: free, then help, then speed-up.
		if (free_time >= time_left) {
			m_ui_container[root]["speed_up_status_root"].active = false;
			m_ui_container[root]["free_status_root"].active  = true;
			m_ui_container[root]["help_status_root"].active  = false;
		} else if (AllianceModel.HasJoin() && m_action_detail.m_total_can_help == 0 && m_action_detail.m_source_alliance_id == 0) {
			m_ui_container[root]["speed_up_status_root"].active = false;
			m_ui_container[root]["free_status_root"].active  = false;
			m_ui_container[root]["help_status_root"].active  = true;
		} else {
			m_ui_container[root]["speed_up_status_root"].active = true;
			m_ui_container[root]["free_status_root"].active  = false;
			m_ui_container[root]["help_status_root"].active  = false;
		}
		m_ui_container[root]["span_time"]["time_desc"].text = Util.SecToDHMS(time_left);
		// With 600 total and 150 left, the bar shows 1 - 150 / 600 = 0.75.
		m_ui_container[root]["span_time"]["progress_bar"].sliderValue = 1 - (float)time_left / m_action_detail.m_time_cost;
		return isFinish;
	}
	
	private void UpdateResearchUpgradingTime()
	{
		// Cancelling here only stops later ticks; this tick still runs the update below.
		if (!m_ui_container["research_detail_page"]["research_upgrading_status_root"].active) {
			this.CancelInvoke("UpdateResearchUpgradingTime");
		}
		
		// On finish, the detail page is re-requested for the same tech, without repositioning, so
		// it shows the post-upgrade state.
		if (SetConstructionTime( m_ui_container["research_detail_page"]["research_upgrading_status_root"].transform)) {
			this.CancelInvoke("UpdateResearchUpgradingTime");
			Hashtable info_param = new Hashtable();
			info_param.Add("re_pos", false);
			info_param.Add("tech_id", m_cur_tech_id);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_research_detail"), info_param);
			return;
		}
	}
	
	public override IEnumerator view_close(Hashtable map) {
		// SetClickable returns a collider, which is re-enabled here so it stays active while the
		// rest of the view is made unclickable.
		BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
		if (max_box_collider != null) {
			max_box_collider.enabled = true;
		}
		// Cancels every pending invoke, including the list, detail, upgrading and tree timers.
		this.CancelInvoke ();
		m_tech_tree_item_inst.Clear ();
		if (m_last_tree_frame_tran != null) {
			// After DestroyImmediate Unity compares the field as null, so the next tree open loads
			// the prefab again.
			GameObject.DestroyImmediate(m_last_tree_frame_tran.gameObject);
		}
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		}

		ClearParam();
		
		yield break;
	}
	
	void view_back_btn(Hashtable map) {
	}

	void view_tree_back_btn(Hashtable map) {
		MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_list_page"), new Hashtable());
	}

	static BetterList<Transform> m_tech_item_pool = new BetterList<Transform>();

	/// <summary>
	/// Opening a category drops the previous tree prefab, so SetResearchTreeDetail loads the prefab
	/// matching the chosen category rather than refilling the old one.
	/// </summary>
	void view__d_research_list_item(Hashtable hash_param) {
		m_tech_tree_item_inst.ReturnAllItem();
		if (m_last_tree_frame_tran != null) {
			GameObject.DestroyImmediate(m_last_tree_frame_tran.gameObject);
		}
		SetResearchTreeDetail(hash_param);
	}

	/// <summary>
	/// Refreshing keeps the current tree root and only refills it with the new data.
	/// </summary>
	void view_refresh_tree_page(Hashtable hash_param) {
		SetResearchTreeDetail(hash_param);
	}

	bool m_repos;
	/// <summary>
	/// Tree item of the tech currently being researched, set by InitTechTreeItem, and watched by
	/// UpdateResearchingTechStatus until its end time.
	/// </summary>
	Transform m_researching_tech;
	long m_researching_tech_end_time;
	int m_researching_id;
	long m_detail_end_time;

	/// <summary>
	/// Requires "type_brief", "re_pos", "tech_list" and "last_oprate_tech_dic" in hash_param. The
	/// tree root is loaded only when none is held. If loading fails, filling is skipped and only
	/// the camera is updated.
	/// </summary>
	void SetResearchTreeDetail(Hashtable hash_param) {
		m_page_tabs.SetTab(m_ui_container["research_tree_page"].transform);
		// The pooled use-item panel starts hidden on every tree open.
		m_ui_container["tech_tree_use_item_root"].active = false;
		
		ResearchCategoryBrief brief = (ResearchCategoryBrief)hash_param["type_brief"];
		m_repos = (bool)hash_param["re_pos"];
		m_ui_container["tree_page_title_desc"].text = brief.m_desc;
		
		m_tech_list = (List<ResearchBrief>)hash_param["tech_list"];
		m_last_oprate_tech_dic = (Dictionary<int, int>) hash_param["last_oprate_tech_dic"];
		if(m_last_tree_frame_tran == null)
		{
			m_last_tree_frame_tran = LoadTechTreeRoot(brief.m_category);
		}
		if (m_last_tree_frame_tran != null) {
			FillTechTree(m_last_tree_frame_tran, m_tech_list, brief.m_category);
		}
		m_tech_tree_camera_view.UpdateView(m_repos);
	}

	/// <summary>
	/// Maps a research category to the id of the last tech used in it; FillTechTree shows that
	/// tech's name for the current category.
	/// </summary>
	public Dictionary<int, int> m_last_oprate_tech_dic = new Dictionary<int, int>();

	Transform m_last_tree_frame_tran;

	/// <summary>
	/// Instantiates the category's tree prefab under the tree scroll view, matching the scroll
	/// view's layer and resetting scale and position. It returns null if the prefab cannot be
	/// loaded.
	/// </summary>
	private Transform LoadTechTreeRoot(int category) {
		Transform item_root = m_ui_container["research_tree_page"]["tree_tab_root"]["tech_tree_scroll_view"].transform;
		string name = Util.AddParam(category) + "tech_tree_root";
		string prefabaddr = m_tech_prefab_path + name;
		GameObject root = ResourceManager.LoadInstantiate(prefabaddr);
		if (root == null) return null;
		Util.SetLayer(root, item_root.gameObject.layer);
		m_ui_container[root].parent = item_root;
		m_ui_container[root].transform.localScale = Vector3.one;
		m_ui_container[root].transform.localPosition = Vector3.zero;
		return root.transform;
	}
	
	/// <summary>
	/// One-second tick started by InitTechTreeItem. It stops if the researching item is missing or
	/// hidden, and it broadcasts a tree refresh once game time reaches the research end time.
	/// </summary>
	void UpdateResearchingTechStatus() {
		if (m_researching_tech == null || !m_ui_container[m_researching_tech].active) {
			CancelInvoke("UpdateResearchingTechStatus");
			return;
		}
		
		if (TimerManager.GameTime() >= m_researching_tech_end_time) {
			CancelInvoke("UpdateResearchingTechStatus");
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_tree_page"), new Hashtable());
			return;
		}
	}
	
	/// <summary>
	/// Connector lines are children of tech_tree_line_root whose names carry tech indices. The tech
	/// items themselves are filled over several frames by the InitTechTreeItem coroutine. Line
	/// states are set here in the same call, from each tech's unlock flag.
	/// </summary>
	private void FillTechTree(Transform item_root, List<ResearchBrief> list, int research_category) {
		
		Dictionary<string, Transform> line_item_map = new Dictionary<string, Transform>();
		Dictionary<string, Transform> common_line_item_map = new Dictionary<string, Transform>();
		Transform tech_tree_line_root = m_ui_container[item_root]["tech_tree_line_root"].transform;
		int line_index = 0;
		for(line_index = 0; line_index < tech_tree_line_root.childCount; line_index++) {
			Transform item_tran = tech_tree_line_root.GetChild(line_index);
			List<string> param_list = Util.GetParamList(item_tran.name);
			bool out_of_tech_num = false;
			foreach(string param in param_list) {
				// A line that refers to any tech index past the end of the list is hidden and
				// skipped. For example, with 5 techs, a line whose parameters include 5 is turned
				// off.
				if (int.Parse(param) >= list.Count) {
					m_ui_container[item_tran].active = false;
					out_of_tech_num = true;
					break;
				}
			}
			if (out_of_tech_num) continue;
			if (item_tran.name.EndsWith("line_item")) {
				line_item_map.Add(item_tran.name, item_tran);
			} else if (item_tran.name.EndsWith("line_item_common")) {
				// Shared lines start with unlock off because the loop below only ORs unlock flags
				// into them.
				m_ui_container[item_tran]["unlock_status"].active = false;
				common_line_item_map.Add(item_tran.name, item_tran);
			}
		}

		Hashtable t_hash_param = new Hashtable ();
		t_hash_param.Add ("item_root", item_root);
		t_hash_param.Add ("list", list);
		// Started by name, so the items can be spread across frames.
		StartCoroutine ("InitTechTreeItem", t_hash_param);

		for (int i = 0; i < list.Count; ++i) {
			ResearchBrief rb = list[i];
			string pair_name = Util.AddParam(i) + "line_item";
			if (line_item_map.ContainsKey(pair_name)) {
				m_ui_container[item_root]["tech_tree_line_root"][pair_name]["unlock_status"].active = rb.m_is_unlock;
				m_ui_container[item_root]["tech_tree_line_root"][pair_name]["lock_status"].active = !rb.m_is_unlock;
			}

			string common_line_key = Util.AddParam(i);
			// Only the first shared line whose key contains this tech's index is updated. Its
			// unlock state becomes active once any matching tech is unlocked, and lock_status is
			// always the opposite.
			foreach(string key in common_line_item_map.Keys) {
				if (key.Contains(common_line_key)) {
					m_ui_container[common_line_item_map[key]]["unlock_status"].active = m_ui_container[common_line_item_map[key]]["unlock_status"].active || rb.m_is_unlock;
					m_ui_container[common_line_item_map[key]]["lock_status"].active = !m_ui_container[common_line_item_map[key]]["unlock_status"].active;
					break;
				}
			}
		}

		// Hides the unused item slots in the prefab, from the list length up, and stops at the
		// first slot name that does not exist or at 100.
		for (int i = list.Count; i < 100; ++i) {
			string name = Util.AddParam(i) + "tech_item";
			if (m_ui_container[item_root][name] != null) {
				m_ui_container[item_root][name].active = false;
			} else {
				break;
			}
		}

		// The last-used tech's name shows only when the map has an entry for this category;
		// otherwise its status row is hidden.
		if (m_last_oprate_tech_dic.ContainsKey(research_category)) {
			ResearchBrief rb2 = ResearchModel.GetResearchBrief(m_last_oprate_tech_dic[research_category]);
			m_ui_container[item_root]["last_operate_research_status"]["last_operate_research_desc"].text = DocmData.GetEscLabel(18043, rb2.m_name);
		} else {
			m_ui_container[item_root]["last_operate_research_status"].active = false;
		}
	}
	
	/// <summary>
	/// Fills one category row and renames it with the category tag, which view_research_list_page
	/// later uses to find the row. An idx beyond the list only sets the shadow depth.
	/// </summary>
	private void SetTechTypeItem(Transform cur_trans, int idx) {
		if (idx < m_tech_type_list.Count) {
			ResearchCategoryBrief brief = m_tech_type_list[idx];
			cur_trans.name = Util.AddParam(brief.m_category) + cur_trans.name;
			m_ui_container[cur_trans].active = true;
			if (brief.m_can_research) { //解锁
				m_ui_container[cur_trans]["requirements_not_meet_tab"].active = false;
				m_ui_container[cur_trans]["requirements_meet_tab"]["tech_type_meet_name_desc"].text = brief.m_desc;
				m_ui_container[cur_trans]["requirements_meet_tab"]["tech_type_icon"].icon = brief.m_icon_name;
			} else { //未解锁
				m_ui_container[cur_trans]["requirements_meet_tab"].active = false;
				m_ui_container[cur_trans]["requirements_not_meet_tab"]["tech_type_meet_name_desc"].text = brief.m_desc;
				m_ui_container[cur_trans]["requirements_not_meet_tab"]["tech_type_not_meet_name_desc"].text = brief.m_not_meet_desc;
				m_ui_container[cur_trans]["requirements_not_meet_tab"]["tech_type_icon"].icon = brief.m_icon_name;
				m_ui_container[cur_trans]["arrow_sp"].active = false;
			}
		}
		UiUtil.SetShadowItemDepth(m_ui_container[cur_trans]["bg"].transform, idx);
	}
	
	/// <summary>
	/// One-second tick for the "researching another tech" countdown. It stops once that status is
	/// hidden. At zero it clears m_detail_end_time and reopens the detail page for m_cur_tech_id
	/// without repositioning.
	/// </summary>
	void RefreshDetailTimeLeft()
	{
		if (!m_ui_container["researching_other_status"].active) {
			CancelInvoke("RefreshDetailTimeLeft");
			return;
		}
		long time_left = m_detail_end_time - TimerManager.GameTime();
		if (time_left <= 0) {
			m_detail_end_time = 0;
			CancelInvoke("RefreshDetailTimeLeft");
			Hashtable info_param = new Hashtable();
			info_param.Add("re_pos", false);
			info_param.Add("tech_id", m_cur_tech_id);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open_research_detail"), info_param);
			return;
		}
		string time_left_desc = Util.SecToDHMS(m_detail_end_time - TimerManager.GameTime());
		m_ui_container["researching_other_status"]["researching_time_desc"].text = time_left_desc;
	}

	/// <summary>
	/// Scrolls the tree camera vertically to the tech's slot. The slot is found by the tech's index
	/// in the research brief list, so the matching tree must already be loaded.
	/// </summary>
	public void PreviewResearchItem(int item_id)
	{
		int category = ResearchModel.GetResearchCategory(item_id);
		CameraView camera;
		Transform root = m_ui_container["tech_tree_scroll_view"].transform;
		camera = m_tech_tree_camera_view;

		int index = ResearchModel.GetIndexInResearchBriefListByID(item_id);
		Transform tran = m_ui_container[root][Util.AddParam(index) + "tech_item"].transform;
		camera.LookAtVertical(tran);
	}

	/// <summary>
	/// Fills one pooled item per tech into the slots named by index. When m_repos is set, it yields
	/// at the end of a frame before items 10, 20, 30 and so on. For example, 35 techs are spread
	/// over four frames.
	/// </summary>
	public IEnumerator InitTechTreeItem(Hashtable hash_param) {
		m_tech_tree_item_inst.ReturnAllItem();
		Transform item_root = (Transform)hash_param ["item_root"];
		List<ResearchBrief> list = (List<ResearchBrief>)hash_param ["list"];

		for (int i = 0; i < list.Count; ++i) {
			if (i > 9 && 0 == i%10 && m_repos) {
				yield return new WaitForEndOfFrame ();
			}
			string item_name = Util.AddParam(i) + "tech_item";


			Transform item_tran = m_tech_tree_item_inst.AddItem();
			item_tran.parent = m_ui_container[item_root][item_name].transform;
			item_tran.localScale = Vector3.one;
			item_tran.localPosition = Vector3.zero;
			
			m_ui_container[item_tran].layer = m_ui_container[m_trans].layer;
			
			ResearchBrief rb = list[i];
			m_ui_container[item_tran]["tech_name_desc"].text = rb.m_name;
			m_ui_container[item_tran]["tech_icon"].icon = rb.m_icon_name;
			m_ui_container[item_tran]["tech_level_desc"].text = string.Empty + rb.m_level + "/" + rb.m_top_level;
			m_ui_container[item_tran]["progress_bar"].sliderValue = (float)rb.m_level / rb.m_top_level;
			m_ui_container[item_tran]["full_level_status"].active = false;
			m_ui_container[item_tran]["can_upgrade_status"].active = false;
			m_ui_container[item_tran]["lock_status"].active = false;
			m_ui_container[item_tran]["researching_status"].active = false;
			
			IconCtrl.LoadIcon(m_ui_container[item_tran]["bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 52), false);
			// The badge follows a fixed order: full level first, then locked, then researching,
			// then upgradable. So a maxed tech never shows the researching or lock state.
			if (rb.m_level == rb.m_top_level) {
				m_ui_container[item_tran]["full_level_status"].active = true;
				IconCtrl.LoadIcon(m_ui_container[item_tran]["full_level_status"]["full_level_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 51), false);
			} else if (!rb.m_is_unlock) {
				m_ui_container[item_tran]["lock_status"].active = true;
			} else if (rb.m_is_researching) {
				m_ui_container[item_tran]["researching_status"].active = true;
				IconCtrl.LoadIcon(m_ui_container[item_tran]["researching_status"]["researching_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 51), false);
				m_researching_tech = m_ui_container[item_tran].transform;
				m_researching_tech_end_time = rb.m_end_time;
				m_researching_id = rb.m_id;
				
				// Each researching item restarts the single watcher, so only the last researching
				// tech in the list is tracked.
				CancelInvoke("UpdateResearchingTechStatus");
				InvokeRepeating("UpdateResearchingTechStatus", 1, 1);
			} else {
				m_ui_container[item_tran]["can_upgrade_status"].active = true;
			}
			
			// selfActive reads the lock flag set just above, regardless of the parent's state, to
			// choose the mask.
			if (m_ui_container[item_tran]["lock_status"].selfActive) {
				UiUtil.SetLockMask(item_tran.transform);
			} else {
				UiUtil.SetUnLockMask(item_tran.transform);
			}
		}
		yield break;
	}
}
