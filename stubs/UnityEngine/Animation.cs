// Stand-in for Unity's engine: AnimationCurve (evaluated through its keys), Animation and Animator (no clips ship: a played state is over at once), ParticleSystem as plain state.
using System;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>A Hermite curve through its keys, as Unity evaluates it.</summary>
	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// Editing an element of keys changes the curve here; Unity's keys property returns a copy
		/// that must be assigned back.
		/// </summary>
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (keys.Length == 1 || time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0; while (time > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	/// <summary>Legacy animation: clips don't ship, so a played clip is over at once (isPlaying stays false).</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		// a clip played by name (its state is the prefab's) plays through the frame it starts in: a loop that plays
		// and waits while it plays goes on a frame later
		int m_played_frame = -1;
		public bool isPlaying => m_played_frame == Time.frameCount;
		public bool Play() => clip != null;
		public bool Play(string animation) => false;
		public void CrossFade(string animation) { m_played_frame = Time.frameCount; }
		public void CrossFade(string animation, float fadeLength) { m_played_frame = Time.frameCount; }
		public void Stop() { }
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_time;
		/// <summary>
		/// Unity also accepts the full Layer.State path; here only the name passed to Play matches.
		/// </summary>
		public bool IsName(string name) => m_hash == Animator.StringToHash(name);
		public float normalizedTime => m_time;
		public float length => 0f;
	}

	/// <summary>No controllers ship: a played state is reported current and already complete (normalizedTime 1).</summary>
	public class Animator : Behaviour
	{
		int m_state;
		public float speed = 1f;
		/// <summary>
		/// Not Unity's hash, so its values differ from those Unity gives for the same name.
		/// </summary>
		internal static int StringToHash(string name) { unchecked { int h = 5381; foreach (char c in name ?? "") h = h * 33 + c; return h; } }
		public void Play(string stateName) { m_state = StringToHash(stateName); }
		public void Play(string stateName, int layer) { m_state = StringToHash(stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { m_state = StringToHash(stateName); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_hash = m_state, m_time = 1f };
		public void Rebind() { m_state = 0; }
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		public float duration = 5f;
		public bool loop = true;
		public bool isPlaying => m_playing;
		public bool IsAlive() => m_playing;
		/// <summary>
		/// Only this system plays; Unity's Play() and Stop() with no argument include children.
		/// </summary>
		public void Play() { m_playing = true; }
		public void Play(bool withChildren) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.m_playing = true; }
		public void Stop() { m_playing = false; }
		public void Stop(bool withChildren) { foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.m_playing = false; }
		public void Pause() { m_playing = false; }
		public void Clear() { }
	}
}
