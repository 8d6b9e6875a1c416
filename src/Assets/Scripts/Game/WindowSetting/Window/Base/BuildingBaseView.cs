/*
 * Base view for building windows: it stores its plugin name and fills a page's title_desc and
 * level_desc fields from the BuildingDetail the controller sends.
 */
using System.Collections;
using UnityEngine;

///<summary>
/// 建筑窗口插件的基类视图
///</summary>
public class BuildingBaseView : WindowBaseView {

    protected string m_cur_plugin;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        // Removes every "View" from the class name, so BuildingBaseView gives BuildingBase.
        m_cur_plugin = GetType().ToString().Replace("View", string.Empty);
    }

    /// <summary>
    /// 页面上的建筑名和等级
    /// </summary>
    protected IEnumerator view_set_building_info(Hashtable map)
    {
        // Nothing is drawn when no detail was sent.
        if (!map.Contains("building_detail"))
        {
            yield break;
        }
        BuildingDetail building_detail = (BuildingDetail)map["building_detail"];
        // Writes into the window root unless page_trans is given.
        Transform page_trans = m_trans;
        if (map.Contains("page_trans"))
        {
            page_trans = (Transform)map["page_trans"];
        }

        UITransform title = m_ui_container[page_trans]["title_desc"];
        // A page may lack either field, so each one is filled only when it is found.
        if (title != null)
        {
            title.text = building_detail.m_name;
        }
        UITransform level = m_ui_container[page_trans]["level_desc"];
        if (level != null)
        {
            level.text = building_detail.m_level.ToString();
        }
        yield break;
    }
}
