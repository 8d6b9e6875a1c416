/*
 * Drives a resource-item window. Opening records the selected resource tab and any required
 * amounts, the five tab actions load that tab's item list and render it, and the buy and use
 * buttons send network requests whose success leads to action_refresh. Instance fields carry state
 * between actions, so the resource id chosen by a tab or by action_open decides the button type
 * that every later request and render carries. Static fields count rapid repeated uses of one item
 * across all instances, and the buy action reads them to decide whether to force a spending
 * confirmation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * アイテム一覧ビュー・コントローラ
 */
public class ResourceCtl : WindowBaseCtl
{
    /// <summary>
    /// Items shown for the current tab; kept between refreshes of the same tab so their order is
    /// preserved while UpdateResourceList updates their data in place.
    /// </summary>
    private List<Item> m_save_item_list = new List<Item>();
    /// <summary>
    /// Selected resource id, 0 to 4. SetBtnType maps it to the button type, and each tab action
    /// compares it with its own id to choose a full reload or a merge.
    /// </summary>
    private int m_last_select_resoruce_id = 1;
    private bool m_repos = true;
    /// <summary>
    /// Static, so the rapid-use tracking survives closing the window and is shared by every
    /// instance; action_use_btn advances it and ResetStatus clears it.
    /// </summary>
    private static int m_last_use_item_id = 0;
    private static int m_use_item_times = 0;
    private static long m_start_use_item_time = 0;
    private Transform m_last_click_trans;
    private BUTTON_TYPE m_cur_type;
    private string m_resource_callback = string.Empty;
    /// <summary>
    /// While true, the next tab action does a full reload even on the tab already selected;
    /// action_close sets it back to true.
    /// </summary>
    private bool m_is_first = true;
    /// <summary>
    /// Required amounts per resource id, passed on to the view by action_refresh; action_open
    /// replaces it with the caller's dictionary instead of copying it.
    /// </summary>
    private Dictionary<int, long> m_require_dic = new Dictionary<int, long>();
    /// <summary>
    /// Registers message routes: a successful in-app purchase and the asynchronous refresh reply
    /// both lead to action_refresh, and the asynchronous reset reply leads to action_reset_btn.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("system", "action_iap_purchase_success"), MsgHelper.Action("Resource", "action_refresh"));
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Resource", "action_reset_btn"), MsgHelper.Action("Resource", "action_reset_btn"));
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Resource", "action_refresh"), MsgHelper.Action("Resource", "action_refresh"));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        
        ResourceListBrief recource_list_brief = ResourceModel.GetResourceListBrief();
        // The resource_id entry is required; without it the unboxing cast throws.
        m_last_select_resoruce_id = (int)hash_param["resource_id"];
        m_require_dic.Clear();
        if (hash_param.ContainsKey("require_dic"))
        {
            m_require_dic = (Dictionary<int, long>)hash_param["require_dic"];
        }

