/// <summary>
/// Runs a two-page matter window. One page lists soul and parts matter, and the other lists
/// crystals, special crystals and materials. Each action_ method sets the chosen type or sub-filter
/// in the fields, reloads the list from MatterModel, adds the keys the view reads to hash_param and
/// calls RenderView. A click on an item turns the button's name back into an id and broadcasts that
/// Matter to ForgeMatterDetails. The crystal filter list m_fc_list is kept between openings, and
/// the ForgeFilter window edits it before calling back into action_crystal_tab_btn.
/// </summary>
public class ForgeMatterCtl : WindowBaseCtl {
    /// <summary>
    /// Set on every open from the optional "status" key and defaults to 0. A value of 1 also
    /// refreshes the crystal filter list before the view loads the crystal tab.
    /// </summary>
    private int m_page_state;

    /// <summary>
    /// Soul position sub-filter. 0 means every soul, and any other value is a SoulPos passed to
    /// GetSoulMatterListByPos.
    /// </summary>
    private int m_soul_pos_type;

    /// <summary>
    /// Parts buff sub-filter. 0 means every part, and any other value is passed to
    /// GetPartsMatterListByBuff.
    /// </summary>
    private int m_parts_buff_type;

    /// <summary>
    /// Which list the crystal/material page shows: CRYSTAL, SPECIAL_CRYSTAL or MATERIAL.
    /// </summary>
    private int m_crystal_material_mat_type;

    /// <summary>
    /// Filter entries whose m_selected flags narrow the crystal list. This list instance is handed
    /// to ForgeFilter, and the callback refills it in place.
    /// </summary>
    private System.Collections.Generic.List<FilterItem> m_fc_list = new System.Collections.Generic.List<FilterItem>();
    /// <summary>
    /// Chooses SOUL or PARTS for the soul/parts page. The "all" tabs reload with whatever value
    /// this field currently holds.
    /// </summary>
    private int m_soul_parts_mat_type = (int)MatterType.SOUL;
    /// <summary>
    /// Last list loaded for the soul/parts page, after the position or buff sub-filter is applied.
    /// </summary>
    private System.Collections.Generic.List<Matter> m_soul_parts_mat_list = new System.Collections.Generic.List<Matter>();
    /// <summary>
    /// Last list loaded for the crystal/material page. For crystals the filter has already been
    /// applied.
    /// </summary>
    private System.Collections.Generic.List<Matter> m_crystal_material_mat_list = new System.Collections.Generic.List<Matter>();

    public ForgeMatterCtl() { }
    // Use this for initialization

