// Stand-in for Unity's physics (UnityEngine): colliders, Rigidbody, Collision, LayerMask; overlaps in the XY plane send trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	}

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>
		/// Only the built-in layer names are known; Unity also returns the names of user layers set
		/// in the project, which give an empty string here.
		/// </summary>
		public static string LayerToName(int layer) { return layer >= 0 && layer < builtin.Length ? builtin[layer] : ""; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		// World extent in the XY plane: a circle (radius > 0) or a box (half sizes).
		internal virtual void Shape(out Vector3 centre, out float radius, out Vector2 half)
		{
			Vector3 s = transform.lossyScale;
			centre = transform.position;
			radius = 0.5f * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			half = Vector2.zero;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 c; float r; Vector2 half;
				Shape(out c, out r, out half);
				return r > 0f ? new Bounds(c, new Vector3(r * 2f, r * 2f, r * 2f)) : new Bounds(c, new Vector3(half.x * 2f, half.y * 2f, 0f));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override void Shape(out Vector3 centre, out float r, out Vector2 half)
		{
			Vector3 s = transform.lossyScale;
			centre = transform.TransformPoint(center);
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			half = Vector2.zero;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		// The axis-aligned box around the rotated corners.
		internal override void Shape(out Vector3 centre, out float r, out Vector2 half)
		{
			centre = transform.TransformPoint(center);
			float hx = 0f, hy = 0f;
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -size.x / 2f : size.x / 2f, (i & 2) == 0 ? -size.y / 2f : size.y / 2f, 0f));
				hx = Math.Max(hx, Math.Abs(corner.x - centre.x));
				hy = Math.Max(hy, Math.Abs(corner.y - centre.y));
			}
			r = 0f;
			half = new Vector2(hx, hy);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Velocity changes at once here; Unity applies the force in the next physics step, so
			// velocity read right after the call is unchanged.
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		// One fixed step of motion for a body the physics moves.
		internal void Integrate(float dt)
		{
			// Only gravity and velocity move the body: there is no drag, no turning from
			// angularVelocity and no contact response, so solid bodies pass through each other
			// where Unity would push them apart.
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
	}

	// Finds the collider pairs that start touching each fixed step and sends OnTriggerEnter / OnCollisionEnter.
	static class PhysicsWorld
	{
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Step(float dt)
		{
			var colliders = new List<Collider>();
			foreach (GameObject go in EngineLoop.SceneObjects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is Rigidbody body && !body.destroyed) body.Integrate(dt);
					if (c is Collider col && col.enabled && !col.destroyed) colliders.Add(col);
				}
			}
			int n = colliders.Count;
			var bodies = new Rigidbody[n];
			var centres = new Vector3[n];
			var radii = new float[n];
			var halves = new Vector2[n];
			for (int i = 0; i < n; i++)
			{
				bodies[i] = colliders[i].attachedRigidbody;
				colliders[i].Shape(out centres[i], out radii[i], out halves[i]);
			}
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ReferenceEquals(ra, rb)) continue;
					Collider a = colliders[i], b = colliders[j];
					bool trigger = a.isTrigger || b.isTrigger;
					// As in Unity, a solid contact needs a body the physics moves.
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (!Overlap(centres[i], radii[i], halves[i], centres[j], radii[j], halves[j])) continue;
					now.Add((a, b));
					// Only Enter messages are sent and there is no layer collision matrix; Unity
					// also sends Stay and Exit messages and skips pairs whose layers are set not
					// to collide.
					if (touching.Contains((a, b))) continue;
					if (trigger)
					{
						SendTo(a, ra, "OnTriggerEnter", b);
						SendTo(b, rb, "OnTriggerEnter", a);
					}
					else
					{
						SendTo(a, ra, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb });
						SendTo(b, rb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra });
					}
				}
			touching.Clear();
			touching.UnionWith(now);
		}

		// The message goes to the collider's object and, when the collider sits on a child, to the body's object too.
		static void SendTo(Collider col, Rigidbody body, string message, object arg)
		{
			if (col.destroyed || !col.gameObject.activeInHierarchy) return;
			EngineLoop.MessageAll(col.gameObject, message, arg);
			if (body != null && body.gameObject != col.gameObject) EngineLoop.MessageAll(body.gameObject, message, arg);
		}

		// Circles (radius > 0) and boxes (half sizes) in the XY plane.
		static bool Overlap(Vector3 ca, float ra, Vector2 ha, Vector3 cb, float rb, Vector2 hb)
		{
			// Only X and Y are compared; z positions and depth are ignored, unlike Unity's 3D
			// physics.
			float dx = cb.x - ca.x, dy = cb.y - ca.y;
			if (ra > 0f && rb > 0f) return dx * dx + dy * dy < (ra + rb) * (ra + rb);
			if (ra <= 0f && rb <= 0f) return Math.Abs(dx) < ha.x + hb.x && Math.Abs(dy) < ha.y + hb.y;
			// Circle against box: the box point nearest the circle's centre.
			Vector3 circle = ra > 0f ? ca : cb, box = ra > 0f ? cb : ca;
			float r = Math.Max(ra, rb);
			Vector2 half = ra > 0f ? hb : ha;
			float nx = Mathf.Clamp(circle.x, box.x - half.x, box.x + half.x), ny = Mathf.Clamp(circle.y, box.y - half.y, box.y + half.y);
			return (circle.x - nx) * (circle.x - nx) + (circle.y - ny) * (circle.y - ny) < r * r;
		}
	}
}
