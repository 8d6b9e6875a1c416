// Stand-in for NGUI: UICamera, the event system on a UI camera. There are no touches to raycast; instead
// UICamera.Click(go) does to an object what a tap on it does in NGUI: the object (active, with an enabled
// collider if it has any) gets OnPress(true), OnPress(false) and OnClick by SendMessage, so UIEventListener's
// onClick, UIButton.onClick, the game's OnClick handlers and UIDragCamera all run. Setting selectedObject
// sends OnSelect(false) / OnSelect(true) (UIInput focus, UIEventListener.onSelect).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// The touch being processed (a simulated click); null outside of one.
	public class MouseOrTouch
	{
		public GameObject current;
		public GameObject pressed;
		public int clickCount = 0;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static GameObject hoveredObject;

	static Camera s_current_camera;
	static GameObject s_selected;

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null && gameObject != null)
			{
				Camera[] cams = GetComponents<Camera>();
				mCam = cams.Length > 0 ? cams[0] : null;
			}
			return mCam;
		}
	}

	/// The camera of the last event (a simulated click), or else the first UI camera.
	public static Camera currentCamera
	{
		get
		{
			// Falls back to the first active UI camera when no event has set one; NGUI's
			// currentCamera is a plain static field that stays null until an event sets it.
			if (s_current_camera != null) return s_current_camera;
			for (int i = 0; i < list.size; ++i)
			{
				UICamera uc = list.buffer[i];
				if (uc != null && uc.enabled && uc.gameObject.activeInHierarchy && uc.cachedCamera != null) return uc.cachedCamera;
			}
			return null;
		}
		set { s_current_camera = value; }
	}

	/// The UI camera that draws the given layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < list.size; ++i)
		{
			UICamera uc = list.buffer[i];
			if (uc == null) continue;
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & layerMask) != 0) return uc;
		}
		return null;
	}

	/// The object that has the keyboard focus (an input). Changing it sends OnSelect(false) to the old one
	/// and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return s_selected; }
		set
		{
			if (s_selected == value) return;
			GameObject old = s_selected;
			s_selected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null && s_selected == value) Notify(value, "OnSelect", true);
		}
	}

	/// Send a message to the object's scripts if the object is active.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		// Unlike NGUI's Notify, this one does not also forward the message to a generic event
		// handler.
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// Click the object as a tap on it would: false (and nothing sent) if the object is missing, inactive, or
	/// all its colliders are disabled.
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider[] cols = go.GetComponents<Collider>();
		if (cols.Length > 0)
		{
			bool any = false;
			foreach (Collider c in cols) if (c != null && c.enabled) any = true;
			if (!any) return false;
		}

		UICamera uc = FindCameraForLayer(go.layer);
		if (uc != null && uc.cachedCamera != null) s_current_camera = uc.cachedCamera;

		MouseOrTouch before = currentTouch;
		currentTouch = new MouseOrTouch();
		currentTouch.current = go;
		currentTouch.pressed = go;
		currentTouch.clickCount = 1;
		currentTouchID = -1;
		hoveredObject = go;
		try
		{
			Notify(go, "OnPress", true);
			Notify(go, "OnPress", false);
			Notify(go, "OnClick", null);
		}
		finally
		{
			currentTouch = before;
			currentTouchID = -100;
		}
		return true;
	}

	public static bool Click(Component target) { return target != null && Click(target.gameObject); }

	/// Order the UI cameras by depth, the one drawn last first (as NGUI handles events).
	public static void ReSortCamera()
	{
		list.Sort(CompareFunc);
	}

	static int CompareFunc(UICamera a, UICamera b)
	{
		float da = (a != null && a.cachedCamera != null) ? a.cachedCamera.depth : 0f;
		float db = (b != null && b.cachedCamera != null) ? b.cachedCamera.depth : 0f;
		if (da < db) return 1;
		if (da > db) return -1;
		return 0;
	}

	void Awake()
	{
		if (!list.Contains(this)) list.Add(this);
		ReSortCamera();
	}

	void OnDestroy()
	{
		list.Remove(this);
		if (s_current_camera != null && s_current_camera == mCam) s_current_camera = null;
	}
}
