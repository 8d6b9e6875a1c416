// Stand-in for Unity's engine: scene components kept as plain state (an orthographic Camera with its screen/world maths, colliders, renderers, Light, AudioSource), Physics (no hits), LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera (as NGUI's UI cameras are): orthographicSize is half the view height in world units.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity cameras are perspective unless set otherwise, but here the flag defaults to true
		/// and is never read: the screen and world conversions below always use orthographic maths.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 1f;
		public float nearClipPlane = -10f;
		public float depth;
		public int cullingMask = -1;
		/// <summary>The viewport rectangle, in 0..1 of the screen.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float m_aspect = -1f;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				var l = new List<Camera>();
				foreach (var g in GameObject.SceneObjects())
					if (g.activeInHierarchy && g.m_tag == "MainCamera")
						foreach (var c in g.m_components) if (c is Camera cam && cam.enabled && !cam.m_destroyed) l.Add(cam);
				l.Sort((a, b) => a.depth.CompareTo(b.depth));
				return l.Count > 0 ? l[0] : null;
			}
		}

		Rect PixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float aspect { get => m_aspect > 0f ? m_aspect : (PixelRect.height > 0 ? PixelRect.width / PixelRect.height : 1f); set => m_aspect = value; }

		Vector3 WorldToViewportPoint(Vector3 position)
		{
			var t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float hw = orthographicSize * aspect, hh = orthographicSize;
			if (hw == 0f || hh == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(v.x / hw * 0.5f + 0.5f, v.y / hh * 0.5f + 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var t = transform;
			Vector3 v = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
			return t.position + t.rotation * v;
		}
		Vector3 ViewportToScreenPoint(Vector3 p) { var r = PixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		Vector3 ScreenToViewportPoint(Vector3 p) { var r = PixelRect; return new Vector3(r.width == 0 ? 0 : (p.x - r.x) / r.width, r.height == 0 ? 0 : (p.y - r.y) / r.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		/// <summary>The ray from the near plane through a screen point, along the camera's forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>World axis-aligned bounds (a point at the object's position for shapes that don't ship).</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>World axis-aligned bounds of the box: its corners through the transform.</summary>
		public override Bounds bounds
		{
			get
			{
				var t = transform;
				Vector3 h = size * 0.5f;
				var b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				return b;
			}
		}
	}
	/// <summary>
	/// Bounds stay a point at the object's position here, where Unity gives the box around the
	/// collider's mesh.
	/// </summary>
	public class MeshCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	/// <summary>No physics scene: rays hit nothing.</summary>
	public static class Physics
	{
		/// <summary>
		/// Always returns false with an empty hit, where Unity casts the ray against the scene's
		/// colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public struct LayerMask
	{
		int m_mask;
		public int value { get => m_mask; set => m_mask = value; }
		public static implicit operator int(LayerMask mask) => mask.m_mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_mask = intVal };
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_materials = new Material[0];
		// a renderer of a placeholder prefab has the material the real prefab's renderer holds
		public Material sharedMaterial { get { if (m_materials.Length == 0 && gameObject != null && gameObject.IsPlaceholder) m_materials = new[] { new Material() }; return m_materials.Length > 0 ? m_materials[0] : null; } set => m_materials = value == null ? new Material[0] : new[] { value }; }
		/// <summary>
		/// Unity hands back a copy of the shared material on first access, so edits don't reach
		/// other renderers; here the same instance as sharedMaterial comes back, and a new one is
		/// made only when the list is empty.
		/// </summary>
		public Material material { get { if (m_materials.Length == 0) m_materials = new[] { new Material() }; return m_materials[0]; } set => sharedMaterial = value; }
		public Material[] materials { get => (Material[])m_materials.Clone(); set => m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		public int sortingOrder;
		public int sortingLayerID;
		/// <summary>World bounds: a point at the object's position (meshes don't ship).</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		/// <summary>The sprite's size through the object's scale, centred on its position.</summary>
		public override Bounds bounds { get { var s = sprite != null ? sprite.bounds.size : Vector3.zero; return new Bounds(transform.position, Vector3.Scale(s, transform.lossyScale)); } }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public int cullingMask = -1;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	/// <summary>Plays nothing; keeps its state. A clip "plays" for its length (forever when looping).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float time;
		bool m_playing;
		float m_started;
		public bool isPlaying => m_playing && (loop || clip == null || Time.time - m_started < clip.length);
		public void Play() { m_playing = clip != null; m_started = Time.time; time = 0f; }
		public void Stop() { m_playing = false; }
		/// <summary>
		/// Unity's Pause keeps the playback position for UnPause; here it is the same as Stop.
		/// </summary>
		public void Pause() { m_playing = false; }
	}
}
