/*
 * Helps the player reach a needed count of one item. On open it reads item_id and needed_num from
 * the message and builds the list of items that share the needed item's function type, then hands
 * that list and the owned count to the view. The use and buy buttons send asynchronous network
 * requests whose completion action is action_refresh_item_list, which recounts the owned items and
 * closes the window once the need is met. m_cur_btn_type is LEVEL_UP_ITEM only while the window is
 * open, and it gates that refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelUpItemCtl : WindowBaseCtl
{
	private bool m_op_buy = false;
	string buy_action = string.Empty;
	Hashtable buy_param = null;
	string close_action = string.Empty;
	Hashtable close_param = null;

	private int m_item_id;
	private int m_owned_num;
	private int m_needed_num;

	/// <summary>
	/// The request type this window tags its network requests with; it is reset to NONE on close,
	/// so later refresh replies return early.
	/// </summary>
	private BUTTON_TYPE m_cur_btn_type;
	private int m_click_item_id;
	private Transform m_last_click_trans;


	public LevelUpItemCtl()
	{
	}

	public override IEnumerator action_init(Hashtable map)
	{
		yield return StartCoroutine(base.action_init(map));

		// Each listener key is the handler's action name with Const.ASY_REQ_PREFIX in front, bound
		// to the plain action name of the same handler.
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("LevelUpItem","action_reset_btn"), MsgHelper.Action("LevelUpItem","action_reset_btn"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("LevelUpItem","action_refresh_item_list"), MsgHelper.Action("LevelUpItem","action_refresh_item_list"), false);
	}

	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));

		m_cur_btn_type = BUTTON_TYPE.LEVEL_UP_ITEM;

		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		if(map.Contains("buy_callback"))
		{
			// Each callback and its params are stored only when present, so values from an earlier
			// open stay in the fields when a later open omits them.
			buy_action = (string)map["buy_callback"];
		}
		if(map.Contains("buy_param"))
		{
			buy_param = (Hashtable)map["buy_param"];
		}

		if(map.Contains("close"))
		{
			close_action = (string)map["close"];
		}
		if(map.Contains("close_param"))
		{
			close_param = (Hashtable)map["close_param"];
		}

		ClearParam(map);
		// item_id and needed_num are unboxed straight from the map, so both must be boxed ints or
		// the cast throws.
		m_item_id = (int)map["item_id"];
		Item item = ItemModel.GetItemById(m_item_id);
		AddParam(map, "item", item);
		List<Item> item_list;
		// With function type 0 the list holds only the needed item; any other type lists every
		// item ItemModel returns for it, the same rule action_refresh_item_list repeats.
		if(item.m_function_type == 0)
		{
			item_list = new List<Item>(); 
			item_list.Add(item);
		}
		else
		{
			item_list = ItemModel.GetItemsByFunction(item.m_function_type);
		}
		AddParam(map, "item_list", item_list);
		m_needed_num = (int)map["needed_num"];
		m_owned_num = ItemModel.GetItemOwn(m_item_id);
		AddParam(map, "needed_num", m_needed_num);
		AddParam(map, "owned_num", m_owned_num);
		RenderView(map);
	}

	public override IEnumerator action_close(Hashtable map)
	{
		m_cur_btn_type = BUTTON_TYPE.NONE;
		ClearParam(map);
		// The close callback always receives a Hashtable, an empty one when no close_param was
		// given, so its listener never gets null.
		if(!string.IsNullOrEmpty(close_action))
		{
			if(close_param != null)
			{
				MsgManager.Broadcast(close_action, close_param);
			}
			else
			{
				MsgManager.Broadcast(close_action, new Hashtable());
			}
		}
		RenderView(map);
		yield return null;
	}

	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"), null);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable map)
	{
		ClearParam(map);
		yield return MsgManager.Broadcast(MsgHelper.Action("LevelUpItem", "action_close"), null);
	}

	public IEnumerator action_use_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		// LevelUpItemView.SetItemListValue encodes the item id in the row name, and the button
		// sits three levels below that row, so the id is read back from there; int.Parse throws if
		// it is not numeric.
		List<string> param_list=Util.GetParamList(button.parent.parent.parent.name);
		if(param_list.Count>0)
		{
			m_click_item_id=int.Parse(param_list[0]);
			MdNetParam net_param=ItemModel.ItemUse(m_click_item_id, -1, -1, 0, 0, 0);
			AddParam (map, "button", button);
			RenderView(map);
			net_param.m_wait_time = 0.9f;
			Hashtable suc_param = new Hashtable();
			suc_param.Add("re_pos",false);
			NetParamCtlModel.AsyncRequest(net_param, m_cur_plugin, m_cur_btn_type, button, MsgHelper.Action(m_cur_plugin, "action_refresh_item_list"), suc_param);
		}
		yield break;
	}

	public IEnumerator action_buy_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		// Kept because the confirmation callback runs with a fresh map that has no button in it.
		m_last_click_trans = button;
		List<string> param_list=Util.GetParamList(button.parent.parent.parent.name);
		if (param_list.Count > 0)
		{
			m_click_item_id = int.Parse(param_list[0]);

			// A price below DataUtil.GetConsumeRemind() calls the callback at once, so with a
			// price of 50 and a threshold of 100 the buy goes straight through; otherwise
			// MdUtil.ConsumeRemind receives the callback name and label text instead.
			if (ItemModel.GetItemNowPrice(m_click_item_id) < DataUtil.GetConsumeRemind())
			{
				MsgManager.Broadcast(MsgHelper.Action("LevelUpItem", "action_buy_btn_callback"), new Hashtable());
				yield break;
			}
			string call_back = MsgHelper.Action("LevelUpItem", "action_buy_btn_callback");
			string content = DocmData.GetLabel(16023);
			MdUtil.ConsumeRemind(call_back, content, new Hashtable(), string.Empty, string.Empty, string.Empty);
			yield return false;
		}
	}

	IEnumerator action_buy_btn_callback(Hashtable map)
	{
		Item click_item=ItemModel.GetItemById(m_click_item_id);
		MdNetParam net_param;
		// Category 4 goes through ItemModel.ItemBuyUse with the sale price and every other
		// category through ItemModel.ItemBuy; the view also treats category 4 specially.
		if(click_item.m_category==4)
		{
			net_param=ItemModel.ItemBuyUse(m_click_item_id, click_item.m_sale_price, -1, -1, 0, 0, 0);
		}
		else
		{
			net_param = ItemModel.ItemBuy(m_click_item_id);
		}
		AddParam (map, "button", m_last_click_trans);
		RenderView(map);
		Hashtable suc_param=new Hashtable();
		suc_param.Add("re_pos",false);
		net_param.m_wait_time = 0.9f;
		NetParamCtlModel.AsyncRequest(net_param, m_cur_plugin, m_cur_btn_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin,"action_refresh_item_list"), suc_param);
		yield break;
	}

	IEnumerator action_refresh_item_list(Hashtable map)
	{
		// Replies that arrive after close, when the type is NONE, return here without touching the
		// view.
		if (m_cur_btn_type != BUTTON_TYPE.LEVEL_UP_ITEM)
		{
			yield break;
		}
		m_owned_num = ItemModel.GetItemOwn(m_item_id);
		// For example, with needed_num 5, owning 3 re-renders the list showing 3, while owning 5
		// or more closes the window.
		if (m_owned_num >= m_needed_num)
		{
			MsgManager.Broadcast(MsgHelper.Action("LevelUpItem","action_close"), null);
		}
		else
		{
			ClearParam(map);
			Item need_item = ItemModel.GetItemById(m_item_id);
			List<Item> item_list;
			if (need_item.m_function_type == 0)
			{
				item_list = new List<Item>(); 
				item_list.Add(need_item);
			}
			else
			{
				item_list = ItemModel.GetItemsByFunction(need_item.m_function_type);
			}
			AddParam(map, "item_list", item_list);
			AddParam(map, "owned_num", m_owned_num);
			AddParam(map, "needed_num", m_needed_num);
			RenderView(map);
		}
		yield break;
	}

	IEnumerator action_reset_btn(Hashtable map)
	{
		SeqType rst = (SeqType)map["type"];
		AddParam (map, "type", rst);
		RenderView (map);
		yield break;
	}
}
