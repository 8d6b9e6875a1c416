/*
 * Shows the occupation detail page of a manor tile: a header with the target, its coordinates, the
 * march count and the troop totals, then a vertical scroll list. Row 0 of the list is the dragon
 * row, rows 1 and up are the reinforcing troops, and open join slots follow them. view_open reads
 * the tile data and the expand flags from the hashtable, fills the header through SetTopInfoRoot,
 * sizes the list and starts a one-second timer that moves the progress bars of marching rows. The
 * scroll list calls DynamicSetReinforceItemValue for each row, which stores the row index in its
 * name so the timer can find the matching troop again. The show, hide and refresh handlers swap in
 * new flags or data and rebuild the rows, and all of them share m_station_troop, m_manor_tile_data
 * and the flag list.
 */
using UnityEngine ;
using System.Collections ;
using System.Collections.Generic ;

public class ManorOccupyView : WindowBaseView
{
	/// <summary>
	/// Scroll list of the rows; each row it lays out is filled by DynamicSetReinforceItemValue, and
	/// its transforms are walked again by the one-second timer.
	/// </summary>
	private DynamicScrollObjList m_reinforce_obj_list = new DynamicScrollObjList() ;
	/// <summary>
	/// Tween on this window's own root, played forward on open and backward on close.
	/// </summary>
	private UIPlayTween m_play_tween = null  ;
	/// <summary>
	/// Tile data from the last open or refresh; its owner id decides which buttons show, and its
	/// alliance nick name goes into every row name.
	/// </summary>
	private ManorTileNeedData m_manor_tile_data;
	/// <summary>
	/// Shortcut to m_manor_tile_data.m_station_troop, reassigned right after it each time, so both
	/// describe the same tile.
	/// </summary>
	private StationTroop m_station_troop;
	/// <summary>
	/// Expand flags per row: entry 0 is for the dragon row and entry n for list row n; a true entry
	/// shows that row's troop breakdown.
	/// </summary>
	private List<bool> m_is_display_troop_drop_down = null;

