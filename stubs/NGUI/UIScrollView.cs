// Stand-in for NGUI: UIScrollView and SpringPanel. A scroll view moves its panel's object and moves the
// panel's clip offset the other way, so its content slides under a fixed clip region; it can restrict the
// content to the region (at once, or with a SpringPanel that eases it there frame by frame).
using UnityEngine;

/// <summary>
/// There is no dragging, momentum or scrollbar here: the content moves only through MoveRelative,
/// SetDragAmount, ResetPosition, RestrictWithinBounds and SpringPanel.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public OnDragNotification onDragFinished;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null && gameObject != null)
			{
				UIPanel[] ps = GetComponents<UIPanel>();
				mPanel = ps.Length > 0 ? ps[0] : null;
			}
			return mPanel;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	/// The bounds of the content, in the panel's space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// Move the content by relative (panel space): the object moves, the clip offset the other way.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// The offset that brings the content within the clip region (less its softness).
	Vector3 CalculateConstrainOffset()
	{
		UIPanel p = panel;
		if (p == null) return Vector3.zero;
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f) return Vector3.zero;
		Vector4 cr = p.finalClipRegion;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		if (p.clipping == UIPanel.Clipping.SoftClip)
		{
			minArea += p.clipSoftness;
			maxArea -= p.clipSoftness;
		}
		Vector2 off = NGUIMath.ConstrainRect(new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.max.y), minArea, maxArea);
		return new Vector3(off.x, off.y, 0f);
	}

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Vector3 constraint = CalculateConstrainOffset();
		if (!horizontal || !canMoveHorizontally) constraint.x = 0f;
		if (!vertical || !canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		// This stub has no drag effect setting, so any restrict that is not instant springs under
		// soft clipping; NGUI springs only with its momentum-and-spring effect.
		if (!instant && panel != null && panel.clipping == UIPanel.Clipping.SoftClip)
		{
			SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		}
		else
		{
			MoveRelative(constraint);
		}
		return true;
	}

	/// Show the part of the content at (x, y): 0 is the left / top edge, 1 the right / bottom edge.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		if (p.clipping == UIPanel.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x;
			right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y;
			top += p.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		// There are no scrollbars here, so updateScrollbars only decides whether the object moves;
		// NGUI also updates its scrollbars when it is true.
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}

		Vector2 co = p.clipOffset;
		Vector4 cr = p.baseClipRegion;
		if (canMoveHorizontally) co.x = ox - cr.x;
		if (canMoveVertically) co.y = oy - cr.y;
		p.clipOffset = co;
	}

	/// Back to the start: the content's pivot corner at the clip region's.
	public void ResetPosition()
	{
		Vector2 pv = UIWidget.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	public void DisableSpring()
	{
		if (gameObject == null) return;
		foreach (SpringPanel sp in GetComponents<SpringPanel>()) sp.enabled = false;
	}
}

/// Eases a panel's object to a target local position, moving its clip offset the other way.
public class SpringPanel : MonoBehaviour
{
	public static SpringPanel current;

	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;

	void Start()
	{
		UIPanel[] ps = GetComponents<UIPanel>();
		mPanel = ps.Length > 0 ? ps[0] : null;
	}

	void Update() { AdvanceTowardsPosition(); }

	void AdvanceTowardsPosition()
	{
		float delta = Time.unscaledDeltaTime;
		bool trigger = false;
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);

		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		transform.localPosition = after;

		Vector3 offset = after - before;
		if (mPanel == null)
		{
			UIPanel[] ps = GetComponents<UIPanel>();
			mPanel = ps.Length > 0 ? ps[0] : null;
		}
		if (mPanel != null)
		{
			Vector2 cr = mPanel.clipOffset;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipOffset = cr;
		}

		if (trigger && onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = null;
		SpringPanel[] sps = go.GetComponents<SpringPanel>();
		sp = sps.Length > 0 ? sps[0] : go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
