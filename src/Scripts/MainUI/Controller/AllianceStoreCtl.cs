/*
 * Controls an alliance store window with a store section (basic and alliance items), a catalog
 * section (combat, speed-up, resource and misc lists) and a history section (member funds and
 * purchase history). Each tab handler records the selected shop or catalog type, fetches the
 * matching list from AllianceModel, caches it, and renders it under a tab-specific key together
 * with a re_pos flag. Buy and clear buttons recover an item index from a transform name and look
 * it up in the cached list, so the cache must match what is on screen. Star and unstar send async
 * mark requests that end in action_refresh_window, which re-broadcasts the current catalog tab
 * with re_pos false. m_cur_btn_type links the catalog type to those requests and switches the
 * refresh off outside the catalog.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class AllianceStoreCtl : WindowBaseCtl
{
    /// <summary>
    /// Button type handed to NetParamCtlModel.AsyncRequest for mark requests. It is NONE outside
    /// the catalog, and in that case action_refresh_window returns without broadcasting.
    /// </summary>
    private BUTTON_TYPE m_cur_btn_type;
    /// <summary>
    /// Shop list on display. action_refresh_store_window re-runs the basic tab when this is BASIC
    /// and the alliance items tab for any other value.
    /// </summary>
    private int m_selected_shop_type = (int)AllianceShopInfo.ALLIANCE_SHOP_BASIC;
    /// <summary>
    /// Catalog list on display. set_curr_btn_type derives m_cur_btn_type from it, and
    /// action_refresh_window uses it to pick which tab handler to re-run.
    /// </summary>
    private int m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL;
    /// <summary>
    /// Catalog list last rendered. Chancellor buy and clear index into it by position, so it must
    /// be the list whose items were clicked.
    /// </summary>
    private List<AllianceStoreItem> m_alliance_store_list = new List<AllianceStoreItem>();
    /// <summary>
    /// Store list last rendered by the basic or alliance items tab. Loyalty buy indexes into it by
    /// position.
    /// </summary>
    private List<AllianceStoreItem> m_item_list = new List<AllianceStoreItem>();

    /// <summary>
    /// Message broadcast when the window closes. It is reset on every open, so a callback from an
    /// earlier opener does not fire again.
    /// </summary>
    private string m_close_callback = string.Empty;

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        // Routes the prefixed refresh and reset messages onto this window's own
        // action_refresh_window and action_reset_btn.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("AllianceStore", "action_refresh_window"), MsgHelper.Action("AllianceStore", "action_refresh_window"), false);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("AllianceStore", "action_reset_btn"), MsgHelper.Action("AllianceStore", "action_reset_btn"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        m_close_callback = string.Empty;
        if (map.ContainsKey("close_callback"))
        {
            m_close_callback = (string)map["close_callback"];
        }

        // Every open starts at the basic shop and the combat catalog with no button type, whatever
        // was selected before closing.
        m_selected_shop_type = (int)AllianceShopInfo.ALLIANCE_SHOP_BASIC;
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL;
        m_cur_btn_type = BUTTON_TYPE.NONE;
        ClearParam(map);
        AddParam(map, "re_pos", true);
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        if (!string.IsNullOrEmpty(m_close_callback))
        {
            // Only openers that passed close_callback are notified. The callback receives an empty
            // table.
            MsgManager.Broadcast(m_close_callback, new Hashtable());
        }
        RenderView(map);
        yield break;
    }

    private IEnumerator action_alliance_store_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_close"), map);
        yield break;
    }

    private IEnumerator action_store_tab_btn(Hashtable map)
    {
        m_selected_shop_type = (int)AllianceShopInfo.ALLIANCE_SHOP_BASIC;
        m_cur_btn_type = BUTTON_TYPE.NONE;
        ClearParam(map);
        AddParam(map, "re_pos", true);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_catalog_tab_btn(Hashtable map)
    {
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL;
        // Entering the catalog always selects combat and sets the COMBAT button type, so a mark
        // request made right away refreshes the combat list.
        set_curr_btn_type();
        ClearParam(map);
        AddParam(map, "re_pos", true);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_history_tab_btn(Hashtable map)
    {
        // NONE makes any refresh from a mark request still in flight a no-op while the history
        // section is shown.
        m_cur_btn_type = BUTTON_TYPE.NONE;
        ClearParam(map);
        AddParam(map, "re_pos", true);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Maps the catalog type to its button type: MISC to MISC, BUILD to SPEEDUP, KILL to COMBAT,
    /// RES to RESOURCE. An unlisted value leaves m_cur_btn_type as it was.
    /// </summary>
    private void set_curr_btn_type()
    {
        switch (m_selected_catalog_type)
        {
            case (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_MISC:
                m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_MISC;
                break;
            case (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_BUILD:
                m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_SPEEDUP;
                break;
            case (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL:
                m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_COMBAT;
                break;
            case (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_RES:
                m_cur_btn_type = BUTTON_TYPE.ALLIANCE_STORE_RESOURCE;
                break;
        }
    }

    private IEnumerator action_basic_tab_btn(Hashtable map)
    {
        m_selected_shop_type = (int)AllianceShopInfo.ALLIANCE_SHOP_BASIC;

        m_item_list.Clear();
        m_item_list = AllianceModel.GetStoreBasicItemList();
        // re_pos defaults to true for a user tap. Refresh broadcasts pass false, and the value
        // must be read before ClearParam empties the map.
        bool re_pos = true;
        if (map.ContainsKey("re_pos")){
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        // The list is rendered under a key of its own, so the view can tell which tab's data
        // arrived.
        AddParam(map, "basic_item_list", m_item_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_alliance_items_tab_btn(Hashtable map)
    {
        m_selected_shop_type = (int)AllianceShopInfo.ALLIANCE_SHOP_DECORATE;

        m_item_list.Clear();
        m_item_list = AllianceModel.GetStoreAllianceItemList();
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        // Caching this list in m_item_list lets action_loyalty_buy_btn resolve alliance items by
        // the same index as basic items.
        AddParam(map, "alliance_item_list", m_item_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_loyalty_buy_btn(Hashtable map)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        // The row holding the button sits four levels up. Its name encodes parameters, where the
        // first is the item id (used by star and unstar) and the second is the list position used
        // here.
        List<string> param = Util.GetParamList(trans.parent.parent.parent.parent.name);
        int idx = -1;
        // If the position does not parse, TryParse overwrites the -1 with 0, so the first item is
        // chosen.
        int.TryParse(param[1], out idx);
        AllianceStoreItem asi = m_item_list[idx];

        Hashtable hash = new Hashtable();
        // PAGE_STATE_BUY opens the buy window in its regular purchase state. Catalog rows use the
        // chancellor state instead.
        hash.Add("page_state", (int)AllianceStoreBuyPageState.PAGE_STATE_BUY);
        hash.Add("asi", asi);
        MsgManager.Broadcast(MsgHelper.Action("AllianceStoreBuy", "action_open"), hash);
        yield break;
    }

    public IEnumerator action_store_help_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", (int)HelpSrcType.HELP_SRC_ALLIANCE_STORE_LOYALTY);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_catalog_help_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", (int)HelpSrcType.HELP_SRC_ALLIANCE_CATALOG_TECH);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    private IEnumerator action_combat_tab_btn(Hashtable map)
    {
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL;
        // Button type is updated before the request-driven refresh can read it.
        set_curr_btn_type();
        m_alliance_store_list.Clear();
        // Stored in m_alliance_store_list so chancellor buy and clear can index the rows now on
        // screen.
        m_alliance_store_list = AllianceModel.GetStoreCatalogList((int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL);
        bool re_pos = true;
        if (map.ContainsKey("re_pos")) {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        AddParam(map, "combat_item_list", m_alliance_store_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_speed_tab_btn(Hashtable map)
    {
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_BUILD;
        set_curr_btn_type();
        m_alliance_store_list.Clear();
        // The BUILD catalog type corresponds to the speed-up tab and the SPEEDUP button type.
        m_alliance_store_list = AllianceModel.GetStoreCatalogList((int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_BUILD);
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        AddParam(map, "speed_item_list", m_alliance_store_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_resource_tab_btn(Hashtable map)
    {
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_RES;
        set_curr_btn_type();
        m_alliance_store_list.Clear();
        m_alliance_store_list = AllianceModel.GetStoreCatalogList((int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_RES);
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        AddParam(map, "resource_item_list", m_alliance_store_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// MISC is also the fallback branch in action_refresh_window, so any unrecognised catalog type
    /// refreshes this tab.
    /// </summary>
    private IEnumerator action_misc_tab_btn(Hashtable map)
    {
        m_selected_catalog_type = (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_MISC;
        set_curr_btn_type();
        m_alliance_store_list.Clear();
        m_alliance_store_list = AllianceModel.GetStoreCatalogList((int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_MISC);
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        AddParam(map, "misc_item_list", m_alliance_store_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_member_star_tab_btn(Hashtable map)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        List<string> param = Util.GetParamList(trans.parent.parent.parent.parent.name);
        int item_id = -1;
        // The first name parameter is the catalog item id, not the list position. If it does not
        // parse, the id becomes 0.
        int.TryParse(param[0], out item_id);

        MdNetParam mdnp = AllianceModel.RequestShopCatalogItemMark(item_id);
        // The view is told which item and button are pending, with request_step 0, before the
        // request is sent.
        AddParam(map, "last_select_id", item_id);
        AddParam(map, "request_step", 0);
        AddParam(map, "button", trans);
        RenderView(map);

        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        // The async request is given the current plugin's action_refresh_window as its follow-up
        // action and the current button type.
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, trans, MsgHelper.Action(m_cur_plugin, "action_refresh_window"), suc_param, string.Empty, null);
        yield break;
    }

    private IEnumerator action_member_unstar_tab_btn(Hashtable map)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        List<string> param = Util.GetParamList(trans.parent.parent.parent.parent.name);
        int item_id = -1;
        int.TryParse(param[0], out item_id);

        // Mirrors the star handler but removes the mark. The same refresh path redraws the current
        // catalog tab.
        MdNetParam mdnp = AllianceModel.RequestShopCatalogItemUnmark(item_id);
        AddParam(map, "last_select_id", item_id);
        AddParam(map, "request_step", 0);
        AddParam(map, "button", trans);
        RenderView(map);

        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, trans, MsgHelper.Action(m_cur_plugin, "action_refresh_window"), suc_param, string.Empty, null);
        yield break;
    }

    private IEnumerator action_refresh_store_window(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("re_pos", false);
        // Only BASIC maps to the basic tab. DECORATE and any other value re-run the alliance items
        // tab.
        if (m_selected_shop_type == (int)AllianceShopInfo.ALLIANCE_SHOP_BASIC)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_basic_tab_btn"), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_alliance_items_tab_btn"), hash_table);
        }
        yield break;
    }

    private IEnumerator action_refresh_window(Hashtable map)
    {
        // NONE means no catalog tab is active, so there is nothing to redraw.
        if (m_cur_btn_type == BUTTON_TYPE.NONE){
            yield break;
        }

        Hashtable hash_table = new Hashtable();
        // re_pos false is read by the tab handler before it clears the map and is passed on to the
        // view.
        hash_table.Add("re_pos", false);
        if (m_selected_catalog_type == (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_KILL)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_combat_tab_btn"), hash_table);
        }
        else if (m_selected_catalog_type == (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_RES)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_resource_tab_btn"), hash_table);
        }
        else if (m_selected_catalog_type == (int)ALLIANCE_SHOP_CATALOG_TYPE.ALLIANCE_SHOP_CATALOG_BUILD)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_speed_tab_btn"), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_misc_tab_btn"), hash_table);
        }
    }

    private IEnumerator action_chancellor_buy_btn(Hashtable map)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        // Same naming scheme as the loyalty buy button, but the position indexes the catalog list
        // and the buy window opens in the chancellor state.
        List<string> param = Util.GetParamList(trans.parent.parent.parent.parent.name);
        int idx = -1;
        int.TryParse(param[1], out idx);
        AllianceStoreItem asi = m_alliance_store_list[idx];

        Hashtable hash = new Hashtable();
        hash.Add("page_state", (int)AllianceStoreBuyPageState.PAGE_STATE_CHANCELLOR);
        hash.Add("asi", asi);
        MsgManager.Broadcast(MsgHelper.Action("AllianceStoreBuy", "action_open"), hash);
        yield break;
    }

    private IEnumerator action_clear_btn(Hashtable map)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        // The clear button is one level below the row, so its direct parent's name holds the list
        // position as the second parameter.
        List<string> param = Util.GetParamList(trans.parent.name);
        int idx = -1;
        int.TryParse(param[1], out idx);
        AllianceStoreItem asi = m_alliance_store_list[idx];
        // Items with no stars are skipped without a request.
        if (asi.m_star_num == 0){
            yield break;
        }
        MdNetParam mdnp = AllianceModel.RequestShopCatalogItemClearMark(asi.m_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // The catalog redraws only when GetErrCode reports 0.
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) != 0);
        if (!has_net_error)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_window"), null);
        }
    }

    private IEnumerator action_reset_btn(Hashtable map)
    {
        // map["type"] must hold a SeqType, otherwise the cast throws. The value is written back
        // and passed straight to the view.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }
    private IEnumerator action_funds_tab_btn(Hashtable map)
    {
        // Pre-render happens before the members request, which is awaited. Nothing further is
        // rendered if it reports an error.
        PreRenderView(map);
        MdNetParam mdnp = AllianceModel.RequestMembers(-1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp, true) != 0);
        if (!has_net_error)
        {
            List<PlayerBrief> m_member_list = AllianceModel.GetAllianceMemberList((int)AllianceMemberType.ALLIANCE_MEMBER_ALL, string.Empty);
            bool re_pos = true;
            if (map.ContainsKey("re_pos"))
            {
                re_pos = (bool)map["re_pos"];
            }
            ClearParam(map);
            // Orders members by descending total loyalty, then by descending cost loyalty.
            // Example: A (50, 10), B (50, 30) and C (80, 0) sort as C, B, A.
            m_member_list.Sort((PlayerBrief x, PlayerBrief y) =>
            {
                int rst = y.m_total_loyalty.CompareTo(x.m_total_loyalty);
                if (rst != 0)
                {
                    return rst;
                }
                rst = y.m_cost_loyalty.CompareTo(x.m_cost_loyalty);
                return rst;
            });

            AddParam(map, "member_list", m_member_list);
            AddParam(map, "re_pos", re_pos);
            RenderView(map);
        }
    }

    private IEnumerator action_purchase_tab_btn(Hashtable map)
    {
        List<AllianceShopPurchaseHistory> m_purchase_history_list = new List<AllianceShopPurchaseHistory>();
        m_purchase_history_list = AllianceModel.GetPurchaseHistoryList();
        bool re_pos = true;
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        ClearParam(map);
        // The purchase history comes straight from the model with no request, so it shows whatever
        // the model currently holds.
        AddParam(map, "purchase_history_list", m_purchase_history_list);
        AddParam(map, "re_pos", re_pos);
        RenderView(map);
        yield break;
    }
}
