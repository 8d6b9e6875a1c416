/*
 * Controls the window where the player spends experience items, owned or bought, to raise their
 * level. Opening loads the player detail and the experience item list from the models and hands
 * them to the view, or closes at once when the player is already at the top level. Use and buy-use
 * presses read the item id from the row's name and send an asynchronous request tied to the
 * pressed button, while the view greys the buttons. Server player updates reopen the window in
 * place, and reset messages are forwarded so the view can restore its buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PlayerAddExpCtl : WindowBaseCtl
{
    //回應網路用按鈕種類
    private BUTTON_TYPE m_cur_btn_type;

    //此視窗是否開啟
    private bool m_window_active;

    //玩家資訊
    private PlayerDetail m_player_detail;

    #region base
    //成員/靜態變數初始化
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        // Registers the success callback and the button reset under Const.ASY_REQ_PREFIX names,
        // and routes server player updates to action_player_exp_update.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("PlayerAddExp", "action_request_success_callback"), MsgHelper.Action("PlayerAddExp", "action_request_success_callback"), false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_player_update"), MsgHelper.Action("PlayerAddExp", "action_player_exp_update"), false);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("PlayerAddExp", "action_reset_btn"), MsgHelper.Action("PlayerAddExp", "action_reset_btn"), false);
        yield break;
    }

    //打開
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        m_cur_btn_type = BUTTON_TYPE.PLAYER_ADD_EXP;
        m_player_detail = PlayerModel.GetSelfPlayerDetail();
        m_window_active = true;

        //玩家已經滿等無法再買經驗
        if (m_player_detail.m_level >= m_player_detail.m_top_level)
        {
            // Closes instead of rendering when m_level >= m_top_level, e.g. level 60 with top
            // level 60; nothing is sent to the view.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        //如果有re_pos參數且false，則不進行list重新定位
        if (hash_param.ContainsKey("re_pos"))
        {
            // re_pos is copied into the view parameters only when the caller supplied it;
            // otherwise the view defaults to true and returns the list to its top.
            bool re_pos = (bool)hash_param["re_pos"];
            AddParam(hash_param, "re_pos", re_pos);
        }

        //從model取得經驗道具列表
        List<Item> exp_item_list = DragonModel.GetPlayerExpItemList();

        AddParam(hash_param, "item_list", exp_item_list);
        AddParam(hash_param, "player_detail", m_player_detail);
        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        m_window_active = false;

        RenderView(hash_param);
        yield break;
    }
    #endregion

    #region event
    /// <summary>
    /// Runs on every server player update but reopens only while this window is both flagged open
    /// and active in WindowManager; re_pos false keeps the list where it is after the level or exp
    /// change.
    /// </summary>
    private IEnumerator action_player_exp_update(Hashtable hash_param)
    {
        //表示是在開啟的狀態下有人升級，則重整這個畫面
        if (m_window_active && WindowManager.GetAtive("PlayerAddExp"))
        {
            
            Hashtable map = new Hashtable();
            map.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map);
        }

        yield break;
    }

    //使用道具
    private IEnumerator action_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        // The button sits three levels below the list row, whose name the view prefixes with the
        // item id; a name carrying no parameters stops here without a request.
        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);

        if (name_list.Count <= 0)
        {
            yield break;
        }

        // int.Parse throws if the first parameter is not a number.
        int item_id = int.Parse(name_list[0]);

        MdNetParam mdnp = ItemModel.ItemUse(item_id, -1, -1, 0, 0, 0);

        //因為回應callback的部份，需要點擊的按鈕來進行tween傳遞
        AddParam(hash_param, "button", (Transform)hash_param["button"]);

        // Rendering before the request lets the view grey all buttons and swap this one for a
        // loading animation.
        RenderView(hash_param);
        
        //按鈕凍結時間
        mdnp.m_wait_time = 0.9f;

        // call_back_status 0 makes action_request_success_callback check the dragon fighting state
        // for this item_id once the request succeeds.
        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", 0);
        suc_param.Add("item_id", item_id);

        NetParamCtlModel.AsyncRequest(mdnp, "PlayerAddExp", m_cur_btn_type, button,
            MsgHelper.Action("PlayerAddExp", "action_request_success_callback"),
            suc_param);

        yield break;
    }

    //使用道具
    private IEnumerator action_buy_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        List<string> name_list = Util.GetParamList(button.parent.parent.parent.name);

        if (name_list.Count <= 0)
        {
            yield break;
        }

        int item_id = int.Parse(name_list[0]);

        // Cheap items skip the confirmation: a current price below DataUtil.GetConsumeRemind(),
        // e.g. 50 against 100, broadcasts the callback directly. Otherwise MdUtil.ConsumeRemind
        // shows label 16023 and calls the same callback with the same item_id and button.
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
        Hashtable extra = new Hashtable();
        extra.Add("item_id", item_id);
        extra.Add("button", (Transform)hash_param["button"]);
        MdUtil.ConsumeRemind(call_back, content, extra, String.Empty, String.Empty, String.Empty);

        yield return false;

    }

    private IEnumerator action_buy_use_btn_callback(Hashtable hash_param)
    {

        // item_id falls back to 0 when the key is absent.
        int item_id = 0;
        if (hash_param.Contains("item_id"))
        {
            item_id = (int)hash_param["item_id"];
        }

        //購買使用經驗珠_按鈕
        MdNetParam mdnp = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id), -1, -1, 0, 0, 0);

        AddParam(hash_param, "request_step", 0);
        // The button is re-added so view_buy_use_btn_callback can grey the buttons and replace
        // this one with a loading animation.
        AddParam(hash_param, "button", (Transform)hash_param["button"]);

        RenderView(hash_param);

        mdnp.m_wait_time = 0.9f;

        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", 0);
        suc_param.Add("item_id", item_id);

        NetParamCtlModel.AsyncRequest(mdnp, "PlayerAddExp", m_cur_btn_type, (Transform)hash_param["button"],
            MsgHelper.Action("PlayerAddExp", "action_request_success_callback"),
            suc_param);
        yield break;
    }

    /// <summary>
    /// Clearing m_window_active before closing stops a later player update from reopening the
    /// window.
    /// </summary>
    private IEnumerator action_buy_exp_back_btn(Hashtable hash_param)
    {
        m_window_active = false;

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;

    }

    private IEnumerator action_request_success_callback(Hashtable map)
    {
        // Only status 0, set by both use requests, triggers an action; other values are ignored.
        int status = (int)map["call_back_status"];

        switch (status)
        {
            case 0:
                //詢問首領狀態
                int item_id = (int)map["item_id"];
                DragonModel.CheckDragonFighting(item_id);
                break;
            default:
                break;
        }
        yield break;
    }

    //重置所有按鈕
    private IEnumerator action_reset_btn(Hashtable map)
    {
        // Passes the SeqType on to view_reset_btn, which restores the buttons only for a matching
        // button type.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }
    #endregion
}
