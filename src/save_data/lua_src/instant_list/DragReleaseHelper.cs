/*
 * Init hands OnPress to the drag camera, replacing its onPress. From then on, Update watches the
 * camera's vertical offset while the list is pressed and fires the over callback at most once per
 * press. On release, OnPress fires the release callback if that point was reached or the offset is
 * past it now.
 */
using UnityEngine;

/*
 * 列表底部“松手加载”：拖过底部 distance 时回调 over_callback（提示可松手），松手时回调 release_callback
 * 挂在列表底部的附加项上（InstantianObjList.SetDragReleaseBottom）
 * */
public class DragReleaseHelper : MonoBehaviour
{
	UIDraggableCamera m_drag_camera;
	Callback m_release_callback;
	Callback m_over_callback;
	int m_distance = 50;
	bool m_is_press = false;
	bool m_is_over = false;

	public void Init(UIDraggableCamera drag_camera, Callback release_callback, Callback over_callback, int distance = 50)
	{
		m_drag_camera = drag_camera;
		m_release_callback = release_callback;
		m_over_callback = over_callback;
		m_distance = distance;
		m_is_press = false;
		m_is_over = false;
		if (m_drag_camera != null)
			m_drag_camera.onPress = OnPress;
	}

	bool IsOverBottom()
	{
		// With distance 50 and an offset y of -60, -60 + 50 = -10 < 0, so the list is past the
		// bottom.
		return m_drag_camera != null && m_drag_camera.GetCameraOffset().y + m_distance < 0;
	}

	void OnPress(bool press)
	{
		m_is_press = press;
		if (press)
			return;
		bool over = m_is_over || IsOverBottom();
		m_is_over = false;
		if (over && m_release_callback != null)
			m_release_callback();
	}

	void Update()
	{
		if (!m_is_press || m_is_over)
			return;
		if (IsOverBottom())
		{
			m_is_over = true;
			if (m_over_callback != null)
				m_over_callback();
		}
	}
}
