// Stand-in for Unity's engine: Object (names, null semantics of destroyed objects, Destroy, Instantiate as a deep copy), Component, Behaviour.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int s_next_id;
		[NonSerialized] internal int m_instance_id = System.Threading.Interlocked.Increment(ref s_next_id);
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name = "";

		public virtual string name { get => m_name; set => m_name = value ?? ""; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => m_instance_id;
		public override bool Equals(object other) => other is Object o ? this == o : (other == null && m_destroyed);

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
		public static implicit operator bool(Object exists) => !IsNull(exists);
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn && yn) return true;
			if (xn || yn) return false;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);

		// ---- destruction ----
		/// <summary>Destroys at the end of the current frame (or after t seconds), as Unity does.</summary>
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so any object is destroyed, while Unity
		/// refuses to destroy an asset unless the flag is true and logs an error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.DestroyComponentNow();
			else obj.m_destroyed = true;
		}
		/// <summary>
		/// This does nothing in this stub, while Unity marks the root object to survive the next
		/// scene load.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		// ---- look-ups ----
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.m_components) if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { var a = FindObjectsOfType(typeof(T)); var r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)a[i]; return r; }

		// ---- Instantiate ----
		public static Object Instantiate(Object original) => CloneObject(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => CloneObject(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => CloneObject(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => CloneObject(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => CloneObject(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)CloneObject(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)CloneObject(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)CloneObject(original, parent, true, position, rotation);

		static Object CloneObject(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// An object that is neither a GameObject nor a component gets only a
				// member-by-member copy in this stub, so its reference fields point at the same
				// objects as the original's; Unity copies the serialized state into the new
				// object.
				var copy = (Object)original.MemberwiseClone();
				copy.m_instance_id = System.Threading.Interlocked.Increment(ref s_next_id);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyHierarchy(src, map);
			clone.m_is_asset = true; // no callbacks until the copy is complete
			clone.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component oc && !(oc is Transform)) Instantiation.CopyFields(oc, (Component)pair.Value, map);
			Transform st = src.transform, ct = clone.transform;
			if (parent != null)
			{
				ct.SetParentRaw(parent);
				if (worldSpace && !position.HasValue) { ct.position = st.position; ct.rotation = st.rotation; }
			}
			else if (st.parent != null)
			{
				ct.localPosition = st.position; ct.localRotation = st.rotation; ct.localScale = st.lossyScale;
			}
			if (position.HasValue) ct.position = position.Value;
			if (rotation.HasValue) ct.rotation = rotation.Value;
			clone.m_is_asset = false;
			GameObject.SyncTree(ct);
			if (original is Component c) return map[c];
			return clone;
		}

		static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.m_is_asset = true;
			map[src] = go;
			map[src.transform] = go.transform;
			go.m_active_self = src.m_active_self;
			go.m_tag = src.m_tag;
			go.m_layer = src.m_layer;
			go.m_placeholder = src.m_placeholder;
			go.m_laid_out = src.m_laid_out;
			Transform st = src.transform, t = go.transform;
			t.m_local_position = st.m_local_position; t.m_local_rotation = st.m_local_rotation; t.m_local_scale = st.m_local_scale;
			t.m_euler_hint = st.m_euler_hint; t.m_has_euler_hint = st.m_has_euler_hint;
			foreach (var c in src.m_components.ToArray())
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = go.CreateComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				map[c] = nc;
			}
			foreach (var child in st.m_children.ToArray())
			{
				if (child.m_destroyed) continue;
				var cg = CopyHierarchy(child.gameObject, map);
				cg.m_is_asset = false;
				cg.transform.SetParentRaw(t);
			}
			return go;
		}
	}

	/// <summary>Copies a component's serialized state onto its clone, re-pointing references inside the copied hierarchy.</summary>
	static class Instantiation
	{
		static readonly object Keep = new object();
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_stub_assembly = typeof(Object).Assembly;

		static FieldInfo[] FieldsOf(Type type)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue(type, out var r)) return r;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					bool engine_rules = t.Assembly == s_stub_assembly; // stand-ins: every field; the game's scripts: Unity's serialization rules
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (!engine_rules && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						list.Add(f);
					}
				}
				r = list.ToArray();
				s_fields[type] = r;
				return r;
			}
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in FieldsOf(src.GetType()))
			{
				object v;
				try { v = CloneValue(f.GetValue(src), map, 0); } catch { continue; }
				if (ReferenceEquals(v, Keep)) continue;
				try { f.SetValue(dst, v); } catch { }
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 8) return Keep;
			if (v is Array arr)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { var e = CloneValue(arr.GetValue(i), map, depth + 1); na.SetValue(ReferenceEquals(e, Keep) ? arr.GetValue(i) : e, i); }
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var src = (IList)v; var nl = (IList)Activator.CreateInstance(t);
				foreach (var item in src) { var e = CloneValue(item, map, depth + 1); nl.Add(ReferenceEquals(e, Keep) ? item : e); }
				return nl;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !(v is IEnumerable) && t.Assembly != typeof(object).Assembly)
			{
				var copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var fv = f.GetValue(v);
						var e = CloneValue(fv, map, depth + 1);
						f.SetValue(copy, ReferenceEquals(e, Keep) ? fv : e);
					}
				return copy;
			}
			return Keep;
		}
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_constructing_for;
		[NonSerialized] internal GameObject m_game_object;

		public Component() { m_game_object = s_constructing_for; }

		public GameObject gameObject => m_game_object;
		public Transform transform => m_game_object?.transform;
		public override string name { get => m_game_object != null ? m_game_object.name : base.name; set { if (m_game_object != null) m_game_object.name = value; else base.name = value; } }
		public string tag { get => m_game_object?.tag; set { if (m_game_object != null) m_game_object.tag = value; } }

		public T GetComponent<T>() => m_game_object != null ? m_game_object.GetComponent<T>() : default(T);
		public Component GetComponent(Type type) => m_game_object?.GetComponent(type);
		public Component GetComponent(string type) => m_game_object?.GetComponent(type);
		public T[] GetComponents<T>() => m_game_object != null ? m_game_object.GetComponents<T>() : new T[0];
		public Component[] GetComponents(Type type) => m_game_object != null ? m_game_object.GetComponents(type) : new Component[0];
		public T GetComponentInChildren<T>() => m_game_object != null ? m_game_object.GetComponentInChildren<T>() : default(T);
		public T GetComponentInChildren<T>(bool includeInactive) => m_game_object != null ? m_game_object.GetComponentInChildren<T>(includeInactive) : default(T);
		public Component GetComponentInChildren(Type type) => m_game_object?.GetComponentInChildren(type);
		public Component GetComponentInChildren(Type type, bool includeInactive) => m_game_object?.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_game_object != null ? m_game_object.GetComponentsInChildren<T>() : new T[0];
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_game_object != null ? m_game_object.GetComponentsInChildren<T>(includeInactive) : new T[0];
		public Component[] GetComponentsInChildren(Type type) => m_game_object != null ? m_game_object.GetComponentsInChildren(type) : new Component[0];
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_game_object != null ? m_game_object.GetComponentsInChildren(type, includeInactive) : new Component[0];
		public T GetComponentInParent<T>() => m_game_object != null ? m_game_object.GetComponentInParent<T>() : default(T);
		public Component GetComponentInParent(Type type) => m_game_object?.GetComponentInParent(type);

		public void SendMessage(string methodName) => m_game_object?.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => m_game_object?.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => m_game_object?.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_game_object?.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName) => m_game_object?.SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => m_game_object?.SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => m_game_object?.SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => m_game_object?.SendMessageUpwards(methodName, value, options);
		public void BroadcastMessage(string methodName) => m_game_object?.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => m_game_object?.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_game_object?.BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_game_object?.BroadcastMessage(methodName, parameter, options);

		internal virtual void DestroyComponentNow()
		{
			if (m_destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, while Unity refuses it
			// and logs an error that asks for Destroy on the GameObject instead.
			if (this is Transform) { m_game_object?.DestroyNow(); return; }
			if (this is MonoBehaviour mb) mb.OnDestroyed();
			m_destroyed = true;
			m_game_object?.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) mb.Sync(); }
		}
		public bool isActiveAndEnabled => m_enabled && m_game_object != null && m_game_object.activeInHierarchy;
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
