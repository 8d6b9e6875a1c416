/*
 * Draws the mystery gift window in one of two layouts chosen by the gift's status. Status 0 shows
 * either a countdown or a collectable reward, depending on m_end_time, while statuses 1 and 2 show
 * the account layout. Two tab groups select the visible action panel and image. A collect click
 * greys every RestoreGrayColor part and replaces the button with a loading object until the
 * request resets, succeeds or fails. On success the collect effect plays from the button and the
 * window closes.
 */
using UnityEngine;
using System;
using System.Collections;

public class MysteryGiftView : WindowBaseView{
	
	UIPlayTween m_play_tween;
	TabGroup m_tab_group = new TabGroup();
	TabGroup m_img_tab_group = new TabGroup();

	MysteryGift m_mystery_gift;
	GameObject m_load_anim;
	const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.COLLECT_MYSTERY_GIFT;

	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(new string[]{"collect_rest_time", "collect_img", "uncollect_img", "collect_desc", "can_collect_tab", "beauty_bg", "can_not_collect_tab", "mysterious_girl"});

		m_tab_group.AddTab(m_ui_container["can_collect_tab"].transform);
		m_tab_group.AddTab(m_ui_container["not_collect_tab"].transform);
		m_tab_group.AddTab(m_ui_container["set_acc_tab"].transform);

