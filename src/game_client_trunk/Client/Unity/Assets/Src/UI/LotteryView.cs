/*
 * Drives a lottery window with two modes chosen by LotteryInfo.m_type. Value 2 shows the activity
 * board with lucky-point goals, one-shot and multi-result draws and a countdown; any other value
 * shows the normal board with best prizes and a scrolling winners line. view_init looks up the
 * widgets once, view_open fills them from the LotteryInfo passed in the map, and the draw buttons
 * call StartSpin, which arms the step counters that Update advances each frame around a ring of
 * sixteen prize slots. When the spin lands, Update opens the prize page or the chest page, or
 * rebroadcasts the open action with a refresh flag so the highlight survives the reload. The chest
 * handlers and the best-prize popup read the same stored m_lottery_info, so view_open with
 * lottery_info has to run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class LotteryView : WindowBaseView
{
	/// <summary>
	/// Number of slots in the spin ring; view_init expects this many prize_item children and
	/// view_open reads this many entries from m_show_list.
	/// </summary>
	private const int PRIZE_COUNT = 16;
	/// <summary>
	/// Step delay at full speed; StartSpin resets m_spin_interval to it.
	/// </summary>
	private const float MIN_SPIN_INTERVAL = 0.025f;
	private const float MAX_SPIN_INTERVAL = 0.6f;
	/// <summary>
	/// Growth factor applied to the step delay on each of the last steps, capped at
	/// MAX_SPIN_INTERVAL; Update has the traced numbers.
	/// </summary>
	private const float SPIN_ACCELORATE = 1.7f;
	/// <summary>
	/// Seconds between toggles of the two prize_seperator children in Update.
	/// </summary>
	private const float FLASH_INTERVAL = 0.3f;
	/// <summary>
	/// Chest slots on the chest page; the chest handlers index m_chest_show_list up to this count.
	/// </summary>
	private const int CHEST_NUM = 3;

	private UIPlayTween play_tween;
	private UIPlayTween m_chest_tween;
	private UIPlayTween m_prize_tween;
	/// <summary>
	/// Latest data from view_open; every other handler reads it, so it must be set before a draw,
	/// chest or popup handler runs.
	/// </summary>
	private LotteryInfo m_lottery_info;
	private string m_current_lottery_type;
	private TabGroup m_lottery_type_tabgroup = new TabGroup();

	/// <summary>
	/// Child name (enough_status or not_enough_status) picked in view_open, kept so StartSpin
	/// toggles the drawing nodes under the same tab that is showing.
	/// </summary>
	private string m_once_enough_status;
	private string m_crazy_enough_status;

	private TabGroup m_normal_operation_tabgroup = new TabGroup();

	private TabGroup m_activity_once_tabgroup = new TabGroup();
	private TabGroup m_activity_crazy_tabgroup = new TabGroup();

	private ObjInstantian m_activity_goal_list = new ObjInstantian();

	/// <summary>
	/// Local x range the goal markers are spread over; view_open shows the spacing.
	/// </summary>
	private static int goal_bar_offset_left = 0;
	private static int goal_bar_offset_right = 490;

	private TabGroup m_activity_goal_reward_btn_tabgroup = new TabGroup();

	private List<UnityEngine.Transform> m_prize_trans_list = new List<UnityEngine.Transform>();
	private InstantianObjList m_goal_reward_obj_list = new InstantianObjList();

	private InstantianObjList m_prize_detail_obj_list = new InstantianObjList();

	/// <summary>
	/// Lucky points captured in view_open; ShowPrize subtracts it from the current total to show
	/// the gain from the last draw.
	/// </summary>
	private int m_last_user_score;

	private SPIN_TYPE m_spin_type;
	/// <summary>
	/// Ring steps taken since StartSpin; Update compares it with m_select_step and
	/// m_start_slowing_step.
	/// </summary>
	private int m_cur_step;
	/// <summary>
	/// Step at which the highlight rests on the result slot: the result index plus three full laps
	/// of 16.
	/// </summary>
	private int m_select_step;
	private int m_start_slowing_step;
	private bool m_is_spining;
	private float m_spin_interval;
	private float m_spin_time;
	/// <summary>
	/// Slot currently highlighted; kept across a refresh open so the ring does not jump back to
	/// slot 0.
	/// </summary>
	private int m_cur_selecetd_idx;
	private float m_cur_flash_time;
	/// <summary>
	/// Which of the two prize_seperator children (0 or 1) is visible; Update flips it.
	/// </summary>
	private int m_cur_flash_idx;
	/// <summary>
	/// False when view_open gets a refresh key; the highlight then stays where the last spin ended.
	/// </summary>
	private bool m_need_repos;

	private TabGroup m_chest_status_tabgroup = new TabGroup();
	private List<UnityEngine.Transform> m_chest_trans_list = new List<UnityEngine.Transform>();
	/// <summary>
	/// Set once chests are revealed, so repeated clicks and open-all do nothing until
	/// ShowClosedChest clears it.
	/// </summary>
	private bool m_is_chest_open;
	/// <summary>
	/// Number of best-prize entries read from m_big_list, so that list needs at least four items.
	/// </summary>
	private static int best_prize_count = 4;
	public string chest_icon_name = "8-273";

	/// <summary>
	/// Looks up every widget once and fills the tab groups and lists that later code switches by
	/// child name; base.view_init runs last, after all lookups.
	/// </summary>
	public override void view_init(Hashtable map)
	{
		// The window's own UIPlayTween animates the root object for view_open and view_close.
		play_tween = m_trans.GetComponent("UIPlayTween") as UIPlayTween;
		play_tween.tweenTarget = m_trans.gameObject;

		m_ui_container.Prepare(new string[]
		{
			"close_btn",
			"lottery_page", "chest_page", "activity_goal_reward_page", "detail_pop_window", "prize_page", "curtain_bg",
			"lottery_normal", "lottery_type_root", "lottery_activity",
			"normal_operation_root",

			"activity_once_root",
			"activity_crazy_root",
			
			"normal_best_prize_item_root", "normal_title_scroll_view", "normal_title_lb",
			"lucky_point_progress_lb", "activity_progress_bar", "goal_item_list_root",
			"activity_goal_reached_sp", "activity_goal_reached_count_lb", "activity_time_left_lb",
			"activity_goal_reward_root",

			"prize_seperator", "drawing_anim",
			"selected_frames", "prize_selected_border", "prize_selected_icon", "prize_selected_name_lb", "prize_selected_anim",

			"goal_reward_list_panel", "goal_reward_list_root",
			"lucky_point_goal_item", "goal_reward_item", "lucky_point_desc",

			"prize_detail_list_panel", "prize_detail_list_root", "prize_detail_item", "lucky_point_add_lb",
			"chest_detail_item_list", "open_status", "not_open_status", "openall_gem_num_lb"
		});

		m_chest_tween = m_ui_container["chest_page"].transform.GetComponent("UIPlayTween") as UIPlayTween;
		m_chest_tween.tweenTarget = m_ui_container["chest_page"].transform.gameObject;
		// resetOnPlay makes each Play(true) start the chest tween from its beginning, since the
		// page is opened again for every chest result.
		m_chest_tween.resetOnPlay = true;

		m_prize_tween = m_ui_container["prize_page"].transform.GetComponent("UIPlayTween") as UIPlayTween;
		m_prize_tween.tweenTarget = m_ui_container["prize_page"].transform.gameObject;
		m_prize_tween.resetOnPlay = true;

		m_ui_container["curtain_bg"].icon = "1000-38";

		m_lottery_type_tabgroup.AddTab(m_ui_container["lottery_type_root"]["lottery_normal"].transform);
		m_lottery_type_tabgroup.AddTab(m_ui_container["lottery_type_root"]["lottery_activity"].transform);

		m_normal_operation_tabgroup.AddTab(m_ui_container["normal_operation_root"]["not_enough_status"].transform);
		m_normal_operation_tabgroup.AddTab(m_ui_container["normal_operation_root"]["enough_status"].transform);
		m_normal_operation_tabgroup.AddTab(m_ui_container["normal_operation_root"]["drawing_status"].transform);

		m_activity_goal_list.Init(m_ui_container["goal_item_list_root"].transform, 0, 0, 1);
		m_activity_once_tabgroup.AddTab(m_ui_container["activity_once_root"]["not_enough_status"].transform);
		m_activity_once_tabgroup.AddTab(m_ui_container["activity_once_root"]["enough_status"].transform);

		m_activity_crazy_tabgroup.AddTab(m_ui_container["activity_crazy_root"]["not_enough_status"].transform);
		m_activity_crazy_tabgroup.AddTab(m_ui_container["activity_crazy_root"]["enough_status"].transform);

		m_activity_goal_reward_btn_tabgroup.AddTab(m_ui_container["activity_goal_reward_root"]["not_drawing"].transform);
		m_activity_goal_reward_btn_tabgroup.AddTab(m_ui_container["activity_goal_reward_root"]["drawing_status"].transform);

		// Caches the sixteen ring slots in index order, so m_prize_trans_list[i] lines up with
		// m_show_list[i] in view_open and SelectPrizeItem.
		for (int i = 0; i < PRIZE_COUNT; ++i)
		{
			m_prize_trans_list.Add(m_ui_container["prize_item_list_root"][Util.AddParam(i) + "prize_item"].transform);
		}

		// Two templates for the goal reward page: a 41-high header row for each goal and a
		// 130-high row for each reward, in this order, matching the indices 0 and 1 used by
		// view_activity_goal_reward_btn.
		List<InstantianObjList.Item> item_list = new List<InstantianObjList.Item>();
		item_list.Add(new InstantianObjList.Item()
		{
			m_name = "lucky_point_goal_item",
			m_height = 41,
			m_line_num = 1
		});
		item_list.Add(new InstantianObjList.Item()
		{
			m_name = "goal_reward_item",
			m_height = 130,
			m_line_num = 1
		});
		this.m_goal_reward_obj_list.Init(
			m_ui_container["goal_reward_list_panel"].transform,
			m_ui_container["goal_reward_list_root"].transform,
			item_list,
			InstantianObjList.ScrollDirection.Vertical,
			true,
			1);

		m_prize_detail_obj_list.Init(
			m_ui_container["prize_detail_list_panel"].transform,
			m_ui_container["prize_detail_list_root"].transform,
			null,
			190, 150, 50,
			InstantianObjList.ScrollDirection.Horizontal
			);

		m_chest_status_tabgroup.AddTab(m_ui_container["open_status"].transform);
		m_chest_status_tabgroup.AddTab(m_ui_container["not_open_status"].transform);

		// Caches the three chest slots; the chest handlers index m_chest_trans_list in step with
		// m_chest_show_list and m_chest_big_list.
		for (int i = 0; i < CHEST_NUM; ++i)
		{
			UnityEngine.Transform trans = m_ui_container["chest_detail_item_list"][Util.AddParam(i) + "chest_item"].transform;
			m_chest_trans_list.Add(trans);
		}

		base.view_init(map);
	}

	public override void view_uninit(Hashtable map)
	{
		base.view_uninit(map);
	}

	/// <summary>
	/// Fills the window from the lottery_info entry of the map; without that key only the shell is
	/// shown and the overlay pages are hidden.
	/// </summary>
	public override IEnumerator view_open(Hashtable map)
	{
		m_ui_container[m_trans].active = true;
		play_tween.Play(true);

		// A refresh open, sent from Update after a normal spin, keeps m_cur_selecetd_idx; any
		// other open puts the highlight back on slot 0.
		if (map.ContainsKey("refresh"))
		{
			m_need_repos = false;
		}
		else
		{
			m_need_repos = true;
		}

		// Every open starts on the main lottery page with the overlay pages closed.
		m_ui_container["chest_page"].active = false;
		m_ui_container["activity_goal_reward_page"].active = false;
		m_ui_container["prize_page"].active = false;
		m_ui_container["detail_pop_window"].active = false;

		if (map.ContainsKey("lottery_info"))
		{
			m_lottery_info = (LotteryInfo)map["lottery_info"];
			m_last_user_score = m_lottery_info.m_user_score;

			// Any type other than 2 is treated as the normal board.
			if (m_lottery_info.m_type != 2)
			{
				m_lottery_type_tabgroup.SetTab("lottery_normal");

				bool is_someone_won = false;
				string str_show = string.Empty;
				// Builds one best-prize card per entry; a collect status of 1 or 2 also appends a
				// winner line to str_show, padded with spaces, and turns on the scrolling title.
				for (int i = 0; i < best_prize_count; ++i)
				{
					LotteryNormalBigItem best_item = m_lottery_info.m_big_list[i];
					UnityEngine.Transform best_item_trans = m_ui_container["normal_best_prize_item_root"][Util.AddParam(i) + "best_prize_item"].transform;

					UnityEngine.Transform level_lb_trans = m_ui_container[best_item_trans]["prize_level_lb"].transform;
					UnityEngine.Transform level_bg_trans = m_ui_container[best_item_trans]["prize_level_bg"].transform;

					RewardUtil.SetReward(m_ui_container[best_item_trans]["prize_icon"].transform, best_item.m_reward, false, false, false);
					if (best_item.m_reward.m_level > 0)
					{
						m_ui_container[level_lb_trans].active = true;
						m_ui_container[level_bg_trans].active = true;
						m_ui_container[level_lb_trans].text = DocmData.GetEscLabel(14, best_item.m_reward.m_level.ToString());
						UiUtil.AdaptWidgetSize(level_lb_trans, level_bg_trans, 4, 1);
					}
					else
					{
						m_ui_container[level_lb_trans].active = false; ;
						m_ui_container[level_bg_trans].active = false;
					}

					switch (best_item.m_collect_status)
					{
						case 0:
							m_ui_container[best_item_trans]["prize_nobody_status"].active = true;
							m_ui_container[best_item_trans]["prize_mine_status"].active = false;
							m_ui_container[best_item_trans]["prize_other_status"].active = false;
							break;
						case 1:
							m_ui_container[best_item_trans]["prize_nobody_status"].active = false;
							m_ui_container[best_item_trans]["prize_mine_status"].active = true;
							m_ui_container[best_item_trans]["prize_other_status"].active = false;
							is_someone_won = true;
							ServerBrief server_info = ServerModel.GetTileBySvrId(best_item.m_sid);
							str_show += DocmData.GetEscLabel(32022,
														best_item.m_uname + "&" + server_info.m_name + "&" + best_item.m_reward.m_name);
							str_show += "          ";
							break;
						case 2:
							m_ui_container[best_item_trans]["prize_nobody_status"].active = false;
							m_ui_container[best_item_trans]["prize_mine_status"].active = false;
							m_ui_container[best_item_trans]["prize_other_status"].active = true;
							is_someone_won = true;
							ServerBrief server_info1 = ServerModel.GetTileBySvrId(best_item.m_sid);
							str_show += DocmData.GetEscLabel(32022,
														best_item.m_uname + "&" + server_info1.m_name + "&" + best_item.m_reward.m_name);
							str_show += "          ";
							break;
					}
				}

				// The winners line scrolls across the clipped scroll view; the tween is added on
				// first use and disabled again when there is no winner to show.
				TweenPosition tween_pos = m_ui_container["normal_title_lb"].transform.GetComponent("TweenPosition") as TweenPosition;
				UnityEngine.Transform title_trans = m_ui_container["normal_title_lb"].transform;
				UnityEngine.Vector3 title_pos = title_trans.localPosition;

				if (is_someone_won)
				{
					m_ui_container["normal_title_lb"].text = str_show;

					if (tween_pos == null)
					{
						title_trans.gameObject.AddComponent<TweenPosition>();
					}
					// Fetched again so a component added just above is the one configured.
					tween_pos = title_trans.GetComponent("TweenPosition") as TweenPosition;
					float title_width = title_trans.GetComponent<UIWidget>().localSize.x;
					UnityEngine.Transform title_view_trans = m_ui_container["normal_title_scroll_view"].transform;
					float clip_width = title_view_trans.GetComponent<UIPanel>().finalClipRegion.z;
					// Starts the text half its width plus half the clip width right of the panel
					// centre and ends it as far to the left, so it enters and leaves fully hidden.
					// With a clip width of 400 and text width of 1000 the tween loops from x = 700
					// to x = -700 over 30 seconds.
					float pos_x = (clip_width + title_width) / 2;
					tween_pos.from = new UnityEngine.Vector3(pos_x, title_pos.y, title_pos.z);
					tween_pos.to = new UnityEngine.Vector3(-pos_x, title_pos.y, title_pos.z);
					tween_pos.style = UITweener.Style.Loop;
					tween_pos.duration = 30.0f;
					tween_pos.Play();
				}
				else
				{
					// With no winner the static label is centred and any earlier marquee tween is
					// stopped.
					m_ui_container[title_trans].text = DocmData.GetLabel(32020);
					title_trans.localPosition = new UnityEngine.Vector3(0, title_pos.y, title_pos.z);

					if (tween_pos != null)
					{
						tween_pos.enabled = false;
					}
				}

				// The chosen tab name is reused to address the requirement label inside that tab.
				string enough_status;
				if (m_lottery_info.m_normal_is_enough == REQUIRE_STATUS.ENOUGH)
				{
					enough_status = "enough_status";
				}
				else
				{
					enough_status = "not_enough_status";
				}
				m_normal_operation_tabgroup.SetTab(enough_status);

				m_ui_container["prize_selected_anim"].active = false;


				m_ui_container["normal_operation_root"][enough_status]["normal_require_lb"].text = 
					DocmData.GetEscLabel(32023,
					ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetNormalRequireCount());
			}
			else
			{
				// Activity board: lucky point progress, goal markers, the two draw buttons and a
				// countdown.
				m_lottery_type_tabgroup.SetTab("lottery_activity");

				m_activity_goal_reward_btn_tabgroup.SetTab("not_drawing");

				// Once the score reaches m_max_score the numeric progress text is replaced by a
				// fixed label.
				if (m_lottery_info.m_user_score < m_lottery_info.m_max_score)
				{
					m_ui_container["lucky_point_progress_lb"].text =
						DocmData.GetEscLabel(32007, m_lottery_info.m_user_score.ToString() +
									"&" + m_lottery_info.m_max_score.ToString());
				}
				else
				{
					m_ui_container["lucky_point_progress_lb"].text =
						DocmData.GetLabel(32026);
				}


				int goal_count = m_lottery_info.m_goal_list.Count;
				if (goal_count > 0)
				{
					List<UnityEngine.Transform> goal_trans_list = new List<UnityEngine.Transform>();
					// Creates one marker per goal; the progress math below takes the goals in
					// ascending score order.
					m_activity_goal_list.Instantiate(m_lottery_info.m_goal_list.Count, ref goal_trans_list, true);
					for (int i = 0; i < goal_trans_list.Count; ++i)
					{
						LotteryEventGoal goal_item = m_lottery_info.m_goal_list[i];
						m_ui_container[goal_trans_list[i]]["goal_point_lb"].text = goal_item.m_score.ToString();

						UnityEngine.Vector3 pos = m_ui_container[goal_trans_list[i]].transform.localPosition;
						// Markers are spaced evenly with the last one at the right end: with four
						// goals they sit at x = 122.5, 245, 367.5 and 490.
						float pos_x = goal_bar_offset_left + (goal_bar_offset_right - goal_bar_offset_left) * 1.0f / goal_trans_list.Count * (i + 1);
						m_ui_container[goal_trans_list[i]].transform.localPosition = new UnityEngine.Vector3(pos_x, pos.y, pos.z);


						// The bar is split into equal segments, one per goal, and only the segment
						// holding the score sets the value. Goals 100, 200, 300, 400 with score
						// 250: i = 2 is the first goal at or above 250 and last_goal is 200, so
						// the value is (50 / 100 + 2) / 4 = 0.625; at i = 3 the score is not above
						// 300, so nothing changes. A score above every goal sets nothing here.
						if (m_lottery_info.m_user_score <= goal_item.m_score)
						{
							if (i == 0)
							{
								m_ui_container["activity_progress_bar"].sliderValue = m_lottery_info.m_user_score * 1.0f
											/ goal_item.m_score / m_lottery_info.m_goal_list.Count;
							}
							else
							{
								int last_goal = m_lottery_info.m_goal_list[i - 1].m_score;
								if (m_lottery_info.m_user_score > last_goal)
								{
									m_ui_container["activity_progress_bar"].sliderValue = ((m_lottery_info.m_user_score - last_goal) * 1.0f / (goal_item.m_score - last_goal) + i) / m_lottery_info.m_goal_list.Count;
								}
							}
						}
					}

					m_ui_container[goal_trans_list[goal_count - 1]]["vertical_line_sp"].active = false;
				}

				// The reached-goal badge shows only when m_prize_count is positive.
				if (m_lottery_info.m_prize_count > 0)
				{
					m_ui_container["activity_goal_reached_sp"].active = true;
					m_ui_container["activity_goal_reached_count_lb"].text = m_lottery_info.m_prize_count.ToString();
				}
				else
				{
					m_ui_container["activity_goal_reached_sp"].active = false;
				}

				// The tab name chosen here is stored so StartSpin reaches the same subtree; the
				// label in the enough tab is reset to white because StartSpin may have tinted it
				// red on an earlier draw.
				if (m_lottery_info.m_activity_is_once_enough == REQUIRE_STATUS.ENOUGH)
				{
					m_once_enough_status = "enough_status";
					m_ui_container["activity_once_root"][m_once_enough_status]["activity_require_lb"].color = UnityEngine.Color.white;
				}
				else
				{
					m_once_enough_status = "not_enough_status";
				}
				m_activity_once_tabgroup.SetTab(m_once_enough_status);
				m_ui_container["activity_once_root"][m_once_enough_status]["not_drawing_status"].active = true;
				m_ui_container["activity_once_root"][m_once_enough_status]["drawing_status"].active = false;
				m_ui_container["activity_once_root"][m_once_enough_status]["activity_require_lb"].text = DocmData.GetEscLabel(32023,
					ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetOnceRequireCount());

				if (m_lottery_info.m_activity_is_crazy_enough == REQUIRE_STATUS.ENOUGH)
				{
					m_crazy_enough_status = "enough_status";
					m_ui_container["activity_crazy_root"][m_crazy_enough_status]["activity_crazy_require_lb"].color = UnityEngine.Color.white;
				}
				else
				{
					m_crazy_enough_status = "not_enough_status";
				}
				m_activity_crazy_tabgroup.SetTab(m_crazy_enough_status);
				m_ui_container["activity_crazy_root"][m_crazy_enough_status]["not_drawing_status"].active = true;
				m_ui_container["activity_crazy_root"][m_crazy_enough_status]["drawing_status"].active = false;
				m_ui_container["activity_crazy_root"][m_crazy_enough_status]["activity_crazy_require_lb"].text = DocmData.GetEscLabel(32023,
					ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetCrazyRequireCount());

				long time_left = m_lottery_info.m_end_time - TimerManager.GameTime();
				m_ui_container["activity_time_left_lb"].text = DocmData.GetEscLabel(32024, Util.SecToString(time_left));
				// Cancelling first keeps a reopened window from stacking a second repeating timer;
				// the label then refreshes every second, starting one second from now.
				this.CancelInvoke("UpdateActivityLeftTime");
				this.InvokeRepeating("UpdateActivityLeftTime", 1, 1);
			}

			// Fills the sixteen ring slots from m_show_list in both modes; the count badge appears
			// only for a count above 1 and the level badge only for a level above 0.
			for (int i = 0; i < PRIZE_COUNT; ++i)
			{
				Reward reward_item = m_lottery_info.m_show_list[i];
				UnityEngine.Transform count_label_trans = m_ui_container[m_prize_trans_list[i]]["prize_count_lb"].transform;
				UnityEngine.Transform count_bg_trans = m_ui_container[m_prize_trans_list[i]]["prize_count_bg"].transform;
				UnityEngine.Transform level_label_trans = m_ui_container[m_prize_trans_list[i]]["prize_level_lb"].transform;
				UnityEngine.Transform level_bg_trans = m_ui_container[m_prize_trans_list[i]]["prize_level_bg"].transform;

				m_ui_container[m_prize_trans_list[i]]["prize_item_icon"].icon = reward_item.m_icon_name;
				if (reward_item.m_num > 1)
				{
					m_ui_container[count_bg_trans].active = true;
					m_ui_container[count_label_trans].active = true;
					m_ui_container[count_label_trans].text = DocmData.GetEscLabel(62, reward_item.m_num.ToString());
					UiUtil.AdaptWidgetSize(count_label_trans, count_bg_trans, 4, 1);

				}
				else
				{
					m_ui_container[count_bg_trans].active = false;
					m_ui_container[count_label_trans].active = false;
				}
				if (reward_item.m_level > 0)
				{
					m_ui_container[level_bg_trans].active = true;
					m_ui_container[level_label_trans].active = true;
					m_ui_container[level_label_trans].text = DocmData.GetEscLabel(14, reward_item.m_level.ToString());
					UiUtil.AdaptWidgetSize(level_label_trans, level_bg_trans, 4, 1);
				}
				else
				{
					m_ui_container[level_bg_trans].active = false;
					m_ui_container[level_label_trans].active = false;
				}
			}

			if (m_need_repos)
			{
				m_cur_selecetd_idx = 0;
			}

			// Restores the highlight frame and, on the normal board, the selected prize icon and
			// name.
			SelectPrizeItem(m_cur_selecetd_idx);

			// Shows the separator matching m_cur_flash_idx and hides the other, so the two stay in
			// opposite states for the flashing in Update.
			m_ui_container["prize_seperator"][m_cur_flash_idx.ToString()].active = true;
			m_ui_container["prize_seperator"][((m_cur_flash_idx + 1) % 2).ToString()].active = false;
		}

		yield return false;
	}

	/// <summary>
	/// Clearing m_is_spining stops Update from stepping the ring, so a spin cut short by closing
	/// never reaches its landing actions; without a tween the root is hidden at once.
	/// </summary>
	public override IEnumerator view_close(Hashtable map)
	{
		m_is_spining = false;
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}

		yield return false;
	}

	/// <summary>
	/// Same steps as view_close, bound to the close button.
	/// </summary>
	public IEnumerator view_close_btn(Hashtable map)
	{
		m_is_spining = false;
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}

		yield return false;
	}

	/// <summary>
	/// Switches to the goal reward page and builds, for each goal in order, a header row from
	/// template 0 followed by its reward rows from template 1; the rows are created again on every
	/// call.
	/// </summary>
	public void view_activity_goal_reward_btn(Hashtable map)
	{
		m_ui_container["activity_goal_reward_page"].active = true;
		m_ui_container["lottery_page"].active = false;
		m_ui_container["chest_page"].active = false;
		m_ui_container["prize_page"].active = false;

		m_ui_container["lucky_point_desc"].text =
			DocmData.GetEscLabel(32016, m_lottery_info.m_user_score.ToString()
			+ "&" + m_lottery_info.m_max_score.ToString());

		for (int i = 0, count = m_lottery_info.m_goal_list.Count; i < count; ++i)
		{
			List<UnityEngine.Transform> ins_list1 = new List<UnityEngine.Transform>();
			bool b = false;
			if (0 == i) b = true;
			m_goal_reward_obj_list.GopInstantiate(1, ref ins_list1, 0, b, true, false, null);
			UnityEngine.Transform ins_trans1 = ins_list1[0];
			// Renames each header with Util.AddParam(i) so its name carries its goal index.
			ins_trans1.name = Util.AddParam(i) + ins_trans1.name;

			LotteryEventGoal goal_item = m_lottery_info.m_goal_list[i];
			m_ui_container[ins_trans1]["lucky_point_lb"].text = DocmData.GetEscLabel(32017, goal_item.m_score.ToString());
			// Claim status 0, 1 and 2 each show exactly one of the three state nodes; any other
			// value leaves them as they were.
			switch (goal_item.m_claim_status)
			{
				case 0:
					m_ui_container[ins_trans1]["lucky_point_achieving_status"].active = true;
					m_ui_container[ins_trans1]["lucky_point_claim_status"].active = false;
					m_ui_container[ins_trans1]["lucky_point_claimed_status"].active = false;
					break;
				case 1:
					m_ui_container[ins_trans1]["lucky_point_achieving_status"].active = false;
					m_ui_container[ins_trans1]["lucky_point_claim_status"].active = true;
					m_ui_container[ins_trans1]["lucky_point_claimed_status"].active = false;
					break;
				case 2:
					m_ui_container[ins_trans1]["lucky_point_achieving_status"].active = false;
					m_ui_container[ins_trans1]["lucky_point_claim_status"].active = false;
					m_ui_container[ins_trans1]["lucky_point_claimed_status"].active = true;
					break;
			}
			List<UnityEngine.Transform> ins_list = new List<UnityEngine.Transform>();
			int count_1 = goal_item.m_reward_list.Count;
			this.m_goal_reward_obj_list.GopInstantiate(goal_item.m_reward_list.Count, ref ins_list, 1, false, true, false, null);
			for (int j = 0; j < count_1; ++j)
			{
				Reward item1 = goal_item.m_reward_list[j];
				m_ui_container[ins_list[j]]["goal_reward_name_lb"].text = item1.m_name;
				m_ui_container[ins_list[j]]["goal_reward_icon_sp"].reward = item1;
				m_ui_container[ins_list[j]]["goal_reward_info_lb"].text = item1.m_desc;
				m_ui_container[ins_list[j]]["goal_reward_number_lb"].text = DocmData.GetEscLabel(62, item1.m_num.ToString());
			}
		}

		m_ui_container["drawing_anim"].active = false;
	}

	/// <summary>
	/// Closes any best-prize popup before the normal spin starts.
	/// </summary>
	public void view_normal_draw_btn(Hashtable map)
	{
		m_ui_container["detail_pop_window"].active = false;
		StartSpin(SPIN_TYPE.NORMAL);
	}

	public void view_activity_draw_btn(Hashtable map)
	{
		StartSpin(SPIN_TYPE.ONCE);
	}

	public void view_activity_crazy_draw_btn(Hashtable map)
	{
		StartSpin(SPIN_TYPE.CRAZY);
	}

	/// <summary>
	/// Runs only for m_type 1, hiding the unselected animation on the four best-prize cards; other
	/// types leave them untouched.
	/// </summary>
	private void HideAnims()
	{
		if (m_lottery_info.m_type == 1)
		{
			for (int i = 0; i < best_prize_count; ++i)
			{
				LotteryNormalBigItem best_item = m_lottery_info.m_big_list[i];
				UnityEngine.Transform best_item_trans = m_ui_container["normal_best_prize_item_root"][Util.AddParam(i) + "best_prize_item"].transform;

				m_ui_container[best_item_trans]["prize_unselected_anim"].active = false;
			}
		}
	}

	/// <summary>
	/// Single-slot wrapper used by each spin step and by view_open.
	/// </summary>
	private void SelectPrizeItem(int idx)
	{
		List<int> idx_list = new List<int>();
		idx_list.Add(idx);
		SelectPrizeItem(idx_list);
	}

	/// <summary>
	/// Places one frame from selected_frames on each distinct slot in idx_list and hides the rest.
	/// Frames are used in child order and duplicates are skipped, so the list [3, 7, 3] uses two
	/// frames, on slots 3 and 7, and hides every later frame. There must be at least as many frame
	/// children as distinct slots, or GetChild fails.
	/// </summary>
	private void SelectPrizeItem(List<int> idx_list)
	{
		int idx = idx_list.Count;
		int offset = 0;
		UnityEngine.Transform root = m_ui_container["selected_frames"].transform;
		int total_count = root.childCount;
		int cur_count = 0;

		HashSet<int> existed = new HashSet<int>();
		for (int i = 0; i < idx_list.Count; ++i)
		{
			offset = idx_list[i];
			UnityEngine.Transform border_trans = root.GetChild(cur_count);

			if (!existed.Contains(offset))
			{
				existed.Add(offset);
				border_trans.localPosition = m_prize_trans_list[offset].localPosition;
				m_ui_container[border_trans].active = true;

				// On the normal board the preview icon and name follow each placed frame, so with
				// several slots the last distinct one wins. Slots where offset % 4 is 2 (2, 6, 10,
				// 14) get a fixed label instead of count and name; Update sends those same results
				// to the chest page.
				if (m_lottery_info.m_type != 2)
				{
					Reward reward_item = m_lottery_info.m_show_list[offset];
					m_ui_container["prize_selected_icon"].icon = reward_item.m_icon_name;

					if (offset % 4 == 2)
					{
						m_ui_container["prize_selected_name_lb"].text = DocmData.GetLabel(67);
					}
					else
					{
						m_ui_container["prize_selected_name_lb"].text =
							DocmData.GetEscLabel(65, reward_item.m_num + "&" + reward_item.m_name);
					}
				}

				++cur_count;
			}
		}

		for (int i = cur_count; i < total_count; ++i)
		{
			m_ui_container[root.GetChild(i)].active = false;
		}
	}

	/// <summary>
	/// Called every second through InvokeRepeating from view_open. It stops itself once the
	/// activity tab is hidden, and at zero or below it broadcasts the Lottery action_open message
	/// with a request flag and stops the timer.
	/// </summary>
	private void UpdateActivityLeftTime()
	{
		if (!m_ui_container["lottery_activity"].active)
		{
			this.CancelInvoke("UpdateActivityLeftTime");
			return;
		}

		long time_left = m_lottery_info.m_end_time - TimerManager.GameTime();
		m_ui_container["activity_time_left_lb"].text = DocmData.GetEscLabel(32024, Util.SecToString(time_left));

		if (time_left <= 0)
		{
			Hashtable ht = new Hashtable();
			ht.Add("request", true);
			MsgManager.Broadcast(MsgHelper.Action("Lottery", "action_open"), ht);

			this.CancelInvoke("UpdateActivityLeftTime");
		}
	}

	/// <summary>
	/// Arms the spin for Update and switches the buttons to their drawing state. The landing step
	/// is the result slot plus 48, three full laps of 16, and since Update puts the highlight on
	/// slot step % 16 it rests on the result: result 5 gives m_select_step 53, and slowing starts
	/// after step 46.
	/// </summary>
	private void StartSpin(SPIN_TYPE spin_type)
	{
		m_spin_type = spin_type;
		m_cur_selecetd_idx = 0;

		// For the multi-result draw the ring lands on the first result's slot, found by matching
		// m_id in m_show_list; an empty result list or no match lands on slot 0.
		if (spin_type == SPIN_TYPE.CRAZY)
		{
			int target_idx_for_crazy = 0;
			if (m_lottery_info.m_result_list.Count > 0)
			{
				for (int i = 0, count = m_lottery_info.m_show_list.Count; i < count; ++i)
				{
					Reward reward = m_lottery_info.m_show_list[i];
					if (reward.m_id == m_lottery_info.m_result_list[0].m_id)
					{
						target_idx_for_crazy = i;
						break;
					}
				}
			}

			m_select_step = target_idx_for_crazy + 48;
		}
		else
		{
			m_select_step = m_lottery_info.m_result + 48;
		}
		
		m_start_slowing_step = m_select_step - 7;
		m_cur_step = 0;

		m_spin_time = 0;
		m_spin_interval = MIN_SPIN_INTERVAL;
		m_is_spining = true;

		m_cur_flash_time = 0.0f;

		if (m_lottery_info.m_type != 2)
		{
			m_normal_operation_tabgroup.SetTab("drawing_status");
			// When the result is a chest slot, the label shows the owned count after one normal
			// requirement is taken away, in red if what is left is below the requirement. Owning
			// 30 with a requirement of 10 shows 20 in white; owning 15 shows 5 in red.
			if (m_lottery_info.m_result % 4 == 2)
			{
				m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].text =
					DocmData.GetEscLabel(32023,
					(ItemModel.GetItemOwn(252) - LotteryModel.GetNormalRequireCount()) + "&" + LotteryModel.GetNormalRequireCount());
				if (ItemModel.GetItemOwn(252) - LotteryModel.GetNormalRequireCount() < LotteryModel.GetNormalRequireCount())
				{
					m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].color = UnityEngine.Color.red;
				}
                else
                    m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].color = UnityEngine.Color.white;

            }
			else
			{
				m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].text =
					DocmData.GetEscLabel(32023,
					ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetNormalRequireCount());
				// Otherwise the owned count is shown unchanged and turns red when it is below one
				// normal requirement.
				if (ItemModel.GetItemOwn(252) < LotteryModel.GetNormalRequireCount())
				{
					m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].color = UnityEngine.Color.red;
				}
				else
					m_ui_container["normal_operation_root"]["drawing_status"]["normal_require_lb"].color = UnityEngine.Color.white;
			}

			m_ui_container["prize_selected_anim"].active = false;
		}
		else
		{
			// Both activity buttons switch to drawing under whichever tab view_open chose, and
			// each requirement label is re-tinted against its own requirement.
			m_activity_goal_reward_btn_tabgroup.SetTab("drawing_status");
			m_ui_container["activity_once_root"][m_once_enough_status]["drawing_status"].active = true;
			m_ui_container["activity_once_root"][m_once_enough_status]["not_drawing_status"].active = false;
			m_ui_container["activity_crazy_root"][m_crazy_enough_status]["drawing_status"].active = true;
			m_ui_container["activity_crazy_root"][m_crazy_enough_status]["not_drawing_status"].active = false;

			m_ui_container["activity_once_root"][m_once_enough_status]["activity_require_lb"].text = DocmData.GetEscLabel(32023,
				ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetOnceRequireCount());
			m_ui_container["activity_crazy_root"][m_crazy_enough_status]["activity_crazy_require_lb"].text = DocmData.GetEscLabel(32023,
				ItemModel.GetItemOwn(252) + "&" + LotteryModel.GetCrazyRequireCount());


			if (ItemModel.GetItemOwn(252) < LotteryModel.GetOnceRequireCount())
			{
				m_ui_container["activity_once_root"][m_once_enough_status]["activity_require_lb"].color = UnityEngine.Color.red;
			}
			else
				m_ui_container["activity_once_root"][m_once_enough_status]["activity_require_lb"].color = UnityEngine.Color.white;

			if (ItemModel.GetItemOwn(252) < LotteryModel.GetCrazyRequireCount())
			{
				m_ui_container["activity_crazy_root"][m_crazy_enough_status]["activity_crazy_require_lb"].color = UnityEngine.Color.red;
			}
			else
				m_ui_container["activity_crazy_root"][m_crazy_enough_status]["activity_crazy_require_lb"].color = UnityEngine.Color.white;
		}

		// drawing_anim is turned off again by ShowPrize, ShowClosedChest and the goal reward page.
		m_ui_container["drawing_anim"].active = true;
		m_ui_container["close_btn"].active = false;
	}

	/// <summary>
	/// Only changes the visible state of the goal row passed as goal_item_trans; a map without that
	/// key is ignored.
	/// </summary>
	public void view_lucky_point_claim_btn(Hashtable map)
	{
		if (!map.ContainsKey("goal_item_trans"))
			return;
		UnityEngine.Transform goal_trans = map["goal_item_trans"] as UnityEngine.Transform;
		m_ui_container[goal_trans]["lucky_point_claimed_status"].active = true;
		m_ui_container[goal_trans]["lucky_point_claim_status"].active = false;
		m_ui_container[goal_trans]["lucky_point_achieving_status"].active = false;
	}

	/// <summary>
	/// Fills one row of the prize page; the row name gets the index prefix and the level node shows
	/// only for a level above 0.
	/// </summary>
	private void InitializePrizeDetail(UnityEngine.Transform prize_trans, int idx, Reward reward_item)
	{
		prize_trans.name = Util.AddParam(idx) + prize_trans.name;
		m_ui_container[prize_trans]["prize_icon"].icon = reward_item.m_icon_name;
		m_ui_container[prize_trans]["prize_neme_lb"].text = reward_item.m_name;
		m_ui_container[prize_trans]["prize_number_lb"].text = DocmData.GetEscLabel(62, reward_item.m_num.ToString());
		if (reward_item.m_level > 0)
		{
			m_ui_container[prize_trans]["prize_level"].active = true;
			m_ui_container[prize_trans]["prize_level_lb"].text = DocmData.GetEscLabel(14, reward_item.m_level.ToString());
		}
		else
		{
			m_ui_container[prize_trans]["prize_level"].active = false;
		}
	}

	/// <summary>
	/// Opens the prize page after an activity spin. The lucky point gain is the model's current
	/// total minus the score captured in view_open, so with 120 before and 150 now the label shows
	/// 30. A one-shot draw shows the single reward at m_result in m_show_list; the multi-result
	/// draw shows every entry of m_result_list in order.
	/// </summary>
	private void ShowPrize(SPIN_TYPE spin_type)
	{
		m_ui_container["prize_page"].active = true;
		m_prize_tween.Play(true);
		m_ui_container["drawing_anim"].active = false;

		List<UnityEngine.Transform> ins_list = new List<UnityEngine.Transform>();

		UnityEngine.Transform ins_trans;
		Reward reward_item;

		int total_social_score = LotteryModel.GetLuckyPoint();
		int lucky_point_add = total_social_score - m_last_user_score;
		string str = DocmData.GetEscLabel(60, lucky_point_add.ToString());
		m_ui_container["lucky_point_add_lb"].text = DocmData.GetEscLabel(32017, str);

		if (spin_type != SPIN_TYPE.CRAZY)
		{
			m_prize_detail_obj_list.GopInstantiate(1, ref ins_list, true, false, null);
			ins_trans = ins_list[0];
			reward_item = m_lottery_info.m_show_list[m_lottery_info.m_result];
			InitializePrizeDetail(ins_trans, m_lottery_info.m_result, reward_item);
		}
		else
		{
			int count = m_lottery_info.m_result_list.Count;
			m_prize_detail_obj_list.GopInstantiate(count, ref ins_list, true, false, null);

			for (int i = 0; i < count; ++i)
			{
				ins_trans = ins_list[i];
				reward_item = m_lottery_info.m_result_list[i];
				InitializePrizeDetail(ins_trans, i, reward_item);
			}
		}
	}

	/// <summary>
	/// Opens the chest page with every chest closed: selection states, count and level hidden and
	/// the closed icon set, then clears m_is_chest_open so a chest can be picked.
	/// </summary>
	private void ShowClosedChest()
	{
		m_ui_container["detail_pop_window"].active = false;

		m_ui_container["chest_page"].active = true;
		m_chest_tween.Play(true);

		m_chest_status_tabgroup.SetTab("not_open_status");

		m_ui_container["openall_gem_num_lb"].text = LotteryModel.GetOpenallChestCost().ToString();
		for (int i = 0; i < CHEST_NUM; ++i)
		{
			m_ui_container[m_chest_trans_list[i]]["select_status_root"]["not_selected"].active = false;
			m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"].active = false;
			m_ui_container[m_chest_trans_list[i]]["chest_item_num"].active = false;
			m_ui_container[m_chest_trans_list[i]]["chest_item_level"].active = false;
			m_ui_container[m_chest_trans_list[i]]["chest_item_icon"].icon = chest_icon_name;
		}

		m_is_chest_open = false;
		m_ui_container["drawing_anim"].active = false;
		m_ui_container["prize_selected_anim"].active = false;
		HideAnims();
	}

	/// <summary>
	/// Reveals the chest picked by chest_idx. The picked chest always shows
	/// m_chest_show_list[m_chest_result], and the others take the remaining entries in order,
	/// skipping that index. With m_chest_result 1 and chest 0 picked: chest 0 shows entry 1, chest
	/// 1 entry 0, chest 2 entry 2.
	/// </summary>
	private void view__d_chest_item(Hashtable map)
	{
		if (m_is_chest_open)
		{
			return;
		}
		if (!map.ContainsKey("chest_idx"))
		{
			return;
		}

		m_chest_status_tabgroup.SetTab("open_status");
		int selected_idx = (int)map["chest_idx"];
		int big_idx = m_lottery_info.m_chest_result;

		int count = 0;
		for (int i = 0; i < CHEST_NUM; ++i)
		{
			UnityEngine.Transform chest_num_lb_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_num_lb"].transform;
			UnityEngine.Transform chest_num_bg_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_num_bg"].transform;
			UnityEngine.Transform chest_lv_lb_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_level_lb"].transform;
			UnityEngine.Transform chest_lv_bg_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_level_bg"].transform;

			Reward reward;
			if (i == selected_idx)
			{
				m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"].active = true;

				if (m_lottery_info.m_chest_big_list.Count <= i)
				{
					UnityEngine.Debug.LogError("[Lottery]chest_big_list index out of range");
				}
				else
				{
					// The best or normal marker on the picked chest follows m_chest_big_list at
					// the winning index, not at the chest position.
					if (m_lottery_info.m_chest_big_list[big_idx] == 1)
					{
						m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["best_prize"].active = true;
						m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["normal_prize"].active = false;
					}
					else
					{
						m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["best_prize"].active = false;
						m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["normal_prize"].active = true;
					}
				}

				m_ui_container[m_chest_trans_list[i]]["select_status_root"]["not_selected"].active = false;
				m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"].active = true;

				reward = m_lottery_info.m_chest_show_list[big_idx];

			}
			else
			{
				// count walks the show list for unpicked chests, stepping over the entry reserved
				// for the picked one.
				if (count == big_idx)
				{
					++count;
				}
				reward = m_lottery_info.m_chest_show_list[count];
				m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"].active = false;
				m_ui_container[m_chest_trans_list[i]]["select_status_root"]["not_selected"].active = true;
				++count;


			}
			m_ui_container[m_chest_trans_list[i]]["chest_item_icon"].icon = reward.m_icon_name;
			if (reward.m_num > 1)
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_num"].active = true;
				m_ui_container[chest_num_lb_trans].text = DocmData.GetEscLabel(62, reward.m_num.ToString());
				UiUtil.AdaptWidgetSize(chest_num_lb_trans, chest_num_bg_trans, 4, 1);
			}
			else
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_num"].active = false;
			}
			if (reward.m_level > 0)
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_level"].active = true;
				m_ui_container[chest_lv_lb_trans].text = DocmData.GetEscLabel(14, reward.m_level.ToString());
				UiUtil.AdaptWidgetSize(chest_lv_lb_trans, chest_lv_bg_trans, 4, 1);
			}
			else
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_level"].active = false;
			}
		}

		m_is_chest_open = true;
	}

	/// <summary>
	/// Reveals all three chests in list order, each with the m_chest_show_list entry and the
	/// m_chest_big_list marker at its own index; does nothing once chests are open.
	/// </summary>
	private void view_open_all_btn(Hashtable map)
	{
		if (m_is_chest_open)
		{
			return;
		}

		m_chest_status_tabgroup.SetTab("open_status");
		for (int i = 0; i < CHEST_NUM; ++i)
		{
			Reward reward = m_lottery_info.m_chest_show_list[i];

			UnityEngine.Transform chest_num_lb_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_num_lb"].transform;
			UnityEngine.Transform chest_num_bg_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_num_bg"].transform;
			UnityEngine.Transform chest_lv_lb_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_level_lb"].transform;
			UnityEngine.Transform chest_lv_bg_trans = m_ui_container[m_chest_trans_list[i]]["chest_item_level_bg"].transform;

			m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"].active = true;
			m_ui_container[m_chest_trans_list[i]]["select_status_root"]["not_selected"].active = false;
			m_ui_container[m_chest_trans_list[i]]["chest_item_icon"].icon = reward.m_icon_name;
			if (reward.m_num > 1)
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_num"].active = true;
				m_ui_container[m_chest_trans_list[i]]["chest_item_num_lb"].text = DocmData.GetEscLabel(62, reward.m_num.ToString());
				UiUtil.AdaptWidgetSize(chest_num_lb_trans, chest_num_bg_trans, 4, 1);
			}
			else
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_num"].active = false;
			}
			if (reward.m_level > 0)
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_level"].active = true;
				m_ui_container[chest_lv_lb_trans].text = DocmData.GetEscLabel(14, reward.m_level.ToString());
				UiUtil.AdaptWidgetSize(chest_lv_lb_trans, chest_lv_bg_trans, 4, 1);
			}
			else
			{
				m_ui_container[m_chest_trans_list[i]]["chest_item_level"].active = false;
			}

			if (m_lottery_info.m_chest_big_list.Count <= i)
			{
				UnityEngine.Debug.LogError("[Lottery]chest_big_list index out of range");
			}
			else
			{
				if (m_lottery_info.m_chest_big_list[i] == 1)
				{
					m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["best_prize"].active = true;
					m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["normal_prize"].active = false;
				}
				else
				{
					m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["best_prize"].active = false;
					m_ui_container[m_chest_trans_list[i]]["select_status_root"]["selected"]["normal_prize"].active = true;
				}
			}
		}
		m_is_chest_open = true;
	}

	/// <summary>
	/// Runs every frame while the window is active: flashes the separators, then, during a spin,
	/// takes one ring step whenever the time since the last step passes m_spin_interval.
	/// </summary>
	void Update()
	{
		if (!m_ui_container[m_trans].active)
		{
			return;
		}

		m_cur_flash_time += UnityEngine.Time.deltaTime;
		if (m_cur_flash_time > FLASH_INTERVAL)
		{
			m_cur_flash_time = 0;
			string child_name = m_cur_flash_idx.ToString();
			m_ui_container["prize_seperator"][child_name].active = false;

			m_cur_flash_idx = (m_cur_flash_idx + 1) % 2;
			child_name = m_cur_flash_idx.ToString();
			m_ui_container["prize_seperator"][child_name].active = true;
		}

		if (!m_is_spining)
		{
			return;
		}

		m_spin_time += UnityEngine.Time.deltaTime;
		// Time past the interval is dropped because m_spin_time is reset to 0 after each step, so
		// every step takes at least one frame.
		if (m_spin_time > m_spin_interval)
		{
			m_cur_step += 1;
			// The step after the landing ends the spin, so the result stays highlighted for one
			// full last interval before the outcome appears. Activity spins open the prize page;
			// on the normal board a chest slot (result % 4 == 2) opens the chest page, and any
			// other result reopens the window with refresh, which keeps the highlight, and sends
			// the lottery tips message with the type.
			if (m_cur_step == m_select_step + 1)
			{
				m_is_spining = false;
				if (m_lottery_info.m_type == 2)
				{
					ShowPrize(m_spin_type);
				}
				else
				{
					if (m_lottery_info.m_result % 4 == 2)
					{
						ShowClosedChest();
					}
					else
					{
						Hashtable ht = new Hashtable();
						ht.Add("refresh", true);
						MsgManager.Broadcast(MsgHelper.Action("Lottery", "action_open"), ht);
						Hashtable temp_hash = new Hashtable();
						temp_hash.Add("type", m_lottery_info.m_type);
						MsgManager.Broadcast(MsgHelper.Action("data", "action_lottery_tips"), temp_hash);
					}
				}

				return;
			}

			// The highlight moves one slot per step and wraps at 16, so at step k it is on slot k
			// % 16.
			m_cur_selecetd_idx += 1;
			m_cur_selecetd_idx = m_cur_selecetd_idx % PRIZE_COUNT;
			SelectPrizeItem(m_cur_selecetd_idx);
			// On the landing step the normal spin turns on the selected animation and the
			// multi-result spin spreads frames over every result slot matched by m_id; results
			// missing from m_show_list get no frame.
			if (m_cur_step == m_select_step)
			{
				if (m_spin_type == SPIN_TYPE.NORMAL)
				{
					m_ui_container["prize_selected_anim"].active = true;
				}
				else if (m_spin_type == SPIN_TYPE.CRAZY)
				{
					List<int> idx_list = new List<int>();
					for (int i = 0, result_count = m_lottery_info.m_result_list.Count; i < result_count; i++)
					{
						for (int j = 0, count = m_lottery_info.m_show_list.Count; j < count; ++j)
						{
							Reward reward = m_lottery_info.m_result_list[i];
							if (reward.m_id == m_lottery_info.m_show_list[j].m_id)
							{
								idx_list.Add(j);
								break;
							}
						}
					}

					SelectPrizeItem(idx_list);
				}
			}

			m_spin_time = 0;

			// Each step past m_start_slowing_step multiplies the delay by 1.7, up to 0.6 s. With
			// landing step s, the delays after steps s-6 to s are about 0.043, 0.072, 0.123,
			// 0.209, 0.355, 0.6 and 0.6 seconds.
			if (m_cur_step > m_start_slowing_step)
			{
				m_spin_interval *= SPIN_ACCELORATE;
				if (m_spin_interval > MAX_SPIN_INTERVAL)
				{
					m_spin_interval = MAX_SPIN_INTERVAL;
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the best-prize detail popup; the map must carry item_index, to_open and
	/// big_item, since they are cast without checks.
	/// </summary>
	public void view__d_best_prize_item(Hashtable map)
	{
		int idx = (int)map["item_index"];
		bool to_open = (bool)map["to_open"];
		LotteryNormalBigItem lottery_big_item = (LotteryNormalBigItem)map["big_item"];
		Reward reward = lottery_big_item.m_reward;

		if (!to_open)
		{
			m_ui_container["detail_pop_window"].active = false;
			return;
		}

		m_ui_container["detail_pop_window"].active = true;

		UnityEngine.Transform best_item_trans = 
			m_ui_container["lottery_page"]["lottery_type_root"]["lottery_normal"]["normal_best_prize_item_root"][Util.AddParam(idx) + "best_prize_item"].transform;

		UnityEngine.Transform status_root = m_ui_container["detail_pop_window"]["item_detail_status_root"].transform;
		m_ui_container[status_root]["box_icon"].icon = reward.m_icon_name;
		m_ui_container[status_root]["item_name"].text = reward.m_name;
		m_ui_container[status_root]["item_desc"].text = reward.m_desc;
		if (reward.m_level > 0)
		{
			m_ui_container[status_root]["item_level_root"].active = true;
			m_ui_container[status_root]["item_level_root"]["item_level_lb"].text = DocmData.GetEscLabel(14, reward.m_level.ToString());
		}
		else
		{
			m_ui_container[status_root]["item_level_root"].active = false;
		}

		UnityEngine.Bounds relative_bounds_best_item = NGUIMath.CalculateRelativeWidgetBounds(best_item_trans);
		UnityEngine.Bounds relative_bounds_detail_item = NGUIMath.CalculateRelativeWidgetBounds(status_root);

		// Places the popup below the card: the x shift is half the popup width minus 80/270 of it,
		// so a 270 wide popup moves 55 to the right, and it drops by half of each height, 5 less
		// when the mine status is showing.
		float x_offset = relative_bounds_detail_item.size.x * 80 / 270;
		UnityEngine.Vector3 original_position = best_item_trans.localPosition;

		UnityEngine.Vector3 extra_diff;
		if (m_ui_container[best_item_trans]["prize_mine_status"].active)
		{
			extra_diff = new UnityEngine.Vector3(relative_bounds_detail_item.size.x / 2 - x_offset, -(relative_bounds_detail_item.size.y / 2 + relative_bounds_best_item.size.y / 2 - 5.0f), 0);
		}
		else
		{
			extra_diff = new UnityEngine.Vector3(relative_bounds_detail_item.size.x / 2 - x_offset, -(relative_bounds_detail_item.size.y / 2 + relative_bounds_best_item.size.y / 2), 0);
		}

		UnityEngine.Vector3 flip_y = new UnityEngine.Vector3(1, 1, 1);
		// Cards from index 3 on mirror the shift to the left and flip the dialog's x scale.
		if (idx >= 3)
		{
			extra_diff.x = extra_diff.x * (-1);
			flip_y = new UnityEngine.Vector3(-1, 1, 1);
		}

		status_root.localPosition = original_position + extra_diff;

		m_ui_container[status_root]["dialog"].transform.localScale = flip_y;
	}
}
