/*
 * Drives a window for one fixed map tile: it loads the tile's data from ManorModel, keeps a
 * per-row flag list for expandable troop rows, and hands both to RenderView on every change.
 * Button handlers either open other windows through MsgManager broadcasts (march selection,
 * speed-up, confirm dialogs, player info) or send a recall request. After a recall, the tile data
 * is fetched again and the window is reopened or closed. The static Init hooks a data-update
 * message to a throttled async refresh that only runs while m_has_init is set, so open, close and
 * refresh must keep that flag and m_is_requesting in step. Row 0 of the list is the dragon row;
 * rows 1 and up map to m_detail_troop_list[row - 1].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//! 领地占领界面
public class ManorOccupyCtl : WindowBaseCtl
{
	/// <summary>
	/// Set from the optional "open_rally" key in action_open; when true, the tile info is requested
	/// from the server again before the data is read.
	/// </summary>
	private bool m_open_rally = false;

	//!  界面数据
	private ManorTileNeedData m_manor_tile_data;

	//!  据点界面中 部队下拉框是否打开
	private List<bool> m_is_display_troop_drop_down = null;

	//! 是否初始化
	private bool m_has_init = false;

	//! 是否 请求过
	private bool m_is_requesting = false;

	//! 最后请求时间
	private long m_last_request_time = 0;

	//! 召回索引
	private int m_recall_index = -1;

	//! 构造函数
	public ManorOccupyCtl()
	{
	}

	//! 初始化
	public static void Init()
	{
		// Routes the data-update message to action_refresh_detail_page of the "ManorOccupy"
		// plugin, so every such update may start a refresh; the throttle there decides whether a
		// request is actually sent.
		MsgManager.AddListener("data:action_svr_throne_detail_info_update",
								MsgHelper.Action("ManorOccupy", "action_refresh_detail_page"), false);
	}

	private IEnumerator action_init(Hashtable hash_param)
	{
		// Only forwards to the base; no state of this class is set here.
		yield return StartCoroutine(base.action_init(hash_param));
	}

	//! 依据 hash_param 指示, 订制行为
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));

		// Reset before any early exit, so a failed open leaves m_has_init false and background
		// refreshes stay ignored.
		m_has_init = false;
		m_open_rally = false;
		m_recall_index = -1;

		// "tile_id" is required and must hold a boxed int; a missing key makes this cast fail.
		int tile_id = (int)hash_param["tile_id"];
		if (hash_param.ContainsKey("open_rally"))
		{
			m_open_rally = (bool)hash_param["open_rally"];
		}
		if (m_open_rally == true)
		{
			//request minor info again
			MdNetParam mdnp = ManorModel.RequestManorInfo(tile_id);
			// Waits for the reply; on a non-zero error code the window object is hidden and the
			// rest of the open is skipped.
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			int err_code = NetProtocol.GetErrCode(mdnp);
			if (err_code != 0)
			{
				Util.SetActive(this.gameObject, false);
				yield break;
			}
		}

		m_manor_tile_data = ManorModel.GetManorTileNeedData(tile_id);
		// hash_param is cleared before it is reused as the render payload, so keys passed by the
		// caller do not reach RenderView.
		ClearParam(hash_param);
		m_is_display_troop_drop_down = new List<bool>();
		// The loop starts at -1, so it adds Count + 1 flags: one for the dragon row 0 and one per
		// detail troop. With 3 troops the list holds 4 false flags.
		for (int i = -1, imax = m_manor_tile_data.m_station_troop.m_detail_troop_list.Count;
			i < imax; i += 1)
		{
			m_is_display_troop_drop_down.Add(false);
		}
		AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
		AddParam(hash_param, "manor_tile_data", m_manor_tile_data);
		RenderView(hash_param);
		// Set last, so refresh callbacks that arrive while the open is still waiting on the
		// network are dropped.
		m_has_init = true;
	}

	//! 依据 hash_param 指示, 订制行为
	public override IEnumerator action_close(Hashtable hash_param)
	{
		// Cleared before the base close so that a late async refresh callback sees m_has_init
		// false and returns. Zeroing m_last_request_time lets the next open refresh without
		// waiting out the throttle.
		m_has_init = false;
		m_is_requesting = false;
		m_last_request_time = 0;
		yield return StartCoroutine(base.action_close(hash_param));
		RenderView(hash_param);
	}

	//! 返回按钮
	public IEnumerator action_back_btn(Hashtable hash_param)
	{
		m_has_init = false;
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		yield break;
	}

	//! 返回按钮
	public IEnumerator action_occupy_back_btn(Hashtable hash_param)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		yield break;
	}

	//! 点击显示按钮
	public IEnumerator action_show_btn(Hashtable hash_param)
	{
		// 获取列表类型
		Transform button = (Transform)hash_param["button"];
		// Walks up from the clicked transform to the list item whose name carries the row index.
		// The button must sit under such an ancestor, or the walk runs past the root. The other
		// row handlers use the same walk.
		while (!button.name.Contains("assist_list_item"))
		{
			button = button.parent;
		}
		List<string> param_list = Util.GetParamList(button.name);
		// The first parameter of the name is the row number, and it indexes the flag list
		// directly, so row 0 is the dragon row.
		int index = int.Parse(param_list[0]);

		// 如果列表是关闭状态, 直接返回
		bool is_display_troop = m_is_display_troop_drop_down[index];
		// Only a row whose flag is true is changed here, and it is set to false; a row already
		// false is left as is and nothing is re-rendered.
		if (is_display_troop == false)
		{
			yield break;
		}

		// 重设下拉状态, 并刷新界面
		is_display_troop = !is_display_troop;
		m_is_display_troop_drop_down[index] = is_display_troop;
		AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
		RenderView(hash_param);
	}

	//! 点击隐藏按钮
	public IEnumerator action_hide_btn(Hashtable hash_param)
	{
		// 获取列表类型
		Transform button = (Transform)hash_param["button"];
		while (!button.name.Contains("assist_list_item"))
		{
			button = button.parent;
		}
		List<string> param_list = Util.GetParamList(button.name);
		int index = int.Parse(param_list[0]);

		// 如果列表是打开状态, 直接返回
		bool is_display_troop = m_is_display_troop_drop_down[index];
		// Mirror of action_show_btn: only a false flag is changed, and it becomes true.
		if (is_display_troop == true)
		{
			yield break;
		}

		// 重设下拉状态, 并刷新界面
		is_display_troop = !is_display_troop;
		m_is_display_troop_drop_down[index] = is_display_troop;
		AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
		RenderView(hash_param);
	}

	//! 获取部队信息
	private void FindTroopInfo(StationTroop station_troop, long action_id, out TroopInfo troop_info, out int index)
	{
		// find troop data
		for (int i = 0; i < station_troop.m_detail_troop_list.Count; ++i)
		{
			// Linear scan by action id; the first match wins and its list position is returned
			// with it.
			TroopInfo cur_troop_info = station_troop.m_detail_troop_list[i];
			if (action_id == cur_troop_info.m_action_id)
			{
				troop_info = cur_troop_info;
				index = i;
				return;
			}
		}

		// When nothing matches, index is -1 and troop_info is a fresh TroopInfo rather than null,
		// so callers must test index.
		index = -1;
		troop_info = new TroopInfo();
	}

	//! 派兵支援按钮
	public IEnumerator action_assign_btn(Hashtable hash_param)
	{
		// 新手保护
		if (UserData.IsNewHandProtecting() == true)
		{
			// Newbie protection blocks any march before the distance is checked.
			SetErrorWindow(DocmData.GetErrorDesc(20016), 0);
			yield break;
		}

		// 是否超出距离限制
		int max_march_distance = GameData.GetBasicFactor((int)GameData.PDI.MAX_MARCH_DISTANCE);
		// The configured maximum is scaled by buff 188, read in ten-thousandths. For example, base
		// 100 with a buff of 2500 gives RoundToInt(100 * 1.25) = 125.
		max_march_distance = (int)Mathf.RoundToInt(max_march_distance * (1 + (BuffModel.GetTotalBuff(188, true) / 10000f)));
		Coord tile_coord = CityModel.IdToCoord(UserData.GetCityId());
		// Distance is rounded up: 124.2 counts as 125 and passes against a limit of 125, while
		// 125.1 becomes 126 and fails.
		int distace = (int)Mathf.CeilToInt(MarchSelectModel.GetDistance(tile_coord, Util.IntToCoord(2500600)));
		// Also fails whenever the shown map's server differs from the user's, whatever the
		// distance.
		if (max_march_distance < distace || MapModel.GetMapSvrId() != UserData.GetServerId())
		{
			// 不在同服内
			Hashtable err_param = new Hashtable();
			err_param.Add("status", 0);
			err_param.Add("content", DocmData.GetErrorDesc((int)GameErr.THRONE_DISTANCE_LIMIT));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
			yield break;
		}

		// 派遣行军-领地
		Hashtable param = new Hashtable();
		param.Add("pos", 2500600);
		param.Add("type", (int)MarchSelectModel.MarchTarget.MANOR_OCCUPY);
		// MarchSelect is given action_refresh_manor_occupy as its callback, which refetches the
		// tile and redraws this window.
		param.Add("m_call_back", MsgHelper.Action(m_cur_plugin, "action_refresh_manor_occupy"));
		param.Add("m_hash", new Hashtable());
		MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), param);

		// When reached through action_join_btn, hash_param is the empty Hashtable that the
		// broadcast carried.
		RenderView(hash_param);
	}

	//! 召回按钮
	public IEnumerator action_recall_btn(Hashtable hash_param)
	{
		// 获取列表类型
		Transform button = (Transform)hash_param["button"];
		while (!button.name.Contains("assist_list_item"))
		{
			button = button.parent;
		}
		List<string> param_list = Util.GetParamList(button.name);
		// Kept in a field because the confirm dialog later calls action_recall_btn_callback with
		// its own parameters, and that callback reads this index.
		m_recall_index = int.Parse(param_list[0]);

		// 确认警示框
		Hashtable err_param = new Hashtable();
		err_param.Add("status", 1);
		err_param.Add("content", DocmData.GetLabel(36018));
		// Unlike the status 0 error dialogs, this one carries a "confirm" action naming the
		// follow-up handler.
		err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_recall_btn_callback"));
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		yield break;
	}

	/// <summary>
	/// Reached from the dismiss confirm when the tile has no knight. It recalls the dragon owner's
	/// action through the reinforcement recall request, not through the dragon recall.
	/// </summary>
	public IEnumerator action_special_recall_btn_callback(Hashtable hash_param)
	{
		// 获取召回的龙
		long action_id = m_manor_tile_data.m_station_troop.m_dragon_owner.m_action_id;

		// 召回
		MdNetParam mdnp = ManorModel.RequestRecallReinforce(action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		// On success or failure alike, the tile info is fetched again: with fresh data the window
		// reopens through action_open, otherwise it closes. No separate error message is shown for
		// a failed recall.
		if (err_code != 0)
		{
			// 刷新
			mdnp = ManorModel.RequestManorInfo(2500600);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			err_code = NetProtocol.GetErrCode(mdnp);
			if (err_code == 0)
			{
				Hashtable param = new Hashtable();
				param.Add("tile_id", 2500600);
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
			}
			else
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			}
			yield break;
		}

		// 刷新界面
		mdnp = ManorModel.RequestManorInfo(2500600);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int ret = NetProtocol.GetErrCode(mdnp);
		if (ret == 0)
		{
			Hashtable param = new Hashtable();
			param.Add("tile_id", 2500600);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		}
	}

	//! 召回确认按钮
	public IEnumerator action_recall_btn_callback(Hashtable hash_param)
	{
		// 获取召回的部队
		StationTroop station_troop = m_manor_tile_data.m_station_troop;
		// m_recall_index is a row number, so row r maps to m_detail_troop_list[r - 1]; it is meant
		// for rows 1 and up. action_recall_btn must have set it first, because every open resets
		// it to -1.
		long action_id = station_troop.m_detail_troop_list[m_recall_index-1].m_action_id;

		// 召回
		MdNetParam mdnp = ManorModel.RequestRecallReinforce(action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int err_code = NetProtocol.GetErrCode(mdnp);
		// Same outcome handling as action_special_recall_btn_callback: refetch, then reopen or
		// close.
		if (err_code != 0)
		{
			// 刷新
			mdnp = ManorModel.RequestManorInfo(2500600);
			yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
			err_code = NetProtocol.GetErrCode(mdnp);
			if (err_code == 0)
			{
				Hashtable param = new Hashtable();
				param.Add("tile_id", 2500600);
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
			}
			else
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			}
			yield break;
		}

		// 刷新界面
		mdnp = ManorModel.RequestManorInfo(2500600);
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
		int ret = NetProtocol.GetErrCode(mdnp);
		if (ret == 0)
		{
			Hashtable param = new Hashtable();
			param.Add("tile_id", 2500600);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		}
	}

	//! 解散骑士按钮
	public IEnumerator action_dismiss_dragon_btn(Hashtable hash_param)
	{
		// With a knight, the confirm wording depends on who asks (the knight's owner or the tile
		// owner) and on whether a dragon is present; both cases confirm to
		// action_dismiss_btn_callback. Without a knight, the confirm goes to
		// action_special_recall_btn_callback.
		if (m_manor_tile_data.m_station_troop.m_has_knight == true)
		{
			// question
			PlayerDetail player = PlayerModel.GetSelfPlayerDetail();
			string content = string.Empty;
			// The knight-owner test comes first, so a player who owns both the knight and the tile
			// gets the knight-owner wording.
			if (m_manor_tile_data.m_station_troop.m_dragon_owner.m_owner_uid == player.m_user_id)
			{
				// 我的骑士
				if (m_manor_tile_data.m_station_troop.m_has_dragon == true)
				{
					content = DocmData.GetLabel(36019);
				}
				else
				{
					content = DocmData.GetLabel(36037);
				}
			}
			else if (m_manor_tile_data.m_owner_data.m_id == player.m_user_id)
			{
				// 领主可对领地内的部队召回
				if (m_manor_tile_data.m_station_troop.m_has_dragon == true)
				{
					content = DocmData.GetLabel(36021);
				}
				else
				{
					content = DocmData.GetLabel(36038);
				}
			}

			Hashtable err_param = new Hashtable();
			err_param.Add("status", 1);
			err_param.Add("content", content);
			err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_dismiss_btn_callback"));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		}
		else
		{
			// question
			Hashtable err_param = new Hashtable();
			err_param.Add("status", 1);
			err_param.Add("content", DocmData.GetLabel(36018));
			err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_special_recall_btn_callback"));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
		}
		yield break;
	}

	//! 解散骑士按钮 确定
	public IEnumerator action_dismiss_btn_callback(Hashtable hash_param)
	{
		MdNetParam param;
		// Recalls by the dragon owner's action id; the result is handled like the other recalls,
		// by refetching and then reopening or closing.
		param = ManorModel.RequestRecallDragon(m_manor_tile_data.m_station_troop.m_dragon_owner.m_action_id);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			// 刷新
			param = ManorModel.RequestManorInfo(2500600);
			yield return StartCoroutine(NetProtocol.SyncRequest(param));
			err_code = NetProtocol.GetErrCode(param);
			if (err_code == 0)
			{
				Hashtable map = new Hashtable();
				map.Add("tile_id", 2500600);
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map);
			}
			else
			{
				MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			}
			yield break;
		}

		// 刷新界面
		param = ManorModel.RequestManorInfo(2500600);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int ret = NetProtocol.GetErrCode(param);
		if (ret == 0)
		{
			Hashtable map = new Hashtable();
			map.Add("tile_id", 2500600);
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), map);
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		}
	}

	//! 前往支援按钮
	public IEnumerator action_join_btn(Hashtable hash_param)
	{
		// 获取列表索引
		Transform button = (Transform)hash_param["button"];
		while (!button.name.Contains("assist_list_item"))
		{
			button = button.parent;
		}
		List<string> param_list = Util.GetParamList(button.name);
		int index = int.Parse(param_list[0]);

		// 派兵支援
		if (index == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_assign_btn"), new Hashtable());
			yield break;
		}

		// 新手保护
		if (UserData.IsNewHandProtecting() == true)
		{
			SetErrorWindow(DocmData.GetErrorDesc(20016), 0);
			yield break;
		}

		// 部队是否满员
		if (m_manor_tile_data.m_station_troop.m_troop_max_num == m_manor_tile_data.m_station_troop.m_troop_total_num)
		{
			SetErrorWindow(DocmData.GetErrorDesc((int)GameErr.THRONE_STATION_FULL), 0);
			yield break;
		}

		// 是否超出距离限制
		int max_march_distance = GameData.GetBasicFactor((int)GameData.PDI.MAX_MARCH_DISTANCE);
		// Same buff-scaled limit and rounded-up distance as in action_assign_btn.
		max_march_distance = (int)Mathf.RoundToInt(max_march_distance * (1 + (BuffModel.GetTotalBuff(188, true) / 10000f)));
		Coord tile_coord = CityModel.IdToCoord(UserData.GetCityId());
		int distace = (int)Mathf.CeilToInt(MarchSelectModel.GetDistance(tile_coord, Util.IntToCoord(2500600)));
		if (max_march_distance < distace || MapModel.GetMapSvrId() != UserData.GetServerId())
		{
			// 不在同服内
			Hashtable err_param = new Hashtable();
			err_param.Add("status", 0);
			err_param.Add("content", DocmData.GetErrorDesc((int)GameErr.THRONE_DISTANCE_LIMIT));
			MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
			yield break;
		}

		// 派遣行军-领地
		Hashtable param = new Hashtable();
		param.Add("pos", 2500600);
		param.Add("type", (int)MarchSelectModel.MarchTarget.MANOR_OCCUPY);
		param.Add("m_call_back", MsgHelper.Action(m_cur_plugin, "action_refresh_manor_occupy"));
		param.Add("m_hash", new Hashtable());
		MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), param);

		RenderView(hash_param);
	}

	//! 取消战斗按钮
	public IEnumerator action_cancel_btn(Hashtable hash_param)
	{
		string title = DocmData.GetLabel(28130);
		string content = DocmData.GetLabel(17049);
		// ConsumeRemind receives the title, the content and this callback action, with an empty
		// map as the callback's parameters.
		string callback = MsgHelper.Action(m_cur_plugin, "action_action_cancel_callback");
		Hashtable map = new Hashtable();
		MdUtil.ConsumeRemind(callback, content, map, title);
		yield break;
	}

	public IEnumerator action_action_cancel_callback(Hashtable hash_param)
	{
		// Recalls everything in one request; on error the window closes, otherwise
		// action_refresh_manor_occupy refetches and redraws it.
		MdNetParam param = ManorModel.RequestRecallAll();
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			yield break;
		}

		// 刷新
		Hashtable map = new Hashtable();
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_manor_occupy"), map);
	}

	//! 点击加速按钮
	public IEnumerator action_speedup_btn(Hashtable hash_param)
	{
		// 获取按钮的索引
		Transform button = (Transform)hash_param["button"];
		while (!button.name.Contains("assist_list_item"))
		{
			button = button.parent;
		}
		List<string> param_list = Util.GetParamList(button.name);
		int index = int.Parse(param_list[0]);

		long action_id = -1;
		Hashtable map = new Hashtable();
		// Row 0 speeds up the dragon's recall and any other row speeds up the recall of
		// m_detail_troop_list[row - 1], each with its own action type.
		if (index == 0)
		{
			action_id = m_manor_tile_data.m_station_troop.m_dragon_owner.m_action_id;
			map.Add("action_type", (int)ActionModel.ActionType.THRONE_DRAGON_RECALLING);		// 龙的召回类型
		}
		else
		{
			StationTroop station_troop = m_manor_tile_data.m_station_troop;
			action_id = station_troop.m_detail_troop_list[index-1].m_action_id;
			map.Add("action_type", (int)ActionModel.ActionType.THRONE_RECALLING);				// 部队的召回类型
		}

		// A row with no running action carries the invalid id, and the speed-up window is then not
		// opened.
		if (action_id == ActionDetail.INVALID_ACTION_ID)
		{
			Debug.LogError("Invalid action id");
			yield break;
		}

		map.Add("action_id", action_id);
		map.Add("rally_war_side", (int)ActionModel.RallyWarSide.ATTACKER);		// 收回皆为进攻方
		map.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_refresh_manor_occupy"));
		MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), map);
	}

	//! 刷新界面
	public IEnumerator action_refresh_manor_occupy(Hashtable hash_param)
	{
		// Refetches the fixed tile; on failure the window closes instead of keeping old data on
		// screen.
		MdNetParam param = ManorModel.RequestManorInfo(2500600);
		yield return StartCoroutine(NetProtocol.SyncRequest(param));
		int err_code = NetProtocol.GetErrCode(param);
		if (err_code != 0)
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
			yield break;
		}
		m_manor_tile_data = ManorModel.GetManorTileNeedData(2500600);

		// 检查是否有新的列表头
		if (m_manor_tile_data.m_station_troop.m_detail_troop_list.Count >= m_is_display_troop_drop_down.Count)
		{
			for (int i = -1, imax = m_manor_tile_data.m_station_troop.m_detail_troop_list.Count - m_is_display_troop_drop_down.Count;
				i < imax; i += 1)
			{
				m_is_display_troop_drop_down.Add(false);
			}
		}

		AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
		AddParam(hash_param, "manor_tile_data", m_manor_tile_data);
		RenderView(hash_param);
	}

	//! 驻扎部队按钮
	public IEnumerator action_all_troop_btn(Hashtable hash_param)
	{
		// 准备数据
		List<TroopSize> ts_list = new List<TroopSize>();
		// Copies each total troop entry into a TroopSize for the TotalTroop window, with m_own
		// becoming m_num.
		for (int i = 0, imax = m_manor_tile_data.m_station_troop.m_total_troop_list.Count;
			i < imax; ++i)
		{
			TroopSize ts = new TroopSize();
			ts.m_id = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_id;
			ts.m_icon_name = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_icon_name;
			ts.m_name = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_name;
			ts.m_num = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_own;
			ts.m_tier = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_tier;
			ts.m_ethnicity = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_ethnicity;
			ts.m_category = m_manor_tile_data.m_station_troop.m_total_troop_list[i].m_category;
			ts_list.Add(ts);
		}

		// 打开界面
		Hashtable map = new Hashtable();
		map.Add("troop_brief_list", ts_list);
		map.Add("troop_num", (int)m_manor_tile_data.m_station_troop.m_troop_total_num);
		MsgManager.Broadcast(MsgHelper.Action("TotalTroop", "action_open"), map);
		yield break;
	}

	//! 点击目标坐标 跳转到世界地图
	public IEnumerator action_target_crood_desc(Hashtable hash_param)
	{
		// Closes every window, this one included, then switches to the world map at the tile's
		// coordinate on the current map server. action_go_btn does exactly the same.
		MdUtil.CloseAllWindow();
		Coord coord = Util.IntToCoord(2500600);
		MdUtil.SwitchToWorldMap(MapModel.GetMapSvrId(), coord.m_x, coord.m_y);
		yield break;
	}

	//! 移动到目标地
	public IEnumerator action_go_btn(Hashtable hash_param)
	{
		MdUtil.CloseAllWindow();
		Coord coord = Util.IntToCoord(2500600);
		MdUtil.SwitchToWorldMap(MapModel.GetMapSvrId(), coord.m_x, coord.m_y);
		yield break;
	}

	//! 此龙的信息
	public IEnumerator action_hero_icon(Hashtable hash_param)
	{
		Hashtable param = new Hashtable();
		param.Add("status", 0);
		param.Add("player_id", m_manor_tile_data.m_station_troop.m_dragon_owner.m_owner_uid);
		MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
		yield break;
	}

	//! 刷新界面 主动
	public IEnumerator action_refresh_detail_page(Hashtable hash_param)
	{
		// Throttle: the refresh is skipped until the window is initialised, while a request is in
		// flight, or when at most 2 game-time units have passed since the last answer. With the
		// last answer at 100, a call at 102 is dropped and a call at 103 proceeds.
		long time_scale = TimerManager.GameTime() - m_last_request_time;
		if ( false == m_has_init || m_is_requesting || time_scale <= 2 )
		{
			yield break;
		}
		// Set before the async request and cleared only by its callbacks, so overlapping update
		// messages do not stack requests.
		m_is_requesting = true;

		// 请求
		MdNetParam param = ManorModel.RequestManorInfo(2500600);
		param.m_suc_callback = action_refresh_detail_page_suc_callback;
		param.m_fail_callback = action_refresh_detail_page_fail_callback;
		NetProtocol.AsyncRequest(param);
	}

	//! 成功 刷新界面 主动
	public void action_refresh_detail_page_suc_callback(NetParam param)
	{
		// A reply that lands after the window was closed is ignored; action_close has already
		// reset the flags.
		if (m_has_init == false)
		{
			return;
		}

		// 刷新界面
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_real_refresh_detail_page"), null);
		// 标记
		m_is_requesting = false;
		// Stamped when the answer arrives, not when the request is sent, so the 2-unit gap counts
		// from the reply.
		m_last_request_time = TimerManager.GameTime();
	}

	//! 失败 刷新界面 主动
	public void action_refresh_detail_page_fail_callback(NetParam param)
	{
		if (m_has_init == false)
		{
			return;
		}

		// 关闭刷新界面
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
		// 标记
		m_is_requesting = false;
		m_last_request_time = TimerManager.GameTime();
	}

	//! 刷新界面
	public IEnumerator action_real_refresh_detail_page(Hashtable hash_param)
	{
		// When the model data is invalid, the current view stays as it is.
		if (ManorModel.ManorDataIsVaild() == false)					// 数据不合法
		{
			yield break;
		}

		m_manor_tile_data = ManorModel.GetManorTileNeedData(2500600);

		// 检查是否有新的列表头
		if (m_manor_tile_data.m_station_troop.m_detail_troop_list.Count >= m_is_display_troop_drop_down.Count)
		{
			// Same flag-growing rule as in action_refresh_manor_occupy, keeping Count + 1 flags.
			for (int i = -1, imax = m_manor_tile_data.m_station_troop.m_detail_troop_list.Count - m_is_display_troop_drop_down.Count;
				i < imax; i += 1)
			{
				m_is_display_troop_drop_down.Add(false);
			}
		}

		// 向下传参数
		AddParam(hash_param, "display_troop_drop_down", m_is_display_troop_drop_down);
		AddParam(hash_param, "manor_tile_data", m_manor_tile_data);
		RenderView(hash_param);
	}

	//! 打开报错信息
	private void SetErrorWindow(string content, int status = 0)
	{
		// Builds the same status/content dialog that several handlers build inline, with no
		// confirm action; every shown call passes status 0.
		Hashtable err_param = new Hashtable();
		err_param.Add("status", status);
		err_param.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
	}
}
