// Stand-in for the Unity engine (UnityEngine): plain 2D physics (bodies, gravity, circles pushed out of solid polygons and boxes, triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		internal static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset()
		{
			gravity = new Vector2(0, -9.81f);
			s_Bodies.Clear(); s_Colliders.Clear(); s_Touching.Clear();
		}

		internal static void Step(float dt)
		{
			s_Bodies.RemoveAll(b => b.m_Destroyed);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			// Only polygon and box colliders act as solid ground. Circle-to-circle contacts are
			// never resolved, unlike in Unity's 2D physics.
			var solids = s_Colliders.FindAll(c => c.m_Live && !c.isTrigger && (c is PolygonCollider2D || c is BoxCollider2D));
			foreach (Rigidbody2D b in s_Bodies.ToArray())
				if (!b.m_Destroyed && b.gameObject.activeInHierarchy) b.Step(dt, solids);
			Triggers();
		}

		/// <summary>
		/// Only enter and exit trigger messages are sent. No OnTriggerStay2D or collision messages
		/// are ever sent, unlike in Unity.
		/// </summary>
		static void Triggers()
		{
			var live = s_Colliders.FindAll(c => c.m_Live);
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					if (a.Overlaps(b)) now.Add((a, b));
				}
			foreach (var p in now)
				if (!s_Touching.Contains(p)) { Send(p.Item1, p.Item2, "OnTriggerEnter2D"); Send(p.Item2, p.Item1, "OnTriggerEnter2D"); }
			foreach (var p in s_Touching)
				if (!now.Contains(p) && p.Item1 != null && p.Item2 != null)
				{ Send(p.Item1, p.Item2, "OnTriggerExit2D"); Send(p.Item2, p.Item1, "OnTriggerExit2D"); }
			s_Touching.Clear();
			s_Touching.UnionWith(now);
		}
		static void Send(Collider2D to, Collider2D other, string message)
		{
			if (to == null || other == null || !to.gameObject.activeInHierarchy) return;
			to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody2D rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject && rb.gameObject.activeInHierarchy)
				rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		// ---- geometry
		internal static bool Inside(Vector2 p, Vector2[] poly)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
				if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
					p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			return inside;
		}
		internal static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float l = ab.sqrMagnitude;
			float t = l == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / l);
			return a + ab * t;
		}
		// The nearest point on the polygon's edges.
		internal static Vector2 ClosestOnPolygon(Vector2 p, Vector2[] poly, out Vector2 edgeNormal)
		{
			Vector2 best = p; float bestD = float.MaxValue; edgeNormal = Vector2.up;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				Vector2 q = ClosestOnSegment(p, poly[j], poly[i]);
				float d = (q - p).sqrMagnitude;
				if (d < bestD) { bestD = d; best = q; Vector2 e = poly[i] - poly[j]; edgeNormal = new Vector2(-e.y, e.x).normalized; }
			}
			return best;
		}
	}

	public class Rigidbody2D : Component
	{
		[SerializeField] bool m_IsKinematic;
		[SerializeField] float m_Mass = 1;
		[SerializeField] RigidbodyInterpolation2D m_Interpolation;
		Vector2 m_Velocity, m_Force;
		Vector2? m_MoveTo;
		bool m_Sleeping;

		public Rigidbody2D() { Physics2D.s_Bodies.Add(this); }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public float mass { get => m_Mass; set => m_Mass = value; }
		public RigidbodyInterpolation2D interpolation { get => m_Interpolation; set => m_Interpolation = value; }
		public Vector2 velocity { get => m_Velocity; set { m_Velocity = value; if (value.sqrMagnitude > 0) m_Sleeping = false; } }
		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			m_Sleeping = false;
			if (mode == ForceMode2D.Force) m_Force += force;
			else m_Velocity += force / m_Mass;
		}
		public void MovePosition(Vector2 p) { m_MoveTo = p; m_Sleeping = false; }
		public void Sleep() { m_Velocity = Vector2.zero; m_Force = Vector2.zero; m_Sleeping = true; }

		/// <summary>
		/// Bodies never rotate here, and only their own solid circle colliders are pushed out of
		/// solids.
		/// </summary>
		internal void Step(float dt, List<Collider2D> solids)
		{
			if (m_Sleeping) return;
			bool moved = m_MoveTo.HasValue;
			if (moved) { position = m_MoveTo.Value; m_MoveTo = null; } // reached during the step, the velocity is kept
			if (m_IsKinematic) { if (!moved) position += m_Velocity * dt; m_Force = Vector2.zero; return; }
			if (!moved) m_Velocity += (Physics2D.gravity + m_Force / m_Mass) * dt;
			m_Force = Vector2.zero;
			var circles = new List<CircleCollider2D>();
			float radius = float.MaxValue;
			foreach (Collider2D c in gameObject.GetComponentsInChildren<Collider2D>())
				if (c is CircleCollider2D circle && circle.m_Live && !circle.isTrigger && circle.attachedRigidbody == this)
				{ circles.Add(circle); radius = Math.Min(radius, circle.WorldRadius); }
			// Moves in sub-steps of at most half the smallest radius, so a body never sinks past
			// the surface it hits (solid ground is never tunnelled through, as with continuous
			// collision against static colliders).
			int steps = moved || circles.Count == 0 ? 1 : Math.Max(1, (int)Math.Ceiling(m_Velocity.magnitude * dt / (radius * 0.5f)));
			for (int step = 0; step < steps; step++)
			{
				if (!moved) position += m_Velocity * (dt / steps);
				foreach (CircleCollider2D circle in circles)
					for (int pass = 0; pass < 2; pass++)
						foreach (Collider2D s in solids)
							if (s.attachedRigidbody != this) PushOut(circle, s.WorldPoints());
			}
		}

		// Moves the circle out of the polygon by the nearest edge; the velocity into the surface is lost.
		void PushOut(CircleCollider2D circle, Vector2[] poly)
		{
			if (poly.Length < 2) return;
			Vector2 c = circle.WorldCenter;
			float r = circle.WorldRadius;
			Vector2 q = Physics2D.ClosestOnPolygon(c, poly, out Vector2 edgeNormal);
			bool inside = poly.Length >= 3 && Physics2D.Inside(c, poly);
			Vector2 d = c - q;
			float dist = d.magnitude;
			Vector2 n;
			if (inside) n = dist > 1e-6f ? -d / dist : edgeNormal;
			else if (dist < r) n = dist > 1e-6f ? d / dist : edgeNormal;
			else return;
			Vector2 target = q + n * r;
			position += target - c;
			float vn = Vector2.Dot(m_Velocity, n);
			if (vn < 0) m_Velocity -= n * vn;
		}
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] bool m_IsTrigger;
		[SerializeField] Vector2 m_Offset;
		public Collider2D() { Physics2D.s_Colliders.Add(this); }
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
		// World outline (polygon shapes) in the collider's transform.
		internal virtual Vector2[] WorldPoints() => new Vector2[0];
		internal bool Overlaps(Collider2D other)
		{
			if (this is CircleCollider2D a)
			{
				if (other is CircleCollider2D b) return (a.WorldCenter - b.WorldCenter).magnitude < a.WorldRadius + b.WorldRadius;
				return a.OverlapsPolygon(other.WorldPoints());
			}
			// Two shapes that are not circles never overlap here, so box or polygon triggers meet
			// only circles, unlike in Unity.
			return other is CircleCollider2D && other.Overlaps(this);
		}
		internal Vector2[] ToWorld(Vector2[] local)
		{
			var w = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++) w[i] = transform.TransformPoint(local[i] + m_Offset);
			return w;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get => m_Radius; set => m_Radius = value; }
		internal Vector2 WorldCenter => transform.TransformPoint(offset);
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal bool OverlapsPolygon(Vector2[] poly)
		{
			if (poly.Length == 0) return false;
			Vector2 c = WorldCenter;
			if (poly.Length >= 3 && Physics2D.Inside(c, poly)) return true;
			return (Physics2D.ClosestOnPolygon(c, poly, out _) - c).magnitude < WorldRadius;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;
		public Vector2 size { get => m_Size; set => m_Size = value; }
		internal override Vector2[] WorldPoints()
		{
			float x = m_Size.x / 2, y = m_Size.y / 2;
			return ToWorld(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) });
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		[SerializeField] Vector2[] m_Points = new Vector2[0];
		public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		internal override Vector2[] WorldPoints() => ToWorld(m_Points);
	}
}
