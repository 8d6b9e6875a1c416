/*
 * Shows the details of one wounded troop type: basic info, own count, four five-star ratings, six
 * buff bonuses, and an abandon-count picker. view_open needs brief, detail and buff in the
 * parameter table and returns without showing the window if any is missing. The picker is an input
 * and a slider kept in step by two callbacks hooked once in view_init; the slider fraction is the
 * count divided by the troop's own count. The view's abandon handler does nothing, and the abandon
 * action itself is handled by the controller, which reads num_lb.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HospitalWoundedDetailView : WindowBaseView
{
    private UIPlayTween play_tween = null;

    //--- Data ---
	private TroopDetail m_detail;
	private TroopWoundedBrief m_brief;
	private TroopBuff m_buff;

	private TabGroup tab_requirements_status_group = new TabGroup();
	private TabGroup tab_dismiss_btn_status_group = new TabGroup();

	/// <summary>
	/// Widget names handed to m_ui_container.Prepare before any lookup; the groups in the array
	/// follow its inline comments.
	/// </summary>
	private string[] needAddWidgetObj = { "item_icon_root", "item_basic_root", "item_detail_root"
        , "attack_icon_root", "defense_icon_root", "life_icon_root", "speed_icon_root"
        // 解雇控制控件
        , "abandon_slider_input", "abandon_slider", "abandon_status_root"
        // 解雇按钮状态控件
        , "can_abandon_status", "can_not_abandon_status"
        // 部队Buff显示
        , "bonuses_panel", "bonuses_list"
    };

    //--- Methods ---
	// 初始化界面
	public override void view_init(Hashtable map)
    {
        play_tween = m_trans.GetComponent<UIPlayTween>();

		m_ui_container.Prepare(needAddWidgetObj);

		// 离开按钮状态
        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_abandon_status"].transform);
        tab_dismiss_btn_status_group.AddTab(m_ui_container["can_not_abandon_status"].transform);

        // Hooked once at init, so the callbacks stay attached across every opening.
        m_ui_container["abandon_slider_input"].inputCallBack = DismissInputOverCallBack;
        m_ui_container["abandon_slider"].sliderCallBack = OnDismisSliderChange;
    }

    // 窗口被打开
	public override IEnumerator view_open(Hashtable hash_param)
    {
		// All three keys are required; each early return leaves the window inactive.
		if (!hash_param.ContainsKey("brief"))
			yield break;
		m_brief = (TroopWoundedBrief)hash_param["brief"];

		if (!hash_param.ContainsKey("detail"))
			yield break;
		m_detail = (TroopDetail)hash_param["detail"];

		if (!hash_param.ContainsKey("buff"))
			yield break;
		m_buff = (TroopBuff)hash_param["buff"];

        Util.SetActive(m_trans, true);

        play_tween.Play(true);

        SetItemBasicInfo();
        SetItemDetailInfo();
        SetItemBonuses();
    }

    //窗口被成功关闭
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

    	yield break;
    }

	// 解雇按钮响应
	IEnumerator view_abandon_btn(Hashtable map)
	{
		yield break;
	}

	//--- Logic for View ---
	// 设置部队基本属性信息
	void SetItemBasicInfo()
	{
		m_ui_container["item_icon_root"]["item_icon_sp"].icon = m_brief.m_icon_name;
		m_ui_container["item_basic_root"]["item_name_lb"].text = m_brief.m_name;
		m_ui_container["item_basic_root"]["item_type_lb"].text = DocmData.GetLabel(24001) + m_detail.m_attribute.m_category_desc;
		
		if (m_detail.m_attribute.m_is_strategy == true)
		{
			// 局部部队
			m_ui_container["item_basic_root"]["Strong_vs_lb"].text = DocmData.GetLabel(17047) + m_detail.m_attribute.m_strong_vs;
			m_ui_container["item_basic_root"]["weak_vs_lb"].text = DocmData.GetLabel(17048) + m_detail.m_attribute.m_weak_vs;
		}
		else
		{
			// 一般部队
			m_ui_container["item_basic_root"]["Strong_vs_lb"].text = DocmData.GetLabel(17003) + m_detail.m_attribute.m_strong_vs;
			m_ui_container["item_basic_root"]["weak_vs_lb"].text = DocmData.GetLabel(17004) + m_detail.m_attribute.m_weak_vs;
		}
	}

	// 设置兵种详细属性
	void SetItemDetailInfo()
	{
		m_ui_container["item_detail_root"]["other_info_root"]["item_own_lb"].text = DocmData.GetLabel(24002) + Util.LongValueToCommaString(m_brief.m_own);
        m_ui_container["item_detail_root"]["other_info_root"]["force_lb"].text = DocmData.GetLabel(24005) + Util.LongValueToCommaString(m_detail.m_attribute.m_force);
		m_ui_container["item_detail_root"]["other_info_root"]["upkeep_lb"].text = DocmData.GetEscLabel(24006, Util.LongValueToCommaString(m_detail.m_attribute.m_upkeep));
		m_ui_container["item_detail_root"]["other_info_root"]["load_lb"].text = DocmData.GetLabel(24007) + Util.LongValueToCommaString(m_detail.m_attribute.m_load);

		m_ui_container["attack_icon_root"].active = true;
		// Each stat has five icon slots, and the first N are shown where N is the star value. For
		// example, 3 shows slots 0 to 2 and hides 3 and 4. Values of 5 or more show all five, and
		// 0 or less shows none.
		for (int i = 0; i < 5; i++)
		{
			string icon_name = Util.AddParam(i) + "icon_sp";
			m_ui_container["attack_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_attack;
		}
		m_ui_container["defense_icon_root"].active = true;
		for (int i = 0; i < 5; i++)
		{
			string icon_name = Util.AddParam(i) + "icon_sp";
			m_ui_container["defense_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_denfense;
		}
		m_ui_container["life_icon_root"].active = true;
		for (int i = 0; i < 5; i++)
		{
			string icon_name = Util.AddParam(i) + "icon_sp";
			m_ui_container["life_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_health;
		}
		m_ui_container["speed_icon_root"].active = true;
		for (int i = 0; i < 5; i++)
		{
			string icon_name = Util.AddParam(i) + "icon_sp";
			m_ui_container["speed_icon_root"][icon_name].active = i < m_detail.m_attribute.m_star_speed;
		}

		// The count can be typed only when the troop's own count is positive.
		if (m_detail.m_own <= 0)
		{
			m_ui_container["abandon_slider_input"].clickable = false;
		}
		else
		{
			m_ui_container["abandon_slider_input"].clickable = true;
		}
		// Each opening resets the picker to 0 with the abandon button in its disabled state.
		m_ui_container["abandon_slider_input"]["num_lb"].text = "0";
		m_ui_container["abandon_slider"].sliderValue = 0;
		tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_abandon_status"].transform);
	}

	// 设置部队详情加成信息
	void SetItemBonuses()
	{
		// Each bonus is the buff value dropped into the same label template.
		m_ui_container["bonus_attack_root"]["bonus_attack_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_attack_buff.ToString());
		m_ui_container["bonus_defense_root"]["bonus_defense_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_defense_buff.ToString());
		m_ui_container["bonus_life_root"]["bonus_life_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_life_buff.ToString());
		m_ui_container["bonus_speed_root"]["bonus_speed_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_speed_buff.ToString());
		m_ui_container["bonus_upkeep_root"]["bonus_upkeep_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_upkeep_buff.ToString());
		m_ui_container["bonus_load_root"]["bonus_load_num"].text = DocmData.GetEscLabel(2,m_buff.m_troop_load_buff.ToString());
	}

	// 文字转换
	string GetType(int type)
	{
		// Maps 0 to 3 to fixed strings; any other value gives an empty string.
		string result = string.Empty;
		switch(type)
		{
			case 0:
				result = "0";
			break;
			case 1:
				result = "Sky";
			break;
			case 2:
				result = "Ground";
			break;
			case 3:
				result = "3";
			break;
		}
		return result;
	}

	/// <summary>
	/// 如果在滑动条中输入x，则重选数值在滑动条进行矫正
	/// </summary>
	void DismissInputOverCallBack()
	{
		// Commas are removed; an empty input counts as 0, and unparsable text, including a number
		// past the int range, falls back to m_brief.m_own.
		string str = m_ui_container["abandon_slider_input"].text;
		str = str.Replace(",", string.Empty);
		int number = 0;
		if (string.IsNullOrEmpty(str))
		{
			str = "0";
		}
		if (!int.TryParse(str, out number))
		{
			number = m_brief.m_own;
		}

		// The count is held to the range 0 to m_brief.m_own, and the fill stays 0 when m_own is 0.
		// For example, "1,500" with 300 own gives 300 and a fill of 1.0. The button state is not
		// changed here.
		if (number < 0)
		{
			number = 0;
		}
		else if (number > m_brief.m_own)
		{
			number = m_brief.m_own;
		}

		float fill = 0;
		if (m_brief.m_own > 0)
		{
			fill = ((float)number / m_brief.m_own);
		}
		
		m_ui_container["abandon_slider"].sliderValue = fill;
		UIInput.current.value = Util.LongValueToCommaString(number);
	}

	void OnDismisSliderChange()
	{
		double offval = m_ui_container["abandon_slider"].sliderValue;
		// The count is round(m_detail.m_own × slider), capped at m_own. For example, 300 at 0.5
		// gives 150, and any result of 0 or less shows the disabled button.
		float tmp = (float)(m_detail.m_own * offval);
		int cur_num = Mathf.RoundToInt(tmp);
		if (cur_num > m_detail.m_own)
		{
			cur_num = m_detail.m_own;
		}
		m_ui_container["abandon_slider_input"].input.value = Util.LongValueToCommaString(cur_num);
		if (cur_num <= 0)
		{
			tab_dismiss_btn_status_group.SetTab(m_ui_container["can_not_abandon_status"].transform);
		}
		else
		{
			tab_dismiss_btn_status_group.SetTab(m_ui_container["can_abandon_status"].transform);
		}
	}
}
