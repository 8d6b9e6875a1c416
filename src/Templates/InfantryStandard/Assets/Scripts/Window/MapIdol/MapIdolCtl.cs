/*
 * Drives the idol detail window. Opening picks a map position, renders a placeholder from the
 * cached brief, then requests full info from the server and renders again with the status.
 * m_map_pos is static, so later refresh and tab actions reuse the position from the last open. The
 * view triggers those actions by broadcasting to "MapIdol". Tab actions read boost rewards, or the
 * rank and participant lists, from MapIdolModel and pass them to the view through hash_param,
 * together with a re_pos flag. Clicked alliance rows open the alliance details or an error popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MapIdolCtl : WindowBaseCtl {
	
	// idol info
	private MapIdolBiref m_idol_brief;
	
	public MapIdolCtl() {

	}

	/// <summary>
	/// Static, so it is shared by every instance and keeps its value between openings; refresh and
	/// rank actions depend on it.
	/// </summary>
	static private int m_map_pos;
	
	#region action
	
	private IEnumerator action_init(Hashtable hash_param) {
		yield return StartCoroutine(base.action_init(hash_param));
	}
	
	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));
		

		// Falls back to the first listed position unless the caller passes "map_pos".
		m_map_pos = Const.MAP_IDOL_POS_LIST[0];

		if (hash_param.ContainsKey("map_pos"))
		{
			m_map_pos = (int)hash_param["map_pos"];
		}

	
		// idol brief
		
		m_idol_brief = MapIdolModel.GetMapIdolBiref(m_map_pos);

		AddParam(hash_param, "map_idol_biref", m_idol_brief);
		// Step 0 tells the view to show only the empty page with the idol's name while the request
		// is pending.
		AddParam(hash_param, "request_step", 0);
		RenderView(hash_param);
		
		// idol detail info
		MdNetParam mdnp = MapIdolModel.RequestIdolInfo(m_map_pos);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		
		// On a request error the window stays at step 0, showing just the placeholder.
		if (0 != err_code) {
			yield break;
		}
		
		// The brief is read again after the reply so the step-1 render uses data fetched after the
		// request.
		m_idol_brief = MapIdolModel.GetMapIdolBiref(m_map_pos);
		AddParam(hash_param, "map_idol_biref", m_idol_brief);

		int status = m_idol_brief.m_status;
		AddParam(hash_param, "status", status);
        // Step 1 makes the view show the detail page and choose a tab from the status.
        AddParam(hash_param, "request_step", 1);

		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param) {
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}
	
	private IEnumerator action_refresh_map_idol_detail (Hashtable hash_param) {
		// The incoming params are cleared first, so the view sees only what is added below.
		ClearParam(hash_param);

		// The scroll position is reset unless the caller passes "re_pos" false; on a request error
		// nothing is re-rendered.
		bool re_pos = true;
		if (hash_param.ContainsKey("re_pos"))
		{
			re_pos = (bool)hash_param["re_pos"];
		}

		MdNetParam mdnp = MapIdolModel.RequestIdolInfo(m_map_pos);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		
		if (0 != err_code) {
			yield break;
		}

		MapIdolBiref mib = MapIdolModel.GetMapIdolBiref(m_map_pos);
		AddParam(hash_param, "map_idol_biref", mib);
		AddParam(hash_param, "re_pos", re_pos);
		RenderView(hash_param);
	}

	public IEnumerator action_back_btn(Hashtable hash_param) {
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action__d_rank_item(Hashtable hash_param) {
		Transform button = (Transform)hash_param["button"];
		// The alliance id is the first parameter carried in the clicked row's name; a failed parse
		// leaves 0, which then goes through IsValidId.
		List<string> param = Util.GetParamList(button.name);
		int alliance_id = 0;
		int.TryParse(param[0], out alliance_id);

		if (AllianceModel.IsValidId(alliance_id))
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("top", true);
			hash_table.Add("aid", alliance_id);
			MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);
			yield break;
		}
		else
		{
			Hashtable hash_table = new Hashtable();
			string content = string.Empty;
			// If the id is not valid, an error popup opens with a fixed error text and status 0
			// instead of the alliance details.
			content = DocmData.GetErrorDesc(20028);
			hash_table.Add("content", content);
			hash_table.Add("status", (int)0);
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
			yield break;
		}
	}

	public IEnumerator action__d_participants_item(Hashtable hash_param) {
		// Handles participant rows the same way as rank rows: a valid alliance id opens its
		// details, and anything else opens the error popup.
		Transform button = (Transform)hash_param["button"];
		List<string> param = Util.GetParamList(button.name);
		int alliance_id = 0;
		int.TryParse(param[0], out alliance_id);
		
		if (AllianceModel.IsValidId(alliance_id))
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("top", true);
			hash_table.Add("aid", alliance_id);
			MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);
			yield break;
		}
		else
		{
			Hashtable hash_table = new Hashtable();
			string content = string.Empty;
			content = DocmData.GetErrorDesc(20028);
			hash_table.Add("content", content);
			hash_table.Add("status", (int)0);
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
			yield break;
		}
	}

	public IEnumerator action_boost_tab_btn(Hashtable hash_param) {
		// Uses m_idol_brief, so it needs action_open to have set the brief first; re_pos is always
		// true here.
		List<BuffReward> buff_reward_list = MapIdolModel.GetMapIdolBuffRewardList(m_idol_brief.m_id);
		AddParam(hash_param, "buff_reward_list", buff_reward_list);
		AddParam(hash_param, "re_pos", true);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_rank_tab_btn(Hashtable hash_param) {
		// Both lists are always fetched; the view picks which one to show from the idol's status.
		List<MapIdolRank> map_idol_rank_list = MapIdolModel.GetRankResultList(m_map_pos);
		List<MapIdolRank> map_idol_participate_list = MapIdolModel.GetParticipantsList(m_map_pos);
		AddParam(hash_param, "map_idol_rank_list", map_idol_rank_list);
		AddParam(hash_param, "map_idol_participate_list", map_idol_participate_list);
		AddParam(hash_param, "re_pos", true);
		RenderView(hash_param);
		yield break;
	}
	#endregion
}
