/*
 * Drives a window for choosing a crystal to inlay into one slot of a server equipment item, then
 * sends the inlay request. action_open stores the equipment, slot position and optional close
 * callback, and loads the filter items if needed. The view's open then broadcasts
 * action_select_crystal_page, which builds the filtered crystal list and the current selection and
 * hands them to RenderView. The list, filter and get-crystal buttons change m_cur_select_crystal
 * or m_fc_list and re-enter that page action by broadcast. The inlay button asks for confirmation
 * through the Error window, whose left button leads to action_ok_resolve_equip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using eElemType = MatterType;

public class ForgeHeroInlaySelectCrystalCtl : WindowBaseCtl {

    /// <summary>
    /// Slot index from the open parameters; it is passed unchanged to the inlay request.
    /// </summary>
    private int m_slot_pos = 0;
    /// <summary>
    /// Message name broadcast once on close and then cleared, so a later close opened without a
    /// callback does not repeat it.
    /// </summary>
    private string m_callback = null;

    private SvrEquipment m_svr_equip = new SvrEquipment();
    private List<Matter> m_crystal_list = new List<Matter>();
    /// <summary>
    /// The page action sets m_id to -1 to mean nothing is selected; the inlay button and the view
    /// both test for that value.
    /// </summary>
    private Matter m_cur_select_crystal = new Matter();
    /// <summary>
    /// Filter items kept between openings, so the player's filter choices survive a reopen until
    /// MatterModel asks for a reset.
    /// </summary>
    private List<FilterItem> m_fc_list = new List<FilterItem>();

    public ForgeHeroInlaySelectCrystalCtl() { }

    IEnumerator action_init(Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param) {

        yield return StartCoroutine(base.action_open(hash_param));

        // Both keys are cast without a check, so every caller must supply svr_equip and slot_pos.
        m_svr_equip = (SvrEquipment)hash_param["svr_equip"];
        m_slot_pos = (int)hash_param["slot_pos"];

        m_callback = null;
        if (hash_param.ContainsKey("callback")) {
            m_callback = (string)hash_param["callback"];
        }

        // On the first open Count is 0, so the list loads; on a later open with the flag false,
        // the existing choices are kept.
        if (MatterModel.need_reset_crystal_inlay_filter || m_fc_list.Count == 0) {
            m_fc_list = BuffInfoModel.GetAllFilterItemList();
            MatterModel.need_reset_crystal_inlay_filter = false;
        }

        AddParam(hash_param, "svr_equip", m_svr_equip);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param) {

        yield return StartCoroutine(base.action_close(hash_param));

        if (!string.IsNullOrEmpty(m_callback)) {
            MsgManager.Broadcast(m_callback, new Hashtable());
        }
        m_callback = null;

        RenderView(hash_param);
    }

    public IEnumerator action_select_crystal_page(Hashtable hash_param) {

        bool is_special_crystal = false;
        if (m_slot_pos + 1 >= 3) {
            is_special_crystal = false;
            m_crystal_list = MatterModel.GetMatterList((int)eElemType.CRYSTAL);
        } else {
            m_crystal_list = MatterModel.GetMatterList((int)eElemType.CRYSTAL);
        }
        // Filtering runs before the default pick below, so the first crystal chosen is always one
        // that passed the filter.
        m_crystal_list = MatterModel.FilterMatterList(m_crystal_list, m_fc_list);

        // With no selection in the table and an empty filtered list, this id -1 stays, so the
        // inlay button logs an error and stops.
        m_cur_select_crystal = new Matter();
        m_cur_select_crystal.m_id = -1;
        // A selection passed in wins, as when action_refresh resends the current one; otherwise
        // the first crystal in the list is chosen.
        if (hash_param.ContainsKey("cur_select_crystal")) {
            m_cur_select_crystal = (Matter)hash_param["cur_select_crystal"];
        } else {
            if (m_crystal_list.Count > 0) {
                m_cur_select_crystal = m_crystal_list[0];
            }
        }

        AddParam(hash_param, "is_special_crystal", is_special_crystal);
        AddParam(hash_param, "svr_equip", m_svr_equip);
        AddParam(hash_param, "crystal_list", m_crystal_list);
        AddParam(hash_param, "cur_select_crystal", m_cur_select_crystal);

        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Re-enters the page action with the current selection, so the rebuilt list keeps that crystal
    /// rather than jumping to the first; the Get window is given this action as its callback.
    /// </summary>
    public IEnumerator action_refresh(Hashtable hash_param) {

        Hashtable param = new Hashtable();
        param.Add("cur_select_crystal", m_cur_select_crystal);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_crystal_page"), param);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param) {

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        RenderView(hash_param);
        yield break;
    }

    // 左侧机关列表
    public IEnumerator action__d_crystal_list_item(Hashtable hash_param) {

        // The item's Transform name carries the crystal id as its first parameter, written by the
        // view's SetCrystalListItem; a bad value logs and ignores the click.
        Transform tran = (Transform)hash_param["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int crystal_id = 0;
        if (!int.TryParse(param_list[0], out crystal_id)) {
            Debug.LogError("param error");
            yield break;
        }

        if (m_slot_pos + 1 >= 3) {
            // The crystal is looked up by id in MatterModel, not in m_crystal_list.
            m_cur_select_crystal = MatterModel.GetMatterById((int)eElemType.CRYSTAL, crystal_id);
        } else {
            m_cur_select_crystal = MatterModel.GetMatterById((int)eElemType.CRYSTAL, crystal_id);
        }

        AddParam(hash_param, "cur_select_crystal", m_cur_select_crystal);

        RenderView(hash_param);
    }

    public IEnumerator action_crystal_buff_list_item(Hashtable hash_param) {
        RenderView(hash_param);
        yield break;
    }

    // 膜拜机关按钮
    public IEnumerator action_get_crystal_btn(Hashtable hash_param) {

        Hashtable param = new Hashtable();
        param.Add("chest_type", (int)eChestType.FIRST_ZEROGAMBLE_CRYSTAL);
        // The Get window calls action_refresh back, so the list and counts are rebuilt after
        // crystals are obtained.
        param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh"));

        MsgManager.Broadcast(MsgHelper.Action("Get", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }

    // 筛选按钮
    public IEnumerator action_filter_btn(Hashtable hash_param) {

        Hashtable param = new Hashtable();
        // The filter window receives the shared list and returns its result through fi_list to
        // action_refresh_select_crystal_page.
        param.Add("fi_list", m_fc_list);
        param.Add("call_back_action", MsgHelper.Action(m_cur_plugin, "action_refresh_select_crystal_page"));

        MsgManager.Broadcast(MsgHelper.Action("ForgeFilter", "action_open"), param);

        yield break;
    }

    // 刷新页面
    public IEnumerator action_refresh_select_crystal_page(Hashtable hash_param) {

        // Without fi_list the previous filter is kept; with it, the items are copied into the
        // existing list.
        if (hash_param.ContainsKey("fi_list")) {
            m_fc_list.Clear();
            m_fc_list.AddRange((List<FilterItem>)hash_param["fi_list"]);
        }

        // An empty table carries no selection, so the page falls back to the first crystal of the
        // newly filtered list.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_select_crystal_page"), new Hashtable());

        yield break;
    }

    // 镶嵌按钮
    public IEnumerator action_inlay_btn(Hashtable hash_param) {

        // -1 is the no-selection value set by the page action.
        if (m_cur_select_crystal.m_id == -1) {
            Debug.LogError("must select one crystal");
            yield break;
        }

        // If the equipment id is no longer valid, the window closes instead of sending a request.
        if (!EquipmentModel.CheckSvrEquipValid(m_svr_equip.m_svr_equip_id)) {
            Debug.LogError("the svr_equip id invalid, id = " + m_svr_equip.m_svr_equip_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }

        // Only the left button's callback continues the inlay; the right button gets no callback
        // here.
        Hashtable err_param = new Hashtable();
        err_param.Add("status", (int)eErrStatus.NORMAL);
        err_param.Add("content", DocmData.GetLabel(49376));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(49222));
        err_param.Add("right_btn_lb", DocmData.GetLabel(49217));
        err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_ok_resolve_equip"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
    }

    // 镶嵌按钮
    public IEnumerator action_ok_resolve_equip(Hashtable hash_param) {

        // Sends equipment id, crystal id and slot; on any error code other than NONE the window
        // stays open, otherwise it closes.
        MdNetParam mdnp = EquipmentModel.RequestInsertCyrstal(m_svr_equip.m_svr_equip_id, m_cur_select_crystal.m_id, m_slot_pos);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != (int)eErrType.NONE) {
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
    }

}
