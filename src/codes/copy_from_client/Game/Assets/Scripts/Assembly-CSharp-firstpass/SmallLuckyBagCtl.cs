/*
 * Runs a three-bag lucky-bag window tied to the dragon trial. On open, it first sends any
 * outstanding monster attacks to the server so the attack counters agree. If that request fails,
 * it closes both this window and the DragonTrial window. Otherwise it stores an optional callback
 * message and renders the uncollected state. Picking a bag sends one open request and renders
 * three times: request_step 0 before sending, 1 after the reply, and 2 with the reward list once
 * it succeeds.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class SmallLuckyBagCtl : WindowBaseCtl
{
	/// <summary>
	/// Sent to the view as "has_collect"; it becomes true only after a successful open request,
	/// which switches the view to the reward display.
	/// </summary>
	private bool m_has_collect;
	/// <summary>
	/// Makes extra clicks while an open request is in flight return at once.
	/// </summary>
	private bool m_is_collecting;
	private string m_callback;
	private Hashtable m_callback_param;	
	/// <summary>
	/// Index of the picked bag, parsed from the clicked item's name; -1 until a bag is picked.
	/// </summary>
	private int m_cur_select = -1;
	
	public SmallLuckyBagCtl()
	{
	}
	
	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		
		m_has_collect = false;
		m_is_collecting = false;
		AddParam(map,"has_collect", m_has_collect);
		AddParam(map, "cur_select", m_cur_select);
		
		DragonTrialMonster monster = DragonTrialModel.GetDragonTrialMonsterInfo();
		DragonTrialBaseInfo base_info = DragonTrialModel.GetDragonTrialBaseInfo();
		// Syncs only when the counters differ, sending the total attack count. When the counters
		// already match, no request is made.
		if (monster.m_cur_attack_times != monster.m_total_attack_times)
		{
			MdNetParam mdnp = DragonTrialModel.RequestAttackMonster(base_info.m_cur_status, monster.m_total_attack_times);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			// On a nonzero error code both windows close and RenderView is never reached.
			if (err_code != 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null); 
				MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);
				yield break;
			}
		}
		if (map.ContainsKey("callback"))
		{
			m_callback = (string)map["callback"];
			if (map.ContainsKey("callback_param"))
			{
				m_callback_param = (Hashtable)map["callback_param"];
			}
			else
			{
				m_callback_param = new Hashtable();
			}			
		}
		else
		{
			// An empty callback makes action_close_btn broadcast nothing.
			m_callback =  string.Empty;
		}

		RenderView(map);
	}
	
	public override IEnumerator action_close(Hashtable map)
	{
		RenderView(map);
		yield break;
	}
	
	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		RenderView(hash_param);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		
		if (!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback,m_callback_param);
		}
		yield break;
	}
	
	public IEnumerator action_can_collect_btn(Hashtable hash_param)
	{
		if (m_is_collecting)
		{
			yield break;
		}
		m_is_collecting = true;
		Transform btn = (Transform)hash_param["button"];
		// Climbs from the clicked transform to the nearest ancestor whose name contains
		// "reward_item"; the first parameter in that name is the bag index.
		while (!btn.name.Contains("reward_item"))
		{
			btn = btn.parent;
		}
		List<string> param = Util.GetParamList(btn.name);
		m_cur_select = int.Parse(param[0]);
		List<Reward> need_reward_list = DragonTrialModel.GetSmallLuckyBagRewardList();
		MdNetParam mdnp = DragonTrialModel.RequestOpenSmallLuckyBag();
		// The view greys the window at step 0, restores it at step 1, and draws rewards at step 2.
		AddParam(hash_param, "request_step", 0);		
		RenderView(hash_param);
		
		mdnp.m_wait_time = 0.9f;
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		
		AddParam(hash_param, "request_step", 1);
		RenderView(hash_param);

		int err_code = NetProtocol.GetErrCode(mdnp, true);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null); 
			MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);
			yield break;
		}
		
		m_has_collect = true;
		// Clears the stored "dragon_trial_attack" field by writing a JSON null.
		SaveFile();
		AddParam(hash_param,"has_collect", m_has_collect);
		AddParam(hash_param, "cur_select", m_cur_select);
		AddParam(hash_param, "reward_list", need_reward_list);
		AddParam(hash_param, "request_step", 2);
		MusicManager.Play(Enum_Music.Open_Chest.ToString(), true, 1.0f, false);
		RenderView(hash_param);
		m_is_collecting = false;
	}
	
	public void SaveFile()
	{
		ConfigUtil.ModifyField("dragon_trial_attack", new JSONObject(JSONObject.Type.NULL));
	}
}
