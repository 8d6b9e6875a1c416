/*
 * Fills a skill-point window from the open parameters: it caches the point counts, the skill type
 * and a HeroSkillDetail, then SetSkillBasicInfo draws the icon, progress bar and texts, and
 * SetAddSkillInfo picks one of three tabs from the skill's status and fills its labels. view_open
 * must run before view_refresh_window, because refresh replaces only the two point counts and
 * reuses the cached detail and skill type. Closing plays the tween backwards when there is one;
 * otherwise it hides the root object directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroSkillAddView : WindowBaseView
{
	UIPlayTween play_tween;
	/// <summary>
	/// Holds the normal, mastered and unlock tabs, added in that order in view_init.
	/// SetAddSkillInfo selects exactly one of them on every open or refresh.
	/// </summary>
	TabGroup m_skill_tab = new TabGroup();
	int m_add_point;
	/// <summary>
	/// Point count being previewed. In the normal tab it is compared with the detail's own
	/// m_cur_point to decide whether a preview value is shown.
	/// </summary>
	int m_cur_point;
	int m_skill_type;
	string need_item_name = "need_lb";
	HeroSkillDetail m_skill_detail;

	/// <summary>
	/// Widget names handed to m_ui_container.Prepare. The tabs indexed in view_init by these names
	/// must be in this list.
	/// </summary>
	static string[] needAddWidgetObj = {
		"heroskilladd_left", "heroskilladd_right", "skill_normal_tab",
		"skill_mastered_tab", "skill_unlock_tab", "skill_normal_btn_status_root",
		"skill_mastered_btn_status_root", "point_input"
	};

	public override void view_init(Hashtable map)
	{
		play_tween = m_trans.GetComponent<UIPlayTween>();

		m_ui_container.Prepare(needAddWidgetObj);

		m_skill_tab.AddTab(m_ui_container["skill_normal_tab"].transform);
		m_skill_tab.AddTab(m_ui_container["skill_mastered_tab"].transform);
		m_skill_tab.AddTab(m_ui_container["skill_unlock_tab"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		Util.SetActive(m_trans, true);
		play_tween.Play(true);

		// Every key read here must be present with the right boxed type: a missing key yields
		// null, and unboxing null to int or bool throws.
		m_add_point = (int)hash_param["add_point"];
		m_cur_point = (int)hash_param["cur_point"];
		m_skill_type = (int)hash_param["skill_type"];
		m_skill_detail = (HeroSkillDetail)hash_param["skill_detail"];

		bool show_effect = (bool)hash_param["show_effect"];
		if (show_effect)
		{
			// Turning anim_root off and then on re-enables it even if it was already active, so
			// its enable-time behaviour runs again for each open that asks for the effect.
			ResourceManager.LoadAnimation(m_ui_container["heroskilladd_left"]["anim_root"].transform, "animation/HeroSkillAdd_effect01", null);
			m_ui_container["heroskilladd_left"]["anim_root"].active = false;
			m_ui_container["heroskilladd_left"]["anim_root"].active = true;
		}
		else
		{
			m_ui_container["heroskilladd_left"]["anim_root"].active = false;
		}

		SetSkillBasicInfo();
		SetAddSkillInfo();

		yield break;
	}

	/// <summary>
	/// With no UIPlayTween on the root, the window is hidden by deactivating its container entry
	/// instead of tweening out.
	/// </summary>
	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (play_tween != null)
			play_tween.Play(false);
		else
			m_ui_container[m_trans].active = false;
		yield break;
	}

	IEnumerator view_topright_button(Hashtable hash_param)
	{
		if (play_tween != null)
			play_tween.Play(false);
		else
			m_ui_container[m_trans].active = false;
		yield break;
	}

	/// <summary>
	/// Updates only the two point counts; skill type and detail keep the values from the last
	/// view_open.
	/// </summary>
	IEnumerator view_refresh_window(Hashtable map)
	{
		m_add_point = (int)map["add_point"];
		m_cur_point = (int)map["cur_point"];

		SetSkillBasicInfo();
		SetAddSkillInfo();
		yield break;
	}

	void SetSkillBasicInfo()
	{
		// The full_status icon is loaded on every call, whatever the skill's status.
		IconCtrl.LoadIcon(m_ui_container["skill_status_root"]["full_status"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 9), false);

		m_ui_container["heroskilladd_left"]["icon"].icon = m_skill_detail.m_brief.m_icon_name;
		// The current and top points are passed as one '&'-joined string, the argument form used
		// for the escaped labels throughout this file.
		m_ui_container["heroskilladd_left"]["progress_bar"].text = DocmData.GetEscLabel(8, m_cur_point.ToString() + "&" + m_skill_detail.m_brief.m_top_point.ToString());
		// Fill is current over top as a float, e.g. 3 of 10 points gives 0.3.
		m_ui_container["heroskilladd_left"]["progress_bar"].sliderValue = m_cur_point * 1.0f / m_skill_detail.m_brief.m_top_point;

		m_ui_container["heroskilladd_right"]["right_title"].text = m_skill_detail.m_brief.m_name;
		m_ui_container["heroskilladd_right"]["right_lb"].text = m_skill_detail.m_brief.m_desc;
	}

	/// <summary>
	/// Status 1 shows the unlock tab with requirements, status 2 shows the mastered tab, and any
	/// other value shows the normal tab with a buff preview.
	/// </summary>
	void SetAddSkillInfo()
	{
		//点击后未解锁状态
		if (m_skill_detail.m_brief.m_status == 1)
		{
			m_ui_container["skill_status_root"]["lock_status"].SetTab();
			m_skill_tab.SetTab(m_ui_container["skill_unlock_tab"].transform);

			float cur_point_buff_value = m_skill_detail.m_brief.m_cur_point_buff_value;
			// Display type 0 uses label 0 for buff values; any other display type uses label 5.
			int type = m_skill_detail.m_brief.m_display_type == 0 ? 0 : 5;

			m_ui_container["skill_unlock_tab"]["skill_unlock_box"]["plus_lb"].text = DocmData.GetEscLabel(type, cur_point_buff_value.ToString());

			// Buff value at the top point, shown as the value the skill reaches once maxed.
			float added_top_value = HeroSkillModel.GetHeroBuffValue(m_skill_detail.m_brief.m_id, m_skill_detail.m_brief.m_top_point, m_skill_type);
			m_ui_container["skill_unlock_tab"]["skill_unlock_box"]["class_lb"].text = DocmData.GetEscLabel(type, added_top_value.ToString());

			int temp_i = 0;
			string widget_name;

			List<Requirement> buff_lst = m_skill_detail.m_requirement.m_require_list;
			// List.Sort reorders the detail's own requirement list in place, putting unmet
			// requirements ahead of met ones so they fill the three visible slots first.
			buff_lst.Sort(delegate(Requirement x, Requirement y)
			{
				return !x.m_meeted ? -1 : 1;
			});

			// At most three requirements are shown, one per slot whose name is built from the
			// index plus the need_lb suffix.
			while (temp_i < buff_lst.Count && temp_i < 3)
			{
				widget_name = Util.AddParam(temp_i) + need_item_name;
				if (buff_lst[temp_i].m_meeted     
					)
				{
					m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name].active = false;
				}
				else
				{
					// Missing amount is required minus owned, e.g. requiring 5 and owning 3 gives
					// 2, which picks the plural label id.
					long temp_num = buff_lst[temp_i].m_require - buff_lst[temp_i].m_own;
					int _id = 47226;
					if(temp_num>1)
					{
						_id = 47104;
					}
					//如果不是普通物品则显示X个天赋点 X个阿瓶这样
					if(buff_lst[temp_i].m_type==46||buff_lst[temp_i].m_type==48 ||buff_lst[temp_i].m_type==47 )
					{
						_id = 64030;
						if(temp_num > 1)
						_id = 64031;
					}
					m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name].active = true;
					m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name]["have_lb"].active = false;
					m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name]["not_have_lb"].active = true;
					m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name]["not_have_lb"].text = DocmData.GetEscLabel(_id, temp_num.ToString() + "&" + buff_lst[temp_i].m_name);
				}
				temp_i++;
			}

			// Hides every slot left over when there are fewer than three requirements, so no stale
			// text stays visible.
			while (temp_i < 3)
			{
				widget_name = Util.AddParam(temp_i) + need_item_name;

				m_ui_container["skill_unlock_tab"]["skill_unlock_lb"][widget_name].active = false;
				temp_i++;
			}
		}
		else if (m_skill_detail.m_brief.m_status == 2)
		{
			m_ui_container["skill_status_root"]["full_status"].SetTab();
			m_skill_tab.SetTab(m_ui_container["skill_mastered_tab"].transform);

			int type = m_skill_detail.m_brief.m_display_type == 0 ? 0 : 5;
			// Mastered buff is computed at the view's current point count, not at the top point.
			float temp_value = HeroSkillModel.GetHeroBuffValue(m_skill_detail.m_brief.m_id, m_cur_point, m_skill_type);
			m_ui_container["skill_mastered_tab"]["skill_mastered_box"]["plus_lb"].text = DocmData.GetEscLabel(type, temp_value.ToString());

		}
		else
		{
			m_ui_container["skill_status_root"]["normal_status"].SetTab();
			m_skill_tab.SetTab(m_ui_container["skill_normal_tab"].transform);

			// The first value uses the points stored in the detail; the second uses the previewed
			// m_cur_point. For example, stored 3 and previewed 5 shows the level-3 buff with a
			// level-5 preview.
			float cur_point_buff_value = HeroSkillModel.GetHeroBuffValue(m_skill_detail.m_brief.m_id, m_skill_detail.m_brief.m_cur_point, m_skill_type);
			float add_point_buff_value = HeroSkillModel.GetHeroBuffValue(m_skill_detail.m_brief.m_id, m_cur_point, m_skill_type);

			int type = m_skill_detail.m_brief.m_display_type == 0 ? 0 : 5;

			m_ui_container["skill_normal_tab"]["skill_normal_box"]["plus_lb"].text = DocmData.GetEscLabel(type, cur_point_buff_value.ToString());
			m_ui_container["skill_normal_tab"]["skill_normal_box"]["max_desc"].text = DocmData.GetEscLabel(type, HeroSkillModel.GetHeroBuffValue(m_skill_detail.m_brief.m_id, m_skill_detail.m_brief.m_top_point, m_skill_type).ToString());

			// When no extra points are previewed, the preview label is hidden.
			if (m_cur_point == m_skill_detail.m_brief.m_cur_point)
			{
				m_ui_container["skill_normal_tab"]["skill_normal_box"]["class_lb"].active = false;
			}
			else
			{
                // Preview labels use ids 60 or 2, a different pair from the plain value labels
                // above.
                int type2 = m_skill_detail.m_brief.m_display_type == 0 ? 60 : 2;
                m_ui_container["skill_normal_tab"]["skill_normal_box"]["class_lb"].text = DocmData.GetEscLabel(type2, add_point_buff_value.ToString());
				m_ui_container["skill_normal_tab"]["skill_normal_box"]["class_lb"].active = true;
				int color_type = 1;
                m_ui_container["skill_normal_tab"]["skill_normal_box"]["class_lb"].color = UiUtil.GetEnumColor(color_type);
			}

			// Which button state shows depends only on whether the detail reports remaining points
			// above zero.
			if (m_skill_detail.m_brief.m_remain_point > 0)
			{
				m_ui_container["skill_normal_tab"]["skill_normal_btn_status_root"]["have_status"].active = true;
				m_ui_container["skill_normal_tab"]["skill_normal_btn_status_root"]["not_have_status"].active = false;
			}
			else
			{
				m_ui_container["skill_normal_tab"]["skill_normal_btn_status_root"]["have_status"].active = false;
				m_ui_container["skill_normal_tab"]["skill_normal_btn_status_root"]["not_have_status"].active = true;
			}

			m_ui_container["skill_normal_tab"]["skill_normal_desc"].text = DocmData.GetLabel(47262) + ":";
			m_ui_container["skill_normal_tab"]["point_desc"].text = m_skill_detail.m_brief.m_remain_point.ToString();
		}
	}


}
