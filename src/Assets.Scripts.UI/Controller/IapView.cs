/*
 * Builds the store's vertical scrolling list of offers in three groups, in this order: theme
 * promotions, normal promotions and plain gem packs. SetIapDetail fills two parallel lists, row
 * template names and m_data_list, so the index that DynamicScrollObjList passes to
 * SetAllIapItemValue selects the matching data entry. Templates come from the list root's own
 * children or from theme prefabs loaded per device. Filled promotion rows carry their ids and end
 * time inside their names; RefreshTimeLeft parses these every second to show countdowns. A missing
 * theme prefab starts a download poll that rebuilds the list when the bundle arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IapView : WindowBaseView
{
    /// <summary>
    /// Prefab folder. GetIapThemePromoteTrans appends style + theme + device + "_theme_item" to it.
    /// </summary>
    private const string c_item_root_path = "prefab/ui/ui_use_item/";
    private const string c_theme_promote_item_name = "theme_item";
    /// <summary>
    /// Rows are classified by substring, according to whether their name contains "theme_item",
    /// "normal_item" or "iap_item".
    /// </summary>
    private const string c_normal_promote_item_name = "normal_item";
    /// <summary>
    /// Fallback style part of a theme row name when no themed template exists. It is also the
    /// marker that sends SetPromoteReward to the default layout.
    /// </summary>
    private const string c_default_promote_item_name = "default";
    private const string c_iap_item_name = "iap_item";
    /// <summary>
    /// These caps are used only by SetReward; the default and new theme layouts use their own
    /// device-dependent caps.
    /// </summary>
    private const int c_max_theme_show_num = 5;
    private const int c_max_normal_show_num = 3;

    private UIPlayTween m_play_tween;
    /// <summary>
    /// One entry per row, in the same order as the row name list given to the scroll list. Entries
    /// are IapPromoteBrief for promotions and IapBrief for gem packs.
    /// </summary>
    private List<object> m_data_list;
    /// <summary>
    /// Set by InitRootChildItem from the children of iap_list_root.
    /// </summary>
    private Transform m_iap_item;
    private Transform m_normal_promote_item;
    private DynamicScrollObjList m_iap_obj_list = new DynamicScrollObjList();
    /// <summary>
    /// Template pool handed to the scroll list. It holds loaded theme prefabs plus the normal and
    /// gem-pack templates.
    /// </summary>
    private List<Transform> m_theme_promote_list = new List<Transform>();

    /// <summary>
    /// Cleared here; SetIapDetail checks it before loading the two fallback theme prefabs.
    /// </summary>
    private bool m_init;
    private List<IapBrief> m_iap_brief;
    private Dictionary<int, IapPromoteDetail> m_ipd_dict;
    /// <summary>
    /// Gems of the theme offer whose product id contains "1600gems". That offer's icon shows this
    /// value instead of its own m_get_gems.
    /// </summary>
    private int m_theme_iap_gem_num;
    /// <summary>
    /// Bundles currently being polled by CheckPromoteItemDownload, so each bundle has at most one
    /// poll running.
    /// </summary>
    private List<string> m_download_list = new List<string>();

    public override void view_init(Hashtable map)
    {
        m_init = false;
        m_ui_container.Prepare(new string[] { "iap_list_panel", "iap_list_root", "iap_promote_reward_root", "text_root" });
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_iap_obj_list = new DynamicScrollObjList();
        // The scroll list calls SetAllIapItemValue with a row's transform and index whenever it
        // fills that row.
        m_iap_obj_list.Init(m_ui_container["iap_list_panel"].transform,
            m_ui_container["iap_list_panel"]["iap_list_root"].transform,
            SetAllIapItemValue, DynamicScrollObjList.ScrollDirection.Vertical,
            null, null, null, 0, 50, false);
        // Relies on the Prepare call above so the container can resolve iap_list_root.
        InitRootChildItem();
    }

    private void InitRootChildItem()
    {
        // If several children share a template name, the last one wins.
        for (int i = 0; i < m_ui_container["iap_list_root"].transform.childCount; ++i)
        {
            if (m_ui_container["iap_list_root"].transform.GetChild(i).name == c_iap_item_name)
            {
                m_iap_item = m_ui_container["iap_list_root"].transform.GetChild(i);
            }
            else if (m_ui_container["iap_list_root"].transform.GetChild(i).name == c_normal_promote_item_name)
            {
                m_normal_promote_item = m_ui_container["iap_list_root"].transform.GetChild(i);
            }
        }
    }

    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
        // Plays the tween forward; view_close plays it in reverse.
        m_play_tween.Play(true);
        //设置背景
        IconCtrl.LoadIcon(m_ui_container["text_root"]["bg"].transform,
                DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 12), false);
        SetIapDetail(map);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_play_tween.Play(false);
        // Also ends any download polls started by GetIapThemePromoteTrans.
        StopAllCoroutines();
        yield break;
    }

    private void view_refresh_window(Hashtable map)
    {
        // "re_pos" must be a boxed bool. True rebuilds the whole list; false only refreshes the
        // gem icon of the "1600gems" theme rows.
        bool re_pos = (bool)map["re_pos"];
        if (re_pos)
        {
            SetIapDetail(map);
        }
        else
        {
            ResetIapGemsNum(map);
        }
       
    }

    private void ResetIapGemsNum(Hashtable map)
    {
        m_ipd_dict = (Dictionary<int, IapPromoteDetail>)map["ipd_dict"];
        // The dictionary must hold a THEME entry, or the lookup throws.
        IapPromoteDetail ipd = m_ipd_dict[(int)iap_promote_type.THEME];
        if (ipd.m_ipb_list.Count > 0)
        {
            // The first theme offer's gems are kept unless some product id contains "1600gems";
            // then the first such offer wins. For example, offers [A 500, B "1600gems" 1800] give
            // 1800.
            m_theme_iap_gem_num = ipd.m_ipb_list[0].m_get_gems;
            for(int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                if (ipd.m_ipb_list[i].m_product_id.Contains("1600gems"))
                {
                    m_theme_iap_gem_num = ipd.m_ipb_list[i].m_get_gems;
                    break;
                }
            }
            // Only rows the scroll list currently holds are updated. Their names contain the
            // product id because SetIapThemePromoteItemValue prefixes it.
            List<Transform> trans_list = m_iap_obj_list.GetTransfromList();
            for (int i = 0; i < trans_list.Count; i++)
            {
                if (trans_list[i].name.Contains(c_theme_promote_item_name) &&
                    trans_list[i].name.Contains("1600gems"))
                {
                    UiUtil.SetGemTexture(m_ui_container[trans_list[i]]["gems_icon"].transform, m_theme_iap_gem_num);
                }
            }
        }
    }

    private void SetIapDetail(Hashtable map)
    {
        // The map needs "ib_list", "ipd_dict" with THEME and NORMAL entries, and "re_pos".
        m_iap_brief = (List<IapBrief>)map["ib_list"];
        m_ipd_dict = (Dictionary<int, IapPromoteDetail>)map["ipd_dict"];
        bool re_pos = (bool)map["re_pos"];

        // total_iap_name and m_data_list must grow in lockstep: entry i of one is row i's template
        // name, and entry i of the other is row i's data.
        List<string> total_iap_name = new List<string>();
        m_data_list = new List<object>();
        int type = (int)iap_promote_type.THEME;

        string device_end;
        // The device suffix selects separate iPad and iPhone prefab variants.
        if (Util.IsIpad())
        {
            device_end = "ipad";
        }
        else
        {
            device_end = "iphone";
        }

        IapPromoteDetail ipd = m_ipd_dict[type];
        if (ipd.m_is_available)
        {
            if (!m_init)
            {
                Transform trans1 = ResourceManager.LoadInstantiate(c_item_root_path + c_default_promote_item_name + c_default_promote_item_name + device_end + "_" + c_theme_promote_item_name).transform;
                Transform trans2 = ResourceManager.LoadInstantiate(c_item_root_path + "new" + c_default_promote_item_name + device_end + "_" + c_theme_promote_item_name).transform;
                m_theme_promote_list.Add(trans1);
                m_theme_promote_list.Add(trans2);
            }
            for (int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                // Unlike ResetIapGemsNum, this loop keeps the last matching offer's gems.
                if (ipd.m_ipb_list[i].m_product_id.Contains("1600gems"))
                {
                    m_theme_iap_gem_num = ipd.m_ipb_list[i].m_get_gems;
                }
                IapPromoteBrief ipb = ipd.m_ipb_list[i];
                // For style "new" and theme "gold" on an iPhone this gives
                // "newgoldiphone_theme_item".
                string trans_name = ipb.m_ui_style + ipd.m_ipb_list[i].m_ui_theme + device_end + "_" + c_theme_promote_item_name;

                Transform p_trasn = GetItemByTheme(trans_name, ipd.m_ipb_list[i]);
                // Null means the themed prefab could not be loaded and a download poll has
                // started. The row then uses the style's fallback name, e.g.
                // "newdefaultiphone_theme_item".
                if (p_trasn == null)
                {
                    total_iap_name.Add(ipd.m_ipb_list[i].m_ui_style + c_default_promote_item_name + device_end + "_" + c_theme_promote_item_name);
                }
                else
                {
                    m_theme_promote_list.Add(p_trasn);
                    total_iap_name.Add(p_trasn.name);
                }
                m_data_list.Add(ipd.m_ipb_list[i]);
            }
        }//首饰促销

        type = (int)iap_promote_type.NORMAL;
        ipd = m_ipd_dict[type];
        if (ipd.m_is_available)
        {
            for (int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                // All normal promotions share the one normal_item template.
                total_iap_name.Add(c_normal_promote_item_name);
                m_data_list.Add(ipd.m_ipb_list[i]);
            }
        }//带coin的促销

        // Adds the normal and gem-pack templates to the pool so the scroll list can clone them for
        // their rows.
        m_theme_promote_list.Add(m_normal_promote_item);
        m_theme_promote_list.Add(m_iap_item);
        for (int i = 0; i < m_iap_brief.Count; i++)
        {
            total_iap_name.Add(c_iap_item_name);
            m_data_list.Add(m_iap_brief[i]);
        }//默认gems
        // The pool is filled before SetItemListByMaxIdx builds rows from the names.
        m_iap_obj_list.AddItemToPool(m_theme_promote_list);
        m_iap_obj_list.SetItemListByMaxIdx(total_iap_name, re_pos, false, null, true);
        // Cancelling first keeps a single repeating timer across rebuilds. The first tick comes
        // almost at once, then one every second.
        CancelInvoke("RefreshTimeLeft");
        InvokeRepeating("RefreshTimeLeft", 0.01f, 1);
    }

    /// <summary>
    /// Returns null when the prefab cannot be loaded. A loaded object is parented under
    /// iap_list_root alongside the other templates.
    /// </summary>
    private Transform GetIapThemePromoteTrans(IapPromoteBrief ipb)
    {
        Transform trans;

        string device_end;
        if (Util.IsIpad())
        {
            device_end = "ipad";
        }
        else
        {
            device_end = "iphone";
        }

        GameObject obj = ResourceManager.LoadInstantiate(c_item_root_path + ipb.m_ui_style + ipb.m_ui_theme + device_end + "_" + c_theme_promote_item_name);
        if (obj == null)
        {
            // The bundle name uses '%' where the resource path uses '/'. The poll rebuilds the
            // list once the bundle is reported downloaded.
            StartCoroutine(CheckPromoteItemDownload("prefab%ui%ui_use_item%" + ipb.m_ui_style + ipb.m_ui_theme + device_end + "_theme_item"));
            return null;
        }
        trans = obj.transform;
        trans.parent = m_ui_container["iap_list_root"].transform;
        return trans;
    }

    private void SetAllIapItemValue(Transform go, int index)
    {
        // Dispatch is by template name; index is the row's position in m_data_list.
        if (go.name.Contains(c_theme_promote_item_name))
        {
            IapPromoteModel.GetTopIapPromote();
            SetIapThemePromoteItemValue(go, index);
        }
        else if (go.name.Contains(c_normal_promote_item_name))
        {
            SetIapNormalPromoteItemValue(go, index);
        }
        else if (go.name.Contains(c_iap_item_name))
        {
            SetIapItemValue(go, index);
        }
    }

    private void SetIapThemePromoteItemValue(Transform trans, int index)
    {
        IapPromoteBrief ipb = (IapPromoteBrief)m_data_list[index];
        // Prefixes the row name with instant id, project id, end time and product id.
        // RefreshTimeLeft reads the end time back as the third parameter, and ResetIapGemsNum
        // matches the product id.
        trans.name = Util.AddParam(ipb.m_instant_id) + Util.AddParam(ipb.m_project_id) + Util.AddParam(ipb.m_end_time) + Util.AddParam(ipb.m_product_id) + trans.name;
        m_ui_container[trans]["win_title"].text = ipb.m_name;
        m_ui_container[trans]["description"].text = DocmData.GetEscLabel(37027, Util.LongValueToCommaString(ipb.m_present_gems));
        // The "1600gems" offer shows the shared m_theme_iap_gem_num; every other offer shows its
        // own gems.
        if (ipb.m_product_id.Contains("1600gems"))
        {
            UiUtil.SetGemTexture(m_ui_container[trans]["gems_icon"].transform, m_theme_iap_gem_num);
        }
        else
        {
            UiUtil.SetGemTexture(m_ui_container[trans]["gems_icon"].transform, ipb.m_get_gems);
        }
        m_ui_container[trans]["promote_buy_btn"]["buy_btn_desc"].text = ipb.m_price.ToString();
        m_ui_container[trans]["promote_buy_btn"]["buy_lb"].text = DocmData.GetLabel(26005);
        SetPromoteReward(trans, ipb, true);
    }

    private void SetIapNormalPromoteItemValue(Transform trans, int index)
    {
        IapPromoteBrief ipb = (IapPromoteBrief)m_data_list[index];
        // Same encoding as theme rows but without the product id, so the end time is still the
        // third parameter.
        trans.name = Util.AddParam(ipb.m_instant_id) + Util.AddParam(ipb.m_project_id) + Util.AddParam(ipb.m_end_time) + c_normal_promote_item_name;
        m_ui_container[trans]["more_btn"].text = DocmData.GetLabel(10015) + "...";
        // Bonus item value as a percentage of the gems, rounded up. Value 250 on 1000 gems gives
        // 25; 333 on 1000 gives ceil(33.3) = 34.
        int add_per_times = Mathf.CeilToInt(ipb.m_present_item_value * 100.0f / ipb.m_get_gems);
        UiUtil.SetGemTexture(m_ui_container[trans]["gem_icon"].transform, ipb.m_get_gems);
        m_ui_container[trans]["item_value_desc"].text = DocmData.GetEscLabel(37029, add_per_times.ToString());
        m_ui_container[trans]["promote_buy_btn"]["buy_btn_desc"].text = ipb.m_price.ToString();
        m_ui_container[trans]["promote_buy_btn"]["buy_lb"].text = DocmData.GetLabel(26005);
        DataUtil.SetBtnInnerInfo(m_ui_container[trans]["promote_buy_btn"]["normal_gem_info"].transform);
        SetReward(trans, ipb, false);
    }

    private void SetReward(Transform trans, IapPromoteBrief ipb, bool is_theme)
    {
        //基础促销，奖励数量等于带coin促销，设置奖励列表
        List<Transform> cur_list = new List<Transform>();
        int reward_line_num = ipb.m_bonus_list.Count;
        // Called only with is_theme false above, so the cap is 3. For example, 7 bonuses give 3
        // lines and show more_btn; 2 bonuses give 2 lines and hide it.
        int max_line_num = is_theme ? c_max_theme_show_num : c_max_normal_show_num;
        if (reward_line_num > max_line_num)
        {
            reward_line_num = max_line_num;
        }
        ObjInstantian obj_ins = new ObjInstantian();
        obj_ins.Init(m_ui_container[trans]["iap_onsale_list_root"].transform, 96, 0, 1, false);
        obj_ins.Instantiate(reward_line_num, ref cur_list, true);
        for (int i = 0; i < reward_line_num; i++)
        {
            // Only the last shown line gets true, which hides its divider.
            SetRewardValue(cur_list[i], ipb.m_bonus_list[i], i == reward_line_num - 1);
        }//奖励列表
        if (ipb.m_bonus_list.Count > max_line_num)
        {
            m_ui_container[trans]["more_btn"].active = true;
        }
        else
        {
            m_ui_container[trans]["more_btn"].active = false;
        }
    }

    private void SetPromoteReward(Transform trans, IapPromoteBrief ipb, bool is_theme)
    {
        // Styles containing "default", or neither marker, use the default layout. Only "new"
        // styles get the separate gem reward slot.
        if (ipb.m_ui_style.Contains(c_default_promote_item_name))
        {
            SetDefaultPromoteReward(trans, ipb, is_theme);
        }
        else if (ipb.m_ui_style.Contains("new"))
        {
            SetNewPromoteReward(trans, ipb, is_theme);
        }
        else
        {
            SetDefaultPromoteReward(trans, ipb, is_theme);
        }
    }

    private void SetDefaultPromoteReward(Transform trans, IapPromoteBrief ipb, bool is_theme)
    {
        //基础促销，奖励数量等于带coin促销，设置奖励列表
        List<Transform> cur_list = new List<Transform>();
        int reward_line_num = ipb.m_bonus_list.Count;
        // iPad rows show 3 bonus lines and others 5. With more bonuses than that, the more button
        // is shown and placed relative to the list panel.
        int max_line_num = Util.IsIpad()? 3 : 5;
        if (reward_line_num > max_line_num)
        {
            reward_line_num = max_line_num;
        }
        ObjInstantian obj_ins = new ObjInstantian();
        obj_ins.Init(m_ui_container[trans]["iap_onsale_list_root"].transform, 84, 0, 1, true);
        obj_ins.Instantiate(reward_line_num, ref cur_list, true);
        for (int i = 0; i < reward_line_num; i++)
        {
            SetRewardValue(cur_list[i], ipb.m_bonus_list[i], i == reward_line_num - 1);
        }//奖励列表
        if (ipb.m_bonus_list.Count > max_line_num)
        {
            m_ui_container[trans]["default_more_btn"].active = true;
            UiUtil.SetWidgetUpDown(m_ui_container[trans]["iap_onsale_list_panel"].transform, m_ui_container[trans]["default_more_btn"].transform, 6, true);
        }
        else
        {
            m_ui_container[trans]["default_more_btn"].active = false;
        }
    }

    private void SetNewPromoteReward(Transform trans, IapPromoteBrief ipb, bool is_theme)
    {
        // The first bonus always fills the dedicated gem slot with a "+" prefix, so m_bonus_list
        // must not be empty here.
        m_ui_container[trans]["gem_reward_item"]["iap_onsale_icon"].reward = ipb.m_bonus_list[0];
        m_ui_container[trans]["gem_reward_item"]["iap_onsale_name_lb"].text = DocmData.GetLabel(130);
        m_ui_container[trans]["gem_reward_item"]["iap_onsale_cost_lb"].text = "+" + Util.LongValueToCommaString(ipb.m_bonus_list[0].m_num);
        //基础促销，奖励数量等于带coin促销，设置奖励列表
        List<Transform> cur_list = new List<Transform>();
        // The remaining bonuses fill the list from index 1. For example, 4 bonuses on an iPhone
        // leave 3 lines, for bonuses 1 to 3.
        int reward_line_num = ipb.m_bonus_list.Count - 1;
        int max_line_num = Util.IsIpad() ? 2 : 4;
        if (reward_line_num > max_line_num)
        {
            reward_line_num = max_line_num;
        }
        ObjInstantian obj_ins = new ObjInstantian();
        obj_ins.Init(m_ui_container[trans]["iap_onsale_list_root"].transform, 84, 0, 1, true);
        obj_ins.Instantiate(reward_line_num, ref cur_list, true);
        for (int i = 0; i < reward_line_num; i++)
        {
            SetRewardValue(cur_list[i], ipb.m_bonus_list[i+1], i == reward_line_num - 1);
        }//奖励列表
        if (ipb.m_bonus_list.Count > max_line_num)
        {
            m_ui_container[trans]["default_more_btn"].active = true;
            UiUtil.SetWidgetUpDown(m_ui_container[trans]["iap_onsale_list_panel"].transform, m_ui_container[trans]["default_more_btn"].transform, 6, true);
        }
        else
        {
            m_ui_container[trans]["default_more_btn"].active = false;
        }
    }

    private void SetIapItemValue(Transform trans, int index)
    {
        IapBrief ipb = (IapBrief)m_data_list[index];
        // Gem-pack rows carry only their key in the name and get no countdown.
        trans.name = Util.AddParam(ipb.m_key) + c_iap_item_name;
        m_ui_container[trans].active = true;
        UiUtil.SetGemTexture(m_ui_container[trans]["gem_icon"].transform, ipb.m_gems);
        m_ui_container[trans]["buy_btn_desc"].text = ipb.m_price.ToString();
        DataUtil.SetBtnInnerInfo(m_ui_container[trans]["iap_buy_btn"]["iap_gem_info"].transform);
    }

    private void SetRewardValue(Transform cur_trans, Reward reward, bool b_last_line = false)
    {
        m_ui_container[cur_trans]["iap_onsale_icon"].reward = reward;
        m_ui_container[cur_trans]["iap_onsale_name_lb"].text = reward.m_name;
        m_ui_container[cur_trans]["iap_onsale_cost_lb"].text = Util.LongValueToCommaString(reward.m_num);
        // The divider is optional in the row prefab; rows with no "line" child are left alone.
        if (b_last_line && m_ui_container[cur_trans]["line"] != null)
        {
            m_ui_container[cur_trans]["line"].active = false;
        }
    }

    /// <summary>
    /// Runs every second through InvokeRepeating and cancels itself once the window is inactive.
    /// </summary>
    private void RefreshTimeLeft()
    {
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("RefreshTimeLeft");
            return;
        }
        List<Transform> trans_list = m_iap_obj_list.GetTransfromList();

        bool is_time_up = false;
        foreach (Transform trans in trans_list)
        {
            if (trans.name.Contains(c_theme_promote_item_name) || trans.name.Contains(c_normal_promote_item_name))
            {
                List<string> str_list = Util.GetParamList(trans.name);
                // Rows not yet filled have no encoded parameters and are skipped.
                if (str_list.Count == 0) continue;
                long end_time_sec;
                // Index 2 is the end time written by the row setters. A failed parse leaves 0,
                // which counts as expired.
                long.TryParse(str_list[2], out end_time_sec);
                // Seconds remaining: an end time of 1000 at game time 940 gives 60.
                long left_time = end_time_sec - TimerManager.GameTime();
                if (trans.name.Contains(c_normal_promote_item_name))
                {
                    // Normal rows wrap the countdown in a localized template; theme rows show it
                    // bare.
                    m_ui_container[trans]["time_left_desc"].text = DocmData.GetEscLabel(33104, Util.SecToDHMS((int)(left_time)));
                }
                else
                {
                    m_ui_container[trans]["time_left_desc"].text = Util.SecToDHMS((int)left_time);
                }
                if (left_time <= 0)
                {
                    is_time_up = true;
                }
            }
        }

        // One expired row is enough to stop the timer and reopen the Iap window.
        if (is_time_up)
        {
            CancelInvoke("RefreshTimeLeft");
            MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), null);
        }
    }

    /// <summary>
    /// Returns the first pooled template whose name contains style + theme + device. Otherwise it
    /// tries to load the prefab, which may return null.
    /// </summary>
    private Transform GetItemByTheme(string tran_name, IapPromoteBrief ipb)
    {
        string device_end = "iphone";
        if (Util.IsIpad())
        {
            device_end = "ipad";
        }
        for (int i = 0; i < m_theme_promote_list.Count; i++)
        {
            if (m_theme_promote_list[i].name.Contains(ipb.m_ui_style + ipb.m_ui_theme + device_end))
            {
                Transform target_trans = m_theme_promote_list[i];
                return target_trans;
            }
        }
        return GetIapThemePromoteTrans(ipb);
    }

    private void ReturnAllTrans()
    {
        int child_count = m_ui_container["iap_list_panel"]["iap_list_root"].transform.childCount;
        for (int i = 0; i < child_count; i++)
        {
            if (m_ui_container["iap_list_panel"]["iap_list_root"].transform.GetChild(i).name.Contains(c_theme_promote_item_name))
            {
                m_theme_promote_list.Add(m_ui_container["iap_list_panel"]["iap_list_root"].transform.GetChild(i));
            }
        }
    }
    /// <summary>
    /// Polls every 0.2 s until the bundle is downloaded, then rebuilds the row and data lists the
    /// same way SetIapDetail does and reapplies them.
    /// </summary>
    private IEnumerator CheckPromoteItemDownload(string name)
    {
        // A second request for a bundle that is already being polled returns at once.
        if (m_download_list.Contains(name))
        {
            yield break;
        }
        m_download_list.Add(name);
        while (true)
        {
            if(AssetUpdateManager.IsAssetDownloaded("asset_bundle", name + ".assetbundle", false, 10))
            {
                break;
            }
            yield return new WaitForSeconds(0.2f);
        }

        // Waits until the end of the frame before rebuilding; the bundle leaves m_download_list
        // only after that.
        yield return new WaitForEndOfFrame();
        m_download_list.Remove(name);
        List<string> total_iap_name = new List<string>();
        m_data_list = new List<object>();
        int type = (int)iap_promote_type.THEME;

        string device_end;
        if (Util.IsIpad())
        {
            device_end = "ipad";
        }
        else
        {
            device_end = "iphone";
        }

        // Uses the dictionaries stored by the last SetIapDetail or ResetIapGemsNum call.
        IapPromoteDetail ipd = m_ipd_dict[type];
        if (ipd.m_is_available)
        {
            for (int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                IapPromoteBrief ipb = ipd.m_ipb_list[i];
                string trans_name = ipb.m_ui_style + ipd.m_ipb_list[i].m_ui_theme + device_end + "_theme_item";
                Transform temp_trasn = GetItemByTheme(trans_name, ipd.m_ipb_list[i]);
                if (temp_trasn == null)
                {
                    total_iap_name.Add(ipd.m_ipb_list[i].m_ui_style + c_default_promote_item_name + device_end + "_theme_item");
                }
                else
                {
                    m_theme_promote_list.Add(temp_trasn);
                    total_iap_name.Add(temp_trasn.name);
                }
                m_data_list.Add(ipd.m_ipb_list[i]);
            }
        }//首饰促销

        type = (int)iap_promote_type.NORMAL;
        ipd = m_ipd_dict[type];
        if (ipd.m_is_available)
        {
            for (int i = 0; i < ipd.m_ipb_list.Count; i++)
            {
                total_iap_name.Add(c_normal_promote_item_name);
                m_data_list.Add(ipd.m_ipb_list[i]);
            }
        }//带coin的促销

        m_theme_promote_list.Add(m_normal_promote_item);
        m_theme_promote_list.Add(m_iap_item);
        for (int i = 0; i < m_iap_brief.Count; i++)
        {
            total_iap_name.Add(c_iap_item_name);
            m_data_list.Add(m_iap_brief[i]);
        }//默认gems
        m_iap_obj_list.AddItemToPool(m_theme_promote_list);
        // Passes false where SetIapDetail passes the map's "re_pos" value.
        m_iap_obj_list.SetItemListByMaxIdx(total_iap_name, false, false, null, true);
        CancelInvoke("RefreshTimeLeft");
        InvokeRepeating("RefreshTimeLeft", 0.01f, 1);
    }
}
