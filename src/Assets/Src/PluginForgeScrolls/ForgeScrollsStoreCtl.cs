/*
 * Drives the scroll-forging store window: each public coroutine handles one button or message,
 * reads ids from the clicked button's name, and either broadcasts an action to another plugin
 * through MsgManager or adds keys to hash_param with AddParam and redraws through RenderView.
 * Actions on this same window are also reached by broadcast rather than direct calls, so each runs
 * as its own coroutine with its own Hashtable. The bag group fills the equipment cache and the two
 * per-item dictionaries, which the quality, reveal and detail actions later read and update.
 * m_series_brief is set by the theme page and reused by its refresh, and m_last_dismiss_scroll_id
 * carries the chosen id from the confirm prompt to the discard request.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForgeScrollsStoreCtl : WindowBaseCtl
{
    // 当前卷铸主题相关的系列信息
    private SeriesBrief m_series_brief;
    // 回调
    private string m_callback = string.Empty;

    // 所有装备的当前操作品级
    private Dictionary<int, int> m_select_quality_dic = new Dictionary<int, int>();
    // 所有装备的操作品级揭露发光状态
    private Dictionary<int, bool> m_require_display_dic = new Dictionary<int, bool>();

    // 缓存卷铸装备数据
    private List<ScrollsEquipBrief> m_scrolls_equip_list = new List<ScrollsEquipBrief>();

    /// <summary>
    /// Id picked by the batch-discard button, kept because the confirm dialog calls back with an
    /// empty Hashtable; it stays -1 until that button is first used.
    /// </summary>
    private int m_last_dismiss_scroll_id = -1;

    public ForgeScrollsStoreCtl()
    {
    }

    /// <summary>
    /// Only forwards to the base initialisation; this window adds no setup of its own.
    /// </summary>
    private System.Collections.IEnumerator action_init(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override System.Collections.IEnumerator action_open(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // A missing key leaves an empty callback, which action_pre_close treats as nothing to
        // notify.
        m_callback = !hash_param.ContainsKey("callback") ? string.Empty : (string)hash_param["callback"];
     
        RenderView(hash_param);
    }

    public System.Collections.IEnumerator action_pre_close(System.Collections.Hashtable hash_param)
    {
        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, new System.Collections.Hashtable());
        }
        // Clearing after the broadcast means a second pre-close call does not notify the opener
        // again.
        m_callback = string.Empty;

        // Closing goes out as a message to this same plugin, so action_close runs as a separate
        // action after this one ends.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new System.Collections.Hashtable());
        yield break;
    }

    public override System.Collections.IEnumerator action_close(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        // Redraws after the base close with the caller's parameters.
        RenderView(hash_param);
    }

    // 切换到卷铸库
    public System.Collections.IEnumerator action_select_series_page(System.Collections.Hashtable hash_param)
    {
        // 切回之后刷新位置
        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        // re_pos defaults to true when absent, so a fresh switch resets the list position;
        // action_refresh_series and action_theme_page_back_btn send false to keep it.
        AddParam(hash_param, "re_pos", re_pos);
        // A missing btn_type falls back to 0, the value action_store_group_btn also uses.
        int btn_type = !hash_param.ContainsKey("btn_type") ? 0 : (int)hash_param["btn_type"];
        AddParam(hash_param, "btn_type", btn_type);
        RenderView(hash_param);
        yield break;
    }

    // 卷铸库返回商店
    public System.Collections.IEnumerator action_series_page_back_btn(System.Collections.Hashtable hash_param)
    {
        // Going back routes through action_pre_close, so any stored callback fires before the
        // window closes.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_pre_close"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }

    // 卷铸库点击系列项
    public System.Collections.IEnumerator action__d_series_list_item(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The series id is the first parameter packed into the clicked item's own name; a
        // non-numeric value logs an error and ends the action without redrawing.
        List<string> param_list = Util.GetParamList(tran.name);

        int series_id = 0;
        if (!int.TryParse(param_list[0], out series_id))
        {
            Debug.LogError("param error");
            yield break;
        }
        SeriesBrief sb = EquipmentModel.GetScrollsTypeById(series_id);

        // 查看已拥有
        if (sb.m_ui_status == 0)
        {
            // Status 0 opens the design window with the series' scroll list, its equipment briefs,
            // its name as title and all filter items.
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("scrolls_list", sb.m_scrolls_list);
            List<ScrollsEquipBrief> scrolls_equip_list = EquipmentModel.GetScrollsEquipBriefList(sb.m_scrolls_list);
            param.Add("scrolls_equip_list", scrolls_equip_list);
            param.Add("title_desc", sb.m_name);

            param.Add("fi_list", BuffInfoModel.GetAllFilterItemList());
            // The design window receives the name of action_refresh_series as its callback, the
            // same way action__d_theme_list_item hands over action_refresh_theme.
            param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_series"));

            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDesign", "action_open"), param);
        }
        // 主题详细
        else if (sb.m_ui_status == 1)
        {
            // Status 1 hands the series brief to action_select_theme_page by message; any other
            // status skips both branches and only redraws.
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("series_brief", sb);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_theme_page"), param);
        }
        RenderView(hash_param);
    }

    // 卷铸商店点击卷铸背包按钮
    public System.Collections.IEnumerator action_scrolls_bag_btn(System.Collections.Hashtable hash_param)
    {
        // The bag is a separate plugin opened with no parameters.
        MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsBag", "action_open"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }

    // 卷铸库点击筛选按钮
    public System.Collections.IEnumerator action_filter_btn(System.Collections.Hashtable hash_param)
    {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("fi_list", EquipmentModel.GetScrollFilterList());
        // The filter window gets the scroll filter list and, as a plain string, the action it
        // should call next, here the design window's open.
        param.Add("call_back_action", "ForgeScrollsDesign:action_open");
        MsgManager.Broadcast(MsgHelper.Action("ForgeFilter", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }

    // 卷铸库点击帮助按钮
    public System.Collections.IEnumerator action_series_help_btn(System.Collections.Hashtable hash_param)
    {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // TYPE_SERIES_BOX is the same help source that action_help_info_btn sends; the theme help
        // sends TYPE_SERIES_THEME instead.
        param.Add("src_type", (int)LearnWayType.TYPE_SERIES_BOX);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }

    // 刷新卷铸库
    public System.Collections.IEnumerator action_refresh_series(System.Collections.Hashtable hash_param)
    {
        // 刷新系列列表
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // re_pos false keeps the current list position when the series page is rebuilt.
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_series_page"), param);
        RenderView(hash_param);
        yield break;
    }

    // 点击卷铸查看
    public System.Collections.IEnumerator action_detail_btn(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The item id sits on the button's grandparent, so the detail button must stay two levels
        // below the named item row.
        List<string> param_list = Util.GetParamList(tran.parent.parent.name);

        int id = 0;
        if (!int.TryParse(param_list[0], out id))
        {
            Debug.LogError("param error");
            yield break;
        }

        // An empty brief is the fallback when the id is not in the cache; if the id appears more
        // than once, the last match wins. The cache is only filled by action_bag_group_btn.
        ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief();
        for (int i = 0; i < m_scrolls_equip_list.Count; i++)
        {
            ScrollsEquipBrief sebi = m_scrolls_equip_list[i];
            if (sebi.m_sb.m_id == id)
            {
                scrolls_equip_brief = m_scrolls_equip_list[i];
            }
        }

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("srolls_brief", scrolls_equip_brief);
        MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDetail", "action_open"), param);
    }

    // 切换到商店预览组
    public System.Collections.IEnumerator action_store_group_btn(System.Collections.Hashtable hash_param)
    {
        // 按钮类型
        int btn_type = 0;
        // 0 marks the store group; the series list is fetched again on every switch.
        AddParam(hash_param, "btn_type", btn_type);
        List<SeriesBrief> series_brief_list = EquipmentModel.GetScrollsTypeList();
        AddParam(hash_param, "series_brief_list", series_brief_list);

        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
        yield break;
    }

    // 切换到背包组
    public System.Collections.IEnumerator action_bag_group_btn(System.Collections.Hashtable hash_param)
    {
        // 按钮类型
        int btn_type = 1;
        // 1 marks the bag group.
        AddParam(hash_param, "btn_type", btn_type);

        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        AddParam(hash_param, "re_pos", re_pos);

        // Replacing the cache here is what the detail, quality and lookups elsewhere depend on.
        m_scrolls_equip_list = EquipmentModel.GetOwnScrollsEquipBriefList();
        AddParam(hash_param, "scrolls_equip_list", m_scrolls_equip_list);

        Dictionary<int, int> select_quality_dic = new Dictionary<int, int>();
        Dictionary<int, bool> require_display_dic = new Dictionary<int, bool>();

        // 所有装备当前操作品级默认为最高品级
        // 默认未揭露
        for (int i = 0; i < m_scrolls_equip_list.Count; i++)
        {
            // Each owned item starts at its m_max_chance_index and unrevealed; ids must be unique,
            // as Dictionary.Add throws on a repeated key.
            select_quality_dic.Add(m_scrolls_equip_list[i].m_sb.m_id, m_scrolls_equip_list[i].m_max_chance_index);
            require_display_dic.Add(m_scrolls_equip_list[i].m_sb.m_id, false);
        }

        // Dictionaries passed in by the caller win over the defaults; the refresh sent by
        // action_ok_dismiss_all carries only re_pos, so both are rebuilt and every selection and
        // reveal resets.
        m_select_quality_dic = !hash_param.ContainsKey("select_quality_dic") ? select_quality_dic : (Dictionary<int, int>)hash_param["select_quality_dic"];
        m_require_display_dic = !hash_param.ContainsKey("require_display_dic") ? require_display_dic : (Dictionary<int, bool>)hash_param["require_display_dic"];

        AddParam(hash_param, "select_quality_dic", m_select_quality_dic);
        AddParam(hash_param, "require_display_dic", m_require_display_dic);

        RenderView(hash_param);
        yield break;
    }

    // 背包组点击品级按钮
    public System.Collections.IEnumerator action__d_equip_item_quality_btn(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The quality index comes from the button's own name, and the item id from three levels
        // up.
        List<string> param_list = Util.GetParamList(tran.name);

        int select_quality_idx = 0;
         if (!int.TryParse(param_list[0], out select_quality_idx))
         {
             Debug.LogError("param error");
             yield break;
         }

        param_list = Util.GetParamList(tran.parent.parent.parent.name);

         int id = 0;
         if (!int.TryParse(param_list[0], out id))
         {
             Debug.LogError("param error");
             yield break;
         }

         // Removing before adding overwrites the item's selected quality and keeps one entry per
         // id; an id not yet present is simply added.
         if (m_select_quality_dic.ContainsKey(id))
         {
             m_select_quality_dic.Remove(id);
         }
         m_select_quality_dic.Add(id, select_quality_idx);

        AddParam(hash_param, "select_quality_dic", m_select_quality_dic);
        // Changing quality keeps the list where it is.
        AddParam(hash_param, "re_pos", false);

        // Looks up the brief for the same id as action_detail_btn does, falling back to an empty
        // brief.
        ScrollsEquipBrief scrolls_equip_brief = new ScrollsEquipBrief();
        for (int i = 0; i < m_scrolls_equip_list.Count; i++)
        {
            ScrollsEquipBrief sebi = m_scrolls_equip_list[i];
            if (sebi.m_sb.m_id == id)
            {
                scrolls_equip_brief = m_scrolls_equip_list[i];
            }
        }

        AddParam(hash_param, "scrolls_equip_brief", scrolls_equip_brief);
        // The item row's transform goes along with the brief so the redraw knows which row was
        // clicked.
        AddParam(hash_param, "trans", tran.parent.parent.parent);

        RenderView(hash_param);
    }

    // 背包组点击揭露按钮
    public System.Collections.IEnumerator action_display_btn(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The item id sits on the reveal button's grandparent.
        List<string> param_list = Util.GetParamList(tran.parent.parent.name);

        int id = 0;
        if (!int.TryParse(param_list[0], out id))
        {
            Debug.LogError("param error");
            yield break;
        }

        if (m_require_display_dic.ContainsKey(id))
        {
            m_require_display_dic.Remove(id);
        }
        // Reveal only ever sets true here; the flag goes back to false only when
        // action_bag_group_btn rebuilds the defaults.
        m_require_display_dic.Add(id, true);

        AddParam(hash_param, "require_display_dic", m_require_display_dic);
        AddParam(hash_param, "re_pos", false);

        RenderView(hash_param);
    }

    // 切换到主题卷铸组
    public System.Collections.IEnumerator action_select_theme_page(System.Collections.Hashtable hash_param)
    {
        // Stored so action_refresh_theme can rebuild this page later without being given the
        // series again.
        m_series_brief = (SeriesBrief)hash_param["series_brief"];

        // Sub-series are built from the brief's theme list, and the current scroll count is sent
        // with them for display.
        List<SubSeriesBrief> subseries_list = EquipmentModel.GetScrollThemeList(m_series_brief.m_theme_list);
        int scrolls_num = EquipmentModel.GetForgeSrollsNum();

        // As on the other pages, a missing re_pos means reset the position.
        bool re_pos = !hash_param.ContainsKey("re_pos") || (bool)hash_param["re_pos"];
        AddParam(hash_param, "series_brief", m_series_brief);
        AddParam(hash_param, "subseries_list", subseries_list);
        AddParam(hash_param, "scrolls_num", scrolls_num);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
        yield break;
    }

    // 主题卷铸点击返回
    public System.Collections.IEnumerator action_theme_page_back_btn(System.Collections.Hashtable hash_param)
    {
        // 返回系列视图 不需要刷新位置
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_series_page"), param);
        RenderView(hash_param);
        yield break;
    }

    // 点击主题卷铸项
    public System.Collections.IEnumerator action__d_theme_list_item(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);

        int subseries_id = 0;
        if (!int.TryParse(param_list[0], out subseries_id))
        {
            Debug.LogError("param error");
            yield break;
        }
        SubSeriesBrief ssb = EquipmentModel.GetScrollThemeById(subseries_id);

        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // Mirrors the owned-series branch of action__d_series_list_item, but for one sub-series
        // and with action_refresh_theme as the callback.
        param.Add("scrolls_list", ssb.m_scrolls_list);
        List<ScrollsEquipBrief> scrolls_equip_list = EquipmentModel.GetScrollsEquipBriefList(ssb.m_scrolls_list);
        param.Add("scrolls_equip_list", scrolls_equip_list);
        param.Add("title_desc", ssb.m_name);


        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_theme"));
        param.Add("fi_list", BuffInfoModel.GetAllFilterItemList());

        MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsDesign", "action_open"), param);
      
        RenderView(hash_param);
    }

    // 卷铸主题规则帮助提示
    public System.Collections.IEnumerator action_theme_help_btn(System.Collections.Hashtable hash_param)
    {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("src_type", (int)LearnWayType.TYPE_SERIES_THEME);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }

    // 刷新
    public System.Collections.IEnumerator action_refresh_theme(System.Collections.Hashtable hash_param)
    {
        // 刷新主题列表
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // Resends the brief saved by action_select_theme_page; before that page has been opened,
        // m_series_brief is still unset.
        param.Add("series_brief", m_series_brief);
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_theme_page"), param);
        RenderView(hash_param);
        yield break;
    }

    // 卷铸帮助说明提示
    public System.Collections.IEnumerator action_help_info_btn(System.Collections.Hashtable hash_param)
    {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // Same help source as action_series_help_btn.
        param.Add("src_type", (int)LearnWayType.TYPE_SERIES_BOX);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }

    // 卷铸背包点击批量解除按钮
    public System.Collections.IEnumerator action_discard_all_btn(System.Collections.Hashtable hash_param)
    {
        Transform tran = (Transform)hash_param["button"];
        // The scroll id is read from the button's grandparent and kept in the field until the user
        // confirms.
        List<string> param_list = Util.GetParamList(tran.parent.parent.name);

        int scroll_id = 0;
        if (!int.TryParse(param_list[0], out scroll_id))
        {
            Debug.LogError("param error");
            yield break;
        }

        m_last_dismiss_scroll_id = scroll_id;

        System.Collections.Hashtable err_param = new System.Collections.Hashtable();
        // A two-button prompt: only the left button has a callback, leading to
        // action_ok_dismiss_all; the right button just closes it.
        err_param.Add("status", (int)TipStatus.TIP_WITH_BUTTON);
        err_param.Add("content", DocmData.GetLabel(49389));
        err_param.Add("button_num", (int)ButtonNumType.DOUBLE_BUTTON);
        err_param.Add("left_btn_lb", DocmData.GetLabel(49382));
        err_param.Add("right_btn_lb", DocmData.GetLabel(49217));
        err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_ok_dismiss_all"));

        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
    }

    // 批量解除
    public System.Collections.IEnumerator action_ok_dismiss_all(System.Collections.Hashtable hash_param)
    {
        // Uses the id stored by action_discard_all_btn and waits for the server's reply before
        // reading the error code.
        MdNetParam mdnp = EquipmentModel.RequestDiscardScrolls(m_last_dismiss_scroll_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);

        // On any code other than ERR_SUCCESS the action stops, leaving the bag view unchanged.
        if (err_code != (int)ErrorCode.ERR_SUCCESS)
        {
            yield break;
        }

        // Tip
        TipModel.AddTips((TipDetail)null);

        // 刷新背包
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // Reopens the bag group with re_pos false, which refetches owned items and resets the
        // quality and reveal dictionaries.
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_bag_group_btn"), param);
    }
}
