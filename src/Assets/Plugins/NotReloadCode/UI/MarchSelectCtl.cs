/*
 * Drives a multi-page march-setup window: it picks a dragon, a knight, troops and, for some march
 * types, resources, validates the choice against tile, reinforce, transport, distance and
 * protection limits, then sends the march request. action_open fixes the march type, clones the
 * target tile, derives reinforce capacity and builds the ordered page list that next/back buttons
 * walk through via cur_tab. Page actions and button actions share m_march_param and
 * m_map_tile_base, whose limits UpdateTileBase rewrites per march type. Data-update messages
 * registered in Init re-render the open window, but are ignored while m_wait_request marks a march
 * request in flight.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MarchSelectCtl: WindowBaseCtl
{
	/// <summary>
	/// Each value is the name of an action method on this controller, so a page is shown by
	/// broadcasting "MarchSelect" plus the page string.
	/// </summary>
	public static class PAGE_TYPE
	{
		public static string SELECT_HERO = "action_select_hero_page";
		public static string SELECT_TROOPS = "action_select_troops_page";
		public static string SELECT_RESOURCE = "action_select_resources_page";
	}

	//数据
	private int cur_tab;
	/// <summary>
	/// Selection being built across all pages; its target, type, troops, resources, dragon flag,
	/// knight id and reinforce figures are sent as-is by MarchSelectModel.RequestMarch.
	/// </summary>
	private MarchSelectParam m_march_param = new MarchSelectParam();
	/// <summary>
	/// Ordered page action names for the current march type, filled by InitSelectMap; cur_tab
	/// indexes into it.
	/// </summary>
	private List<string> m_select_tab_map = new List<string>();
	/// <summary>
	/// Per-window copy of the target tile whose knight, dragon and troop limits are read by every
	/// check and overwritten by UpdateTileBase.
	/// </summary>
	private MapTileBase m_map_tile_base = new MapTileBase();

	/// <summary>
	/// When non-empty, this message is broadcast with m_hash after a successful march instead of
	/// closing other map windows.
	/// </summary>
	private string m_call_back = string.Empty;
	private Hashtable m_hash = new Hashtable();
	/// <summary>
	/// True only while action_next_btn_callback awaits the march request; all data-refresh actions
	/// return early while it is set.
	/// </summary>
	private bool m_wait_request = false;

	/// <summary>
	/// Snapshot of the own dragon's status; CanUseDragon accepts only status 0, and other values
	/// choose the error shown in action_select_dragon_btn.
	/// </summary>
	private int m_dragon_status;
	/// <summary>
	/// -1 means no knight chosen; AddKnightParam fills it with the first unassigned knight when one
	/// exists.
	/// </summary>
	private int m_cur_select_knight_id = -1;
	private bool m_is_self_dragon_unlock = false;
	/// <summary>
	/// Makes action_open read dragon state only on the first open of a session, so reopening via
	/// action_boost_callback keeps the snapshot; action_close clears it.
	/// </summary>
	private bool m_is_open_again = false;

	//use when king select throne
	private int m_target_uid = 0;
	/// <summary>
	/// Detail of the player named by "uid" in action_open, or an empty PlayerDetail when no uid was
	/// given.
	/// </summary>
	private PlayerDetail m_player_detail = new PlayerDetail();
	/// <summary>
	/// Reinforce capacity and current fill; the free room (limit minus num) is what every
	/// GetTroopsLimit call receives.
	/// </summary>
	private int m_reinforce_limit = 0;
	private int m_reinforce_num = 0;
	/// <summary>
	/// Remaining reinforce queue slots; action_next_btn_callback rejects types 3 and 16 when this
	/// is 0 or less.
	/// </summary>
	private int m_reinforce_queue_limit = 0;

	/// <summary>
	/// These three throttle reinforce refreshes: m_has_init marks an open window, m_is_requesting
	/// an in-flight manor request, m_last_request_time when the last one ended.
	/// </summary>
	private bool m_has_init = false;
	private bool m_is_requesting = false;
	private long m_last_request_time = 0;

	public MarchSelectCtl():base()
	{
	}

	/// <summary>
	/// Registers global data-update listeners that route city, throne, knight and player updates to
	/// this plugin's refresh actions; must run before those updates should reach the window.
	/// </summary>
	public static void Init()
	{
		MsgManager.AddListener("data:action_svr_city_list_update", MsgHelper.Action("MarchSelect", "action_refresh_troop_status"), false);
		MsgManager.AddListener("data:action_svr_throne_detail_info_update", MsgHelper.Action("MarchSelect", "action_refresh_reinforce_num"), false);
		MsgManager.AddListener("data:action_svr_knight_list_update", MsgHelper.Action("MarchSelect", "action_refresh_knight_status"), false);
		MsgManager.AddListener("data:action_svr_player_update", MsgHelper.Action("MarchSelect", "action_refresh_dragon_status"), false);
	}

	/// <summary>
	/// Entry point for every open, including the reopen from action_boost_callback, which passes
	/// back the tile, type, callback and current m_march_param so earlier choices survive.
	/// </summary>
	public override IEnumerator action_open(Hashtable map)
	{
		// With a target uid the player's detail is fetched synchronously first; a nonzero error
		// code closes the window before anything else is set up.
		if (map.ContainsKey("uid"))
		{
			m_target_uid = (int)map["uid"];

			MdNetParam mdnp = PlayerModel.RequestPlayerDetail(m_target_uid);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

			int err_code = NetProtocol.GetErrCode(mdnp, true);
			if (err_code != 0)
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
				yield break;
			}

			m_player_detail = PlayerModel.GetOtherPlayerDetail();
		}
		else
		{
			m_target_uid = 0;
			m_player_detail = new PlayerDetail();
		}

		if (map.ContainsKey("tile"))
		{
			//Need use Clone, so we can prevent the situation that player open more than one window, we will peer the window which will show with the newsest data when we reopen this window
			m_map_tile_base = ((MapTileBase)map["tile"]).GetClone();
		}
		else if (map.ContainsKey("pos"))
		{
			// A "pos" city id is turned into a coordinate and the matching map tile is cloned,
			// like the "tile" branch.
			m_map_tile_base = MapModel.GetTile(CityModel.IdToCoord((int)map["pos"])).GetClone();
		}

		// Without a march type the open stops here, before rendering.
		if (!map.ContainsKey("type"))
		{
			Debug.LogError("have no march type");
			yield break;
		}

		// Caller-supplied follow-up message and its payload, used after a successful march;
		// otherwise both are reset so a previous open's callback is not reused.
		if (map.ContainsKey("m_call_back"))
		{
			m_call_back = (string)map["m_call_back"];
			m_hash = (Hashtable)map["m_hash"];
		}
		else
		{
			m_call_back = string.Empty;
			m_hash = new Hashtable();
		}

		// A passed-in param keeps its troops, resources and target; a fresh one starts with empty
		// lists, the tile's coordinate and the given type.
		if (map.ContainsKey("m_march_param"))
		{
			m_march_param = (MarchSelectParam)map["m_march_param"];
		}
		else
		{
			m_march_param = new MarchSelectParam(false);
			m_march_param.m_troop_list = new List<TroopSize>();
			m_march_param.m_resource_list = new List<Resource>();
			m_march_param.m_target_coord = m_map_tile_base.m_tile_coord;
			m_march_param.m_march_type = (int)map["type"];
		}

		// Works out reinforce capacity per march type. Example for type 3: a limit of 10000 with
		// 10000 already reinforced leaves 0 free room, so error 10163 is shown and the window
		// closes.
		if (m_march_param.m_march_type == 3)
		{
			if (m_target_uid > 0)
			{
				// Queue slots left are the target player's queue limit minus its queued count.
				m_reinforce_queue_limit = m_player_detail.m_reinforce_queue_limit - m_player_detail.m_reinforce_queue_num;
				m_reinforce_limit = m_player_detail.m_reinforce_limit;
				m_reinforce_num = m_player_detail.m_reinfoce_num;
				m_march_param.m_reinforce_limit = m_reinforce_limit;
				m_march_param.m_reinforce_num = m_reinforce_num;
			}
			else
			{
				// Without a uid the tile supplies the queue limit and capacity; m_player_detail is
				// the empty detail set above at this point.
				m_reinforce_queue_limit = m_map_tile_base.m_reinforce_queue_limit - m_player_detail.m_reinforce_queue_num;
				m_reinforce_limit = m_map_tile_base.m_reinforce_limit;
				m_reinforce_num = m_map_tile_base.m_reinforce_num;
				m_march_param.m_reinforce_limit = m_reinforce_limit;
				m_march_param.m_reinforce_num = m_reinforce_num;
			}

			if ((m_reinforce_limit - m_reinforce_num) <= 0)
			{
				SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
				yield break;
			}
		}
		else if (m_march_param.m_march_type == 16)
		{
			// Throne reinforce figures come from MarchSelectModel; the flag tells it whether a
			// tile was passed in.
			m_reinforce_limit = MarchSelectModel.GetThroneReinforceLimit((map.ContainsKey("tile")));
            m_march_param.m_reinforce_limit = m_reinforce_limit;
			m_reinforce_num = MarchSelectModel.GetThroneReinforceNum((map.ContainsKey("tile")));
			m_march_param.m_reinforce_num = m_reinforce_num;
			m_reinforce_queue_limit = ManorModel.GetThroneReinforceQueueLimit();

			if ((m_reinforce_limit - m_reinforce_num) <= 0)
			{
				SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
				yield break;
			}
		}
		else if (m_march_param.m_march_type == 8)
		{
			// Type 8 takes its capacity from values the caller put in the map and always allows
			// one queue slot.
			m_reinforce_limit = (int)map["rally_attack_reinforce_limit"];
            m_march_param.m_reinforce_limit = m_reinforce_limit;
			m_reinforce_num = (int)map["rally_attack_reinforce_num"];
			m_march_param.m_reinforce_num = m_reinforce_num;
			m_reinforce_queue_limit = 1;
		}
		else
		{
			// All other types get a limit of -1 and no reinforcements, so GetTroopsLimit is called
			// with -1 as free room.
			m_reinforce_limit = -1;
            m_march_param.m_reinforce_limit = m_reinforce_limit;
			m_reinforce_num = 0;
			m_march_param.m_reinforce_num = m_reinforce_num;
			m_reinforce_queue_limit = 0;
		}

		// The dragon snapshot is taken once per session and also handed to the view.
		if (!m_is_open_again)
		{
			m_is_open_again = true;
			m_dragon_status = DragonModel.GetSelfDragonStatus();
			m_is_self_dragon_unlock = DragonModel.IsSelfDragonUnlock();
			AddParam(map, "dragon_status", m_dragon_status);
			AddParam(map, "is_self_dragon_unlock", m_is_self_dragon_unlock);
		}

		// Page list and position are rebuilt from the march type on every open, so reopening
		// always starts at the first page.
		m_select_tab_map.Clear();
		cur_tab = 0;
		InitSelectMap();

		//fix UI
		has_quick_select = false;

		// Marks the window open, which the reinforce refresh throttle and its callbacks require.
		m_has_init = true;
		AddParam(map, "first_page", getFirstPage());
		RenderView(map);
	}

	/// <summary>
	/// Closing goes through a broadcast so the plugin's own action_close handler runs.
	/// </summary>
	private IEnumerator action_close_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		yield break;
	}

	/// <summary>
	/// Resets knight choice, open-session flag and refresh-throttle state so the next open starts
	/// clean.
	/// </summary>
	private IEnumerator action_close(Hashtable map)
	{
		m_cur_select_knight_id = -1;
		m_is_open_again = false;
		m_has_init = false;
		m_is_requesting = false;
		m_last_request_time = 0;
		//render
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Clears the dragon only when the tile allows a dragon and the dragon is usable, then re-sends
	/// the troop cap, which depends on the dragon flag.
	/// </summary>
	private IEnumerator action_unselect_dragon_btn(Hashtable hash_param)
	{
		if (m_map_tile_base.m_dragon_limit.m_select_type != 2 && CanUseDragon())
		{
			m_march_param.m_has_dragon = false;
		}

		AddParam(hash_param, "march_param", m_march_param);
		AddDraginParam(ref hash_param);
		AddParam(hash_param, "max_troop_num", MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num));

		// For a king on march type 16 the view also receives a callback so knight status can be
		// recomputed after the dragon change.
		if (ManorModel.IsKing(UserData.GetUserId(), true) && m_march_param.m_march_type == 16)
		{
			AddParam(hash_param, "unselect_dragon_callback", MsgHelper.Action(m_cur_plugin, "action_unselect_dragon_callback"));
		}

		//Render
		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Recomputes knight status after the dragon change, since AddKnightParam depends on
	/// m_has_dragon for a king on type 16.
	/// </summary>
	private IEnumerator action_unselect_dragon_callback(Hashtable hash_param)
	{	
		AddKnightParam(ref hash_param);

		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_dragon_info_detail_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action("HeroBuff", "action_open"), null);
		yield break;
	}

	/// <summary>
	/// Selecting a dragon needs the tile to allow one and CanUseDragon; otherwise an error matching
	/// m_dragon_status is shown and nothing else changes.
	/// </summary>
	private IEnumerator action_select_dragon_btn(Hashtable hash_param)
	{
		if(m_map_tile_base.m_dragon_limit.m_select_type != 2)
		{
			if(CanUseDragon())
			{
				m_march_param.m_has_dragon = true;
			}
			else
			{
				if (m_dragon_status == 1)
				{
					SetErrorWindow(DocmData.GetErrorDesc(10225), 0);
				}
				else if(m_dragon_status == 2)
				{
					SetErrorWindow(DocmData.GetErrorDesc(10227), 0);
				}
				else if(m_dragon_status == 3 ||
					m_dragon_status == 4 ||
					m_dragon_status == 5)
				{
					SetErrorWindow(DocmData.GetErrorDesc(10226), 0);
				}
				else
				{
					SetErrorWindow(DocmData.GetErrorDesc(10228), 0);
				}

				yield break;
			}
		}

		// Sent to the view on success, or when the tile forbids dragons (select type 2), in which
		// case the flag stays as it was.
		AddParam(hash_param, "march_param", m_march_param);
		AddDraginParam(ref hash_param);
		AddParam(hash_param, "max_troop_num", MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num));

		if (ManorModel.IsKing(UserData.GetUserId(), true) && m_march_param.m_march_type == 16)
		{
			AddParam(hash_param, "select_dragon_callback", MsgHelper.Action(m_cur_plugin, "action_select_dragon_callback"));
		}

		//Render
		RenderView(hash_param);
	}

	private IEnumerator action_select_dragon_callback(Hashtable hash_param)
	{
		AddKnightParam(ref hash_param);

		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Opens the knight-exp window for the currently chosen knight; its upgrade callback comes back
	/// to action_knight_upgrade_callback to refresh knight data.
	/// </summary>
	private IEnumerator action_add_exp_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("knight_id", m_cur_select_knight_id);
		param.Add("upgrade_callback", MsgHelper.Action(m_cur_plugin, "action_knight_upgrade_callback"));

		MsgManager.Broadcast(MsgHelper.Action("KnightExp", "action_open"), param);

		//Render
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_knight_upgrade_callback(Hashtable hash_param)
	{	
		AddKnightParam(ref hash_param);

		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Opens the knight-call window; a new knight comes back through action_call_knight_callback.
	/// </summary>
	private IEnumerator action_knight_call_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("call_knight_callback", MsgHelper.Action(m_cur_plugin, "action_call_knight_callback"));

		MsgManager.Broadcast(MsgHelper.Action("KnightCall", "action_open"), param);

		//Render
		RenderView(hash_param);
		yield break;
	}

	private IEnumerator action_call_knight_callback(Hashtable hash_param)
	{	
		AddKnightParam(ref hash_param);

		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Opens the knight picker with the current choice; the picked id returns through
	/// action_select_knight_callback.
	/// </summary>
	private IEnumerator action_select_knight_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("select_knight_id", m_cur_select_knight_id);
		param.Add("select_knight_callback", MsgHelper.Action(m_cur_plugin, "action_select_knight_callback"));

		MsgManager.Broadcast(MsgHelper.Action("KnightSelect", "action_open"), param);
		yield break;
	}

	/// <summary>
	/// Stores the picked knight id only when one was returned, then rebuilds knight parameters,
	/// which also copies the id into m_march_param.
	/// </summary>
	private IEnumerator action_select_knight_callback(Hashtable hash_param)
	{
		if (hash_param.ContainsKey("knight_id"))
		{
			m_cur_select_knight_id = (int)hash_param["knight_id"];
		}

		AddKnightParam(ref hash_param);

		RenderView(hash_param);
		yield break;
	}

	/// <summary>
	/// Gives the view the dragon status snapshot and the tile's dragon select type so it can show
	/// the dragon slot state.
	/// </summary>
	private void AddDraginParam(ref Hashtable hash_param)
	{
		AddParam(hash_param, "dragon_status", m_dragon_status);
		int dragon_limit = m_map_tile_base.m_dragon_limit.m_select_type;
		AddParam(hash_param, "dragon_limit", dragon_limit);
	}

	/// <summary>
	/// Works out which knight state the view shows and syncs m_march_param.m_knight_id. Status 0:
	/// an unassigned knight exists (the first is auto-picked if none chosen); 2: only assigned
	/// knights; 1: no knights; 3 and 4 only apply to a king on type 16 without a dragon.
	/// </summary>
	private void AddKnightParam(ref Hashtable hash_param)
	{
		// A tile that forbids knights (select type 2) forces no knight and sends no status at all.
		if (m_map_tile_base.m_knight_limit.m_select_type == 2)
		{
			m_march_param.m_knight_id = -1;
			return;
		}

		List<KnightDetail> unassign_knight_list = KnightModel.GetUnAssignKnightList();
		List<KnightDetail> assign_knight_list = KnightModel.GetAssignKnightList();
		int knight_select_status;
		if (!ManorModel.IsKing(UserData.GetUserId(), true))
		{
			if (unassign_knight_list.Count > 0)
			{
				knight_select_status = 0;
				if (m_cur_select_knight_id == -1)
				{
					m_cur_select_knight_id = unassign_knight_list[0].m_id;
				}

				if (m_cur_select_knight_id != -1)
				{
					KnightDetail detail;
					detail = KnightModel.GetKnightDetail(m_cur_select_knight_id);
					AddParam(hash_param, "knight_detail", detail);
				}
			}
			else if (assign_knight_list.Count > 0)
			{
				knight_select_status = 2;
			}
			else
			{
				knight_select_status = 1;
			}

		}//king
		else
		{
			// A king marching type 16 without a dragon gets status 3 and no knight; 1 if the king
			// owns no knights; 4 when any action of type 42 is listed for relation 0, which
			// overrides both.
			if (m_march_param.m_has_dragon == false && m_march_param.m_march_type == 16)
			{
				knight_select_status = 3;

				if (unassign_knight_list.Count <= 0 && assign_knight_list.Count <= 0)
				{
					knight_select_status = 1;
				}

				foreach (ActionDetail current in ActionModel.GetActionDetailListByRelation(0))
				{
					if (current.m_action_type == 42)
					{
						knight_select_status = 4;
						break;
					}
				}

				m_cur_select_knight_id = -1;
			}
			else
			{
				if (unassign_knight_list.Count > 0)
				{
					knight_select_status = 0;
					if (m_cur_select_knight_id == -1)
					{
						m_cur_select_knight_id = unassign_knight_list[0].m_id;
					}

					if (m_cur_select_knight_id != -1)
					{
						KnightDetail detail;
						detail = KnightModel.GetKnightDetail(m_cur_select_knight_id);
						AddParam(hash_param, "knight_detail", detail);
					}
				}
				else if (assign_knight_list.Count > 0)
				{
					knight_select_status = 2;
				}
				else
				{
					knight_select_status = 1;
				}
			}
		}

		// Final knight id is copied into the march param, so the request always carries the value
		// shown here.
		AddParam(hash_param, "knight_select_status", knight_select_status);
		m_march_param.m_knight_id = m_cur_select_knight_id;
	}

	/// <summary>
	/// Returns true only when the chosen troop count passes every capacity check; each failure
	/// shows its own error and returns false.
	/// </summary>
	private bool HasOverTroopLimit()
	{
		// Cap depends on the dragon flag and free reinforce room, e.g. limit 10000 and 7500
		// reinforced gives free room 2500.
		long troops_limit = MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num);
		int troops_num = GetTroopsNum();

		//CHECK UPPER LIMIT 
		if (m_march_param.m_march_type == 16|| m_march_param.m_march_type == 8) 
		{
			// For types 16 and 8 the total of buff 110 is compared with the cap; exceeding it
			// blocks the march with error 10163.
			long upperLimit = BuffModel.GetTotalBuff(110, true);

			if (upperLimit > troops_limit) 
			{
				SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
				return false;
			}
		}

		// Zero troops and troops below the tile's lower limit are rejected before the cap checks.
		if (troops_num == 0)
		{
			SetErrorWindow(DocmData.GetErrorDesc(10173), 0);
			return false;
		}

		if (troops_num < m_map_tile_base.m_troop_limit.m_lower_limit_num)
		{
			SetErrorWindow(DocmData.GetErrorDesc(20010), 0);
			return false;
		}

		if (troops_limit == 0)
		{
			SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
			return false;
		}

		// Too many troops: if the player owns a buff-110 item not yet at its maximum, the
		// march-effect window opens instead of an error; otherwise the error depends on whether
		// the function-6 building is below the game's max level.
		if (troops_num > troops_limit)
		{
			List<Item> itemList = ItemModel.GetItemsByFunction(110,false,false);

			if (itemList.Count > 0 && !MarchSelectModel.HasUseMaxBuffItem(110))
			{
				Hashtable param = new Hashtable();
				param.Add("status", 1);
				MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), param);
				return false;
			}

			
			if (BuildingModel.GetMaxLevelByFunction(6) < BuildingModel.GetGameMaxLvByFunction(6))
			{
				SetErrorWindow(DocmData.GetErrorDesc(10118), 0);//军队容量不足，需要升级要塞
				return false;
			}
			else
			{
				SetErrorWindow(DocmData.GetErrorDesc(10108), 0);//增加要塞建设点
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// On the last page it runs pre-checks that may prompt the player before handing off to
	/// action_next_btn_callback; on earlier pages it hands off at once.
	/// </summary>
	private IEnumerator action_next_btn(Hashtable map)
	{
		if (getCurPage() == getLastPage())
		{
			// Troop count is only required when the tile does not skip troop selection (select
			// type 2).
			if (m_map_tile_base.m_troop_limit.m_select_type != 2 && GetTroopsNum() <= 0)
			{
				SetErrorWindow(DocmData.GetErrorDesc(10028), 0);
				yield break;
			}

			//KING
			List<KnightDetail> unassign_knight_list = KnightModel.GetUnAssignKnightList();
			List<KnightDetail> assign_knight_list = KnightModel.GetAssignKnightList();
			// A king on type 16 without a dragon and without any knight skips the dragon prompt
			// and goes straight to the final checks.
			if(ManorModel.IsKing(UserData.GetUserId(), true) && m_march_param.m_has_dragon == false && m_march_param.m_march_type == 16)
			{
				if(unassign_knight_list.Count <= 0 && assign_knight_list.Count <= 0)
				{
					MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_next_btn_callback"), new Hashtable());
					yield break;
				}
			}

			// When the dragon is optional here (select type 1), usable and not chosen, and the
			// type is not 4, a prompt offers it: right button selects the dragon, left proceeds
			// without it.
			if(m_march_param.m_march_type != 4 && m_map_tile_base.m_dragon_limit.m_select_type == 1 && m_march_param.m_has_dragon == false && CanUseDragon())
			{
				Hashtable err_param = new Hashtable();
				err_param.Add("title", DocmData.GetLabel(33174));
				err_param.Add("content", DocmData.GetLabel(33198));
				err_param.Add("button_num", 2);
				err_param.Add("left_btn_lb", DocmData.GetLabel(33220));
				err_param.Add("right_btn_lb", DocmData.GetLabel(33221));
				err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_select_dragon_btn"));
				err_param.Add("left_callback", MsgHelper.Action(m_cur_plugin, "action_next_btn_callback"));

				MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
				yield break;
			}

			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_next_btn_callback"), new Hashtable());
			yield break;
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_next_btn_callback"), new Hashtable());
			yield break;
		}

	}

	/// <summary>
	/// Last page: validates per march type, then global limits, then sends the march. Earlier
	/// pages: checks the current page and advances.
	/// </summary>
	private IEnumerator action_next_btn_callback(Hashtable map)
	{
		if (getCurPage() == getLastPage())
		{
			//CHECK DRAGON
			switch (m_march_param.m_march_type)
			{
				// Types 7 and 15 need a dragon when the tile makes it mandatory (select type 0),
				// then pass the troop checks.
				case 7:
				case 15:
					//如果地块有要求著需要  驻守的时候  必须要选择龙
					if (m_map_tile_base.m_dragon_limit.m_select_type == 0 && m_march_param.m_has_dragon == false)
                    {
						SetErrorWindow(DocmData.GetErrorDesc(10111), 0);
						yield break;
					}

					if(!HasOverTroopLimit())
					{
						yield break;
					}
					
					break;
				case 9:
					if (m_map_tile_base.m_dragon_limit.m_select_type == 0 && m_march_param.m_has_dragon == false)
					{
						SetErrorWindow(DocmData.GetErrorDesc(10111), 0);
						yield break;
					}
					break;
				// Reinforce types also need a free queue slot after the troop checks.
				case 16:
				case 3:
					if(!HasOverTroopLimit())
					{
						yield break;
					}
					if(m_reinforce_queue_limit <= 0)
					{
						SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
						yield break;
					}
					break;
				case 8:
					if (!HasOverTroopLimit())
					{
						yield break;
					}

					// Rally joins are further capped by the rally's own reinforce limit for this
					// side and action; the limit is included in the error text.
					int max_num = RallyWarModel.GetRallyReinforceLimit(m_march_param.m_side, m_march_param.m_rally_action_id);
					if (GetTroopsNum() > max_num)
					{
						SetErrorWindow(DocmData.GetErrorDesc(10163, max_num.ToString()), 0);
						yield break;
					}
					break;
				case 4:
				case 0:
				case 14:
					//CHECK TROOPLIMIT
					if(!HasOverTroopLimit())
					{
						yield break;
					}

					//CHECK occupy LOAD
					long load = MarchSelectModel.GetLoadNum(m_march_param.m_troop_list,m_march_param.m_has_dragon);
					int rate = 1;//单位兑换率
					if (m_map_tile_base.m_tile_type == 106)
					{
						int tempRate = GameData.GetBasicFactor(144);
						rate = tempRate != 0 ? tempRate : rate;
					}

					m_march_param.m_occupy_load_value = load / rate;

					break;

				case 2:
					if(!HasOverTroopLimit())
					{
						yield break;
					}
					//长途运输消耗运力 因为在选择资源界面每次点击都会有网络请求， 所以就算报错也可以更新
					//CHECK TRANSPORT LIMIT
					bool is_market_limit = false;
					long resource_limit = MarchSelectModel.GetLoadNum(m_march_param.m_troop_list,m_march_param.m_has_dragon);
					int market_limit = MarketplaceModel.GetMarketplaceBrief().m_transport_limit;

					if(market_limit == 0)
					{
						//大地行军车未制造
						SetErrorWindow(DocmData.GetErrorDesc(10115), 0);
						yield break;

					}

					// Example: load 80000 and market limit 50000 give a 50000 cap flagged as
					// market-limited, so 60000 selected shows error 10115; load 30000 with 40000
					// selected shows 10005 instead.
					if (resource_limit >= market_limit)
					{
						is_market_limit = true;
						resource_limit = market_limit;
					}

					long selected_resource_num = GetSelectedResourceNum();
					if(selected_resource_num > resource_limit)
					{
						if(is_market_limit)
						{
							SetErrorWindow(DocmData.GetErrorDesc(10115), 0);//大地行军车不足
						}
						else
						{
							SetErrorWindow(DocmData.GetErrorDesc(10005), 0);
						}

						yield break;
					}
					else if(selected_resource_num <= 0)
					{
						SetErrorWindow(DocmData.GetErrorDesc(10114), 0);
						yield break;
					}
					break;
			}

			// After the per-type checks, every march also fails when the march size limit is
			// reached, with the error depending on the function-6 building level.
			if (MarchSelectModel.HasReachMarchSizeLimit())
			{
				if (BuildingModel.GetMaxLevelByFunction(6) < BuildingModel.GetGameMaxLvByFunction(6))
				{
					SetErrorWindow(DocmData.GetErrorDesc(10004), 0);//军队容量不足，需要升级要塞
					yield break;
				}
				else
				{
					SetErrorWindow(DocmData.GetErrorDesc(10107), 0);//增加要塞建设点
					yield break;
				}
			}

			//max march distance
			int max_march_distance = GameData.GetBasicFactor(81); ;
            // Buff 188 is read in hundredths of a percent. Example: factor 100 with buff 2500
            // gives round(100 × 1.25) = 125; a distance of 125.2 rounds up to 126 and is rejected.
            max_march_distance = Mathf.RoundToInt(max_march_distance * (1 + BuffModel.GetTotalBuff(188, true) / 10000f));
			int distace = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), m_march_param.m_target_coord));
			if(max_march_distance < distace)
			{
				SetErrorWindow(DocmData.GetErrorDesc(10185), 0);
				yield break;
			}

			//check knight
			if(!CheckKnightSelect())
			{
				yield break;
			}

			// These types are blocked during newbie protection and, during peace time, need
			// confirmation; confirming continues in action_broke_peace_time.
			if(m_march_param.m_march_type == 0 ||
				m_march_param.m_march_type == 7 ||
				m_march_param.m_march_type == 3 ||
				m_march_param.m_march_type == 8 ||
				m_march_param.m_march_type == 14 ||
				m_march_param.m_march_type == 15 ||
				m_march_param.m_march_type == 16)
			{
				//check newbie
				if (UserData.IsNewHandProtecting())
				{
					SetErrorWindow(DocmData.GetErrorDesc(20016), 0);
					yield break;
				}

				//check peace time
				if (MarchSelectModel.IsInPeaceTime())
				{
					SetPromptInfoWindow(DocmData.GetErrorDesc(20025), MsgHelper.Action("MarchSelect", "action_broke_peace_time"));
					yield break;
				}
			}
				
			//ATTENTION!!!!
			m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);

			//request
			MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
			// Set around the synchronous request so data-update broadcasts caused by it do not
			// re-render or alter the selection mid-send.
			m_wait_request = true;
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			m_wait_request = false;

			if (NetProtocol.GetErrCode(mdnp, true) != 0)
			{
				yield break;
			}

			// On success either the caller's follow-up runs or other map windows are closed; then
			// this window and the tile window are closed.
			if (m_call_back.Equals(string.Empty))
			{
				MdUtil.CloseOtherMapWindow(null);
			}
			else
			{
				MsgManager.Broadcast(m_call_back, m_hash);
			}

			MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_close_btn"), null);
			MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), null);//点击开始移动按钮就是选择确定按钮了   多余的窗口关闭
		}
		else
		{
			//CHECK DRAGON
			if (getCurPage() == PAGE_TYPE.SELECT_HERO)
			{
				// Hero page: a mandatory dragon (select type 0) must be chosen before moving on.
				if (m_map_tile_base.m_dragon_limit.m_select_type == 0 && m_march_param.m_has_dragon == false)
				{
					//如果地块有要求著需要  驻守的时候  必须要选择龙
					SetErrorWindow(DocmData.GetErrorDesc(10111), 0);
					yield break;
				}
			}
			else if (getCurPage() == PAGE_TYPE.SELECT_TROOPS)
			{
				// Troops page: count must lie between the tile's lower limit and both the
				// reinforce-aware cap and the tile's upper limit.
				long troop_limit = MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num);
				int troop_capacity = GetTroopsNum();

				if (troop_capacity < m_map_tile_base.m_troop_limit.m_lower_limit_num)
				{
					//兵力少于最小数量 
					SetErrorWindow(DocmData.GetErrorDesc(20010), 0);
					yield break;
				}

				if (troop_limit == 0)
				{
					//驻守量为0 
					SetErrorWindow(DocmData.GetErrorDesc(10163), 0);
					yield break;
				}
				else if (troop_capacity > troop_limit) 
				{
					//兵力超过驻守上限 
					SetErrorWindow(DocmData.GetErrorDesc(10118), 0);//驻守量不足，需要升级要塞
					yield break;
				}

				if(troop_capacity > m_map_tile_base.m_troop_limit.m_upper_limit_num)
				{
					//兵力超过地块需要 
					SetErrorWindow(DocmData.GetErrorDesc(10118), 0);//驻守量不足，需要升级要塞
					yield break;
				}
			}

			// Advancing broadcasts the next page's action, which renders that page.
			MsgManager.Broadcast(MsgHelper.Action("MarchSelect", getNextPage()), null);
			RenderView(map);
		}
	}

	/// <summary>
	/// Fails only when the tile requires a knight (select type 0) and none is chosen.
	/// </summary>
	private bool CheckKnightSelect()
	{
		if(m_map_tile_base.m_knight_limit.m_select_type == 0 && m_march_param.m_knight_id == -1)
		{
			SetErrorWindow(DocmData.GetErrorDesc(10206), 0);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Continuation after the peace-time prompt: repeats the final steps of
	/// action_next_btn_callback, computing march time, sending the request and closing on success.
	/// </summary>
	private IEnumerator action_broke_peace_time(Hashtable map)
	{
		//ATTENTION!!!!
		m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);

		//request
		MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		if (NetProtocol.GetErrCode(mdnp, true) != 0)
		{
			yield break;
		}

		if (m_call_back.Equals(string.Empty))
		{
			MdUtil.CloseOtherMapWindow(null);
		}
		else
		{
			MsgManager.Broadcast(m_call_back, m_hash);
		}

		MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_close_btn"), null);
	}

	/// <summary>
	/// On the first page Back closes the window; otherwise it steps back one page and broadcasts
	/// that page's action.
	/// </summary>
	private IEnumerator action_back_btn(Hashtable map)
	{
		if (cur_tab == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_close_btn"), null);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action("MarchSelect", getBackPage()), null);
		}
		yield break;
	}

	/// <summary>
	/// Builds the page order per march type: the troops page is added only where the tile does not
	/// skip it (select type 2), transport adds the resources page, and types 3, 16 and 9 always
	/// show troops. Type 17 and unlisted types leave the list empty.
	/// </summary>
	private void InitSelectMap()
	{
		switch (m_march_param.m_march_type)
		{
			case 0:
			case 7:
			case 14:
				m_select_tab_map.Clear();

				if (m_map_tile_base.m_dragon_limit.m_select_type != 2 || m_map_tile_base.m_troop_limit.m_select_type != 2)
				{
					m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);
				}
				break;

			case 3:
			case 16:
				m_select_tab_map.Clear();

				//KING can remove all the troop
				m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);
				break;

			case 8:
			case 15:
				m_select_tab_map.Clear();

				if (m_map_tile_base.m_troop_limit.m_select_type != 2)
				{
					m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);
				}
				break;

			case 2:
				m_select_tab_map.Clear();

				if (m_map_tile_base.m_troop_limit.m_select_type != 2)
				{
					m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);//不能选0个士兵 
				}

				m_select_tab_map.Add(PAGE_TYPE.SELECT_RESOURCE);
				break;

			case 4:
				m_select_tab_map.Clear();

				if(m_map_tile_base.m_troop_limit.m_select_type != 2)
				{
					m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);//采集资源的话  不能选0个士兵 
				}
				break;

			case 17:
				m_select_tab_map.Clear();
				break;

			case 9:

				m_select_tab_map.Clear();
				m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);

				break;

			case 13:
				m_select_tab_map.Clear();

				if (m_map_tile_base.m_troop_limit.m_select_type != 2)
				{
					m_select_tab_map.Add(PAGE_TYPE.SELECT_TROOPS);
				}
				break;
		}
	}

	/// <summary>
	/// Overwrites the cloned tile's knight, dragon and troop limits for the march type; the troop
	/// upper limit is recomputed from GetTroopsLimit with has_hero and free reinforce room. Types 1
	/// and 17 and unlisted types keep the tile's own limits.
	/// </summary>
	private void UpdateTileBase(bool has_hero)
	{
		switch (m_march_param.m_march_type)
		{
			case 0:
			case 14:
				m_map_tile_base.m_knight_limit.m_select_type = 0;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

				//因为基础地块上有英雄增加的驻守上限 所以DRAGON 上限应该到驻守条件求得
				m_map_tile_base.m_dragon_limit.m_select_type = 1;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = int.MaxValue;//int max

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);

				break;

			case 1:
				break;

			case 4:
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 0;//必选英雄
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

				//因为基础地块上有英雄增加的驻守上限 所以DRAGON 上限应该到驻守条件求得
				m_map_tile_base.m_dragon_limit.m_select_type = 1;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = int.MaxValue;//int max

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);

				break;

			case 3:
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 2;//不选英雄
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = 0;

				m_map_tile_base.m_dragon_limit.m_select_type = 2;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);

				break;

			case 13:
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 0;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = 0;

				m_map_tile_base.m_dragon_limit.m_select_type = 2;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);
				break;
			case 2:
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 0;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

				m_map_tile_base.m_dragon_limit.m_select_type = 2;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);
				break;

			case 9://攻击
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 0;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

				// Type 9 makes the dragon mandatory only when the server has dragons unlocked, and
				// skips troop selection.
				if (DragonModel.IsSvrDragonUnlock())
				{
					m_map_tile_base.m_dragon_limit.m_select_type = 0;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 1;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = int.MaxValue;
				}
				else
				{
					m_map_tile_base.m_dragon_limit.m_select_type = 2;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;
				}

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 2;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_troop_limit.m_upper_limit_num = 0;
				break;

			case 8://集结战
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 2;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = 0;

				m_map_tile_base.m_dragon_limit.m_select_type = 2;
				m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
				m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);

				break;

			case 16:
				// Type 16 lets a king optionally take a knight and dragon; anyone else sends
				// troops only.
				if(ManorModel.IsKing(UserData.GetUserId(), true))
				{
					m_map_tile_base.m_knight_limit.m_select_type = 1;
					m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
					m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

					//因为基础地块上有英雄增加的驻守上限 所以DRAGON 上限应该到驻守条件求得
					m_map_tile_base.m_dragon_limit.m_select_type = 1;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 1;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = int.MaxValue;//int max

					//驻守条件
					m_map_tile_base.m_troop_limit.m_select_type = 0;
					m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
					m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);
				}
				else
				{
					m_map_tile_base.m_knight_limit.m_select_type = 2;
					m_map_tile_base.m_knight_limit.m_lower_limit_num = 0;
					m_map_tile_base.m_knight_limit.m_upper_limit_num = 0;

					m_map_tile_base.m_dragon_limit.m_select_type = 2;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;

					//驻守条件
					m_map_tile_base.m_troop_limit.m_select_type = 0;
					m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
					m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);
				}

				break;

			case 17:
				break;

			case 7:
			case 15:
				//英雄选择
				m_map_tile_base.m_knight_limit.m_select_type = 0;
				m_map_tile_base.m_knight_limit.m_lower_limit_num = 1;
				m_map_tile_base.m_knight_limit.m_upper_limit_num = int.MaxValue;

				// Types 7 and 15 make the dragon optional when the server has dragons unlocked,
				// otherwise forbidden.
				if (DragonModel.IsSvrDragonUnlock())
				{
					m_map_tile_base.m_dragon_limit.m_select_type = 1;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 1;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = int.MaxValue;
				}
				else
				{
					m_map_tile_base.m_dragon_limit.m_select_type = 2;
					m_map_tile_base.m_dragon_limit.m_lower_limit_num = 0;
					m_map_tile_base.m_dragon_limit.m_upper_limit_num = 0;
				}

				//驻守条件
				m_map_tile_base.m_troop_limit.m_select_type = 0;
				m_map_tile_base.m_troop_limit.m_lower_limit_num = 1;//驻守最小要大于0 
				m_map_tile_base.m_troop_limit.m_upper_limit_num = (int)MarchSelectModel.GetTroopsLimit(has_hero, m_reinforce_limit - m_reinforce_num);
				break;
		}
	}

	/// <summary>
	/// Advances and clamps to the last page. Example with two pages: cur_tab 1 becomes 2, is
	/// clamped back to 1, and the last page is returned again.
	/// </summary>
	private string getNextPage()
	{
		cur_tab++;
		if (cur_tab >= m_select_tab_map.Count)
		{
			cur_tab = m_select_tab_map.Count - 1;
		}

		return m_select_tab_map[cur_tab];
	}

	/// <summary>
	/// Steps back and clamps at 0, so Back on the first page returns the first page.
	/// </summary>
	private string getBackPage()
	{
		cur_tab--;
		if (cur_tab < 0)
		{
			cur_tab = 0;
		}

		return m_select_tab_map[cur_tab];
	}

	/// <summary>
	/// Returns an empty string when the march type has no pages.
	/// </summary>
	private string getFirstPage()
	{
		if (m_select_tab_map.Count == 0)
		{
			return string.Empty;
		}
		return m_select_tab_map[0];
	}

	private string getLastPage()
	{
		return m_select_tab_map[m_select_tab_map.Count - 1];
	}

	private string getCurPage()
	{
		return m_select_tab_map[cur_tab];
	}

	/// <summary>
	/// Bundles the march param and the current page name into a fresh table.
	/// </summary>
	private Hashtable getParam()
	{
		Hashtable param = new Hashtable();
		param.Add("march_param", m_march_param);
		param.Add("cur_page", getCurPage());
		return param;
	}

	/// <summary>
	/// Renders the hero page with the unassigned knights and first/last flags that drive the Back
	/// and Next button states.
	/// </summary>
	private IEnumerator action_select_hero_page(Hashtable map)
	{
		List<KnightDetail> knight_list = KnightModel.GetUnAssignKnightList();
		ClearParam(map);
		AddParam(map,"knight_list", knight_list);//英雄也不一定是都在这里显示
		AddParam(map, "march_param", m_march_param);
		AddParam(map, "is_first_page", getCurPage() == getFirstPage());
		AddParam(map, "is_end_page", getCurPage() == getLastPage());
		AddParam(map, "is_end_page", getCurPage() == getLastPage());

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Toggles the dragon flag, recomputes tile limits for the new state and re-sends the troop
	/// cap.
	/// </summary>
	private IEnumerator action_hero_select_box_btn(Hashtable map)
	{
		m_march_param.m_has_dragon = !m_march_param.m_has_dragon;

		UpdateTileBase(m_march_param.m_has_dragon);//暂时处理
		long max_troop_num = MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num);

		AddParam(map, "march_param", m_march_param);

		AddParam(map, "max_troop_num", max_troop_num);
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Renders the troops page after refreshing tile limits; the troop list stays empty when the
	/// tile skips troop selection.
	/// </summary>
	private IEnumerator action_select_troops_page(Hashtable map)
	{
		UpdateTileBase(m_march_param.m_has_dragon);

		List<TroopBrief> brief_list = new List<TroopBrief>();
		if(m_map_tile_base.m_troop_limit.m_select_type != 2)
		{
			brief_list = MarchSelectModel.GetTroopBriefList();
			if (m_march_param.m_march_type == 4 || m_march_param.m_march_type == 2)
			{
				//按照负重排序
				brief_list.Sort((TroopBrief x, TroopBrief y) => { return x.m_load == y.m_load ? x.m_id.CompareTo(y.m_id) : y.m_load.CompareTo(x.m_load); });
			}
			else
			{
                // Other types sort by tier×100 − category×10 − ethnicity descending; e.g. tier 3,
                // category 1, ethnicity 2 gives 288 and comes before any tier-2 troop.
                brief_list.Sort((TroopBrief x, TroopBrief y) => { return (y.m_tier * 100 - y.m_category * 10 - y.m_ethnicity).CompareTo(x.m_tier * 100 - x.m_category * 10 - x.m_ethnicity); });
			}
		}

		ClearParam(map);
		AddParam(map, "march_param", m_march_param);
		AddParam(map, "map_tile_base", m_map_tile_base);
		AddParam(map, "is_first_page", getCurPage() == getFirstPage());
		AddParam(map, "is_end_page", getCurPage() == getLastPage());
		AddParam(map, "brief_list", brief_list);
		AddParam(map, "max_troop_num", MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num));

		// Knight picker button is hidden when one or no unassigned knight exists, since there is
		// nothing to switch to.
		if(KnightModel.GetUnAssignKnightList().Count <= 1)
		{
			AddParam(map, "hide_knight_select_bt", true);
		}

		if (m_march_param.m_march_type == 2)
		{
			AddParam(map, "load_max_num", MarketplaceModel.GetMarketplaceBrief().m_transport_limit);
		}
        else if(m_march_param.m_march_type == 4)
        {
            long total_got = 0;
			for (int i = 0; i < m_map_tile_base.m_all_load_rate_list.Count; i++)
			{
				// Remaining supply on the tile: each entry adds elapsed game time × its rate ÷
				// 3600000, floored. Example: 1800000 elapsed at rate 400 adds 200, so 1000 left
				// becomes 800.
				total_got += Mathf.FloorToInt((TimerManager.GameTime() - m_map_tile_base.m_all_load_time[i]) * m_map_tile_base.m_all_load_rate_list[i] / 3600000f);
			}

			int left_num = m_map_tile_base.m_supply_left_num - (int)total_got;
			int rate = 1;//单位兑换率  
			if (m_map_tile_base.m_tile_type == 106)
			{
				// On tile type 106 the carry cap is scaled by basic factor 144; elsewhere the rate
				// is 1.
				rate =  GameData.GetBasicFactor(144);
			}

			AddParam(map, "rate", rate);
			AddParam(map, "load_max_num", left_num * rate);

        }

		AddKnightParam(ref map);
		AddDraginParam(ref map);

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Button's parent name carries the row parameters: the first becomes troop_idx and the second
	/// troop_id for the view.
	/// </summary>
	private IEnumerator action_troop_fit_btn(Hashtable map)
	{
		Transform button = map["button"] as Transform;
		List<string> param = Util.GetParamList(button.parent.name);
		int troop_id = int.Parse(param[0]);
		int id = int.Parse(param[1]);

		AddParam(map, "troop_idx", troop_id);
		AddParam(map, "troop_id", id);

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Quick-select toggle state; action_open resets it to false on every open.
	/// </summary>
	private bool has_quick_select = false;
	private IEnumerator action_quick_select_btn(Hashtable map)
	{
		if(!has_quick_select)
		{
			has_quick_select = true;
		}
		else
		{
			has_quick_select = false;
		}

		UpdateQuickSelectDragonStatus(has_quick_select);

		UpdateTileBase(m_march_param.m_has_dragon);

		AddParam(map, "march_param", m_march_param);
		AddKnightParam(ref map);
		AddDraginParam(ref map);

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Quick select also sets the dragon flag, except for type 4, a king on type 16, or when the
	/// tile forbids or the player cannot use the dragon.
	/// </summary>
	private void UpdateQuickSelectDragonStatus(bool has_quick_select)
	{
		if(m_march_param.m_march_type == 4)
		{
			return;
		}

		if(ManorModel.IsKing(UserData.GetUserId(), true) && m_march_param.m_march_type == 16)
		{
			return;
		}

		if(m_map_tile_base.m_dragon_limit.m_select_type != 2 && CanUseDragon())
		{
			m_march_param.m_has_dragon = has_quick_select;
		}
	}

	/// <summary>
	/// Opens the march-effect window in status 1, the same window HasOverTroopLimit opens when a
	/// capacity item is available.
	/// </summary>
	private IEnumerator action_plus_btn(Hashtable map)
	{
		Hashtable hash = new Hashtable();
		hash.Add("status", 1);

		MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), hash);
		yield break;
	}

	private IEnumerator action_refresh_troop_capacity(Hashtable map)
	{
		long troop_limit = MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon, m_reinforce_limit - m_reinforce_num);

		AddParam(map, "max_troop_num", troop_limit);

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Reuses the incoming table as the march-effect window's parameters, with status 2 and a close
	/// callback that reopens this window.
	/// </summary>
	private IEnumerator action_boost_btn(Hashtable map)
	{
		ClearParam(map);
		map.Add("status", 2);
		map.Add("close_callback", MsgHelper.Action(m_cur_plugin, "action_boost_callback"));
		MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), map);
		yield break;
	}

	/// <summary>
	/// Reopens this window with the stored tile, type, follow-up message and current march param,
	/// so selections survive while action_open recomputes limits.
	/// </summary>
	private IEnumerator action_boost_callback(Hashtable map)
	{
		Hashtable hash_param = new Hashtable();
        hash_param.Add("tile", m_map_tile_base);
        hash_param.Add("type", m_march_param.m_march_type);
		hash_param.Add("m_call_back", m_call_back);
		hash_param.Add("m_hash", m_hash);
		hash_param.Add("m_march_param", m_march_param);
		
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), hash_param);
		yield break;
	}

	/// <summary>
	/// First parameter of the button's parent name is the resource row index for the view's max
	/// action.
	/// </summary>
	private IEnumerator action_resource_max_btn(Hashtable map)
	{
		Transform button = map["button"] as Transform;
		List<string> param = Util.GetParamList(button.parent.name);

		ClearParam(map);

		int resource_id = int.Parse(param[0]);
		AddParam(map, "resource_idx", resource_id);
		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Resources page cap is the troop load capped by the marketplace transport limit, matching the
	/// final transport check; buff 83 is divided by 100 and sent as the tax rate.
	/// </summary>
	private IEnumerator action_select_resources_page(Hashtable map)
	{
		List<Resource> resource_list = MarchSelectModel.GetResourceList();
		ClearParam(map);
		long resource_limit = MarchSelectModel.GetLoadNum(m_march_param.m_troop_list, m_march_param.m_has_dragon);
		int market_limit = MarketplaceModel.GetMarketplaceBrief().m_transport_limit;
		if(resource_limit > market_limit)
		{
			resource_limit = market_limit;
		}

		AddParam(map, "resource_list", resource_list);
		AddParam(map, "march_param", m_march_param);
		AddParam(map, "resource_limit", resource_limit);
		AddParam(map, "march_time", MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff));
		AddParam(map, "tax_rate", BuffModel.GetTotalBuff(83, true) / 100f);
		AddParam(map, "is_first_page", getCurPage() == getFirstPage());
		AddParam(map, "is_end_page", getCurPage() == getLastPage());

		RenderView(map);
		yield break;
	}

	/// <summary>
	/// Troop id is the second parameter of the button's grandparent name; the detail window is
	/// opened with dismissal hidden and the current knight id.
	/// </summary>
	private IEnumerator action_troop_simple_item(Hashtable map)
	{
		Transform button = map["button"] as Transform;
		List<string> param = Util.GetParamList(button.parent.parent.name);

		ClearParam(map);

		int troop_id = int.Parse(param[1]);

		Debug.Log("troop_id:" + troop_id);
		map.Add("display_dismiss_status", false);
		map.Add("troop_id", troop_id);
		map.Add("knight_id", m_cur_select_knight_id);
		MsgManager.Broadcast(MsgHelper.Action("TroopDetail", "action_open"), map);
		yield break;
	}

	/// <summary>
	/// Sum of chosen troop counts; 0 for an empty list.
	/// </summary>
	private int GetTroopsNum()
	{
		int num = 0;
		for(int i=0; i<m_march_param.m_troop_list.Count; ++i)
		{
			int temp_num = m_march_param.m_troop_list[i].m_num;
			num += temp_num;
		}

		return num;
	}

	/// <summary>
	/// Sum of selected resource amounts, kept in a long.
	/// </summary>
	private long GetSelectedResourceNum()
	{
		long num = 0;
		for(int i=0; i<m_march_param.m_resource_list.Count; ++i)
		{
			num += m_march_param.m_resource_list[i].m_own;
		}

		return num;
	}

	/// <summary>
	/// Shows the shared error window with a message and status.
	/// </summary>
	private void SetErrorWindow(string content,int status = 0)
	{
		Hashtable hash = new Hashtable();
		hash.Add("status", status);
		hash.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
	}

	private void SetErrorWindow(string content, string ok_callback, string cancel_callback = "", int status = 0)
	{
		Hashtable hash = new Hashtable();
		hash.Add("status", status);
		hash.Add("content", content);
		hash.Add("ok_callback", ok_callback);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
	}

	/// <summary>
	/// Two-button prompt where only the left button carries a callback, used for the peace-time
	/// confirmation.
	/// </summary>
	private void SetPromptInfoWindow(string content, string left_callback, string cancel_callback = "")
	{
		Hashtable err_param = new Hashtable();
		err_param.Add("title", DocmData.GetLabel(124));
		err_param.Add("content", content);
		err_param.Add("button_num", 2);
		err_param.Add("left_btn_lb", DocmData.GetLabel(30));
		err_param.Add("right_btn_lb", DocmData.GetLabel(31));
		err_param.Add("left_callback", left_callback);
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
	}

	/// <summary>
	/// Dragon is usable only when unlocked and its status snapshot is 0.
	/// </summary>
	private bool CanUseDragon()
	{
		if(m_is_self_dragon_unlock && m_dragon_status == 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Opens the help window with source type 61 and re-renders the current view.
	/// </summary>
	public IEnumerator action_lock_knight_btn(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("src_type", 61);

		MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), param);

		//RENDER
		RenderView(hash_param);
		yield break;
	}

	/*********************************NET_CALL_BACK***********************************/
	public IEnumerator action_refresh_reinforce_num(Hashtable hash_param)
	{
		// Reinforce figures are refreshed only for type 16 and never while a march request is
		// pending.
		if(m_wait_request)
		{
			yield break;
		}

		if(m_march_param.m_march_type != 16)//New request only if page is military manor
		{	
			yield break;
		}

		//用于防止多次频繁请求
		long time_scale = TimerManager.GameTime() - m_last_request_time;
		// Throttle: requests only when the window is open, none is in flight and more than 2
		// GameTime units have passed since the last one ended.
		if(m_has_init && !m_is_requesting && (time_scale > 2))//only if has open window & time scale is out of ranger
		{
			m_is_requesting = true;
			MdNetParam mdnp = ManorModel.RequestManorInfo(2500600);
			mdnp.m_suc_callback = new Callback<NetParam>(action_refresh_detail_page_suc_callback);
			mdnp.m_fail_callback = new Callback<NetParam>(action_refresh_detail_page_fail_callback);
			NetProtocol.AsyncRequest(mdnp);
		}
	}

	/// <summary>
	/// Success and failure both clear the in-flight flag and stamp the time only while the window
	/// is open; action_close already reset them otherwise.
	/// </summary>
	public void action_refresh_detail_page_suc_callback(NetParam param)
	{
		if (m_has_init)
		{
			// Success re-renders through a broadcast rather than a direct call, so it runs as a
			// plugin action.
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_real_refresh_reinforce_detail_page"), null);
			m_is_requesting = false;
			m_last_request_time = TimerManager.GameTime();
		}
	}

	public void action_refresh_detail_page_fail_callback(NetParam param)
	{
		if (m_has_init)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			m_is_requesting = false;
			m_last_request_time = TimerManager.GameTime();
		}
	}

	/// <summary>
	/// Re-reads throne reinforce figures, updates the cap and knight state; does nothing if manor
	/// data is not valid.
	/// </summary>
	public IEnumerator action_real_refresh_reinforce_detail_page(Hashtable hash_param)
	{
		if(!ManorModel.ManorDataIsVaild())
		{
			yield break;
		}

		m_reinforce_limit = MarchSelectModel.GetThroneReinforceLimit(false);
		m_reinforce_num = MarchSelectModel.GetThroneReinforceNum(false);
		m_march_param.m_reinforce_limit = m_reinforce_limit;
		m_march_param.m_reinforce_num = m_reinforce_num;

		long troop_limit = MarchSelectModel.GetTroopsLimit(m_march_param.m_has_dragon,
												m_reinforce_limit - m_reinforce_num);

		AddParam(hash_param, "max_troop_num", troop_limit);
		AddParam(hash_param, "march_param", m_march_param);

		AddKnightParam(ref hash_param);

		RenderView(hash_param);
	}

	/// <summary>
	/// Re-sorts owned troops and clamps each chosen count to what is still owned; troops no longer
	/// listed drop to 0.
	/// </summary>
	public IEnumerator action_refresh_troop_status(Hashtable hash_param)
	{
		if(m_wait_request)
		{
			yield break;
		}

		List<TroopBrief> brief_list = new List<TroopBrief>();

		if(m_map_tile_base.m_troop_limit.m_select_type != 2)
		{
			brief_list = MarchSelectModel.GetTroopBriefList();

			if(m_march_param.m_march_type == 4 || m_march_param.m_march_type == 2)
			{
				brief_list.Sort(delegate (TroopBrief x, TroopBrief y) {
					return x.m_load == y.m_load ? x.m_id.CompareTo(y.m_id) : y.m_load.CompareTo(x.m_load);
				});
			}
			else
			{
				brief_list.Sort(delegate (TroopBrief x, TroopBrief y) {
					return (x.m_attack_order == y.m_attack_order) ? y.m_id.CompareTo(x.m_id) : x.m_attack_order.CompareTo(y.m_attack_order);
				});
			}
		}

		for(int i=0; i<m_march_param.m_troop_list.Count; ++i)
		{
			bool has_troop = false;
			for(int j=0; j<brief_list.Count; ++j)
			{
				TroopSize size = m_march_param.m_troop_list[i];
				if(size.m_id == brief_list[j].m_id)
				{
					has_troop = true;
					if(m_march_param.m_troop_list[i].m_num > brief_list[j].m_own)
					{
						TroopSize ts = m_march_param.m_troop_list[i];
						ts.m_num = brief_list[j].m_own;
						// Clamped entry is written back by removing and reinserting at the same
						// index, keeping list order for the view.
						m_march_param.m_troop_list.RemoveAt(i);
						m_march_param.m_troop_list.Insert(i, ts);
					}
					break;
				}
			}

			if(!has_troop)
			{
				TroopSize ts = m_march_param.m_troop_list[i];
				ts.m_num = 0;
				m_march_param.m_troop_list.RemoveAt(i);
				m_march_param.m_troop_list.Insert(i, ts);
			}
		}

		AddParam(hash_param, "brief_list", brief_list);
		AddParam(hash_param, "march_param", m_march_param);

		AddKnightParam(ref hash_param);

		RenderView(hash_param);
	}

	/// <summary>
	/// Knight list changes can also change dragon state, so both snapshots are re-read before
	/// rebuilding knight and dragon parameters.
	/// </summary>
	public IEnumerator action_refresh_knight_status(Hashtable hash_param)
	{
		if(m_wait_request)
		{
			yield break;
		}

		if (KnightModel.GetUnAssignKnightList().Count <= 1)
		{
			AddParam(hash_param, "hide_knight_select_bt", true);
		}

		m_dragon_status = DragonModel.GetSelfDragonStatus();
		m_is_self_dragon_unlock = DragonModel.IsSelfDragonUnlock();
		AddKnightParam(ref hash_param);
		AddDraginParam(ref hash_param);

		RenderView(hash_param);
	}

	public IEnumerator action_refresh_dragon_status(Hashtable hash_param)
	{
		if (m_wait_request)
		{
			yield break;
		}

		// Player updates also refresh the gathering tile's remaining supply, using the same
		// formula as the troops page.
		if (m_march_param.m_march_type == 4)
		{
			long total_got = 0;
			for (int i = 0; i < m_map_tile_base.m_all_load_rate_list.Count; i++)
			{
				total_got += Mathf.FloorToInt((TimerManager.GameTime() - m_map_tile_base.m_all_load_time[i]) * m_map_tile_base.m_all_load_rate_list[i] / 3600000f);
			}

			int left_num = m_map_tile_base.m_supply_left_num - (int)total_got;
			int rate = 1;//单位兑换率  
			if (m_map_tile_base.m_tile_type == 106)
			{
				rate = GameData.GetBasicFactor(144);
			}

			AddParam(hash_param, "rate", rate);
			AddParam(hash_param, "load_max_num", left_num * rate);
		}

		if (KnightModel.GetUnAssignKnightList().Count <= 1)
		{
			AddParam(hash_param, "hide_knight_select_bt", true);
		}

		// Dragon snapshot is re-read here too, so CanUseDragon follows the latest player data
		// while the window is open.
		m_dragon_status = DragonModel.GetSelfDragonStatus();
		m_is_self_dragon_unlock = DragonModel.IsSelfDragonUnlock();
		AddKnightParam(ref hash_param);
		AddDraginParam(ref hash_param);

		RenderView(hash_param);
	}
}
