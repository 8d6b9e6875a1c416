/*
 * Controls the hospital building window. It collects healing state, capacity, wounded troops and
 * help info from the models into the parameter table and renders the view. Speed-up, cancel and
 * help actions all work on the single healing action id from HospitalModel.GetHealingBreif, and on
 * success they reopen a window to redraw from fresh model data. Cancelling goes through a
 * confirmation window whose confirm action calls action_train_cancel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HospitalCtl : BuildingBaseCtl
{
    TroopBrief m_last_select_troop;
    /// <summary>
    /// Starts at -1.
    /// </summary>
    int m_cur_idx = -1;

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// The base open runs first, so m_building_detail is available for the help lookup below.
		yield return StartCoroutine(base.action_open(hash_param));

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true); //no update is needed
		}

		ClearParam(hash_param);

		// 小界面数据
		bool is_healing = HospitalModel.HasHealingTroop();
		AddParam(hash_param, "is_healing", is_healing);

		TroopHealBrief troop_healing = HospitalModel.GetHealingBreif();
		AddParam(hash_param, "troop_healing", troop_healing);

		HospitalSpace hospital_space = HospitalModel.GetHospitalSpace();
		AddParam(hash_param, "hospital_space", hospital_space);

		List<TroopWoundedBrief> brief_list = HospitalModel.GetWoundedBriefList();
		AddParam(hash_param, "wouneded_brief", brief_list);

		// help info
		LevelHelpInfo help_info = HelpModel.GetHelpInfo(1000, m_building_detail.m_id, m_building_detail.m_level);
		AddParam(hash_param, "help_info", help_info);

		// re_position
		bool re_position = true;
		if (hash_param.ContainsKey("re_position"))
		{
			re_position = (bool)hash_param["re_position"];
		}
		AddParam(hash_param, "re_position", re_position);

		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));

		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_back_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}
	
	/// <summary>
	/// The troop id is the first parameter parsed from the clicked row's name; int.Parse throws if
	/// it is not numeric.
	/// </summary>
	IEnumerator action__d_troop_list_item(Hashtable hash_param)
	{
		Transform button = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);

		ClearParam(hash_param);
		AddParam(hash_param, "troop_id", int.Parse(param[0]));
		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Forwards the click unchanged to the Hospital plugin's heal-list handler.
	/// </summary>
	IEnumerator action__d_healing_list_item(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("Hospital", "action__d_heal_list_item"), hash_param);
		yield break;
	}
	IEnumerator action_item_speed_up_btn(Hashtable hash_param)
	{
		Hashtable hash_table = new Hashtable();
		long action_id = HospitalModel.GetHealingBreif().m_action_id;
        hash_table.Add("action_id", action_id);
		// After the speed-up window finishes, this callback reopens the hospital so it redraws.
		hash_table.Add("action_callback", MsgHelper.Action("Hospital", "action_open"));
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
		yield break;
	}
	/// <summary>
	/// Asks for confirmation first. Status 1 is passed to the error window, and its confirm action
	/// is action_train_cancel on the current plugin.
	/// </summary>
	IEnumerator action_item_cancel_btn(Hashtable hash_param)
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetErrorDesc(10129));
		err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_train_cancel"));

		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield break;
	}

	void SetErrorWindow(string content, int status = 0)
	{
		Hashtable error_param = new Hashtable();
		error_param.Add("status", status);
		error_param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_param);
	}

	/// <summary>
	/// Reads the healing action id again at confirm time. If the server returns an error, the
	/// window is left as it is.
	/// </summary>
	public IEnumerator action_train_cancel(Hashtable map)
	{
		TroopHealBrief troop_heal_brief = HospitalModel.GetHealingBreif();
		MdNetParam mdnp = HospitalModel.RequestTroopHealCancel(troop_heal_brief.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		int err_code = NetProtocol.GetErrCode(mdnp);
		if (err_code != 0)
		{
			yield break;
		}
        
		MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), new Hashtable());
		yield break;
	}


	IEnumerator action_item_help_btn(Hashtable hash_param)
	{
        TroopHealBrief heal_brief = HospitalModel.GetHealingBreif();
        MdNetParam mdnp = AllianceModel.RequestHelpSelf(heal_brief.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0)
        {
            yield break;
        }
        // After a successful help request, the current plugin reopens with a null table.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), null);
		yield break;
	}

	/// <summary>
	/// Refreshes only capacity, wounded list and healing state. Help info and re_position are not
	/// added here.
	/// </summary>
	IEnumerator action_heal_btn_callback(Hashtable hash_param)
	{
		ClearParam(hash_param);
		HospitalSpace hospital_space = HospitalModel.GetHospitalSpace();
		AddParam(hash_param, "hospital_space", hospital_space);

		List<TroopWoundedBrief> brief_list = HospitalModel.GetWoundedBriefList();
		AddParam(hash_param, "wouneded_brief", brief_list);

		bool is_healing = HospitalModel.HasHealingTroop();
		AddParam(hash_param, "is_healing", is_healing);

		TroopHealBrief troop_healing = HospitalModel.GetHealingBreif();
		AddParam(hash_param, "troop_healing", troop_healing);

		RenderView(hash_param);
		yield break;
	}
}
