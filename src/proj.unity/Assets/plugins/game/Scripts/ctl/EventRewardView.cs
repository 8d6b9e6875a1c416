/*
 * Fills a reward window's list page with one row per rank band and, inside each row, one cell per
 * reward, then refreshes the scroll view. view_init must run first, since it prepares the widget
 * container, the tween and the scroll view that view_open and SetRewardsListPage use. view_open
 * rebuilds the page from its Hashtable every time. "page_status" chooses between a list the caller
 * supplies ("reward_list") and a single row built from "number", "reward" and "player_name".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//活动奖励窗口: the rank rewards of an event (ALLIANCE_ALL, SOLO_ALL) or one history rank's (SOLO_ONE, ALLIANCE_ONE)

public class EventRewardView : WindowBaseView
{
	private static string[] needAddWidgetObj = {
		"rewards_list_page"
	};

	/// <summary>
	/// Played forward on open and backward on close; when it is null, view_close hides the window
	/// directly instead.
	/// </summary>
	private UIPlayTween m_play_tween;
	private CameraView m_event_scroll_view = new CameraView();
	private TabGroup m_event_reward_tab_group = new TabGroup();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		// Must run before any m_ui_container lookup below; the tab added on the last line is the
		// one SetRewardsListPage later selects by the same name.
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_event_scroll_view.Init(m_ui_container["rank_event_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
		m_event_reward_tab_group.AddTab(m_ui_container["rewards_list_page"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		SetRewardsListPage(hash_param);
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

	private void SetRewardsListPage(Hashtable hash_param)
	{
		m_event_reward_tab_group.SetTab("rewards_list_page");
		// Unboxing throws if "page_status" is absent, as it does for "number" on one-rank pages.
		EVENT_REWARD_PAGE_STATUS page_status = (EVENT_REWARD_PAGE_STATUS)hash_param["page_status"];
		bool one_rank = page_status == EVENT_REWARD_PAGE_STATUS.SOLO_ONE || page_status == EVENT_REWARD_PAGE_STATUS.ALLIANCE_ONE;
		List<EventReward> reward_list = new List<EventReward>();
		if (one_rank)
		{
			EventReward reward = new EventReward();
			// A one-rank row has from equal to to (number 3 gives 3 to 3), so the label branch
			// below picks 65064; only the list of the passed reward is kept, not its own from and
			// to.
			reward.m_from = (int)hash_param["number"];
			reward.m_to = reward.m_from;
			reward.m_reward_list = ((EventReward)hash_param["reward"]).m_reward_list;
			reward_list.Add(reward);
		}
		else
		{
			reward_list = (List<EventReward>)hash_param["reward_list"];
		}
		m_ui_container["player_name"].active = one_rank;
		if (one_rank)
		{
			m_ui_container["player_name"].text = (string)hash_param["player_name"];
		}
		m_ui_container["rank_event_scroll_view"]["rank_rewards_info_lb"].text = DocmData.GetLabel(14109);

		ObjInstantian objinstant = new ObjInstantian();
		List<Transform> obj_instant_list = new List<Transform>();
		objinstant.Init(m_ui_container["rank_list_root"].transform, 0, 0);
		// Asks for reward_list.Count rows; row i is then filled from reward_list[i].
		objinstant.Instantiate(reward_list.Count, ref obj_instant_list, true);
		for (int i = 0; i < reward_list.Count; i++)
		{
			EventReward item = reward_list[i];
			Transform trans = obj_instant_list[i];
			trans.localScale = Vector3.one;
			if (item.m_from == item.m_to)
			{
				m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65064, item.m_from.ToString());
			}
			else
			{
				// A band shows both ends joined by "&": 4 to 10 passes "4&10".
				m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65082, item.m_from.ToString() + "&" + item.m_to.ToString());
			}

			ObjInstantian incenter = new ObjInstantian();
			List<Transform> incenterlist = new List<Transform>();
			incenter.Init(m_ui_container[trans]["reward_list_root"].transform, 104, 1);
			incenter.Instantiate(item.m_reward_list.Count, ref incenterlist, true);
			for (int k = 0; k < item.m_reward_list.Count; k++)
			{
				Reward reward = item.m_reward_list[k];
				incenterlist[k].localScale = Vector3.one;
				m_ui_container[incenterlist[k]]["name_desc"].text = reward.m_name;
				RewardUtil.SetReward(m_ui_container[incenterlist[k]]["reward_icon"].transform, reward, true, false);
				m_ui_container[incenterlist[k]]["num_desc"].text = "*" + reward.m_num.ToString();
			}
			UiUtil.SetWidgetUpDown(m_ui_container[trans]["rank_desc_root"].transform, m_ui_container[trans]["reward_list_root"].transform, 0);
			// Every row after the first is placed against the row before it with spacing 2, so the
			// rows stack in list order.
			if (i > 0)
			{
				UiUtil.SetWidgetUpDown(obj_instant_list[i - 1], trans, 2);
			}
		}
		m_event_scroll_view.UpdateView();
	}
}
