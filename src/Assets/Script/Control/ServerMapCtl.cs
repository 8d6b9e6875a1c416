/*
 * Scene controller for the server world map. Each lifecycle action renders the view; action_open
 * also starts the world_scene music and action_close stops it. Clicks on a block or a server are
 * turned into a map Coord for the view. action_init must run first because it sets m_cur_plugin
 * and m_trans, which the later actions' log lines read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ServerMapCtl : SceneBaseCtl
{
	
	public string m_plugin_path = "prefab/scene/WorldMap/";
	
	public static void Init()
	{
		MsgManager.AddListener("data:action_svr_list_load_done", 
			MsgHelper.Action("ServerMap", "action_svr_list_load_done"), false);
	}

	public override IEnumerator action_init(Hashtable map)
	{
		// The type name minus "Ctl", so this class gives "ServerMap".
		m_cur_plugin	= GetType().ToString().Replace("Ctl",string.Empty);
		m_trans = transform;
		Util.SetActive(m_trans, true);
		
		ClearParam(map);
		AddParam(map, "trans", m_trans);
		RenderView(map);
		
		yield return null;
	}
	
	public override IEnumerator action_uninit(Hashtable map)
	{
		Debug.LogWarning(m_trans.name + " action_uninit");
		
		RenderView(map);
		
		yield return null;
	}
	
	public override IEnumerator action_open(Hashtable map)
	{
		MusicManager.Play(Enum_Music.world_scene.ToString(), false, 0.05f, true);
		MusicManager.DynamicAddMusicVolume(Enum_Music.world_scene.ToString(), 0.05f, 1.0f);
		
		Debug.LogWarning(m_trans.name + " action_open");
		if(map.ContainsKey("cur_coord"))
		{
			AddParam(map, "cur_coord", map["cur_coord"]);
		}
		
		RenderView(map);
		
		yield return false;
	}
	
	public override IEnumerator action_close(Hashtable map)
	{
		MusicManager.Stop(Enum_Music.world_scene.ToString());
		Debug.LogWarning(m_trans.name + " action_close");
		
		RenderView(map);
		
		yield return null;
	}

	#region Specific Control
	public IEnumerator action_lake_update(Hashtable map)
	{
		RenderView(map);
		yield return false;
	}
	IEnumerator action_block_click(Hashtable map)
	{
		// At least one of "block" or "server" must be set; a missing Hashtable key reads as null.
		if(map["block"] == null && map["server"] == null)
		{
			Debug.LogError("click null object");
			yield break;
		}

		Coord coord = new Coord();
		
		if(map["block"] != null)
		{
			GameObject trans = (GameObject)map["block"];
			// The coordinate is parsed from the clicked block object's name.
			coord = MapBlockCreate.NameToCoord(trans.name);
		}
		
		// This is checked after the block, so when both are given the server's tile coordinate
		// wins.
		if(map["server"] != null)
		{
			int svr_id = (int)map["server"];

			coord = ServerModel.GetTileBySvrId(svr_id).m_tile_coord;
		}
		
		AddParam(map, "coord", coord);
		
		RenderView(map);
		
		yield return false;
	}
	
	IEnumerator action_svr_list_load_done(Hashtable map)
	{
		RenderView(map);
		
		yield return false;
	}
	#endregion

	#region RPC2 Control
	#endregion
}
