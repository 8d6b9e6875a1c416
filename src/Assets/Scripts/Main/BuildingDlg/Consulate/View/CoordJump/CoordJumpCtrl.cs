/*
 * Controls a window that either jumps to a world-map position given as x, y and server k, or opens
 * another server's map. action_open defaults status to 0 when it is absent and adds the city's
 * current coordinate before RenderView, and the view uses status to pick the page. The jump
 * handlers parse strings from hash_param and remember them in CoordJumpModel for the next opening.
 * They close the window by broadcasting action_close only when the map switch succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CoordJumpCtl : WindowBaseCtl {
	public CoordJumpCtl() {
	}

	IEnumerator action_init(Hashtable hash_param) {
		yield return StartCoroutine(base.action_init(hash_param));
		yield break;
	}

	public override IEnumerator action_open(Hashtable hash_param) {
		yield return StartCoroutine(base.action_open(hash_param));

		//做页面处理前的数据处理
		int status = 0;
		if (hash_param.Contains ("status")) {
			// When present, status must be a boxed int; 0 opens the world-map page and 1 opens the
			// server-map page in the view.
			status = (int)hash_param ["status"];
		}
        Coord cur_coord = CityModel.GetCurrCoord();
        AddParam(hash_param, "cur_coord", cur_coord);
		AddParam (hash_param, "status", status);

		RenderView (hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param) {
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView (hash_param);
	}

	public IEnumerator action_kindom_cancel_btn(Hashtable hash_param) {
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}

	public IEnumerator action_kindom_jump_btn(Hashtable hash_param) {
		string x_str = (string)hash_param ["kindom_x_desc"];
		string y_str = (string)hash_param ["kindom_y_desc"];
		string k_str = (string)hash_param ["kindom_k_desc"];
		int x ,y ,k;
		// A failed parse leaves 0, so empty or non-numeric input is passed on as 0.
		int.TryParse (x_str, out x);
		int.TryParse (y_str, out y);
        int.TryParse (k_str, out k);
        
        Coord cur_coord = CityModel.GetCurrCoord();
		// Values are remembered only when they differ from the current city position or server.
		// Entering exactly the current spot leaves whatever CoordJumpModel held before.
		if (x != cur_coord.m_x || y != cur_coord.m_y || k != UserData.GetServerId()) {
			CoordJumpModel.m_kindom_x = x;
			CoordJumpModel.m_kindom_y = y;
			CoordJumpModel.m_kindom_k = k;
		}
		if (MdUtil.SwitchToWorldMap (k, x, y, true, false)) {
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		} else {
			// -1 means no remembered k, so the next opening falls back to the player's server id
			// while keeping the stored x and y.
			CoordJumpModel.m_kindom_k = -1;
		}

		yield break;
	}

	public IEnumerator action_close_btn(Hashtable hash_param) {
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}

	public IEnumerator action_server_cancel_btn(Hashtable hash_param) {
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		yield break;
	}

	public IEnumerator action_server_jump_btn(Hashtable hash_param) {
		string k_str = (string)hash_param ["server_k_desc"];
		int k;
		int.TryParse (k_str, out k);
		// On success the server is remembered, the ServerMap plugin gets action_block_click with a
		// null block and the chosen server, and only then does the window close. On failure the
		// stored k is reset to -1.
		if(MdUtil.SwitchToServerMap (k)){
			CoordJumpModel.m_server_k = k;
			Hashtable map_param = new Hashtable ();
			map_param.Add ("block", null);
			map_param.Add ("server", k);
			MsgManager.Broadcast (MsgHelper.Action ("ServerMap", "action_block_click"), map_param);
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"), null);
		} else {
			CoordJumpModel.m_server_k = -1;
		}

		yield break;
	}

	bool CheckInputEmpty(string input){
		return string.IsNullOrEmpty (input);
	}
}
