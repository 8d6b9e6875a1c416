//-----------------------------------------
//            滚动视图
// 给面板(带BoxCollider的可视区域)创建可拖动的滚动相机，内容为面板的子节点
//-----------------------------------------

using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CameraView
{
	public enum ScrollDirection
	{
		Horizontal = 0,
		Vertical = 1,
		none = 2,
	}

	/// <summary>
	/// Loaded in CreateCamera; if it is missing, Init logs an error and the camera stays null.
	/// </summary>
	private string dragable_camera_prefab = "prefab/ui/scroll_view_camera_tmp";

	public Transform cur_dragable_camera;           // 滚动相机
	public UIDraggableCamera cur_dragable_camera_sp; // 可拖动的层
	private Transform m_cur_root;                   // 面板
	private ScrollDirection m_direction;
	/// <summary>
	/// Corner nodes under the panel, placed from its BoxCollider; StartPos and ViewSize read the
	/// visible area from them.
	/// </summary>
	private GameObject m_top_left;
	private GameObject m_bottom_right;
	/// <summary>
	/// Looked up again on every UpdateView to set the camera's depth.
	/// </summary>
	private CameraQueueObj m_cur_queue_obj = null;

	public void Init(Transform panel, ScrollDirection cur_direction = ScrollDirection.Vertical)
	{
		// Init must run before UpdateView or LookAtVertical, which return early while the camera
		// is null.
		m_cur_root = panel;
		m_direction = cur_direction;
		cur_dragable_camera = CreateCamera(panel, cur_direction);
		if (cur_dragable_camera == null)
		{
			Debuger.LogError("[init scroll_view_camera err]: " + panel.name);
			return;
		}
		// Bounds are measured on the panel, whose children are the scrolled content.
		cur_dragable_camera_sp.rootForBounds = panel;
	}

	Transform CreateCamera(Transform root, ScrollDirection cur_direction)
	{
		GameObject prefab = ResourceManager.Load(dragable_camera_prefab) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		Transform camera_trans = obj.transform;
		camera_trans.name = root.name + "_scroll_camera";
		cur_dragable_camera_sp = camera_trans.GetComponent<UIDraggableCamera>();
		if (cur_dragable_camera_sp == null)
		{
			cur_dragable_camera_sp = obj.AddComponent<UIDraggableCamera>();
		}

		// NGUI's scale masks drag axes: (0,1) allows only vertical drags, (1,0) only horizontal,
		// and (0,0) disables dragging.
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

		camera_trans.parent = root;
		camera_trans.localScale = Vector3.one;
		obj.layer = root.gameObject.layer;
		// Kept inactive until UpdateView sets its depth and turns it on.
		obj.SetActive(false);

		UIViewport view_port = camera_trans.GetComponent<UIViewport>();
		if (view_port == null)
		{
			view_port = obj.AddComponent<UIViewport>();
		}
		BoxCollider boxcollider = root.GetComponent<BoxCollider>();
		// Without a BoxCollider the visible area is a zero-size box at the panel origin.
		Vector3 center = boxcollider != null ? boxcollider.center : Vector3.zero;
		Vector3 size = boxcollider != null ? boxcollider.size : Vector3.zero;
		// Absolute size keeps top_left above and left of bottom_right even for a negatively sized
		// collider.
		size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), size.z);

		// The camera starts on the collider center, which StartPos later returns to.
		camera_trans.localPosition = new Vector3(center.x, center.y, 0);
		view_port.sourceCamera = UICameraManeger.GetInstance().GetUICamera();

		m_top_left = new GameObject("top_left");
		m_top_left.transform.parent = root;
		m_top_left.transform.localScale = Vector3.one;
		// Example: center (0,50) and size (400,600) give top_left (-200,350) and bottom_right
		// (200,-250).
		m_top_left.transform.localPosition = center + new Vector3(-size.x / 2.0f, size.y / 2.0f, 0);
		view_port.topLeft = m_top_left.transform;

		m_bottom_right = new GameObject("bottom_right");
		m_bottom_right.transform.parent = root;
		m_bottom_right.transform.localScale = Vector3.one;
		m_bottom_right.transform.localPosition = center + new Vector3(size.x / 2.0f, -size.y / 2.0f, 0);
		view_port.bottomRight = m_bottom_right.transform;

		return camera_trans;
	}

	// 可视区域中心
	Vector3 StartPos
	{
		// The corners' midpoint; with the example above it is (0,50), the collider center.
		get { return (m_top_left.transform.localPosition + m_bottom_right.transform.localPosition) / 2; }
	}

	// 可视区域大小
	Vector3 ViewSize()
	{
		Vector3 start_pos = m_top_left.transform.localPosition;
		Vector3 end_pos = m_bottom_right.transform.localPosition;
		// Right minus left and top minus bottom, both positive for corners from CreateCamera; the
		// example gives (400,600).
		return new Vector3(end_pos.x - start_pos.x, start_pos.y - end_pos.y, 0);
	}

	public Camera GetCamera()
	{
		return cur_dragable_camera == null ? null : cur_dragable_camera.GetComponent<Camera>();
	}

	/*
	 * 刷新视图
	 * re_position     :回到开始位置
	 * is_muti_camera  :面板里有多个滚动相机
	 * skipAnimaiton   :直接约束到边界，不播回弹
	 * */
	public void UpdateView(bool re_position = true, bool is_muti_camera = false, bool skipAnimaiton = false)
	{
		if (cur_dragable_camera == null)
		{
			return;
		}
		m_cur_queue_obj = UICameraManeger.GetInstance().GetCamera(m_cur_root, false, 0);
		// Depth is set on every refresh, before activation, so the camera draws in the panel's
		// current layer order.
		UICameraManeger.SetUILayerDepth(m_cur_root, cur_dragable_camera.gameObject, m_cur_queue_obj);
		cur_dragable_camera.gameObject.SetActive(true);

		// A running SpringPosition would keep pulling the camera toward its old target, so it is
		// stopped before repositioning.
		SpringPosition sp = cur_dragable_camera.GetComponent<SpringPosition>();
		if (sp != null)
		{
			sp.enabled = false;
		}

		if (re_position)
		{
			cur_dragable_camera.localPosition = StartPos;
		}
		// Bounds are recalculated for the current content, then the camera is pulled inside them;
		// skipAnimaiton snaps instead of springing.
		cur_dragable_camera_sp.CalculateBounds();
		cur_dragable_camera_sp.ConstrainToBounds(skipAnimaiton);
	}

	/*
	 * 竖直移动相机使trans完整可见
	 * */
	public void LookAtVertical(Transform trans)
	{
		if (cur_dragable_camera == null || trans == null)
		{
			return;
		}
		Vector3 cur_camera_pos = cur_dragable_camera.localPosition;
		// Panel space, the same space as the camera's localPosition and the corners.
		Vector3 trans_pos = m_cur_root.InverseTransformPoint(trans.position);
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(trans, true);
		float half_height = bounds.size.y * 0.5f;
		float view_half = ViewSize().y * 0.5f;
		float camera_y = cur_camera_pos.y;
		float cur_pos = camera_y;

		// A target above the top edge aligns the tops; one below the bottom edge aligns the
		// bottoms; otherwise the camera stays. Example: view height 600, camera y 0, target y 400,
		// height 100: top 450 > 300, so cur_pos = 150.
		if (trans_pos.y + half_height > camera_y + view_half)
		{
			cur_pos = trans_pos.y + half_height - view_half;
		}
		else if (trans_pos.y - half_height < camera_y - view_half)
		{
			cur_pos = trans_pos.y - half_height + view_half;
		}
		// Completes any running tween first so moves do not stack; after the 0.2 second move the
		// camera is constrained to the content.
		cur_dragable_camera.DOKill(true);
		cur_dragable_camera.DOLocalMoveY(cur_pos, 0.2f).OnComplete(delegate()
		{
			cur_dragable_camera_sp.ConstrainToBounds(false);
		});
	}
}
