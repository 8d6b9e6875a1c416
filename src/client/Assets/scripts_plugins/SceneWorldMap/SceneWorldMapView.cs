/*
 * Runs the world-map scene view. view_init attaches a camera controller to the map camera, along
 * with three block builders (main map, underlay, lake underlay), an arrow pool and a scene-effect
 * controller. Scene messages arrive as view_* methods that take a Hashtable. Opening places the
 * camera and refreshes blocks over several frames, and closing removes reward effects, arrow
 * assets and music. March arrows are kept per action id and matched against each new task set.
 * Repeating timers and LateUpdate push changed tiles into visible blocks, keep the camera on a
 * followed troop, and switch between the normal and incoming-attack music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * 野外视图管理
 */
public class WorldMapView : SceneBaseView
{
    public string m_plugin_path; //自己的资源路径
    /// <summary>
    /// view_init assigns all three paths, so any values set in the inspector are replaced.
    /// </summary>
    public string m_building_path;
    public string m_texture_path;
    private Transform m_camera;
    /// <summary>
    /// The camera controller added in view_init; almost every method reaches the block builders
    /// through it, so view_init must run before any other message.
    /// </summary>
    private WorldMapCamera m_camera_sp;
    private GameObject m_map_obj;

    private SceneEffectControl m_scene_effect_control;
    private static int m_layer_world_map = 9; //使用起来要注意, 一般在逻辑线程中使用的那几个类我都不统一管理唯一Layer, 应该后边使用者在引用起来的时候使用自己的Layer.

    /// <summary>
    /// Set on every open so that LateUpdate applies changed tiles every frame until the model first
    /// reports a change; after that only the one-second repeat polls.
    /// </summary>
    private bool m_need_refresh_immediately;
    /// <summary>
    /// Stays false until the first open finishes. That open falls back to the city coordinate and
    /// waits one extra frame before fetching cells.
    /// </summary>
    private bool m_init = false; //控制镜头相关逻辑

    /// <summary>
    /// Holds the last nonzero source and target city sizes seen by CoordToLocalPos; an action with
    /// size zero keeps the previous value.
    /// </summary>
    private int last_source_block_size = 0;
    private int last_target_block_size = 0;

    /// <summary>
    /// The move_root of the followed arrow. While m_move_camera is true, LateUpdate pins the camera
    /// to it; the two are set together in view_follow_troop.
    /// </summary>
    private Transform m_troop_trans;
    private bool m_move_camera;

    private ObjInstantian m_place_instant = new ObjInstantian();
    /// <summary>
    /// Arrow pool rooted under AnimationRoot. Arrows are taken with AddItem and given back with
    /// ReturnItem or ReturnAllItem.
    /// </summary>
    private ObjInstantian m_arrow_instant = new ObjInstantian();

    private List<Transform> m_place_trans = new List<Transform>();
    /// <summary>
    /// Maps action id to its arrow; every key corresponds to an arrow currently taken from
    /// m_arrow_instant.
    /// </summary>
    private Dictionary<long, Transform> m_arrow_action_dic = new Dictionary<long, Transform>();

