// Stand-in for DOTween: the shortcuts that start a tween on a transform (ShortcutExtensions) or on a sprite
// renderer (ShortcutExtensions43), and DOKill. Each tween's target is the transform / renderer it changes.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Vector3 LerpV3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

		static float LerpF(float a, float b, float t) { return a + (b - a) * t; }

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			if (!snapping) return v;
			return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
		}

		static Tweener Start(Transform target, float duration, Tweener t)
		{
			t.m_duration = duration;
			return DOTween.Spawn(t, target);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Start(target, duration, new ValueTweener<Vector3>(() => target.position,
				v => target.position = Snap(v, snapping), endValue, LerpV3));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Start(target, duration, new ValueTweener<Vector3>(() => target.localPosition,
				v => target.localPosition = Snap(v, snapping), endValue, LerpV3));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Start(target, duration, new ValueTweener<float>(() => target.localPosition.x,
				x => { Vector3 p = target.localPosition; p.x = snapping ? Mathf.Round(x) : x; target.localPosition = p; }, endValue, LerpF));
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Start(target, duration, new ValueTweener<float>(() => target.localPosition.y,
				y => { Vector3 p = target.localPosition; p.y = snapping ? Mathf.Round(y) : y; target.localPosition = p; }, endValue, LerpF));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Start(target, duration, new ValueTweener<Vector3>(() => target.localScale,
				v => target.localScale = v, endValue, LerpV3));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Start(target, duration, new ValueTweener<float>(() => target.localScale.y,
				y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, LerpF));
		}

		/// Shake the scale around its start by punch, vibrato times, dying down to the start.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 start = Vector3.zero;
			CustomTweener t = new CustomTweener(() => start = target.localScale, f =>
			{
				float wave = Mathf.Sin(f * Mathf.PI * Mathf.Max(1, vibrato));
				if (wave < 0f) wave *= Mathf.Clamp01(elasticity);
				target.localScale = start + punch * (wave * (1f - f));
			});
			t.m_ease = Ease.OutQuad;
			Start(target, duration, t);
			return t;
		}

		/// Turn the transform to look at towards (world point).
		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
		{
			// DOTween's DOLookAt also takes an axis constraint and an up vector. Here the rotation
			// always turns on all axes, with the world up that Quaternion.LookRotation uses by
			// default.
			Quaternion from = Quaternion.identity;
			Quaternion to = Quaternion.identity;
			CustomTweener t = new CustomTweener(() =>
			{
				from = target.rotation;
				Vector3 dir = towards - target.position;
				to = dir.sqrMagnitude > 0f ? Quaternion.LookRotation(dir) : from;
			}, f => target.rotation = Quaternion.Slerp(from, to, f));
			return Start(target, duration, t);
		}

		/// Jump (local space) to endValue: numJumps arcs jumpPower high over the straight way there.
		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			if (numJumps < 1) numJumps = 1;
			Vector3 start = Vector3.zero;
			Sequence s = new Sequence(() => start = target.localPosition, f =>
			{
				Vector3 p = LerpV3(start, endValue, f);
				float seg = f * numJumps;
				float k = seg - Mathf.Floor(seg);
				if (f >= 1f) k = 1f;
				float h = k < 0.5f ? Tween.EaseValue(Ease.OutQuad, k * 2f) : 1f - Tween.EaseValue(Ease.InQuad, k * 2f - 1f);
				p.y += jumpPower * h;
				target.localPosition = Snap(p, snapping);
			});
			s.m_duration = duration;
			return DOTween.Spawn(s, target);
		}

		/// Move (world space) along the waypoints from where the transform is: straight lines, or a Catmull-Rom curve.
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
		{
			Vector3[] points = null;
			CustomTweener t = new CustomTweener(() =>
			{
				int n = path != null ? path.Length : 0;
				points = new Vector3[n + 1];
				points[0] = target.position;
				for (int i = 0; i < n; ++i) points[i + 1] = path[i];
			}, f => target.position = PathPoint(points, pathType, f));
			// This always eases with OutQuad, even when DOTween.defaultEaseType has been changed.
			// In DOTween a path tween starts with the default ease, like other tweens.
			t.m_ease = Ease.OutQuad;
			return Start(target, duration, t);
		}

		static Vector3 PathPoint(Vector3[] pts, PathType type, float f)
		{
			if (pts == null || pts.Length == 0) return Vector3.zero;
			if (pts.Length == 1 || f <= 0f) return pts[0];
			if (f >= 1f) return pts[pts.Length - 1];
			if (type == PathType.Linear)
			{
				float total = 0f;
				for (int i = 1; i < pts.Length; ++i) total += (pts[i] - pts[i - 1]).magnitude;
				if (total <= 0f) return pts[pts.Length - 1];
				float d = f * total;
				for (int i = 1; i < pts.Length; ++i)
				{
					float len = (pts[i] - pts[i - 1]).magnitude;
					if (d <= len && len > 0f) return LerpV3(pts[i - 1], pts[i], d / len);
					d -= len;
				}
				return pts[pts.Length - 1];
			}
			// Catmull-Rom here gives each segment the same share of the time, whatever its length:
			// with three points, f = 0.5 is always the middle waypoint. DOTween's path tweens
			// instead move at constant speed along the whole path.
			int segs = pts.Length - 1;
			float s = f * segs;
			int idx = Mathf.Min(Mathf.FloorToInt(s), segs - 1);
			float u = s - idx;
			Vector3 p0 = pts[Mathf.Max(idx - 1, 0)];
			Vector3 p1 = pts[idx];
			Vector3 p2 = pts[idx + 1];
			Vector3 p3 = pts[Mathf.Min(idx + 2, segs)];
			float u2 = u * u;
			float u3 = u2 * u;
			return 0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (-p0 + 3f * p1 - 3f * p2 + p3) * u3);
		}

		/// Kill the tweens whose target is this component (or transform); with complete, they end first.
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}

	public static class ShortcutExtensions43
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			Tweener t = new ValueTweener<Color>(() => target.color, c => target.color = c, endValue,
				(a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
			t.m_duration = duration;
			return DOTween.Spawn(t, target);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			Tweener t = new ValueTweener<float>(() => target.color.a,
				a => { Color c = target.color; c.a = a; target.color = c; }, endValue, (a, b, f) => a + (b - a) * f);
			t.m_duration = duration;
			return DOTween.Spawn(t, target);
		}
	}
}
