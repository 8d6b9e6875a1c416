/*
 * Drives the main screen's HUD over the city (scene type 0), the world map (1) and the server map
 * (2): chat preview, action progress queue, resources, gems, buffs, war icons, broadcasts,
 * promotions and event buttons. view_init runs once, then view_open and view_close frame each
 * showing. The view_* methods each take a Hashtable of prepared values and write them into
 * m_ui_container nodes; refreshes are requested by broadcasting "Main" actions through MsgManager.
 * Live values are kept current by InvokeRepeating timers and coroutines started by name. Each is
 * cancelled before being restarted so repeats never stack, and many cancel themselves once their
 * node is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ButtonType = ACTION_BUTTON_TYPE;
using DG.Tweening;

public class MainView : WindowBaseView
{
	/// <summary>
	/// Whole seconds a row stays in its confirm state after a recall tap. After that,
	/// DelayResetConfirmToRecall switches it back to recall.
	/// </summary>
	private const int CONFIRM_STAY_TIME = 3;
	/// <summary>
	/// Rows the progress panel shows without scrolling. With more rows, the scroll view is enabled
	/// and the background stops growing at 6.5 rows.
	/// </summary>
	private const int MAX_DISPLAY_NUM = 6;
	/// <summary>
	/// Height of one progress row. Rows are stacked this far apart, and the background grows by
	/// this much per row.
	/// </summary>
	private const int SPRITE_HEIGHT = 80;
	/// <summary>
	/// Height of the category button strip. It is added below the rows in
	/// SetProgressBackgroundHeight and used for the background's offset in HandleProgressStatus.
	/// </summary>
	private const int BTN_HEIGHT = 52;
	/// <summary>
	/// Width shared by an action's description label and its time-left label; the description gets
	/// whatever the time label leaves.
	/// </summary>
	private const int MAX_ACTION_LB_LENGATH = 376;
	private const float C_TWEEN_DURATION = 1.0f; // tween 动画时间
	private const float C_TWEEN_STAY_TIME = 3.0f; // tween 动画停留时间

	/// <summary>
	/// 0 city, 1 world map, 2 server map, as the checks below use it. It is set in view_open before
	/// InitUI lays the screen out.
	/// </summary>
	private int m_scene_type;
	private int m_unlock_resource_count = 0;
	/// <summary>
	/// Set once the ad button is tapped and never cleared here, so the ad stays hidden for the rest
	/// of this view's life.
	/// </summary>
	private bool m_hide_ad = false;

	/// <summary>
	/// Fades the buff icon in and out. BuffTweenBegin and BuffTweenEnd hand control to each other
	/// through its finished callback.
	/// </summary>
	private TweenAlpha m_buff_tween;
	private List<BuffInfoBrief> m_buff_list;
	/// <summary>
	/// Index of the buff icon now shown; it starts at -1 so the first BuffTweenBegin moves to 0.
	/// </summary>
	private int m_buff_index;

	/// <summary>
	/// Read again from the translate setting on every chat update. SetChatItemValue shows
	/// translated text only while it is on.
	/// </summary>
	private bool m_translate_turn_on = false;

	/// <summary>
	/// Position id of the obstacle whose clear button is open, or -1 when none is open.
	/// </summary>
	private int m_last_pos = 0;

	/// <summary>
	/// End time of the running promotion, counted down by RefreshIapPromoteTime against
	/// TimerManager.GameTime.
	/// </summary>
	private long m_iap_promote_end_time = 0;
	/// <summary>
	/// Sender of the previous chat line and the colour index given to that sender. GetChatColor
	/// uses them to keep one colour for a run of lines from the same user.
	/// </summary>
	private int m_last_chat_user_id = 0;
	private int m_last_chat_color_id = 0;

	private List<Resource> m_resource_list = new List<Resource>();
	/// <summary>
	/// Actions of the chosen category, in display order. Index i always pairs with row
	/// m_action_trans_list[i].
	/// </summary>
	private List<ActionDetail> m_action_list = new List<ActionDetail>();
	private List<Transform> m_action_trans_list = new List<Transform>();
	/// <summary>
	/// Pool of progress rows. Instantiate fills m_action_trans_list with as many rows as there are
	/// actions.
	/// </summary>
	private ObjInstantian m_action_obj = new ObjInstantian ();
	private ButtonGroup m_cateory_group = new ButtonGroup ();

	/// <summary>
	/// Task notice status that was last drawn. CheckTaskTipsTime asks for a redraw when TaskModel
	/// reports a different one.
	/// </summary>
	private int m_last_task_noti_status;

	private CameraView m_broadcast_view = new CameraView ();
	/// <summary>
	/// True until InitUI first runs with no broadcast playing. That first run hides both broadcast
	/// roots once.
	/// </summary>
	private bool m_broadcast_init = true;
	private long m_building_end_time;

	private MysteryGift m_mystery_gift = new MysteryGift ();
	private List<Color> m_chat_color_list = new List<Color>();

	// 二次确认
	private Dictionary<long, ConfirmItem> m_confirm_list = new Dictionary<long, ConfirmItem>();
	/// <summary>
	/// For each request type, the action whose button was tapped and is still waiting for a reply.
	/// SetGrayBtn shows the loading mark on that row only.
	/// </summary>
	private Dictionary<BUTTON_TYPE, long> m_requesting_action_id_dict = new Dictionary<BUTTON_TYPE, long>();

	/// <summary>
	/// Action list from the previous redraw. IsChanged compares against it to decide whether the
	/// scroll view jumps back to the top.
	/// </summary>
	private List<ActionDetail> m_last_action_list = new List<ActionDetail>();
	private bool m_is_first = true;
	/// <summary>
	/// Ids of newly created actions whose rows still have to grow in. PlayActionProgressTween
	/// removes each id when its tween ends.
	/// </summary>
	private List<long> m_new_action_id_list = new List<long>();

	/// <summary>
	/// A value type: reading one from the dictionary gives a copy, so any change must be stored
	/// back into m_confirm_list, as SetProgressInfo does.
	/// </summary>
	struct ConfirmItem
	{
		/// <summary>
		/// Time.realtimeSinceStartup, cut to whole seconds, at the moment of the recall tap.
		/// </summary>
		public long m_recall_time;
		public long m_action_id;
		/// <summary>
		/// Action status at the tap. If the action reaches another status,
		/// DelayResetConfirmToRecall drops the pending confirm.
		/// </summary>
		public long m_action_status;
		public Transform m_trans;
	}

	/// <summary>
	/// The medium broadcast last taken, kept so that a tap on its background can run its action.
	/// </summary>
	private BroadcastBrief m_cur_medium_broadcast;
	/// <summary>
	/// True from the start of a medium broadcast until its scroll and stay time are over. view_open
	/// and BroadcastCheck wait while it is set.
	/// </summary>
	private bool m_is_broadcasting = false;

	private BroadcastBrief m_cur_senior_broadcast;

	// resource
	private bool[] m_resource_last_status_list = new bool[5];
	private bool[] m_resource_cur_status_list = new bool[5];

	// 连续领取gem
	private int m_gem_anim_playing_count = 0;
	private int m_resource_anim_playing_count = 0;
	/// <summary>
	/// Broadcast switch from the last icon update. BroadcastCheck starts nothing while it is off.
	/// </summary>
	private bool m_is_broadacast_turn_on = true;
	/// <summary>
	/// Gem animation tickets in start order. Only the head ticket plays, and view_update_gems waits
	/// until the queue is empty.
	/// </summary>
	private List<int> m_gem_coroutine_list = new List<int>();

	// 培育节展示
	private int m_theme_event_status = -1;
	/// <summary>
	/// Set when any shown event is starting or running. Only then are the countdown timer and the
	/// button pulse kept.
	/// </summary>
	private bool m_should_theme_event_btn_shrank = false;
	/// <summary>
	/// Event buttons now visible, in the order theme, alliance, kvk. SetThemeEventBtnFaded cycles
	/// through them.
	/// </summary>
	private List<Transform> m_theme_event_show_list = new List<Transform>();
	/// <summary>
	/// Index in m_theme_event_show_list of the button currently faded in.
	/// </summary>
	private int m_faded_btn_index;

	/// <summary>
	/// The times each event's countdown runs to, taken from m_nearest_time.
	/// </summary>
	private long m_theme_event_last_refresh_time = 0;
	private long m_alliance_theme_event_last_refresh_time = 0;
	private long m_kvk_event_last_refresh_time = 0;

	public MainView()
	{}

	/// <summary>
	/// Runs once per window. It registers node names, loads the effect animations and builds the
	/// pooled rows, tab group and broadcast camera that later code relies on.
	/// </summary>
	public override void view_init (Hashtable map)
	{
		// Registers these node names with the container before any of the lookups below use them.
		m_ui_container.Prepare (
			"map_location_info_root",
			"player_info_root",
			"task_queue_root",
			"iap_promote_box",
			"gems_info_root",
			"hero_info_root",
			"resource_info_root",
			"attack_btn",
			"buff_info_root",
			"march_root",
			"idfa_ad_root",
			"help_root",
			"mystery_gift_root",
			"task_root",
			"editor_root",
			"chat_scroll_view",
			"chat_type_btn_group",
			"main_chat_world_btn",
			"main_chat_alliance_btn",
			"search_pos_btn",
			"map_x_input",
			"map_y_input",
			"main_progress_panel",
			"main_progress_list",
			"main_progress_bg",

			"map_center_coord_root",

			"top_left_normal_pos",
			"botton_right_normal_pos",
			"top_left_max_pos",
			"botton_right_max_pos",
			"medium_broadcast_root",
			"senior_broadcast_root"
			);

		// The colour list must not be empty, because GetChatColor takes an index modulo its size.
		m_chat_color_list.Add (UiUtil.StaticColor.Color_Orange);
		SetParticleRenderQueue ();
		m_buff_tween = m_ui_container["buff_info_root"]["buff_tween_root"].transform.GetComponent<TweenAlpha>();
		m_buff_list = new List<BuffInfoBrief>();
		m_buff_index = -1;
		// Progress rows are pooled under main_progress_list and spaced SPRITE_HEIGHT apart.
		m_action_obj.Init(m_ui_container["main_progress_list"].transform, SPRITE_HEIGHT);

		// The three category tabs form one group. HandleProgressStatus marks the chosen tab in it
		// by the same names.
		m_cateory_group.AddButtonInGroup (m_ui_container["task_build_btn"].transform);
		m_cateory_group.AddButtonInGroup (m_ui_container["task_train_btn"].transform);
		m_cateory_group.AddButtonInGroup (m_ui_container["task_march_btn"].transform);
		m_cateory_group.InitGroup (UiUtil.GetEnumColor(COLOR_TYPE.Tab_Top_Normal), UiUtil.GetEnumColor(COLOR_TYPE.Tab_Top_Normal));

		// Senior broadcasts are drawn through their own vertically scrolling camera, raised above
		// the other UI when one shows.
		m_broadcast_view.Init(m_ui_container["senior_broadcast_root"].transform, CameraView.ScrollDirection.Vertical);
		window_depth = 3;
		bool needAddScene = true;
	}

	/// <summary>
	/// Shows the HUD, lays it out for map["scene_type"], then asks Main to resend every piece of
	/// live data so each handler redraws. It restarts the broadcast and promotion polls only after
	/// any medium broadcast already playing has finished.
	/// </summary>
	public override IEnumerator view_open (Hashtable map)
	{
		SetActive(true);
		// Must be set before InitUI, which branches on it.
		m_scene_type = (int)map["scene_type"];
		InitUI(map);

		// The same table later also gets reset_tween and is passed on to the bounty and event
		// updates.
		Hashtable hash = new Hashtable();
		hash.Add("need_wait", false);
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_sceneinfo"), hash);

		MsgManager.Broadcast(MsgHelper.Action("Main", "action_refresh_progress_status"), null);
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_iap_promote_update"), null);
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_mystery_gift_update"), null);
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_chat_update"), null);
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_march_update"), null);

		hash.Add("reset_tween", true);
		MsgManager.Broadcast (MsgHelper.Action("Main", "action_svr_bounty_update"), hash);
		MsgManager.Broadcast (MsgHelper.Action("Main", "action_svr_theme_event_update"), hash);

		// A fresh table each time; the task handler gets no parameters from this view.
		MsgManager.Broadcast (MsgHelper.Action("Main", "action_update_task_status"), new Hashtable());

		MsgManager.Broadcast (MsgHelper.Action("Main", "action_svr_blog_time_update"), new Hashtable());

		Hashtable temp = new Hashtable ();
		// Announces the open under the window's name without the WindowManager.WINDOW_END suffix,
		// the same name view_close uses.
		temp.Add ("plugin", m_trans.name.Replace (WindowManager.WINDOW_END, string.Empty));
		MsgManager.Broadcast (m_trans.name.Replace (WindowManager.WINDOW_END, string.Empty) + ":action_open:end", temp);

		// Checks every 0.1 s so that a broadcast started before this open finishes before
		// BroadcastCheck can start another.
		while (m_is_broadcasting) {
			yield return new WaitForSeconds(0.1f);
		}
		// Cancelled first, so reopening the window never runs two copies of the same repeating
		// call.
		CancelInvoke ("BroadcastCheck");
		InvokeRepeating ("BroadcastCheck", 0.1f, 1f);

		CancelInvoke ("CheckIapBoxActive");
		InvokeRepeating ("CheckIapBoxActive", 1, 1);
	}

	/// <summary>
	/// Shows or hides the window, its page, header and footer, and each child of header and footer.
	/// </summary>
	private void SetActive(bool value)
	{
		m_ui_container [m_trans].gameObject.SetActive(value); 
		m_ui_container [m_trans] ["main_window_page"].gameObject.SetActive(value); 
		Transform header = m_ui_container [m_trans] ["main_window_page"]["header"].transform;
		Transform footer = m_ui_container [m_trans] ["main_window_page"]["footer"].transform;
		header.gameObject.SetActive (value);
		footer.gameObject.SetActive (value);

		// The two broadcast roots are left out so a running broadcast is not cut off.
		for (int i = 0; i < header.childCount; i ++) {
			Transform child = header.GetChild(i);
			if(child.name != "senior_broadcast_root"){
				m_ui_container[child].active=value;
			}
		}
		for (int i = 0; i < footer.childCount; i ++) {
			Transform child = footer.GetChild(i);
			if(child.name != "medium_broadcast_root"){
				m_ui_container[child].active=value;
			}
		}
	}

	/// <summary>
	/// Clears per-opening state and stops broadcasting. Clearing m_is_broadcasting lets the next
	/// view_open skip its wait.
	/// </summary>
	public override IEnumerator view_close(Hashtable map)
	{
		ClearParam();
		m_action_list.Clear ();
		m_gem_coroutine_list.Clear();
		m_requesting_action_id_dict.Clear();
		m_ui_container[m_trans].active = false;

		// Marks no senior broadcast as open; delay_close_broatcast clears the same flag.
		BroadcastModel.broatcast_open = false;
		m_is_broadcasting = false;

		Hashtable temp = new Hashtable ();
		temp.Add ("plugin", m_trans.name.Replace (WindowManager.WINDOW_END, string.Empty));
		MsgManager.Broadcast (m_trans.name.Replace (WindowManager.WINDOW_END, string.Empty) + ":action_close:end", temp);
		yield break;
	}

	#region button
	public IEnumerator view_buff_info_btn(Hashtable map)
	{
		ClearParam();
		MsgManager.Broadcast(MsgHelper.Action("Buff", "action_open"), new Hashtable());
		yield break;
	}

	public IEnumerator view_main_rank_btn(Hashtable map)
	{
		ClearParam();
		MsgManager.Broadcast(MsgHelper.Action("Rank", "action_open"), new Hashtable());
		yield break;
	}

	/// <summary>
	/// Handled exactly like the build button.
	/// </summary>
	private void view_first_queue_btn(Hashtable map)
	{
		view_build_btn (map);
	}

	/// <summary>
	/// Either editor button closes both.
	/// </summary>
	private void view_build_btn(Hashtable map)
	{
		m_ui_container["editor_root"]["build_btn"].active = false;
		m_ui_container["editor_root"]["edit_btn"].active = false;
	}

	private void view_edit_btn(Hashtable map)
	{
		m_ui_container["editor_root"]["build_btn"].active = false;
		m_ui_container["editor_root"]["edit_btn"].active = false;
	}

	/// <summary>
	/// Folds the clear button away and forgets the chosen obstacle.
	/// </summary>
	private void view_clear_btn(Hashtable map)
	{
		PlayTween (m_ui_container["editor_root"]["clear_btn"].transform, false);
		m_last_pos = -1;
	}

	/// <summary>
	/// Plays the UIPlayTween on trans forward to open it or backward to close it; the component
	/// must be present.
	/// </summary>
	private void PlayTween(Transform trans, bool forword)
	{
		UIPlayTween uipt = trans.GetComponent<UIPlayTween> ();
		uipt.Play (forword);
	}

	/// <summary>
	/// A tap on a building folds whichever editor button is open. An open button is recognised by
	/// its inner sprite being active.
	/// </summary>
	private void view_handle_click_building(Hashtable map)
	{
		if (m_ui_container["editor_root"]["build_btn"]["build_sp"].active) {
			PlayTween(m_ui_container["editor_root"]["build_btn"].transform, false);
		}
		if (m_ui_container["editor_root"]["edit_btn"]["edit_sp"].active) {
			PlayTween(m_ui_container["editor_root"]["edit_btn"].transform, false);
		}
		if (m_ui_container["editor_root"]["clear_btn"]["clear_sp"].active) {
			PlayTween(m_ui_container["editor_root"]["clear_btn"].transform, false);
		}
		m_last_pos = -1;
	}

	/// <summary>
	/// Toggles the clear button for the tapped obstacle and hides the build and edit buttons.
	/// </summary>
	private void view_handle_click_obstacle(Hashtable map)
	{
		int pos_id = (int)map["pos_id"];
		m_ui_container["editor_root"]["build_btn"].active = false;
		m_ui_container["editor_root"]["edit_btn"].active = false;

		UIPlayTween uipt = m_ui_container["editor_root"]["clear_btn"].transform.GetComponent<UIPlayTween>();
		// For example, a tap on pos 12 opens the button and stores 12. A second tap on 12 closes
		// it and stores -1, while a tap on 15 reopens it for 15.
		if (m_last_pos != pos_id) {
			m_ui_container["editor_root"]["clear_btn"].active = true;
			PlayTween(m_ui_container["editor_root"]["clear_btn"].transform, true);
			m_last_pos = pos_id;
		} else {
			if (m_ui_container["editor_root"]["clear_btn"].active)
			{
				PlayTween(m_ui_container["editor_root"]["clear_btn"].transform, false);
			}
			m_last_pos = -1;
		}
	}

	/// <summary>
	/// Handles a tap on empty ground. If the clear button is open it just folds; otherwise the
	/// build and edit buttons are toggled.
	/// </summary>
	private void view_handle_click_space(Hashtable map)
	{
		bool force_hide = false;
		Transform trans = null;
		if (map.ContainsKey ("force_hide")) {
			force_hide = (bool)map["force_hide"];
		}
		if (map.ContainsKey ("trans")) {
			trans = (Transform)map["trans"];
		}
		// Hides outright only when force_hide is set and the tap was not on the build or edit
		// button itself. For example, force_hide with no trans hides, but force_hide on build_btn
		// does not.
		bool is_hide = force_hide ? (trans == null ? force_hide : force_hide && !(trans.name.Equals ("build_btn") || trans.name.Equals ("edit_btn"))) : false;

		m_last_pos = -1;
		m_ui_container["editor_root"].selfActive = true;
		m_ui_container["editor_root"]["build_edit_root"].selfActive = true;
		if (m_ui_container["editor_root"]["clear_btn"]["clear_sp"].active) {
			PlayTween(m_ui_container["editor_root"]["clear_btn"].transform, false);
		} else {

			UIPlayTween uipt = m_ui_container["editor_root"]["build_edit_root"].transform.GetComponent<UIPlayTween>();
			// Open buttons either vanish at once when hiding or play closed. Closed buttons open
			// unless hiding was asked.
			if (m_ui_container["editor_root"]["build_btn"].active) {
				if (is_hide) {
					m_ui_container["editor_root"]["build_edit_root"].active = false;
				}
				else {
					uipt.Play (false);
				}
			} else {
				if (!is_hide) {
					m_ui_container["editor_root"]["build_edit_root"].active = true;
					uipt.Play (true);
				}
			}
		}
	}

	/// <summary>
	/// Any other tap is handled as a tap on empty ground.
	/// </summary>
	private void view_handle_click_other(Hashtable map)
	{
		view_handle_click_space (map);
	}

	private void view_show_enter_status(Hashtable map)
	{
		m_ui_container["kindom_enter_root"].active = true;
		UIPlayTween uipt = m_ui_container["kindom_enter_root"]["kindom_enter_btn"].transform.GetComponent<UIPlayTween>();
		uipt.Play (true);
	}
	#endregion

	#region broadcast

	#endregion

	#region message
	/// <summary>
	/// Shows the promotion box only on the main scene with a valid promotion. It restarts the
	/// one-second countdown, cancelling any earlier one first.
	/// </summary>
	private void view_iap_promote_update(Hashtable map)
	{
		bool main_scene = (bool)map["main_scene"];
		bool valid = (bool)map["iap_promote"];
		CancelInvoke ("RefreshIapPromoteTime");
		if (main_scene && valid) {
			IapPromoteBrief detail = (IapPromoteBrief)map["iap_detail"];
            m_iap_promote_end_time = detail.m_end_time;
            string anim = "ui-iap-box";
			ResourceManager.LoadAnimation (m_ui_container ["iap_promote_anim_root"].transform, "animation/" + anim, null);
			m_ui_container [ "iap_promote_box"].active = true;
			RefreshIapPromoteTime ();
			InvokeRepeating ("RefreshIapPromoteTime", 1.0f, 1.0f);
		}
		else {
			m_ui_container [ "iap_promote_box"].active = false;
		}
	}

	/// <summary>
	/// Runs every second from view_open. While the box is hidden it asks for the promotion again,
	/// so the box appears as soon as one becomes valid.
	/// </summary>
	private void CheckIapBoxActive()
	{
		if (m_ui_container [ "iap_promote_box"].active)
		{
			return;
		}
		MsgManager.Broadcast(MsgHelper.Action("Main", "action_iap_promote_update"), new Hashtable());
	}

	/// <summary>
	/// Stores the gift so RefreshMysteryBoxTimeLeft can count down to m_end_time. The box shows
	/// only for a valid gift on the main scene.
	/// </summary>
	private void view_mystery_gift_update(Hashtable map)
	{
		bool main_scene = (bool)map["main_scene"];
		m_mystery_gift = (MysteryGift)map["gift"];
		CancelInvoke ("RefreshMysteryBoxTimeLeft");
		if (m_mystery_gift.m_is_valid && main_scene) {
			m_ui_container ["mystery_gift_root"].active = true;
			m_ui_container ["mystery_gift_root"]["wating_icon"].icon = DataUtil.GetIconName (ICON_TYPE.ITEM_ICON, SPRITE_HEIGHT);
			m_ui_container ["mystery_gift_root"]["wating_icon"].limit_tex_size = 120f;
			RefreshMysteryBoxTimeLeft ();
			InvokeRepeating ("RefreshMysteryBoxTimeLeft", 0.01f, 1.0f);
		} else {
			m_ui_container ["mystery_gift_root"].active = false;
		}
	}

	private void view_set_chat_channel(Hashtable map)
	{
		int chat_type = (int)map["chat_type"];

		UIPanel chat_panel = m_ui_container["chat_scroll_view"].transform.GetComponent<UIPanel>();
		// Page 0 is world chat at x 0. Any other value slides the view 750 left and the clip 750
		// right, keeping the clip area over the second page; SetChatHighLightIcon reads that x to
		// pick the tab.
		if (chat_type == 0) {
			Vector3 pos = m_ui_container["chat_scroll_view"].transform.localPosition;
			m_ui_container["chat_scroll_view"].transform.localPosition = new Vector3(0, pos.y, pos.z);
			chat_panel.clipOffset = Vector2.zero;
		} else {
			Vector3 pos = m_ui_container["chat_scroll_view"].transform.localPosition;
			m_ui_container["chat_scroll_view"].transform.localPosition = new Vector3(-750, pos.y, pos.z);
			chat_panel.clipOffset = new Vector2(750, 0);
		}
	}

	/// <summary>
	/// Redraws both chat previews from the two newest lines of each channel plus the unread counts.
	/// world_list, and ally_list when in an alliance, must each hold at least two entries.
	/// </summary>
	private void view_chat_update(Hashtable map)
	{
		m_translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
		int world_unread = (int)map["world_unread_num"];
		int ally_unread = (int)map["alliance_unread_num"];

		// Unread counts are capped at Const.CHAT_NUM_MAX for display.
		if (world_unread > Const.CHAT_NUM_MAX) {
			world_unread = Const.CHAT_NUM_MAX;
		}
		if (ally_unread > Const.CHAT_NUM_MAX) {
			ally_unread = Const.CHAT_NUM_MAX;
		}
		if (world_unread > 0) {
			m_ui_container["chat_scroll_view"]["world_chat_num"].active = true;
			m_ui_container["chat_scroll_view"]["world_chat_num"].text = world_unread.ToString();
		} else {
			m_ui_container["chat_scroll_view"]["world_chat_num"].active = false;
		}
		if (ally_unread > 0) {
			m_ui_container["chat_scroll_view"]["alliance_chat_num"].active = true;
			m_ui_container["chat_scroll_view"]["alliance_chat_num"].text = ally_unread.ToString();
		} else {
			m_ui_container["chat_scroll_view"]["alliance_chat_num"].active = false;
		}

		// Dragging between the world and alliance pages is allowed only in an alliance.
		bool join_alliance = (bool)map["join_alliance"];
		UIScrollView sv = m_ui_container["chat_scroll_view"].transform.GetComponent<UIScrollView>();
		if (join_alliance) {
			sv.enabled = true;
		} 
		else {
			sv.enabled = false;
		}

		List<Chat> world_list = (List<Chat>)map["world_list"];
		bool world_update = (bool)map["world_update"];
		SetChatItemValue (world_list [0], m_ui_container ["main_chat_world_btn"]["chat_item_list"]["chat1"].transform);
		SetChatItemValue (world_list [1], m_ui_container ["main_chat_world_btn"]["chat_item_list"]["chat2"].transform);
		// A new line makes the second slot blink: alpha goes 1 to 0.3 and back in 0.2 s legs.
		// DelayCancelChatAlpha stops it after 0.6 s, which is three legs.
		if (world_update) {
			TweenAlpha ta = m_ui_container["main_chat_world_btn"]["chat_item_list"]["chat2"].transform.GetComponent<TweenAlpha> ();
			ta.from = 1.0f;
			ta.to = 0.3f;
			ta.duration = 0.2f;
			ta.style = UITweener.Style.PingPong;
			ta.ResetToBeginning ();
			ta.enabled = true;
			StartCoroutine (DelayCancelChatAlpha (ta, 0.6f));
		}

		if (join_alliance) {
			List<Chat> ally_list = (List<Chat>)map["ally_list"];
			bool ally_update = (bool)map["ally_update"];
			SetChatItemValue (ally_list [0], m_ui_container ["main_chat_alliance_btn"]["chat_item_list"]["chat1"].transform);
			SetChatItemValue (ally_list [1], m_ui_container ["main_chat_alliance_btn"]["chat_item_list"]["chat2"].transform);
			if (ally_update) {
				TweenAlpha ta = m_ui_container["main_chat_alliance_btn"]["chat_item_list"]["chat2"].transform.GetComponent<TweenAlpha> ();
				ta.from = 1.0f;
				ta.to = 0.3f;
				ta.duration = 0.2f;
				ta.style = UITweener.Style.PingPong;
				ta.ResetToBeginning ();
				ta.enabled = true;
				StartCoroutine (DelayCancelChatAlpha (ta, 0.6f));
			}
		}
		
		// Keeps the tab highlight in step with the page every 0.5 s, including while the user
		// drags.
		CancelInvoke("SetChatHighLightIcon");
		InvokeRepeating ("SetChatHighLightIcon", 0, 0.5f);
	}

	/// <summary>
	/// Without an alliance, pins the view to the world page (position 0, clip offset -3) and the
	/// world tab.
	/// </summary>
	private void SetChatHighLightIcon ()
	{
		TabGroupGameobject tgg = m_ui_container ["chat_type_btn_group"].transform.GetComponent<TabGroupGameobject>();
		if (!AllianceModel.HasJoin ()) {
			m_ui_container ["chat_scroll_view"].transform.localPosition = new Vector3 (0, 0, 0);
			UIPanel chat_panel = m_ui_container ["chat_scroll_view"].transform.GetComponent<UIPanel> ();
			chat_panel.clipOffset = new Vector2 (-3, 0);
			tgg.SetTab ("world_chat_select");
			return;
		}

		// In an alliance, the page counts as alliance once the view has moved more than 100 left
		// of 0.
		if (m_ui_container ["chat_scroll_view"].transform.localPosition.x < -100) {
			tgg.SetTab ("alliance_chat_select");
		} 
		else {
			tgg.SetTab ("world_chat_select");
		}
	}

	/// <summary>
	/// Gives a new sender the next colour in the list and repeats that colour for further lines
	/// from the same sender. With the single colour view_init adds, (i + 1) % 1 is always 0, so
	/// every line is orange.
	/// </summary>
	private Color GetChatColor (int user_id)
	{
		if (user_id == m_last_chat_user_id) {
			return m_chat_color_list [m_last_chat_color_id];
		}
		else {
			m_last_chat_user_id = user_id;
			m_last_chat_color_id = (m_last_chat_color_id + 1) % m_chat_color_list.Count;
			return m_chat_color_list[m_last_chat_color_id];
		}
	}

	private void SetChatItemValue (Chat chat, Transform tran)
	{
		m_ui_container [tran].active = true;
		// A negative m_user_id marks an empty slot, which is hidden.
		if (chat.m_user_id < 0) {
			m_ui_container [tran].active = false;
			return;
		}
		// Names are cut by UiUtil.ConstrainStringSafe to 8. Label 10042 is used for the player's
		// own whisper and shows m_wispher_name, 10041 for a whisper from another user, and 10043
		// otherwise.
		if (chat.m_is_self) {
			m_ui_container [tran]["chat_time"].text = Util.SecTo24HM((int)chat.m_time);
			if (chat.m_is_wispher) {
				m_ui_container[tran]["chat_name"].text = DocmData.GetEscLabel (10042, UiUtil.ConstrainStringSafe(chat.m_wispher_name, 8, true));
			}
			else {
				m_ui_container[tran]["chat_name"].text = DocmData.GetEscLabel (10043, UiUtil.ConstrainStringSafe(chat.m_user_name, 8, true));
			}
		}
		else {
			m_ui_container [tran]["chat_time"].text = Util.SecTo24HM((int)chat.m_time);
			if (chat.m_is_wispher) {
				m_ui_container[tran]["chat_name"].text = DocmData.GetEscLabel(10041, UiUtil.ConstrainStringSafe(chat.m_user_name, 8, true));
			}
			else {
				m_ui_container[tran]["chat_name"].text = DocmData.GetEscLabel(10043, UiUtil.ConstrainStringSafe(chat.m_user_name, 8, true));
			}
		}
		string chat_content;
		// Translated text is used only when translation is on, a translation exists, and the line
		// was not written by the current user.
		if (m_translate_turn_on && !string.IsNullOrEmpty(chat.m_translate_content) && chat.m_user_id != UserData.GetUserId())
		{
			chat_content = chat.m_translate_content;
		}
		else
		{
			chat_content = chat.m_content;
		}
		m_ui_container [tran]["chat_text"].text = chat_content;

		// The text gets 535 minus the name's width, so name and text share one line; a name 120
		// wide leaves 415. The two labels are then merged.
		Vector2 size = m_ui_container[tran]["chat_text"].lb_size;
		size.x = 535 - m_ui_container[tran]["chat_name"].lb_size.x;
		m_ui_container[tran]["chat_text"].lb_size = size;
        UiUtil.MergeTwoLabels(m_ui_container[tran]["chat_name"].transform, m_ui_container[tran]["chat_text"].transform);
    }

	/// <summary>
	/// Stops the blink and restores full alpha.
	/// </summary>
	private IEnumerator DelayCancelChatAlpha (TweenAlpha ta, float dealy_time)
	{
		yield return new WaitForSeconds(dealy_time);
		ta.enabled = false;
		ta.value = 1;
	}

	/// <summary>
	/// The march counter is hidden on the enlarged world map and on the server map. Current and
	/// maximum are joined with '&amp;' as GetEscLabel's arguments.
	/// </summary>
	private void view_march_update(Hashtable map)
	{
		bool show_icon = (bool)map["show_icon"];
		show_icon = show_icon && !IsWorldMapMax() && !IsServerMap();

		m_ui_container["march_root"].active = show_icon;
		int march_num = (int)map["march_num"];
		int max_num = (int)map["max_num"];
		m_ui_container["march_root"]["march_num_lb"].text = DocmData.GetEscLabel(8, (march_num.ToString() + "&" + max_num.ToString()));
	}
	#endregion

	/// <summary>
	/// Jumps the world map to the player's city, selects it, and opens the tile menu for its
	/// position id.
	/// </summary>
	private void view_my_city_locate_btn(Hashtable map)
	{
		Coord coord = (Coord)map["cur_coord"];
		MdUtil.SwitchToWorldMap(coord.m_x, coord.m_y, true, true);
		MdUtil.SelectCenterChild (coord);

		Hashtable temp = new Hashtable();
		temp.Add("position_id", CityModel.CoordToId(coord));
		MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_open"), temp);
	}

	private void view_distance_arrow(Hashtable map)
	{
		m_ui_container["map_distance_arrow"]["distance_arrow"].active = false;
	}

	/// <summary>
	/// Enlarges the world map: records the state in MainModel, selects the normal tab, hides the
	/// HUD blocks and asks for the city distance update.
	/// </summary>
	private void view_max_btn(Hashtable map)
	{
		MainModel.SetWorldMaxStatus (true);
		m_ui_container ["normal_btn"].SetTab ();
		SetMaxStatusActive (false);
		MsgManager.Broadcast("system:action_update_city_distance", null);
	}

	/// <summary>
	/// Leaving the enlarged map reopens Main; its InitUI resets the enlarged flag on the world map.
	/// </summary>
	private void view_normal_btn(Hashtable map)
	{
		MsgManager.Broadcast (MsgHelper.Action ("Main", "action_open"), null);
	}

	/// <summary>
	/// Shows or hides the blocks the enlarged map covers. The rally button is always hidden and the
	/// metro menu always closed here.
	/// </summary>
	private void SetMaxStatusActive(bool active)
	{
		m_ui_container ["chat_root"].active = active;
		m_ui_container ["common_info_root"].active = active;
		m_ui_container ["task_queue_root"].active = active;
		m_ui_container ["buff_info_root"].active = active;
		m_ui_container ["march_root"].active = active;
		m_ui_container ["attack_btn"].active = active;
		m_ui_container ["reinforce_btn"].active = active;
		m_ui_container ["rally_war_btn"].active = false;
		m_ui_container ["help_root"].active = active;
		m_ui_container ["medium_broadcast_root"].active = active;
		m_ui_container ["resource_root"].active = active;
		m_ui_container ["theme_event_root"].active = active;
		m_ui_container ["alliance_theme_event_root"].active = active;
		m_ui_container ["kvk_event_root"].active = active;

		MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_close"), null);
	}

	/// <summary>
	/// The enlarged state counts only on the world map.
	/// </summary>
	private bool IsWorldMapMax()
	{
		return MainModel.IsWorldMaxStatus () && m_scene_type == 1;
	}

	private bool IsServerMap()
	{
		return m_scene_type == 2;
	}

	private bool IsWorldMap()
	{
		return m_scene_type == 1;
	}

	/// <summary>
	/// Called as the map moves. Shows the centre coordinate on the world map for C_TWEEN_STAY_TIME
	/// seconds. When the player's city lies off screen, it places a distance arrow on the edge of a
	/// frame, pointing at the city.
	/// </summary>
	private void view_refresh_cur_pos(Hashtable map)
	{
		// check cur svr 
		CheckCurSvrMaintain ();
		Coord cur_pos = (Coord)map["cur_pos"];
		m_ui_container ["kindom_enter_root"].active = false;
		if (m_scene_type == 1) {
			m_ui_container ["map_center_coord_root"].transform.position = m_ui_container ["coord_normal_pos"].transform.position;
			m_ui_container ["map_center_coord_root"].active = true;
			m_ui_container ["map_center_coord_root"]["coord_desc"].text = DocmData.GetEscLabel (10091,MapModel.GetMapSvrId() + "&" + cur_pos.m_x + "&" + cur_pos.m_y);
		} else {
			m_ui_container ["map_center_coord_root"].active = false;
		}

		Coord city_coord = (Coord)map["cur_city_coord"];
		Vector3 city_pos = (Vector3)map["cur_city_pos"];
		Vector3 center_pos = (Vector3)map["cur_center_pos"];
		bool show_arrow = false;

		// 箭头角度
		Vector3 tmp = city_pos - center_pos;
		// Angle from the screen centre to the city in degrees, from -180 to 180, with 0 pointing
		// right.
		float angle = Mathf.Atan2(tmp.y, tmp.x) * Mathf.Rad2Deg;

		float x_size_left = 100f;
		float x_size_right = 100f;
		float y_size_top = 50f;
		float y_size_bottom = 50f;

		// Visible width in map units is 640 times the scale: 768 on the world map and 960 on the
		// server map.
		float screen_x_size = 640.0f;
		float scale = 1.0f;
		if (IsServerMap())
		{
			scale = 1.5f;
		}
		else if (IsWorldMap())
		{
			scale = 1.2f;
		}
		screen_x_size = screen_x_size * scale;

		// Height follows the screen's aspect ratio. For example, 768 wide on a 1080×1920 screen
		// gives about 1365 high, so the arrow shows when the city is more than 484 left or right,
		// or 733 up or down, from the centre.
		float screen_y_size = screen_x_size * Screen.height / Screen.width;
		if (city_pos.x > center_pos.x + screen_x_size / 2.0f + x_size_left ||
			city_pos.y > center_pos.y + screen_y_size / 2.0f + y_size_top ||
			city_pos.x < center_pos.x - screen_x_size / 2.0f - x_size_right ||
			city_pos.y < center_pos.y - screen_y_size / 2.0f - y_size_bottom)
		{
			show_arrow = true;
		}

		// Distance in tiles, multiplied by 400 on the server map, and shown rounded up. For
		// example, 3 and 4 apart gives 5, or 2000 on the server map.
		float distance = Mathf.Sqrt (Mathf.Pow ((float)(cur_pos.m_x - city_coord.m_x), 2f) + Mathf.Pow ((float)(cur_pos.m_y - city_coord.m_y), 2f));
		if(m_scene_type == 2){
			distance *= 400f;
		}
		if (IsWorldMap())
		{
			// On the world map the arrow appears only while viewing the player's own server.
			show_arrow = show_arrow && (UserData.GetServerId() == MapModel.GetMapSvrId());
		}

		if (show_arrow) {
			m_ui_container["map_distance_arrow"]["distance_arrow"].active = true;
			m_ui_container["map_distance_arrow"]["distance_arrow"].text = DocmData.GetEscLabel(64, Util.LongValueToCommaString(Mathf.CeilToInt(distance)));

			// 更改箭头, 
			m_ui_container["map_distance_arrow"]["distance_arrow"].transform.localEulerAngles = new Vector3 (0, 0, angle);
			// Beyond ±90° the arrow points left, so the label is turned 180° to read upright.
			if (angle > 90f || angle < -90f) {
				m_ui_container ["map_distance_arrow"]["distance_lb"].transform.localEulerAngles = new Vector3 (0, 0, 180);
			} else {
				m_ui_container ["map_distance_arrow"]["distance_lb"].transform.localEulerAngles = new Vector3 (0, 0, 0);
			}

			// 求距离矩形 xmax, ymax
			Vector3 top_left = IsWorldMapMax() ? m_ui_container["top_left_max_pos"].transform.position : m_ui_container["top_left_normal_pos"].transform.position;
			// The frame is the normal or the enlarged rectangle. The arrow is placed where a ray
			// from the frame's centre at the given angle meets its edge.
			Vector3 right_bottom = IsWorldMapMax() ? m_ui_container["botton_right_max_pos"].transform.position : m_ui_container["botton_right_normal_pos"].transform.position;
			float center_x = (right_bottom.x + top_left.x) / 2;
			float center_y = (top_left.y + right_bottom.y) / 2;

			// x_left and y_bottom are half the frame's width and height.
			float x_left = center_x - top_left.x;
			float y_bottom = center_y - right_bottom.y;

			Vector3 top_right = new Vector3(right_bottom.x, top_left.y, 0);
			Vector3 center_top_right = new Vector3(center_x, center_y, 0);

			tmp = top_right - center_top_right;
			// The corner angle decides which edge the ray meets. Within ±corner it is the right
			// edge, up to 180−corner the top, beyond ±(180−corner) the left, and otherwise the
			// bottom.
			float top_right_angle = Mathf.Atan2 (tmp.y, tmp.x) * Mathf.Rad2Deg;
			float tr_ln_angle = 180f - top_right_angle;
			float tr_rn_angle = -180f + top_right_angle;
			float tr_ls_angle = -1f * top_right_angle;
			float real_x = 0f;
			float real_y = 0f;
			float k = Mathf.Tan (angle * Mathf.Deg2Rad);

			// For example, a frame twice as wide as high has a 26.6° corner. At 45° the ray meets
			// the top at centre_x + half height / tan 45, which is centre_x + half height.
			if(angle <= top_right_angle && angle >= tr_ls_angle){
				real_x = right_bottom.x;
				real_y = x_left * k + center_y;
			}else if(angle <= tr_ln_angle && angle >= top_right_angle){
				// Tan has no finite value at ±90°, so straight up or down is placed on the centre
				// line directly.
				if (angle == 90f) {
					real_x = center_x;
				} else {
					real_x = y_bottom / k + center_x;
				}
				real_y = top_left.y;
			}else if(angle >= tr_ln_angle || angle <= tr_rn_angle){
				real_x = top_left.x;
				real_y = - 1f * x_left * k + center_y;
			}else{
				if (angle == -90f) {
					real_x = center_x;
				} else {
					real_x =  -1f * y_bottom / k + center_x;
				}
				real_y = right_bottom.y;
			}

			m_ui_container ["map_distance_arrow"]["distance_arrow"].transform.position = new Vector3 (real_x, real_y, 0);
		}
		else {
			m_ui_container["map_distance_arrow"]["distance_arrow"].active = false;
		}

		// Restarting by name resets the hide countdown on each refresh, so the coordinate stays
		// visible while the map keeps moving.
		StopCoroutine ("DelayHidePos");
		StartCoroutine ("DelayHidePos");
	}

	/// <summary>
	/// When the map shows another server that is in maintenance, opens an error box with label
	/// 10114 whose OK sends action_maintain_callback. Returns whether it did so.
	/// </summary>
	private bool CheckCurSvrMaintain()
	{
		if (MapModel.GetMapSvrId() != UserData.GetServerId() && MaintainModel.IsCurSvrInMaintain (MapModel.GetMapSvrId ())) {
			SetErrorWindow (DocmData.GetLabel (10114),MsgHelper.Action("Main", "action_maintain_callback"),"",0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only status, content and the OK callback are sent to the Error window.
	/// </summary>
	private void SetErrorWindow(string content,string ok_callback,string cancel_callback="",int status=0)
	{
		Hashtable data = new Hashtable ();
		data.Add ("status", status);
		data.Add ("content", content);
		data.Add ("ok_callback", ok_callback);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), data);
	}


	/// <summary>
	/// Waits in 0.1 s steps of real time, which timeScale does not slow, until C_TWEEN_STAY_TIME
	/// has passed. Then it hides the coordinate.
	/// </summary>
	private IEnumerator DelayHidePos()
	{
		float last_time = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - last_time < C_TWEEN_STAY_TIME)
		{
			yield return new WaitForSeconds(0.1f);
		}
		m_ui_container ["map_center_coord_root"].active = false;
	}

	/// <summary>
	/// Polled every second while the task button is up. When TaskModel's status differs from the
	/// one drawn, it stops and asks for a redraw, which records the new status and restarts this
	/// poll.
	/// </summary>
	private void CheckTaskTipsTime()
	{
		if (!m_ui_container["task_root"].active ) {
			CancelInvoke ("CheckTaskTipsTime");
		}
		
		int notify_status = TaskModel.GetTaskNotiStatus();
		if (notify_status != m_last_task_noti_status) {
			CancelInvoke ("CheckTaskTipsTime");
			MsgManager.Broadcast (MsgHelper.Action("Main", "action_update_task_status"), new Hashtable());
		}
	}

	private void view_update_task_status(Hashtable map)
	{
		CancelInvoke ("CheckTaskTipsTime");
		bool is_open = (bool)map["task_turn_on"];
		// The task button shows only in the city scene and only when tasks are turned on.
		if (is_open && m_scene_type == 0) {
			int status = (int)map["status"];
			m_last_task_noti_status = status;
			m_ui_container ["task_root"].active = true;
			IconCtrl.LoadIcon (m_ui_container ["task_root"]["task_btn"]["task_bg"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 6), false);
			// Status 3 shows the new-task bubble and 2 plays the progress tween; 0 and every other
			// value use the normal look. Both tweens restart from their beginning.
			switch (status) {
			case 0:
					m_ui_container ["task_root"]["normal"].SetTab ();
					break;
			case 3:
				m_ui_container ["task_root"]["has_new_tip_root"].SetTab ();
				ResourceManager.LoadAnimation(m_ui_container ["task_root"]["has_new_tip_root"]["has_new_tip_root"]["anim_root"].transform, "animation/mainscene-task-bubble");
				UIPlayTween up_new = m_ui_container ["task_root"]["has_new_tip_root"]["has_new_tip_root"]["anim_root"].transform.GetComponentInChildren<UIPlayTween>();
				if (up_new != null) {
					up_new.resetOnPlay = true;
					up_new.Play (true);
				}
					break;
			case 2:
				m_ui_container ["task_root"]["progress_update_root"].SetTab ();
				UIPlayTween up_vigor = m_ui_container ["task_root"]["progress_update_root"].transform.GetComponentInChildren<UIPlayTween>();
				if (up_vigor != null) {
					up_vigor.resetOnPlay = true;
					up_vigor.Play (true);
				}
				break;
					default:
					m_ui_container ["task_root"]["normal"].SetTab ();
					break;
			}

			InvokeRepeating ("CheckTaskTipsTime", 1, 1);
		} else {
			m_ui_container ["task_root"].active = false;
		}
	}

	/// <summary>
	/// Hides the war icons first, so SetWarIcon alone decides which show again.
	/// </summary>
	private void view_update_icon_status(Hashtable map)
	{
		m_ui_container["attack_btn"].active = false;
		m_ui_container["reinforce_btn"].active = false;
		m_ui_container["rally_war_btn"].active = false;

		bool attack_icon_turn_on = (bool)map["attack_icon_turn_on"];
		// War icons and the buff block appear only outside the server map and the enlarged world
		// map.
		if (!IsServerMap () && !IsWorldMapMax ()) {
			SetWarIcon (map);
		}


		bool has_active_buff = (bool)map["has_active_buff"];
		if (IsServerMap () || IsWorldMapMax ()) {
			m_ui_container ["buff_info_root"].active = false;
		} else {
			m_ui_container ["buff_info_root"].active = true;
			if (has_active_buff) {
				m_ui_container ["buff_info_root"]["have_buff_info"].SetTab ();
				m_ui_container ["buff_info_root"]["have_buff_info"]["buff_tween_root"].active = false;
			}
			else {
				m_ui_container ["buff_info_root"]["no_buff_info"].SetTab ();
			}
		}
		
		// The ad shows only in the city scene and only until it has been dismissed.
		bool has_ad = OpData.HasIdfaAd ();
		bool is_city_scene = m_scene_type == 0;
		if (has_ad && is_city_scene && !m_hide_ad) {
			m_ui_container ["idfa_ad_root"].active = true;
			m_ui_container["idfa_ad_root"]["idfa_ad_btn"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 23);
			m_ui_container["idfa_ad_root"]["idfa_ad_btn"].tex_size = new Vector2 (752, 120);
		} else {
			m_ui_container ["idfa_ad_root"].active = false;
		}

		// 广播
		m_is_broadacast_turn_on = (bool)map["broadcast_turn_on"];
	}

	/// <summary>
	/// An incoming attack, when its icon is on, wins over incoming help, so at most one of those
	/// two shows. The rally icon is decided separately.
	/// </summary>
	private void SetWarIcon(Hashtable map)
	{
		bool has_incoming_attack = (bool)map["has_incoming_attack"];
		bool has_incoming_help = (bool)map["has_incoming_help"];
		bool attack_icon_turn_on = (bool)map["attack_icon_turn_on"];
		if (has_incoming_attack && attack_icon_turn_on) {
			m_ui_container["attack_btn"].active = true;
		} 
		else if (has_incoming_help) {
			m_ui_container["reinforce_btn"].active = true;
		}
		
		int rally_war_count = (int)map["rally_war_count"];
		bool rally_war_icon_turn_on = (bool)map["rally_war_icon_turn_on"];
		if (rally_war_count > 0)
		{
			if (rally_war_icon_turn_on)
			{
				m_ui_container["rally_war_btn"].active = true;
			}
		}
	}

	/// <summary>
	/// Restarts the buff cycle at the first icon; m_buff_list must not be empty.
	/// </summary>
	private void BuffTweenReset()
	{
		m_buff_index = -1;
		BuffTweenBegin();
	}

	/// <summary>
	/// True when the count or any id at the same position differs, so a reordering counts as a
	/// change.
	/// </summary>
	private bool IsBuffListChange(List<BuffInfoBrief> bib_list)
	{
		bool change = false;
		if (bib_list.Count != m_buff_list.Count) {
			change = true;
		}
		else {
			for (int i = 0; i < bib_list.Count; i ++) {
				 BuffInfoBrief bib = bib_list[i];
				if (bib.m_id != m_buff_list[i].m_id) {
					change = true;
					break;
				}
			}
		}
		return change;
	}

	/// <summary>
	/// Forward fades 0.2 to 1 at once. Backward waits C_TWEEN_STAY_TIME, then fades 1 to 0.2. Both
	/// last C_TWEEN_DURATION, and a given onfinished is set as the finished callback.
	/// </summary>
	private void ResetTween(TweenAlpha ta, bool forward, EventDelegate.Callback onfinished = null)
	{
		ta.from = forward ? 0.2f : 1f;
		ta.to = forward ? 1f : 0.2f;
		ta.duration = C_TWEEN_DURATION;
		ta.style = UITweener.Style.Once;
		ta.delay = forward ? 0 : C_TWEEN_STAY_TIME; 
		ta.ResetToBeginning();
		ta.enabled = true;
		if (onfinished != null)
		{
			ta.SetOnFinished(onfinished);
		}
	}

	/// <summary>
	/// Moves to the next buff, wrapping to 0 after the last, shows its icon and fades it in.
	/// BuffTweenEnd runs when that finishes and calls back here, so the icons cycle: 1 s in, 3 s
	/// stay, 1 s out.
	/// </summary>
	private void BuffTweenBegin()
	{
		m_buff_index ++;
		if (m_buff_index >= m_buff_list.Count) {
			m_buff_index = 0;
		}
		m_ui_container["buff_info_root"]["buff_icon"].icon = m_buff_list[m_buff_index].m_icon_name;
		// Drops the callback that led here before the next one is set.
		EventDelegate event_delegate = new EventDelegate(BuffTweenBegin);
		m_buff_tween.RemoveOnFinished (event_delegate);
		ResetTween (m_buff_tween, true, BuffTweenEnd);
	}

	private void BuffTweenEnd()
	{
		EventDelegate event_delegate = new EventDelegate(BuffTweenEnd);
		m_buff_tween.RemoveOnFinished (event_delegate);
		ResetTween (m_buff_tween, false, BuffTweenBegin);
	}

	/// <summary>
	/// The help counter shows only in an alliance, with a positive count, and not on the enlarged
	/// or server map.
	/// </summary>
	private void view_update_alliance_count(Hashtable map)
	{
		bool has_join_al = (bool)map["has_join_al"];
		if (has_join_al) {
			int al_help_count = (int)map["al_help_count"];
			if (al_help_count > 0 && !IsWorldMapMax () && !IsServerMap ()) {
                
                    m_ui_container["help_root"].active = true;
                    m_ui_container["help_root"]["help_num_lb"].text = al_help_count.ToString();

                
			} else {
				m_ui_container["help_root"].active = false;
			}
		}else
		{
			m_ui_container["help_root"].active = false;
		}
	}
	
	private void view_svr_blog_time_update(Hashtable map)
    {
		int unread_num = (int)map["unread_num"];
		bool main_scene = (bool)map["main_scene"];
		if (unread_num > 0 && main_scene) {
			m_ui_container ["blog_root"].active = true;
			m_ui_container ["blog_root"]["blog_num_lb"].text = unread_num.ToString ();
		} else {
			m_ui_container ["blog_root"].active = false;
		}
    }

    #region init
    /// <summary>
    /// Resets the HUD for m_scene_type. It hides the icons that handlers later turn back on, starts
    /// the clock and switches blocks by scene. Only the city and world map get the resource
    /// refresh; the server map hides most controls.
    /// </summary>
    private void InitUI(Hashtable map)
	{
		IconCtrl.LoadIcon (m_ui_container["task_root"]["task_btn"]["task_bg"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 6), false);
		IconCtrl.LoadIcon (m_ui_container["server_map_root"]["server_btn"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 14), false);
		IconCtrl.LoadIcon(m_ui_container["map_location_info_root"] ["manor_idol_guide_btn"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 38), false);
		IconCtrl.LoadIcon (m_ui_container["hero_info_root"]["hero_bg_sp"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 31), false);
		m_ui_container["gems_info_root"]["gem_num_lb"].transform.localScale = Vector3.one;
		m_ui_container["iap_promote_box"].active = false;
		// 隐藏大部分图标
		m_ui_container["attack_btn"].active = false;
        m_ui_container["reinforce_btn"].active = false;
        m_ui_container["rally_war_btn"].active = false;
        m_ui_container["march_root"].active = false;
		m_ui_container["editor_root"]["build_btn"].active = false;
		m_ui_container["editor_root"]["edit_btn"].active = false;
		m_ui_container["editor_root"]["clear_btn"].active = false;
		m_ui_container["buff_info_root"].active = false;
		m_ui_container["idfa_ad_root"].active = false;
		m_ui_container["idfa_ad_root"].active = false;
		m_ui_container["kindom_enter_root"].active = false;
		m_ui_container["blog_root"].active = false;
		m_ui_container["bounty_info_root"].active = false;

		// On login both broadcast roots start hidden.
		bool login = false;
		if (map.ContainsKey ("login")) {
			login = (bool)map["login"];
				m_ui_container ["medium_broadcast_root"].active = false;
				m_ui_container["senior_broadcast_root"].active = false;
		}
		// On the first open with no broadcast playing the roots are hidden; later opens leave them
		// as they are.
		if (!m_is_broadcasting && m_broadcast_init) {
			m_ui_container ["medium_broadcast_root"].active = false;
			m_ui_container["senior_broadcast_root"].active = false;
			m_broadcast_init = false;
		}

		// 时间更新
		CancelInvoke ("UpdateGameTime");
		// Updates the chat clocks every 2 s. UpdateGameTime stops itself once the window is
		// inactive.
		InvokeRepeating ("UpdateGameTime", 0.01f, 2f);

		IconCtrl.LoadIcon (m_ui_container["server_map_root"]["server_btn"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 14), false);
		switch (m_scene_type) {
		case 0:
			m_ui_container["top_bg"]["main_status"].active = true;
			m_ui_container["top_bg"]["world_server_map_status"].active = false;
			m_ui_container["resource_info_root"].transform.localPosition = m_ui_container["pos_root"] ["resource_city_pos"].transform.localPosition;
			m_ui_container ["map_center_coord_root"].active = false;
			m_ui_container ["kindom_map_root"].active = false;
			m_ui_container ["server_map_root"].active = false;
			m_ui_container ["map_distance_arrow"]["distance_arrow"].active = false;
			m_ui_container ["city_map_root"].active = true;
			m_ui_container ["gem_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ITEM_ICON, 79);
			m_ui_container ["gem_sp"].MakePixelPerfect();
			
			UiUtil.SetTextureFlash (m_ui_container ["gem_sp"].transform, new Vector2(1f, 1f), Color.white, true, 0.1f, 0.3f, 6f);

			// resource bar
			UpdateResourceBar(true);

			StopCoroutine("ChangeResourceColor");
			StartCoroutine("ChangeResourceColor");
			CancelInvoke("RefreshResource");
			InvokeRepeating("RefreshResource", 0.01f, 2f);

			break;

		case 1:
		case 2:
			m_ui_container["top_bg"]["main_status"].active = false;
			m_ui_container["top_bg"]["world_server_map_status"].active = true;
			
			if (m_scene_type == 1) {
				m_ui_container ["server_map_root"].active = false;

				// 世界地图全屏展开
				m_ui_container ["max_btn"].SetTab();
				// Each world map open starts in the normal, not enlarged, state.
				MainModel.SetWorldMaxStatus (false);
				m_ui_container["resource_info_root"].transform.localPosition = m_ui_container["pos_root"] ["resource_map_pos"].transform.localPosition;
				// resource bar
				StopCoroutine("ChangeResourceColor");
				// The resource blink and the 2 s refresh run in the city and on the world map
				// only.
				StartCoroutine("ChangeResourceColor");
				CancelInvoke("RefreshResource");
				InvokeRepeating("RefreshResource", 0.01f, 2f);
			}
			else {
				m_ui_container ["resource_root"].active = false;
				m_ui_container ["kindom_map_root"].active = false;
				m_ui_container ["scale_status_root"].active = false;
				m_ui_container["task_queue_root"].active = false;
				m_ui_container["attack_btn"].active = false;
                m_ui_container["rally_war_btn"].active = false;
				m_ui_container["kindom_server_btn"].active = false;
				m_ui_container["bookmark_btn"].active = false;
				m_ui_container["reinforce_btn"].active = false;
                m_ui_container["march_root"].active = false;
				m_ui_container ["map_center_coord_root"].active = false;
				m_ui_container ["theme_event_root"].active = false;
			}
			m_ui_container["blog_root"].active = false;
			m_ui_container ["city_map_root"].active = false;
			m_ui_container ["iap_promote_box"].active = false;
			m_ui_container ["map_distance_arrow"]["distance_arrow"].active = false;
			m_ui_container ["buinging_queue_root"].active = false;
			m_ui_container ["bounty_info_root"].active = false;
			// Map scenes ask for the city distance update that view_refresh_cur_pos receives.
			MsgManager.Broadcast("system:action_update_city_distance", null);
			break;
		}
		// Hidden in every scene here; view_update_task_status shows it again in the city.
		m_ui_container ["task_root"].active = false;
	}

	/// <summary>
	/// Loads the HUD's four effect animations and draws them at the given render queue, 3500 by
	/// default.
	/// </summary>
	private void SetParticleRenderQueue(int value = 3500)
	{
		ResourceManager.LoadAnimation(m_ui_container ["vip_root"]["active_vip_status"]["vip_anim"].transform, "animation/vip_root_effect01");
		m_ui_container ["vip_root"]["active_vip_status"]["vip_anim"].renderQueue = value;
		ResourceManager.LoadAnimation(m_ui_container ["hero_info_root"]["skill_anim"].transform, "animation/ui-skill_pts_left");
		m_ui_container ["hero_info_root"]["skill_anim"].renderQueue = value;
		ResourceManager.LoadAnimation(m_ui_container ["main_progress_list"]["help_type"]["anim_root"].transform, "animation/mainscene-action-btn-help-effect");
		m_ui_container ["main_progress_list"]["help_type"]["anim_root"].renderQueue = value;
		ResourceManager.LoadAnimation(m_ui_container ["main_progress_list"]["free_type"]["anim_root"].transform, "animation/mainscene-action-btn-free-effect");
		m_ui_container ["main_progress_list"]["free_type"]["anim_root"].renderQueue = value;
	}
	#endregion

	#region action task

	/// <summary>
	/// Switching category forgets pending requests so no stale loading mark shows, then redraws.
	/// </summary>
	private void view_task_build_btn(Hashtable map)
	{
		m_requesting_action_id_dict.Clear ();
		HandleProgressStatus (map);
	}

	private void view_task_train_btn(Hashtable map)
	{
		m_requesting_action_id_dict.Clear ();
		HandleProgressStatus (map);
	}

	private void view_task_march_btn(Hashtable map)
	{
		m_requesting_action_id_dict.Clear ();
		HandleProgressStatus (map);
	}

	/// <summary>
	/// Fold and unfold just redraw; the is_fold value arrives in the map.
	/// </summary>
	private void view_fold_btn(Hashtable map)
	{
		HandleProgressStatus (map);
	}

	private void view_unfold_btn(Hashtable map)
	{
		HandleProgressStatus (map);
	}

	/// <summary>
	/// With request_step this is the confirming tap and goes through SetBtnGrayRequest. Otherwise
	/// the pending confirm for the action is dropped.
	/// </summary>
	private void view_confirm_type(Hashtable map)
	{
		if (map.ContainsKey ("request_step")) {
			SetBtnGrayRequest (map);
		}
		else {
			long action_id = (long)map["action_id"];
			if (m_confirm_list.ContainsKey (action_id)) {
				m_confirm_list.Remove (action_id);
			}
		}
	}

	private void view_free_type(Hashtable map)
	{
		SetBtnGrayRequest (map);
	}

	private void view_help_type(Hashtable map)
	{
		SetBtnGrayRequest (map);
	}

	/// <summary>
	/// Runs after a help, free or confirm tap. It grays the same request type on every row, records
	/// the action as the one waiting for that type, and replaces the tapped button with a loading
	/// mark inside its icon's bounds. A later tap of the same type replaces the recorded action.
	/// </summary>
	private void SetBtnGrayRequest(Hashtable map)
	{
		long action_id = (long)map["action_id"];
		Transform button = (Transform)map["button"];
		RestoreGrayColor action_button = button.GetComponent<RestoreGrayColor> ();

		for (int i = 0, n = m_action_list.Count; i < n; i++) {
			ActionDetail ad = m_action_list[i];
			int button_type = ActionModel.GetActionButtonType(ad);
			if (button_type == (int)ButtonType.HELP || button_type == (int)ButtonType.FREE || button_type == (int)ButtonType.CONFIRM) {
				string button_str = TypeToButtonString (button_type);
				RestoreGrayColor action_action_button = m_ui_container [m_action_trans_list [i]] [button_str].transform.GetComponent<RestoreGrayColor>();
				Transform icon_trans = action_action_button.mWidget.transform;
				RestoreGrayColor restore_gray = icon_trans.GetComponent<RestoreGrayColor> ();
				// Only rows whose button sends the same request type are grayed, since one reply
				// is awaited per type.
				if (action_action_button.m_req_type == action_button.m_req_type) {
					m_ui_container [m_action_trans_list [i]] [button_str]["anim_root"].active = false;
					restore_gray.SetGray();
					action_action_button.SetGray();
				}
			}
		}
		if (m_requesting_action_id_dict.ContainsKey(action_button.m_req_type)) {
			m_requesting_action_id_dict.Remove(action_button.m_req_type);
		}

		m_requesting_action_id_dict.Add(action_button.m_req_type, action_id);
		Transform converter = action_button.mWidget.transform;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(converter);
		m_ui_container [button].active = false;
		m_ui_container [button].selfActive = true;
		m_ui_container [converter].active = false;
		GameObject wead_load = UiUtil.LoadWeadLoad (m_ui_container [button].parent, button.localPosition, b);
	}

	/// <summary>
	/// Handles the first tap on recall. Any other pending confirm reverts to recall, and only this
	/// action is kept, with the tap time and current status. Its confirm tab is shown and expiry is
	/// checked every second.
	/// </summary>
	private void view_recall_type(Hashtable map)
	{
		long action_id = (long)map["action_id"];
		Transform trans = (Transform)map ["item_tran"];
		foreach (KeyValuePair<long, ConfirmItem> p in m_confirm_list) {
			Transform item_tran = p.Value.m_trans;
			m_ui_container[item_tran] ["recall_type"].SetTab();
			m_ui_container [item_tran]["type_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ACTION_BUTTON_TYPE, TypeToButtonType((int)ButtonType.RECALL));
		}
		m_confirm_list.Clear ();
		// Status is read now so that a later change can cancel the confirm.
		m_confirm_list.Add (action_id, new ConfirmItem(){
			m_trans = trans, m_recall_time = (long)Time.realtimeSinceStartup,m_action_id = action_id,
			m_action_status = ActionModel.GetActionDetail(action_id, (int)ATTRIBUTE_TYPE.ACTION_STATUS).m_action_status});

		m_ui_container [trans] ["confirm_type"].SetTab();
		m_ui_container [trans]["type_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ACTION_BUTTON_TYPE, TypeToButtonType((int)ButtonType.CONFIRM));

		CancelInvoke ("DelayResetConfirmToRecall");
		InvokeRepeating ("DelayResetConfirmToRecall", 0.01f, 1f);
	}

	/// <summary>
	/// Rebuilds m_confirm_list every second and stops once it is empty. An entry survives only
	/// while its row is active, still named for the same action (rows are reused) and the action's
	/// status is unchanged.
	/// </summary>
	private void DelayResetConfirmToRecall()
	{
		if (m_confirm_list.Count == 0) {
			CancelInvoke ("DelayResetConfirmToRecall");
			return;
		}

		Dictionary<long, ConfirmItem> temp = new Dictionary<long, ConfirmItem> ();
		// Times are cut to whole seconds. A tap at 100.7 s is stored as 100, so it expires at
		// 103.0 s, only 2.3 s later.
		long cur_time = (long)Time.realtimeSinceStartup;
		foreach (KeyValuePair<long, ConfirmItem> p in m_confirm_list) {
			Transform trans = p.Value.m_trans;
			// Reads the action id that SetActionInfo wrote into the row's name.
			long action_id = Util.GetLongParam (trans.name);
			ConfirmItem ci = p.Value;
			if (trans.gameObject.activeSelf && action_id == ci.m_action_id && ci.m_action_status == ActionModel.GetActionDetail(action_id, (int)ATTRIBUTE_TYPE.ACTION_STATUS).m_action_status) {
	
				// Once CONFIRM_STAY_TIME has passed, the row goes back to recall and its entry is
				// not carried over.
				if (cur_time - ci.m_recall_time >= CONFIRM_STAY_TIME) {
					TabGroupGameobject tgg = trans.GetComponent<TabGroupGameobject>();
					tgg.SetTab("recall_type");
					m_ui_container[trans]["type_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ACTION_BUTTON_TYPE, TypeToButtonType((int)ButtonType.RECALL));
				}
				else {
					temp.Add (p.Key, p.Value);
				}
			}
		}

		m_confirm_list = temp;
	}

	/// <summary>
	/// Names the row after the action id so later code can map the row back to its action, then
	/// fills its button, icon and description.
	/// </summary>
	private void SetActionInfo(Transform cur_trans, int idx)
	{
		ActionDetail action = m_action_list [idx];
		cur_trans.name = Util.AddParam (action.m_action_id) + "progress_list_item";
		SetProgressInfo (cur_trans, action);
		m_ui_container [cur_trans]["icon"].icon = ActionModel.GetActionIcon (action);
		m_ui_container [cur_trans]["icon"].MakePixelPerfect ();
		m_ui_container[cur_trans]["progress"]["progress_label"].text = ActionModel.GetActionDesc (action);
	}

	/// <summary>
	/// Sizes the time label and gives the rest of MAX_ACTION_LB_LENGATH to the description. A
	/// hidden time leaves the full 376.
	/// </summary>
	private void SetTimeLeftLable(Transform cur_trans, ActionDetail action)
	{
		float lb_size;
		if (MainModel.IsHideTimeLeft (action)) {
			m_ui_container [cur_trans] ["progress"]["time_left_desc"].active = false;
			lb_size = 0;
		}
		else {
			UILabel ui_desc = m_ui_container [cur_trans]["progress"]["time_left_desc"].transform.GetComponent<UILabel> ();
			ui_desc.overflowMethod = UILabel.Overflow.ResizeFreely;
			m_ui_container [cur_trans]["progress"]["time_left_desc"].text = GetTimeLeftDesc (action);
			lb_size = m_ui_container [cur_trans] ["progress"]["time_left_desc"].lb_size.x;
			// The time label grows with its text up to 130. For example, 90 wide leaves 286, while
			// 160 wide is clamped to 130 and leaves 246.
			if (lb_size > 130) {
				ui_desc.overflowMethod = UILabel.Overflow.ClampContent;
				Vector2 temp_vector = m_ui_container [cur_trans] ["progress"]["time_left_desc"].lb_size;
				temp_vector.x = 130;
				m_ui_container [cur_trans] ["progress"]["time_left_desc"].lb_size = temp_vector;
			}
		}
		SetProgressLabelSize (m_ui_container [cur_trans]["progress"]["progress_label"], lb_size);
	}

	/// <summary>
	/// Loading actions get their own text from MainModel; others show the seconds left until
	/// m_time_end.
	/// </summary>
	private string GetTimeLeftDesc(ActionDetail action)
	{
		string desc;
		if (MainModel.IsLoadingAction (action)) {
			desc = MainModel.GetLoadingActionDesc (action);
		}
		else {
			long time_left = action.m_time_end - TimerManager.GameTime();
			desc = Util.SecToDHMS((int)time_left);
		}
		return desc;
	}

	private void SetProgressLabelSize(UITransform lb_uitrans, float time_length)
	{
		Vector2 size = lb_uitrans.lb_size;
		size.x = MAX_ACTION_LB_LENGATH - time_length;
		lb_uitrans.lb_size = size;
	}

	/// <summary>
	/// Picks the row's button tab from the action's button type, or the confirm tab while the
	/// action waits for a second tap. It sets m_req_type from that tab's name, and the foreground
	/// and icon ids come from TypeToForeGround and TypeToButtonType.
	/// </summary>
	private void SetProgressInfo(Transform cur_trans, ActionDetail action)
	{
		int action_button_type = ActionModel.GetActionButtonType (action);
		int foreground_type = TypeToForeGround (action_button_type);
		string action_button_string = TypeToButtonString (action_button_type);
		if (m_confirm_list.ContainsKey(action.m_action_id))
		{
			action_button_string = "confirm_type";
		}
		m_ui_container [cur_trans] [action_button_string].SetTab ();
		RestoreGrayColor rgc = m_ui_container [cur_trans][action_button_string].transform.GetComponent<RestoreGrayColor> ();
		if (rgc != null) {
			rgc.m_req_type = GetButtonType (action_button_string);
		}
		int action_button_type_int = TypeToButtonType (action_button_type);
		// ConfirmItem is a struct, so the copy gets the reused row transform and is stored back by
		// removing and re-adding it.
		if (m_confirm_list.ContainsKey(action.m_action_id))
		{
			action_button_type_int = (int)ButtonType.CONFIRM;
			ConfirmItem ci = m_confirm_list[action.m_action_id];
			ci.m_trans = cur_trans;
			m_confirm_list.Remove(action.m_action_id);
			m_confirm_list.Add(action.m_action_id, ci);
		}
		m_ui_container [cur_trans]["foreground"].icon = DataUtil.GetIconName (ICON_TYPE.ACTION_FOREGROUND, foreground_type);
		m_ui_container [cur_trans]["type_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ACTION_BUTTON_TYPE, action_button_type_int);
		
		SetGrayBtn (cur_trans, action_button_type_int, action_button_string, action);

		SetTimeLeftLable (cur_trans, action);
	}

	/// <summary>
	/// Maps a tab name to the request type that RestoreGrayColor and NetParamCtlModel track; other
	/// tabs send no tracked request.
	/// </summary>
	private BUTTON_TYPE GetButtonType(string button_str)
	{
		switch (button_str) {
		case "free_type":
			return BUTTON_TYPE.MAIN_FREE;
		case "help_type":
			return BUTTON_TYPE.MAIN_HELP;
		case "confirm_type":
			return BUTTON_TYPE.MAIN_CONFIRM;
		default:
			return BUTTON_TYPE.NONE;
		}
	}

	private void SetGrayBtn(Transform cur_tans, int button_type, string button_str, ActionDetail action)
	{
		// icon
		RestoreGrayColor type_icon_restore_gray = m_ui_container [cur_tans] ["type_icon"].transform.GetComponent<RestoreGrayColor> ();
		// Clears gray and loading marks first, because rows are reused from the pool.
		type_icon_restore_gray.Reset ();
		// weadload
		UiUtil.CleanWeakLoad (cur_tans);
		// Only button types 0, 1 and 6 are handled. While NetParamCtlModel waits on the button's
		// request type, the button and icon are gray. The anim_root effect is toggled for types 0
		// and 1 only.
		if (button_type == 1 || button_type == 0 || button_type == 6) {
			RestoreGrayColor action_button = m_ui_container [cur_tans] [button_str].transform.GetComponent<RestoreGrayColor> ();

			if (NetParamCtlModel.IsWaitingForReq (action_button.m_req_type)) {
				if (button_type == 1 || button_type == 0) {
					m_ui_container [cur_tans] [button_str] ["anim_root"].active = false;
				}
				type_icon_restore_gray.SetGray();
                action_button.SetGray();
            } else {
				if (button_type == 1 || button_type == 0) {
					m_ui_container [cur_tans] [button_str] ["anim_root"].active = true;
				}
				action_button.Reset();
			}
			// The loading mark shows only on the row recorded for that request type. With no
			// request waiting, the record is dropped.
			if (NetParamCtlModel.IsWaitingForReq(action_button.m_req_type)) {
				if (m_requesting_action_id_dict.ContainsKey(action_button.m_req_type) && m_requesting_action_id_dict[action_button.m_req_type] == action.m_action_id)
				{
					Bounds b = NGUIMath.CalculateRelativeWidgetBounds (m_ui_container [cur_tans] ["type_icon"].transform);
					m_ui_container [cur_tans] [button_str].active = false;
					m_ui_container [cur_tans] [button_str].selfActive = true;
					m_ui_container [cur_tans] ["type_icon"].active = false;
					UiUtil.LoadWeadLoad(cur_tans, m_ui_container [cur_tans] [button_str].transform.localPosition, b);
				}
			}
			else {
				m_requesting_action_id_dict.Remove(action_button.m_req_type);
			}
		}
	}

	/// <summary>
	/// Recall, view-fighting and confirm share the view foreground.
	/// </summary>
	private int TypeToForeGround(int type)
	{ 
		if (type == (int)ButtonType.RECALL || type == (int)ButtonType.VIEW_FIGHTING || type == (int)ButtonType.CONFIRM)
			type = (int)ButtonType.VIEW;
		return type;
	}

	/// <summary>
	/// Like TypeToForeGround, except that confirm keeps its own icon.
	/// </summary>
	private int TypeToButtonType(int type)
	{
		if (type == (int)ButtonType.RECALL || type == (int)ButtonType.VIEW_FIGHTING)
			type = (int)ButtonType.VIEW;
		return type;
	}

	/// <summary>
	/// Tab names under a row; unknown types fall back to speed up.
	/// </summary>
	private string TypeToButtonString(int type)
	{
		switch (type) {
		case (int)ButtonType.FREE:
			return "free_type";
		case (int)ButtonType.SPEED_UP:
			return "speed_up_type";
		case (int)ButtonType.HELP:
			return "help_type";
		case (int)ButtonType.RECALL:
			return "recall_type";
		case (int)ButtonType.VIEW:
			return "view_type";
		case (int)ButtonType.VIEW_FIGHTING:
			return "view_fighting_type";
		case (int)ButtonType.CONFIRM:
			return "confirm_type";
		default:
			return "speed_up_type";
		}
	}

	/// <summary>
	/// Categories 1 to 3; any other value falls back to build.
	/// </summary>
	private string CateoryToString(int cateory)
	{
		switch (cateory) {
		case 1:
			return "task_build_btn";
		case 2:
			return "task_train_btn";
		case 3:
			return "task_march_btn";
		default:
			return "task_build_btn";
		}
	}

	/// <summary>
	/// Timer-driven redraws keep a pending confirm, while category taps clear it.
	/// </summary>
	private void view_refresh_progress_status(Hashtable map)
	{
		HandleProgressStatus (map, false);
	}

	/// <summary>
	/// Unselected tabs pulse free when status 1 fits, otherwise help when 2 fits. Free wins when
	/// both fit.
	/// </summary>
	private void SetCateoryTween(UITransform ui_trans, ActionCateoryStatus acs)
	{
		if (MainModel.IsStatusFit (acs.m_action_status, 1)) {
			ui_trans ["free_tween"].active = true;
			ui_trans ["help_tween"].active = false;
		}
		else if (MainModel.IsStatusFit (acs.m_action_status, 2)) {
			ui_trans ["free_tween"].active = false;
			ui_trans ["help_tween"].active = true;
		}
		else {
			ui_trans ["free_tween"].active = false;
			ui_trans ["help_tween"].active = false;
		}
	}

	/// <summary>
	/// Compares ids position by position with the last redraw and remembers the new list.
	/// </summary>
	private bool IsChanged()
	{
		bool is_change = false;
		// The very first call has nothing to compare against, so it reports no change.
		if (m_is_first) {
			m_last_action_list = m_action_list;
			m_is_first = false;
		}
		if (m_last_action_list.Count != m_action_list.Count) {
			is_change = true;
		}
		else {
			for (int i = 0; i <  m_last_action_list.Count; i ++) {
				ActionDetail ad = m_last_action_list[i];
				if (ad.m_action_id != m_action_list[i].m_action_id) {
					is_change = true;
				}
			}
		}
		m_last_action_list = m_action_list;
		return is_change;
	}

	/// <summary>
	/// Places row 0 at start_pos and each following row SPRITE_HEIGHT lower.
	/// </summary>
	private void SetPosition()
	{
		if (m_action_list.Count > 0) {
			Vector3 cur_pos = m_ui_container ["main_progress_group"]["start_pos"].transform.position;
			m_action_trans_list [0].position = cur_pos;
			cur_pos = m_action_trans_list [0].localPosition;
			for (int i = 1; i < m_action_list.Count; i ++) {
				cur_pos += Vector3.down * SPRITE_HEIGHT;
				m_action_trans_list [i].localPosition = cur_pos;
			}
		}
	}

	private void SetScorllViewStatus(bool is_click, bool is_change)
	{
		Transform trans = m_ui_container ["main_progress_panel"].transform;
		UIScrollView sv = trans.GetComponent<UIScrollView> ();
		// Scrolling is enabled only past MAX_DISPLAY_NUM rows.
		if (m_action_list.Count <= MAX_DISPLAY_NUM) {
			sv.enabled = false;
		}
		else {
			sv.enabled = true;
		}
		// After a tap or a changed list, the panel's offset is folded back into its position and
		// cleared so the list shows from its top, and any spring motion is stopped.
		if (is_click || is_change) {
			UIPanel panel = trans.GetComponent<UIPanel> ();
			Vector4 temp = panel.baseClipRegion;
			temp.x = 0;
			temp.y = 0;
			panel.baseClipRegion = temp;
			trans.localPosition += new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0);
			panel.clipOffset = Vector2.zero;

			// 去弹簧效果
			SpringPanel bar_sp = trans.GetComponent<SpringPanel>();
			if (bar_sp != null) {
				bar_sp.enabled = false;
			}
		}
	}

	/// <summary>
	/// Folding keeps the first two actions. With more than two it offers unfold; otherwise it shows
	/// the disabled unfold tab.
	/// </summary>
	private void SetFoldStatus(bool is_fold)
	{
		if (is_fold) {
			bool can_unfold = m_action_list.Count > 2;
			if (can_unfold) {
				m_action_list.RemoveRange (2, m_action_list.Count - 2);
				m_ui_container ["progress_btn_root"]["unfold_btn"].SetTab ();
			}
			else {
				m_ui_container ["progress_btn_root"]["cant_unfold_btn"].SetTab ();
			}
		}
		else {
			m_ui_container ["progress_btn_root"]["fold_btn"].SetTab ();
		}
	}

	/// <summary>
	/// Rebuilds the progress panel from acs_dic, which must hold categories 1, 2 and 3. The chosen
	/// category's actions are copied into a new m_action_list, the other tabs show free or help
	/// pulses, and every tab shows its count. Then rows are pooled, filled and timed, or the empty
	/// start tab is shown.
	/// </summary>
	private void HandleProgressStatus(Hashtable map, bool clear_confirm = true)
	{
		CancelInvoke ("RefreshProgressTimeLeft");
		if (clear_confirm) {
			m_confirm_list.Clear ();
		}
		// 对不同状态 action_num设置
		Dictionary<int, ActionCateoryStatus> acs_dic = (Dictionary<int, ActionCateoryStatus>)map["acs_dic"];
		bool is_fold = (bool)map["is_fold"];
		int cateory = (int)map["cateory"];
		// Defaults to true, which resets the scroll position.
		bool is_click = true;
		if (map.ContainsKey ("is_click")) {
			is_click = (bool)map ["is_click"];
		}
		bool should_chg_status = false;
		for (int i = 1; i < 4; i ++) {
			ActionCateoryStatus acs = acs_dic[i];
			string cateory_button_str = CateoryToString (i);
			UITransform ui_trans = m_ui_container ["progress_btn_root"][cateory_button_str];
			if (i == cateory) {
				// A new list, so the one kept by IsChanged is not cut by the fold below.
				m_action_list = new List<ActionDetail>();
				foreach (ActionDetail ad in acs.m_action_list) {
					m_action_list.Add (ad);
				}
				m_cateory_group.ClickObjectLabel (cateory_button_str);
				ui_trans ["free_tween"].active = false;
				ui_trans ["help_tween"].active = false;
			}
			else {
				SetCateoryTween(ui_trans, acs);
			}

			m_ui_container ["progress_btn_root"][cateory_button_str]["num_sp_root"].active = acs.m_action_num > 0;
			m_ui_container ["progress_btn_root"][cateory_button_str]["num_sp_root"].text = acs.m_action_num.ToString();
		}
		// 若是折叠状态，处理折叠按钮
		SetFoldStatus (is_fold);
		if (m_action_list.Count > 0) {
			m_ui_container ["main_progress_group"]["start_progress"].active = false;
			m_ui_container ["main_progress_group"]["main_progress_panel"].active = true;

			// Must come after the fold, so that the compared list is the one actually shown.
			bool is_change = IsChanged();
			SetScorllViewStatus (is_click, is_change);

			// 重新排列
			// 排列 action
			m_action_obj.Instantiate (m_action_list.Count, ref m_action_trans_list, true);
			// Only ids not yet queued are added, so an action grows in once.
			long new_acion_id = ActionModel.GetNewActionId();
			if (new_acion_id > 0 && !m_new_action_id_list.Contains(new_acion_id))
			{
				m_new_action_id_list.Add(new_acion_id);
			}
			// Rows still tweening keep their scale so the grow animation is not cut off.
			for (int i = 0; i < m_action_list.Count; i ++) {
				// 当不在动画中，则赋值, 否则比较钱端有不一致的情况
				if (!DOTween.IsTweening (m_action_trans_list [i])) {
					m_action_trans_list [i].localScale = Vector3.one;
				}
				SetSliderValue (i);
				SetActionInfo (m_action_trans_list [i], i);
			}
			StopCoroutine("PlayActionProgressTween");
			StartCoroutine("PlayActionProgressTween");
			SetProgressBackgroundHeight (m_action_list.Count);
			// The countdown restarts once per redraw; it was cancelled at the top.
			InvokeRepeating ("RefreshProgressTimeLeft", 1, 1);
		}
		else {
			m_ui_container ["main_progress_group"]["main_progress_panel"].active = false;
			m_ui_container ["main_progress_group"]["start_progress"].active = true;
			SetStartProgressTab(cateory);
			Vector3 cur_pos = m_ui_container ["main_progress_group"]["start_pos"].transform.localPosition;
			m_ui_container ["main_progress_group"]["start_progress"].transform.localPosition = cur_pos;
			SetProgressBackgroundHeight ();
		}
		// Keeps the background aligned to the button strip, BTN_HEIGHT + 3.5 below it.
		UiUtil.SetWidgetUpDown (m_ui_container ["main_progress_bg"].transform, m_ui_container ["progress_btn_root"].transform, -(BTN_HEIGHT + 3.5f), true);
		MsgManager.Broadcast(MsgHelper.Action("event", "action_refresh_progress_status_over"), new Hashtable());
	}

	/// <summary>
	/// 播放主界面action的动画，scale变化、height
	/// </summary>
	/// <returns>The action progress tween.</returns>
	private IEnumerator PlayActionProgressTween()
	{
		// Squashes new rows to 10% height before waiting.
		for (int i = 0; i < m_action_list.Count; i++)
		{
			if (m_new_action_id_list.Contains(m_action_list[i].m_action_id))
			{
				Transform action_trans = m_action_trans_list[i];
				action_trans.localScale = new Vector3(1.0f, 0.1f, 1.0f);
			}
		}
		// Waits frame by frame until WindowManager reports no full window above the promotion.
		while(!WindowManager.IsNoFullWindowBeyondIap())
		{
			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; i < m_action_list.Count; i++)
		{
			if (m_new_action_id_list.Contains(m_action_list[i].m_action_id))
			{
				Transform action_trans = m_action_trans_list[i];
				if (!DOTween.IsTweening(m_action_trans_list[i]) && action_trans.localScale != Vector3.one)
				{
					// Grows each row to full height over 0.1 s. On completion it toggles the row
					// to refresh it and removes the id read from the row's name, since rows may
					// have been reused during the wait.
					action_trans.DOScaleY(1f, 0.1f).SetEase(Ease.InSine).OnComplete(() => {
						m_ui_container[action_trans].selfActive = false;
						m_ui_container[action_trans].selfActive = true;
						List<string> action_param = Util.GetParamList(action_trans.name);
						long remove_id = long.Parse(action_param[0]);
						m_new_action_id_list.Remove(remove_id);
						action_trans.localScale = Vector3.one;
					});
				}
			}
		}
	}

	/// <summary>
	/// Empty-list tab for the category: build for 1 and any other value, train for 2 with a start
	/// button, and march for 3 without one.
	/// </summary>
	private void SetStartProgressTab(int cateory)
	{
		int icon_id;
		string tab_str;
		string btn_name;

		bool show_start_btn = MainModel.ShowStartBtn (cateory);
		if (cateory == 2) {
			icon_id = 7;
			tab_str = "train_tab";
			btn_name = "train_start_btn";
		}
		else if (cateory == 3) {
			icon_id = 7;
			tab_str = "march_tab";
			btn_name = "";
		}
		else {
			icon_id = 7;
			tab_str = "build_tab";
			btn_name = "build_start_btn";
		}
		m_ui_container ["start_progress"] [tab_str].SetTab ();
		m_ui_container ["start_progress"][tab_str]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ACTION_ICON, icon_id);
		if (!string.IsNullOrEmpty (btn_name)) {
			m_ui_container ["start_progress"][tab_str][btn_name].active = show_start_btn;
			m_ui_container ["start_progress"][tab_str][btn_name].icon = DataUtil.GetIconName (ICON_TYPE.ACTION_BUTTON_TYPE, 3);
		}
	}

	/// <summary>
	/// Height is SPRITE_HEIGHT per row plus BTN_HEIGHT, and stops at 6.5 rows past six. For
	/// example, 3 rows give 292, 8 rows give 572, and the empty state gives 132.
	/// </summary>
	private void SetProgressBackgroundHeight(int count = 1)
	{
		float decimal_count = count;
		if (decimal_count > MAX_DISPLAY_NUM) {
			decimal_count = MAX_DISPLAY_NUM + 0.5f;
		}
		Vector2 temp = m_ui_container ["main_progress_bg"].tex_size;
		temp.y = SPRITE_HEIGHT * decimal_count + BTN_HEIGHT;
		m_ui_container ["main_progress_bg"].tex_size = temp;
	}

	/// <summary>
	/// Each second it updates the bars and labels. It stops itself when the list is empty or the
	/// panel hidden.
	/// </summary>
	private void RefreshProgressTimeLeft ()
	{
		if (m_action_list.Count == 0 || !m_ui_container["main_progress_panel"].active  ) {
			CancelInvoke ("RefreshProgressTimeLeft");
			return;
		}

		long action_time_left;
		bool refresh_request = false;

		for (int i = 0; i < m_action_list.Count; i ++) {
			ActionDetail ad = m_action_list[i];
			action_time_left = ad.m_time_end - TimerManager.GameTime();
			// An ended action stops the timer and asks for a full redraw, which rebuilds the rows.
			if (action_time_left <= 0)
			{
				CancelInvoke("RefreshProgressTimeLeft");
				MsgManager.Broadcast (MsgHelper.Action("Main", "action_refresh_progress_status"), null);
				return;
			}
			// A free-speed-up action inside the free window whose free tab is not shown yet also
			// forces a redraw, so that its button changes.
			if (ActionModel.ActionCanFreeSpeedUp (ad.m_action_type) && !m_ui_container [m_action_trans_list [i]] ["free_type"].active && action_time_left <= DataUtil.GetFreeInstantTime()) {
				refresh_request = true;
			} 
			SetSliderValue(i);
			SetTimeLeftLable(m_action_trans_list [i], ad);
		}
		if (refresh_request) {
			CancelInvoke ("RefreshProgressTimeLeft");
			MsgManager.Broadcast (MsgHelper.Action("Main", "action_refresh_progress_status"), null);
		}
	}

	private void SetSliderValue(int i)
	{
		ActionDetail action = m_action_list [i];
		// Paused actions and march-fake statuses show a full bar.
		if (ActionModel.IsMarchFakeStatus (action.m_action_status) || m_action_list[i].m_action_status == (int)ACTION_STATUS.TARIN_PAUSED || m_action_list[i].m_action_status == (int)ACTION_STATUS.BUILDING_PAUSE) {
			m_ui_container [m_action_trans_list [i]] ["progress"].sliderValue = 1;
		}
		else {
			long action_time_left = action.m_time_end - TimerManager.GameTime();
			// Otherwise the bar shows elapsed time over total cost. For example, a cost of 600
			// with 150 left gives 0.75.
			m_ui_container [m_action_trans_list [i]] ["progress"].sliderValue = (m_action_list [i].m_time_cost - action_time_left * 1f) / m_action_list [i].m_time_cost;
		}
	}

	private void view_update_user_info(Hashtable map)
	{
		PlayerDetail player = (PlayerDetail)map["user"];
		float progress;
		// The experience bar is full at the top level or when the next level needs 0, which also
		// avoids dividing by zero. Otherwise it is current over next, so 300 of 1200 gives 0.25.
		if (player.m_next_level_exp == 0 || player.m_level == player.m_top_level) {
			progress = 1;
		}
		else {
			progress = player.m_cur_level_exp * 1.0f / player.m_next_level_exp;
		}

		m_ui_container["hero_info_root"]["lv_lb"].text = player.m_level.ToString();
		m_ui_container["hero_info_root"]["hero_icon"].icon = DataUtil.GetIconName(ICON_TYPE.HERO_MAIN, player.m_player_icon_id);
		bool has_remian_point = (bool)map["has_remain_point"];
		m_ui_container ["hero_info_root"]["skill_anim"].active = has_remian_point;

		// force
		m_ui_container ["city_map_root"]["force_lb"].text = Util.LongValueToCommaString (player.m_force);

		// vip
		if (VipModel.IsVipActive(player))
		{
			m_ui_container ["vip_root"]["active_vip_status"].SetTab();
		}
		else
		{
			m_ui_container ["vip_root"]["inactive_vip_status"].SetTab();
		}

		// player_info
		m_ui_container["hero_info_root"]["normal_progress_bar"].active = true;
		m_ui_container ["hero_info_root"]["normal_progress_bar"].sliderValue = progress;

		// resource
		UpdateResourceBar ();

		m_ui_container["vip_root"]["vip_lv_desc"].text = DocmData.GetEscLabel(12004, player.m_vip_level.ToString());
	}

	/// <summary>
	/// Sets the icons of the five resource slots, 0 to 4.
	/// </summary>
	private void UpdateResourceBar(bool force = false)
	{
		for (int i = 0; i <= 4; i ++) {
            m_ui_container["resource_info_root"]["[" + i + "]resouce_item"]["sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, i);
		}
	}

	private IEnumerator view_update_gems(Hashtable map)
	{
		int gems = (int)map ["gems"]; 
		// Waits for queued gem animations to finish so their counting is not overwritten.
		while (m_gem_coroutine_list.Count > 0) {
			yield return new WaitForEndOfFrame();
		}
		m_ui_container ["gems_info_root"]["gem_num_lb"].text = Util.LongValueToCommaString(gems);
	}

	private void RefreshMysteryBoxTimeLeft()
	{
		if (!m_ui_container ["mystery_gift_root"].active) {
			CancelInvoke ("RefreshMysteryBoxTimeLeft");
			return;
		}
		long time_left = m_mystery_gift.m_end_time - TimerManager.GameTime();
		// Counts down while the gift is waiting. When its status changes or time runs out, it
		// stops and shows the ready box.
		if (m_mystery_gift.m_status == 0 && time_left >= 0) {
			m_ui_container ["mystery_gift_root"]["gift_box_ready"].active = false;
			m_ui_container ["mystery_gift_root"]["gift_box_waiting"].active = true;
			m_ui_container ["mystery_gift_root"]["gift_box_waiting"]["gift_time_left_lb"].text = Util.SecToDHMS((int)time_left);
		}
		else {
			CancelInvoke ("RefreshMysteryBoxTimeLeft");
			ResourceManager.LoadAnimation(m_ui_container ["mystery_gift_root"]["gift_box_ready"].transform, "animation/ui-mystery gift-box");
			m_ui_container ["mystery_gift_root"]["gift_box_ready"].active = true;
			m_ui_container ["mystery_gift_root"]["gift_box_waiting"].active = false;
		}
	}

	/// <summary>
	/// Every 2 s writes the owned amounts for slots 0 to 4 from UserData.
	/// </summary>
	private void RefreshResource()
	{
		if (!m_ui_container["resource_info_root"].active ) {
			CancelInvoke ("RefreshResource");
		}

		m_resource_list = UserData.GetResoureList();
		
		// An empty list is skipped. Any other list must hold at least five resources.
		if(m_resource_list.Count==0){
			return;
		}
		for (int i = 0; i <= 4; i ++) {
			UITransform ui_trans = m_ui_container ["resource_info_root"]["[" + i + "]resouce_item"];
			m_ui_container ["resource_info_root"]["[" + i + "]resouce_item"] ["anim_lb"].active = false;
			Resource resource = m_resource_list [i];
			if(resource.m_is_unlock){
				// Only ids 0 and 1 are checked for upkeep above production.
				if (i == 0 || i == 1) {
					if(ResourceModel.GetTotalUpkeep(i) > ResourceModel.GetTotalProduction(i)){
						m_resource_cur_status_list[i] = true;
					}
					else
					{
						m_resource_cur_status_list[i] = false;
						UiUtil.SetLabelStyle(ui_trans.transform, LabelStyle.Yellow20B);
					}
				}
				ui_trans.text = Util.LongValueToString (m_resource_list[i].m_own, 1);
				// A changed flag restarts ChangeResourceColor and is remembered.
				if (m_resource_last_status_list[i] != m_resource_cur_status_list[i]) {
					StopCoroutine("ChangeResourceColor");
					StartCoroutine("ChangeResourceColor");
					m_resource_last_status_list[i] = m_resource_cur_status_list[i];
				}
			}
		}
	}

	/// <summary>
	/// Blinks ids 1 and 0 every 1.5 s between a red style and yellow. The flagged one uses
	/// Red20BLACK and the other Red20BLACK_O. It runs until stopped by name.
	/// </summary>
	private IEnumerator ChangeResourceColor()
	{
		int[] resource_ids = new int[2]{1, 0};
		while (true) {
			foreach (int id in resource_ids) {
				Transform trans = m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"].transform;
				UiUtil.SetLabelStyle (trans, m_resource_cur_status_list [id] ? LabelStyle.Red20BLACK : LabelStyle.Red20BLACK_O);
			}
			yield return new WaitForSeconds(1.5f);

			foreach (int id in resource_ids) {
				Transform trans = m_ui_container["resource_info_root"]["[" + id + "]resouce_item"].transform;
				UiUtil.SetLabelStyle (trans, LabelStyle.Yellow20B);
			}
			yield return new WaitForSeconds(1.5f);
		}
	}
	
	private void UpdateGameTime()
	{
		if (!m_trans.gameObject.activeSelf)
		{
			CancelInvoke ("UpdateGameTime");
			return;
		}
		long cur_time = TimerManager.GameTime();
		m_ui_container ["chat_root"]["world_chat_time"].text = Util.SecTo24HM(cur_time);
		m_ui_container ["chat_root"]["al_chat_time"].text = Util.SecTo24HM(cur_time);
	}
	/// <summary>
	/// Hides the box once the end time has passed; otherwise it shows the time left.
	/// </summary>
	private void RefreshIapPromoteTime()
	{
		if (!m_ui_container ["iap_promote_box"].active) {
			CancelInvoke ("RefreshIapPromoteTime");
		}
		long cur_time = TimerManager.GameTime();
		long end_time = m_iap_promote_end_time;
		long time_left = end_time - cur_time;
		if (time_left < 0) {
			CancelInvoke("RefreshIapPromoteTime");
			m_ui_container ["iap_promote_box"].active = false;
		}
		else {
			m_ui_container ["iap_promote_box"]["time_left_root"].text = Util.SecToDHMS((int)time_left);
		}
	}

	private bool ShowDistanceArrow(Coord form, Coord to)
	{
		return true;
	}

	private void view_guide_begin(Hashtable map)
	{
		m_ui_container["editor_root"]["build_btn"].active = false;
		m_ui_container["editor_root"]["edit_btn"].active = false;
		m_ui_container["editor_root"]["clear_btn"].active = false;
		m_last_pos = -1;
	}


	private IEnumerator view_building_queue_status(Hashtable map)
	{
		int max_num = (int)map ["max_num"];
		int cur_num = (int)map ["cur_num"];
		m_ui_container ["first_queue_btn"]["first_queue_build_num_lb"].text = DocmData.GetEscLabel(8, cur_num.ToString() + "&" + max_num.ToString());
		yield break;
	}

	/// <summary>
	/// Dismisses the ad for the rest of this view's life.
	/// </summary>
	private void view_idfa_ad_btn(Hashtable hash_map)
	{
		m_hide_ad = true;
		m_ui_container ["idfa_ad_root"].active = false;
	}

	#endregion

	#region broadcast
	private IEnumerator view_medium_broadcast_update()
	{
		yield break;
	}

	/// <summary>
	/// Does nothing while a full window sits above Main or when no valid broadcast is left.
	/// </summary>
	private IEnumerator PlayMediumBroadcast()
	{
		// 页面判断
		if (!WindowManager.IsNoFullWindowBeyondMain ()) {
			yield break;
		}

		// Takes one medium broadcast and scrolls its label across the clip area.
		m_cur_medium_broadcast = BroadcastModel.GetOneMediumBroadcast ();
		if (!m_cur_medium_broadcast.m_valid) {
			yield break;
		}
		// Set before scrolling so that BroadcastCheck does not start a second one.
		m_is_broadcasting = true;
		m_ui_container ["medium_broadcast_root"].active = true;
		TweenPosition tween_pos = m_ui_container["medium_broadcast_root"]["broadcast_lb"].transform.GetComponent<TweenPosition>();
		Transform label_trans = m_ui_container["medium_broadcast_root"]["broadcast_lb"].transform;
		Vector3 label_pos = label_trans.localPosition;
		m_ui_container ["medium_broadcast_root"]["broadcast_lb"].text = m_cur_medium_broadcast.ToString();
		if (string.IsNullOrEmpty (m_cur_medium_broadcast.m_action)) {
			m_ui_container["medium_broadcast_root"]["medium_broadcast_arrow"].active = false;
		}
		else {
			m_ui_container["medium_broadcast_root"]["medium_broadcast_arrow"].active = true;
		}
		// Adds the tween if the label has none.
		if (tween_pos == null) {
			tween_pos = label_trans.gameObject.AddComponent<TweenPosition>();
		}

		float title_width = label_trans.GetComponent<UIWidget> ().localSize.x; 
		Transform panel_trans = m_ui_container ["medium_broadcast_root"]["broadcast_panel"].transform;
		UIPanel panel = panel_trans.GetComponent<UIPanel>();
		float clip_width = panel.finalClipRegion.z;
		// The label moves from (clip + width) / 2 to (clip − width) / 2. For example, a clip of
		// 600 and text 1000 wide move from 800 to −200.
		float pos_x = (clip_width + title_width) / 2;
		float to_pos_x = (clip_width - title_width) * 0.5f;
		tween_pos.from = new Vector3 (pos_x, label_pos.y, label_pos.z);
		tween_pos.to = new Vector3(to_pos_x, label_pos.y, label_pos.z);


		tween_pos.style = UITweener.Style.Once;
		// The scroll lasts basic factor 97 seconds.
		int duration = GameData.GetBasicFactor (97);
		tween_pos.duration = duration;
		tween_pos.eventReceiver = m_trans.gameObject;
		tween_pos.ResetToBeginning ();
		tween_pos.Play ();

		int stay_time;
		// The stay time is factor 98 when the broadcast has an action and 99 otherwise.
		if (!string.IsNullOrEmpty(m_cur_medium_broadcast.m_action)) {
			stay_time = GameData.GetBasicFactor (98);
		}
		else {
			stay_time = GameData.GetBasicFactor(99);
		}
		// m_is_broadcasting stays set for the scroll plus the stay time.
		yield return new WaitForSeconds(duration + stay_time);
		m_is_broadcasting = false;
	}

	/// <summary>
	/// Runs every second from view_open and stops once the window is inactive.
	/// </summary>
	private void BroadcastCheck()
	{
		if (!m_trans.gameObject.activeSelf)
		{
			CancelInvoke ("BroadcastCheck");
			return;
		}
		// 页面判断
		if (!m_is_broadcasting) {
			// Between broadcasts, one starts only when broadcasts are on,
			// BroadcastModel.GetBroadcastNum(0) is above zero and the map is not enlarged.
			// Otherwise the root is hidden.
			if (m_is_broadacast_turn_on && BroadcastModel.GetBroadcastNum (0) > 0 && !IsWorldMapMax()) {
				// 第一次播放时候进行判断
				if (!m_ui_container ["medium_broadcast_root"].transform.gameObject.activeSelf) {
					// Before the first broadcast, with the root still hidden, it also needs no
					// full window above Main and a valid broadcast peeked without removal. It then
					// plays the xiaolaba sound.
					if (!WindowManager.IsNoFullWindowBeyondMain ()) {
						return;
					}
					m_cur_medium_broadcast = BroadcastModel.GetOneMediumBroadcastNoDelete();
					if (!m_cur_medium_broadcast.m_valid) {
						return;
					}
					MusicManager.Play(Enum_Music.xiaolaba.ToString(), false);
				}
				StartCoroutine ("PlayMediumBroadcast");
			} else {
				m_ui_container ["medium_broadcast_root"].transform.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Waits in 5 s steps while the promotion window is open, and does nothing if a senior
	/// broadcast already shows.
	/// </summary>
	private IEnumerator view_senior_broadcast_update()
	{
		while (WindowManager.GetIapPromoteActive ()) {
			yield return new WaitForSeconds (5f);
		}
		Transform senior_broadcast_root = m_ui_container ["senior_broadcast_root"].transform;
		if (senior_broadcast_root.gameObject.activeSelf) {
			yield break;
		}
		m_cur_senior_broadcast = BroadcastModel.GetOneSeniorBroadcast ();
		if (!m_cur_senior_broadcast.m_valid) {
			yield break;
		}
		// Set while a senior broadcast shows; view_close and delay_close_broatcast clear it.
		BroadcastModel.broatcast_open = true;
		MusicManager.Play(Enum_Music.guangb.ToString(), false);
		// 选标签
		m_ui_container ["senior_broadcast_root"].active = true;
		TabGroupGameobject tab_group = m_ui_container ["senior_broadcast_root"]["level_status_root"].transform.GetComponent<TabGroupGameobject>();
		// m_sub_category picks the tab by index.
		Transform level_root = tab_group.m_tab [m_cur_senior_broadcast.m_sub_category];
		tab_group.SetTab (level_root); 
		IconCtrl.LoadIcon (m_ui_container ["senior_broadcast_root"]["level_status_root"]["province_status"]["decorate_line"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 55), false);
		IconCtrl.LoadIcon (m_ui_container ["senior_broadcast_root"]["level_status_root"]["throne_status"]["decorate_top"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 56), false);
		IconCtrl.LoadIcon (m_ui_container ["senior_broadcast_root"]["level_status_root"]["throne_status"]["decorate_bottom"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 57), false);
		m_ui_container [level_root]["content_lb"].text = m_cur_senior_broadcast.ToString ();
		m_ui_container [level_root]["title_lb"].text = m_cur_senior_broadcast.GetTitle ();
		Transform bg_tran = m_ui_container [level_root] ["senior_broadcast_bg"].transform;
		// The background takes taps only when there is an action to run.
		if (string.IsNullOrEmpty (m_cur_senior_broadcast.m_action)) {
			bg_tran.GetComponent<BoxCollider> ().enabled = false;
		} else {
			bg_tran.GetComponent<BoxCollider> ().enabled = true;
		}
		SetFade (m_ui_container ["senior_broadcast_root"].transform, true, 0.5f);
		// The broadcast stays for basic factor 100 seconds, or 5 when that factor is 0.
		int stay_time = GameData.GetBasicFactor (100);
		if (stay_time == 0) {
			stay_time = 5;
		}
		m_broadcast_view.UpdateView (true, false, true);
		// Depth 1000 keeps this camera above other UI.
		m_broadcast_view.GetCamera ().depth = 1000;
		m_ui_container ["senior_broadcast_root"] ["senior_broadcast_root_scroll_camera"].clickable = false;
		yield return new WaitForSeconds (stay_time);
		// Fades out over 3 s, then calls OnSeniorBroadFinished by name.
		SetFade (m_ui_container ["senior_broadcast_root"].transform, false, 3, "OnSeniorBroadFinished");
		CancelInvoke ("delay_close_broatcast");
		// Seven seconds later the open flag is cleared if the root has closed by then.
		Invoke("delay_close_broatcast", 7);
	}

	private void delay_close_broatcast ()
	{
		if (!m_ui_container["senior_broadcast_root"].active) {
			BroadcastModel.broatcast_open = false;
		}
	}

	/// <summary>
	/// Hides the root and asks the data layer for the next broadcast.
	/// </summary>
	private void OnSeniorBroadFinished()
	{
		m_ui_container["senior_broadcast_root"].transform.gameObject.SetActive(false);
		MsgManager.Broadcast ("data:action_broadcast_update", null);
	}

	private void view_medium_broadcast_bg(Hashtable hash_map)
	{
		BroadcastAction (m_cur_medium_broadcast);
	}

	private void view_senior_broadcast_bg(Hashtable hash_map)
	{
		BroadcastAction (m_cur_senior_broadcast);
	}

	/// <summary>
	/// Sends the broadcast's action message only when the broadcast is valid and has one.
	/// </summary>
	private void BroadcastAction(BroadcastBrief broadcast_brief)
	{
		if (broadcast_brief.m_valid && !string.IsNullOrEmpty (broadcast_brief.m_action)) {
			MsgManager.Broadcast (broadcast_brief.m_action, broadcast_brief.m_action_params);
		}
	}
	#endregion

	/// <summary>
	/// Reward type 1 animates gems and 3 a resource; other types do nothing.
	/// </summary>
	private void view_play_resource_anim(Hashtable hash_param)
	{
		Reward reward = (Reward)hash_param ["reward"];
		int gem = (int)hash_param ["gem"];
		if (reward.m_type == 1) {
			StartCoroutine (PlayGemsAddAnim (reward, gem));
		}
		else if (reward.m_type == 3) {
			StartCoroutine (PlayResourceAddAnim (reward));
		}
	}

	/// <summary>
	/// Runs a queued gem count-up. Each call takes a ticket and waits for EffectModel's tween to
	/// end.
	/// </summary>
	private IEnumerator PlayGemsAddAnim(Reward reward, int gem)
	{
		m_gem_anim_playing_count ++;
		int cur_gem_anim_count = m_gem_anim_playing_count;
		m_gem_coroutine_list.Add (cur_gem_anim_count);
		while (EffectModel.m_is_playing_tween) {
			yield return new WaitForEndOfFrame();
		}
		// Waits until its ticket is at the head of the queue, so count-ups run one at a time in
		// order.
		while (m_gem_coroutine_list[0] != cur_gem_anim_count) {
			yield return new WaitForEndOfFrame();
		}
		// Enlarges the label and counts from gem − m_num up to gem in steps of a tenth over 30
		// frames, never passing gem. For example, 50 gained to reach 200 shows 150, 155 … 200 by
		// the tenth frame; the ticket is removed at the end.
		int original = gem - reward.m_num;
		m_ui_container ["gems_info_root"]["gem_num_lb"].transform.DOScale (new Vector3(2f, 2f, 2f), 0.4f);
		yield return new WaitForSeconds(0.2f);
		float offset = reward.m_num / 10f;
		for (int i = 0; i < 30; i++) {
			original += (int)offset;
			original = System.Math.Min(original, gem);
			m_ui_container ["gems_info_root"] ["gem_num_lb"].text = Util.LongValueToCommaString(original);
			yield return new WaitForEndOfFrame();
		}
		m_ui_container ["gems_info_root"]["gem_num_lb"].transform.DOScale (Vector3.one, 0.4f);
		yield return new WaitForSeconds(0.2f);
		m_gem_coroutine_list.RemoveAt (0);
	}

	/// <summary>
	/// Floats "+amount" up 20 above resource slot m_id for 1 s, then hides it and puts it back.
	/// </summary>
	private IEnumerator PlayResourceAddAnim(Reward reward)
	{
		while (EffectModel.m_is_playing_tween) {
			yield return new WaitForEndOfFrame();
		}
		long id = reward.m_id;
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].alpha = 1;
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].active = true;
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].PlayTween (true, null);
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].text = "+" +  Util.LongValueToString(reward.m_num, 1);
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].active = true;
		Vector3 pos = m_ui_container["resource_info_root"] ["[" + id + "]resouce_item"]["anim_lb"].transform.localPosition;
		m_ui_container["resource_info_root"] ["[" + id + "]resouce_item"]["anim_lb"].transform.DOLocalMove(pos + Vector3.up * 20f, 1f);
		yield return new WaitForSeconds (1f);
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].active = false;
		m_ui_container ["resource_info_root"]["[" + id + "]resouce_item"]["anim_lb"].transform.localPosition = pos;
	}

	/// <summary>
	/// Sets every TweenAlpha under trans to run 0 to 1 over the given duration. It plays forward to
	/// show and backward to hide, and finished_callback is a method name called on this window's
	/// object.
	/// </summary>
	private void SetFade(Transform trans, bool forward = true, float duration = 3f, string finished_callback = null)
	{
		if (this.transform == null) {
			return;
		}
		TweenAlpha[] tas = trans.GetComponentsInChildren<TweenAlpha>(); 
		for (int i = 0, n = tas.Length; i < n; i++) {
			TweenAlpha ta = tas[i];
			ta.from = 0;
			ta.to = 1;
			ta.duration = duration;
			ta.eventReceiver = m_trans.gameObject;
			ta.callWhenFinished = finished_callback;
			ta.Play (forward);
		}
	}

	#region bounty
	/// <summary>
	/// The bounty icon appears only in the city scene.
	/// </summary>
	private void view_svr_bounty_update(Hashtable hash_param)
	{
		bool has_bounty = (bool)hash_param["has_bounty"];
        long next_refresh_time = (long)(hash_param["next_refresh_time"]);
		if (m_scene_type == 0) {
			m_ui_container ["bounty_info_root"].active = has_bounty;
		}
		else {
			m_ui_container ["bounty_info_root"].active = false;
		}
	}
    #endregion

    #region theme event
    /// <summary>
    /// Rebuilds the theme, alliance and kvk buttons.
    /// </summary>
    private void view_svr_theme_event_update(Hashtable hash_param)
	{
		CancelInvoke ("RefreshThemeEventTime");
		CancelInvoke ("SetThemeEventBtnFaded");
		ThemeEventStatusDetail event_status = (ThemeEventStatusDetail)hash_param ["status_detail"];
		ThemeEventStatusDetail ally_status = (ThemeEventStatusDetail)hash_param ["alliance_status_detail"];
		ThemeEventStatusDetail kvk_status = (ThemeEventStatusDetail)hash_param ["kvk_status_detail"];
		m_ui_container ["theme_event_root"].active = false;
		m_ui_container ["alliance_theme_event_root"].active = false;
		m_ui_container ["kvk_event_root"].active = false;
		m_theme_event_show_list.Clear ();

		bool has_building = (bool)hash_param ["has_building"];
		// Nothing shows without a building, on the server map, or when no event should display.
		if ((!event_status.m_should_display && !ally_status.m_should_display && !kvk_status.m_should_display) || !has_building || IsServerMap()) {
			m_theme_event_status = -1;
		}
		else {
			m_should_theme_event_btn_shrank = false;
			if (event_status.m_should_display) {
				m_theme_event_last_refresh_time = event_status.m_nearest_time;
				m_theme_event_show_list.Add(m_ui_container["theme_event_root"].transform);
				SetThemeEventBtnInfo (event_status, m_ui_container["theme_event_root"]);
			}
			if (ally_status.m_should_display) {
				m_alliance_theme_event_last_refresh_time = ally_status.m_nearest_time;
				m_theme_event_show_list.Add(m_ui_container["alliance_theme_event_root"].transform);
				SetThemeEventBtnInfo (ally_status, m_ui_container["alliance_theme_event_root"]);
			}
			if (kvk_status.m_should_display) {
				m_kvk_event_last_refresh_time = kvk_status.m_nearest_time;
				m_theme_event_show_list.Add(m_ui_container["kvk_event_root"].transform);
				SetThemeEventBtnInfo (kvk_status, m_ui_container["kvk_event_root"]);
			}

			// Buttons pulse when any event id differs from the ids stored in ThemeEventModel.
			// Those ids are updated at the end for the next call.
			if (event_status.m_event_id != ThemeEventModel.m_theme_event_id || ally_status.m_event_id != ThemeEventModel.m_alliance_theme_event_id || kvk_status.m_event_id != ThemeEventModel.m_kvk_event_id) {
				PlayThemeEventBtnTween();
			}

			// Countdowns and pulses are kept only while some event is starting or running.
			if (m_should_theme_event_btn_shrank) {
				InvokeRepeating ("RefreshThemeEventTime", 1, 1);
			}
			else {
				DestroyThemeEventBtnTween();
				CancelInvoke("RefreshThemeEventTime");
			}
			// The fade rotation restarts every 5 s.
			InvokeRepeating ("SetThemeEventBtnFaded", 0, 5f);
		}
		ThemeEventModel.m_theme_event_id = event_status.m_event_id;
		ThemeEventModel.m_alliance_theme_event_id = ally_status.m_event_id;
		ThemeEventModel.m_kvk_event_id = kvk_status.m_event_id;
	}

	/// <summary>
	/// Loads the icon by root name and shows the ended, starting or running state.
	/// m_theme_event_status keeps the last button's value, so with several buttons shown the kvk
	/// one wins.
	/// </summary>
	private void SetThemeEventBtnInfo(ThemeEventStatusDetail status_detail, UITransform trans)
	{
		trans.active = true;
		if (trans.transform.name == "theme_event_root") {
			IconCtrl.LoadIcon (trans ["bounty_sp"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 60), false);
		}
		else if(trans.transform.name == "alliance_theme_event_root"){
			IconCtrl.LoadIcon (trans ["bounty_sp"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 59), false);
		}
		else {
			IconCtrl.LoadIcon (trans ["bounty_sp"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 73), false);
		}
		if (status_detail.m_status == ThemeEventStatus.END) {
			trans ["end_tab_status"].SetTab ();
			trans ["time_desc"].active = false;
			m_theme_event_status = 2;
		}
		else if (status_detail.m_status == ThemeEventStatus.START_IN) {
			trans ["start_in_tab_status"].SetTab ();
			trans ["time_desc"].active = true;
			trans ["time_desc"].text = Util.SecToDHMS ((int)(status_detail.m_nearest_time - TimerManager.GameTime ()));
			m_theme_event_status = 0;
			m_should_theme_event_btn_shrank = true;
		}
		else if (status_detail.m_status == ThemeEventStatus.GOING) {
			trans ["end_in_tab_status"].SetTab ();
			trans ["time_desc"].active = true;
			trans ["time_desc"].text = Util.SecToDHMS ((int)(status_detail.m_nearest_time - TimerManager.GameTime ()));
			m_theme_event_status = 1;
			m_should_theme_event_btn_shrank = true;
		}
	}

	/// <summary>
	/// With one button it restores full alpha and stops; with none it just stops.
	/// </summary>
	private void SetThemeEventBtnFaded()
	{
		if (m_theme_event_show_list.Count <= 1) {
			if (m_theme_event_show_list.Count == 1) {
				UIPanel ui_panel = m_theme_event_show_list[0].GetComponent<UIPanel>();
				if (ui_panel != null) {
					ui_panel.alpha = 1;
				}
			}
			CancelInvoke ("SetThemeEventBtnFaded");
			return;
		}
		// With more buttons it fades the current one out and the next one in, wrapping around. For
		// example, with three buttons at index 2, button 2 fades out and button 0 fades in.
		if (m_faded_btn_index >= m_theme_event_show_list.Count) {
			m_faded_btn_index = 0;
		}
		SetFade (m_theme_event_show_list [m_faded_btn_index], false, 0.5f);
		m_faded_btn_index ++;
		if (m_faded_btn_index >= m_theme_event_show_list.Count) {
			m_faded_btn_index = 0;
		}
		SetFade (m_theme_event_show_list [m_faded_btn_index], true, 0.5f);
	}

	/// <summary>
	/// Reuses or adds a TweenScale that pulses between 1 and 1.1 every 0.8 s.
	/// </summary>
	private void CreateAndPlaytween(Transform trans)
	{
		TweenScale te = trans.gameObject.GetComponent<TweenScale>();
		if (te == null) {
			te = trans.gameObject.AddComponent<TweenScale>();
		}
		te.from = new Vector3(1, 1, 1);
		te.to = new Vector3(1.1f, 1.1f, 1.1f);
		te.duration = 0.8f;
		te.style = UITweener.Style.PingPong;
		te.Play(true);
	}

	/// <summary>
	/// Stops the pulses. With several buttons it opens the event list; with one it opens that
	/// event's window, chosen by the parent's name.
	/// </summary>
	public void view_theme_event_btn(Hashtable hash_param)
	{
		DestroyThemeEventBtnTween ();
		if (m_theme_event_show_list.Count > 1) {
			MsgManager.Broadcast (MsgHelper.Action ("Event", "action_open"), new Hashtable ());
		}
		else {
			Transform trans = (Transform)hash_param["button_click"];
			hash_param.Clear();
			// An ended event opens detail page 2, the status value itself, while kvk uses page 5
			// instead.
			if(m_theme_event_status == 2){
				hash_param.Add ("theme_detail_page", m_theme_event_status);
			}
			hash_param.Add("back_event_list", true);
			if (trans.parent.name == "theme_event_root") {
				MsgManager.Broadcast (MsgHelper.Action ("ThemeEvent", "action_open"), hash_param);
			}
			else {
				if(trans.parent.name == "kvk_event_root"){
					hash_param.Add("is_kvk_event", true);
					if(m_theme_event_status == 2){
						hash_param.Remove("theme_detail_page");
						hash_param.Add ("theme_detail_page", 5);
					}
				}
				MsgManager.Broadcast (MsgHelper.Action ("AllianceThemeEvent", "action_open"), hash_param);
			}
		}
		
	}

	/// <summary>
	/// Updates each visible countdown. At zero it pulses the buttons and asks for a fresh update,
	/// which restarts this timer.
	/// </summary>
	private void RefreshThemeEventTime()
	{
		if (!m_ui_container ["theme_event_root"] ["time_desc"].active && !m_ui_container ["alliance_theme_event_root"] ["time_desc"].active && !m_ui_container ["kvk_event_root"] ["time_desc"].active) {
			CancelInvoke("RefreshThemeEventTime");
			return;
		}
		if (m_ui_container ["theme_event_root"] ["time_desc"].active) {
			long time = m_theme_event_last_refresh_time - TimerManager.GameTime ();
			if (time > 0) {
				m_ui_container ["theme_event_root"] ["time_desc"].text = Util.SecToDHMS((int)time);
			}
			else {
				PlayThemeEventBtnTween();
				MsgManager.Broadcast (MsgHelper.Action ("Main", "action_svr_theme_event_update"), null);
			}
		}
		if (m_ui_container ["alliance_theme_event_root"] ["time_desc"].active) {
			long time = m_alliance_theme_event_last_refresh_time - TimerManager.GameTime ();
			if (time > 0) {
				m_ui_container ["alliance_theme_event_root"] ["time_desc"].text = Util.SecToDHMS((int)time);
			}
			else {
				PlayThemeEventBtnTween();
				MsgManager.Broadcast (MsgHelper.Action ("Main", "action_svr_theme_event_update"), null);
			}
		}
		if (m_ui_container ["kvk_event_root"] ["time_desc"].active) {
			long time = m_kvk_event_last_refresh_time - TimerManager.GameTime ();
			if (time > 0) {
				m_ui_container ["kvk_event_root"] ["time_desc"].text = Util.SecToDHMS((int)time);
			}
			else {
				PlayThemeEventBtnTween();
				MsgManager.Broadcast (MsgHelper.Action ("Main", "action_svr_theme_event_update"), null);
			}
		}
	}

	/// <summary>
	/// Pulses the theme_event_btn of every shown root.
	/// </summary>
	private void PlayThemeEventBtnTween()
	{
		foreach (Transform trans in m_theme_event_show_list) {
			CreateAndPlaytween(m_ui_container[trans]["theme_event_btn"].transform);
		}
	}

	/// <summary>
	/// Destroys the first TweenScale under each shown root, which stops its pulse.
	/// </summary>
	private void DestroyThemeEventBtnTween()
	{
		foreach (Transform trans in m_theme_event_show_list) {
			TweenScale te = trans.gameObject.GetComponentInChildren<TweenScale>();
			if (te != null) {
				Object.Destroy(te);
			}
		}
	}

	/// <summary>
	/// Pulses when the last status is not ended and the alliance button shows.
	/// </summary>
	private void view_refresh_theme_btn_status(Hashtable hash_param)
	{
		if (m_theme_event_status != 2 && m_ui_container["alliance_theme_event_root"].active) {
			PlayThemeEventBtnTween();
		}
	}
    #endregion
}
