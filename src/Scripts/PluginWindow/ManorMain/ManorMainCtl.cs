/*
 * Controls the main manor window. Opening reads open_from_al and an optional sid, falling back to
 * the current map server id, then requests manor info for a fixed tile; on success it replaces the
 * parameters with the sid and that tile's data before rendering, and a failed request closes the
 * window instead. The remaining actions open other windows by broadcast, passing the stored tile
 * data or a page_state. Closing returns to the world map when the window was opened from the
 * alliance.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 采邑主界面控制器
/// </summary>
public class ManorMainCtl : WindowBaseCtl
{
	/// <summary>
	/// Set only after a successful open; the click actions read it, so they depend on open having
	/// completed.
	/// </summary>
	private ManorTileNeedData m_manor_tile_data;
	private bool m_open_from_al = false;
	private int m_sid = -1;
	public ManorMainCtl ()
	{
	}

	#region action

	/// <summary>
	/// init action
	/// </summary>
	private IEnumerator action_init (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_init (hash_param));
	}

	/// <summary>
	/// open action
	/// </summary>
	public override IEnumerator action_open (Hashtable hash_param)
	{

		yield return StartCoroutine (base.action_open (hash_param));

		m_open_from_al = false;
		if (hash_param.ContainsKey ("open_from_al")) {
			m_open_from_al = (bool)hash_param ["open_from_al"];
		}
		int m_sid = MapModel.GetMapSvrId ();
		if (hash_param.ContainsKey ("sid")) {
			m_sid = (int)hash_param ["sid"];
		}
		int tile_id = 2500600;
		MdNetParam mdnp = ManorModel.RequestManorInfo (tile_id,m_sid);
		yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
		int err_code = NetProtocol.GetErrCode (mdnp, true);
		if (err_code != 0) {
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
			yield break;
		} else {
			// Parameters are cleared first so the view receives only sid and manor_tile_data.
			ClearParam (hash_param);

			m_manor_tile_data = ManorModel.GetManorTileNeedData (tile_id);
			AddParam (hash_param, "sid", m_sid);
			AddParam (hash_param, "manor_tile_data", m_manor_tile_data);
			yield return new WaitForEndOfFrame ();

			RenderView (hash_param);
		}
	}

	/// <summary>
	/// close action
	/// </summary>
	public override IEnumerator action_close (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_close (hash_param));
		RenderView (hash_param);
		// When opened from the alliance, closing also closes all windows and moves the world map
		// to the fixed tile's coordinate on the player's own server.
		if (m_open_from_al) {
			Coord player_coord = Util.IntToCoord(2500600);
			MdUtil.CloseAllWindow();
			MdUtil.SwitchToWorldMap(UserData.GetServerId(), player_coord.m_x, player_coord.m_y, true, false);
		}

	}
	//关闭按钮
	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
		RenderView (hash_param);
		yield break;
	}

	/// <summary>
	/// 点击帮助图标
	/// </summary>
	public IEnumerator action_help_info_btn (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		param.Add ("src_type", (int)HelpInfoSrcType.NEW_MANOR);
		MsgManager.Broadcast (MsgHelper.Action ("HelpInfo", "action_open"), param);
		RenderView (hash_param);
		yield break;
	}

	public IEnumerator action_player_icon (Hashtable hash_param)
	{
		// An owner id of 0 or less means nobody owns the tile, so no profile opens.
		int uid = m_manor_tile_data.m_owner_data.m_id;
		if (uid > 0) {
			Hashtable param = new Hashtable ();
			param.Add ("player_id", uid);
			MsgManager.Broadcast (MsgHelper.Action ("PlayerInfo", "action_open"), param);
		}
		yield break;
	}

	public IEnumerator action_kingdom_location_desc (Hashtable hash_param)
	{
		Coord player_coord = m_manor_tile_data.m_player_coord;
		MdUtil.CloseAllWindow ();
		MdUtil.SwitchToWorldMap (m_manor_tile_data.m_owner_data.m_sid, player_coord.m_x, player_coord.m_y);
		yield break;
	}

	
	public IEnumerator action_manor_rank_item (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		param.Add ("map_tile_data", m_manor_tile_data);
		MsgManager.Broadcast (MsgHelper.Action ("ManorRank", "action_open"),param);
		yield break;
	}
	
	public IEnumerator action_manor_bonus_item (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		param.Add ("map_tile_data", m_manor_tile_data);
		// page_state 0 selects the buff page in ManorBonusCtl, which also needs map_tile_data
		// there.
		param.Add ("page_state", 0);
		MsgManager.Broadcast (MsgHelper.Action ("ManorBonus", "action_open"),param);
		yield break;
	}
	
	public IEnumerator action_manor_loyola_item (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		// ManorTitle receives 1 here and 2 from the traitor item, with no tile data in either
		// case.
		param.Add ("page_state", 1);
		MsgManager.Broadcast (MsgHelper.Action ("ManorTitle", "action_open"),param);
		yield break;
	}
	public IEnumerator action_manor_traitor_item (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		param.Add ("page_state", 2);
		MsgManager.Broadcast (MsgHelper.Action ("ManorTitle", "action_open"),param);
		yield break;
	}

	public IEnumerator action_tax_item (Hashtable hash_param)
	{
		Hashtable param = new Hashtable ();
		param.Add ("map_tile_data", m_manor_tile_data);
		MsgManager.Broadcast (MsgHelper.Action ("ManorTax", "action_open"),param);
		yield break;
	}
	#endregion
	
	
}
