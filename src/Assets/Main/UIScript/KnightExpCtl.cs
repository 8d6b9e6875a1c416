/*
 * Controls the knight experience window: opening looks up the knight by KNIGHT_ID, loads its
 * detail and usable exp items, adds them to the parameters and renders the view. The use and
 * buy-use buttons read an item id from the name of the button's fourth ancestor and send an async
 * item request whose reply action is action_knight_exp_update, which reopens the window with fresh
 * data and RE_POS false. Buying goes through a consume reminder when the price is at or above a
 * threshold, and m_cur_select_id carries the chosen item from the button to its callback. Closing
 * broadcasts the optional upgrade callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightExpCtl : WindowBaseCtl {

    private KnightDetail m_knight_detail;
    /// <summary>
    /// Message name broadcast on close and passed along on each reopen; empty means none.
    /// </summary>
    private string m_upgrade_callback;

    private BUTTON_TYPE m_cur_btn_type;
    /// <summary>
    /// True from open until close; action_knight_exp_update checks it so a reply arriving after
    /// close does not reopen the window.
    /// </summary>
    private bool m_window_active;

    /// <summary>
    /// Set by action_buy_use_btn and read by its callback, because the callback's map carries only
    /// the button.
    /// </summary>
    private int m_cur_select_id;


    public override IEnumerator action_init(Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
        // Registers both handlers under message names built from ASY_REQ_PREFIX plus the action
        // string.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + 
                               MsgHelper.Action("KnightExp","action_knight_exp_update"), 
                               MsgHelper.Action("KnightExp","action_knight_exp_update"), false);  

        MsgManager.AddListener(Const.ASY_REQ_PREFIX + 
                               MsgHelper.Action("KnightExp","action_reset_btn"), 
                               MsgHelper.Action("KnightExp","action_reset_btn"), false);  

    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return base.StartCoroutine(base.action_open(hash_param));
        m_cur_btn_type = BUTTON_TYPE.KNIGHT_EXP;

        m_window_active = true;


        // Without KNIGHT_ID the controller's object is deactivated and nothing is rendered.
        if (!hash_param.ContainsKey(KnightWindowParam.KNIGHT_ID)) {
            Util.SetActive(this.gameObject, false);
            yield break;
        }
        int knight_id = (int)hash_param[KnightWindowParam.KNIGHT_ID];

        m_upgrade_callback = string.Empty;
        if (hash_param.ContainsKey(KnightWindowParam.UPGRADE_CALLBACK)) {
            m_upgrade_callback = (string)hash_param[KnightWindowParam.UPGRADE_CALLBACK];
        }

        // Defaults to true and is handed to the view's list instantiation; reopens after an update
        // pass false.
        bool re_pos = true;

        if (hash_param.ContainsKey(KnightWindowParam.RE_POS)) {
            re_pos = (bool)hash_param[KnightWindowParam.RE_POS];
        }

        m_knight_detail = KnightModel.GetKnightDetail(knight_id);

        List<Item> item_list = KnightModel.GetExpItemList(knight_id);

        AddParam(hash_param, KnightWindowParam.KNIGHT_ITEM_LIST, item_list);
        AddParam(hash_param, KnightWindowParam.KNIGHT_DETAIL, m_knight_detail);
        AddParam(hash_param, KnightWindowParam.RE_POS, re_pos);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return base.StartCoroutine(base.action_close(hash_param));
        m_window_active = false;


        // Broadcast with null parameters, only when a callback name was supplied on open.
        if (!string.IsNullOrEmpty(m_upgrade_callback)) {
            MsgManager.Broadcast(m_upgrade_callback,null);
        }
        RenderView(hash_param);
    }


    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"),null);
        yield break;
    }

    public IEnumerator action_use_btn(Hashtable hash_param)
    {

        // A knight that cannot level up gets an error window and no request is sent.
        if (!m_knight_detail.m_can_level_up) {
            SetErrorWindow(DocmData.GetErrorDesc(10208));
            yield break;
        }

        Transform button = (Transform)hash_param[KnightWindowParam.BUTTON];

        // The row four levels up has the item id prefixed to its name by KnightExpView.SetExpItem,
        // so the first entry of GetParamList is that id; int.Parse throws if it is not numeric.
        Transform trans = button.parent.parent.parent.parent;
        List<string> str_list = Util.GetParamList(trans.name);
        int id = int.Parse(str_list[0]);

        MdNetParam param = ItemModel.ItemUse(id,m_knight_detail.m_id,-1,0, 0, 0);

        // BUTTON goes back into the parameters so view_use_btn can gray all buttons and swap this
        // one for a loading object.
        AddParam(hash_param, KnightWindowParam.BUTTON, button);
        RenderView(hash_param);
        param.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        // Names action_knight_exp_update as the reply action, which reopens the window with fresh
        // knight data.
        NetParamCtlModel.AsyncRequest(param, "KnightExp",
                                     m_cur_btn_type, trans,
                                     MsgHelper.Action("KnightExp","action_knight_exp_update"), suc_param);

    }

    public IEnumerator action_buy_use_btn(Hashtable hash_param) {
        if (!m_knight_detail.m_can_level_up) {
            SetErrorWindow(DocmData.GetErrorDesc(10208));
            yield break;
        }

        Transform trans = (Transform)hash_param[KnightWindowParam.BUTTON];
        trans = (trans.parent.parent.parent.parent);
        List<string> str_list = Util.GetParamList(trans.name);
        m_cur_select_id = int.Parse(str_list[0]);

        Hashtable map = new Hashtable();
        map.Add(KnightWindowParam.BUTTON, (Transform)hash_param[KnightWindowParam.BUTTON]);


        // Below the threshold the callback is broadcast at once; otherwise the reminder dialog
        // gets the same callback name and map.
        if (ItemModel.GetItemNowPrice(m_cur_select_id) < DataUtil.GetConsumeRemind()) {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_buy_use_btn_callback"),map);
            yield break;
        }

        string call_back = MsgHelper.Action(m_cur_plugin,"action_buy_use_btn_callback");
        string content = DocmData.GetLabel(16023);

        MdUtil.ConsumeRemind(call_back, content, map, string.Empty, string.Empty, string.Empty);
        yield return false;
    }

    public IEnumerator action_buy_use_btn_callback(Hashtable hash_param)
    {
        // Price is read again here rather than carried over from the button press.
        int price = ItemModel.GetItemNowPrice(m_cur_select_id);

        MdNetParam param = ItemModel.ItemBuyUse(m_cur_select_id, price, m_knight_detail.m_id,
                                              -1,0, 0, 0);

        AddParam(hash_param, KnightWindowParam.BUTTON, (Transform)hash_param[KnightWindowParam.BUTTON]);
        RenderView(hash_param);
       


        param.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        NetParamCtlModel.AsyncRequest(param, "KnightExp",
                                     m_cur_btn_type, (Transform)hash_param[KnightWindowParam.BUTTON],
                                     MsgHelper.Action("KnightExp","action_knight_exp_update"), suc_param);
        yield break;
    }

    /// <summary>
    /// Opens the Error window by broadcast, passing status and content.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0) {
        Hashtable param = new Hashtable();
        param.Add("status", status);
        param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
    }
    private IEnumerator action_knight_exp_update(Hashtable hash_param) {
        // Reopens only while this controller is open and the window manager reports KnightExp
        // active; RE_POS false is passed to the view's list instantiation.
        if (m_window_active && WindowManager.GetAtive("KnightExp") )
        {
            Hashtable map = new Hashtable();
            map.Add(KnightWindowParam.KNIGHT_ID, m_knight_detail.m_id);
            map.Add(KnightWindowParam.RE_POS, false);
            if (!string.IsNullOrEmpty(m_upgrade_callback)) {
                map.Add(KnightWindowParam.UPGRADE_CALLBACK,m_upgrade_callback);
            }
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_open"),map);
        }

        yield break;
    }


    /// <summary>
    /// Re-adds the received SeqType under DataUtil.TYPE and renders, so the view can reset its
    /// buttons.
    /// </summary>
    private IEnumerator action_reset_btn(Hashtable map) {
        SeqType rst = (SeqType)map[DataUtil.TYPE];
        AddParam(map,DataUtil.TYPE,rst);
        RenderView(map);
        yield break;
    }
}
