// Stand-in for the engine (not the engine itself): bodies, box colliders, a fixed joint, ray queries
// and a plain physics step: gravity, drag, pushing bodies out of solid boxes, trigger and collision
// messages. Colliders are axis-aligned boxes; rotation does not turn them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Impulse, VelocityChange }

	public sealed class Rigidbody : Component
	{
		bool kinematic;

		public Vector3 velocity;
		public float mass = 1;
		public float drag;
		public bool useGravity = true;

		/// <summary>A kinematic body is moved only by scripts; making it kinematic stops it.</summary>
		public bool isKinematic
		{
			get => kinematic;
			set { kinematic = value; if (value) velocity = Vector3.zero; }
		}

		public Vector3 position { get => transform.position; set => transform.position = value; }

		public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Impulse ? force / mass : force;

		/// <summary>The force in the body's own axes.</summary>
		public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.rotation * force, mode);

		public void MoveRotation(Quaternion rot) => transform.rotation = rot;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		public abstract Bounds bounds { get; }

		/// <summary>The body of its own GameObject, else of the nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody)
						return t.rigidbody;
				return null;
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds =>
			new Bounds(transform.position + Vector3.Scale(center, transform.localScale), Vector3.Scale(size, transform.localScale));
	}

	/// <summary>A unit cube's renderer: its bounds come from the position and localScale.</summary>
	public class Renderer : Component
	{
		public Bounds bounds => new Bounds(transform.position, transform.localScale);
	}

	public sealed class MeshRenderer : Renderer {}

	/// <summary>Keeps its body where it was against connectedBody when the link was made.</summary>
	public sealed class FixedJoint : Component
	{
		Rigidbody connected;
		internal Vector3 offset;

		public bool enableCollision;

		public Rigidbody connectedBody
		{
			get => connected;
			set
			{
				connected = value;
				if (value)
					offset = rigidbody.position - value.position;
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;

		public Transform transform => collider ? collider.transform : null;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public sealed class Collision
	{
		/// <summary>The other object.</summary>
		public GameObject gameObject;
		/// <summary>Normals point from the other collider towards the receiving one.</summary>
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		const float Gravity = -9.81f, TouchTolerance = 0.001f;

		/// <summary>Colliders as ordered pairs (lower id first).</summary>
		record struct Pair(Collider a, Collider b);

		static HashSet<Pair> triggerPairs = new HashSet<Pair>(), collisionPairs = new HashSet<Pair>();

		internal static void Reset()
		{
			triggerPairs.Clear();
			collisionPairs.Clear();
		}

		static List<T> Active<T>() where T : Component =>
			Host.ActiveObjects().SelectMany(go => go.components.OfType<T>().Where(c => !c.destroyed)).ToList();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
			Raycast(origin, direction, out hitInfo, float.MaxValue, -1);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
			Raycast(origin, direction, out hitInfo, maxDistance, -1);

		/// <summary>The nearest collider in the mask, triggers included, skipping any that contains the origin.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0)
				return false;
			float nearest = maxDistance;
			foreach (Collider c in Active<Collider>())
			{
				Bounds b = c.bounds;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(origin))
					continue;
				float near = 0, far = float.MaxValue;
				int axis = -1;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-8f)
					{
						if (origin[i] < b.min[i] || origin[i] > b.max[i])
							near = float.MaxValue;
						continue;
					}
					float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
					if (t1 > t2)
						(t1, t2) = (t2, t1);
					if (t1 > near)
					{
						near = t1;
						axis = i;
					}
					far = MathF.Min(far, t2);
				}
				if (axis < 0 || near > far || near > nearest)
					continue;
				Vector3 normal = Vector3.zero;
				normal[axis] = d[axis] > 0 ? -1 : 1;
				hitInfo = new RaycastHit { point = origin + d * near, normal = normal, distance = near, collider = c };
				nearest = near;
			}
			return hitInfo.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end) =>
			Raycast(start, end - start, out _, (end - start).magnitude, -1);

		/// <summary>Overlap of the two boxes on each axis (negative where they are apart).</summary>
		static Vector3 Overlap(Bounds a, Bounds b)
		{
			Vector3 o = Vector3.zero;
			for (int i = 0; i < 3; i++)
				o[i] = MathF.Min(a.max[i], b.max[i]) - MathF.Max(a.min[i], b.min[i]);
			return o;
		}

		static int LeastAxis(Vector3 overlap) =>
			overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;

		/// <summary>The axis direction of least overlap, pointing from b towards a.</summary>
		static Vector3 Normal(Bounds a, Bounds b, int axis)
		{
			Vector3 n = Vector3.zero;
			n[axis] = a.center[axis] < b.center[axis] ? -1 : 1;
			return n;
		}

		static bool Moving(Rigidbody body) => body && !body.isKinematic;

		static bool Joined(List<FixedJoint> joints, Rigidbody a, Rigidbody b) =>
			joints.Any(j => !j.enableCollision &&
				(j.rigidbody == a && j.connectedBody == b || j.rigidbody == b && j.connectedBody == a));

		/// <summary>One fixed step: move, join, push out of solids, then trigger and collision messages.</summary>
		internal static void Simulate()
		{
			float dt = Time.fixedDeltaTime;
			List<Collider> colliders = Active<Collider>();
			List<FixedJoint> joints = Active<FixedJoint>().Where(j => j.rigidbody && j.connectedBody).ToList();

			foreach (Rigidbody body in Active<Rigidbody>().Where(Moving))
			{
				if (body.useGravity)
					body.velocity.y += Gravity * dt;
				body.velocity *= 1 / (1 + body.drag * dt);
				body.position += body.velocity * dt;
			}
			foreach (FixedJoint joint in joints)
			{
				joint.rigidbody.position = joint.connectedBody.position + joint.offset;
				joint.rigidbody.velocity = joint.connectedBody.velocity;
			}

			List<Collider> solids = colliders.Where(c => !c.isTrigger).ToList();
			for (int pass = 0; pass < 3; pass++)
				foreach (Collider a in solids)
				{
					Rigidbody body = a.attachedRigidbody;
					if (!Moving(body))
						continue;
					foreach (Collider b in solids)
					{
						Rigidbody other = b.attachedRigidbody;
						if (other == body || Joined(joints, body, other) || Moving(other) && other.mass < body.mass)
							continue;
						Bounds ba = a.bounds, bb = b.bounds;
						Vector3 overlap = Overlap(ba, bb);
						if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0)
							continue;
						int axis = LeastAxis(overlap);
						Vector3 n = Normal(ba, bb, axis);
						body.position += n * overlap[axis];
						Vector3 relative = body.velocity - (Moving(other) ? other.velocity : Vector3.zero);
						float into = Vector3.Dot(relative, n);
						if (into < 0)
							body.velocity -= n * into;
					}
				}

			var triggers = new HashSet<Pair>();
			var collisions = new Dictionary<Pair, ContactPoint>();
			foreach (Collider a in colliders)
				foreach (Collider b in colliders)
				{
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (a.id >= b.id || ra && ra == rb)
						continue;
					Bounds ba = a.bounds, bb = b.bounds;
					Vector3 overlap = Overlap(ba, bb);
					if (overlap.x < -TouchTolerance || overlap.y < -TouchTolerance || overlap.z < -TouchTolerance)
						continue;
					if (a.isTrigger || b.isTrigger)
					{
						if ((ra || rb) && ba.Intersects(bb))
							triggers.Add(new Pair(a, b));
					}
					else if ((Moving(ra) || Moving(rb)) && !Joined(joints, ra, rb))
					{
						Vector3 point = Vector3.zero;
						for (int i = 0; i < 3; i++)
							point[i] = MathF.Max(ba.min[i], bb.min[i]) + overlap[i] / 2;
						collisions[new Pair(a, b)] = new ContactPoint { point = point, normal = Normal(ba, bb, LeastAxis(overlap)) };
					}
				}

			foreach (Pair p in triggers)
			{
				SendBoth(p, triggerPairs.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p.b, p.a);
			}
			foreach (Pair p in triggerPairs.Where(p => !triggers.Contains(p)))
				SendBoth(p, "OnTriggerExit", p.b, p.a);
			triggerPairs = triggers;

			foreach (KeyValuePair<Pair, ContactPoint> c in collisions)
			{
				Pair p = c.Key;
				ContactPoint contact = c.Value, reversed = new ContactPoint { point = contact.point, normal = -contact.normal };
				SendBoth(p, collisionPairs.Contains(p) ? "OnCollisionStay" : "OnCollisionEnter",
					new Collision { gameObject = p.b.gameObject, contacts = new[] { contact } },
					new Collision { gameObject = p.a.gameObject, contacts = new[] { reversed } });
			}
			collisionPairs = new HashSet<Pair>(collisions.Keys);
		}

		/// <summary>Sends toA to the scripts of a's GameObject and toB to b's, while both are still in the level.</summary>
		static void SendBoth(Pair p, string message, object toA, object toB)
		{
			if (!p.a || !p.b || !p.a.gameObject.activeInHierarchy || !p.b.gameObject.activeInHierarchy)
				return;
			Host.Send(p.a.gameObject, message, toA);
			Host.Send(p.b.gameObject, message, toB);
		}
	}
}
