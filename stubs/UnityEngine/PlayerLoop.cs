// Stand-in for Unity's engine: the player loop. The player program and the tests drive it frame by frame; Time advances by a fixed step a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unity's frame loop. Each <see cref="RunFrame"/>: Time advances by <see cref="FrameStep"/> (times Time.timeScale for Time.time),
	/// then Start (scripts not started yet), Update, due Invokes, resumed coroutines, LateUpdate, WaitForEndOfFrame coroutines,
	/// due Destroy()s. Exceptions thrown by scripts are logged (Debug.LogException) and the frame goes on, as in Unity.
	/// </summary>
	public static class PlayerLoop
	{
		/// <summary>Game time of one frame, in seconds.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>When true, RunFrame waits so that frames take at least FrameStep of wall-clock time (game time then keeps up
		/// with network replies and other threads). Off by default: frames run as fast as they can.</summary>
		public static bool Pace = false;
		static long s_last_frame_ticks;
		/// <summary>Raised after the scripts' Update (stand-ins that tick per frame may hook here).</summary>
		public static event Action OnUpdate;
		/// <summary>Raised after the scripts' LateUpdate.</summary>
		public static event Action OnLateUpdate;

		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
		static readonly object s_lock = new object();
		static bool s_quit_notified;

		sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float rate; public bool dead; }

		// ---- driving ----
		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			if (Pace)
			{
				long due = s_last_frame_ticks + (long)(FrameStep * System.Diagnostics.Stopwatch.Frequency);
				long now = System.Diagnostics.Stopwatch.GetTimestamp();
				if (s_last_frame_ticks != 0 && due > now) System.Threading.Thread.Sleep((int)((due - now) * 1000 / System.Diagnostics.Stopwatch.Frequency));
				s_last_frame_ticks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			Time.Advance(FrameStep);

			foreach (var mb in Snapshot())
			{
				if (mb.m_started || !mb.m_enable_called || mb.m_destroyed) continue;
				mb.m_started = true;
				if (Callback(mb, "Start") is IEnumerator e && mb.m_game_object != null && mb.m_game_object.activeInHierarchy) mb.StartCoroutine(e);
			}
			// No FixedUpdate or OnGUI pass runs in this frame, while Unity's loop calls both.
			foreach (var mb in Snapshot())
				if (mb.m_started && mb.m_enable_called && !mb.m_destroyed) Callback(mb, "Update");
			Raise(OnUpdate);

			RunInvokes();
			foreach (var c in CoroutineSnapshot()) if (c.Ready(false)) c.Step();

			foreach (var mb in Snapshot())
				if (mb.m_started && mb.m_enable_called && !mb.m_destroyed) Callback(mb, "LateUpdate");
			Raise(OnLateUpdate);

			foreach (var c in CoroutineSnapshot()) if (c.Ready(true)) c.Step();
			lock (s_lock) s_coroutines.RemoveAll(c => c.m_done);

			RunDestroys();

			if (Application.s_quit_requested && !s_quit_notified)
			{
				s_quit_notified = true;
				foreach (var mb in Snapshot()) if (!mb.m_destroyed) Callback(mb, "OnApplicationQuit");
			}
		}

		static void Raise(Action handlers)
		{
			if (handlers == null) return;
			foreach (Action h in handlers.GetInvocationList())
			{
				try { h(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		/// <summary>Runs frames for this much game time, stopping early when Application.Quit was called.</summary>
		public static void Run(float seconds)
		{
			float until = Time.time + seconds;
			while (Time.time < until - 1e-5f && !Application.s_quit_requested) RunFrame();
		}
		/// <summary>Runs this many frames.</summary>
		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) RunFrame(); }
		/// <summary>Runs frames until the condition holds (checked before each frame) or maxSeconds of game time pass; returns the condition.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float until = Time.time + maxSeconds;
			while (!condition())
			{
				if (Time.time >= until || Application.s_quit_requested) return condition();
				RunFrame();
			}
			return true;
		}
		/// <summary>Whether Application.Quit has been called.</summary>
		public static bool QuitRequested => Application.s_quit_requested;

		/// <summary>Clears the scene: every object destroyed without callbacks, coroutines, invokes and pending destroys dropped, the quit flag cleared. Time goes on.</summary>
		public static void Reset()
		{
			lock (s_lock)
			{
				foreach (var c in s_coroutines) c.Stop();
				s_coroutines.Clear();
				s_invokes.Clear();
				s_destroys.Clear();
				s_behaviours.Clear();
			}
			foreach (var g in GameObject.AllObjects())
			{
				g.m_destroyed = true;
				foreach (var c in g.m_components) c.m_destroyed = true;
			}
			GameObject.ForgetAll();
			Resources.ClearCache();
			Application.s_quit_requested = false;
			s_quit_notified = false;
		}

		// ---- bookkeeping used by the engine stand-in ----
		internal static void Register(MonoBehaviour mb) { lock (s_lock) s_behaviours.Add(mb); }
		internal static void Unregister(MonoBehaviour mb) { lock (s_lock) s_behaviours.Remove(mb); }
		static MonoBehaviour[] Snapshot() { lock (s_lock) return s_behaviours.ToArray(); }
		static Coroutine[] CoroutineSnapshot() { lock (s_lock) return s_coroutines.ToArray(); }

		static readonly Dictionary<(Type, string), MethodInfo> s_callbacks = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo CallbackOf(Type type, string name)
		{
			lock (s_callbacks)
			{
				if (s_callbacks.TryGetValue((type, name), out var m)) return m;
				m = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_callbacks[(type, name)] = m;
				return m;
			}
		}
		/// <summary>Calls a script's message method (Awake, Update, ...) if it has one; exceptions are logged.</summary>
		internal static object Callback(MonoBehaviour mb, string name)
		{
			var m = CallbackOf(mb.GetType(), name);
			return m == null ? null : Messages.Call(mb, m, null);
		}

		internal static void AddCoroutine(Coroutine c) { lock (s_lock) s_coroutines.Add(c); }
		/// <summary>Unity refuses StartCoroutine on a script whose object is inactive (an error logged, null returned), and so does
		/// this stand-in, but for a window's actions, which the game's framework runs on the window whether it shows or not
		/// (WindowManager.GetPluginTrans deactivates a window before its action_init, its view activates it in view_open, and an
		/// action is sent to a closed window on purpose: a callback named on a window just closed, an isMark listener's): a Ctl's
		/// action_* started by name starts, and until it ends what is started on the window (the base's action_open, the view's
		/// view_open, a request). MsgManager sends a listener's action added without isMark only to a window open or opening.
		/// Deactivating an object still stops its coroutines.</summary>
		internal static bool InAction(GameObject go)
		{
			lock (s_lock) return s_coroutines.Exists(c => c.m_action && !c.m_done && c.m_owner.m_game_object == go);
		}
		/// <summary>A coroutine that yielded another one goes on in the frame the other one ends.</summary>
		internal static void ResumeWaitersOf(Coroutine done)
		{
			foreach (var c in CoroutineSnapshot())
				if (!c.m_done && c.m_wait == Coroutine.Wait.Routine && c.m_wait_routine == done) c.Step();
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in CoroutineSnapshot())
				if (c.m_owner == owner && !c.m_done && (which == null || which(c))) c.Stop();
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			if (Messages.Pick(owner.GetType(), method, null, out _) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			lock (s_lock) s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			lock (s_lock)
				foreach (var e in s_invokes) if (e.owner == owner && (method == null || e.method == method)) e.dead = true;
			lock (s_lock) s_invokes.RemoveAll(e => e.dead);
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			lock (s_lock)
				foreach (var e in s_invokes) if (!e.dead && e.owner == owner && (method == null || e.method == method)) return true;
			return false;
		}
		static void RunInvokes()
		{
			InvokeEntry[] due;
			lock (s_lock) due = s_invokes.FindAll(e => !e.dead && e.time <= Time.time + 1e-5f).ToArray();
			Array.Sort(due, (a, b) => a.time.CompareTo(b.time));
			foreach (var e in due)
			{
				if (e.dead) continue;
				if (e.owner.m_destroyed) { e.dead = true; continue; }
				if (e.rate > 0f) e.time += e.rate; else e.dead = true;
				var m = Messages.Pick(e.owner.GetType(), e.method, null, out _);
				if (m != null) Messages.CallOrStart(e.owner, m, m.GetParameters().Length == 1 ? new object[] { null } : null);
			}
			lock (s_lock) s_invokes.RemoveAll(e => e.dead);
		}

		internal static void ScheduleDestroy(Object obj, float delay) { lock (s_lock) s_destroys.Add((obj, Time.time + Math.Max(0f, delay))); }
		static void RunDestroys()
		{
			(Object obj, float time)[] due;
			lock (s_lock)
			{
				due = s_destroys.FindAll(d => d.time <= Time.time + 1e-5f).ToArray();
				s_destroys.RemoveAll(d => d.time <= Time.time + 1e-5f);
			}
			foreach (var d in due) Object.DestroyImmediate(d.obj);
		}
	}
}
