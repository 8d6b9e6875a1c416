/*
 * Drives a camera that frames the dragon model and renders only layers 11 and 12. It turns touch
 * or mouse input into scene-touch and turn broadcasts, and it zooms by moving along local z
 * relative to the dragon. Init finds the enclosing scene root and resets state. HasFlyInScene then
 * parents the camera to that root and records its offset from the dragon; until it runs, SetCamera
 * moves nothing. Update handles input only after SetCanOperate(true) and ignores presses that
 * start on the UI camera's layers. LateUpdate eases the distance back toward 75–110 unless a zoom
 * gesture has set the static m_last_click_drag flag.
 */
using UnityEngine;
using System.Collections;

public class DragonSceneCamera : MonoBehaviour {
    private static int DRAGON_SCENE_LAYER = 11;
    private static int DRAGON_MODEL_LAYER = 12;

    /// <summary>
    /// Multiplied by Time.deltaTime to give the Lerp factor in LateUpdate. At 10 and 60 fps the
    /// camera closes about a sixth of the gap per frame. Any frame of 0.1 s or longer snaps it all
    /// the way, since Lerp clamps the factor to 1.
    /// </summary>
    public static float s_camera_speed = 10f;

    private Transform m_dragon;
    private Transform cur_tran;
    private Camera m_dragon_camera;

    /// <summary>
    /// Set by HasFlyInScene from the camera's and dragon's local positions. Every SetCamera call
    /// puts the camera at dragon x plus m_camera_dragon_offsetx.
    /// </summary>
    public float m_camera_dragon_offsetx;
    public float m_camera_dragon_offsetz;

    /// <summary>
    /// Single-bit masks: 1 &lt;&lt; 11 is 2048 and 1 &lt;&lt; 12 is 4096, so the combined
    /// m_camera_mask is 6144.
    /// </summary>
    private LayerMask eventReceiverMask = 1 << DRAGON_SCENE_LAYER;
    private LayerMask DragonModelMask = 1 << DRAGON_MODEL_LAYER;

    /// <summary>
    /// Preferred range for the camera-to-dragon z distance. Pinch zoom may overshoot to 0.8 and 1.2
    /// times these bounds (60 to 132), and LateUpdate then eases the distance back.
    /// </summary>
    private float m_min_distance = 75f;
    private float m_max_distance = 110f;
    public float m_tan;

    private Camera m_ui_camera;

    private float cur_max_length;

    private Vector2 totalDelta;
    private float totalTime;

    /// <summary>
    /// Static, so it is shared by every instance. It is true while a two-finger pinch or
    /// right-button drag is zooming, which makes LateUpdate skip its range correction.
    /// </summary>
    private static bool m_last_click_drag = false;

    /// <summary>
    /// Set when a press starts over the UI layers. While it is true, Update ignores scene input; it
    /// clears once no touches remain or a mouse button is released.
    /// </summary>
    private bool m_last_click_on_ui = false;

    public float touchClickThreshold = 32f;

    public float touchClickTimehold = 0.2f;

    public bool m_has_fly_in = false;

    private int m_camera_mask;
    private int m_ui_mask;

    private bool m_init = false;

