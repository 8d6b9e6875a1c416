/*
 * Drives a window that lists items which raise the owned count read from DragonTrialModel. Opening
 * reads the owned count and the item list and renders them. The use and buy-and-use buttons send
 * item requests through NetParamCtlModel. On success the reply is routed to
 * action_dragon_shard_update, which broadcasts action_open so the window re-reads and redraws its
 * data. A callback message given at open is broadcast with its parameters when the back button
 * closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonShardBuyCtl : WindowBaseCtl {
    //拥有神龙结晶数

    long m_own = 0;
    /// <summary>
    /// Sent with every request. It is DRAGON_SHARD_BUY while open and NONE after close or back.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type;
    string m_callback = string.Empty;
    Hashtable m_callback_param = new Hashtable();

    public DragonShardBuyCtl() { }

    public IEnumerator action_init(Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
        
        // Maps each message name with Const.ASY_REQ_PREFIX in front to the action here of the same
        // name.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("DragonShardBuy", "action_dragon_shard_update"), MsgHelper.Action("DragonShardBuy", "action_dragon_shard_update"), false);

        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("DragonShardBuy", "action_reset_btn"), MsgHelper.Action("DragonShardBuy", "action_reset_btn"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param) {
        yield return StartCoroutine(base.action_open(hash_param));
        m_cur_btn_type = BUTTON_TYPE.DRAGON_SHARD_BUY;
        m_own = DragonTrialModel.GetDragonShardOwnNum();

        if (hash_param.ContainsKey("re_pos")) {
            bool re_pos = (bool)hash_param["re_pos"];
            AddParam(hash_param, "re_pos", re_pos);
        }
        // The callback is replaced only when one is given, so an open without one keeps the
        // earlier callback.
        if (hash_param.ContainsKey("callback")) {
            m_callback = (string)hash_param["callback"];
            if (hash_param.ContainsKey("callback_param")) {
                m_callback_param = (Hashtable)hash_param["callback_param"];
            } else {
                m_callback_param = new Hashtable();
            }
        }
        List<Item> dragonshard_item_list = DragonTrialModel.GetDragonShardAddItem();
        AddParam(hash_param, "item_list", dragonshard_item_list);
        AddParam(hash_param, "own", m_own);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        m_cur_btn_type = BUTTON_TYPE.NONE;
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    IEnumerator action_dragon_shard_update(Hashtable hash_param) {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), hash_param);
        yield break;
    }

    IEnumerator action_use_btn(Hashtable hash_param) {        
        Transform button = (Transform)hash_param["button"];
        // The item id is the first value parsed from the name of the button's grandparent row. A
        // row whose name gives no values is ignored.
        List<string> name_list = Util.GetParamList(button.parent.parent.name);
        if (name_list.Count <= 0) {
            yield break;
        }
        int item_id = int.Parse(name_list[0]);
        
        MdNetParam mdnp = ItemModel.ItemUse(item_id);
        AddParam(hash_param, "button", button);
        RenderView(hash_param);    
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        // Passed as the success parameters, so the reopen after a successful request runs with
        // re_pos false.
        suc_param.Add("re_pos", false);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, button, MsgHelper.Action(m_cur_plugin, "action_dragon_shard_update"), suc_param);
    }

    IEnumerator action_buy_use_btn(Hashtable hash_param) {
        Transform button = (Transform)hash_param["button"];
        List<string> name_list = Util.GetParamList(button.parent.parent.name);
        if (name_list.Count <= 0) {
            yield break;
        }
        int item_id = int.Parse(name_list[0]);

        // Items priced below DataUtil.GetConsumeRemind are bought straight away. Otherwise a
        // confirmation showing label 16023 is opened, which sends the same map to the same
        // callback action.
        if (ItemModel.GetItemNowPrice(item_id) < DataUtil.GetConsumeRemind()) {
            Hashtable map = new Hashtable();
            map.Add("item_id", item_id);
            map.Add("button", button);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback"), map);
        } else {
            string call_back = MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback");
            string content = DocmData.GetLabel(16023);
            Hashtable map = new Hashtable();
            map.Add("item_id", item_id);
            map.Add("button", button);
            MdUtil.ConsumeRemind(call_back, content, map);

            yield return false;
        }      
    }

    IEnumerator action_buy_use_btn_callback(Hashtable hash_param) {
        // Falls back to 0 when the map has no item id.
        int item_id = 0;
        if (hash_param.Contains("item_id")) {
            item_id = (int)hash_param["item_id"];
        }        
        Transform button = (Transform)hash_param["button"];
        // Buys at the current price from ItemModel and uses the item in one request, with a 0.9 s
        // wait time like a plain use.
        MdNetParam mdnp = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id));
        AddParam(hash_param, "button", button);
        RenderView(hash_param);         
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("re_pos", false);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, button, MsgHelper.Action(m_cur_plugin, "action_dragon_shard_update"), suc_param);
        yield break;
    }

    IEnumerator action_buy_exp_back_btn(Hashtable hash_param) {
        m_cur_btn_type = BUTTON_TYPE.NONE;
        // Closes first, then broadcasts the stored callback when there is one.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        if (string.IsNullOrEmpty(m_callback) == false) {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }        
        yield break;
    }

    IEnumerator action_reset_btn(Hashtable map) {
        // The reset type is passed on to the view as "type", which redraws the button state.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }
}
