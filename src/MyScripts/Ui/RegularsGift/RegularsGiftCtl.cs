/*
 * Controls the regular gift window. Opening records an optional callback action and its
 * parameters, fetches the gift from DragonTrialModel and renders it. Collecting sends the request
 * synchronously, rendering request_step 0 before it and request_step 1 with the return code after
 * it. On success it plays the collect effect from the clicked button and closes the window.
 * Closing broadcasts the stored callback, if any.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RegularsGiftCtl : WindowBaseCtl
{
	private RegularGiftData m_regular_gift;
	private string m_callback = string.Empty;
	private Hashtable m_callback_param = new Hashtable();

	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		// The callback state is reset on every open, so an open without callback clears the
		// previous one and action_close then broadcasts nothing.
		if (map.ContainsKey("callback"))
		{
			this.m_callback = (string)map["callback"];
			if (map.ContainsKey("callback_param"))
			{
				this.m_callback_param = (Hashtable)map["callback_param"];
			}
			else
			{
				this.m_callback_param = new Hashtable();
			}
		}
		else
		{
			this.m_callback = string.Empty;
			this.m_callback_param = new Hashtable();
		}
		this.m_regular_gift = DragonTrialModel.GetRegularGiftData();
		this.AddParam(map, "gift", this.m_regular_gift);
		this.RenderView(map);
		yield break;
	}

	public IEnumerator action_can_collect_btn(Hashtable map)
	{
		// The tween flag is set before the request and cleared here only on failure; on success it
		// is left set for the collect effect.
		EffectModel.m_is_playing_tween = true;
		MdNetParam mdnp = DragonTrialModel.RequestCollectRegularsGift();
		this.AddParam(map, "request_step", 0);
		this.RenderView(map);
		mdnp.m_wait_time = 0.9f;
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int ret = NetProtocol.GetErrCode(mdnp, true);
		this.AddParam(map, "return_code", ret);
		this.AddParam(map, "request_step", 1);
		this.RenderView(map);
		if (ret == 0)
		{
			this.PlayCollectEffect(map);
			MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), null);
		}
		else
		{
			EffectModel.m_is_playing_tween = false;
		}
		yield break;
	}

	private void PlayCollectEffect(Hashtable map)
	{
		Hashtable hashtable = new Hashtable();
		Transform button = (Transform)map["button"];
		List<Reward> list = new List<Reward>();
		list.Add(this.m_regular_gift.m_reward);
		// The effect starts at the button's screen position under the UI camera, so map must carry
		// the clicked button transform.
		Vector3 effect_vect = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(button.position);
		CollectEffectParam simpleCollectParam = EffectModel.GetSimpleCollectParam(effect_vect, list, (List<BuffReward>)null, default(Vector3), false);
		hashtable.Add("collect_effect_parma", simpleCollectParam);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hashtable);
	}

	public override IEnumerator action_close(Hashtable map)
	{
		if (!string.IsNullOrEmpty(this.m_callback))
		{
			MsgManager.Broadcast(this.m_callback, this.m_callback_param);
		}
		this.RenderView(map);
		yield break;
	}
}
