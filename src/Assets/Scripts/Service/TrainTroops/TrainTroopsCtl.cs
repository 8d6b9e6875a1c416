/*
 * Drives the troop-training window: opening it with a troop id loads that troop's brief and detail
 * from TrainModel and renders them, and each button handler is reached by a MsgManager broadcast
 * named from the plugin and the action. The troop id stored at open is read by every later
 * handler, so action_open has to run first. The train button checks the count and the queue, then
 * sends a training request. During the guide that request waits for its result; otherwise it runs
 * async with static callbacks. Instant training and queue speed-up compute a gem cost, ask for
 * confirmation above a threshold, then send their requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrainTroopsCtl : WindowBaseCtl {
	/// <summary>
	/// Set on every open (0 when the caller omits it). action_dismiss_callback refreshes Train on 0
	/// and the MysteryShop mercenary list on any other value.
	/// </summary>
	private int status;
	/// <summary>
	/// Only overwritten when cur_status is passed, so a reopen without it re-sends the previous
	/// value to the view.
	/// </summary>
	private int m_troop_status;
	/// <summary>
	/// Last count parsed from num_lb. When no num_lb is supplied, action_train_btn reuses the count
	/// from an earlier call.
	/// </summary>
	private int m_train_num;
	/// <summary>
	/// Written by SetMaxQueueErrorWindow and read by both pop callbacks, so the popup must have
	/// been built before they run.
	/// </summary>
	private int m_cost_gems;
	/// <summary>
	/// Stays -1 until an open carries troop_id.
	/// </summary>
	private int m_last_troop_id = -1;

	/// <summary>
	/// When Resource's async refresh fires, action_resource_callback runs and reopens this window
	/// for the stored troop.
	/// </summary>
	public static void Init() {
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Resource", "action_refresh"), MsgHelper.Action("TrainTroops", "action_resource_callback"), false);
	}
	
	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		// Without troop_id nothing is rendered. Otherwise brief, detail, status and cur_status are
		// added to the same table and handed to the view.
		if(hash_param.ContainsKey("troop_id")) {
			m_last_troop_id = (int)hash_param["troop_id"];
			TroopBrief brief = TrainModel.GetTroopBrief (m_last_troop_id);
			AddParam (hash_param, "brief", brief);
			TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
			AddParam (hash_param, "detail", detail);
			status = 0;
			if(hash_param.Contains("status")) {
				status = (int)hash_param["status"];
			}
			if (hash_param.Contains ("cur_status")) {
				m_troop_status = (int)hash_param ["cur_status"];
			}
			AddParam(hash_param, "cur_status", m_troop_status);
			AddParam(hash_param, "status", status);
			RenderView (hash_param);
		}
	}

	public override IEnumerator action_close(Hashtable hash_param) {
		RenderView (hash_param);
		yield break;
	}

	private IEnumerator action_close_btn(Hashtable map) {
		RenderView (map);
		yield break;
	}

	/// <summary>
	/// 点击士兵头像.
	/// </summary>
	/// <returns>The soldier icon.</returns>
	/// <param name="map">Map.</param>
	private IEnumerator action_item_icon_btn(Hashtable map) {
		// Goes through the message bus to the stats handler, so both clicks end in the same view
		// update.
		MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_item_stats_btn"), new Hashtable());
		yield break;
	}

	private IEnumerator action_item_stats_btn(Hashtable map) {
		// Cleared so that only the troop id and the dismiss callback reach the view. That callback
		// routes back into action_dismiss_callback.
		ClearParam (map);
		AddParam (map, "troop_id", m_last_troop_id);
		AddParam (map, "dismiss_callback", MsgHelper.Action(m_cur_plugin, "action_dismiss_callback"));
		RenderView (map);
		yield break;
	}

	private IEnumerator action_dismiss_callback(Hashtable map) {
		if (status == 0) {
			MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_close"), new Hashtable());
			MsgManager.Broadcast (MsgHelper.Action("Train", "action_refresh"), new Hashtable());
		} else{
			MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_close"), new Hashtable());
			MsgManager.Broadcast (MsgHelper.Action("MysteryShop", "action_refresh_mercenary"), new Hashtable());
		}
		yield break;
	}

	/// <summary>
	/// 训练按钮点击事件.
	/// </summary>
	/// <returns>The train button.</returns>
	/// <param name="map">Map.</param>
	private IEnumerator action_train_btn(Hashtable map) {
		if(map.ContainsKey("num_lb")) {
			// Thousands separators are stripped through a long, for example "1,200" becomes 1200.
			m_train_num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
		}
		// The training path runs only when no troop is training. Otherwise the code shows the
		// queue-full popup or a generic error.
		if (!TrainModel.HasTrainingTroop()) {
			// 招募的士兵数量为0
			if (m_train_num == 0) {
				SetErrorWindow (DocmData.GetErrorDesc (10009));
				yield break;
			} else {
				TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
				// 判断当前输入数字是否大于队列最大可训练数量
				if (m_train_num > detail.m_max_train_num) {
					Hashtable param = new Hashtable ();
					param.Add ("train_num", m_train_num);
					MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_lack_btn"), param);
					yield break;
				} else {
					MdNetParam mdnp = TrainModel.RequestTrainTroop (m_last_troop_id, m_train_num);
					// During the guide the request is awaited, and Train is notified with status 2
					// only when the error code is 0. Outside the guide the window closes at once
					// and the result arrives through the static callbacks.
					if (GuideModel.IsGuideing ()) {
						yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
						if (NetProtocol.GetErrCode (mdnp, true) != 0) {
							yield break;
						} else {
							MusicManager.Play(Enum_Music.xunlian_1.ToString(), false, 1f, false);
							MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_close"), null);
							Hashtable hash_table = new Hashtable();
							hash_table.Add("status", 2);
							MsgManager.Broadcast(MsgHelper.Action("Train", "action_train_btn_callback"), hash_table);
						}
					} else {
						mdnp.m_suc_callback = action_train_callback;
						mdnp.m_fail_callback = action_train_fail_callback;
						NetProtocol.AsyncRequest(mdnp);
						MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_close"), null);
					}
				}
			}
		} else {
			// A full queue offers a gem speed-up priced from the time left. Any other busy state
			// shows an error.
			if(TrainModel.IsTrainMaxQueue(m_last_troop_id)) {
				SetMaxQueueErrorWindow(DocmData.GetLabel(17030));
				yield break;
			} else {
				SetErrorWindow (DocmData.GetErrorDesc (10001));
				yield break;
			}
		}
	}

	/// <summary>
	/// Static so it can be stored on the request and still run after the window has closed. It
	/// sends the same status 2 as the guided path.
	/// </summary>
	public static void action_train_callback(NetParam param) {
		Hashtable hash_param1 = new Hashtable ();
		hash_param1.Add ("status", 2);
		MsgManager.Broadcast (MsgHelper.Action("Train", "action_train_btn_callback"), hash_param1);
	}

	/// <summary>
	/// 即刻训练按钮.
	/// </summary>
	/// <returns>The instant train button.</returns>
	/// <param name="map">Map.</param>
	private IEnumerator action_instant_train_btn(Hashtable map) {
		int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
		if (num == 0) {
			SetErrorWindow (DocmData.GetErrorDesc (10009));
			yield break;
		}
		TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
		if (num > detail.m_max_train_num) {
			// The window is reopened through the resource callback before the error is shown.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
			SetErrorWindow (DocmData.GetErrorDesc(10219));
			yield break;
		}
		// 获取消耗宝石
		MdNetParam mdnp = TrainModel.RequestInstantTrainTroop (m_last_troop_id, num);
		// A cost below the remind threshold proceeds at once. Otherwise ConsumeRemind asks first
		// and then broadcasts the same callback with the same troop_num. For example, with a
		// threshold of 100, a cost of 40 skips the prompt.
		if ((int)mdnp.m_params["key5"] < DataUtil.GetConsumeRemind()) {
			Hashtable hash_table = new Hashtable();
			hash_table.Add("troop_num", num);
			MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_instant_train_btn_callback"), hash_table);
			yield break;
		} else {
			// 弹出宝石不足确认开始升级框
			string call_back = MsgHelper.Action("TrainTroops", "action_instant_train_btn_callback");
			Hashtable call_back_param = new Hashtable();
			call_back_param.Add("troop_num", num);
			string content = DocmData.GetLabel(16027);
			MdUtil.ConsumeRemind(call_back, content, call_back_param);
		}
	}

	/// <summary>
	/// num falls back to 0. The gem cost is recomputed and checked against current gems at
	/// confirmation time; when short, the window closes and Iap opens. The request is rebuilt here
	/// because the earlier one was only used to read the cost.
	/// </summary>
	private IEnumerator action_instant_train_btn_callback(Hashtable hash_param) {
		// 判断即时训练所需要的宝石是否足够
		int num = 0;
		if (hash_param.Contains ("troop_num")) {
			num = (int)hash_param ["troop_num"];
		}
		int gem_num = TrainModel.GetTrainGems (m_last_troop_id, num);
		if (gem_num > UserData.GetGems()) {
			MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_close"), null);
			MsgManager.Broadcast (MsgHelper.Action("Iap", "action_open"), new Hashtable());
			yield break;
		}
		MdNetParam mdnp = TrainModel.RequestInstantTrainTroop (m_last_troop_id, num);
		mdnp.m_suc_callback = action_instant_train_callback;
		mdnp.m_fail_callback = action_train_fail_callback;
		NetProtocol.AsyncRequest (mdnp);
		MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_close"), null);
	}


	/// <summary>
	/// Shared by normal and instant training. It shows the server error text with status 0, then
	/// asks this window to reopen for the stored troop.
	/// </summary>
	public static void action_train_fail_callback(NetParam param) {
		string str = DocmData.GetErrorDesc (param.m_err_code);
		Hashtable hash_param = new Hashtable ();
		hash_param.Add ("status", 0);
		hash_param.Add ("content", str);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
		MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_resource_callback"), new Hashtable());
	}

	/// <summary>
	/// Unlike action_train_callback, it sends no status key.
	/// </summary>
	public static void action_instant_train_callback(NetParam param) {
		Hashtable hash_param1 = new Hashtable ();
		MsgManager.Broadcast (MsgHelper.Action("Train", "action_train_btn_callback"), hash_param1);
	}

	private IEnumerator action_speed_up_btn(Hashtable hash_param) {
		Hashtable param = new Hashtable ();
		TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
		// The action id belongs to the training running for this troop's function type. SpeedUp
		// calls back into action_speed_up_callback.
		long action_id = TrainModel.GetTrainingByFunctionType (detail.m_attribute.m_function_type).m_action_id;
		param.Add ("action_id", action_id);
		param.Add ("action_callback", MsgHelper.Action(m_cur_plugin, "action_speed_up_callback"));
		MsgManager.Broadcast (MsgHelper.Action("SpeedUp", "action_open"), param);
		yield break;
	}

	/// <summary>
	/// Train receives the troop status under train_status. action_open reads only cur_status, so
	/// the reopened window keeps its stored m_troop_status.
	/// </summary>
	private IEnumerator action_speed_up_callback(Hashtable hash_param) {
		Hashtable temp = new Hashtable ();
		temp.Add ("troop_id", m_last_troop_id);
		temp.Add ("train_status", m_troop_status);
		MsgManager.Broadcast (MsgHelper.Action("Train", "action_open"), temp);
		MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_open"), temp);
		yield break;
	}

	private void SetMaxQueueErrorWindow(string content) {
		TroopDetail temp = TrainModel.GetTroopDetail (m_last_troop_id);
		TroopTrain temp_train = TrainModel.GetTrainingByFunctionType (temp.m_attribute.m_function_type);
		ActionDetail detail = ActionModel.GetActionDetail (temp_train.m_action_id, 4);
		// The time left is the running action's end minus game time, then converted to gems. For
		// example, an end 300 units ahead gives TimeToGem(300).
		int time = (int)(detail.m_time_end - TimerManager.GameTime());
		m_cost_gems = DataUtil.TimeToGem(time);
		Hashtable hash_table = new Hashtable();
		hash_table.Add("recommend_desc", content);
		hash_table.Add("speed_up_callback", MsgHelper.Action(m_cur_plugin, "action_train_pop_callback"));
		hash_table.Add("cost_gems", m_cost_gems);
		MsgManager.Broadcast(MsgHelper.Action("TroopTrainingPop", "action_open"), hash_table);
	}

	private IEnumerator action_train_pop_callback(Hashtable hash_param) {
		// 钻够了直接加速
		if(m_cost_gems < DataUtil.GetConsumeRemind()) {
			MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_train_pop_real_callback"), new Hashtable());	
			yield break;
		}
		// 弹出宝石不足确认开始升级框
		string call_back = MsgHelper.Action(m_cur_plugin, "action_train_pop_real_callback");
		string content = DocmData.GetLabel(16027);
		MdUtil.ConsumeRemind(call_back, content, new Hashtable());
	}

	private IEnumerator action_train_pop_real_callback(Hashtable hash_param) {
		TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
		TroopTrain train_troop = TrainModel.GetTrainingByFunctionType (detail.m_attribute.m_function_type);
		// An action id of 0 skips the speed-up and retries training directly. A speed-up error
		// stops here; success rebroadcasts action_train_btn, which retries with the stored count.
		if (train_troop.m_action_id != 0) {
			MdNetParam mdnp = ActionModel.RequestGemSpeedUp (train_troop.m_action_id, m_cost_gems);
			yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
			int err_code = NetProtocol.GetErrCode (mdnp, true);
			if (err_code != 0) {
				yield break;
			}
		}
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_train_btn"), null);
	}

	/// <summary>
	/// 打开ErrorWindow
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="status">展示的按钮的类型 0 ok 1 cancel</param>
	private void SetErrorWindow(string content, int status = 0) {
		Hashtable hash_table = new Hashtable ();
		hash_table.Add ("status", status);
		hash_table.Add ("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
	}

	/// <summary>
	/// 弹出操作切换到对应界面
	/// </summary>
	public IEnumerator action_guide_btn(Hashtable map) {
		Transform tran = (Transform)map ["button"];
		// The fourth ancestor's name holds the parameters: [0] is the guide type, [1] is the id
		// and [2] is the level.
		List<string> param =  Util.GetParamList (tran.parent.parent.parent.parent.name);
		int type = int.Parse(param[0]);
		int level = int.Parse(param[2]);
		// 修正类型
		switch (int.Parse(param[0])) {
		// 兵营
		case 8:
			type = 103;
			break;
		// 工匠 level0 建造 level1 1级建筑升级
		case 7:
			if (level == 0) {
				type = 100;
			} else {
				type = 101;
			}
			break;
		// 僧侣
		case 31:
			if (level == 0) {
				type = 100;
			} else {
				type = 101;
			}
			break;
		default:
			type = -1;
			break;
		}
		int id = int.Parse (param[1]);
		// For the building guide types, the id is taken as a building type and replaced by that
		// building's attribute id.
		if (type == 100 || type == 101) {
			BuildingAttribute attr = BuildingModel.GetBuildingAttrByType(id);
			id = attr.m_id;
		}
		// A building that is already upgrading switches the guide to type 150.
		if (type == 100) {
			int building_pos = BuildingModel.GetUpgradingBuildingPos(id);
			if (building_pos != -1) {
				type = 150;
			}
		}
		Hashtable hash_table = new Hashtable ();
		hash_table.Add("quest_guide_type", type);
		hash_table.Add ("id", id);
		MsgManager.Broadcast (MsgHelper.Action("QuestGuide", "action_open"), hash_table);
		// The window closes only after the guide open has been broadcast.
		MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	/// <summary>
	/// Acts the lack button.
	/// </summary>
	/// <returns>The lack button.</returns>
	/// <param name="map">Map.</param>
	public IEnumerator action_lack_btn(Hashtable map) {
		// The count falls back to 1 when the caller gives none.
		int num = 1;
		if (map.ContainsKey ("train_num")) {
			num = (int)map ["train_num"];
		}
		TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
		// Each requirement is re-evaluated for num. Only the first unmet one opens Resource, and
		// that call still receives the full requirement list; when all are met, nothing happens.
		for (int i = 0; i < detail.m_requirement.Count; ++i) {
			Requirement requirement = detail.m_requirement [i];
			requirement = TrainModel.UpdateRequirementMeet (requirement, num);
			// 需求资源不足
			if (!requirement.m_meeted) {
				Hashtable param = new Hashtable ();
				param.Add ("resource_id", requirement.m_id);
				param.Add ("require_dic", DataUtil.GetRequireResourceIdList (detail.m_requirement, num, true));
				param.Add ("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
				MsgManager.Broadcast (MsgHelper.Action ("Resource", "action_open"), param);
				break;
			}
		}
        yield break;
	}

	/// <summary>
	/// Reopening re-renders the window with the current resource state.
	/// </summary>
	private IEnumerator action_resource_callback(Hashtable map) {
		Hashtable temp = new Hashtable ();
		temp.Add ("troop_id", m_last_troop_id);
		MsgManager.Broadcast (MsgHelper.Action("TrainTroops", "action_open"), temp);
		yield break;
	}

	private IEnumerator action__d_requirement_item(Hashtable map){
		Transform button = (Transform)map ["button"];
		// The first parameter in the button name indexes the requirement list.
		List<string> param_list = Util.GetParamList (button.name);
		if (param_list.Count > 0) {
			int index = int.Parse (param_list [0]);
			TroopDetail detail = TrainModel.GetTroopDetail (m_last_troop_id);
			Requirement requir = detail.m_requirement [index];
			// Also updates the shared count, which the train button can reuse later.
			m_train_num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
			Hashtable hash_param = new Hashtable ();
			hash_param.Add ("resource_id", requir.m_id);
			hash_param.Add ("require_dic", DataUtil.GetRequireResourceIdList (detail.m_requirement, m_train_num, true));
			hash_param.Add ("resource_callback", MsgHelper.Action (m_cur_plugin, "action_resource_callback"));
			MsgManager.Broadcast (MsgHelper.Action ("Resource", "action_open"), hash_param);

		}
		yield break;
	}

	/// <summary>
	/// A mask click takes the same path as the close button.
	/// </summary>
	private IEnumerator action_ui_mask(Hashtable map) {
		MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_close_btn"), new Hashtable());
		yield break;
	}
}
