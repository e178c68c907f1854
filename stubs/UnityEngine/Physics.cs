// Stand-in for UnityEngine.Physics: ray and sphere casts against the live colliders, and the host's physics step: each
// non-kinematic body falls by gravity if it uses it and moves by its velocity, and colliders that touch, where one has
// a body, get the trigger or collision messages. No solver: nothing bounces, pushes out or turns; the scripts react.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		private static readonly Vector3 DEFAULT_GRAVITY = new Vector3(0f, -9.81f, 0f);
		private const int IGNORE_RAYCAST_LAYER = 2;

		public static Vector3 gravity = DEFAULT_GRAVITY;

		private static HashSet<(Collider, Collider)> sm_ignored = new HashSet<(Collider, Collider)>();
		// The pairs that touched in the last step, and whether theirs was a trigger contact.
		private static Dictionary<(Collider, Collider), bool> sm_touching = new Dictionary<(Collider, Collider), bool>();

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return CastAll(ray, 0f, Mathf.Infinity);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			return CastAll(new Ray(origin, direction), 0f, distance);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction)
		{
			return CastAll(new Ray(origin, direction), radius, Mathf.Infinity);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance)
		{
			return CastAll(new Ray(origin, direction), radius, distance);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			sm_ignored.Add((collider1, collider2));
			sm_ignored.Add((collider2, collider1));
		}

		internal static void Step(float deltaTime)
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in EngineHost.AllObjects.ToArray())
			{
				foreach (Component c in go.m_components.ToArray())
				{
					Rigidbody body = c as Rigidbody;
					if (body != null && !body.isKinematic && !body.m_destroyed && go.activeInHierarchy)
					{
						body.velocity += body.useGravity ? gravity * deltaTime : Vector3.zero;
						body.position += body.velocity * deltaTime;
					}
					if (c is Collider && ((Collider)c).IsLive)
					{
						colliders.Add((Collider)c);
					}
				}
			}
			// Each collider's body and box once, as the bodies stand after moving.
			Rigidbody[] bodies = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
			Bounds[] bounds = colliders.ConvertAll(c => c.WorldBounds()).ToArray();
			Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || sm_ignored.Contains((a, b)) || !a.IsLive || !b.IsLive || !a.Touches(bounds[j]) || !b.Touches(bounds[i]))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					touching[(a, b)] = trigger;
					string phase = sm_touching.ContainsKey((a, b)) ? "Stay" : "Enter";
					Report(a, b, trigger, phase);
					Report(b, a, trigger, phase);
				}
			}
			foreach (KeyValuePair<(Collider, Collider), bool> pair in sm_touching)
			{
				Collider a = pair.Key.Item1;
				Collider b = pair.Key.Item2;
				if (!touching.ContainsKey(pair.Key) && a.IsLive && b.IsLive)
				{
					Report(a, b, pair.Value, "Exit");
					Report(b, a, pair.Value, "Exit");
				}
			}
			sm_touching = touching;
		}

		// A trigger message gets the other collider; a collision message a Collision with the middle of the overlap,
		// its normal pointing out of the other, and the other's velocity relative to this one's. Both the collider's
		// object and its body's get it.
		private static void Report(Collider self, Collider other, bool trigger, string phase)
		{
			object value = other;
			if (!trigger)
			{
				Bounds mine = self.WorldBounds();
				Bounds theirs = other.WorldBounds();
				Vector3 lo = mine.min;
				Vector3 hi = mine.max;
				Vector3 point = new Vector3(Middle(lo.x, hi.x, theirs.min.x, theirs.max.x), Middle(lo.y, hi.y, theirs.min.y, theirs.max.y), Middle(lo.z, hi.z, theirs.min.z, theirs.max.z));
				Vector3 normal = mine.center == point ? mine.center - theirs.center : mine.center - point;
				value = new Collision(other, Velocity(other) - Velocity(self), new ContactPoint(point, normal.normalized));
			}
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Messages.Send(self.gameObject, message, value, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				Messages.Send(body.gameObject, message, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		private static float Middle(float lo, float hi, float otherLo, float otherHi)
		{
			return (Mathf.Max(lo, otherLo) + Mathf.Min(hi, otherHi)) * 0.5f;
		}

		private static Vector3 Velocity(Collider collider)
		{
			Rigidbody body = collider.attachedRigidbody;
			return body == null ? Vector3.zero : body.velocity;
		}

		// Hits on every enabled collider of an active object, triggers included, nearest first; objects on
		// the "Ignore Raycast" layer (2) are left out, as Unity's default layer mask does.
		private static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction == Vector3.zero)
			{
				return hits.ToArray();
			}
			foreach (GameObject go in EngineHost.AllObjects.ToArray())
			{
				if (go.layer == IGNORE_RAYCAST_LAYER)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					Collider collider = c as Collider;
					RaycastHit hit;
					if (collider != null && collider.IsLive && collider.Cast(ray, radius, maxDistance, out hit))
					{
						hits.Add(hit);
					}
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		internal static void Reset()
		{
			gravity = DEFAULT_GRAVITY;
			sm_ignored.Clear();
			sm_touching.Clear();
		}
	}
}
