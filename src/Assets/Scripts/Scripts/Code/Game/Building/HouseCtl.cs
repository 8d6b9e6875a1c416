/*
 * Drives the house building window. A listener added in action_init turns city list updates into
 * action_refresh_data. Both open and refresh_data compute m_house_brief from the building level,
 * render, then broadcast action_refresh. action_refresh is the only place where the brief is added
 * to the parameter table, so the view gets the house data on that second render.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HouseCtl : BuildingBaseCtl
{
	/// <summary>
	/// Starts as an empty brief, so action_refresh never adds null even before the first open.
	/// </summary>
	private HouseBrief m_house_brief = new HouseBrief();

    public HouseCtl()
        : base()
    {
    }
	
    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));

        // Registered once at init, so every later city list update re-reads the building level and
        // the brief.
        MsgManager.AddListener("data:action_svr_city_list_update", MsgHelper.Action("House", "action_refresh_data"));
    }


    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf) gameObject.SetActive(true);

		// m_building_detail is set by the base open, which runs first.
		m_house_brief = HouseModel.GetHouseBrief(m_building_detail.m_level);

        RenderView(map);
        MsgManager.Broadcast(MsgHelper.Action("House", "action_refresh"), null);

        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
        RenderView(map);
        yield break;
    }

    #region Action 动作
    public IEnumerator action_refresh_data(Hashtable hash_param)
    {
		// The building detail is refreshed first, so the brief matches the current level after an
		// upgrade.
		BuildingDetail bd = BuildingModel.UpdateBuildingDetail(m_building_detail);
		m_house_brief = HouseModel.GetHouseBrief(bd.m_level);

		RenderView(hash_param);
		MsgManager.Broadcast(MsgHelper.Action("House", "action_refresh"), null);
		yield break;
    }

    public IEnumerator action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("House", "action_close"),null);

        yield break;
    }
    public IEnumerator action_refresh(Hashtable map)
    {
		AddParam(map, "house_brief", m_house_brief);
		RenderView(map);
        yield break;
	}
    #endregion
}
