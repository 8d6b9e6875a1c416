/*
 * Runs the speed-up window for one timed action, identified by m_action_id and m_action_type.
 * Opening reads the caller's parameters, takes the remaining time as the action's end time minus
 * the game clock, and renders a SpeedUp model. Refresh messages rebuild that model from the stored
 * remaining time. Each button builds a network request (item use, buy and use, gem instant finish,
 * free finish, or alliance self-help), renders the pressed state, and passes the request to
 * NetParamCtlModel.AsyncRequest. The success message named there either refreshes the window or,
 * for instant and free finish, closes it. Closing broadcasts the stored callback once and then
 * clears the callback and action fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class SpeedUpCtl : WindowBaseCtl
{
	/// <summary>
	/// Set only in action_open; action_refresh_window reuses this value rather than reading the
	/// clock again.
	/// </summary>
	private long m_left_time;
	private int m_side = 0; 
	private long m_rally_war_action = 0;
	private long m_action_id = -1;
	private string m_action_callback = string.Empty;
	private Hashtable m_callback_param = new Hashtable();
	private int m_action_type = -1; 
	/// <summary>
	/// These counters are static, so they survive across window instances. They track repeated use
	/// of one item: its id, the click count, and when the current group of three clicks began.
	/// </summary>
	private static int m_last_use_item_id;
	private static int m_use_item_times;
	private static long m_start_use_item_time;
	private Transform m_last_click_trans;
	private BUTTON_TYPE m_cur_btn_type;
	private bool m_window_active;
	
	public SpeedUpCtl()
	{
	}
	
	public static void Init()
	{
		// A successful in-app purchase is routed to action_refresh. Async replies carry
		// Const.ASY_REQ_PREFIX and are routed to the matching handlers below.
		MsgManager.AddListener(MsgHelper.Action("system", "action_iap_purchase_success"), MsgHelper.Action("SpeedUp", "action_refresh"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("SpeedUp", "action_refresh_window"), MsgHelper.Action("SpeedUp", "action_refresh_window"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("SpeedUp", "action_request_success_callback"), MsgHelper.Action("SpeedUp", "action_request_success_callback"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("SpeedUp", "action_reset_btn"), MsgHelper.Action("SpeedUp", "action_reset_btn"), false);
	}

	public override IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}
	
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));

		m_cur_btn_type = BUTTON_TYPE.SPEED_UP;
		m_window_active = true;
		// The object is reactivated before rendering in case an earlier close left it inactive.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		// Defaults to true when the caller gives no "re_pos"; purchase-triggered refreshes pass
		// false.
		bool re_pos = true;
		if (hash_param.ContainsKey("re_pos"))
		{
			re_pos = (bool)hash_param["re_pos"];
		}

		ClearParam(hash_param);       
		if (hash_param.ContainsKey("action_callback"))
		{
			m_action_callback = (string)hash_param["action_callback"];
		}

		if (hash_param.ContainsKey("callback_param"))
		{
			m_callback_param = (Hashtable)hash_param["callback_param"];
		}
		else
		{
			m_callback_param = new Hashtable();
		}

		// Keys the caller omits keep their earlier values. m_action_id is not reset on close, so
		// an open without "action_id" reuses the last one.
		if (hash_param.ContainsKey("action_id"))
		{
			m_action_id = (long)hash_param["action_id"];
		}

		if (hash_param.ContainsKey("action_type"))
		{
			m_action_type = (int)hash_param["action_type"];
		}

		if (hash_param.ContainsKey("rally_war_side"))
		{
			m_side = (int)hash_param["rally_war_side"];
		}

		if (hash_param.ContainsKey("rally_war_action"))
		{
			m_rally_war_action = (long)hash_param["rally_war_action"];
		}

		SpeedUpBase base_info = SpeedUpModel.GetSpeedUpBase(m_action_id, m_action_type);
		// Example: end time 1000 and game time 940 give m_left_time 60.
		m_left_time = base_info.m_end_time - TimerManager.GameTime();
		SpeedUp speed_up = SpeedUpModel.GetSpeedUp(m_action_id, m_action_type, m_left_time, true);
		
		AddParam(hash_param, "action_type", m_action_type);
		AddParam(hash_param, "action_id", m_action_id);
		AddParam(hash_param, "action_callback", m_action_callback);
		AddParam(hash_param, "re_pos", re_pos);
		AddParam(hash_param, "speed_up", speed_up);
		RenderView(hash_param);
	}
	
	/// <summary>
	/// Reached after a purchase succeeds; it refreshes with re_pos false.
	/// </summary>
	private IEnumerator action_refresh(Hashtable hash_param)             //refresh slow down action  即时加速或者道具加速
	{
		Hashtable hash_table = new Hashtable();
		hash_table.Add("re_pos", false);
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_refresh_window"), hash_table);
		yield break;
	}
	
	public IEnumerator action_refresh_window(Hashtable hash_param)    //更新界面  当当购买礼包等支付成功后界面是否需要归位
	{
		bool re_pos = true;
		if (hash_param.ContainsKey("re_pos"))
		{
			re_pos = (bool)hash_param["re_pos"];
		}

		ClearParam(hash_param);
		if (hash_param.ContainsKey("action_callback"))
		{
			m_action_callback = (string)hash_param["action_callback"];
		}

		if (hash_param.ContainsKey("action_id"))
		{
			m_action_id = (long)hash_param["action_id"];
		}

		if (hash_param.ContainsKey("action_type"))
		{
			m_action_type = (int)hash_param["action_type"];
		}
		// Passes false where action_open passes true, and uses the m_left_time computed at open.
		SpeedUp speed_up = SpeedUpModel.GetSpeedUp(m_action_id,m_action_type,m_left_time, false);
		AddParam(hash_param, "action_type", m_action_type);
		AddParam(hash_param, "action_id", m_action_id);
		AddParam(hash_param, "action_callback", m_action_callback);
		AddParam(hash_param, "re_pos", re_pos);
		AddParam(hash_param, "speed_up", speed_up);
		RenderView(hash_param);
		yield break;
	}
	
	public override IEnumerator action_close(Hashtable hash_param)
	{
		m_window_active = false;
		RenderView(hash_param);

		// The callback is broadcast before the fields are reset, so it uses the parameters stored
		// at open.
		if (!string.IsNullOrEmpty(m_action_callback))
		{
			MsgManager.Broadcast(m_action_callback, m_callback_param);
		}

		m_action_callback = string.Empty;
		m_callback_param = new Hashtable();
		m_side = 0;
		m_action_type = -1;
		m_rally_war_action = 0;
		yield break;
	}

	private IEnumerator action_speedup_page_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_close"), null);
		yield break;
	}
	
	private IEnumerator action_use_item_btn(Hashtable hash_param)
	{
		SpeedUpBase base_info = SpeedUpModel.GetSpeedUpBase(m_action_id, m_action_type);
		long left_time = base_info.m_end_time - TimerManager.GameTime();
		// With one or less left, the window simply closes and no item is used.
		if (left_time <= 1)
		{
			MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_close"), null);
			yield break;
		}
		Transform btn_tran = (Transform)hash_param["button"];
		m_last_click_trans = btn_tran;
		// The item id is the first parameter in the name of the button's great-grandparent node.
		int item_id = int.Parse(Util.GetParamList(btn_tran.parent.parent.parent.name)[0]); 
		// A different item starts a new count at 1. The same item increments the count, and counts
		// 1, 4, 7 and so on restart the time window. Example: a fourth click on the same item
		// makes the count 4, and 4 % 3 == 1 resets the start time.
		if (item_id != m_last_use_item_id)
		{
			m_last_use_item_id = item_id;
			m_use_item_times = 1;
			m_start_use_item_time = TimerManager.GameTime();
		}
		else
		{
			m_use_item_times += 1;
			if (m_use_item_times % 3 == 1)
			{
				m_start_use_item_time = TimerManager.GameTime();
			}
		}
		
		// If the lookup returns an invalid id, it falls back to the rally reinforce action and
		// then to the throne reinforce action.
		ActionDetail ad = ActionModel.GetActionDetail(m_action_id, 4);

		if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
		{
			ad = RallyWarModel.GetRallyReinforceAction(m_action_id);
		}

		if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
		{
			ad = ManorModel.GetThroneReinforceAction(m_action_id);
		}

		MdNetParam mdnp;
		// Either the looked-up type or the stored m_action_type can select a branch. Your own
		// action uses the item directly, passing the rally war action and side. Another player's
		// action goes through the reinforce speed-up request.
		if (ad.m_action_type == (int)Action_Type.REINFORCE || m_action_type == (int)Action_Type.REINFORCE)
		{
			if (ad.m_source_user_id == UserData.GetUserId())
			{
				mdnp = ItemModel.ItemUse(item_id, m_action_id, ad.m_second_class, m_rally_war_action, m_side);		//私信
			}
			else
			{
				mdnp = ActionModel.RequestReinforceSpeedUp(m_action_id, m_rally_war_action, item_id);					//联盟信
			}
		}
		else if (ad.m_action_type == (int)Action_Type.THRONE_REINFORCE
			|| m_action_type == (int)Action_Type.THRONE_REINFORCE
			|| ad.m_action_type == (int)Action_Type.THRONE_BACK
			|| m_action_type == (int)Action_Type.THRONE_BACK)									//王座
		{
			if (ad.m_source_user_id == UserData.GetUserId())
			{
				mdnp = ItemModel.ItemUse(item_id, m_action_id, ad.m_second_class);
			}
			else
			{
				mdnp = ActionModel.RequestThroneReinforceSpeedUp(m_action_id, item_id);
			}
		}
		else
		{
			mdnp = ItemModel.ItemUse(item_id, m_action_id, ad.m_second_class);
		}
		// Step 0 and the button are rendered before sending. On success, action_refresh_window
		// runs with re_pos false.
		AddParam(hash_param,"request_step", 0);
		AddParam(hash_param,"button", m_last_click_trans);
		RenderView(hash_param);
		Hashtable suc_param = new Hashtable();
		suc_param.Add("btn_type",m_cur_btn_type);
		suc_param.Add("re_pos", false);
		mdnp.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(mdnp, "SpeedUp", m_cur_btn_type, m_last_click_trans,
			MsgHelper.Action("SpeedUp", "action_refresh_window"), suc_param);
	}
	
	private IEnumerator action_buy_and_use_item_btn(Hashtable hash_param)
	{
		SpeedUpBase base_info = SpeedUpModel.GetSpeedUpBase(m_action_id, m_action_type);
		long left_time = base_info.m_end_time - TimerManager.GameTime();
		if (left_time <= 1)
		{
			MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_close"), null);
			yield break;
		}
		Transform btn_tran = (Transform)hash_param["button"];
		m_last_click_trans = btn_tran;
		int item_id = int.Parse(Util.GetParamList(btn_tran.parent.parent.parent.name)[0]);
		// Same item, more than two uses, and within 10 of the group start always asks for
		// confirmation. Example: three quick uses of one item make the next buy-and-use of it
		// prompt. Both branches call ResetStatus, so only action_use_item_btn builds up the count.
		if (item_id == m_last_use_item_id && m_use_item_times > 2 && TimerManager.GameTime() - m_start_use_item_time <= 10)
		{
			ResetStatus();
			string call_back = MsgHelper.Action(m_cur_plugin,"action_buy_and_use_item_btn_callback");
			string content = DocmData.GetLabel(16023);
			Hashtable map = new Hashtable();
			map.Add("item_id", (item_id));
			MdUtil.ConsumeRemind(call_back, content, map);
			yield break;
		}
		else
		{
			ResetStatus();
			int price = ItemModel.GetItemById(item_id).m_price;
			// Items priced below the consume-remind threshold are bought without a prompt; at or
			// above it, MdUtil.ConsumeRemind asks first and then calls the callback message.
			if (price < DataUtil.GetConsumeRemind())
			{
				Hashtable map = new Hashtable();
				map.Add("item_id", (item_id));
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_buy_and_use_item_btn_callback"), map);
				yield break;
			}
			else
			{
				string call_back = MsgHelper.Action(m_cur_plugin,"action_buy_and_use_item_btn_callback");
				string content = DocmData.GetLabel(16023);
				Hashtable map = new Hashtable();
				map.Add("item_id", (item_id));
				MdUtil.ConsumeRemind(call_back, content, map);
			}
		}
	}
	
	private IEnumerator action_buy_and_use_item_btn_callback(Hashtable hash_param)
	{
		// item_id stays 0 when the map has no "item_id".
		int item_id = 0;
		if (hash_param.Contains("item_id"))
		{
			item_id = (int)hash_param["item_id"];
		}
		// The price is read again and sent with the purchase request.
		int price = ItemModel.GetItemById(item_id).m_price;
		ActionDetail ad = ActionModel.GetActionDetail(m_action_id, 4);

		if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
		{
			ad = RallyWarModel.GetRallyReinforceAction(m_action_id);
		}

		if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
		{
			ad = ManorModel.GetThroneReinforceAction(m_action_id);
		}

		MdNetParam mdnp;
		if (ad.m_action_type == (int)Action_Type.REINFORCE || m_action_type == (int)Action_Type.REINFORCE)
		{
			if (ad.m_source_user_id == UserData.GetUserId())
			{
				mdnp = ItemModel.ItemBuyUse(item_id, price, m_action_id, ad.m_second_class);
			}
			else if (m_side == (int)RallyWarSide.Detail)
			{
				mdnp = ActionModel.RequestReinforceSpeedUp(m_action_id, m_rally_war_action, item_id, price);
			}
			else
			{
				mdnp = ActionModel.RequestReinforceSpeedUp(m_action_id, m_rally_war_action, item_id, price);
			}
		}
		else if (ad.m_action_type == (int)Action_Type.THRONE_REINFORCE
			|| m_action_type == (int)Action_Type.THRONE_REINFORCE
			|| ad.m_action_type == (int)Action_Type.THRONE_BACK
			|| m_action_type == (int)Action_Type.THRONE_BACK)									//王座
		{
			if (ad.m_source_user_id == UserData.GetUserId())
			{
				mdnp = ItemModel.ItemBuyUse(item_id, price, m_action_id, ad.m_second_class);
			}
			else 
			{
				mdnp = ActionModel.RequestThroneReinforceSpeedUp(m_action_id, item_id, price);
			}
		}
		else
		{
			mdnp = ItemModel.ItemBuyUse(item_id, price, m_action_id, ad.m_second_class);
		}
		AddParam(hash_param,"request_step", 0);
		AddParam(hash_param,"button", m_last_click_trans);
		RenderView(hash_param);
		Hashtable suc_param = new Hashtable();
		suc_param.Add("btn_type",m_cur_btn_type);
		suc_param.Add("re_pos", false);
		
		mdnp.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(mdnp, "SpeedUp", m_cur_btn_type, m_last_click_trans,
			MsgHelper.Action("SpeedUp", "action_refresh_window"), suc_param);
		yield break;
	}
	
	private IEnumerator action_instant_btn(Hashtable hash_param)
	{
		m_last_click_trans = (Transform)hash_param["button"];
		ActionDetail action_detail = ActionModel.GetActionDetail(m_action_id, 4);
		// The gem cost comes from a SpeedUp model built with action type -1 and time 0.
		SpeedUp speed_up = SpeedUpModel.GetSpeedUp(m_action_id, -1, 0, true);
		MdNetParam mdnp = ActionModel.RequestGemSpeedUp(m_action_id, speed_up.m_speedup_base.m_cost_gem);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		Hashtable suc_param = new Hashtable();
		// Status 0 makes action_request_success_callback close the window once the request
		// succeeds.
		suc_param.Add("call_back_status", 0);
		suc_param.Add("action_detail", action_detail);
		
		mdnp.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(mdnp, "SpeedUp", m_cur_btn_type, m_last_click_trans, 
			MsgHelper.Action("SpeedUp", "action_request_success_callback"), suc_param);
		yield break;
	}
	
	private void PlayCollectEffect(ActionDetail action_detail)
	{
	}
	
	private IEnumerator action_free_btn(Hashtable hash_param)
	{
		m_last_click_trans = (Transform)hash_param["button"];
		ActionDetail action_detail = ActionModel.GetActionDetail(m_action_id, 4);
		MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_action_id);
		AddParam(hash_param, "button", m_last_click_trans);
		RenderView(hash_param);
		Hashtable suc_param = new Hashtable();
		suc_param.Add("call_back_status", 0);		
		suc_param.Add("action_detail", action_detail);
		
		mdnp.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(mdnp, "SpeedUp", m_cur_btn_type, m_last_click_trans, 
			MsgHelper.Action("SpeedUp", "action_request_success_callback"), suc_param);
		yield break;
	}
	
	private void SetErrorWindow(string content, int status = 0)
	{
		Hashtable hash_table = new Hashtable();
		hash_table.Add("status", status);
		hash_table.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
	}
	
	private IEnumerator action_help_btn(Hashtable map)    //帮助自己
	{
		m_last_click_trans = (Transform)map["button"];
		ActionDetail action = ActionModel.GetActionDetail(m_action_id, 4);

		MdNetParam param;
		// Requests help using the id from the looked-up action detail rather than m_action_id
		// directly.
		param = AllianceModel.RequestHelpSelf(action.m_action_id);
		AddParam(map, "button", m_last_click_trans);
		RenderView(map);
		param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		suc_param.Add("btn_type", (BUTTON_TYPE)m_cur_btn_type);
		suc_param.Add("re_pos", false);
		param.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(param, "SpeedUp", m_cur_btn_type, m_last_click_trans, 
			MsgHelper.Action("SpeedUp", "action_refresh_window"), suc_param);
		yield break;
	}
	
	/// <summary>
	/// Clears the static repeat-use counters, so the next click on any item starts a new count.
	/// </summary>
	public void ResetStatus()
	{
		m_last_use_item_id = 0;
		m_use_item_times = 0;
		m_start_use_item_time = 0;
	}
	
	private IEnumerator action_request_success_callback(Hashtable map)
	{
		int status = (int)map["call_back_status"];
		// Only status 0 does anything; other values are ignored.
		switch (status)
		{
		case 0:
			PlayCollectEffect((ActionDetail)map["action_detail"]);
			MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_close"), null);
			break;
		default:
			break;
		}
		yield break;
	}
	
	private IEnumerator action_reset_btn(Hashtable map)
	{
		// The "type" value is cast to SeqType and added back before the view renders.
		SeqType rst = (SeqType)map["type"];
		AddParam(map, "type", rst);
		RenderView(map);
		yield break;
	}
}
