/*
 * Runs the hero energy window. On open it fetches the energy item list, records the map tile and
 * callback message it was opened with, and hands the list to the view through RenderView. The use
 * and buy-and-use buttons read an item id back from the row's name and send an item request
 * through NetParamCtlModel.AsyncRequest. Each request names action_hero_energy_update as its
 * success message, and that handler reopens the window to refresh counts while the button type is
 * still HERO_ADD_ENERGY. Closing clears that type first, then returns to the recorded tile and
 * fires the stored callback once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HeroAddEnergyCtl : WindowBaseCtl
{
    /// <summary>
    /// Map tile to reopen on close. Only a positive value triggers the WorldmapTile open, and close
    /// resets it to -1.
    /// </summary>
    private int m_tile_position_id;
    /// <summary>
    /// Message broadcast once on close. action_hero_energy_update copies it into the reopen params
    /// because action_open clears the field and reads it back from there.
    /// </summary>
    private string call_back;
    /// <summary>
    /// Button type used to track pending async requests. It is HERO_ADD_ENERGY while open and NONE
    /// after back or close, which stops action_hero_energy_update from reopening the window.
    /// </summary>
    private BUTTON_TYPE m_cur_btn_type;

    // Use this for initialization
    public IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        // Registered under the ASY_REQ_PREFIX form of the message name and dispatched to the plain
        // action name, so asynchronous-request replies reach the handler.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("HeroAddEnergy", "action_hero_energy_update"), MsgHelper.Action("HeroAddEnergy", "action_hero_energy_update"), false); // hero_energy_update

        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("HeroAddEnergy", "action_reset_btn"), MsgHelper.Action("HeroAddEnergy", "action_reset_btn"), false); // reset_btn
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        m_cur_btn_type = BUTTON_TYPE.HERO_ADD_ENERGY;

        List<Item> exp_item_list = HeroModel.GetHeroEnergyItemList();

        // Outgoing params are cleared and rebuilt from the incoming table. re_pos is copied back
        // only when the caller gave one; otherwise the view falls back to its default of true.
        ClearParam(hash_param);

        if (hash_param.ContainsKey("re_pos")) {
            AddParam(hash_param, "re_pos", (bool)hash_param["re_pos"]);
        }
        if (hash_param.ContainsKey("position_id")) {
            m_tile_position_id = (int)hash_param["position_id"];
        }

        // Reset before reading so that an open without call_back does not reuse a message from an
        // earlier caller.
        call_back = null;
        if (hash_param.ContainsKey("call_back")) {
            call_back = (string)hash_param["call_back"];
        }

        AddParam(hash_param, "item_list", exp_item_list);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // Cleared before anything else so that a success reply arriving after close does not
        // reopen the window.
        m_cur_btn_type = BUTTON_TYPE.NONE;

        RenderView(map);

        // A positive tile id means the window was opened from a world map tile, so that tile's
        // view is opened again.
        if (m_tile_position_id > 0) {
            Hashtable param = new Hashtable();
            param.Add("position_id", m_tile_position_id);
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_open"), param);
        }

        if (!String.IsNullOrEmpty(call_back)) {
            MsgManager.Broadcast(call_back, new Hashtable());
        }
        call_back = null;
        m_tile_position_id = -1;
        yield break;
    }

    IEnumerator action_back_btn(Hashtable map)
    {
        m_cur_btn_type = BUTTON_TYPE.NONE;

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
        yield break;
    }

    IEnumerator action_use_btn(Hashtable hash_param)
    {
        // The item id is encoded in the name of the row three levels above the button, written
        // there by the view's SetExpItemValue. If the name yields no params, nothing is sent.
        Transform button = (Transform)hash_param["button"];

        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);
        if (name_list.Count <= 0) {
            yield break;
        }
        int item_id = int.Parse(name_list[0]);

        MdNetParam mdnp = ItemModel.ItemUse(
            item_id,
            PlayerModel.GetSelfPlayerDetail().m_user_id
            );

        // Rendering with the button lets the view gray every button and swap this one for a
        // loading icon before the request goes out.
        AddParam(hash_param, "button", button);
        RenderView(hash_param);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        // re_pos false keeps the list's scroll position when the success handler reopens the
        // window.
        suc_param.Add("re_pos", false);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, button, MsgHelper.Action(m_cur_plugin, "action_hero_energy_update"), suc_param);
    }

    IEnumerator action_buy_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);
        if (name_list.Count <= 0) {
            yield break;
        }
        int item_id = int.Parse(name_list[0]);

        // Items priced below the consume-remind threshold skip confirmation and go straight to the
        // callback. Otherwise MdUtil.ConsumeRemind asks first and broadcasts the same callback
        // with the same item id and button.
        if (ItemModel.GetItemNowPrice(item_id) < DataUtil.GetConsumeRemind())
        {
            Hashtable map = new Hashtable();
            map.Add("item_id", item_id);
            map.Add("button", (Transform)hash_param["button"]);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback"), map);
            yield break;
        }

        string call_back = MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback");
        string content = DocmData.GetLabel(16023);
        Hashtable remind_map = new Hashtable();
        remind_map.Add("item_id", item_id);
        remind_map.Add("button", (Transform)hash_param["button"]);
        MdUtil.ConsumeRemind(call_back, content, remind_map, "", "", "");

        yield return false;
    }

    IEnumerator action_buy_use_btn_callback(Hashtable hash_param)
    {
        // Stays 0 when the params carry no item_id.
        int item_id = 0;
        if (hash_param.Contains("item_id")) {
            item_id = (int)hash_param["item_id"];
        }

        // The price is read again at the moment of sending.
        MdNetParam mdnp = ItemModel.ItemBuyUse(
            item_id,
            ItemModel.GetItemNowPrice(item_id),
            PlayerModel.GetSelfPlayerDetail().m_user_id
            );

        AddParam(hash_param, "button", (Transform)hash_param["button"]);
        RenderView(hash_param);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("re_pos", false);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, (Transform)hash_param["button"], MsgHelper.Action(m_cur_plugin, "action_hero_energy_update"), suc_param);
        yield break;
    }

    IEnumerator action_reset_btn(Hashtable map)
    {
        // Receives the request-finished notice. The SeqType is passed on so the view can restore
        // the buttons of the matching type.
        SeqType rst = (SeqType)map["type"];

        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }

    IEnumerator action_hero_energy_update(Hashtable hash_param)
    {
        // Refreshes only while the window is still open for this button type.
        if (m_cur_btn_type == BUTTON_TYPE.HERO_ADD_ENERGY){
            hash_param["call_back"] = call_back;
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), hash_param);
        }
        yield break;
    }
}
