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
