// Stand-in for NGUI: NGUITools (activation, look-ups in parents, cameras for a layer, colliders sized to
// widgets, random numbers) and NGUIMath (widget bounds relative to a transform or in world space).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// A random integer between min and max, both included.
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	/// Activate or deactivate the object. Activating an object whose children are all inactive activates
	/// them too, recursively (objects laid out under the old nested active scheme), as NGUI does.
	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else SetActiveSelf(go, false);
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		SetActiveSelf(t.gameObject, true);
		if (!compatibilityMode) return;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			Activate(t.GetChild(i), true);
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T[] comps = t.GetComponents<T>();
			if (comps.Length > 0) return comps[0];
		}
		return null;
	}

	/// The camera that draws the given layer: a UI camera first, then any camera.
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < UICamera.list.size; ++i)
		{
			UICamera uc = UICamera.list.buffer[i];
			if (uc == null) continue;
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & layerMask) != 0) return main;
		Camera[] cameras = Object.FindObjectsOfType<Camera>();
		for (int i = 0; i < cameras.Length; ++i)
		{
			Camera cam = cameras[i];
			if (cam != null && cam.enabled && (cam.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}

	/// Size the object's box collider to its widget (or to the bounds of the widgets under it).
	public static void UpdateWidgetCollider(GameObject go) { UpdateWidgetCollider(go, false); }

	/// <summary>
	/// Only a 3D BoxCollider is sized here; NGUI's version also sizes a BoxCollider2D.
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go, bool considerInactive)
	{
		if (go == null) return;
		BoxCollider[] boxes = go.GetComponents<BoxCollider>();
		if (boxes.Length == 0) return;
		BoxCollider box = boxes[0];
		UIWidget[] ws = go.GetComponents<UIWidget>();
		if (ws.Length > 0)
		{
			UIWidget w = ws[0];
			Vector3 c = w.localCenter;
			box.center = new Vector3(c.x, c.y, box.center.z);
			box.size = new Vector3(w.width, w.height, 0f);
		}
		else
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, considerInactive);
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, 0f);
		}
	}
}

public static class NGUIMath
{
	static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }

	static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }

	/// Bounds of the widgets under trans, in trans's own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return CalculateRelativeWidgetBounds(relativeTo, content, false);
	}

	/// Bounds of the widgets under content, in relativeTo's space; empty at the origin if there are none.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool isSet = false;
		Vector3 vMin = Vector3.zero;
		Vector3 vMax = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !NGUITools.GetActive(w)) continue;
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corners[j]);
				if (!isSet)
				{
					isSet = true;
					vMin = v;
					vMax = v;
				}
				else
				{
					vMin = Min(vMin, v);
					vMax = Max(vMax, v);
				}
			}
		}
		if (!isSet) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// Bounds of the active widgets under trans, in world space.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool isSet = false;
		Vector3 vMin = Vector3.zero;
		Vector3 vMax = Vector3.zero;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!NGUITools.GetActive(w)) continue;
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				if (!isSet)
				{
					isSet = true;
					vMin = corners[j];
					vMax = corners[j];
				}
				else
				{
					vMin = Min(vMin, corners[j]);
					vMax = Max(vMax, corners[j]);
				}
			}
		}
		if (!isSet) return new Bounds(trans.position, Vector3.zero);
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// The share of the way a spring of the given strength covers in deltaTime (frame-rate independent).
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - (float)System.Math.Pow(1f - step, ms);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// The offset that moves the rectangle (minRect..maxRect) inside the area (minArea..maxArea); a rectangle
	/// larger than the area is moved so that it covers it.
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}
}
