// Stand-in for Unity's engine: GameObject (components, active flags, look-ups by name, messages by reflection) and the placeholder rules for prefabs with no file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		Transform m_transform;
		internal bool m_active_self = true;
		internal string m_tag = "Untagged";
		internal int m_layer;
		/// <summary>A prefab asset (Resources.Load) or a copy under construction: in no scene, its scripts don't run.</summary>
		internal bool m_is_asset;
		/// <summary>A stand-in for a prefab that has no file: it (and all under it) makes the children and components asked for.</summary>
		internal bool m_placeholder;
		/// <summary>A node a prefab's layout file describes: it holds the scripts listed there and no others.</summary>
		internal bool m_laid_out;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			lock (s_all) s_all.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal static List<GameObject> SceneObjects()
		{
			var r = new List<GameObject>();
			lock (s_all) foreach (var g in s_all) if (!g.m_destroyed && !g.transform.root.gameObject.m_is_asset) r.Add(g);
			return r;
		}
		internal static List<GameObject> AllObjects() { lock (s_all) return new List<GameObject>(s_all); }
		internal static void ForgetAll() { lock (s_all) s_all.Clear(); }

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
		public int layer { get => m_layer; set => m_layer = value; }
		public bool activeSelf => m_active_self;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					var g = t.m_game_object;
					if (!g.m_active_self) return false;
					if (t.m_parent == null && g.m_is_asset) return false;
				}
				return true;
			}
		}
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

		internal bool IsPlaceholder
		{
			get { if (m_laid_out) return false; for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_game_object.m_placeholder) return true; return false; }
		}

		public void SetActive(bool value)
		{
			if (m_active_self == value) return;
			m_active_self = value;
			SyncTree(m_transform);
		}
		/// <summary>Brings the scripts of a subtree in line with its active state (Awake/OnEnable/OnDisable), parents first.</summary>
		internal static void SyncTree(Transform root)
		{
			if (root == null) return;
			var nodes = new List<Transform>();
			nodes.Add(root);
			nodes.AddRange(root.Walk());
			foreach (var t in nodes)
			{
				var g = t.m_game_object;
				if (g == null || g.m_destroyed) continue;
				foreach (var c in g.m_components.ToArray())
					if (c is MonoBehaviour mb) mb.Sync();
			}
		}

		// ---- components ----
		internal Component CreateComponent(Type type)
		{
			var prev = Component.s_constructing_for;
			Component.s_constructing_for = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { Component.s_constructing_for = prev; }
			c.m_game_object = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType)
		{
			if (componentType == null) return null;
			if (componentType == typeof(Transform)) return m_transform;
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: can't add " + componentType.Name);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && !rt.IsAbstract && Find(rt) == null) AddComponent(rt);
			var c = CreateComponent(componentType);
			if (c is MonoBehaviour mb) mb.Sync();
			return c;
		}
		public Component AddComponent(string className) => AddComponent(TypeFinder.Find(className));

		Component Find(Type type)
		{
			foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		Component FindOrMake(Type type)
		{
			if (type == null) return null;
			var c = Find(type);
			// an abstract widget asked of a placeholder is made as the one the prefabs hold (NGUI's basic sprite is a UISprite)
			if (c == null && IsPlaceholder && type == typeof(UIBasicSprite)) type = typeof(UISprite);
			// never the game's RewardForm: it marks a reward icon, and the game adds it itself where it sets a reward; nor its
			// Form: it marks the part whose inputs a tap under it sends, which the prefab (or its layout) holds
			if (c == null && IsPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type.FullName != "RewardForm" && type.FullName != "Form")
			{
				c = AddComponent(type);
				// a sprite renderer of art that doesn't ship holds a blank sprite, as the art's prefab holds its sprite
				if (c is SpriteRenderer sr) sr.sprite = new Sprite();
			}
			return c;
		}

		public T GetComponent<T>() { var c = FindOrMake(typeof(T)); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponent(Type type) => FindOrMake(type);
		public Component GetComponent(string type) { var t = TypeFinder.Find(type); return t == null ? null : FindOrMake(t); }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_components) if (!c.m_destroyed && c is T t) results.Add(t); }
		public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }

		/// <summary>Active up the whole chain (a prefab asset counts as active here, so look-ups in prefabs work).</summary>
		internal bool ActiveChain { get { for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_game_object.m_active_self) return false; return true; } }

		IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
		{
			if (!includeInactive && !ActiveChain) yield break;
			yield return this;
			foreach (Transform t in m_transform.m_children.ToArray())
			{
				if (t.m_destroyed) continue;
				foreach (var g in t.m_game_object.SelfAndChildren(includeInactive)) yield return g;
			}
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			// as Unity does, the object asked is searched whatever its active flags; its children only if active (or asked)
			var own = Find(type); if (own != null) return own;
			foreach (var g in SelfAndChildren(includeInactive)) { var c = g.Find(type); if (c != null) return c; }
			// a placeholder has the widget the real prefab holds somewhere below: it is made on the object asked
			return IsPlaceholder && (includeInactive || ActiveChain) ? FindOrMake(type) : null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (var g in SelfAndChildren(includeInactive)) foreach (var c in g.m_components) if (!c.m_destroyed && c is T t) results.Add(t);
		}
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			foreach (var g in SelfAndChildren(includeInactive)) foreach (var c in g.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}
		public T GetComponentInParent<T>() { var c = GetComponentInParent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent) { var c = t.m_game_object.Find(type); if (c != null) return c; }
			// under a placeholder the widget asked is the placeholder prefab's own (made on its top)
			GameObject top = null;
			for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_game_object.m_placeholder) top = t.m_game_object;
			return top?.FindOrMake(type);
		}
		// ---- messages ----
		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = m_transform; t != null; t = t.m_parent) if (t.m_game_object.activeInHierarchy) any |= Messages.Send(t.m_game_object, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in SelfAndChildren(false)) any |= Messages.Send(g, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- scene look-ups ----
		/// <summary>An active scene object by name, or by a path "a/b/c" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var all = SceneObjects();
			if (name.IndexOf('/') >= 0)
			{
				bool from_root = name[0] == '/';
				string path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				foreach (var g in all)
				{
					if (from_root && g.transform.parent != null) continue;
					if (g.name != first || !g.activeInHierarchy) continue;
					if (cut < 0) return g;
					var t = g.transform.FindExisting(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var g in all) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		// ---- destruction ----
		internal void DestroyNow()
		{
			if (m_destroyed) return;
			m_active_self = false;
			SyncTree(m_transform); // OnDisable
			DestroyTree(m_transform);
			m_transform.DetachFromParent();
		}
		static void DestroyTree(Transform t)
		{
			foreach (var child in t.m_children.ToArray()) DestroyTree(child);
			var g = t.m_game_object;
			foreach (var c in g.m_components.ToArray())
			{
				if (c is MonoBehaviour mb) mb.OnDestroyed();
				c.m_destroyed = true;
			}
			g.m_destroyed = true;
			lock (s_all) s_all.Remove(g);
		}
	}

	/// <summary>Finds the game's and the stand-ins' types by their plain name across the loaded assemblies.</summary>
	internal static class TypeFinder
	{
		static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();
		internal static Type Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_cache)
			{
				if (s_cache.TryGetValue(name, out var t) && t != null) return t;
				t = null;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (asm.IsDynamic) continue;
					t = asm.GetType(name, false) ?? asm.GetType("UnityEngine." + name, false);
					if (t != null) break;
				}
				if (t != null) s_cache[name] = t;
				return t;
			}
		}
	}

	/// <summary>SendMessage by reflection: every script on the object with a method of that name (private too), with 0 or 1 argument;
	/// a method returning IEnumerator starts as a coroutine.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] MethodsOf(Type type, string name)
		{
			lock (s_methods)
			{
				if (s_methods.TryGetValue((type, name), out var r)) return r;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
							list.Add(m);
				r = list.ToArray();
				s_methods[(type, name)] = r;
				return r;
			}
		}

		/// <summary>The method a message with this value calls: one taking the value, else one taking nothing.</summary>
		internal static MethodInfo Pick(Type type, string name, object value, out bool with_arg)
		{
			MethodInfo none = null;
			foreach (var m in MethodsOf(type, name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 1)
				{
					var pt = ps[0].ParameterType;
					if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) { with_arg = true; return m; }
				}
				else if (none == null) none = m;
			}
			with_arg = false;
			return none;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (var c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
				var m = Pick(c.GetType(), name, value, out bool with_arg);
				if (m == null) continue;
				any = true;
				CallOrStart(mb, m, with_arg ? new[] { value } : null);
			}
			return any;
		}

		/// <summary>Calls a message method; one that returns an IEnumerator runs as a coroutine of its script named after it, as in Unity.</summary>
		internal static void CallOrStart(MonoBehaviour target, MethodInfo m, object[] args)
		{
			if (Call(target, m, args) is IEnumerator e && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) target.StartMessageRoutine(e, m.Name);
		}

		internal static object Call(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}
	}
}
