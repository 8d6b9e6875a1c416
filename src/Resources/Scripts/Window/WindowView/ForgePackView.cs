/*
 * Drives a two-page equipment window: a grid of the player's equipment filtered by slot type, and
 * a detail page for one item. Data arrives in Hashtables passed to the public view_* handlers, and
 * view_open chooses the starting page by broadcasting the matching action. On the pack page, a tab
 * setter clears the soul-equipment map and sizes the dynamic grid, which calls SetEquipPackItem
 * for each cell and records every timed soul item it draws. A once-per-second InvokeRepeating
 * timer counts those items down and asks for a refresh when one expires. The detail page fills the
 * info block, the crystal slots and a chained buff list, and runs its own per-second countdown
 * that broadcasts the back action on expiry; each timer cancels itself once its page is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgePackView : WindowBaseView
{
	/// <summary>
	/// Holds the two page roots; SetTab switches between them by name.
	/// </summary>
	private TabGroup m_forge_pack_tab_group = new TabGroup();
	/// <summary>
	/// The six type buttons are added in view_init in this order: all, head, chest, leg, weapon,
	/// widget. LastClickObj is compared with all_tab_btn to choose the grid sizing and cell rules.
	/// </summary>
	private ButtonGroup m_equip_type_btn_group = new ButtonGroup();

	private UIPlayTween m_play_tween;
	private InstantianObjList m_equip_pack_list_panel_inst = new InstantianObjList();
	private InstantianObjList m_equip_buff_list_panel_inst = new InstantianObjList();

	/// <summary>
	/// Captured once in view_init so the detail page can put the buff list back after a
	/// captured-dragon banner has pushed it down.
	/// </summary>
	private Vector3 m_equip_buff_list_top_left_pos;

	private int m_page_status;
	private int m_cur_equip_pos;
	private List<SvrEquipment> m_svr_equip_list = new List<SvrEquipment>();
	/// <summary>
	/// Number of real cells in the "all" tab; cell indexes at or above it are drawn as unlock cells
	/// there.
	/// </summary>
	private int m_equip_gride_limit;
	/// <summary>
	/// Cell count used for the slot-type tabs, computed in SetEquipPackList and read by
	/// SetEquipPackItem to decide which cells to hide.
	/// </summary>
	private int m_equip_empty_limit;
	private int m_equip_gride_cost;
	/// <summary>
	/// Maps each grid cell to the soul item drawn in it, if that item has a running timer. Tab
	/// setters replace it with a new map, SetEquipPackItem fills it, and UpdateForgePackPage reads
	/// it each second.
	/// </summary>
	private Dictionary<Transform, SvrEquipment> m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
	/// <summary>
	/// Last cell that received an item or empty-slot layout, so an unlock cell can be placed
	/// directly below it.
	/// </summary>
	private Transform last_item_trans;
	/// <summary>
	/// Compared with each item's m_svr_equip_id to light select_item_bg; the starting value of -1
	/// matches no item.
	/// </summary>
	private long m_cur_select_svr_equip_id = -1;

	private SvrEquipment m_svr_equip = default(SvrEquipment);
	/// <summary>
	/// Read only by SetEquipBuffItem, by cell index.
	/// </summary>
	private List<EquipBuffBrief> m_svr_equip_buff_list = new List<EquipBuffBrief>();


	public override void view_init(Hashtable hash_param)
	{
		// The base init runs first, and the container lookups below depend on the roots listed in
		// needAddWidgetObj being prepared.
		base.view_init(hash_param);

		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

		m_forge_pack_tab_group.AddTab(m_ui_container["forge_pack_page"].transform);
		m_forge_pack_tab_group.AddTab(m_ui_container["forge_equip_details_page"].transform);
		// The pack grid is dynamic: cells are drawn through SetEquipPackItem instead of being
		// filled here. The 4 in these arguments matches the multiple of 4 that SetEquipPackList
		// rounds the slot-tab cell count up to.
		m_equip_pack_list_panel_inst.Init(m_ui_container["equip_pack_list_panel"].transform, m_ui_container["equip_pack_list_root"].transform, null, 236, 184, 4, InstantianObjList.ScrollDirection.Vertical);
		m_equip_pack_list_panel_inst.SetDynamic(SetEquipPackItem);

		// Template index 0 is a title row and index 1 is a buff line; SetEquipBuffList picks rows
		// by these indexes when it calls GopInstantiate.
		List<InstantianObjList.Item> item_array = new List<InstantianObjList.Item>();
		item_array.Add(new InstantianObjList.Item {
			m_name = "equip_buff_title_item",
			m_line_num = 1
		});
		item_array.Add(new InstantianObjList.Item {
			m_name = "equip_buff_list_item",
			m_line_num = 1
		});

		m_equip_buff_list_panel_inst.Init(m_ui_container["equip_buff_list_panel"].transform, m_ui_container["equip_buff_list_root"].transform, item_array, InstantianObjList.ScrollDirection.Vertical);
		// Saved before any detail page is shown, so it is the unshifted position.
		m_equip_buff_list_top_left_pos = m_ui_container["equip_buff_list_panel"]["top_left"].transform.localPosition;

		m_equip_type_btn_group.InitGroup();
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["all_tab_btn"].transform);
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["head_tab_btn"].transform);
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["chest_tab_btn"].transform);
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["leg_tab_btn"].transform);
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["weapon_tab_btn"].transform);
		m_equip_type_btn_group.AddButtonInGroup(m_ui_container["forge_pack_page"]["widget_tab_btn"].transform);
	}


	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);

		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
		// page_status must be present as a boxed int. 0 opens the pack page, 1 opens the details
		// page, and any other value broadcasts nothing, leaving the page content as it was.
		int m_page_status = (int)hash_param["page_status"];

		switch (m_page_status) {
		case 0:
			MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_pack_page"), hash_param);
			break;
		case 1:
			MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_equip_details_page"), hash_param);
			break;
		}
		yield break;
	}


	public override IEnumerator view_close(Hashtable hash_param)
	{
		// The collider returned by SetClickable is switched back on when one is returned.
		BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
		if (max_box_collider != null) {
			max_box_collider.enabled = true;
		}

		// With a tween the window closes by playing it in reverse; without one the container is
		// hidden at once.
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}


	public void view_forge_pack_page(Hashtable hash_param)
	{
		SetForgePackPage(hash_param);
	}


	private void SetForgePackPage(Hashtable hash_param)
	{
		// Cancelling before InvokeRepeating at the end keeps repeated calls from stacking several
		// per-second timers.
		CancelInvoke("UpdateForgePackPage");

		// Optional: when the key is absent, the previous selection stays highlighted.
		if (hash_param.ContainsKey("cur_select_svr_equip_id")) {
			m_cur_select_svr_equip_id = (long)hash_param["cur_select_svr_equip_id"];
		}

		m_forge_pack_tab_group.SetTab("forge_pack_page");
		// svr_equip_list, cur_equip_pos, equip_gride_limit and equip_gride_cost are required; a
		// missing int entry throws when unboxed.
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_equip_gride_limit = (int)hash_param["equip_gride_limit"];
		m_equip_gride_cost = (int)hash_param["equip_gride_cost"];

		bool re_pos = true;
		// re_pos defaults to true and is passed down to SetLayerMaxIdx. Contains and ContainsKey
		// behave the same on a Hashtable.
		if (hash_param.Contains("re_pos")) {
			re_pos = (bool)hash_param["re_pos"];
		}

		m_ui_container["forge_pack_page"]["window_top_root"]["title"].text = DocmData.GetLabel(49208);

		// This must run after m_svr_equip_list and m_equip_gride_limit are stored, because the tab
		// setter sizes the grid from them.
		SetEquipTypeBtnGroup(m_cur_equip_pos, re_pos);


		// A missing is_filter_on counts as off, so the label shows 49378 in white; on shows 49377
		// in green.
		bool is_filter_on = false;
		if (hash_param.ContainsKey("is_filter_on")) {
			is_filter_on = (bool)hash_param["is_filter_on"];
		}

		if (is_filter_on) {
			m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel(49377);
			m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.Green24N;
		} else {
			m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel(49378);
			m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.White24N;
		}

		// The first tick comes one second after the page is built, and it repeats every second
		// until cancelled.
		InvokeRepeating("UpdateForgePackPage", 1.0f, 1.0f);
	}

	private void UpdateForgePackPage()
	{
		// Stops the timer once the pack page is hidden, for example after switching to the details
		// page, so countdowns do not write to hidden cells.
		if (!m_ui_container["forge_pack_page"].active) {
			CancelInvoke("UpdateForgePackPage");
			return;
		}

		// For each tracked soul item, the remaining time is its end time minus the game time. For
		// example, an end time of 1000 at game time 940 shows SecToHMS(60).
		foreach (Transform trans in m_weared_soul_equips.Keys) {
			SvrEquipment svr_equip = m_weared_soul_equips[trans];
			long time_left = (long)svr_equip.m_end_time - TimerManager.GameTime();

			// When any item reaches zero, the timer stops and a pack-page refresh is requested
			// with only cur_equip_pos. The method returns right away, so no further cells from the
			// old map are updated.
			if (time_left <= 0) {

				CancelInvoke("UpdateForgePackPage");

				Hashtable hash = new Hashtable();
				hash.Add("cur_equip_pos", m_cur_equip_pos);
				MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_pack_page"), hash);

				return;
			} else {
				m_ui_container[trans]["soul_status"]["time_left_desc"].text = Util.SecToHMS((int)time_left);
			}
		}
	}

	private void SetEquipTypeBtnGroup(int btn_status, bool re_pos = true)
	{
		// Dispatches on the EquipTypeStatus value. A value matching none of the cases changes
		// neither the tab highlight nor the grid.
		switch (btn_status) {
		case (int)EquipTypeStatus.All:
			SetAllTabBtn(re_pos);
			break;
		case (int)EquipTypeStatus.Head:
			SetHeadTabBtn(re_pos);
			break;
		case (int)EquipTypeStatus.Chest:
			SetChestTabBtn(re_pos);
			break;
		case (int)EquipTypeStatus.Leg:
			SetLegTabBtn(re_pos);
			break;
		case (int)EquipTypeStatus.Weapon:
			SetWeaponTabBtn(re_pos);
			break;
		case (int)EquipTypeStatus.Widget:
			SetWidgetTabBtn(re_pos);
			break;
		}
	}


	public void view_all_tab_btn(Hashtable hash_param)
	{
		// All six tab handlers do the same thing: the tab shown comes from cur_equip_pos in the
		// payload, not from which handler was called. The payload must carry both cur_equip_pos
		// and svr_equip_list.
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	private void SetAllTabBtn(bool re_pos = true)
	{
		// ClickOnObject runs before SetEquipPackList because the grid sizing checks LastClickObj
		// to tell the "all" tab from the slot tabs.
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["all_tab_btn"].transform);
		// Placeholder text for the no-equipment state; the "all" tab uses label 49345 and every
		// slot tab uses 49277.
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49345);

		// A new map is created so that timed items from the previous tab's cells stop being
		// counted down. SetEquipPackItem fills it again as cells are drawn.
		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	public void view_head_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	private void SetHeadTabBtn(bool re_pos = true)
	{
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["head_tab_btn"].transform);
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49277);

		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	public void view_chest_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	private void SetChestTabBtn(bool re_pos = true)
	{
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["chest_tab_btn"].transform);
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49277);

		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	private void SetEquipPackList(bool re_pos = true)
	{
		// There are three states. If the player owns no equipment, the placeholder keeps the text
		// set by the tab setter. If the player owns equipment but this filtered list is empty,
		// label 49282 is shown. Otherwise the grid is shown.
		if (EquipmentModel.GetUserEquipCount() > 0) {
			if (m_svr_equip_list.Count > 0) {
				m_ui_container["equip_pack_list_panel"].active = true;
				m_ui_container["no_equip_pack_list_status"].active = false;

				if (m_equip_type_btn_group.LastClickObj() == m_ui_container["forge_pack_page"]["all_tab_btn"].transform) {
					// The "all" tab always shows m_equip_gride_limit cells, however many items the
					// list holds.
					m_equip_pack_list_panel_inst.SetLayerMaxIdx(m_equip_gride_limit, re_pos, false); // 实际格子数量
				} else {
					m_equip_empty_limit = 0;
					if (m_svr_equip_list.Count > 0) {
						// Slot tabs show at least 28 cells, and above that the count is rounded up
						// to a multiple of 4. For example, 10 items give 28, 28 give 28, and 30
						// give (33 / 4) * 4 = 32. The inner Count check repeats the outer one, so
						// the 0 fallback is not reached here.
						m_equip_empty_limit = (m_svr_equip_list.Count <= 28) ? 28 : ((m_svr_equip_list.Count + 3) / 4) * 4; // 向上取整
					}
					m_equip_pack_list_panel_inst.SetLayerMaxIdx(m_equip_empty_limit, re_pos, false);
				}

			} else {
				m_ui_container["equip_pack_list_panel"].active = false;
				m_ui_container["no_equip_pack_list_status"].active = true;
				m_ui_container["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49282);
			}
		} else {
			m_ui_container["equip_pack_list_panel"].active = false;
			m_ui_container["no_equip_pack_list_status"].active = true;
		}
	}


	public void view_leg_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	private void SetLegTabBtn(bool re_pos = true)
	{
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["leg_tab_btn"].transform);
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49277);

		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	public void view_weapon_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	public void view_refresh_page(Hashtable hash_param)
	{
		// Rebuilds the current tab and filter label together.
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);

		// Unlike SetForgePackPage, is_filter_on is required here; unboxing a missing entry as bool
		// throws.
		bool is_filter_on = (bool)hash_param["is_filter_on"];
		if (is_filter_on) {
			m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel(49377);
			m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.Green24N;
		} else {
			m_ui_container["scroll_filter_root"]["filter_status_desc"].text = DocmData.GetLabel(49378);
			m_ui_container["scroll_filter_root"]["filter_status_desc"].labelStyle = LabelStyle.White24N;
		}
	}


	private void SetWeaponTabBtn(bool re_pos = true)
	{
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["weapon_tab_btn"].transform);
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49277);

		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	public void view_widget_tab_btn(Hashtable hash_param)
	{
		m_cur_equip_pos = (int)hash_param["cur_equip_pos"];
		m_svr_equip_list = (List<SvrEquipment>)hash_param["svr_equip_list"];
		SetEquipTypeBtnGroup(m_cur_equip_pos);
	}


	private void SetWidgetTabBtn(bool re_pos = true)
	{
		m_equip_type_btn_group.ClickOnObject(m_ui_container["forge_pack_page"]["widget_tab_btn"].transform);
		m_ui_container["content"]["equip_pack_tab_status"]["no_equip_pack_list_status"]["no_equip_desc"].text = DocmData.GetLabel(49277);

		m_weared_soul_equips = new Dictionary<Transform, SvrEquipment>();
		SetEquipPackList(re_pos);
	}


	public void view__d_equip_pack_item(Hashtable hash_param)
	{
		// Requires cur_select_svr_equip_id. The grid is rebuilt with re_pos false so the
		// select_item_bg highlight moves to the new item.
		m_cur_select_svr_equip_id = (long)hash_param["cur_select_svr_equip_id"];
		SetEquipPackList(false);
	}


	private void SetEquipPackItem(Transform trans, int index)
	{
		// Each cell index falls into one of three cases. Below the tab's cell limit and below the
		// list length, the cell shows an item. Below the limit but past the list, it is an empty
		// slot. At or above the limit, it is an unlock cell in the "all" tab and hidden in slot
		// tabs. For example, with a limit of 40 and 35 items, cells 0 to 34 show items, cells 35
		// to 39 are empty, and cells from 40 on are unlock cells.
		bool has_equip_status = true;
		if (m_equip_type_btn_group.LastClickObj() == m_ui_container["forge_pack_page"]["all_tab_btn"].transform) {
			if (index >= m_equip_gride_limit) {
				has_equip_status = false;
			}
		} else {
			if (index >= m_equip_empty_limit) {
				has_equip_status = false;
			}
		}

		if (has_equip_status) {
			if (index < m_svr_equip_list.Count) {
				SvrEquipment svr_equip = m_svr_equip_list[index];
				// The cell's transform name carries the item's server id in front of
				// "equip_pack_item"; empty cells carry -1 instead.
				m_ui_container[trans].transform.name = (Util.AddParam(svr_equip.m_svr_equip_id) + "equip_pack_item");

				m_ui_container[trans]["no_equip_status"].active = false;
				m_ui_container[trans]["has_equip_status"].active = true;
				Transform has_equip_status_trans = m_ui_container[trans]["has_equip_status"].transform;

				m_ui_container[has_equip_status_trans]["icon"].icon = svr_equip.m_baisc.m_icon_name;
				m_ui_container[has_equip_status_trans]["quality_icon"].icon = svr_equip.m_baisc.m_quality_icon;
				m_ui_container[has_equip_status_trans]["name_desc"].text = svr_equip.m_baisc.m_name;

				// At most three crystal slots are drawn. A crystal with id -1 is an empty slot,
				// and its indicator is hidden.
				for (int i = 0; i < svr_equip.m_crystal_list.Count && i < 3; i++) {
					Matter crystal = svr_equip.m_crystal_list[i];
					if (crystal.m_id == -1) {
						m_ui_container[has_equip_status_trans][Util.AddParam(i)+ "slot_crystal_info"].active = false;
					} else {
						m_ui_container[has_equip_status_trans][Util.AddParam(i) + "slot_crystal_info"].active = true;
						m_ui_container[has_equip_status_trans][Util.AddParam(i) + "slot_crystal_info"]["icon"].icon = crystal.m_icon_name;
					}
				}

				bool is_weared = (svr_equip.m_status == EquipmentStatus.eqs_wear) ? true : false;
				bool is_soul_equipment = (svr_equip.m_ge.m_category == Gamedata.EquipmentCategory.ec_soul) ? true : false;

				m_ui_container[has_equip_status_trans]["normal_status"].active = !is_soul_equipment;
				m_ui_container[has_equip_status_trans]["soul_status"].active = is_soul_equipment;
				m_ui_container[has_equip_status_trans]["wear_status"].active = is_weared;
				m_ui_container[has_equip_status_trans]["unwear_status"].active = !is_weared;

				// Shows the time left. A soul item that is not worn and has no end time set shows
				// its full m_up_effect_time from the SoulEquip param. Any other soul item shows
				// end time minus game time.
				if (is_soul_equipment) {
					long time_left_sec = 0L;
					if (!is_weared && (long)svr_equip.m_end_time <= 0L) {
						time_left_sec = ((SoulEquip)svr_equip.m_ge.m_param).m_up_effect_time;
					} else {
						time_left_sec = (long)svr_equip.m_end_time - TimerManager.GameTime();
					}
					m_ui_container[has_equip_status_trans]["soul_status"]["time_left_desc"].text = Util.SecToHMS((int)time_left_sec);
				}

				// A soul item is tracked for the per-second countdown when it is worn or has a
				// positive end time. The old entry is removed first because Dictionary.Add throws
				// on a duplicate key, and a recycled cell can be redrawn with a different item.
				if ((is_weared && is_soul_equipment) || (is_soul_equipment && ((long)svr_equip.m_end_time > 0L))) {
					if (m_weared_soul_equips.ContainsKey(trans)) {
						m_weared_soul_equips.Remove(trans);
					}
					m_weared_soul_equips.Add(trans, svr_equip);
				}

				m_ui_container[trans]["lock_item_bg"].active = true;
				m_ui_container[trans]["select_item_bg"].active = (svr_equip.m_svr_equip_id == m_cur_select_svr_equip_id);

			} else {
				// Empty slot: the id part of the name is -1 and the item layer is hidden.
				m_ui_container[trans].transform.name = (Util.AddParam(-1) + "equip_pack_item");
				m_ui_container[trans]["has_equip_status"].active = false; 
			}

			// Only item and empty-slot cells update this field, so an unlock cell is placed below
			// the last real cell drawn.
			last_item_trans = trans;

		} else {
			if (m_equip_type_btn_group.LastClickObj() == m_ui_container["forge_pack_page"]["all_tab_btn"].transform) {

				// In the "all" tab, an unlock cell shows the number of owned unlock items when
				// there is at least one. Otherwise it shows the gem cost from EquipmentModel with
				// comma separators, and hides the owned-count tab.
				int itme_own_num = ItemModel.GetItemOwn((int)ItemId.cid_equip_pack_gride);
				if (itme_own_num > 0) {
					m_ui_container[trans]["itme_spend_tab_root"]["itme_spend_tab"].active = false;
					m_ui_container[trans]["itme_spend_tab_root"]["itme_no_spend_tab"]["own_desc"].text = itme_own_num.ToString();
				} else {
					int cost_num = EquipmentModel.GetUnlockGridCostGem();

					m_ui_container[trans]["itme_spend_tab_root"]["itme_spend_tab"]["gem_num"].text = Util.LongValueToCommaString(cost_num);
					m_ui_container[trans]["itme_spend_tab_root"]["itme_no_spend_tab"].active = false;
				}

				if (last_item_trans != null) {
					// Places the unlock cell directly below the last real cell, with zero spacing.
					UiUtil.SetWidgetUpDown(last_item_trans, trans, 0.0f);
				}

			} else {
				// Slot tabs hide cells past their cell count, so the grid ends on a full row.
				m_ui_container[trans].active = false;
			}
		}
	}


	public void view_forge_equip_details_page(Hashtable hash_param)
	{
		SetForgeEquipDetailsPage(hash_param);
	}


	private void SetForgeEquipDetailsPage(Hashtable hash_param)
	{
		// Cancelling first keeps re-entering the details page from adding a second per-second
		// timer.
		CancelInvoke("UpdateForgeEquipDetailsPage");
		m_forge_pack_tab_group.SetTab("forge_equip_details_page");

		// svr_equip is required, and every section of the details page reads from m_svr_equip.
		m_svr_equip = (SvrEquipment)hash_param["svr_equip"];
		m_ui_container["forge_equip_details_page"]["window_top_root"]["title"].text = m_svr_equip.m_ge.m_baisc.m_name;
		m_ui_container["forge_equip_details_page"]["base_info_root"]["title_info"].active = false;

		// A worn item whose owner's dragon status is neither DS_Normal nor DS_Null gets the
		// captured banner. SetCrystalInfoRoot applies the same rule to block crystal changes.
		bool show_status = true;
		if (m_svr_equip.m_status == EquipmentStatus.eqs_wear) {
			int dragon_status = DragonModel.GetSelfDragonStatus();
			if (dragon_status != DragonStatus.DS_Normal 
				&& dragon_status != DragonStatus.DS_Null) {
				show_status = false;
			}
		}

		if (show_status) {
			m_ui_container["dragon_captured_root"].active = false;

			// Without the banner, the base info block and the buff list are put back at their
			// original positions. This undoes any shift left by an earlier captured-dragon view.
			m_ui_container["forge_equip_details_page"]["base_info_root"].transform.localPosition = Vector3.zero;
			m_ui_container["equip_buff_list_panel"]["top_left"].transform.localPosition = m_equip_buff_list_top_left_pos;
		} else {
			m_ui_container["dragon_captured_root"].active = true;
			UiUtil.SetWidgetUpDown(m_ui_container["dragon_captured_root"].transform, m_ui_container["forge_equip_details_page"]["base_info_root"].transform, 3.0f);

			float status_height = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["dragon_captured_root"].transform).size.y;
			// The buff list is moved down by the banner's height plus a 13-unit gap. For example,
			// a saved y of -200 with a 60-high banner becomes -273.
			m_ui_container["equip_buff_list_panel"]["top_left"].transform.localPosition = new Vector3(m_equip_buff_list_top_left_pos.x, m_equip_buff_list_top_left_pos.y - status_height - 13, 0);
		}

		SetEquipInfoRoot(m_ui_container["forge_equip_details_page"]["equip_info_root"].transform);
		SetCrystalInfoRoot(m_ui_container["forge_equip_details_page"]["crystal_info_root"].transform);
		SetEquipBuffList();

		m_ui_container["forge_equip_details_page"]["can_resolve_status"].active = m_svr_equip.m_can_reslove;
		m_ui_container["forge_equip_details_page"]["cannot_resolve_status"].active = !m_svr_equip.m_can_reslove;
		
		// Starts the countdown one second after the page is built. UpdateForgeEquipDetailsPage
		// cancels it right away when the item has no running timer.
		InvokeRepeating("UpdateForgeEquipDetailsPage", 1.0f, 1.0f);
	}

	
	private void SetEquipBuffList()
	{
		// Builds the list as rows chained top to bottom: each new row is placed under the previous
		// one with zero spacing using SetWidgetUpDown. GopInstantiate uses template 0 for title
		// rows and template 1 for buff lines.
		List<Transform> item_list = new List<Transform>();
		Transform last_item_trans = null;

		// Items with mystery buffs show two sections: a green title with green mystery rows, then
		// a black title with black base-buff rows. Other items show quality and per-crystal
		// sections instead.
		if (m_svr_equip.m_mystery_buff_list.Count > 0) {
			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0);

			if (last_item_trans != null) {
				UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
			}
			last_item_trans = item_list[0];

			m_ui_container[item_list[0]]["name_desc"].text = DocmData.GetLabel(49265);
			m_ui_container[item_list[0]]["name_desc"].color = UiUtil.StaticColor.Color_GT_Green1;

			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(m_svr_equip.m_mystery_buff_list.Count, ref item_list, 1, false);

			for (int i = 0; i < m_svr_equip.m_mystery_buff_list.Count; i++) {
				EquipBuffBrief equip_buff = m_svr_equip.m_mystery_buff_list[i];

				m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
				m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

				// Rows alternate backgrounds: i = 0 is odd and has no even_bg, i = 1 shows it, and
				// so on. The null check allows templates without an even_bg child.
				bool is_even = ((i + 1) % 2 == 0) ? true : false;
				if (m_ui_container[item_list[i]]["even_bg"].transform != null) {
					m_ui_container[item_list[i]]["even_bg"].active = is_even;
				}

				m_ui_container[item_list[i]]["name_desc"].color = UiUtil.StaticColor.Color_GT_Green1;
				m_ui_container[item_list[i]]["num_desc"].color = UiUtil.StaticColor.Color_GT_Green1;

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
				}
				last_item_trans = item_list[i];
			}

			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0, false);

			if (last_item_trans != null) {
				UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
			}
			last_item_trans = item_list[0];

			m_ui_container[item_list[0]]["name_desc"].text = DocmData.GetLabel(49279);
			m_ui_container[item_list[0]]["name_desc"].color = UiUtil.StaticColor.Color_GT_Black1;

			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(m_svr_equip.m_buff_list.Count, ref item_list, 1, false);

			for (int i = 0; i < m_svr_equip.m_buff_list.Count; i++) {
				EquipBuffBrief equip_buff = m_svr_equip.m_buff_list[i];

				m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
				m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

				bool is_even = ((i + 1) % 2 == 0) ? true : false;
				if (m_ui_container[item_list[i]]["even_bg"].transform != null) {
					m_ui_container[item_list[i]]["even_bg"].active = is_even;
				}

				m_ui_container[item_list[i]]["name_desc"].color = UiUtil.StaticColor.Color_GT_Black1;
				m_ui_container[item_list[i]]["num_desc"].color = UiUtil.StaticColor.Color_GT_Black1;

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
				}
				last_item_trans = item_list[i];
			}

		} else {
			// 品级
			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0);

			if (last_item_trans != null) {
				UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
			}
			last_item_trans = item_list[0];

			// First title row: label 49353 with the quality name for m_level.
			m_ui_container[item_list[0]]["quality_title_lb"].text = DocmData.GetLabel(49353);
			m_ui_container[item_list[0]]["quality_name_lb"].text = EquipmentModel.GetEquipmentQualityName(m_svr_equip.m_level);

			// 基础属性
			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(m_svr_equip.m_buff_list.Count, ref item_list, 1, false);

			for (int i = 0; i < m_svr_equip.m_buff_list.Count; i++) {
				EquipBuffBrief equip_buff = m_svr_equip.m_buff_list[i];

				m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
				m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
				}
				last_item_trans = item_list[i];
			}

			// 品级
			item_list = new List<Transform>();
			m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0, false);

			if (last_item_trans != null) {
				UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
			}
			last_item_trans = item_list[0];

			m_ui_container[item_list[0]]["quality_title_lb"].text = DocmData.GetLabel(49386);
			m_ui_container[item_list[0]]["quality_name_lb"].text = EquipmentModel.GetEquipmentQualityName(m_svr_equip.m_level);

			item_list = new List<Transform>();
			// The next-quality buffs are taken from the list at index m_level - 1, so level 1
			// reads entry 0. m_level must be at least 1 and no greater than the number of entries.
			List<EquipBuffBrief> equip_quaity_next_list = m_svr_equip.m_ge.m_buff_list[m_svr_equip.m_level - 1];
			m_equip_buff_list_panel_inst.GopInstantiate(equip_quaity_next_list.Count, ref item_list, 1, false);

			for (int i = 0; i < equip_quaity_next_list.Count; i++) {
				EquipBuffBrief equip_buff = equip_quaity_next_list[i];

				m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
				m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
				}
				last_item_trans = item_list[i];
			}

			// crystal 1
			Matter crystal_1 = m_svr_equip.m_crystal_list[0];
			if (crystal_1.m_id != -1) {
				item_list = new List<Transform>();
				m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0, false);

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
				}
				last_item_trans = item_list[0];

				m_ui_container[item_list[0]]["quality_title_lb"].text = DocmData.GetEscLabel(49387, "1");
				m_ui_container[item_list[0]]["quality_name_lb"].text = EquipmentModel.GetEquipmentQualityName(m_svr_equip.m_crystal_list[0].m_level);

				item_list = new List<Transform>();
				equip_quaity_next_list = crystal_1.m_ebb_list;
				m_equip_buff_list_panel_inst.GopInstantiate(equip_quaity_next_list.Count, ref item_list, 1, false);

				for (int i = 0; i < equip_quaity_next_list.Count; i++) {
					EquipBuffBrief equip_buff = equip_quaity_next_list[i];

					m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
					m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

					if (last_item_trans != null) {
						UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
					}
					last_item_trans = item_list[i];
				}
			}

			// crystal 2
			Matter crystal_2 = m_svr_equip.m_crystal_list[1];
			if (crystal_2.m_id != -1) {
				item_list = new List<Transform>();
				m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0, false);

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
				}
				last_item_trans = item_list[0];

				m_ui_container[item_list[0]]["quality_title_lb"].text = DocmData.GetEscLabel(49387, "2");
				m_ui_container[item_list[0]]["quality_name_lb"].text = EquipmentModel.GetEquipmentQualityName(m_svr_equip.m_crystal_list[1].m_level);

				item_list = new List<Transform>();
				equip_quaity_next_list = crystal_2.m_ebb_list;
				m_equip_buff_list_panel_inst.GopInstantiate(equip_quaity_next_list.Count, ref item_list, 1, false);

				for (int i = 0; i < equip_quaity_next_list.Count; i++) {
					EquipBuffBrief equip_buff = equip_quaity_next_list[i];

					m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
					m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

					if (last_item_trans != null) {
						UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
					}
					last_item_trans = item_list[i];
				}
			}

			// crystal 3
			Matter crystal_3 = m_svr_equip.m_crystal_list[2];
			if (crystal_3.m_id != -1) {
				item_list = new List<Transform>();
				m_equip_buff_list_panel_inst.GopInstantiate(1, ref item_list, 0, false);

				if (last_item_trans != null) {
					UiUtil.SetWidgetUpDown(last_item_trans, item_list[0], 0.0f);
				}
				last_item_trans = item_list[0];

				m_ui_container[item_list[0]]["quality_title_lb"].text = DocmData.GetEscLabel(49387, "3");
				m_ui_container[item_list[0]]["quality_name_lb"].text = EquipmentModel.GetEquipmentQualityName(m_svr_equip.m_crystal_list[2].m_level);

				item_list = new List<Transform>();
				equip_quaity_next_list = m_svr_equip.m_crystal_list[2].m_ebb_list;
				m_equip_buff_list_panel_inst.GopInstantiate(equip_quaity_next_list.Count, ref item_list, 1, false);

				for (int i = 0; i < equip_quaity_next_list.Count; i++) {
					EquipBuffBrief equip_buff = equip_quaity_next_list[i];

					m_ui_container[item_list[i]]["name_desc"].text = equip_buff.m_name;
					m_ui_container[item_list[i]]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

					if (last_item_trans != null) {
						UiUtil.SetWidgetUpDown(last_item_trans, item_list[i], 0.0f);
					}
					last_item_trans = item_list[i];
				}
			}
		}
	}


	private void UpdateForgeEquipDetailsPage()
	{
		if (!m_ui_container["forge_equip_details_page"].active) {
			CancelInvoke("UpdateForgeEquipDetailsPage");
			return;
		}

		// The countdown continues only for a soul item that is worn or has a positive end time.
		// Any other item stops the timer on the first tick.
		bool is_weared = (m_svr_equip.m_status == EquipmentStatus.eqs_wear) ? true : false;
		bool is_soul_equipment = (m_svr_equip.m_ge.m_category == Gamedata.EquipmentCategory.ec_soul) ? true : false;

		if (is_soul_equipment && (is_weared || ((long)m_svr_equip.m_end_time > 0L))) {
			long equip_time_left = (long)m_svr_equip.m_end_time - TimerManager.GameTime();

			// When the time runs out, the timer stops and the back action is broadcast with an
			// empty payload, leaving the details page of the expired item.
			if (equip_time_left <= 0L) {
				CancelInvoke("UpdateForgeEquipDetailsPage");

				MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_forge_equip_details_back_btn"), new Hashtable());
				return;
			}

			// The same expression as the pack grid, for example an end time of 1000 at game time
			// 940 shows 00:01:00 through SecToHMS(60).
			m_ui_container["forge_equip_details_page"]["equip_info_root"]["soul_status"]["time_left_desc"].text = Util.SecToHMS((int)equip_time_left);
		} else {
			CancelInvoke("UpdateForgeEquipDetailsPage");
		}
	}


	public void view_forge_equip_details_back_btn(Hashtable hash_param)
	{
	}


	private void SetEquipInfoRoot(Transform equip_info_root)
	{
		m_ui_container[equip_info_root]["equip_icon"].icon = m_svr_equip.m_baisc.m_icon_name;
		m_ui_container[equip_info_root]["quality_icon"].icon = m_svr_equip.m_baisc.m_quality_icon;

		// Shows the required level. The style set at the end of this method turns it red when the
		// player's level is below it.
		m_ui_container[equip_info_root]["wear_level_desc"].text = DocmData.GetEscLabel(49229, m_svr_equip.m_ge.m_require_level.ToString());
		m_ui_container[equip_info_root]["info_desc"].text = m_svr_equip.m_baisc.m_desc;

		bool is_weared = (m_svr_equip.m_status == EquipmentStatus.eqs_wear) ? true : false;
		bool is_soul_equipment = (m_svr_equip.m_ge.m_category == Gamedata.EquipmentCategory.ec_soul) ? true : false;

		m_ui_container[equip_info_root]["normal_status"].active = !is_soul_equipment;
		m_ui_container[equip_info_root]["soul_status"].active = is_soul_equipment;

		if (is_soul_equipment) {
			long time_left_sec = 0L;

			// Uses the same time-left rule as the grid cells: an unworn soul item with no end time
			// shows the full m_up_effect_time, otherwise end time minus game time.
			if (!is_weared && (long)m_svr_equip.m_end_time <= 0L) {
				time_left_sec = ((SoulEquip)m_svr_equip.m_ge.m_param).m_up_effect_time;
			} else {
				time_left_sec = (long)m_svr_equip.m_end_time - TimerManager.GameTime();
			}

			m_ui_container[equip_info_root]["soul_status"]["time_left_desc"].text = Util.SecToHMS((int)time_left_sec);
		}

		int player_lvl = PlayerModel.GetSelfPlayerDetail().m_level;
		// Meeting the requirement exactly counts as met. For example, level 30 against a
		// requirement of 30 gets Brown24B.
		if (player_lvl >= m_svr_equip.m_ge.m_require_level) {
			m_ui_container[equip_info_root]["wear_level_desc"].labelStyle = LabelStyle.Brown24B;
		} else {
			m_ui_container[equip_info_root]["wear_level_desc"].labelStyle = LabelStyle.Red24B;
		}
	}


	private void SetCrystalInfoRoot(Transform crystal_info_root)
	{
		bool show_status = true;
		// Blocks crystal actions under the same captured-dragon rule as SetForgeEquipDetailsPage.
		// When blocked, cant_remove_btn replaces the inlay and move buttons, and the crystal icon
		// is not clickable.
		if (m_svr_equip.m_status == EquipmentStatus.eqs_wear) {
			int dragon_status = DragonModel.GetSelfDragonStatus();
			if (dragon_status != DragonStatus.DS_Normal && dragon_status != DragonStatus.DS_Null) {
				show_status = false;
			}
		}

		// At most three slots are filled, even if the list holds more.
		for (int i = 0; i < m_svr_equip.m_crystal_list.Count && i < 3; i++) {
			Transform crystal_trans = m_ui_container[crystal_info_root][Util.AddParam(i) + "slot_crystal_info"].transform;
			Matter crystal = m_svr_equip.m_crystal_list[i];

			// An empty slot (id -1) shows the inlay state with the mi_evolution matter icon as its
			// frame. A filled slot shows the crystal icon and a quality frame looked up by the
			// crystal's level.
			if (crystal.m_id == -1) {
				m_ui_container[crystal_trans]["move_status"].active = false;
				m_ui_container[crystal_trans]["inlay_status"].active = true;
				m_ui_container[crystal_trans]["inlay_status"]["inlay_crystal_btn"].active = show_status;
				m_ui_container[crystal_trans]["inlay_status"]["cant_remove_btn"].active = !show_status;
				m_ui_container[crystal_trans]["inlay_status"]["quality_icon"].icon = DataUtil.GetIconName(ResCategory.RC_Matter, (int)MatterId.mi_evolution);
				m_ui_container[crystal_trans]["lock_status"].active = false;
			} else {
				m_ui_container[crystal_trans]["inlay_status"].active = false;
				m_ui_container[crystal_trans]["move_status"].active = true;
				m_ui_container[crystal_trans]["move_status"]["icon"].clickable = show_status;
				m_ui_container[crystal_trans]["move_status"]["move_crystal_btn"].active = show_status;
				m_ui_container[crystal_trans]["move_status"]["cant_remove_btn"].active = !show_status;
				m_ui_container[crystal_trans]["lock_status"].active = false;
				m_ui_container[crystal_trans]["move_status"]["icon"].icon = crystal.m_icon_name;
				m_ui_container[crystal_trans]["move_status"]["quality_icon"].icon = DataUtil.GetIconName(ResCategory.RC_Matter, crystal.m_level);
			}
		}
	}


	public void view_inlay_crystal_btn(Hashtable hash_param)
	{
		
	}


	public void view_move_crystal_btn(Hashtable hash_param)
	{
		
	}


	private void SetEquipBuffItem(Transform trans, int index)
	{
		// Index must be below m_svr_equip_buff_list.Count. The even_bg parity matches
		// SetEquipBuffList, so index 1, 3, 5 and so on get the background.
		EquipBuffBrief equip_buff = m_svr_equip_buff_list[index];

		m_ui_container[trans]["name_desc"].text = equip_buff.m_name;
		m_ui_container[trans]["num_desc"].text = DataUtil.GetBuffNumDesc(equip_buff.m_id, equip_buff.m_type, equip_buff.m_min_num);

		bool is_even = ((index + 1) % 2 == 0) ? true : false;
		if (m_ui_container[trans]["even_bg"].transform != null) {
			m_ui_container[trans]["even_bg"].active = is_even;
		}
	}


	public void view_get_crystal_btn(Hashtable hash_param)
	{

	}


	public void view_resolve_equip_btn(Hashtable hash_param)
	{
		
	}


	/// <summary>
	/// Roots given to m_ui_container.Prepare in view_init. Once prepared, they can be looked up by
	/// bare name, such as "no_equip_pack_list_status" or "dragon_captured_root", without a parent
	/// path.
	/// </summary>
	private static string[] needAddWidgetObj = new string[] 
	{
		"forge_pack_page",
		"forge_equip_details_page", 
		"equip_type_tab_group",
		"no_equip_pack_list_status",
		"scroll_filter_root",
		"dragon_captured_root"
	};
}