	/// <summary>
	/// Passed to Prepare in view_init; it holds no names.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]{};

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param) ;

		m_ui_container.Prepare(needAddWidgetObj);

		// The tween's target is this window's own object, so Play(true) and Play(false) in open
		// and close animate the whole window.
		m_play_tween = m_trans.GetComponent <UIPlayTween>() ;
		m_play_tween.tweenTarget = m_trans.gameObject ;
		
		// Adds the troop_simple_item children before the list is bound, one for the troop block
		// and one for the dragon block.
		DynamicLoadNode() ;

		// Rows are stacked vertically; the callback receives each row's transform and index, 0
		// being the dragon row.
		m_reinforce_obj_list.Init(
			m_ui_container["assist_list_panel"].transform,
			m_ui_container["assist_list_panel"]["assist_list_root"].transform,
			DynamicSetReinforceItemValue,
			DynamicScrollObjList.ScrollDirection.Vertical
		);
	}
	
	/// <summary>
	/// The same prefab is loaded twice because occupy_status and dragon_occupy_status each need
	/// their own instance, and a GameObject can have only one parent.
	/// </summary>
	public void DynamicLoadNode()
	{
		GameObject obj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
		UiUtil.SetParent(obj, m_ui_container["war_detail_scroll_view"]["assist_list_panel"]["occupy_status"]["troop_detail_info_root"]["troop_simple_root"].transform);

		obj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
		UiUtil.SetParent(obj, m_ui_container["war_detail_scroll_view"]["assist_list_panel"]["dragon_occupy_status"]["troop_detail_info_root"]["troop_simple_root"].transform);
	}
	
	/// <summary>
	/// Opens the window within one frame: it makes the window clickable and visible, plays the
	/// tween forward and fills the page, then the coroutine ends.
	/// </summary>
	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;

		m_play_tween.Play(true) ;

		SetOccupyDetailPage(hash_param);

		yield break;
	}
	
	public override IEnumerator view_close(Hashtable hash_param)
	{
		BoxCollider colider = UiUtil.SetClickable(transform, false);
		if (null != colider)
		{
			colider.enabled = true;
		}

		// Without a tween the window is hidden straight away; with one, the backward tween does
		// the closing.
		if (null != m_play_tween)
		{
			m_play_tween.Play(false) ;
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}

		yield break;
	}

	/// <summary>
	/// Loads the tile data and flags, fills the header, sizes the list and starts the per-second
	/// updates.
	/// </summary>
	void SetOccupyDetailPage(Hashtable hash_param)
	{
		// Cancels any running timer first, so opening the window again does not leave two
		// one-second updates running side by side.
		CancelInvoke("UpdateOccupyDetailPage");

		// A Hashtable returns null for a missing key, so a missing "manor_tile_data" makes this
		// cast or the next line throw.
		m_manor_tile_data =  (ManorTileNeedData)hash_param["manor_tile_data"]  ;
		m_station_troop = m_manor_tile_data.m_station_troop;
		// The list is held by reference, so changes the caller makes to it show up the next time
		// rows are drawn.
		m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];


		m_ui_container["occupy_detail_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(60049);
		
		SetOccupyDetailScrollView();

		// The row count comes from basic factor 64, not from the number of troops present, so rows
		// past the last troop show the open join slot.
		int occupy_num = GameData.GetBasicFactor(64);

		// Called with true here; every later rebuild from the handlers below passes false.
		m_reinforce_obj_list.SetLayerMaxIdx(occupy_num, true);

		// First update one second after opening, then every second; it is cancelled here on the
		// next open and in UpdateOccupyDetailPage once the page is inactive.
		InvokeRepeating("UpdateOccupyDetailPage", 1f, 1f);
	}

	/// <summary>
	/// Runs each second through InvokeRepeating. It moves the countdown and progress bar of every
	/// marching row, and once a march's end time has passed it broadcasts a refresh instead; it
	/// never rebuilds rows itself.
	/// </summary>
	void UpdateOccupyDetailPage()
	{
		long time;
		// Once the page is hidden the timer is cancelled, and the loop below still runs for this
		// last tick.
		if (false == m_ui_container["occupy_detail_page"].active)
		{
			CancelInvoke("UpdateOccupyDetailPage");
		}

		int tmp_troop_num = m_station_troop.m_total_troop_list.Count;

		List<Transform> tmp_list = m_reinforce_obj_list.GetTransfromList();

		for (int i = 0; i < tmp_list.Count; i++)
		{
			List<string> param_list = Util.GetParamList(tmp_list[i].name);
			// Reads back the index that DynamicSetReinforceItemValue wrote into the row name; for
			// example, row 2 reads back 2 and is matched to m_detail_troop_list[1].
			int idx = int.Parse(param_list[0]);

			if(0==idx)
			{
				ActionDetail tmp_action = m_station_troop.m_dragon_owner.m_action;
				// update dragon
				if (ActionDetail.INVALID_ACTION_ID == tmp_action.m_action_id)
				{
					// An invalid action id means the dragon has no march, so there is no timer to
					// move.
					continue;
				}

				if (0 == tmp_action.m_action_status)//未到达
				{
					// Only a future end time updates the bar; once it is reached, the broadcast
					// below is sent on every tick while the row's status is still 0.
					if (tmp_action.m_time_end > TimerManager.GameTime())
					{
						time = tmp_action.m_time_end - TimerManager.GameTime();

						m_ui_container[tmp_list[i]]["dragon_info_status_root"]["dragon_progress_bar"]["time_desc"].text = Util.SecToHMS((int)time);
						// 1f makes the division float: with 150 s left of a 600 s m_time_cost the
						// bar reads 1 - 0.25 = 0.75 and fills as the end nears; a zero m_time_cost
						// gives a non-finite value, not an exception.
						m_ui_container[tmp_list[i]]["dragon_info_status_root"]["dragon_progress_bar"].sliderValue = 1 - 1f * time / tmp_action.m_time_cost;
					}
					else
					{
						// Asks for fresh data instead of changing the row; on this tick the row's
						// texts stay as they were.
						MsgManager.Broadcast(MsgHelper.Action("ManorOccupy", "action_refresh_manor_occupy"));
					}
				}
			}
			else if (idx < (m_station_troop.m_detail_troop_list.Count + 1)) 
			{

				// Rows 1 to Count are troops, and row n reads troop n - 1 because row 0 is the
				// dragon; higher rows are open join slots with no timer and are skipped.
				ActionDetail tmp_action = m_station_troop.m_detail_troop_list[idx-1].m_action;

				if (0 == tmp_action.m_action_status)//未到达
				{

					if (tmp_action.m_time_end > TimerManager.GameTime())
					{
						time = tmp_action.m_time_end - TimerManager.GameTime();

						m_ui_container[tmp_list[i]]["info_status_root"]["progress_bar"]["time_desc"].text = Util.SecToHMS((int)time);
						// Same float progress as the dragon row: 1 - remaining / cost.
						m_ui_container[tmp_list[i]]["info_status_root"]["progress_bar"].sliderValue = 1 - 1f * time / tmp_action.m_time_cost;
					}
					else
					{
						MsgManager.Broadcast(MsgHelper.Action("ManorOccupy", "action_refresh_manor_occupy"));
					}
				}

			}
			
		}
	}


	void SetOccupyDetailScrollView()
	{
		SetTopInfoRoot();
	}

	/// <summary>
	/// Fills the header from m_station_troop and m_manor_tile_data and picks the reinforce button
	/// state; every data refresh runs it again, so the counts and totals stay current.
	/// </summary>
	void SetTopInfoRoot()
	{



		m_ui_container["target_info_root"]["target_desc"].text = DocmData.GetLabel(61013);
		
		// Util.IntToCoord turns the constant into x and y, which are joined with the map server id
		// by '&', the separator used for every GetEscLabel argument list in this file.
		Coord coord = Util.IntToCoord( 2500600 );
		string param = MapModel.GetMapSvrId() + "&" + coord.m_x + "&" + coord.m_y;
		
		m_ui_container["target_info_root"]["target_crood_desc"].text = DocmData.GetEscLabel(86, param);
		
		// The dragon counts as one march only when its owner uid is positive: 3 detail troops plus
		// a dragon owner give 4, and without an owner they give 3.
		int troop_num = m_station_troop.m_detail_troop_list.Count + (0 < m_station_troop.m_dragon_owner.m_owner_uid ? 1 : 0);
		
	
		// Shown as marches present out of the row count, the same basic factor 64 that sizes the
		// list.
		int manor_count = GameData.GetBasicFactor(64);
		m_ui_container["march_list_desc"].text = DocmData.GetEscLabel(60211, troop_num + "&" + manor_count);
		


		m_ui_container["troops_root"]["mass_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 93);
		// Cast to float before dividing, so 1200 of 4800 gives 0.25 rather than integer 0; a zero
		// m_troop_max_num gives a non-finite value, not an exception.
		m_ui_container["troops_root"]["troops_progress_bar"].sliderValue = (float)m_station_troop.m_troop_total_num / m_station_troop.m_troop_max_num;
		m_ui_container["troops_root"]["troops_progress_bar"]["desc"].text = 
			DocmData.GetEscLabel(8, Util.LongValueToCommaString(m_station_troop.m_troop_total_num) + "&" + Util.LongValueToCommaString(m_station_troop.m_troop_max_num));



		// Order matters: with no marches the empty state wins even for the tile owner; otherwise
		// the owner gets the cancel state and everyone else the all-troops state.
		if (0 == troop_num)
		{
			m_ui_container["reinforce_btn_status_root"]["no_troop_status"].SetTab();
		}
		else if (m_manor_tile_data.m_owner_data.m_id == UserData.GetUserId())
		{
			m_ui_container["reinforce_btn_status_root"]["can_cancel_status"].SetTab();
		}
		else
		{
			m_ui_container["reinforce_btn_status_root"]["all_troop_status"].SetTab();
		}
	
	}

	/// <summary>
	/// Takes the new expand flags and rebuilds the rows; the tile and troop data are not reloaded.
	/// </summary>
	void view_hide_btn(Hashtable hash_param)
	{
		m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		
		int occupy_num = GameData.GetBasicFactor(64);
		m_reinforce_obj_list.SetLayerMaxIdx(occupy_num, false);
	}

	/// <summary>
	/// Same steps as view_hide_btn; the flags in the hashtable alone decide which rows are
	/// expanded.
	/// </summary>
	void view_show_btn(Hashtable hash_param)
	{
		m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		
		int occupy_num = GameData.GetBasicFactor(64);
		m_reinforce_obj_list.SetLayerMaxIdx(occupy_num, false);
	}

	/// <summary>
	/// Reloads the tile and troop data, refreshes the header and rebuilds all rows; unlike
	/// view_real_refresh_detail_page, it runs even while the detail page is hidden.
	/// </summary>
	void view_refresh_manor_occupy(Hashtable hash_param)
	{
		// 刷新列表
		m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		m_manor_tile_data = (ManorTileNeedData)hash_param["manor_tile_data"];
		m_station_troop = m_manor_tile_data.m_station_troop;
		
		SetTopInfoRoot();

		int occupy_num = GameData.GetBasicFactor(64);
		m_reinforce_obj_list.SetLayerMaxIdx(occupy_num, false);
	}

	void view_real_refresh_detail_page(Hashtable hash_param)
	{
		// While the detail page is inactive this returns at once and leaves the flags, the data
		// and the rows unchanged.
		if(false == m_ui_container["occupy_detail_page"].active)
		{
			return ;
		}
		
		// 刷新列表
		m_is_display_troop_drop_down = (List<bool>)hash_param["display_troop_drop_down"];
		m_manor_tile_data = (ManorTileNeedData)hash_param["manor_tile_data"];
		m_station_troop = m_manor_tile_data.m_station_troop;

		SetTopInfoRoot();

		int occupy_num = GameData.GetBasicFactor(64);
		m_reinforce_obj_list.SetLayerMaxIdx(occupy_num, false);
	}

	/// <summary>
	/// Row callback of the scroll list. Row 0 is the dragon row, drawn from m_dragon_owner and,
	/// when m_has_knight is set, also from m_dragon and m_leader_knight. Row n from 1 up shows
	/// m_detail_troop_list[n - 1] while one exists, and an open join slot after that. Each branch
	/// picks a tab, fills texts and icons, and sizes top_bg for the collapsed or expanded layout.
	/// </summary>
	void DynamicSetReinforceItemValue(Transform trans, int index)
	{
		// The index goes into the row's name so UpdateOccupyDetailPage can map the transform back
		// to its troop; row 2 reads back as 2.
		m_ui_container[trans].transform.name = Util.AddParam(index) + "assist_list_item";
		if (0 == index)
		{
			// 不在城内,需要判断领主还在不在
			if (false == m_station_troop.m_has_knight)
			{
				// With no knight in the tile, a positive action id on the dragon owner draws the
				// dragon block; otherwise the no-dragon layout follows.
				if (0 < m_station_troop.m_dragon_owner.m_action_id)
				{
					m_ui_container[trans]["dragon_occupy_status"].SetTab();
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 140);
					// ICON_MISSING icons are shown for hero and knight, and the hero icon's
					// collider is disabled so it receives no clicks.
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].transform.GetComponent<BoxCollider>().enabled = false;
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_desc"].active = false;
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_name"].text = DocmData.GetLabel(60200);
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 139);
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_desc"].active = false;
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_name"].text = DocmData.GetLabel(60126) + DocmData.GetLabel(25);
					
					// Rows are numbered from 1, so the dragon row reads "1. " followed by the
					// owner's full name.
					m_ui_container[trans]["dragon_info_root"]["dragon_name_root"]["name_desc"].text = (index + 1).ToString() + ". " + DataUtil.GetFullUserName(m_station_troop.m_dragon_owner.m_owner_name, m_station_troop.m_dragon_owner.m_action.m_source_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);
				
					int status = m_station_troop.m_dragon_owner.m_action.m_action_status;
					// Only status 0 (marching) and 3 (arrived) are drawn; any other status sets no
					// status tab.
					switch (status)
					{
					case 0:
						{
							m_ui_container[trans]["dragon_info_status_root"]["dragon_march_status"].SetTab();
							m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"]["num_desc"].text = DocmData.GetLabel(60212);
							m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"]["time_desc"].text = Util.SecToHMS((int)(m_station_troop.m_dragon_owner.m_action.m_time_end - TimerManager.GameTime()));
							
							long time = m_station_troop.m_dragon_owner.m_action.m_time_end - TimerManager.GameTime();
							// The countdown and the bar both use m_time_end minus the current game
							// time; with a 600 s cost and 150 s left, the bar is at 0.75.
							m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"].sliderValue = 1 - (float)time / m_station_troop.m_dragon_owner.m_action.m_time_cost;
							
							
							
							
							UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"].transform, m_ui_container[trans]["dragon_march_status"]["progress_bar_root"].transform, 26, true);

							


							// Entry 0 of the flag list expands the dragon row, so the list needs
							// at least one entry.
							if (m_is_display_troop_drop_down[0])
							{
								m_ui_container[trans]["dragon_show_status_root"]["show_btn"].SetTab();
								
								m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = true;
								UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["progress_bar_root"].transform, m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].transform, 24, true);
								
								// 设置兵种
								TroopInfo info = m_station_troop.m_dragon_owner;
								SetTroopInfo(m_ui_container[trans]["dragon_occupy_status"].transform, info);
							
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["dragon_occupy_status"].transform, m_ui_container[trans]["top_bg"].transform, 40, 5);
								// Read after SetBackgroundHeight has run on top_bg, so the frame
								// follows top_bg's new size; a 720 x 500 top_bg gives a 700 x 166
								// frame.
								m_ui_container[trans]["dragon_show_status_root"]["show_btn"]["item_frame_sp"].tex_size = m_ui_container[trans]["top_bg"].tex_size - new Vector2(20, 334);
								
								m_ui_container[trans]["top_bg"].transform.transform.localPosition = new Vector3(0, 38, 0);
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
							}
							else
							{
								m_ui_container[trans]["dragon_show_status_root"]["hide_btn"].SetTab();
								
								m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = false;
								
								// Collapsed dragon rows use the fixed 720 x 334 size.
								m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 334);
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
							}
						}
						break;
					case 3:
						{
							m_ui_container[trans]["dragon_info_status_root"]["dragon_rallied_status"].SetTab();
							m_ui_container[trans]["dragon_info_status_root"]["troop_num_lb"].text = DocmData.GetEscLabel(43061, Util.LongValueToCommaString(m_station_troop.m_dragon_owner.m_troop_total_num));
							
							// Only the dragon's own owner sees the dismiss button.
							if (m_station_troop.m_dragon_owner.m_owner_uid == UserData.GetUserId())
							{
								m_ui_container[trans]["dragon_info_status_root"]["dismiss_dragon_btn"].active = true;
							}
							else
							{
								m_ui_container[trans]["dragon_info_status_root"]["dismiss_dragon_btn"].active = false;
							}
							
							if (m_is_display_troop_drop_down[0])
							{
								m_ui_container[trans]["dragon_show_status_root"]["show_btn"].SetTab();
								
								m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = true;
								UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["troop_num_lb"].transform, m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].transform, 24, true);
								
								// 设置兵种
								TroopInfo info = m_station_troop.m_dragon_owner;
								SetTroopInfo(m_ui_container[trans]["dragon_occupy_status"].transform, info);
							
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["dragon_occupy_status"].transform, m_ui_container[trans]["top_bg"].transform, 40, 5);
								m_ui_container[trans]["dragon_show_status_root"]["show_btn"]["item_frame_sp"].tex_size = m_ui_container[trans]["top_bg"].tex_size - new Vector2(20, 334);
							

								m_ui_container[trans]["top_bg"].transform.transform.localPosition = new Vector3(0, 38, 0);
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
							}
							else
							{
								m_ui_container[trans]["dragon_show_status_root"]["hide_btn"].SetTab();
								
								m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = false;
								
								m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 334);
								UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
							}
						}
						break;
					}

					// The dragon row has its own dragon_show_status_root toggle, so the troop
					// toggle is hidden.
					m_ui_container[trans]["show_status_root"].active = false;



				}
				else
				{
					// 龙不在城
					m_ui_container[trans]["dragon_occupy_status"].SetTab();
					m_ui_container[trans]["no_dragon_status"].SetTab();
					m_ui_container[trans]["dragon_occupy_status"]["hero_status_root"].active = false;
					m_ui_container[trans]["dragon_info_root"]["dragon_name_root"]["name_desc"].text = (index + 1).ToString() + ". " + DocmData.GetLabel(60197);
					
					
					
					// Only the tile owner is offered the join button, labelled 33007.
					if (m_manor_tile_data.m_owner_data.m_id == UserData.GetUserId())
					{
						m_ui_container[trans]["dragon_occupy_status"]["join_btn"].active = true;
						m_ui_container[trans]["dragon_occupy_status"]["join_btn"]["lb"].text = DocmData.GetLabel(33007);
					}
					else
					{
						m_ui_container[trans]["dragon_occupy_status"]["join_btn"].active = false;
					}
					
					
					
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 140);
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].transform.GetComponent<BoxCollider>().enabled = false;
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_desc"].active = false;
					m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_name"].text = DocmData.GetLabel(60200);
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 139);
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_desc"].active = false;
					m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_name"].text = DocmData.GetLabel(60126) + DocmData.GetLabel(25);
					
					// 设置背景
					m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 211);
					// The no-dragon row uses the 720 x 211 top_bg set just above, shorter than the
					// 334 of a dragon row.
					UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
					
					m_ui_container[trans]["show_status_root"].active = false;
				}
			}
			else
			{

				// 在城内,显示城主在城内时的状态
				if(false == m_station_troop.m_has_dragon)
				{
					// Without a dragon, the only change this call makes to the row is the rename
					// at the top of this method.
					return;
				}

				m_ui_container[trans]["dragon_occupy_status"].SetTab();
				m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].icon = m_station_troop.m_dragon.m_icon_name;
				// With a dragon in the tile, the hero icon's collider is enabled, unlike in the
				// knightless branches above.
				m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_icon"].transform.GetComponent<BoxCollider>().enabled = true;
				// The dragon's and the knight's levels are passed as text to esc label 28139.
				m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_desc"].text = DocmData.GetEscLabel(28139, m_station_troop.m_dragon.m_level.ToString());
				m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"]["hero_name"].text = m_station_troop.m_dragon.m_name;
				m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_icon"].icon = m_station_troop.m_leader_knight.m_icon_name_small;
				m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_desc"].text = DocmData.GetEscLabel(28139, m_station_troop.m_leader_knight.m_level.ToString());
				m_ui_container[trans]["dragon_occupy_status"]["knight_info_root"]["knight_name"].text = m_station_troop.m_leader_knight.m_name;

				m_ui_container[trans]["dragon_info_root"]["dragon_name_root"]["name_desc"].text = (index + 1).ToString() + ". " + DataUtil.GetFullUserName(m_station_troop.m_dragon_owner.m_owner_name, m_station_troop.m_dragon_owner.m_action.m_source_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);
					
				int status = m_station_troop.m_dragon_owner.m_action.m_action_status;
				// Same two statuses as the knightless branch above, drawn here alongside the
				// dragon and knight data.
				switch (status)
				{
				case 0:
					{
						m_ui_container[trans]["dragon_info_status_root"]["dragon_march_status"].SetTab();
						m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"]["num_desc"].text = DocmData.GetLabel(60212);
						m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"]["time_desc"].text = Util.SecToHMS((int)(m_station_troop.m_dragon_owner.m_action.m_time_end - TimerManager.GameTime()));
							
						long time = m_station_troop.m_dragon_owner.m_action.m_time_end - TimerManager.GameTime();
						m_ui_container[trans]["dragon_march_status"]["dragon_progress_bar"].sliderValue = 1 - (float)time / m_station_troop.m_dragon_owner.m_action.m_time_cost;
							
							
							
							
						UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["hero_info_root"].transform, m_ui_container[trans]["dragon_march_status"]["progress_bar_root"].transform, 26, true);
							

							
						if(m_is_display_troop_drop_down[0])
						{
							m_ui_container[trans]["dragon_show_status_root"]["show_btn"].SetTab();
								
							m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = true;
							UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["progress_bar_root"].transform, m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].transform, 24, true);
								
							// 设置兵种
							TroopInfo info = m_station_troop.m_dragon_owner;
							SetTroopInfo(m_ui_container[trans]["dragon_occupy_status"].transform, info);
							
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["dragon_occupy_status"].transform, m_ui_container[trans]["top_bg"].transform, 40, 5);
							m_ui_container[trans]["dragon_show_status_root"]["show_btn"]["item_frame_sp"].tex_size = m_ui_container[trans]["top_bg"].tex_size - new Vector2(20, 334);
							
							m_ui_container[trans]["top_bg"].transform.transform.localPosition = new Vector3(0, 38, 0);
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
						}
						else
						{
							m_ui_container[trans]["dragon_show_status_root"]["hide_btn"].SetTab();
								
							m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = false;
								
							m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 334);
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
						}
					}
					break;
				case 3:
					{
						m_ui_container[trans]["dragon_info_status_root"]["dragon_rallied_status"].SetTab();
						m_ui_container[trans]["dragon_info_status_root"]["troop_num_lb"].text = DocmData.GetEscLabel(43061, Util.LongValueToCommaString(m_station_troop.m_dragon_owner.m_troop_total_num));
							
						// The dismiss button is turned off only when the viewer is neither the
						// tile owner nor the dragon's owner; in the other cases its active state
						// stays as it was.
						if(m_manor_tile_data.m_owner_data.m_id != UserData.GetUserId())
						{
							if (m_station_troop.m_dragon_owner.m_owner_uid != UserData.GetUserId())
							{
								m_ui_container[trans]["dragon_info_status_root"]["dismiss_dragon_btn"].active = false;
							}
						}
							
							
						if(m_is_display_troop_drop_down[0])
						{
							m_ui_container[trans]["dragon_show_status_root"]["show_btn"].SetTab();
								
								m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = true;
								UiUtil.SetWidgetUpDown(m_ui_container[trans]["dragon_occupy_status"]["troop_num_lb"].transform, m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].transform, 24, true);
								
								// 设置兵种
								TroopInfo info = m_station_troop.m_dragon_owner;
								SetTroopInfo(m_ui_container[trans]["dragon_occupy_status"].transform, info);
							
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["dragon_occupy_status"].transform, m_ui_container[trans]["top_bg"].transform, 40, 5);
							m_ui_container[trans]["dragon_show_status_root"]["show_btn"]["item_frame_sp"].tex_size = m_ui_container[trans]["top_bg"].tex_size - new Vector2(20, 334);

							m_ui_container[trans]["top_bg"].transform.transform.localPosition = new Vector3(0, 38, 0);
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
						
						}
						else
						{
							m_ui_container[trans]["dragon_show_status_root"]["hide_btn"].SetTab();
								
							m_ui_container[trans]["dragon_occupy_status"]["troop_detail_info_root"].active = false;
								
							m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 334);
							UiUtil.SetBackgroundHeight(m_ui_container[trans]["top_bg"].transform, m_ui_container[trans]["item_frame_sp"].transform, 10, 5);
						}
					}
					break;
				}
				m_ui_container[trans]["show_status_root"].active = false;
			}
		}
		else
		{
			// With troop_num troops, rows 1 to troop_num show troops; with 2 troops, rows 1 and 2
			// are troops and row 3 onward are open slots.
			int troop_num = m_station_troop.m_detail_troop_list.Count;
			
			m_ui_container[trans]["item_frame_sp"].active = false;
			
			if (troop_num >= index)
			{
				m_ui_container[trans]["occupy_status"].SetTab();
				// Row n shows troop n - 1 because row 0 is the dragon.
				TroopInfo info = m_station_troop.m_detail_troop_list[index-1];
				
				// 设置状态
				int status = info.m_action.m_action_status;
				switch (status)
				{
				case 0://未到达
					{
						// 设置进度条
						m_ui_container[trans]["info_status_root"]["march_status"].SetTab();
						// Remaining seconds, cast to int for SecToHMS; the bar uses float division
						// through 1f.
						long time = info.m_action.m_time_end - TimerManager.GameTime();
						m_ui_container[trans]["info_status_root"]["progress_bar"]["num_desc"].text =  DocmData.GetEscLabel(43061, Util.LongValueToCommaString(info.m_troop_total_num));
						m_ui_container[trans]["info_status_root"]["progress_bar"]["time_desc"].text =  Util.SecToHMS((int)time);
						m_ui_container[trans]["info_status_root"]["progress_bar"].sliderValue = 1 - 1f * time / info.m_action.m_time_cost;
					
						// Numbered index + 1, so the first troop, in row 1, reads "2. " after the
						// dragon's "1. ".
						m_ui_container[trans]["name_root"]["name_desc"].text = (index + 1).ToString() + ". " + DataUtil.GetFullUserName(info.m_owner_name, info.m_action.m_source_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);
					}
					break;
				case 3://到达
					{
						m_ui_container[trans]["info_status_root"]["rallied_status"].SetTab();
						m_ui_container[trans]["info_status_root"]["rallied_status"]["num_desc"].text = DocmData.GetEscLabel(22007, Util.LongValueToCommaString(info.m_troop_total_num));
						m_ui_container[trans]["name_root"]["name_desc"].text = (index + 1).ToString() + ". " + DataUtil.GetFullUserName(info.m_owner_name, info.m_action.m_source_kid, m_manor_tile_data.m_al_brief.m_nick_name, true);


						// The recall button is offered for the viewer's own troop; other players'
						// troops show result_lb in its place.
						if (info.m_owner_uid == UserData.GetUserId())
						{
							m_ui_container[trans]["info_status_root"]["rallied_status"]["recall_btn"].active = true;
							m_ui_container[trans]["info_status_root"]["rallied_status"]["result_lb"].active = false;
						}
						else
						{
							m_ui_container[trans]["info_status_root"]["rallied_status"]["recall_btn"].active = false;
							m_ui_container[trans]["info_status_root"]["rallied_status"]["result_lb"].active = true;
						}
					}
					break;
				}
				
				// Needs a flag entry for this row index; a list shorter than index + 1 throws
				// ArgumentOutOfRangeException.
				if (m_is_display_troop_drop_down[index])
				{
					m_ui_container[trans]["show_status_root"]["show_btn"].SetTab();
					
					m_ui_container[trans]["troop_detail_info_root"].active = true;
					// 设置兵种
					SetTroopInfo(m_ui_container[trans]["occupy_status"].transform, info);

					UiUtil.SetBackgroundHeight(m_ui_container[trans]["occupy_status"].transform, m_ui_container[trans]["top_bg"].transform, 30, 5);
					// Read after SetBackgroundHeight has run on top_bg; a 720 x 300 top_bg gives a
					// 700 x 164 frame.
					m_ui_container[trans]["show_status_root"]["show_btn"]["item_frame_sp"].tex_size = m_ui_container[trans]["top_bg"].tex_size - new Vector2(20, 136);
					
					
					m_ui_container[trans]["top_bg"].transform.transform.localPosition = new Vector3(0, 38, 0);
				}
				else
				{
					m_ui_container[trans]["show_status_root"]["hide_btn"].SetTab();
					m_ui_container[trans]["troop_detail_info_root"].active = false;
					// Collapsed troop rows are 720 x 136.
					m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 136);
				}
			}
			else
			{

				// Rows past the last troop become open slots, with join label 33007 and text
				// 60213.
				m_ui_container[trans]["public_status"].SetTab();

				m_ui_container[trans]["join_btn"]["lb"].text = DocmData.GetLabel(33007);

				m_ui_container[trans]["public_status"]["lb"].text = (index + 1).ToString() + ". " + DocmData.GetLabel(60213);
				
				// 设置背景
				m_ui_container[trans]["top_bg"].tex_size = new Vector2(720, 136);
				// Open slots have nothing to expand, so the toggle is hidden.
				m_ui_container[trans]["show_status_root"].active = false;
			}
		}
	}

	#region ui Control
	/// <summary>
	/// Creates one item for each troop entry of ti under troop_item_list, fills in its count, icon,
	/// background and type marker, and then places the list below troop_title.
	/// </summary>
	void SetTroopInfo(Transform trans, TroopInfo ti)
	{
		ObjInstantian ins_obj = new ObjInstantian();
		ins_obj.Init(m_ui_container[trans]["troop_item_list"].transform, 220, 179, 4);

		List<Transform> trans_list = ins_obj.Instantiate(ti.m_troop_list.Count);
		// Items are created before this call and filled after it, so item i shows entry i of the
		// list as DataUtil.SortTroop leaves it; the number of items is the same either way.
		DataUtil.SortTroop(ref ti.m_troop_list);

		for (int i = 0; i < trans_list.Count; i++)
		{
			m_ui_container[trans_list[i]]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
			m_ui_container[trans_list[i]]["troop_num_desc"].text = Util.LongValueToCommaString(ti.m_troop_list[i].m_num);
			m_ui_container[trans_list[i]]["troop_icon"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, ti.m_troop_list[i].m_id);


			// Category and tier come from TrainModel's brief for the troop id, and
			// UiUtil.SetTroopType uses them together with gem_root.
			TroopBrief brief = TrainModel.GetTroopBriefSimpleById(ti.m_troop_list[i].m_id);
			UiUtil.SetTroopType(m_ui_container[trans_list[i]]["troop_type_icon"], brief.m_category, brief.m_tier, m_ui_container[trans_list[i]]["gem_root"].transform);		

		}
		UiUtil.SetWidgetUpDown(m_ui_container[trans]["troop_title"].transform, m_ui_container[trans]["troop_item_list"].transform, 4, true);

	}
	#endregion
}
