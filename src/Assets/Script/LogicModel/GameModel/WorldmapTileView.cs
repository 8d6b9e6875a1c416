/*
 * Drives the popup that floats over a selected world-map tile and shows its details and action
 * buttons. view_open stores the tile from the message map and starts the SetPagePos coroutine.
 * That coroutine waits for the world-map scene and the tile's block, pans the world-map camera
 * until the popup fits a screen band, then fills the page and starts the per-frame follow in
 * LateUpdate. SetMapTip picks one of six pages by the tile's server type, and each Fill method
 * chooses sub-status tabs and may start a once-per-second Invoke timer. When a timer expires it
 * broadcasts close or refresh and asks MapModel to re-fetch the tile, and a touch on other UI
 * closes the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class WorldmapTileView : WindowBaseView
{
    /// <summary>
    /// Screen-space band the popup must fit in, set in view_init to the full width and the vertical
    /// span from 20% to 70% of the screen height.
    /// </summary>
    private Rect m_constraint_rect = new Rect();
    /// <summary>
    /// Popup bounds in screen pixels, rebuilt in SetPagePos from the four bound_* markers and then
    /// centred on the tile's screen position.
    /// </summary>
    private Rect m_winow_rect = new Rect();
    private Camera m_cur_camera;
    /// <summary>
    /// True only while SetPagePos waits for the camera pan tween, so that view_close during the pan
    /// does not hide the window.
    /// </summary>
    private bool m_is_opening = false;
    /// <summary>
    /// Gates LateUpdate; it stays false until SetPagePos has positioned and filled the page, so the
    /// popup never follows a block that has not been found yet.
    /// </summary>
    private bool m_window_opened = false;
    /// <summary>
    /// World-map block the popup is anchored to; m_last_block_tran_name holds its name at lookup
    /// time so UpdateCameraPosition can tell if the block was renamed or destroyed.
    /// </summary>
    private Transform m_block_tran = null;
    private string m_last_block_tran_name = null;

    /// <summary>
    /// Bit mask of every UI camera layer from CAMERA_BEGIN_LAYER up to but not including
    /// CAMERA_END_LAYER, used by CloseWindow to test touches against other UI.
    /// </summary>
    private int m_ui_mask;
    /// <summary>
    /// Found once by SetPagePos and kept across openings, so later openings skip the scene search.
    /// </summary>
    private Camera m_cache_world_map_camera = null;
    private Transform m_world_map_panel = null;
    /// <summary>
    /// Every descendant named march_icon; SetMapTip sets their icons by the name of each one's
    /// parent button.
    /// </summary>
    private List<Transform> m_march_icon_trans_list;
    private TabGroup m_page_tabs = new TabGroup();
    /// <summary>
    /// Tile currently shown; replaced on every open and refresh, and read by all fill and timer
    /// methods.
    /// </summary>
    private MapTileBase m_map_tile;
    /// <summary>
    /// Header sub-tab picked in FillResourceStationData; SetResourceProcess writes the supply count
    /// into it, so it must be set before that method runs.
    /// </summary>
    private UITransform m_resource_header_trans = null;
    /// <summary>
    /// Name of the page that is showing, used by SetBookMark to find that page's bookmark,
    /// information and profile buttons.
    /// </summary>
    private string m_tab_name = string.Empty;

    /// <summary>
    /// Colour of the last relation ring; SetRelationBackground compares against it so a refresh
    /// that changes the relation replays the ring effect.
    /// </summary>
    private Color m_last_anim_color = new Color();

    public WorldmapTileView()
    {
    }

    /// <summary>
    /// Runs once to cache the page layout: registers the six pages as mutually exclusive tabs,
    /// computes the constraint band and builds the UI layer mask.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        window_depth = 2;

        // Prepare registers these child names so the indexers below can look them up by name.
        m_ui_container.Prepare(new string[]{
            "space_tile_page",
            "player_city_page",
            "camp_page",
            "resource_station_page",
			"idol_page",
			"manor_page",
            "relation_bg_root"
        });

        m_march_icon_trans_list = Util.GetAllTrans(transform,"march_icon");

        // Rect.Set takes x, y, width, height, so on a 1000-pixel-high screen the band runs from
        // y=200 to y=700 across the full width.
        m_constraint_rect.Set(0,Screen.height*0.2f,Screen.width,Screen.height*0.5f);
        m_page_tabs.AddTab(m_ui_container["space_tile_page"].transform);
        m_page_tabs.AddTab(m_ui_container["player_city_page"].transform);
        m_page_tabs.AddTab(m_ui_container["camp_page"].transform);
        m_page_tabs.AddTab(m_ui_container["resource_station_page"].transform);
		m_page_tabs.AddTab(m_ui_container["idol_page"].transform);
		m_page_tabs.AddTab(m_ui_container["manor_page"].transform);

        // The popup root gets a higher sorting layer than the relation ring, so the ring draws
        // behind the page.
        m_ui_container[m_trans].sortingLayerID = 2;
        m_ui_container["relation_bg_root"].sortingLayerID = 1;

        // Sets bit c for each UI camera layer; with layers 8 to 10, for example, the mask becomes
        // 0x700.
        m_ui_mask = 0;
        for (int c = UICameraManeger.CAMERA_BEGIN_LAYER;c < UICameraManeger.CAMERA_END_LAYER;c++)
        {
            m_ui_mask = (1 << c) | m_ui_mask;
        }
    }

	/// <summary>
	/// Resets the popup, loads the shared backgrounds, reads the tile and restarts the positioning
	/// coroutine; the page itself is filled later, by SetPagePos.
	/// </summary>
	public override IEnumerator view_open(Hashtable map)
	{
        // All children are hidden first so no page from the previous tile shows until SetMapTip
        // activates the right one.
        Util.SetActiveChildren(m_trans.gameObject,false);
        m_ui_container[m_trans].active = true;

        IconCtrl.LoadIcon(m_ui_container["space_tile_page"]["common_info"]["bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,25),false);
        IconCtrl.LoadIcon(m_ui_container["player_city_page"]["detail_info"]["bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,25),false);
        IconCtrl.LoadIcon(m_ui_container["camp_page"]["detail_info"]["bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,25),false);

        IconCtrl.LoadIcon(m_ui_container["resource_station_page"]["detail_info"]["bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 25), false);
		IconCtrl.LoadIcon(m_ui_container["manor_page"]["detail_info"]["bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 25), false);
		IconCtrl.LoadIcon(m_ui_container["manor_page"]["detail_info"]["manor_info_status_root"]["control_time_btn"]["sp"].transform, DataUtil.GetIconName(ICON_TYPE.MANOR_MAIN, 6), false);

		IconCtrl.LoadIcon (m_ui_container ["idol_page"] ["detail_info"] ["bg"].transform, DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 25), false);

        // Cleared so LateUpdate stops following the old block until SetPagePos anchors the new
        // one.
        m_window_opened = false;


        m_map_tile = (MapTileBase)map["map_tile_base"];
        // Gives m_tab_name a value for the new tile early; SetMapTip sets it again when it
        // switches the page.
        UpdatePageType();

		m_cur_camera = m_camera_obj.m_camera.GetComponent<Camera>();

		// Starting size only; UpdateCameraPosition then sets it from the world-map camera's size
		// each frame.
		m_cur_camera.orthographicSize = 1.15f;

        // Coroutines started by name can be stopped by name, so this cancels a positioning run
        // still waiting from an earlier opening before a new one starts.
        StopCoroutine("SetPagePos");
        StartCoroutine("SetPagePos");

        yield return false;
	}

    //刷新对象
    private void view_refresh(Hashtable map)
    {
        m_map_tile = (MapTileBase)map["map_tile_base"];
        SetMapTip();
        SetRelationBackground(false);
    }

    /// <summary>
    /// Hides the root unless a camera pan is running; in that case SetPagePos finishes and sets
    /// m_window_opened itself.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        if (!m_is_opening)
        {
            m_ui_container[m_trans].active = false;
            m_window_opened = false;
        }
        yield return false;
    }

    /// <summary>
    /// Maps the tile's server type to its page name; an unknown type leaves m_tab_name at its
    /// previous value.
    /// </summary>
    private void UpdatePageType()
    {
        switch (m_map_tile.m_server_type)
        {
            case MapTileType.SPACE_TILE:
                m_tab_name = "space_tile_page";
                break;
            case MapTileType.CITY:
                m_tab_name = "player_city_page";
                break;
            case MapTileType.CAMP:
                m_tab_name = "camp_page";
                break;
            case MapTileType.RESOURCE:
                m_tab_name = "resource_station_page";
                break;
            case MapTileType.IDOL:
                m_tab_name = "idol_page";
                break;
            case MapTileType.VILLAGE:
                m_tab_name = "manor_page";
                break;
        }
    }

    /// <summary>
    /// Picks and fills the page for the tile type, then updates the bookmark button and the icons
    /// on the visible march buttons.
    /// </summary>
    private void SetMapTip()
    {
        // Passed by reference, so the tile object this view holds may be replaced with one that
        // has the updated name and description.
        MapModel.UpdateTileNameDesc(ref m_map_tile);
        switch (m_map_tile.m_server_type)
        {
            case MapTileType.SPACE_TILE:
                m_page_tabs.SetTab(m_ui_container["space_tile_page"].transform);
                m_tab_name = "space_tile_page";
                FillSpaceData(m_map_tile);
                break;
            case MapTileType.CITY:
                m_page_tabs.SetTab(m_ui_container["player_city_page"].transform);
                m_tab_name = "player_city_page";
                FillCityData();
                break;
            case MapTileType.CAMP:
                m_page_tabs.SetTab(m_ui_container["camp_page"].transform);
                m_tab_name = "camp_page";
                FillCampData();

                break;
            case MapTileType.RESOURCE:
                m_page_tabs.SetTab(m_ui_container["resource_station_page"].transform);
                m_tab_name = "resource_station_page";
                FillResourceStationData(m_map_tile);
                break;
            case MapTileType.IDOL:
                m_page_tabs.SetTab(m_ui_container["idol_page"].transform);
                m_tab_name = "idol_page";
				FillIdolData();
                break;
            case MapTileType.VILLAGE:
                m_page_tabs.SetTab(m_ui_container["manor_page"].transform);
                m_tab_name = "manor_page";
                FillManorData();
                break;
        }

        // Runs after the switch because it reads the m_tab_name set just above.
        SetBookMark();

        // Only icons whose march_icon is active are updated; inactive ones keep whatever icon they
        // had.
        foreach(Transform march_icon_trans in m_march_icon_trans_list)
        {
            if(m_ui_container[march_icon_trans].active)
            {
                string icon = string.Empty;
                // Strips fake_ from the parent name, so fake_attack_btn and attack_btn both map to
                // the ATTACK icon; a name not listed leaves the icon empty.
                string parent_name = march_icon_trans.parent.name.Replace("fake_",string.Empty);
                switch(parent_name)
                {
                    case "occupy_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.OCCUPY);
                        break;
                    case "scout_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.SCOUT);
                        break;
                    case "attack_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.ATTACK);
                        break;
                    // Rally and encamp share one icon, as do the two recall buttons and the idol
                    // and manor buttons below.
                    case "rally_war_btn":
                    case "encamped_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.RALLY_WAR);
                        break;
                    case "reinforce_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.REINFORCE);
                        break;
                    case "transport_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.TRANSPORT);
                        break;
                    case "reinforcements_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.REINFORCEMENT);
                        break;
                    case "view_city_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.VIEW_CITY);
                        break;
                    case "move_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.MOVE);
                        break;
                    case "camp_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.CAMPS);
                        break;
                    case "camp_troops_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.CAMP_TROOP);
                        break;
                    case "recall_btn":
                    case "camp_recall_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.RECALL);
                        break;
                    case "capture_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.CAPTURE);
                        break;
                    case "idol_btn":
                    case "manor_btn":
                        icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.IDOL);
                        break;
                }
                m_ui_container[march_icon_trans].icon = icon;
            }
        }
    }

    /// <summary>
    /// Waits for the world-map scene and the tile's block, pans the world camera so the popup fits
    /// m_constraint_rect, then fills the page and starts following the block.
    /// </summary>
    private IEnumerator SetPagePos ()
	{
        if (m_cache_world_map_camera == null)
            {
                // Polls every 0.1 seconds until the scene object exists, then caches its camera
                // and map panel.
                GameObject temp_game_obj = GameObject.Find ("WorldMap_scene");
                while (temp_game_obj == null)
				{
                    temp_game_obj = GameObject.Find ("WorldMap_scene");
                    yield return new WaitForSeconds (0.1f);
                }
            m_cache_world_map_camera = m_ui_container[temp_game_obj]["world_map_camera"].transform.GetComponent<Camera> ();
            m_world_map_panel = m_ui_container[temp_game_obj]["world_map_panel"]["world_map"].transform;
		}

        // Blocks are looked up by a name built from the tile coordinates; the loop below waits
        // until the map has created that block.
        string block_name = MapBlockCreate.CoordToName(m_map_tile.m_tile_coord.m_x,m_map_tile.m_tile_coord.m_y);
        while (m_ui_container[m_world_map_panel][block_name] == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        m_block_tran = m_ui_container[m_world_map_panel][block_name].transform;
        m_last_block_tran_name = m_block_tran.name;
        // The bound markers are projected through the popup's own camera to give the window size
        // in screen pixels.
        m_winow_rect.x = m_cur_camera.WorldToScreenPoint(m_ui_container["bound_left"].transform.position).x;
        m_winow_rect.y = m_cur_camera.WorldToScreenPoint(m_ui_container["bound_bottom"].transform.position).y;
        m_winow_rect.width = m_cur_camera.WorldToScreenPoint(m_ui_container["bound_right"].transform.position).x - m_winow_rect.x;
        m_winow_rect.height = m_cur_camera.WorldToScreenPoint(m_ui_container["bound_top"].transform.position).y - m_winow_rect.y;

        bool need_move_camera = false;
        Vector3 need_move = new Vector3();
        // Moving the centre keeps the size and places the popup over the block's screen position
        // as seen by the world-map camera.
        m_winow_rect.center = m_cache_world_map_camera.WorldToScreenPoint(m_block_tran.position);
        // Top edge has priority: if the window sticks out above the band, or is at least as tall
        // as the band, its top is aligned with the band's top. For example, with the band at 200
        // to 700 and a 200-pixel window centred at 750, yMax is 850, so need_move.y is -150.
        if (m_winow_rect.yMax > m_constraint_rect.yMax || m_constraint_rect.yMax - m_constraint_rect.yMin <= m_winow_rect.yMax - m_winow_rect.yMin)
        {
            need_move.y = m_constraint_rect.yMax - m_winow_rect.yMax;
            need_move_camera = true;
        }
        else if (m_winow_rect.yMin < m_constraint_rect.yMin)
        {
            need_move.y = m_constraint_rect.yMin - m_winow_rect.yMin;
            need_move_camera = true;
        }
        // Left edge has priority in the same way: too far left, or at least as wide as the band,
        // aligns its left edge with the band's left edge.
        if (m_winow_rect.xMin < m_constraint_rect.xMin || m_constraint_rect.xMax - m_constraint_rect.xMin <= m_winow_rect.xMax - m_winow_rect.xMin)
        {
            need_move.x = m_constraint_rect.xMin - m_winow_rect.xMin;
            need_move_camera = true;
        }
        else if (m_winow_rect.xMax > m_constraint_rect.xMax)
        {
            need_move.x = m_constraint_rect.xMax - m_winow_rect.xMax;
            need_move_camera = true;
        }
        if (need_move_camera)
        {
            // Subtracting the world point of the screen origin turns the screen-pixel delta into a
            // world-space offset for the map camera.
            Vector3 move = (m_cache_world_map_camera.ScreenToWorldPoint(need_move)
                - m_cache_world_map_camera.ScreenToWorldPoint(new Vector3()));

            // The camera moves against the offset, so the block moves on screen by need_move.
            Vector3 to_pos = m_cache_world_map_camera.transform.position - move;
            // Pan speed is 700 pixels per second, capped at 0.2 seconds; a 150-pixel move would
            // take about 0.214 seconds and is clipped to 0.2.
            float animationTime = need_move.magnitude / 700;

            animationTime = animationTime > 0.2f ? 0.2f : animationTime;
            // Passing false kills any running camera tween without jumping it to its end, so the
            // new move starts from where the camera is now.
            m_cache_world_map_camera.transform.DOKill(false);
            m_cache_world_map_camera.transform.DOMove(to_pos, animationTime).SetEase(Ease.Linear);

            // Blocks view_close from hiding the window while the pan runs.
            m_is_opening = true;
            yield return new WaitForSeconds(animationTime);
            m_is_opening = false;
        }

        // The page is filled after the pan, and SetRelationBackground is called with true so the
        // entry tweens and ring effect play.
        SetMapTip();
        SetRelationBackground(true);
        m_window_opened = true;
        // Positions the popup once right away instead of waiting for the next LateUpdate.
        UpdateCameraPosition();
	}
		
	/// <summary>
	/// LateUpdate runs after camera movement in Update, so the popup follows the block without
	/// lagging a frame.
	/// </summary>
	void LateUpdate()
	{
        if (m_window_opened)
        {
            UpdateCameraPosition();
        }
	}

    /// <summary>
    /// Mirrors the world-map camera's zoom and the block's screen position into the popup camera,
    /// or closes the popup if the anchor is gone.
    /// </summary>
    private void UpdateCameraPosition()
    {
        // A destroyed transform compares equal to null in Unity, and a name change means the block
        // object now stands for another coordinate; either case falls to the close branch.
        if (m_cache_world_map_camera != null && m_block_tran != null && m_block_tran.name == m_last_block_tran_name)
        {
            // Keeps the popup scaled with the map zoom: a world camera size of 0.9 gives
            // 0.9/0.7826, about 1.15, the size view_open starts with.
            m_cur_camera.orthographicSize = m_cache_world_map_camera.orthographicSize/0.7826f;
            Vector3 temp_vec3 = m_cache_world_map_camera.WorldToScreenPoint(m_block_tran.position);
            // Goes from world map to screen to popup world space, so the popup sits over the block
            // under both cameras.
            m_trans.position = m_cur_camera.ScreenToWorldPoint(temp_vec3);
            m_trans.localPosition -= new Vector3(0,60,0);
        }
        else
        {
            //block不显示了，说明被destroy掉了，需要关闭窗口
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile","action_close"),null);
            // Clears the map's selection so the tile no longer shows as picked after the forced
            // close.
            MapBlockControl.SetSelectedChild(-1);
        }
    }

    /// <summary>
    /// Reacts only to the start of the first touch; mouse input is not read here.
    /// </summary>
    void Update()
    {
        //判断界面是否关闭
        if(m_cur_camera != null)
        {
            if(Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if(touch.phase == TouchPhase.Began)
                {
                    CloseWindow(Input.GetTouch(0).position);
                }
            }
        }
    }

    
    /// <summary>
    /// Closes the popup when a touch misses the popup itself but hits some other UI layer; a touch
    /// that hits nothing leaves the window open.
    /// </summary>
    private void CloseWindow(Vector3 pos)
    {
        // No closing while a guide, forced or not, is running.
        if (GuideModel.IsGuideing() || GuideModel.IsNotForceGuideing())
        {
            return;
        }

        RaycastHit raycastHit;
        Ray ray = m_cur_camera.ScreenPointToRay(pos);
        // A hit on the popup camera's own layers means the touch landed on the popup, so it stays
        // open.
        if(!Physics.Raycast(ray,out raycastHit, float.PositiveInfinity,m_cur_camera.cullingMask))
        {
            ray = UICameraManeger.GetInstance().GetUICamera().ScreenPointToRay(pos);
            // XOR keeps layers set in exactly one mask; for culling bits that lie inside the UI
            // range this leaves the other UI layers, so a touch on another UI element closes the
            // popup.
            if (Physics.Raycast(ray,out raycastHit,float.PositiveInfinity,m_ui_mask^m_cur_camera.cullingMask))
            {
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile","action_close"),null);
                return;
            }
        }
    }

    /// <summary>
    /// Redraws only the bookmark state, leaving the rest of the page alone.
    /// </summary>
    private void view_refresh_bookmark(Hashtable map)
    {
        SetBookMark();
    }

    /// <summary>
    /// Shows the marked or unmarked bookmark variant on the current page and sets the shared
    /// information and profile icons when the page has them.
    /// </summary>
    private void SetBookMark()
    {
        BookmarkBrief bookmark = BookmarkModel.GetBookmark(m_map_tile.m_server_id,m_map_tile.m_tile_id);
        // A bookmark whose type is BOOKMARK_INVALID means the tile is not bookmarked; a valid one
        // shows its own icon.
        if(bookmark.m_type != BookmarkType.BOOKMARK_INVALID)
        {
            m_ui_container[m_tab_name]["book_mark_btn"]["marked"].active = true;
            m_ui_container[m_tab_name]["book_mark_btn"]["marked"].icon = bookmark.m_icon_name;
            m_ui_container[m_tab_name]["book_mark_btn"]["not_mark"].active = false;
        }
        else
        {
            m_ui_container[m_tab_name]["book_mark_btn"]["not_mark"].active = true;
            m_ui_container[m_tab_name]["book_mark_btn"]["not_mark"].icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.BOOKMARK_BEFORE);
            m_ui_container[m_tab_name]["book_mark_btn"]["marked"].active = false;
        }

        // Not every page has these buttons, so each is null-checked before its icon is set.
        if(m_ui_container[m_tab_name]["information_btn"] != null)
        {
            m_ui_container[m_tab_name]["information_btn"].icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.INFORMATION);
        }

        if(m_ui_container[m_tab_name]["profile_btn"] != null)
        {
            m_ui_container[m_tab_name]["profile_btn"].icon = DataUtil.GetIconName(ICON_TYPE.WORLD_MAP_SCENE_POP,(int)Popup_Icon_Type.PROFILE);
        }
    }

    /// <summary>
    /// Colours the relation ring under the popup by ownership and, when asked or when the colour
    /// changed, replays the entry tweens and restarts the ring particles.
    /// </summary>
    private void SetRelationBackground(bool need_anim)
    {
        Color color = new Color();
        Color temp_color = new Color();
        // Belong type picks the colour; enemy or at-war alliances share one, friendly or cross-war
        // alliances share another, and any other type gets the last one.
        if (m_map_tile.m_belong_type == BelongType.SELF)
        {
            color = UiUtil.IntToColor("#1C28A58C");
            temp_color = UiUtil.IntToColor("#1B28A580");
        }
        else if (m_map_tile.m_belong_type == BelongType.ALLI_ENEMEY
            || m_map_tile.m_belong_type == BelongType.ALLI_EWAR)
        {
            color = UiUtil.IntToColor("#BA2C2C96");
            temp_color = UiUtil.IntToColor("#BA2C2C82");
        }
        else if (m_map_tile.m_belong_type == BelongType.FRIENDLY)
        {
            color = UiUtil.IntToColor("#30B3CC96");
            temp_color = UiUtil.IntToColor("#30B2CC82");
        }
        else if (m_map_tile.m_belong_type == BelongType.ALLI_FRIENDLY
            || m_map_tile.m_belong_type == BelongType.ALLI_XWAR)
        {
            color = UiUtil.IntToColor("#B6B115B4");
            temp_color = UiUtil.IntToColor("#B5B11596");
        }
        else
        {
            color = UiUtil.IntToColor("#7DD1DD80");
            temp_color = UiUtil.IntToColor("#7DD1DD78");
        }

        // Idol tiles take the enemy colour whatever their owner.
        if(m_map_tile.m_server_type == MapTileType.IDOL)
        {
            color = UiUtil.IntToColor("#BA2C2C96");
            temp_color = UiUtil.IntToColor("#BA2C2C82");
        }

        // Forces full opacity, so the alpha part of the hex colour has no effect on the sprite.
        color.a = 1;
        m_ui_container["relation_bg_root"]["yuanhuan_sp"].transform.GetComponent<SpriteRenderer>().color = color;

        if (need_anim)
        {
            // Each tweener is rewound and played forward so the entry animation starts from its
            // first frame every time.
            UITweener[] tweeners = m_ui_container[m_trans].transform.GetComponentsInChildren<UITweener>();
            foreach (var tweener in tweeners)
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }

        // Turning the root off and on restarts its children, so the ring effect replays when it
        // opens and whenever the relation colour changes.
        if (need_anim || m_last_anim_color != color)
        {
            m_ui_container["relation_bg_root"].active = false;
            m_ui_container["relation_bg_root"].active = true;
            // Cancelling first means repeated refreshes restart the one-second timer rather than
            // queuing several stops.
            CancelInvoke("DelayStopAnim");
            Invoke("DelayStopAnim",1f);
        }
        m_last_anim_color = color;
    }

    /// <summary>
    /// Stops emission on every particle system under the ring one second after it was restarted.
    /// </summary>
    private void DelayStopAnim()
    {
        ParticleSystem[] particles;
        particles = m_ui_container["relation_bg_root"].transform.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
        {
            particle.Stop();
        }
    }

    /// <summary>
    /// Computes how much a resource tile has yielded and writes the progress bar and
    /// remaining-supply text; progress_trans may be null when only the supply count is needed.
    /// </summary>
    private void SetResourceProcess(Transform progress_trans = null, bool is_refresh = false)
    {
        string str = string.Empty;
        float progress = 1f;
        bool status = true;
        string occupy = Util.LongValueToCommaString(m_map_tile.m_supply_left_num);

        // Status 4 is the only state with a running count: yield is the time since occupy_time
        // times draw speed divided by 1000*3600, plus what was already loaded.
        if(m_map_tile.m_action_status == 4)
        {
            long current_time = TimerManager.GameTime();

			// For example, 1,800,000 time units elapsed at draw speed 3600 gives
			// 1,800,000*3600/3,600,000 = 1800; with 200 already loaded, resource is 2000.
			long resource = (long)Mathf.FloorToInt ((current_time - m_map_tile.m_occupy_time) * m_map_tile.m_draw_speed/(1000f*3600f) + m_map_tile.m_has_load_num);
			// Same formula at m_end_time, giving the total the occupation can reach.
			long load_number = (long)Mathf.FloorToInt((m_map_tile.m_end_time - m_map_tile.m_occupy_time)*m_map_tile.m_draw_speed/(1000f*3600f) + m_map_tile.m_has_load_num);
            long out_of_supply_number = m_map_tile.m_supply_left_num;

            // The bar's target is the smaller of supply left and that reachable total.
            if(out_of_supply_number > load_number)
            {
                out_of_supply_number = load_number;
            }

            // Remaining supply after the live yield, never below zero.
            var leftnum = m_map_tile.m_supply_left_num - resource;
            if(leftnum < 0)
            {
                leftnum = 0;
            }

            // Once the target is reached, both numbers show the target and the bar is full;
            // otherwise it shows resource of target, for example 2000 of 4000 gives 0.5.
            if(resource >= out_of_supply_number)
            {
                str = DocmData.GetEscLabel(33048,Util.LongValueToString(out_of_supply_number,1)+"&"+Util.LongValueToString(out_of_supply_number,1));
                progress = 1f;
            }
            else
            {
                str = DocmData.GetEscLabel(33048,Util.LongValueToString(resource,1) + "&" + Util.LongValueToString(out_of_supply_number,1));
                progress = ((float)resource)/((float)out_of_supply_number);
            }
            occupy = Util.LongValueToCommaString(leftnum);
            // After the end time, a timer call closes the popup and re-fetches the tile and map; a
            // first fill with is_refresh false still shows the values.
            long left_time = m_map_tile.m_end_time - TimerManager.GameTime();

            if(left_time < 0)
            {
                if (is_refresh)
                {
                    CancelInvoke("FreshResourceProcess");
                    MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), new Hashtable());
                    MapModel.Fresh(m_map_tile.m_tile_id);
                    MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
                    return;
                }
            }
        }
        else if(m_map_tile.m_action_status == 6 || m_map_tile.m_action_status == 0)
        {
            str = DocmData.GetLabel(10045);
            progress = 1f;
        }
        else if(m_map_tile.m_action_status == 100 || m_map_tile.m_action_status == 2)
        {
            str = DocmData.GetLabel(10054);
            progress = 1f;
        }
        else
        {
            status = false;
        }

        if(progress_trans != null)
        {
            m_ui_container[progress_trans]["process_val_desc"].text = str;
            m_ui_container[progress_trans].sliderValue = progress;
            m_ui_container[progress_trans].active = status;

            // The recall button on the own-occupation page is shown for status 4 and hidden for
            // every other status.
            if(m_map_tile.m_action_status == 4)
            {
                if(!m_ui_container["resource_station_page"]["resource_occupied_myself_status"]["recall_btn"].active)
                {
                    m_ui_container["resource_station_page"]["resource_occupied_myself_status"]["recall_btn"].active = true;
                }
            }
            else
            {
                m_ui_container["resource_station_page"]["resource_occupied_myself_status"]["recall_btn"].active = false;
            }
        }

        // Runs even when progress_trans is null, so other players' tiles still get a live supply
        // count.
        m_resource_header_trans["supply_num_desc"].text = occupy;
    }

    /// <summary>
    /// Once-per-second tick for resource tiles: stops when the page is hidden, asks for a refresh
    /// once the end time passes, or else redraws through SetResourceProcess.
    /// </summary>
    private void FreshResourceProcess()
    {
        if(!m_ui_container["resource_station_page"].active)
        {
            CancelInvoke("FreshResourceProcess");
            return;
        }

        long left_time = m_map_tile.m_end_time - TimerManager.GameTime();

		// An end time of zero means no end is set, so the tick keeps running.
		if (m_map_tile.m_end_time > 0 && left_time <= 0)
		{
            CancelInvoke("FreshResourceProcess");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_refresh"), null);
            return;
        }


        UITransform temp_header_trans = null;

        // The first reward's type decides between the gem header and the normal resource header,
        // as in FillResourceStationData.
        if (m_map_tile.m_wild_base.m_reward_list[0].m_type == (int)FeatureViewUiType.GEM) {
            temp_header_trans = m_ui_container["resource_station_page"]["gem_header_status"];
        } else {
            temp_header_trans = m_ui_container["resource_station_page"]["resource_header_status"];
        }
        if (m_map_tile.m_belong_type == BelongType.SELF) {
            SetResourceProcess (temp_header_trans["resource_loading_progress_bar"].transform, true);
        } else {
            SetResourceProcess (null, true);
        }
    }

    /// <summary>
    /// Fills the resource page: labels, the status tab for the ownership case, the gem or resource
    /// header, the supply icon and the owner's name row, and starts the tick where needed.
    /// </summary>
    private void FillResourceStationData(MapTileBase mtb)
    {
		m_ui_container["resource_station_page"]["location_desc"].text = DocmData.GetEscLabel(86, m_map_tile.m_server_id.ToString() + "&" + m_map_tile.m_tile_coord.m_x.ToString() + "&" + m_map_tile.m_tile_coord.m_y.ToString());
        m_ui_container["resource_station_page"]["resource_name_desc"].text = DocmData.GetEscLabel(38306,m_map_tile.m_tile_level + "&" + mtb.m_tile_name);

        // Stops any tick from a previous tile before one may be started below.
        CancelInvoke("FreshResourceProcess");
		// Own tiles are matched first; on another server, an owned tile uses the friend tab and an
		// unowned one the other-server tab, and the profile button is hidden.
		if (mtb.m_belong_type == BelongType.SELF)
		{
			m_ui_container["resource_station_page"]["resource_status_root"]["resource_occupied_myself_status"].SetTab ();
		    m_ui_container["resource_station_page"]["profile_btn"].active = false;
        }
        else if(UserData.GetServerId() != m_map_tile.m_server_id)
        {
            if(m_map_tile.m_owner_id > 0)
            {
                m_ui_container["resource_station_page"]["resource_status_root"]["resource_occupied_friend_status"].SetTab();
            }
            else
            {
                m_ui_container["resource_station_page"]["resource_status_root"]["resource_other_server_status"].SetTab();
            }
            m_ui_container["resource_station_page"]["profile_btn"].active = false;
        }
        else
		{
			// On the same server, space, friendly and others each get their own status tab and
			// hide the profile or information button to match.
			switch (mtb.m_belong_type)
			{
			case BelongType.SPACE:
				m_ui_container["resource_station_page"]["resource_status_root"]["resource_unoccupied_status"].SetTab ();
                m_ui_container["resource_station_page"]["profile_btn"].active = false;
				break;
			case BelongType.SELF:
				m_ui_container["resource_station_page"]["resource_status_root"]["resource_occupied_myself_status"].SetTab ();
                m_ui_container["resource_station_page"]["profile_btn"].active = false;
				break;
			case BelongType.FRIENDLY:
				m_ui_container["resource_station_page"]["resource_status_root"]["resource_occupied_friend_status"].SetTab ();
                m_ui_container["resource_station_page"]["information_btn"].active = false;
                break;
			default:
                m_ui_container["resource_station_page"]["information_btn"].active = false;
                m_ui_container["resource_station_page"]["resource_status_root"]["resource_occupied_unfriend_status"].SetTab();
				break;
			}
		}

        UITransform resource_status = null;
        UITransform temp_header_trans = null;

        // Only one of the two headers is shown; temp_header_trans remembers which one, for the
        // sub-tab below.
        if (mtb.m_wild_base.m_reward_list[0].m_type == (int)FeatureViewUiType.GEM) {
            m_ui_container["resource_station_page"]["gem_header_status"].active = true;
            m_ui_container["resource_station_page"]["resource_header_status"].active = false;
            temp_header_trans = m_ui_container["resource_station_page"]["gem_header_status"];
        } else {
            m_ui_container["resource_station_page"]["gem_header_status"].active = false;
            m_ui_container["resource_station_page"]["resource_header_status"].active = true;
            temp_header_trans = m_ui_container["resource_station_page"]["resource_header_status"];
        }

        // Space tiles show only the supply number; own tiles get the progress bar and others the
        // alliance name, both with a one-second tick.
        switch (mtb.m_belong_type)
        {
			case BelongType.SPACE:
				m_resource_header_trans = temp_header_trans["empty_resource_status"];
				m_resource_header_trans.SetTab ();
				m_resource_header_trans["supply_num_desc"].text = Util.LongValueToCommaString(mtb.m_supply_left_num);
                break;
			case BelongType.SELF:
				m_resource_header_trans = temp_header_trans["self_resource_status"];
				m_resource_header_trans.SetTab ();
				resource_status = m_resource_header_trans;
                SetResourceProcess(m_resource_header_trans["resource_loading_progress_bar"].transform, false);
                InvokeRepeating("FreshResourceProcess",1f,1f);
                break;
			default:
				m_resource_header_trans = temp_header_trans["other_resource_status"];
				m_resource_header_trans.SetTab ();
                SetResourceProcess(null, false);
				resource_status = m_resource_header_trans;
				string temp_nick_name_str = string.Empty;
				// The alliance nickname is added in parentheses only when present, for example
				// (ABC) followed by the alliance name.
				if(!string.IsNullOrEmpty(m_map_tile.m_alliance_nick_name))
					temp_nick_name_str = "(" + m_map_tile.m_alliance_nick_name + ")";
				resource_status["alliance_name_desc"].text = DocmData.GetEscLabel(33002,temp_nick_name_str + m_map_tile.m_alliance_name);
                InvokeRepeating("FreshResourceProcess",1f,1f);
                break;
        }

        // Gems use a fixed texture capped at 80, while normal resources use the icon for the
        // reward id capped at 40.
        if(mtb.m_wild_base.m_reward_list[0].m_type == (int)FeatureViewUiType.GEM)
        {
            m_resource_header_trans["supply_icon"].icon = DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, (int)Index_Icon_Small_Texture_Index_Type.RECRUIT_BG_LIST);
			m_resource_header_trans["supply_icon"].limit_tex_size = 80.0f;
        }
        else
        {
		    m_resource_header_trans["supply_icon"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON,(int)mtb.m_wild_base.m_reward_list[0].m_id);
			m_resource_header_trans["supply_icon"].limit_tex_size = 40.0f;
        }

        // Space tiles leave resource_status null, so they get no owner name row.
        if(resource_status != null)
        {
            SetPlayerNameInfo(resource_status["name_root"].transform);
            Vector3 tempPos = resource_status["name_root"].transform.localPosition;
            // Setting x to minus the bounds centre centres the name row on its parent; a centre at
            // x=30 moves the row to x=-30.
            tempPos.x = -NGUIMath.CalculateRelativeWidgetBounds (resource_status["name_root"].transform).center.x;
            resource_status["name_root"].transform.localPosition = tempPos;
        }
    }

    /// <summary>
    /// Fills the empty-tile page and picks its status tab from the tile type and whether the map
    /// belongs to the player's server.
    /// </summary>
    private void FillSpaceData(MapTileBase mtb)
    {
        m_ui_container["space_tile_page"]["location_name"].text = mtb.m_tile_name;
		m_ui_container["space_tile_page"]["location_desc"].text = DocmData.GetEscLabel(86, mtb.m_server_id.ToString() + "&" + mtb.m_tile_coord.m_x.ToString() + "&" + mtb.m_tile_coord.m_y.ToString());

        if(UserData.GetServerId() != MapModel.GetMapSvrId())
        {
            m_ui_container["space_tile_page"]["space_status"].SetTab();
        }

        // Reads m_tile_type, not m_server_type: nest and ruin tiles are reserved, starry sky and
        // tiles on another server's map get the space tab, and the rest get the camp tab.
        if (mtb.m_tile_type == MapTileType.NEST || mtb.m_tile_type == MapTileType.RUIN)
        {
            m_ui_container["space_tile_page"]["reserved_status"].SetTab();
            m_ui_container["space_tile_page"]["tile_desc"].text = DocmData.GetLabel(33201);
        }
        else if (mtb.m_tile_type == MapTileType.STARRY_SKY)
        {
            m_ui_container["space_tile_page"]["space_status"].SetTab();
            m_ui_container["space_tile_page"]["tile_desc"].text = DocmData.GetLabel(33202);
        }
        else if (UserData.GetServerId() != MapModel.GetMapSvrId())
        {
            m_ui_container["space_tile_page"]["space_status"].SetTab();
            m_ui_container["space_tile_page"]["tile_desc"].text = DocmData.GetLabel(33202);
        }
        else
        {
            m_ui_container["space_tile_page"]["camp_status"].SetTab();
            m_ui_container["space_tile_page"]["tile_desc"].text = DocmData.GetLabel(33200);
        }
    }

    /// <summary>
    /// Fills the camp page with owner info, picks the status tab, and shows a protection countdown
    /// only for the player's own camp.
    /// </summary>
    private void FillCampData()
    {
        SetPlayerInfo(m_ui_container["camp_page"]["detail_info"].transform);
        m_ui_container["camp_page"]["city_name_desc"].text = DocmData.GetLabel(33189);

        // Own camps come first; every camp on another server uses the friendly tab; same-server
        // camps are split by belong type.
        if (m_map_tile.m_belong_type == BelongType.SELF)
        {
                m_ui_container["camp_page"]["self_status"].SetTab();
        }
        else if(UserData.GetServerId() != m_map_tile.m_server_id)
        {
            m_ui_container["camp_page"]["friendly_city_status"].SetTab(); 
        }
        else
        {
            switch (m_map_tile.m_belong_type)
            {
                case BelongType.SELF:
                   m_ui_container["camp_page"]["self_status"].SetTab(); 
                    break;
                case BelongType.FRIENDLY:
                    m_ui_container["camp_page"]["friendly_city_status"].SetTab(); 
                    break;
                default:
                    m_ui_container["camp_page"]["unfriend_city_status"].SetTab();
                    break;
            }
        }

        // Cancels a countdown left from a previous camp before deciding whether to start a new
        // one.
        CancelInvoke("RefreshCampProtectStatus");
        long left_time = m_map_tile.m_protect_end_time - TimerManager.GameTime();
        if(left_time <= 0 || m_map_tile.m_belong_type != BelongType.SELF)
        {
            //隐藏保护时间
            m_ui_container["camp_time_info"].active = false;
        }
        else
        {
            m_ui_container["camp_time_info"]["camp_time_left_desc"].text = Util.SecToString(left_time);
            // Places the countdown text next to its label so it does not overlap as the text width
            // changes.
            UiUtil.SetWidgetLeftRight(m_ui_container["camp_time_info"]["camp_time_lb"].transform,m_ui_container["camp_time_info"]["camp_time_left_desc"].transform,0,true);
            InvokeRepeating("RefreshCampProtectStatus",1f,1f);
        }
    }

    /// <summary>
    /// Ticks the camp countdown each second; at zero it closes the popup and re-fetches the tile
    /// and map so the new state shows.
    /// </summary>
    private void RefreshCampProtectStatus()
    {
        if(!m_ui_container["camp_page"].active)
        {
            CancelInvoke("RefreshCampProtectStatus");
            return;
        }
        long left_time = m_map_tile.m_protect_end_time - TimerManager.GameTime();
        m_ui_container["camp_time_info"]["camp_time_left_desc"].text = Util.SecToString(left_time);
        if(left_time <= 0)
        {
            CancelInvoke("RefreshCampProtectStatus");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), new Hashtable());
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            return;
        }
    }

	/// <summary>
	/// Fills the idol page: name and location, whether the attack buttons show, a status line by
	/// idol status and, except for not-captured idols, a ticking countdown.
	/// </summary>
	private void FillIdolData ()
	{
        m_ui_container["idol_page"]["idol_name_desc"].text = m_map_tile.m_tile_name;

        //坐标
		m_ui_container["idol_page"]["city_location_desc"].text = DocmData.GetEscLabel(86, m_map_tile.m_server_id.ToString() + "&" + m_map_tile.m_tile_coord.m_x.ToString() + "&" + m_map_tile.m_tile_coord.m_y.ToString());

        // Attack buttons show only for a captured idol on the player's own server.
        if(UserData.GetServerId() != m_map_tile.m_server_id)
        {
            m_ui_container["idol_page"]["idol_info_status_root"]["canot_attack_status"].SetTab();
        }
		else
        {
            if(m_map_tile.m_status == (int)IdolStatus.STATUS_CAPTURED)
            {
                m_ui_container["idol_page"]["idol_info_status_root"]["can_attack_status"].SetTab();
            }
            else
            {
                m_ui_container["idol_page"]["idol_info_status_root"]["canot_attack_status"].SetTab();
            }
        }

        if(m_map_tile.m_status == (int)IdolStatus.STATUS_NOT_CAPTURED)
        {
            m_ui_container["idol_page"]["status_desc"].text = DocmData.GetLabel(60179);
        }
        else if(m_map_tile.m_status == (int)IdolStatus.STATUS_PROTECTED)
        {
            m_ui_container["idol_page"]["status_desc"].text = DocmData.GetLabel(60182);
        }
        else if(m_map_tile.m_status == (int)IdolStatus.STATUS_CAPTURED)
        {
            m_ui_container["idol_page"]["status_desc"].text = DocmData.GetLabel(60184);

        }
        else if(m_map_tile.m_status == (int)IdolStatus.STATUS_RECAPTURE)
        {
            // During recapture the holder's alliance name, with its nickname, is shown; with no
            // valid alliance, label 60186 is shown with label 25.
            MapIdolBiref idol = MapIdolModel.GetMapIdolBiref(m_map_tile.m_tile_id);

            if(AllianceModel.IsValidId(m_map_tile.m_alliance_id))
            {
                string temp_nick_name_str = string.Empty;
                if(!string.IsNullOrEmpty(m_map_tile.m_alliance_nick_name))
                    temp_nick_name_str = "(" + m_map_tile.m_alliance_nick_name + ")";
                m_ui_container["idol_page"]["status_desc"].text = DataUtil.GetFullUserName(temp_nick_name_str + m_map_tile.m_alliance_name,m_map_tile.m_kindom_id,string.Empty,false);
            }
            else
            {
                m_ui_container["idol_page"]["status_desc"].text = DocmData.GetEscLabel(60186, DocmData.GetLabel(25));
            }
        }

        // Cancelled before the status check so only one countdown runs, and none for an idol that
        // is not captured.
        CancelInvoke("UpdateIdolEndTime");
        if(m_map_tile.m_status == (int)IdolStatus.STATUS_NOT_CAPTURED)
        {
            m_ui_container["idol_page"]["time_desc"].active = false;
        }
        else
        {
            m_ui_container["idol_page"]["time_desc"].active = true;
            SetIdolEndTime();
            InvokeRepeating("UpdateIdolEndTime",1f,1f);
        }
	}

    /// <summary>
    /// Ticks the idol countdown; when SetIdolEndTime reports expiry it asks for a popup refresh and
    /// re-fetches the tile and map.
    /// </summary>
    private void UpdateIdolEndTime()
    {
        if(!m_ui_container["idol_page"].active)
        {
            CancelInvoke("UpdateIdolEndTime");
        }

        if(SetIdolEndTime())
        {
            CancelInvoke("UpdateIdolEndTime");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_refresh"), new Hashtable());
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }
    }

    /// <summary>
    /// Writes the status prefix plus the remaining protection time, and returns true once that time
    /// is negative.
    /// </summary>
    private bool SetIdolEndTime()
    {
        long left_time = m_map_tile.m_protect_end_time - TimerManager.GameTime();
        string temp_pre_str = string.Empty;
        if(m_map_tile.m_status == (int)IdolStatus.STATUS_PROTECTED)
        {
            temp_pre_str = DocmData.GetLabel(60183);
        }
        else if(m_map_tile.m_status == (int)IdolStatus.STATUS_CAPTURED)
        {
            temp_pre_str = DocmData.GetLabel(60185);

        }
        else if(m_map_tile.m_status == (int)IdolStatus.STATUS_RECAPTURE)
        {
            temp_pre_str = DocmData.GetLabel(60187);
        }

        m_ui_container["idol_page"]["time_desc"].text = temp_pre_str + Util.SecToString(left_time);

        // Strictly below zero: a remaining time of 0 still returns false, so the refresh comes on
        // the next tick, at -1.
        return left_time < 0;
    }

    /// <summary>
    /// Fills the manor page: name and location, a peace or normal info block by status and
    /// protection, the owner and alliance labels, and the button tab by ownership and server.
    /// </summary>
    private void FillManorData()
    {
		m_ui_container["manor_page"]["manor_name_desc"].text = m_map_tile.m_tile_name;

		//坐标
		m_ui_container["manor_page"]["city_location_desc"].text = DocmData.GetEscLabel(86, m_map_tile.m_server_id.ToString() + "&" + m_map_tile.m_tile_coord.m_x.ToString() + "&" + m_map_tile.m_tile_coord.m_y.ToString());

        UITransform temp_tran = null;
		// The control-time button is visible only while the manor is occupied.
		m_ui_container["manor_page"]["manor_info_status_root"]["control_time_btn"].active = m_map_tile.m_status == ManorStatus.STATUS_OCCUPIED;
		// Occupied or burning manors still under protection get the peace block and a ticking
		// countdown; every other case shows the normal block with a zero time.
		if(m_map_tile.m_status == ManorStatus.STATUS_OCCUPIED || m_map_tile.m_status == ManorStatus.STATUS_FIRE)
        {

			if(m_map_tile.m_protect_end_time > TimerManager.GameTime())
			{
				temp_tran = m_ui_container["manor_page"]["manor_info_status_root"]["peacetime_root"];
				temp_tran.SetTab();
                SetManorEndTime();
                CancelInvoke("UpdateManorEndTime");
                InvokeRepeating("UpdateManorEndTime",1f,1f);
			}
			else
			{
				temp_tran = m_ui_container["manor_page"]["manor_info_status_root"]["normal_root"];
				m_ui_container["manor_page"]["normal_root"]["time_desc"].text = DocmData.GetEscLabel(DocmData.GetLabel(60231),Util.SecToHMS(0));
				temp_tran.SetTab();
			}
        }
        else
        {
			temp_tran = m_ui_container["manor_page"]["manor_info_status_root"]["normal_root"];
			m_ui_container["manor_page"]["normal_root"]["time_desc"].text = DocmData.GetEscLabel(DocmData.GetLabel(60231),Util.SecToHMS(0));
			temp_tran.SetTab();
        }
			

        // An owner id above zero means the manor has a king; a king from another kingdom than the
        // map's server uses label 60238 instead of 60015.
        if(m_map_tile.m_owner_id > 0)
        {
            if(m_map_tile.m_kindom_id != MapModel.GetMapSvrId())
            {
                temp_tran["king_desc"].text = DocmData.GetEscLabel(60238,DataUtil.GetFullUserName(m_map_tile.m_owner_name,m_map_tile.m_kindom_id,m_map_tile.m_alliance_nick_name,true));
            }
            else
            {
                temp_tran["king_desc"].text = DocmData.GetEscLabel(60015,DataUtil.GetFullUserName(m_map_tile.m_owner_name,m_map_tile.m_kindom_id,m_map_tile.m_alliance_nick_name,true));
            }
            temp_tran["alliance_desc"].text = DocmData.GetEscLabel(60016,m_map_tile.m_alliance_nick_name + "&" + m_map_tile.m_alliance_name);
        }
        else
        {
			temp_tran["king_desc"].text = DocmData.GetEscLabel (60015, DocmData.GetLabel (60025));
			temp_tran["alliance_desc"].text = DocmData.GetEscLabel (47266, DocmData.GetLabel (60025));
        }

		// Own or friendly manors get the self tab, or its other-server variant; others get the
		// friend tab on another server or when burning, and the unfriendly tab otherwise.
		if (m_map_tile.m_belong_type == BelongType.SELF || m_map_tile.m_belong_type == BelongType.FRIENDLY)
        {
            if(UserData.GetServerId() != m_map_tile.m_server_id)
            {
                m_ui_container["manor_page"]["manor_btns_status_root"]["self_other_server_status"].SetTab();
            }
            else
            {
                m_ui_container["manor_page"]["manor_btns_status_root"]["self_status"].SetTab();
            }
        }
        else
        {
            if(UserData.GetServerId() != m_map_tile.m_server_id)
            {
                m_ui_container["manor_page"]["manor_btns_status_root"]["friend_status"].SetTab();
            }
            else
            {
			    if (m_map_tile.m_status == ManorStatus.STATUS_FIRE)
                {
				    m_ui_container["manor_page"]["manor_btns_status_root"]["friend_status"].SetTab();
			    }
			    else
                {
                    m_ui_container["manor_page"]["manor_btns_status_root"]["unfriend_status"].SetTab();
			    }
            }
        }
    }

    /// <summary>
    /// Ticks the manor countdown; on expiry it asks for a popup refresh and re-fetches the tile and
    /// map.
    /// </summary>
    private void UpdateManorEndTime()
    {
        if(!m_ui_container["manor_page"].active)
        {
            CancelInvoke("UpdateManorEndTime");
        }

        if(SetManorEndTime())
        {
            CancelInvoke("UpdateManorEndTime");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_refresh"), new Hashtable());
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        }
    }

    /// <summary>
    /// Writes the manor time line for occupied or burning status and returns true once the
    /// protection time is negative.
    /// </summary>
    private bool SetManorEndTime ()
    {
		long left_time = m_map_tile.m_protect_end_time - TimerManager.GameTime ();
		string temp_pre_str = string.Empty;

		m_ui_container["manor_page"]["peacetime_root"]["time_desc"].active = true;

		if(m_map_tile.m_status == ManorStatus.STATUS_OCCUPIED)
		{
			temp_pre_str = DocmData.GetLabel(60231);

			if(AllianceModel.IsValidId(m_map_tile.m_alliance_id))
			{
				// Shows basic factor 70 minus the remaining protection time, and only when the
				// tile has a valid alliance; with a factor of 3600 and 600 remaining, it shows
				// 3000.
				m_ui_container["manor_page"]["peacetime_root"]["time_desc"].text = DocmData.GetEscLabel(temp_pre_str,Util.SecToString(GameData.GetBasicFactor(70)-(m_map_tile.m_protect_end_time - TimerManager.GameTime())));
			}
		}
		else if(m_map_tile.m_status == ManorStatus.STATUS_FIRE)
		{
			temp_pre_str = DocmData.GetLabel(60018);
			m_ui_container["manor_page"]["peacetime_root"]["time_desc"].text = temp_pre_str + Util.SecToString(left_time);
		}

	    return left_time < 0;
    }

	/// <summary>
	/// Fills the city page: owner info, the status tab by server, the title button, and a war
	/// countdown for cities flagged m_is_move_city.
	/// </summary>
	private void FillCityData()
    {
        CancelInvoke("RefreshCityWarStatus");
        SetPlayerInfo(m_ui_container["player_city_page"]["detail_info"].transform);
        List<Title> owner_title_list = ManorModel.GetTargetUserTitleList(m_map_tile.m_owner_id);
        if(UserData.GetServerId() != m_map_tile.m_server_id)
        {
            SetOtherServerCityStatus();
        }
        else
        {
            SetSelfServerCityStatus(owner_title_list);
        }

		//只有在同服能够显示改名按钮
		if (m_map_tile.m_owner_id != UserData.GetUserId() && ManorModel.IsKing(UserData.GetUserId(),true)
			&& MapModel.GetMapSvrId() == PlayerModel.GetSelfPlayerDetail().m_svr_id)
        {
            m_ui_container["player_city_page"]["title_btn"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING,138);
            m_ui_container["player_city_page"]["title_btn"].active = true;
        }
        else
        {
            m_ui_container["player_city_page"]["title_btn"].active = false;
        }

        if(m_map_tile.m_is_move_city)
        {
            // Negative remaining time is clamped to 0 for display; the first tick then closes and
            // refreshes.
            long left_time = m_map_tile.m_war_fire_end_time - TimerManager.GameTime();
			if (left_time < 0) {
				left_time = (long)0;
			}
            m_ui_container["city_fire_info"]["city_fire_time_left_desc"].text = Util.SecToString(left_time);
            UiUtil.SetWidgetLeftRight(m_ui_container["city_fire_info"]["city_fire_lb"].transform,m_ui_container["city_fire_info"]["city_fire_time_left_desc"].transform,0,true);
            CancelInvoke("RefreshCityWarStatus");
            InvokeRepeating("RefreshCityWarStatus",1f,1f);
        }
        else
        {
            m_ui_container["player_city_page"]["city_fire_info"].active = false;
        }
    }

    /// <summary>
    /// Chooses the capture-dragon sub-tree and shows the friendly-member tab or the other tab for
    /// cities on another server.
    /// </summary>
    private void SetOtherServerCityStatus()
    {
        m_ui_container["player_city_page"]["self_server_status"].active = true;
        m_ui_container["player_city_page"]["other_server_status"].active = false;
        Transform temp_city_status = null;

        // Only one of the two dragon sub-trees is kept visible, and its transform is where the
        // status tab is picked.
        if(m_map_tile.m_has_capture_dragon)
        {
            temp_city_status = m_ui_container["player_city_page"]["has_capture_dragon_status"].transform;
            m_ui_container["player_city_page"]["no_capture_dragon_status"].active = false;
        }
        else
        {
            temp_city_status = m_ui_container["player_city_page"]["no_capture_dragon_status"].transform;
            m_ui_container["player_city_page"]["has_capture_dragon_status"].active = false;
        }

        if (m_map_tile.m_belong_type == BelongType.FRIENDLY)
        {
                m_ui_container[temp_city_status]["other_server_member_city_status"].SetTab();
        }
        else
        {
            m_ui_container[temp_city_status]["friendly_city_status"].SetTab();
        }
    }

    /// <summary>
    /// Picks the city status tab on the player's own server from belong type and whether the city's
    /// alliance id is valid.
    /// </summary>
    private void SetSelfServerCityStatus(List<Title> owner_title_list)
    {
        m_ui_container["player_city_page"]["self_server_status"].active = true;
        m_ui_container["player_city_page"]["other_server_status"].active = false;

        PlayerDetail player = PlayerModel.GetSelfPlayerDetail();
        Transform temp_city_status = null;

        if(m_map_tile.m_has_capture_dragon)
        {
            temp_city_status = m_ui_container["player_city_page"]["has_capture_dragon_status"].transform;
            m_ui_container["player_city_page"]["no_capture_dragon_status"].active = false;
        }
        else
        {
            temp_city_status = m_ui_container["player_city_page"]["no_capture_dragon_status"].transform;
            m_ui_container["player_city_page"]["has_capture_dragon_status"].active = false;
        }

        switch (m_map_tile.m_belong_type)
        {
            // Own city: separate tabs for being in an alliance or not.
            case BelongType.SELF:
                if(AllianceModel.IsValidId(m_map_tile.m_alliance_id))
                {
                    m_ui_container[temp_city_status]["city_join_alliance_status"].SetTab();
                }
                else
                {
                    m_ui_container[temp_city_status]["city_not_join_status"].SetTab();
                }
                break;
            case BelongType.ALLI_ENEMEY:
            case BelongType.ALLI_EWAR:
                m_ui_container[temp_city_status]["unfriend_join_city_status"].SetTab();
                break;
            case BelongType.FRIENDLY:
                m_ui_container[temp_city_status]["member_city_status"].SetTab();
                break;
            // Other players: no valid alliance gives the not-joined tab; any alliance gives the
            // same tab as enemies.
            default:
                if (!AllianceModel.IsValidId(m_map_tile.m_alliance_id))
                {
                    m_ui_container[temp_city_status]["other_player_not_join_status"].SetTab();
                }
                else
                {
                    m_ui_container[temp_city_status]["unfriend_join_city_status"].SetTab();
                }
                break;
        }
    }

    /// <summary>
    /// Ticks the city war countdown; it stops when the page hides or the flag clears, and at zero
    /// closes the popup and re-fetches the tile and map.
    /// </summary>
    private void RefreshCityWarStatus()
    {
        if(!m_ui_container["player_city_page"].active)
        {
            CancelInvoke("RefreshCityWarStatus");
            return;
        }

        if(m_map_tile.m_is_move_city)
        {
            long left_time = m_map_tile.m_war_fire_end_time - TimerManager.GameTime();
            if(left_time <= 0)
            {
                CancelInvoke("RefreshCityWarStatus");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), new Hashtable());
                MapModel.Fresh(m_map_tile.m_tile_id);
                MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
                return;
            }
            m_ui_container["city_fire_info"]["city_fire_time_left_desc"].text = Util.SecToString(left_time);
        }
        else
        {
            CancelInvoke("RefreshCityWarStatus");
            return;
        }
    }

    /// <summary>
    /// Joins title names with commas, for example A and B give A,B; an empty list gives label 25.
    /// </summary>
    private string GetTileListStr(List<Title> title_list)
    {
        string temp_str = string.Empty;
        if(title_list.Count <= 0)
        {
            temp_str = DocmData.GetLabel(25);
            return temp_str;
        }

        for(int i = 0;i < title_list.Count;i++)
        {
            if(i == 0)
            {
                Title temp_title = title_list[i];
                temp_str = temp_title.m_name;
            }
            else
            {
                temp_str = temp_str + "," + title_list[i].m_name;
            }
        }
        return temp_str;
    }

    /// <summary>
    /// Maps an alliance relation value to its label; any value not listed gives an empty string.
    /// </summary>
    private string GetAllianceRelationDesc (int alliance_relation)
    {
        string alliance_relation_str = string.Empty;
        switch(alliance_relation)
        {
            case (int)ZhunDaoAllianceRelationType.NONE_RELTION:
                alliance_relation_str = DocmData.GetLabel(28128);
                break;
            case (int)ZhunDaoAllianceRelationType.ENEMY_ALLIANCE:
                alliance_relation_str = DocmData.GetLabel(28127);
                break;
            case (int)ZhunDaoAllianceRelationType.QINYI_HEZHU:
                alliance_relation_str = DocmData.GetLabel(28126);
                break;
            case (int)ZhunDaoAllianceRelationType.S_TERRITORY_UNION:
                alliance_relation_str = DocmData.GetLabel(28202);
                break;
        }
        return alliance_relation_str;
    }

    /// <summary>
    /// Ticks while the owner's VIP is active; once the VIP end time passes it closes the popup and
    /// re-fetches so the VIP icon is dropped.
    /// </summary>
    private void UpdatePlayerVip()
    {
        if(!m_ui_container["player_city_page"].active)
        {
            CancelInvoke("UpdatePlayerVip");
            return;
        }
        if(m_map_tile.m_owner_vip_end_time >= TimerManager.GameTime())
        {
            //还在vip时间内
        }
        else
        {
            CancelInvoke("UpdatePlayerVip");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), new Hashtable());
            MapModel.Fresh(m_map_tile.m_tile_id);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            return;
        }
    }

    /// <summary>
    /// Fills the shared owner block under tran_root (name with level, location, force, kills,
    /// kingdom, icon, diplomacy, titles and alliance) and then the name row.
    /// </summary>
    private void SetPlayerInfo(Transform tran_root)
    {
        m_ui_container[tran_root]["city_name_desc"].text = DocmData.GetEscLabel(38306,m_map_tile.m_owner_level + "&" + m_map_tile.m_tile_name);
		m_ui_container[tran_root]["city_location_desc"].text = DocmData.GetEscLabel(86, m_map_tile.m_server_id.ToString() + "&" + m_map_tile.m_tile_coord.m_x.ToString() + "&" + m_map_tile.m_tile_coord.m_y.ToString());
        m_ui_container[tran_root]["force_num_desc"].text = DocmData.GetEscLabel(33001,Util.LongValueToCommaString(m_map_tile.m_force));
        m_ui_container[tran_root]["force_killed_desc"].text = DocmData.GetEscLabel(33145,Util.LongValueToCommaString(m_map_tile.m_force_kill));
        DocmBaseData.World temp_kindom = default(DocmBaseData.World);
        // The kingdom label is only set when the world lookup succeeds; otherwise it keeps its old
        // text.
        if (DocmData.TryGetWorldById(m_map_tile.m_kindom_id, ref temp_kindom))
        {
            m_ui_container[tran_root]["kindom_name_desc"].text = DocmData.GetEscLabel(60019, temp_kindom.svr_name);
        }
        m_ui_container[tran_root]["player_icon"].icon = m_map_tile.m_player_icon_name;

        //判断是否是联盟成员，是否已经加入联盟，如果两个条件都满足则显示联盟外交关系
        if(AllianceModel.HasJoin() && AllianceModel.IsValidId(m_map_tile.m_alliance_id) && AllianceModel.AllianceId() != m_map_tile.m_alliance_id)
        {
            m_ui_container[tran_root]["alliance_diplomacy_desc"].text = DocmData.GetEscLabel(28168,GetAllianceRelationDesc(m_map_tile.m_alliance_relation));
        }
        else
        {
            m_ui_container[tran_root]["alliance_diplomacy_desc"].active = false;
        }

        // Titles are shown only on city tiles.
        if(m_map_tile.m_server_type == MapTileType.CITY)
        {
            List<Title> title_list = ManorModel.GetUserOwnTitle(m_map_tile.m_owner_id, false);
			if(title_list.Count > 0)
			{
				m_ui_container[tran_root]["title_root"].active = true;
				ObjInstantian title_inst = new ObjInstantian();
				title_inst.Init (m_ui_container[tran_root]["title_root"].transform, 0, 0, 1, false);

				// At most one title is shown even if the owner has more.
				int num = title_list.Count <= 1 ? title_list.Count : 1;

				List<Transform> temp_title_cs = new List<Transform>();
				title_inst.Instantiate(num, ref temp_title_cs, false);
				for (int i = (num-1); i >=0; --i) {
                    m_ui_container[temp_title_cs[i]]["title_name"].text = DocmData.GetTitleDesc(title_list[i].m_title_sid, title_list[i].m_name);
					m_ui_container[temp_title_cs[i]]["title_icon"].icon = title_list[i].m_no_bg_icon_name;
					temp_title_cs [i].localPosition = Vector3.zero;
					// Titles stack 43 units apart from the bottom, index 0 at y=0.
					temp_title_cs [i].localPosition += new Vector3 (0,43 * i,0);
					m_ui_container[temp_title_cs[i]].active = true;
				}

				// The top widgets move up and the background grows by 43 per title; one title
				// gives a 530 by 443 background.
				m_ui_container[tran_root]["top_widget_root"].transform.localPosition = new Vector3(0,43 * num,0);
				m_ui_container[tran_root]["bg"].tex_size = new Vector2(530,400 + 43 * num);
			} 
			else
			{
				m_ui_container[tran_root]["title_root"].active = false;
				m_ui_container[tran_root]["top_widget_root"].transform.localPosition = Vector3.zero;
				m_ui_container[tran_root]["bg"].tex_size = new Vector2(530,400);
			}

        }

        string temp_nick_name_str = string.Empty;
        if(!string.IsNullOrEmpty(m_map_tile.m_alliance_nick_name))
            temp_nick_name_str = "(" + m_map_tile.m_alliance_nick_name + ")";
        m_ui_container[tran_root]["alliance_name_desc"].text = DocmData.GetEscLabel(33002,temp_nick_name_str + m_map_tile.m_alliance_name);
        SetPlayerNameInfo(tran_root);
    }

    /// <summary>
    /// Lays out the name row from left to right (VIP icon, alliance position icon, name) and
    /// restarts the VIP expiry tick when VIP is active.
    /// </summary>
    private void SetPlayerNameInfo(Transform tran_root)
    {
        // Cancelled first so opening several tiles in a row keeps at most one VIP tick running.
        CancelInvoke("UpdatePlayerVip");
        Vector3 temp_pos = new Vector3();
        temp_pos = m_ui_container[tran_root]["vip_icon"].transform.localPosition;
        // Starts 45 left of the VIP icon and moves back 45 only when VIP is active, so a missing
        // VIP icon leaves no gap.
        temp_pos.x = temp_pos.x - 45;
        if(m_map_tile.m_owner_vip_end_time >= TimerManager.GameTime() && m_map_tile.m_owner_vip_level > 0)
        {
            temp_pos.x = temp_pos.x + 45;
			UiUtil.SetVipLevelIcon(m_ui_container[tran_root]["vip_icon"].transform,m_map_tile.m_owner_vip_level, true,false);
            InvokeRepeating("UpdatePlayerVip",1f,1f);
        }
        else
        {
            m_ui_container[tran_root]["vip_icon"].active = false;
        }

        // An alliance position above zero adds 35 for the position icon.
        if(m_map_tile.m_owner_alliance_pos > 0)
        {
            temp_pos.x = temp_pos.x + 35;
            m_ui_container[tran_root]["position_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION,m_map_tile.m_owner_alliance_pos);
        }
        else
        {
            m_ui_container[tran_root]["position_icon"].active = false;
        }

        Vector3 temp_pos2 = m_ui_container[tran_root]["position_icon"].transform.localPosition;
        temp_pos2.x = temp_pos.x;
        m_ui_container[tran_root]["position_icon"].transform.localPosition = temp_pos2;

        // The name goes 45 to the right of the position slot; with the VIP icon at x=100, VIP
        // active and a position, the position icon lands at 135 and the name at 180.
        temp_pos.x = temp_pos.x + 45;
        temp_pos2 = m_ui_container[tran_root]["player_name_desc"].transform.localPosition;
        temp_pos2.x = temp_pos.x;
        m_ui_container[tran_root]["player_name_desc"].transform.localPosition = temp_pos2;
        m_ui_container[tran_root]["player_name_desc"].text = DataUtil.GetFullUserName(m_map_tile.m_owner_name,m_map_tile.m_kindom_id,string.Empty,false);
    }
}