    public override void view_init(Hashtable map)
    {
        m_plugin_path = "prefab/scene/WorldMap/";
        m_building_path = "prefab/scene/WorldMap/Prefab/";
        m_texture_path = "prefab/scene/WorldMap/Texture/";

        m_camera = m_ui_container["world_map_camera"].transform;
        Transform world_map_trans = m_ui_container["world_map_panel"]["world_map"].transform;

        m_ui_container[world_map_trans].sortingLayerID = 4;
        m_ui_container["world_map_camera"]["render_mask"].sortingLayerID = 3;

        m_camera_sp = m_camera.gameObject.AddComponent<WorldMapCamera>();
        m_camera_sp.camera_min_size = 0.63f;
        m_camera_sp.camera_max_size = 0.99f;
        m_camera_sp.camera_start_size = 0.9f;

        // Android screens wider than 750 pixels get one more main-map layer and two more underlay
        // layers. For example, a 1080-wide Android screen builds 2 and 6, while all other cases
        // build 1 and 4.
        int map_layer_num = 1;
        int under_layer_num = 4;
        if (Application.platform == RuntimePlatform.Android && Screen.width > 750)
        {
            ++map_layer_num;
            under_layer_num += 2;
        }
        // All three builders sit on the camera object, but each puts its blocks under its own
        // panel transform.
        m_camera_sp.m_world_map_creat = m_camera.gameObject.AddComponent<MapBlockCreate>();
        GameObject world_map_obj = (GameObject)ResourceManager.Load( m_plugin_path + "WorldMapBlock" );
        m_camera_sp.m_world_map_creat.Init(world_map_trans, world_map_obj, 90, 66, map_layer_num, true, true);

        // An order of -5000 draws camera_under before renderers with a higher order in the same
        // sorting layer.
        m_ui_container["world_map_camera"]["camera_under"].sortingOrder = -5000;
        Transform world_map_under_trans = m_ui_container["world_map_panel"]["world_map_under"].transform;
        m_camera_sp.m_world_map_under = m_camera.gameObject.AddComponent<MapBlockCreate>();
        GameObject world_map_under_obj = (GameObject)ResourceManager.Load(m_plugin_path + "WorldMapUnder");
        m_camera_sp.m_world_map_under.Init(world_map_under_trans, world_map_under_obj, 90, 66, under_layer_num, true, false);

        Transform world_map_lake_under_trans = m_ui_container["world_map_panel"]["world_map_lake_under"].transform;
        m_camera_sp.m_world_map_lake_under = m_camera.gameObject.AddComponent<MapBlockCreate>();
        GameObject world_map_lake_under_obj = (GameObject)ResourceManager.Load(m_plugin_path + "WorldMapLakeUnder");
        // The lake underlay gets 400, 400 and a single layer, where the other two builders get 90,
        // 66 and the computed layer counts.
        m_camera_sp.m_world_map_lake_under.Init(world_map_lake_under_trans, world_map_lake_under_obj, 400, 400, 1, false, false);       

        m_camera_sp.InitWorldMap(500, 1200, 90, 66, 0);

        GameObject arrow_obj = (GameObject)ResourceManager.Load( m_plugin_path + "WorldMapArrow");
        m_arrow_instant.Init(m_ui_container["AnimationRoot"].transform, arrow_obj, 0, 0, 1);

        m_scene_effect_control = gameObject.AddComponent<SceneEffectControl>();
        // The effect controller receives this view, the camera transform, 1 and the shared static
        // layer value.
        m_scene_effect_control.Init(this.transform, m_ui_container["world_map_camera"].transform, 1, m_layer_world_map);
        m_move_camera = false;
    }

