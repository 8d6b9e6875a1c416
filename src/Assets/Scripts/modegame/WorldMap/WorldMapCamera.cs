/*
 * Drives an orthographic camera over a tile-based world map: Android and iOS read touches, other
 * platforms read the mouse, and one-finger or left-button motion drags, two-finger or right-button
 * motion zooms, and short unmoved presses broadcast a click on the layer-9 tile or arrow hit.
 * Update handles input and, once the center cell has shifted far enough, requests the visible
 * cells and broadcasts the distance to the player's city. LateUpdate adds a glide after release,
 * eases the zoom back inside its limits and tracks speed for the max-map state. CheckPosition
 * clamps every move to the view rectangle, and the tiles are rebuilt whenever the camera travels
 * more than one cell. InitWorldMap must run first because it sets the camera, masks, bounds and
 * bird and cloud controllers that the other methods use; FixedUpdate can ease the camera toward a
 * followed target until a drag begins.
 */
using System.Collections;
using UnityEngine;

public class WorldMapCamera : MonoBehaviour {
    /// <summary>
    /// Cap, in world units per frame, on one drag step; it is public and static, so a change
    /// affects every instance.
    /// </summary>
    public static float m_drag_max_speed = 0.15f;
    static int WORLD_MAP_LAYER = 9;
    /// <summary>
    /// Pixels of summed touch movement before a single touch becomes a drag instead of a tap.
    /// </summary>
    public float touchClickThreshold = 10f;
    /// <summary>
    /// Seconds of moving frames; a release whose movement stayed under touchClickThreshold within
    /// this time still counts as a tap.
    /// </summary>
    public float touchClickTimehold = 0.2f;
    /// <summary>
    /// Map size in cells and cell size in world units; InitWorldMap overwrites these defaults, and
    /// CheckPosition, AdjustCoord and the re-tiling check in Update read them.
    /// </summary>
    int WorldMapWidth = 100;
    int WorldMapHeight = 100;
    float MapCellWidth = 120;
    float MapCellHeight = 80;
    /// <summary>
    /// Local units per second above which CheckCameraSpeed enters the max-map state; at 60 fps that
    /// is 3000 / 60 = 50 units in one frame.
    /// </summary>
    float CAMERA_MOVE_STATUS_SPEED = 3000;
    /// <summary>
    /// Speed at or below which a max-map camera counts as stopped: 150 / 60 = 2.5 units per frame
    /// at 60 fps.
    /// </summary>
    float CAMERA_STOP_SPEED = 150;
    /// <summary>
    /// Real seconds the camera must stay stopped before the max-map state ends.
    /// </summary>
    const float CAMERA_STOP_TIME = 1f;
    /// <summary>
    /// With layer 9 this is 1 &lt;&lt; 9 = 512; InitWorldMap ANDs it with the camera's culling mask
    /// to get the click mask.
    /// </summary>
    LayerMask eventReceiverMask = 1 << WORLD_MAP_LAYER;
    /// <summary>
    /// Multiplier that turns the release speed into the glide distance in LateUpdate.
    /// </summary>
    float scrollDelayTime = 0.4f;
    /// <summary>
    /// A pinch may overshoot to 0.9 × min and 1.1 × max, that is 0.54 and 0.99, before LateUpdate
    /// eases the size back into range.
    /// </summary>
    public float camera_min_size = 0.6f;
    public float camera_max_size = 0.9f;
    public float camera_start_size = 0.7826f;
    /// <summary>
    /// Center cell at the last map request; CalculateNetGetDistance measures from it.
    /// </summary>
    private Coord last_net_get_center = new Coord();
    /// <summary>
    /// Set once a touch or press has turned into a drag or pinch, so that its release is not taken
    /// as a click; FixedUpdate also stops following when it is set.
    /// </summary>
    private bool is_last_click_drag = false;
    /// <summary>
    /// With touch it marks a gesture that began on UI and blocks map input until every finger
    /// lifts; with the mouse it marks a left press that reached the map and may drag or click.
    /// </summary>
    private bool is_last_click_on_ui = false;
    Coord ViewTopLeft;
    Coord ViewBottomRight;
    Camera ui_camera;
    int mask = 0;
    int ui_mask = 0;
    Ray ray;
    RaycastHit hit;
    /// <summary>
    /// Reused for every distance broadcast, so a listener that keeps the table sees it cleared and
    /// refilled by the next CalDistanceFromCity.
    /// </summary>
    Hashtable m_pos_hash = new Hashtable();
    Vector2 scale_screne_pos;
    Vector2 scale_screne_pos_after;
    Vector2 scale_screne_pos_before;
    Vector2 scale_screne_pos_last;
    Vector2 scale_touch_pos1;
    Vector3 scaleWordPos;
    /// <summary>
    /// Real time at which the max-map camera was first seen stopped, or -1 when no stop is being
    /// timed.
    /// </summary>
    float m_last_stop_time = -1f;
    /// <summary>
    /// True while LateUpdate glides the camera toward lastLocalPos after a release.
    /// </summary>
    bool stop_flag = false;
    /// <summary>
    /// Set by a pinch, so the next single-finger frame re-anchors cur_pos instead of jumping.
    /// </summary>
    bool scale_flag = false;
    float last_camera_size;
    float scale_size_multi;
    /// <summary>
    /// Set in InitWorldMap to the diagonal of a 960 × 640 screen; it scales the pinch distance into
    /// a size change.
    /// </summary>
    float cur_max_length = 0;
    float scale_length_tmp;
    float scale_temp_size;
    // 拖动
    Vector2 get_new_camera_pos;
    Vector2 get_old_camera_pos;
    Vector2 totalDelta;
    float lastSpeed;
    float totalTime;
    /// <summary>
    /// Finger positions at the start of a pinch and at its latest move; ScaleMoveToword reads them
    /// to find the pan both fingers share.
    /// </summary>
    Vector3 begin_pos1;
    Vector3 begin_pos2;
    Vector3 end_pos1;
    Vector3 end_pos2;
    /// <summary>
    /// Screen position of the previous input sample; each drag step measures from it and then moves
    /// it forward to last_pos.
    /// </summary>
    Vector2 cur_pos;
    Vector2 last_pos;
    Vector2 temPos;
    Vector3 hitWorldPos;
    Vector3 lastWordPos;
    Vector3 lastDirection;
    Vector3 lastLocalPos;
    Vector3 camera_last_pos;
    Transform cur_tran;
    Touch cur_touch;
    Camera cur_camera;
    float scrollDistance;
    Vector2 min_v;
    Vector2 max_v;
    /// <summary>
    /// Layers drawn under the main tiles; either may be null, and SetWorldMapUnder then skips it.
    /// </summary>
    public MapBlockCreate m_world_map_lake_under;
    public MapBlockCreate m_world_map_under;
    public MapBlockCreate m_world_map_creat;
    CloudBirdAniControl bird_ctl;
    CloudBirdAniControl cloud_ctl;
    /// <summary>
    /// Camera local position at the last tile rebuild; Update rebuilds once the camera moves more
    /// than one cell from it.
    /// </summary>
    Vector3 m_last_camera_pos;
    /// <summary>
    /// Static, so a later InitWorldMap with map type 0 replaces the pool for every instance.
    /// </summary>
    public static GameObjectPool m_gameobject_pool;
    int m_map_type = 0;
    /// <summary>
    /// Set from config by UpdateMaxStatus; LateUpdate checks speed only when it is on and the map
    /// type is 0.
    /// </summary>
    bool m_max_status_turn_on = false;
    /// <summary>
    /// True while this camera has put the map into max status; only then can the stop timer start.
    /// </summary>
    bool m_is_max_status = false;
    float m_drag_speed = 0f;

