/*
 * Controls a chest window that lists chests for either one chest type or a list of types,
 * optionally limited to those the player owns. Opening stores the mode, type or type list and an
 * optional callback, then builds the list and title and renders them. action_refresh rebuilds the
 * list from the same stored settings and routes it through action_get_page with re_pos false. The
 * use and buy buttons either send an item request directly or open the OpenItem or OpenItemMulti
 * popup, with a refresh as the callback. Closing broadcasts the stored callback along with whether
 * anything was used or bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetCtl : WindowBaseCtl {

	int m_chest_type = (int)Enum_Chest.Normal_Chest;
	/// <summary>
	/// Records which of the two open modes is active. It is set on each open and reused by
	/// action_refresh to rebuild the same list.
	/// </summary>
	int m_chest_type_status = 0;
	List<int> m_chest_type_list = new List<int>();
	List<Chest> m_chest_list = new List<Chest>();
	string m_window_title = string.Empty;
	string m_callback;
    /// <summary>
    /// When true, only owned chests are listed, both on open and on refresh.
    /// </summary>
    bool m_is_get_own = false;
    /// <summary>
    /// Set after a use or buy click and sent as re_pos to the callback when the window closes. It
    /// is reset on each open.
    /// </summary>
    bool m_is_buy_or_use = false;
    /// <summary>
    /// True when the single type, or any type in the list, is the crystal chest. It is passed to
    /// the view as is_crystal.
    /// </summary>
    bool m_is_buy_crystal = false;

	public GetCtl()
	{
	}

	IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public static void Init()
	{
		// Registers the prefixed refresh name against action_refresh. The use-button popups below
		// are given that prefixed name as their callback.
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Get", "action_refresh"), MsgHelper.Action("Get", "action_refresh"), false);
	}

	public override IEnumerator action_open(Hashtable hash_param) 
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// Defaults to single-type mode, which then requires chest_type in the map. List mode
		// instead requires chest_type_list and window_title.
		m_chest_type_status = (int)Enum_Chest_Type_Status.Chest_Type;
        m_is_buy_crystal = false;
		if(hash_param.ContainsKey("chest_type_status"))
		{
			m_chest_type_status = (int)hash_param["chest_type_status"];
		}

        m_is_get_own = false;
        if (hash_param.ContainsKey("is_get_own"))
        {
            m_is_get_own = (bool)hash_param["is_get_own"];
        }

		if(m_chest_type_status == (int)Enum_Chest_Type_Status.Chest_Type)
		{
			m_chest_type = (int)hash_param["chest_type"];
            m_is_buy_crystal = m_chest_type == (int)Enum_Chest.Crystal_Chest ? true : false;
			m_window_title = GetTitleByChestType(m_chest_type);
            if (m_is_get_own)
            {
                m_chest_list = ItemModel.GetOwnChestListByType(m_chest_type);
            }
            else
            {
                m_chest_list = ItemModel.GetChestListByType(m_chest_type);
            }
			
		}
		else if(m_chest_type_status == (int)Enum_Chest_Type_Status.Chest_Type_List)
		{
			m_chest_type_list = (List<int>)hash_param["chest_type_list"];
            if(m_chest_type_list.Contains((int)Enum_Chest.Crystal_Chest))
            {
                m_is_buy_crystal = true;
            }
			m_window_title = (string)hash_param["window_title"];
            if (m_is_get_own)
            {
                m_chest_list = ItemModel.GetOwnChestListByTypeList(m_chest_type_list);
            }
            else
            {
                m_chest_list = ItemModel.GetChestListByTypeList(m_chest_type_list);
            }
		}

		// Cleared on every open so a callback from an earlier opening is never broadcast on this
		// close.
		m_callback = null;
		if(hash_param.ContainsKey("callback"))
		{
			m_callback = (string)hash_param["callback"];
		}
        m_is_buy_or_use = false;
		
		AddParam(hash_param, "window_title", m_window_title);
		AddParam(hash_param, "chest_list", m_chest_list);
		RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		// The callback runs after the base close and is cleared afterwards, so it fires at most
		// once per opening.
		if(!string.IsNullOrEmpty(m_callback))
		{
			Hashtable param = new Hashtable();
            param.Add("re_pos", m_is_buy_or_use);
			MsgManager.Broadcast(m_callback, param);
		}
		m_callback = null;
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_get_page(Hashtable hash_param) 
	{
		m_chest_list = (List<Chest>)hash_param["chest_list"];
		m_window_title = (string)hash_param["window_title"];
		// Defaults to true when the caller does not pass re_pos. action_refresh passes false.
		bool re_pos = true;
		if(hash_param.ContainsKey("re_pos"))
		{
			re_pos = (bool)hash_param["re_pos"];
		}
		AddParam(hash_param, "is_crystal", m_is_buy_crystal);
		AddParam(hash_param, "window_title", m_window_title);
		AddParam(hash_param, "chest_list", m_chest_list);
		AddParam(hash_param, "re_pos", re_pos);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_back_btn(Hashtable hash_param) 
	{
		Hashtable map = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action__d_matter_list_item(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_refresh(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		if(m_chest_type_status == (int)Enum_Chest_Type_Status.Chest_Type)
		{
			if(m_is_get_own)
			{
				m_chest_list = ItemModel.GetOwnChestListByType(m_chest_type);
			}
			else
			{
				m_chest_list = ItemModel.GetChestListByType(m_chest_type);
			}
		}
		else if(m_chest_type_status == (int)Enum_Chest_Type_Status.Chest_Type_List)
		{
			if(m_is_get_own)
			{
				m_chest_list = ItemModel.GetOwnChestListByTypeList(m_chest_type_list);
			}
			else
			{
				m_chest_list = ItemModel.GetChestListByTypeList(m_chest_type_list);
			}
		}
		param.Add("chest_list", m_chest_list);
		param.Add("window_title", m_window_title);
		param.Add("re_pos", false);
		// The list is sent through action_get_page with re_pos false, unlike the default of true
		// used on open.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_get_page"), param);
		yield break;
	}

	public IEnumerator action_usel_chest_btn(Hashtable hash_param)
	{
		Transform trans = (Transform)hash_param["button"];
		// The button sits two levels below the list item, whose name the view prefixes with the
		// chest id.
		int item_id = (int)Util.GetLongParam(trans.parent.parent.name);
		Chest cur_chest = ItemModel.GetChestById(item_id);
		// Crystal and directly-gained items are used at once through the server. Every other chest
		// opens a popup.
		if(cur_chest.m_function_type != (int)Enum_Item.Crystal 
            && cur_chest.m_function_type != (int)Enum_Item.Item_Directly_Gain)
		{
            Item chest_item = ItemModel.GetItemById(item_id);
            if((chest_item.m_function_type == (int)Enum_Item.Normal_Chest 
                 && BuffModel.GetTotalBuff((int)Enum_Buff.Common_Item_Batch, true) > 0) ||
               ((chest_item.m_function_type == (int)Enum_Item.Advanced_Chest 
                 || chest_item.m_function_type == (int)Enum_Item.Pet_Chest) 
                 && BuffModel.GetTotalBuff((int)Enum_Buff.Additional_Use_Advanced_Item, true) > 0))
            {
                // With a batch buff and more than one owned, the multi-use popup caps the count at
                // the smaller of the buff total and the owned count. For example, a buff of 10
                // with 4 owned allows 4.
                if(cur_chest.m_own > 1)
                {
                    int use_limit = 0;
                    if(cur_chest.m_function_type == 3)
                    {
                        use_limit = BuffModel.GetTotalBuff((int)Enum_Buff.Common_Item_Batch, true);
                    }
                    else
                    {
                        use_limit = BuffModel.GetTotalBuff((int)Enum_Buff.Additional_Use_Advanced_Item, true);
                    }
                    use_limit = Mathf.Min(use_limit, cur_chest.m_own);
                    Hashtable pop_param = new Hashtable();
                    pop_param.Add("chest_id", item_id);
                    pop_param.Add("call_back", Const.ASY_REQ_PREFIX + MsgHelper.Action(m_cur_plugin, "action_refresh"));
                    pop_param.Add("use_limit", use_limit);
                    MsgManager.Broadcast(MsgHelper.Action("OpenItemMulti", "action_open"), pop_param);
                }
                else
                {
                    Hashtable pop_param = new Hashtable();
                    pop_param.Add("chest_id", item_id);
                    pop_param.Add("call_back", Const.ASY_REQ_PREFIX + MsgHelper.Action(m_cur_plugin, "action_refresh"));
                    MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), pop_param);
                }
            }
            else if (cur_chest.m_own > 1 && ItemModel.GetItemById((int)Enum_Item.Treasure).m_own > 0) 
            {
                Hashtable pop_param = new Hashtable();
                pop_param.Add("chest_id", item_id);
                pop_param.Add("call_back", Const.ASY_REQ_PREFIX + MsgHelper.Action(m_cur_plugin, "action_refresh"));
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), pop_param);
            }
            else
            {
                Hashtable pop_param = new Hashtable();
                pop_param.Add("chest_id", item_id);
                pop_param.Add("call_back", Const.ASY_REQ_PREFIX + MsgHelper.Action(m_cur_plugin, "action_refresh"));
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), pop_param);
            }
        }
		else
		{
			MdNetParam net_param = ItemModel.ItemUse(item_id, -1L, -1, 0L, 0, 0);
			yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
			// A non-zero error code returns before the list is refreshed and before the use flag
			// is set.
			int err = NetProtocol.GetErrCode(net_param, true);
			if(err != 0)
			{
				yield break;
			}
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), new Hashtable());
		}
        // On the popup paths, the flag is set as soon as the popup is opened.
        m_is_buy_or_use = true;
		yield break;
	}

	public IEnumerator action_buy_crystal_chest_btn(Hashtable hash_param)
	{
		Transform trans = (Transform)hash_param["button"];
		int item_id = (int)Util.GetLongParam(trans.parent.parent.name);
		Chest cur_chest = ItemModel.GetChestById(item_id);
		if(cur_chest.m_function_type != (int)Enum_Item.Crystal 
            && cur_chest.m_function_type != (int)Enum_Item.Item_Directly_Gain)
		{
			Hashtable map = new Hashtable();
			map.Add("chest_id", item_id);
			map.Add("call_back", MsgHelper.Action(m_cur_plugin, "action_refresh"));
			MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), map);
		}
		else
		{
			// Crystal and directly-gained items are bought and used in one request at the current
			// price. Other chests open the OpenItem popup.
			MdNetParam net_param = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id),
			                                            -1L, -1, 0L, 0, 0);
			yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
			int err = NetProtocol.GetErrCode(net_param, true);
			if(err != 0)
			{
				yield break;
			}
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"), new Hashtable());
		}
        m_is_buy_or_use = true;
		yield break;
	}

	string GetTitleByChestType(int chest_type)
	{
		string title = string.Empty;
		switch(chest_type)
		{
			case (int)Enum_Chest.Normal_Chest:
			title = DocmData.GetLabel(32021);
			break;
			case (int)Enum_Chest.Advanced_Chest:
			title = DocmData.GetLabel(49131);
			break;
			case (int)Enum_Chest.Crystal_Chest:
			title = DocmData.GetLabel(49207);
			break;
			case (int)Enum_Chest.Boss_Chest:
			title = DocmData.GetLabel(49203);
			break;
			case (int)Enum_Chest.Pet_Chest:
			title = DocmData.GetLabel(49206);
			break;
			case (int)Enum_Chest.Import_Chest:
			title = DocmData.GetLabel(61003);
			break;
		}
		// Types without a case return an empty title.
		return title;
	}
}