    public override void view_uninit(Hashtable map)
    {
        Debuger.LogWarning(m_trans.name + ": view_uninit");
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Debuger.LogWarning(m_trans.name + ": view_open");
        m_ui_container.root.selfActive = true;

        // The map server id is recorded first because SetRenderMask compares against it.
        MapModel.CurrMapSvrId = MapModel.GetMapSvrId();
        SetRenderMask();

        // CheckMusic first runs after 0.05 seconds, then every 2 seconds; it cancels itself once
        // the view's object is inactive.
        InvokeRepeating("CheckMusic", 0.05f, 2f);
        Coord cur_coord = new Coord();
        if (map.Contains("cur_coord"))
        {
            cur_coord = (Coord)map["cur_coord"];
        }
               
        bool offs_center = false;
        if (map.Contains("offs_center"))
        {
            offs_center = (bool)map["offs_center"];
        }

        // On the first open, a missing coordinate (m_x 0) falls back to the city. On later opens
        // it stays zero, the check below fails, and the camera keeps its last position.
        Coord set_coord = cur_coord;
        if (!m_init && cur_coord.m_x == 0)
        {
            set_coord = CityModel.GetCurrCoord();
        }

        if (set_coord.m_x > 0 && set_coord.m_y > 0) 
        {
            // With offs_center the controller's off-centre placement is used; otherwise the plain
            // placement is used.
            if (offs_center)
            {
                m_camera_sp.InitCameraOffPos( set_coord );
            }
            else
            {
                m_camera_sp.InitCameraPos( set_coord );
            }
        }

        // These run whether or not the camera moved, so the stored last position, bounds and max
        // status match where the camera now is.
        m_camera_sp.SetCameraLastPos();
        m_camera_sp.UpdateMaxStatus();
        m_camera_sp.CheckPosition();
        m_camera_sp.SetLastLocalPos(m_camera.localPosition);
        // Clearing the follow flag stops a troop followed before the last close from pulling the
        // camera.
        m_move_camera = false;

        // Only the first open waits for the frame to end before fetching map cells.
        if (!m_init)
        {
            yield return new WaitForEndOfFrame();
        }

        m_camera_sp.LogicGetMapCell();
        // The centre child is selected only when the caller passed a coordinate, not for the city
        // fallback.
        if (cur_coord.m_x != 0) 
        {
            MdUtil.SelectCenterChild(set_coord);
        }
        
        bool open_tip = false;
        if (map.Contains("open_tip"))
        {
            open_tip = (bool)map["open_tip"];
        }
        // Only the main map and underlay are redrawn here; the lake underlay is left as built.
        m_camera_sp.m_world_map_creat.UpdateAllWorldMap(true, false);
        m_camera_sp.m_world_map_under.UpdateAllWorldMap(true, false);

        yield return new WaitForEndOfFrame();
        Hashtable temp = new Hashtable();
		temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        // After one more frame, "<scene name without SCENE_END>:action_open:end" is broadcast with
        // the same name under "plugin".
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_open:end", temp);

        m_camera_sp.CalDistanceFromCity();
        yield return new WaitForEndOfFrame();

        Hashtable hash = new Hashtable();
        // The tile popup opens only when asked for and the coordinate is valid; otherwise a close
        // is sent so that a popup from before does not stay open.
        if (open_tip && MdUtil.CheckCoordVaild(cur_coord.m_x, cur_coord.m_y, true))
        {
            hash.Add("position_id", CityModel.CoordToId(cur_coord));
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_open"), hash);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), hash);
        }

        m_need_refresh_immediately = true;
        // Cancelling before re-arming leaves a single one-second repeat however many times the
        // view is opened.
        CancelInvoke("RefreshChangedMapTileList");
        InvokeRepeating("RefreshChangedMapTileList", 1f, 1f);

        m_init = true;

        m_scene_effect_control.RefreshSceneEffect();

        yield return false;
    }

    private void SetRenderMask()
    {
        // The mask is shown only while the map being viewed belongs to a server other than the
        // player's own.
        if ((UserData.GetServerId()) == MapModel.GetMapSvrId())
        {
            m_ui_container["world_map_camera"]["render_mask"].active = false;
        }
        else
        {
            m_ui_container["world_map_camera"]["render_mask"].active = true;
        }
    }

	public override IEnumerator view_close(Hashtable map)
    {
        Transform collect_effect_trans = m_ui_container["collect_effect_root"].transform;
        // DestroyImmediate removes the child at once, so childCount drops each pass and
        // GetChild(0) always reaches the next child.
        while (collect_effect_trans.childCount > 0)
        {          
            DestroyImmediate(collect_effect_trans.GetChild(0).gameObject);
        }
        // For each loaded arrow asset, the pooled objects under its file name are destroyed (for
        // example "x/arrow_a.prefab" gives "arrow_a") and the asset is unloaded. The list is then
        // emptied so the next visit loads them again.
        foreach( string asset in WorldMapArrow.s_loaded_asset_list)
        {
            string asset_name = System.IO.Path.GetFileNameWithoutExtension(asset);
            WorldMapCamera.m_gameobject_pool.Destory(asset_name);
            ResourceManager.UnLoad(asset);
        }
        WorldMapArrow.s_loaded_asset_list.Clear();

        m_ui_container.root.selfActive = false;
        Debuger.LogWarning( m_ui_container.root.gameObject.name + " , " + m_ui_container.root.selfActive);
        Debuger.LogWarning(m_trans.name + ": view_close");
        Hashtable temp = new Hashtable();
		temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_close:end", temp);

        // The dictionary and the pool are emptied together so that no key points at a returned
        // arrow.
        m_arrow_action_dic.Clear();
        m_arrow_instant.ReturnAllItem();
        CancelInvoke("CheckMusic");
        MusicManager.Stop(Enum_Music.world_scene.ToString());
        MusicManager.Stop(Enum_Music.o_comming_attack.ToString());

		MapModel.ClearCache();

        yield return false;
    }