    /// <summary>
    /// Must run first: Update and LateUpdate do nothing until m_init is set here. That only happens
    /// when an ancestor named with the SceneManager.SCENE_END suffix is found.
    /// </summary>
    public void Init(Transform root_plane, Transform dragon_root)
    {
        cur_tran = transform;
        m_dragon = dragon_root;

        m_has_fly_in = false;
        if (m_dragon_camera == null)
            m_dragon_camera = gameObject.GetComponent<Camera>();
        cur_max_length = Mathf.Sqrt(1280 * 960 + 320 * 320);

        // The camera draws only the two scene layers, and the same combined mask limits the scene
        // raycasts in Update.
        m_dragon_camera.cullingMask = eventReceiverMask;
        m_dragon_camera.cullingMask |= DragonModelMask;
        m_camera_mask = eventReceiverMask | DragonModelMask;

        m_ui_camera = UICameraManeger.GetInstance().GetUICamera();
        // Sets one bit per UI layer, from CAMERA_BEGIN_LAYER up to but not including
        // CAMERA_END_LAYER. m_ui_mask starts at 0, so the result is a plain union of those bits.
        for (int i=UICameraManeger.CAMERA_BEGIN_LAYER; i<UICameraManeger.CAMERA_END_LAYER; ++i)
        {
            m_ui_mask = (1 << i) | m_ui_mask;
        }

        // Walks from this camera up through its parents. The first transform whose name ends with
        // the scene suffix becomes m_scene_root, and its name minus that suffix becomes
        // m_scene_plugin. If nothing matches, the loop ends with m_scene_root null and m_init
        // stays false.
        m_scene_root = cur_tran;
        while (m_scene_root != null)
        {
            if (m_scene_root.name.EndsWith(SceneManager.SCENE_END))
            {
                m_scene_plugin = m_scene_root.name.Replace(SceneManager.SCENE_END, string.Empty);
                break;
            }
            m_scene_root = m_scene_root.parent;
        }

        // Runs right after m_has_fly_in was cleared, so the SetCamera call inside it returns
        // without moving the camera.
        ResetSceneData();

        if (string.IsNullOrEmpty(m_scene_plugin))
        {
            Debuger.LogError("[InitSceneCamera error.] plugin empty.");
        }
        else
        {
            m_init = true;
        }
    }

    public void ResetSceneData()
    {
        SetDragonStatus((int)DRAGON_STATUS.DESIGN);
        m_dragon.position = Vector3.zero;
        // SetCamera treats its argument as an amount to subtract from the camera's local z; here
        // that amount is 92.5, the midpoint of 75 and 110. It has no effect until HasFlyInScene
        // has run.
        SetCamera((m_min_distance + m_max_distance) / 2);
        m_tan = Mathf.Sin(transform.localEulerAngles.x);
    }

    /// <summary>
    /// Reparenting comes first so the camera's local position read next is relative to the scene
    /// root. Only after this call does SetCamera move anything.
    /// </summary>
    public void HasFlyInScene()
    {
        m_has_fly_in = true;
        transform.parent = m_scene_root;
        m_camera_dragon_offsetx = transform.localPosition.x - m_dragon.localPosition.x;
        m_camera_dragon_offsetz = transform.localPosition.z - m_dragon.localPosition.z;
    }

    private string m_scene_plugin;

    private bool m_can_operate = false;

    public void SetCanOperate(bool can_operate)
    {
        m_can_operate = can_operate;
    }

    private Touch m_touch;
    private Ray m_ray;
    private RaycastHit m_hit;

    private Vector3 m_last_screen_pos;
    private Vector3 m_screen_pos;
    private Vector3 m_hit_pos;

    private bool m_left_rotate= false;
    private bool m_right_rotate = false;

    private Transform m_scene_root;

    private Vector2 m_scale_touch_pos1;
    private Vector2 m_scale_touch_pos2;

    private Vector2 m_begin_pos;
    private Vector2 m_moving_pos;

    private float m_last_distance;
    private float m_begin_distance;

