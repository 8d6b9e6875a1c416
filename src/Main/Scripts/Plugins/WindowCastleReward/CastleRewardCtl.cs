/*
 * Opens a reward window for the task in "task_detail", optionally after a one-second wait, then
 * plays music and renders. The collect button plays a collect effect that starts from the button's
 * screen position, then closes the window. Closing removes the task id from TaskModel's cache.
 * action_open must run first, since collect and close both read m_task_detail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleRewardCtl : WindowBaseCtl
{
	private TaskDetail m_task_detail;

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		m_task_detail = (TaskDetail)hash_param["task_detail"];
		// "need_delay" is optional, and only a true value adds the wait.
		if (hash_param.Contains("need_delay") && (bool)hash_param["need_delay"])
		{
			yield return new WaitForSeconds(1f);
		}
		AddParam(hash_param, "task_detail", m_task_detail);
		MusicManager.StartPlayProminentMusic(Enum_Music.chengbaoshengji.ToString());
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		TaskModel.RemoveCacheTaskId(m_task_detail.m_id);
		PopTipsCtl.PopTipsShowing = false;
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_collect_btn(Hashtable hash_param)
	{
		// The flag is set before the half-second wait and is not cleared here.
		EffectModel.m_is_playing_tween = true;
		yield return new WaitForSeconds(0.5f);
		PlayCollectEffect(hash_param);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}

	private void PlayCollectEffect(Hashtable map)
	{
		Transform transform = (Transform)map["button"];
		// Converts the button's world position to screen space through the UI camera, giving the
		// effect its start point.
		Vector3 fromPos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(transform.position);
		CollectEffectParam simpleCollectParam = EffectModel.GetSimpleCollectParam(fromPos, m_task_detail.m_reward_list, null, default(Vector3));
		Hashtable hashtable = new Hashtable();
		hashtable.Add("collect_effect_parma", simpleCollectParam);
		hashtable.Add("play_sound", true);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hashtable);
	}
}