    public void view_logic_get_map(Hashtable map)
    {
        Debuger.LogWarning("[view_logic_get_map]");

        // Map data is ignored while the view is closed.
        if (!m_ui_container.root.selfActive) {//打开页面才处理
            return;
        }

        SetRenderMask();

        // If the is_foreground key is present, whatever its value, the current refresh rect is
        // sent to WorldMap for syncing instead of fetching cells here.
        if (!map.Contains("is_foreground"))
        {
            m_camera_sp.LogicGetMapCell();
        }
        else
        {
            Vector4 refresh_rect = m_camera_sp.GetRefreshRect();
            Hashtable temp = new Hashtable();
            temp.Add("refresh_rect", refresh_rect);
            MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_sync_map_data"), temp);
        }
    }

    private void view_update_city_distance(Hashtable map)
    {
        m_camera_sp.CalDistanceFromCity();
    }

    public IEnumerator view_all_map_update(Hashtable map)
    {
        bool force_refresh = false;
        if (map.Contains("force_refresh"))
        {
            force_refresh = (bool)map["force_refresh"];
        }
        // Only the main map builder is updated; the underlay is not.
        m_camera_sp.m_world_map_creat.UpdateAllWorldMap(false, force_refresh);

        yield return false;
    }

    public void view_update_block_list(Hashtable map)
    {
        List<string> block_list = (List<string>)map["block_list"];
        // force_update must be present, because unboxing a missing entry throws.
        bool force_update = (bool)map["force_update"];

        m_camera_sp.m_world_map_creat.UpdateBlockList(block_list, force_update);
    }

    /// <summary>
    /// Matches arrows against tasks: existing arrows whose action is still present are updated.
    /// Those entries are removed from the caller's map_task, and whatever remains gets a new arrow.
    /// Arrows whose action is gone are hidden and returned. For example, arrows {1,2} with tasks
    /// {2,3} update 2, add 3 and return 1.
    /// </summary>
    private void view_draw_map_arrow(Hashtable map)
    {
        Dictionary<long, ActionDetail> map_task = (Dictionary<long, ActionDetail>)map["map_task"];

        List<long> del_list = new List<long>();
        foreach (KeyValuePair<long, Transform> arrow_action in m_arrow_action_dic)
        {
            if (map_task.ContainsKey(arrow_action.Key))
            {
                Transform arrow_trans = arrow_action.Value;
                SetMarchTask(arrow_trans, map_task[arrow_action.Key]);
                map_task.Remove(arrow_action.Key);
            }
            else
            {
                // Deleting is deferred because m_arrow_action_dic cannot change while it is being
                // enumerated.
                del_list.Add(arrow_action.Key);
            }
        }

        foreach (KeyValuePair<long, ActionDetail> item in map_task)
        {
            Transform arrow_trans = m_arrow_instant.AddItem();
            m_arrow_action_dic.Add(item.Key, arrow_trans);
            SetMarchTask(arrow_trans, item.Value);
        }

        foreach (long action_id in del_list)
        {
            Transform arrow_trans = m_arrow_action_dic[action_id];
            m_ui_container[arrow_trans].active = false;
            m_arrow_instant.ReturnItem(arrow_trans, false);

            m_arrow_action_dic.Remove(action_id);
        }
    }

    private void SetMarchTask(Transform trans, ActionDetail action)
    {
        Vector3 from_pos = new Vector3();
        Vector3 to_pos = new Vector3();
        // The arrow receives both local endpoints and the camera controller along with the action.
        GetEndPoints(action, ref from_pos, ref to_pos);

		WorldMapArrow arrow = trans.GetComponent<WorldMapArrow>();
		arrow.SetMapArrow(m_camera_sp, from_pos, to_pos, action);
    }

    private void GetEndPoints(ActionDetail action, ref Vector3 from_pos, ref Vector3 to_pos)
    {
        // Status 0 or 1 draws from source to target; any other status swaps the ends.
        bool go = (action.m_action_status == 0 || action.m_action_status == 1);
        from_pos = CoordToLocalPos(action, go);
        to_pos = CoordToLocalPos(action, !go);
    }

