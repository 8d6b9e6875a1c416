// Stand-in for Unity's engine: MonoBehaviour (Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	/// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Done }
		internal Wait m_wait;
		internal int m_resume_frame;
		internal float m_resume_time;
		internal Coroutine m_wait_routine;
		internal bool m_running;
		internal bool m_action;

		internal void Step()
		{
			if (m_done || m_running) return;
			m_running = true;
			try
			{
				while (!m_done)
				{
					var top = m_stack.Peek();
					bool moved;
					try { moved = top.MoveNext(); }
					catch (Exception ex) { Debug.LogException(ex, m_owner); Stop(); return; }
					if (m_done) return;
					if (!moved)
					{
						m_stack.Pop();
						if (m_stack.Count == 0) { Stop(); PlayerLoop.ResumeWaitersOf(this); return; }
						continue;
					}
					object y = top.Current;
					if (y == null) { WaitFrame(); return; }
					if (y is WaitForSeconds ws) { m_wait = Wait.Seconds; m_resume_time = Time.time + ws.m_seconds; return; }
					if (y is WaitForEndOfFrame) { m_wait = Wait.EndOfFrame; m_resume_frame = Time.frameCount; return; }
					if (y is Coroutine c) { if (c.m_done) continue; m_wait = Wait.Routine; m_wait_routine = c; return; }
					if (y is IEnumerator e) { m_stack.Push(e); continue; }
					WaitFrame();
					return;
				}
			}
			finally { m_running = false; }
		}
		void WaitFrame() { m_wait = Wait.Frame; m_resume_frame = Time.frameCount + 1; }

		/// <summary>Whether it is ready to run at this phase of the frame.</summary>
		internal bool Ready(bool end_of_frame)
		{
			if (m_done) return false;
			switch (m_wait)
			{
				case Wait.Frame: return !end_of_frame && Time.frameCount >= m_resume_frame;
				case Wait.Seconds: return !end_of_frame && Time.time >= m_resume_time;
				case Wait.EndOfFrame: return end_of_frame;
				case Wait.Routine:
					if (end_of_frame) return false;
					return m_wait_routine == null || m_wait_routine.m_done;
			}
			return false;
		}
		internal void Stop() { m_done = true; m_wait = Wait.Done; m_stack.Clear(); }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_enable_called;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_destroy_called;
		[NonSerialized] bool m_was_active;

		public static void print(object message) => Debug.Log(message);

		/// <summary>Awake/OnEnable/OnDisable so the script matches its object's active state and its enabled flag.</summary>
		internal void Sync()
		{
			if (m_destroyed || m_game_object == null) return;
			if (m_game_object.activeInHierarchy)
			{
				m_was_active = true;
				if (!m_awoken)
				{
					m_awoken = true;
					PlayerLoop.Callback(this, "Awake");
					if (m_destroyed || !m_game_object.activeInHierarchy) return;
				}
				if (m_enabled && !m_enable_called)
				{
					m_enable_called = true;
					PlayerLoop.Callback(this, "OnEnable");
				}
				else if (!m_enabled && m_enable_called)
				{
					m_enable_called = false;
					PlayerLoop.Callback(this, "OnDisable");
				}
			}
			else
			{
				if (m_enable_called)
				{
					m_enable_called = false;
					PlayerLoop.Callback(this, "OnDisable");
				}
				if (m_was_active) PlayerLoop.StopCoroutines(this, null); // deactivating an object stops its coroutines
				m_was_active = false;
			}
		}

		internal void OnDestroyed()
		{
			if (m_destroy_called) return;
			m_destroy_called = true;
			if (m_enable_called) { m_enable_called = false; PlayerLoop.Callback(this, "OnDisable"); }
			PlayerLoop.StopCoroutines(this, null);
			PlayerLoop.CancelInvokes(this, null);
			if (m_awoken) PlayerLoop.Callback(this, "OnDestroy");
			PlayerLoop.Unregister(this);
		}

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) => StartRoutine(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Pick(GetType(), methodName, value, out bool with_arg);
			if (m != null && m.ReturnType == typeof(void))
			{
				// as Unity does, a method that is no coroutine runs at once, and no coroutine is started
				if (!CanStart(methodName)) return null;
				try { m.Invoke(this, with_arg ? new[] { value } : null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
				return null;
			}
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!CanStart(methodName)) return null;
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, with_arg ? new[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); return null; }
			return StartRoutine(routine, methodName);
		}

		bool CanStart(string method)
		{
			if (m_destroyed || m_game_object == null) return false;
			// A method named action_..., or an object that PlayerLoop.InAction reports, lets a
			// coroutine start on an inactive object. Unity refuses every coroutine on an inactive
			// object and logs this error.
			if (m_game_object.activeInHierarchy || IsAction(method) || PlayerLoop.InAction(m_game_object)) return true;
			Debug.LogError("Coroutine " + (method == null ? "" : "'" + method + "' ") + "couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}

		// a window's actions, which the game's framework runs on the window whether it shows or not (see PlayerLoop.InAction)
		static bool IsAction(string method) => method != null && method.StartsWith("action_");

		/// <summary>A coroutine a message (SendMessage, Invoke) starts: named after its method, as StartCoroutine(string) names
		/// it, so StopCoroutine(string) stops it, as in Unity.</summary>
		internal Coroutine StartMessageRoutine(IEnumerator routine, string method) => CanStart(method) ? StartRoutine(routine, method) : null;

		Coroutine StartRoutine(IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (method == null && !CanStart(null)) return null;
			var c = new Coroutine { m_owner = this, m_routine = routine, m_method = method, m_action = IsAction(method) };
			c.m_stack.Push(routine);
			PlayerLoop.AddCoroutine(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, c => c.m_method == methodName);
		public void StopCoroutine(IEnumerator routine) { if (routine != null) PlayerLoop.StopCoroutines(this, c => c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, null);

		// ---- Invoke ----
		public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => PlayerLoop.CancelInvokes(this, null);
		public void CancelInvoke(string methodName) => PlayerLoop.CancelInvokes(this, methodName);
		public bool IsInvoking() => PlayerLoop.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => PlayerLoop.IsInvoking(this, methodName);
	}
}