    void Update()
    {
        // Input is ignored until Init has succeeded and SetCanOperate(true) has been called.
        if (!m_init || !m_can_operate || m_ui_camera == null)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            

            // A press that begins on a UI collider blocks scene input for the rest of the gesture.
            // The block lifts only on a frame with no touches at all.
            if (Input.touchCount > 0)
            {
                m_touch = Input.GetTouch(0);
                if (m_touch.phase == TouchPhase.Began && m_ui_camera != null)
                {
                    m_ray = m_ui_camera.ScreenPointToRay(m_touch.position);
                    if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_ui_mask))
                    {
                        m_last_click_drag = false;
                        m_last_click_on_ui = true;
                    }
                }   
            }
            else
            {
                m_last_click_on_ui = false;
            }
            if (m_last_click_on_ui)
            {
                return;
            }
            
            if (Input.touchCount == 1)
            {
                m_touch = Input.GetTouch(0);
                // On press, hitting anything other than the object named DragonPlane broadcasts
                // action_touch_scene at once and sets m_touch_dragon. Hitting the plane defers its
                // broadcast to release.
                if (m_touch.phase == TouchPhase.Began)
                {
                    m_ray = m_dragon_camera.ScreenPointToRay(m_touch.position);
                    if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_camera_mask))
                    {
                        if (m_hit.transform.name != "DragonPlane")
                        {
                            Hashtable param = new Hashtable();
                            param.Add("trans", m_hit.collider.transform);
                            param.Add("hit_pos", m_hit.point);
                            MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_touch_scene"), param);

                            m_touch_dragon = true;
                        }
                        else
                        {
                            m_touch_dragon = false;
                        }
                    }
                    // Anchor that CheckRotate measures from. It stays fixed for the whole
                    // one-finger drag.
                    m_last_screen_pos = m_touch.position;
                }

                if (m_touch.phase == TouchPhase.Moved)
                {
                    m_screen_pos = m_touch.position;
                    CheckRotate();

                    // m_last_click_drag can only still be true here on the first one-finger frame
                    // after a pinch, because the else branch below clears it later in this frame.
                    // Moving the anchor to the current position makes later moves count from here.
                    if (m_last_click_drag)
                    {
                        m_last_screen_pos = m_screen_pos;
                        m_left_rotate = m_right_rotate = false;
                    }
                }

                // On release, a ray that hits the UI ends the frame early. Otherwise a hit on
                // DragonPlane broadcasts action_touch_scene with the hit point, unless the press
                // itself hit something other than the plane.
                if (m_touch.phase == TouchPhase.Ended)
                {
                    if (m_ui_camera != null)
                    {
                        m_ray = m_ui_camera.ScreenPointToRay(m_touch.position);
                        if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_ui_mask))
                        {
                            return;
                        }
                    }

                    m_ray = m_dragon_camera.ScreenPointToRay(m_touch.position);
                    if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_camera_mask))
                    {
                        
                        if (m_hit.transform.name == "DragonPlane" && !m_touch_dragon)
                        {
                            m_hit_pos = m_hit.point;

                            Hashtable param2 = new Hashtable();
                            param2.Add("trans", m_hit.collider.transform);
                            param2.Add("hit_pos", m_hit.point);
                            MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_touch_scene"), param2);
                        }
                    }

                    if (m_last_click_drag)
                    {
                        m_last_click_drag = false;
                    }
                }
            }


            // When either finger begins, the current distance and the vector between the fingers
            // are saved as the pinch baseline. Each later move rescales from that baseline in
            // ScaleAndMoveCamera.
            if (Input.touchCount == 2)
            {
                m_last_click_drag = true;
                if (Input.GetTouch(1).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    m_scale_touch_pos1 = Input.GetTouch(0).position;
                    m_scale_touch_pos2 = Input.GetTouch(1).position;
                    m_begin_distance = CameraAndDragonDis();
                    m_begin_pos = m_scale_touch_pos2 - m_scale_touch_pos1;
                }

                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    m_scale_touch_pos1 = Input.GetTouch(0).position;
                    m_scale_touch_pos2 = Input.GetTouch(1).position;
                    m_moving_pos = m_scale_touch_pos2 - m_scale_touch_pos1;

                    ScaleAndMoveCamera();
                }
            }
            else
            {
                m_last_click_drag = false;
            }
        }
        else
        {
            // The mouse path mirrors the touch path: the left button selects and turns, and the
            // right button zooms.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                if (m_ui_camera != null)
                {
                    m_ray = m_ui_camera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_ui_mask))
                    {
                        m_last_click_drag = false;
                        m_last_click_on_ui = true;

                    }
                }
            }
                
            // Releasing either button clears the UI block. A release over the UI also ends the
            // frame.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                m_last_click_on_ui = false;

                m_ray = m_ui_camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_ui_mask))
                {
                    Debug.Log("hit on ui:" + m_hit.collider.gameObject.name);
                    return;
                }
            }

            if (m_last_click_on_ui)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {   
                m_ray = m_dragon_camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_camera_mask))
                {
                    if (m_hit.transform.name != "DragonPlane")
                    {
                        Hashtable param = new Hashtable();
                        param.Add("trans", m_hit.collider.transform);
                        param.Add("hit_pos", m_hit.point);
                        MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_touch_scene"), param);

                        m_touch_dragon = true;
                    }
                    else
                    {
                        m_touch_dragon = false;
                    }
                }
     
                m_last_screen_pos = Input.mousePosition;
            }

            if (Input.GetMouseButton(0))
            {
                m_screen_pos = Input.mousePosition;
                CheckRotate();
            }

            if (Input.GetMouseButtonUp(0))
            {
                m_ray = m_dragon_camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(m_ray, out m_hit, float.PositiveInfinity, m_camera_mask))
                {
                    
                    if (m_hit.transform.name == "DragonPlane" && !m_touch_dragon)
                    {
                        m_hit_pos = m_hit.point;

                        Hashtable param2 = new Hashtable();
                        param2.Add("trans", m_hit.collider.transform);
                        param2.Add("hit_pos", m_hit.point);
                        MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_touch_scene"), param2);
                    }
                }
            }

            // Right-button zoom uses the screen origin as a second finger, so the cursor's
            // distance from the bottom-left corner at press is the baseline. Dragging the cursor
            // twice as far from the corner halves the target distance.
            if (Input.GetMouseButtonDown(1))
            {
                m_scale_touch_pos1 = Vector2.zero;
                m_scale_touch_pos2 = Input.mousePosition;
                m_begin_distance = CameraAndDragonDis();
                m_begin_pos = m_scale_touch_pos2 - m_scale_touch_pos1;
            }
            else if(Input.GetMouseButtonUp(1))
            {
                m_last_click_drag = false;
                m_scale_touch_pos2 = Input.mousePosition;
                m_moving_pos = m_scale_touch_pos2 - m_scale_touch_pos1;
                ScaleAndMoveCamera();
            }
            else if (Input.GetMouseButton(1))
            {
                m_last_click_drag = true;
                m_scale_touch_pos2 = Input.mousePosition;
                m_moving_pos = m_scale_touch_pos2 - m_scale_touch_pos1;
                ScaleAndMoveCamera();
            }
        }
    }

    private int m_dragon_status;

    public void SetDragonStatus(int status)
    {
        m_dragon_status = status;
    }


    /// <summary>
    /// Runs every frame after Update, even while input is disabled. delta_distance starts equal to
    /// the current distance, so the final SetCamera(0) holds z but still realigns x to the dragon.
    /// Outside the range it lerps toward the nearer bound. For example, distance 70 with speed 10
    /// and a 0.02 s frame gives Lerp(70, 75.5, 0.2) = 71.1.
    /// </summary>
    void LateUpdate()
    {
        if (!m_init || m_last_click_drag)
        {
            return;
        }

        float current_distance = CameraAndDragonDis();

        float delta_distance = current_distance;
        // In BUY status the correction targets the exact bounds and ignores the touch count and
        // right button. Otherwise it uses a 0.5 dead band and waits until fewer than two fingers
        // are down or the right button is up.
        if (m_dragon_status == (int)DRAGON_STATUS.BUY)
        {
            if (current_distance < m_min_distance)
            {
                delta_distance = Mathf.Lerp(current_distance, m_min_distance, s_camera_speed * Time.deltaTime);
            }
            else if (current_distance > m_max_distance)
            {
                delta_distance = Mathf.Lerp(current_distance, m_max_distance, s_camera_speed * Time.deltaTime);
            }
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount < 2 && current_distance < m_min_distance - 0.5f)
            {
                delta_distance = Mathf.Lerp(current_distance, m_min_distance + 0.5f, s_camera_speed * Time.deltaTime);
            }
            if (Input.touchCount < 2 && current_distance > m_max_distance + 0.5f)
            {
                delta_distance = Mathf.Lerp(current_distance, m_max_distance - 0.5f, s_camera_speed * Time.deltaTime);
            }
        }
        else
        {
            if (!Input.GetMouseButton(1) && current_distance < m_min_distance - 0.5f)
            {
                delta_distance = Mathf.Lerp(current_distance, m_min_distance + 0.5f, s_camera_speed * Time.deltaTime);
            }
            if (!Input.GetMouseButton(1) && current_distance > m_max_distance + 0.5f)
            {
                delta_distance = Mathf.Lerp(current_distance, m_max_distance - 0.5f, s_camera_speed * Time.deltaTime);
            }
        }

        // SetCamera subtracts this value from the camera's z, which leaves the camera at dragon z
        // plus delta_distance.
        SetCamera(current_distance - delta_distance);
    }

    private Vector3 m_moved_value;

    /// <summary>
    /// Compares horizontal movement since the press anchor with Screen.width / 20, an integer
    /// division (64 px on a 1280-wide screen). Past that, it sets the direction flag and, in DESIGN
    /// status only, broadcasts a turn. The anchor does not move, so the broadcast repeats on every
    /// move while the finger stays past the threshold.
    /// </summary>
    private void CheckRotate()
    {
        m_moved_value = (m_screen_pos - m_last_screen_pos);
        m_left_rotate = m_right_rotate = false;
   
        if (Mathf.Abs(m_moved_value.x) > Screen.width / 20)
        {
            if (m_moved_value.x < 0)
            {
                m_left_rotate = true;
                if (m_dragon_status == (int)DRAGON_STATUS.DESIGN)
                {
                    Hashtable param = new Hashtable();
                    MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_turn_left"), param);
                }
            }
            else if (m_moved_value.x > 0)
            {
                m_right_rotate = true;
                if (m_dragon_status == (int)DRAGON_STATUS.DESIGN)
                {
                    Hashtable param = new Hashtable();
                    MsgManager.Broadcast(MsgHelper.Action("DragonScene", "action_turn_right"), param);
                }
            }
        }
        
    }

    private bool m_touch_dragon = false;

    /// <summary>
    /// The target is the baseline distance scaled by how much the finger span shrank. Spreading
    /// from 200 to 400 px with a baseline of 100 gives 50, which is then clamped up to 60 (0.8 ×
    /// 75). The upper clamp is 132 (1.2 × 110).
    /// </summary>
    private void ScaleAndMoveCamera()
    {
        float delta_distance = m_begin_pos.magnitude / m_moving_pos.magnitude;
        float goal_distance = delta_distance * m_begin_distance;

        if (goal_distance < m_min_distance * 0.8f)
            goal_distance = m_min_distance * 0.8f;
        else if (goal_distance > m_max_distance * 1.2f)
            goal_distance = m_max_distance * 1.2f;

        SetCamera(CameraAndDragonDis() - goal_distance);
    }

    /// <summary>
    /// Signed z gap in local coordinates, also cached in m_last_distance; x and y are ignored.
    /// </summary>
    private float CameraAndDragonDis()
    {
        m_last_distance = cur_tran.localPosition.z - m_dragon.localPosition.z;   
        return m_last_distance;
    }

    /// <summary>
    /// The argument is an amount to pull the camera back on local z, not a target. Callers pass
    /// current distance minus goal: camera z 100, dragon z 0 and goal 90 give 10, and the new z is
    /// 90.
    /// </summary>
    private void SetCamera(float distance)
    {
        if (!m_has_fly_in)
        {
            return;
        }

        cur_tran.localPosition = new Vector3(m_dragon.localPosition.x + m_camera_dragon_offsetx,
            transform.localPosition.y,
            transform.localPosition.z - distance);
        m_last_distance = cur_tran.localPosition.z - m_dragon.localPosition.z;
    }
}
