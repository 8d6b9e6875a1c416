// Stand-in for NGUI: UIRect and UIWidget, the base of every drawn UI element. A widget keeps its state
// (color, alpha, size, depth, pivot) and knows its rectangle in its own and in world space; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); }
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	/// Changing the pivot keeps the widget's rectangle where it is on screen, as NGUI does.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector2 before = pivotOffset;
			mPivot = value;
			Vector2 after = pivotOffset;
			Transform t = transform;
			Vector3 pos = t.localPosition;
			Vector3 scale = t.localScale;
			pos.x += (after.x - before.x) * mWidth * scale.x;
			pos.y += (after.y - before.y) * mHeight * scale.y;
			t.localPosition = pos;
		}
	}

	/// The pivot as a fraction of the size: (0,0) is the bottom left corner, (1,1) the top right.
	public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }

	public static Vector2 GetPivotOffset(Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) v.x = 0.5f;
		else if (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) v.x = 1f;
		if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) v.y = 0.5f;
		else if (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) v.y = 1f;
		return v;
	}

	public Vector2 localSize { get { return new Vector2(width, height); } }

	public Vector3 localCenter
	{
		get
		{
			Vector2 po = pivotOffset;
			return new Vector3((0.5f - po.x) * width, (0.5f - po.y) * height, 0f);
		}
	}

	/// Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width;
			float y0 = -po.y * height;
			float x1 = x0 + width;
			float y1 = y0 + height;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}

	public virtual Vector4 border
	{
		get { return Vector4.zero; }
		set { }
	}

	/// Place the widget's rectangle at (x, y) (its bottom-left corner in the parent's space) with the given size.
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;
		int w = Mathf.RoundToInt(width);
		int h = Mathf.RoundToInt(height);
		float fx = x + po.x * w;
		float fy = y + po.y * h;
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = fx;
		pos.y = fy;
		t.localPosition = pos;
		this.width = w;
		this.height = h;
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
}
