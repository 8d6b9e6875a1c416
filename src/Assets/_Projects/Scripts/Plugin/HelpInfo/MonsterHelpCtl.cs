/*
 * Opens a monster help window for the map position passed as "position_id". It resolves that id to
 * a tile and, when a base tile has city heart type 2, redirects to the tile named by
 * m_city_tile_id. If the result is not a monster or elite monster tile, it logs an error and
 * broadcasts a close. Otherwise it refreshes the tile's alliance relation and belong type and
 * hands the tile and position to the view through the map.
 */
using System.Collections;
using UnityEngine;

public class MonsterHelpCtl : WindowBaseCtl
{
	private Coord m_coord;
	private MapTileBase m_mtb;
	private int m_position_id;

	IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		// The caller must supply an int "position_id"; the cast throws if the key is missing or
		// holds another type.
		m_position_id = (int)hash_param["position_id"];
		m_coord = CityModel.IdToCoord(m_position_id);
		m_mtb = MapModel.GetTile(m_coord);

	    if (m_mtb.m_server_type == ServerType.BaseTileType)
	    {
	        // Only base tiles with heart type 2 are redirected, and only once; the type check
	        // below runs on the redirected tile.
	        if (m_mtb.m_city_heart_type == 2)
	        {
	            m_coord = CityModel.IdToCoord(m_mtb.m_city_tile_id);
                m_mtb = MapModel.GetTile(m_coord);
	        }
	    }
       
		if (m_mtb.m_server_type != ServerType.MonsterType && m_mtb.m_server_type != ServerType.EliteMonsterType)
		{
			Debug.LogError("the map_tile_base type is not the monster, type=" + m_mtb.m_tile_type);
			MsgManager.Broadcast(MsgHelper.Action("MonsterHelp", "action_close"), new Hashtable());
			yield break;
		}

	    // Relation and belong type are written into the tile before it is handed to the view, so
	    // the view reads up-to-date ownership.
	    m_mtb.m_alliance_relation = AllianceModel.GetAllianceRelation(m_mtb.m_alliance_id);
        MapModel.UpdateTileBelongType(ref m_mtb);
		AddParam(hash_param, "map_tile_base", m_mtb);
		AddParam(hash_param, "position_id", m_position_id);
		RenderView(hash_param);
		yield break;
	}//action_open

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
		yield break;
	}//action_close_btn
}//class MonsterHelpCtl
