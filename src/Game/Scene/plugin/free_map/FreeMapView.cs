/*
 * Runs the freely laid out city map scene. view_open loads the background, builds the grid node
 * table and creates one FreeObjHandle per SpaceInfo; after that, routed messages reach the view_*
 * handlers, which move, place, pick up, build and save those handles. m_space_hash maps each
 * handle's stored position id to the handle, while the handle's m_obj_info.m_id holds where it
 * currently sits. In edit mode the two may differ until view_edit_save sends the changes or
 * view_edit_cancle moves everything back. Cell occupancy lives in CityModel's node hash and in the
 * A* graph, and SetBuildingStatus keeps both in step so CheckCanBuilding can test a spot;
 * m_obj_handle is the one handle being placed or selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

// 空间自由布局地图的视图
public class FreeMapView : SceneBaseView {
    // 控制资源自动收取时间
    private const float WAIT_REFRESH_BLOCK_TIME = 0.15f;
    /// <summary>
    /// When true, view_init loads the editor grid prefab, view_open lays out and sizes that grid,
    /// and SetNodeStatus tints each cell green when it is used and red when it is freed.
    /// </summary>
    public bool MAP_EDITOR = false;
    private string m_plugin_path;
    // prefab路径
    private string m_building_path;
    /// <summary>
    /// Background prefabs are loaded from this folder plus the map config's m_icon, and the same
    /// folder plus m_last_map_backgound is later used to unload them.
    /// </summary>
    private string m_background_path;
    private string m_fighting_path;
    private string m_texture_path;
    // 动态移动场景
    private Transform m_camera;
    // 地块block
    private GameObject m_map_block;
    // 静态建筑block
    private GameObject m_obj_block;
    // 地形加载( 上面两个范围的动态加载 )
    private FreeMapCreate m_map_creater;
    // 场景摄像机控制
    public FreeMapCamera m_scene_camera;
    // 当前操作建筑
    private FreeObjHandle m_obj_handle;
    // 场景点击操作控制中心
    private FreeMapCtl m_freemap_ctl;
    // 场景特效控制
    private SceneEffectControl m_scene_effect_control;
    
    // 背景图节点
    private Transform m_map_obj;
    /// <summary>
    /// Icon name of the loaded background, set in view_open when a new map id opens;
    /// UnloadBackground builds its unload path from it.
    /// </summary>
    private string m_last_map_backgound;

    /// <summary>
    /// Name suffixes placed after the Util.AddParam(id) prefix: a handle being dragged ends in
    /// moving_block, a settled one in place. view_not_select reads the id back from the name, and
    /// view_open and view_age_change find the castle by looking up its place name.
    /// </summary>
    private string m_moving_block_name = "moving_block";
    private string m_static_block_name = "place";

    // 保存所有的建筑物对象
    private Dictionary<int, FreeObjHandle> m_space_hash = new Dictionary<int, FreeObjHandle>();
    
    // 缓存上一次的地图id
    private int m_last_map_id = -1;
    // 确认建造中的建筑
    private BuildingDetail m_building_detail;
    // 0 新建 1 升级 2 修复
    private int m_upgrade_type;
    
    // 保存所有的add建筑
    private BetterList<FreeObjHandle> m_add_handle_list = new BetterList<FreeObjHandle>();
    /// <summary>
    /// Counter for the synthetic keys of decorations placed during editing. Each placement lowers
    /// it by FREE_MAP_HEIGHT before use, so with H for that height the first decoration asks
    /// PosToId for y = -1 - H and the second for -1 - 2H. Every such key sits in column x = -100 *
    /// FREE_MAP_WIDTH, which view_edit_cancle uses to find them.
    /// </summary>
    private int m_decoration_pos_id = -1;
    // 保存是否落座
    private bool m_is_settle_down = false;
    // 放置是否可落座
    private bool m_can_move = false;

    /// <summary>
    /// Sets the resource paths, loads the block prefabs and wires up the scene camera, click
    /// controller and effect control; view_open relies on m_obj_block and m_scene_camera being set
    /// here first.
    /// </summary>
    public override void view_init(Hashtable map) {
        // plugin初始化
        m_plugin_path = "prefab/scene/FreeMap/";
        m_building_path = "prefab/scene/FreeMap/Prefab/";
        m_background_path = "prefab/scene/FreeMap/Background/";
        m_texture_path = "prefab/scene/FreeMap/Texture/";
        // 摄像机initi
        m_camera = m_ui_container["scene_camera"].transform;
        if (MAP_EDITOR) {
            m_map_block = (GameObject)ResourceManager.Load(m_plugin_path + "free_map_block_editor", null);
        }
        m_obj_block = (GameObject)ResourceManager.Load(m_plugin_path + "free_obj_block", null);
        // People are parented under map_people_root, the node that view_edit_start hides and that
        // view_edit_save and view_edit_cancle show again.
        PeopleControlCtl.SetParent(m_ui_container["map_people_root"].transform);
        
        m_scene_camera = m_camera.GetOneWidget<FreeMapCamera>();
        m_freemap_ctl = base.transform.GetOneWidget<FreeMapCtl>();
        // 场景特效控制初始化
        m_scene_effect_control = base.gameObject.AddComponent<SceneEffectControl>();
        m_scene_effect_control.Init(base.transform, m_ui_container["effect_camera"].transform, 0, 10);
        // 特例：plugin_other
        m_scene_camera.InitBirdCloud();
    }

    /// <summary>
    /// Only logs; handles, nodes and the cached map id are kept.
    /// </summary>
    public override void view_uninit(Hashtable map) {
        Debuger.LogWarning(m_trans.name + ": view_uninit");
    }

    public override IEnumerator view_open(Hashtable map) {
        // 等待烟雾渲染完成
        yield return new WaitForEndOfFrame();
        // Reads map_config from the hashtable on every open, and reads space_info_list only when
        // the map id changed.
        Debuger.LogWarning(m_trans.name + ": view_open");
        m_ui_container.root.selfActive = true;
        FreeMapInfo map_info = (FreeMapInfo)map["map_config"];
        // Any earlier background is destroyed and unloaded before the new one is created, so the
        // lookup by the name map_background finds the current one.
        this.UnloadBackground();
        // 加载背景
        Transform map_icon_root = m_ui_container["map_icon_root"].transform;
        GameObject obj_ins = ResourceManager.LoadInstantiate(m_background_path + map_info.m_icon);
        m_map_obj = obj_ins.transform;
        m_map_obj.parent = map_icon_root;
        // view_edit_start and view_edit_end find this node by the name map_background to add or
        // remove its OnClickHandle.
        m_map_obj.name = "map_background";
        Util.SetLayer(m_map_obj.gameObject, map_icon_root.gameObject.layer);
        m_map_obj.localScale = Vector3.one;
        // The same offset is given to map_oracle_root on a new map, so both layers line up over
        // the grid.
        m_map_obj.localPosition = new Vector3(14f, 21f, 0f);
        // A very low sorting order keeps the background drawn behind everything else in the
        // container.
        m_ui_container[m_map_obj].sortingOrder = -10000;

        // An optional effect prefab named after the icon plus _effect; the null check lets maps
        // that have none open normally.
        GameObject map_ani = ResourceManager.LoadInstantiate(m_background_path + map_info.m_icon + "_effect");
        if (map_ani != null) {
            map_ani.transform.parent = m_map_obj;
            map_ani.transform.localPosition = Vector3.zero;
            m_ui_container[map_ani].layer = m_map_obj.gameObject.layer;
            map_ani.transform.localScale = Vector3.one;
        }
        m_scene_camera.InitSceneCamera(map_icon_root.gameObject, m_ui_container["free_map_root"].gameObject);
        // Full rebuild only when the map id differs from the last one opened; m_last_map_id starts
        // at -1, so the first open always takes this branch.
        if (m_last_map_id != map_info.m_id) {
            m_ui_container["map_oracle_root"].transform.localPosition = new Vector3(14f, 21f, 0f);
            // 生成astar
            AstarPath.active.Scan();
            // Every coordinate of the map size gets a fresh unused MapNode in CityModel's node
            // hash. CheckCanBuilding treats an id missing from that hash as outside the map.
            // Dictionary.Add throws if an id is already present, so the hash must not hold these
            // ids yet.
            List<int> coord_list = FreeMapCreate.GetAllCoords(0, map_info.m_size);
            foreach (var id in coord_list) {
                MapNode node = new MapNode();
                node.m_id = id;
                CityModel.GetNodeHash().Add(id, node);
            }
            // The map creater supplies IdToPos, PosToId and FormatLocation for every placement
            // below. It is added only on this branch, so reopening the same map reuses it.
            m_map_creater = m_ui_container["map_block_root"].gameObject.AddComponent<FreeMapCreate>();
            if (MAP_EDITOR) {
                var map_block_root = m_ui_container["map_block_root"].transform;
                // Always removes child 0, because DestroyImmediate detaches it at once and
                // childCount shrinks each pass.
                while (map_block_root.childCount > 0) {
                    GameObject.DestroyImmediate(map_block_root.GetChild(0).gameObject);
                }
                m_map_creater.Init(m_ui_container["map_block_root"].transform, m_map_block, map_info.m_size, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
                m_map_creater.CalCell();
            }
            Transform map_obj_root = m_ui_container["map_obj_root"].transform;
            // Handles from an earlier map are destroyed before the new list is created, so
            // clearing m_space_hash leaves no old handle under map_obj_root.
            while (map_obj_root.childCount > 0) {
                GameObject.DestroyImmediate(map_obj_root.GetChild(0).gameObject);
            }
            List<SpaceInfo> space_info_list = (List<SpaceInfo>)map["space_info_list"];
            m_space_hash.Clear();
            // Each SpaceInfo is created with set_status true, so its cells are marked used right
            // away; a repeated m_id would make the Add below throw.
            for (int i = 0; i < space_info_list.Count; i ++) {
                SpaceInfo obj_info = space_info_list[i];
                FreeObjHandle handle = AddBuilding(obj_info, true);
                // 保存建筑物
                m_space_hash.Add(obj_info.m_id, handle);
            }
            // Only handles with type 0 and status 3 get action_add_building here.
            // view_age_change_end later sends it for every handle.
            foreach (var kvp in m_space_hash) {
                if (kvp.Value.m_obj_info.m_type == 0 && kvp.Value.m_obj_info.m_status == 3) {
                    Hashtable hash_param = new Hashtable();
                    hash_param.Add("building", kvp.Value.gameObject);
                    MsgManager.Broadcast(MsgHelper.Action("building", "action_add_building"), hash_param);
                }
            }
            CityModel.SetSpaceChanged(space_info_list);
            m_last_map_id = map_info.m_id;
            m_last_map_backgound = map_info.m_icon;
            Util.SetLayer(base.gameObject, base.gameObject.layer);
            // 唐城
            int castle_pos = BuildingModel.GetPosByType(0);
            Transform castle = m_ui_container[Util.AddParam(castle_pos) + m_static_block_name].transform;
            if (castle != null) {
                MoveCamera(castle.localPosition);
            }
        } else {
            // 只刷新建筑物
            MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_svr_city_list_update"), new Hashtable());
            // 对比时代进度
            ForceUpdateBuild();
        }
        // After one more frame, background clicks are allowed again and a plugin end message is
        // sent. The message name is the transform name without SceneManager.SCENE_END, and it
        // tells listeners the open has finished.
        yield return new WaitForEndOfFrame();
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_refresh_allow_click_background"), new Hashtable());
        Hashtable temp = new Hashtable();
        temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_open:end", temp);
        m_scene_effect_control.RefreshSceneEffect();
        yield return false;
    }

    /// <summary>
    /// Unloads the background and hides the root but keeps handles, nodes and m_last_map_id. That
    /// is why reopening the same map takes the light refresh branch of view_open.
    /// </summary>
    public override IEnumerator view_close(Hashtable map) {
        this.UnloadBackground();
        m_ui_container.root.selfActive = false;
        Debuger.LogWarning(m_ui_container.root.gameObject.name + " , " + m_ui_container.root.selfActive);
        Debuger.LogWarning(m_trans.name + ": view_close");
        Hashtable hash_param = new Hashtable();
        hash_param.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_close:end", hash_param);
        yield return false;
    }

    // 切换时代完成
    private void view_age_change_end(Hashtable map) {
        // Clears all people, then sends action_add_building for every handle regardless of type or
        // status.
        PeopleControlCtl.Clear();
        foreach (var kvp in m_space_hash) {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("building", kvp.Value.gameObject);
            MsgManager.Broadcast(MsgHelper.Action("building", "action_add_building"), hash_param);
        }
    }

    private void RecoverResourcePeople() {
        // Same broadcast loop as view_age_change_end but without clearing PeopleControlCtl first,
        // so existing people are kept.
        foreach (var kvp in m_space_hash) {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("building", kvp.Value.gameObject);
            MsgManager.Broadcast(MsgHelper.Action("building", "action_add_building"), hash_param);
        }
    }

    // 返回所有孩子
    private void ReturnChild(Transform parent) {
        // Removes index 0 each pass, since DestroyImmediate detaches the child at once; walking
        // rising indices would skip every other child.
        while (parent.childCount > 0) {
            MonoBehaviour.DestroyImmediate(parent.GetChild(0).gameObject);
        }
    }

    // 引导开始
    private void view_guide_begin(Hashtable map) {
        // Before a guide step, zoom returns to the start size and the selected handle's colour
        // tween is turned off; m_obj_handle itself is kept.
        ResetCamera();
        if (m_obj_handle != null) {
            m_obj_handle.TweenColor(false);
        }
    }

    // 更新场景建筑物
    public IEnumerator view_svr_city_list_update(Hashtable map) {
        // Compares CityModel's current space list with m_space_hash and recreates only entries
        // that changed. While editing it stops after the wait, so local edit positions are not
        // overwritten.
        yield return new WaitForSeconds(WAIT_REFRESH_BLOCK_TIME);
        if (EditModel.isEdit) {
            yield break;
        }
        int i = 0;
        List<SpaceInfo> space_info_list = CityModel.GetSpaceInfo();
        Dictionary<int, SpaceInfo> new_space_hash = new Dictionary<int, SpaceInfo>();
        // Builds a lookup by position id in which a later entry with the same m_id replaces an
        // earlier one, so Add never throws on repeats.
        for (i = 0; i < space_info_list.Count; i ++) {
            if (new_space_hash.ContainsKey(space_info_list[i].m_id)) {
                new_space_hash.Remove(space_info_list[i].m_id);
            }
            new_space_hash.Add(space_info_list[i].m_id, space_info_list[i]);
        }
        Dictionary<int, FreeObjHandle> prefab_hash = new Dictionary<int, FreeObjHandle>();
        // Copies the live handles, keyed by their current m_obj_info.m_id, but leaves out handles
        // parked at the id PickUpObj assigns after moving a handle to (10000, 10000). Parked
        // handles are therefore not carried into the new m_space_hash.
        foreach (KeyValuePair<int, FreeObjHandle> de in m_space_hash) {
            FreeObjHandle handle = de.Value;
            // 剔除弃用的建筑
            if (handle.m_obj_info.m_id != m_map_creater.PosToId(10000f, 10000f)) {
                prefab_hash.Add(handle.m_obj_info.m_id, handle);
            }
        }

        List<int> lv_up_adding_scene_list = new List<int>();
        List<int> adding_scene_list = new List<int>();
        // A server entry with an unknown id is always added. A known id is skipped when
        // CheckTwoSpaceInfo returns false. Otherwise it is recreated, going to the level-up list
        // when CheckIsBuildingDone is true. Example: id 5 present in both, with both checks true,
        // lands in lv_up_adding_scene_list.
        for (i = 0; i < space_info_list.Count; i ++) {
            // 创建
            SpaceInfo info = space_info_list[i];
            if (prefab_hash.ContainsKey(info.m_id)) {
                // 判断是否重复
                if (!CityModel.CheckTwoSpaceInfo(prefab_hash[info.m_id].m_obj_info, info)) {
                    continue;
                }
                if (CityModel.CheckIsBuildingDone(prefab_hash[info.m_id].m_obj_info, info)) {
                    lv_up_adding_scene_list.Add(info.m_id);
                }
                else {
                    adding_scene_list.Add(info.m_id);
                }
            } else {
                adding_scene_list.Add(info.m_id);
            }
        }
        List<int> removing_scene_list = new List<int>();
        // A live handle is removed when its id is gone from the server list or CheckTwoSpaceInfo
        // returns true for it. This matches the re-add rule above, so a changed building is
        // destroyed first and then created again.
        foreach (var kv in prefab_hash) {
            // 删除
            SpaceInfo info = kv.Value.m_obj_info;
            if (new_space_hash.ContainsKey(info.m_id)) {
                // 判断是否重复
                if (CityModel.CheckTwoSpaceInfo(new_space_hash[info.m_id], info)) {
                    removing_scene_list.Add(info.m_id);
                }
            } else {
                removing_scene_list.Add(info.m_id);
            }
        }
        // 删除已有的refresh s2c
        for (i = 0; i < removing_scene_list.Count; i ++) {
            // Cells are freed before the object is destroyed, so the node hash and the A* graph
            // stop counting the old footprint.
            SetBuildingStatus(prefab_hash[removing_scene_list[i]], false);
            MonoBehaviour.DestroyImmediate(prefab_hash[removing_scene_list[i]].gameObject);
            prefab_hash.Remove(removing_scene_list[i]);
        }
        // From here m_space_hash holds only the handles that survived the diff.
        m_space_hash = prefab_hash;

        for (i = 0; i < adding_scene_list.Count; i ++) {
            SpaceInfo info = new_space_hash[adding_scene_list[i]];
            // A level 1 entry is marked done only in a refresh that removed nothing. That flag
            // later decides whether action_add_building is sent for it.
            if (removing_scene_list.Count == 0 && info.m_building_level == 1) {
                info.m_is_building_done = true;
            }
            // New handles are created with set_status false; their cells are marked used only
            // after a frame, in the loop below.
            FreeObjHandle handle = AddBuilding(info, false);
            m_space_hash.Add(adding_scene_list[i], handle);
            m_add_handle_list.Add(handle);
        }
        // Level-up entries are always marked done, so each of them gets a broadcast below.
        for (i = 0; i < lv_up_adding_scene_list.Count; i ++) {
            SpaceInfo info = new_space_hash[lv_up_adding_scene_list[i]];
            info.m_is_building_done = true;
            FreeObjHandle handle = AddBuilding(info, false);
            m_space_hash.Add(lv_up_adding_scene_list[i], handle);
            m_add_handle_list.Add(handle);
        }
        yield return new WaitForEndOfFrame();
        // Walks the list from the end so RemoveAt(i) never shifts entries not yet visited. Handles
        // destroyed meanwhile compare equal to null and are simply dropped.
        for (i = m_add_handle_list.size - 1; i >= 0 ; i --) {
            if (m_add_handle_list[i] != null) {
                SetBuildingStatus(m_add_handle_list[i], true);
                FreeObjHandle handle = m_add_handle_list[i];
                // Only finished buildings trigger a broadcast: level 1 sends action_add_building,
                // any higher level sends action_refresh_building.
                if (handle.m_obj_info.m_is_building_done) {
                    Hashtable hash_param = new Hashtable();
                    hash_param.Add("building", handle.gameObject);
                    // 操作一个人
                    if (handle.m_obj_info.m_building_level == 1) {
                        MsgManager.Broadcast(MsgHelper.Action("building", "action_add_building"), hash_param);
                    } else {
                        MsgManager.Broadcast(MsgHelper.Action("building", "action_refresh_building"), hash_param);
                    }
                }
            }
            m_add_handle_list.RemoveAt(i);
        }
        yield return false;
    }

    // 切换到建造场景
    private void view_building(Hashtable map) {
        // Enters build placement for the BuildingDetail and upgrade type found in action_param.
        Hashtable action_param = (Hashtable)map["action_param"];
        m_building_detail = (BuildingDetail)action_param["building_detail"];
        m_upgrade_type = (int)action_param["upgrade_type"];
        if (m_obj_handle != null) {
            // 隐藏上一次的handle
            m_obj_handle.TweenColor(false);
            GameObject.Destroy(m_obj_handle.gameObject);;
            m_obj_handle = null;
        }
        // CityModel gives a prepare SpaceInfo that is placed at the first valid position near the
        // camera. An id of -1 means no room: error text is shown and the method returns before
        // entering BuildingMode.
        SpaceInfo info = CityModel.GetOnePrepareBuildingSpace(m_building_detail.m_id);
        int id = CityModel.GetValidPosByCameraPos(info.m_size, m_camera.localPosition.x, m_camera.localPosition.y);
        if (id == -1) {
            Hashtable builded_hash = new Hashtable();
            builded_hash.Add("content", DocmData.GetErrorDesc(20054));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), builded_hash);
            return;
        }
        // The preview is named moving_block and its cells are never marked used, so
        // CheckCanBuilding tests it only against other buildings. It is also never added to
        // m_space_hash.
        m_obj_handle = AddObj(info);
        m_obj_handle.transform.name = m_moving_block_name;
        Vector3 pos = m_map_creater.IdToPos(id);
        MoveCamera(pos);
        m_obj_handle.MoveTo(pos);
        // m_id is recomputed from the snapped position so that later moves and the build request
        // use an id that IdToPos and PosToId agree on.
        m_obj_handle.m_obj_info.m_id = m_map_creater.PosToId(pos.x, pos.y);
        // 设置建筑方阵占地
        m_can_move = CheckCanBuilding(m_obj_handle);
        m_obj_handle.SetSelected(true);
        m_obj_handle.SetBuildStatus(true);
        // 关闭主界面按钮
        m_freemap_ctl.BuildingMode = true;
    }

    private void view_single_edit_begin(Hashtable map) {
        // Chooses the handle whose current m_obj_info.m_id equals pos_id, frees its cells, renames
        // it moving_block while keeping its id, then starts BuildingMode. If nothing matches or no
        // background is loaded, it stops after the search.
        int pos_id = (int)map["pos_id"];
        if (m_obj_handle != null) {
            m_obj_handle.TweenColor(false);
            GameObject.Destroy(m_obj_handle.gameObject);;
            m_obj_handle = null;
        }
        foreach (var kvp in m_space_hash) {
            if (kvp.Value.m_obj_info.m_id == pos_id) {
                m_obj_handle = kvp.Value;
                break;
            }
        }
        if (m_map_obj == null || m_obj_handle == null) {
            return;
        }
        // 移除节点
        SetBuildingStatus(m_obj_handle, false);
        // 设置建筑方阵占地
        SetBuildingInfoName(m_obj_handle, m_obj_handle.m_obj_info.m_id, m_moving_block_name);
        m_obj_handle.SetSelected(true);
        m_can_move = CheckCanBuilding(m_obj_handle);
        // 关闭主界面按钮
        m_freemap_ctl.BuildingMode = true;
    }

    // 全收起
    private void view_pick_up_all_building(Hashtable map) {
        // Any handle being placed is first sent through action_not_select. Then every handle whose
        // type is not 1 is parked, and its m_space_hash key, not its current id, goes into
        // EditModel's pick-up list.
        if (m_obj_handle != null) {
            MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
        }
        EditModel.ClearPickUpList();
        foreach (var kvp in m_space_hash) {
            if (kvp.Value.m_obj_info.m_type != 1) {
                // 收起建筑
                PickUpObj(kvp.Value);
                // 保存下来
                EditModel.AddPickUpPos(kvp.Key);
            }
        }
        m_obj_handle = null;
        ResetMoveValue();
    }
    
    // 落座
    private void view_settle_down_building(Hashtable map) {
        // Places either a picked-up building, found by pos_id in m_space_hash, or a new
        // decoration, when pos_id is -1 and building_id is given, at the first free spot near the
        // camera.
        int pos_id = (int)map["pos_id"];
        if (m_obj_handle != null) {
            // Before switching, the current handle is resolved through action_select if its spot
            // is valid, or action_not_select if it is not.
            if (!m_can_move) {
                m_is_settle_down = false;
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
            }else {
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_select"), new Hashtable());
            }
        }
        if (pos_id != -1) {
            m_obj_handle = m_space_hash[pos_id];
        } else {
            // 装饰物
            SpaceInfo info = CityModel.GetOnePrepareBuildingSpace((int)map["building_id"]);
            m_obj_handle = AddObj(info);
        }
        if (SettleDownBuilding(m_obj_handle)) {
            // 装饰物
            if (pos_id == -1) {
                // The decoration is stored under a synthetic key in the far column -100 *
                // FREE_MAP_WIDTH. SetBuildingInfoName gives it that key as name and m_id, and
                // EditModel.AddSpaceList is called while m_id still equals that key. Then m_id is
                // set back to the placed cell, so key and m_id differ as they do for any moved
                // building.
                m_decoration_pos_id -= Const.FREE_MAP_HEIGHT;
                var tmp_pos_id = m_map_creater.PosToId(-100 * Const.FREE_MAP_WIDTH, m_decoration_pos_id);
                m_space_hash.Add(tmp_pos_id, m_obj_handle);
                var ori_pos_id = m_obj_handle.m_obj_info.m_id;
                SetBuildingInfoName(m_obj_handle, tmp_pos_id, m_static_block_name);
                EditModel.AddDecorationUseById((int)map["building_id"]);
                EditModel.AddSpaceList(m_obj_handle.m_obj_info);
                m_obj_handle.m_obj_info.m_id = ori_pos_id;
            } else {
                // 新位置
                EditModel.AddSpaceList(m_obj_handle.m_obj_info);
            }
            // On success, a block_mesh_collider message with is_settle_down true selects the
            // placed handle so it can be dragged at once; view_block_mesh_collider reads the flag
            // and skips freeing its cells.
            ResetMoveValue();
            var temp_hash = new Hashtable();
            temp_hash.Add("button", m_ui_container[m_obj_handle.transform]["block_mesh_collider"].transform);
            temp_hash.Add("is_settle_down", true);
            MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_block_mesh_collider"), temp_hash);
        } else {
            // 落座失败
            if (pos_id == -1) {
                // On failure a new decoration is destroyed, while an existing building goes back
                // into the pick-up list under its pos_id.
                MonoBehaviour.DestroyImmediate(m_obj_handle.gameObject);
            } else {
                // 收起
                EditModel.AddPickUpPos(pos_id);
            }
            var temp_hash = new Hashtable();
            temp_hash.Add("content", DocmData.GetErrorDesc(20054));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), temp_hash);
        }
    }

    // 收起建筑物
    private void view_pick_up_button(Hashtable map) {
        // Parks the current handle, clears its selection and reports that moving ended; for type 2
        // the message also carries can_save true.
        if (m_obj_handle != null) {
            PickUpObj(m_obj_handle);
            m_obj_handle.SetSelected(false);
            Hashtable param = new Hashtable();
            param.Add("moving", false);
            if (m_obj_handle.m_obj_info.m_type == 2) {
                param.Add("can_save", true);
            }
            MsgManager.Broadcast(MsgHelper.Action("scene", "action_moving_building"), param);
            m_obj_handle = null;
            ResetMoveValue();
        }
    }
    // 结束编辑
    private IEnumerator view_edit_cancle(Hashtable map) {
        // Undoes an edit session. A handle being moved is first renamed place at its current id.
        // Handles under a synthetic decoration key are freed and destroyed, and handles whose
        // current id differs from their key are sent back to the key's position.
        int last_move_id = -1;
        if (m_obj_handle != null) {
            m_obj_handle.SetSelected(false);
            last_move_id = m_obj_handle.m_obj_info.m_id;
            SetBuildingInfoName(m_obj_handle, m_obj_handle.m_obj_info.m_id, m_static_block_name);
            m_obj_handle = null;
            ResetMoveValue();
        }
        List<int> decoration_id_list = new List<int>();
        foreach (var kv in m_space_hash) {
            // Decorations are recognised by the x coordinate of their key, the column
            // view_settle_down_building reserves for them.
            Coord coord = FreeMapCreate.IdToCoord(kv.Key);
            if (coord.m_x == -100 * Const.FREE_MAP_WIDTH) {
                // 装饰物，删除
                // 收起
                SetBuildingStatus(kv.Value, false);
                GameObject.DestroyImmediate(kv.Value.gameObject);
                decoration_id_list.Add(kv.Key);
            }
            else if (kv.Key != kv.Value.m_obj_info.m_id) {
                Vector3 local_pos = m_map_creater.IdToPos(kv.Key);
                // The handle that was being dragged is freed only when m_can_move is true. A
                // blocked spot's cells belong to other buildings, and freeing them would mark
                // those buildings' cells free.
                if (last_move_id == kv.Value.m_obj_info.m_id) {
                    if (m_can_move) {
                        SetBuildingStatus(kv.Value, false);
                    }
                } else {
                    SetBuildingStatus(kv.Value, false);
                }
                kv.Value.MoveTo(local_pos);
                kv.Value.SetDepth();
            }
        }
        // Keys are removed after the loop, since changing a Dictionary during foreach throws.
        for (int i = 0; i < decoration_id_list.Count; i++) {
            m_space_hash.Remove(decoration_id_list[i]);
        }
        // A frame later every remaining handle takes its key again as name and id, and has its
        // cells marked used.
        yield return new WaitForEndOfFrame();
        foreach (var kv in m_space_hash) {
            SetBuildingInfoName(kv.Value, kv.Key, m_static_block_name);
            SetBuildingStatus(kv.Value, true);
        }
        // 恢复小人
        m_ui_container["map_people_root"].active = true;
    }

    // 开始编辑
    private void view_edit_start(Hashtable map) {
        // Makes sure the background carries exactly one OnClickHandle for editing, then hides the
        // people layer.
        GameObject obj = (GameObject)m_ui_container["map_icon_root"]["map_background"].gameObject;
        OnClickHandle click_handle = obj.GetComponent<OnClickHandle>();
        if (click_handle == null) {
            obj.AddComponent<OnClickHandle>();
        }
        m_ui_container["map_people_root"].active = false;
    }

    private void view_edit_end(Hashtable map) {
        // allow_click_menu decides whether the background keeps its OnClickHandle or loses it.
        GameObject obj = (GameObject)m_ui_container["map_icon_root"]["map_background"].gameObject;
        bool allow_click_menu = (bool)map["allow_click_menu"];
        OnClickHandle click_handle = obj.GetComponent<OnClickHandle>();
        if (allow_click_menu) {
            if (click_handle == null) {
                obj.AddComponent<OnClickHandle>();
            }
        }else {
            if (click_handle != null) {
                MonoBehaviour.DestroyImmediate(click_handle);
            }
        }
    }

    // 点击建筑物
    private void view_block_mesh_collider(Hashtable map) {
        // A message with BuildingMode only re-checks the current spot, and only while the edit
        // status is 0. Other messages carry the tapped collider under button.
        if (map.Contains("BuildingMode")) {
            if (EditModel.GetEditStatus() == 0) {
                if (m_can_move) {
                    MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_select"), new Hashtable());
                } else {
                    MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
                }
            }
            return;
        }
        Transform parent_root = (Transform)map["button"];
        // In edit mode the tapped handle becomes current, and its m_space_hash key is sent with
        // action_scene_click_building. Edit mode 1 picks it up at once; mode 0 starts dragging it.
        if (EditModel.isEdit) {
            m_obj_handle = parent_root.GetOneWidget<FreeObjHandle>();
            m_is_settle_down = false;
            if (map.ContainsKey("is_settle_down")) {
                m_is_settle_down = (bool)map["is_settle_down"];
            }
            Hashtable hash_param = new Hashtable();
            int pos_id = GetRealPosId(m_obj_handle);
            hash_param.Add("pos_id", pos_id);
            MsgManager.Broadcast(MsgHelper.Action("scene", "action_scene_click_building"), hash_param);
            if (EditModel.GetEditMode() == 1) {
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_pick_up_button"), new Hashtable());
            }
            else if (EditModel.GetEditMode() == 0) {
                m_obj_handle.SetSelected(true);
                m_obj_handle.transform.name = m_obj_handle.transform.name.
                    Replace(m_static_block_name, m_moving_block_name);
                // A handle that has just settled keeps its cells as they are, because
                // SettleDownBuilding never marked them used; any other handle frees its footprint
                // before moving.
                if (!m_is_settle_down) {
                    SetBuildingStatus(m_obj_handle, false);
                }
                m_can_move = CheckCanBuilding(m_obj_handle);
                m_freemap_ctl.BuildingMode = true;
                // Running tweens are killed first, so repeated taps do not stack punch scales on
                // the transform.
                m_obj_handle.DOKill();
                m_obj_handle.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1f);
                Hashtable param = new Hashtable();
                param.Add("moving", true);
                param.Add("pos_id", pos_id);
                MsgManager.Broadcast(MsgHelper.Action("scene", "action_moving_building"), param);
            }
        }else {
            FreeObjHandle tmp_handle = parent_root.GetOneWidget<FreeObjHandle>();
            // Outside edit mode a tap only clears the current selection tint and forgets the
            // handle.
            if (m_obj_handle != null) {
                m_obj_handle.TweenColor(false);
            }
            m_obj_handle = null;
        }
    }

    // 点击地图背景
    private void view_map_background(Hashtable map) {
        // With BuildingMode set, a background tap re-checks the current spot; otherwise, outside
        // edit mode, it deselects the current handle.
        if (map.Contains("BuildingMode")) {
            if (m_can_move) {
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_select"), new Hashtable());
            } else {
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
            }
            return;
        }
        if (!EditModel.isEdit) {
            if (m_obj_handle != null) {
                m_obj_handle.TweenColor(false);
                m_obj_handle = null;
            }
        }
    }

    private void view_reset_obj_color(Hashtable map) {
        // Turns off the selection tint and forgets the handle without moving or destroying it.
        if (m_obj_handle != null) {
            m_obj_handle.TweenColor(false);
            m_obj_handle = null;
        }
    }

    /// <summary>
    /// Confirms the current placement; a blocked spot only shows a tip and returns.
    /// </summary>
    private IEnumerator view_select(Hashtable map) {
        if (!m_can_move) {
            TipDetail tip_detail = new TipDetail();
            tip_detail.m_content = "NEED DOC: you can't place here.";
            tip_detail.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 18);
            tip_detail.m_music = (int) Enum_Music.warning_tip;
            tip_detail.m_tip_type = 1;
            TipModel.AddTips(tip_detail);
            yield break;
        }
        if (EditModel.isEdit) {
            MusicManager.Play(Enum_Music.building_place.ToString(), false, 1f, false);
            // In edit status 0 the dragged handle settles as place at its current id and has its
            // cells marked used. Other statuses also clear the build look and ask for
            // action_edit_save.
            if (EditModel.GetEditStatus() == 0) {
                m_obj_handle.SetSelected(false);
                m_obj_handle.SetDepth();
                SetBuildingInfoName(m_obj_handle, m_obj_handle.m_obj_info.m_id, m_static_block_name);
                SetBuildingStatus(m_obj_handle, true);
                m_obj_handle.DOKill();
                m_obj_handle.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1f);
                if (EditModel.GetEditMode() == 0) {
                    Hashtable param = new Hashtable();
                    param.Add("moving", false);
                    MsgManager.Broadcast(MsgHelper.Action("scene", "action_moving_building"), param);
                }
                m_obj_handle = null;
            }else {
                SetBuildingInfoName(m_obj_handle, m_obj_handle.m_obj_info.m_id, m_static_block_name);
                SetBuildingStatus(m_obj_handle, true);
                m_obj_handle.SetBuildStatus(false);
                m_obj_handle.SetDepth();
                MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_edit_save"), new Hashtable());
            }
        } else {
            MdNetParam mdnp;
            // The async path is taken only when no guide is running, the detail has type 0 and
            // BuildingModel says no sync is needed; the request is then sent without waiting for a
            // reply.
            if (!GuideModel.IsGuideing() && m_building_detail.m_type == 0 
            && !BuildingModel.IsBuildNeedSync(m_building_detail)) {
                // 异步建造
                // 蒙层转圈
                Hashtable hash_param = new Hashtable();
                hash_param.Add("status", 1);
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_param);
                // A mask spinner shows for 0.33 seconds before the request goes out.
                yield return new WaitForSeconds(0.33f);
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), hash_param);
                // The preview stops taking taps before the request, so it cannot start another
                // action while the build is pending.
                m_ui_container[m_obj_handle.gameObject].clickable = false;
                mdnp = BuildingModel.RequestBuild(m_building_detail, m_upgrade_type, m_obj_handle.m_obj_info.m_id);
                NetProtocol.AsyncRequest(mdnp);
                MusicManager.Play(Enum_Music.Start_to_Build.ToString(), false, 1f, false);
                // The finish sound plays for upgrades or repairs, and for builds whose build time
                // is zero.
                if (m_upgrade_type != 0  ||
                    m_building_detail.m_build_time == 0){
                    MusicManager.Play(Enum_Music.wancheng.ToString(), false, 1f, false);
                }
                if (m_building_detail.m_build_time == 0 || m_upgrade_type != 0) {
                    TipDetail tip_detail = new TipDetail();
                    tip_detail.m_music = 0;
                    BuildingAttribute ba = BuildingModel.GetBuildingAttribute(m_building_detail.m_id);
                    int doc_id;
                    // The tip text id depends on whether the building has no level; the next level
                    // and the name are joined by & to fill its placeholders.
                    if (ba.m_without_level) {
                        doc_id = 216;
                    } else {
                        doc_id = 3;
                    }
                    tip_detail.m_tip_type = 4;
                    tip_detail.m_icon_name = m_building_detail.m_icon_name;
                    tip_detail.m_content_type = 3;
                    tip_detail.m_title = DocmData.GetTipsNameLabel(doc_id);
                    tip_detail.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(doc_id), m_building_detail.m_next_level + "&" + m_building_detail.m_name);
                    TipModel.AddTips(tip_detail);
                }
                // 等待 wait_refreash 的时间，建造的消息队列已经处理完立即建造的建筑物
                yield return new WaitForSeconds(WAIT_REFRESH_BLOCK_TIME);
                m_obj_handle.TweenColor(false);
                // The preview was never added to m_space_hash, so destroying it removes it
                // completely.
                MonoBehaviour.DestroyImmediate(m_obj_handle.gameObject);
                m_obj_handle = null;
                // 重新清楚地形数据后再重置移动数据
                yield return new WaitForEndOfFrame();
                ResetMoveValue();
                yield break;
            } 
            // 修复建筑  以及 季节性免费时期和要求玩家同步建造的建筑
            if (m_building_detail.m_type == 0) {
                // 等待服务器让原建筑消失
                mdnp = BuildingModel.RequestBuildSync(m_building_detail, m_upgrade_type, m_obj_handle.m_obj_info.m_id);
            }else {
                // 等待装饰物建造
                mdnp = BuildingModel.RequestBuildDecoration(m_building_detail, m_obj_handle.m_obj_info.m_id);
            }
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            m_ui_container[m_obj_handle.gameObject].clickable = false;
            int err_code = NetProtocol.GetErrCode(mdnp, true);
            // Only a zero error code plays a sound and waits for the refresh; on error the preview
            // is destroyed all the same.
            if (err_code == 0) {
                // 整理数组
                if (m_upgrade_type == 0) {
                    MusicManager.Play(Enum_Music.Start_to_Build.ToString(), false, 1f, false);
                } else {
                    MusicManager.Play(Enum_Music.wancheng.ToString(), false, 1f, false);
                }
                yield return new WaitForSeconds(WAIT_REFRESH_BLOCK_TIME);
            }
            m_obj_handle.TweenColor(false);
            MonoBehaviour.DestroyImmediate(m_obj_handle.gameObject);
            m_obj_handle = null;
            // 重新清楚地形数据后再重置移动数据
            yield return new WaitForEndOfFrame();
        }
        // Runs after the edit branch and the sync path, so BuildingMode always ends here.
        ResetMoveValue();
    }
    
    private void view__d_collect_icon(Hashtable map) {
        // Converts the icon's world position to screen space through the scene camera and starts
        // one reward fly effect from there.
        Transform icon = (Transform)map["icon"];
        int type = (int)map["type"];
        Vector3 score_pos = m_camera.GetComponent<Camera>().WorldToScreenPoint(icon.position);
        Hashtable hash_param = new Hashtable();
        // 收集资源icon
        List<Reward> reward_list = new List<Reward>();
        Reward tmp_reward;
        tmp_reward = new Reward();
        // Type 5 becomes reward type 1 and any other type becomes reward type 3; m_id keeps the
        // type. Example: type 5 with num 30 gives m_type 1, m_id 5, m_num 30.
        if (type == 5) {
            tmp_reward.m_type = 1;
        } else {
            tmp_reward.m_type = 3;
        }
        tmp_reward.m_id = type;
        tmp_reward.m_num = (int)map["num"];
        reward_list.Add(tmp_reward);
        
        CollectEffectParam param = EffectModel.GetSimpleCollectParam(score_pos, 
            reward_list, null, default(Vector3), false);
        hash_param.Add("collect_effect_parma", param);
        hash_param.Add("play_sound", true);
        // 飞行特效
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hash_param);
    }

    private void PlayCollectEffect(int pos_id) {
        Hashtable hash_param = new Hashtable();
        // Same fly effect, but its parameters come from the building at pos_id instead of a single
        // reward.
        CollectEffectParam param = EffectModel.GetBuildingCollectParam(pos_id);
        hash_param.Add("collect_effect_parma", param);
        // 飞行特效
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hash_param);
    }

    private void view_not_select(Hashtable map) {
        // Cancels the current placement. In edit status 0, a handle that just settled goes back
        // through action_pick_up_btn. Other edit statuses cancel the whole edit. Outside edit mode
        // the preview handle is destroyed.
        if (EditModel.isEdit) {
            if (EditModel.GetEditStatus() == 0) {
                if (m_is_settle_down) {
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_pick_up_btn"), new Hashtable());
                } else {
                    m_obj_handle.SetSelected(false);
                    // The moved handle returns to the id encoded in its name. Dragging changes
                    // m_id but never the name, so the name still holds the start position.
                    m_obj_handle.gameObject.name = m_obj_handle.gameObject.name.Replace(
                        m_moving_block_name, m_static_block_name);
                    List<string> param_list = m_obj_handle.gameObject.name.GetParamList();
                    // An empty parameter list logs and returns early, leaving m_obj_handle and
                    // BuildingMode unchanged.
                    if (param_list.Count == 0) {
                        Debuger.LogError("param_list error.");
                        return;
                    }
                    int id = int.Parse(param_list[0]);
                    m_obj_handle.m_obj_info.m_id = id;
                    Vector3 local_pos = m_map_creater.IdToPos(id);
                    m_obj_handle.MoveTo(local_pos);
                    SetBuildingStatus(m_obj_handle, true);
                    m_obj_handle.DOKill();
                    m_obj_handle.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1f);
                    if (EditModel.GetEditMode() == 0) {
                        Hashtable param = new Hashtable();
                        param.Add("moving", false);
                        MsgManager.Broadcast(MsgHelper.Action("scene", "action_moving_building"), param);
                    }
                }
            } else {
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), null);
            }
        }
        else {
            if (m_obj_handle != null) {
                m_obj_handle.TweenColor(false);
                MonoBehaviour.Destroy(m_obj_handle.gameObject);
            }
        }
        // Every path except the early return ends with no current handle and BuildingMode off.
        m_obj_handle = null;
        // 重新清楚地形数据后再重置移动数据
        ResetMoveValue();
    }

    // 建筑框选模式下点击回收物收集
    private void view_select_erase_model(Hashtable map) {
        // In selection erase mode, any handle being placed is first cancelled through
        // action_not_select.
        if (m_obj_handle != null) {
            MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
        }
    }

    // 取消建造
    private void view_change_to_scene(Hashtable map) {
        // Switching scene cancels a pending placement the same way.
        if (m_obj_handle != null) {
            MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_not_select"), new Hashtable());
            return;
        }
    }

    private void view_move__d_place(Hashtable map) {
        // 已经开始编辑
        if (EditModel.isEdit) {
            // Any drag during editing marks unsaved local changes.
            EditModel.hasLocalChange = true;
        }
        Hashtable param = (Hashtable)map["action_param"];
        Transform parent_root = (Transform)param["button"];
        Vector3 v3 = (Vector3)param["pos"];
        bool building = (bool)param["building"];
        // The dragged point is snapped to the grid, and the move sound plays only when the snapped
        // cell id differs from the last one. The name still holds the starting id.
        v3 = m_map_creater.FormatLocation(v3.x, v3.y);
        m_obj_handle.MoveTo(v3);
        if (m_map_creater.PosToId(v3.x, v3.y) != m_obj_handle.m_obj_info.m_id) {
            MusicManager.Play(Enum_Music.building_moving.ToString(), true, 1f, false);
        }
        m_obj_handle.m_obj_info.m_id = m_map_creater.PosToId(v3.x, v3.y);
        // 设置建筑方阵占地
        m_can_move = CheckCanBuilding(m_obj_handle);
    }

    private void view_move_place_over(Hashtable map) {
        // When a drag ends in edit status 0 on a valid spot, the placement is confirmed
        // automatically; a blocked spot stays selected.
        if (EditModel.isEdit) {
            if (EditModel.GetEditStatus() == 0) {
                if (m_can_move) {
                    MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_select"), new Hashtable());
                }
            }
        }
    }

    // 保存
    private IEnumerator view_edit_save(Hashtable map) {
        // Sends all edit results in one request. A type 0 handle whose current id differs from its
        // key becomes key:id, for example a handle stored under 120 now at 135 gives 120:135. A
        // type 2 handle sitting on a map node becomes id:building_id.
        if (m_obj_handle != null) {
            m_obj_handle.SetSelected(false);
            // 清楚地形数据
            m_obj_handle = null;
            ResetMoveValue();
        }
        EditModel.hasLocalChange = false;
        string edit_result = string.Empty;
        List<string> change_list = new List<string>();
        List<string> decoration_list = new List<string>();
        List<int> id_list = new List<int>();
        List<int> remain_decoration_id_list = new List<int>();
        Dictionary<int, MapNode> node_hash = CityModel.GetNodeHash();
        foreach (var kv in m_space_hash) {
            int id = kv.Value.m_obj_info.m_id;
            if (kv.Value.m_obj_info.m_type == 0) {
                if (id != kv.Key) {
                    change_list.Add(kv.Key + ":" + id);
                }
            } else if (kv.Value.m_obj_info.m_type == 2 && node_hash.ContainsKey(id)) {
                decoration_list.Add(id + ":" + kv.Value.m_obj_info.m_building_id);
                // Building ids of decorations still on the map are kept, so their prefabs are not
                // unloaded below.
                if (!remain_decoration_id_list.Contains(kv.Value.m_obj_info.m_building_id)) {
                    remain_decoration_id_list.Add(kv.Value.m_obj_info.m_building_id);
                }
            }
            // Any handle whose current id is not a map node, such as a synthetic decoration key,
            // is listed for removal once the save succeeds.
            if (!node_hash.ContainsKey(id)) {
                id_list.Add(kv.Key);
            }
        }
        int err_code = 0;
        MdNetParam mdnp = CityModel.RequestEditorResult(change_list, decoration_list);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        err_code = NetProtocol.GetErrCode(mdnp, true);
        // On success the listed handles leave m_space_hash and are destroyed. A prefab is unloaded
        // only when no remaining decoration uses the same building id. Edit closes and Main opens
        // whatever the result.
        if (err_code == 0) {
            Debuger.LogError("move over!");
            List<int> build_id_list = new List<int>();
            for (int i = 0; i < id_list.Count; i ++) {
                int build_id = m_space_hash[id_list[i]].m_obj_info.m_building_id;
                FreeObjHandle drop_obj = m_space_hash[id_list[i]];
                m_space_hash.Remove(id_list[i]);
                if (!remain_decoration_id_list.Contains(build_id)) {
                    ResourceManager.UnLoad(m_building_path + drop_obj.m_building_inst_obj.m_builded_obj.name);
                }
                MonoBehaviour.DestroyImmediate(drop_obj.gameObject);
            }
        }
        MsgManager.Broadcast(MsgHelper.Action("Edit", "action_close"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_open"), new Hashtable());
        // 恢复小人
        m_ui_container["map_people_root"].active = true;
        yield return false;
    }

    private IEnumerator view_age_change(Hashtable map) {
        // Closes all windows, masks input, resets zoom and pans to the castle; the wait below
        // lasts exactly the pan time MoveCamera returned, or zero without a castle.
        MdUtil.CloseAllWindow(string.Empty);
        Hashtable param = new Hashtable();
        param.Add("status", 1);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), param);
        ResetCamera();
        float move_time = 0f;
        int castle_pos = BuildingModel.GetPosByType(0);
        Transform castle = m_ui_container[Util.AddParam(castle_pos) + m_static_block_name].transform;
        if (castle != null) {
            move_time = MoveCamera(castle.localPosition);
        }
        
        yield return new WaitForSeconds(move_time);
        //跟换至bgm
        MusicManager.StartPlayProminentMusic(Enum_Music.shidaiguodu.ToString(), 0.5f, 0.5f);

        Camera main_camera = m_scene_camera.cur_camera;
        float start_time = Time.realtimeSinceStartup;
        float start_size = FreeMapCamera.m_camera_start_size;
        m_scene_camera.SetScaleBegin();
        // Over three real-time seconds, the camera size moves from the start size to the max size.
        // Example: at 1.5 seconds it sits halfway between the two.
        while (Time.realtimeSinceStartup - start_time < 3f) {
            m_scene_camera.SetCameraSize(Mathf.Lerp(start_size, FreeMapCamera.camera_max_size, (Time.realtimeSinceStartup - start_time) / 3f));
            yield return new WaitForEndOfFrame();
        }
        // AgeChangeOver stays false while the request runs. The loop body runs once: success
        // breaks out and opens the age effect, while an error sets the flag back to true, closes
        // the mask and ends the coroutine.
        CityModel.AgeChangeOver = false;
        while (true) {
            MdNetParam mdnp = CityModel.RequestUpdateAge();
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code == 0) {
                break;
            }
            CityModel.AgeChangeOver = true;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action("AgeEffect", "action_open"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
    }

    // ---------------------------------private function---------------------------------
    private void SetNodeStatus(int id, bool status = false) {
        // Writes the node back under the same id with m_used set to status; ids missing from the
        // node hash are ignored, so no cells are added outside the map.
        MapNode node = new MapNode();
        if (CityModel.GetNodeHash().ContainsKey(id)) {
            node = CityModel.GetNodeHash()[id];
            CityModel.GetNodeHash().Remove(id);
            node.m_used = status;
            CityModel.GetNodeHash().Add(id, node);
            if (MAP_EDITOR) {
                // In editor mode the grid cell for this id is tinted green when used and red when
                // freed.
                GameObject obj = m_map_creater.GetObject()[id];
                if (obj != null) {
                    if (status) {
                        m_ui_container[obj].color = Color.green;
                    } else {
                        m_ui_container[obj].color = Color.red;
                    }
                }
            }
        }
    }
    // 添加建筑物
    private FreeObjHandle AddBuilding(SpaceInfo obj_info, bool set_status = true) {
        // set_status true marks the handle's cells used at once; false leaves that to the caller.
        FreeObjHandle handle = AddObj(obj_info);
        if (set_status) {
            SetBuildingStatus(handle, true);
        }
        return handle;
    }

    private FreeObjHandle AddObj(SpaceInfo obj_info) {
        // Instantiates a block named by id plus place, parents it under map_obj_root at z -2 with
        // that root's layer, attaches a FreeObjHandle and moves it to IdToPos(m_id). Node
        // occupancy is not touched here.
        GameObject mesh_parent = (GameObject)GameObject.Instantiate(m_obj_block);
        mesh_parent.name = Util.AddParam(obj_info.m_id) + m_static_block_name;
        mesh_parent.transform.parent = m_ui_container["map_obj_root"].transform;
        mesh_parent.transform.localScale = Vector3.one;
        mesh_parent.transform.localPosition = new Vector3(0, 0, -2f);
        m_ui_container[mesh_parent].active = true;
        m_ui_container[mesh_parent].layer = m_ui_container["map_obj_root"].layer;
        FreeObjHandle handle = mesh_parent.AddComponent<FreeObjHandle>();
        handle.Init(obj_info);
        Vector3 local_pos = m_map_creater.IdToPos(obj_info.m_id);
        handle.MoveTo(local_pos);
        handle.SetDepth();
        return handle;
    }

    private bool CheckCanBuilding(FreeObjHandle handle) {
        // A spot is valid only when every id in the footprint exists in the node hash and none is
        // used; the first failing id stops the scan. Example: one id outside the map returns false
        // even if all others are free. The result also sets the handle's build tint.
        bool can_building = true;
        foreach (var id in handle.GetCoordList()) {
            if (!CityModel.GetNodeHash().ContainsKey(id)) {
                can_building = false;
                break;
            }
            if (CityModel.GetNodeHash()[id].m_used) {
                can_building = false;
                break;
            }
        }
        handle.SetBuildStatus(can_building);
        return can_building;
    }

    private void ResetCamera() {
        m_scene_camera.SetCameraSize(FreeMapCamera.m_camera_start_size);
    }

    private void SetAstarGraph(Transform root, bool flag) {
        // Puts the footprint collider at z -1 when the building is occupied and at -10 when it is
        // freed, then asks A* to update only the collider's bounds. Handles without that collider
        // are skipped.
        MeshCollider astar_mesh_collider = m_ui_container[root]["astar_mesh_collider"].transform.GetOneWidget<MeshCollider>();
        if (astar_mesh_collider != null) {
            if (flag) {
                astar_mesh_collider.transform.localPosition = new Vector3(
                astar_mesh_collider.transform.localPosition.x, astar_mesh_collider.transform.localPosition.y, -1f);
            } else {
                astar_mesh_collider.transform.localPosition = new Vector3(
                astar_mesh_collider.transform.localPosition.x, astar_mesh_collider.transform.localPosition.y, -10f);
            }
            var bound = astar_mesh_collider.bounds;
            AstarPath.active.UpdateGraphs(bound, Time.deltaTime);
        }
    }

    private void PickUpObj(FreeObjHandle handle) {
        // Parks a handle far off the map at (10000, 10000) under the matching id. Selected handles
        // are not freed here, matching the selection paths that already freed their footprint.
        EditModel.hasLocalChange = true;
        if (!handle.IsSelected()) {
            SetBuildingStatus(handle, false);
        }
        handle.MoveTo(Vector3.one * 10000f);
        int id = m_map_creater.PosToId(10000f, 10000f);
        SetBuildingInfoName(handle, id, m_static_block_name);
    }

    // 重置移动数据
    private void ResetMoveValue() {
        // Only BuildingMode is cleared; m_can_move keeps its last value.
        m_freemap_ctl.BuildingMode = false;
    }

    private float MoveCamera(Vector3 pos) {
        // Clamps the target through CheckCameraPosition, then pans linearly at 300 units per
        // second with a 0.5 second cap, killing any earlier pan first. Example: 90 units takes 0.3
        // seconds, while 600 units would take 2 seconds but is cut to 0.5.
        Vector3 temp_v3 = m_scene_camera.CheckCameraPosition(pos);
        float move_time = (m_camera.localPosition - temp_v3).magnitude / 300f;
        move_time = move_time > 0.5f ? 0.5f : move_time;
        m_camera.DOKill();
        m_camera.DOLocalMove(temp_v3, move_time).SetEase(Ease.Linear);
        return move_time;
    }

    // 找空位放置建筑
    // 将建筑物放置到摄像机指定位置
    private bool SettleDownBuilding(FreeObjHandle handle) {
        // Returns false when no spot near the camera fits the size. Otherwise it deselects the
        // handle, pans to the spot, renames it place with that id and re-checks it, without
        // marking its cells used.
        int id = CityModel.GetValidPosByCameraPos(handle.m_obj_info.m_size, m_camera.localPosition.x, m_camera.localPosition.y);
        if (id == -1) {
            return false;
        }
        handle.SetSelected(false);
        Vector3 pos = m_map_creater.IdToPos(id);
        MoveCamera(pos);
        handle.MoveTo(pos);
        handle.SetDepth();
        SetBuildingInfoName(handle, id, m_static_block_name);
        m_can_move = CheckCanBuilding(handle);
        return true;
    }

    private void SetBuildingStatus(FreeObjHandle handle, bool flag) {
        // 重置Astar节点
        SetAstarGraph(handle.transform, flag);
        foreach (var id in handle.GetCoordList()) {
            SetNodeStatus(id, flag);
        }
    }

    // 获取建筑物真正的Key
    private int GetRealPosId(FreeObjHandle handle) {
        // Linear search for the key the handle is stored under, which can differ from its current
        // m_obj_info.m_id while editing; it returns -1 when the handle is not stored.
        foreach (var kvp in m_space_hash) {
            if (kvp.Value == handle) {
                return kvp.Key;
            }
        }
        Debuger.LogError("[ERROR]: Can't get GetRealPosId.");
        return -1;
    }

    // 修改建筑物位置
    private void SetBuildingInfoName(FreeObjHandle handle, int id, string end) {
        // Name and m_id change together; the m_space_hash key is left as it is.
        handle.gameObject.name = Util.AddParam(id) + end;
        handle.m_obj_info.m_id = id;
    }

    // hack：解决变为原始建造状态的bug
    private void ForceUpdateBuild() {
        // Finds the first handle with building id 63 and recreates it from its own info, with
        // m_is_building_done false and set_status false, under the same key. If the old handle was
        // queued in m_add_handle_list, the new one replaces it there. The method returns straight
        // after changing m_space_hash, so the foreach never moves on past the change.
        foreach (var pair in m_space_hash) {
            if (pair.Value.m_obj_info.m_building_id != 63) {
                continue;
            }
            var pos_id = pair.Key;
            var info = pair.Value.m_obj_info;
            info.m_is_building_done = false;
            MonoBehaviour.DestroyImmediate(pair.Value.gameObject);
            m_space_hash.Remove(pair.Key);
            var handle = this.AddBuilding(info, false);
            m_space_hash.Add(pos_id, handle);
            // 更动队列
            if (m_add_handle_list.Contains(pair.Value)) {
                m_add_handle_list.Remove(pair.Value);
                m_add_handle_list.Add(handle);
            }
            return;
        }
    }

    private void UnloadBackground() {
        // Unloads the prefab named by m_last_map_backgound and destroys the background node when
        // one exists.
        if (m_map_obj != null) {
            ResourceManager.UnLoad(m_background_path + m_last_map_backgound);
            MonoBehaviour.DestroyImmediate(m_map_obj.gameObject);
        }
    }
}
