/*
 * Runs the window that removes the crystal in one slot of an equipment. action_open reads the
 * equipment and slot index from its params and looks up candidate items for that crystal's level.
 * It then hands all three values to the view through the same hashtable. Three buttons send the
 * remove request with different payment: free with nothing, an owned item by id, or a gem price.
 * Buying asks for confirmation when the price reaches the consume-remind threshold. A successful
 * request closes the window by broadcasting action_close, which fires the optional callback once.
 * action_open must run first, because every button action reads m_svr_equip and m_slot_index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeRemoveCrystalCtl : WindowBaseCtl
{ 
    /// <summary>
    /// Index into m_svr_equip.m_crystal_list, which selects the crystal being removed.
    /// </summary>
    private int m_slot_index;
    /// <summary>
    /// Message name broadcast once when the window closes; null means no callback.
    /// </summary>
    private string m_callback;

	private SvrEquipment m_svr_equip = default(SvrEquipment);

    public ForgeRemoveCrystalCtl()
    {
    }
    
    /// <summary>
    /// Only forwards to the base init.
    /// </summary>
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
	}

    public override IEnumerator  action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        {
            m_svr_equip = (SvrEquipment)hash_param["svr_equip"];
            // slot_index is required: a missing key gives null, and unboxing null to int throws.
            m_slot_index = (int)hash_param["slot_index"];
            // Cleared first, so a callback left from an earlier opening is not fired.
            m_callback = null;
            if (hash_param.ContainsKey("callback"))
            {
                m_callback = (string)hash_param["callback"];
            }
        }   

		{
            // m_slot_index must be a valid index into m_crystal_list; the candidate items depend
            // on that crystal's level.
            List<Item> item_list = MatterModel.GetRemoveCrystalItem(m_svr_equip.m_crystal_list[m_slot_index].m_level);
			// Written back into hash_param because SetForgeRemoveCrystalPage in the view reads
			// svr_equip, slot_index and item_list from it.
			AddParam(hash_param, "svr_equip",m_svr_equip);
			AddParam(hash_param, "slot_index",m_slot_index);
			AddParam(hash_param, "item_list",item_list);
		}

		RenderView(hash_param);
    }

    public override IEnumerator  action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        // Fires after the base close finishes; clearing it afterwards keeps a second close from
        // broadcasting again.
        if(!String.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, new Hashtable());
        }

        m_callback = null;
        RenderView(hash_param);
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // Closing goes through the broadcast so the stored callback still fires.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_use_item_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];

        // The view names each list row Util.AddParam(id) + "remove_item_list_item", and the button
        // sits three levels below that row, so param_list[0] is the item id (0 for the free row).
        List<string> param_list = Util.GetParamList(tran.parent.parent.parent.name);

        int item_id = 0;
        // A bad id aborts before any check or request.
        if( false == int.TryParse(param_list[0], out item_id))
        {
            Debug.LogError("param error");
            yield break;
        }

        // If the equipment no longer exists, the window closes without sending a request.
        if(false == EquipmentModel.CheckSvrEquipValid(m_svr_equip.m_svr_equip_id))
        {
            Debug.LogError("the svr_equip id invalid, id = " + m_svr_equip.m_svr_equip_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // The arguments are (equipment id, slot, price, item id): this path sends price 0 with the
        // item, buying sends the price with item 0, and free sends 0 and 0.
        MdNetParam mdnp = EquipmentModel.RequestRemoveCyrstal(m_svr_equip.m_svr_equip_id, m_slot_index, 0, item_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // On a nonzero error code the window stays open, so the player can try another option.
        if (0 != NetProtocol.GetErrCode(mdnp, true))
        {
            // error
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_buy_use_item_btn(Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];

        // The id is decoded from the row name, as in action_use_item_btn.
        List<string> param_list = Util.GetParamList(tran.parent.parent.parent.name);

        int item_id = 0;
        if (false == int.TryParse(param_list[0], out item_id))
        {
            Debug.LogError("param error");
            yield break;
        }

        if (false == EquipmentModel.CheckSvrEquipValid(m_svr_equip.m_svr_equip_id))
        {
            Debug.LogError("the svr_equip id invalid, id = " + m_svr_equip.m_svr_equip_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // The current price, in the same units the buy row shows as gems.
        int price = ItemModel.GetItemNowPrice(item_id);

        // Cheap purchases skip confirmation. With a threshold of 100, a price of 50 goes straight
        // to the callback, while a price of 150 shows the label 16023 prompt.
        if (price < DataUtil.GetConsumeRemind())
        {
            Hashtable map = new Hashtable();
            map.Add("price", price);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_use_item_btn_callback"), map);
            yield break;
        }

        // Both branches continue in action_buy_use_item_btn_callback with a map holding "price".
        string call_back = MsgHelper.Action(m_cur_plugin, "action_buy_use_item_btn_callback");
        string content = DocmData.GetLabel(16023);
        {
            Hashtable map = new Hashtable();
            map.Add("price", price);
            // The confirmation receives the callback name and the price map, so the purchase only
            // proceeds through that callback.
            MdUtil.ConsumeRemind(call_back, content, map, String.Empty, String.Empty, String.Empty);
        }

        yield break;
    }

    public IEnumerator action_buy_use_item_btn_callback(Hashtable hash_param)
    {
        // The price must arrive as a boxed int under "price".
        int price = (int)hash_param["price"];
        // Sends the price with item id 0. The parsed item id from the click is not forwarded.
        MdNetParam mdnp = EquipmentModel.RequestRemoveCyrstal(m_svr_equip.m_svr_equip_id, m_slot_index, price, 0);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        if (0 != NetProtocol.GetErrCode(mdnp, true))
        {
            // error
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break; 
    }

    public IEnumerator action_free_btn(Hashtable hash_param)
    {
        // The free option needs only the equipment check; there is no id to parse.
        if (false == EquipmentModel.CheckSvrEquipValid(m_svr_equip.m_svr_equip_id))
        {
            Debug.LogError("the svr_equip id invalid, id = " + m_svr_equip.m_svr_equip_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // Price 0 and item 0 together mark the free removal.
        MdNetParam mdnp = EquipmentModel.RequestRemoveCyrstal(m_svr_equip.m_svr_equip_id, m_slot_index, 0, 0);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        if (0 != NetProtocol.GetErrCode(mdnp, true))
        {
            // error
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }
}
