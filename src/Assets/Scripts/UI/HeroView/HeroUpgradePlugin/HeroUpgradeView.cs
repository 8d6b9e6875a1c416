/*
 * Shows the level-up result. view_init builds a horizontal recycled reward list whose rows are
 * filled on demand by SetRewardItemValue. view_open reads level, skill points, force, remaining
 * points and the reward list from the controller's table, fills the labels, plays the upgrade
 * animation and sets the list size to the reward count. The moretimes flag switches between the
 * pending-level-up layout and the normal layout with the remaining-point hint.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroUpgradeView : WindowBaseView
{ 
	UIPlayTween play_tween;
	InstantianObjList m_reward_objlist = new InstantianObjList();
	List<Reward> m_reward_list = new List<Reward>();

	static string[] needAddWidgetObj = { "heroupgrade_list_panel", "heroupgrade_list_root", "window_bg_root", "title_desc", "skill_num", "hero_icon", "ani_root" };
	public override void view_init(Hashtable map)
	{
		play_tween = m_trans.GetComponent<UIPlayTween>();

		m_ui_container.Prepare(needAddWidgetObj);

		// Rows are produced lazily: the list calls SetRewardItemValue with a row transform and
		// index instead of building every row at once.
		m_reward_objlist.Init(m_ui_container["heroupgrade_list_panel"].transform, m_ui_container["heroupgrade_list_root"].transform, null, 0, 0, 100, InstantianObjList.ScrollDirection.Horizontal);

		m_reward_objlist.SetDynamic(SetRewardItemValue);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);
		play_tween.Play(true);

		// All six keys must be present; a missing one unboxes null and throws.
		int level = (int)map["level"];
		int skill_point = (int)map["skill_point"];
		m_reward_list = (List<Reward>)map["reward_list"];
        int remain_point = (int)map["remain_point"];
		int force =(int)map["force"];
		

		//设置升级后界面信息
		m_ui_container["window_bg_root"]["background_rob"].icon = DataUtil.GetIconName(1001, 35);
		m_ui_container["window_bg_root"]["background"].icon = DataUtil.GetIconName(1001, 32);
		m_ui_container["rate_desc"].text = Util.LongValueToCommaString(level);
		m_ui_container["rate_shadow_desc"].text = Util.LongValueToCommaString(level); 
		
		m_ui_container["window_bg_root"]["info_root"]["reward_desc"].text = DocmData.GetLabel(47276);
		m_ui_container["force_desc"].text = DocmData.GetEscLabel(60, Util.LongValueToCommaString(force));
		m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(60, skill_point.ToString());


		//播放动画
		ResourceManager.LoadAnimation(m_ui_container["ani_root"].transform,"animation/ui-hero_upgrade",null);
		m_ui_container["ani_root"].active = true;

		//设置奖励信息
		

		m_reward_objlist.SetLayerMaxIdx(m_reward_list.Count);
        bool moretimes = (bool)map["moretimes"];
		if (moretimes)
		{
			m_ui_container["moretimes_status"].active = true;
			m_ui_container["normal_status"].active = false;
			m_ui_container["left_point_lb"].active = false;
		}
		else
		{
			m_ui_container["moretimes_status"].active = false;
			m_ui_container["normal_status"].active = true;
			// The remaining-point hint shows only in the normal layout, and only when the count is
			// above zero.
			m_ui_container["left_point_lb"].text = DocmData.GetEscLabel(47264, remain_point.ToString());
            m_ui_container["left_point_lb"].active = remain_point > 0;

		}



		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		// The animation root is hidden before the tween runs, so it does not stay visible while
		// the window fades out.
		m_ui_container["ani_root"].active = false;

		if (play_tween != null)
			play_tween.Play(false);
		else
			m_ui_container[m_trans].active = false;
        
		yield break;
	}

	private void SetRewardItemValue(Transform go, int idx)
	{
		// The row is renamed from its index before the range check, so even rows past the end get
		// an index-based name.
		go.transform.name = Util.AddParam(idx) + "heroupgrade_list_item";

		if (idx >= m_reward_list.Count)
		{
			return;
		}

		Reward temp = m_reward_list[idx];
		// Rows for such rewards are left with whatever they already display.
		if (temp.m_type == 42) return;//君主经验不做处理
		
		m_ui_container[go]["icon"].reward = m_reward_list[idx];
		m_ui_container[go]["name_num"].text = DocmData.GetEscLabel(61, Util.LongValueToCommaString(m_reward_list[idx].m_num));
	}
}
