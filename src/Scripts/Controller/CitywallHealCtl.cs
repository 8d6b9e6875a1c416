/*
 * Runs the city-wall heal window. It opens on a troop id, loads that troop's wounded brief, its
 * detail and the wall space from CityWallModel, and renders them. Each button is handled by
 * broadcasting actions to this plugin or to the Citywall, Resource, SpeedUp, TroopTrainingPop and
 * Error plugins. m_last_troop_id is set only when action_open receives troop_id, and every later
 * handler works on that troop; m_heal_num and m_cost_gems carry a heal count and a gem price into
 * the callback that retries the heal. Normal and instant heals both check the count against the
 * detail's m_max_train_num before a request is sent, and both close the window on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CitywallHealCtl : WindowBaseCtl
{
	/// <summary>
	/// Page status sent on every open; kept from the last cur_status, so a reopen that gives none
	/// shows the same page again.
	/// </summary>
	private int m_troop_status = 0;
	/// <summary>
	/// Last requested heal count; it is kept when action_heal_btn gets no num_lb, so a retried heal
	/// uses the same amount.
	/// </summary>
	private int m_heal_num = 0;
	/// <summary>
	/// Gem price of the running action, set by SetMaxQueueErrorWindow and spent by
	/// action_train_pop_callback.
	/// </summary>
	private int m_cost_gems = 0;
	/// <summary>
	/// Stays -1 until action_open gets a troop_id; every handler looks the troop up with this id.
	/// </summary>
	private int m_last_troop_id = -1;

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		if (!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		// Without troop_id the window is activated, but nothing is loaded or rendered.
		if (hash_param.ContainsKey("troop_id"))
		{
			m_last_troop_id = (int)hash_param["troop_id"];
			CityWallBrief troop_brief = CityWallModel.GetCityWallWoundedBrief(m_last_troop_id);
			AddParam(hash_param, "brief", troop_brief);
			CityWallDetail troop_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
			AddParam(hash_param, "detail", troop_detail);	
			
			CityWallSpace space = CityWallModel.GetSpace ();
			AddParam (hash_param, "space", space);
			
			if (hash_param.Contains("cur_status"))
			{
				m_troop_status = (int)hash_param["cur_status"];
			}
			// Written back even when the caller gave none, so the view always receives a
			// cur_status.
			AddParam(hash_param, "cur_status", m_troop_status);
			RenderView(hash_param);
		}
	}


	public override IEnumerator action_close(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_close_btn(Hashtable map)
	{
		RenderView(map);
		yield break;
	}

	private IEnumerator action_item_icon_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_stats_btn"), new Hashtable());
		yield break;
	}

	private IEnumerator action_stats_btn(Hashtable map)
	{
		// Clears the incoming params, so only troop_id reaches the view.
		ClearParam(map);
		AddParam(map, "troop_id", m_last_troop_id);
		RenderView(map);
		yield break;
	}

	private IEnumerator action_heal_btn(Hashtable map)
	{
		if (map.ContainsKey("num_lb"))
		{
			m_heal_num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
		}
		
		CityWallDetail troop_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
		// Checked before the zero case. For example, num_lb "1,200" parses to 1200; with
		// m_max_train_num 1000 the lack flow opens with train_num 1200 and no heal is sent.
		if (m_heal_num > troop_detail.m_max_train_num)
		{
			Hashtable param = new Hashtable();
			param.Add("train_num", m_heal_num);
			
			MsgManager.Broadcast(MsgHelper.Action( m_cur_plugin, "action_lack_btn"), param);
			yield break;
		}
		if (m_heal_num == 0)
		{
			SetErrorWindow(DocmData.GetErrorDesc(10009));
			yield break;
		}
		// When IsHealAvailable is false, label 34045 is used if a heal is running and 34035
		// otherwise; it is formatted with building 36's name, or with the text "36" when that
		// lookup fails.
		if (!CityWallModel.IsHealAvailable())
		{
			int labelID = 34035;
			if (CityWallModel.IsHealing())
			{
				labelID = 34045;
			}
			
			DocmBaseData.Building tmpBuilding = new DocmBaseData.Building ();
			DocmBaseData.Building docm_building = tmpBuilding;
			if (!DocmData.TryBuildingById (36, ref docm_building)) {
				docm_building.name = "36";
			}	
			
			SetMaxQueueErrorWindow(DocmData.GetEscLabel(labelID, docm_building.name));
			yield break;
		}


		MdNetParam mdnp = CityWallModel.RequestHeal(m_last_troop_id, m_heal_num);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		// On a server error the window stays open and nothing else is broadcast.
		if (NetProtocol.GetErrCode(mdnp) != 0)
		{
			yield break;
		}

		MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_close"), null);
		Hashtable hash_table = new Hashtable();
		// A zero real heal time reopens Citywall; otherwise Citywall receives
		// action_train_or_heal_callback.
		if (CityWallModel.GetRealHealTime(m_last_troop_id, m_heal_num) == 0) {
			MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_table);
		} else {
			MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_train_or_heal_callback"), hash_table);
		}
	}

	private IEnumerator action_instant_heal_btn(Hashtable map)
	{
		// Requires num_lb in map; the count goes into a local, not into m_heal_num.
		int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
		if (num == 0)
		{
			SetErrorWindow(DocmData.GetErrorDesc(10009));
			yield break;
		}
		CityWallDetail troop_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
		// Over the limit, the window is reopened through action_resource_callback and error 10219
		// is shown.
		if (num > troop_detail.m_max_train_num)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
			SetErrorWindow(DocmData.GetErrorDesc(10219));
			yield break;
		}
		// This request is built only so its key5 value can be read; the callback builds and sends
		// its own.
		MdNetParam mdnp = CityWallModel.RequestInstantHeal(m_last_troop_id, num);
		// Below DataUtil.GetConsumeRemind() the heal goes straight to the callback; otherwise
		// MdUtil.ConsumeRemind asks first with label 16028 and calls back with the same
		// citywall_num.
		if ((int)mdnp.m_params["key5"] < DataUtil.GetConsumeRemind())
		{
			Hashtable hash_param = new Hashtable();
			hash_param.Add("citywall_num", num);
			MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_instant_heal_btn_callback"), hash_param);
			yield break;
		}
		string call_back = MsgHelper.Action("CitywallHeal", "action_instant_heal_btn_callback");
		Hashtable call_back_param = new Hashtable();
		call_back_param.Add("citywall_num", num);
		string content = DocmData.GetLabel(16028);
		MdUtil.ConsumeRemind(call_back, content, call_back_param);
	}

	private IEnumerator action_instant_heal_btn_callback(Hashtable hash_param)
	{
		int num = 0;
		// A missing citywall_num leaves num at 0, and that value is sent as is.
		if (hash_param.Contains("citywall_num"))
		{
			num = (int)hash_param["citywall_num"];
		}
		MdNetParam mdnp = CityWallModel.RequestInstantHeal(m_last_troop_id, num);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		if (err_code != 0)
		{
			// On failure the heal window is reopened for the same troop.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
			yield break;
		}
		
		MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_close"), null);
		Hashtable hash_table = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_train_or_heal_callback"), hash_table);
	}

	private IEnumerator action_speed_up_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		CityWallTrain train = CityWallModel.GetTraining();
		// Training takes precedence; the healing action is used only when the training action id
		// is 0.
		long action_id = train.m_action_id;
		if (action_id == 0)
		{
			action_id = CityWallModel.GetHealing().m_action_id;
		}
		param.Add("action_id", action_id);
		param.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_speed_up_callback"));
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), param);
		yield break;
	}

	private IEnumerator action_speed_up_callback(Hashtable hash_param)
	{
		Hashtable temp = new Hashtable();
		temp.Add("troop_id", m_last_troop_id);
		MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), temp);
		MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_open"), temp);
		yield break;
	}

	private void SetMaxQueueErrorWindow(string content)
	{
		CityWallTrain troop_train = CityWallModel.GetTraining();
		// Falls back to the healing action; if neither is running it returns, so action_heal_btn
		// then shows no popup at all.
		if (troop_train.m_action_id == 0) {
			troop_train = CityWallModel.GetHealing();
			if (troop_train.m_action_id == 0) {
				return;
			}

		}

		ActionDetail detail = ActionModel.GetActionDetail(troop_train.m_action_id);

		// Remaining seconds: for example, end 5000 at game time 4700 gives 300. DataUtil.TimeToGem
		// prices that, and the price is kept in m_cost_gems for the popup's speed-up callback.
		int time = (int)(detail.m_time_end - TimerManager.GameTime());
		m_cost_gems = DataUtil.TimeToGem(time);
		Hashtable param = new Hashtable();
		param.Add("recommend_desc", content);
		param.Add("speed_up_callback", MsgHelper.Action(m_cur_plugin, "action_train_pop_callback"));
		param.Add("cost_gems", m_cost_gems);
		MsgManager.Broadcast(MsgHelper.Action("TroopTrainingPop", "action_open"), param);
	}

	private IEnumerator action_train_pop_callback(Hashtable hash_param)
	{
		CityWallTrain train = CityWallModel.GetTraining();
		if (train.m_action_id == 0) {
			train = CityWallModel.GetHealing();
		}
		long action_id = train.m_action_id;
		// With no running action the gem request is skipped and the heal is retried directly.
		if (action_id != 0) {
			MdNetParam mdnp = ActionModel.RequestGemSpeedUp(action_id, m_cost_gems);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp);
			if (err_code != 0)
			{
				yield break;
			}
		}
		// Retries action_heal_btn for the same troop, relying on the m_heal_num kept from the
		// previous attempt.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_heal_btn"), null);
	}

	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable param = new Hashtable();
		param.Add("status", status);
		param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
	}


	public IEnumerator action_lack_btn(Hashtable map)
	{
		// Defaults to 1 when the caller gives no train_num.
		int need_num = 1;
		if (map.ContainsKey("train_num")) {
			need_num = (int)map["train_num"];
		}
		Hashtable param = new Hashtable();
		CityWallDetail troop_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
		for (int i = 0; i < troop_detail.m_requirement.Count; i++)
		{
			Requirement temp = troop_detail.m_requirement[i];
			// Each requirement is checked for need_num units; the first unmet one opens the
			// Resource window and the loop stops, so at most one window opens.
			temp = CityWallModel.UpdateRequirementMeet(temp, need_num);
			if (temp.m_meeted == false)
			{
				param.Add("resource_id", temp.m_id);
				param.Add("require_dic", DataUtil.GetRequireResourceIdList(troop_detail.m_requirement, need_num));
				param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
				MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
				break;
			}
		}
		yield break;
	}

	private IEnumerator action_resource_callback(Hashtable map)
	{
		Hashtable temp = new Hashtable();
		temp.Add("troop_id", m_last_troop_id);
		MsgManager.Broadcast(MsgHelper.Action("CitywallHeal", "action_open"), temp);
		yield break;
	}

	IEnumerator action__d_resource_item(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		// The button's name carries the requirement index as its first parameter; a name with no
		// parameters does nothing.
		List<string> param_list = Util.GetParamList(button.name);
		if (param_list.Count > 0)
		{
			int index = int.Parse(param_list[0]);
			CityWallDetail troop_detail = CityWallModel.GetCityWallWoundedDetail(m_last_troop_id);
			Requirement requir = troop_detail.m_requirement[index];
			Hashtable hash_param = new Hashtable();
			hash_param.Add("resource_id", requir.m_id);
			// num_lb must be present; its count scales the requirement list passed to Resource.
			int need_num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
			hash_param.Add("require_dic", DataUtil.GetRequireResourceIdList(troop_detail.m_requirement, need_num));
			hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
			MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);
		}
		yield break;
	}

	IEnumerator action_black_bg(Hashtable map)
	{
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}
}
