/*
 * Builds a scrolling NGUI list under a parent transform and scrolls it by moving a draggable
 * camera that is cloned from a prefab and placed under the panel. Init measures a template item
 * (the parent's first child), or takes several Item templates, and creates the camera together
 * with viewport corners taken from the panel's BoxCollider. The GopInstantiate overloads then
 * clone, place and wire items so that their colliders drag that camera. For long lists, SetDynamic
 * followed by SetLayerMaxIdx keeps a small pool of items, and ReOrderByCamera hands data indexes
 * to those items through SetItemValue as the camera moves. Init must run first because every other
 * method reads the parent, the camera, the item size and the offset dictionary that it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// One instance drives one list. It holds the pool of clones, the camera references and the layout
/// sizes that all of its methods share.
/// </summary>
public class InstantianObjList
{


	/// <summary>
	/// Created by CreateCamera from the panel's BoxCollider, or replaced by ChangeCameraViewPort.
	/// ViewSize and CenterLocalPos read only the local positions of these two anchors.
	/// </summary>
	public GameObject m_top_left;                   // 左上角创建锚点
	public GameObject m_button_right;               //  右下角创建锚点  
    private UIPanel cur_panel;
    /// <summary>
    /// Chooses between the horizontal and vertical branches of SetDyItemSize, ReOrderByCamera and
    /// PreviewIndex. CreateCamera also uses it to lock the drag axis.
    /// </summary>
    private ScrollDirection m_direction;  //创建滚动的方向                    

    /// <summary>
    /// Resource path loaded in CreateCamera. The clone must carry UIDraggableCamera and UIViewport
    /// components, because both are fetched from it without a null check.
    /// </summary>
    private string dragable_camera_prefab = "prefab/ui/scroll_view_camera_tmp";

    private Transform cur_dragable_camera_moving_root;

    //外部引用
    public Transform cur_dragable_camera;   //可拖动的层的根节点
    /// <summary>
    /// Filled by CreateCamera. Init then points its rootForBounds at the list parent, so the drag
    /// limits follow the list content.
    /// </summary>
    public UIDraggableCamera cur_dragable_camera_sp;//可拖动的层
    public Transform cur_parent;            //列表创建父节点
    public Transform m_cur_root;

    /// <summary>
    /// Kept as child 0 of the parent and hidden once items are laid out. Every clone in
    /// single-template mode is copied from it.
    /// </summary>
    GameObject instantiate_obj;              //创建列表的预制体，由父节点的第一个孩子提供
    /// <summary>
    /// Saved in Init because Unity appends "(Clone)" to instantiated names. Clones and recycled
    /// items are renamed back to this value.
    /// </summary>
    string instantiate_obj_name;            //预制体的名字

    /// <summary>
    /// Row pitch and column pitch for GetLocalPosByIndex and GetIndexByLocalPos. When the offset
    /// key matches, the height already includes the dictionary offset.
    /// </summary>
    float create_item_height, create_item_width;         //创建的物品尺寸,width在垂直方向时为单元格宽度，横向时为网格高度
    /// <summary>
    /// Number of items per row. Indexes map to row = idx / n and column = idx % n.
    /// </summary>
    private int create_item_line_num;    //每行创建个数

    /// <summary>
    /// When false, the next GopInstantiate or SetLayerMaxIdx moves the parent so that row 0 meets
    /// the view top. After that the flag stays true until ChangeCameraViewPort clears it.
    /// </summary>
    private bool has_pos_init = false;
    /// <summary>
    /// Parent position captured in Init. CenterLocalPos subtracts it, so the view center follows
    /// only the horizontal movement of the parent since Init.
    /// </summary>
    private Vector3 m_parent_offset;
    /// <summary>
    /// Pool of clones. In GopInstantiate, entry i is item i. In dynamic mode, entries are slots
    /// that ReOrderByCamera assigns to data indexes.
    /// </summary>
    List<Transform> create_item_list = new List<Transform>();  //创建物品列表

    /// <summary>
    /// Scratch list refilled by GetAllDragContents. It is cleared before every fill and after use.
    /// </summary>
    List<UIDragCamera> m_drag_contents = new List<UIDragCamera>();

    CameraQueueObj m_cur_queue_obj = null;

	/// <summary>
	/// Count from the last GopInstantiate. PreviewIndex uses it as the upper bound when the list is
	/// not dynamic.
	/// </summary>
	private int m_item_num;

	/// <summary>
	/// Describes one template for the multi-template Init and GopInstantiate. m_name must equal the
	/// child's name, and m_line_num is used as the number of items per row.
	/// </summary>
	public struct Item
	{
		public string m_name;               //预制体名字   if ui group m_name = "group_a|group_b"
		public float m_height;//预制体高度
		/// <summary>
		/// Stored as an int, so a measured width is truncated in Init.
		/// </summary>
		public int m_width; //预制体宽度
		public int m_line_num;//预制体间隔
	}

    #region 动态创建

    private List<List<Transform>> m_have_used_trans = new List<List<Transform>>();
    /// <summary>
    /// Every child of the parent after the first. In dynamic mode these items are placed after the
    /// last data row.
    /// </summary>
    private List<Transform> other_item_list = new List<Transform>();

    /// <summary>
    /// A child with this exact name is taken as the item shown below the last row.
    /// </summary>
    private string m_other_item_name = "instantian_list_other_item";
    /// <summary>
    /// A child with this exact name is placed above row 0, and its height pushes every item down.
    /// </summary>
    private string m_header_item_name = "instantian_list_header_item";
    private Transform m_other_item_trans = null;
    private Transform m_header_item_trans = null;

    /// <summary>
    /// Same list object the caller passed to Init. Replacing its elements there changes the
    /// caller's list too.
    /// </summary>
    private List<Item> m_item_list = new List<Item>();
    /// <summary>
    /// Key is the index into m_item_list; the value holds every transform made for that template.
    /// Entry [0] is the source for new clones.
    /// </summary>
    private Dictionary<int, List<Transform>> m_has_create_trans_dict = new  Dictionary<int, List<Transform>>();
    /// <summary>
    /// Records, per template, which created transforms have already been placed since the last
    /// first-line call.
    /// </summary>
    private Dictionary<int, List<Transform>> m_has_used_trans_dict = new Dictionary<int, List<Transform>>();

	private Transform sample_tran;
	/// <summary>
	/// Filled from UIAlignInfo.GetUpDownInfo. The value found under key_for_gop is an extra
	/// vertical offset added to row spacing.
	/// </summary>
	private Dictionary<string,float> ui_info_dic_for_gop;
	/// <summary>
	/// Built as "upName-downName" from background UI names. The single-template Init uses the same
	/// name twice.
	/// </summary>
	private string key_for_gop;
					
	private Vector3 parent_pos;
	/// <summary>
	/// Offset found for the first block. It is added once, when the next block starts.
	/// </summary>
	private float m_gop_offset = 0;
	/// <summary>
	/// Running downward distance to the current row center. It carries across multi-template
	/// GopInstantiate calls until a first-line call resets it.
	/// </summary>
	private float m_insert_position_y = 0;
	/// <summary>
	/// Height of the block placed last. Half of it is added when the next block starts.
	/// </summary>
	private float m_last_trans_height = 0;
	//以上均是InstantianObjList.GopInstantiate，动态加载使用
    #endregion

    private bool is_first_get = true;

    /// <summary>
    /// Camera's home position: the viewport center as given by CenterLocalPos.
    /// </summary>
    private Vector3 StartPos
    {
        get { return CenterLocalPos(); }
    }

    private Vector3 m_size_bc
    {
        get { return ViewSize(); }
    }


    /// <summary>
    /// Bounds of all widgets under the parent, relative to the parent.
    /// </summary>
    private Bounds TransBounds
    {
        get
        {
            return NGUIMath.CalculateRelativeWidgetBounds(cur_parent, true);
        }
    }

    //中心点 local CenterLocalPos
    public Vector3 CenterLocalPos()
    {
        // Example: top_left (-200,300) and bottom_right (200,-300) give (0,0). If the parent has
        // moved from x 0 to x 50 since Init, x becomes 50. y ignores the parent, and z drops to 0.
        Vector3 local_center_pos = (m_top_left.transform.localPosition + m_button_right.transform.localPosition) / 2;
        Vector3 center_pos = new Vector3(local_center_pos.x + cur_parent.localPosition.x - m_parent_offset.x, local_center_pos.y);

        return center_pos;
    }

    //窗口大小
    public Vector3 ViewSize()
    {
        Vector3 start_pos = m_top_left.transform.localPosition;
        Vector3 end_pos = m_button_right.transform.localPosition;

        // Width is right minus left and height is top minus bottom, so the anchors above give
        // (400,600,0). Swapped anchors would give negative sizes.
        Vector3 size = new Vector3(end_pos.x - start_pos.x, start_pos.y - end_pos.y, 0);
        return size;
    }

	/// <summary>
	/// Called with the item's transform and the data index it now shows. Pooled items are refilled
	/// through it whenever they are reused.
	/// </summary>
	public delegate void OnInitializeItem(UnityEngine.Transform go,int realIndex);
    public OnInitializeItem SetItemValue = null;
    /// <summary>
    /// Makes SetLayerMaxIdx build and wire the pool only once, until ChangeCameraViewPort clears
    /// it.
    /// </summary>
    private bool m_has_item_init=false;

    //初始下调用
    public void Init(Transform panel,  Transform parent,
                     GameObject instantiate = null, float height = 0, float weight = 0, int line_num = 1, ScrollDirection cur_direction = ScrollDirection.Vertical,bool force_bounds=false)
    {
		// Cleared so that a repeated Init does not keep special nodes from an earlier parent.
		m_other_item_trans = null;
		m_header_item_trans = null;
        // geometry
        m_cur_root = panel;
        cur_parent = parent;
        // Captured before any later repositioning, so CenterLocalPos measures parent drift from
        // this point.
        m_parent_offset = cur_parent.localPosition;
        // Adds a child so that GetChild(0) below always has a template. An empty node has zero
        // bounds, so the passed height and width take over.
        if (parent.childCount == 0)
        {
            // 列表下没有模板项时，用传入的预制体(没有时用一个空节点)做模板
            Debug.LogError("Init Error! " + parent.name + " has no child!");
            GameObject sample_obj = instantiate != null ? GameObject.Instantiate(instantiate) : new GameObject(parent.name + "_item");
            sample_obj.transform.parent = parent;
        }
        if (parent.childCount > 0)
        {
           
            sample_tran = parent.GetChild(0);
            instantiate_obj = sample_tran.gameObject;

			// The key repeats the same UI name, so the lookup fetches the offset used between two
			// items of this template.
			Transform temp_up_down_tran= UIAlignInfo.GetUIAlignInfoBG(sample_tran);
			string ui_name =UIToolsUtil.GetUIName(temp_up_down_tran);
			key_for_gop= ui_name + "-"+ui_name;
			
			ui_info_dic_for_gop = new Dictionary<string, float>();
			// The dictionary made on the line above is replaced by the one returned here.
			ui_info_dic_for_gop = UIAlignInfo.GetUpDownInfo();
			
			// When an offset exists, it is added to the height, so rows are spaced by height plus
			// offset. GopInstantiate later removes it again for the first item.
			if (ui_info_dic_for_gop.ContainsKey(key_for_gop))
			{
				// With force_bounds the passed height and weight are used instead of measuring the
				// template.
				if(force_bounds)
				{
					create_item_height = height + ui_info_dic_for_gop[key_for_gop];
					create_item_width = weight;
				}
				else
				{
					
					// Measured relative to the template itself, including inactive widgets.
					Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(sample_tran, true);
					
					create_item_height = cur_bounds.size.y + ui_info_dic_for_gop[key_for_gop];
					create_item_width = cur_bounds.size.x;
				}


			}
			else
			{
				if(force_bounds)
				{
					create_item_height = height;
					create_item_width = weight;
				}
				else
				{
					Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(sample_tran, true);
					
					create_item_height = cur_bounds.size.y;
					create_item_width = cur_bounds.size.x;
				}
			   
			}
			// 模板没有控件(量不出大小)时用传入的大小
			if (create_item_height <= 0f) create_item_height = height;
			// Like the height fallback above, a template without widgets gets the passed size
			// instead of zero.
			if (create_item_width <= 0f) create_item_width = weight;
             

        }
        else
        {
            Debug.LogError("Init Error! " + parent.name + " has no child!");
        }

        // Every child after the template goes in, including header and other nodes if present.
        for (int i = 1, count = parent.childCount; i < count; i++)
        {
            other_item_list.Add(parent.GetChild(i));
        }

        // The header and other nodes are found by exact name anywhere among the children, the
        // template included.
        for (int i = 0, count = parent.childCount; i < count; i++)
        {
            Transform tmp_trans = parent.GetChild(i);

            if (tmp_trans.name == m_other_item_name)
            {
                m_other_item_trans = tmp_trans;
            }
            else if (tmp_trans.name == m_header_item_name)
            {
                m_header_item_trans = tmp_trans;
            }
        }

		// Clones are renamed to this each time they are placed or hidden.
		instantiate_obj_name = instantiate_obj.name;

        create_item_line_num = line_num;
        m_direction = cur_direction;
        // Also sets m_top_left, m_button_right and cur_dragable_camera_sp, which the geometry
        // helpers need.
        cur_dragable_camera = CreateCamera(panel, cur_direction);

        if (cur_dragable_camera == null)
        {
            Debug.Log("[init scroll_view_camera err].");
        }

        // Makes the camera compute its drag bounds from the widgets under the list parent.
        cur_dragable_camera_sp.rootForBounds = parent;

        m_cur_queue_obj = new CameraQueueObj();
    }

    public Transform GetOtherItemTrans()
    {
        return m_other_item_trans;
    }

    public Transform GetHeaderItemTrans()
    {
        return m_header_item_trans;
    }

    /// <summary>
    /// Clones the camera prefab under root and hides it. It locks the drag axis, then turns root's
    /// BoxCollider into a camera collider plus two anchor objects that define the viewport. It
    /// returns null when the UI source camera is missing, and the anchors stay unset when root has
    /// no BoxCollider.
    /// </summary>
    Transform CreateCamera(Transform root, ScrollDirection cur_direction = ScrollDirection.Vertical)
    {
        GameObject temp1 = GameObject.Instantiate((GameObject)ResourceManager.Load(dragable_camera_prefab, null)) as GameObject;
        cur_dragable_camera = temp1.transform;

        if (cur_dragable_camera == null)
        {
            Debug.Log("[scroll_view_camera load fail].");
            return null;
        }
        cur_dragable_camera.name = root.name + "_scroll_camera";
        cur_dragable_camera_sp = cur_dragable_camera.GetComponent<UIDraggableCamera>();

        UiUtil.SetUICameraLayer(cur_dragable_camera.gameObject, root.gameObject.layer);
        // Scale (0,1) allows only vertical dragging and (1,0) only horizontal. The none direction
        // gets (0,0), so the camera does not move by drag.
        if (cur_direction == ScrollDirection.Vertical)
        {
            cur_dragable_camera_sp.scale = new Vector2(0, 1);
        }
        else if (cur_direction == ScrollDirection.Horizontal)
        {
            cur_dragable_camera_sp.scale = new Vector2(1, 0);
        }
        else
        {
            cur_dragable_camera_sp.scale = new Vector2(0, 0);
        }


        cur_dragable_camera.transform.parent = root;
        cur_dragable_camera.transform.localScale = Vector3.one;
        // Stays hidden until UpdateCamera or GopInstantiate activates it.
        cur_dragable_camera.gameObject.SetActive(false);

        UIViewport view_port = cur_dragable_camera.GetComponent<UIViewport>();
        BoxCollider boxcollider = root.GetComponent<BoxCollider>();

        if (boxcollider != null)
        {
            // The camera sits on the collider center. Example: center (0,-20) and size (400,600)
            // give top_left (-200,280) and bottom_right (200,-320).
            cur_dragable_camera.transform.localPosition = new Vector3(boxcollider.center.x, boxcollider.center.y, 0);

            BoxCollider tmp_boxcollider1 = cur_dragable_camera.gameObject.AddComponent<BoxCollider>();
            // The copied collider keeps the root's size but sits 10 units forward, in z, of the
            // camera.
            tmp_boxcollider1.center = Vector3.forward * 10;
            tmp_boxcollider1.size = boxcollider.size;

            view_port.sourceCamera = UICameraManeger.GetInstance().GetUICamera();
            if (view_port.sourceCamera == null)
            {
                Debug.Log("[important err.view port camera null]");
                return null;
            }
            // Absolute sizes keep top_left above and left of bottom_right even when the collider
            // size was negative.
            boxcollider.size = new Vector2(Mathf.Abs(boxcollider.size.x), Mathf.Abs(boxcollider.size.y));
            m_top_left = new GameObject("top_left");
            m_top_left.transform.parent = root;
            m_top_left.transform.localScale = Vector3.one;
            m_top_left.transform.localPosition = boxcollider.center + new Vector3(-boxcollider.size.x / 2.0f, boxcollider.size.y / 2.0f, 0);
            view_port.topLeft = m_top_left.transform;

            m_button_right = new GameObject("bottom_right");
            m_button_right.transform.parent = root;
            m_button_right.transform.localScale = Vector3.one;
            m_button_right.transform.localPosition = boxcollider.center + new Vector3(boxcollider.size.x / 2.0f, -boxcollider.size.y / 2.0f, 0);
            view_port.bottomRight = m_button_right.transform;

            // Removed after its extents are copied, so only the camera's collider remains for the
            // list area.
            UnityEngine.Object.Destroy(boxcollider);

        }

        // Reorders UI cameras now that a new one exists.
        UICamera.ReSortCamera();
        return cur_dragable_camera.transform;

    }

    /// <summary>
    /// Swaps in new viewport anchors and clears both init flags. The next GopInstantiate or
    /// SetLayerMaxIdx then repositions the parent, and SetLayerMaxIdx tops up the pool.
    /// </summary>
    public void ChangeCameraViewPort(Transform topLeft,Transform bottomRight)
    {
        UIViewport view_port = cur_dragable_camera.GetComponent<UIViewport>();

        m_top_left = topLeft.gameObject;
        m_button_right = bottomRight.gameObject;

        view_port.topLeft = topLeft;
        view_port.bottomRight = bottomRight;

        //重新计算列表的位置
	    this.has_pos_init =false;
		this.m_has_item_init =false;
    }

    /// <summary>
    /// Parent position set by the first repositioning pass. It is zero until that pass runs.
    /// </summary>
    public Vector3 GetParentPos()
    {
        return parent_pos;
    }

	/// <summary>
	/// 动态创建 列表，填写list长度。 这里的list长度对象时零时对象，用以计算长度，不会是最终的list。
	/// 动态创建时SetItemValue必须有填写，in this scenes,数据请存储起来。用于下次列表复用时，可以读取到数据（临时记录数据数组，考虑手动更新问题）
	/// </summary>
	/// <param name="need_num">Need number.</param>
	/// <param name="need_list">Need list.</param> 
	[NoToLuaAttribute]
	public void GopInstantiate(int need_num, ref List<Transform> need_list, bool re_position = true, bool is_muti_camera = false, List<string> drag_camera_without_list = null)
	{
		// Runs first: it activates the camera, sets its depth and either resets it to StartPos or
		// constrains it after the frame.
		UpdateCamera(re_position, is_muti_camera);

		// Refilled in order, so need_list[i] is item i.
		need_list.Clear();

		// With zero items the camera is hidden again right after UpdateCamera showed it, which
		// disables dragging.
		if (need_num > 0)
		{
			cur_dragable_camera.gameObject.SetActive(true);
		}
		else
		{
			cur_dragable_camera.gameObject.SetActive(false);
		}

		// The header is centered at minus half its height. Example: a 40-high header sits at y
		// -20, and every item is shifted down by 40.
		float header_height = 0;
		if(m_header_item_trans != null)
		{
			Bounds header_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_header_item_trans);
			header_height = header_bounds.size.y;
			Util.SetActive(m_header_item_trans,true);
			Util.SetLayer(m_header_item_trans.gameObject, cur_parent.gameObject.layer);

			m_header_item_trans.parent = cur_parent;
			m_header_item_trans.localScale = Vector3.one;
			m_header_item_trans.localPosition = new Vector3(0, -0.5f * header_height, 0);
			m_header_item_trans.localEulerAngles = Vector3.zero;
		}

		

		Transform tmp_trans = null;
		// Pool entries are reused by index, and clones are added only when need_num exceeds the
		// pool.
		for (int i = 0, count = need_num; i < count; i++)
		{
			if (i < create_item_list.Count)
			{
				tmp_trans = create_item_list[i];
			}
			else
			{
				tmp_trans = GameObject.Instantiate(instantiate_obj).transform;
				create_item_list.Add(tmp_trans);
	 		}

			Util.SetLayer(tmp_trans.gameObject, cur_parent.gameObject.layer);

			tmp_trans.parent = cur_parent;
			tmp_trans.name = instantiate_obj_name;
            tmp_trans.localScale = Vector3.one;

			// Item 0 uses height minus offset, so its top meets y 0. Later items shift up by half
			// the offset. Example with height 90 and offset 10 in one column: item 0 sits at -40
			// and item 1 at -135+5 = -130, which is a 90 step.
			if (ui_info_dic_for_gop.ContainsKey(key_for_gop)&& i<1)
			{
				tmp_trans.localPosition = new Vector3((i % create_item_line_num * create_item_width),
					-(i / create_item_line_num + 0.5f) * (create_item_height - ui_info_dic_for_gop[key_for_gop]) - header_height, 0);
			}
			else if(ui_info_dic_for_gop.ContainsKey(key_for_gop))
			{
				tmp_trans.localPosition = new Vector3((i % create_item_line_num * create_item_width),
					-(i / create_item_line_num + 0.5f) * create_item_height - header_height, 0);
				tmp_trans.localPosition = new Vector3(tmp_trans.localPosition.x,tmp_trans.localPosition.y+ui_info_dic_for_gop[key_for_gop]*0.5f,tmp_trans.localPosition.z);
			}
			else
			{
				// Example without offset: 2 per row, width 100, height 80; i=3 gives x 100 and y
				// -(1+0.5)*80 = -120.
				tmp_trans.localPosition = new Vector3((i % create_item_line_num * create_item_width),
					-( i / create_item_line_num + 0.5f) * create_item_height - header_height, 0);
			}
			tmp_trans.localEulerAngles = Vector3.zero;

			// Every BoxCollider under the item, except nodes named in the exclusion list, gets a
			// UIDragCamera aimed at this camera, so drags on items scroll the list.
			m_drag_contents.Clear();
			GetAllDragContents(tmp_trans, ref m_drag_contents, drag_camera_without_list);

			for (int temp = 0, temp_cout = m_drag_contents.Count; temp < temp_cout; temp++)
			{
				m_drag_contents[temp].draggableCamera = cur_dragable_camera_sp;
			}

			Util.SetActive(tmp_trans, true);

			//初始化最后一个gameobject的上下箭头是否显示
			if (ui_info_dic_for_gop.ContainsKey(key_for_gop)&&i==(need_num -1))
			{
				Transform next_trans = tmp_trans.FindChild("shadow_trans");
				if (next_trans != null)
				{
					next_trans.gameObject.active = false;

				}
			}

			need_list.Add(tmp_trans);
		}


		if (m_other_item_trans != null)
		{

			Util.SetActive(m_other_item_trans,true);
			Util.SetLayer(m_other_item_trans.gameObject, cur_parent.gameObject.layer);

			m_other_item_trans.parent = cur_parent;
			m_other_item_trans.localScale = Vector3.one;
			// Placed one row pitch below the last row. Example: 5 items, 2 per row, height 80
			// gives -(2+1.5)*80 = -280. With zero items, -1/2 truncates to 0, so it sits at -120.
			m_other_item_trans.localPosition = new Vector3(0, -((need_num - 1) / create_item_line_num + 0.5f + 1) * create_item_height- header_height, 0);
			m_other_item_trans.localEulerAngles = Vector3.zero;
		}

		//多余的都设置为非active
		for (int i = need_num, count = create_item_list.Count; i < count; i++)
		{
			create_item_list[i].name = instantiate_obj_name;
			Util.SetActive(create_item_list[i], false);
		}

		m_item_num = need_num;
		//回收UIDragCamera
		m_drag_contents.Clear();
		// Done once. The parent y is set to minus the template's bounds center, plus camera y,
		// plus half the view height. Example: center 0, camera 0 and view 600 put the parent at
		// 300, so item 0's top meets the view top.
		if (!has_pos_init)
		{
			//重新计算列表的位置
			has_pos_init = true;

			Vector3 tmp_local_pos = cur_parent.localPosition;
			Bounds local_bounds = NGUIMath.CalculateRelativeWidgetBounds(instantiate_obj.transform);

			Vector3 instantiate_obj_center_pos = local_bounds.center;
			tmp_local_pos.y = -instantiate_obj_center_pos.y;
			tmp_local_pos.y = tmp_local_pos.y + cur_dragable_camera.transform.localPosition.y + m_size_bc.y / 2;
            if (m_header_item_trans != null)
            {
                tmp_local_pos.y = tmp_local_pos.y - header_height/2.0f;
            }
			cur_parent.localPosition = tmp_local_pos;
            parent_pos = tmp_local_pos;
		}

		// The template stays as child 0 for cloning but is not shown.
		sample_tran.gameObject.SetActive(false);
	}


    /// <summary>
    /// Lua调用，用于设置自动创建的物品动态创建
    /// </summary>
    /// <param name="need_num"></param>
    public List<Transform> LuaInstantiate(int need_num, bool re_position = true, bool is_muti_camera = false)
    {
        // A new list each call, so Lua receives the placed items without passing a ref.
        List<Transform> ret_list = new List<Transform>();
        GopInstantiate(need_num, ref ret_list, re_position, is_muti_camera);
        return ret_list;
    }


    /// <summary>
    /// Depth-first walk of the whole subtree. An excluded name skips only that node, and its
    /// children are still visited. A UIDragCamera is added where a collider has none.
    /// </summary>
    static void GetAllDragContents(Transform go, ref List<UIDragCamera> res_list, List<string> drag_camera_without_list = null)
    {
        if (drag_camera_without_list == null || !drag_camera_without_list.Contains(go.name))
        {
            BoxCollider box_collider = go.GetComponent<BoxCollider>();
            if (box_collider)
            {
                UIDragCamera next_drap = go.GetComponent<UIDragCamera>();
                if (next_drap == null)
                {
                    next_drap = go.gameObject.AddComponent<UIDragCamera>();
                }
                res_list.Add(next_drap);
            }
        }

        for (int i = 0, count = go.childCount; i < count; i++)
        {
            GetAllDragContents(go.GetChild(i), ref res_list, drag_camera_without_list);
        }
    }

    /// <summary>
    /// Inits the dynamic.
    /// 动态创建List时用，创建物品按index查询，创建数量由list的Item组成
    /// </summary>
    /// <param name="panel">Panel.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="item_list">Item list.</param>
    /// <param name="cur_direction">Cur direction.</param>
	public void Init(Transform panel, Transform parent,List<Item> item_list, ScrollDirection cur_direction=ScrollDirection.Vertical, bool force_bouns = true,int line_num = 1)
    {
        // geometry
        m_cur_root = panel;
        // No template is measured here. Sizes come from each Item or from its matching child.
        cur_parent = parent;

        // Same camera setup as the single-template Init.
        cur_dragable_camera = CreateCamera(panel, cur_direction);
        
        if (cur_dragable_camera == null)
        {
            Debug.Log("[init scroll_view_camera err].");
        }

        cur_dragable_camera_sp.rootForBounds = parent;

        m_item_list = item_list;

		// Key starts empty and is computed by the multi-template GopInstantiate.
		ui_info_dic_for_gop = new Dictionary<string, float>();
		ui_info_dic_for_gop = UIAlignInfo.GetUpDownInfo();
		key_for_gop = "";
		m_gop_offset = 0;

        create_item_line_num = line_num;

		// Walks children from last to first and matches each against every Item by name. Matches
		// are grouped under the Item's index and hidden. Because of the backward walk, entry [0]
		// of each group is the last matching child.
		for (int i = parent.childCount-1; i >= 0; i--)
        {
            Transform tmp_trans = parent.GetChild(i);

            for (int j = item_list.Count - 1; j >= 0; j--)
            {
                Item tmp_item = item_list[j];
				if (tmp_item.m_name == tmp_trans.name)
				{
					List<Transform> tmp_trans_list = new List<Transform>();

					// Several children with the same name collect into one list for that template.
					if (m_has_create_trans_dict.ContainsKey(j))
					{
						tmp_trans_list = m_has_create_trans_dict[j];
					}
					else
					{
						m_has_create_trans_dict.Add(j, tmp_trans_list);
					}

					//这里会有问题，因为m_item_list本来为例表格，循环filp可能提前减去height和width,退出list创建很快，但是不影响性能和逻辑
					if (!force_bouns)
					{
						Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(tmp_trans, true);
						m_item_list[j] = new Item()
						{
							m_name = m_item_list[j].m_name,
							m_height = cur_bounds.size.y,
							m_width = (int)cur_bounds.size.x,
							m_line_num = m_item_list[j].m_line_num,
						};
					}

					tmp_trans_list.Add(tmp_trans);
					Util.SetActive(tmp_trans, false); 
				}

            }
        }

        m_cur_queue_obj = new CameraQueueObj();
    }




	/// <summary>
	/// Appends a block of need_num items of template obj_index below whatever earlier calls placed.
	/// Callers call it once per block in display order and pass is_first_line only for the first
	/// block, which resets the layout.
	/// </summary>
	[NoToLuaAttribute]
	/// <summary>
	/// 动态创建List，need_num无效，按照index_list查询。range由Item构成list
	/// </summary>
	/// <param name="need_num">may be (-1) which not not show</param>
	/// <param name="need_list">Need list.</param>
	public void GopInstantiate(int need_num, ref List<Transform> need_list,int obj_index, bool is_first_line = true,bool re_position = true, bool is_muti_camera = false, List<string> drag_camera_without_list = null)
    {
        UpdateCamera(re_position, is_muti_camera);

        // Rejects indexes past the end of the template list.
        if (m_item_list.Count <= obj_index)
        {
            Debug.LogError("ERROR, NO THIS OBJECT");
            return;
        }

		//只在第一次赋值坐标点，计算位置相对时，使用这个n
		if (is_first_line)
		{
			// First block: clears offsets and used records, and hides every created transform. The
			// parent is then placed so that its origin meets the view top; with anchors at y 300
			// and -300 it goes to y 300.
			m_gop_offset = 0;
			m_has_used_trans_dict.Clear();
			//默认会出现在最顶端，只需要计算上部局部坐标
			foreach (KeyValuePair<int, List<Transform>> trans_pair in m_has_create_trans_dict)
			{
				foreach (var trans in trans_pair.Value)
				{ 
					Util.SetActive(trans, false);
				}
			}
			Vector3 tmp_local_pos = cur_parent.localPosition;
            Vector3 tmp_pos = StartPos;
			tmp_local_pos.y = tmp_pos.y + m_size_bc.y / 2;
			cur_parent.localPosition = tmp_local_pos;
		}

            need_list.Clear();
            // Unlike the single-template overload, zero keeps the camera active, and only a
            // negative count hides it.
            if (need_num >= 0)
            {
                cur_dragable_camera.gameObject.SetActive(true);
            }
            else
            {
                cur_dragable_camera.gameObject.SetActive(false);
            }

			Transform tmp_trans = null;

			List<Transform> cur_have_create_list = new List<Transform>();
			List<Transform> cur_have_used_list = new List<Transform>();

			if (m_has_create_trans_dict.ContainsKey(obj_index))
			{
				cur_have_create_list = m_has_create_trans_dict[obj_index];
			}
			else
			{
				Debug.LogError("ERROR, NO THIS OBJECT");
				return;
			}

			// The used list persists across blocks of the same template until the next first-line
			// call.
			if (m_has_used_trans_dict.ContainsKey(obj_index))
			{
				cur_have_used_list = m_has_used_trans_dict[obj_index];
			}
			else
			{
				m_has_used_trans_dict.Add(obj_index,cur_have_used_list);
			}

			Item cur_item = m_item_list[obj_index];
			float cur_height = cur_item.m_height;

			//计算上下Gop距离
			if (m_has_create_trans_dict.Count >= 2)
			{
				//如果是第一行，选择第一行方位shadow
				if (is_first_line && m_has_create_trans_dict[0].Count> 0)
				{
					List<Transform> trans_list = m_has_create_trans_dict[0];
					Transform up_trans = UIAlignInfo.GetUIAlignInfoBG(trans_list[0]);

					trans_list = m_has_create_trans_dict[1];
					Transform down_trans = UIAlignInfo.GetUIAlignInfoBG(trans_list[0]);

					string up_name = UIToolsUtil.GetUIName(up_trans);
					string down_name = UIToolsUtil.GetUIName(down_trans);
					key_for_gop = up_name + "-" + down_name;

				}
				else
				{
					List<Transform> trans_list = m_has_create_trans_dict[1];
					Transform cur_trans = UIAlignInfo.GetUIAlignInfoBG(trans_list[0]);

					string cur_name = UIToolsUtil.GetUIName(cur_trans);

					key_for_gop = cur_name + "-" + cur_name;

				}
			}

			// First block: the offset is kept for the start of the next block. Later blocks: it is
			// added to this block's row height.
			if (ui_info_dic_for_gop.ContainsKey(key_for_gop))
			{
				if(is_first_line)
					m_gop_offset = ui_info_dic_for_gop[key_for_gop];
				else
					cur_height += ui_info_dic_for_gop[key_for_gop];
			}

			Item tmp_item_info = m_item_list[obj_index];
			float cur_width = tmp_item_info.m_width;
			int cur_line_num = tmp_item_info.m_line_num;

			// Centers each row on x 0. Example: 3 per row and width 100 start at -100, giving
			// -100, 0 and 100.
			Vector3 origin_pos = new Vector3(-1 * (cur_line_num - 1) / 2.0f * cur_width, 0, 0);

			// free_count is computed once. The first free_count items take unused entries in
			// creation order, and the rest are cloned from entry [0].
			for (int i = 0, count = need_num, free_count = cur_have_create_list.Count - cur_have_used_list.Count; i < count; i++)
			{
				if (i < free_count)
				{
					tmp_trans = cur_have_create_list[cur_have_used_list.Count];
					cur_have_used_list.Add(tmp_trans);
				}
				else
				{
					tmp_trans = GameObject.Instantiate(cur_have_create_list[0].gameObject).transform;
					cur_have_create_list.Add(tmp_trans);
					cur_have_used_list.Add(tmp_trans);
				}

				Util.SetActive(tmp_trans,true);
				Util.SetLayer(tmp_trans.gameObject, cur_parent.gameObject.layer);

				tmp_trans.parent = cur_parent;
				tmp_trans.name = m_item_list[obj_index].m_name;
				tmp_trans.localScale = Vector3.one;

				// Cursor example: block A, one row of height 80, puts its center at 40, so y -40.
				// Block B with height 60 and offset 10 moves it to 40+30+40+10 = 120, leaving a 10
				// gap between the bottom of A (-80) and the top of B (-90).
				if (i == 0)
				{
					if (is_first_line)
					{
						//第一行，本身的top边距
						m_insert_position_y = cur_height / 2.0f;
					}
					else
					{
						//移动上边距
						m_insert_position_y += cur_height / 2.0f;
						//上一行的高度
						m_insert_position_y += m_last_trans_height / 2.0f;

						m_insert_position_y += m_gop_offset;
					}
				}
				else if ((i % cur_line_num) == 0)
				{
					// Each new row within a block moves the cursor by the block's row height.
					m_insert_position_y += cur_height;
				}
					
				// Hides "shadow_trans" on the block's last item when the offset key matched.
				if (ui_info_dic_for_gop.ContainsKey(key_for_gop) && i==(need_num -1))
				{
					Transform next_trans = tmp_trans.FindChild("shadow_trans");
					if (next_trans != null)
					{
						next_trans.gameObject.active = false;

					}
				}

				tmp_trans.localPosition = origin_pos + new Vector3(i % cur_line_num * cur_width,
					-(m_insert_position_y), 0);
				
				tmp_trans.localEulerAngles = Vector3.zero;

				m_drag_contents.Clear();
				GetAllDragContents(tmp_trans, ref m_drag_contents, drag_camera_without_list);

				for (int temp = 0, temp_cout = m_drag_contents.Count; temp < temp_cout; temp++)
				{
					m_drag_contents[temp].draggableCamera = cur_dragable_camera_sp;
				}

				// Includes any added offset, and is half-added when the next block starts.
				m_last_trans_height = cur_height;
				need_list.Add(tmp_trans);
			}




			//多余的都设置为非active
			for (int i = cur_have_used_list.Count, count = cur_have_create_list.Count; i < count; i++)
			{
				cur_have_create_list[i].name = m_item_list[obj_index].m_name;
				Util.SetActive(cur_have_create_list[i], false);
			}
            m_item_num = need_num;
            //回收UIDragCamera
            m_drag_contents.Clear();
    }

    /// <summary>
    /// Order matters: the pool size is computed before SetLayerMaxIdx builds the pool. This list is
    /// then registered with a DynamicInstantList component on the panel root, which is added if
    /// missing.
    /// </summary>
    public void SetDynamic(OnInitializeItem init)
    {
        SetDyItemSize();
        SetItemValue = init;
        m_is_dynamic = true;

        DynamicInstantList tmp_dynamic = (m_cur_root.gameObject.GetComponent<DynamicInstantList>());

        if (tmp_dynamic == null)
        {
            tmp_dynamic = m_cur_root.gameObject.AddComponent<DynamicInstantList>();
        }

        tmp_dynamic.m_cur_dynamic = this;
    }
    private bool m_is_dynamic = false;
    private int m_dy_item_size = 0;
    /// <summary>
    /// Data count for dynamic mode. Indexes at or beyond it are hidden or handed to other items.
    /// </summary>
    private int m_max_dynamic_idx = 0;
    /// <summary>
    /// 动态创建时添加操作
    /// </summary>
    public void SetDyItemSize()
    {
        if (m_direction == ScrollDirection.Horizontal)
        {
            // Pool size is view length over item size plus 3. Max with 1 avoids division by zero.
            // Example vertical case: view 600, height 80 and 2 per row give (int)(7.5+3) = 10
            // rows, times 2 = 20 items. The horizontal case ignores items per row.
            m_dy_item_size = (int)(m_size_bc.x / Mathf.Max(create_item_width, 1f) + 3);
        }
        else
        {
            m_dy_item_size = (int)(m_size_bc.y / Mathf.Max(create_item_height, 1f) + 3) * create_item_line_num;
        }
    }

    public void SetDragBottomCallback(Callback callback, int distance = 50)
    {
        // Replaces onPress, so the last of this and SetDragTopCallback wins. On release, the
        // callback fires when the y from GetCameraOffset is below minus distance.
        cur_dragable_camera_sp.onPress = delegate(bool press)
            {
                if (!press)
                {
                    if (cur_dragable_camera_sp.GetCameraOffset().y + distance < 0)
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                }
            };
    }

    public void SetDragReleaseBottom(Callback callback,Callback callback2, int distance = 50)
    {
		// Uses the first non-template child only. With none, nothing is attached.
		if (other_item_list.Count > 0)
        {
			DragReleaseHelper tmp = other_item_list[0].GetComponent<DragReleaseHelper>();
            if (tmp == null)
            {
				tmp = other_item_list[0].gameObject.AddComponent<DragReleaseHelper>();
            }

			tmp.Init(cur_dragable_camera_sp, callback, callback2, distance);
        }
    }

    public void SetDragTopCallback(Callback callback, int distance = 50)
    {
        // On release, fires when the offset y exceeds distance. This also overwrites any earlier
        // onPress handler.
        cur_dragable_camera_sp.onPress = delegate(bool press)
            {
                if (!press)
                {
                    if (cur_dragable_camera_sp.GetCameraOffset().y - distance > 0)
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                }
            };
    }

    /// <summary>
    /// Main entry for dynamic mode, and SetDynamic must run first, or the pool size is 0. The first
    /// call builds a hidden pool and wires other items. Every call sets the data count, resets the
    /// camera, remaps slots and refreshes each slot with ReUseItem or hides it.
    /// </summary>
    public void SetLayerMaxIdx(int max_index, bool re_position= true, bool is_muti_camera=false)
    {
        if (!m_has_item_init)
        {
            m_has_item_init = true;

            for (int i = 0; i < m_dy_item_size; i++)
            {
                Transform tmp_trans = null;


                if (i < create_item_list.Count)
                {
                    tmp_trans = create_item_list[i];
                }
                else
                {
                    tmp_trans = GameObject.Instantiate(instantiate_obj.gameObject).transform;
                    create_item_list.Add(tmp_trans);
                    Util.SetLayer(tmp_trans.gameObject, cur_parent.gameObject.layer);

                    tmp_trans.parent = cur_parent;
                    tmp_trans.name = instantiate_obj_name;
                    tmp_trans.localScale = Vector3.one;
                    // Only new clones get an initial position. Reused entries keep theirs until
                    // ReUseItem moves them.
                    tmp_trans.localPosition = GetLocalPosByIndex(i);
                    tmp_trans.localEulerAngles = Vector3.zero;
                }

                Util.SetActive(tmp_trans, false);

            }

            // Other items start hidden, but still get drag components so they scroll the list once
            // ReOrderByCamera shows them.
            for (int i = 0; i < other_item_list.Count; i++)
            {
                Transform cur_trans = other_item_list[i];
                Util.SetActive(cur_trans, false);
                m_drag_contents.Clear();
                GetAllDragContents(cur_trans, ref m_drag_contents);

                for (int temp = 0, temp_cout = m_drag_contents.Count; temp < temp_cout; temp++)
                {
                    m_drag_contents[temp].draggableCamera = cur_dragable_camera_sp;
                }
            }
        }
		
        m_max_dynamic_idx = max_index;
        UpdateCamera(re_position , is_muti_camera);

        // Builds m_idx_list, which the loop below applies to the pool.
        ReOrderByCamera();
        //回收UIDragCamera
        m_drag_contents.Clear();
        // Scans the whole parent, so every pool and other item carries a UIDragCamera for this
        // camera.
        GetAllDragContents(cur_parent, ref m_drag_contents);

        for (int temp = 0, temp_cout = m_drag_contents.Count; temp < temp_cout; temp++)
        {
            m_drag_contents[temp].draggableCamera = cur_dragable_camera_sp;
        }

        //多余的都设置为非active
        for (int i = 0; i < m_idx_list.size; i++)
        {
            IdxToList tmp = m_idx_list[i];
            if (tmp.m_idx == -1)
            {
                Util.SetActive(create_item_list[tmp.m_list_idx], false);
            }
            else if (tmp.m_idx < m_max_dynamic_idx)
            {
                ReUseItem(create_item_list[tmp.m_list_idx], tmp.m_idx);

                if (ui_info_dic_for_gop.ContainsKey(key_for_gop)&& i==(m_max_dynamic_idx -1))
                {
                    Transform next_trans = create_item_list[tmp.m_list_idx].FindChild("shadow_trans");
                    if (next_trans != null)
                    {
                        next_trans.gameObject.active = false;

                    }
                }
            }
            else
            {
                Util.SetActive(create_item_list[tmp.m_list_idx], false);
            }
        }


        // Same one-time parent placement as GopInstantiate, without the header adjustment.
        if (!has_pos_init)
        {

            //重新计算列表的位置
            has_pos_init = true;

            Vector3 tmp_local_pos = cur_parent.localPosition;
            Bounds local_bounds = NGUIMath.CalculateRelativeWidgetBounds(instantiate_obj.transform);

            Vector3 instantiate_obj_center_pos = local_bounds.center;
            tmp_local_pos.y = -instantiate_obj_center_pos.y;
            tmp_local_pos.y = tmp_local_pos.y + cur_dragable_camera.transform.localPosition.y + m_size_bc.y / 2;
            cur_parent.localPosition = tmp_local_pos;
            parent_pos = tmp_local_pos;
        }

        

        sample_tran.gameObject.SetActive(false);
    }

    /// <summary>
    /// Linear search of the slot map. It returns null when the index is not currently shown.
    /// </summary>
    Transform GetTransfromByIdx(int idx)
    {
        for (int i = 0; i < m_idx_list.size; i++)
		{
			IdxToList value = m_idx_list[i];
			if (value.m_idx == idx)
			{
                return create_item_list[value.m_list_idx];
			}
		}
        return null;
    }

    /// <summary>
    /// Returns the pool list itself, so callers see and can change live entries.
    /// </summary>
    public List<Transform> GetTransfromList()
    {
        return create_item_list;
    }


    private bool is_draging = false;
    /// <summary>
    /// Does nothing unless SetDynamic ran. While the camera is dragged, it remaps slots on every
    /// call.
    /// </summary>
    public void OnUpdate()
    {
        if (!m_is_dynamic)
        {
            return;
        }
        if (cur_dragable_camera_sp.IsDraging)
        {
            ResetCreateItem();
        }
    }

    void ResetCreateItem()
    {
        ReOrderByCamera();
        return ;


    }

    /// <summary>
    /// Pairs a data index (m_idx, -1 when unassigned) with a slot position in create_item_list
    /// (m_list_idx).
    /// </summary>
    private struct IdxToList
    {
        public int m_idx;
        public int m_list_idx;
    }
    BetterList<IdxToList> m_idx_list = new BetterList<IdxToList>();
    /// <summary>
    /// Data indexes that must be shown but have no slot yet.
    /// </summary>
    BetterList<int> m_need_idx_list = new BetterList<int>();

    /// <summary>
    /// Finds the first data index near the camera and keeps slots that already show indexes in the
    /// wanted window. Leftover slots are handed the missing indexes in order. Indexes past the data
    /// count go to the other items. Finally the map is rebuilt from where each slot now sits.
    /// </summary>
    void ReOrderByCamera()
    {
        float temp_pos = 0; 
        Vector3 view_local_pos;
        //判断实际坐标
        if (m_direction == ScrollDirection.Horizontal)
        {
            temp_pos = cur_dragable_camera.localPosition.x;
            view_local_pos = Vector3.right * (temp_pos - cur_parent.localPosition.x);
        }
        else
        {
            temp_pos = cur_dragable_camera.localPosition.y;
            // Camera y in parent space, lowered by half an item so that truncation in
            // GetIndexByLocalPos lands on the row under the camera center.
            view_local_pos = Vector3.up * (temp_pos - cur_parent.localPosition.y - create_item_height/2);
        }

        // First run only: every slot starts unassigned, and entries for the other items are
        // appended, also unassigned.
        if (m_idx_list.size == 0)
        {
            for (int i = 0; i < create_item_list.Count; i++)
            {
                IdxToList tmp_pair = new IdxToList();
                tmp_pair.m_idx = -1;
                tmp_pair.m_list_idx = i;
                m_idx_list.Add(tmp_pair);
            }

            for (int i = 0; i < other_item_list.Count; i++)
            {
                IdxToList tmp_pair = new IdxToList();
                tmp_pair.m_idx = -1;
                tmp_pair.m_list_idx = i + create_item_list.Count-1;
                m_idx_list.Add(tmp_pair);
            }
            
        }
        int cur_min_idx = GetIndexByLocalPos(view_local_pos);

        // Backs off half a row and half the pool, then rounds up to a row start. Example: camera
        // 850 below with height 80 and 2 per row gives 10*2 = 20, then 20-1-10 = 9, rounded to 10.
        cur_min_idx = cur_min_idx - create_item_line_num/2 - m_dy_item_size/2;

        //按行取整
        cur_min_idx = (cur_min_idx + create_item_line_num - 1) / create_item_line_num * create_item_line_num;

        // Near the top the back-off can go negative, so it is clamped to index 0.
        if (cur_min_idx < 0)
        {
            cur_min_idx = 0;
        }

        m_need_idx_list.Clear();

        for (int i = 0; i < create_item_list.Count; i++)
        {
            // At the first index past the data count, one consecutive index per other item is
            // queued and the scan stops.
            if (cur_min_idx + i >= m_max_dynamic_idx)
            {
				for (int j=0;j < other_item_list.Count;j++)
				{
					m_need_idx_list.Add(cur_min_idx + i + j);
				}

                break;
            }

            // Already shown: removing the entry keeps that slot as it is. Whatever remains in
            // m_idx_list afterwards is free for reuse.
            int next_idx = ContainsIndex(m_idx_list, cur_min_idx + i);

            if (next_idx != -1)
            {
                m_idx_list.RemoveAt(next_idx);
            }
            else
            {
                m_need_idx_list.Add(cur_min_idx + i);
            }
        }

        // Hidden first. Only the ones queued below are shown again.
        for (int i = 0; i < other_item_list.Count; i++)
        {
            Util.SetActive(other_item_list[i], false);
        }

        for (int i = 0; i < m_need_idx_list.size; i++)
        {
            // The i-th needed index goes to the i-th leftover slot.
            if (i < m_idx_list.size && m_need_idx_list[i] < m_max_dynamic_idx)
            {
                Transform cur_trans = create_item_list[m_idx_list[i].m_list_idx];
                ReUseItem(cur_trans, m_need_idx_list[i]);
            }
            else if (other_item_list.Count>0 && m_need_idx_list[i] >= m_max_dynamic_idx&& m_need_idx_list[i] - m_max_dynamic_idx< other_item_list.Count)
            {
                // Placed at the next row start, then shifted so that its top meets that row's top.
                // Example: height 80, item height 40 and row center -400 give -380.
                Transform cur_trans = other_item_list[m_need_idx_list[i] - m_max_dynamic_idx];
                Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(cur_trans, true);

				cur_trans.localPosition = GetLocalPosByIndex((m_need_idx_list[i]+create_item_line_num-1)/create_item_line_num*create_item_line_num);
				cur_trans.localPosition = new Vector3(cur_trans.localPosition.x, cur_trans.localPosition.y + create_item_height / 2 - cur_bounds.size.y/2,cur_trans.localPosition.z);
                Util.SetActive(cur_trans, true);
                if (SetItemValue != null)
                {
					SetItemValue(cur_trans, m_need_idx_list[i]);
                }
			}
        }

        // Rebuilt from positions: a center at -(r+0.5)*h truncates back to row r, so each slot
        // maps to the index it shows.
        m_idx_list.Clear();


		for (int i = 0; i < create_item_list.Count; i++) 
		{
			IdxToList next_idx_list = new IdxToList();

			if (i >= m_max_dynamic_idx) 
			{
				next_idx_list.m_idx = -1;
				// Slots at pool positions past the data count are hidden, which also covers a data
				// count smaller than the pool.
				Util.SetActive (create_item_list [i], false);
			} 
			else
			{
				next_idx_list.m_idx = GetIndexByLocalPos (create_item_list [i].localPosition);
			}
			next_idx_list.m_list_idx = i;

			m_idx_list.Add (next_idx_list);
		}


    }
    void SpringTweenCallback()
    {
        is_draging = false;
    }

    /// <summary>
    /// False for a null or inactive item, or one above the top visible item or below the bottom
    /// visible item. Otherwise true.
    /// </summary>
    bool CheckIsVisible(Transform cur_trans)
    {
        if (cur_trans == null || !Util.GetActive(cur_trans.gameObject))
        {
            return false;
        }
        Transform top_visible_trans = GetTopVisibleTrans();
        Transform bottom_visible_trans = GetBottomVisibleTrans();
        if (top_visible_trans != null )
        {
			if (cur_trans.localPosition.y > top_visible_trans.localPosition.y) 
			{
                	return false;
            	}
        }

		if (bottom_visible_trans != null )
		{
			if ( cur_trans.localPosition.y < bottom_visible_trans.localPosition.y)
			{
				return false;
			}
        	}

        return true;
    }


    Transform GetBottomActiveTrans()
    {
        // The sentinel means items with y of 10000 or more are never picked.
        float tmp_min_y = 10000;
        Transform cur_min_trans = null;
        for (int i = 0; i < create_item_list.Count; i++)
        {
            if (Util.GetActive(create_item_list[i].gameObject))
            {
				if (create_item_list [i].localPosition.y < tmp_min_y) {
					tmp_min_y = create_item_list [i].localPosition.y;
					cur_min_trans = create_item_list [i];
				}
            }
        }
        return cur_min_trans;
    }

    Transform GetTopActiveTrans()
    {
        float tmp_max_y = -10000;
        Transform cur_max_trans = null;
        for (int i = 0; i < create_item_list.Count; i++)
        {
            if (Util.GetActive(create_item_list[i].gameObject))
            {
                if (create_item_list[i].localPosition.y > tmp_max_y)
                {
                    tmp_max_y = create_item_list[i].localPosition.y;
                    cur_max_trans = create_item_list[i];
                }
            }
        }
        return cur_max_trans;
    }

    /// <summary>
    /// Among active items whose bottom edge, in camera space through the parent's y, is at or below
    /// the view top, returns the highest one.
    /// </summary>
    Transform GetTopVisibleTrans()
    {
        float max_y = -10000;
        Transform cur_max_trans = null;


		float top_y_offset =cur_dragable_camera.localPosition.y+m_size_bc.y/2;

        for (int i = 0; i < create_item_list.Count; i++)
        {
            if (Util.GetActive(create_item_list[i].gameObject))
            {
				if (create_item_list [i].localPosition.y - create_item_height / 2 + cur_parent.localPosition.y<= top_y_offset) {
					if (create_item_list [i].localPosition.y > max_y) {
						max_y = create_item_list [i].localPosition.y;
						cur_max_trans = create_item_list [i];
					}
				}
            }
        }
        return cur_max_trans;
    }

    /// <summary>
    /// Among active items whose top edge is at or above the view bottom, returns the lowest one.
    /// </summary>
    Transform GetBottomVisibleTrans()
    {
        float mini_y = 10000;
        Transform mini_trans = null;

		float bottom_y_offset = cur_dragable_camera.localPosition.y - m_size_bc.y /2;

		for (int cur_idx = 0; cur_idx < create_item_list.Count; cur_idx++)
		{
			if (Util.GetActive(create_item_list[cur_idx].gameObject))
			{

				if (create_item_list [cur_idx].localPosition.y + create_item_height / 2 + cur_parent.localPosition.y >= bottom_y_offset) {
					if (create_item_list [cur_idx].localPosition.y < mini_y) {
						mini_y = create_item_list [cur_idx].localPosition.y;
						mini_trans = create_item_list [cur_idx];
					}
				}
			}
		}

        return mini_trans;
    }


    /// <summary>
    /// Moves a pool item to the slot for idx and shows it. SetItemValue, when set, fills the item's
    /// data.
    /// </summary>
    void ReUseItem(Transform item, int idx)
    {
        // Update item's info
        item.name = instantiate_obj_name;
        item.localPosition = GetLocalPosByIndex(idx);
        Util.SetActive(item, true);
        if (SetItemValue != null)
        {
            SetItemValue(item, idx);
        }
    }
    /// <summary>
    /// 返回列表中指定元素的index
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="idx">Index.</param>
    int ContainsIndex(BetterList<IdxToList> list,int idx)
    {
		for (int i = 0; i < list.size; i++)
		{
			IdxToList value = list[i];
			if (value.m_idx == idx)
			{
				return i;
			}
		}
        return -1;
    }
    /// <summary>
    /// 得到当前坐标对应的index
    /// 1,1   2,2
    ///       3,3
    /// 列表间隔应该注意时判断
    /// </summary>
    /// <returns>The index by local position.</returns>
    /// <param name="local_pos">Local position.</param>
    int GetIndexByLocalPos(Vector3 local_pos)
    {
        // Example: position (100,-200), height 80, width 100, 2 per row gives (int)2.5*2 = 4, plus
        // round(1) = 5. A width of zero skips the column term.
        int idx = (int)(-local_pos.y / create_item_height) * create_item_line_num;

        if (create_item_width != 0)
        {
            idx += Mathf.RoundToInt(local_pos.x/ create_item_width);
        }

        return idx;
    }

    /// <summary>
    /// 得到index对应的坐标
    /// </summary>
    /// <returns>The local position by index.</returns>
    /// <param name="idx">Index.</param>
    Vector3 GetLocalPosByIndex(int idx)
    {
        // Same offset rules as in GopInstantiate, but without the header shift. Example: idx 3, 2
        // per row, width 100, height 80 gives (100,-120).
        Vector3 local_pos;
        if (ui_info_dic_for_gop.ContainsKey(key_for_gop) && idx < 1)
        {
            local_pos = new Vector3((idx % create_item_line_num * create_item_width),
                -(idx / create_item_line_num + 0.5f) * (create_item_height - ui_info_dic_for_gop[key_for_gop]), 0);
        }
        else if (ui_info_dic_for_gop.ContainsKey(key_for_gop))
        {
            local_pos = new Vector3((idx % create_item_line_num * create_item_width),
                -(idx / create_item_line_num + 0.5f) * create_item_height, 0);
            local_pos.y += ui_info_dic_for_gop[key_for_gop] * 0.5f;
        }
        else
        {
            local_pos = new Vector3((idx % create_item_line_num * create_item_width),
                -(idx / create_item_line_num + 0.5f) * create_item_height, 0);
        }
        return local_pos;
    }

    /// <summary>
    /// Sorts ascending by x. It never returns 0, and a null on either side returns -1.
    /// </summary>
    int SortByX(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        return a.localPosition.x < b.localPosition.x ? -1 : 1;
    }

    /// <summary>
    /// Sorts descending by y, so higher items come first. The same null and tie rules apply.
    /// </summary>
    int SortByY(Transform a, Transform b)
	{
		if (a == null || b == null) return -1;
		return a.localPosition.y > b.localPosition.y ? -1 : 1;
	}

    /// <summary>
    /// Centers the camera on item idx, limited by the content edges. idx is clamped to 0..count,
    /// inclusive of count, using the data count in dynamic mode.
    /// </summary>
    public void PreviewIndex(int idx)
    {
        int k = m_item_num;
        if (m_is_dynamic)
        {
            k = m_max_dynamic_idx;
        }
        idx = Mathf.Clamp(idx, 0, k);

        float cur_offset = 0;
        if (m_direction == ScrollDirection.Vertical)
        {
            float content_min_pos = GetLocalPosByIndex(idx).y + cur_parent.localPosition.y;
            float cur_pos_y = cur_parent.localPosition.y;
           
            float content_bottom_pos = GetLocalPosByIndex(k - 1).y - create_item_height * 0.5f + cur_parent.localPosition.y;
             
            // Content that fits in the view just returns the camera home.
            if (cur_pos_y - content_bottom_pos <= m_size_bc.y)
            {
                cur_dragable_camera.localPosition = StartPos;
            }
            else
            {
                Vector3 scroll_view_cam_pos = cur_dragable_camera.localPosition;
                scroll_view_cam_pos.y = content_min_pos;
                

                // Example: parent 300, view 600, height 80, 30 items. idx 2 sits at 100 and the
                // offset is 100, so the camera drops to 0, which is the top limit. idx 20 sits at
                // -1340, the bottom check gives 460, and the camera stays centered on it.
                cur_offset = content_min_pos + m_size_bc.y / 2 - cur_pos_y;

                //若小于可移动距离，暂不移动
                if (cur_offset > 0)
                {
                    scroll_view_cam_pos.y -= cur_offset;
                }
                else
                {
                    cur_offset = content_min_pos - m_size_bc.y / 2 - content_bottom_pos;
                    if (cur_offset < 0)
                    {
                        scroll_view_cam_pos.y -= cur_offset;
                    }
                }

                cur_dragable_camera.localPosition = scroll_view_cam_pos;
            }
        }
        else
        {
            float content_left_pos = GetLocalPosByIndex(idx).x + cur_parent.localPosition.x;
            float cur_pos_x = cur_parent.localPosition.x;
            float content_right_pos = 0;
            if (k >= create_item_line_num)
            {
                // The right edge is taken from the first row's last column, or the last item when
                // there are fewer than one row.
                content_right_pos = GetLocalPosByIndex(create_item_line_num - 1).x + 0.5f * create_item_width + cur_parent.localPosition.x;
            }
            else
            {
                content_right_pos = GetLocalPosByIndex(k - 1).x + 0.5f * create_item_width + cur_parent.localPosition.x;
            }

            if (content_right_pos - cur_pos_x <= m_size_bc.x)
            {
                cur_dragable_camera.localPosition = StartPos;
            }
            else
            {
                Vector3 scroll_view_cam_pos = cur_dragable_camera.localPosition;
                scroll_view_cam_pos.x = content_left_pos;

                cur_offset = content_left_pos + 0.5f * create_item_width - m_size_bc.x / 2 - cur_pos_x;
                if (cur_offset < 0)
                {
                    scroll_view_cam_pos.x -= cur_offset;
                }
                else
                {
                    cur_offset = content_left_pos + m_size_bc.x / 2 - content_right_pos;
                    if (cur_offset > 0)
                    {
                        scroll_view_cam_pos.x -= cur_offset;
                    }
                }

                cur_dragable_camera.localPosition = scroll_view_cam_pos;
            }
        }
        // The camera jumped, so the dynamic pool must be remapped to the new window.
        if (m_is_dynamic)
        {
            ReOrderByCamera();
        }
    }


    public void UpdateCamera(bool re_position, bool is_muti_camera = false)
    {
        // Requests a camera queue entry for the parent and sets the drag camera's depth from it.
        m_cur_queue_obj = UICameraManeger.GetInstance().GetCamera(cur_parent, false, 0);
        UICameraManeger.SetUILayerDepth(m_cur_root, cur_dragable_camera.gameObject, m_cur_queue_obj);

        if (cur_dragable_camera != null)
        {
            cur_dragable_camera.gameObject.SetActive(true);
        }

        SpringPosition sp = cur_dragable_camera.GetComponent<SpringPosition>();

        if (sp != null)
        {
            // Disables any SpringPosition so leftover spring motion does not move the camera after
            // this call.
            sp.enabled = false;
        }


        if (re_position)
        { 
            cur_dragable_camera.localPosition = StartPos;
        }
        else
        {
            // Keeps the current position but clamps it to the content once the frame ends.
            cur_dragable_camera_sp.StartCoroutine(Constrain());
        }

    }
	private IEnumerator Constrain()
	{
		// Waits for the end of the frame so newly placed widgets are counted in the bounds.
		yield return new WaitForEndOfFrame();
		cur_dragable_camera_sp.CalculateBounds();
		cur_dragable_camera_sp.ConstrainToBounds(false);
	}


    #region Camera Move Func
    public bool CanLookVertical(Transform trans, float border = 0f)
    {
        Vector3 cur_camera_pos = cur_dragable_camera.transform.localPosition;
        float trans_y = trans.localPosition.y + cur_parent.localPosition.y;
        float camera_y = cur_camera_pos.y;

        // True only when the item's full height plus border fits inside the view. Example: camera
        // 0, view 600, height 80 and border 0 accept centers from -260 to 260.
        if (((trans_y + create_item_height * 0.5) > (camera_y + ViewSize().y * 0.5 + border))
            || (trans_y - create_item_height * 0.5 < (camera_y - (ViewSize().y * 0.5f) - border)))
            return false;
        return true;
    }

    public void LookInVertical(Transform trans)
    {
        // Finishes any running tween first so that positions read below are final.
        cur_dragable_camera.transform.DOKill(true);
        Vector3 cur_camera_pos = cur_dragable_camera.transform.localPosition;
        float trans_y = trans.localPosition.y + cur_parent.localPosition.y;
        float camera_y = cur_camera_pos.y;
        float cur_pos = 0;

        // Item above the view: the camera rises by the overflow. Below the view: it drops by the
        // amount sticking out. cur_pos stays 0 when neither edge is outside.
        if ((trans_y + create_item_height * 0.5f) > (camera_y + ViewSize().y * 0.5f))
        {
            cur_pos = camera_y + (trans_y + create_item_height * 0.5f - camera_y - ViewSize().y * 0.5f);
        }
        else if ((trans_y - create_item_height * 0.5f) < (camera_y - (ViewSize().y * 0.5f)))
        {
            cur_pos = camera_y + ((trans_y - create_item_height * 0.5f) - (camera_y - (ViewSize().y * 0.5f)));
        }

        SpringPosition spp = cur_dragable_camera.transform.GetComponent<SpringPosition>();
        if (spp != null)
        {
            // Destroyed so the spring cannot pull against the tween.
            GameObject.DestroyImmediate(spp);
        }

        cur_dragable_camera.transform.DOLocalMoveY(cur_pos, 0.2f).OnComplete(delegate() {
            // After the tween, the pool is remapped to the new camera position.
            ReOrderByCamera();
        });
    }

    public void LookTransformInViewTop(int index)
    {
        float view_height = ViewSize().y;
        // Uses the height of that pool item and its pool index, so it assumes item index equals
        // pool index.
        float item_height = NGUIMath.CalculateRelativeWidgetBounds(create_item_list[index]).size.y;
        Vector3 camera_pos = cur_dragable_camera.localPosition - cur_parent.localPosition;
        float count_number_by_view = view_height / item_height;
        if (create_item_list.Count > Mathf.RoundToInt(count_number_by_view))
        {
            // Part of an item that fits in the view after whole items. Example: view 600 and
            // height 80 give 7.5 fits and a 40 border; the reference offset is 300-40-40 = 220 for
            // index not 0.
            float camera_border = (float)(item_height * (count_number_by_view - Mathf.FloorToInt(count_number_by_view)));
            float ref_height_offset = (index != 0)? (view_height * 0.5f - camera_border - item_height * 0.5f) : (view_height * 0.5f - item_height * 0.5f);
            float gametarget_height = create_item_list[index].localPosition.y - ref_height_offset;
            int item_index_to_end_count = 0;
            // Counts Count minus index. Near the end, the target is raised so that the last item
            // is not left above empty space.
            for (int next_index = index; next_index < create_item_list.Count; next_index++)
            {
                item_index_to_end_count++;
            }
            if (item_index_to_end_count < (int)count_number_by_view)
            {
                gametarget_height += (float)(item_height * (Mathf.FloorToInt(count_number_by_view) - item_index_to_end_count));
            }
            float delta_height = camera_pos.y - gametarget_height;
            float to_pos = cur_dragable_camera.localPosition.y - delta_height;
            cur_dragable_camera.DOLocalMoveY(to_pos, 0.2f);
        }
    }

    IEnumerator DelayLookInVertical(float time)
    {
        // Waits the given seconds, then clamps the camera to the content with animation.
        yield return new WaitForSeconds(time);
        cur_dragable_camera_sp.CalculateBounds();
        cur_dragable_camera_sp.ConstrainToBounds(true);
    }

    public void LookAtVertical(Transform trans)
    {
        Vector3 cur_camera_pos = cur_dragable_camera.localPosition;
        // Puts the camera on the item's center in panel space, then clamps it to the content after
        // the frame.
        cur_dragable_camera.localPosition = new Vector3(cur_camera_pos.x, trans.localPosition.y + cur_parent.localPosition.y, cur_camera_pos.z);
        cur_dragable_camera_sp.StartCoroutine(DelayLookAtVertical());
    }

    public void ConstrainToBounds()
    {
        cur_dragable_camera_sp.StartCoroutine(DelayLookAtVertical());
    }

    IEnumerator DelayLookAtVertical()
    {
        // Same end-of-frame wait and clamp as Constrain, but passes true.
        yield return new WaitForEndOfFrame();
        cur_dragable_camera_sp.CalculateBounds();
        cur_dragable_camera_sp.ConstrainToBounds(true);
    }


    /// <summary>
    /// Looks at every pool entry, active or not. Content shorter than the view aligns the top
    /// item's top with the view top plus top_offset. Otherwise the bottom item's bottom meets the
    /// view bottom minus bottom_offset. The bounds center term corrects for widgets not centered on
    /// their item, and a clamp follows.
    /// </summary>
    public void AdjustCameraToBottom(float top_offset=0,float bottom_offest= 0)
    {
        List<Transform> cur_list = GetTransfromList();

        Transform absTranTop = null;
		Transform absTranBottom = null;

		float tmp_relative_bottom_y = 10000;
        float tmp_relative_top_y = -10000;
		for (int i = 0; i < cur_list.Count; i++)
		{
			if (cur_list[i].localPosition.y > tmp_relative_top_y)
			{
				absTranTop = cur_list[i];
				tmp_relative_top_y = absTranTop.localPosition.y;
			}

			if (cur_list[i].localPosition.y < tmp_relative_bottom_y)
			{
				absTranBottom = cur_list[i];
				tmp_relative_bottom_y = absTranBottom.localPosition.y;
			}
		}

		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cur_parent);
		
		Vector3 firstItemLocalPos = cur_dragable_camera.localPosition;
		if (bounds.size.y < m_size_bc.y)
		{

			Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(absTranTop);
			firstItemLocalPos.y = absTranTop.localPosition.y + cur_bounds.size.y / 2 - m_size_bc.y / 2 + cur_parent.localPosition.y +top_offset + cur_bounds.center.y;

		}
		else
		{
			Bounds cur_bounds = NGUIMath.CalculateRelativeWidgetBounds(absTranBottom);
			firstItemLocalPos.y = absTranBottom.localPosition.y - cur_bounds.size.y / 2 + m_size_bc.y /2+
			cur_parent.localPosition.y - bottom_offest + cur_bounds.center.y;

		}
		
		cur_dragable_camera.localPosition = firstItemLocalPos;
		ConstrainToBounds();
    }
    #endregion

    public enum ScrollDirection
    {
        Horizontal = 0,
        Vertical = 1,
        /// <summary>
        /// Gives drag scale (0,0) in CreateCamera. The else branches elsewhere treat it like
        /// Vertical.
        /// </summary>
        none = 2,
    }
}
