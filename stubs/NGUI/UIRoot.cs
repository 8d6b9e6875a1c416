// Stand-in for NGUI: UIRoot, the root of a UI hierarchy, laid out for a virtual screen of manualWidth x
// manualHeight (the game's portrait 750 x 1334), fitted to the screen: activeHeight is the virtual screen's
// height, more than manualHeight on a narrower screen. The root scales its object so that one unit is one
// virtual pixel for a UI camera of orthographic size 1 (2 / activeHeight).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 750;
	public int manualHeight = 1334;
	public bool fitWidth = true;
	public bool fitHeight = true;

	/// <summary>
	/// The height is always worked out as NGUI's Constrained scaling style does; there is no
	/// Flexible style and no minimum or maximum height here.
	/// </summary>
	public int activeHeight
	{
		get
		{
			float sw = Screen.width;
			float sh = Screen.height;
			if (sw <= 0f || sh <= 0f) return manualHeight;
			float screenAspect = sw / sh;
			float manualAspect = (float)manualWidth / manualHeight;
			if (fitWidth && (!fitHeight || screenAspect < manualAspect)) return Mathf.RoundToInt(manualWidth / screenAspect);
			return manualHeight;
		}
	}

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		int h = activeHeight;
		if (h <= 0) return;
		float size = 2f / h;
		if (transform.localScale != new Vector3(size, size, size)) transform.localScale = new Vector3(size, size, size);
	}
}