    // 云和鸟
    public void InitWorldMap(int width, int height, int block_width, int block_height, int map_type = 0) {
        // Must run before Update and the public calls, since it sets cur_camera, cur_tran, the
        // masks and the bird and cloud controllers that they use.
        WorldMapWidth = width;
        WorldMapHeight = height;
        MapCellWidth = block_width;
        MapCellHeight = block_height;
        m_map_type = map_type;
        //隐藏2格边距
        ViewTopLeft = new Coord(1, 1);
        ViewBottomRight = new Coord(WorldMapWidth, WorldMapHeight);

        cur_tran = transform;
        if (cur_camera == null) {
            cur_camera = GetComponent<Camera>();
        }
        // 960 × 960 + 640 × 640 = 1331200, so this is about 1153.8 pixels.
        cur_max_length = Mathf.Sqrt((float)(960 * 960 + 640 * 640));
        // Clicks raycast only layer 9, and only if this camera renders it; otherwise mask is 0 and
        // no block can be clicked.
        mask = cur_camera.cullingMask & eventReceiverMask;
        ui_camera = UICameraManeger.GetInstance().GetUICamera();
        // Sets bits CAMERA_BEGIN_LAYER up to, but not including, CAMERA_END_LAYER; because the
        // bits are ORed in, a repeat call leaves the result unchanged.
        for (int i = UICameraManeger.CAMERA_BEGIN_LAYER; i < UICameraManeger.CAMERA_END_LAYER; i++) {
            ui_mask = ((1 << i) | ui_mask);
        }

        m_last_camera_pos = cur_tran.localPosition;

        // Only the main world map, type 0, gets a pool, rooted at the sibling map_free_root.
        if (map_type == 0) {
            m_gameobject_pool = new GameObjectPool();
            m_gameobject_pool.Init(Util.GetTrans(cur_tran.parent, "map_free_root"));
        }

        //云中鸟
        bird_ctl = new CloudBirdAniControl();
        cloud_ctl = new CloudBirdAniControl();

        // The start size is applied before size_screen is worked out, so the bird and cloud area
        // is 960 × 0.7826 by 640 × 0.7826, about 751 by 501.
        cur_camera.orthographicSize = camera_start_size;
        Vector2 size_screen = new Vector2(960 * cur_camera.orthographicSize, 640 * cur_camera.orthographicSize);
        Transform bird_cloud_root = Util.GetTrans(cur_tran.parent, "BirdCloudAniRoot");
        bird_ctl.Init(bird_cloud_root, size_screen, 0, 10, 3, 0.6f);
        cloud_ctl.Init(bird_cloud_root, size_screen, 1, 10, 2, 1f);
    }

    /// <summary>
    /// Replaces the allowed cell rectangle and clamps the camera into it at once.
    /// </summary>
    public void SetMapViewSize(Coord top_left, Coord bottom_right) {
        ViewTopLeft = top_left;
        ViewBottomRight = bottom_right;
        CheckPosition();
    }

    public void UpdateMaxStatus() {
        m_max_status_turn_on = ConfigUtil.GetBoolField(ConfigType.MAX_MAP);
    }

