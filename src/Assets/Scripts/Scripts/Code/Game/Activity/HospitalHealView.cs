/*
 * Runs the heal window for one kind of wounded troop. view_open takes the brief and detail that a
 * caller put in the parameter table, fills the header, then builds the resource requirement rows
 * and sets the first heal count. The count lives in two linked widgets, the comma-formatted
 * short_input and slider_bar, whose value is the count divided by m_max_population_num. Typing in
 * the input moves the slider. Moving the slider rewrites the input, the time label, the
 * requirement rows and the gem cost. Every callback reads m_troop_detail and m_brief, so view_open
 * must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HospitalHealView : WindowBaseView
{
	//--- Data ---
	private UIPlayTween play_tween = null;

	private GameObject resource_list_obj;

	/// <summary>
	/// Set only in view_open. UpdateResourceRequirementList later replaces it with what
	/// HospitalModel returns for the same id.
	/// </summary>
	private TroopDetail m_troop_detail;
	private TroopWoundedBrief m_brief;

	private TabGroup tab_requirements_status_group = new TabGroup();
	private TabGroup tab_heal_btn_status_group = new TabGroup();

	private string resource_item_name = "resource_item";

	private InstantianObjList m_resource_list_inst = new InstantianObjList();
	/// <summary>
	/// Widget names handed to m_ui_container.Prepare in view_init, before any of them is looked up.
	/// </summary>
	private string[] needAddWidgetObj = {"cannot_heal_tab", "can_heal_tab", "resource_list_panel", "resource_list", "item_icon_root", "top_info", "short_input", "slider_bar", "time_left", "meet_status_root", "guide_status_root", "pop_window_frame"};


	//--- Methods ---
	public override void view_init(Hashtable map)
	{
		play_tween = m_trans.GetComponent<UIPlayTween>();

		m_ui_container.Prepare(needAddWidgetObj);

		// 按钮状态
		tab_heal_btn_status_group.AddTab(m_ui_container["cannot_heal_tab"].transform);
		// The group holds exactly these two tabs, and SetTab picks one of them by its transform.
		tab_heal_btn_status_group.AddTab(m_ui_container["can_heal_tab"].transform);
	}

	//窗口打开
	public override IEnumerator view_open(Hashtable hash_param)
	{
		// Both "brief" and "detail" are required; if either is missing the coroutine ends before
		// SetActive, so the window stays hidden.
		if (!hash_param.ContainsKey("brief"))
			yield break;
		m_brief = (TroopWoundedBrief)hash_param["brief"];

		if (!hash_param.ContainsKey("detail"))
			yield break;
		m_troop_detail = (TroopDetail)hash_param["detail"];

		Util.SetActive(m_trans, true);

		if (play_tween != null) play_tween.Play(true);

		IconCtrl.LoadIcon(m_ui_container["pop_window_frame"]["paper_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE ,32), false);
		SetTroopBasicInfo(m_brief, m_troop_detail);
		// Runs after SetTroopBasicInfo and after the two fields are set, because the requirement
		// list reads m_troop_detail and m_brief.
		SetRequirementsStatus();
	}

	//窗口关闭
	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			// With no tween to play the hide animation, the window is deactivated directly.
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	// 退出按钮响应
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

		// Besides hiding itself, the close button asks the Hospital window to open again with
		// re_position set to false.
		Hashtable mapParam = new Hashtable();
		mapParam.Add("re_position", false);
		MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), mapParam);
		yield break;
	}
    IEnumerator view_stats_btn(Hashtable map)
    {
		// map must carry "troop_id" as a boxed int, otherwise the unboxing cast throws.
		int troop_id = (int)map["troop_id"];
		Hashtable mapParam = new Hashtable();
		mapParam.Add("troop_id", troop_id);
		MsgManager.Broadcast(MsgHelper.Action("HospitalWoundedDetail", "action_open"), mapParam);
        yield break;
    }
    //--- Coroutine ---

    //train按钮响应	
	IEnumerator view_train_btn(Hashtable map)
	{
		yield break;
	}

	//--- Logic for View ---
	void SetTroopBasicInfo(TroopWoundedBrief brief, TroopDetail detail)
	{
		m_ui_container["top_info"]["item_icon_btn"]["item_icon_sp"].icon = brief.m_icon_name;
		m_ui_container["top_info"]["title_lb"].text = brief.m_name;
		m_ui_container["top_info"]["type_lb"].text = DocmData.GetLabel(24001) + detail.m_attribute.m_category_desc;
		m_ui_container["top_info"]["foce_lb"].text = DocmData.GetLabel(24005) + detail.m_attribute.m_force;

		// Strategy troops take a different pair of labels and a blue strong-vs style, other troops
		// a green one. The style is set in both branches because the label is reused between
		// openings.
		if (detail.m_attribute.m_is_strategy == true)
		{
			// 局部部队
			m_ui_container["top_info"]["strong_lb"].text = DocmData.GetLabel(17047) + detail.m_attribute.m_strong_vs;
			UiUtil.SetLabelStyle(m_ui_container["top_info"]["strong_lb"].transform, LabelStyle.Blue24N);
			m_ui_container["top_info"]["weak_lb"].text = DocmData.GetLabel(17048) + detail.m_attribute.m_weak_vs;
		}
		else
		{
			// 一般部队
			m_ui_container["top_info"]["strong_lb"].text = DocmData.GetLabel(17003) + detail.m_attribute.m_strong_vs;
			UiUtil.SetLabelStyle(m_ui_container["top_info"]["strong_lb"].transform, LabelStyle.Green24N);
			m_ui_container["top_info"]["weak_lb"].text = DocmData.GetLabel(17004) + detail.m_attribute.m_weak_vs;
		}
	}

	void SetRequirementsStatus()
	{
		SetResourceRequirementList();
	}

	void SetResourceRequirementList()
	{
		
		// 判断当前的资源
		float time_rate = 1f;
		// Finds the first requirement that is both the limit and of type RES, then stops looking.
		// If that requirement is food or wood and upkeep of it exceeds production, the starting
		// count is scaled by 0.95. A limiting RES of any other kind leaves the rate at 1.
		for (int i = 0, icount = m_troop_detail.m_requirement.Count; i < icount; ++i)
		{
			Requirement requirement = m_troop_detail.m_requirement[i];
			if (requirement.m_is_the_limit && requirement.m_type == (int)NEED_POINT.RES)
			{
				if(requirement.m_id == (int)RESOURCE_TYPE.FOOD || (int)RESOURCE_TYPE.WOOD == requirement.m_id
					)
				{
					if(ResourceModel.GetTotalUpkeep(requirement.m_id) > ResourceModel.GetTotalProduction(requirement.m_id))
					{
						time_rate = 0.95f;
					}
				}
				break;
			}
		}
		
		// This mutates the TroopDetail passed in through the parameter table, so the cap to the
		// wounded count stays on that object. For example, 500 trainable with 320 wounded gives
		// 320.
		if(m_troop_detail.m_max_train_num > m_brief.m_own)
		{
			// 治疗数量不超过伤兵数量
			m_troop_detail.m_max_train_num = m_brief.m_own;
		}
		m_ui_container["slider_bar"].sliderValue = 0f;
		tab_heal_btn_status_group.SetTab(m_ui_container["can_heal_tab"].transform);
		// The callbacks are attached before the slider value is set below, and OnTrainSliderChange
		// is also called explicitly so the first state does not depend on whether setting the
		// value fires the callback.
		m_ui_container["short_input"].inputCallBack = TrainInputOverCallBack;
		m_ui_container["slider_bar"].sliderCallBack = OnTrainSliderChange;
		m_ui_container["short_input"].clickable = true;

		// 资源列表
		int train_num = (int)(m_troop_detail.m_max_train_num * time_rate);
		if (train_num <= 0) train_num = 1;
		m_ui_container["short_input"]["num_lb"].text = Util.LongValueToCommaString(train_num);
		// The slider is scaled against m_max_population_num, not the heal cap. For example, 304 of
		// 400 gives 0.76.
		m_ui_container["slider_bar"].sliderValue = (train_num * 1.0f / m_troop_detail.m_max_population_num);
		// Recomputes the count from the slider as round(400 × 0.76) = 304 and refreshes the input,
		// time, rows and gem label from it.
		OnTrainSliderChange();

		m_ui_container["resource_list"].active = true;
		int index = 1;
		// The count shown in num_lb is parsed back and used as the multiplier for each per-unit
		// requirement below.
		index = (int)Util.CommaStringToLongValue(m_ui_container["short_input"]["num_lb"].text);
		int j = 0;
		bool noKind = false;
		// Only RES requirements get a row. Each one takes the next free slot j, so rows are packed
		// even when other requirement types sit between them.
		for (int i = 0; i < m_troop_detail.m_requirement.Count; ++i)
		{
			Requirement requirement = m_troop_detail.m_requirement[i];

			// name
			string name = Util.AddParam(j) + resource_item_name;
			// resource
			if(requirement.m_type == (int)NEED_POINT.RES)
			{
				UITransform item_obj = m_ui_container["resource_list"][name];

				// A row shows one of three states: limit, met or lacking. Only the lacking state
				// marks noKind.
				if (requirement.m_is_the_limit)
				{
					item_obj["lack_resources_tab"].active = false;
					item_obj["have_resources_tab"].active = false;
					item_obj["limit_resources_tab"].active = true;
					item_obj["limit_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own, 1);
				}
				else if (requirement.m_meeted)
				{
					item_obj["lack_resources_tab"].active = false;
					item_obj["limit_resources_tab"].active = false;
					item_obj["have_resources_tab"].active = true;
					item_obj["have_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own,1);
				}
				else
				{
					noKind = true;
					item_obj["have_resources_tab"].active = false;
					item_obj["limit_resources_tab"].active = false;
					item_obj["lack_resources_tab"].active = true;
					item_obj["lack_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own,1);
				}

				item_obj["icon_sp"].icon = requirement.m_icon_name;
				// The total shown is the per-unit requirement times the count, for example 50 ×
				// 304 = 15,200.
				item_obj["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToString(requirement.m_require * index,1);
				UiUtil.SetWidgetLeftRight(item_obj["requirement_item_status"].transform, item_obj["need_desc"].transform, 0, true);
				j++;
			}
		}

		// A single lacking resource is enough to swap the instant heal button for its disabled
		// twin.
		if (noKind)
		{
			m_ui_container["instant_heal_root"]["instant_heal_btn"].active = false;
			m_ui_container["instant_heal_root"]["can_not_instant_heal_btn"].active = true;
		}
		else
		{
			m_ui_container["instant_heal_root"]["instant_heal_btn"].active = true;
			m_ui_container["instant_heal_root"]["can_not_instant_heal_btn"].active = false;
		}

		// clear others
		for (int i = j; i < 6; ++i)
		{
			string item_name = Util.AddParam(i) + resource_item_name;
			m_ui_container["resource_list"][item_name].active = false;
		}
	}

	/// <summary>
	/// Re-renders the requirement rows for a new count num. The loop walks the requirements of the
	/// detail argument, while the refreshed m_troop_detail supplies the m_max_train_num used in the
	/// comparison.
	/// </summary>
	void UpdateResourceRequirementList(TroopDetail detail, long num)
	{
		// 重新获取新的需求后再重新生成显示
		m_troop_detail = HospitalModel.GetWoundedDetail(m_troop_detail.m_id);

		int j = 0;
		bool noKind = false;
        for (int i = 0; i < detail.m_requirement.Count; ++i)
        {
			Requirement requirement = detail.m_requirement[i];

			// Only a count above the heal cap has its meet state recomputed by
			// HospitalModel.UpdateRequirementMeet. Below the cap, the stored m_meeted and
			// m_is_the_limit flags are shown as they are.
			if(num > m_troop_detail.m_max_train_num)
			{
				requirement = HospitalModel.UpdateRequirementMeet(requirement, num);
			}

			// name
            string name = Util.AddParam(j) + resource_item_name;
            // Unlike the list built at open, GEM requirements also take a row here, so slot
            // numbering can shift. Icons are not reassigned here; they stay as
            // SetResourceRequirementList left them.
            if (requirement.m_type == (int)NEED_POINT.RES || requirement.m_type == (int)NEED_POINT.GEM)
            {
				UITransform item_obj = m_ui_container["resource_list"][name];
                if (requirement.m_is_the_limit)
                {
                    item_obj["lack_resources_tab"].active = false;
                    item_obj["have_resources_tab"].active = false;
                    item_obj["limit_resources_tab"].active = true;
                    item_obj["limit_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own, 1);
                }
				else if (requirement.m_meeted)
				{
					item_obj["lack_resources_tab"].active = false;
					item_obj["limit_resources_tab"].active = false;
					item_obj["have_resources_tab"].active = true;
					item_obj["have_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own,1);
				}
				else
				{
					noKind = true;
					item_obj["have_resources_tab"].active = false;
					item_obj["limit_resources_tab"].active = false;
					item_obj["lack_resources_tab"].active = true;
					item_obj["lack_resources_tab"]["icon_lb"].text = Util.LongValueToString(requirement.m_own,1);
				}
				item_obj["need_desc"].text = DocmData.GetLabel(89) + Util.LongValueToString(requirement.m_require * num,1);
				UiUtil.SetWidgetLeftRight(item_obj["requirement_item_status"].transform, item_obj["need_desc"].transform, 0, true);
				j++;
            }
        }
		if (noKind)
		{
			m_ui_container["instant_heal_root"]["instant_heal_btn"].active = false;
			m_ui_container["instant_heal_root"]["can_not_instant_heal_btn"].active = true;
		}
		else
		{
			m_ui_container["instant_heal_root"]["instant_heal_btn"].active = true;
			m_ui_container["instant_heal_root"]["can_not_instant_heal_btn"].active = false;
		}

		// clear others
		for (int i = j; i < 6; ++i)
		{
			string item_name = Util.AddParam(i) + resource_item_name;
			m_ui_container["resource_list"][item_name].active = false;
		}
	}

	/// <summary>
	/// Builds a sort key where larger sorts first. Any unmet requirement loses 10000, so all unmet
	/// ones fall below all met ones. Within each group the order by type is GEM 0, RES -1,
	/// TROOP/EQUIP -2, BUILDING -3, TECH -5, KNIGHT -6, and any other type 0. For example, an unmet
	/// TECH gives -10005.
	/// </summary>
	private int GetRequireDisplayOrder(Requirement req)
	{
		int order = 0;
		if (!req.m_meeted)
		{
			order -= 10000;
		}
		switch (req.m_type)
		{
			case (int)NEED_POINT.GEM:
				break;
			case (int)NEED_POINT.RES:
				order -= 1;
				break;
			case (int)NEED_POINT.TROOP:
			case (int)NEED_POINT.EQUIP:
				order -= 2;
				break;
			case (int)NEED_POINT.BUILDING:
				order -= 3;
				break;
			case (int)NEED_POINT.TECH:
				order -= 5;
				break;
			case (int)NEED_POINT.KNIGHT:
				order -= 6;
				break;
		}
		return order;
	}


	/// <summary>
	/// 如果在滑动条中输入x，则重选数值在滑动条进行矫正
	/// </summary>
	void TrainInputOverCallBack()
	{
		string str = m_ui_container["short_input"].text;
		// Commas are removed by converting through a long. A number too big for int fails TryParse
		// below and falls back to the heal cap.
		str = Util.CommaStringToLongValue(str).ToString();
		int number = 0;
		if (string.IsNullOrEmpty(str))
		{
			str = "0";
		}
		if (!int.TryParse(str, out number))
		{
			number = m_troop_detail.m_max_train_num;
		}

		// The count is held to the range 1 to m_max_population_num. For example, "1,250" with a
		// population of 1000 becomes 1000 and a fill of 1.0.
		if (number < 1)
		{
			number = 1;
		}
		else if (number > m_troop_detail.m_max_population_num)
		{
			number = m_troop_detail.m_max_population_num;
		}

		// The fill stays 0 when the population is 0, so no division by zero happens.
		float fill = 0;
		if (m_troop_detail.m_max_population_num > 0)
		{
			fill = ((float)number / m_troop_detail.m_max_population_num);
		}
		
		m_ui_container["slider_bar"].sliderValue = fill;
		// Writes the corrected, comma-formatted value back into the input that raised the event.
		UIInput.current.value = Util.LongValueToCommaString(number);
	
		// The time label uses HospitalModel's real train time for the clamped count, formatted by
		// SecToDHMS. Requirement rows and gem cost are not updated here.
		m_ui_container["time_left"]["time_lb"].text = Util.SecToDHMS(HospitalModel.GetRealTrainTime(m_troop_detail.m_id, number));
		DataUtil.SetBtnInnerInfo(m_ui_container["time_left"].transform);
	}

	void OnTrainSliderChange()
	{
		float offval = m_ui_container["slider_bar"].sliderValue;
		// For example, a population of 400 at 0.3 gives 120. A slider at 0.001 rounds to 0, which
		// is raised to 1 just below.
		int cur_num = Mathf.RoundToInt(m_troop_detail.m_max_population_num * offval);

		// 临时解决资源不足最小值仍旧超出容忍数值导致的问题；2013/1/21
		if(cur_num == 0)
		{
			cur_num = 1;
		}

		m_ui_container["short_input"].input.value = Util.LongValueToCommaString(cur_num);

		m_ui_container["time_left"]["time_lb"].text = Util.SecToDHMS(HospitalModel.GetRealTrainTime(m_troop_detail.m_id, cur_num));
		DataUtil.SetBtnInnerInfo(m_ui_container["time_left"].transform);

		if (cur_num == 0)
		{
			tab_heal_btn_status_group.SetTab(m_ui_container["cannot_heal_tab"].transform);
		}
		else
		{
			tab_heal_btn_status_group.SetTab(m_ui_container["can_heal_tab"].transform);
		}
		// update max_train_num
		UpdateResourceRequirementList(m_troop_detail, cur_num);

		UpdateGemLabel(cur_num);
	}

	/// <summary>
	/// 根据当前的入伍数量更新元宝数量
	/// </summary>
	/// <param name="cur_num">当前入伍数量</param>
	void UpdateGemLabel(int cur_num)
	{
		// The gem cost comes entirely from HospitalModel.GetHealGems for this troop id and count.
		int gem_num = HospitalModel.GetHealGems(m_troop_detail.m_id, cur_num);
		m_ui_container["gem_num"]["gem_lb"].text = Util.LongValueToCommaString(gem_num);
		DataUtil.SetBtnInnerInfo(m_ui_container["gem_num"].transform);
	}
}
