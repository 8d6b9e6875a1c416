/*
 * Runs a popup that lists items for boosting a march, an encampment or troop capacity, and lets
 * the player buy or use one. The opening status decides which item list is loaded. A refresh
 * repeats the same choice, so the list stays in step with the model. Buying or using builds a
 * network request. If the item needs confirmation, the request and item id are kept in
 * m_last_param and m_last_item_id, and action_confirm_use sends them later from the confirm
 * window's ok callback. When a request succeeds the window closes, and capacity items also tell
 * MarchSelect to refresh its troop capacity.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MarchEffectCtl : WindowBaseCtl
{

    /// <summary>
    /// Items shown in the window. The whole list is replaced on open and on every refresh, and it
    /// reaches the view through the parameter table.
    /// </summary>
    private List<Item> item_list = new List<Item>();
    /// <summary>
    /// BUTTON_STATUS value taken from the open parameters. It is -1 until the window opens. A value
    /// outside the three handled cases leaves item_list unchanged.
    /// </summary>
    private int status = -1;
    #region action
    public MarchEffectCtl()
    { }
    /// <summary>
    /// Request built by a buy or use that needed confirmation, kept until action_confirm_use sends
    /// it. A later buy or use that also needs confirmation overwrites it.
    /// </summary>
    private MdNetParam m_last_param;
    /// <summary>
    /// Id of the item from the latest buy or use, reset to -1 on open. action_confirm_use reads it
    /// to decide whether MarchSelect must refresh troop capacity.
    /// </summary>
    private int m_last_item_id = -1;
    private string m_close_callback = string.Empty;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // Waits for the base open coroutine to finish before reading the parameters.
        yield return StartCoroutine(base.action_open(hash_param));
        // A missing status entry makes the Hashtable return null, and unboxing null to int throws,
        // so callers must always supply status.
        status = (int)hash_param["status"];
        m_last_item_id = -1;
        switch (status)
        {
            case (int)BUTTON_STATUS.MARCH_SUPPLY:
                item_list = MarchSelectModel.GetMarchBuffItemList();
                break;
            case (int)BUTTON_STATUS.ENCAMP_SUPPLY:
                item_list = ItemModel.GetItemsByFunction((int)ITEM_TYPE.IT_ENCAMPMENT_SPEED_ADD, false);
                break;
            case (int)BUTTON_STATUS.MARCH_CAPACITY:
                item_list = ItemModel.GetItemsByFunction((int)ITEM_TYPE.IT_MILITARY_ADD, false);
                break;
            default:
                break;
        }
        if(hash_param.Contains("close_callback"))
        {
            m_close_callback = (string)hash_param["close_callback"];
        }
        // The view reads status to pick its title and description labels, and reads item_list to
        // build one row per item.
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "item_list", item_list);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
    /// <summary>
    /// Reloads the list for the status stored at open, for example when the view's timer finds a
    /// bonus has run out. re_pos is always passed on and defaults to false here, so the view's own
    /// default of true never applies to a refresh.
    /// </summary>
    IEnumerator action_refresh_item_list(Hashtable hash_param)
    {
        bool re_pos = false;
        if(hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        switch (status)
        {
            case (int)BUTTON_STATUS.MARCH_SUPPLY:
                item_list = MarchSelectModel.GetMarchBuffItemList();
                break;
            case (int)BUTTON_STATUS.ENCAMP_SUPPLY:
                item_list = ItemModel.GetItemsByFunction((int)ITEM_TYPE.IT_ENCAMPMENT_SPEED_ADD, false);
                break;
            case (int)BUTTON_STATUS.MARCH_CAPACITY:
                item_list = ItemModel.GetItemsByFunction((int)ITEM_TYPE.IT_MILITARY_ADD, false);
                break;
            default:
                break;
        }
        AddParam(hash_param, "status", status);
        AddParam(hash_param, "item_list", item_list);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_close_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// The item id comes from the name of the row three levels above the button. SetShopItem
    /// prefixes that name with the row index and then the item id, so param[1] is the id.
    /// </summary>
    IEnumerator action_buy_btn(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        List<string> param = Util.GetParamList((button.parent.parent.parent.name));
        ClearParam(map);

        int item_id = int.Parse(param[1]);
        m_last_item_id = item_id;
        // An item whose current price is below the remind threshold goes straight to
        // action_buy_btn_callback. Otherwise MdUtil.ConsumeRemind is given that callback, a label
        // and the item id.
        if (ItemModel.GetItemNowPrice(item_id) < DataUtil.GetConsumeRemind())
        {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("item_id", item_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_btn_callback"), hash_param);
            yield break;
        }

        string call_back =  MsgHelper.Action(m_cur_plugin, "action_buy_btn_callback");
        string content = DocmData.GetLabel(16023);
        Hashtable data = new Hashtable();
        data.Add("item_id", item_id);
        MdUtil.ConsumeRemind(call_back, content, data);
        yield break;
    }

    /// <summary>
    /// Shared end of both buy paths. item_id stays 0 when the table has no item_id entry.
    /// </summary>
    IEnumerator action_buy_btn_callback(Hashtable map)
    {
        int item_id = 0;
        if (map.Contains("item_id"))
        {
            item_id = (int)map["item_id"];
        }
        m_last_item_id = item_id;
        string notice_str = string.Empty;
        // The buy-and-use request is built at the current price before the confirmation check. A
        // purchase confirmed later is therefore sent with the price read here.
        MdNetParam net_param = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id));
        //notice
        if(ItemModel.NeedConfirm(item_id, ref notice_str))
        {
            // The request is stored for action_confirm_use. The Error window opens with status 1
            // and ok and cancel callbacks, and this coroutine ends without sending anything.
            m_last_param = net_param;
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 1);
            err_param.Add("content", notice_str);
            err_param.Add("ok_callback", MsgHelper.Action("MarchEffect", "action_confirm_use"));
            err_param.Add("cancel_callback", MsgHelper.Action("MarchEffect", "action_cancel"));
            yield return MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
            yield break;
        }

        // Waits for the server reply. With any error code the window stays open.
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        if (NetProtocol.GetErrCode(net_param) == (int)ERR.NO_ERR)
        {
            // Only items of the IT_MILITARY_ADD function type trigger MarchSelect's troop capacity
            // refresh. Every successful request closes this window.
            if (ItemModel.GetItemById(item_id).m_function_type == (int)ITEM_TYPE.IT_MILITARY_ADD)
            {
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_refresh_troop_capacity"), new Hashtable());
            }           
            MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_close"), new Hashtable());
        }
    }

    /// <summary>
    /// Handles using an owned item. Row-name parsing, confirmation and the success steps match the
    /// buy path, but the request comes from ItemModel.ItemUse with no price.
    /// </summary>
    IEnumerator action_use_btn(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        List<string> param = Util.GetParamList((button.parent.parent.parent.name));
        ClearParam(map);

        int item_id = int.Parse(param[1]);
        m_last_item_id = item_id;
        string notice_str = string.Empty;
        MdNetParam net_param = ItemModel.ItemUse(item_id);
        //notice
        if (ItemModel.NeedConfirm(item_id, ref notice_str))
        {
            m_last_param = net_param;
            Hashtable err_param = new Hashtable();
            err_param.Add("status", 1);
            err_param.Add("content", notice_str);
            err_param.Add("ok_callback", MsgHelper.Action("MarchEffect", "action_confirm_use"));
            err_param.Add("cancel_callback", MsgHelper.Action("MarchEffect", "action_cancel"));
            yield return MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
            yield break;
        }
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        if (NetProtocol.GetErrCode(net_param) == (int)ERR.NO_ERR)
        {
            if (ItemModel.GetItemById(item_id).m_function_type == (int)ITEM_TYPE.IT_MILITARY_ADD)
            {
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_refresh_troop_capacity"), new Hashtable());
            }
            MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_close"), new Hashtable());
        }
    }

    /// <summary>
    /// Sends the request saved by a buy or use that needed confirmation. It reads m_last_item_id,
    /// so a buy or use made between the prompt and this call changes which item is checked for a
    /// capacity refresh.
    /// </summary>
    IEnumerator action_confirm_use(Hashtable param)
    {
        yield return StartCoroutine(NetProtocol.SyncRequest(m_last_param));
        if (NetProtocol.GetErrCode(m_last_param) == (int)ERR.NO_ERR)
        {
            if (ItemModel.GetItemById(m_last_item_id).m_function_type == (int)ITEM_TYPE.IT_MILITARY_ADD)
            {
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_refresh_troop_capacity"), new Hashtable());
            }
            MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_close"), new Hashtable());
        }
    }

    IEnumerator action_cancel(Hashtable param)
    {
        yield break;
    }
    #endregion
}
