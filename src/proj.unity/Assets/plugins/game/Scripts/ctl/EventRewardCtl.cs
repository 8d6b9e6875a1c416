/*
 * Opens the reward window by running the base open, storing the five parameters it was given and
 * rendering; closing runs the base close and renders again.
 */
using System.Collections;
using UnityEngine;

//活动奖励窗口: Event's and AllianceMission's rank rewards, or one history rank's reward ("page_status")

public class EventRewardCtl : WindowBaseCtl
{
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// A Hashtable yields null for a missing key, so absent parameters are passed on as null.
		AddParam(hash_param, "page_status", hash_param["page_status"]);
		AddParam(hash_param, "reward_list", hash_param["reward_list"]);
		AddParam(hash_param, "number", hash_param["number"]);
		AddParam(hash_param, "player_name", hash_param["player_name"]);
		AddParam(hash_param, "reward", hash_param["reward"]);
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		// Sends a fresh empty table, so nothing from this hash_param reaches action_close.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}
}
