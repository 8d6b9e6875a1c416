/*
 * Controls the window where the player feeds experience items to their dragon. Opening closes the
 * window at once if the dragon is at top level; otherwise it passes the experience item list and
 * the dragon detail to the view. The use and buy-and-use buttons read the item id from the row
 * name, have the view lock the buttons, and send an asynchronous request. Its success message
 * checks the dragon and broadcasts an experience update, which the listeners registered in
 * action_init turn back into action_open without repositioning the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class DragonAddExpCtl : WindowBaseCtl
{
    /// <summary>
    /// Button type that tags this window's async requests and loading effects; set to
    /// DRAGON_ADD_EXP on every open.
    /// </summary>
    private BUTTON_TYPE m_cur_btn_type;
    /// <summary>
    /// True between open and close; the experience update listener reopens the window only while it
    /// is set.
    /// </summary>
    private bool m_window_active;  

    public DragonAddExpCtl()
    {
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        // Maps the async-prefixed success and reset messages to this plugin's handlers and
        // subscribes to the global experience update.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("DragonAddExp", "action_request_success_callback"),
            MsgHelper.Action("DragonAddExp", "action_request_success_callback"), false);
        MsgManager.AddListener(MsgHelper.Action("refresh", "action_hero_exp_update"),
            MsgHelper.Action("DragonAddExp", "action_hero_exp_update"), false);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("DragonAddExp", "action_reset_btn"),
            MsgHelper.Action("DragonAddExp", "action_reset_btn"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        m_cur_btn_type = BUTTON_TYPE.DRAGON_ADD_EXP;
        m_window_active = true;
        DragonDetail m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // At top level there is nothing to feed, so the window closes before any render.
        if (m_dragon_detail.m_level >= m_dragon_detail.m_top_level)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }
        // re_pos is passed through to the view; when it is absent the view treats it as true.
        if (hash_param.ContainsKey("re_pos"))
        {
            bool re_pos = (bool)hash_param["re_pos"];
            AddParam(hash_param, "re_pos", re_pos);
        }
        List<Item> exp_item_list = DragonModel.GetDragonExpItemList();
        AddParam(hash_param, "item_list", exp_item_list);
        AddParam(hash_param, "hero_detail", m_dragon_detail);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        m_window_active = false;
        RenderView(hash_param);
    }

    //Private Functions

    private IEnumerator action_hero_exp_update(Hashtable hash_param)
    {
        // Reopening redraws the counts and the progress bar after an experience change; re_pos
        // false keeps the list where it is.
        if (m_window_active && WindowManager.GetAtive("DragonAddExp"))
        {
            Hashtable map = new Hashtable();
            map.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map);
        }

        yield break;
    }

    private IEnumerator action_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The view prefixes the item id onto each row's name, and the button sits three levels
        // below that row; if no parameters are found, the handler stops.
        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);
        if (name_list.Count <= 0)
            yield break;
        int item_id = int.Parse(name_list[0]);

        MdNetParam mdnp = ItemModel.ItemUse(item_id);
        AddParam(hash_param, "request_step", 0);
        // Passing the button makes the view's view_use_btn gray every button and swap this one for
        // a loading effect before the request goes out.
        AddParam(hash_param, "button", button);
        RenderView(hash_param);

        //add mask and load
        mdnp.m_wait_time = 0.9f;
        // Returned to action_request_success_callback, where call_back_status picks the branch.
        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", (int)Const.REQUEST_CALL_BACK.SUCCESS);
        suc_param.Add("item_id", item_id);
        suc_param.Add("btn_type", m_cur_btn_type);
        NetParamCtlModel.AsyncRequest(mdnp,
            "DragonAddExp",
            m_cur_btn_type, button,
            MsgHelper.Action("DragonAddExp", "action_request_success_callback"),
            suc_param, "", null);
    }

    private IEnumerator action_buy_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);
        if (name_list.Count <= 0)
            yield break;
        int item_id = int.Parse(name_list[0]);

        // Below the consume reminder threshold the purchase goes straight to the callback; for
        // example, a price of 50 with a threshold of 100 skips confirmation. At or above the
        // threshold, MdUtil.ConsumeRemind is given the same callback and map.
        if (ItemModel.GetItemNowPrice(item_id) < DataUtil.GetConsumeRemind()) //no remind
        {
            Hashtable map2 = new Hashtable();
            map2.Add("item_id", item_id);
            map2.Add("button", (Transform)hash_param["button"]);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback"), map2);
            yield break;
        }

        string call_back = MsgHelper.Action(m_cur_plugin, "action_buy_use_btn_callback");
        string content = DocmData.GetLabel(16023);
        {
            Hashtable map3 = new Hashtable();
            map3.Add("item_id", item_id);
            map3.Add("button", (Transform)hash_param["button"]);
            MdUtil.ConsumeRemind(call_back, content, map3);
        }

        yield return false;

    }

    private IEnumerator action_buy_use_btn_callback(Hashtable hash_param)
    {
        // Defaults to 0 when the map has no item_id.
        int item_id = 0;
        if (hash_param.Contains("item_id"))
        {
            item_id = (int)hash_param["item_id"];
        }
        // The current price is read again here, at request time, not at the first click.
        MdNetParam mdnp = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id));
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", (Transform)hash_param["button"]);
        RenderView(hash_param);

        //add mask and load
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", (int)Const.REQUEST_CALL_BACK.SUCCESS);
        suc_param.Add("item_id", item_id);
        suc_param.Add("btn_type", m_cur_btn_type);
        NetParamCtlModel.AsyncRequest(mdnp,
            "DragonAddExp",
            m_cur_btn_type, (Transform)hash_param["button"],
            MsgHelper.Action("DragonAddExp", "action_request_success_callback"),
            suc_param, "", null);
        yield break;
    }

    private IEnumerator action_buy_exp_back_btn(Hashtable hash_param)
    {
        m_window_active = false;
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }

    private IEnumerator action_request_success_callback(Hashtable map)
    {
        // Only SUCCESS does work; any other status falls through and is ignored.
        int status = (int)map["call_back_status"];
        switch (status)
        {
            case (int)Const.REQUEST_CALL_BACK.SUCCESS:
                int item_id = (int)map["item_id"];
                DragonModel.CheckDragonFighting(item_id);

                Hashtable hash_map = new Hashtable();
                hash_map.Add("re_pos", false);
                // The global update reaches action_hero_exp_update through the listener added in
                // action_init.
                MsgManager.Broadcast(MsgHelper.Action("refresh", "action_hero_exp_update"), hash_map);
                break;
            default:
                break;
        }

        yield break;
    }

    /// <summary>
    /// Passes the reset message's type on to view_reset_btn.
    /// </summary>
    private IEnumerator action_reset_btn(Hashtable map)
    {
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);

        RenderView(map);

        yield break;
    }
}
