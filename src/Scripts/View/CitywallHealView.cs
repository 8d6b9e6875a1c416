/*
 * Runs the popup for healing wounded city wall troops. The player picks a count with a slider or a
 * typed number, and the popup shows the unit's info, its resource rows, the heal time and the gem
 * cost for that count. view_init registers the two heal-button tabs, and view_open reads brief,
 * detail and space from its table before filling the top info and the first requirement list.
 * After that, each slider change re-fetches the detail from CityWallModel and redraws up to six
 * resource rows. The close button hides the popup and asks the Citywall view to reopen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CitywallHealView : WindowBaseView
{
	UIPlayTween play_tween;
	GameObject resource_list_obj;
	/// <summary>
	/// Taken from the optional "cur_status" open parameter. It is passed back as "train_status" on
	/// close and as "cur_status" to the wounded-detail view.
	/// </summary>
	int m_cur_status = 0;
	CityWallDetail m_troop_detail;
	CityWallBrief m_brief;
	CityWallSpace  m_space;
		
	TabGroup tab_requirements_status_group = new TabGroup();
	TabGroup tab_heal_btn_status_group = new TabGroup();
	
	string resource_item_name = "resource_item";
	InstantianObjList m_resource_list_inst = new InstantianObjList();
	/// <summary>
	/// Widget names passed to m_ui_container.Prepare in view_init, ahead of any later lookup by
	/// name.
	/// </summary>
	private string[] needAddWidgetObj = new string[]{"cannot_heal_tab","can_heal_tab","resource_list_panel","resource_list","item_icon_root","top_info","short_input","slider_bar","time_left","meet_status_root","guide_status_root", "pop_window_frame"};

	public override void view_init(Hashtable map)
	{
		play_tween = m_trans.GetComponent<UIPlayTween>();

		m_ui_container.Prepare (needAddWidgetObj);


		tab_heal_btn_status_group.AddTab(m_ui_container["cannot_heal_tab"].transform);
		tab_heal_btn_status_group.AddTab(m_ui_container["can_heal_tab"].transform);
	


	}

	/// <summary>
	/// Both "brief" and "detail" must be present, or the popup is never shown. m_brief is stored
	/// before the detail check, so it can change even when opening stops there.
	/// </summary>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		if (!hash_param.ContainsKey("brief"))
		{
			yield break;
		}
		m_brief = (CityWallBrief)hash_param["brief"];
		if (!hash_param.ContainsKey("detail"))
		{
			yield break;
		}
		if (hash_param.ContainsKey("cur_status"))
		{
			m_cur_status = (int)hash_param["cur_status"];
		}
		m_troop_detail = (CityWallDetail)hash_param["detail"];

		Util.SetActive(m_trans, true);
		play_tween.Play(true);
		
		IconCtrl.LoadIcon (m_ui_container ["pop_window_frame"] ["paper_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 32), false);
		
		m_space = (CityWallSpace)hash_param["space"];
		
		SetCitywallBasicInfo(m_brief, m_troop_detail);
		SetRequirementsStatus();
	}

	/// <summary>
	/// Plays the open tween in reverse, or hides the root directly when there is no tween.
	/// </summary>
	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	/// <summary>
	/// Hides the popup the same way as view_close, then broadcasts an open of the Citywall view
	/// with re_position false and the stored status.
	/// </summary>
	IEnumerator view_close_btn(Hashtable map)
	{
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		Hashtable hash_table = new Hashtable();
		hash_table.Add("re_position", false);
		hash_table.Add("train_status", m_cur_status);
		MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_table);
		yield break;
	}

	/// <summary>
	/// The map must hold "troop_id" as a boxed int, because the cast unboxes it.
	/// </summary>
	IEnumerator view_stats_btn(Hashtable map)
	{
		int troop_id = (int)map["troop_id"];
		Hashtable hash_table = new Hashtable();
		hash_table.Add("troop_id", troop_id);
		hash_table.Add("cur_status", m_cur_status);
		MsgManager.Broadcast(MsgHelper.Action("CitywallWoundedDetail", "action_open"), hash_table);
		yield break;
	}

	IEnumerator view_train_btn(Hashtable map)
	{
		yield break;
	}

	/// <summary>
	/// Each label is a localized prefix from DocmData plus a value. strong_lb is hidden when
	/// m_strong_vs is empty, but weak_lb stays visible either way.
	/// </summary>
	private void SetCitywallBasicInfo(CityWallBrief brief, CityWallDetail detail)
	{
		m_ui_container["top_info"]["item_icon_btn"]["item_icon_sp"].icon = brief.m_icon_name;
		m_ui_container["top_info"]["title_lb"].text = brief.m_name;
		m_ui_container["top_info"]["type_lb"].text = DocmData.GetLabel(24001) + detail.m_attribute.m_category_desc;
		m_ui_container["top_info"]["foce_lb"].text = DocmData.GetLabel(24005) + detail.m_attribute.m_force;
		m_ui_container["top_info"]["strong_lb"].text = DocmData.GetLabel(24003) + detail.m_attribute.m_strong_vs;
		if (string.IsNullOrEmpty(detail.m_attribute.m_strong_vs)) {
			m_ui_container["top_info"]["strong_lb"].active = false;
		} else {
			m_ui_container["top_info"]["strong_lb"].active = true;
		}
		m_ui_container["top_info"]["weak_lb"].text = DocmData.GetLabel(24004) + detail.m_attribute.m_weak_vs;
	}

	void SetRequirementsStatus()
	{
		SetResourceRequirementList();
	}


	/// <summary>
	/// First pass: the first requirement that is both a limit and type 3 ends the search. If its id
	/// is 0 or 1 and that resource's upkeep exceeds its production, the default count is cut to 95
	/// percent.
	/// </summary>
	void SetResourceRequirementList()
	{
		float perc = 1.0f;
		for (int i = 0, imax = m_troop_detail.m_requirement.Count; i < imax; i++)
		{
			Requirement r = m_troop_detail.m_requirement[i];
			if (r.m_is_the_limit && r.m_type == 3) {
				if (r.m_id == 1 || r.m_id == 0) {
					if (ResourceModel.GetTotalUpkeep(r.m_id) > ResourceModel.GetTotalProduction(r.m_id)) {
						perc = 0.95f;
					}
				}
				break;
			}
		}

		// Caps the count at the number owned, which changes the shared detail object. For example,
		// a max of 200 with 150 owned becomes 150.
		if (m_troop_detail.m_max_train_num > m_brief.m_own) {
			m_troop_detail.m_max_train_num = m_brief.m_own;
		}

		// Selects the status tab by the city's remaining space.
		if (m_space.m_left > 0) {
			m_ui_container["can_heal_status"].SetTab ();
		} else {
			m_ui_container["cityfull_tab_status"].SetTab ();
		}


		// The slider is reset before the input and slider callbacks are wired up.
		m_ui_container["slider_bar"].sliderValue = 0;
		tab_heal_btn_status_group.SetTab(m_ui_container["can_heal_tab"].transform);
		m_ui_container["short_input"].inputCallBack = new EventDelegate.Callback(TrainInputOverCallBack);
		m_ui_container["slider_bar"].sliderCallBack = new EventDelegate.Callback(OnTrainSliderChange);
		m_ui_container["short_input"].clickable = true;

		// Truncating cast: 150 * 0.95 = 142.5 gives 142. The result is then raised to at least 1
		// and capped at m_max_population_num.
		int num = (int)(m_troop_detail.m_max_train_num * perc);

		if (num <= 0) {
			num = 1;
		}
		if (num > m_troop_detail.m_max_population_num) {
			num = m_troop_detail.m_max_population_num;
		}
		m_ui_container["short_input"]["num_lb"].text = Util.LongValueToCommaString(num);
		if (m_troop_detail.m_max_population_num > 0) {
			// Slider position is the count's share of the population cap, for example 142 / 300 ≈
			// 0.473.
			m_ui_container["slider_bar"].sliderValue = num * 1.0f / m_troop_detail.m_max_population_num;
		} else {
			m_ui_container["slider_bar"].sliderValue = 0;
		}
		// Turns the slider back into a count (round(300 * 0.473) = 142), writes the input, and
		// redraws rows through UpdateResourceRequirementList before the full redraw below.
		OnTrainSliderChange();

		
		m_ui_container["resource_list"].active=true;
		int index = 1;
		// Reads back the count written to num_lb above, parsed from its comma form.
		index = (int)Util.CommaStringToLongValue(m_ui_container["short_input"]["num_lb"].text);
		int rendered_item_count = 0;
		bool needInstantBtn = false;
		// Only type 3 requirements get rows here. Slots are filled in order by
		// rendered_item_count, so the n-th type 3 requirement uses slot n no matter where it sits
		// in the list.
		for (int i = 0; i < m_troop_detail.m_requirement.Count; i++)
		{
			Requirement r = m_troop_detail.m_requirement[i];
			string ui_name = Util.AddParam(rendered_item_count) + resource_item_name;

			if (r.m_type == 3) {

			
				UITransform item = m_ui_container["resource_list"][ui_name] as UITransform;
				item.active = true;
				if (r.m_is_the_limit)
				{
					item["lack_resources_tab"].active = false;
					item["have_resources_tab"].active = false;
					item["limit_resources_tab"].active = true;
					item["limit_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}
				else if (r.m_meeted)
				{
					item["lack_resources_tab"].active = false;
					item["limit_resources_tab"].active = false;
					item["have_resources_tab"].active = true;
					item["have_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}
				else
				{
					// A single unmet requirement that is not a limit is enough to show the
					// disabled instant-heal button.
					needInstantBtn = true;
					item["have_resources_tab"].active = false;
					item["limit_resources_tab"].active = false;
					item["lack_resources_tab"].active = true;
					item["lack_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}

				item["icon_sp"].icon = r.m_icon_name;
				// Shows the per-unit requirement times the count, for example 50 * 142 = 7,100.
				item["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToString((r.m_require * index), 1);
                UiUtil.SetWidgetLeftRight(item["requirement_item_status"].transform, item["need_desc"].transform, padding_between: 0f, abs_right: true);
				rendered_item_count++;
			}
		}

		if (needInstantBtn)
		{
			m_ui_container["instant_heal_status"]["instant_heal_btn"].active = false;
			m_ui_container["instant_heal_status"]["can_not_instant_heal_btn"].active = true;
		}
		else
		{
			m_ui_container["instant_heal_status"]["instant_heal_btn"].active = true;
			m_ui_container["instant_heal_status"]["can_not_instant_heal_btn"].active = false;
		}
		
		
		// There are six row slots, and those past the rendered count are hidden.
		for (int i = rendered_item_count; i < 6; i++)
		{
			string ui_name = Util.AddParam(i) + resource_item_name;
			m_ui_container["resource_list"][ui_name].active = false;
		}
		
		
		
		
		
	}

	/// <summary>
	/// Redraws the rows for a chosen count. Unlike the first pass, it covers types 3 and 6, and it
	/// sets neither each row's icon nor the row's own active flag.
	/// </summary>
	void UpdateResourceRequirementList( int num)
	{
		int rendered_item_count = 0;
		// Replaces the detail object with a fresh one from the model, so the check below uses the
		// model's m_max_train_num, not the owned-count cap applied earlier.
		m_troop_detail = CityWallModel.GetCityWallWoundedDetail(m_troop_detail.m_id);
		bool needInstantBtn = false;
		for (int i = 0; i < m_troop_detail.m_requirement.Count; i++)
		{
			Requirement r = m_troop_detail.m_requirement[i];
			if (num > m_troop_detail.m_max_train_num)
			{
				// Only counts above m_max_train_num make the model recompute a requirement's met
				// state for that count.
				r = CityWallModel.UpdateRequirementMeet(r, num);
			}
			string ui_name = Util.AddParam(rendered_item_count) + resource_item_name;
			
			if (r.m_type == 3 || r.m_type == 6) {
				
				
				
			
				UITransform item = m_ui_container["resource_list"][ui_name] as UITransform;
				if (r.m_is_the_limit)
				{
					item["lack_resources_tab"].active = false;
					item["have_resources_tab"].active = false;
					item["limit_resources_tab"].active = true;
					item["limit_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}
				else if (r.m_meeted)
				{
					item["lack_resources_tab"].active = false;
					item["limit_resources_tab"].active = false;
					item["have_resources_tab"].active = true;
					item["have_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}
				else
				{
					needInstantBtn = true;
					item["have_resources_tab"].active = false;
					item["limit_resources_tab"].active = false;
					item["lack_resources_tab"].active = true;
					item["lack_resources_tab"]["icon_lb"].text = Util.LongValueToString(r.m_own, 1);
				}

				item["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToString((r.m_require * num), 1);
                UiUtil.SetWidgetLeftRight(item["requirement_item_status"].transform, item["need_desc"].transform, padding_between: 0f, abs_right: true);
				rendered_item_count++;
			}
		}
		if (needInstantBtn)
		{
			m_ui_container["instant_heal_status"]["instant_heal_btn"].active = false;
			m_ui_container["instant_heal_status"]["can_not_instant_heal_btn"].active = true;
		}
		else
		{
			m_ui_container["instant_heal_status"]["instant_heal_btn"].active = true;
			m_ui_container["instant_heal_status"]["can_not_instant_heal_btn"].active = false;
		}
		for (int i = rendered_item_count; i < 6; i++)
		{
			string ui_name = Util.AddParam(i) + resource_item_name;
			m_ui_container["resource_list"][ui_name].active = false;
		}
	}

	/// <summary>
	/// Builds a sort key where lower means earlier. Unmet requirements drop by 10000, then each
	/// type adds an offset: 6 → 0, 3 → -1, 7 and 31 → -2, 8 → -3, 9 → -5, 0 → -6, others 0. For
	/// example, an unmet type 3 gives -10001.
	/// </summary>
	private int GetRequireDisplayOrder(Requirement req)
	{
		int order = 0;
		if (!req.m_meeted)
		{
			order -= 10000;
		}
		
		switch ((int)req.m_type)
		{
		case 6:
		{
			break;
		}
		case 3:
		{
			order -= 1;
			break;
		}
		case 7:
		case 31:
		{
			order -= 2;
			break;
		}
		case 8:
		{
			order -= 3;
			break;
		}
		case 9:
		{
			order -= 5;
			break;
		}
		case 0:
		{
			order -= 6;
			break;
		}
		}
		return order;
	}

	private void TrainInputOverCallBack()
	{
		string num = m_ui_container["short_input"].text;

		// Strips commas through a long round-trip, so "1,500" becomes "1500".
		num = Util.CommaStringToLongValue(num).ToString ();

		int count = 0;
		if (string.IsNullOrEmpty(num))
		{
			num = "0";
		}
		// Parsing fails only past int range (for example "3000000000"), and then the count falls
		// back to m_max_train_num.
		if (!int.TryParse(num, out count))
		{
			count = m_troop_detail.m_max_train_num;
		}

		if (count < 1)
		{
			count = 1;
		}

		// Clamped to the range 1 to m_max_population_num. For example, 1500 with a cap of 1000
		// gives 1000 and slider value 1.0.
		if (count > m_troop_detail.m_max_population_num) {
			count = m_troop_detail.m_max_population_num;
		}

		float slider_value = 0;
		if (m_troop_detail.m_max_population_num > 0) {
			slider_value = count * 1.0f / m_troop_detail.m_max_population_num;
		}
		m_ui_container["slider_bar"].sliderValue = slider_value;
		
		// Rewrites the input that fired the callback with the clamped, comma-formatted count.
		UIInput.current.value = Util.LongValueToCommaString(count);

		m_ui_container["time_left"]["time_lb"].text = Util.SecToDHMS(CityWallModel.GetRealHealTime(m_troop_detail.m_id,count));
	}

	/// <summary>
	/// Maps the slider to a count, for example round(300 * 0.5) = 150, then refreshes the input,
	/// heal time, heal tab, rows and gem cost.
	/// </summary>
	void OnTrainSliderChange()
	{
		float val = m_ui_container["slider_bar"].sliderValue;

		int num = Mathf.RoundToInt(m_troop_detail.m_max_population_num * val);

		if (num == 0) {
			num = 1;
		}

		// When the population cap is 0, the count forced up to 1 is clamped back to 0. That is the
		// only way to reach the cannot_heal tab below.
		if (num > m_troop_detail.m_max_population_num) {
			num = m_troop_detail.m_max_population_num;
		}
		m_ui_container["short_input"].input.value = Util.LongValueToCommaString(num);

		m_ui_container["time_left"]["time_lb"].text = Util.SecToDHMS(CityWallModel.GetRealHealTime(m_troop_detail.m_id, num));

		if (num == 0)
		{
			tab_heal_btn_status_group.SetTab(m_ui_container["cannot_heal_tab"].transform);
		}
		else
		{
			tab_heal_btn_status_group.SetTab(m_ui_container["can_heal_tab"].transform);
		}

		UpdateResourceRequirementList(num);
		UpdateGemLabel (num);
	}

	/// <summary>
	/// Asks the model for the gem cost of healing cur_num troops and shows it comma-formatted.
	/// </summary>
	void UpdateGemLabel(int cur_num) {
		int gemCount = CityWallModel.GetHealGems (m_troop_detail.m_id, cur_num);
		m_ui_container ["gem_num"] ["gem_lb"].text = Util.LongValueToCommaString (gemCount);
	}
}
