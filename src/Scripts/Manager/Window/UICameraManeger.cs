//-----------------------------------------
//            UI相机管理类
// 每个窗口用一个层上的相机渲染，相机深度决定窗口前后
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一个UI相机的使用信息
/// </summary>
public class CameraQueueObj
{
	/// <summary>
	/// Hands out per-layer UI cameras so each window draws on its own layer at its own depth. Init
	/// builds one disabled camera for each of layers 8 to 30 in a free list. GetCamera with
	/// is_window moves a camera to the used list, turns it on and places it above the highest open
	/// window. ReturnWindowCamera gives it back and recomputes that highest depth. A scroll area
	/// inside a window borrows a layer and a depth one above its window, and must be given back
	/// through ReturnSpecialCamera or ReturnWindowScrollCamera. Init must run before any window
	/// asks for a camera.
	/// </summary>
	public Transform m_camera;      // 相机节点
	public int m_layer;             // 相机渲染的层
	public int m_camera_depth;      // 相机深度
	/// <summary>
	/// GetWindowCamera matches transforms against this field. A null here marks an entry that has
	/// been returned.
	/// </summary>
	public Transform m_use_tran;    // 使用相机的窗口或滚动区域
}

/// <summary>
/// 用独立相机渲染的滚动区域
/// </summary>
public class ScrollInfo
{
	public Transform m_trans;
	/// <summary>
	/// ReturnSpecialCamera puts the scroll content back at this local x.
	/// </summary>
	public float m_parent_x_offset;
}

public class UICameraManeger
{
	public static int CAMERA_BEGIN_LAYER = 8;
	/// <summary>
	/// This value is exclusive. Init pools layers 8 to 30, 23 cameras in all, and layer 31 is never
	/// handed out.
	/// </summary>
	public static int CAMERA_END_LAYER = 31;
	/// <summary>
	/// A new window gets m_max_depth plus 10. The gap leaves depths for scroll cameras (window
	/// depth + 1) and drag cameras above the window.
	/// </summary>
	public static int WINDOW_DEPTH = 10;          // 每个窗口占用的深度段
	public static string UI_CAMERA_NAME = "Camera";

	static UICameraManeger s_instance = null;

	Transform m_root;
	Camera m_ui_camera;
	/// <summary>
	/// The highest depth among used entries that is below Const.LAYER_BASIC. Depths at or above
	/// that bound never raise it, so normal windows keep stacking below such layers.
	/// </summary>
	int m_max_depth = 0;
	/// <summary>
	/// Cameras are taken from the front of this list and returned to its end.
	/// </summary>
	List<CameraQueueObj> m_free_list = new List<CameraQueueObj>();
	/// <summary>
	/// Entries are kept in the order they were handed out. When layers run out, a new entry points
	/// at the camera of the oldest entry.
	/// </summary>
	List<CameraQueueObj> m_use_list = new List<CameraQueueObj>();

