/*
 * Drives a three-page rally war window: a war list with attack and defense tabs, a detail page
 * listing a rally's slots, and a history page. Each page setter takes a Hashtable of prepared
 * data, stores it in fields, selects the page tab and fills scroll lists through item callbacks
 * that read those fields by row index. The list and detail pages then run a one-second
 * InvokeRepeating tick. It refreshes countdowns and, once a timer passes its end, stops itself and
 * broadcasts a RallyWar message so fresh data arrives through view_open or
 * view_refresh_war_detail. m_status, 0 for attack and 1 for defense, steers which side's data
 * every method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RallyWarView : WindowBaseView
{
	/// <summary>
	/// Widget names handed to m_ui_container.Prepare in view_init. The container is prepared before
	/// any of the lookups there, so that call must stay ahead of them.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]
	{
		"war_page",
		"war_detail_page",
		"war_history_page",
		"war_tab_group",
		"war_btn_group",
		"attack_tab_status",
		"defense_tab_status",
		"force_progress_bar",
		"time_progress_bar",
		"progress_bar"
	};

	/// <summary>
	/// Switches between the three page roots added in view_init: war_page, war_detail_page and
	/// war_history_page. SetTab with a page name shows that page.
	/// </summary>
	private TabGroup m_rally_war_tab_group = new TabGroup();

	/// <summary>
	/// Holds the attack and defense tab buttons. ClickOnObject with a button name marks the current
	/// tab, while m_war_tab_group shows the matching attack_tab_status or defense_tab_status root.
	/// </summary>
	private ButtonGroup m_war_btn_group = new ButtonGroup();

	private TabGroup m_war_tab_group = new TabGroup();

	/// <summary>
	/// Toggles the detail page's time bar. time_status is used while the main action counts down
	/// (preparing, marching); normal_status is used while it waits or fights.
	/// </summary>
	private TabGroup m_countdown_status_tab_group = new TabGroup();

	/// <summary>
	/// Filled in view_init with each tab's have_war_status and no_war_status roots. The tab setters
	/// choose between them by calling SetTab on the widget itself.
	/// </summary>
	private TabGroup m_attack_war_tab_group = new TabGroup();

	private TabGroup m_defense_war_tab_group = new TabGroup();

	/// <summary>
	/// Scroll lists for the attack and defense war rows. Each is bound to its item callback with
	/// SetDynamic on every tab refresh, and UpdateWarPage walks its live transforms each second.
	/// </summary>
	private InstantianObjList m_attack_dyn_list_panel_inst = new InstantianObjList();

	private InstantianObjList m_defense_dyn_list_panel_inst = new InstantianObjList();

	private InstantianObjList m_history_list_panel_inst = new InstantianObjList();

	/// <summary>
	/// Scroll list for the detail page's rows. Row 0 is the main action, or the defender city on
	/// the defense tab, and row i shows m_rally_slot_list[i - 1], so its size is always the slot
	/// count plus one.
	/// </summary>
	private DynamicScrollObjList m_rallywar_slot_obj_list = new DynamicScrollObjList();

	private UIPlayTween m_play_tween;

	/// <summary>
	/// One expanded/collapsed flag per detail row, indexed like the rows including row 0. The
	/// caller supplies it through display_troop_drop_down, and it must hold at least slot count
	/// plus one entries for SetAssistListItem to index it.
	/// </summary>
	private List<bool> m_is_display_troop_drop_down = new List<bool>();

	/// <summary>
	/// 0 for the attack tab and 1 for the defense tab. It is set from hash_param or by the tab
	/// buttons, and the list, detail and slot methods read it to choose attacker or defender data.
	/// </summary>
	private int m_status;

	/// <summary>
	/// Rows of the war tab currently shown. Both tab setters overwrite it, and the item callbacks
	/// and UpdateWarPage index it by the row number taken from each row's name.
	/// </summary>
	private List<ActionDetail> m_rally_war_list = new List<ActionDetail>();

	/// <summary>
	/// The detail page's rally, set by SetWarDetailPage. UpdateFightingStatus replaces it every
	/// tick with the copy RallyWarModel returns.
	/// </summary>
	private RallyWarDetail m_rally_war = default(RallyWarDetail);

	private List<RallyHistory> m_rally_history_list = new List<RallyHistory>();

	/// <summary>
	/// Slots of the side being viewed. SetWarDetailScrollView assigns the list held by the march
	/// parameter itself and sorts it in place by m_display_order, so that list is reordered as
	/// well.
	/// </summary>
	private List<RallyWarSlot> m_rally_slot_list = new List<RallyWarSlot>();

	private List<bool> m_slot_status = new List<bool>();

	/// <summary>
	/// Optional open_al value from view_open. It is passed back unchanged in the reload message
	/// that UpdateWarPage broadcasts when a war's time runs out.
	/// </summary>
	private bool m_open_al;

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(RallyWarView.needAddWidgetObj);
		// Loads the troop and knight items under assist_list_panel before the slot list is set up
		// on the last line, so they are already in place when that list takes its root from the
		// same panel.
		this.DynamicLoadNode();
		// The window's own tween, played forward on view_open and reversed on view_close.
		this.m_play_tween = m_trans.GetComponent<UIPlayTween>();
		this.m_play_tween.tweenTarget = m_trans.gameObject;
		this.m_rally_war_tab_group.AddTab(this.m_ui_container["war_page"].transform);
		this.m_rally_war_tab_group.AddTab(this.m_ui_container["war_detail_page"].transform);
		this.m_rally_war_tab_group.AddTab(this.m_ui_container["war_history_page"].transform);
		this.m_war_btn_group.AddButtonInGroup(this.m_ui_container["war_btn_group"]["attack_tab_btn"].transform);
		this.m_war_btn_group.AddButtonInGroup(this.m_ui_container["war_btn_group"]["defense_tab_btn"].transform);
		this.m_war_tab_group.AddTab(this.m_ui_container["war_tab_group"]["attack_tab_status"].transform);
		this.m_war_tab_group.AddTab(this.m_ui_container["war_tab_group"]["defense_tab_status"].transform);
		this.m_attack_war_tab_group.AddTab(this.m_ui_container["war_page"]["attack_tab_status"]["have_war_status"].transform);
		this.m_attack_war_tab_group.AddTab(this.m_ui_container["war_page"]["attack_tab_status"]["no_war_status"].transform);
		this.m_defense_war_tab_group.AddTab(this.m_ui_container["war_page"]["defense_tab_status"]["have_war_status"].transform);
		this.m_defense_war_tab_group.AddTab(this.m_ui_container["war_page"]["defense_tab_status"]["no_war_status"].transform);
		this.m_countdown_status_tab_group.AddTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_status"].transform);
		this.m_countdown_status_tab_group.AddTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["normal_status"].transform);
		// The three InstantianObjList lists get no item callback here; each page setter binds one
		// with SetDynamic before setting the row count. The slot list gets SetAssistListItem at
		// once.
		this.m_attack_dyn_list_panel_inst.Init(this.m_ui_container["attack_dyn_list_panel"].transform, this.m_ui_container["attack_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		this.m_defense_dyn_list_panel_inst.Init(this.m_ui_container["defense_dyn_list_panel"].transform, this.m_ui_container["defense_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		this.m_history_list_panel_inst.Init(this.m_ui_container["history_list_panel"].transform, this.m_ui_container["history_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
		this.m_rallywar_slot_obj_list.Init(this.m_ui_container["assist_list_panel"].transform, this.m_ui_container["assist_list_panel"]["assist_list_root"].transform, new DynamicScrollObjList.SetItemValueDelegate(this.SetAssistListItem), DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);
	}

	/// <summary>
	/// Instantiates the troop_simple_item and knight_simple_item prefabs from m_item_path and
	/// parents them under the troop and hero roots of slot_status_root inside assist_list_panel.
	/// view_init calls it once during setup.
	/// </summary>
	public void DynamicLoadNode()
	{
		GameObject g = ResourceManager.LoadInstantiate(this.m_item_path + "troop_simple_item");
		UiUtil.SetParent(g, this.m_ui_container["assist_list_panel"]["slot_status_root"]["troop_info_root"]["troop_simple_root"].transform);
		g = ResourceManager.LoadInstantiate(this.m_item_path + "knight_simple_item");
		UiUtil.SetParent(g, this.m_ui_container["assist_list_panel"]["slot_status_root"]["hero_status_root"]["knight_simple_root"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		// Makes the window clickable and visible before the tween plays, so the opening animation
		// is seen.
		UiUtil.SetClickable(this.m_trans, true);
		this.m_ui_container[this.m_trans].active = true;
		this.m_play_tween.Play(true);
		// page_state is required, since unboxing a missing key throws. Callers pass 0 for the war
		// list, 1 for the detail page or 2 for history; any other value opens no page.
		int page_state = (int)hash_param["page_state"];
		// Reset before the optional read, so a value from an earlier opening does not carry over.
		this.m_open_al = false;
		if (hash_param.Contains("open_al"))
		{
			this.m_open_al = (bool)hash_param["open_al"];
		}
		switch (page_state)
		{
		case 0:
			this.SetWarPage(hash_param);
			break;
		case 1:
			this.SetWarDetailPage(hash_param);
			break;
		case 2:
			this.SetWarHistoryPage(hash_param);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		// Reverse play hides the window through the tween; without a tween the window is switched
		// off directly.
		if (this.m_play_tween != null)
		{
			this.m_play_tween.Play(false);
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;
		}
		yield break;
	}

	private void SetWarPage(Hashtable hash_param)
	{
		// status is required here. Unlike the detail page, the list page always takes the tab from
		// hash_param.
		this.m_status = (int)hash_param["status"];
		// Cancelling before InvokeRepeating keeps a single one-second tick when the page is shown
		// again or reached through view_back_btn. Without it, each call would add another
		// repeating update.
		base.CancelInvoke("UpdateWarPage");
		this.m_rally_war_tab_group.SetTab("war_page");
		this.m_ui_container["war_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(43031);
		this.SetWarBtnGroup(hash_param);
		base.InvokeRepeating("UpdateWarPage", 1f, 1f);
	}

	private void UpdateWarPage()
	{
		// The tick stops itself once war_page is hidden, so switching to another page needs no
		// explicit cancel.
		if (!this.m_ui_container["war_page"].active)
		{
			base.CancelInvoke("UpdateWarPage");
		}
		else
		{
			List<Transform> list = new List<Transform>();
			if (this.m_status == 0)
			{
				// Only rows of the current tab's list are refreshed, which matches
				// m_rally_war_list being set by that same tab.
				list = this.m_attack_dyn_list_panel_inst.GetTransfromList();
			}
			else
			{
				list = this.m_defense_dyn_list_panel_inst.GetTransfromList();
			}
			int i = 0;
			int count = list.Count;
			while (i < count)
			{
				Transform transform = list[i];
				if (this.m_ui_container[transform].active)
				{
					// Row names begin with the index tag added by SetAttackListItem or
					// SetDefenseListItem, and the first parameter maps the row back into
					// m_rally_war_list. If parsing fails, TryParse leaves index at 0.
					List<string> paramList = Util.GetParamList(transform.name);
					int index = 0;
					int.TryParse(paramList[0], out index);
					ActionDetail actionDetail = this.m_rally_war_list[index];
					// Seconds left in the war's current phase. A negative value means the phase
					// has ended, and the page asks for fresh data instead of drawing the row.
					long sec = actionDetail.m_time_end - TimerManager.GameTime();
					if (sec < 0L)
					{
						// Stops ticking and broadcasts action_open with page_state 0, the current
						// tab, re_pos false and the stored open_al, so the list is opened again
						// for the same tab with new data.
						base.CancelInvoke("UpdateWarPage");
						Hashtable hashtable = new Hashtable();
						hashtable.Add("page_state", 0);
						hashtable.Add("status", this.m_status);
						hashtable.Add("re_pos", false);
						hashtable.Add("open_al", this.m_open_al);
						MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), hashtable);
					}
					else
					{
						// Waiting rows get a full bar with the time hidden. Preparing, marching
						// and fighting rows get the elapsed fraction 1 - sec / m_time_cost plus
						// the remaining time; for example, 150 s left of 600 gives 0.75. Other
						// statuses are left as drawn.
						ActionStatus action_status = actionDetail.m_action_status;
						if (action_status != ActionStatus.ACTION_PREPARING)
						{
							if (action_status != ActionStatus.ACTION_WAITTING)
							{
								if (action_status != ActionStatus.ACTION_MARCH)
								{
									if (action_status == ActionStatus.ACTION_FIGHT)
									{
										this.m_ui_container[transform]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
										this.m_ui_container[transform]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
									}
								}
								else
								{
									this.m_ui_container[transform]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
									this.m_ui_container[transform]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
								}
							}
							else
							{
								this.m_ui_container[transform]["troops_root"]["time_progress_bar"].sliderValue = 1f;
								this.m_ui_container[transform]["time_progress_bar"]["time_desc"].active = false;
							}
						}
						else
						{
							this.m_ui_container[transform]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
							this.m_ui_container[transform]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
						}
					}
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Returns to the list page. hash_param must carry everything SetWarPage and SetWarBtnGroup
	/// read: status, the two war counts, the war list and re_pos.
	/// </summary>
	public void view_back_btn(Hashtable hash_param)
	{
		this.SetWarPage(hash_param);
	}

	private void SetWarBtnGroup(Hashtable hash_param)
	{
		int status = this.m_status;
		// attack_war_num and defend_war_num are required. A count of 0 or less hides the badge;
		// otherwise its label shows the number.
		int num = (int)hash_param["attack_war_num"];
		if (num > 0)
		{
			this.m_ui_container["war_page"]["attack_war_num"]["unread_num_lb"].text = num.ToString();
		}
		else
		{
			this.m_ui_container["war_page"]["attack_war_num"].active = false;
		}
		int num2 = (int)hash_param["defend_war_num"];
		if (num2 > 0)
		{
			this.m_ui_container["war_page"]["defend_war_num"]["unread_num_lb"].text = num2.ToString();
		}
		else
		{
			this.m_ui_container["war_page"]["defend_war_num"].active = false;
		}
		// m_status picks the tab to draw; values other than 0 or 1 draw neither tab.
		if (status != 0)
		{
			if (status == 1)
			{
				this.SetDefenseTabBtn(hash_param);
			}
		}
		else
		{
			this.SetAttackTabBtn(hash_param);
		}
	}

	/// <summary>
	/// Tab button handlers only set m_status and redraw through SetWarBtnGroup, so hash_param must
	/// again hold the counts, the list for that tab and re_pos.
	/// </summary>
	public void view_attack_tab_btn(Hashtable hash_param)
	{
		this.m_status = 0;
		this.SetWarBtnGroup(hash_param);
	}

	private void SetAttackTabBtn(Hashtable hash_param)
	{
		this.m_war_btn_group.ClickOnObject("attack_tab_btn");
		this.SetAttackTabStatus(hash_param);
	}

	public void view_defense_tab_btn(Hashtable hash_param)
	{
		this.m_status = 1;
		this.SetWarBtnGroup(hash_param);
	}

	private void SetDefenseTabBtn(Hashtable hash_param)
	{
		this.m_war_btn_group.ClickOnObject("defense_tab_btn");
		this.SetDefenseTabStatus(hash_param);
	}

	private void SetAttackTabStatus(Hashtable hash_param)
	{
		this.m_war_tab_group.SetTab("attack_tab_status");
		// The callback is bound before SetLayerMaxIdx, so the rows that call creates are filled by
		// SetAttackListItem. The defense tab binds its own list the same way.
		this.m_attack_dyn_list_panel_inst.SetDynamic(new InstantianObjList.OnInitializeItem(this.SetAttackListItem));
		this.m_rally_war_list = (List<ActionDetail>)hash_param["m_rally_war_list"];
		if (this.m_rally_war_list.Count > 0)
		{
			this.m_ui_container["war_page"]["attack_tab_status"]["have_war_status"].SetTab();
			// re_pos is required here and is passed as fresh_pos. UpdateWarPage's reload sends
			// false.
			bool fresh_pos = (bool)hash_param["re_pos"];
			this.m_attack_dyn_list_panel_inst.SetLayerMaxIdx(this.m_rally_war_list.Count, fresh_pos, false);
		}
		else
		{
			this.m_ui_container["war_page"]["attack_tab_status"]["no_war_status"].SetTab();
		}
	}

	public void view_attack_list_item(Hashtable hash_param)
	{
	}

	private void SetAttackListItem(Transform trans, int index)
	{
		// Called by the list for each row it fills; index is the row's position in
		// m_rally_war_list.
		ActionDetail actionDetail = this.m_rally_war_list[index];
		ActionParamMarch actionParamMarch = (ActionParamMarch)actionDetail.m_param;
		// Prepends the row index and action id as tags. UpdateWarPage reads the first tag back to
		// find this row's entry.
		trans.name = Util.AddParam(index) + Util.AddParam(actionDetail.m_action_id) + trans.name;
		this.m_ui_container[trans]["source_root"]["source_desc"].text = DocmData.GetEscLabel(43008, actionDetail.m_source_alliance_nickname + "&" + actionDetail.m_source_user_name);
		// Wild types 20 and 111 show a manor name. Any other target shows the target player's full
		// name, with the alliance included only when its nickname is non-empty.
		if (actionParamMarch.m_target_wild_type == 20 || actionParamMarch.m_target_wild_type == 111)
		{
			this.m_ui_container[trans]["target_root"]["target_desc"].text = DocmData.GetEscLabel(43074, ManorModel.GetManorName(actionParamMarch.m_target_wild_type, 2500600, actionDetail.m_svr_id.ToString()));
		}
		else
		{
			this.m_ui_container[trans]["target_root"]["target_desc"].text = DocmData.GetLabel(64003) + DataUtil.GetFullUserName(actionDetail.m_target_user_name, actionDetail.m_target_kid, actionDetail.m_target_alliance_nickname, !string.IsNullOrEmpty(actionDetail.m_target_alliance_nickname));
		}
		// Attack force adds the leader's own march m_total_num to both the reinforcement count and
		// the limit. Example: 3,000 reinforced, limit 8,000 and a leader march of 2,000 give 5,000
		// / 10,000, a half-full bar with white text; reaching the limit turns the text red.
		int reinforce_troop_num = actionParamMarch.m_attacker.m_reinforce_troop_num + actionParamMarch.m_total_num;
		int reinforce_troop_limit = actionParamMarch.m_attacker.m_reinforce_troop_limit + actionParamMarch.m_total_num;
		this.m_ui_container[trans]["force_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString((long)reinforce_troop_num) + "&" + Util.LongValueToCommaString((long)reinforce_troop_limit));
		this.m_ui_container[trans]["force_progress_bar"].sliderValue = (float)reinforce_troop_num * 1f / (float)reinforce_troop_limit;
		if (reinforce_troop_num < reinforce_troop_limit)
		{
			this.m_ui_container[trans]["force_progress_bar"]["desc"].labelStyle = LabelStyle.White24N;
		}
		else
		{
			this.m_ui_container[trans]["force_progress_bar"]["desc"].labelStyle = LabelStyle.Red24N;
		}
		// Same status handling as UpdateWarPage, plus a status caption. The caption is written
		// only here, not by the tick.
		long sec = actionDetail.m_time_end - TimerManager.GameTime();
		ActionStatus action_status = actionDetail.m_action_status;
		if (action_status != ActionStatus.ACTION_PREPARING)
		{
			if (action_status != ActionStatus.ACTION_WAITTING)
			{
				if (action_status != ActionStatus.ACTION_MARCH)
				{
					if (action_status == ActionStatus.ACTION_FIGHT)
					{
						this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
						this.m_ui_container[trans]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
						this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43026);
					}
				}
				else
				{
					this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
					this.m_ui_container[trans]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
					this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43044);
				}
			}
			else
			{
				this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f;
				this.m_ui_container[trans]["time_progress_bar"]["time_desc"].active = false;
				this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43064);
			}
		}
		else
		{
			this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
			this.m_ui_container[trans]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
			this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43012);
		}
		this.m_ui_container[trans]["troops_root"]["mass_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 93);
	}

	public void view_target_desc_btn(Hashtable hash_param)
	{
	}

	private void SetDefenseTabStatus(Hashtable hash_param)
	{
		this.m_war_tab_group.SetTab("defense_tab_status");
		this.m_defense_dyn_list_panel_inst.SetDynamic(new InstantianObjList.OnInitializeItem(this.SetDefenseListItem));
		// Overwrites m_rally_war_list with the defense list, so the row indexes read by
		// UpdateWarPage now refer to defense rows.
		this.m_rally_war_list = (List<ActionDetail>)hash_param["m_rally_war_list"];
		if (this.m_rally_war_list.Count > 0)
		{
			this.m_ui_container["war_page"]["defense_tab_status"]["have_war_status"].SetTab();
			bool fresh_pos = (bool)hash_param["re_pos"];
			this.m_defense_dyn_list_panel_inst.SetLayerMaxIdx(this.m_rally_war_list.Count, fresh_pos, false);
		}
		else
		{
			this.m_ui_container["war_page"]["defense_tab_status"]["no_war_status"].SetTab();
		}
	}

	public void view_defense_list_item(Hashtable hash_param)
	{
	}

	private void SetDefenseListItem(Transform trans, int index)
	{
		ActionDetail actionDetail = this.m_rally_war_list[index];
		trans.name = Util.AddParam(index) + Util.AddParam(actionDetail.m_action_id) + trans.name;
		this.m_ui_container[trans]["source_root"]["source_desc"].text = DocmData.GetEscLabel(43008, actionDetail.m_source_alliance_nickname + "&" + actionDetail.m_source_user_name);
		ActionParamMarch actionParamMarch = (ActionParamMarch)actionDetail.m_param;
		// On this tab only wild type 20 shows a manor name; 111 takes the player-name branch,
		// unlike the attack rows and the detail page.
		if (actionParamMarch.m_target_wild_type == 20)
		{
			this.m_ui_container[trans]["target_root"]["target_desc"].text = DocmData.GetEscLabel(43074, ManorModel.GetManorName(actionParamMarch.m_target_wild_type, 2500600, actionDetail.m_svr_id.ToString()));
		}
		else
		{
			this.m_ui_container[trans]["target_root"]["target_desc"].text = DocmData.GetLabel(64003) + DataUtil.GetFullUserName(actionDetail.m_target_user_name, actionDetail.m_target_kid, actionDetail.m_target_alliance_nickname, !string.IsNullOrEmpty(actionDetail.m_target_alliance_nickname));
		}
		// Defense force is the defender total with its current reinforcements swapped for the
		// reinforcement limit. Example: a total of 4,000 including 1,000 reinforced, with a limit
		// of 6,000, gives 4,000 / 9,000, about 0.44. Throne attacks take both numbers from
		// MarchSelectModel instead.
		int num = actionParamMarch.m_defender.m_total_troop_num;
		int num2 = actionParamMarch.m_defender.m_total_troop_num - actionParamMarch.m_defender.m_reinforce_troop_num + actionParamMarch.m_defender.m_reinforce_troop_limit;
		if (actionDetail.m_action_type == ActionType.ATTACK_THRONE)
		{
			num = MarchSelectModel.GetThroneReinforceNum(true);
			num2 = MarchSelectModel.GetThroneReinforceLimit(true);
		}
		this.m_ui_container[trans]["force_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString((long)num) + "&" + Util.LongValueToCommaString((long)num2));
		this.m_ui_container[trans]["force_progress_bar"].sliderValue = (float)num * 1f / (float)num2;
		if (num < num2)
		{
			this.m_ui_container[trans]["force_progress_bar"]["desc"].labelStyle = LabelStyle.White24N;
		}
		else
		{
			this.m_ui_container[trans]["force_progress_bar"]["desc"].labelStyle = LabelStyle.Red24N;
		}
		// Countdown fields are written for every status first. The waiting case then overrides
		// them with a full bar and hidden time.
		long sec = actionDetail.m_time_end - TimerManager.GameTime();
		this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)sec / (float)actionDetail.m_time_cost;
		this.m_ui_container[trans]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)sec);
		switch (actionDetail.m_action_status)
		{
		case ActionStatus.ACTION_PREPARING:
			this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43065);
			break;
		case ActionStatus.ACTION_WAITTING:
			this.m_ui_container[trans]["troops_root"]["time_progress_bar"].sliderValue = 1f;
			this.m_ui_container[trans]["time_progress_bar"]["time_desc"].active = false;
			this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43072);
			break;
		case ActionStatus.ACTION_MARCH:
			this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43073);
			break;
		case ActionStatus.ACTION_FIGHT:
			this.m_ui_container[trans]["time_progress_bar"]["name_desc"].text = DocmData.GetLabel(43026);
			break;
		}
		this.m_ui_container[trans]["troops_root"]["mass_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 93);
	}

	public void view_explain_btn(Hashtable hash_param)
	{
	}

	public void view_history_btn(Hashtable hash_param)
	{
		this.SetWarHistoryPage(hash_param);
	}

	private void SetWarDetailPage(Hashtable hash_param)
	{
		base.CancelInvoke("UpdateWarDetailPage");
		this.m_rally_war_tab_group.SetTab("war_detail_page");
		this.m_ui_container["war_detail_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(43031);
		// status and display_troop_drop_down are optional, so refreshes can leave them out and
		// keep the current tab and expand flags. m_rally_war, read below, is required.
		if (hash_param.ContainsKey("status"))
		{
			this.m_status = (int)hash_param["status"];
		}
		if (hash_param.ContainsKey("display_troop_drop_down"))
		{
			this.m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		}
		this.m_rally_war = (RallyWarDetail)hash_param["m_rally_war"];
		// The rally must be stored before this call, which reads it for the headers, the slot list
		// and every row.
		this.SetWarDetailScrollView(hash_param);
		// The tick is cancelled at entry, so each refresh replaces the tick rather than adding
		// another.
		base.InvokeRepeating("UpdateWarDetailPage", 1f, 1f);
	}

	private void UpdateWarDetailPage()
	{
		if (!this.m_ui_container["war_detail_page"].active)
		{
			base.CancelInvoke("UpdateWarDetailPage");
		}
		else
		{
			// Dispatches on the main action's status each second. Each handler either advances
			// countdowns or stops the tick and asks for new data or a return to the list.
			switch (this.m_rally_war.m_main_action.m_action_status)
			{
			case ActionStatus.ACTION_PREPARING:
				this.UpdatePreparingStatus(this.m_rally_war);
				return;
			case ActionStatus.ACTION_WAITTING:
				this.UpdateWaittingStatus(this.m_rally_war);
				return;
			case ActionStatus.ACTION_MARCH:
				this.UpdateMarchingStatus(this.m_rally_war);
				return;
			case ActionStatus.ACTION_FIGHT:
				this.UpdateFightingStatus();
				return;
			default:
				this.UpdateDefaultStatus();
				return;
			}
		}
	}

	private void UpdatePreparingStatus(RallyWarDetail m_rally_war)
	{
		ActionDetail mMainAction = m_rally_war.m_main_action;
		long num = mMainAction.m_time_end - TimerManager.GameTime();
		// Once the main countdown has passed, the tick stops and action_refresh_war_detail is sent
		// with the main action id, so the detail page is rebuilt from new data.
		if (num < 0L)
		{
			base.CancelInvoke("UpdateWarDetailPage");
			Hashtable hashtable = new Hashtable();
			hashtable.Add("main_action_id", mMainAction.m_action_id);
			MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), hashtable);
			return;
		}
		this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)num / (float)mMainAction.m_time_cost;
		this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num);
		// Otherwise slot rows are advanced, and a marching slot that has passed its end time also
		// triggers the refresh.
		if (!this.UpdatePreparingSlot())
		{
			return;
		}
		base.CancelInvoke("UpdateWarDetailPage");
		Hashtable hashtable2 = new Hashtable();
		hashtable2.Add("main_action_id", mMainAction.m_action_id);
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), hashtable2);
	}

	private void UpdateWaittingStatus(RallyWarDetail m_rally_war)
	{
		// While waiting, the main action has no countdown to draw, so only slot rows are checked.
		ActionDetail mMainAction = m_rally_war.m_main_action;
		if (!this.UpdatePreparingSlot())
		{
			return;
		}
		base.CancelInvoke("UpdateWarDetailPage");
		Hashtable hashtable = new Hashtable();
		hashtable.Add("main_action_id", mMainAction.m_action_id);
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), hashtable);
	}

	private bool UpdatePreparingSlot()
	{
		// Advances the march bar of every occupied slot row whose action is still marching. It
		// returns true as soon as one has passed its end time, so the caller can refresh, and
		// false when none has. Row 0 is skipped because it holds the main action.
		List<Transform> transfromList = this.m_rallywar_slot_obj_list.GetTransfromList();
		for (int i = 0; i < transfromList.Count; i++)
		{
			Transform transform = transfromList[i];
			List<string> paramList = Util.GetParamList(transform.name);
			// int.Parse throws if the first name tag is not a number. Rows are named by
			// SetAssistListItem, which always writes the index first.
			int num = int.Parse(paramList[0]);
			if (num != 0)
			{
				RallyWarSlot rallyWarSlot = this.m_rally_slot_list[num - 1];
				if (rallyWarSlot.m_status == 0)
				{
					// An occupied slot's action id must be a key of m_slot_action_hash for this
					// lookup.
					ActionDetail actionDetail = this.m_rally_war.m_slot_action_hash[this.m_rally_slot_list[num - 1].m_action_id];
					if (actionDetail.m_action_status == ActionStatus.ACTION_MARCH)
					{
						long num2 = actionDetail.m_time_end - TimerManager.GameTime();
						if (num2 < 0L)
						{
							return true;
						}
						this.m_ui_container[transform]["occupy_status"]["march_status"]["progress_bar"].sliderValue = 1f - 1f * (float)num2 / (float)actionDetail.m_time_cost;
						this.m_ui_container[transform]["progress_bar"]["num_desc"].text = DocmData.GetEscLabel(43061, Util.LongValueToCommaString((long)((ActionParamMarch)actionDetail.m_param).m_total_num));
						this.m_ui_container[transform]["progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num2);
					}
				}
			}
		}
		return false;
	}

	private void UpdateMarchingStatus(RallyWarDetail m_rally_war)
	{
		// Same order as the preparing handler: the main countdown first, then slot rows,
		// refreshing when either has passed its end time.
		ActionDetail mMainAction = m_rally_war.m_main_action;
		long num = mMainAction.m_time_end - TimerManager.GameTime();
		if (num < 0L)
		{
			base.CancelInvoke("UpdateWarDetailPage");
			Hashtable hashtable = new Hashtable();
			hashtable.Add("main_action_id", mMainAction.m_action_id);
			MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), hashtable);
			return;
		}
		this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)num / (float)mMainAction.m_time_cost;
		this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num);
		if (!this.UpdatePreparingSlot())
		{
			return;
		}
		base.CancelInvoke("UpdateWarDetailPage");
		Hashtable hashtable2 = new Hashtable();
		hashtable2.Add("main_action_id", mMainAction.m_action_id);
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_refresh_war_detail"), hashtable2);
	}

	private void UpdateFightingStatus()
	{
		// Re-reads the rally from RallyWarModel by main action id every tick, so m_rally_war
		// follows the model while fighting. When the main action or a slot passes its end time,
		// action_back_btn is sent to return to the list rather than refreshing the detail page.
		this.m_rally_war = RallyWarModel.GetRallyWarDetail(this.m_rally_war.m_main_action.m_action_id);
		ActionDetail mMainAction = this.m_rally_war.m_main_action;
		long num = mMainAction.m_time_end - TimerManager.GameTime();
		if (num < 0L)
		{
			base.CancelInvoke("UpdateWarDetailPage");
			MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_back_btn"), new Hashtable());
			return;
		}
		if (!this.UpdatePreparingSlot())
		{
			return;
		}
		base.CancelInvoke("UpdateWarDetailPage");
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_back_btn"), new Hashtable());
	}

	private void UpdateDefaultStatus()
	{
		// Any status without its own handler ends the detail view: the tick stops and
		// action_back_btn is broadcast with an empty table.
		base.CancelInvoke("UpdateWarDetailPage");
		MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_back_btn"), new Hashtable());
	}

	private void SetWarDetailScrollView(Hashtable hash_param)
	{
		this.m_ui_container["attacker_title_root"]["title_desc"].text = DocmData.GetEscLabel(43008, this.m_rally_war.m_main_action.m_source_alliance_nickname + "&" + this.m_rally_war.m_main_action.m_source_user_name);
		this.SetAttackerInfoRoot(hash_param);
		// re_pos is optional here and defaults to true.
		bool fresh_pos = true;
		if (hash_param.ContainsKey("re_pos"))
		{
			fresh_pos = (bool)hash_param["re_pos"];
		}
		if (this.m_status == 0)
		{
			this.m_rally_slot_list = ((ActionParamMarch)this.m_rally_war.m_main_action.m_param).m_attacker.m_slot_list;
		}
		else
		{
			this.m_rally_slot_list = ((ActionParamMarch)this.m_rally_war.m_main_action.m_param).m_defender.m_slot_list;
		}
		// Sorting in place by m_display_order makes row i show the slot with the i-th smallest
		// order. SetAssistListItem and UpdatePreparingSlot both rely on this order through index -
		// 1.
		this.m_rally_slot_list.Sort((RallyWarSlot x, RallyWarSlot y) => x.m_display_order.CompareTo(y.m_display_order));
		// One extra row for the main action at row 0.
		this.m_rallywar_slot_obj_list.SetLayerMaxIdx(this.m_rally_slot_list.Count + 1, fresh_pos, false, null);
	}

	private void SetAttackerInfoRoot(Hashtable hash_param)
	{
		this.SetAttackerTroopInfoRoot(hash_param);
		ActionDetail mMainAction = this.m_rally_war.m_main_action;
		ActionParamMarch actionParamMarch = (ActionParamMarch)mMainAction.m_param;
		List<RallyWarSlot> list = new List<RallyWarSlot>();
		// num counts defender slots holding an action (id above 0). It is counted only on the
		// defense tab, so on the attack tab a viewer who is the target always gets
		// all_troop_status.
		int num = 0;
		if (this.m_status == 0)
		{
			list = actionParamMarch.m_attacker.m_slot_list;
		}
		else
		{
			list = actionParamMarch.m_defender.m_slot_list;
			int i = 0;
			int count = list.Count;
			while (i < count)
			{
				if (list[i].m_action_id > 0L)
				{
					num++;
				}
				i++;
			}
		}
		int num2 = 0;
		int num3 = 0;
		// Same force totals as the list rows: attack adds the leader's march to count and limit,
		// and defense swaps current reinforcements for the limit.
		if (this.m_status == 0)
		{
			num2 = actionParamMarch.m_attacker.m_reinforce_troop_num + actionParamMarch.m_total_num;
			num3 = actionParamMarch.m_attacker.m_reinforce_troop_limit + actionParamMarch.m_total_num;
		}
		else
		{
			num2 = actionParamMarch.m_defender.m_total_troop_num;
			num3 = actionParamMarch.m_defender.m_total_troop_num - actionParamMarch.m_defender.m_reinforce_troop_num + actionParamMarch.m_defender.m_reinforce_troop_limit;
		}
		// Seconds left on the main action, used by the preparing and marching bars.
		long num4 = mMainAction.m_time_end - TimerManager.GameTime();
		switch (mMainAction.m_action_status)
		{
		case ActionStatus.ACTION_PREPARING:
			this.m_countdown_status_tab_group.SetTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_status"].transform);
			this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)num4 / (float)mMainAction.m_time_cost;
			if (this.m_status == 0)
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["status_desc"].text = DocmData.GetLabel(43012);
			}
			else
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["status_desc"].text = DocmData.GetLabel(43065);
			}
			this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num4);
			// Cancel rule: the rally's source user sees can_cancel_status labelled 17016. The
			// target user sees it labelled 17013 only when num is above 0. Everyone else sees
			// all_troop_status. The waiting and marching cases repeat this rule.
			if (mMainAction.m_source_user_id == UserData.GetUserId())
			{
				this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
				this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17016);
			}
			else if (mMainAction.m_target_user_id == UserData.GetUserId())
			{
				if (num > 0)
				{
					this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
					this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17013);
				}
				else
				{
					this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
				}
			}
			else
			{
				this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
			}
			break;
		case ActionStatus.ACTION_WAITTING:
			this.m_countdown_status_tab_group.SetTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["normal_status"].transform);
			this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f;
			if (this.m_status == 0)
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["desc"].text = DocmData.GetLabel(43064);
			}
			else
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["desc"].text = DocmData.GetLabel(43072);
			}
			if (mMainAction.m_source_user_id == UserData.GetUserId())
			{
				this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
				this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17016);
			}
			else if (mMainAction.m_target_user_id == UserData.GetUserId())
			{
				if (num > 0)
				{
					this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
					this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17013);
				}
				else
				{
					this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
				}
			}
			else
			{
				this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
			}
			break;
		case ActionStatus.ACTION_MARCH:
			this.m_countdown_status_tab_group.SetTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_status"].transform);
			this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f - 1f * (float)num4 / (float)mMainAction.m_time_cost;
			if (this.m_status == 0)
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["status_desc"].text = DocmData.GetLabel(43028);
			}
			else
			{
				this.m_ui_container["war_detail_page"]["time_progress_bar"]["status_desc"].text = DocmData.GetLabel(43073);
			}
			this.m_ui_container["war_detail_page"]["time_progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num4);
			if (mMainAction.m_source_user_id == UserData.GetUserId())
			{
				this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
				this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17016);
			}
			else if (mMainAction.m_target_user_id == UserData.GetUserId())
			{
				if (num > 0)
				{
					this.m_ui_container["war_detail_page"]["can_cancel_status"].SetTab();
					this.m_ui_container["war_detail_page"]["can_cancel_status"]["cancel_btn"]["label"].text = DocmData.GetLabel(17013);
				}
				else
				{
					this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
				}
			}
			else
			{
				this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
			}
			break;
		// Fighting shows a full bar, turns on frame_sp and never offers the cancel button.
		case ActionStatus.ACTION_FIGHT:
			this.m_countdown_status_tab_group.SetTab(this.m_ui_container["war_detail_page"]["time_progress_bar"]["normal_status"].transform);
			this.m_ui_container["war_detail_page"]["troops_root"]["time_progress_bar"].sliderValue = 1f;
			this.m_ui_container["war_detail_page"]["time_progress_bar"]["desc"].text = DocmData.GetLabel(43026);
			this.m_ui_container["war_detail_page"]["time_root"]["frame_sp"].active = true;
			this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
			break;
		// Any other status shows all_troop_status, then stops the tick and returns to the list
		// through UpdateDefaultStatus. The force bar below is still filled.
		default:
			this.m_ui_container["war_detail_page"]["all_troop_status"].SetTab();
			this.UpdateDefaultStatus();
			break;
		}
		this.m_ui_container["war_detail_page"]["attacker_info_root"]["force_progress_bar"].sliderValue = (float)num2 * 1f / (float)num3;
		this.m_ui_container["war_detail_page"]["attacker_info_root"]["force_progress_bar"]["desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString((long)num2) + "&" + Util.LongValueToCommaString((long)num3));
		if (num2 < num3)
		{
			this.m_ui_container["war_detail_page"]["attacker_info_root"]["force_progress_bar"]["desc"].labelStyle = LabelStyle.White24N;
		}
		else
		{
			this.m_ui_container["war_detail_page"]["attacker_info_root"]["force_progress_bar"]["desc"].labelStyle = LabelStyle.Red24N;
		}
		this.m_ui_container["war_detail_page"]["troops_root"]["mass_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 93);
	}

	public void view_speedup_btn(Hashtable hash_param)
	{
	}

	private void SetAttackerTroopInfoRoot(Hashtable hash_param)
	{
		this.SetCityInfoRoot(hash_param);
		this.SetTargetInfoRoot(hash_param);
	}

	private void SetCityInfoRoot(Hashtable hash_param)
	{
		ActionParamMarch actionParamMarch = (ActionParamMarch)this.m_rally_war.m_main_action.m_param;
		if (actionParamMarch.m_target_wild_type == 20 || actionParamMarch.m_target_wild_type == 111)
		{
			this.m_ui_container["city_info_root"]["city_name_desc"].text = DocmData.GetEscLabel(43010, ManorModel.GetManorName(actionParamMarch.m_target_wild_type, 2500600, this.m_rally_war.m_main_action.m_svr_id.ToString()));
		}
		else
		{
			this.m_ui_container["city_info_root"]["city_name_desc"].text = DocmData.GetEscLabel(43010, this.m_rally_war.m_main_action.m_target_city_name);
		}
		// Coordinates go to label 86 as the server id, x and y joined with '&', the separator used
		// for every multi-value GetEscLabel call here.
		this.m_ui_container["city_info_root"]["city_crood_desc"].text = DocmData.GetEscLabel(86, string.Concat(new object[]
		{
			this.m_rally_war.m_main_action.m_svr_id,
			"&",
			this.m_rally_war.m_main_action.m_target_crood.m_x,
			"&",
			this.m_rally_war.m_main_action.m_target_crood.m_y
		}));
	}

	private void SetTargetInfoRoot(Hashtable hash_param)
	{
		// A target user id of 0 or less means there is no player target. Only wild types 20 and
		// 111 then write a manor name; any other such target leaves target_desc as it was.
		if (this.m_rally_war.m_main_action.m_target_user_id <= 0L)
		{
			ActionParamMarch actionParamMarch = (ActionParamMarch)this.m_rally_war.m_main_action.m_param;
			if (actionParamMarch.m_target_wild_type == 20 || actionParamMarch.m_target_wild_type == 111)
			{
				this.m_ui_container["target_info_root"]["target_desc"].text = DocmData.GetEscLabel(43074, ManorModel.GetManorName(actionParamMarch.m_target_wild_type, 2500600, this.m_rally_war.m_main_action.m_svr_id.ToString()));
			}
			return;
		}
		this.m_ui_container["target_info_root"]["target_desc"].text = DocmData.GetLabel(64003) + DataUtil.GetFullUserName(this.m_rally_war.m_main_action.m_target_user_name, this.m_rally_war.m_main_action.m_target_kid, this.m_rally_war.m_main_action.m_target_alliance_nickname, !string.IsNullOrEmpty(this.m_rally_war.m_main_action.m_target_alliance_nickname));
	}

	private void SetAssistListItem(Transform trans, int index)
	{
		// Row 0 uses the main action with a default slot whose status is set to 0. Row i uses slot
		// i - 1 and, when that slot holds an action found in m_slot_action_hash, that action.
		// Otherwise it keeps the placeholder ActionDetail with INVALID_ACTION_ID.
		ActionDetail mMainAction = this.m_rally_war.m_main_action;
		RallyWarSlot rallyWarSlot = default(RallyWarSlot);
		ActionDetail action = new ActionDetail
		{
			m_action_id = ActionDetail.INVALID_ACTION_ID
		};
		if (index == 0)
		{
			action = mMainAction;
			rallyWarSlot.m_status = 0;
		}
		else
		{
			rallyWarSlot = this.m_rally_slot_list[index - 1];
			if (rallyWarSlot.m_action_id > 0L && this.m_rally_war.m_slot_action_hash.ContainsKey(rallyWarSlot.m_action_id))
			{
				action = this.m_rally_war.m_slot_action_hash[rallyWarSlot.m_action_id];
			}
		}
		// Names the row with its index and action id tags; UpdatePreparingSlot reads the index
		// back from the first tag.
		trans.name = Util.AddParam(index) + Util.AddParam(action.m_action_id) + "assist_list_item";
		// Numbering shown to the player starts at one, so row 0 reads 1.
		this.m_ui_container[trans]["index_desc"].text = (index + 1).ToString();
		// show_status_root holds the expand and collapse buttons; it is hidden for slots that are
		// not occupied.
		if (rallyWarSlot.m_status != 0)
		{
			this.m_ui_container[trans]["show_status_root"].active = false;
		}
		// On the defense tab, row 0 shows the defender's city from m_defender_city rather than a
		// march, and returns before the shadow setup at the end.
		if (this.m_status == 1 && index == 0)
		{
			ParamRallyCityInfo defender_city = this.m_rally_war.m_defender_city;
			this.SetDefendFirstSlot(trans, index, defender_city, rallyWarSlot);
			// Collapsed rows use a fixed 720 by 134 background. Expanded rows size it to
			// slot_status_root's bounds plus 40, so a height of 500 gives 540.
			if (!this.m_is_display_troop_drop_down[index])
			{
				this.m_ui_container[trans]["show_status_root"]["hide_btn"].SetTab();
				this.m_ui_container[trans]["troop_detail_info_root"].active = false;
				this.m_ui_container[trans]["top_bg"].tex_size = new Vector2(720f, 134f);
			}
			else
			{
				this.m_ui_container[trans]["show_status_root"]["show_btn"].SetTab();
				float y = NGUIMath.CalculateRelativeWidgetBounds(this.m_ui_container[trans]["slot_status_root"].transform).size.y;
				this.m_ui_container[trans]["top_bg"].tex_size = new Vector2(720f, y + 40f);
			}
			return;
		}
		// Picks the row painter from the main action's status and the tab. Preparing always uses
		// SetPreparingSlot. Waiting uses SetWaitingSlot on attack and SetPreparingSlot on defense.
		// Marching or fighting uses SetOtherSlot on attack and SetPreparingSlot for defense
		// reinforcements. Other statuses paint no slot content.
		ActionStatus action_status = mMainAction.m_action_status;
		if (action_status != ActionStatus.ACTION_PREPARING)
		{
			if (action_status != ActionStatus.ACTION_WAITTING)
			{
				if (action_status == ActionStatus.ACTION_MARCH || action_status == ActionStatus.ACTION_FIGHT)
				{
					if (this.m_status == 0 || index == 0)
					{
						this.SetOtherSlot(trans, index, action, rallyWarSlot);
					}
					else
					{
						this.SetPreparingSlot(trans, index, action, rallyWarSlot);
					}
				}
			}
			else if (this.m_status == 0)
			{
				this.SetWaitingSlot(trans, index, action, rallyWarSlot);
			}
			else
			{
				this.SetPreparingSlot(trans, index, action, rallyWarSlot);
			}
		}
		else
		{
			this.SetPreparingSlot(trans, index, action, rallyWarSlot);
		}
		if (!this.m_is_display_troop_drop_down[index])
		{
			this.m_ui_container[trans]["show_status_root"]["hide_btn"].SetTab();
			this.m_ui_container[trans]["troop_detail_info_root"].active = false;
			this.m_ui_container[trans]["top_bg"].tex_size = new Vector2(720f, 134f);
		}
		else
		{
			this.m_ui_container[trans]["show_status_root"]["show_btn"].SetTab();
			float y2 = NGUIMath.CalculateRelativeWidgetBounds(this.m_ui_container[trans]["slot_status_root"].transform).size.y;
			this.m_ui_container[trans]["top_bg"].tex_size = new Vector2(720f, y2 + 40f);
		}
		// Places shadow_trans against top_bg with a -24 offset, then sets depth from the row
		// index. This must come after the tex_size change above, once the height is final.
		UiUtil.SetWidgetUpDown(this.m_ui_container[trans]["top_bg"].transform, this.m_ui_container[trans]["shadow_trans"].transform, -24f, true);
		UiUtil.SetShadowItemDepth(this.m_ui_container[trans]["top_bg"].transform, index);
	}

	private void SetPreparingSlot(Transform trans, int index, ActionDetail action, RallyWarSlot rally_war_slot)
	{
		// Slot status 0 (occupied), 1 (private), 2 (public), 3 (lock) and 4 (limit) each select
		// the tab of that name; other values select none. item_frame_sp is always hidden at the
		// end.
		switch (rally_war_slot.m_status)
		{
		case 0:
			this.m_ui_container[trans]["occupy_status"].SetTab();
			// Occupied row name: on attack, row 0 uses the action's source player and later rows
			// use the slot's m_uname with the source kingdom and alliance. On defense the same
			// applies with the target fields, and row 0 shows the alliance only when its nickname
			// is non-empty.
			if (this.m_status == 0)
			{
				if (index == 0)
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_source_user_name, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
				else
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
			}
			else if (index == 0)
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_target_user_name, action.m_target_kid, action.m_target_alliance_nickname, !string.IsNullOrEmpty(action.m_target_alliance_nickname));
			}
			else
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_target_kid, action.m_target_alliance_nickname, true);
			}
			// An occupied slot whose action has no march parameters broadcasts action_close
			// instead of drawing the row.
			if (action.m_param == null)
			{
				MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), new Hashtable());
			}
			else
			{
				ActionParamMarch actionParamMarch = (ActionParamMarch)action.m_param;
				// Marching reinforcements get a progress bar that UpdatePreparingSlot keeps
				// advancing. Fighting, detaching, preparing, waiting and unrecognised statuses
				// show the troop count instead; unrecognised ones are also logged.
				switch (action.m_action_status)
				{
				case ActionStatus.ACTION_FIGHT:
				case ActionStatus.ACTION_DETACHING:
				case ActionStatus.ACTION_PREPARING:
				case ActionStatus.ACTION_WAITTING:
					this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
					if (this.m_status == 0)
					{
						this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					}
					else
					{
						this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					}
					break;
				case ActionStatus.ACTION_MARCH:
				{
					this.m_ui_container[trans]["occupy_status"]["march_status"].SetTab();
					long num = action.m_time_end - TimerManager.GameTime();
					this.m_ui_container[trans]["occupy_status"]["march_status"]["progress_bar"].sliderValue = 1f - 1f * (float)num / (float)action.m_time_cost;
					this.m_ui_container[trans]["progress_bar"]["num_desc"].text = DocmData.GetEscLabel(43061, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					this.m_ui_container[trans]["progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num);
					break;
				}
				default:
					Debug.Log("invalid action status:" + action.m_action_status);
					this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
					if (this.m_status == 0)
					{
						this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					}
					else
					{
						this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					}
					break;
				}
				// Troop, hero and knight details are drawn for every occupied slot that has march
				// parameters.
				this.SetTroopDetailInfoRoot(trans, index, action);
			}
			break;
		case 1:
			this.m_ui_container[trans]["private_status"].SetTab();
			// The slot's own user sees private_join_btn and others see private_btn. The label
			// names the alliance of the side being viewed and the slot's user name.
			if (rally_war_slot.m_uid == UserData.GetUserId())
			{
				this.m_ui_container[trans]["private_status"]["private_btn"].active = false;
				this.m_ui_container[trans]["private_status"]["private_join_btn"].active = true;
				if (this.m_status == 0)
				{
					this.m_ui_container[trans]["private_join_btn"]["private_join_btn"]["btn_desc"].text = DocmData.GetEscLabel(43062, this.m_rally_war.m_main_action.m_source_alliance_nickname + "&" + rally_war_slot.m_uname);
				}
				else
				{
					this.m_ui_container[trans]["private_join_btn"]["private_join_btn"]["btn_desc"].text = DocmData.GetEscLabel(43062, this.m_rally_war.m_main_action.m_target_alliance_nickname + "&" + rally_war_slot.m_uname);
				}
			}
			else
			{
				this.m_ui_container[trans]["private_status"]["private_btn"].active = true;
				this.m_ui_container[trans]["private_status"]["private_join_btn"].active = false;
				if (this.m_status == 0)
				{
					this.m_ui_container[trans]["private_status"]["private_btn"]["btn_desc"].text = DocmData.GetEscLabel(43062, this.m_rally_war.m_main_action.m_source_alliance_nickname + "&" + rally_war_slot.m_uname);
				}
				else
				{
					this.m_ui_container[trans]["private_status"]["private_btn"]["btn_desc"].text = DocmData.GetEscLabel(43062, this.m_rally_war.m_main_action.m_target_alliance_nickname + "&" + rally_war_slot.m_uname);
				}
			}
			break;
		case 2:
			this.m_ui_container[trans]["public_status"].SetTab();
			break;
		case 3:
			this.m_ui_container[trans]["lock_status"].SetTab();
			break;
		case 4:
			this.m_ui_container[trans]["limit_status"].SetTab();
			break;
		}
		this.m_ui_container[trans]["item_frame_sp"].active = false;
	}

	private void SetWaitingSlot(Transform trans, int index, ActionDetail action, RallyWarSlot rally_war_slot)
	{
		// Slot statuses 1 to 4 all show close_status with the frame hidden. Occupied slots show
		// the name, the count and, for a reinforcement still marching, a progress bar with
		// item_frame_sp on.
		int status = rally_war_slot.m_status;
		if (status != 0)
		{
			if (status >= 1 && status <= 4)
			{
				this.m_ui_container[trans]["close_status"].SetTab();
				this.m_ui_container[trans]["item_frame_sp"].active = false;
			}
		}
		else if (action.m_param == null)
		{
			MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), new Hashtable());
		}
		else
		{
			ActionParamMarch actionParamMarch = (ActionParamMarch)action.m_param;
			this.m_ui_container[trans]["occupy_status"].SetTab();
			if (this.m_status == 0)
			{
				if (index == 0)
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_source_user_name, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
				else
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
			}
			else if (index == 0)
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_target_user_name, action.m_target_kid, action.m_target_alliance_nickname, true);
			}
			else
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_target_kid, action.m_target_alliance_nickname, true);
			}
			// The rallied count is drawn before the status switch, so statuses without a case
			// still show it.
			this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
			this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
			switch (action.m_action_status)
			{
			case ActionStatus.ACTION_FIGHT:
			case ActionStatus.ACTION_PREPARING:
			case ActionStatus.ACTION_WAITTING:
				this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
				if (this.m_status == 0)
				{
					this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
				}
				else
				{
					this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
				}
				this.m_ui_container[trans]["item_frame_sp"].active = false;
				break;
			case ActionStatus.ACTION_MARCH:
				this.m_ui_container[trans]["occupy_status"]["march_status"].SetTab();
				this.m_ui_container[trans]["item_frame_sp"].active = true;
				{
					long num = action.m_time_end - TimerManager.GameTime();
					this.m_ui_container[trans]["occupy_status"]["march_status"]["progress_bar"].sliderValue = 1f - 1f * (float)num / (float)action.m_time_cost;
					this.m_ui_container[trans]["progress_bar"]["num_desc"].text = DocmData.GetEscLabel(43061, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
					this.m_ui_container[trans]["progress_bar"]["time_desc"].text = Util.SecToDHMS((int)num);
					break;
				}
			default:
				this.m_ui_container[trans]["item_frame_sp"].active = false;
				break;
			}
			this.SetTroopDetailInfoRoot(trans, index, action);
		}
	}

	private void SetDefendFirstSlot(Transform trans, int index, ParamRallyCityInfo rally_city, RallyWarSlot rally_war_slot)
	{
		// Draws the defender city row from ParamRallyCityInfo, using the city's troop list, dragon
		// and knight with the same layout rules as SetTroopDetailInfoRoot.
		this.m_ui_container[trans]["occupy_status"].SetTab();
		this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
		this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_city.m_name, rally_city.m_kid, rally_city.m_alnick, !string.IsNullOrEmpty(rally_city.m_alnick));
		this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)rally_city.m_troop_num));
		this.m_ui_container[trans]["item_frame_sp"].active = false;
		this.SetTroopInfoRoot(trans, index, rally_city.m_troop_list);
		if (rally_city.m_has_dragon)
		{
			this.SetHeroInfoRoot(trans, index, rally_city.m_dragon);
			if (rally_city.m_has_knight)
			{
				this.SetKnightInfoRoot(trans, index, rally_city.m_knight);
				this.m_ui_container[trans]["knight_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_4"].transform.localPosition;
				this.m_ui_container[trans]["troop_info_root"].transform.localPosition = new Vector3(0f, -444f, 0f);
			}
			else
			{
				this.m_ui_container[trans]["knight_info_root"].active = false;
				this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_5"].transform.localPosition;
			}
		}
		else if (rally_city.m_has_knight)
		{
			this.m_ui_container[trans]["hero_info_root"].active = false;
			this.SetKnightInfoRoot(trans, index, rally_city.m_knight);
			this.m_ui_container[trans]["knight_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_1"].transform.localPosition;
			this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_3"].transform.localPosition;
		}
		else
		{
			this.m_ui_container[trans]["have_hero_status"].active = false;
			this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_2"].transform.localPosition;
		}
	}

	private void SetOtherSlot(Transform trans, int index, ActionDetail action, RallyWarSlot rally_war_slot)
	{
		// Reached only on the attack tab while marching or fighting. Statuses 1 to 4 show
		// close_status; occupied slots show the name, the count and troop details, with no
		// progress bar.
		this.m_ui_container[trans]["item_frame_sp"].active = false;
		int status = rally_war_slot.m_status;
		if (status != 0)
		{
			if (status >= 1 && status <= 4)
			{
				this.m_ui_container[trans]["close_status"].SetTab();
			}
		}
		else if (action.m_param == null)
		{
			MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_close"), new Hashtable());
		}
		else
		{
			ActionParamMarch actionParamMarch = (ActionParamMarch)action.m_param;
			this.m_ui_container[trans]["occupy_status"].SetTab();
			if (this.m_status == 0)
			{
				if (index == 0)
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_source_user_name, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
				else
				{
					this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_source_kid, action.m_source_alliance_nickname, true);
				}
			}
			else if (index == 0)
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(action.m_target_user_name, action.m_target_kid, action.m_target_alliance_nickname, true);
			}
			else
			{
				this.m_ui_container[trans]["occupy_status"]["info_root"]["name_desc"].text = DataUtil.GetFullUserName(rally_war_slot.m_uname, action.m_target_kid, action.m_target_alliance_nickname, true);
			}
			this.m_ui_container[trans]["occupy_status"]["rallied_status"].SetTab();
			this.m_ui_container[trans]["occupy_status"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(43017, Util.LongValueToCommaString((long)actionParamMarch.m_total_num));
			this.SetTroopDetailInfoRoot(trans, index, action);
		}
	}

	private void SetTroopDetailInfoRoot(Transform trans, int index, ActionDetail action)
	{
		// Places the detail blocks by which extras the march carries. With dragon and knight, the
		// knight goes to flag_widget_4 and troops to a fixed (0, -444, 0). With only a dragon, the
		// knight is hidden and troops go to flag_widget_5. With only a knight, the hero is hidden,
		// the knight goes to flag_widget_1 and troops to flag_widget_3. With neither,
		// have_hero_status is hidden and troops go to flag_widget_2.
		ActionParamMarch actionParamMarch = (ActionParamMarch)action.m_param;
		this.SetTroopInfoRoot(trans, index, actionParamMarch.m_troop_list);
		if (actionParamMarch.m_has_dragon)
		{
			this.SetHeroInfoRoot(trans, index, actionParamMarch.m_dragon);
			if (actionParamMarch.m_has_knight)
			{
				this.SetKnightInfoRoot(trans, index, actionParamMarch.m_knight);
				this.m_ui_container[trans]["knight_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_4"].transform.localPosition;
				this.m_ui_container[trans]["troop_info_root"].transform.localPosition = new Vector3(0f, -444f, 0f);
			}
			else
			{
				this.m_ui_container[trans]["knight_info_root"].active = false;
				this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_5"].transform.localPosition;
			}
		}
		else if (actionParamMarch.m_has_knight)
		{
			this.SetKnightInfoRoot(trans, index, actionParamMarch.m_knight);
			this.m_ui_container[trans]["hero_info_root"].active = false;
			this.m_ui_container[trans]["knight_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_1"].transform.localPosition;
			this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_3"].transform.localPosition;
		}
		else
		{
			this.m_ui_container[trans]["have_hero_status"].active = false;
			this.m_ui_container[trans]["troop_info_root"].transform.localPosition = this.m_ui_container[trans]["flag_widget_2"].transform.localPosition;
		}
	}

	private void ResizeTroopDetailBg(Transform detail_root)
	{
		TransContainer transContainer = new TransContainer(detail_root);
		Transform transform = transContainer["troop_info_root"].transform;
		UiUtil.SetWidgetUpDown(transContainer["troop_info_root"]["troop_title"].transform, transContainer["troop_info_root"]["troop_item_list"].transform, 1f, true);
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
	}

	private void SetHeroInfoRoot(Transform trans, int index, DragonBrief m_hero)
	{
		// Dragon icon comes from m_icon_id, and the level is shown through label 49356, which the
		// knight block uses too.
		this.m_ui_container[trans]["hero_info_root"]["hero_icon"].icon = DataUtil.GetIconName(ICON_TYPE.DRAGON_BIG, m_hero.m_icon_id);
		this.m_ui_container[trans]["hero_info_root"]["hero_desc"].text = DocmData.GetEscLabel(49356, m_hero.m_level.ToString());
		this.m_ui_container[trans]["hero_info_root"]["hero_name"].text = m_hero.m_name;
	}

	private void SetKnightInfoRoot(Transform trans, int index, KnightBrief m_knight)
	{
		this.m_ui_container[trans]["knight_info_root"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
		this.m_ui_container[trans]["knight_info_root"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_BIG, m_knight.m_id);
		this.m_ui_container[trans]["knight_info_root"]["knight_desc"].text = DocmData.GetEscLabel(49356, m_knight.m_level.ToString());
		this.m_ui_container[trans]["knight_info_root"]["knight_name"].text = m_knight.m_name;
	}

	private void SetTroopInfoRoot(Transform trans, int index, List<TroopSize> m_troop_list)
	{
		// An empty troop list hides troop_info_root. Otherwise one item is instantiated per troop
		// under troop_item_list.
		if (m_troop_list.Count == 0)
		{
			this.m_ui_container[trans]["troop_info_root"].active = false;
			return;
		}
		float width = 220f;
		ObjInstantian objInstantian = new ObjInstantian();
		List<Transform> list = new List<Transform>();
		Transform uiRoot = this.m_ui_container[trans]["troop_item_list"].transform;
		objInstantian.Init(uiRoot, width, 177f, 4, false);
		objInstantian.Instantiate(m_troop_list.Count, ref list, true);
		// Sorting comes after instantiation but before filling, so item i shows the i-th troop
		// after DataUtil.SortTroop.
		DataUtil.SortTroop(ref m_troop_list);
		for (int i = 0; i < m_troop_list.Count; i++)
		{
			// Items are renamed troop_item0, troop_item1 and so on, with scale reset to one.
			list[i].name = "troop_item" + i;
			list[i].localScale = Vector3.one;
			Transform itemTrans = list[i];
			this.m_ui_container[itemTrans]["troop_num_desc"].text = DocmData.GetEscLabel(61, Util.LongValueToCommaString(m_troop_list[i].m_num));
			this.m_ui_container[itemTrans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
			this.m_ui_container[itemTrans]["troop_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, m_troop_list[i].m_id);
			UiUtil.SetTroopType(this.m_ui_container[itemTrans]["troop_type_icon"], m_troop_list[i].m_category, m_troop_list[i].m_tier, this.m_ui_container[itemTrans]["gem_root"].transform);
		}
	}

	private void SetTroopItem(Transform trans, int index)
	{
		this.m_ui_container[trans]["troop_name_desc"].text = "troop_name_desc";
		this.m_ui_container[trans]["troop_num_desc"].text = "troop_num_desc";
	}

	public void view_lock_btn(Hashtable hash_param)
	{
	}

	public void view_join_btn(Hashtable hash_param)
	{
	}

	public void view_show_btn(Hashtable hash_param)
	{
		// Expand and collapse take the new flag list from the caller and rebuild the same row
		// count with fresh_pos false, so every row is redrawn at its new height.
		if (hash_param.ContainsKey("display_troop_drop_down"))
		{
			this.m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		}
		this.m_rallywar_slot_obj_list.SetLayerMaxIdx(this.m_rally_slot_list.Count + 1, false, false, null);
	}

	public void view_hide_btn(Hashtable hash_param)
	{
		if (hash_param.ContainsKey("display_troop_drop_down"))
		{
			this.m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		}
		this.m_rallywar_slot_obj_list.SetLayerMaxIdx(this.m_rally_slot_list.Count + 1, false, false, null);
	}

	public void view_refresh_war_detail(Hashtable hash_param)
	{
		// Rebuilds the detail page in every case. view_real_refresh_rallywar_detail does so only
		// while the detail page is visible, so it never switches pages.
		this.SetWarDetailPage(hash_param);
	}

	public void view_real_refresh_rallywar_detail(Hashtable hash_param)
	{
		if (this.m_ui_container["war_detail_page"].active)
		{
			this.SetWarDetailPage(hash_param);
		}
	}

	public void view__d__d_attack_list_item(Hashtable hash_param)
	{
		// Opening a war row leads to the detail page with the data in hash_param.
		this.SetWarDetailPage(hash_param);
	}

	private void SetWarHistoryPage(Hashtable hash_param)
	{
		base.CancelInvoke("UpdateWarHistoryPage");
		this.m_rally_war_tab_group.SetTab("war_history_page");
		this.m_ui_container["war_history_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(43075);
		// m_rally_history_list is required. An empty list shows have_no_history_status and binds
		// no item callback.
		this.m_rally_history_list = (List<RallyHistory>)hash_param["m_rally_history_list"];
		if (this.m_rally_history_list.Count <= 0)
		{
			this.m_ui_container["war_history_page"]["have_history_status"].active = false;
			this.m_ui_container["war_history_page"]["have_no_history_status"].active = true;
		}
		else
		{
			this.m_ui_container["war_history_page"]["have_history_status"].active = true;
			this.m_ui_container["war_history_page"]["have_no_history_status"].active = false;
			this.m_history_list_panel_inst.SetDynamic(new InstantianObjList.OnInitializeItem(this.SetHistoryListItem));
			bool fresh_pos = true;
			if (hash_param.ContainsKey("re_pos"))
			{
				fresh_pos = (bool)hash_param["re_pos"];
			}
			this.m_history_list_panel_inst.SetLayerMaxIdx(this.m_rally_history_list.Count, fresh_pos, false);
		}
		// The history tick draws nothing; it only cancels itself once the page is hidden.
		base.InvokeRepeating("UpdateWarHistoryPage", 1f, 1f);
	}

	private void UpdateWarHistoryPage()
	{
		if (!this.m_ui_container["war_history_page"].active)
		{
			base.CancelInvoke("UpdateWarHistoryPage");
		}
	}

	private void SetHistoryListItem(Transform trans, int index)
	{
		RallyHistory rallyHistory = this.m_rally_history_list[index];
		// Only the index tag is prepended here.
		trans.name = Util.AddParam(index) + trans.name;
		// A result of 0 picks result icon 0; any other value picks icon 1.
		if (rallyHistory.m_result == 0)
		{
			this.m_ui_container[trans]["result_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 0);
		}
		else
		{
			this.m_ui_container[trans]["result_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ATTACK_REPORT_RESULT, 1);
		}
		this.m_ui_container[trans]["result_icon"].limit_tex_size = 63f;
		// Sides are drawn relative to the player's alliance. If the rally came from it, the
		// attacker uses own_status and the defender other_status; otherwise the reverse.
		if (rallyHistory.m_source_aid == UserData.GetAllianceId())
		{
			this.m_ui_container[trans]["attacker_root"]["own_status"].SetTab();
			this.m_ui_container[trans]["attacker_root"]["own_status"]["al_nick_name_desc"].text = DataUtil.GetFullUserName(DocmData.GetEscLabel(92, rallyHistory.m_source_al_nick_name), rallyHistory.m_source_kid, string.Empty, false);
			this.m_ui_container[trans]["attacker_root"]["own_status"]["name_desc"].text = rallyHistory.m_source_user_name;
			this.m_ui_container[trans]["defend_root"]["other_status"].SetTab();
			// With no target alliance, kingdom label 105 appears only for a kingdom other than the
			// player's. In this branch an empty target name with a wild type other than -1 falls
			// back to the tile name.
			if (rallyHistory.m_target_al_nick_name.Equals(string.Empty))
			{
				if (rallyHistory.m_target_kid != UserData.GetKindomId())
				{
					this.m_ui_container[trans]["defend_root"]["other_status"]["al_nick_name_desc"].text = DocmData.GetEscLabel(105, rallyHistory.m_target_kid.ToString());
				}
				else
				{
					this.m_ui_container[trans]["defend_root"]["other_status"]["al_nick_name_desc"].active = false;
				}
				if (rallyHistory.m_target_user_name.Equals(string.Empty) && rallyHistory.m_target_wild_type != -1)
				{
					this.m_ui_container[trans]["defend_root"]["other_status"]["name_desc"].text = MapModel.TileName(rallyHistory.m_target_wild_type);
				}
				else
				{
					this.m_ui_container[trans]["defend_root"]["other_status"]["name_desc"].text = rallyHistory.m_target_user_name;
				}
			}
			else
			{
				this.m_ui_container[trans]["defend_root"]["other_status"]["al_nick_name_desc"].text = DataUtil.GetFullUserName(DocmData.GetEscLabel(92, rallyHistory.m_target_al_nick_name), rallyHistory.m_target_kid, string.Empty, false);
				this.m_ui_container[trans]["defend_root"]["other_status"]["name_desc"].text = rallyHistory.m_target_user_name;
			}
		}
		else
		{
			this.m_ui_container[trans]["attacker_root"]["other_status"].SetTab();
			this.m_ui_container[trans]["attacker_root"]["other_status"]["al_nick_name_desc"].text = DataUtil.GetFullUserName(DocmData.GetEscLabel(92, rallyHistory.m_source_al_nick_name), rallyHistory.m_source_kid, string.Empty, false);
			this.m_ui_container[trans]["attacker_root"]["other_status"]["name_desc"].text = rallyHistory.m_source_user_name;
			this.m_ui_container[trans]["defend_root"]["own_status"].SetTab();
			if (rallyHistory.m_target_al_nick_name.Equals(string.Empty))
			{
				if (rallyHistory.m_target_kid != UserData.GetKindomId())
				{
					this.m_ui_container[trans]["defend_root"]["own_status"]["al_nick_name_desc"].text = DocmData.GetEscLabel(105, rallyHistory.m_target_kid.ToString());
				}
				else
				{
					this.m_ui_container[trans]["defend_root"]["own_status"]["al_nick_name_desc"].active = false;
				}
			}
			else
			{
				this.m_ui_container[trans]["defend_root"]["own_status"]["al_nick_name_desc"].text = DataUtil.GetFullUserName(DocmData.GetEscLabel(92, rallyHistory.m_target_al_nick_name), rallyHistory.m_target_kid, string.Empty, false);
			}
			this.m_ui_container[trans]["defend_root"]["own_status"]["name_desc"].text = rallyHistory.m_target_user_name;
		}
		// Elapsed seconds since the rally, GameTime minus m_time, e.g. 3,600, passed to
		// TimeToFormatString.
		this.m_ui_container[trans]["time_desc"].text = Util.TimeToFormatString((int)(TimerManager.GameTime() - rallyHistory.m_time));
		UiUtil.SetShadowItemDepth(this.m_ui_container[trans]["item_bg"].transform, index);
	}

	private float GetDetailBgHeight(long action_id)
	{
		// Computes a detail row height from the march or defender city: base 150, plus 120 for a
		// dragon, plus 230 for a knight, then 32 plus 240 for each started group of four troop
		// types with a non-zero count. Example: a dragon and five such types give 150 + 120 + 32 +
		// 2 × 240 = 782. With none of these it returns 134.
		bool flag = false;
		float num = 150f;
		// Rally status 1 with the main action id reads the defender city; every other case reads a
		// march parameter, from the main action or from m_slot_action_hash.
		int rallyStatus = RallyWarModel.GetRallyStatus(action_id);
		if (rallyStatus == 1)
		{
			if (action_id == this.m_rally_war.m_main_action.m_action_id)
			{
				ParamRallyCityInfo defender_city = this.m_rally_war.m_defender_city;
				if (defender_city.m_has_dragon)
				{
					num += 120f;
					flag = true;
				}
				if (defender_city.m_has_knight)
				{
					num += 230f;
					flag = true;
				}
				int num2 = 0;
				int i = 0;
				int count = defender_city.m_troop_list.Count;
				while (i < count)
				{
					TroopSize troopSize = defender_city.m_troop_list[i];
					if (troopSize.m_num != 0)
					{
						num2++;
						flag = true;
					}
					i++;
				}
				if (num2 > 0)
				{
					// (n - 1) / 4 + 1 is the integer ceiling of n / 4: 4 types give one group and
					// 5 give two.
					num = num + 32f + (float)((num2 - 1) / 4 + 1) * 240f;
				}
				else
				{
					num += 32f;
				}
			}
			else
			{
				ActionDetail actionDetail = this.m_rally_war.m_slot_action_hash[action_id];
				ActionParamMarch actionParamMarch = (ActionParamMarch)actionDetail.m_param;
				if (actionParamMarch.m_has_dragon)
				{
					num += 120f;
					flag = true;
				}
				if (actionParamMarch.m_has_knight)
				{
					num += 230f;
					flag = true;
				}
				int num3 = 0;
				int j = 0;
				int count2 = actionParamMarch.m_troop_list.Count;
				while (j < count2)
				{
					TroopSize troopSize2 = actionParamMarch.m_troop_list[j];
					if (troopSize2.m_num != 0)
					{
						num3++;
						flag = true;
					}
					j++;
				}
				if (num3 > 0)
				{
					num = num + 32f + (float)((num3 - 1) / 4 + 1) * 240f;
				}
				else
				{
					num += 32f;
				}
			}
		}
		else if (action_id == this.m_rally_war.m_main_action.m_action_id)
		{
			ActionParamMarch actionParamMarch2 = (ActionParamMarch)this.m_rally_war.m_main_action.m_param;
			if (actionParamMarch2.m_has_dragon)
			{
				num += 120f;
				flag = true;
			}
			if (actionParamMarch2.m_has_knight)
			{
				num += 230f;
				flag = true;
			}
			int num4 = 0;
			int k = 0;
			int count3 = actionParamMarch2.m_troop_list.Count;
			while (k < count3)
			{
				TroopSize troopSize3 = actionParamMarch2.m_troop_list[k];
				if (troopSize3.m_num != 0)
				{
					num4++;
					flag = true;
				}
				k++;
			}
			if (num4 > 0)
			{
				num = num + 32f + (float)((num4 - 1) / 4 + 1) * 240f;
			}
			else
			{
				num += 32f;
			}
		}
		else
		{
			ActionDetail actionDetail2 = this.m_rally_war.m_slot_action_hash[action_id];
			ActionParamMarch actionParamMarch3 = (ActionParamMarch)actionDetail2.m_param;
			if (actionParamMarch3.m_has_dragon)
			{
				num += 120f;
				flag = true;
			}
			if (actionParamMarch3.m_has_knight)
			{
				num += 230f;
				flag = true;
			}
			int num5 = 0;
			int l = 0;
			int count4 = actionParamMarch3.m_troop_list.Count;
			while (l < count4)
			{
				if (actionParamMarch3.m_troop_list[l].m_num != 0)
				{
					num5++;
					flag = true;
				}
				l++;
			}
			if (num5 > 0)
			{
				num = num + 32f + (float)((num5 - 1) / 4 + 1) * 240f;
			}
			else
			{
				num += 32f;
			}
		}
		float num6 = 134f;
		float result = num;
		if (!flag)
		{
			result = num6;
		}
		return result;
	}
}
