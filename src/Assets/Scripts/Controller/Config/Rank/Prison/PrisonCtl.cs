/*
 * Drives the prison window for one map tile. On open it takes the tile from the params, sends a
 * prison-info request and waits for it to finish. On a non-zero error code it deactivates the
 * window and renders nothing. Otherwise it passes the tile and the jail brief list from JailModel
 * to the view. Without "map_tile_base" no request or render happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrisonCtl : WindowBaseCtl
{
	private MapTileBase m_map_tile_base;

	private IEnumerator action_init(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_init(hash_param));
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		if (hash_param.ContainsKey("map_tile_base"))
		{
			m_map_tile_base = (MapTileBase)hash_param["map_tile_base"];
			MdNetParam mdnp = JailModel.RequestPrisonInfo(m_map_tile_base);
			// The coroutine waits for the request to complete before it checks the error code and
			// reads the list.
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp, true);
			if (err_code != 0)
			{
				Util.SetActive(base.gameObject, false);
				yield break;
			}
			List<JailBrief> jail_brief_list = JailModel.GetWorldMapPrisonBriefList();
			AddParam(hash_param, "jail_brief_list", jail_brief_list);
			AddParam(hash_param, "map_tile_base", m_map_tile_base);
			RenderView(hash_param);
		}
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}

	public IEnumerator action_close_btn(Hashtable hash_param)
	{
		// Closing goes through a broadcast to this plugin's action_close, with null params.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		RenderView(hash_param);
		yield break;
	}
}