    private Vector3 CoordToLocalPos(ActionDetail action, bool from = true)
    {
        // Only the recorded sizes change here; a zero size in the action leaves the last one in
        // place.
        if (action.m_source_city_size != 0)
        {
            last_source_block_size = action.m_source_city_size;
        }

        if (action.m_target_city_size != 0)
        {
            last_target_block_size = action.m_target_city_size;
        }

        float last_source_x = 0;
        float last_source_y = 0;
        float last_target_x = 0;
        float last_target_y = 0;

        // Only the side asked for is looked up; the other side's offsets stay zero and are not
        // used.
        if (from)
        {
            MapModel.CheckAndGetRealCoord(action.m_source_sid, ref last_source_x, ref last_source_y);
        }
        else
        {
            MapModel.CheckAndGetRealCoord(action.m_target_sid, ref last_target_x, ref last_target_y);
        }
       
        // The side's coordinate plus the offsets written by CheckAndGetRealCoord is converted by
        // the main builder. For example, source (100,200) with offsets (5,0) becomes (105,200,0)
        // before conversion.
        Vector3 coord = !from ? new Vector3(action.m_target_crood.m_x + last_target_x, action.m_target_crood.m_y + last_target_y, 0) :
            new Vector3(action.m_source_crood.m_x + last_source_x, action.m_source_crood.m_y + last_source_y, 0);

        Vector3 to_pos = m_camera_sp.m_world_map_creat.CoordToLocalPos(coord);
        return to_pos;
    }
    
