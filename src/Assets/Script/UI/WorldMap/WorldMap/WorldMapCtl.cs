/*
 * Drives the world map scene by turning incoming messages into parameter tables and passing them
 * to RenderView. The static Init subscribes global data and system messages to the WorldMap
 * actions defined below, so a diplomacy change, a server refresh or a kvk switch all end in
 * action_all_map_update. The level_1 actions follow the scene lifecycle. The level_2 actions sync
 * map data behind a mask and build the march-arrow task set. The level_3 actions handle clicks on
 * blocks and arrows, routing a tile click to a panel chosen by the tile's server type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMapCtl : SceneBaseCtl
{
	/// <summary>
	/// Guards action_sync_map_data against overlapping runs: it is set on entry and cleared only
	/// after a successful sync, so a request made while another is pending is dropped.
	/// </summary>
	private bool m_is_showing_mask=false;
    /// <summary>
    /// The block clicked last. OnTweenColorCallBack reads its name to find the coordinate, so
    /// action_block_click must assign it first.
    /// </summary>
    private GameObject m_last_trans;
	public static float OPEN_UIWINDOW_WAIT_SECOND = 0.01f;
    public string m_plugin_path = "prefab/scene/WorldMap/";
	/// <summary>
	/// Several unrelated sources map to the same action_all_map_update, so any of them triggers a
	/// full map redraw.
	/// </summary>
	public static void Init()
	{
		MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_diplomacy_change"),
			MsgHelper.Action("WorldMap", "action_all_map_update"),false);
		MsgManager.AddListener("system:action_svr_change_refresh",
			MsgHelper.Action("WorldMap", "action_all_map_update"),false);
		MsgManager.AddListener("system:action_logic_get_map",
			MsgHelper.Action("WorldMap", "action_logic_get_map"),false);
		MsgManager.AddListener(MsgHelper.Action("kvk", "action_kvk_anim_switch_update"),
			MsgHelper.Action("WorldMap", "action_all_map_update"),false);
        MsgManager.AddListener("data:action_svr_map_action_update",
            MsgHelper.Action("WorldMap", "action_draw_map_arrow"), false);
        MsgManager.AddListener("system:action_update_city_distance",
            MsgHelper.Action("WorldMap", "action_update_city_distance"), false);
        MsgManager.AddListener("system:action_follow_troop",
            MsgHelper.Action("WorldMap", "action_follow_troop"), false);
        MsgManager.AddListener("system:action_cancle_follow",
            MsgHelper.Action("WorldMap", "action_cancle_follow"), false);
        MsgManager.AddListener("system:action_update_max_status",
            MsgHelper.Action("WorldMap", "action_update_max_status"), false);
        MsgManager.AddListener("data:action_update_block_list",
            MsgHelper.Action("WorldMap", "action_update_block_list"), false);
        MsgManager.AddListener("data:kvk_event_update",
            MsgHelper.Action("WorldMap", "action_refresh_map"), false);
	}

    #region level_1

    public override IEnumerator action_init(Hashtable map)
    {
        // Derives the plugin name from the runtime type: WorldMapCtl becomes WorldMap, which is
        // the name action_open later broadcasts to.
        m_cur_plugin = this.GetType().ToString().Replace("Ctl", string.Empty);
        m_trans = this.transform;
        Util.SetActive(m_trans, true);
        // The table is cleared before the transform is added, so the view receives only this map
        // plus trans.
        ClearParam(map);
        AddParam(map, "trans", m_trans);
        RenderView(map);

        yield return null;
    }

    public override IEnumerator action_uninit(Hashtable map)
    {
	    // Relies on m_trans, which action_init sets, so calling this before init throws a
	    // NullReferenceException.
	    Debug.LogWarning(m_trans.name + " action_uninit");
        RenderView(map);
        yield return null;
    }

    public override IEnumerator action_open(Hashtable map)
    {
        MusicManager.Play(Enum_Music.world_scene.ToString(), false, 1.0f, true);

        // Both checks test the same condition: if world_scene started, its volume is ramped; if it
        // did not start, main_scene1 is played instead at a low starting volume.
        if (MusicManager.IsPlaying(Enum_Music.world_scene.ToString()))
        {
            MusicManager.DynamicAddMusicVolume(Enum_Music.world_scene.ToString(), 0.5f, 1.0f);
        }

        if (!MusicManager.IsPlaying(Enum_Music.world_scene.ToString()))
        {
            MusicManager.Play(Enum_Music.main_scene1.ToString(), false, 0.05f, true);
            MusicManager.DynamicAddMusicVolume(Enum_Music.main_scene1.ToString(), 0.05f, 1.0f);
        }

	    Debug.LogWarning(m_trans.name + " action_open");

        // Optional keys are forwarded only when present. offs_center and open_tip are cast to
        // bool, so a non-bool value throws InvalidCastException.
        if (map.ContainsKey("cur_coord"))
        {
            AddParam(map, "cur_coord", map["cur_coord"]);
        }

        if (map.ContainsKey("offs_center"))
        {
            AddParam(map, "offs_center", (bool)map["offs_center"]);
        }

        if (map.ContainsKey("open_tip")) {
            AddParam(map, "open_tip", (bool)map["open_tip"]);
        }

        // Asks this plugin to rebuild its march arrows every time the map opens.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_draw_map_arrow"));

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

    #endregion

    #region level_2

    public IEnumerator action_logic_get_map(Hashtable map)
    {
        if (map.Contains("is_foreground"))
        {
            AddParam(map, "is_foreground", map["is_foreground"]);
        }

        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Requests server data for a rectangle and keeps the map masked until it succeeds. The loop
    /// exits only on success, with no retry limit.
    /// </summary>
    public IEnumerator action_sync_map_data(Hashtable map)
    {
        if (m_is_showing_mask)
            yield break;
        m_is_showing_mask = true;

        // refresh_rect is required. Each float component is truncated by the int cast, so 12.9 is
        // sent as 12.
        Vector4 vec = (Vector4)map["refresh_rect"];
        bool syc_suc = false;
        bool need_resend = false;
        float start_time = Time.realtimeSinceStartup;
        MdNetParam netparam = MapModel.RequestSyncData((int)vec.x, (int)vec.y, (int)vec.z, (int)vec.w);
        // The callbacks only set flags captured by the closure. The polling loop below reacts to
        // them.
        netparam.m_suc_callback = (NetParam arg1) =>
        {
            syc_suc = true;
        };
        netparam.m_fail_callback = (NetParam arg1) =>
        {
            need_resend = true;
        };
		Hashtable hash_param = new Hashtable();
		hash_param.Add("status", 3);
		// Status 3 is used here, while block clicks use status 1.
		MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_param);
		MsgManager.Broadcast(MsgHelper.Action("Mask", "action_mask_change"));

        NetProtocol.AsyncRequest(netparam);
        // Polls every 0.01 seconds of game time, while the timeout is measured in real time.
        while (syc_suc == false)
        {
            yield return new WaitForSeconds(0.01f);
            // Before resending, the timer, error and timeout flag are reset so the reused netparam
            // starts fresh.
            if (need_resend)
            {
                need_resend = false;
                start_time = Time.realtimeSinceStartup;
                netparam.m_error = null;
                netparam.m_is_time_out = false;
                NetProtocol.AsyncRequest(netparam);
            }
            else if (Time.realtimeSinceStartup - start_time > 10.0f)
            {
                need_resend = true;
            }
        }
        // The mask is closed and the guard released only here, after success.
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
        m_is_showing_mask = false;
    }


    public IEnumerator action_all_map_update(Hashtable map)
    {
        if (map.Contains("force_refresh"))
        {
            AddParam(map, "force_refresh", map["force_refresh"]);
        }

        RenderView(map);
        yield return false;
    }

    public IEnumerator action_update_block_list(Hashtable map)
    {
        // cid_list must be present. An empty list returns without rendering.
        List<int> cid_list = (List<int>) map["cid_list"];
        if (cid_list.Count == 0)
        {
            yield break;
        }

        List<string> block_list = new List<string>();
        for(int i = 0; i < cid_list.Count; i++)
        {
            // Each int id becomes a Coord and then a block name, which is the key format the view
            // receives in block_list.
            Coord coord = Util.IntToCoord(cid_list[i]);
            string key = MapBlockCreate.CoordToName(coord.m_x, coord.m_y);
            block_list.Add(key);
        }
        AddParam(map, "block_list", block_list);

        // force_update is always added, defaulting to false when the caller omits it.
        bool force_update = false;
        if (map.Contains("force_update"))
        {
            force_update = (bool) map["force_update"];
        }
        AddParam(map, "force_update", force_update);

        RenderView(map);
        yield return false;
    }

    public IEnumerator action_update_city_distance(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }
        
    /// <summary>
    /// Collects the march actions that get arrows into a dictionary keyed by action id, where the
    /// first entry for an id wins.
    /// </summary>
    public IEnumerator action_draw_map_arrow(Hashtable map)
    {
        Dictionary<long, ActionDetail> sub_task = new Dictionary<long, ActionDetail>();
        // On the player's own server, rally war attacks and the positive march list are included
        // too. On another server, only the march list is used.
        if (MapModel.GetMapSvrId() == UserData.GetServerId())
        {
            List<ActionDetail> ad_self_list = ActionModel.GetMarchList(0);
            List<ActionDetail> ad_self_positive_list = ActionModel.GetPositiveMarchList(1);
            List<ActionDetail> rally_war_list = RallyWarModel.GetRallyWarAttack();
            ad_self_list.AddRange(rally_war_list);
            foreach (var ad in ad_self_list)
            {
                if ((IsTargetActionStatus(ad)) && !sub_task.ContainsKey(ad.m_action_id))
                {
                    sub_task.Add(ad.m_action_id, ad);
                }
            }
            for (int i = 0; i < ad_self_positive_list.Count; i++)
            {
                if (IsTargetActionStatus(ad_self_positive_list[i]) &&
                    !sub_task.ContainsKey(ad_self_positive_list[i].m_action_id))
                {
                    sub_task.Add(ad_self_positive_list[i].m_action_id, ad_self_positive_list[i]);
                }
            }
        }
        else
        {
            List<ActionDetail> ad_self_list = ActionModel.GetMarchList(0);
            foreach (var ad in ad_self_list)
            {
                if ((IsTargetActionStatus(ad)) && !sub_task.ContainsKey(ad.m_action_id))
                {
                    sub_task.Add(ad.m_action_id, ad);
                }
            }
        }

        // Tasks reported by the map are added last, so duplicates of the player's own actions are
        // skipped.
        Dictionary<long, ActionDetail> other_map_task = MapModel.GetMapTask();
        foreach (var kv in other_map_task)
        {
            //检测联盟遇敌战行军,若有父节点,则强制显示父节点
            ActionDetail ad;
            if (RallyWarModel.CanSpeedRallyWar(kv.Value))
            {
                ad = RallyWarModel.GetRallyMainAction(kv.Key, 0);
                // If no main action is found, the task's own action is used and the id is logged.
                if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
                {
                    ad = kv.Value;
                    Debug.LogError("action eroor ~ : " + kv.Key);
                }
            }
            else
            {
                ad = kv.Value;
            }

            // Deduplication means a main action shared by several child tasks is added only once.
            if (IsTargetActionStatus(ad) && !sub_task.ContainsKey(ad.m_action_id))
            {
                sub_task.Add(ad.m_action_id, ad);
            }
        }

        AddParam(map, "map_task", sub_task);
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// Only statuses 0, 1, 2, 4, 6 and 12 qualify; any other status is left off the map.
    /// </summary>
    private bool IsTargetActionStatus(ActionDetail ad)
    {
        return (ad.m_action_status == 0 || ad.m_action_status == 1 || ad.m_action_status == 2 ||
                ad.m_action_status == 12 || ad.m_action_status == 6 || ad.m_action_status == 4);
    }

    #endregion

    #region level_3

    /// <summary>
    /// Plays the click sound, selects the block and opens the panel for its tile. A null block logs
    /// an error and stops.
    /// </summary>
    IEnumerator action_block_click(Hashtable map)
    {
        MusicManager.Play(Enum_Music.putdianj_4.ToString());

        GameObject trans = (GameObject)map["block"];

        if (trans == null)
        {
            Debug.LogError("click null object");
            yield break;
        }

        m_last_trans = trans;
        CellControl cc = m_last_trans.GetComponent<CellControl>();
        // A block without a CellControl is remembered but gets no selection, mask or render.
        if (cc != null)
        {
            cc.SetSelected(); //修改成board背景专用设置贴图的函数

            // 屏蔽底板的点击
            Hashtable param = new Hashtable();
            param.Add("status", 1);
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), param);
            // The mask opened just above is closed at the end of OnTweenColorCallBack, whichever
            // panel opens.
            OnTweenColorCallBack(map, cc);

            RenderView(map);
        }

        yield return false;
    }

    IEnumerator action_map_task_click(Hashtable map)
    {
        // Assumes the clicked arrow carries a WorldMapArrow component.
        Transform trans = (Transform) map["map_task"];
        if (trans != null)
        {
            WorldMapArrow map_arrow = trans.GetComponent<WorldMapArrow>();
            map_arrow.ShowTroop();
            RenderView(map);
        }
        yield return false;
    }

    /// <summary>
    /// Converts the clicked block's name back to a coordinate and position id, then opens the panel
    /// matching the tile's server type.
    /// </summary>
    private void OnTweenColorCallBack(Hashtable map, CellControl cc)
    {
        Debuger.LogWarning("[action_block_click]: " + m_last_trans.name);
        Coord block_coord = MapBlockCreate.NameToCoord(m_last_trans.name);
        Hashtable table = new Hashtable();
        table.Add("position_id", CityModel.CoordToId(block_coord));
        table.Add("is_click", true);
        table.Add("cell_control", cc);
        // Hashtable returns null for a missing key, so block_screen_pos may be forwarded as null.
        table.Add("block_screen_pos", map["block_screen_pos"]);

        MapTileBase tile = MapModel.GetTile(block_coord);

        string section = null;
        switch (tile.m_server_type)
        {
            //玩家
            case (int) MapModel.ServerMapTileType.TILE:
            case (int) MapModel.ServerMapTileType.KING_TILE:
            case (int) MapModel.ServerMapTileType.CITY_TILE:
            case (int) MapModel.ServerMapTileType.SUPER_TILE: 
            case (int) MapModel.ServerMapTileType.MAILCITY_TILE: 
            case (int) MapModel.ServerMapTileType.WAR: 
                section = "WorldmapTile";
                break;
            //野怪
            case (int) MapModel.ServerMapTileType.MONSTER: 
            case (int) MapModel.ServerMapTileType.WORLD_BOSS_MONSTER: 
                section = "MapMonster";
                break;
            //巢穴
            case (int) MapModel.ServerMapTileType.VOLCANO_BEAST_TILE:
            case (int) MapModel.ServerMapTileType.BEAST_TILE: 
                section = "MapNest";
                break;
        }


        // Tile types not listed above open no panel, but the mask is still closed below.
        if (!string.IsNullOrEmpty(section))
        {
            MsgManager.Broadcast(MsgHelper.Action(section, "action_open"), table);
        }
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
    }

    IEnumerator action_follow_troop(Hashtable map)
    {
        // action must be an ActionDetail, otherwise the cast throws.
        AddParam(map, "action", (ActionDetail)map["action"]);
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// These handlers add nothing and only forward the incoming map to the view.
    /// </summary>
    IEnumerator action_cancle_follow(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_update_max_status(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_play_collect_reward(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// Reached through kvk_event_update: it redraws the march arrows and then renders.
    /// </summary>
    IEnumerator action_refresh_map(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("WorldMap","action_draw_map_arrow"), new Hashtable());

        RenderView(map);
        yield return false;
    }
    #endregion

}
