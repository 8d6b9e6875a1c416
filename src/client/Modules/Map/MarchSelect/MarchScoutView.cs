/*
 * Shows the scout window: travel time, an icon and a description chosen by the target's server
 * type, the scout cost in resource 0, and the target's server id and coordinates. SetFontStatus
 * shows the cost in a normal or red tab by comparing it with the player's current total. It runs
 * again from the Resource window's callback, so the colour follows newly added resource.
 */
using UnityEngine;
using System.Collections;

public class MarchScoutView : WindowBaseView 
{
    #region member
    /// <summary>
    /// Scout cost in resource 0, read from resource_num on open and kept for SetFontStatus.
    /// </summary>
    long m_scout_resource_num;
    MarchSelectParam m_march_param = new MarchSelectParam(false);
    #endregion
    #region action
    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[]{
                                            "scout_icon",
                                            "scout_desc",
                                            "scout_time_root",
                                            "require_root"
                                            });
    }

    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
        m_ui_container[m_trans].PlayTween(true, null);
        SetScoutPage(map);
        yield return false;
    }


    private void SetScoutPage(Hashtable map)
    {
        m_march_param = (MarchSelectParam)map["march_param"];
        // Unboxing needs the stored value to be exactly a long, so the controller must supply
        // resource_num as a long.
        m_scout_resource_num = (long)map["resource_num"];
        int server_id = (int)map["server_id"];
        MapTileBase tile = (MapTileBase)map["map_tile_base"];
        
        m_ui_container["scout_time_root"]["time_lb"].text = Util.SecToString(m_march_param.m_cost_time);
        DataUtil.SetBtnInnerInfo(m_ui_container["scout_time_root"].transform);
        m_ui_container["scout_icon"].icon = DataUtil.GetIconName((int)ICON_TYPE.SCOUT_MAX_ICON, 1);
        // Two server types get their own description, and all other types share one default label.
        if (tile.m_server_type == (int)SERVER_TYPE.FANG_YU_TA)
        {
            m_ui_container["scout_desc"].text = DocmData.GetLabel(33142);
        }
        else if (tile.m_server_type == (int)SERVER_TYPE.EMPRIS_PALACE)
        {
            m_ui_container["scout_desc"].text = DocmData.GetLabel(33143);
        }
        else
        {
            m_ui_container["scout_desc"].text = DocmData.GetLabel(33042);
        }
        m_ui_container["require_root"]["gold_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, 0);
        SetFontStatus();
        Coord coord = tile.m_tile_coord;
        m_ui_container["window_title_desc"].text = DocmData.GetLabel(23059);
        // The id text joins the server id, x and y with &, for example 5&120&340, and passes it to
        // an escaped label.
        m_ui_container["id_desc"].text = DocmData.GetEscLabel((int)DOCM_E.DOCM_SCOUT_ID, server_id + "&" + coord.m_x + "&" + coord.m_y);
    }

    void view_add_resource_callback(Hashtable hash_param)
    {
        SetFontStatus();
    }

    private void SetFontStatus()
    {
        // Having exactly enough counts as enough: a cost of 500 with 500 owned shows the normal
        // tab.
        if (m_scout_resource_num <= ResourceModel.GetTotalResourceById(0))
        {
            m_ui_container["normal_status"].SetTab();
            m_ui_container["normal_status"]["resource_num_desc"].text = Util.LongValueToCommaString(m_scout_resource_num);
        }
        else
        {
            m_ui_container["red_status"].SetTab();
            m_ui_container["red_status"]["resource_num_desc"].text = Util.LongValueToCommaString(m_scout_resource_num);
        }
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_ui_container[m_trans].PlayTween(false, null);
        yield return false;
    }
    #endregion
}
