/*
 * Shows a themed event window with four tabs (event, goals, rank, alliance), all drawn from a
 * ThemeEventDetail passed under "theme_detail". view_open reads that detail and a page index, then
 * broadcasts a ThemeEvent action whose name matches one of the view_*_tab_btn handlers. Each
 * handler records its tab in m_ui_trans, fills the shared header through SetEventInfoRoot, and
 * builds its own content. Countdowns run through Unity's InvokeRepeating: UpdateThemeDetailPage
 * runs every second, and UpdateThemeRankPage runs while the rank tab shows an ongoing event. Every
 * handler first cancels both, so only the current tab's timers run. When a countdown passes zero,
 * force_set is set and a refresh_window action replays the current tab through
 * view_refresh_window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ThemeEventView : WindowBaseView
{
	/// <summary>
	/// Tween on the window root. view_open plays it forward and view_close plays it in reverse; if
	/// it is null, view_close hides the root directly instead.
	/// </summary>
	private UIPlayTween m_play_tween;
	/// <summary>
	/// One vertical scroller per tab content. All four are bound in view_init, and each is
	/// refreshed at the end of its tab handler after the content is rebuilt.
	/// </summary>
	private CameraView m_event_scroll_view = new CameraView();
	private CameraView m_goals_scroll_view = new CameraView();
	private CameraView m_rank_scroll_view = new CameraView();
	private CameraView m_alliance_scroll_view = new CameraView();

	/// <summary>
	/// Detail last read from a "theme_detail" parameter. Each tab handler and SetEventInfoRoot
	/// overwrite it, and the timer callbacks read it, so they always see the data of the most
	/// recently shown tab.
	/// </summary>
	private ThemeEventDetail m_theme_detail = new ThemeEventDetail();
	/// <summary>
	/// Key of the active tab root. It stays empty until a tab handler runs, so view_refresh_window
	/// does nothing before then. SetViewPortRange also uses it to pick the bottom bar and to index
	/// the content root.
	/// </summary>
	private string m_ui_trans = string.Empty;

	/// <summary>
	/// SetPictureGray sets this to true and SetPictureNormalColor sets it to false.
	/// UpdateThemeDetailPage checks it so the ended-status graying runs only once per header build.
	/// </summary>
	private bool m_theme_btn_gray;
	/// <summary>
	/// Set to true when an ongoing countdown runs out or an ended label expires, which makes
	/// SetViewPortRange hide the bottom bar even in share mode. It goes back to false only while an
	/// ongoing countdown is still non-negative.
	/// </summary>
	private bool force_set;

	/// <summary>
	/// Widget names handed to m_ui_container.Prepare in view_init, before any child lookup in this
	/// class.
	/// </summary>
	private static string[] needAddWidgetObj = new string[] 
	{
		"theme_detail_page",
		"theme_event_tab_group",
		"point_progress_bar",
		"bottom_bar_status_group"
	};

	/// <summary>
	/// Runs the base initialization before m_ui_container and m_trans are used. The tween targets
	/// the root object, so open and close animate the whole window.
	/// </summary>
	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

		// All four scrollers scroll vertically. The named children must exist under the container,
		// or the lookups fail on the first open.
		m_event_scroll_view.Init(m_ui_container["event_scroll_view"].transform,CameraView.ScrollDirection.Vertical);
		m_goals_scroll_view.Init(m_ui_container["goals_scroll_view"].transform,CameraView.ScrollDirection.Vertical);
		m_rank_scroll_view.Init(m_ui_container["rank_scroll_view"].transform,CameraView.ScrollDirection.Vertical);
		m_alliance_scroll_view.Init(m_ui_container["alliance_scroll_view"].transform,CameraView.ScrollDirection.Vertical);
	}
	
	/// <summary>
	/// Makes the root clickable and visible, starts the opening tween, then asks for the initial
	/// tab. Both "theme_detail" and "theme_detail_page" are required, and the page value must be a
	/// boxed int, because unboxing a missing entry throws.
	/// </summary>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		
		m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
		int page_state = (int)hash_param["theme_detail_page"];
		Hashtable map = new Hashtable();
		map.Add("theme_detail",m_theme_detail);

		// The page index selects the tab: 0 is event, 1 is goals, 2 is rank and 3 is alliance. Any
		// other value broadcasts nothing, so no tab content is built.
		switch (page_state) 
		{
			case 0:
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent","action_event_tab_btn"), map);
				break;
			
			case 1:
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent","action_goal_tab_btn"), map);
				break;
			
			case 2:
				// Only the rank request carries get_svr_data, and it is set to false here.
				map.Add("get_svr_data", false);
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent","action_rank_tab_btn"), map);
				break;

			case 3:
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent","action_alliance_tab_btn"), map);
				break;
		}
		yield break;
	}

	/// <summary>
	/// Turns off clicking on the window, re-enables the collider that SetClickable returns when it
	/// is non-null, then plays the tween in reverse or hides the root at once.
	/// </summary>
	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
		if (max_box_collider != null)
			max_box_collider.enabled = true;

		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else 
		{
			m_ui_container[m_trans].active = false;
		}

		// CancelInvoke with no arguments stops every pending Invoke on this component, so both the
		// countdown and the rank auto refresh end when the window closes.
		CancelInvoke();
		yield break;
	}

	/// <summary>
	/// Fills the header shared by all tabs and restarts the one-second countdown. It cancels both
	/// timers first so the InvokeRepeating at the end never stacks a second copy.
	/// </summary>
	private void SetEventInfoRoot(string ui_trans, Hashtable hash_param)
	{
		CancelInvoke("UpdateThemeDetailPage");
		CancelInvoke("UpdateThemeRankPage");

		m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
		ThemeEventBrief theme_event_brief = m_theme_detail.m_basic;
		UserResult self_result = m_theme_detail.m_self_result;

		// Highlights the tab button for the requested root. Only the event tab also writes the
		// event description and sizes its background to the text.
		switch (ui_trans)
		{
			case "event_root":
				m_ui_container["theme_event_tab_group"]["event_tab_btn"].SetButton();
				m_ui_container["event_desc_root"]["event_info_desc"].text = theme_event_brief.m_content;
				UiUtil.SetBackgroundHeight(m_ui_container[ui_trans]["event_desc_root"]["event_info_desc"].transform, m_ui_container[ui_trans]["event_desc_root"]["cue_sp"].transform, AlignEnum.TOP, 4f);

				break;
			
			case "goals_root":
				m_ui_container["theme_event_tab_group"]["goal_tab_btn"].SetButton();

				break;
			
			case "rank_root":
				m_ui_container["theme_event_tab_group"]["rank_tab_btn"].SetButton();

				break;
			
			case "alliance_root":
				m_ui_container["theme_event_tab_group"]["alliance_tab_btn"].SetButton();

				break;
		}

		m_ui_container["event_info_root"]["name_lb"].text = theme_event_brief.m_title;
		m_ui_container["event_info_root"]["theme_event_item_bg_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, theme_event_brief.m_ui_name);

		// The score is shown as a plain number, and both backgrounds are resized to fit their
		// labels after the text is set.
		m_ui_container["event_info_root"]["point_root"]["point_desc"].text = self_result.m_score + "";
		UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["point_root"]["point_desc"].transform, m_ui_container["event_info_root"]["point_root"]["desc_bg"].transform, 20, 0);
		UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["point_root"]["point_lb"].transform, m_ui_container["event_info_root"]["point_root"]["label_bg"].transform, 40, 0);
		// Colors are reset before the status check, so a header grayed earlier is restored and
		// m_theme_btn_gray is cleared before the ended branch can gray it again.
		SetPictureNormalColor(m_ui_container["event_info_root"].transform);
		// An m_is_kingdom of 0 hides the kingdom corner mark; any other value shows it.
		if (theme_event_brief.m_is_kingdom == 0)
		{
			m_ui_container["event_info_root"]["cornermark_status_root"]["kingdows_status"].active = false;
		}
		else 
		{
			m_ui_container["event_info_root"]["cornermark_status_root"]["kingdows_status"].active = true;
		}

		long cur_between_times = 0;
		// Status 0 (preview) counts down to m_begin_time, and status 1 (ongoing) counts down to
		// m_end_time. Example: a begin time of 1000 with GameTime 940 gives 60 seconds, which is
		// cast to int and passed to SecToDHMS.
		if (theme_event_brief.m_theme_status == 0) 
		{
			m_ui_container["event_info_root"]["time_root"]["preview_status"].SetTab();
			cur_between_times = theme_event_brief.m_begin_time - TimerManager.GameTime();
			m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].text = Util.SecToDHMS((int)cur_between_times);
			UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].transform, m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_bg"].transform, 40, 0);
			UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["preview_lb"].transform, m_ui_container["event_info_root"]["time_root"]["preview_status"]["label_bg"].transform, 40, 0);
		}
		else if (theme_event_brief.m_theme_status == 1) 
		{
			m_ui_container["event_info_root"]["time_root"]["ongoing_status"].SetTab();
			cur_between_times = theme_event_brief.m_end_time - TimerManager.GameTime();
			m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].text = Util.SecToDHMS((int)cur_between_times);
			UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].transform, m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_bg"].transform, 40, 0);
			UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["ongoing_lb"].transform, m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["label_bg"].transform, 40, 0);
		}
		else 
		{
			m_ui_container["event_info_root"]["time_root"]["ended_status"].SetTab();
			UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ended_status"]["ended_lb"].transform, m_ui_container["event_info_root"]["time_root"]["ended_status"]["label_bg"].transform, 40, 0);
			// Any other status shows the ended tab. Its label end time is compared with now, and a
			// negative difference grays the header immediately.
			cur_between_times = theme_event_brief.m_lable_end - TimerManager.GameTime();
			if (cur_between_times < 0)
			{
				SetPictureGray(m_ui_container["event_info_root"].transform);
			}
		}

		// Starts after one second and repeats every second for every status, so the ended state is
		// also polled for graying.
		InvokeRepeating("UpdateThemeDetailPage", 1f,1f);
	}

	/// <summary>
	/// Builds the event tab. An m_id of -1 is treated as no event: the header, top rewards and
	/// guide are skipped, but the tab and bottom bar are still switched and the scroller refreshed.
	/// </summary>
	public void view_event_tab_btn(Hashtable hash_param)
	{
		CancelInvoke("UpdateThemeDetailPage");
		CancelInvoke("UpdateThemeRankPage");

		// m_ui_trans must be set before SetViewPortRange runs, because that method switches on it
		// and moves the anchor under this root.
		m_ui_trans = "event_root";
		// Starts with no bottom bar; SetViewPortRange may swap in the event bar afterwards.
		m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
		m_ui_container["theme_tab_root"]["event_root"].SetTab();

		m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
		ThemeEventBrief theme_event_brief = m_theme_detail.m_basic;
		UserResult self_result = m_theme_detail.m_self_result;

		if (theme_event_brief.m_id != -1)
		{
			SetEventInfoRoot("event_root", hash_param);
			SetEventTopRewards();
			SetGuideInfo();
		}

		// A share mode of 1 asks for a bottom bar, which force_set can still suppress after a
		// countdown has expired.
		SetViewPortRange(m_theme_detail.m_basic.m_share_mode == 1, force_set, theme_event_brief.m_theme_status);
		m_event_scroll_view.UpdateView(true, false, true);
	}

	/// <summary>
	/// Builds the goals tab. The title background is sized first, the progress block is stacked
	/// under the title, and then the progress bar and goal list are filled from the user goal
	/// rewards.
	/// </summary>
	public void view_goal_tab_btn(Hashtable hash_param)
	{
		CancelInvoke("UpdateThemeDetailPage");
		CancelInvoke("UpdateThemeRankPage");

		m_ui_trans = "goals_root";
		m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
		m_ui_container["theme_tab_root"]["goals_root"].SetTab();

		m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

		if (m_theme_detail.m_basic.m_id != -1)
		{
			SetEventInfoRoot("goals_root", hash_param);
			UiUtil.SetBackgroundHeight(m_ui_container["goals_root"]["goals_rewards_info_desc"].transform, m_ui_container["goals_root"]["title_bg"].transform, AlignEnum.TOP, 4f);
			UiUtil.SetWidgetUpDown(m_ui_container["goals_root"]["point_progress_root"].transform, m_ui_container["goals_root"]["title_root"].transform, 3f, true);
			SetPointProgress();
			SetGoalList();
		}

		SetViewPortRange(m_theme_detail.m_basic.m_share_mode == 1, force_set, m_theme_detail.m_basic.m_theme_status);
		m_goals_scroll_view.UpdateView(true, false, true);
	}

	/// <summary>
	/// Builds the rank tab. It does not call SetViewPortRange; the rank bar is switched on here
	/// instead, and the rank helpers pick its preview or ongoing child.
	/// </summary>
	public void view_rank_tab_btn(Hashtable hash_param) 
	{
		CancelInvoke("UpdateThemeDetailPage");
		CancelInvoke("UpdateThemeRankPage");

		m_ui_trans = "rank_root";
		m_ui_container["bottom_bar_status_group"]["rank_bottom_bar_status"].SetTab();
		m_ui_container["theme_tab_root"]["rank_root"].SetTab();
	      
	      m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];

		if (m_theme_detail.m_basic.m_id != -1)
		{
			SetEventInfoRoot("rank_root", hash_param);
			ThemeEventBrief theme_event_brief = m_theme_detail.m_basic;
			
			// Status 0 shows the reward bands and status 2 shows the ranking once. Status 1 shows
			// the ranking and also schedules UpdateThemeRankPage, which asks for this tab again.
			// Any other status leaves the rank content untouched.
			if (theme_event_brief.m_theme_status == 0)
			{
				SetRankTabRewardInfo();
			}
			else if (theme_event_brief.m_theme_status == 1)
			{
				SetRankTabRankInfo();
				// The interval is converted to float seconds. Example: an interval of 30 gives a
				// first call after 30 seconds and then one every 30 seconds, until
				// UpdateThemeRankPage cancels itself.
				float auto_refresh_interval = theme_event_brief.m_auto_refresh_interval * 1f;
				InvokeRepeating("UpdateThemeRankPage", auto_refresh_interval, auto_refresh_interval);
			}
			else if (theme_event_brief.m_theme_status == 2)
			{
				SetRankTabRankInfo();
			}
		}
		// Repositioning is the default. Auto refresh passes re_pos false so the list keeps its
		// scroll position while it is being read.
		bool is_reposition = true;
		if (hash_param.Contains("re_pos"))//存在可选参数："re_pos"
		{
			is_reposition = (bool)hash_param["re_pos"];
		}

		m_rank_scroll_view.UpdateView(is_reposition, false, true);
	}
	
	/// <summary>
	/// Builds the alliance tab. With an alliance, it fills the header, the alliance bar, the
	/// progress and the goal list. Without one, it only shows the no-alliance page and starts the
	/// countdown without rebuilding the header.
	/// </summary>
	public void view_alliance_tab_btn(Hashtable hash_param)
	{
		CancelInvoke("UpdateThemeDetailPage");
		CancelInvoke("UpdateThemeRankPage");

		m_ui_trans = "alliance_root";
		m_ui_container["theme_tab_root"]["alliance_root"].SetTab();
		// No bottom bar is the default here too; it is replaced by the alliance bar only on the
		// joined branch.
		m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();

		m_theme_detail = (ThemeEventDetail)hash_param["theme_detail"];
		
		if (m_theme_detail.m_basic.m_id != -1)
		{
			if (AllianceModel.HasJoin()) 
			{
				m_ui_container["alliance_root"]["have_alliance_root"].SetTab();
				SetEventInfoRoot("alliance_root", hash_param);

				m_ui_container["bottom_bar_status_group"]["alliance_bottom_bar_status"].SetTab();
				UiUtil.SetBackgroundHeight(m_ui_container["alliance_root"]["goals_rewards_info_desc"].transform, m_ui_container["alliance_root"]["title_bg"].transform, AlignEnum.TOP, 4f);
				UiUtil.SetWidgetUpDown(m_ui_container["alliance_root"]["point_progress_root"].transform, m_ui_container["alliance_root"]["title_root"].transform, 3f, true);
				SetAlliancePointProgress();
				SetAllianceGoalList();
			}
			else //没有加入联盟
			{
				m_ui_container["theme_event_tab_group"]["alliance_tab_btn"].SetButton();
				m_ui_container["alliance_root"]["no_alliance_root"].SetTab();
				m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
				InvokeRepeating("UpdateThemeDetailPage", 1f,1f);
			}
		}
		m_alliance_scroll_view.UpdateView(true, false, true);
	}

	/// <summary>
	/// Replays the handler of the remembered tab with the new parameters, so a refresh keeps the
	/// user on the same tab. If m_ui_trans is still empty, no case matches and nothing happens.
	/// </summary>
	public void view_refresh_window(Hashtable hash_param)
	{
		switch (m_ui_trans)
		{
			case "event_root":
				view_event_tab_btn(hash_param);
				break;
			
			case "goals_root":
				view_goal_tab_btn(hash_param);
				break;
			
			case "rank_root":
				view_rank_tab_btn(hash_param);
				break;
			
			case "alliance_root":
				view_alliance_tab_btn(hash_param);
				break;
		}
	}
	// Util
	private void SetViewPortRange(bool has_bottom, bool force_set, int theme_status)
	{
	      // Decides the bottom bar and moves the active root's bottom_right anchor. Example: share
	      // mode 1 with force_set false on the goals tab at status 2 shows the goals bar with
	      // gray_send_btn and uses br_has_bottom_pos. Any force_set, or no share mode, gives no
	      // bar and br_no_bottom_pos.
	      Transform br_pos_transform;

		if (has_bottom && (! force_set))
		{
			switch (m_ui_trans)
			{
				case "event_root":
					m_ui_container["bottom_bar_status_group"]["event_bottom_bar_status"].SetTab();
					// The send button is active only while the event is ongoing (status 1); every
					// other status shows the gray variant.
					if (theme_status == 1)
					{	
						m_ui_container["bottom_bar_status_group"]["event_bottom_bar_status"]["send_btn"].SetTab();
					}
					else 
					{
						m_ui_container["bottom_bar_status_group"]["event_bottom_bar_status"]["gray_send_btn"].SetTab();
					}
					break;
				
				case "goals_root":
					m_ui_container["bottom_bar_status_group"]["goals_bottom_bar_status"].SetTab();
					if (theme_status == 1)
					{	
						m_ui_container["bottom_bar_status_group"]["goals_bottom_bar_status"]["send_btn"].SetTab();
					}
					else
					{
						m_ui_container["bottom_bar_status_group"]["goals_bottom_bar_status"]["gray_send_btn"].SetTab();;
					}
					break;
			}

			br_pos_transform = m_ui_container["footer"]["br_has_bottom_pos"].transform;
		}
		else 
		{
			m_ui_container["bottom_bar_status_group"]["no_bottom_bar_status"].SetTab();
			br_pos_transform = m_ui_container["footer"]["br_no_bottom_pos"].transform;
		}

		// Copies the world position of the chosen footer marker, so the tab root named by
		// m_ui_trans must have a bottom_right child.
		m_ui_container[m_ui_trans]["bottom_right"].transform.position = br_pos_transform.position;
	}

	/// <summary>
	/// Fills five fixed slots named "[1]top_reward_icon" through "[5]top_reward_icon" from
	/// m_top_reward. Example: three rewards fill slots 1 to 3 and hide 4 and 5; any reward after
	/// the fifth is never shown.
	/// </summary>
	private void SetEventTopRewards() 
	{
		// Places the top rewards block below the description before filling it, so it follows the
		// text height that SetEventInfoRoot set.
		UiUtil.SetWidgetUpDown(m_ui_container["event_desc_root"].transform, m_ui_container["top_rewards_root"].transform, 0f, true);

		List<Reward> top_rewards = m_theme_detail.m_top_reward;

		for (int i = 0; i < 5; i++)
		{
			string top_reward_icon_name = string.Format("[{0}]top_reward_icon", i + 1);
			if (i < top_rewards.Count)
			{
				Reward reward = top_rewards[i];
				m_ui_container["event_root"]["top_rewards_root"]["item_root"][top_reward_icon_name].gameObject.SetActive(true);
				m_ui_container["event_root"]["top_rewards_root"]["item_root"][top_reward_icon_name].icon = DataUtil.GetIconName(reward.m_type, reward.m_icon_name);

				// Type 1 rewards pass true as SetReward's fourth argument; all other types pass
				// false.
				if (reward.m_type == 1)
				{
					RewardUtil.SetReward(m_ui_container["event_root"]["top_rewards_root"]["item_root"][top_reward_icon_name].transform, reward, true, true, true);
				}
				else 
				{
					RewardUtil.SetReward(m_ui_container["event_root"]["top_rewards_root"]["item_root"][top_reward_icon_name].transform, reward, true, false, true);
				}
			}
			else 
			{
				m_ui_container["event_root"]["top_rewards_root"]["item_root"][top_reward_icon_name].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Writes the guide title, then creates one 74-unit row per score rule with its text and
	/// points. A points value above 1 uses label 14152; a value of 1 or less uses 14072. Points are
	/// formatted with "n0", which means group separators and no decimals.
	/// </summary>
	private void SetGuideInfo()
	{
		m_ui_container["guide_info_root"]["title_root"]["title_desc"].text = DocmData.GetLabel(14070);

		//list
		List<ThemeEventScoreRule> score_rule_list = m_theme_detail.m_score_rule;
		float grid_h = 74f;
		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();

		Transform grid_list = m_ui_container["guide_info_root"]["list_root"].transform;
		instantian.Init(grid_list, grid_h, 1f, 1);
		instantian.Instantiate(score_rule_list.Count, ref trans_list);

		for (int i = 0; i < score_rule_list.Count; i++)
		{
			ThemeEventScoreRule each_score_rule = score_rule_list[i];
			trans_list[i].localScale = Vector3.one;
			Transform each_trans = trans_list[i];
			m_ui_container[each_trans]["name_desc"].text = each_score_rule.m_doc;
			if (each_score_rule.m_points > 1f)
			{
				m_ui_container[each_trans]["point_desc"].text = DocmData.GetEscLabel(14152, each_score_rule.m_points.ToString("n0"));
			}
			else 
			{
				m_ui_container[each_trans]["point_desc"].text = DocmData.GetEscLabel(14072, each_score_rule.m_points.ToString("n0"));
			}
			// Each row separator gets a depth from its index, so rows stack in list order.
			UiUtil.SetShadowItemDepth(m_ui_container[each_trans]["line_sp"].transform, i);
		}

		// Layout runs after the rows exist. The guide root is placed below the top rewards, so
		// SetEventTopRewards must run first, as view_event_tab_btn does.
		UiUtil.SetWidgetUpDown(m_ui_container["guide_info_root"]["title_root"].transform, m_ui_container["guide_info_root"]["list_root"].transform, 1f, true);
		UiUtil.SetWidgetUpDown(m_ui_container["event_root"]["top_rewards_root"].transform, m_ui_container["event_root"]["guide_root"].transform, 0f, true);
	}

	/// <summary>
	/// Per-second callback for the header countdown. It stops itself once the active tab root is
	/// hidden, because switching tabs restarts it through the next handler.
	/// </summary>
	private void UpdateThemeDetailPage()
	{
		if (! m_ui_container["theme_tab_root"][m_ui_trans].active) //切换tab了，重新进入来后会Invoke
		{
			CancelInvoke("UpdateThemeDetailPage");
			return;
		}

		ThemeEventBrief theme_event_brief = m_theme_detail.m_basic;
		long cur_between_times = 0;

		// Ongoing: while time remains, it clears force_set and updates the remaining-time text.
		// Once the end passes (for example, end 5000 and GameTime 5001 gives -1), it stops, sets
		// force_set and broadcasts a window refresh.
		if (theme_event_brief.m_theme_status == 1) //进行中
		{
			cur_between_times = theme_event_brief.m_end_time - TimerManager.GameTime();
			if (cur_between_times >= 0)
			{
				force_set = false;
				m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].text = Util.SecToDHMS((int)cur_between_times);
				UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_desc"].transform, m_ui_container["event_info_root"]["time_root"]["ongoing_status"]["time_bg"].transform, 40, 0);
			}
			else
			{
				CancelInvoke("UpdateThemeDetailPage");
				force_set = true;
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_refresh_window"), null);
			}
		}
		else if (theme_event_brief.m_theme_status == 0)
		{
			// Preview: the same countdown toward m_begin_time. At zero it stops and broadcasts a
			// refresh, but it leaves force_set alone.
			cur_between_times = theme_event_brief.m_begin_time - TimerManager.GameTime();
			if (cur_between_times >= 0)
			{
				m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].text = Util.SecToDHMS((int)cur_between_times);
				UiUtil.SetBackgroundWidth(m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_desc"].transform, m_ui_container["event_info_root"]["time_root"]["preview_status"]["time_bg"].transform, 40, 0);
			}
			else
			{
				CancelInvoke("UpdateThemeDetailPage");
				MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_refresh_window"), null);
			}
		}
		else if (theme_event_brief.m_theme_status == 2)
		{
			cur_between_times = theme_event_brief.m_lable_end - TimerManager.GameTime();
			// Ended: once the label end passes, it grays the header a single time. The gray flag
			// blocks repeats, and the force_set set here takes effect the next time
			// SetViewPortRange runs.
			if (cur_between_times < 0 && m_theme_btn_gray == false)
			{
				force_set = true;
				SetPictureGray(m_ui_container["event_info_root"].transform);
			}
		}
	}

	/// <summary>
	/// Auto refresh for the rank tab. It stops when the rank root is hidden or the status is no
	/// longer 1, and otherwise asks for the rank tab again without resetting the scroll position.
	/// </summary>
	private void UpdateThemeRankPage()
	{
		if ((! m_ui_container["theme_tab_root"]["rank_root"].active) || (m_theme_detail.m_basic.m_theme_status != 1)) 
		{
			CancelInvoke("UpdateThemeRankPage");
			return;
		}
		Hashtable data;
		Hashtable hash_param = new Hashtable();
		hash_param.Add("re_pos", false); // 不用重置位置
		data = hash_param;
		MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_rank_tab_btn"), data);
	}

	/// <summary>
	/// Collects each user goal's m_to threshold, in list order, and passes them with the player's
	/// score to the progress bar. Example: thresholds 100, 500 and 1000 with a score of 650 pass
	/// [100, 500, 1000] and 650. The score is also shown with comma grouping.
	/// </summary>
	private void SetPointProgress()
	{
		List<ThemeEventReward> goal_list = m_theme_detail.m_user_goal_reward;
		List<int> goals_list = new List<int>();

		for (int i = 0; i < goal_list.Count; i++)
		{
			goals_list.Add(goal_list[i].m_to);
		}

		long get_point = m_theme_detail.m_self_result.m_score;
		Transform bar_trans = m_ui_container["theme_tab_root"]["goals_root"]["point_progress_bar"].transform;
		
		SetProgressBar(bar_trans, goals_list, get_point);
		m_ui_container["theme_tab_root"]["goals_root"]["point_progress_root"]["cur_points_desc"].text = Util.LongValueToCommaString(get_point);
	}

	/// <summary>
	/// Same as SetPointProgress, but it uses the alliance goal rewards and the alliance score on
	/// the alliance root.
	/// </summary>
	private void SetAlliancePointProgress()
	{
		List<ThemeEventReward> goal_list = m_theme_detail.m_alliance_goal_reward;
		List<int> goals_list = new List<int>();
		
		for (int i = 0; i < goal_list.Count; i++)
		{
			goals_list.Add(goal_list[i].m_to);
		}
		
		long get_point = m_theme_detail.m_alliance_result.m_score;
		Transform bar_trans = m_ui_container["theme_tab_root"]["alliance_root"]["point_progress_bar"].transform;

		SetProgressBar(bar_trans, goals_list, get_point);
		m_ui_container["theme_tab_root"]["alliance_root"]["point_progress_root"]["cur_points_desc"].text = Util.LongValueToCommaString(get_point);
	}

	/// <summary>
	/// The transform must carry a MyOffsetProgress component; otherwise GetComponent returns null
	/// and the InitProgress call throws.
	/// </summary>
	private void SetProgressBar(Transform trans, List<int> goals_list, long get_point = 0)
	{
		MyOffsetProgress point_bar_Progress = trans.GetComponent<MyOffsetProgress>();
		point_bar_Progress.InitProgress(goals_list, get_point);
	}

	/// <summary>
	/// Creates one row per user goal. Each row's text gets the goal number and threshold joined by
	/// "&amp;"; for example, i 0 with m_to 1000 gives "1&amp;1,000" under label 65063.
	/// </summary>
	private void SetGoalList() 
	{
		List<ThemeEventReward> goal_list = m_theme_detail.m_user_goal_reward;

		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();
		
		Transform grid_list = m_ui_container["goals_root"]["goal_list_root"].transform;
		instantian.Init(grid_list, 0f, 0f, 1);
		instantian.Instantiate(goal_list.Count, ref trans_list);

		for (int i = 0; i < goal_list.Count; i++)
		{
			ThemeEventReward each_goal = goal_list[i];
			trans_list[i].localScale = Vector3.one;
			Transform each_trans = trans_list[i];
			
			m_ui_container[each_trans]["goal_desc"].text = DocmData.GetEscLabel(65063, (i + 1) + "&" + each_goal.m_to.ToString("n0"));
			// The reward list is filled before the row's description and list are stacked, so the
			// layout uses the real list content.
			SetGoalRewardItem(each_trans, each_goal, i);

			UiUtil.SetWidgetUpDown(m_ui_container[each_trans]["reward_desc_root"].transform, m_ui_container[each_trans]["reward_list_root"].transform, 0f, true);

			// Every row after the first is placed below the previous row, which chains the list
			// top to bottom.
			if (i > 0)
			{
				Transform cur_trans = trans_list[i - 1];
				UiUtil.SetWidgetUpDown(cur_trans, each_trans, 0f, true);
			}
		}
		UiUtil.SetWidgetUpDown(m_ui_container["goals_root"]["title_root"].transform, m_ui_container["goal_list_root"].transform, 1f, true);
	}

	/// <summary>
	/// Alliance version of SetGoalList. It uses label 65065, the alliance_goal_list_root panel and
	/// a zero gap under the title.
	/// </summary>
	private void SetAllianceGoalList() 
	{
		List<ThemeEventReward> alliance_goal_list = m_theme_detail.m_alliance_goal_reward;

		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();
		
		Transform grid_list = m_ui_container["alliance_root"]["alliance_goal_list_root"].transform;
		instantian.Init(grid_list, 0f, 0f, 1);
		instantian.Instantiate(alliance_goal_list.Count, ref trans_list);
		
		for (int i = 0; i < alliance_goal_list.Count; i++)
		{
			ThemeEventReward each_goal = alliance_goal_list[i];
			trans_list[i].localScale = Vector3.one;
			Transform each_trans = trans_list[i];
			
			m_ui_container[each_trans]["goal_desc"].text = DocmData.GetEscLabel(65065, (i + 1) + "&" + each_goal.m_to.ToString("n0"));
			SetGoalRewardItem(each_trans, each_goal, i);
			
			UiUtil.SetWidgetUpDown(m_ui_container[each_trans]["reward_desc_root"].transform, m_ui_container[each_trans]["reward_list_root"].transform, 0f, true);
			
			if (i > 0)
			{
				Transform cur_trans = trans_list[i - 1];
				UiUtil.SetWidgetUpDown(cur_trans, each_trans, 0f, true);
			}

		}
		UiUtil.SetWidgetUpDown(m_ui_container["alliance_root"]["title_root"].transform, m_ui_container["alliance_root"]["alliance_goal_list_root"].transform, 0f, true);
	}
	
	/// <summary>
	/// Fills one goal's rewards in 106-unit cells. Counts are shown as "*" plus the "n0" formatted
	/// number; for example, 1500 gives "*1,500". The has_get or not_get icon follows the goal's
	/// m_has_get, so every reward in one goal shows the same state.
	/// </summary>
	private void SetGoalRewardItem(Transform cur_tran, ThemeEventReward goal_reward, int index)
	{
		List<Reward> reward_list = goal_reward.m_reward_list;

		float grid_w = 106f;
		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();
		Transform reward_list_panel = m_ui_container[cur_tran]["reward_list_root"].transform;
		instantian.Init(reward_list_panel, grid_w, 1f, 1);
		instantian.Instantiate(reward_list.Count, ref trans_list);
		for (int j = 0; j < reward_list.Count; j++)
		{
			Reward each_reward = reward_list[j];
			trans_list[j].localScale = Vector3.one;
			Transform each_trans = trans_list[j];
			m_ui_container[each_trans]["num_desc"].text = "*" + each_reward.m_num.ToString("n0");
			if (each_reward.m_type == 1)
			{
				RewardUtil.SetReward(m_ui_container[each_trans]["reward_icon"].transform, each_reward, true, true, true);
			}
			else 
			{
				RewardUtil.SetReward(m_ui_container[each_trans]["reward_icon"].transform, each_reward, true, false, true);
			}
			// Release builds show only the reward name. Other builds prefix the type and id, for
			// example "(1)(2001)" before the name.
			if (Const.IS_RELEASE == true)
			{
				m_ui_container[each_trans]["name_desc"].text = each_reward.m_name;
			}
			else 
			{
				m_ui_container[each_trans]["name_desc"].text = "(" + each_reward.m_type + ")" + "(" + each_reward.m_id + ")" + each_reward.m_name;
			}
			// The name is placed 10 units beside the icon after both are set, so the layout uses
			// the final icon.
			UiUtil.SetWidgetLeftRight(m_ui_container[each_trans]["reward_icon"].transform, 
			                          m_ui_container[each_trans]["name_desc"].transform,
			                          10f,
			                          true);

			if (goal_reward.m_has_get)
			{
				m_ui_container[each_trans]["result_icon_root"]["has_get"].active = true;
				m_ui_container[each_trans]["result_icon_root"]["not_get"].active = false;
			}
			else 
			{
				m_ui_container[each_trans]["result_icon_root"]["has_get"].active = false;
				m_ui_container[each_trans]["result_icon_root"]["not_get"].active = true;
			}

			UiUtil.SetShadowItemDepth(m_ui_container[each_trans]["goals_rewards_bg"].transform, j);
		}
	}

	/// <summary>
	/// Preview mode of the rank tab. It lists every rank reward band with its rewards in 104-unit
	/// cells and chains bands with a gap of 2.
	/// </summary>
	private void SetRankTabRewardInfo()
	{
		m_ui_container["rank_root"]["rank_list_root"]["preview_status"].SetTab();
		m_ui_container["rank_bottom_bar_status"]["preview_bottom_bar_root"].SetTab();
		UiUtil.SetBackgroundHeight(m_ui_container["rank_root"]["preview_status"]["rank_rewards_info_desc"].transform, m_ui_container["rank_root"]["preview_status"]["title_bg"].transform, AlignEnum.TOP, 4f);

		List<ThemeEventReward> reward_rank_band = m_theme_detail.m_rank_reward;

		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();

		Transform list_panel = m_ui_container["rank_root"]["preview_reward_list_root"]["reward_list_panel"].transform;
		instantian.Init(list_panel, 0f, 0f, 1);
		instantian.Instantiate(reward_rank_band.Count, ref trans_list);

		// item instantian
		for (int i = 0; i < reward_rank_band.Count; i++)
		{
			ThemeEventReward each_rank_band = reward_rank_band[i];
			trans_list[i].localScale = Vector3.one;
			Transform each_trans = trans_list[i];

			// A band covering a single rank uses label 65064 with one number. A range uses 65082
			// with "from&to"; for example, ranks 4 to 10 give "4&10".
			if (each_rank_band.m_from == each_rank_band.m_to)
			{
				m_ui_container[each_trans]["reward_desc"].text = DocmData.GetEscLabel(65064, each_rank_band.m_from.ToString());
			}
			else 
			{
				m_ui_container[each_trans]["reward_desc"].text = DocmData.GetEscLabel(65082, each_rank_band.m_from.ToString() + "&" + each_rank_band.m_to.ToString());
			}

			List<Reward> reward_list = each_rank_band.m_reward_list;

			float grid_w = 104f;
			ObjInstantian reward_list_instantian = new ObjInstantian();
			List<Transform> reward_trans_list = new List<Transform>();
			Transform reward_list_panel = m_ui_container[each_trans]["reward_list_root"].transform;

			reward_list_instantian.Init(reward_list_panel, grid_w, 1f, 1);
			reward_list_instantian.Instantiate(reward_list.Count, ref reward_trans_list);

			for (int j = 0; j < reward_list.Count; j++)
			{
				Reward each_reward = reward_list[j];
				reward_trans_list[j].localScale = Vector3.one;
				Transform each_reward_trans = reward_trans_list[j];

				SetRewardItem(each_reward_trans, each_reward);

				UiUtil.SetShadowItemDepth(m_ui_container[each_reward_trans]["rank_rewards_bg"].transform, j);
			}
			UiUtil.SetWidgetUpDown(m_ui_container[each_trans]["reward_desc_root"].transform, m_ui_container[each_trans]["reward_list_root"].transform, 0f, true);

			if (i > 0)
			{
				Transform cur_trans = trans_list[i - 1];
				UiUtil.SetWidgetUpDown(cur_trans, each_trans, 2f, true);
			}
		}
		UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["preview_status"]["title_root"].transform, 
		                       m_ui_container["rank_root"]["preview_status"]["reward_list_panel"].transform, 
		                       0f, true);
	}

	/// <summary>
	/// Ranking mode of the rank tab. It sets the ongoing bar and layout, shows the last update
	/// time, then fills the own-rank row and the list from m_rank_result.
	/// </summary>
	private void SetRankTabRankInfo()
	{
		m_ui_container["rank_bottom_bar_status"]["ongoing_bottom_bar_root"].SetTab();
		m_ui_container["rank_root"]["rank_list_root"]["ongoing_status"].SetTab();
		UiUtil.SetBackgroundHeight(m_ui_container["rank_root"]["ongoing_status"]["rank_rewards_info_desc"].transform, m_ui_container["rank_root"]["ongoing_status"]["title_bg"].transform, AlignEnum.TOP, 4f);
		UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["title_root"].transform, m_ui_container["rank_root"]["ongoing_status"]["rank_desc_root"].transform, 1f, true);
		UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["rank_desc_root"].transform, m_ui_container["rank_root"]["ongoing_status"]["self_rank_root"].transform, 1f, true);

		ThemeEventBrief theme_event_brief = m_theme_detail.m_basic;
		List<UserResult> rank_result_list = m_theme_detail.m_rank_result;
		UserResult self_result = m_theme_detail.m_self_result;

		m_ui_container["ongoing_rank_list_root"]["rank_desc_root"]["refresh_time_desc"].text = DocmData.GetEscLabel(30003, Util.SecToYMDHMS(theme_event_brief.m_last_update_time));

		// When the list is empty, the own rank is never read: label 65074 is shown and the list is
		// hidden.
		if (rank_result_list.Count > 0)
		{
			// An own rank of 0 shows tip 65073. An accurate rank (m_is_accurate 1) fills the full
			// own row. Any other rank shows tip 65083 with the rank number.
			if (self_result.m_rank == 0)
			{
				m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
				m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetLabel(65073);
			}
			else if (self_result.m_is_accurate == 1)
			{
				m_ui_container["ongoing_rank_list_root"]["have_rank_status"].SetTab();
				m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["rank_desc"].text = self_result.m_rank.ToString();
				// The server is shown as "K" plus the sid; for example, sid 12 gives "K12".
				m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["server_desc"].text =  "K" + self_result.m_sid;
				if (string.IsNullOrEmpty(self_result.m_al_short_name))// 未加入联盟
				{
					m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["name_desc"].text = self_result.m_uname;
				}
				else
				{
					// When an alliance short name exists, label 92 formats it and the result is
					// placed before the user name.
					m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["name_desc"].text = DocmData.GetEscLabel(92, self_result.m_al_short_name) + self_result.m_uname;
				}
				// m_show_rank_score decides whether the points text is shown; when it is false,
				// the score is hidden rather than cleared.
				if (m_theme_detail.m_basic.m_show_rank_score)
				{
					m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].active = true;
					m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].text = Util.LongValueToCommaString(self_result.m_score);
				}
				else
				{
					m_ui_container["ongoing_rank_list_root"]["have_rank_status"]["points_desc"].active = false;
				}
			}
			else 
			{
				m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
				m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetEscLabel(65083, self_result.m_rank.ToString());
			}
			m_ui_container["ongoing_rank_list_root"]["rank_list_root"].active = true;
			SetRankItem();
		}
		else 
		{
			m_ui_container["ongoing_rank_list_root"]["no_rank_status"].SetTab();
			m_ui_container["ongoing_rank_list_root"]["no_rank_status"]["tips_desc"].text = DocmData.GetLabel(65074);
			m_ui_container["ongoing_rank_list_root"]["rank_list_root"].active = false;
		}
	}

	/// <summary>
	/// Fills one reward cell of a rank band. SetReward always gets false as its fourth argument
	/// here. The count is not grouped, so 1500 shows as "*1500".
	/// </summary>
	private void SetRewardItem(Transform trans, Reward reward)
	{
		if (Const.IS_RELEASE == true)
		{
			m_ui_container[trans]["name_desc"].text = reward.m_name;
		}
		else
		{
			m_ui_container[trans]["name_desc"].text = "(" + reward.m_type + ")" + "(" + reward.m_id + ")" + reward.m_name;
		}
		RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, reward, true, false, true);
		m_ui_container[trans]["num_desc"].text = "*" + reward.m_num;
	}

	/// <summary>
	/// Creates one row per ranked user and chains the rows with a gap of 2, then places the list
	/// under the own-rank row.
	/// </summary>
	private void SetRankItem()
	{
		List<UserResult> rank_result_list = m_theme_detail.m_rank_result;

		ObjInstantian instantian = new ObjInstantian();
		List<Transform> trans_list = new List<Transform>();

		Transform list_panel = m_ui_container["ongoing_rank_list_root"]["rank_list_root"]["rank_list_panel"].transform;
		instantian.Init(list_panel, 0f, 0f, 1);
		instantian.Instantiate(rank_result_list.Count, ref trans_list);
		
		// item instantian
		for (int i = 0; i < rank_result_list.Count; i++)
		{
			UserResult each_user_result= rank_result_list[i];
			trans_list[i].localScale = Vector3.one;
			Transform each_trans = trans_list[i];
			// Ranks 1 to 3 use icons from GetIconName(92, rank - 1), meaning indices 0 to 2, and
			// hide the number text. All other ranks show the number and hide the sprite.
			if (each_user_result.m_rank >= 1 && each_user_result.m_rank <= 3)
			{
				m_ui_container[each_trans]["rank_sp"].icon = DataUtil.GetIconName(92, each_user_result.m_rank - 1);
				m_ui_container[each_trans]["rank_desc"].active = false;
			}
			else 
			{
				m_ui_container[each_trans]["rank_desc"].text = each_user_result.m_rank.ToString();
				m_ui_container[each_trans]["rank_sp"].active = false;
			}
			m_ui_container[each_trans]["server_desc"].text = "K" + each_user_result.m_sid;
			if (string.IsNullOrEmpty(each_user_result.m_al_short_name)) //未加入联盟
			{
				m_ui_container[each_trans]["name_desc"].text = each_user_result.m_uname;
			}
			else
			{
				m_ui_container[each_trans]["name_desc"].text = DocmData.GetEscLabel(92, each_user_result.m_al_short_name) + each_user_result.m_uname;
			}

			if (m_theme_detail.m_basic.m_show_rank_score)
			{
				m_ui_container[each_trans]["points_desc"].active = true;
				m_ui_container[each_trans]["points_desc"].text = Util.LongValueToCommaString(each_user_result.m_score);
			}
			else
			{
				m_ui_container[each_trans]["points_desc"].active = false;
			}
			// Each row object is renamed with the user id; for example, uid 42 gives
			// "[42]rank_list_item".
			m_ui_container[each_trans].gameObject.name = "[" + each_user_result.m_uid + "]" + "rank_list_item";

			if (i > 0)
			{
				Transform cur_trans = trans_list[i - 1];
				UiUtil.SetWidgetUpDown(cur_trans, each_trans, 2f, true);
			}

			// The click background depth follows the row index, matching the list order.
			UiUtil.SetShadowItemDepth(m_ui_container[each_trans]["click_background"].transform, i);
		}
		UiUtil.SetWidgetUpDown(m_ui_container["rank_root"]["ongoing_status"]["self_rank_root"].transform, m_ui_container["rank_root"]["ongoing_status"]["rank_list_root"].transform, 2f, true);
	}

	/// <summary>
	/// Tints the header illustration, kingdom background and name background to 140/255 (about
	/// 0.55) on each channel. It then records the gray state so UpdateThemeDetailPage does not
	/// repeat the tint.
	/// </summary>
	private void SetPictureGray(Transform trans)
	{
		UITexture texture = m_ui_container[trans]["theme_event_item_bg_icon"].gameObject.GetComponent<UITexture>();
		texture.color = new Color(140f / 255f, 140f / 255f, 140f / 255f);

		UISprite kingdow_bg = m_ui_container[trans]["kingdom_bg"].gameObject.GetComponent<UISprite>();
		kingdow_bg.color = new Color(140f / 255f, 140f / 255f, 140f / 255f);

		UISprite name_bg = m_ui_container[trans]["name_bg"].gameObject.GetComponent<UISprite>();
		name_bg.color = new Color(140f / 255f, 140f / 255f, 140f / 255f);
		m_theme_btn_gray = true;
	}

	/// <summary>
	/// Resets the color of the same three header widgets and clears the gray flag, so a later ended
	/// check can gray the header again.
	/// </summary>
	private void SetPictureNormalColor(Transform trans)
	{
		UITexture texture = m_ui_container[trans]["theme_event_item_bg_icon"].gameObject.GetComponent<UITexture>();
		texture.color = new Color(255f, 255f, 255f);
		
		UISprite kingdow_bg = m_ui_container[trans]["kingdom_bg"].gameObject.GetComponent<UISprite>();
		kingdow_bg.color = new Color(255f, 255f, 255f);
		
		UISprite name_bg = m_ui_container[trans]["name_bg"].gameObject.GetComponent<UISprite>();
		name_bg.color = new Color(255f, 255f, 255f);
		m_theme_btn_gray = false;
	}
}
