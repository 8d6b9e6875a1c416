/*
 * Drives a two-page buff window. Opening it fetches login data and renders the brief list, and
 * clicking a list item switches to a detail page. On the detail page, the item use and buy-and-use
 * buttons send a request, and a successful request rebuilds the detail. Page and button state live
 * in fields that every handler reads: list refreshes only render while m_cur_page is LIST, and
 * detail refreshes after a request only happen while m_cur_btn_type is BUFF_DETAIL. Handlers talk
 * to each other through MsgManager broadcasts. When an item needs confirming, the pending request
 * waits in m_last_param and m_last_click_trans until action_confirm_use sends it.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.api;
using UnityEngine;

public partial class BuffCtl : WindowBaseCtl
{
    /// <summary>
    /// Page values are stored in m_cur_page as ints. NONE marks a closed window, so list refresh
    /// messages are ignored while it is set.
    /// </summary>
    enum BUFF_WINDOW_PAGE
    {
        NONE = -1,
        LIST,
        DETAIL,
    }

    /// <summary>
    /// Request built by a use or buy-use click that needs confirming. action_confirm_use sends it
    /// later, so a second such click before confirming replaces it.
    /// </summary>
    MdNetParam m_last_param;
    /// <summary>
    /// Together with the next two fields, these are the ids parsed from the clicked list item.
    /// Detail refreshes, the manor button and the idol button reuse them, so they keep the last
    /// selection even after going back to the list.
    /// </summary>
    int m_buff_type = 0;
    int m_brief_type = 0;
    int m_title_sid = 0;
    /// <summary>
    /// Last clicked use button. The buy-use callback and action_confirm_use have no button of their
    /// own, so they pass this one to rendering and to the async request.
    /// </summary>
    Transform m_last_click_trans = null;

    int m_cur_page = (int)BUFF_WINDOW_PAGE.NONE;
    /// <summary>
    /// Set to BUFF_DETAIL only when entering the detail page. action_request_success_callback
    /// checks it to decide whether to refresh the detail.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.NONE;

    public BuffCtl()
    {
    }

    /// <summary>
    /// Runs after the base init. Server data update messages are routed to
    /// action_refresh_buff_list, the adv refresh to action_refresh_adv_window, and the
    /// async-request-prefixed success and reset actions back into this plugin.
    /// </summary>
    public IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        MsgManager.AddListener(MsgHelper.Action("refresh", "adv_data_refresh"), MsgHelper.Action(m_cur_plugin, "action_refresh_adv_window"));
        MsgManager.AddListener(MsgHelper.Action(Const.MSG_DEST_TYPE_DATA, "action_svr_idol_info_update"), MsgHelper.Action(m_cur_plugin, "action_refresh_buff_list"));
        MsgManager.AddListener(MsgHelper.Action(Const.MSG_DEST_TYPE_DATA, "action_svr_throne_info_new_update"), MsgHelper.Action(m_cur_plugin, "action_refresh_buff_list"));
        MsgManager.AddListener(MsgHelper.Action(Const.MSG_DEST_TYPE_DATA, "action_game_buff_func_info_update"), MsgHelper.Action(m_cur_plugin, "action_refresh_buff_list"));  
        MsgManager.AddListener(MsgHelper.Action(Const.MSG_DEST_TYPE_DATA, "action_svr_action_list_update"), MsgHelper.Action(m_cur_plugin, "action_refresh_buff_list"));  
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_request_success_callback"), MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_request_success_callback"));
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_reset_btn"), MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_reset_btn"));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // Both fields are reset before the blocking login_get request, so list refresh messages
        // that arrive during it already pass the LIST check.
        m_cur_btn_type = BUTTON_TYPE.NONE;
        m_cur_page = (int)BUFF_WINDOW_PAGE.LIST;

        MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        int ret = NetProtocol.GetErrCode(param);

        // Any nonzero error code broadcasts action_close with an empty table.
        if (ret != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }

        AddParam(hash_param, "buff_brief_list", BuffInfoModel.GetBuffBriefList());

        AdvDetail adv_detail = AdvModel.GetAdvDetail();

        bool refresh_adv = true;

        // refresh_adv defaults to true. For example, a caller passing false keeps it false, and a
        // caller without the key gets true.
        if(hash_param.ContainsKey("refresh_adv"))
        {
            refresh_adv = (bool)hash_param[("refresh_adv")];
        }

        AddParam(hash_param, "refresh_adv", refresh_adv);
        AddParam(hash_param, "adv_detail", adv_detail);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // Setting NONE makes later list refresh messages return early while the window is closed.
        m_cur_page = (int)BUFF_WINDOW_PAGE.NONE;

        ClearParam(hash_param);
        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_refresh_buff_list(Hashtable hash_param)
    {
        // Data update messages arrive on any page. On the detail page, or when the window is
        // closed, this returns without rendering.
        if(m_cur_page != (int)BUFF_WINDOW_PAGE.LIST)
        {
            yield break;
        }

        ClearParam(hash_param);

        bool re_pos = false;

        // re_pos is false when absent. The detail back button sends it explicitly as false.
        if(hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "buff_brief_list", BuffInfoModel.GetBuffBriefList());
        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_buff_list_page_back_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);
        MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_close"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// The clicked item's button name carries the brief type, buff type and title sid.
    /// Util.GetParamList splits the name and int.Parse reads each field, so a name with too few
    /// fields or non-numeric text throws.
    /// </summary>
    IEnumerator action__d__d__d_buff_normal_list_item(Hashtable hash_param)
    {
        m_cur_page = (int)BUFF_WINDOW_PAGE.DETAIL;
        m_cur_btn_type = BUTTON_TYPE.BUFF_DETAIL;

        Transform button = (Transform)hash_param[("button")];
        List<string> param = Util.GetParamList(button.name);

        m_brief_type = int.Parse(param[(int)BUFF_LIST_ITEM_PARM.BRIEF_TYPE]);
        m_buff_type = int.Parse(param[(int)BUFF_LIST_ITEM_PARM.BUFF_TYPE]);
        m_title_sid = int.Parse(param[(int)BUFF_LIST_ITEM_PARM.TITLE_SID]);

        AddParam(hash_param, "buff_detail", BuffInfoModel.GetBuffDetail(m_buff_type, m_brief_type, m_title_sid));

        RenderView(hash_param);

        yield break;
    }

    /// <summary>
    /// Rebuilds the detail from the stored ids without changing page or button state.
    /// </summary>
    IEnumerator action_refresh_buff_detail(Hashtable hash_param)
    {
        ClearParam(hash_param);

        AddParam(hash_param, "buff_detail", BuffInfoModel.GetBuffDetail(m_buff_type, m_brief_type, m_title_sid));

        RenderView(hash_param);

        yield break;
    }

    IEnumerator action_buff_detail_page_back_btn(Hashtable hash_param)
    {
        // The page switches before the broadcast so that action_refresh_buff_list passes its LIST
        // check.
        m_cur_page = (int)BUFF_WINDOW_PAGE.LIST;
        m_cur_btn_type = BUTTON_TYPE.NONE;

        ClearParam(hash_param);

        Hashtable map = new Hashtable();
        map.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_refresh_buff_list"), map);

        yield break;
    }

    IEnumerator action_alliance_store_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        Hashtable map = new Hashtable();
        // The store window receives this plugin's detail refresh action as its close_callback.
        map.Add("close_callback", MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_refresh_buff_detail"));
        MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_ALLIANCE_STORE, "action_open"), map);
        
        yield break;
    }

    IEnumerator action_item_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param[("button")];

        m_last_click_trans = button;

        // The item id is read from the name of the button's third ancestor, not the button itself,
        // so the item row must keep that nesting.
        List<string> param = Util.GetParamList(button.parent.parent.parent.name);
        int item_id = int.Parse(param[(int)ITEM_LIST_PARM.ITEM_ID]);

        string notice_str = string.Empty;
        MdNetParam net_param = ItemModel.ItemUse(item_id);

        // When NeedConfirm returns true it also fills notice_str. The request is then kept in
        // m_last_param and is only sent from action_confirm_use, since action_cancel does nothing.
        if(ItemModel.NeedConfirm(item_id, ref notice_str))
        {
            m_last_param = net_param;

            Hashtable err_param = new Hashtable();

            err_param.Add("status", 1);                                     //btn总数 - 1ok 2ok+cancel
            err_param.Add("content", notice_str);                           //弹框内容
            err_param.Add("ok_callback", MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_confirm_use"));     //ok回调
            err_param.Add("cancel_callback", MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_cancel"));         //cancel回调
            yield return MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_ERROR, "action_open"), err_param);
        }
        else
        {
            AddParam(hash_param, "button", m_last_click_trans);
            RenderView(hash_param);

            //请求网络
            net_param.m_wait_time = 900 / 1000.0f;
            Hashtable suc_param = new Hashtable();
            suc_param.Add("call_back_status", (int)NET_STATUS.SUCCESS);
            // call_back_status SUCCESS is passed along with the success callback action name and
            // the current button type.
            NetParamCtlModel.AsyncRequest(net_param, m_cur_plugin, m_cur_btn_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin, "action_request_success_callback"),
                suc_param);
        }
        
    }

    IEnumerator action_item_buy_use_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param[("button")];

        m_last_click_trans = button;

        List<string> param = Util.GetParamList(button.parent.parent.parent.name);
        int item_id = int.Parse(param[(int)ITEM_LIST_PARM.ITEM_ID]);

        int price = ItemModel.GetItemNowPrice(item_id);

        // Prices below the consume-remind threshold skip the reminder and go straight to the
        // callback. For example, with a threshold of 100, a price of 40 broadcasts at once, while
        // a price of 100 shows the reminder built from label 16023.
        if (price < DataUtil.GetConsumeRemind())
        {
            Hashtable ld = new Hashtable();
            ld.Add("item_id", item_id);
            MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_item_buy_use_btn_callback"), ld);
            yield break;
        }

        string call_back = MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_item_buy_use_btn_callback");
        string content = DocmData.GetLabel(16023);
        Hashtable table = new Hashtable();
        table.Add("item_id", item_id);
        MdUtil.ConsumeRemind(call_back, content, table);
    }

    IEnumerator action_item_buy_use_btn_callback(Hashtable hash_param)
    {
        // item_id falls back to 0 when the key is absent. The price is read again here, when the
        // callback runs, rather than carried over from the click.
        int item_id = 0;
        if (hash_param.Contains("item_id"))
        {
            item_id = (int)hash_param["item_id"];
        }

        MdNetParam net_param = ItemModel.ItemBuyUse(item_id, ItemModel.GetItemNowPrice(item_id));

        string notice_str = string.Empty;

        // This is the same confirm branch as in item use, except that the dialog broadcast is not
        // yielded on.
        if (ItemModel.NeedConfirm(item_id, ref notice_str))
        {
            m_last_param = net_param;

            Hashtable err_param = new Hashtable();

            err_param.Add("status", 1);                                     //btn总数 - 1ok 2ok+cancel
            err_param.Add("content", notice_str);                           //弹框内容
            err_param.Add("ok_callback", MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_confirm_use"));     //ok回调
            err_param.Add("cancel_callback", MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_cancel"));         //cancel回调
            MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_ERROR, "action_open"), err_param);
        }
        else
        {
            AddParam(hash_param, "button", m_last_click_trans);
            RenderView(hash_param);

            //请求网络
            net_param.m_wait_time = 900 / 1000.0f;
            Hashtable param = new Hashtable();
            param.Add("call_back_status", (int)NET_STATUS.SUCCESS);
            NetParamCtlModel.AsyncRequest(net_param, m_cur_plugin, m_cur_btn_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin, "action_request_success_callback"),
                param);
        }

        yield break;
    }

    IEnumerator action_manor_btn(Hashtable hash_param)
    {
        Coord manor_coord = CityModel.IdToCoord(2500600L);
        // Uses the fixed coordinate id shown here together with m_title_sid from the last selected
        // item, then closes this window.
        MdUtil.SwitchToWorldMap(m_title_sid, manor_coord.m_x, manor_coord.m_y, false, false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    IEnumerator action_idol_btn(Hashtable hash_param)
    {
        // m_buff_type indexes MAP_IDOL_POS_LIST directly, so it must fall within that list's
        // range.
        Coord manor_coord = CityModel.IdToCoord(Const.MAP_IDOL_POS_LIST[m_buff_type]);
        MdUtil.SwitchToWorldMap(manor_coord.m_x, manor_coord.m_y, false, false, false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    IEnumerator action_confirm_use(Hashtable hash_param)
    {
        // Sends the request and button that were stored by the last use or buy-use click before
        // the confirm dialog opened.
        AddParam(hash_param, "button", m_last_click_trans);
        RenderView(hash_param);

        //请求网络
        m_last_param.m_wait_time = 900 / 1000.0f;
        Hashtable param = new Hashtable();
        param.Add("call_back_status", (int)NET_STATUS.SUCCESS);
        NetParamCtlModel.AsyncRequest(m_last_param, m_cur_plugin, m_cur_btn_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin, "action_request_success_callback"),
            param);

        yield break;
    }

    IEnumerator action_cancel(Hashtable param)
    {
        yield break;
    }

    /*
     * 整页重置
     * */
    IEnumerator action_reset_btn(Hashtable map)
    {
        // Casts the type entry straight to SeqType, so the message has to carry that key.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }


    /**
     * 网络请求成功
     * */
    IEnumerator action_request_success_callback(Hashtable map)
    {
        // Only a SUCCESS status while on the detail button type broadcasts a detail refresh. Every
        // other status or button type is ignored.
        int status = (int)map["call_back_status"];

        switch (status)
        {
            case (int)NET_STATUS.SUCCESS:
                {
                    switch (m_cur_btn_type)
                    {
                        case BUTTON_TYPE.BUFF_DETAIL:
                            {
                                MsgManager.Broadcast(MsgHelper.Action(Const.WINDOW_PLUGIN_BUFF, "action_refresh_buff_detail"), null);
                                break;
                            }
                    }
                } break;
            default: break;
        }
        yield break;
    }
}
