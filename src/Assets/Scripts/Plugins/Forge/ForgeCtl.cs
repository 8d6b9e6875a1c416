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

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        if (!hash_param.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType((int)BUILDING_FUNCTION_TYPE.FORGE);
            hash_param.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(hash_param));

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
        param.Add("status", 0);     // ForgePackCtl: FORGE_PACK_PAGE, the forge entry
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

    private void SetForgeMainPageParam(Hashtable hash_param)
    {
        AddParam(hash_param, "status", m_status);

        // 正在锻造的装备
        List<ActionDetail> forging_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.EQUIP_UPGRADE);
        bool is_forging = forging_list.Count > 0;
        AddParam(hash_param, "is_forging", is_forging);
        if (is_forging)
        {
            AddParam(hash_param, "forging_action", forging_list[0]);
        }

        int scrolls_num = EquipmentModel.GetForgeSrollsNum();
        AddParam(hash_param, "scrolls_num", scrolls_num);
    }
}
