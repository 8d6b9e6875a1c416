/*
 * Base controller for building windows: on open it looks up the building at building_pos and
 * passes it to the view as building_detail. Subclasses call action_set_building_info to refresh
 * that stored detail through BuildingModel and redraw a page.
 */
using System.Collections;
using UnityEngine;

///<summary>
/// 建筑窗口插件的基类控制器
///</summary>
public class BuildingBaseCtl : WindowBaseCtl {

    public BuildingDetail m_building_detail;

    /// <summary>
    /// 界面初始化
    /// </summary>
    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    /// <summary>
    /// 界面打开：按building_pos取建筑信息
    /// </summary>
    public override IEnumerator action_open(Hashtable map)
    {
        // A missing or negative building_pos keeps the previous m_building_detail, which is null
        // before any successful lookup.
        if (map.Contains("building_pos") && (int)map["building_pos"] >= 0)
        {
            int building_pos = (int)map["building_pos"];
            m_building_detail = BuildingModel.GetBuildingDetailByPos(building_pos);
        }
        AddParam(map, "building_detail", m_building_detail);

        // The detail is added before the base open runs.
        yield return StartCoroutine(base.action_open(map));
    }

    /// <summary>
    /// 界面关闭
    /// </summary>
    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
    }

    /// <summary>
    /// 刷新页面上的建筑信息
    /// </summary>
    protected IEnumerator action_set_building_info(Hashtable map)
    {
        // page_trans is forwarded so the view writes into that page instead of the window root.
        if (map.Contains("page_trans"))
        {
            AddParam(map, "page_trans", map["page_trans"]);
        }
        // Works from the stored detail, so an open that set it has to come first.
        m_building_detail = BuildingModel.UpdateBuildingDetail(m_building_detail);
        AddParam(map, "building_detail", m_building_detail);
        RenderView(map);
        yield break;
    }
}
