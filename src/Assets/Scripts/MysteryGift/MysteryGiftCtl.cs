/*
 * Controller for the mystery gift window. It reads the gift from UserData on open and on refresh.
 * A collect click starts an asynchronous request whose success and fail callbacks come back to
 * this plugin. Init must run once before any request so that the async replies reach
 * action_reset_btn, action_success_callback and action_fail_callback. action_close_btn and
 * action_set_acc_btn both broadcast this plugin's action_close, and action_set_acc_btn also opens
 * the Account window.
 */
using UnityEngine;
using System;
using System.Collections;

public class MysteryGiftCtl : WindowBaseCtl{
	public MysteryGiftCtl(){

	}
	const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.COLLECT_MYSTERY_GIFT;
	MysteryGift m_mystery_gift;
	bool m_window_closed = true;


	public static void Init()
	{
		// Each listener maps the async request prefix plus an action name onto the plain action of
		// the same name.
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MysteryGift", "action_reset_btn"), MsgHelper.Action("MysteryGift", "action_reset_btn"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MysteryGift", "action_success_callback"), MsgHelper.Action("MysteryGift", "action_success_callback"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("MysteryGift", "action_fail_callback"), MsgHelper.Action("MysteryGift", "action_fail_callback"), false);
	}

	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		m_mystery_gift = UserData.GetMysteryGift();
		AddParam(map, "gift", m_mystery_gift);
		m_window_closed = false;
		RenderView(map);

	}

	public IEnumerator action_can_collect_btn(Hashtable map){
		// Set before the request so that other code sees a tween pending. The fail callback clears
		// it.
		EffectModel.m_is_playing_tween = true;
		MdNetParam mdnp = UserData.RequestGetMystery();
		AddParam(map, "button", map["button"]);
		// Rendering before the request lets the view grey the buttons and show a loading object
		// where the clicked button was.
		RenderView(map);
		mdnp.m_wait_time = 0.9f;
		// The request is keyed by m_cur_btn_type and the clicked button. The view checks that key
		// through NetParamCtlModel.IsWaitingForReq.
		NetParamCtlModel.AsyncRequest(mdnp,
		                              m_cur_plugin,m_cur_btn_type,(Transform)map["button"],
		                              MsgHelper.Action("MysteryGift", "action_success_callback"),null,
		                              MsgHelper.Action("MysteryGift", "action_fail_callback"),null);
		yield break;
	}

	void action_success_callback(Hashtable map){
		RenderView(map);

	}

	void action_fail_callback(Hashtable map){
		EffectModel.m_is_playing_tween = false;
		RenderView(map);
	}

	IEnumerator action_reset_btn(Hashtable map){
		SeqType rst = (SeqType)map["type"];
		AddParam(map, "type", rst);
		RenderView(map);
		yield break;
	}

	void PlayCollectEffect(Hashtable map){
		Hashtable ht_param = new Hashtable();
		Transform btn = (Transform)map["button"];
		
		System.Collections.Generic.List<Reward> reward_list = new System.Collections.Generic.List<Reward>();
		reward_list.Add(m_mystery_gift.m_reward);
		
		Vector3 sp = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(btn.position);		
		CollectEffectParam cp = EffectModel.GetSimpleCollectParam(sp, reward_list, null, Vector3.zero, false);
		ht_param.Add("collect_effect_parma", cp);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), ht_param);
	}


	IEnumerator action_refresh_gift(Hashtable map){
		m_mystery_gift = UserData.GetMysteryGift();
		AddParam(map, "gift", m_mystery_gift);
		// A gift that is no longer valid closes the window, but the view still receives the new
		// gift.
		if(!m_mystery_gift.m_is_valid){
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		}
		RenderView(map);
		yield break;
	}

	public override IEnumerator action_close(Hashtable map)
	{
		m_window_closed = true;
		RenderView(map);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);		
		yield break;
	}

	public IEnumerator action_set_acc_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), null);
		yield break;
	}
}