        if (hash_param.ContainsKey("resource_callback"))
        {
            m_resource_callback = (string)hash_param["resource_callback"];
        }
        m_save_item_list.Clear();
        // Must run after the resource id is set, because the button type added next comes from it.
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
    }

    private void SetBtnType()
    {
        // Ids outside 0 to 4 leave m_cur_type at its previous value.
        switch (m_last_select_resoruce_id)
        {
            case 0:
                m_cur_type=BUTTON_TYPE.RESOURCE_GOLD;
                break;
            case 1:
                m_cur_type=BUTTON_TYPE.RESOURCE_FOOD;
                break;
            case 2:
                m_cur_type=BUTTON_TYPE.RESOURCE_WOOD;
                break;
            case 3:
                m_cur_type=BUTTON_TYPE.RESOURCE_STONE;
                break;
            case 4:
                m_cur_type=BUTTON_TYPE.RESOURCE_IRON;
                break;
        }
    }

	public override IEnumerator action_close(Hashtable hash_param)
	{
        m_save_item_list.Clear();
        // Forces the next tab action to reload its list from scratch.
        m_is_first = true;
		RenderView(hash_param);
		yield break;
	}

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // The callback is broadcast at most once per setting, because it is cleared right after.
        if (!string.IsNullOrEmpty(m_resource_callback))
        {
            MsgManager.Broadcast(m_resource_callback, new Hashtable());
            m_resource_callback = string.Empty;
        }
        
        // Selection falls back to id 1, the same as the field's initial value.
        m_last_select_resoruce_id = 1;
        SetBtnType();
        MsgManager.Broadcast(MsgHelper.Action("Resource", "action_close"));
        yield break;
    }

    public IEnumerator action_buy_btn(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        m_last_click_trans = btn_tran;
        // The item id and price are the first two entries parsed from the name of the button's
        // great-grandparent, so that row's name must carry them in this order.
        int item_id = int.Parse(Util.GetParamList(btn_tran.parent.parent.parent.name)[0]);
        int price = int.Parse(Util.GetParamList(btn_tran.parent.parent.parent.name)[1]);

        // Forces a confirmation when the same item was used three or more times and the current
        // window started at most 10 game-time units ago. For example, uses of one item at times
        // 100, 103 and 105 give count 3 and start 100; a buy at 108 gives a gap of 8, so the
        // reminder shows whatever the price.
        if (item_id == m_last_use_item_id && m_use_item_times > 2 && (TimerManager.GameTime() - m_start_use_item_time) <= 10)
        {
            ResetStatus();
            string call_back = MsgHelper.Action("Resource", "action_buy_btn_callback");           
            string content = DocmData.GetLabel(16023);
            Hashtable map = new Hashtable();
            map.Add("item_id", item_id);
            map.Add("price", price);
            MdUtil.ConsumeRemind(call_back, content, map);
        }
        else
        {
            // Both branches clear the tracking, so every buy starts the rapid-use count over.
            ResetStatus();
            // Prices below the configured threshold skip the dialog and go straight to the
            // callback.
            if (price < DataUtil.GetConsumeRemind())
            {
                Hashtable map = new Hashtable();
                map.Add("item_id", item_id);
                map.Add("price", price);
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_buy_btn_callback"), map);
            }
            else
            {
                string call_back = MsgHelper.Action("Resource", "action_buy_btn_callback");
                string content = DocmData.GetLabel(16023);
                Hashtable map = new Hashtable();
                map.Add("item_id", item_id);
                map.Add("price", price);                
                MdUtil.ConsumeRemind(call_back, content, map);
            }            
        }
        yield break;
    }

    public IEnumerator action_buy_btn_callback(Hashtable hash_param)
    {
        int item_id = 0;
        int price = 0;

        // A missing key leaves the value at 0 instead of throwing.
        if (hash_param.Contains("item_id"))
        {
            item_id = (int)hash_param["item_id"];
        }
        if (hash_param.Contains("price"))
        {
            price = (int)hash_param["price"];
        }
        
        MdNetParam mdnp = ItemModel.ItemBuyUse(item_id, price);
        AddParam(hash_param, "button", m_last_click_trans);
        RenderView(hash_param);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("btn_type", m_cur_type);
        // On success, action_refresh on the current plugin receives suc_param, whose btn_type
        // keeps the current tab's button type in the refreshed view.
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin, "action_refresh"), suc_param);
        yield break;
    }

    public IEnumerator action_use_btn(Hashtable hash_param)
    {
        Transform btn_tran = (Transform)hash_param["button"];
        m_last_click_trans = btn_tran;
        int item_id = int.Parse(Util.GetParamList(btn_tran.parent.parent.parent.name)[0]);

        // A different item restarts the count at 1 with a new start time. For the same item the
        // count rises, and at counts 4, 7, 10 and so on (count mod 3 equal to 1) the start time
        // moves to now, so each group of three uses is timed from its first use.
        if (item_id != m_last_use_item_id)
        {
            m_last_use_item_id = item_id;
            m_use_item_times = 1;
            m_start_use_item_time = TimerManager.GameTime();
        }
        else
        {
            m_use_item_times = m_use_item_times + 1;
            if (m_use_item_times % 3 == 1)
            {
                m_start_use_item_time = TimerManager.GameTime();
            }
        }

        string notice_str = string.Empty;
        
        MdNetParam mdnp = ItemModel.ItemUse(item_id);
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", m_last_click_trans);
        RenderView(hash_param);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("btn_type", m_cur_type);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_type, m_last_click_trans, MsgHelper.Action(m_cur_plugin, "action_refresh"), suc_param);
        yield break;
    }

    private IEnumerator action_reset_btn(Hashtable map)
    {
        // The type entry is required; the cast throws if it is missing or of another type.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_refresh(Hashtable hash_param)
    {
        bool re_pos = false;
        // re_pos defaults to false here, unlike the tab actions, where it defaults to true.
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        BUTTON_TYPE btn_type = BUTTON_TYPE.NONE;
        if (hash_param.ContainsKey("btn_type"))
        {
            // The value is unboxed as int and then converted, which accepts a boxed int or a boxed
            // BUTTON_TYPE whose underlying type is int.
            btn_type = (BUTTON_TYPE)(int)hash_param["btn_type"];
        }

        ResourceListBrief recource_list_brief = ResourceModel.GetResourceListBrief();
        // The parameters are rebuilt from current model data, so only re_pos and btn_type carry
        // over from the request.
        ClearParam(hash_param);

        AddParam(hash_param, "recource_id_list", ResourceModel.GetUnlockResouceIdList());
        AddParam(hash_param, "require_dic", m_require_dic);
        AddParam(hash_param, "resource_id", m_last_select_resoruce_id);
        AddParam(hash_param, "recource_list_brief", recource_list_brief);
        AddParam(hash_param, "re_pos", re_pos);

        if (btn_type != BUTTON_TYPE.NONE)
        {
            AddParam(hash_param, "btn_type", btn_type);
        }
        
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_food_tab(Hashtable hash_param)
    {
        // A full reload happens when arriving from another tab or on the first tab action since
        // open or close; repeated clicks on the same tab merge fresh data into the saved list so
        // rows keep their order.
        if (m_last_select_resoruce_id != 1 || m_is_first)
        {
            m_save_item_list = ItemModel.GetItemsByFunction(10010,true,false);
            m_is_first = false;
        }
        else
        {
            List<Item> new_list = ItemModel.GetItemsByFunction(10010,true,true);
            UpdateResourceList(ref m_save_item_list, new_list);
        }
        // Must be set before SetBtnType so the button type matches this tab.
        m_last_select_resoruce_id = 1;
        ClearParam(hash_param);
        m_repos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            m_repos = (bool)hash_param["re_pos"];
        }
        
        AddParam(hash_param, "item_list", m_save_item_list);
        AddParam(hash_param, "re_pos" , m_repos);
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same flow as action_food_tab, for resource id 3 and function value 10012.
    /// </summary>
    public IEnumerator action_stone_tab(Hashtable hash_param)
    {
        if (m_last_select_resoruce_id != 3 || m_is_first)
        {
            m_save_item_list = ItemModel.GetItemsByFunction(10012, true, false);
            m_is_first = false;
        }
        else
        {
            List<Item> new_list = ItemModel.GetItemsByFunction(10012, true, true);
            UpdateResourceList(ref m_save_item_list, new_list);
        }
        m_last_select_resoruce_id = 3;
        ClearParam(hash_param);
        m_repos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            m_repos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "item_list", m_save_item_list);
        AddParam(hash_param, "re_pos", m_repos);
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same flow as action_food_tab, for resource id 4 and function value 10013.
    /// </summary>
    public IEnumerator action_iron_tab(Hashtable hash_param)
    {
        if (m_last_select_resoruce_id != 4 || m_is_first)
        {
            m_save_item_list = ItemModel.GetItemsByFunction(10013, true, false);
            m_is_first = false;
        }
        else
        {
            List<Item> new_list = ItemModel.GetItemsByFunction(10013, true, true);
            UpdateResourceList(ref m_save_item_list, new_list);
        }
        m_last_select_resoruce_id = 4;
        ClearParam(hash_param);
        m_repos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            m_repos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "item_list", m_save_item_list);
        AddParam(hash_param, "re_pos", m_repos);
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same flow as action_food_tab, for resource id 2 and function value 10011.
    /// </summary>
    public IEnumerator action_wood_tab(Hashtable hash_param)
    {
        if (m_last_select_resoruce_id != 2 || m_is_first)
        {
            m_save_item_list = ItemModel.GetItemsByFunction(10011, true, false);
            m_is_first = false;
        }
        else
        {
            List<Item> new_list = ItemModel.GetItemsByFunction(10011, true, true);
            UpdateResourceList(ref m_save_item_list, new_list);
        }
        m_last_select_resoruce_id = 2;
        ClearParam(hash_param);
        m_repos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            m_repos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "item_list", m_save_item_list);
        AddParam(hash_param, "re_pos", m_repos);
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same flow as action_food_tab, for resource id 0 and function value 10009.
    /// </summary>
    public IEnumerator action_gold_tab(Hashtable hash_param)
    {
        if (m_last_select_resoruce_id != 0 || m_is_first)
        {
            m_save_item_list = ItemModel.GetItemsByFunction(10009, true, false);
            m_is_first = false;
        }
        else
        {
            List<Item> new_list = ItemModel.GetItemsByFunction(10009, true, true);
            UpdateResourceList(ref m_save_item_list, new_list);
        }

        m_last_select_resoruce_id = 0;
        ClearParam(hash_param);
        m_repos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            m_repos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "item_list", m_save_item_list);
        AddParam(hash_param, "re_pos", m_repos);
        SetBtnType();
        AddParam(hash_param, "btn_type", m_cur_type);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Clears the static rapid-use tracking for every instance.
    /// </summary>
    public void ResetStatus()
    {
        m_last_use_item_id = 0;
        m_use_item_times = 0;
        m_start_use_item_time = 0;
    }

    /// <summary>
    /// Replaces each saved item, in place, with the first new item that has the same m_id. Items
    /// only in new_list are not added, and saved items with no match stay as they were. For
    /// example, saved ids [7, 9] and new ids [9, 12] give [old 7, new 9].
    /// </summary>
    private void UpdateResourceList(ref List<Item> save_list, List<Item> new_list)
    {
        for (int a = 0; a < save_list.Count; a++)
        {
            for (int b = 0; b < new_list.Count; b++)
            {
                if(save_list[a].m_id == new_list[b].m_id)
                {
                    save_list[a] = new_list[b];
                    break;
                }
            }
        }
    }    
}