    private System.Collections.IEnumerator action_init(System.Collections.Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override System.Collections.IEnumerator action_open(System.Collections.Hashtable hash_param) {
        yield return StartCoroutine(base.action_open(hash_param));
        // The page state is reset before the key is checked, so an open without "status" always
        // falls back to page 0 and never reuses the previous state.
        m_page_state = 0;
        if (hash_param.ContainsKey("status")) {
            m_page_state = (int)hash_param["status"];
        }
        if (m_page_state == 1) {
            // The filter list is rebuilt only when MatterModel marks it stale or it has never been
            // filled, so the player's choices carry over between openings. Clearing the flag stops
            // the next open from throwing them away again.
            if (MatterModel.need_reset_crystal_pack_filter || m_fc_list.Count == 0) {
                m_fc_list = BuffInfoModel.GetAllFilterItemList();
                MatterModel.need_reset_crystal_pack_filter = false;
            }
        }
        // The view's open step reads page_state and broadcasts back to load the matching page.
        AddParam(hash_param, "page_state", m_page_state);
        RenderView(hash_param);
    }

    public override System.Collections.IEnumerator action_close(System.Collections.Hashtable hash_param) {
        yield return StartCoroutine(base.action_close(hash_param));
        // The Forge window is told to show its main page only when it is active. Otherwise closing
        // this window has no effect on Forge.
        if (WindowManager.GetAtive("Forge") == true) {
            MsgManager.Broadcast(MsgHelper.Action("Forge", "action_forge_main_page"), new System.Collections.Hashtable());
        }
        RenderView(hash_param);
    }

    #region  soul_parts_page

    /// <summary>
    /// Resets the soul/parts page to all souls with no position or buff filter. It passes all four
    /// keys so the view can set the tab, both sub-tab states and the list together.
    /// </summary>
    public System.Collections.IEnumerator action_soul_parts_page(System.Collections.Hashtable hash_param) {
        m_soul_parts_mat_type = (int)MatterType.SOUL;
        m_soul_pos_type = 0;
        m_parts_buff_type = 0;
        m_soul_parts_mat_list = MatterModel.GetMatterList(m_soul_parts_mat_type);
        AddParam(hash_param, "soul_parts_mat_type", m_soul_parts_mat_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "parts_buff_type", m_parts_buff_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_soul_parts_back_btn(System.Collections.Hashtable hash_param) {
        // Closes this window by broadcasting action_close to its own plugin rather than calling it
        // directly.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Switching to souls keeps the last position filter. If m_soul_pos_type is 0, the full soul
    /// list loads. If it is HEAD, only head souls reload.
    /// </summary>
    public System.Collections.IEnumerator action_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_parts_mat_type = (int)MatterType.SOUL;
        if (m_soul_pos_type == 0) {
            m_soul_parts_mat_list = MatterModel.GetMatterList(m_soul_parts_mat_type);
        }
        else {
            m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        }
        AddParam(hash_param, "soul_parts_mat_type", m_soul_parts_mat_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_parts_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_parts_mat_type = (int)MatterType.PARTS;
        // Parts keep their buff filter the same way: 0 loads every part, and any other buff type
        // loads only parts with that buff.
        if (m_parts_buff_type == 0) {
            m_soul_parts_mat_list = MatterModel.GetMatterList(m_soul_parts_mat_type);
        }
        else {
            m_soul_parts_mat_list = MatterModel.GetPartsMatterListByBuff(m_parts_buff_type);
        }
        AddParam(hash_param, "soul_parts_mat_type", m_soul_parts_mat_type);
        AddParam(hash_param, "parts_buff_type", m_parts_buff_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Clears only the position filter and reloads with m_soul_parts_mat_type. That is the same
    /// type the page already shows, not a fixed SOUL.
    /// </summary>
    public System.Collections.IEnumerator action_all_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_pos_type = 0;
        m_soul_parts_mat_list = MatterModel.GetMatterList(m_soul_parts_mat_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_head_soul_tab_btn(System.Collections.Hashtable hash_param) {
        // Each position tab sets its SoulPos and reloads only that position. m_soul_parts_mat_type
        // is left unchanged.
        m_soul_pos_type = (int)SoulPos.HEAD;
        m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_chest_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_pos_type = (int)SoulPos.CHEST;
        m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_leg_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_pos_type = (int)SoulPos.LEG;
        m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_weapon_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_pos_type = (int)SoulPos.WEAPON;
        m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_widget_soul_tab_btn(System.Collections.Hashtable hash_param) {
        m_soul_pos_type = (int)SoulPos.WIDGET;
        m_soul_parts_mat_list = MatterModel.GetSoulMatterListByPos(m_soul_pos_type);
        AddParam(hash_param, "soul_pos_type", m_soul_pos_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action__d_soul_mat_item(System.Collections.Hashtable hash_param) {
        // The clicked button's name holds the matter id as its first parameter, written by
        // Util.AddParam in the view's item setters.
        UnityEngine.Transform tran = (UnityEngine.Transform)hash_param["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(tran.name);
        int mat_id = 0;
        // If the name does not parse as an int, an error is logged and the coroutine ends, so no
        // details window opens.
        if (!System.Int32.TryParse(param_list[0], out mat_id)) {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        // The id is looked up under SOUL. The same id under another type can be a different
        // Matter.
        Matter matter = MatterModel.GetMatterById((int)MatterType.SOUL, mat_id);
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("matter", matter);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
        RenderView(hash_param);
    }

    public System.Collections.IEnumerator action_all_part_tab_btn(System.Collections.Hashtable hash_param) {
        // Clears only the buff filter and reloads with the current m_soul_parts_mat_type.
        m_parts_buff_type = 0;
        m_soul_parts_mat_list = MatterModel.GetMatterList(m_soul_parts_mat_type);
        AddParam(hash_param, "parts_buff_type", m_parts_buff_type);
        AddParam(hash_param, "soul_parts_mat_list", m_soul_parts_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action__d_parts_mat_item(System.Collections.Hashtable hash_param) {
        UnityEngine.Transform tran = (UnityEngine.Transform)hash_param["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(tran.name);
        int mat_id = 0;
        if (!System.Int32.TryParse(param_list[0], out mat_id)) {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        // Same flow as a soul click, but the id is resolved under PARTS.
        Matter matter = MatterModel.GetMatterById((int)MatterType.PARTS, mat_id);
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("matter", matter);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
        RenderView(hash_param);
    }

    #endregion

    #region  crystal_material_page

    public System.Collections.IEnumerator action_crystal_material_page(System.Collections.Hashtable hash_param) {
        // Opens the page on MATERIAL. The view sees that type and shows the material tab rather
        // than the crystal one.
        m_crystal_material_mat_type = (int)MatterType.MATERIAL;
        m_crystal_material_mat_list = MatterModel.GetMatterList(m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_type", m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_list", m_crystal_material_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_crystal_material_back_btn(System.Collections.Hashtable hash_param) {
        // Closes this window through its own plugin, like the soul/parts back button.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_crystal_tab_btn(System.Collections.Hashtable hash_param) {
        // The ForgeFilter callback passes "fi_list". The entries are copied into the existing
        // m_fc_list instance rather than replacing the reference.
        if (hash_param.ContainsKey("fi_list")) {
            m_fc_list.Clear();
            m_fc_list.AddRange((System.Collections.Generic.List<FilterItem>)hash_param["fi_list"]);
        }
        // A filter counts as on only when some entries are selected but not all. For
        // {true,false,false}, any=true and all=false, so it is on. For {true,true}, all=true
        // forces it off. An empty list leaves all=true, so it is also off.
        bool is_filter_on = false;
        bool is_all_filter_on = true;
        for (int i = 0; i < m_fc_list.Count; ++i) {
            is_filter_on |= m_fc_list[i].m_selected;
            is_all_filter_on &= m_fc_list[i].m_selected;
        }
        if (is_all_filter_on) {
            is_filter_on = false;
        }
        m_crystal_material_mat_type = (int)MatterType.CRYSTAL;
        // The full crystal list is fetched first, and FilterMatterList then narrows it with the
        // current filter entries.
        m_crystal_material_mat_list = MatterModel.GetMatterList(m_crystal_material_mat_type);
        m_crystal_material_mat_list = MatterModel.FilterMatterList(m_crystal_material_mat_list, m_fc_list);
        AddParam(hash_param, "crystal_material_mat_type", m_crystal_material_mat_type);
        // The view's crystal tab reads is_filter_on without checking for it, so every path that
        // renders that tab must add this key.
        AddParam(hash_param, "is_filter_on", is_filter_on);
        AddParam(hash_param, "crystal_material_mat_list", m_crystal_material_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_filter_btn(System.Collections.Hashtable hash_param) {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // ForgeFilter receives the live m_fc_list and a callback that targets
        // action_crystal_tab_btn on this plugin. The chosen filter comes back through that action.
        param.Add("fi_list", m_fc_list);
        param.Add("call_back_action", MsgHelper.Action(m_cur_plugin, "action_crystal_tab_btn"));
        MsgManager.Broadcast(MsgHelper.Action("ForgeFilter", "action_open"), param);
        yield break;
    }

    public System.Collections.IEnumerator action_help_info_btn(System.Collections.Hashtable hash_param) {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        // Opens the help window with FORGE_INFO as its source type.
        param.Add("src_type", (int)HelpInfoSrcState.FORGE_INFO);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);
        yield break;
    }

    public System.Collections.IEnumerator action_special_crystal_tab_btn(System.Collections.Hashtable hash_param) {
        // Loads special crystals without a filter and without is_filter_on.
        m_crystal_material_mat_type = (int)MatterType.SPECIAL_CRYSTAL;
        m_crystal_material_mat_list = MatterModel.GetMatterList(m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_type", m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_list", m_crystal_material_mat_list);
        RenderView(hash_param);
        yield break;
    }
    public System.Collections.IEnumerator action_material_tab_btn(System.Collections.Hashtable hash_param) {
        // Loads the full material list. This is the same list action_crystal_material_page uses.
        m_crystal_material_mat_type = (int)MatterType.MATERIAL;
        m_crystal_material_mat_list = MatterModel.GetMatterList(m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_type", m_crystal_material_mat_type);
        AddParam(hash_param, "crystal_material_mat_list", m_crystal_material_mat_list);
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action__d_crystal_mat_item(System.Collections.Hashtable hash_param) {
        UnityEngine.Transform tran = (UnityEngine.Transform)hash_param["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(tran.name);
        int mat_id = 0;
        // If the button name does not parse, an error is logged and no highlight or details window
        // follows.
        if (!System.Int32.TryParse(param_list[0], out mat_id)) {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        // The matter is fetched before the wait, so the details window shows the object found when
        // the click happened.
        Matter matter = MatterModel.GetMatterById((int)MatterType.CRYSTAL, mat_id);
        // Unlike the soul and parts clicks, the tile is highlighted first: select_id lets the view
        // mark it, and the 0.2 second wait keeps the highlight visible before the details window
        // opens.
        AddParam(hash_param, "select_id", mat_id);
        RenderView(hash_param);
        yield return new UnityEngine.WaitForSeconds(0.2f);
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("matter", matter);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
    }

    public System.Collections.IEnumerator action__d_special_crystal_mat_item(System.Collections.Hashtable hash_param) {
        UnityEngine.Transform tran = (UnityEngine.Transform)hash_param["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(tran.name);
        int mat_id = 0;
        if (!System.Int32.TryParse(param_list[0], out mat_id)) {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        // Special crystal clicks open the details window at once, with no highlight step.
        Matter matter = MatterModel.GetMatterById((int)MatterType.SPECIAL_CRYSTAL, mat_id);
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("matter", matter);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
        RenderView(hash_param);
    }

    public System.Collections.IEnumerator action__d_material_mat_item(System.Collections.Hashtable hash_param) {
        UnityEngine.Transform tran = (UnityEngine.Transform)hash_param["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(tran.name);
        int mat_id = 0;
        if (!System.Int32.TryParse(param_list[0], out mat_id)) {
            UnityEngine.Debug.LogError("param error");
            yield break;
        }
        // Same highlight, wait and open sequence as a crystal click, with the id resolved under
        // MATERIAL.
        Matter matter = MatterModel.GetMatterById((int)MatterType.MATERIAL, mat_id);
        AddParam(hash_param, "select_id", mat_id);
        RenderView(hash_param);
        yield return new UnityEngine.WaitForSeconds(0.2f);
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        param.Add("matter", matter);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatterDetails", "action_open"), param);
    }
    #endregion
}
