/*
 * Runs the shop window, which has a buy tab and an owned-items tab, each split into five item
 * categories, and sends view data to RenderView after every change of state. Opening the window
 * and every tab or category action rebuild the Hashtable with the current tab, the category, the
 * derived button type, the chest count and the matching item list. Buy and use actions read the
 * item id from the name of an ancestor of the clicked control. They then start a server request
 * whose numeric call_back_status later tells action_item_open_success_callback which refresh
 * messages to broadcast. State shared across calls includes the last clicked button, the last
 * chest shown, an item waiting for confirmation, and a closed flag that turns late refreshes into
 * no-ops.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
// using SeqType = ResetButton.Type;  (SeqType is a global class)

public class ShopCtl : WindowBaseCtl
{
	/// <summary>
	/// Selected category. set_curr_btn_type combines it with cur_tab to get m_cur_btn_type, so
	/// whenever either field changes, that method must be called again before the value is passed
	/// on.
	/// </summary>
	private ITEM_CATEGORY cur_button = ITEM_CATEGORY.NONE;
	private ItemButton.TAB_TYPE cur_tab = ItemButton.TAB_TYPE.NONE;
	/// <summary>
	/// Sent with every async request and compared in action_refresh, so a response that belongs to
	/// another tab and category pair does not redraw the current list.
	/// </summary>
	private BUTTON_TYPE m_cur_btn_type;
	/// <summary>
	/// Last pressed button. It is handed to RenderView as "button" and to every AsyncRequest, and
	/// callbacks reuse whichever button was pressed most recently.
	/// </summary>
	private Transform m_last_click_trans;
	/// <summary>
	/// Chest shown in the detail view, -1 until action__d_chest_item sets it. The chest open, chest
	/// buy, chest refresh and status 5 paths all read it instead of taking an id from their map.
	/// </summary>
	private int m_last_chest_id = -1;
	/// <summary>
	/// Item waiting for a confirm dialog or the equipment-grid unlock; -1 means nothing is pending.
	/// action_confirm_use sends a request only when this is zero or more, and always resets it to
	/// -1 afterwards.
	/// </summary>
	private int m_last_use_id = -1;
	/// <summary>
	/// Message name and its parameters, broadcast once from action_close. action_open replaces them
	/// on every open, so a callback never carries over to a later opening without one.
	/// </summary>
	private Hashtable m_callback_param;
	private string m_callback = string.Empty;
	private Dictionary<BUTTON_TYPE, Transform> req_btn_dic = new Dictionary<BUTTON_TYPE, Transform>();
	/// <summary>
	/// Starts true, so refresh and reset messages that arrive before the first open are ignored.
	/// action_open clears it and action_close sets it again.
	/// </summary>
	private bool m_is_window_closed = true;
	
	public ShopCtl()
	{
	}
	
	/// <summary>
	/// Registers the static routes once. The first three listen on keys with Const.ASY_REQ_PREFIX,
	/// so replies sent under that prefix reach the matching shop action. An in-app purchase success
	/// also redraws the list. This must run before any request names one of these actions as its
	/// callback.
	/// </summary>
	public static void Init()
	{
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_reset_btn"), MsgHelper.Action("Shop", "action_reset_btn"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_refresh"), MsgHelper.Action("Shop", "action_refresh"), false);
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_item_open_success_callback"), MsgHelper.Action("Shop", "action_item_open_success_callback"), false);
		MsgManager.AddListener(MsgHelper.Action("system", "action_iap_purchase_success"), MsgHelper.Action("Shop", "action_refresh"), false);
	}
	
	public override IEnumerator action_init(Hashtable map)
	{
		// The tab is set before the base init runs.
		this.cur_tab = ItemButton.TAB_TYPE.SHOP;
		yield return StartCoroutine(base.action_init(map));
	}
	
	public override IEnumerator action_open(Hashtable map)
	{
		yield return StartCoroutine(base.action_open(map));
		// ClearParam runs after the base open and before this method rebuilds the view keys.
		ClearParam(map);
		this.cur_tab = ItemButton.TAB_TYPE.SHOP;
		this.cur_button = ITEM_CATEGORY.MISC;
		m_cur_btn_type = BUTTON_TYPE.SHOP_MISC_BUY;
		// The defaults are the shop tab and the misc category. Owning a castle level-up chest
		// switches to the owned tab and the chest category. Tab and Button keys in map, when
		// present, then override both. Example: a castle chest plus Button=SPEED_UP gives MY_ITEM,
		// SPEED_UP and SHOP_SPDUP_USE.
		bool has_castle_chest = ItemModel.HasCastleLevelUpChest();
		if (has_castle_chest)
		{
			this.cur_tab = ItemButton.TAB_TYPE.MY_ITEM;
			this.cur_button = ITEM_CATEGORY.CHEST;
		}
		if (map.ContainsKey("Tab"))
		{
			this.cur_tab = (ItemButton.TAB_TYPE)((int)map["Tab"]);
		}
		if (map.ContainsKey("Button"))
		{
			this.cur_button = (ITEM_CATEGORY)((int)map["Button"]);
		}
		// When a callback is given, its parameter table is never null, because an empty table is
		// made when none is passed. Without a callback, m_callback is null and close broadcasts
		// nothing.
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
			m_callback = null;
		}
		// This must follow the tab and category overrides, or btn_type would still describe the
		// default shop misc pair.
		set_curr_btn_type();
		AddParam(map, "Tab", this.cur_tab);
		AddParam(map, "Button", this.cur_button);
		AddParam(map, "btn_type", m_cur_btn_type);
		AddParam(map, "chest_num", ItemModel.GetChestNum());
		// Only one list key is added, chosen by tab; the view receives either shop_item or
		// my_item, never both.
		if (this.cur_tab == ItemButton.TAB_TYPE.SHOP)
		{
			List<Item> need_items = ItemModel.GetShopItemList((int)this.cur_button);
			AddParam(map, "shop_item", need_items);
		}
		else
		{
			List<PlayerItem> need_user_items = ItemModel.GetMyItemList((int)this.cur_button);
			AddParam(map, "my_item", need_user_items);
		}
		RenderView(map);
		m_is_window_closed = false;
		// Tells the menu bar that the shop window is now open.
		Hashtable param = new Hashtable();
		param.Add("btn_type", BUTTON_TYPE.SHOP);
		MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_open"), param);
		yield return false;
	}
	
	/// <summary>
	/// Maps the tab and category pair to one of ten button types. The shop tab gives a *_BUY type
	/// and any other tab a *_USE type. A category outside the five listed, such as NONE, leaves
	/// m_cur_btn_type at its previous value.
	/// </summary>
	private void set_curr_btn_type()
	{
		if (this.cur_tab == ItemButton.TAB_TYPE.SHOP)
		{
			switch (this.cur_button)
			{
			case ITEM_CATEGORY.MISC:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_MISC_BUY;
				break;
			}
			case ITEM_CATEGORY.SPEED_UP:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_SPDUP_BUY;
				break;
			}
			case ITEM_CATEGORY.COMBAT:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_COMBAT_BUY;
				break;
			}
			case ITEM_CATEGORY.RESOURCE:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_RESOURCE_BUY;
				break;
			}
			case ITEM_CATEGORY.CHEST:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_BUY;
				break;
			}
			}
		}
		else
		{
			switch (this.cur_button)
			{
			case ITEM_CATEGORY.MISC:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_MISC_USE;
				break;
			}
			case ITEM_CATEGORY.SPEED_UP:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_SPDUP_USE;
				break;
			}
			case ITEM_CATEGORY.COMBAT:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_COMBAT_USE;
				break;
			}
			case ITEM_CATEGORY.RESOURCE:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_RESOURCE_USE;
				break;
			}
			case ITEM_CATEGORY.CHEST:
			{
				m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_USE;
				break;
			}
			}
		}
	}
	
	/// <summary>
	/// Redraws the list with the caller's parameters exactly as given.
	/// </summary>
	public IEnumerator action_detail_back_to_list(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}
	
	/// <summary>
	/// The stored callback is broadcast before the window is marked closed and rendered. The menu
	/// bar is then told that the shop window closed.
	/// </summary>
	public override IEnumerator action_close(Hashtable hash_param)
	{
		if (!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback, m_callback_param);
		}
		m_is_window_closed = true;
		RenderView(hash_param);
		Hashtable param = new Hashtable();
		param.Add("btn_type", BUTTON_TYPE.SHOP);
		MsgManager.Broadcast(MsgHelper.Action("refresh", "action_menu_window_closed"), param);
		yield break;
	}
	
	/// <summary>
	/// Does nothing when the shop tab is already active. Otherwise it keeps the current category,
	/// recomputes the button type and rebuilds the parameters with the shop list.
	/// </summary>
	private IEnumerator action_shop_group_btn(Hashtable map)
	{
		if (this.cur_tab == ItemButton.TAB_TYPE.SHOP)
		{
			yield return false;
		}
		else
		{
			this.cur_tab = ItemButton.TAB_TYPE.SHOP;
			set_curr_btn_type();
			ClearParam(map);
			List<Item> m_shop_items = ItemModel.GetShopItemList((int)this.cur_button);
			AddParam(map, "shop_item", m_shop_items);
			AddParam(map, "Tab", this.cur_tab);
			AddParam(map, "Button", this.cur_button);
			AddParam(map, "btn_type", m_cur_btn_type);
			AddParam(map, "chest_num", ItemModel.GetChestNum());
			RenderView(map);
		}
		yield return false;
	}
	
	/// <summary>
	/// Mirror of the shop tab action, loading the owned items for the current category.
	/// </summary>
	private IEnumerator action_my_item_group_btn(Hashtable map)
	{
		if (this.cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
		{
			yield return false;
		}
		else
		{
			this.cur_tab = ItemButton.TAB_TYPE.MY_ITEM;
			set_curr_btn_type();
			ClearParam(map);
			List<PlayerItem> m_my_items = ItemModel.GetMyItemList((int)this.cur_button);
			AddParam(map, "my_item", m_my_items);
			AddParam(map, "Tab", this.cur_tab);
			AddParam(map, "Button", this.cur_button);
			AddParam(map, "btn_type", m_cur_btn_type);
			AddParam(map, "chest_num", ItemModel.GetChestNum());
			RenderView(map);
		}
		yield return false;
	}
	
	/// <summary>
	/// Each category action follows the same pattern: it returns at once if the category is already
	/// selected, otherwise it sets the category, recomputes the button type and lets AddButtonParam
	/// choose the list for the current tab.
	/// </summary>
	private IEnumerator action_misc_group_btn(Hashtable map)
	{
		if (this.cur_button == ITEM_CATEGORY.MISC)
		{
			yield return false;
		}
		else
		{
			this.cur_button = ITEM_CATEGORY.MISC;
			set_curr_btn_type();
			ClearParam(map);
			AddButtonParam(map);
			RenderView(map);
			yield return false;
		}
	}
	
	private IEnumerator action_speedup_group_btn(Hashtable map)
	{
		if (this.cur_button == ITEM_CATEGORY.SPEED_UP)
		{
			yield return false;
		}
		else
		{
			this.cur_button = ITEM_CATEGORY.SPEED_UP;
			set_curr_btn_type();
			ClearParam(map);
			AddButtonParam(map);
			RenderView(map);
			yield return false;
		}
	}
	
	private IEnumerator action_combat_group_btn(Hashtable map)
	{
		if (this.cur_button == ITEM_CATEGORY.COMBAT)
		{
			yield return false;
		}
		else
		{
			this.cur_button = ITEM_CATEGORY.COMBAT;
			set_curr_btn_type();
			ClearParam(map);
			AddButtonParam(map);
			RenderView(map);
			yield return false;
		}
	}
	
	private IEnumerator action_resource_group_btn(Hashtable map)
	{
		if (this.cur_button == ITEM_CATEGORY.RESOURCE)
		{
			yield return false;
		}
		else
		{
			this.cur_button = ITEM_CATEGORY.RESOURCE;
			set_curr_btn_type();
			ClearParam(map);
			AddButtonParam(map);
			RenderView(map);
			yield return false;
		}
	}
	
	private IEnumerator action_chest_group_btn(Hashtable map)
	{
		if (this.cur_button == ITEM_CATEGORY.CHEST)
		{
			yield return false;
		}
		else
		{
			this.cur_button = ITEM_CATEGORY.CHEST;
			set_curr_btn_type();
			ClearParam(map);
		    AddButtonParam(map);
			RenderView(map);
			yield return false;
		}
	}
	
	private IEnumerator action__d_chest_item(Hashtable map)
	{
		// The clicked control's own name holds the chest id as the first field returned by
		// Util.GetParamList. The id is stored so later chest actions know which chest the detail
		// view shows.
		Transform m_item = (Transform)map["button"];
		List<string> param = Util.GetParamList(m_item.name);
		int id = int.Parse(param[0]);
		m_last_chest_id = id;
		Chest chest = ItemModel.GetChestById(id);
		AddParam(map, "Tab", this.cur_tab);
		AddParam(map, "Chest", chest);
		RenderView(map);
		yield return false;
	}
	
	private IEnumerator action_refresh_chest_item(Hashtable map)
	{
		// The chest detail is re-read from m_last_chest_id so counts reflect the latest server
		// reply. This is skipped once the window has closed.
		if (m_is_window_closed)
		{
			yield break;
		}
		Chest chest = ItemModel.GetChestById(m_last_chest_id);
		AddParam(map, "Tab", this.cur_tab);
		AddParam(map, "Chest", chest);
		RenderView(map);
		yield break;
	}
	
	private IEnumerator action_buy_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		m_last_click_trans = button;
		// A buy button sits two levels below the item row, and the row name carries the id.
		Transform m_item_root = button.parent.parent;
		List<string> param = Util.GetParamList(m_item_root.name);
		int id = int.Parse(param[0]);
		// Prices below DataUtil.GetConsumeRemind skip the prompt. Example: with a threshold of
		// 100, a price of 99 goes straight to the callback, while 100 shows label 16022 first, and
		// MdUtil.ConsumeRemind forwards the same item_id on confirm.
		if (ItemModel.GetItemNowPrice(id) < DataUtil.GetConsumeRemind())
		{
			Hashtable hash_param = new Hashtable();
			hash_param.Add("item_id", id);
			MsgManager.Broadcast(MsgHelper.Action("Shop", "action_buy_btn_callback"), hash_param);	
		}
		else
		{
			string call_back = MsgHelper.Action("Shop", "action_buy_btn_callback");
			Hashtable call_back_param = new Hashtable();
			call_back_param.Add("item_id", id);
			string content = DocmData.GetLabel(16022);
			MdUtil.ConsumeRemind(call_back, content, call_back_param);
		}
		yield break;
	}
	
	/// <summary>
	/// The view is drawn in the OPENING state with the clicked button before the request starts.
	/// Status 6 makes success refresh both the list and the chest detail.
	/// </summary>
	private IEnumerator action_buy_btn_callback(Hashtable map)
	{
		int id = (int)map["item_id"];
		MdNetParam net_param = ItemModel.ItemBuy(id);
		AddParam(map, "request_step", ItemDetail.STATUS.OPENING);
		AddParam(map, "button", m_last_click_trans);
		AddParam(map, "last_select_id", id);
		RenderView(map);
		net_param.m_wait_time = 0.9f;
		Hashtable suc_param = new Hashtable();
		suc_param.Add("btn_type", m_cur_btn_type);
		suc_param.Add("call_back_status", 6);
		NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), suc_param, string.Empty, null);
		yield break;
	}
	
	private IEnumerator action_reset_btn(Hashtable map)
	{
		// A reset arriving while the window is closed is dropped; otherwise its type is passed
		// straight through to the view.
		if (m_is_window_closed)
		{
			yield break;
		}
		SeqType rst = (SeqType)map["type"];
		AddParam(map, "type", rst);
		RenderView(map);
		yield break;
	}
	
	private IEnumerator action_use_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		m_last_click_trans = button;
		// A use button sits one level deeper than a buy button, so the item row is the
		// great-grandparent.
		Transform m_item_root = button.parent.parent.parent;
		List<string> param = Util.GetParamList(m_item_root.name);
		int id = int.Parse(param[0]);
		string notice_str = string.Empty;
		// Item ids 1, 333, 296, 0, 6, 8 and 208 open another window instead of sending a use
		// request here. Each gets action_refresh as its callback so the list redraws when that
		// window finishes.
		if (id == 1)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
			rparam.Add("item_id", id);
			Hashtable cparam = new Hashtable();
			cparam.Add("need_re_pos", false);
			rparam.Add("callback_param", cparam);
			MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_open"), rparam);
		}
		else if (id == 333 || id == 296)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
			rparam.Add("item_id", id);
			Hashtable cparam = new Hashtable();
			// need_re_pos is true when at most one is owned. Example: owning 1 gives true, owning
			// 3 gives false.
			cparam.Add("need_re_pos", ItemModel.GetItemOwn(id) <= 1);
			rparam.Add("callback_param", cparam);
			MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_open"), rparam);
		}
		else if (id == 0)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
			Hashtable cparam = new Hashtable();
			cparam.Add("need_re_pos", false);
			rparam.Add("callback_param", cparam);
			MsgManager.Broadcast(MsgHelper.Action("ItemDimensionDoor", "action_open"), rparam);
		}
		else if (id == 6)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
			Hashtable cparam = new Hashtable();
			cparam.Add("need_re_pos", false);
			rparam.Add("callback_param", cparam);
			rparam.Add("status", EditName.EDIT_TITLE.IC_CHANGE);
			MsgManager.Broadcast(MsgHelper.Action("EditName", "action_open"), rparam);
		}
		else if (id == 8)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
			Hashtable cparam = new Hashtable();
			cparam.Add("need_re_pos", false);
			rparam.Add("callback_param", cparam);
			rparam.Add("status", EditName.EDIT_TITLE.CASTLE_CHANGE);
			MsgManager.Broadcast(MsgHelper.Action("EditName", "action_open"), rparam);
		}
		else if (id == 208)
		{
			// Item 208 opens the rename window only when the player's dragon is unlocked;
			// otherwise error 10209 is shown.
			if (DragonModel.IsSelfDragonUnlock())
			{
				Hashtable rparam = new Hashtable();
				rparam.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
				Hashtable cparam = new Hashtable();
				cparam.Add("need_re_pos", false);
				rparam.Add("callback_param", cparam);
				MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_open"), rparam);
			}
			else
			{
				Hashtable hash_table = new Hashtable();
				hash_table.Add("content", DocmData.GetErrorDesc(10209));
				MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
			}
		}
		else if (ItemModel.NeedConfirm(id, ref notice_str))//检测提示
		{
			// This check runs only after the fixed ids above. NeedConfirm fills notice_str, and
			// the id waits in m_last_use_id until the dialog routes to action_confirm_use.
			m_last_use_id = id;
			Hashtable err_param = new Hashtable();
			err_param.Add("status", ErrorInfo.CONFIRM);
			err_param.Add("content", notice_str);
			err_param.Add("confirm", MsgHelper.Action("Shop", "action_confirm_use"));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		}
		else if (id == 1552)
		{
			// Reached only when no confirmation was needed. The caller's own map is forwarded with
			// the player's server id and a coordinate callback.
			map.Add("item_id", id);
			map.Add("svr_id", PlayerModel.GetSelfPlayerDetail().m_csid);
			map.Add("callback", MsgHelper.Action("data", "svr_jump_to_new_coord"));
			MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_open"), map);
		}
		else
		{
			// cur_chest stays at its default unless the row name contains "chest_item". Later
			// ChestDetailOpen checks test the name first, so the default is never read there.
			Chest cur_chest = default(Chest);
			Item item = new Item();
			Hashtable pop_param = new Hashtable();
			int err_code = 0;
			if (m_item_root.name.Contains("chest_item"))
			{
				cur_chest = ItemModel.GetChestById(id);
				pop_param.Add("chest_id", id);
				pop_param.Add("call_back", Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_refresh"));
				// Chests of function type 9 are used at once, with status 0.
				if (cur_chest.m_function_type == 9)
				{
					MdNetParam net_param = ItemModel.ItemUse(id);
					net_param.m_wait_time = 0.9f;
					AddParam(map, "button", m_last_click_trans);
					AddParam(map, "last_select_id", id);
					RenderView(map);
					pop_param.Add("call_back_status", 0);
					NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), pop_param, string.Empty, null);
					yield break;
				}
				// For chest types other than 4, 1 and 10, the loop stops at the first owned item
				// in the chest's open list. If none is owned, item ends as the last entry, or as a
				// new Item when the list is empty. Example: own counts 0, 2, 5 select the second
				// item.
				if (cur_chest.m_function_type != 4 && 
				    cur_chest.m_function_type != 1 && 
				    cur_chest.m_function_type != 10)
				{
					Chest chest = ItemModel.GetChestById(id);
					Reward reward = default(Reward);
					for (int gi = 0; gi < chest.m_open_item_list.Count; gi++)
					{
						item = ItemModel.GetItemById(chest.m_open_item_list[gi]);
						reward = ItemModel.GetOtherReward(item);
						if (item.m_own > 0) break;
					}
					Item chest_item = ItemModel.GetItemById(id);
					// When the chest item's function type has a matching positive buff and more
					// than one chest is owned, a multi-open window appears instead. use_limit is
					// the smaller of the buff and the owned count. Example: buff 5 with 3 owned
					// gives 3.
					if((chest_item.m_function_type == 10030 && BuffModel.GetTotalBuff(208, true) > 0) ||
				       ((chest_item.m_function_type == 10031 || chest_item.m_function_type == 10055) && BuffModel.GetTotalBuff(209, true) > 0))
					{
						if(cur_chest.m_own > 1)
						{
							int use_limit = 0;
							if(cur_chest.m_function_type == 3)
							{
								use_limit = BuffModel.GetTotalBuff(208, true);
							}
							else
							{
								use_limit = BuffModel.GetTotalBuff(209, true);
							}
							use_limit = Mathf.Min(use_limit, chest.m_own);
							pop_param.Add("use_limit", use_limit);
							MsgManager.Broadcast(MsgHelper.Action("OpenItemMulti", "action_open"), pop_param);
							yield break;
						}
					}
					// With ten or more chests and an owned open item, the OpenItem window is
					// opened. Otherwise one chest is used, or bought and used at its current price
					// when none is owned, with status 1.
					if(chest.m_own >= 10 && item.m_own > 0)
					{
						pop_param.Add("status", OpenItem.TYPE.Common);
						MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), pop_param);
					}
					else
					{
						pop_param.Add("status", OpenItem.TYPE.Common);
						MdNetParam net_param2 = null;
						if (chest.m_own > 0)
						{
							net_param2 = ItemModel.ItemUse(id);
						}
						else
						{
							net_param2 = ItemModel.ItemBuyUse(id, ItemModel.GetItemNowPrice(id));
						}
						net_param2.m_wait_time = 0.9f;
						AddParam(map, "button", m_last_click_trans);
						AddParam(map, "last_select_id", id);
						RenderView(map);
						pop_param.Add("call_back_status", 1);
						NetParamCtlModel.AsyncRequest(net_param2, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), pop_param, string.Empty, null);
					}
				    yield break;
				}
				else if (cur_chest.m_function_type == 4)
				{
					// Type 4 chests need a free equipment slot, meaning the grid limit is above
					// the used count. Without one, the id and button are saved and the grid unlock
					// window opens.
					if (EquipmentModel.GetPlayerGridLimit() > EquipmentModel.GetPlayerCostGrid())
					{
						MdNetParam net_param = ItemModel.ItemUse(id);
						net_param.m_wait_time = 0.9f;
						AddParam(map, "button", m_last_click_trans);
						AddParam(map, "last_select_id", id);
						RenderView(map);
						pop_param.Add("call_back_status", 2);
						pop_param.Add("btn_type", m_cur_btn_type);
						NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), pop_param, string.Empty, null);
					    yield break;
					}
				    else
				    {
						Hashtable hash = new Hashtable();
						m_last_use_id = id;
						m_last_click_trans = button;
						MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_open"), hash);
						yield break;
				    }
				}
			}
			// Chest types 1 and 10 fall through to here, along with non-chest rows. Item 835 first
			// makes sure the dragon trial data exists through a blocking request, and closes the
			// window if that request fails.
			if (id == 835)
			{
				if (!DragonTrialModel.CheckDragonTrialHasInit())
				{
					MdNetParam mdnp = DragonTrialModel.RequestDragonTrialInit();
					yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
					err_code = NetProtocol.GetErrCode(mdnp, true);
					if (err_code != 0)
					{
						MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
						yield break;
					}
				}
				int cur_times = 0;
				// The attack count is cached in the config the first time it is needed and read
				// from there afterwards, then sent with the violent-mode request.
				if (!ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
				{
					DragonTrialMonster monster = DragonTrialModel.GetDragonTrialMonsterInfo();
					cur_times = monster.m_cur_attack_times;
					ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(cur_times));
				}
				else
				{
					cur_times = ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK);
				}
				MdNetParam net_param = DragonTrialModel.RequestViolentMode(cur_times);
				net_param.m_wait_time = 0.9f;
				AddParam(map, "button", m_last_click_trans);
				AddParam(map, "last_select_id", id);
				RenderView(map);
				
				// ChestDetailOpen is true only for chest rows of type 1, so status 4 also
				// refreshes the open chest detail.
				if (m_item_root.name.Contains("chest_item") && cur_chest.m_function_type == 1)
				{
					pop_param.Add("ChestDetailOpen", true);
				}
				else
				{
					pop_param.Add("ChestDetailOpen", false);
				}
				pop_param.Add("btn_type", m_cur_btn_type);
				pop_param.Add("call_back_status", 4);
				NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), pop_param, string.Empty, null);
			}
			else 
			{
				// The use request is built first. Function type 10063 replaces it, and types 10064
				// and 10024 may leave before it is sent.
				MdNetParam net_param = ItemModel.ItemUse(id);
				net_param.m_wait_time = 0.9f;
				item = ItemModel.GetItemById(id);
				if (item.m_function_type == 10064)
				{
					// Type 10064 sends no use request. It opens the member-selection window with
					// the owned count, or shows error 10139 when the player has not joined an
					// alliance.
					AllianceDetail ad = AllianceModel.GetSelfAlliance();
					pop_param.Add("aid", ad.m_id);
					if(!AllianceModel.HasJoin())
					{
						Hashtable hash = new Hashtable();
						hash.Add("status", ErrorInfo.WITH_BUTTON);
						hash.Add("content", DocmData.GetErrorDesc(10139));
						MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
						yield break;
					}
					pop_param.Add("newhand_alliance", ad.m_for_newhand);
					pop_param.Add("gift_id", id);
					pop_param.Add("num", item.m_own);
					pop_param.Add("type", GIFT_TYPES.GIFT);
					MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", "action_open"), pop_param);
					yield break;
				}
				else if (item.m_function_type == 10063)
				{
					// Type 10063 sends a lord image request instead, with status 3, which plays
					// the chest sound on success.
					net_param = ItemModel.GetLordImage(id);
					net_param.m_wait_time = 0.9f;
					AddParam(map, "button", m_last_click_trans);
					AddParam(map, "last_select_id", id);
					RenderView(map);
					Hashtable suc_param = new Hashtable();
					suc_param.Add("btn_type", m_cur_btn_type);
					suc_param.Add("call_back_status", 3);
					NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans,
						MsgHelper.Action("Shop", "action_item_open_success_callback"), suc_param, string.Empty, null);
					yield break;
				}
				else if (item.m_function_type == 10024)
				{
					PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
					// Type 10024 is refused with error 10245 when the VIP level is already at or
					// above the maximum for its stage.
					if(detail.m_vip_level >= VipModel.GetStageMaxLevel(detail.m_vip_stage))
					{
						Hashtable hash = new Hashtable();
						hash.Add("content", DocmData.GetErrorDesc(10245));
						MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
						yield break;
					}
				}
				AddParam(map, "button", m_last_click_trans);
				AddParam(map, "last_select_id", id);
				RenderView(map);
				
				if (m_item_root.name.Contains("chest_item") && cur_chest.m_function_type == 1)
				{
					pop_param.Add("ChestDetailOpen", true);
				}
				else 
				{
					pop_param.Add("ChestDetailOpen", false);
				}
				pop_param.Add("btn_type", m_cur_btn_type);
				pop_param.Add("call_back_status", 4);
				NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), pop_param, string.Empty, null);
			}
		}
		yield return false;
	}
	
	private IEnumerator action_item_open_success_callback(Hashtable map)
	{
		// The status picks the follow-up. 2 refreshes, 3 plays a sound and refreshes, and 4
		// refreshes plus redraws the chest detail when ChestDetailOpen is set. 5 returns from the
		// chest detail once none remain, otherwise refreshes both views, and then adds tips. 6
		// refreshes both. Because map is forwarded, any btn_type it carries filters the refresh.
		int status = (int)map["call_back_status"];
		switch (status)
		{
			case 2:
				MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), map);
				break;
			case 3:
				MusicManager.Play(Enum_Music.Open_Chest.ToString(), true, 1f, false);
				MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), map);
				break;
			case 4:
				MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), map);
				if ((bool)map["ChestDetailOpen"])
				{
					MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh_chest_item"), map);
				}
				break;
			case 5:
				Chest detail = ItemModel.GetChestById(m_last_chest_id);
				if (detail.m_own <= 0)
				{
					MsgManager.Broadcast(MsgHelper.Action("Shop", "action_items_chest_detail_back_btn"), new Hashtable());
				}
				else 
				{
					MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), map);
					MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh_chest_item"), map);
				}
				TipModel.AddTips(null);
				break;
			case 6:
				MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), map);
				MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh_chest_item"), map);
				break;
		}
		yield break;
	}
	
	private IEnumerator action_open_equipment_chest_callback(Hashtable map)
	{
		// Blocking variant: the view is drawn as OPENING and waits on SyncRequest, then is drawn
		// as OPENED whatever the result. Only on success does it refresh and show the first row of
		// svr_reward_window_new whose get_type is 1 and type is 15.
		MdNetParam net_param = ItemModel.ItemUse(m_last_use_id);
		AddParam(map, "request_step", ItemDetail.STATUS.OPENING);
		AddParam(map, "button", m_last_click_trans);
		RenderView(map);
		net_param.m_wait_time = 0.9f;
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
		
		AddParam(map, "request_step", ItemDetail.STATUS.OPENED);
		AddParam(map, "button", m_last_click_trans);
		RenderView(map);
			
		int err_code = NetProtocol.GetErrCode(net_param, true);
		if (err_code == 0)
		{
			Hashtable rparam = new Hashtable();
			rparam.Add("need_re_pos", false);
			MsgManager.Broadcast(MsgHelper.Action("Shop", "action_refresh"), rparam);
			//show reward
			DataTable map_data = DataManager.GetTable("svr_reward_window_new");
			for (int i = 0, imax = map_data.m_data.list_count; i < imax; i++)
			{
				JSONObject rs = map_data.m_data[i];
				if (rs["get_type"].n1 == 1 && rs["type"].n1 == 15)
				{
					Hashtable hash_param = new Hashtable();
					RewardShowBrief rsb = RewardShowModel.ParseRewardShowBrief(rs);
					hash_param.Add("reward_brief", rsb);
					MsgManager.Broadcast(MsgHelper.Action("RewardShow", "action_open"), hash_param);
					break;
				}
			}
		}
	}
	
	private IEnumerator action_items_chest_detail_back_btn(Hashtable map)
	{
		// Returns from the chest detail to the list of the current tab and category.
		AddButtonParam(map);
		RenderView(map);
		yield return false;
	}
	
	private IEnumerator action_item_list_back_btn(Hashtable map)
	{
		// Closes the window through the base plugin name rather than through action_close
		// directly.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		yield return false;
	}
	
	private IEnumerator action_refresh(Hashtable map)
	{
		// Ignored once closed, or when the message carries a different btn_type. Example: a
		// speed-up buy that completes after switching to combat is dropped. Messages without
		// btn_type always redraw.
		if (m_is_window_closed || map.ContainsKey("btn_type") && m_cur_btn_type != (BUTTON_TYPE)map["btn_type"])
		{
			yield break;
		}
		ClearParam(map);
		AddParam(map, "Tab", this.cur_tab);
		AddParam(map, "Button", this.cur_button);
		AddParam(map, "btn_type", m_cur_btn_type);
		AddParam(map, "chest_num", ItemModel.GetChestNum());
		if (map.ContainsKey("need_re_pos"))
		{
			AddParam(map, "need_re_pos", (bool)map["need_re_pos"]);
		}
		if (this.cur_tab == ItemButton.TAB_TYPE.SHOP)
		{
			List<Item> m_shop_items = ItemModel.GetShopItemList((int)this.cur_button);
			AddParam(map, "shop_item", m_shop_items);
		}
		else if (this.cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
		{
			List<PlayerItem> m_my_items = ItemModel.GetMyItemList((int)this.cur_button);
			AddParam(map, "my_item", m_my_items);
		}
		else
		{
			Debug.LogError("[shop]cur_tab error!");
		}
		RenderView(map);
		yield return false;
	}
	
	/// <summary>
	/// Shared by the category actions and the chest detail back action. Unlike action_refresh, it
	/// sends my_item for any tab that is not the shop tab.
	/// </summary>
	private void AddButtonParam(Hashtable map)
	{
		AddParam(map, "Tab", this.cur_tab);
		AddParam(map, "Button", this.cur_button);
		AddParam(map, "btn_type", m_cur_btn_type);
		AddParam(map, "chest_num", ItemModel.GetChestNum());
		if (this.cur_tab == ItemButton.TAB_TYPE.SHOP)
		{
			List<Item> need_items = ItemModel.GetShopItemList((int)this.cur_button);
			AddParam(map, "shop_item", need_items);
		}
		else 
		{
			List<PlayerItem> need_user_items = ItemModel.GetMyItemList((int)this.cur_button);
			AddParam(map, "my_item", need_user_items);
		}
	}
	
	private IEnumerator action_chest_open_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		m_last_click_trans = button;
		// Uses the chest stored by the detail view, with status 5, so success either leaves the
		// detail or refreshes it depending on the count left.
		Chest detail = ItemModel.GetChestById(m_last_chest_id);
		MdNetParam net_param = ItemModel.ItemUse(m_last_chest_id);
		AddParam(map, "button", m_last_click_trans);
		AddParam(map, "last_select_id", m_last_chest_id);
		RenderView(map);
		net_param.m_wait_time = 0.9f;
		Hashtable table = new Hashtable();
		table.Add("call_back_status", 5);
		NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), table, string.Empty, null);
		yield return false;
	}
	
	private IEnumerator action_chest_not_open_btn(Hashtable map)
	{
		yield return false;
	}
	
	private IEnumerator action_chest_buy_btn(Hashtable map)
	{
		Transform button = (Transform)map["button"];
		m_last_click_trans = button;
		Chest detail = ItemModel.GetChestById(m_last_chest_id);
		// The direction matches the item buy action: a price at or above the threshold prompts
		// first with label 16022, and below it buys at once.
		if (detail.m_sale_price >= DataUtil.GetConsumeRemind())
		{
			string call_back = MsgHelper.Action("Shop", "action_chest_buy_btn_callback");
			string content = DocmData.GetLabel(16022);
			MdUtil.ConsumeRemind(call_back, content, null);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("Shop", "action_chest_buy_btn_callback"), new Hashtable());
		}
		yield break;
	}
	
	private IEnumerator action_chest_buy_btn_callback(Hashtable map)
	{
		// Buys the chest shown in detail, with status 6, so both the list and the chest detail
		// redraw on success.
		Chest detail = ItemModel.GetChestById(m_last_chest_id);
		MdNetParam net_param = ItemModel.ItemBuy(m_last_chest_id);
		AddParam(map, "request_step", ItemDetail.STATUS.OPENING);
		AddParam(map, "button", m_last_click_trans);
		AddParam(map, "last_select_id", m_last_chest_id);
		RenderView(map);
		net_param.m_wait_time = 0.9f;
		Hashtable table = new Hashtable();
		table.Add("call_back_status", 6);
		NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_item_open_success_callback"), table, string.Empty, null);
		yield return false;
	}
	
	private IEnumerator UserItem(int id)
	{
		yield return false;
	}
	
	private IEnumerator action_confirm_use(Hashtable map)
	{
		// Sends the use request only when action_use_btn left a pending id. The id is cleared
		// either way, so a second confirm does nothing.
		if (m_last_use_id >= 0)
		{
			MdNetParam net_param = ItemModel.ItemUse(m_last_use_id);
			AddParam(map, "button", m_last_click_trans);
			AddParam(map, "last_select_id", m_last_use_id);
			RenderView(map);
			net_param.m_wait_time = 0.9f;
			NetParamCtlModel.AsyncRequest(net_param, "Shop", m_cur_btn_type, m_last_click_trans, MsgHelper.Action("Shop", "action_refresh"), null, string.Empty, null);			
		}
		m_last_use_id = -1;
		yield break;
	}
}
