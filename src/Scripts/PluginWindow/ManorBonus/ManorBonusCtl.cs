/*
 * Drives the manor bonus popup through coroutine actions. Opening with page_state 0 (the buff
 * page) copies the tile data into the render parameters, adds the occupation bonus list from
 * ManorModel and, when an alliance holds the tile, fetches that alliance's brief from the server
 * before rendering. Any failed request broadcasts action_close to this same plugin and stops
 * there. The tax buttons parse a level from their parent's name, send it, reload manor info and
 * render the new tax data. The tile data saved on open is read later by the location and player
 * icon actions, so those rely on a completed open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 采邑详情弹框控制器
/// </summary>
public class ManorBonusCtl : WindowBaseCtl
{
	/// <summary>
	/// Value of page_state that selects the buff page; ManorMainCtl sends 0 when it opens this
	/// window.
	/// </summary>
	private const int BUFF_PAGE = 0;
	/// <summary>
	/// Tile data kept from the last buff-page open; the location and player icon actions read it.
	/// </summary>
	private ManorTileNeedData m_map_tile_data;
	private bool m_open_from_al = false;
	/// <summary>
	/// Last tax level sent to the server, used to ignore clicks on the level already chosen.
	/// </summary>
	private int level;
	
	public ManorBonusCtl ()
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

		// Without page_state nothing extra is added and the view is rendered with the parameters
		// as given.
		if (hash_param.ContainsKey ("page_state")) {
			m_open_from_al = false;
			if (hash_param.ContainsKey ("open_from_al")) {
				m_open_from_al = (bool)hash_param ["open_from_al"];
			}
			int page_state = (int)hash_param ["page_state"];
			AddParam (hash_param, "page_state", page_state);
			if (page_state == BUFF_PAGE) {
				if (hash_param.ContainsKey ("map_tile_data")) {
					m_map_tile_data = (ManorTileNeedData)hash_param ["map_tile_data"];
					AddParam (hash_param, "map_tile_data", m_map_tile_data);
				}

				List<BuffInfoBrief> buff_info_list = ManorModel.GetOccupyBounds ();
				AddParam (hash_param, "buff_info_list", buff_info_list);

				AllianceBrief al_brief = new AllianceBrief ();
				// An alliance id of 0 means no alliance holds the tile; the empty AllianceBrief is
				// passed then, and the view shows its no-alliance state without reading it.
				if (m_map_tile_data.m_al_brief.m_id > 0) {
					MdNetParam mdnp = AllianceModel.RequestAllianceInfo (m_map_tile_data.m_al_brief.m_id);
					yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
					// On error the window closes itself rather than rendering without the
					// occupier's details.
					bool has_net_error = NetProtocol.GetErrCode (mdnp, true) != 0;
					if (!has_net_error) {
						al_brief = AllianceModel.GetOtherAllianceBrief ();
					} else {
						MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
							yield break;
					}
				}
				AddParam (hash_param, "al_brief", al_brief);
			}
		}

		RenderView (hash_param);
	}

	/// <summary>
	/// close action
	/// </summary>
	public override IEnumerator action_close (Hashtable hash_param)
	{
		yield return StartCoroutine (base.action_close (hash_param));
		RenderView (hash_param);
	}
	//关闭按钮
	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
		RenderView (hash_param);
		yield break;
	}

	public IEnumerator action_select_box_btn (Hashtable hash_param)
	{
		Transform click_btn = (Transform)hash_param ["button"];
		string btn_name = click_btn.parent.name;
		// The level is the part of the parent's name before the first underscore, e.g. a parent
		// named 2_item gives 2; a name that does not start with a number makes int.Parse throw.
		string temp = btn_name.Split ('_') [0];
		int cur_level = int.Parse (temp);
		if (level == cur_level) {
			yield break;
		}
		level = cur_level;
		MdNetParam md_param = ManorModel.RequestSetTax (level);		
		yield return StartCoroutine (NetProtocol.SyncRequest (md_param));

		int err_code = NetProtocol.GetErrCode (md_param, true);
		if (err_code == 0) {
			// Manor info is requested again after the tax change so GetTaxData returns the updated
			// values, which the view's view_select_box_btn reads from tex_data.
			MdNetParam mdnp = ManorModel.RequestManorInfo (2500600);
			yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));

			err_code = NetProtocol.GetErrCode (mdnp, true);
			if (err_code == 0) {
				TaxData tex_data = ManorModel.GetTaxData ();
				AddParam (hash_param, "tex_data", tex_data);
				RenderView (hash_param);
			} else {
				MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
					yield break;
			}
		} else {
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
			yield break;
		}
	}

	/// <summary>
	/// Same flow as action_select_box_btn: parse the level, set the tax, reload manor info, render.
	/// </summary>
	public IEnumerator action_set_tex_btn (Hashtable hash_param)
	{
		Transform click_btn = (Transform)hash_param ["button"];
		string btn_name = click_btn.parent.name;
		string temp = btn_name.Split ('_') [0];
		int cur_level = int.Parse (temp);
		if (level == cur_level) {
			yield break;
		}
		level = cur_level;
		MdNetParam md_param = ManorModel.RequestSetTax (level);		
		yield return StartCoroutine (NetProtocol.SyncRequest (md_param));
		int err_code = NetProtocol.GetErrCode (md_param, true);
		if (err_code == 0) {
			MdNetParam mdnp = ManorModel.RequestManorInfo (2500600);
			yield return StartCoroutine (NetProtocol.SyncRequest (mdnp));
			err_code = NetProtocol.GetErrCode (mdnp, true);
			if (err_code == 0) {
				TaxData tex_data = ManorModel.GetTaxData ();
				AddParam (hash_param, "tex_data", tex_data);
				RenderView (hash_param);
			} else {		
				MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
				yield break;
			}
		} else {
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_close"));
			yield break;
		}
	}

	/// <summary>
	/// 点击 国家位置信息
	/// </summary>
	public IEnumerator action_kingdom_location_desc (Hashtable hash_param)
	{
		// The coordinate comes from ManorModel for the fixed tile id, while the server id comes
		// from the saved tile owner.
		Coord player_coord = ManorModel.GetPlayerCoord(2500600);
		MdUtil.CloseAllWindow ();
		MdUtil.SwitchToWorldMap (m_map_tile_data.m_owner_data.m_sid, player_coord.m_x, player_coord.m_y);
		yield break;
	}

	public IEnumerator action_player_icon (Hashtable hash_param)
	{
		int uid = m_map_tile_data.m_owner_data.m_id;
		// A uid of 0 or less means the tile has no owner, so no player info window opens.
		if (uid > 0) {
			Hashtable param = new Hashtable ();
			param.Add ("player_id", uid);
			MsgManager.Broadcast (MsgHelper.Action ("PlayerInfo", "action_open"), param);
		}
		yield break;
	}
	
	/// <summary>
	/// 点击历代君王列表项
	/// </summary>
	public IEnumerator action__d_honor_brief_list_item (Hashtable hash_param)
	{	
		Transform button = (Transform)hash_param ["button"];
		// The player id is the first value Util.GetParamList takes from the clicked item's name;
		// the view is rendered even when no id was found.
		List<string> param_list = Util.GetParamList (button.name);		
		
		if (param_list.Count > 0) {
			int uid = int.Parse (param_list [0]); 
			if (uid > 0) {
				Hashtable param = new Hashtable ();
				param.Add ("player_id", uid);
				MsgManager.Broadcast (MsgHelper.Action ("PlayerInfo", "action_open"), param);
			}
		}
		
		RenderView (hash_param);
		yield break;
	}

	#endregion
	
}
