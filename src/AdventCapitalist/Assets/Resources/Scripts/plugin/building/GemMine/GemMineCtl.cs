/*
 * Drives the gem mine screen. Opening fetches the current gem mine detail list into the parameter
 * map and renders it, and the refresh action repeats that fetch. While the screen is open, a
 * one-second poll watches the building's max level and broadcasts a refresh once that level
 * changes. The button actions send end-dig and collect requests to the server, then broadcast a
 * refresh so the view reads the digging status again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemMineCtl : BuildingBaseCtl {
	int m_building_level;

	public GemMineCtl()
	{
	}

	public static void Init()
	{
	}

	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// The level is cached so CheckHasLevelUp can detect a change. Polling starts only while
		// this level differs from the value returned for function 27. Any earlier poll is
		// cancelled first, so reopening the screen never stacks two polls.
		m_building_level = BuildingModel.GetMaxLevel(64);
		CancelInvoke("CheckHasLevelUp");
		if(m_building_level != BuildingModel.GetGameMaxLvByFunction(27))
		{
			InvokeRepeating("CheckHasLevelUp", 1.0f, 1.0f);
		}
		List<GemMineDetail> gem_mine_cur = GemMineModel.GetGemMineDetailList();
		AddParam(map, "gem_mine_cur", gem_mine_cur);
		RenderView(map);
		yield break;
	}

	public IEnumerator action_refresh(Hashtable map) 
	{
		List<GemMineDetail> gem_mine_cur = GemMineModel.GetGemMineDetailList();
		AddParam(map, "gem_mine_cur", gem_mine_cur);
		RenderView(map);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		CancelInvoke("CheckHasLevelUp");
		ClearParam(hash_param);
		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_back_btn(Hashtable hash_param)
	{
		Hashtable map = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		ClearParam(hash_param);
		yield break;
	}

	IEnumerator action__d_gem_mine_list_item(Hashtable hash_param)
	{
		Transform item = (Transform)hash_param["button"];
		// The item's name carries its id as the first parameter, which the view's
		// SetGemMineItemValue prepends when it fills the row.
		List<string> param = Util.GetParamList(item.name);
		int id = int.Parse(param[0]);
		Hashtable map = new Hashtable();
		map.Add("id" , id);
		MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_open"), map);
		yield break;
	}
    
	IEnumerator action_digging_state_btn(Hashtable hash_param)
	{
		// The end-dig request is deferred to action_recall_btn_callback, which the reminder dialog
		// is given as its callback.
		string call_back = MsgHelper.Action("GemMine", "action_recall_btn_callback");
		Hashtable call_back_param = new Hashtable();
		string content = DocmData.GetErrorDesc(10253);
		GemMineModel.GemMineRemind(call_back, content, call_back_param, 
		                           DocmData.GetLabel(124), DocmData.GetLabel(67021), DocmData.GetLabel(67022));
		yield break;
	}

	IEnumerator action_finish_state_btn(Hashtable hash_param)
	{
		int id = GemMineModel.GetDiggingId();
		GemMineDetail cur_detail = GemMineModel.GetGemMineDetailById(id);
		// This uses the same formula the view shows as income: workers plus workers × rate /
		// 10000, rounded. For example, rate 2500 and 40 workers give 40 + 10 = 50.
		int in_come = (int)Mathf.RoundToInt(cur_detail.m_rate * cur_detail.m_digging_wokers / 10000f + cur_detail.m_digging_wokers);
		MdNetParam net_param = GemMineModel.RequestGemMineCollect(in_come);
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
		MusicManager.Play(((Enum_Music)Enum_Music.Collect_Mystery_Gift).ToString(), false, 1f, false);
		RenderView(hash_param);
		MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), hash_param);
		yield break;
	}

	IEnumerator action_recall_btn_callback(Hashtable map)
	{
		MdNetParam net_param = GemMineModel.RequestGemMineEndDig();
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
		MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), map);
		yield break;
	}

	void CheckHasLevelUp()
	{
		if(!m_trans.gameObject.activeSelf)
		{
			CancelInvoke("CheckHasLevelUp");
		}
		// Any change in the max level is handled once: the cached level is bumped, a refresh is
		// broadcast and polling stops.
		if(m_building_level != BuildingModel.GetMaxLevel(64))
		{
			m_building_level ++;
			MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), new Hashtable());
			CancelInvoke("CheckHasLevelUp");
		}
	}
}
