/*
 * Drives the detail window of a resource-producing building. On open it looks up the production
 * brief for the building's function type and level, maps that type to a resource id to get a
 * display name, and hands these, with help info, to the view in the parameter table. After init it
 * routes city-list update messages to action_refresh_data, which re-reads the building and
 * re-renders only the brief.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ResourceBuildCtl: BuildingBaseCtl
{
    /// <summary>
    /// Cached brief. It is replaced on every open and every refresh, so it reflects the most
    /// recently read level.
    /// </summary>
    ResourceBuildingBrief resource_build_brief = new ResourceBuildingBrief();

    public override IEnumerator action_init(Hashtable map)
    {
        // The base init runs first, so the listener below is registered only after the controller
        // is initialised.
        yield return StartCoroutine(base.action_init(map));
        MsgManager.AddListener("data:action_svr_city_list_update", MsgHelper.Action("ResourceBuild", "action_refresh_data"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        var ba = BuildingModel.GetBuildingAttribute(m_building_detail.m_id);
        int level = m_building_detail.m_level;
        resource_build_brief = ResourceBuildingModel.GetResourceBuildingBrief(ba.m_function_type, level);
        string resource_name = string.Empty;
        DocmBaseData.Resource docm_resource = new DocmBaseData.Resource();
        int resource_id = 0;
        // Maps function type to resource id: FARM 1, LUMBER 2, STONE_MINE 3, ORE 4. Any other type
        // leaves the id at 0.
        switch ((BUILD_TYPE)m_building_detail.m_function_type)
        {
            case BUILD_TYPE.FARM:
                resource_id = 1;
                break;
            case BUILD_TYPE.LUMBER:
                resource_id = 2;
                break;
            case BUILD_TYPE.STONE_MINE:
                resource_id = 3;
                break;
            case BUILD_TYPE.ORE:
                resource_id = 4;
                break;
        }
        // When the id has no data entry, the number itself becomes the name. For example, a
        // missing lumber entry displays "2".
        if (!DocmData.TryGetResourceById(resource_id, ref docm_resource))
        {
            docm_resource.name = resource_id.ToString();
        }
        resource_name = docm_resource.name;
        ClearParam(map);
        AddParam(map, "resource_name", resource_name);
        AddParam(map, "function_type", m_building_detail.m_function_type);
        AddParam(map, "resource_build_brief", resource_build_brief);
        var help_info = HelpModel.GetHelpInfo(1000, m_building_detail.m_id,
            m_building_detail.m_level);
        AddParam(map, "help_info", help_info);
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
        ClearParam(map);
        RenderView(map);
        yield return false;
    }

    public IEnumerator action_refresh_data(Hashtable hash_param)
    {
        // The building detail is re-read first, so a level change in the update is used when the
        // brief is looked up again.
        BuildingDetail bd = BuildingModel.UpdateBuildingDetail(m_building_detail);
        BuildingAttribute ba = BuildingModel.GetBuildingAttribute(bd.m_id);
        int level = bd.m_level;
        resource_build_brief = ResourceBuildingModel.GetResourceBuildingBrief(ba.m_function_type, level);
        AddParam(hash_param, "resource_build_brief", resource_build_brief);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable map)
    {
        ClearParam(map);
        yield return MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
    }

    public IEnumerator action_upkeep_btn(Hashtable map)
    {
        Hashtable param = new Hashtable();
        param.Add("type", UPKEEP_ENTRY_TYPE.FARM);
        yield return MsgManager.Broadcast(MsgHelper.Action("UpkeepInfo", "action_open"), param);
    }
}
