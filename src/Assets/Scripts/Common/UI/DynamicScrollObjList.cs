/*
 * Implements a virtualised NGUI list: only rows near the visible window exist. Rows are taken from
 * a DynamicItemPool by template name and filled by the caller's SetItemValue callback; rows
 * leaving the window go back to the pool. Init wires the panel, content root and callbacks,
 * attaches a DynamicListHelper whose LateUpdate calls OnUpdate, and builds a draggable camera with
 * a viewport from the panel's BoxCollider. SetItemListByMaxIdx or SetLayerMaxIdx then sets the row
 * count and templates and lays out; while the camera is dragged, OnUpdate re-runs
 * SetItemListByCameraPos and fires the pull callbacks. Sizes, positions and the index-to-row map
 * live in lists shared with the Viewport half.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public partial class DynamicScrollObjList
{
    public Transform m_content_root;//容器,将会根据视口大小进行实例的创建与销毁，作为dynamicgird的dynamiclist需要设置其pivot为TopLeft且将Localpos设置为零
    public Transform m_scrollview_panel;//承载容器的panel
    public delegate void SetItemValueDelegate(Transform trans, int item_idx);
    /// <summary>
    /// Cells per line in the vertical layout; a new line starts at each index that is a multiple of
    /// it.
    /// </summary>
    public int m_column_num = 1;
    public int m_row_num = 1;
    public ScrollDirection m_scrollview_direction = ScrollDirection.Vertical;
    public enum ScrollDirection
    {
        Horizontal = 0,
        Vertical
    }

    private string dragable_camera_prefab = "prefab/ui/scroll_view_camera_tmp";
    /// <summary>
    /// Sign of the window's upper edge along the scroll axis: +1 vertically (up) and -1
    /// horizontally (left). LOWER_DIRECTION is always the opposite.
    /// </summary>
    private int UPPER_DIRECTION;
    private int LOWER_DIRECTION;

    //debug start
    public bool m_is_debug = false;
    private List<Transform> m_debug_transform_list = new List<Transform>();
    //debug end

    private SetItemValueDelegate SetItemValue;
    private DynamicItemPool m_item_pool = new DynamicItemPool();
    private List<Bounds> m_item_bounds_list = new List<Bounds>();//用于记录 每个容器中的bound
    private List<Vector3> m_item_pos_list = new List<Vector3>();//for quick search
    private Dictionary<int, Transform> m_item_idx_trans_map = new Dictionary<int, Transform>();//记录当前存在的idx 与transform的映射
    private Callback m_cb_in_offset;//操作移入当前视口 回调
    private Callback m_cb_out_offset;//操作移出当前视口  回调
    private Callback m_cb_refresh;//回调，执行刷新
    private int m_offset_direction;// 0：下拉 1：上拉
    private int m_offset_distance;//偏移判定距离
    /// <summary>
    /// OnUpdate lays out again only after the camera has moved more than 0.1 from this position,
    /// measured relative to the content root.
    /// </summary>
    private Vector3 m_last_camera_pos = Vector3.zero;//用于记录相机位置，判断位置改变有响应
    /// <summary>
    /// The view's top-left corner relative to the content root, set before each full rebuild; the
    /// first row starts from it.
    /// </summary>
    private Vector3 m_start_up_bound = Vector3.zero;
    /// <summary>
    /// Lowest index shown in the last layout, or int.MaxValue when none was shown; it marks which
    /// cached row sizes can be reused.
    /// </summary>
    private int m_first_idx = 0;

    public delegate bool SetItemValueInCameraViewportDelegate(int idx, ref float last_item_lower_boundary, ref Vector3 last_pos, float upper_boundary, float lower_boundary);
    private SetItemValueInCameraViewportDelegate SetItemValueInCameraViewport;
    private int m_max_item_num = 0;

    private Transform m_draggable_camera_tran = null;
    private UIDraggableCamera m_draggable_camera = null;

    //base on view port camera
    private GameObject m_top_left = null;
    private GameObject m_button_right = null;
    private Vector3 m_view_size = Vector3.zero;
    private int m_max_dynamic_idx = 0;//当前动态生成idx的最大值
    private CameraQueueObj m_cur_queue_obj = null;

    //block
    private List<BlockParam> m_block_param_list = null;
    private List<string> m_trans_name_list = null; //regist transform name list

    private List<Transform> m_name_trans_list = new List<Transform>();//for button background search
    
    //边界
    private float m_upper_boundary;//上边界
    /// <summary>
    /// Running extreme of the content's far edge: the lowest y for vertical lists, the largest x
    /// for horizontal ones. It is reset to the opposite extreme before each full rebuild.
    /// </summary>
    private float m_lower_boundary;//下边界
    private float m_lowest_boundary;//最下边

    private bool m_need_hide = false;//隐藏view之外的物体
    private Vector3 m_parent_offset;

    /// <summary>
    /// Must run before any other call; without a panel or root it logs and stops. offset_dir 0
    /// reacts when the camera offset's y falls below -offset_distance, and 1 when it rises above
    /// offset_distance.
    /// </summary>
    public void Init(Transform panel, Transform content_root, SetItemValueDelegate set_item_value, ScrollDirection direction = ScrollDirection.Vertical,
        Callback cb_in_offset = null, Callback cb_out_offset = null, Callback cb_refresh = null,
        int offset_dir = 0, int offset_distance = 50, bool need_hide = false)
    {
        m_scrollview_panel = panel;
        m_content_root = content_root;

        if (m_content_root == null || m_scrollview_panel == null)
        {
            Debug.LogError("init sroll view error: parent or panel is null, Please set them in Editor Inspector");
            return;
        }

        //set item call back handler
        SetItemValue = set_item_value;

        // The content root's starting position; CenterLocalPos measures later movement of the root
        // from it.
        m_parent_offset = content_root.localPosition;

        m_cb_in_offset = cb_in_offset;
        m_cb_out_offset = cb_out_offset;
        m_cb_refresh = cb_refresh;
        m_offset_direction = offset_dir;
        m_offset_distance = offset_distance;
        m_need_hide = need_hide;
        m_scrollview_direction = direction;

        //为对象附加helper，用于驱动
        DynamicListHelper helper = m_content_root.gameObject.GetComponent<DynamicListHelper>();
        // An existing helper is reused and pointed at this list, so a root drives only the list
        // that was initialised on it last.
        if (helper == null)
        {
            helper = m_content_root.gameObject.AddComponent<DynamicListHelper>();
        }
        helper.m_cur_dynamic = this;

        // Horizontal lists have the window's upper edge on the left (-1) and its lower edge on the
        // right (+1); vertical lists are the reverse.
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            SetItemValueInCameraViewport = SetItemValueInCameraViewportHorizontal;
            m_lowest_boundary = int.MaxValue;
            UPPER_DIRECTION = -1;
            LOWER_DIRECTION = 1;
        }
        else
        {

            SetItemValueInCameraViewport = SetItemValueInCameraViewportVertical;
            UPPER_DIRECTION = 1;
            LOWER_DIRECTION = -1;
            m_lowest_boundary = int.MinValue;
        }
        m_item_pool.Init(m_content_root);

        if (!CreateCamera())
        {
            return;
        }

        // On release, a pull past offset_distance in the watched direction calls m_cb_refresh.
        // Example: offset_distance 50 and offset.y -60 give -10 < 0, so direction 0 refreshes.
        m_draggable_camera.onPress = delegate(bool press)
        {
            if (!press)
            {
                Vector3 offset = m_draggable_camera.GetCameraOffset();
                if (m_offset_direction == 0)
                {
                    if (offset.y + m_offset_distance < 0)
                    {
                        if (m_cb_refresh != null)
                        {
                            m_cb_refresh();
                        }
                    }
                }
                else if(m_offset_direction == 1)
                {
                    if (offset.y - m_offset_distance > 0)
                    {
                        if (m_cb_refresh != null)
                        {
                            m_cb_refresh();
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// All count rows use the same template, named by name or, without it, by the content root's
    /// first child.
    /// </summary>
    public void SetLayerMaxIdx(int count, bool re_position = true, bool is_muti_camera = false, string name = null)
    {
        List<string> name_list = new List<string>();
        if (name == null)
        {
            Transform cur_tran = m_content_root.GetChild(0);
            if (cur_tran != null)
            {
                name = cur_tran.gameObject.name;
			}
            else
            {
                Debug.LogError("list root has no item to instance.");
                return;
			}
		}

        for (int i = 0; i < count; i++)
		{
			name_list.Add (name);
		}

        SetItemListByMaxIdx (name_list, re_position, is_muti_camera);
    }

    /// <summary>
    /// name_list holds one template name per row, and its count becomes the row count. With
    /// re_position the camera jumps to CenterLocalPos; without it the camera stays and is only
    /// constrained.
    /// </summary>
    public void SetItemListByMaxIdx(List<string> name_list, bool re_position = true, bool is_muti_camera = false, 
        List<BlockParam> block_param_list = null, bool reset_bound = true)//maxidx从0开始
    {
        m_trans_name_list = name_list;
        m_max_dynamic_idx = name_list.Count;
        // Rows that are still active and mapped to an index go back into the freshly cleared pool
        // first.
        if (!re_position)
        {
            m_item_pool.Clear();
            for (int i = m_max_dynamic_idx - 1; i >= 0; i--)
            {
                if (m_item_idx_trans_map.ContainsKey(i))
                {
                    Transform item_tran = m_item_idx_trans_map[i];
                    if (item_tran.gameObject.activeSelf)
                    {
                        m_item_pool.AddItem(item_tran, false);
                    }
                }
            }
        }
        
        // Keeping the sizes before m_first_idx lets the rows above the view keep their layout when
        // only later rows changed; a full reset measures every row again.
        if (re_position || reset_bound)
        {
            m_item_bounds_list.Clear();
            m_name_trans_list.Clear();
        }
        else
        {
            m_item_bounds_list.RemoveRange(m_first_idx, m_item_bounds_list.Count - m_first_idx);
            m_name_trans_list.RemoveRange(m_first_idx, m_name_trans_list.Count - m_first_idx);
        }

        m_item_idx_trans_map.Clear();
        m_item_pos_list.Clear();
        
        m_block_param_list = block_param_list;

        // The extreme start value lets the layout take the first edge it reaches as the new bound.
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            m_lower_boundary = float.MinValue;
        }
        else
        {
            m_lower_boundary = float.MaxValue;
        }

        //先将 m_content_root 下的所有对象压入池内
        {
            // Every child of the content root, templates included, goes into the pool, so rows are
            // drawn only from it.
            for (int i = 0; i < m_content_root.childCount; i++)
            {
                Transform item_tran = m_content_root.GetChild(i);
                m_item_pool.AddItem(item_tran, true);
            }
        }
        
        // After the camera update, m_start_up_bound is set to the view's top-left corner relative
        // to the content root, which is where the first row starts.
        UpdateCamera(re_position, is_muti_camera);

        //先计算左边外界值
        m_start_up_bound = m_top_left.transform.localPosition - m_content_root.localPosition;
        SetItemListByCameraPos();
    }

    /// <summary>
    /// Moves the camera so row idx is in view, clamped so the view stays within the content, then
    /// lays out again and constrains at once.
    /// </summary>
    public void LookAtItemByIdx(int idx)
    {
        Vector3 pos = GetItemPosByIdx(idx);
        Vector3 center = (m_top_left.transform.localPosition + m_button_right.transform.localPosition) / 2;
        Vector3 target_pos = m_draggable_camera_tran.localPosition;
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            // Horizontally the camera's x stops half a view before the content's right end.
            float lower = m_lower_boundary - ViewSize().x * 0.5f;
            if (pos.x < center.x)
            {//< left
                // A row left of the view's centre leaves the camera at the start of the content.
                target_pos.x = center.x + m_content_root.localPosition.x;
            }
            else if (pos.x > lower)//反方向
            {
                target_pos.x = lower + m_content_root.localPosition.x;
            }
            else
            {
                target_pos.x = pos.x + m_content_root.localPosition.x;
            }
        }
        else
        {
            // Example: a view 400 high and m_lower_boundary -1000 give lower = -800; a row at -900
            // moves the camera to -800, which puts the view's bottom on the content's bottom.
            float lower = m_lower_boundary - ViewSize().y * 0.5f;
            // A row above the view's centre leaves the camera at the top of the content.
            if (pos.y > center.y)
            {
                target_pos.y = center.y + m_content_root.localPosition.y;
            }
            else if (pos.y < lower)//反方向
            {
                target_pos.y = lower + m_content_root.localPosition.y;
            }
            else
            {
                target_pos.y = pos.y + m_content_root.localPosition.y;
            }
        }
        m_draggable_camera_tran.localPosition = target_pos;

        SetItemListByCameraPos();
        // The constraint runs after the end of the frame, once the new layout is part of the
        // bounds.
        m_draggable_camera.StartCoroutine(Constrain(true));
    }

    /// <summary>
    /// Positions from the last layout come from the cache; any other position is found by walking
    /// every row from 0, which creates and measures each row on the way.
    /// </summary>
    public Vector3 GetItemPosByIdx(int idx)
    {
        Vector3 pos = Vector3.zero;
        if(m_item_pos_list.Count > idx)
        {
            pos = m_item_pos_list[idx];
        }
        else
        {
            if (m_scrollview_direction == ScrollDirection.Horizontal)
            {
                pos = GetItemPosByIdxHorizon(idx);
            }
            else
            {
                pos = GetItemPosByIdxVertical(idx);
            }
        }
        return pos;
    }

    /// <summary>
    /// Only active rows mapped to an index are returned; transforms sitting in the pool are left
    /// out.
    /// </summary>
    public List<Transform> GetTransfromList()
    {
        List<Transform> tran_list = new List<Transform>();
        
        foreach (Transform tran in m_item_idx_trans_map.Values)
        {
            if (tran.gameObject.activeSelf)
            {
                tran_list.Add(tran);
            }
        }
        
        return tran_list;
    }

    /// <summary>
    /// Reparents each transform under the content root at scale 1 so the pool can hand it out as a
    /// row; an empty list only logs.
    /// </summary>
    public void AddItemToPool(List<Transform> item_list)
    {
        if (item_list.Count > 0)
        {
            for (int i = 0; i < item_list.Count; i++)
            {
                Transform cur_tran = item_list[i];
                cur_tran.parent = m_content_root;
                cur_tran.localScale = Vector3.one;
                m_item_pool.AddItem(cur_tran, false);
            }
        }
        else
        {
            Debug.LogError("Init Error!  has no child!");
        }
    }

    /// <summary>
    /// Every fifth frame while dragging, the pull callbacks are checked: past the threshold
    /// m_cb_out_offset is called, otherwise m_cb_in_offset, so one of them fires on each check.
    /// </summary>
    public void OnUpdate()
    {
        if (Time.frameCount % 5 == 0 && m_draggable_camera != null && m_draggable_camera.IsDraging)
        {
            Vector3 offset = m_draggable_camera.GetCameraOffset();
            if (m_offset_direction == 0)
            {
                if (offset.y + m_offset_distance < 0)
                {
                    if (m_cb_out_offset != null)
                    {
                        m_cb_out_offset();
                    }
                }
                else if (offset.y + m_offset_distance >= 0)
                {
                    if (m_cb_in_offset != null)
                    {
                        m_cb_in_offset();
                    }
                }
            }
            else if (m_offset_direction == 1)
            {
                if (offset.y - m_offset_distance > 0)
                {
                    if (m_cb_out_offset != null)
                    {
                        m_cb_out_offset();
                    }
                }
                else if (offset.y - m_offset_distance <= 0)
                {
                    if (m_cb_in_offset != null)
                    {
                        m_cb_in_offset();
                    }
                }
            }
        }
        
        // Layout is redone only while dragging, and only after the camera has moved more than 0.1
        // relative to the content.
        if (m_draggable_camera.IsDraging)
        {
            Vector3 cur_camera_pos = m_draggable_camera_tran.localPosition - m_content_root.localPosition;
            if ((m_last_camera_pos - cur_camera_pos).magnitude > 0.1f)
            {
                SetItemListByCameraPos();
            }
        }
    }

    // 仅用于m_is_debug = true的Debug模式, 以下函数为伪回调
    #region DEBUGMETHOD
    private Transform DebugSetItemValue(int item_idx, DynamicItemPool item_pool)
    {
        // Returns an activated copy from the pool, named after the debug transform for this index,
        // or null past the end of the list.
        if (m_debug_transform_list.Count > item_idx)
        {
            Transform trans = item_pool.GetItem(m_debug_transform_list[item_idx].name);
            NGUITools.SetActive(trans.gameObject, true);
            return trans;
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Width and height between the viewport corners; both are positive because top-left lies left
    /// of and above bottom-right.
    /// </summary>
    private Vector3 ViewSize()
    {
        Vector3 top_left = m_top_left.transform.localPosition;
        Vector3 bottom_right = m_button_right.transform.localPosition;
        Vector3 view_size = new Vector3(bottom_right.x - top_left.x, top_left.y - bottom_right.y, 0);
        return view_size;
    }

    /// <summary>
    /// Returns the scroll-axis component: x for horizontal lists, y for vertical ones.
    /// GetVerticalComp returns the other component.
    /// </summary>
    private float GetParalComp(Vector3 vec)
    {
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            return vec.x;
        }
        return vec.y;
    }

    private float GetVerticalComp(Vector3 vec)
    {
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            return vec.y;
        }
        else
        {
            return vec.x;
        }
    }

    private void SetParalComp(ref Vector3 vec, float value)
    {
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            vec.x = value;
        }
        else
        {
            vec.y = value;
        }
    }

    private void SetVerticalComp(ref Vector3 vec, float value)
    {
        if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            vec.y = value;
        }
        else
        {
            vec.x = value;
        }
    }

    /// <summary>
    /// Searches linearly from block_idx for the block whose item range holds idx, and returns the
    /// block count when none does.
    /// </summary>
    private int GetBlockIdxByItemIdx(int idx, int block_idx = 0)
    {
        for (int count = m_block_param_list.Count; block_idx < count; block_idx++)
        {
            BlockParam cur_param = m_block_param_list[block_idx];
            if (idx >= cur_param.m_start_item_idx && idx < cur_param.m_start_item_idx + cur_param.m_item_num)
            {
                break;
            }
        }

        return block_idx;
    }

    /// <summary>
    /// Full layout pass for the current camera position: every row from 0 is placed, the rows near
    /// the window are kept and the rest go back to the pool.
    /// </summary>
    private void SetItemListByCameraPos()
    {
        float pos_compoment = 0;
        m_first_idx = int.MaxValue;//记录在队列中第一个不为空的index 用于reset
        Vector3 last_pos_ = Vector3.zero;//position记录，用于计算
        int end_idx = m_max_dynamic_idx;

        Vector3 t_camera_pos = m_draggable_camera_tran.localPosition - m_content_root.localPosition;
        m_view_size = ViewSize();
        // The window reaches a quarter view past each side: a view 400 high gives upper = cam.y +
        // 300 and lower = cam.y - 300, so rows up to half a view outside stay built. Horizontally
        // the signs flip, which makes upper the left edge.
        float en_large = GetParalComp(m_view_size) / 4;

        float TOP_HEIGHT = (GetParalComp(m_view_size) / 2 + en_large) * UPPER_DIRECTION;
        float BOTTOM_HEIGHT = (GetParalComp(m_view_size) / 2 + en_large) * LOWER_DIRECTION;
        float upper_boundary = GetParalComp(t_camera_pos) + TOP_HEIGHT;
        float lower_boundary = GetParalComp(t_camera_pos) + BOTTOM_HEIGHT;

        pos_compoment = GetParalComp(m_start_up_bound);
        m_upper_boundary = pos_compoment;

        // Rows above the window are still measured and placed on every pass so that the edge
        // advances, then recycled.
        for (int cur_idx = 0; cur_idx < m_max_dynamic_idx; cur_idx++)
        {
            if (SetItemValueInCameraViewport(cur_idx, ref pos_compoment, ref last_pos_, upper_boundary, lower_boundary))
            {
                end_idx = cur_idx + 1;
                break;
            }
        }

        m_lowest_boundary = m_lower_boundary;
        // Rows past the stop index that still have a transform go back to the pool.
        for (int cur_idx = end_idx; cur_idx < m_max_dynamic_idx; cur_idx++)
        {
            if (m_item_idx_trans_map.ContainsKey(cur_idx))
            {
                m_item_pool.AddItem(m_item_idx_trans_map[cur_idx], false);
                m_item_idx_trans_map.Remove(cur_idx);
            }
        }

        //检查item pool 设置 position
        m_item_pool.SetActive();
        // Recorded for the movement check in OnUpdate.
        m_last_camera_pos = t_camera_pos;
    }

    /// <summary>
    /// Walks rows 0 to target_idx the same way as the horizontal layout, creating each row to
    /// measure it and recycling it at once, and returns the target's centre. An index past the
    /// count gives the last row's position.
    /// </summary>
    private Vector3 GetItemPosByIdxHorizon(int target_idx)
    {
        float last_lower = m_start_up_bound.x;
        Vector3 target_pos = Vector3.zero;
        Bounds last_bounds = new Bounds();
        Transform child_tran = null;
        for (int idx = 0; idx < m_max_dynamic_idx; idx++)
        {
            child_tran = InitItem(idx);

            if (m_item_bounds_list.Count > idx)
            {
                last_bounds = m_item_bounds_list[idx];
            }
            else
            {
                last_bounds = NGUIMath.CalculateRelativeWidgetBounds(child_tran);
                // Insert at idx acts as an append here, because the cache already holds exactly
                // the indexes before it.
                m_item_bounds_list.Insert(idx, last_bounds);
            }

            ReCycleItem(idx);

            if (idx == 0)
            {
                target_pos = new Vector3(last_lower + last_bounds.size.x / 2 - last_bounds.center.x, 0, 0);
                last_lower += last_bounds.size.x;
            }
            else
            {
                Bounds cur_bounds = m_item_bounds_list[idx - 1];
                float new_pos = target_pos.x + (cur_bounds.size.x / 2 + last_bounds.size.x / 2);
                float new_upper = last_bounds.size.x + last_lower;
                float y = target_pos.y;
                target_pos = new Vector3(new_pos, y, 0);
                last_lower = new_upper;
                if (last_lower > m_lower_boundary)
                {
                    m_lower_boundary = last_lower;
                }
            }

            if (idx == target_idx)
            {
                break;
            }
        }

        return target_pos;
    }

    /// <summary>
    /// Same walk for vertical lists. Plain lists also place each row and hook up its drag
    /// colliders; block lists flow their items left to right with wrapping.
    /// </summary>
    private Vector3 GetItemPosByIdxVertical(int target_idx)
    {
        float last_upper = m_start_up_bound.y;
        Vector3 target_pos = Vector3.zero;
        Bounds last_bounds = new Bounds();
        Transform child_tran = null;

        for (int idx = 0; idx < m_max_dynamic_idx; idx++)
        {
            child_tran = InitItem(idx);
            
            if (m_item_bounds_list.Count > idx)
            {
                last_bounds = m_item_bounds_list[idx];
            }
            else
            {
                last_bounds = NGUIMath.CalculateRelativeWidgetBounds(child_tran);
                m_name_trans_list.Insert(idx, UIAlignInfo.GetUIAlignInfoBG(child_tran));
                m_item_bounds_list.Insert(idx, last_bounds);
            }

            ReCycleItem(idx);
            
            // Same spacing rules as SetItemValueInCameraViewportVertical, with the gap for each
            // pair of rows read from UIAlignInfo.
            if (m_block_param_list == null)//原始list
            {
                if (idx == 0)
                {
                    target_pos = new Vector3(0, last_upper - last_bounds.size.y / 2 - last_bounds.center.y, 0);
                    last_upper -= last_bounds.size.y;
                }
                else
                {
                    //update detail info
                    float delta = 0f;
                    
                    string upperName = UIToolsUtil.GetUIName(m_name_trans_list[idx - 1]);
                    string curName = UIToolsUtil.GetUIName(m_name_trans_list[idx]);
                    string binding = upperName + "-" + curName;

                    Dictionary<string, float> upDownInfo = UIAlignInfo.GetUpDownInfo();

                    if (upDownInfo.ContainsKey(binding))
                    {
                        delta = upDownInfo[binding];
                    }

                    Bounds cur_bounds = m_item_bounds_list[idx - 1];
                    float x = (idx % m_column_num != 0) ? target_pos.x + (cur_bounds.size.x / 2 + last_bounds.size.x / 2) : 0;
                    float y = (idx % m_column_num != 0) ? target_pos.y : last_upper - (last_bounds.size.y / 2 + last_bounds.center.y + delta);

                    last_upper = (idx % m_column_num != 0) ? last_upper : last_upper - (last_bounds.size.y + delta);
                    target_pos = new Vector3(x, y, 0);
                }

                if (child_tran != null)
                {
                    child_tran.localPosition = target_pos;
                }

                //set move action
                SetAllDragContents(child_tran);
            }
            else//block list
            {
                int block_idx = GetBlockIdxByItemIdx(idx);
                BlockParam cur_param = m_block_param_list[block_idx];

                // A block is placed all at once when its last item is reached; target_pos changes
                // only there and takes that last item's position.
                if (idx == cur_param.m_start_item_idx + cur_param.m_item_num - 1)//last idx
                {
                    float last_right_upper = m_start_up_bound.x;
                    Vector3 last_target_pos = Vector3.zero;
                    float line_size = cur_param.m_size;
                    for (int i = cur_param.m_start_item_idx; i < cur_param.m_start_item_idx + cur_param.m_item_num; i++)
                    {
                        Bounds cur_bounds = m_item_bounds_list[i];

                        // The line height is the larger of the block's m_size and the tallest item
                        // so far in the line.
                        if (line_size < cur_bounds.size.y)
                        {
                            line_size = cur_bounds.size.y;
                        }

                        // Wraps when the item would pass the view's right edge. Example: view 600
                        // wide, interval 10, items 200 wide: the first two sit at x 110 and 320,
                        // and the third, whose right edge would reach 620, starts a new line.
                        if (last_right_upper + cur_bounds.size.x > m_view_size.x + m_start_up_bound.x)//下一行
                        {
                            last_right_upper = m_start_up_bound.x;//回退到最左侧
                            last_upper = last_upper - line_size;//boundary换行
                            line_size = cur_param.m_size;
                        }

                        last_target_pos.x = last_right_upper + cur_bounds.size.x / 2 + cur_param.m_interval - cur_bounds.center.x;
                        last_right_upper += cur_bounds.size.x + cur_param.m_interval;

                        // CENTER centres each item in its line, UPPER aligns the tops and LOWER
                        // aligns the bottoms.
                        switch(cur_param.m_allignment)
                        {
                            case ScrollBlockAllignment.CENTER:
                                last_target_pos.y = last_upper - line_size / 2;
                                break;
                            case ScrollBlockAllignment.UPPER:
                                last_target_pos.y = last_upper - cur_bounds.size.y / 2;
                                break;
                            case ScrollBlockAllignment.LOWER:
                                last_target_pos.y = last_upper - line_size + cur_bounds.size.y / 2;
                                break;
                        }
                        last_target_pos.y = last_target_pos.y - cur_bounds.center.y;
                    }
                    target_pos = last_target_pos;

                    // After the block, the edge moves down past its last line.
                    last_upper -= line_size;
                    if (last_upper < m_lower_boundary)
                    {
                        m_lower_boundary = last_upper;
                    }
                }
            }

            if (idx == target_idx)
            {
                break;
            }
        }

        return target_pos;
    }

    /// <summary>
    /// Returns the row's transform to the pool and drops the mapping; an index without a transform
    /// is left alone.
    /// </summary>
    private void ReCycleItem(int idx)
    {
        if (m_item_idx_trans_map.ContainsKey(idx))
        {
            m_item_pool.AddItem(m_item_idx_trans_map[idx], false);
            m_item_idx_trans_map.Remove(idx);
        }
    }

    /// <summary>
    /// Returns the row's live transform, or takes one from the pool by template name, lets the
    /// SetItemValue callback fill it and maps it to idx. It reads m_trans_name_list, so
    /// SetItemListByMaxIdx must have run first.
    /// </summary>
    private Transform InitItem(int idx)
    {
        Transform item_tran = null;
        if (m_item_idx_trans_map.ContainsKey(idx))
        {
            item_tran = m_item_idx_trans_map[idx];
        }
        else
        {
            item_tran = m_item_pool.GetItem(m_trans_name_list[idx]);
            SetItemValue(item_tran, idx);

            m_item_idx_trans_map.Add(idx, item_tran);

            Transform tran = item_tran.FindChild("shadow_trans");
            if (tran != null)
            {
                // A row's shadow_trans shows only when the next row uses the same template; it is
                // hidden on the last row and on rows followed by a different template.
                if (idx == m_max_dynamic_idx - 1 || idx < m_max_dynamic_idx - 1 && m_trans_name_list[idx] != m_trans_name_list[idx + 1])
                {
                    tran.gameObject.active = false;
                }
                else
                {
                    tran.gameObject.active = true;
                }
            }
        }

        return item_tran;
    }

    /// <summary>
    /// Builds the scroll camera from the prefab under the panel, and returns false when a needed
    /// part is missing, in which case Init stops before onPress is wired.
    /// </summary>
    private bool CreateCamera()//创建相机
    {
        GameObject prefab_uidraggablecamera = GameObject.Instantiate((GameObject)ResourceManager.Load(dragable_camera_prefab)) as GameObject;
        m_draggable_camera_tran = prefab_uidraggablecamera.transform;
        if (m_draggable_camera_tran == null)
        {
            Debug.LogError("[scroll view] cant find scroll view camera, Please Check you scroll view");
            return false;
        }
        m_draggable_camera_tran.name = m_content_root.name + "_scroll_camera";
        m_draggable_camera_tran.transform.parent = m_scrollview_panel;
        m_draggable_camera_tran.transform.localScale = Vector3.one;

        m_draggable_camera = m_draggable_camera_tran.GetComponent<UIDraggableCamera>();
        if (m_draggable_camera == null)
        {
            Debug.LogError("[scroll view] cant find uidraggable camera");
            return false;
        }

        UiUtil.SetUICameraLayer(m_draggable_camera_tran.gameObject, m_scrollview_panel.gameObject.layer);

        if (m_scrollview_direction == ScrollDirection.Vertical)
        {
            // Dragging moves the camera along y only for vertical lists and along x only for
            // horizontal ones.
            m_draggable_camera.scale = new Vector2(0, 1);
        }
        else if (m_scrollview_direction == ScrollDirection.Horizontal)
        {
            m_draggable_camera.scale = new Vector2(1, 0);
        }
        else
        {
            m_draggable_camera.scale = Vector2.zero;
        }

        UIViewport cur_view_port = m_draggable_camera_tran.GetComponent<UIViewport>();
        BoxCollider scroll_col = m_scrollview_panel.GetComponent<BoxCollider>();
        // Viewport corners are made only when the panel has a BoxCollider. The camera then sits at
        // the collider's centre and gets its own collider of the same size, 10 units forward.
        if (scroll_col != null)
        {
            m_draggable_camera_tran.localPosition = new Vector3(scroll_col.center.x, scroll_col.center.y, 0f);
            // 动态设置UIDragCamera
            BoxCollider uidrag_col = m_draggable_camera_tran.gameObject.AddComponent<BoxCollider>();
            uidrag_col.center = Vector3.forward * 10;
            uidrag_col.size = (Vector2)new Vector2(Mathf.Abs(scroll_col.size.x), Mathf.Abs(scroll_col.size.y));

            cur_view_port.sourceCamera = UICameraManeger.GetInstance().GetUICamera();

            if (cur_view_port.sourceCamera == null)
            {
                Debug.Log("[important err.view port camera null]");
                return false;
            }

            scroll_col.size = (Vector2)new Vector2(Mathf.Abs(scroll_col.size.x), Mathf.Abs(scroll_col.size.y));

            // The corners mark the visible area, taken from the collider's centre and half its
            // size; ViewSize and all of the layout depend on them.
            m_top_left = new GameObject("top_left");
            m_top_left.transform.parent = m_scrollview_panel;
            m_top_left.transform.localScale = Vector3.one;
            m_top_left.transform.localPosition = scroll_col.center + new Vector3(-scroll_col.size.x / 2, scroll_col.size.y / 2, 0);
            cur_view_port.topLeft = m_top_left.transform;

            m_button_right = new GameObject("bottom_right");
            m_button_right.transform.parent = m_scrollview_panel;
            m_button_right.transform.localScale = Vector3.one;
            m_button_right.transform.localPosition = scroll_col.center + new Vector3(scroll_col.size.x / 2, -scroll_col.size.y / 2, 0);
            cur_view_port.bottomRight = m_button_right.transform;

            // The panel's collider is removed once its size has been copied.
            GameObject.Destroy(scroll_col);//弃用
        }
        //绑定root
        m_draggable_camera.rootForBounds = m_content_root;

        m_cur_queue_obj = new CameraQueueObj();

        UICamera.ReSortCamera();

        m_draggable_camera_tran.gameObject.SetActive(true);

        return true;
    }

    /// <summary>
    /// Fetches the camera slot for this root, sets the layer depth and disables any SpringPosition
    /// on the camera. With re_position the camera jumps to CenterLocalPos; otherwise it stays where
    /// it is and is constrained after the frame ends.
    /// </summary>
    private void UpdateCamera(bool re_position, bool is_muti_camera)
    {
        m_cur_queue_obj = UICameraManeger.GetInstance().GetCamera(m_content_root);
		UICameraManeger.SetUILayerDepth(m_scrollview_panel, this.m_draggable_camera_tran.gameObject, m_cur_queue_obj);
        if (m_draggable_camera_tran != null)
		{
			m_draggable_camera_tran.gameObject.SetActive(true);
		}

		SpringPosition spring = this.m_draggable_camera_tran.GetComponent<SpringPosition>();
        if (spring != null)
        {
            spring.enabled = false;
        }
           
        if (re_position)
        {
            m_draggable_camera_tran.localPosition = CenterLocalPos();
        }
        else
        {
			m_draggable_camera.StartCoroutine (Constrain(false)); // 用来加约束
        }
    }

    private Bounds TransBounds
    {
        get
        {
            return  NGUIMath.CalculateRelativeWidgetBounds(m_content_root, true);
        }
    }

	/// <summary>
	/// The centre of the viewport, with x shifted by how far the content root has moved since Init;
	/// y stays at the view's centre and z is 0.
	/// </summary>
	public Vector3 CenterLocalPos()
	{
        Vector3 center = (m_top_left.transform.localPosition + m_button_right.transform.localPosition) / 2;

        Vector3 calc_center = new Vector3(center.x + m_content_root.localPosition.x - m_parent_offset.x, center.y);

		return calc_center;
	}

	/// <summary>
	/// Waits until the end of the frame, so this frame's layout changes count, then recomputes the
	/// draggable bounds and keeps the camera inside them.
	/// </summary>
	private IEnumerator Constrain(bool immediate = false)
	{
		yield return new WaitForEndOfFrame();
		m_draggable_camera.CalculateBounds ();
		m_draggable_camera.ConstrainToBounds (immediate);
	}

	/// <summary>
	/// Walks the whole subtree and points every object with a BoxCollider at this list's camera
	/// through a UIDragCamera, added when missing, so a drag that starts on a row scrolls the list.
	/// </summary>
	private void SetAllDragContents(Transform go)
	{
        if (go == null)
        {
            return;
        }

		BoxCollider box = go.GetComponent<BoxCollider>();

		if ((bool)box)
		{
			UIDragCamera cam = go.GetComponent<UIDragCamera>();
			if (cam == null) cam = go.gameObject.AddComponent<UIDragCamera>();
			cam.draggableCamera = m_draggable_camera;
		}

		for (int i = 0, imax = go.childCount; i < imax; ++i)
		{
			SetAllDragContents(go.GetChild(i));
		}
	}

    /// <summary>
    /// Down and Up have the values 0 and 1 that m_offset_direction uses.
    /// </summary>
    public enum OffsetDirection
    {
        Down = 0,
        Up,
        none,
    }
}

/// <summary>
/// Per-frame driver attached to the content root by Init; LateUpdate calls OnUpdate of the last
/// list initialised on that root, once per frame.
/// </summary>
public class DynamicListHelper : MonoBehaviour
{
    public DynamicScrollObjList m_cur_dynamic = null;
    void LateUpdate()
    {
        if (m_cur_dynamic != null)
        {
            m_cur_dynamic.OnUpdate();
        }
    }
}
