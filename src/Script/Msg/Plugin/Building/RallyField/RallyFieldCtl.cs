/*
 * Controls the rally field building screen. On open it supplies a building position when the
 * caller gave none, runs the base open, then loads the field brief and passes it to the view.
 * Close clears the parameters before rendering. The rally war button opens the alliance rally page
 * for players in an alliance. Otherwise it closes this screen and opens the Alliance window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RallyFieldCtl : BuildingBaseCtl
{
    RallyFieldBrief m_rally_field_brief = new RallyFieldBrief();
    public RallyFieldCtl()
    {
        
    }

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        // A position from the caller wins. Otherwise the ZONE_13 building's position is written
        // into the caller's own table.
        if (!map.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType((int)ZoneType.ZONE_13);
            map.Add ("building_pos", building_pos);
        }
        // building_pos is added before the base open, so the base open can read it.
        yield return StartCoroutine(base.action_open(map));

        m_rally_field_brief = RallyFieldModel.GetRallyFieldBrief();
        AddParam(map, "rally_field_brief", m_rally_field_brief);
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        yield return StartCoroutine(base.action_close(map));
        // The table is cleared before the view renders the close.
        ClearParam(map);
        RenderView(map);
        yield return null;
    }
    
    IEnumerator action_back_btn(Hashtable map)
    {
        ClearParam(map);
        yield return MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
    }

    IEnumerator action_rallywar_btn(Hashtable hash_param)
    {
       // Only an alliance id above zero counts as membership. Zero or a negative id takes the
       // Alliance path.
       if( UserData.GetAllianceId() > 0 )
        {
            Hashtable hash = new Hashtable();
            hash.Add("page_state", (int)RALLY_WAR_PAGE_TYPE.ALLIANCE_RALLY);
            hash.Add("status", (int)C2S_RALLY_STATUS.OFFENSIVE_RALLY);
            MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_open"), hash);
        }
        else
        {
            // This screen closes before the Alliance window opens.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), new Hashtable());
        }
        yield break;
    }
}