    // Update is called once per frame
    void Update() {
        // Fetched again every frame while it is still null.
        if (ui_camera == null) {
            ui_camera = UICameraManeger.GetInstance().GetUICamera();
        }

        // Android and iOS read touches; every other platform, the editor included, takes the mouse
        // branch.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Input.touchCount > 0) {
                cur_touch = Input.GetTouch(0);
                // Only the first frame of touch 0 is tested against UI; later frames keep the
                // is_last_click_on_ui decided here.
                if (cur_touch.phase == TouchPhase.Began) {
                    int ui_camera_mask = 0;
                    Camera otherUICamera = UICameraManeger.GetInstance().GetUICameraByWindow("WorldmapTile_uiwindow");
                    if (otherUICamera != null) {
                        // 0 ^ mask is the tile window camera's culling mask; XORing it into
                        // ui_mask below toggles those layers, so any layer the two masks share is
                        // left out of the UI test.
                        ui_camera_mask = ((int)ui_camera_mask ^ (int)(otherUICamera.cullingMask));
                        ray = otherUICamera.ScreenPointToRay(cur_touch.position);
                        // A hit on the tile window only marks the gesture as UI; it does not
                        // return, so the UI-camera test below still runs.
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, otherUICamera.cullingMask)) {
                            Debuger.Log("hit2 name:" + hit.collider.transform.name);
                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0;
                            is_last_click_on_ui = true;
                        }
                    }
                    if (ui_camera != null) {
                        ray = ui_camera.ScreenPointToRay(cur_touch.position);
                        // A UI hit also marks a drag, so its release is not taken as a map click,
                        // and it returns, which skips map requests and re-tiling for this frame.
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, ui_mask ^ ui_camera_mask)) {
                            cur_pos = cur_touch.position;
                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0;
                            is_last_click_drag = true;
                            is_last_click_on_ui = true;
                            return;
                        }
                    }
                }
            } else {
                // Only lifting every finger clears the UI block.
                is_last_click_on_ui = false;
            }

            if (is_last_click_on_ui) {
                return;
            }

            // Moved adds position − cur_pos each frame, and cur_pos stays at the start point until
            // dragging begins, so offsets pile up: positions 4, 5 and 6 px from the start give 4,
            // 9, then 15, passing 10. totalTime counts only Moved frames.
            if (Input.touchCount == 1) {
                stop_flag = false;
                cur_touch = Input.GetTouch(0);
                if (cur_touch.phase == TouchPhase.Began) {
                    cur_pos = cur_touch.position;

                    lastDirection = Vector3.zero;
                    lastSpeed = 0;
                    totalTime = 0;
                    totalDelta = Vector2.zero;
                } else if (cur_touch.phase == TouchPhase.Moved) {
                    totalDelta += cur_touch.position - cur_pos;
                    totalTime += Time.deltaTime;

                    if (totalDelta.magnitude > touchClickThreshold) {
                        // Right after a pinch, re-anchor on the remaining finger so that this step
                        // moves nothing instead of jumping by the distance since the pinch.
                        if (scale_flag) {
                            cur_pos = cur_touch.position;
                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0;
                        }
                        is_last_click_drag = true;
                        last_pos = cur_touch.position;
                        DragCamera();
                        // lastDirection is zero when the step moved nothing, and then no distance
                        // broadcast is sent.
                        if (lastDirection != Vector3.zero) {
                            UpdateCameraDistance();
                        }
                    }
                }
            }

            // two touch
            if (Input.touchCount == 2) {
                // Any two-finger frame marks a drag, so the release of a pinch does not click
                // through the check below.
                is_last_click_drag = true;
                stop_flag = false;
                scale_flag = true;
                // When either finger lands, the current size and finger vector become the base;
                // each move then compares the new finger distance with the length of temPos.
                if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began) {
                    scale_touch_pos1 = Input.GetTouch(0).position;
                    begin_pos1 = scale_touch_pos1;
                    last_camera_size = cur_camera.orthographicSize;
                    scale_screne_pos = Input.GetTouch(1).position;
                    begin_pos2 = scale_screne_pos;
                    // Midpoint of the two fingers in world space, given the camera's z, and its
                    // screen position; only ScaleMoveToword reads these.
                    scaleWordPos = (cur_camera.ScreenToWorldPoint(scale_touch_pos1) + cur_camera.ScreenToWorldPoint(scale_screne_pos)) / 2f;
                    scaleWordPos = new Vector3(scaleWordPos.x, scaleWordPos.y, cur_camera.transform.position.z);
                    scale_screne_pos_before = cur_camera.WorldToScreenPoint(scaleWordPos);
                    cur_pos = scale_screne_pos_before;
                    temPos = scale_screne_pos - scale_touch_pos1;
                    totalTime = 0;
                }

                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) {
                    scale_touch_pos1 = Input.GetTouch(0).position;
                    scale_screne_pos = Input.GetTouch(1).position;

                    end_pos1 = scale_touch_pos1;
                    end_pos2 = scale_screne_pos;

                    last_pos = scale_screne_pos - scale_touch_pos1;
                    ScaleAndMoveCamera();

                    totalTime += Time.deltaTime;
                }
            }

            //抬起手指判断为点击
            if (Input.touchCount != 0) {
                // Only touch 0 is checked for an end.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled) {
                    // && binds tighter than ||, so this is a click when no drag happened, or when
                    // the summed movement stayed under 10 px over less than 0.2 s of moving
                    // frames.
                    if (!is_last_click_drag
                        || totalDelta.magnitude < touchClickThreshold
                        && totalTime < touchClickTimehold) {
                        if (ui_camera != null) {
                            ray = cur_camera.ScreenPointToRay(Input.GetTouch(0).position);
                            if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
                                HandleClickBlock(hit);
                            }
                        }
                    } else if (Input.touchCount == 1) {
                        is_last_click_drag = false;
                    }
                    // The accumulators reset at every end, so a finger that remains measures its
                    // own movement from here.
                    totalDelta = Vector2.zero;
                    totalTime = 0;
                }
            } else {
                // With no touches the drag flag clears, which also lets a following target set
                // later stay in effect in FixedUpdate.
                is_last_click_drag = false;
            }

            // Only when the center cell has moved far enough: broadcast the distance, request the
            // visible cells and make this center the new base.
            if (CalculateNetGetDistance()) {
                UpdateCameraDistance();
                LogicGetMapCell();
                last_net_get_center = m_world_map_creat.GetCurCameraCenter();
            }
        } else {//PC

            // Any frame with the left button pressed, held or released is tested against UI, so
            // moving over UI during a drag pauses the drag for those frames.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0)) {
                int ui_camera_mask = 0;
                Camera otherUICamera = UICameraManeger.GetInstance().GetUICameraByWindow("WorldmapTile_uiwindow");
                if (otherUICamera != null) {
                    ui_camera_mask = ((int)ui_camera_mask ^ (int)(otherUICamera.cullingMask));
                    ray = otherUICamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, otherUICamera.cullingMask)) {
                        Debuger.Log("hit2 name:" + hit.collider.transform.name);
                        scale_flag = false;
                        stop_flag = false;
                        lastSpeed = 0;
                        is_last_click_on_ui = true;
                        return;
                    }
                }
                ray = ui_camera.ScreenPointToRay(Input.mousePosition);
                // A UI hit returns without setting is_last_click_on_ui, so a press that starts on
                // UI neither drags nor clicks.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, ui_mask ^ ui_camera_mask)) {
                    cur_pos = Input.mousePosition;
                    scale_flag = false;
                    stop_flag = false;
                    lastSpeed = 0;
                    return;
                }
            }

            // With the mouse, is_last_click_on_ui means the left press reached the map: it allows
            // dragging while held and a click on release.
            if (Input.GetMouseButtonDown(0)) {
                stop_flag = false;
                cur_pos = Input.mousePosition;
                is_last_click_on_ui = true;
            } else if (Input.GetMouseButton(0)) {
                if (is_last_click_on_ui) {
                    last_pos = Input.mousePosition;
                    DragCamera();
                    // A hold that never moves leaves lastDirection zero, so it stays a click.
                    if (lastDirection != Vector3.zero) {
                        UpdateCameraDistance();
                        is_last_click_drag = true;
                    }
                }
            }

            // Right-button zoom measures from the screen origin: scale_touch_pos1 is zero, so
            // temPos is the press position, and moving the cursor away from the bottom-left corner
            // zooms in while moving toward it zooms out.
            if (Input.GetMouseButtonDown(1)) {
                stop_flag = false;
                scale_touch_pos1 = Vector2.zero;
                last_camera_size = cur_camera.orthographicSize;
                scale_screne_pos = Input.mousePosition;
                scaleWordPos = (Vector3.zero + cur_camera.ScreenToWorldPoint(scale_screne_pos)) / 2f;
                scaleWordPos = new Vector3(scaleWordPos.x, scaleWordPos.y, cur_camera.transform.position.z);
                scale_screne_pos_before = cur_camera.WorldToScreenPoint(scaleWordPos);
                cur_pos = scale_screne_pos_before;
                temPos = scale_screne_pos - scale_touch_pos1;
            } else if (Input.GetMouseButton(1)) {
                is_last_click_drag = true;
                scale_screne_pos = Input.mousePosition;
                last_pos = scale_screne_pos - scale_touch_pos1;
                ScaleAndMoveCamera();
            }

            // A click needs a press that reached the map and never dragged; otherwise only the
            // drag flag clears. The press flag clears either way.
            if (Input.GetMouseButtonUp(0)) {
                if (!is_last_click_drag && is_last_click_on_ui) {
                    ray = cur_camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
                        HandleClickBlock(hit);
                    }
                } else {
                    is_last_click_drag = false;
                }

                is_last_click_on_ui = false;
            }

            if (CalculateNetGetDistance()) {
                UpdateCameraDistance();
                LogicGetMapCell();
                last_net_get_center = m_world_map_creat.GetCurCameraCenter();
            }
        }

        Vector3 new_pos = cur_tran.localPosition;
        // Rebuild the tiles once the camera is more than one cell from the last rebuild on either
        // axis, for example over 120 units in x with 120-unit cells.
        if (Mathf.Abs(new_pos.x - m_last_camera_pos.x) > MapCellWidth || Mathf.Abs(cur_tran.localPosition.y - m_last_camera_pos.y) > MapCellHeight) {
            SetWorldMap();
        }
    }

    /// <summary>
    /// Sends one broadcast per click. On the main map an arrow, WorldMapArrow, wins over a cell;
    /// otherwise the CellControl parent, which may be null, goes out as block.
    /// </summary>
    void HandleClickBlock(RaycastHit hit) {
        Hashtable value = new Hashtable();
        if (m_map_type == 0) {
            WorldMapArrow map_task = hit.transform.GetComponentInParent<WorldMapArrow>();

            if (map_task != null) {
                Transform map_task_trans = null;
                map_task_trans = map_task.transform;
                value.Add("map_task", map_task_trans);
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_map_task_click"), value);
            } else {
                CellControl cell = hit.transform.GetComponentInParent<CellControl>();
                GameObject block = null;
                if (cell != null) {
                    block = cell.gameObject;
                }
                value.Add("block", block);
                // The screen position is added only when a block was found, so listeners must test
                // for the key.
                if (block != null) {
                    value.Add("block_screen_pos", cur_camera.WorldToScreenPoint(block.transform.position));
                }
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), value);
            }
        } else {
            // Other map types send the cell on the ServerMap channel, with no screen position.
            CellControl cell = hit.transform.GetComponentInParent<CellControl>();
            GameObject block = null;
            if (cell != null) {
                block = cell.gameObject;
            }
            value.Add("block", block);
            MsgManager.Broadcast(MsgHelper.Action("ServerMap", "action_block_click"), value);
        }
    }

    /// <summary>
    /// True when the center cell moved more than 4 in +x, more than 5 in +y, or more than 5 in a
    /// straight line. Moves toward −x or −y need the radius: (5, 0) fires, but (−5, 0) does not,
    /// since 25 is not over 25, while (−6, 0) does.
    /// </summary>
    bool CalculateNetGetDistance() {
        Coord new_center = m_world_map_creat.GetCurCameraCenter();
        float dif_x = new_center.m_x - last_net_get_center.m_x;
        float dif_y = new_center.m_y - last_net_get_center.m_y;
        if (dif_x > 4 || dif_y > 5 || dif_x * dif_x + dif_y * dif_y > 5 * 5) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Resets the request base to the current center, so the next Update does not request again at
    /// once.
    /// </summary>
    public void SetCameraLastPos() {
        last_net_get_center = m_world_map_creat.GetCurCameraCenter();
    }

    /// <summary>
    /// Runs after each moving drag step, every fifth frame of a glide and with each map request.
    /// </summary>
    public void UpdateCameraDistance() {
        MsgManager.Broadcast(MsgHelper.Action("system", "action_camera_drag"), null);
        CalDistanceFromCity();
    }

    /// <summary>
    /// Publishes the center cell to MapModel as a city id, then broadcasts the center cell, the
    /// player's cell, and the local positions of the player's cell and of the camera.
    /// </summary>
    public void CalDistanceFromCity() {
        m_pos_hash.Clear();
        if (m_pos_hash.Contains("cur_pos")) {
            m_pos_hash.Remove("cur_pos");
        }

        Coord cur_pos = m_world_map_creat.GetCurCameraCenter();
        m_pos_hash.Add("cur_pos", cur_pos);

        MapModel.SetCurCenterPos(CityModel.CoordToId(cur_pos));

        Coord player_pos = new Coord();
        // The player's position depends on the map type: the city coord on 0, the server tile on
        // 1, and a default Coord on any other type.
        if (m_map_type == 0) {
            player_pos = CityModel.GetCurrCoord();
        } else if (m_map_type == 1) {
            player_pos = ServerModel.GetCurrTile().m_tile_coord;
        }
        // The player's cell is also turned into a local position, so listeners can compare it with
        // cur_center_local_pos, the camera's own local position.
        Vector3 cur_city_loacl_pos = m_world_map_creat.CoordToLocalPos(new Vector3(player_pos.m_x, player_pos.m_y, 0));
        if (m_pos_hash.Contains("cur_city_pos")) {
            m_pos_hash.Remove("cur_city_pos");
        }
        m_pos_hash.Add("cur_city_pos", player_pos);
        m_pos_hash.Add("cur_city_local_pos", cur_city_loacl_pos);
        m_pos_hash.Add("cur_center_local_pos", cur_tran.localPosition);
        MsgManager.Broadcast(MsgHelper.Action("refresh", "action_update_city_distance"), m_pos_hash);
    }

    /// <summary>
    /// Runs after Update, so a release handled here sees the lastSpeed and lastDirection left by
    /// the frame's last drag step.
    /// </summary>
    void LateUpdate() {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Input.touchCount == 1) {
                cur_touch = Input.GetTouch(0);
                // Touch 0 still counts in its Ended frame, so touchCount is 1 here when the last
                // finger lifts.
                if (cur_touch.phase == TouchPhase.Ended) {
                    if (lastSpeed != 0) {
                        stop_flag = true;
                    }
                    // The glide target lies lastSpeed × 0.4 world units further along the camera's
                    // last drag motion. At 60 fps a 0.1 unit step gives lastSpeed 0.08 × 60 = 4.8
                    // and a 1.92 unit glide; the step cap limits it to 0.12 × 60 × 0.4 = 2.88.
                    scrollDistance = lastSpeed * scrollDelayTime;
                    lastWordPos = cur_tran.position - lastDirection.normalized * scrollDistance;
                    // InverseTransformVector applies only the parent's rotation and scale, not its
                    // position.
                    lastLocalPos = cur_tran.parent.InverseTransformVector(lastWordPos);
                }

                // After a pinch the remaining finger is re-anchored and its speed zeroed, so no
                // glide follows.
                if (scale_flag) {
                    cur_pos = cur_touch.position;
                    scale_flag = false;
                    stop_flag = false;
                    lastSpeed = 0;
                }
            }
        } else {
            if (Input.GetMouseButtonUp(0)) {
                if (lastSpeed != 0) {
                    stop_flag = true;
                }
                scrollDistance = lastSpeed * scrollDelayTime;
                lastWordPos = cur_tran.position - lastDirection.normalized * scrollDistance;
                lastLocalPos = cur_tran.parent.InverseTransformVector(lastWordPos);
            }
        }

        if (stop_flag) {
            // Each frame closes 5 × deltaTime of the gap, about 8 % at 60 fps, so the glide slows
            // as it nears the target.
            cur_tran.localPosition = Vector3.Lerp(cur_tran.localPosition, lastLocalPos, 5f * Time.deltaTime);
            if (Time.frameCount % 5 == 0) { // Reduce the number of calls to improve the performance
                UpdateCameraDistance();
            }

            // The glide ends within 0.01 on x and y; a new touch or press also clears stop_flag.
            if (CheckEqual(cur_tran.localPosition, lastLocalPos)) {
                stop_flag = false;
            }

            CheckPosition();
        }

        if (m_map_type == 0 && m_max_status_turn_on) {
            //检测移动速度
            CheckCameraSpeed();
        }

        // The zoom springs back only while no pinch is active: fewer than two touches, or the
        // right button up.
        bool cur_input_scale = false;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            if (Input.touchCount < 2) {
                cur_input_scale = true;
            }
        } else {
            if (!Input.GetMouseButton(1)) {
                cur_input_scale = true;
            }
        }
        if (cur_input_scale) {
            // Outside the size range, each frame closes 4 × deltaTime of the gap, and the position
            // is clamped again as the view changes.
            if (cur_camera.orthographicSize < camera_min_size) {
                cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_min_size, 4 * Time.deltaTime);
                CheckPosition();
            } else if (cur_camera.orthographicSize > camera_max_size) {
                cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_max_size, 4 * Time.deltaTime);
                CheckPosition();
            }
        }
    }

    /// <summary>
    /// 检查最大地图状态退出
    /// </summary>
    void CheckWorldMaxStatus() {
        // Leaves max status once a stop time is recorded and more than CAMERA_STOP_TIME seconds
        // have passed since then.
        if (m_last_stop_time != -1 && Time.realtimeSinceStartup - m_last_stop_time > CAMERA_STOP_TIME) {
            ResetMaxStatus();
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_normal_btn"), null);
        }
    }

    /// <summary>
    /// 重置最大地图状态
    /// </summary>
    void ResetMaxStatus() {
        m_last_stop_time = -1f;
        m_is_max_status = false;
    }

    /// <summary>
    /// Replaces the base that CheckCameraSpeed measures from, so the next check compares the camera
    /// with this value instead of last frame's position.
    /// </summary>
    public void SetLastLocalPos(Vector3 value) {
        camera_last_pos = value;
    }

    /// <summary>
    /// 检查镜头移动速度，大于限定的时候处理最大地图显示
    /// </summary>
    void CheckCameraSpeed() {
        // Squared distance moved since the last check, compared with squared limits so that no
        // square root is needed.
        float dis_sqr = Vector3.SqrMagnitude(cur_tran.localPosition - camera_last_pos);

        float move_limit_sqr = Mathf.Pow(CAMERA_MOVE_STATUS_SPEED * Time.deltaTime, 2f);
        // Fast: if MainModel is not yet in max status, enter it and broadcast; if it already is,
        // cancel any pending stop timer.
        if (dis_sqr >= move_limit_sqr) {
            bool is_max_status = MainModel.IsWorldMaxStatus();
            if (!is_max_status) {
                m_is_max_status = true;
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_max_btn"), null);
            } else {
                if (m_last_stop_time != -1) {
                    m_last_stop_time = -1f;
                }
            }
        } else {
            // Slow: only a max status this camera started, with no timer running, may start the
            // timer, and only for a move of at most CAMERA_STOP_SPEED × deltaTime. Speeds between
            // the two limits leave the timer as it is.
            if (IsMaxStatusStopFlag()) {
                float stop_sqr = Mathf.Pow(CAMERA_STOP_SPEED * Time.deltaTime, 2f);
                if (dis_sqr <= stop_sqr) {
                    MarkStopTime();
                }
            }
        }

        CheckWorldMaxStatus();

        // Stored on every call, so the next check measures one frame of movement.
        camera_last_pos = cur_tran.localPosition;
    }

    /// <summary>
    /// 是否处理最大地图停止标记
    /// </summary>
    /// <returns><c>true</c>, if max status stop flag was ised, <c>false</c> otherwise.</returns>
    bool IsMaxStatusStopFlag() {
        return m_is_max_status && m_last_stop_time == -1f;
    }

    /// <summary>
    /// Uses real time, so the max-map exit does not follow Time.timeScale.
    /// </summary>
    void MarkStopTime() {
        m_last_stop_time = Time.realtimeSinceStartup;
        Debug.Log("RECOVER");
    }

    /// <summary>
    /// Converts the previous and current input points to world space; their difference is how far
    /// the finger moved over the map.
    /// </summary>
    void DragCamera() {
        hitWorldPos = GetComponent<Camera>().ScreenToWorldPoint(last_pos);
        lastWordPos = GetComponent<Camera>().ScreenToWorldPoint(cur_pos);
        lastDirection = hitWorldPos - lastWordPos;
        m_drag_speed = lastDirection.magnitude;
        // Steps longer than m_drag_max_speed are scaled down to it: a 0.3 unit finger move shifts
        // the camera by only 0.15, so fast drags lag behind the finger.
        if (m_drag_speed > m_drag_max_speed) {
            lastDirection = lastDirection * (m_drag_max_speed / m_drag_speed);
        }
        // Speed in world units per second for the release glide, taken from 80 % of the capped
        // step.
        lastSpeed = Mathf.Min(lastDirection.magnitude * 0.8f, m_drag_max_speed) / Time.deltaTime;
        // Moving the camera against the finger keeps the map under it.
        cur_tran.position = cur_tran.position - lastDirection;
        cur_pos = last_pos;

        CheckPosition();
    }

    /// <summary>
    /// Clamps local x to [TopLeft.x × MapCellWidth, (BottomRight.x − 1) × MapCellWidth] and local y
    /// to [−(BottomRight.y − 1) × MapCellHeight, −TopLeft.y × MapCellHeight]; rows run down the
    /// negative y axis. With the InitWorldMap bounds on 100 × 100 cells of 120 × 80, x stays in
    /// 120..11880 and y in −7920..−80. z is never changed.
    /// </summary>
    public void CheckPosition() {
        if (cur_tran.localPosition.x < ViewTopLeft.m_x * MapCellWidth) {
            cur_tran.localPosition = new Vector3(ViewTopLeft.m_x * MapCellWidth, cur_tran.localPosition.y, cur_tran.localPosition.z);
        } else if (cur_tran.localPosition.x > (ViewBottomRight.m_x - 1) * MapCellWidth) {//需要将cell的宽高转换成真正显示的宽高
            cur_tran.localPosition = new Vector3((ViewBottomRight.m_x - 1) * MapCellWidth, cur_tran.localPosition.y, cur_tran.localPosition.z);
        }

        if (cur_tran.localPosition.y > -ViewTopLeft.m_y * MapCellHeight) {
            cur_tran.localPosition = new Vector3(cur_tran.localPosition.x, -ViewTopLeft.m_y * MapCellHeight, cur_tran.localPosition.z);
        } else if (cur_tran.localPosition.y < -(ViewBottomRight.m_y - 1) * MapCellHeight) {//需要将cell的宽高转换成真正显示的宽高
            cur_tran.localPosition = new Vector3(cur_tran.localPosition.x, -(ViewBottomRight.m_y - 1) * MapCellHeight, cur_tran.localPosition.z);
        }
    }

    /// <summary>
    /// Sets the size from the change in finger distance since the pinch began: size = base − Δ ×
    /// |Δ| / (30 × 1153.8), with Δ in pixels. Spreading 60 px from 0.7826 gives 0.7826 − 3600 /
    /// 34613 ≈ 0.679, and pinching 60 px gives about 0.887. The result is clamped to 0.9 × min ..
    /// 1.1 × max, and only the position clamp follows.
    /// </summary>
    void ScaleAndMoveCamera() {
        scale_length_tmp = last_pos.magnitude - temPos.magnitude;
        scale_size_multi = Mathf.Abs(scale_length_tmp / 30f);
        scale_temp_size = last_camera_size - scale_size_multi * (scale_length_tmp / cur_max_length);

        if (scale_temp_size < camera_min_size * 0.9f) {
            cur_camera.orthographicSize = camera_min_size * 0.9f;
        } else if (scale_temp_size > camera_max_size * 1.1f) {
            cur_camera.orthographicSize = camera_max_size * 1.1f;
        } else {
            cur_camera.orthographicSize = scale_temp_size;
        }

        CheckPosition();
    }

    /// <summary>
    /// Shifts the camera so that the pinch midpoint keeps its screen position after a size change,
    /// then adds the pan that both fingers share.
    /// </summary>
    void ScaleMoveToword() {
        get_new_camera_pos = cur_camera.WorldToScreenPoint(cur_camera.transform.position);
        scale_screne_pos_after = cur_camera.WorldToScreenPoint(scaleWordPos);
        get_new_camera_pos = get_new_camera_pos + (scale_screne_pos_after - scale_screne_pos_before);

        float dis_x1;
        float dis_y1;
        float dis_x2;
        float dis_y2;
        dis_x1 = (begin_pos1 - end_pos1).x;
        dis_y1 = (begin_pos1 - end_pos1).y;
        dis_x2 = (begin_pos2 - end_pos2).x;
        dis_y2 = (begin_pos2 - end_pos2).y;
        float max_x = 0;
        float max_y = 0;

        // On each axis both fingers must have moved the same way, and the larger move wins with
        // its sign: (10, 4) gives 10, (−3, −8) gives −8, and (5, −2) gives 0.
        if (dis_x1 * dis_x2 > 0) {
            if (dis_x1 > 0) {
                max_x = dis_x1 > dis_x2 ? dis_x1 : dis_x2;
            } else {
                max_x = dis_x1 > dis_x2 ? dis_x2 : dis_x1;
            }
        }

        if (dis_y1 * dis_y2 > 0) {
            if (dis_y1 > 0) {
                max_y = dis_y1 > dis_y2 ? dis_y1 : dis_y2;
            } else {
                max_y = dis_y1 > dis_y2 ? dis_y2 : dis_y1;
            }
        }

        get_new_camera_pos.x = get_new_camera_pos.x + max_x;
        get_new_camera_pos.y = get_new_camera_pos.y + max_y;
        cur_camera.transform.position = cur_camera.ScreenToWorldPoint(get_new_camera_pos);

        CheckPosition();
    }

    /// <summary>
    /// World point, then the parent's local space, then x / CellWidth and −y / CellHeight rounded
    /// to the nearest whole, with halves going down: with 120-unit cells, x 170 gives ceil(0.917) =
    /// 1, x 180 gives ceil(1.0) = 1 and x 181 gives 2.
    /// </summary>
    private Vector2 ScreenPointToCellPos(Vector2 cur_screen_pos) {
        Vector3 hitPosition = GetComponent<Camera>().ScreenToWorldPoint(cur_screen_pos);
        Vector3 lposition = cur_tran.parent.InverseTransformPoint(hitPosition);
        int dr = 0;
        int dc = 0;
        dr = Mathf.CeilToInt(lposition.x / m_world_map_creat.CellWidth - 0.5f);
        dc = Mathf.CeilToInt(-lposition.y / m_world_map_creat.CellHeight - 0.5f);

        Vector2 v = new Vector2(dr, dc);
        return v;
    }

    /// <summary>
    /// Advances the bird and cloud effects at the camera position, then on the main map asks
    /// MapModel for the cells between the top-left and bottom-right screen corners, clamped by
    /// AdjustCoord, passing min column, max column, min row and max row.
    /// </summary>
    public void LogicGetMapCell() {
        bird_ctl.GenerateItem(cur_tran.localPosition);
        cloud_ctl.GenerateItem(cur_tran.localPosition);

        if (m_map_type == 0) {
            // Screen y grows upward, so (0, Screen.height) is the top-left corner and gives the
            // smallest column and row.
            min_v = ScreenPointToCellPos(new Vector3(0, Screen.height, 0));
            max_v = ScreenPointToCellPos(new Vector3(Screen.width, 0, 0));
            AdjustCoord(ref min_v);
            AdjustCoord(ref max_v);

            MapModel.Request((int)min_v.x, (int)max_v.x, (int)min_v.y, (int)max_v.y);
        }
    }

    /// <summary>
    /// Works out the same corners as LogicGetMapCell but returns them instead of requesting: x and
    /// y are the min and max column, z and w the min and max row. It also advances the birds and
    /// clouds, and returns all zeros on other map types.
    /// </summary>
    public Vector4 GetRefreshRect() {
        Vector4 result = new Vector4();

        bird_ctl.GenerateItem(cur_tran.localPosition);
        cloud_ctl.GenerateItem(cur_tran.localPosition);

        if (m_map_type == 0) {
            min_v = ScreenPointToCellPos(new Vector3(0, Screen.height, 0));
            max_v = ScreenPointToCellPos(new Vector3(Screen.width, 0, 0));
            AdjustCoord(ref min_v);
            AdjustCoord(ref max_v);

            result.x = min_v.x;
            result.y = max_v.x;
            result.z = min_v.y;
            result.w = max_v.y;
        }

        return result;
    }

    /// <summary>
    /// A negative value becomes 1, not 0, and anything above the width or height becomes that size:
    /// −3 gives 1, 0 stays 0, and 105 gives 100 on a 100-wide map. The test truncates first, so a
    /// value such as −0.5 passes unchanged.
    /// </summary>
    void AdjustCoord(ref Vector2 pos) {
        pos.x = (((int)pos.x) >= 0 ? pos.x : 1);
        pos.x = (((int)pos.x) <= WorldMapWidth ? pos.x : WorldMapWidth);
        pos.y = (((int)pos.y) >= 0 ? pos.y : 1);
        pos.y = (((int)pos.y) <= WorldMapHeight ? pos.y : WorldMapHeight);
    }

    /// <summary>
    /// Rebuilds the main tiles and the under layers at the current position and makes it the new
    /// base for the one-cell check in Update.
    /// </summary>
    void SetWorldMap() {
        // 生成Tile
        m_world_map_creat.CalCellByCamera();
        SetWorldMapUnder();

        m_last_camera_pos = cur_tran.localPosition;
    }

    /// <summary>
    /// Each under layer has its own camera transform, so that transform is moved to this camera's
    /// local position before the layer recomputes its cells.
    /// </summary>
    void SetWorldMapUnder() {
        if (m_world_map_under != null) {
            m_world_map_under.m_camera_trans.localPosition = cur_tran.localPosition;
            m_world_map_under.CalCellByCamera();
        }

        if (m_world_map_lake_under != null) {
            m_world_map_lake_under.m_camera_trans.localPosition = cur_tran.localPosition;
            m_world_map_lake_under.CalCellByCamera();
        }
    }

    /// <summary>
    /// Places the camera on a cell: x = column × CellWidth and y = −(row − 1) × CellHeight, so (10,
    /// 20) with 120 × 80 cells gives (1200, −1520). It rebuilds the tiles but neither clamps with
    /// CheckPosition nor updates m_last_camera_pos.
    /// </summary>
    public void InitCameraPos(Coord camera_coordinate) {
        cur_tran.localPosition = new Vector3(camera_coordinate.m_x * m_world_map_creat.CellWidth, -(camera_coordinate.m_y - 1) * m_world_map_creat.CellHeight, cur_tran.localPosition.z);

        if (m_world_map_creat != null) {
            m_world_map_creat.CalCellByCamera();
        }

        SetWorldMapUnder();
    }

    /// <summary>
    /// 重设镜头位置
    /// </summary>
    public void InitCameraOffPos(Coord camera_coordinate) {
        // Uses row − 6 instead of row − 1, which puts the camera five rows higher: (10, 20) gives
        // y = −1120 instead of −1520.
        cur_tran.localPosition = new Vector3(camera_coordinate.m_x * m_world_map_creat.CellWidth, -(camera_coordinate.m_y - 6) * m_world_map_creat.CellHeight, cur_tran.localPosition.z);

        if (m_world_map_creat != null) {
            m_world_map_creat.CalCellByCamera();
        }

        SetWorldMapUnder();
    }

    /// <summary>
    /// Truncates each component toward zero: (2.7, −1.2, 0.9) becomes (2, −1, 0).
    /// </summary>
    Vector3 SetIntVector3(Vector3 pos) {
        pos = new Vector3((int)pos.x, (int)pos.y, (int)pos.z);
        return pos;
    }

    /// <summary>
    /// Counts as equal when x and y each differ by less than 0.01; z is ignored.
    /// </summary>
    bool CheckEqual(Vector3 va, Vector3 vb) {
        if (Mathf.Abs(va.x - vb.x) < .01f && Mathf.Abs(va.y - vb.y) < .01f) {
            return true;
        }
        return false;
    }

    #region Focus and Following

    Transform m_follow_target_trans;
    bool m_is_following = false;
    /// <summary>
    /// SetCameraFollowing always resets this to zero, so the camera eases toward the target itself.
    /// </summary>
    Vector3 m_follow_offset = Vector3.zero;
    public float m_follow_smothing = 5f;

    /// <summary>
    /// A null target only stops following. Otherwise following starts with a zero offset, and with
    /// smoothing off the camera jumps straight to the target's world position, z included.
    /// </summary>
    public void SetCameraFollowing(Transform target, bool smothing_switch = true) {
        if (target == null) {
            m_is_following = false;
            return;
        }

        m_follow_offset = Vector3.zero;

        m_follow_target_trans = target;

        m_is_following = true;

        if (!smothing_switch) {
            cur_tran.position = m_follow_target_trans.position;
        }
    }

    /// <summary>
    /// A drag or pinch ends following until another SetCameraFollowing call. Each step closes
    /// m_follow_smothing × deltaTime of the gap on all three axes, and inside FixedUpdate deltaTime
    /// is the fixed step.
    /// </summary>
    void FixedUpdate() {
        if (is_last_click_drag) {
            m_is_following = false;
        }
        if (m_is_following) {
            cur_tran.position = Vector3.Lerp(cur_tran.position, m_follow_target_trans.position + m_follow_offset, m_follow_smothing * Time.deltaTime);
        }
    }

    #endregion
}
