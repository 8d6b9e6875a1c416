// Stand-in for DOTween: the DOTween manager (Init, Clear, Kill, KillAll, IsTweening) and the tween control
// and settings extensions. From Init (or the first tween) on, the manager is hooked on the engine stand-in's
// frame loop (PlayerLoop.OnUpdate, after the scripts' Update, where DOTween's own updater runs): each frame
// it moves every playing tween by Time.deltaTime (Time.unscaledDeltaTime for tweens SetUpdate(true)).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static bool useSafeMode = true;
		public static Ease defaultEaseType = Ease.OutQuad;

		static readonly List<Tween> s_tweens = new List<Tween>();
		static bool s_hooked;
		static bool s_initialized;

		/// Start the manager. Safe mode kills, silently, the tweens whose target is destroyed or null; tweens are not
		/// pooled (recycling) and only errors are logged, whatever the log behaviour.
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			// Returns nothing here, while DOTween's Init returns an IDOTweenInit for chaining
			// SetCapacity.
			if (useSafeMode != null) DOTween.useSafeMode = useSafeMode.Value;
			s_initialized = true;
			EnsureUpdater();
		}

		static void EnsureUpdater()
		{
			if (s_hooked) return;
			s_hooked = true;
			PlayerLoop.OnUpdate += Tick;
		}

		static void Tick() { Update(Time.deltaTime, Time.unscaledDeltaTime); }

		internal static T Spawn<T>(T t, object target) where T : Tween
		{
			if (!s_initialized) Init();
			EnsureUpdater();
			t.target = target;
			s_tweens.Add(t);
			return t;
		}

		/// Kill a tween: it stops where it is (or first goes to its end, running OnComplete) and runs OnKill.
		internal static void Despawn(Tween t, bool runOnKill)
		{
			if (!t.m_active) return;
			t.m_active = false;
			t.m_playing = false;
			s_tweens.Remove(t);
			if (runOnKill) Tween.Fire(t.m_on_kill);
		}

		/// Move every playing tween by a frame's time.
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			if (s_tweens.Count == 0) return;
			Tween[] now = s_tweens.ToArray();
			for (int i = 0; i < now.Length; ++i)
			{
				Tween t = now[i];
				if (!t.m_active) continue;
				t.Advance(t.m_independent_update ? unscaledDeltaTime : deltaTime);
			}
		}

		static bool Matches(Tween t, object target)
		{
			// Only the target counts here, so a null argument matches nothing; DOTween's Kill and
			// IsTweening also match an id set with SetId.
			return target != null && Equals(t.target, target);
		}

		/// Kill all tweens (without their callbacks); with destroy, unhook from the frame loop too.
		public static void Clear(bool destroy = false)
		{
			foreach (Tween t in s_tweens.ToArray())
			{
				t.m_active = false;
				t.m_playing = false;
			}
			s_tweens.Clear();
			if (destroy)
			{
				if (s_hooked) PlayerLoop.OnUpdate -= Tick;
				s_hooked = false;
				s_initialized = false;
			}
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (Tween t in s_tweens.ToArray())
			{
				if (!t.m_active) continue;
				t.Kill(complete);
				++n;
			}
			return n;
		}

		/// Kill the tweens of a target; returns how many.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in s_tweens.ToArray())
			{
				if (!t.m_active || !Matches(t, targetOrId)) continue;
				t.Kill(complete);
				++n;
			}
			return n;
		}

		/// Whether a live tween has this target; with alsoCheckIfIsPlaying, a playing one.
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in s_tweens)
			{
				if (!t.m_active || !Matches(t, targetOrId)) continue;
				if (!alsoCheckIfIsPlaying || (t.m_playing && !t.m_complete)) return true;
			}
			return false;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.m_active) return;
			if (complete) t.GotoEnd();
			DOTween.Despawn(t, true);
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t == null || !t.m_active || t.m_complete) return t;
			t.m_playing = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.m_active) t.m_playing = false;
			return t;
		}

		/// Back to the start and play again (with its delay again if includeDelay).
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (t == null || !t.m_active) return;
			if (changeDelayTo >= 0f) t.m_delay = changeDelayTo;
			t.Rewind(includeDelay);
			t.m_playing = true;
		}

		public static bool IsPlaying(this Tween t) { return t != null && t.m_active && t.m_playing && !t.m_complete; }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.m_active) t.m_ease = ease;
			return t;
		}

		/// loops: how many times (-1: for ever).
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t != null && t.m_active && !t.m_started) t.m_loops = loops == 0 ? 1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && t.m_active && !t.m_started)
			{
				t.m_loops = loops == 0 ? 1 : loops;
				t.m_loop_type = loopType;
			}
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.m_active && !t.m_started) t.m_delay = delay;
			return t;
		}

		/// isIndependentUpdate: run in unscaled time.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.m_active) t.m_independent_update = isIndependentUpdate;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.m_active) t.m_on_update = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.m_active) t.m_on_complete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.m_active) t.m_on_kill = action;
			return t;
		}
	}
}