	public static UICameraManeger GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new UICameraManeger();
		}
		return s_instance;
	}

	/// <summary>
	/// Clears both lists and the depth first, so entries from an earlier call are forgotten.
	/// </summary>
	public void Init(Transform root)
	{
		m_root = root;
		m_max_depth = 0;
		m_free_list.Clear();
		m_use_list.Clear();

		Transform camera_trans = root.Find(UI_CAMERA_NAME);
		if (camera_trans == null)
		{
			camera_trans = new GameObject(UI_CAMERA_NAME).transform;
			camera_trans.parent = root;
			camera_trans.localPosition = Vector3.zero;
			camera_trans.localScale = Vector3.one;
		}
		m_ui_camera = camera_trans.GetComponent<Camera>();
		if (m_ui_camera == null)
		{
			m_ui_camera = camera_trans.gameObject.AddComponent<Camera>();
		}
		if (camera_trans.GetComponent<UICamera>() == null)
		{
			camera_trans.gameObject.AddComponent<UICamera>();
		}

		// Each camera's cullingMask is 1 << layer, so it draws only its own layer. Each stays
		// inactive until it is handed out.
		for (int layer = CAMERA_BEGIN_LAYER; layer < CAMERA_END_LAYER; layer++)
		{
			GameObject obj = new GameObject("camera_" + layer);
			obj.layer = layer;
			Transform trans = obj.transform;
			trans.parent = root;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
			Camera camera = obj.AddComponent<Camera>();
			camera.cullingMask = 1 << layer;
			obj.AddComponent<UICamera>();
			obj.SetActive(false);

			CameraQueueObj queue_obj = new CameraQueueObj();
			queue_obj.m_camera = trans;
			queue_obj.m_layer = layer;
			m_free_list.Add(queue_obj);
		}
	}

	public Camera GetUICamera()
	{
		return m_ui_camera;
	}

	/*
	 * 获取渲染trans的相机
	 * is_window   :true为窗口申请相机，depth为0时排在已打开窗口之上
	 * 否则返回trans所在窗口的相机(不在窗口里时为UI主相机)
	 * */
	public CameraQueueObj GetCamera(Transform trans, bool is_window = false, int depth = 0)
	{
		// A non-window request gets the entry of the nearest enclosing window. Otherwise it gets a
		// new entry describing the main UI camera, which is not stored in any list.
		if (!is_window)
		{
			CameraQueueObj window_obj = GetWindowCamera(trans);
			if (window_obj != null)
			{
				return window_obj;
			}
			// 不在窗口里的由UI主相机渲染
			CameraQueueObj ui_obj = new CameraQueueObj();
			ui_obj.m_camera = m_ui_camera == null ? null : m_ui_camera.transform;
			ui_obj.m_layer = trans.gameObject.layer;
			ui_obj.m_camera_depth = m_ui_camera == null ? 0 : (int)m_ui_camera.depth;
			ui_obj.m_use_tran = trans;
			return ui_obj;
		}

		CameraQueueObj obj = null;
		if (m_free_list.Count > 0)
		{
			obj = m_free_list[0];
			m_free_list.RemoveAt(0);
		}
		else if (m_use_list.Count == 0)
		{
			Debuger.LogError("[UICameraManeger] not init, no camera for: " + trans.name);
			return null;
		}
		else
		{
			// 层用完时与最早的窗口共用
			obj = new CameraQueueObj();
			obj.m_camera = m_use_list[0].m_camera;
			obj.m_layer = m_use_list[0].m_layer;
		}

		// Example: with m_max_depth at 20, a depth of 0 becomes 30.
		if (depth <= 0)
		{
			depth = m_max_depth + WINDOW_DEPTH;
		}
		// An explicit depth below the current maximum leaves the maximum alone.
		if (depth > m_max_depth && depth < Const.LAYER_BASIC)
		{
			m_max_depth = depth;
		}
		obj.m_camera_depth = depth;
		obj.m_use_tran = trans;
		m_use_list.Add(obj);

		obj.m_camera.gameObject.SetActive(true);
		obj.m_camera.GetComponent<Camera>().depth = depth;
		return obj;
	}

	/*
	 * 归还窗口相机
	 * consider_active  :窗口仍显示时保留其深度
	 * */
	public void ReturnWindowCamera(CameraQueueObj obj, bool consider_active)
	{
		if (obj == null || !m_use_list.Contains(obj))
		{
			return;
		}
		// Read before the entry is removed. When consider_active is set and the window is still
		// shown, the maximum depth is left as it is.
		bool keep_depth = consider_active && obj.m_use_tran != null && obj.m_use_tran.gameObject.activeInHierarchy;
		m_use_list.Remove(obj);
		bool shared = false;
		// If another entry still uses this camera, the camera stays on. The returned entry then
		// does not go back to the free list.
		for (int i = 0; i < m_use_list.Count; i++)
		{
			if (m_use_list[i].m_camera == obj.m_camera)
			{
				shared = true;
			}
		}
		if (!shared)
		{
			obj.m_camera.gameObject.SetActive(false);
			obj.m_use_tran = null;
			m_free_list.Add(obj);
		}

		if (!keep_depth)
		{
			// Example: with windows at 10, 20 and 30, returning the one at 30 drops the maximum to
			// 20, so the next window gets 30 again.
			ResetMaxDepth();
		}
	}

	void ResetMaxDepth()
	{
		m_max_depth = 0;
		for (int i = 0; i < m_use_list.Count; i++)
		{
			if (m_use_list[i].m_camera_depth > m_max_depth && m_use_list[i].m_camera_depth < Const.LAYER_BASIC)
			{
				m_max_depth = m_use_list[i].m_camera_depth;
			}
		}
	}

	CameraQueueObj GetWindowCamera(Transform trans)
	{
		while (trans != null)
		{
			// Checks every entry, newest first, at one level before moving to the parent. The
			// nearest registered ancestor wins, so a scroll area beats its window.
			for (int i = m_use_list.Count - 1; i >= 0; i--)
			{
				if (m_use_list[i].m_use_tran == trans)
				{
					return m_use_list[i];
				}
			}
			trans = trans.parent;
		}
		return null;
	}

	/*
	 * 渲染trans的UI相机
	 * */
	public Camera GetUICameraByTrans(Transform trans)
	{
		CameraQueueObj obj = GetWindowCamera(trans);
		if (obj == null)
		{
			return m_ui_camera;
		}
		return obj.m_camera.GetComponent<Camera>();
	}

	public Camera GetUICameraByWindow(string window_name)
	{
		// Matches on the GameObject name, newest entry first. Returns null when no used entry has
		// that name.
		for (int i = m_use_list.Count - 1; i >= 0; i--)
		{
			if (m_use_list[i].m_use_tran != null && m_use_list[i].m_use_tran.name == window_name)
			{
				return m_use_list[i].m_camera.GetComponent<Camera>();
			}
		}
		return null;
	}

	/*
	 * 窗口里的滚动区域用独立相机渲染
	 * camera_trans    :滚动区域的相机节点
	 * */
	public CameraQueueObj HandleSpeicialCamera(Transform camera_trans, ScrollInfo info)
	{
		List<ScrollInfo> info_list = new List<ScrollInfo>();
		info_list.Add(info);
		return HandleSpeicialCamera(camera_trans, info_list);
	}

	public CameraQueueObj HandleSpeicialCamera(Transform camera_trans, List<ScrollInfo> info_list)
	{
		CameraQueueObj window_obj = GetWindowCamera(camera_trans);
		// Example: inside a window at depth 30, the area gets 31. That raises m_max_depth to 31,
		// so the next window gets 41.
		int depth = window_obj != null ? window_obj.m_camera_depth + 1 : m_max_depth + 1;
		CameraQueueObj obj = GetCamera(camera_trans, true, depth);
		obj.m_use_tran = camera_trans;
		// The pooled camera only lends its layer, because the scroll area draws with its own
		// camera. The pooled camera is switched off unless another entry shares it.
		if (!m_use_list.Exists(o => o != obj && o.m_camera == obj.m_camera))
		{
			obj.m_camera.gameObject.SetActive(false);
		}

		Camera camera = camera_trans.GetComponent<Camera>();
		if (camera != null)
		{
			// The area's own camera now draws only the lent layer, just above its window.
			camera.cullingMask = 1 << obj.m_layer;
			camera.depth = depth;
		}
		Util.SetLayer(camera_trans.gameObject, obj.m_layer);
		for (int i = 0; info_list != null && i < info_list.Count; i++)
		{
			if (info_list[i] != null && info_list[i].m_trans != null)
			{
				Util.SetLayer(info_list[i].m_trans.gameObject, obj.m_layer);
			}
		}
		return obj;
	}

	public void ReturnSpecialCamera(CameraQueueObj obj, ScrollInfo info)
	{
		List<ScrollInfo> info_list = new List<ScrollInfo>();
		info_list.Add(info);
		ReturnSpecialCamera(obj, info_list);
	}

	public void ReturnSpecialCamera(CameraQueueObj obj, List<ScrollInfo> info_list)
	{
		// ReturnWindowCamera nulls m_use_tran on an unshared entry, so a second return of the same
		// entry stops here.
		if (obj == null || obj.m_use_tran == null)
		{
			return;
		}
		Transform camera_trans = obj.m_use_tran;
		// consider_active is false, so the maximum depth is always recomputed.
		ReturnWindowCamera(obj, false);

		// The search starts at the parent because the camera node is no longer in the used list.
		// With no window found, the node's current layer is used.
		CameraQueueObj window_obj = GetWindowCamera(camera_trans.parent);
		int layer = window_obj != null ? window_obj.m_layer : camera_trans.gameObject.layer;
		for (int i = 0; info_list != null && i < info_list.Count; i++)
		{
			ScrollInfo info = info_list[i];
			if (info != null && info.m_trans != null)
			{
				Util.SetLayer(info.m_trans.gameObject, layer);
				Vector3 pos = info.m_trans.localPosition;
				// Only x is restored. y and z keep any scrolling already done.
				info.m_trans.localPosition = new Vector3(info.m_parent_x_offset, pos.y, pos.z);
			}
		}
	}

	/*
	 * 归还窗口里所有滚动区域的相机
	 * */
	public void ReturnWindowScrollCamera(Transform window)
	{
		// Walks backwards because ReturnWindowCamera removes entries from m_use_list. Unity's
		// IsChildOf is true for the window itself, which is why the window is excluded by the
		// separate check.
		for (int i = m_use_list.Count - 1; i >= 0; i--)
		{
			Transform use_tran = m_use_list[i].m_use_tran;
			if (use_tran != null && use_tran != window && use_tran.IsChildOf(window))
			{
				ReturnWindowCamera(m_use_list[i], false);
			}
		}
	}

	/*
	 * 拖动相机及其列表放到窗口相机的层上，深度在窗口之上
	 * */
	public static void SetUILayerDepth(Transform root, GameObject drag_camera, CameraQueueObj obj)
	{
		if (obj == null)
		{
			return;
		}
		if (root != null)
		{
			Util.SetLayer(root.gameObject, obj.m_layer);
		}
		if (drag_camera != null)
		{
			drag_camera.layer = obj.m_layer;
			Camera camera = drag_camera.GetComponent<Camera>();
			if (camera != null)
			{
				camera.cullingMask = 1 << obj.m_layer;
				// The drag camera draws one depth above the window's camera, on the same layer.
				camera.depth = obj.m_camera_depth + 1;
			}
		}
	}
}
