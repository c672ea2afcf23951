// Stand-in of Unity's physics (Collider, SphereCollider, CapsuleCollider, BoxCollider, Rigidbody,
// Joint, Physics, RaycastHit): not Unity, a plain replacement. Bodies integrate velocity, gravity,
// drag and torque; triggers report overlaps of the colliders' world shapes; rays hit non-trigger
// colliders. There is no contact solving.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// This stub defines only Ignore. Unity also has UseGlobal and Collide.
	/// </summary>
	public enum QueryTriggerInteraction { Ignore = 1 }

	public struct RaycastHit
	{
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; null != t; t = t.parent)
					if (null != t.GetComponent<Rigidbody>())
						return t.GetComponent<Rigidbody>();
				return null;
			}
		}

		// World shape: a segment widened by a radius, or an axis-aligned box.
		internal virtual void GetShape(out Vector3 a, out Vector3 b, out float radius) { a = b = transform.position; radius = 0; }
		internal virtual bool IsBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

		internal float MaxScale(bool withY)
		{
			Vector3 s = transform.lossyScale;
			float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			return withY ? Mathf.Max(m, Mathf.Abs(s.y)) : m;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void GetShape(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(center);
			r = radius * MaxScale(true);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;

		internal override void GetShape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 c = transform.TransformPoint(center);
			r = radius * MaxScale(false);
			float half = Mathf.Max(0, height * Mathf.Abs(transform.lossyScale.y) * 0.5f - r);
			a = c - transform.up * half;
			b = c + transform.up * half;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// The box stays aligned with the world axes whatever the transform's rotation, and Abs
		/// folds away any negative scale. Unity's BoxCollider turns with its transform.
		/// </summary>
		internal override bool IsBox(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(size, transform.lossyScale);
			Vector3 half = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) * 0.5f;
			min = c - half;
			max = c + half;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;

		Vector3? m_MovePosition;
		Quaternion? m_MoveRotation;
		Vector3 m_Torque;

		public void MovePosition(Vector3 position) => m_MovePosition = position;
		public void MoveRotation(Quaternion rotation) => m_MoveRotation = rotation;
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		/// <summary>
		/// The torque goes straight into angular velocity on the next Step, scaled only by dt.
		/// Unity divides by the inertia tensor, so spin rates differ from Unity's.
		/// </summary>
		public void AddTorque(Vector3 torque) => m_Torque += torque;

		internal void Step(float dt)
		{
			if (m_MovePosition.HasValue)
				transform.position = m_MovePosition.Value;
			if (m_MoveRotation.HasValue)
				transform.rotation = m_MoveRotation.Value;
			m_MovePosition = null;
			m_MoveRotation = null;
			if (isKinematic)
				return;
			angularVelocity += m_Torque * dt;
			m_Torque = Vector3.zero;
			if (useGravity)
				velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			transform.position += velocity * dt;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0)
				transform.rotation = Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation;
		}
	}

	public class Joint : Component
	{
		/// <summary>
		/// This only holds the reference, and nothing here ties the two bodies together. Unity's
		/// joints constrain the bodies during the physics step.
		/// </summary>
		public Rigidbody connectedBody;
	}

	public class CharacterJoint : Joint
	{
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> ms_Overlaps = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			ms_Overlaps.Clear();
		}

		static bool IsLive(Collider c) => !c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy;

		static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			foreach (Component c in Host.ms_Components)
				if (c is Collider collider && IsLive(collider))
					list.Add(collider);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (Component c in Host.ms_Components.ToArray())
				if (c is Rigidbody rb && !rb.m_Destroyed && rb.gameObject.activeInHierarchy)
					rb.Step(dt);

			List<Collider> colliders = LiveColliders();
			var overlaps = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; ++i)
			{
				for (int j = i + 1; j < colliders.Count; ++j)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((a.isTrigger || b.isTrigger) && (null != ra || null != rb) && ra != rb && Overlap(a, b))
						overlaps.Add((a, b));
				}
			}
			foreach (var pair in overlaps)
				if (!ms_Overlaps.Contains(pair))
					Send(pair, "OnTriggerEnter");
			foreach (var pair in ms_Overlaps)
				if (!overlaps.Contains(pair) && IsLive(pair.Item1) && IsLive(pair.Item2))
					Send(pair, "OnTriggerExit");
			ms_Overlaps = overlaps;
		}

		static void Send((Collider, Collider) pair, string message)
		{
			foreach (MonoBehaviour mb in pair.Item1.GetComponents<MonoBehaviour>())
				if (mb.m_Awoken)
					Host.Call(mb, message, pair.Item2);
			foreach (MonoBehaviour mb in pair.Item2.GetComponents<MonoBehaviour>())
				if (mb.m_Awoken)
					Host.Call(mb, message, pair.Item1);
		}

		static bool Overlap(Collider a, Collider b)
		{
			bool boxA = a.IsBox(out Vector3 minA, out Vector3 maxA), boxB = b.IsBox(out Vector3 minB, out Vector3 maxB);
			if (boxA && boxB)
				return minA.x <= maxB.x && minB.x <= maxA.x && minA.y <= maxB.y && minB.y <= maxA.y && minA.z <= maxB.z && minB.z <= maxA.z;
			if (boxA)
				return Overlap(b, minA, maxA);
			if (boxB)
				return Overlap(a, minB, maxB);
			a.GetShape(out Vector3 p1, out Vector3 q1, out float r1);
			b.GetShape(out Vector3 p2, out Vector3 q2, out float r2);
			return SegmentDistance(p1, q1, p2, q2) <= r1 + r2;
		}

		static bool Overlap(Collider c, Vector3 min, Vector3 max)
		{
			c.GetShape(out Vector3 p, out Vector3 q, out float r);
			for (int i = 0; i <= 16; ++i)
			{
				Vector3 point = Vector3.Lerp(p, q, i / 16.0f);
				Vector3 closest = new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
				if (Vector3.Distance(point, closest) <= r)
					return true;
			}
			return false;
		}

		// Closest distance of two segments.
		static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0, t = 0;
			if (a <= 1e-8f && e <= 1e-8f)
				return r.magnitude;
			if (a <= 1e-8f)
				t = Mathf.Clamp01(f / e);
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-8f)
					s = Mathf.Clamp01(-c / a);
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom != 0 ? Mathf.Clamp01((b * f - c * e) / denom) : 0;
					t = (b * s + f) / e;
					if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); }
					else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			return Vector3.Distance(p1 + d1 * s, p2 + d2 * t);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			SphereCast(origin, 0, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

		/// <summary>The sphere is its centre line, the colliders widened by its radius; colliders around the origin are not hit.</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			direction.Normalize();
			foreach (Collider c in LiveColliders())
			{
				if ((c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) || 0 == ((1 << c.gameObject.layer) & layerMask))
					continue;
				float distance;
				Vector3 normal;
				bool hit;
				if (!c.IsBox(out Vector3 min, out Vector3 max))
				{
					c.GetShape(out Vector3 a, out Vector3 b, out float r);
					if (a == b)
						hit = HitSphere(origin, direction, a, r + radius, out distance, out normal);
					else
					{
						Vector3 extent = new Vector3(r, r, r);
						// A capsule is tested against its axis-aligned bounding box, grown by its
						// radius. Rays that pass near a capsule's rounded ends, or beside a tilted
						// capsule, can therefore hit where Unity's exact capsule test misses.
						hit = HitBox(origin, direction, Min(a, b) - extent, Max(a, b) + extent, radius, out distance, out normal);
					}
				}
				else
					hit = HitBox(origin, direction, min, max, radius, out distance, out normal);
				if (hit && distance <= maxDistance && distance < hitInfo.distance)
					hitInfo = new RaycastHit { distance = distance, normal = normal, collider = c };
			}
			return null != hitInfo.collider;
		}

		static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));

		static bool HitSphere(Vector3 origin, Vector3 dir, Vector3 center, float r, out float distance, out Vector3 normal)
		{
			Vector3 m = origin - center;
			float b = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - r * r, disc = b * b - c;
			distance = -b - Mathf.Sqrt(Mathf.Max(0, disc));
			normal = (origin + dir * distance - center).normalized;
			return c > 0 && disc >= 0 && distance >= 0;
		}

		static bool HitBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, float widen, out float distance, out Vector3 normal)
		{
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			float[] lo = { min.x - widen, min.y - widen, min.z - widen }, hi = { max.x + widen, max.y + widen, max.z + widen };
			float enter = float.MinValue, exit = float.MaxValue;
			int axis = 0;
			for (int i = 0; i < 3; ++i)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						enter = float.MaxValue;
					continue;
				}
				float t0 = (lo[i] - o[i]) / d[i], t1 = (hi[i] - o[i]) / d[i];
				if (t0 > t1) { float tmp = t0; t0 = t1; t1 = tmp; }
				if (t0 > enter) { enter = t0; axis = i; }
				exit = Mathf.Min(exit, t1);
			}
			distance = enter;
			float[] n = new float[3];
			n[axis] = -Mathf.Sign(d[axis]);
			normal = new Vector3(n[0], n[1], n[2]);
			return enter <= exit && enter >= 0 && enter != float.MaxValue;
		}
	}
}
