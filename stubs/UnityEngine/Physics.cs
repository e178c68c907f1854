// Stand-in for UnityEngine.Physics: gravity, and ray and sphere casts against the live colliders; no simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		private static readonly Vector3 DEFAULT_GRAVITY = new Vector3(0f, -9.81f, 0f);
		private const int IGNORE_RAYCAST_LAYER = 2;

		public static Vector3 gravity = DEFAULT_GRAVITY;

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

		// Nothing collides without a simulation, so there is no pair to keep apart.
		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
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
		}
	}
}
