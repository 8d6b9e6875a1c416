/*
 * Pans and zooms an orthographic map camera, using touch on Android and iOS and the mouse
 * elsewhere, and turns taps into OnClick messages on map colliders. Each press is first raycast
 * against the building popup camera and the UI camera; a hit there sets is_last_click_on_ui and
 * the map ignores the gesture. Otherwise one finger or the left button drags the camera or a
 * moving_block object, and two fingers or the right button zoom around an anchor. LateUpdate adds
 * inertia, eases the size back into range and clamps the position. Nothing runs until
 * InitSceneCamera sets m_init.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FreeMapCamera : MonoBehaviour
{
    /// <summary>
    /// Default layer for map hits: eventReceiverMask starts as 1 &lt;&lt; 8, which is 256.
    /// </summary>
    public static int MAIN_SCENE_LAYER = 8;
    private Vector2 totalDelta; // 触屏总的滑动测量
    private float totalTime; // 触屏的总时间

    public static float m_camera_start_size = 1f;

    /// <summary>
    /// camera_min_size and camera_max_size form the rest range; LateUpdate eases the size back
    /// inside it once no zoom gesture is active.
    /// </summary>
    public static float camera_min_size = 1f;

    /// <summary>
    /// camera_scale_min_size and camera_scale_max_size are the hard limits during a zoom, so a
    /// pinch can overshoot the rest range until it ends.
    /// </summary>
    public static float camera_scale_min_size = 0.6f;

    public static float camera_max_size = 1.5f;

    public static float camera_scale_max_size = 1.8f;

    //最后一次的点击是否是在UI上按下的
    private static bool is_last_click_drag=false;
    /// <summary>
    /// Static, like is_last_click_drag, so every FreeMapCamera shares it. Two-finger gestures and
    /// UI presses set it, and while it is true a finger lift is not taken as a tap.
    /// </summary>
    static bool is_last_zoom_drag=false;
    /// <summary>
    /// Set when a press hits the popup or UI camera; while it is true, Update returns before any
    /// map handling.
    /// </summary>
    bool is_last_click_on_ui = false;
    Camera m_ui_camera;
    int m_camera_mask=0; 
    /// <summary>
    /// One bit per UI camera layer, plus any layers added through AddCameraMask.
    /// </summary>
    int m_ui_mask = 0; 
    public float touchClickThreshold = 32f;  // The max distance with a touch considered a "click"
    public float touchClickTimehold = 0.2f;  // The max time with a touch considered a "click"
    Ray ray;
    RaycastHit hit;
    Transform m_hit_trans;
    Bounds m_bound;
    Vector2 cur_pos;
    Vector2 last_pos;
    Vector2 temPos;
    Vector2 scale_screne_pos;
    Vector2 scale_screne_pos_after;
    Vector2 scale_screne_pos_before;
    Vector2 scale_screne_pos_last;
    Vector2 scale_touch_pos1;
    Vector3 hitWorldPos;
    Vector3 lastWordPos;
    Vector3 scaleWordPos;

    Vector3 lastDirection;
    float lastSpeed;
    Transform cur_tran;
    LayerMask eventReceiverMask = 1 << MAIN_SCENE_LAYER;
    Transform cur_map_root_tran;
    Touch cur_touch;

    public Camera cur_camera;
    /// <summary>
    /// True while the camera glides toward lastWordPos after a release.
    /// </summary>
    bool stop_flag;
    /// <summary>
    /// Set during two-finger input. When one finger remains, cur_pos is reset to that finger so the
    /// drag does not jump.
    /// </summary>
    bool scale_flag;
    float scrollDistance;
    /// <summary>
    /// After a release, the glide distance is lastSpeed times this many seconds.
    /// </summary>
    float scrollDelayTime = 0.3f;
    /// <summary>
    /// Half the view height and width in world units, cached by SetCameraSize() for
    /// ConstrainBounds.
    /// </summary>
    float camera_height_dis;
    float camera_width_dis;
    float cur_max_length;
    float scale_length_tmp;
    float scale_temp_size;
    float last_camera_size;
    float scale_size_multi;
    Vector2 get_new_camera_pos;
    Vector2 get_old_camera_pos;
    int ScreenHeight;

    bool m_init;
    string m_scene_plugin;
    CloudBirdAniControl bird_ctl;
    CloudBirdAniControl cloud_ctl;
    Vector3 begin_pos1;
    Vector3 begin_pos2;
    Vector3 end_pos1;
    Vector3 end_pos2;
    bool m_hit_building;
    /// <summary>
    /// Last camera position and size at which bird and cloud items were regenerated.
    /// </summary>
    Vector2 m_last_camera_position = new Vector2(0, 0);
    float m_last_camera_size = 1;

    /// <summary>
    /// Takes a layer index, not a mask: layer 8 gives 256. The mask only reaches the camera and
    /// m_camera_mask when this is called before InitSceneCamera, which copies it.
    /// </summary>
    public void SetLayer(LayerMask layer)
    {
        eventReceiverMask = 1 << (int)layer;
    }

    /// <summary>
    /// 初始化场景相机
    /// </summary>
    public void InitSceneCamera(GameObject root_plane, GameObject map_root_tran)
    {
        // Order of setup: camera, screen height from the UIRoot above root_plane, map root, start
        // size, bounds, masks, then the scene plugin name. m_init is set last and only when a
        // plugin name was found, so a failed lookup leaves the camera inert.
        cur_tran = transform;
        if (cur_camera == null)
        {
            cur_camera = GetComponent<Camera>();
        }
        UIRoot root = root_plane.GetComponentInParent<UIRoot>();
        ScreenHeight = root.activeHeight;

        cur_map_root_tran = map_root_tran.transform;
        SetCameraSize(m_camera_start_size);
        // Diagonal of a 960 by 640 rectangle, about 1153.8; ScaleAndMoveCamera divides the pinch
        // change by it.
        cur_max_length = Mathf.Sqrt(960 * 960 + 640 * 640);

        if (root_plane != null)
        {
            CalBounds(root_plane);
        }
        cur_camera.cullingMask = eventReceiverMask;
        // The culling mask was just set to eventReceiverMask, so this equals eventReceiverMask.
        m_camera_mask = cur_camera.cullingMask & eventReceiverMask;
        m_ui_camera = UICameraManeger.GetInstance().GetUICamera();
        // Sets the bits from CAMERA_BEGIN_LAYER up to but not including CAMERA_END_LAYER.
        for (int i = UICameraManeger.CAMERA_BEGIN_LAYER; i < UICameraManeger.CAMERA_END_LAYER; i++)
        {
            m_ui_mask = ((1 << i) | m_ui_mask);
        }
        Transform plugin_tran = cur_tran;
        // Walks up from the camera to the first ancestor whose name ends in
        // SceneManager.SCENE_END. That name without the suffix is the plugin that receives object
        // move actions.
        while (plugin_tran != null)
        {
            if (plugin_tran.name.EndsWith(SceneManager.SCENE_END))
            {
                m_scene_plugin = plugin_tran.name.Replace(SceneManager.SCENE_END, string.Empty);
                break;
            }
            plugin_tran = plugin_tran.parent;
        }
        if (string.IsNullOrEmpty(m_scene_plugin))
        {
            Debuger.LogError("[InitSceneCamera error.] plugin empty.");
            return;
        }
        m_init = true;
    }
    /// <summary>
    /// Builds bird and cloud controllers under a BirdCloudAniRoot at local z -1000 beside the
    /// camera. The area passed is 960 by 640 scaled by the current orthographic size, so size 1.2
    /// gives 1152 by 768.
    /// </summary>
    public void InitBirdCloud()
    {
        bird_ctl = new CloudBirdAniControl();
        cloud_ctl = new CloudBirdAniControl();
        Vector2 size = new Vector2(960 * GetComponent<Camera>().orthographicSize, 640 * GetComponent<Camera>().orthographicSize);
        Transform root_tran = AddEmptyRoot(transform.parent, "BirdCloudAniRoot");
        root_tran.localPosition = new Vector3(0, 0, -1000);
        bird_ctl.Init(root_tran, size, 0, 4, 1, 1);
        cloud_ctl.Init(root_tran, size, 1, 5, 2, 1);
    }
    /// <summary>
    /// The new root copies the parent's layer and sits at the parent's origin.
    /// </summary>
    Transform AddEmptyRoot(Transform parent, string name)
    {
        GameObject root_go = new GameObject();
        root_go.name = name;
        Util.SetLayer(root_go, parent.gameObject.layer);
        root_go.transform.parent = parent;
        root_go.transform.localPosition = Vector3.zero;
        root_go.SetActive(true);
        return root_go.transform;
    }

    /// <summary>
    /// ORs extra layers into m_ui_mask, so presses on those layers also count as UI and block map
    /// input.
    /// </summary>
    public void AddCameraMask(int culling_mask)
    {
        m_ui_mask = culling_mask | m_ui_mask;
    }
    /// <summary>
    /// Each frame: a UI hit test on press, then a single-touch drag or tap or a two-touch pinch, or
    /// the mouse equivalents.
    /// </summary>
    void Update()
    {
        if (!m_init)
        {
            return;
        }
        // The UI camera may not exist at init, so it is fetched again each frame until it is
        // found.
        if (m_ui_camera == null)
        {
            m_ui_camera = UICameraManeger.GetInstance().GetUICamera();
        }

        // Touch path on Android and iPhone; every other platform, the editor included, uses the
        // mouse path.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {

            if (Input.touchCount != 0)
            {
                cur_touch = Input.GetTouch(0);
                if (cur_touch.phase == TouchPhase.Began)
                {

                    // The popup camera's mask is kept so the UI raycast below can leave those
                    // layers out. A popup hit blocks the map without broadcasting.
                    int m_exclude_tmp_layer = 0;
                    Camera tmp_camera = UICameraManeger.GetInstance().GetUICameraByWindow("BuildingBlockPop_uiwindow");
                    if (tmp_camera != null)
                    {
                        m_exclude_tmp_layer = ((m_exclude_tmp_layer) | (tmp_camera.cullingMask));

                        ray = tmp_camera.ScreenPointToRay(cur_touch.position);
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, tmp_camera.cullingMask))
                        {
                            Debuger.Log("hit2 name:" + hit.collider.transform.name);

                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0f;

                            is_last_click_on_ui = true;
                        }
                    }

                    if (m_ui_camera != null)
                    {
                        ray = m_ui_camera.ScreenPointToRay(cur_touch.position);
                        // XOR with the popup mask clears whichever popup layers m_ui_mask has set.
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_ui_mask ^ (m_exclude_tmp_layer)))
                        {
                            cur_pos = cur_touch.position;
                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0f;
                            is_last_click_drag = true;
                            is_last_zoom_drag = true;
                            is_last_click_on_ui = true;
                            Hashtable rec_data = new Hashtable();
                            rec_data.Add("force_hide", true);
                            rec_data.Add("trans", hit.collider.transform);
                            // Tells the system plugin that a UI press happened, passing force_hide
                            // and the hit transform.
                            MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_space"), rec_data);
                        }
                    }
                }
            }
            else
            {
                // The UI block lasts from the press until every finger has lifted.
                is_last_click_on_ui = false;
            }

            if (is_last_click_on_ui)
            {
                //点击是在UI上的
                return ;
            }

            if (Input.touchCount == 1)
            {
                stop_flag = false;
                cur_touch = Input.GetTouch(0);
                if (cur_touch.phase == TouchPhase.Began)
                {
                    cur_pos = cur_touch.position;
                    lastDirection = Vector3.zero;
                    lastSpeed = 0;
                    totalTime = 0;
                    totalDelta = Vector2.zero;


                    ray = cur_camera.ScreenPointToRay(cur_touch.position);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_camera_mask))
                    {
                        // Only a collider whose grandparent's name contains moving_block starts an
                        // object drag, and that grandparent is the dragged object.
                        if (hit.collider.transform.parent.parent.name.Contains("moving_block"))
                        {
                            m_hit_trans = hit.collider.transform.parent.parent;
                            Debug.Log("Begin Drag obj: " + m_hit_trans.name);
                        }
                        else
                        {
                            m_hit_trans = null;
                        }
                    }
                    else
                    {
                        m_hit_trans = null;
                    }

                }
                else if (cur_touch.phase == TouchPhase.Moved)
                {
                    // During camera drags DragCamera moves cur_pos each frame, so this sums the
                    // per-frame steps. During object drags cur_pos stays at the press point, so
                    // each frame adds the whole offset so far.
                    totalDelta += cur_touch.position - cur_pos;
                    totalTime += Time.deltaTime;

                    // First move after a pinch: restart from the remaining finger so the camera
                    // does not jump by the pinch offset.
                    if (scale_flag)
                    {
                        cur_pos = cur_touch.position;
                        scale_flag = false;
                        stop_flag = false;
                        lastSpeed = 0f;
                    }
                    last_pos = cur_touch.position;
                    is_last_click_drag = true;
                    is_last_zoom_drag = false;

                    if (m_hit_trans == null)
                    {
                        DragCamera();
                    }
                    else
                    {
                        DragObject();
                    }
                }
            }
            if (Input.touchCount == 2)
            {
                m_hit_trans = null;
                is_last_click_drag = true;
                is_last_zoom_drag = true;
                stop_flag = false;
                scale_flag = true;
                Touch touch1 = Input.GetTouch(1);
                // When either finger starts, the code records both positions, the size, the world
                // midpoint at camera depth and that midpoint's screen point. temPos is the
                // starting finger-to-finger vector. Example: fingers at world x 2 and 4 give an
                // anchor at x 3.
                if (touch1.phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    totalDelta = Vector2.zero;
                    scale_touch_pos1 = Input.GetTouch(0).position;
                    begin_pos1 = scale_touch_pos1;
                    last_camera_size = cur_camera.orthographicSize;
                    scale_screne_pos = Input.GetTouch(1).position;
                    begin_pos2 = scale_screne_pos;
                    scaleWordPos = (cur_camera.ScreenToWorldPoint(scale_touch_pos1) + cur_camera.ScreenToWorldPoint(scale_screne_pos)) / 2;
                    scaleWordPos = new Vector3(scaleWordPos.x, scaleWordPos.y, cur_camera.transform.position.z);
                    scale_screne_pos_before = cur_camera.WorldToScreenPoint(scaleWordPos);
                    cur_pos = scale_screne_pos_before;
                    temPos = scale_screne_pos - scale_touch_pos1;
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    scale_touch_pos1 = Input.GetTouch(0).position;
                    scale_screne_pos = Input.GetTouch(1).position;
                    end_pos1 = scale_touch_pos1;
                    end_pos2 = scale_screne_pos;
                    Vector2 dis1 = end_pos1 - begin_pos1;
                    Vector2 dis2 = end_pos2 - begin_pos2;
                    // The longer of the two finger travels, so a pinch that moves past the click
                    // threshold counts as a drag.
                    totalDelta = dis1.magnitude > dis2.magnitude ? dis1 : dis2;
                    // last_pos is reused here as the current finger-to-finger vector, which
                    // ScaleAndMoveCamera compares with temPos.
                    last_pos = scale_screne_pos - scale_touch_pos1;
                    ScaleAndMoveCamera();
                }
            }
            if (Input.touchCount != 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    // A lift counts as a drag when the gesture was flagged and either moved at
                    // least 32 px or lasted at least 0.2 s. Example: 10 px in 0.1 s is a tap,
                    // while 40 px is a drag.
                    if (is_last_click_drag && (totalDelta.magnitude >= touchClickThreshold || totalTime >= touchClickTimehold))
                    {
                        // The flags are cleared only when the last finger lifts, so lifting one
                        // finger of a pinch keeps them.
                        if (Input.touchCount == 1)
                        {
                            is_last_click_drag=false;
                            is_last_zoom_drag = false;
                            // An object drag that ends in edit mode tells the scene plugin the
                            // placement is done.
                            if (m_hit_trans != null && EditModel.isEdit == true)
                            {
                                MsgManager.Broadcast(MsgHelper.Action(m_scene_plugin, "action_move_place_over"), new Hashtable());
                            }
                            m_hit_trans = null;
                        }
                    }
                    else {
                        // A lift after a pinch is never a tap; the flag is then cleared for the
                        // next gesture.
                        if (!is_last_zoom_drag)
                        {
                            ray = cur_camera.ScreenPointToRay(Input.GetTouch(0).position);

                            if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_camera_mask))
                            {
                                Hashtable map_data = new Hashtable();
                                map_data.Add("hit_tran", hit.collider.gameObject);
                                MsgManager.Broadcast(MsgHelper.Action("free_map", "click_free_map"), map_data);
                                // RequireReceiver makes Unity log an error when the hit object has
                                // no OnClick method.
                                hit.collider.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
                            }
                        }
                        is_last_zoom_drag = false;
                    }
                    totalDelta = Vector2.zero;
                    totalTime = 0;
                }
            }
			else{
				// With no touches, both drag flags are reset.
				is_last_click_drag=false;
				is_last_zoom_drag=false;
			}
        }
        else
        {
            // Either mouse button runs the UI hit test.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (m_ui_camera != null)
                {
                    bool popup_hit = false;
                    int m_exclude_tmp_layer = 0;
                    Camera tmp_camera = UICameraManeger.GetInstance().GetUICameraByWindow("BuildingBlockPop_uiwindow");
                    if (tmp_camera != null)
                    {
                        m_exclude_tmp_layer = ((m_exclude_tmp_layer) | (tmp_camera.cullingMask));

                        ray = tmp_camera.ScreenPointToRay(Input.mousePosition);
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, tmp_camera.cullingMask))
                        {
                            Debuger.Log("hit2 name:" + hit.collider.transform.name);

                            scale_flag = false;
                            stop_flag = false;
                            lastSpeed = 0f;

                            is_last_click_on_ui = true;
                            popup_hit = true;
                        }
                    }

                    ray = m_ui_camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_ui_mask ^ (m_exclude_tmp_layer)))
                    {
                        Debuger.Log("hit name:" + hit.collider.transform.name);
                        cur_pos = Input.mousePosition;
                        scale_flag = false;
                        stop_flag = false;
                        lastSpeed = 0f;

                        is_last_click_on_ui = true;
                        Hashtable rec_data = new Hashtable();
                        rec_data.Add("force_hide", true);
                        rec_data.Add("trans", hit.collider.transform);
                        MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_space"), rec_data);
                    }
                    else
                    {
                        // With no UI hit, the flag takes the popup result, so each press decides
                        // afresh whether the map is blocked.
                        is_last_click_on_ui = popup_hit;
                    }
                }
            }

            // The flag stays set until the next press, so after a UI press all mouse drags and
            // releases are ignored.
            if (is_last_click_on_ui)
            {
                //点击是在UI上的
                return ;
            }
            if (Input.GetMouseButtonDown(0))
            {
                stop_flag = false;
                cur_pos = Input.mousePosition;
                ray = cur_camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_camera_mask))
                {
                    if (hit.collider.transform.parent.parent.name.Contains("moving_block"))
                    {
                        m_hit_trans = hit.collider.transform.parent.parent;
                        Debug.Log("Begin Drag obj: " + m_hit_trans.name);
                    }
                    else {
                        m_hit_trans = null;
                    }
                }
                else
                {
                    m_hit_trans = null;
                }
            }
            else if (Input.GetMouseButton(0))
            {
                // Any mouse movement marks a drag; there is no distance or time threshold as there
                // is for touch.
                last_pos = Input.mousePosition;
                if (last_pos != cur_pos)
                {
                    is_last_click_drag = true;
                }
                if (m_hit_trans == null)
                {
                    DragCamera();
                }
                else
                {
                    DragObject();
                }
            }

            // Right-button zoom: the screen point of the world origin stands in as the first
            // finger and the cursor as the second. The anchor is therefore halfway between the
            // origin and the cursor.
            if (Input.GetMouseButtonDown(1))
            {
                stop_flag = false;
                scale_touch_pos1 = cur_camera.WorldToScreenPoint(Vector2.zero);
                last_camera_size = cur_camera.orthographicSize;
                scale_screne_pos = Input.mousePosition;
                scaleWordPos = (Vector3.zero + cur_camera.ScreenToWorldPoint(scale_screne_pos)) / 2;
                scaleWordPos = new Vector3(scaleWordPos.x, scaleWordPos.y, cur_camera.transform.position.z);
                scale_screne_pos_before = cur_camera.WorldToScreenPoint(scaleWordPos);
                cur_pos = scale_screne_pos_before;
                temPos = scale_screne_pos - scale_touch_pos1;
            }
            else if (Input.GetMouseButton(1))
            {
                // The distance from the origin's screen point to the cursor drives the zoom each
                // frame.
                is_last_click_drag = true;
                scale_screne_pos = Input.mousePosition;
                last_pos = scale_screne_pos - scale_touch_pos1;
                ScaleAndMoveCamera();
            }
            if (Input.GetMouseButtonUp(0))
            {
                // A left release with no movement is a tap: the code raycasts the map, notifies
                // free_map and sends OnClick.
                if (!is_last_click_drag)
                {
                    ray = cur_camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, m_camera_mask))
                    {
                        Debuger.Log("hit name:" + hit.collider.transform.name);
                        Hashtable map_data = new Hashtable();
                        map_data.Add("hit_tran", hit.collider.gameObject);
                        MsgManager.Broadcast(MsgHelper.Action("free_map", "click_free_map"), map_data);
                        hit.collider.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
                    }
                }
                else
                {
                    is_last_click_drag = false;

                    if (m_hit_trans != null && EditModel.isEdit == true)
                    {
                        MsgManager.Broadcast(MsgHelper.Action(m_scene_plugin, "action_move_place_over"), new Hashtable());
                    }
                    m_hit_trans = null;
                }
            }
        }
    }
    /// <summary>
    /// Runs after Update: it starts the release glide, advances it, eases the size back into range,
    /// and regenerates bird and cloud items when the view has moved enough.
    /// </summary>
    void LateUpdate()
    {
        if (!m_init)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount == 1)
            {
                cur_touch = Input.GetTouch(0);
                if (cur_touch.phase == TouchPhase.Ended)
                {
                    stop_flag = true;
                    // The glide target continues the camera's last motion for lastSpeed times 0.3
                    // s. Example: 2 world units per second gives 0.6 units.
                    scrollDistance = lastSpeed * scrollDelayTime;
                    lastWordPos = cur_tran.position - (lastDirection.normalized) * scrollDistance;
                }
                // A pinch that dropped to one finger resets cur_pos to that finger.
                if (scale_flag)
                {
                    cur_pos = cur_touch.position;
                    scale_flag = false;
                    stop_flag = false;
                    lastSpeed = 0f;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonUp(0))
            {
                stop_flag = true;
                scrollDistance = lastSpeed * scrollDelayTime;
                lastWordPos = cur_tran.position - (lastDirection.normalized) * scrollDistance;
            }
        }

        if (stop_flag)
        {
            // Moves 5 × deltaTime of the remaining gap each frame, about 8% at 60 fps. The glide
            // ends only when the position exactly equals the target, and CheckPosition clamps
            // every step.
            cur_tran.position = Vector3.Lerp(cur_tran.position, lastWordPos, 5 * Time.deltaTime);
            if (cur_tran.position == lastWordPos)
            {
                stop_flag = false;
            }
            CheckPosition();
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount < 2)
            {
                //窗口变大
                if (cur_camera.orthographicSize < camera_min_size)
                {
                    // Eases toward 1.1 rather than 1.0, so the size settles inside the range
                    // instead of creeping to its edge. Each step re-anchors through
                    // ScaleMoveToword.
                    cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_min_size + 0.1f, 4 * Time.deltaTime);
                    ScaleMoveToword();
                }
                    //窗口变小
                else if (cur_camera.orthographicSize > camera_max_size)
                {
                    // Same on the large side, easing toward camera_max_size - 0.1, which is 1.4.
                    cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_max_size - 0.1f, 4 * Time.deltaTime);
                    ScaleMoveToword();
                }
            }
        }
        else
        {
            // The mouse rebound waits until the right button is released.
            if (!Input.GetMouseButton(1))
            {
                //放大
                if (cur_camera.orthographicSize < camera_min_size)
                {
                    cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_min_size + 0.1f, 4 * Time.deltaTime);

                    ScaleMoveToword();
                }
                    //缩小
                else if (cur_camera.orthographicSize > camera_max_size)
                {
                    cur_camera.orthographicSize = Mathf.Lerp(cur_camera.orthographicSize, camera_max_size - 0.1f, 4 * Time.deltaTime);
                    ScaleMoveToword();
                }
            }
        }
        // Throttle: birds and clouds regenerate only after the size changes by 0.1 or the local
        // position moves 5 units on either axis since the last regeneration.
        if (Mathf.Abs(m_last_camera_size - cur_camera.orthographicSize) >= 0.1f ||
            Mathf.Abs(m_last_camera_position.x - cur_tran.localPosition.x) >= 5 ||
            Mathf.Abs(m_last_camera_position.y - cur_tran.localPosition.y) >= 5)
        {
            m_last_camera_position = cur_tran.localPosition;
            m_last_camera_size = cur_camera.orthographicSize;
            UpdateAnimStatus();
            if (bird_ctl != null)
            {
                bird_ctl.GenerateItem(cur_tran.localPosition);
            }
            if (cloud_ctl != null)
            {
                cloud_ctl.GenerateItem(cur_tran.localPosition);
            }
        }
    }

    /// <summary>
    /// Maps the previous and current screen points to world space and moves the camera back by
    /// their difference, so the touched map point stays under the finger. The world step divided by
    /// the frame time becomes lastSpeed for the glide.
    /// </summary>
    private void DragCamera()
    {
        hitWorldPos = GetComponent<Camera>().ScreenToWorldPoint(last_pos);
        lastWordPos = GetComponent<Camera>().ScreenToWorldPoint(cur_pos);
        lastDirection = hitWorldPos - lastWordPos;
        lastSpeed = lastDirection.magnitude / Time.deltaTime;
        cur_tran.position = cur_tran.position - lastDirection;
        cur_pos = last_pos;

        CheckPosition();
    }

    Vector3 m_object_last_pos;
    /// <summary>
    /// Moves nothing itself. It converts the pointer into the object's parent space and broadcasts
    /// action_move_ plus the object's name to the scene plugin. The broadcast happens only once the
    /// pointer is more than half of FREE_MAP_WIDTH or FREE_MAP_HEIGHT from the last sent point; for
    /// example, a width of 100 needs over 50 on x.
    /// </summary>
    private void DragObject()
    {
        hitWorldPos = GetComponent<Camera>().ScreenToWorldPoint(last_pos);
        hitWorldPos = m_hit_trans.parent.InverseTransformPoint(hitWorldPos);
        if (Mathf.Abs(hitWorldPos.x - m_object_last_pos.x) > Const.FREE_MAP_WIDTH / 2 || Mathf.Abs(hitWorldPos.y - m_object_last_pos.y) > Const.FREE_MAP_HEIGHT / 2)
        {
            Hashtable rec_data = new Hashtable();
            rec_data.Add("button", m_hit_trans);
            rec_data.Add("pos", hitWorldPos);
            MsgManager.Broadcast(MsgHelper.Action(m_scene_plugin, "action_move_" + m_hit_trans.name), rec_data);
            // Kept between drags; it is not reset when a new drag begins.
            m_object_last_pos = hitWorldPos;
        }
    }
    private void UpdateAnimStatus()
    {
    }
    /// <summary>
    /// Bounds come from the first BoxCollider under root, scaled by 2/ScreenHeight: extents are
    /// half the size times that factor, and the center is the local position times it. Example:
    /// ScreenHeight 640 and a 1920 by 1280 collider give extents (3, 2).
    /// </summary>
    private void CalBounds(GameObject root)
    {
        BoxCollider col = root.GetComponentInChildren<BoxCollider>();
        m_bound.extents = col.size / ScreenHeight;
        print("[bound.extents]:" + m_bound.extents + "," + ScreenHeight);
        m_bound.center = col.transform.localPosition * 2 / ScreenHeight;
    }
    /// <summary>
    /// Clamps the camera into the map, then toggles the animations in map_icon_root and
    /// map_obj_root by visibility.
    /// </summary>
    private void CheckPosition()
    {
        cur_tran.position = ConstrainBounds(cur_tran.position);
        CheckAnimation(Util.GetTrans(cur_map_root_tran, "map_icon_root"));
        CheckAnimation(Util.GetTrans(cur_map_root_tran, "map_obj_root"));


    }
    /// <summary>
    /// Each axis is clamped on the side where it lies. A negative x may not go below half-width -
    /// extents + center, and a positive x may not go above extents + center - half-width. Example:
    /// extents.x 3, center 0 and half-width 1.5 keep x within [-1.5, 1.5].
    /// </summary>
    public Vector3 ConstrainBounds(Vector3 pos)
    {
        Vector3 clampedPosition = pos;
        if (pos.x < 0)
        {
            clampedPosition.x = Mathf.Max(clampedPosition.x, ((camera_width_dis) - m_bound.extents.x + m_bound.center.x));
        }
        else
        {
            clampedPosition.x = Mathf.Min(clampedPosition.x, (m_bound.extents.x + m_bound.center.x - (camera_width_dis)));
        }

        if (pos.y < 0)
        {
            clampedPosition.y = Mathf.Max(clampedPosition.y, (camera_height_dis - m_bound.extents.y + m_bound.center.y));
        }
        else
        {
            clampedPosition.y = Mathf.Min(clampedPosition.y, m_bound.extents.y + m_bound.center.y - (camera_height_dis));
        }
        return clampedPosition;
    }

    /// <summary>
    /// Disables animators, UV animations and tweeners whose position is off screen, and enables
    /// those on screen. Looping particles are paused off screen and played on screen; non-looping
    /// ones are left alone. A null root is ignored.
    /// </summary>
    void CheckAnimation(Transform map_root_tran)
    {
        if (map_root_tran == null)
        {
            return;
        }

        Animator[] ani_list = map_root_tran.GetComponentsInChildren<Animator>();
        foreach (Animator ani in ani_list)
        {
            Vector3 a_pos = cur_camera.WorldToScreenPoint(ani.transform.position);
            ani.enabled = IsPointInScreen(a_pos);
        }

        NcUvAnimation[] uv_ani_list = map_root_tran.GetComponentsInChildren<NcUvAnimation>();
        foreach (NcUvAnimation ani in uv_ani_list)
        {
            Vector3 a_pos = cur_camera.WorldToScreenPoint(ani.transform.position);
            ani.enabled = IsPointInScreen(a_pos);
        }
        ParticleSystem[] par_list = map_root_tran.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem par in par_list)
        {
            if (par.loop)
            {
                Vector3 a_pos = cur_camera.WorldToScreenPoint(par.transform.position);
                if (IsPointInScreen(a_pos))
                {
                    if (!par.isPlaying)
                    {
                        par.Play();
                    }
                }
                else
                {
                    par.Pause();
                }
            }
        }

        UITweener[] uit_list = map_root_tran.GetComponentsInChildren<UITweener>();
        foreach (UITweener at in uit_list)
        {
            Vector3 a_pos = cur_camera.WorldToScreenPoint(at.transform.position);
            at.enabled = IsPointInScreen(a_pos);
        }
    }

    /// <summary>
    /// Allows a 10% margin on each side: with a width of 1000 px, x from -100 to 1100 counts as on
    /// screen.
    /// </summary>
    bool IsPointInScreen(Vector3 pos)
    {
        if (pos.x < -0.1f * Screen.width)
        {
            return false;
        }
        if (pos.x > 1.1f * Screen.width)
        {
            return false;
        }
        if (pos.y < -0.1f * Screen.height)
        {
            return false;
        }
        if (pos.y > 1.1f * Screen.height)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 返回画面可视的极限坐标
    /// </summary>
    public Vector3 CheckCameraPosition(Vector3 pos)
    {
        float limit_x1 = 0;
        float limit_x2 = 0;
        float limit_y1 = 0;
        float limit_y2 = 0;
        // Works in UI pixels, not world units. The view is orthographicSize × ScreenHeight tall,
        // the map is extents × ScreenHeight, and the limits are symmetric around 0. Example: size
        // 1, ScreenHeight 640, aspect 1.5 and extents.x 3 give a 960-wide view on a 1920-wide map,
        // so x is kept within ±480.
        float get_camera_height = cur_camera.orthographicSize * ScreenHeight;
        float get_camera_width = cur_camera.aspect * get_camera_height;
        float map_width = 0;
        float map_height = 0;

        map_width = m_bound.extents.x * ScreenHeight;
        map_height = m_bound.extents.y * ScreenHeight;
        //横/竖长度的左右极限距离
        limit_x1 = map_width / 2 - get_camera_width / 2;
        limit_x2 = -limit_x1;

        limit_y1 = map_height / 2 - get_camera_height / 2;
        limit_y2 = -limit_y1;


        if (pos.x < limit_x2)
        {
            pos.x = limit_x2;
        }
        else if (pos.x > limit_x1)
        {
            pos.x = limit_x1;
        }


        if (pos.y < limit_y2)
        {
            pos.y = limit_y2;
        }
        else if (pos.y > limit_y1)
        {
            pos.y = limit_y1;
        }

        return pos;
    }
    /// <summary>
    /// 开始缩放
    /// </summary>
    public void SetScaleBegin()
    {
        // Anchors a zoom at the current camera center, so ScaleMoveToword keeps that point still.
        scaleWordPos = cur_camera.transform.position;
        scale_screne_pos_before = cur_camera.WorldToScreenPoint(scaleWordPos);
    }
    /// <summary>
    /// Caches the half-height and half-width for ConstrainBounds. It must rerun whenever
    /// orthographicSize changes, which SetCameraSize(float) and ScaleMoveToword do.
    /// </summary>
    private void SetCameraSize()
    {
        camera_height_dis = cur_camera.orthographicSize;
        camera_width_dis = cur_camera.aspect * camera_height_dis;
    }
    public void SetCameraSize(float size)
    {
        cur_camera.orthographicSize = size;
        SetCameraSize();
    }
    /// <summary>
    /// 缩放并移动镜头
    /// </summary>
    void ScaleAndMoveCamera()
    {
        // The size change is |d|/30 × d/1153.8, where d is how much farther apart the points are
        // than at the start, so it grows with the square of d. Example: d of 60 gives 2 ×
        // 60/1153.8 ≈ 0.10, so a start size of 1 becomes about 0.90. Spreading the fingers
        // therefore shrinks the size.
        scale_length_tmp = last_pos.magnitude - temPos.magnitude;
        scale_size_multi = Mathf.Abs(scale_length_tmp / 30);
        scale_temp_size = last_camera_size - scale_size_multi * (scale_length_tmp / cur_max_length);
        // Below 0.6 the size clamps to 0.6. Above 1.8, or when the view would be taller or wider
        // than the map extents, the size is left as it was this frame.
        if (scale_temp_size < camera_scale_min_size)
        {
            cur_camera.orthographicSize = camera_scale_min_size;
        }
        else if (scale_temp_size > camera_scale_max_size || scale_temp_size > m_bound.extents.y || cur_camera.aspect * scale_temp_size > m_bound.extents.x)
        {

        }
        else
        {
            cur_camera.orthographicSize = scale_temp_size;

        }
        // Re-anchors even when the size did not change.
        ScaleMoveToword();
    }

    /// <summary>
    /// Keeps the anchor at the same screen point by shifting the camera's screen position by how
    /// far the anchor moved on screen after the size change. It then adds the shared part of both
    /// fingers' travel, so a two-finger pan also moves the map. Finally it converts back to world
    /// space, recaches the sizes and clamps.
    /// </summary>
    void ScaleMoveToword()
    {
        get_new_camera_pos = cur_camera.WorldToScreenPoint(cur_camera.transform.position);
        scale_screne_pos_after = cur_camera.WorldToScreenPoint(scaleWordPos);
        get_new_camera_pos = get_new_camera_pos + scale_screne_pos_after - scale_screne_pos_before;

        float dis_x1 = (begin_pos1 - end_pos1).x;
        float dis_y1 = (begin_pos1 - end_pos1).y;
        float dis_x2 = (begin_pos2 - end_pos2).x;
        float dis_y2 = (begin_pos2 - end_pos2).y;
        float fianl_dis_x = 0;
        float fianl_dis_y = 0;
        // Per axis, the pan is the smaller travel when both fingers moved the same way and 0
        // otherwise. Example: 20 and 30 px give 20, while 20 and -30 give 0. On the mouse path
        // these positions keep their zero defaults, so no pan is added.
        if (dis_x1 * dis_x2 > 0)
        {
            if (dis_x1 > 0)
            {
                fianl_dis_x = dis_x1 > dis_x2 ? dis_x2 : dis_x1;
            }
            else
            {

                fianl_dis_x = dis_x1 > dis_x2 ? dis_x1 : dis_x2;
            }
        }
        if (dis_y1 * dis_y2 > 0)
        {
            if (dis_y1 > 0)
            {
                fianl_dis_y = dis_y1 > dis_y2 ? dis_y2 : dis_y1;
            }
            else
            {
                fianl_dis_y = dis_y1 > dis_y2 ? dis_y1 : dis_y2;
            }
        }
        get_new_camera_pos.x += fianl_dis_x;
        get_new_camera_pos.y += fianl_dis_y;
        cur_camera.transform.position = cur_camera.ScreenToWorldPoint(get_new_camera_pos);
        SetCameraSize();
        CheckPosition();
    }
}
