// Stand-in for NGUI: UIDraggableCamera (a camera over a list that is dragged within the bounds of the list's
// widgets), UIDragCamera (on the list's items: passes presses and drags to it) and UIViewport (the screen
// area between two corner objects that the camera draws into). The camera sees an area the size of its
// viewport's corners around its own position; ConstrainToBounds keeps that area over the content.
using System;
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	/// Which axes drag: (1, 0) horizontal, (0, 1) vertical.
	public Vector2 scale = Vector2.one;
	/// The game's additions: told of presses and releases, and of drags.
	public Action<bool> onPress;
	public Action onDrag;

	Bounds mBounds;
	bool mPressed = false;

	/// Between a press and its release.
	public bool IsDraging { get { return mPressed; } }

	/// Measure the content (the widgets under rootForBounds, world space).
	public Bounds CalculateBounds()
	{
		mBounds = rootForBounds != null ? NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds) : new Bounds(Vector3.zero, Vector3.zero);
		return mBounds;
	}

	/// The area the camera sees, world space.
	void GetViewArea(out Vector2 min, out Vector2 max)
	{
		Vector3 c = transform.position;
		Vector2 half = Vector2.zero;
		// NGUI takes this area from the camera's screen rect; here it is the first UIViewport's
		// corner span, or a bare point at the camera when there is none.
		UIViewport[] vps = GetComponents<UIViewport>();
		if (vps.Length > 0 && vps[0].topLeft != null && vps[0].bottomRight != null)
		{
			Vector3 tl = vps[0].topLeft.position;
			Vector3 br = vps[0].bottomRight.position;
			half = new Vector2(Mathf.Abs(br.x - tl.x) * 0.5f, Mathf.Abs(tl.y - br.y) * 0.5f);
		}
		min = new Vector2(c.x - half.x, c.y - half.y);
		max = new Vector2(c.x + half.x, c.y + half.y);
	}

	/// How far the content must move (world space) to cover the camera's area; the camera moves the other way.
	public Vector3 CalculateConstrainOffset()
	{
		if (rootForBounds == null || rootForBounds.childCount == 0) return Vector3.zero;
		Vector2 minArea, maxArea;
		GetViewArea(out minArea, out maxArea);
		Vector2 off = NGUIMath.ConstrainRect(new Vector2(mBounds.min.x, mBounds.min.y), new Vector2(mBounds.max.x, mBounds.max.y), minArea, maxArea);
		if (scale.x == 0f) off.x = 0f;
		if (scale.y == 0f) off.y = 0f;
		return new Vector3(off.x, off.y, 0f);
	}

	/// The game's addition: the constrain offset in the camera's parent's space (how far the camera is
	/// dragged past the content: y < 0 past the bottom, y > 0 past the top).
	public Vector3 GetCameraOffset()
	{
		CalculateBounds();
		Vector3 off = CalculateConstrainOffset();
		Transform p = transform.parent;
		if (p == null) return off;
		return p.InverseTransformPoint(off) - p.InverseTransformPoint(Vector3.zero);
	}

	/// Move the camera so that it sees the content; at once, or eased with a SpringPosition.
	public bool ConstrainToBounds(bool immediate)
	{
		if (rootForBounds == null) return false;
		Vector3 offset = CalculateConstrainOffset();
		if (offset.sqrMagnitude <= 0f) return false;
		if (immediate)
		{
			transform.position -= offset;
		}
		else
		{
			SpringPosition sp = SpringPosition.Begin(gameObject, transform.position - offset, 13f);
			sp.worldSpace = true;
		}
		return true;
	}

	public void Press(bool isPressed)
	{
		if (rootForBounds != null)
		{
			mPressed = isPressed;
			if (isPressed)
			{
				CalculateBounds();
				foreach (SpringPosition sp in GetComponents<SpringPosition>()) sp.enabled = false;
			}
			else
			{
				// The camera always eases back here. NGUI does this only with its
				// momentum-and-spring drag effect, which this stub lacks.
				ConstrainToBounds(false);
			}
		}
		else mPressed = false;
		if (onPress != null) onPress(isPressed);
	}

	/// Drag by delta (virtual pixels of the list's space): the camera moves the other way on its axes.
	public void Drag(Vector2 delta)
	{
		// No momentum is kept, so the camera stops when the drag stops; NGUI's camera keeps
		// gliding after release.
		Vector3 offset = new Vector3(-delta.x * scale.x, -delta.y * scale.y, 0f);
		transform.localPosition += offset;
		if (onDrag != null) onDrag();
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Press(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

/// The screen area a draggable camera draws into, between two corner objects (the camera's view here is
/// read from them by UIDraggableCamera; nothing is drawn).
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
}
