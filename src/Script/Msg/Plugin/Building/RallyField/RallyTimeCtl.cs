/*
 * Lets the player pick a rally preparation time before the march is chosen. Open takes the target
 * tile from "tile" or from "pos", and only when "type" is given does it build a new march
 * parameter set. That set has empty troop and resource lists, the tile's coordinate, the march
 * type and the first listed time. A row click swaps in that row's time. The set button forwards
 * the parameters, type and tile to MarchSelect and then closes this window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RallyTimeCtl : WindowBaseCtl 
{
    MarchSelectParam m_march_param = new MarchSelectParam();
    MapTileBase m_map_tile_base = new MapTileBase(); 
    List<int> m_rally_time = new List<int>();
	public RallyTimeCtl ()
	{
	}
	IEnumerator action_init (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_init (hash_param));
	}

	public override IEnumerator action_open (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_open (hash_param));
        if (hash_param.ContainsKey("tile"))
        {
            // "tile" wins over "pos". With neither key, the tile from the previous open, or a
            // fresh one on first use, is kept.
            m_map_tile_base = ((MapTileBase)hash_param["tile"]).GetClone();
        }
        else if (hash_param.ContainsKey("pos"))
        {
            m_map_tile_base = MapModel.GetTile(CityModel.IdToCoord((int)hash_param["pos"])).GetClone();
        }


        // Without "type" the method returns before rendering, and m_march_param keeps its earlier
        // value.
        if (!hash_param.ContainsKey("type"))
        {
            yield break;
        }

        m_rally_time = MarchSelectModel.GetRallyTimelist();

        m_march_param = new MarchSelectParam(false);
        m_march_param.m_troop_list = new List<TroopSize>();
        m_march_param.m_resource_list = new List<Resource>();
        m_march_param.m_target_coord = m_map_tile_base.m_tile_coord;
        m_march_param.m_march_type = (int)hash_param["type"];

        // With an empty list, the prepare time keeps the value MarchSelectParam(false) gives it.
        if (m_rally_time.Count > 0)
        {
            m_march_param.m_prepare_time = m_rally_time[0];
        }
        RenderView(hash_param);
    }

	public override IEnumerator action_close (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_close (hash_param));
		RenderView (hash_param);
	}

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("RallyTime", "action_close"), null);
        yield break;
    }

    public IEnumerator action_select_box_btn(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The row index comes from the parent's name, which the view prefixes with
        // Util.AddParam(i). For example, the third row yields "2", so the prepare time becomes
        // m_rally_time[2]. A failed parse leaves idx at 0, and an index past the list's end
        // throws.
        List<string> param = Util.GetParamList(button.parent.name);
        int idx = 0;
        int.TryParse(param[0], out idx);
        m_march_param.m_prepare_time = m_rally_time[idx];

        // The index is passed on so the view can move the highlight to the chosen row.
        AddParam(hash_param, "idx", idx);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("RallyTime", "action_close"), new Hashtable());
        yield break;
    }


    public IEnumerator action_set_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        map.Add("m_march_param", m_march_param);
        map.Add("type", m_march_param.m_march_type);
        map.Add("tile", m_map_tile_base);

        // MarchSelect opens before this window closes, and it receives the same tile object this
        // window holds.
        MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), map);

        MsgManager.Broadcast(MsgHelper.Action("RallyTime", "action_close"), null);
        yield break;
    }
}
