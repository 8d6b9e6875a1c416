// Stand-in for DOTween: Tween, Tweener and Sequence, the eases and loop types. A tween runs in frame time
// (DOTween moves it each frame, see DOTween.cs): after its delay, it starts from the target's current value,
// reaches its end value after its duration (times its loops), runs OnComplete and is killed (OnKill).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// DOTween's Ease also has Expo, Circ, Elastic, Back, Bounce and Flash eases, among others,
	/// which this enum lacks.
	/// </summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
	}

	/// <summary>
	/// DOTween also has LoopType.Incremental, which this stub lacks.
	/// </summary>
	public enum LoopType
	{
		Restart,
		Yoyo,
	}

	public enum PathType
	{
		Linear,
		CatmullRom,
	}

	public enum LogBehaviour
	{
		Default,
		Verbose,
		ErrorsOnly,
	}

	public abstract class Tween
	{
		/// What the tween changes (the transform, sprite renderer, ... of a shortcut).
		public object target;

		internal float m_duration;
		internal float m_delay;
		internal float m_elapsed_delay;
		internal float m_position;
		internal int m_loops = 1;
		internal int m_completed_loops;
		internal LoopType m_loop_type = LoopType.Restart;
		internal Ease m_ease = DOTween.defaultEaseType;
		internal bool m_independent_update;
		internal bool m_playing = true;
		internal bool m_active = true;
		internal bool m_complete;
		internal bool m_started;

		internal TweenCallback m_on_update;
		internal TweenCallback m_on_complete;
		internal TweenCallback m_on_kill;

		/// Take the start value from the target (done once, when the tween first runs after its delay).
		internal abstract void Startup();

		/// Set the target at the given point of a loop (0 = start, 1 = end; eased).
		internal abstract void Apply(float t);

		internal bool TargetGone
		{
			get
			{
				UnityEngine.Object uo = target as UnityEngine.Object;
				return target == null || (!ReferenceEquals(uo, null) && uo == null);
			}
		}

		internal void Advance(float dt)
		{
			if (!m_active || !m_playing || m_complete) return;
			if (DOTween.useSafeMode && TargetGone)
			{
				DOTween.Despawn(this, false);
				return;
			}
			if (m_elapsed_delay < m_delay)
			{
				m_elapsed_delay += dt;
				if (m_elapsed_delay < m_delay) return;
				dt = m_elapsed_delay - m_delay;
				m_elapsed_delay = m_delay;
			}
			if (!m_started)
			{
				m_started = true;
				Startup();
			}

			m_position += dt;
			bool done = false;
			while (true)
			{
				if (m_duration > 0f && m_position < m_duration) break;
				bool last = m_loops >= 0 && m_completed_loops >= m_loops - 1;
				if (last || m_duration <= 0f)
				{
					m_position = m_duration;
					done = true;
					break;
				}
				m_position -= m_duration;
				++m_completed_loops;
			}

			if (done)
			{
				ApplyAt(1f);
				Fire(m_on_update);
				Complete();
				return;
			}
			ApplyAt(m_duration > 0f ? m_position / m_duration : 1f);
			Fire(m_on_update);
		}

		void ApplyAt(float raw)
		{
			bool backwards = m_loop_type == LoopType.Yoyo && (m_completed_loops % 2) == 1;
			float t = backwards ? 1f - raw : raw;
			Apply(EaseValue(m_ease, t));
		}

		void Complete()
		{
			m_complete = true;
			m_playing = false;
			if (m_completed_loops < m_loops || m_loops < 0) ++m_completed_loops;
			Fire(m_on_complete);
			if (m_active) DOTween.Despawn(this, true);
		}

		/// Go to the end at once (the last loop's end), running OnComplete.
		internal void GotoEnd()
		{
			if (!m_active || m_complete) return;
			if (!m_started)
			{
				m_started = true;
				Startup();
			}
			if (m_loops > 0) m_completed_loops = m_loops - 1;
			m_position = m_duration;
			ApplyAt(1f);
			Complete();
		}

		internal void Rewind(bool includeDelay)
		{
			m_position = 0f;
			m_completed_loops = 0;
			m_complete = false;
			if (includeDelay) m_elapsed_delay = 0f;
			if (m_started) ApplyAt(0f);
		}

		internal static void Fire(TweenCallback cb)
		{
			if (cb == null) return;
			try
			{
				cb();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public static float EaseValue(Ease ease, float t)
		{
			t = Mathf.Clamp01(t);
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
				case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: { float u = 1f - t; return 1f - u * u * u * u; }
				case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: return 1f - Mathf.Pow(1f - t, 5f);
				case Ease.InOutQuint: return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - 16f * Mathf.Pow(1f - t, 5f);
				case Ease.OutQuad:
				case Ease.Unset:
				default:
					return 1f - (1f - t) * (1f - t);
			}
		}
	}

	/// A tween of one value, from the target's value at start to an end value.
	public abstract class Tweener : Tween
	{
	}

	/// A tween made of steps; here the shortcuts that DOTween builds as sequences (jumps).
	public sealed class Sequence : Tween
	{
		readonly Action m_startup;
		readonly Action<float> m_apply;

		/// <summary>
		/// Unlike DOTween's Sequence, which strings other tweens together with Append, Join and
		/// Insert, this one holds no tweens. It only runs one startup step and one apply step, and
		/// nothing can be added to it.
		/// </summary>
		internal Sequence(Action startup, Action<float> apply)
		{
			m_startup = startup;
			m_apply = apply;
			m_ease = Ease.Linear;
		}

		internal override void Startup() { if (m_startup != null) m_startup(); }

		internal override void Apply(float t) { if (m_apply != null) m_apply(t); }
	}

	/// A tweener from a getter and setter of T, interpolated by lerp (unclamped: eases may overshoot).
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> m_getter;
		readonly Action<T> m_setter;
		readonly Func<T, T, float, T> m_lerp;
		readonly T m_end;
		T m_start;

		internal ValueTweener(Func<T> getter, Action<T> setter, T end, Func<T, T, float, T> lerp)
		{
			m_getter = getter;
			m_setter = setter;
			m_end = end;
			m_lerp = lerp;
		}

		internal override void Startup() { m_start = m_getter(); }

		internal override void Apply(float t) { m_setter(m_lerp(m_start, m_end, t)); }
	}

	/// A tweener with its own start and apply steps (punches, look-at rotations, paths).
	internal sealed class CustomTweener : Tweener
	{
		readonly Action m_startup;
		readonly Action<float> m_apply;

		internal CustomTweener(Action startup, Action<float> apply)
		{
			m_startup = startup;
			m_apply = apply;
		}

		internal override void Startup() { if (m_startup != null) m_startup(); }

		internal override void Apply(float t) { if (m_apply != null) m_apply(t); }
	}
}