    private void view_follow_troop(Hashtable map)
    {
        ActionDetail action = (ActionDetail)map["action"];
        // Following needs an arrow for the action; otherwise following simply stops.
        if (m_arrow_action_dic.ContainsKey(action.m_action_id))    
        {
            Transform arrow_trans = m_arrow_action_dic[action.m_action_id];
            m_troop_trans = m_ui_container[arrow_trans]["move_root"].transform;

            // The troop's world position is moved into the block parent's local space so the
            // builder can turn it into a map coordinate.
            Vector3 destination_local_pos = m_camera_sp.m_world_map_creat.m_map_block_parent.InverseTransformPoint(m_troop_trans.position);

            Coord destination_coord = m_camera_sp.m_world_map_creat.LocalPosToCoord(destination_local_pos);
            if (MdUtil.CheckCoordVaild(destination_coord.m_x, destination_coord.m_y, false))
            {
                m_camera.position = m_troop_trans.position;
                m_camera_sp.SetLastLocalPos(m_camera.localPosition);
                m_move_camera = true;
            }
            else
            {
                // For an invalid coordinate, an error popup with one button opens and TroopPop
                // closes; the follow flag keeps its current value.
                Hashtable temp = new Hashtable();
                temp.Add("status", 0);
                temp.Add("content", DocmData.GetErrorDesc( 10258 ));
                temp.Add("button_num", 1);
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), temp);
                MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_close"), new Hashtable());
            }
        }
        else
        {
            m_move_camera = false;
        }
    }

    private void RefreshChangedMapTileList()
    {
        // Stops its own repeat once the view's object is inactive.
        if (!gameObject.activeSelf)
        {
            CancelInvoke("RefreshChangedMapTileList");
            return;
        }

        if (MapModel.NeedRefreshChangedMapTile())
        {
            Dictionary<int, MapTileBase> change_map = MapModel.GetChangedMapDict();
            foreach (KeyValuePair<int, MapTileBase> map_Tile in change_map)
            {
                GameObject block = m_camera_sp.m_world_map_creat.GetBlock(map_Tile.Value.m_tile_coord);
                // Only active blocks are redrawn, but the whole changed dictionary is cleared
                // afterwards, including entries for blocks not shown.
                if (block != null && block.activeSelf)
                {
                    CellControl cell = block.GetComponent<CellControl>();
                    cell.SetMapBlock(false);
                }
            }

            MapModel.ClearChangedMapDict();
            // The immediate flag clears only after the model reported changes, so LateUpdate keeps
            // polling every frame until then.
            m_need_refresh_immediately = false;
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after this frame's movement, so the camera lands on the troop's final
        // position and the city distance is recalculated from it.
        if (m_move_camera && m_troop_trans.gameObject.activeSelf)
        {
            m_camera.position = m_troop_trans.position;
            m_camera_sp.CalDistanceFromCity();
        }

        if (m_need_refresh_immediately)
        {
            RefreshChangedMapTileList();
        }
    }

    private void view_cancle_follow(Hashtable map)
    {
        m_move_camera = false;
    }

    private Vector3 GetEndPos(ActionDetail action)
    {
        Vector3 end_pos;
        // Status 2 gives the target end; every other status gives the source end.
        if (action.m_action_status == 2)
        {
            end_pos = CoordToLocalPos(action, false);
        }
        else
        {
            end_pos = CoordToLocalPos(action);
        }
        return end_pos;
    }

    private void view_update_max_status(Hashtable map)
    {
        m_camera_sp.UpdateMaxStatus();
    }

    private void CheckMusic()
    {
        // Stops its own repeat once the view's object is inactive.
        if (!m_trans.gameObject.activeSelf)
        {
            CancelInvoke("CheckMusic");
            return;
        }
           
        List<ActionDetail> action_list = WatchTowerModel.GetUnfriendlyList();

        if (!ConfigUtil.GetBoolField(ConfigType.RALLY_WAR_ANIMATION))
        {
            // i advances only when an entry is kept, so neighbouring matches are all removed. For
            // example, types [24,24,5] remove index 0 twice and then step past 5.
            for (int i = 0; i < action_list.Count;)
            {
                ActionDetail action = action_list[i];
                if (action.m_action_type == 24)
                {
                    action_list.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        if (!ConfigUtil.GetBoolField(ConfigType.ATTACK_ANIMATION))
        {
            for (int i = 0; i < action_list.Count; )
            {
                ActionDetail action = action_list[i];
                if (action.m_action_type == 12 || action_list[i].m_action_type == 39)
                {
                    action_list.RemoveAt(i);
                }
                else
                {
                ++i;
                }
            }
        }

		// If unfriendly actions remain and the attack music is not playing, it is started. If that
		// Play call fails, world music is played instead if idle; if it succeeds, world music is
		// stopped.
		if (action_list.Count > 0)
        {
            if (!MusicManager.IsPlaying(Enum_Music.o_comming_attack.ToString() ) )
            {
                if( !MusicManager.Play(Enum_Music.o_comming_attack.ToString(), false, 1f, false) )
                {
                    if (!MusicManager.IsPlaying(Enum_Music.world_scene.ToString()))
                    {
                        MusicManager.Play(Enum_Music.world_scene.ToString(), false, 1f, false);
                    }
                }
                else
                {
                    MusicManager.Stop(Enum_Music.world_scene.ToString());
                }
            }
        }
        else
        {
            // With nothing left, the attack music stops and world music is played, with true as
            // its last argument.
            MusicManager.Stop(Enum_Music.o_comming_attack.ToString());
            MusicManager.Play(Enum_Music.world_scene.ToString(), false, 1f, true);
        }
	}

    private IEnumerator view_play_collect_reward( Hashtable hash_param )
    {
        // All parameters are nested under action_param. start_screen_pos, reward_list and
        // anim_type are required, and sort_order is required whenever sort_layer is given.
        hash_param = (Hashtable)hash_param["action_param"];

        if (hash_param.ContainsKey("play_sound"))
        {
            MusicManager.Play(Enum_Music.sgouji.ToString(), true, 1f, false);
        }

        Vector3 start_screen_pos = ( Vector3 )hash_param["start_screen_pos"];
        List<Reward> reward_list = (List<Reward>)hash_param["reward_list"];
        ResourceManager.LoadAnimation(m_ui_container["collect_effect_root"].transform, "animation/dragon_attack_effect_reward", null);
        Transform reward_root_trans = m_ui_container["collect_effect_root"]["dragon_attack_effect_reward"].transform;
        // The effect root is placed at the world point under the start screen position, seen
        // through the map camera.
        reward_root_trans.position = m_camera.GetComponent<Camera>().ScreenToWorldPoint( start_screen_pos);
        if (hash_param.ContainsKey("sort_layer"))
        {
            m_ui_container[reward_root_trans].sortingLayerID = (int)hash_param["sort_layer"];
            m_ui_container[reward_root_trans].sortingLayerID = (int)hash_param["sort_layer"];
            m_ui_container[reward_root_trans].sortingOrder = (int)hash_param["sort_order"];
        }
        else
        {
            m_ui_container[reward_root_trans].sortingLayerID = 5;
            m_ui_container[reward_root_trans].sortingLayerID = 5;
        }

        // The effect has five nodes, wupin-01 to wupin-05. Nodes beyond the reward count are
        // hidden, and rewards beyond five are not shown; for example, 3 rewards hide 04 and 05.
        int total_node_num = 5;
        for (int i = 0; i < total_node_num; ++i)
        {
            string reward_node_name = "wupin-0" + (i + 1);
            if (i >= reward_list.Count)
            {
                m_ui_container[reward_root_trans][reward_node_name].active = false;
                continue;
            }
            Reward reward = reward_list[i];
            Transform tran = m_ui_container[reward_root_trans][reward_node_name]["ui"].transform;
            RewardUtil.SetReward(m_ui_container[tran].transform, reward, true, false, true);
            m_ui_container[tran].clickable = false;
        } //End for

        // The effect must finish its animators before staying or moving on.
        yield return StartCoroutine(WaitForAnimatorFinish(reward_root_trans));

        if (hash_param.ContainsKey("stay_time"))
        {
            yield return new WaitForSeconds( (float)hash_param["stay_time"]) ;
        }

        int anim_type = (int)hash_param["anim_type"];
        //1 代表横向展示, 2 代表纵向保持一定速度飘动
        if (anim_type == 1)
        {
            m_ui_container[reward_root_trans].PlayTween(true);
            yield return new WaitForSeconds(3);
            DestroyImmediate(reward_root_trans.gameObject);
        }
        else if (anim_type == 2)
        {
            Camera camera = m_camera.GetComponent<Camera>();
            for (int i = 0, imax= reward_list.Count ; i < imax; ++i)
            {
                // Stops at the five nodes the effect has, even if more rewards were passed.
                if (i >= total_node_num)
                {
                    break;
                }
                string reward_node_name = "wupin-0" + (i + 1);
                Transform reward_trans = m_ui_container[reward_root_trans][reward_node_name].transform;
                Vector3 start_pos = camera.WorldToScreenPoint(reward_trans.position);
                Vector3 end_pos = start_pos;
                List<Reward> reward_list1 = new List<Reward>();
                reward_list1.Add(reward_list[i]);
                CollectEffectParam param = EffectModel.GetSimpleCollectParam(end_pos, reward_list1);
                param.scale_start = m_ui_container[reward_trans]["ui"].transform.localScale;
                param.play_immediately = true;

                Hashtable hash_table = new Hashtable();
                hash_table.Add("collect_effect_parma", param);

                MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect") , hash_table);
                if (i == 0)
                {
                    hash_table.Add("play_sound", true);
                }
            }
            DestroyImmediate(reward_root_trans.gameObject);
        } //End else if (anim_type == 2)
    } //End private IEnumerator view_play_collect_reward( Hashtable hash_param )

    //等待当前节点下所有动画状态都完成, 包含子节点
    private IEnumerator WaitForAnimatorFinish(Transform trans_root) 
    {
        // Only the first animator is checked, on layer 0. It is dropped once its object is
        // inactive or normalizedTime reaches 1, so an empty list returns at once.
        List<Animator> anims = new List<Animator>();
        Util.GetAllWidget(trans_root, ref anims);
        while (anims.Count > 0)
        {
            AnimatorStateInfo info = anims[0].GetCurrentAnimatorStateInfo(0);
            if (anims[0].gameObject.activeSelf && info.normalizedTime < 1)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                anims.RemoveAt(0);
            }
        } //End while
    }

    private IEnumerator  view_refresh_map( Hashtable map)
    {
        // Forces a full redraw of the main map and the underlay, unlike view_open, which passes
        // (true, false); the lake underlay is not touched.
        m_camera_sp.m_world_map_creat.UpdateAllWorldMap(false, true);
        m_camera_sp.m_world_map_under.UpdateAllWorldMap(false, true);

        yield break;
    }
}
