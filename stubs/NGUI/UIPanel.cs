// Stand-in for NGUI: UIPanel, the container that draws the widgets under it. It keeps its alpha, depth and
// clipping: the clip region (baseClipRegion: center x, y and size z, w) moved by clipOffset gives the
// finalClipRegion, the area it shows; without clipping that is the whole virtual screen.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	float mAlpha = 1f;
	int mDepth = 0;
	Clipping mClipping = Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipOffset = Vector2.zero;
	Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// The area shown, in the panel's space: center x, y, width, height.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	/// The size of the area shown: the clip region's, or the virtual screen's without clipping.
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot root = gameObject != null ? NGUITools.FindInParents<UIRoot>(gameObject) : null;
		float sw = Screen.width;
		float sh = Screen.height;
		if (root != null && sh > 0f)
		{
			float h = root.activeHeight;
			return new Vector2(h * sw / sh, h);
		}
		return new Vector2(sw, sh);
	}

	/// The widgets this panel draws: those under it that no nearer panel draws.
	public List<UIWidget> widgets
	{
		// A new list is built from the hierarchy on each get, so changing it changes nothing;
		// NGUI's panel returns the list its widgets register in.
		get
		{
			List<UIWidget> result = new List<UIWidget>();
			if (gameObject == null) return result;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				if (UIPanel.Find(w.transform) == this) result.Add(w);
			}
			return result;
		}
	}

	/// The panel a transform is drawn by: the nearest one on it or above it.
	public static UIPanel Find(Transform trans)
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel[] ps = t.GetComponents<UIPanel>();
			if (ps.Length > 0) return ps[0];
		}
		return null;
	}

	/// Rebuild what the panel draws. Nothing is drawn here and widgets update their state at once, so
	/// there is nothing to rebuild.
	public void Refresh() { }
}
