/*
 * Runs the forge building's main screen. Each action_* coroutine is reached by name through
 * MsgManager broadcasts, opens a sub-window or sends a network request, and most then redraw
 * through RenderView. m_status holds the main page (0 base, 1 inlay). SetForgeMainPageParam writes
 * it and the forging state into each parameter table, and it also refreshes m_forging_action,
 * which the speed-up, free and help buttons read. Sub-windows and successful requests come back
 * through action_forge_main_page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 锻造建筑的主界面
 */
public class ForgeCtl : BuildingBaseCtl
{
    // ForgeMatterDetails的page_state
    public enum IngredientDetailsPage
    {
        /// <summary>
        /// Sent as the "status" entry when ForgeMatter is opened: action_materials_info_root sends
        /// Material (0) and action_cystals_info_root sends CrystalSoul (1).
        /// </summary>
        Material = 0,
        CrystalSoul = 1,
    }

    // ForgeOthersEquipBrief的页面
    public enum OthersEquipBriefPage
    {
        OthersEquipBrief = 0,
    }

    // 0 基础页（锻造、卷轴、合成材料），1 镶嵌页（装备、材料、水晶）
    private int m_status = 0;

    // 正在锻造的装备（锻造进度条的加速、免费、帮助按钮用）
    private ActionDetail m_forging_action = new ActionDetail();

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The base open receives building_pos, so a missing one is filled in from the forge
        // building type before the base call. A position passed by the caller is kept.
        if (!hash_param.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType((int)BUILDING_FUNCTION_TYPE.FORGE);
            hash_param.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(hash_param));

        // Each open resets the page to 0 unless "status" is passed. The value is unboxed with an
        // int cast, so it must be stored as an int.
        m_status = !hash_param.ContainsKey("status") ? 0 : (int)hash_param["status"];
        SetForgeMainPageParam(hash_param);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    // 其他锻造窗口关闭或锻造完成后，刷新主页
    public IEnumerator action_forge_main_page(Hashtable hash_param)
    {
        // Unlike action_open, an absent "status" keeps the current page, so a sub-window that
        // returns with an empty table lands on whichever page was showing.
        if (hash_param.ContainsKey("status"))
        {
            m_status = (int)hash_param["status"];
        }
        SetForgeMainPageParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    // 基础页的入口：锻造、卷轴商店、合成材料（这些窗口关闭时回到 action_forge_main_page）
    public IEnumerator action_forge_info_root(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsForge", "action_open"), new Hashtable());
        yield break;
    }

    public IEnumerator action_store_info_root(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_open"), new Hashtable());
        yield break;
    }

    public IEnumerator action_compose_matter_info_root(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_open"), new Hashtable());
        yield break;
    }

    // 镶嵌页的入口：装备背包、材料、水晶
    public IEnumerator action_inventory_info_root(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("status", (int)ForgePackCtl.Status.FORGE_PACK_PAGE);     // the forge entry
        MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_open"), param);
        yield break;
    }

    public IEnumerator action_materials_info_root(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("status", (int)IngredientDetailsPage.Material);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatter", "action_open"), param);
        yield break;
    }

    public IEnumerator action_cystals_info_root(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("status", (int)IngredientDetailsPage.CrystalSoul);
        MsgManager.Broadcast(MsgHelper.Action("ForgeMatter", "action_open"), param);
        yield break;
    }

    // 锻造进度条：加速、免费完成、请求联盟帮助
    public IEnumerator action_speed_up_btn(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("action_id", m_forging_action.m_action_id);
        // SpeedUp gets the current forging action id and a callback naming this plugin's
        // action_forge_main_page, so it can route back to the main-page refresh.
        hash.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_forge_main_page"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash);
        yield break;
    }

    public IEnumerator action_forge_free_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_forging_action.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        // On any error code the coroutine stops without refreshing; only a successful request
        // sends the refresh broadcast.
        if (err_code != (int)Enum_ErrorCode.none)
        {
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_main_page"), new Hashtable());
    }

    public IEnumerator action_forge_help_btn(Hashtable hash_param)
    {
        MdNetParam param = AllianceModel.RequestHelpSelf(m_forging_action.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        int err_code = NetProtocol.GetErrCode(param);
        if (err_code != (int)Enum_ErrorCode.none)
        {
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_forge_main_page"), new Hashtable());
    }

    private void SetForgeMainPageParam(Hashtable hash_param)
    {
        AddParam(hash_param, "status", m_status);

        // 正在锻造的装备
        List<ActionDetail> forging_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.EQUIP_UPGRADE);
        bool is_forging = forging_list.Count > 0;
        AddParam(hash_param, "is_forging", is_forging);
        if (is_forging)
        {
            m_forging_action = forging_list[0];
            AddParam(hash_param, "forging_action", m_forging_action);
        }

        int scrolls_num = EquipmentModel.GetForgeSrollsNum();
        AddParam(hash_param, "scrolls_num", scrolls_num);
    }
}
