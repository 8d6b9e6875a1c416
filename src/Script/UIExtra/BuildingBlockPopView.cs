/*
 * Shows a popup menu over a building on the scrolling map and keeps it pinned there by turning the
 * building's scene-camera screen point into a position for this window's camera. view_open looks
 * up the building, pans the scene camera with a tween if the popup would leave a middle band of
 * the screen, and fills labels, icons and counters through SetStatusInfo. For type 0 buildings,
 * timed Invoke calls then reveal the rows one after another. A screen mask covers the open and is
 * lifted 0.15 seconds later by DelayCloseMask, which also sets m_window_opened so LateUpdate
 * starts following the building. m_window_opening blocks touch-to-close until opening ends, and
 * Update with CloseWindow closes the popup when a touch misses it but hits another UI layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BuildingBlockPopView : WindowBaseView {
	/// <summary>
	/// Fetched in view_open only after the window is made active; Update ignores touches while it
	/// is still null.
	/// </summary>
	private Camera m_cur_camera;
	/// <summary>
	/// Taken from the "scene_camera" child of FreeMap_scene; its zoom and projection drive where
	/// the popup is drawn and how large it is.
	/// </summary>
	private Camera m_scene_camera;

	/// <summary>
	/// Set only by DelayCloseMask and cleared in view_close; it gates LateUpdate following and the
	/// closing sound.
	/// </summary>
	private bool m_window_opened;
	/// <summary>
	/// True for the whole view_open coroutine, including the camera tween and the row reveal waits,
	/// so CloseWindow ignores touches during that time.
	/// </summary>
	private bool m_window_opening;
	/// <summary>
	/// One bit per UI camera layer, built in view_init and used by CloseWindow.
	/// </summary>
	private int m_ui_mask;

	/// <summary>
	/// Starts as the building transform passed in, then becomes its "scale_root" child, which is
	/// the point the popup follows.
	/// </summary>
	private Transform m_scene_trans;

	/// <summary>
	/// 1334 divided by the UIRoot active height; it scales the window camera's orthographic size.
	/// </summary>
	private float m_scale_factor = 1f;

	/// <summary>
	/// Full screen width, and a vertical band from 25% to 80% of screen height; a popup outside
	/// this band makes the scene camera pan.
	/// </summary>
	private Rect m_constraint_rect = new Rect();
	/// <summary>
	/// Popup rect in screen pixels: its size comes from the four bound markers, and its centre is
	/// placed on the building.
	/// </summary>
	private Rect m_winow_rect = new Rect();

	private BuildingDetail m_bd = new BuildingDetail();

	public BuildingBlockPopView() {
	}

	public override void view_init(Hashtable hash_param) {
		base.view_init(hash_param);

		m_ui_container.Prepare(new string[] {
				"building_information_btn", "building_move_btn",
				"building_upgrade_btn",
				"building_function_1_btn", "building_function_2_btn",
				"pop_root", "common_page", "building_info_root",
				"bound_top", "bound_bottom", "bound_left", "bound_right"
			});

		window_depth = 2;

		m_ui_mask = 0;
		// Sets every bit in [CAMERA_BEGIN_LAYER, CAMERA_END_LAYER); for example, begin 8 and end
		// 11 give bits 8, 9 and 10, which is 0x700.
		for (int i = UICameraManeger.CAMERA_BEGIN_LAYER;
			i < UICameraManeger.CAMERA_END_LAYER; i++) {
			m_ui_mask = (1 << i) | m_ui_mask;
		}

		// Rect.Set takes x, y, width and height, so on a 1334-pixel-tall screen the band runs from
		// y 333.5 to y 1067.2.
		m_constraint_rect.Set(0f, Screen.height * 0.25f,
			Screen.width, Screen.height * 0.55f);

		UIRoot root = Util.FindInParents<UIRoot>(gameObject);
		// For example, an activeHeight of 667 gives a factor of 2.
		m_scale_factor = 1334f / root.activeHeight;
	}

	public override IEnumerator view_open(Hashtable hash_param) {
		int building_pos = (int)hash_param["building_pos"];
		// hash_param must hold a boxed int under "building_pos", or the cast throws.
		m_bd = BuildingModel.GetBuildingDetailByPos(building_pos);

		m_window_opening = true;

		// Stops an auto-close left pending by an earlier type 2 open, so it cannot shut this new
		// popup.
		CancelInvoke("DisappearName");

		if (m_bd.m_type == 0) {
			Util.SetActiveChildren(m_trans.gameObject, false);
		} else {
			m_ui_container["function_root"].active = false;
		}

		GameObject scene_root = GameObject.Find("FreeMap_scene");
		m_scene_camera = m_ui_container[scene_root]["scene_camera"].transform.GetComponent<Camera>();

		List<string> building_lb_list = (List<string>)hash_param["building_lb_list"];

		m_scene_trans = (Transform)hash_param["building_trans"];
		// foh is read from the building transform itself, before m_scene_trans switches to its
		// scale_root child.
		FreeObjHandle foh = m_scene_trans.GetComponent<FreeObjHandle>();
		m_scene_trans = m_ui_container[m_scene_trans]["scale_root"].transform;

		m_ui_container[m_trans].active = true;	// closed, it gave its camera back (OnDisable): enabled, it takes one again
		m_cur_camera = m_camera_obj.m_camera.GetComponent<Camera>();
		// update window rect
		{
			// The bound markers are projected through the window camera: left and bottom give the
			// origin, and right and top minus that origin give width and height.
			m_winow_rect.x = m_cur_camera.WorldToScreenPoint(
				m_ui_container["bound_left"].transform.position).x;
			m_winow_rect.y = m_cur_camera.WorldToScreenPoint(
				m_ui_container["bound_bottom"].transform.position).y;
			m_winow_rect.width = m_cur_camera.WorldToScreenPoint(
				m_ui_container["bound_right"].transform.position).x - m_winow_rect.x;
			m_winow_rect.height = m_cur_camera.WorldToScreenPoint(
				m_ui_container["bound_top"].transform.position).y - m_winow_rect.y;
		}

		bool need_constraint = false;
		Vector3 delta_screen_dist = new Vector3();
		// Only the measured size is kept; the centre moves to the building's screen point, which
		// is where the popup will appear.
		m_winow_rect.center = m_scene_camera.WorldToScreenPoint(m_scene_trans.position);

		// Each axis applies at most one shift. For example, a yMax of 1100 against a band top of
		// 1067.2 gives delta.y = -32.8.
		if (m_winow_rect.yMax > m_constraint_rect.yMax) {
			delta_screen_dist.y = m_constraint_rect.yMax - m_winow_rect.yMax;
			need_constraint = true;
		} else if (m_winow_rect.yMin < m_constraint_rect.yMin) {
			delta_screen_dist.y = m_constraint_rect.yMin - m_winow_rect.yMin;
			need_constraint = true;
		}

		if (m_winow_rect.xMin < m_constraint_rect.xMin) {
			delta_screen_dist.x = m_constraint_rect.xMin - m_winow_rect.xMin;
			need_constraint = true;
		} else if (m_winow_rect.xMax > m_constraint_rect.xMax) {
			delta_screen_dist.x = m_constraint_rect.xMax - m_winow_rect.xMax;
			need_constraint = true;
		}

		Hashtable ht = new Hashtable();
		ht.Add("status", 1);
		MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), ht);

		if (need_constraint && (m_bd.m_type == 0)) {
			// Subtracting the world point of the screen origin turns the pixel delta into a world
			// offset that does not depend on where the camera is. Moving the camera against that
			// offset shifts the building on screen by the delta.
			Vector3 camera_target_world_dist
				= m_scene_camera.ScreenToWorldPoint(delta_screen_dist) -
				m_scene_camera.ScreenToWorldPoint(new Vector3(0, 0, 0));

			Vector3 camera_target_pos = m_scene_camera.transform.position - camera_target_world_dist;
			// ConstrainBounds may clamp the target, so the building can stop short of the band.
			camera_target_pos = m_scene_camera.GetComponent<FreeMapCamera>().ConstrainBounds(camera_target_pos);

			// The pan runs at 700 pixels per second, capped at 0.3 s: a 35-pixel delta takes 0.05
			// s, and a 280-pixel delta would take 0.4 s but is capped.
			float play_time = delta_screen_dist.magnitude / 700;
			play_time = (play_time > 0.3f) ? 0.3f : play_time;

			// Stops any tween still running on the camera so two moves do not fight.
			m_scene_camera.transform.DOKill();
			m_scene_camera.transform.DOMove(camera_target_pos, play_time).SetEase(Ease.Linear);

			// Waits for the pan to finish, so the popup is placed against the camera's final
			// position.
			yield return new WaitForSeconds(play_time);
		}

		if (m_bd.m_type == 0) {
			if (foh != null) {
				foh.SetExpandMenu(true);
				MusicManager.Play(Enum_Music.Click_Building_2.ToString());
			}
		}
		// Places the popup once now, because LateUpdate follows the building only after
		// DelayCloseMask sets m_window_opened.
		UpdateCameraPosition();
		m_ui_container[m_trans].active = true;

		Invoke("DelayCloseMask", 0.15f);

		SetStatusInfo(building_lb_list, m_bd);

		if (m_bd.m_type == 0) {
			UIButton[] button_arr = m_trans.GetComponentsInChildren<UIButton>();
			foreach (UIButton button in button_arr) {
				button.SetState(UIButtonColor.State.Normal, true);
			}

			// Each pair dims row n of the four-row layout and row n+1 of the five-row layout; the
			// matching DelayOpenBtn method sets the alpha back to 1.
			m_ui_container["function_4_root"]["root_4"].panel.alpha = 0.01f;
			m_ui_container["function_5_root"]["root_5"].panel.alpha = 0.01f;

			m_ui_container["function_4_root"]["root_3"].panel.alpha = 0.01f;
			m_ui_container["function_5_root"]["root_4"].panel.alpha = 0.01f;

			m_ui_container["function_4_root"]["root_2"].panel.alpha = 0.01f;
			m_ui_container["function_5_root"]["root_3"].panel.alpha = 0.01f;

			m_ui_container["function_4_root"]["root_1"].panel.alpha = 0.01f;
			m_ui_container["function_5_root"]["root_2"].panel.alpha = 0.01f;

			m_ui_container["function_5_root"]["root_1"].panel.alpha = 0.01f;

			// Timers from an earlier open are cancelled so they cannot reveal rows out of step
			// with this one.
			CancelInvoke("DelayOpenBtn1");
			CancelInvoke("DelayOpenBtn2");
			CancelInvoke("DelayOpenBtn3");
			CancelInvoke("DelayOpenBtn4");
			CancelInvoke("DelayOpenBtn5");
			// Reveals run 50 ms apart, from the highest row index down to root_1.
			Invoke("DelayOpenBtn1", 0.2f);
			Invoke("DelayOpenBtn2", 0.25f);
			Invoke("DelayOpenBtn3", 0.3f);
			Invoke("DelayOpenBtn4", 0.35f);
			Invoke("DelayOpenBtn5", 0.4f);

			// 0.5 s covers the last reveal at 0.4 s, so m_window_opening stays true until every
			// row is shown.
			yield return new WaitForSeconds(0.5f);
		} else if (m_bd.m_type == 2) {
			// Type 2 popups close themselves after 3 s unless a later view_open cancels the timer.
			Invoke("DisappearName", 3f);
		}

		m_window_opening = false;

	}

	private void DisappearName() {
		Hashtable ht = new Hashtable();
		// With click_btn set to true, view_close skips the closing sound.
		ht.Add("click_btn", true);
		MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_close"), ht);
	}

	private void DelayCloseMask() {
		MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
		// Lets LateUpdate start following the building and lets view_close play its sound.
		m_window_opened = true;
	}

	private void DelayOpenBtn1() {
		m_ui_container["function_4_root"]["root_4"].panel.alpha = 1;
		m_ui_container["function_5_root"]["root_5"].panel.alpha = 1;

		List<Transform> trans_root_list = new List<Transform>();
		trans_root_list.Add(m_ui_container["function_4_root"]["root_4"].transform);
		trans_root_list.Add(m_ui_container["function_5_root"]["root_5"].transform);

		PlayAnim(trans_root_list);
	}

	private void DelayOpenBtn2() {
		m_ui_container["function_4_root"]["root_3"].panel.alpha = 1;
		m_ui_container["function_5_root"]["root_4"].panel.alpha = 1;

		List<Transform> trans_root_list = new List<Transform>();
		trans_root_list.Add(m_ui_container["function_4_root"]["root_3"].transform);
		trans_root_list.Add(m_ui_container["function_5_root"]["root_4"].transform);

		PlayAnim(trans_root_list);
	}

	private void DelayOpenBtn3() {
		m_ui_container["function_4_root"]["root_2"].panel.alpha = 1;
		m_ui_container["function_5_root"]["root_3"].panel.alpha = 1;

		List<Transform> trans_root_list = new List<Transform>();
		trans_root_list.Add(m_ui_container["function_4_root"]["root_2"].transform);
		trans_root_list.Add(m_ui_container["function_5_root"]["root_3"].transform);

		PlayAnim(trans_root_list);
	}

	private void DelayOpenBtn4() {
		m_ui_container["function_4_root"]["root_1"].panel.alpha = 1;
		m_ui_container["function_5_root"]["root_2"].panel.alpha = 1;

		List<Transform> trans_root_list = new List<Transform>();
		trans_root_list.Add(m_ui_container["function_4_root"]["root_1"].transform);
		trans_root_list.Add(m_ui_container["function_5_root"]["root_2"].transform);

		PlayAnim(trans_root_list);
	}

	private void DelayOpenBtn5() {
		m_ui_container["function_5_root"]["root_1"].panel.alpha = 1;

		List<Transform> trans_root_list = new List<Transform>();
		trans_root_list.Add(m_ui_container["function_5_root"]["root_1"].transform);

		PlayAnim(trans_root_list);
	}

	/// <summary>
	/// Collects the active UITweeners under each root, because GetComponentsInChildren is called
	/// without includeInactive, and replays each one from its starting state.
	/// </summary>
	private void PlayAnim(List<Transform> trans_root_list) {
		List<UITweener> t_list = new List<UITweener>();
		foreach (Transform t in trans_root_list) {
			t_list.AddRange(t.GetComponentsInChildren<UITweener>());
		}

		foreach (UITweener t in t_list) {
			t.ResetToBeginning();
			t.PlayForward();
		}
	}

	/// <summary>
	/// Runs after the frame's Update calls, so the popup uses the scene camera's current position
	/// while the map pans or zooms.
	/// </summary>
	private void LateUpdate() {
		if (m_window_opened) {
			UpdateCameraPosition();
		}
	}

	/// <summary>
	/// Zoom example: with a scene size equal to m_camera_start_size and a factor of 1, the size is
	/// 1, and doubling the scene size gives 2, so the popup shrinks on screen as the map zooms out.
	/// If either reference is null, which also holds once its object is destroyed, the popup asks
	/// to be closed.
	/// </summary>
	private void UpdateCameraPosition() {
		if (m_scene_trans != null && m_scene_camera != null) {
			m_cur_camera.orthographicSize = m_scene_camera.orthographicSize /
				FreeMapCamera.m_camera_start_size * m_scale_factor;

			// This is a screen point; its z is the depth from the scene camera, and
			// ScreenToWorldPoint on the window camera reuses that depth.
			Vector3 world_pos = m_scene_camera.WorldToScreenPoint(m_scene_trans.position);
			m_ui_container["common_page"].transform.position = m_cur_camera.ScreenToWorldPoint(world_pos);
		} else {
			// city may be rebuilded
			MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_close"), null);
		}
	}

	private void SetStatusInfo(List<string> building_lb_list, BuildingDetail bd) {
		BuildingAttribute ba = BuildingModel.GetBuildingAttribute(bd.m_id);

		m_ui_container["common_page"]["building_name_desc"].text = bd.m_name;
		// Outside release builds, a debug label shows the position id and the building id.
		if (Const.IS_RELEASE == false) {
			m_ui_container["common_page"]["debug_desc"].text = bd.m_pos_id + " : " + bd.m_id;
		} else {
			m_ui_container["common_page"]["debug_desc"].active = false;
		}

		// Type 2 uses the decoration label style, no name background and no function rows. Larger
		// sizes lower pop_root and raise the info root: size 3 or less gives 120/0, 4 gives 90/40,
		// 5 gives 60/100, and 6 or more gives 25/190.
		if (bd.m_type == 2) {
			m_ui_container["common_page"]["building_info_root"]["building_name_desc"].labelStyle = LabelStyle.DecorationPop;
			m_ui_container["common_page"]["building_info_root"]["name_bg"].active = false;

			if (ba.m_size <= 3) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 120, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 0, 0);
			} else if (ba.m_size == 4) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 90, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 40, 0);
			} else if (ba.m_size == 5) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 60, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 100, 0);
			} else if (ba.m_size >= 6) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 25, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 190, 0);
			}

			m_ui_container["function_root"].active = false;
		} else if (bd.m_type == 0) {
			m_ui_container["common_page"]["building_info_root"]["building_name_desc"].labelStyle = LabelStyle.BuildingPop;
			UiUtil.SetBackgroundSize(
				m_ui_container["common_page"]["building_info_root"]["building_name_desc"].transform,
				m_ui_container["common_page"]["building_info_root"]["name_bg"].transform,
				new Vector2(80, 43));

			int function_num = building_lb_list.Count;

			// 功能一栏偏移计算
			// +2 表示功能栏中除了前置功能01的其他栏数，如果是2表示有升级栏 +1 没有
			// +1 表示建造中图标栏数
			int root_offset = 2;
			if (ba.m_without_level) {
				root_offset = 1;
			}
			// For example, two functions on a building with levels give 2 + 2 + 1 = 5, which
			// selects function_5_root; without levels the same building selects function_4_root.
			int total_num = function_num + root_offset + 1;


			// 功能一栏始终显示
			string root_name = "function_" + total_num + "_root";
			m_ui_container[root_name].SetTab();

			int start_index = 1;
			if (ba.m_without_level == false) {
				// 升级栏目一定在前置功能01的上面
				UITransform ut__upgrade = null;
				// && binds tighter than ||, so the test reads (top level <= level and build status
				// != 2) or level == 0. Both fake branches use fake_status. Only the real branch
				// renames the button child to building_upgrade_btn, one of the names prepared in
				// view_init.
				if (bd.m_top_level <= bd.m_level &&
					bd.m_build_status != 2 ||
					bd.m_level == 0) {
					ut__upgrade = m_ui_container[root_name]["root_" + start_index]["fake_status"];
					ut__upgrade.SetTab();
				} else if (bd.m_id == 62 && DragonModel.IsSelfDragonUnlock() == false) {
					ut__upgrade = m_ui_container[root_name]["root_" + start_index]["fake_status"];
					ut__upgrade.SetTab();
				} else {
					ut__upgrade = m_ui_container[root_name]["root_" + start_index]["function_status"];
					ut__upgrade.transform.GetChild(0).name = "building_upgrade_btn";
					ut__upgrade.SetTab();

					ut__upgrade["num_root"].active = false;
				}

				// 升级 或者 研究
				ut__upgrade.text = DocmData.GetLabel(
					(bd.m_top_level > bd.m_level) ? 16034 : 16035);

				ut__upgrade["icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAIN_SCENE_POP,
					"1000-1");

				start_index += 1;
			}

			// 建造中的图标一定在最下面
			int temp_total_num = total_num - 1;
			int icon_idx = 2;
			while (temp_total_num <= total_num) {
				m_ui_container[root_name]["root_" + temp_total_num]["icon"].icon
					= DataUtil.GetIconName(
						ICON_TYPE.MAIN_SCENE_POP, "1000-" + icon_idx);
				icon_idx += 1;
				temp_total_num += 1;
			}

			// Type 0 sets offsets only for sizes 3, 4 and 7; every other size uses the 60/100
			// pair.
			if (ba.m_size == 3) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 120, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 0, 0);
			} else if (ba.m_size == 4) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 90, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 40, 0);
			} else if (ba.m_size == 7) {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 25, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 190, 0);
			} else {
				m_ui_container["pop_root"].transform.localPosition = new Vector3(0, 60, 0);
				m_ui_container["building_info_root"].transform.localPosition = new Vector3(0, 100, 0);
			}

			// Function rows follow the upgrade row in order. Because start_index tracks the row
			// rather than i, checks such as start_index == 2 point at a different function when a
			// building has no upgrade row.
			for (int i = 0; i < function_num; i++) {
				string status = "function_status";
				int num = 0;

				if (bd.m_id == 63) {
					if (start_index == 3) {
						if (DragonTrialModel.GetRegularGiftData().m_have_regular_gift == false) {
							status = "fake_status";
						}
					} else if (start_index == 2) {
						DragonTrialBaseInfo dtbi = DragonTrialModel.GetDragonTrialBaseInfo();
						if (dtbi.m_dragon_trial_status == 2 && dtbi.m_player_has_dragon) {
							num = ItemModel.GetItemOwn(836);
						}
					}
				} else if (bd.m_id == 41) {
					if (start_index == 2) {
						num = (ConfigUtil.GetBoolField(
							ConfigType.FORGE_SCROLL_NUM)
							== false) ? 0 : EquipmentModel.GetOwnSrollsNum();
					}
				} else if (bd.m_id == 35) {
					if (start_index == 2) {
						num = ConsulateModel.GetReinforceList().Count;
					}
				} else if (bd.m_id == 62) {
					if (start_index == 3) {
						if (DragonModel.IsSelfDragonUnlock()) {
							num = UserData.GetDragonRemainPoint() + UserData.GetMonsterRemainPoint();
						} else {
							status = "fake_status";
						}
					}
				}

				// A building at level 0 shows every function row as fake_status, whatever the
				// checks above decided.
				if (bd.m_level == 0) {
					status = "fake_status";
				}

				// 功能一栏
				string pre_function_root_name = "root_" + start_index;

				UITransform ut = m_ui_container[root_name][pre_function_root_name][status];
				ut.SetTab();
				// The button child is renamed after the function's 1-based position, so click
				// handling can tell the functions apart.
				ut.transform.GetChild(0).name = "building_function_" + (i + 1) + "_btn";

				ut.text = building_lb_list[i];

				// The icon key joins the function type and the 1-based index, for example type 12
				// and i = 0 give "12-1".
				ut["icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAIN_SCENE_POP,
					bd.m_function_type + "-" + (i + 1));

				// A positive count shows a badge that is 44 wide below 100 and 60 wide from 100
				// upward, so three digits fit; zero or below hides the badge.
				if (status == "function_status") {
					if (num > 0) {
						ut["num_root"]["num_desc"].text = num.ToString();

						if (num < 100) {
							ut["num_root"]["bg"].tex_size = new Vector2(44, 44);
						} else {
							ut["num_root"]["bg"].tex_size = new Vector2(60, 44);
						}
					} else {
						ut["num_root"].active = false;
					}
				}

				start_index += 1;
			}
		}
	}

	public override IEnumerator view_close(Hashtable hash_param) {
		// The sound plays only for a type 0 popup that finished opening and was closed by
		// something other than a button click.
		if (m_window_opened) {
			bool click_btn = false;
			if (hash_param.ContainsKey("click_btn")) {
				click_btn = (bool)hash_param["click_btn"];
			}

			if (click_btn == false && m_bd.m_type == 0) {
				MusicManager.Play(Enum_Music.Click_Building_2.ToString());
			}
		}

		// Cleared before the window is deactivated, so LateUpdate stops moving it.
		m_window_opened = false;

		m_ui_container[m_trans].active = false;

		yield break;
	}

	private void Update() {
		// Only the first touch is checked, and only on the frame it begins.
		if (m_cur_camera != null && Input.touchCount > 0) {
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began) {
				CloseWindow(Input.GetTouch(0).position);
			}
		}
	}

	private void CloseWindow(Vector3 pos) {
		// Touches are ignored while the popup is opening or while a guide is running.
		if (m_window_opening || GuideModel.IsGuideing() || GuideModel.IsNotForceGuideing()) {
			return;
		}

		RaycastHit hit;

		Ray ray = m_cur_camera.ScreenPointToRay(pos);
		// A hit on this window's camera layers means the touch landed on the popup, so nothing
		// happens. Otherwise a second ray from the UI camera tests the other UI layers, since the
		// XOR clears the window camera's layers from the mask when they are inside it, and only a
		// hit there closes the popup.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_cur_camera.cullingMask) == false) {
			ray = UICameraManeger.GetInstance().GetUICamera().ScreenPointToRay(pos);
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_ui_mask ^ m_cur_camera.cullingMask)) {
				MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_close"), null);
			}
		}
	}
}