		m_img_tab_group.AddTab(m_ui_container["collect_img"].transform);
		m_img_tab_group.AddTab(m_ui_container["uncollect_img"].transform);

	}
	
	public override IEnumerator view_open(Hashtable map)
	{
		this.m_mystery_gift = (MysteryGift)map["gift"];
		// An invalid gift returns before activation and the tween, so nothing is shown.
		if(this.m_mystery_gift.m_is_valid == false){
			yield break;
		}
		Util.SetActive(m_trans, true);
		m_play_tween.Play(true);
		SetMysteryGiftDetail();

		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		// Reapplies the grey state from any pending request, so a window reopened during a collect
		// still looks busy.
		SetGrayBtn(grays);

		CleanLoadAnim();
	}

	void view_refresh_gift(Hashtable map)
	{
		this.m_mystery_gift = (MysteryGift)map["gift"];
		if (m_mystery_gift.m_is_valid)
		{
			SetMysteryGiftDetail();
		}	
	}

	void SetMysteryGiftDetail(){
		this.CancelInvoke("RefreshMysteryBoxTimeLeft");
		// Any status other than 0, 1 or 2 leaves the page as it was, with the countdown already
		// cancelled.
		switch(m_mystery_gift.m_status){
		case 0:
			SetNoramlStatus();
			break;
		case 1:
		case 2:
			SetAccStatus();
			break;
		}

	}

	void SetNoramlStatus(){
		// Example: an end time of 1000 and a game time of 940 leave 60, so the countdown page is
		// shown. At 1000 or later the reward is collectable.
		long left_time = m_mystery_gift.m_end_time - TimerManager.GameTime();
		if(left_time <= 0){		
			m_img_tab_group.SetTab(m_ui_container["collect_img"].transform);
			m_tab_group.SetTab(m_ui_container["can_collect_tab"].transform);
			m_ui_container["box_img"].icon = DataUtil.GetIconName(1000, 123);

			// Type 1 rewards use a fixed icon instead of the reward's own icon name.
			if(m_mystery_gift.m_reward.m_type == 1)
			{
				m_ui_container["collect_img"].icon = "72-1";
			}
			else
			{
				m_ui_container["collect_img"].icon = m_mystery_gift.m_reward.m_icon_name;
			}
			
			m_ui_container["collect_desc"].text = m_mystery_gift.m_reward.m_name + " " + DocmData.GetEscLabel(48, Util.LongValueToCommaString(m_mystery_gift.m_reward.m_num));
			m_ui_container["collect_img"].transform.localPosition = new Vector3(2, 99, 0);
			m_ui_container["uncollect_img"].active = false;

		}else{
			m_img_tab_group.SetTab(m_ui_container["uncollect_img"].transform);
			m_ui_container["uncollect_img"].icon = DataUtil.GetIconName(1000, 80);

			m_tab_group.SetTab(m_ui_container["not_collect_tab"].transform);

			m_ui_container["collect_img"].transform.localPosition = new Vector3(2, 99, 0);
			// The first tick after 0.01 seconds fills the label almost at once, then it updates
			// once a second.
			this.InvokeRepeating("RefreshMysteryBoxTimeLeft", 0.01f, 1f);			
		}
	}

	void SetAccStatus(){
		m_img_tab_group.SetTab(m_ui_container["collect_img"].transform);
		m_tab_group.SetTab(m_ui_container["set_acc_tab"].transform);

		m_ui_container["acc_bg_img"].active = true;
		m_ui_container["acc_bg_img"].icon = DataUtil.GetIconName(1001, 8);
		m_ui_container["acc_bg_img"].MakePixelPerfect();
		m_ui_container["acc_bg"].icon = DataUtil.GetIconName(1000, 102);
		m_ui_container["acc_bg"].MakePixelPerfect();
		
		if(m_mystery_gift.m_reward.m_type == 1)
		{
			m_ui_container["collect_img"].icon = "72-1";
		}
		else
		{
			m_ui_container["collect_img"].icon = m_mystery_gift.m_reward.m_icon_name;
		}
		m_ui_container["box_img"].icon = DataUtil.GetIconName(1000, 123);
		m_ui_container["collect_img"].transform.localPosition = new Vector3(0, 165, 0);
		m_ui_container["gems_desc"].text = m_mystery_gift.m_reward.m_name + " " + DocmData.GetEscLabel (48, " " + Util.LongValueToCommaString(m_mystery_gift.m_reward.m_num));
		
		m_ui_container["acc_title_lb"].text = DocmData.GetEscLabel (62070, Util.LongValueToCommaString(m_mystery_gift.m_reward.m_num));
		m_ui_container["uncollect_img"].active = false;

		// Status 1 offers the account button and status 2 the collect button, both in the same
		// tab.
		if(m_mystery_gift.m_status == 1){			
			m_ui_container["set_acc_tab"]["set_acc_btn"].active = true;
			m_ui_container["set_acc_tab"]["can_collect_btn"].active = false;
		}else{
			m_ui_container["set_acc_tab"]["set_acc_btn"].active = false;
			m_ui_container["set_acc_tab"]["can_collect_btn"].active = true;
		}
	}

	void RefreshMysteryBoxTimeLeft ()
	{
		// Stops ticking once the window is hidden.
		if(this.m_ui_container[this.m_trans].active == false)
		{
			this.CancelInvoke("RefreshMysteryBoxTimeLeft");
			return;
		}
		long left_time = this.m_mystery_gift.m_end_time - TimerManager.GameTime();
		// Only a negative remainder switches the layout, so a remainder of 0 still shows as a
		// countdown for one tick. SetMysteryGiftDetail cancels this invoke before the normal
		// status is redrawn.
		if(left_time < 0){
			SetMysteryGiftDetail();
			return;
		}
		m_ui_container["collect_rest_time"].text = Util.SecToDHMS((int)left_time);
		DataUtil.SetBtnInnerInfo(m_ui_container["time_left"].transform);
	}

	public void view_can_collect_btn(Hashtable map){
		Transform btn = (Transform)map["button"];
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		foreach(RestoreGrayColor cur_gray in grays){
			cur_gray.SetGray();
		}

		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(btn);
		m_ui_container[btn].active = false;
		// Bounds are measured before the button is hidden, so the loading object takes its size
		// and place. The fail callback shows the button again.
		GameObject _temp = UiUtil.LoadWeadLoad(m_ui_container[btn].parent, btn.localPosition, b);
		CleanLoadAnim();
		m_load_anim = _temp;
	}

	void CleanLoadAnim(){
		// Unity's null check treats a destroyed object as null, so the field does not need to be
		// cleared.
		if(m_load_anim!=null){
			GameObject.DestroyImmediate(m_load_anim);
		}
	}

	void SetGrayBtn(RestoreGrayColor[] grays){
		// Grey while a request for this button type is still waiting, normal otherwise.
		bool is_collecting = NetParamCtlModel.IsWaitingForReq(m_cur_btn_type);
		if(is_collecting){			
			foreach(RestoreGrayColor cur_gray in grays){
				cur_gray.SetGray();
			}
		}else{
			foreach(RestoreGrayColor cur_gray in grays){
				cur_gray.Reset();
			}			
		}
	}

	IEnumerator view_reset_btn(Hashtable map){
		SeqType type = (SeqType)map["type"];
		// Grey is lifted only for this button type's reset, but the loading object is always
		// removed.
		if(type.m_type == m_cur_btn_type){
			RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
			foreach(RestoreGrayColor cur_gray in grays){
				cur_gray.Reset();
			}
			
		}
		CleanLoadAnim();
		yield break;
	}

	void view_success_callback(Hashtable map){		

		// The effect starts at the collect button's screen position, converted through the UI
		// camera, before the window closes.
		PlayCollectEffect();
		MsgManager.Broadcast(MsgHelper.Action("MysteryGift", "action_close"), null);

	}
	
	void view_fail_callback(Hashtable map){
		m_ui_container["can_collect_btn"].active = true;
	}
	
	void PlayCollectEffect(){
		Hashtable ht_param = new Hashtable();
		Transform btn = m_ui_container["can_collect_btn"].transform;

		System.Collections.Generic.List<Reward> reward_list = new System.Collections.Generic.List<Reward>();
		reward_list.Add(m_mystery_gift.m_reward);

		Vector3 sp = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(btn.position);		
		CollectEffectParam cp = EffectModel.GetSimpleCollectParam(sp, reward_list, null, Vector3.zero,	false);
		ht_param.Add("collect_effect_parma", cp);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), ht_param);
	}


	public override IEnumerator view_close(Hashtable map)
	{
		if(this.m_play_tween != null)
		{
			this.m_play_tween.Play(false);	
		}
		else
		{
			this.m_ui_container[this.m_trans].active = false;			
		}		
		yield break;
	}
	


	
}
