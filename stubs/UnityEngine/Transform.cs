// Stand-in for Unity's engine: Transform (parent and children in sibling order, Find with paths, local and world position/rotation/scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
		[NonSerialized] internal Vector3 m_local_position = Vector3.zero;
		[NonSerialized] internal Quaternion m_local_rotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_local_scale = Vector3.one;
		[NonSerialized] internal Vector3 m_euler_hint;
		[NonSerialized] internal bool m_has_euler_hint;

		protected Transform() { }

		// ---- hierarchy ----
		/// <summary>Setting it keeps the world position, rotation and scale, as in Unity.</summary>
		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || (p != null && p.IsChildOf(this))) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
			if (p == m_parent) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_local_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			GameObject.SyncTree(this);
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		/// <summary>Re-parents with no position fix-up and no script callbacks.</summary>
		internal void SetParentRaw(Transform p)
		{
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
		}
		// A child that a placeholder made for a view's Find stands for a widget of the real prefab; when it is asked for its
		// children first and has none, it gets one placeholder child "item": the item template a list root holds in the prefab,
		// with its widget (NGUI's default size), so that lists measure their items.
		[NonSerialized] internal bool m_template_due;
		// the made "item" is a guess: once a named child is asked of its list root, the prefab plainly holds that one instead
		[NonSerialized] internal bool m_speculative;
		List<Transform> Children()
		{
			if (m_template_due)
			{
				m_template_due = false;
				if (m_children.Count == 0)
				{
					Transform item = MakePath("item");
					item.m_template_due = false;
					item.m_speculative = true;
					item.gameObject.AddComponent<UIWidget>();
				}
			}
			return m_children;
		}
		internal void DetachFromParent() { m_parent?.m_children.Remove(this); m_parent = null; }

		public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		/// <summary>
		/// Unity never adds children on its own, but reading this on a placeholder's made child can
		/// first add its "item" child, so the count seen is 1, not 0.
		/// </summary>
		public int childCount => Children().Count;
		public int GetChildCount() => Children().Count;
		public Transform GetChild(int index)
		{
			Children();
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		/// <summary>A child by name or by path "a/b/c". Under a placeholder the missing children are made.</summary>
		public Transform Find(string n)
		{
			var t = FindExisting(n);
			if (t == null && n != null && gameObject.IsPlaceholder) t = MakePath(n);
			return t;
		}
		[Obsolete] public Transform FindChild(string n) => Find(n);

		internal Transform FindExisting(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.m_children) if (!c.m_destroyed && c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		internal Transform MakePath(string n)
		{
			Transform cur = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.m_children) if (!c.m_destroyed && c.name == part) { next = c; break; }
				if (next == null)
				{
					cur.m_children.RemoveAll(c => c.m_speculative && c.name == "item");	// one the game renamed is the game's
					var g = new GameObject(part);
					g.m_placeholder = true;
					g.layer = cur.gameObject.layer;
					next = g.transform;
					next.m_template_due = true;
					next.SetParentRaw(cur);
					GameObject.SyncTree(next);
				}
				cur = next;
			}
			return cur;
		}

		internal IEnumerable<Transform> Walk()
		{
			foreach (var c in m_children.ToArray())
			{
				yield return c;
				foreach (var d in c.Walk()) yield return d;
			}
		}

		/// <summary>foreach over the children, by index as Unity does.</summary>
		public IEnumerator GetEnumerator() => new ChildEnumerator(this);
		sealed class ChildEnumerator : IEnumerator
		{
			readonly Transform m_t; int m_i = -1;
			public ChildEnumerator(Transform t) { m_t = t; }
			public object Current => m_t.m_children[m_i];
			public bool MoveNext() => ++m_i < m_t.m_children.Count;
			public void Reset() { m_i = -1; }
		}

		// ---- local values ----
		public Vector3 localPosition { get => m_local_position; set => m_local_position = value; }
		public Quaternion localRotation { get => m_local_rotation; set { m_local_rotation = value; m_has_euler_hint = false; } }
		public Vector3 localScale { get => m_local_scale; set => m_local_scale = value; }
		/// <summary>Reads back the angles that were set (as Unity keeps them), else the ones of localRotation.</summary>
		public Vector3 localEulerAngles
		{
			get => m_has_euler_hint ? m_euler_hint : m_local_rotation.eulerAngles;
			set { m_local_rotation = Quaternion.Euler(value); m_euler_hint = value; m_has_euler_hint = true; }
		}

		// ---- world values ----
		public Vector3 position
		{
			get => m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position);
			set => m_local_position = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies the scales of the chain axis by axis and ignores parent rotations, where
		/// Unity derives lossyScale from the world matrix; the two agree when no ancestor is
		/// rotated or all scales are uniform.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale);
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			v = Quaternion.Inverse(m_local_rotation) * (v - m_local_position);
			return new Vector3(Div(v.x, m_local_scale.x), Div(v.y, m_local_scale.y), Div(v.z, m_local_scale.z));
		}

		public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

		// ---- motion ----
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Rotate(float x, float y, float z) { localRotation = m_local_rotation * Quaternion.Euler(x, y, z); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
