/*
 * Drives the server-selection map scene. view_init builds an orthographic WorldMapCamera with two
 * MapBlockCreate grids, a block layer and an under layer, plus a scene effect controller.
 * view_open then bounds the camera to the server map size, centers it, requests the server list
 * and redraws both grids. Block clicks arrive through view_block_click, which selects the cell,
 * pans the camera with a DOTween move and announces the tapped block once the move ends.
 * view_close hides the scene and unloads the under-layer assets recorded in
 * SvrMapNewUnderControl's shared list. view_init must run first, because every other method uses
 * the camera and grids it creates.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ServerMapView : SceneBaseView
{
    public string m_servermap_path;

    Transform m_place_root;
    Transform m_camera;
    WorldMapCamera m_camera_sp;
    GameObject m_map_obj;

    ObjInstantian m_place_instant = new ObjInstantian();
    ObjInstantian m_arrow_instant = new ObjInstantian();

    SceneEffectControl m_scene_effect_control;

    List<Transform> m_place_trans = new List<Transform>();

    /// <summary>
    /// Set on the first open; only that open falls back to the player's current tile when no coord
    /// is passed.
    /// </summary>
    bool m_init = false;

    public override void view_init(Hashtable map)
    {
        m_servermap_path = "prefab/scene/ServerMap/";

        // m_place_root holds the block objects named "x,y" that view_block_click looks up.
        m_place_root = m_ui_container["world_map"].transform;
        m_camera = m_ui_container["world_map_camera"].transform;

        var map_root = m_ui_container["world_map_panel"]["world_map"].transform;
        m_ui_container["map_free_root"].selfActive = false;

        //初始化镜头
        m_camera_sp = m_camera.gameObject.AddComponent<WorldMapCamera>();
        // Orthographic size starts at 1.0, the top of the 0.8–1.0 range, and is set on the Camera
        // directly as well as on WorldMapCamera.
        m_camera_sp.camera_min_size = 0.8f;
        m_camera_sp.camera_max_size = 1.0f;
        m_camera_sp.camera_start_size = 1.0f;
        m_camera_sp.gameObject.GetComponent<Camera>().orthographicSize = 1.0f;
        // Sorting order -5000 keeps camera_under below the block sprites, whose orders are
        // positive multiples of their row.
        m_ui_container["world_map_camera"]["camera_under"].sortingOrder = -5000;

        // Both grids sit on the camera object and are stored on WorldMapCamera, which is how
        // view_open and view_svr_list_load_done reach them for redraws.
        m_camera_sp.m_world_map_creat = m_camera.gameObject.AddComponent<MapBlockCreate>();
        GameObject block_obj = (GameObject)ResourceManager.Load(m_servermap_path +"ServerMapBlock");
        m_camera_sp.m_world_map_creat.Init(map_root, block_obj, 90, 66, 1, true, false);

        var map_under = m_ui_container["world_map_panel"]["world_map_under"].transform;
        m_camera_sp.m_world_map_under = m_camera.gameObject.AddComponent<MapBlockCreate>();
        GameObject block_under = (GameObject)ResourceManager.Load(m_servermap_path+ "ServerMapNewUnder");
        m_camera_sp.m_world_map_under.Init(map_under, block_under, 724 , 724, 1, true, false);
        // The view bounds built in view_open are centered on (250, 500), the midpoint of the 500
        // by 1000 extent given here.
        m_camera_sp.InitWorldMap(500, 1000, 90, 66, 1);

        m_scene_effect_control = gameObject.AddComponent<SceneEffectControl>();
        m_scene_effect_control.Init(transform, m_ui_container["effect_camera"].transform, 1, 10);
    }

    public override void view_uninit(Hashtable map)
    {
        Debuger.LogWarning(m_trans.name + ": view_uninit");
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Debuger.LogWarning(m_trans.name + ": view_open");

        m_ui_container.root.selfActive = true;
        Coord map_size = ServerModel.GetSvrMapSize();
        // The map size is a half-extent around (250, 500): a size of (20, 30) gives corners (230,
        // 470) and (270, 530).
        Coord top_left_coord = new Coord(250 - map_size.m_x, 500 - map_size.m_y);
        Coord bottom_right_coord = new Coord(250 + map_size.m_x, 500 + map_size.m_y);
        m_camera_sp.SetMapViewSize(top_left_coord, bottom_right_coord);

        m_scene_effect_control.RefreshSceneEffect();

        //判断是否打开地图的时候是指定某一个位置
        Coord cur_coord = new Coord();
        if (map.Contains("cur_coord"))
        {
            cur_coord = (Coord)map["cur_coord"];
        }

        Coord set_coord = cur_coord;
        // Only the first open uses the current tile as a fallback; later opens without a coord
        // leave set_coord at zero.
        if (!m_init && cur_coord.m_x == 0)
        {
            set_coord = ServerModel.GetCurrTile().m_tile_coord;
        }
        m_init = true;

        // A zero or negative coord means no target, so the camera keeps its previous position.
        if (set_coord.m_x > 0 && set_coord.m_y > 0)
        {
            //移动到镜头中央
            m_camera_sp.InitCameraPos(set_coord);
        }

        //点击服务器列表
        NetProtocol.AsyncRequest(ServerModel.Request());
        // Only a caller-supplied coord is highlighted; the automatic fallback to the current tile
        // moves the camera without selecting anything.
        if (cur_coord.m_x != 0)
        {
            //选中目标
            MdUtil.SelectCenterChild(set_coord);
        }

        // Both layers are redrawn after the bounds and camera position are set, so the blocks
        // match the new view.
        m_camera_sp.m_world_map_creat.UpdateAllWorldMap(false);
        m_camera_sp.m_world_map_under.UpdateAllWorldMap(false);
        yield return new WaitForEndOfFrame();

        Hashtable temp = new Hashtable();
        temp.Add("plugin", m_trans.name.Replace( SceneManager.SCENE_END, string.Empty));
        // The event name is the plugin name, which is the transform name with
        // SceneManager.SCENE_END removed, followed by ":action_open:end".
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_open:end", temp);

        //更新镜头上限
        m_camera_sp.CalDistanceFromCity();
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_ui_container.root.selfActive = false;
        Debuger.LogWarning(m_ui_container.root.gameObject.name + " , " + m_ui_container.root.selfActive);

        Debuger.LogWarning(m_trans.name + ": view_close");

        //资源回收----特殊地图动画
        foreach (string asset in SvrMapNewUnderControl.s_loaded_assets_list)
        {
            string asset_name = System.IO.Path.GetFileNameWithoutExtension(asset);
            WorldMapCamera.m_gameobject_pool.Destory(asset_name);
            ResourceManager.UnLoad(asset);
        }
        SvrMapNewUnderControl.s_loaded_assets_list.Clear();

        //通知插件关闭完成
        Hashtable temp = new Hashtable();
        temp.Add("plugin", m_trans.name.Replace(SceneManager.SCENE_END, string.Empty));
        MsgManager.Broadcast(m_trans.name.Replace(SceneManager.SCENE_END, string.Empty) + ":action_close:end", temp);

        m_arrow_instant.ReturnAllItem();
        yield return false;
    }

    void view_svr_list_load_done(Hashtable map)
    {
        // Repeats view_open's bounds and redraw steps, recomputing both from ServerModel's current
        // data.
        Coord map_size = ServerModel.GetSvrMapSize();
        Coord top_left_coord = new Coord(250 - map_size.m_x, 500 - map_size.m_y);
        Coord bottom_right_coord = new Coord(250 + map_size.m_x, 500 + map_size.m_y);
        m_camera_sp.SetMapViewSize(top_left_coord, bottom_right_coord);
        m_camera_sp.m_world_map_creat.UpdateAllWorldMap(false);
        m_camera_sp.m_world_map_under.UpdateAllWorldMap(false);
    }

    Transform block_trans;
    GameObject m_last_trans;
    void view_block_click(Hashtable map)
    {
        Coord coord = (Coord)map["coord"];
        // Blocks are named "x,y", so coord (12,34) finds the child "12,34". A click outside the
        // built grid finds nothing and is ignored.
        block_trans = m_place_root.FindChild(coord.m_x + "," + coord.m_y);
        if (block_trans == null) { return; }

        //点击到的block对象
        m_last_trans = block_trans.gameObject;

        ServerBrief tile = ServerModel.GetServerTile(CityModel.CoordToId(coord));
        // Type 0 tiles are not selectable, but m_last_trans is still updated for them.
        if (tile.m_type == 0)
        {
            return;
        }

        MusicManager.Play(Enum_Music.Click_Common.ToString());
        //重绘镜头图
        CellControl cell = m_last_trans.GetComponent<CellControl>();
        if (cell != null)
        {
            cell.SetSelected();

            Hashtable msg = new Hashtable();
            msg.Add("status", 1);
            // The Mask opened here with status 1 is closed right away by OnTweenColorCallBack.
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), msg);

            OnTweenColorCallBack();
            Vector3 target = block_trans.localPosition;
            // DOKill stops any earlier move without running its completion, so only the latest
            // click's callback fires.
            m_camera.DOKill();
            // The camera moves over 0.4 s, snapping to whole units. The completion reads the
            // block_trans field, which always holds the most recent click.
            m_camera.DOLocalMove(target, (float)0.4f, true).OnComplete(CameraMoveOverCallBack);
        }
    }

    /// <summary>
    /// Tells Main which block the camera has arrived at, passing the transform stored by
    /// view_block_click.
    /// </summary>
    void CameraMoveOverCallBack()
    {
        Hashtable msg = new Hashtable();
        msg.Add("trans", block_trans);
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_show_enter_status"), msg);
    }

    /// <summary>
    /// Closes the Mask opened in view_block_click. It is called directly, right after the Mask
    /// opens, and not from a tween.
    /// </summary>
    void OnTweenColorCallBack()
    {
        Debuger.LogWarning("[action_block_click]: " + m_last_trans.name);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
    }
}
