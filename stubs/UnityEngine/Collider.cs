// Stand-in for UnityEngine.Collider: a shape in world space that rays, sphere casts and the physics step's contacts test
// against.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Empty when the collider is disabled or its object inactive, as in Unity.
		public Bounds bounds
		{
			get { return IsLive ? WorldBounds() : new Bounds(); }
		}

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					Rigidbody body = t.m_gameObject.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			if (!IsLive)
			{
				hitInfo = new RaycastHit();
				return false;
			}
			return Cast(ray, 0f, distance, out hitInfo);
		}

		internal bool IsLive
		{
			get { return enabled && !m_destroyed && m_gameObject != null && !m_gameObject.m_isAsset && !m_gameObject.m_destroyed && m_gameObject.activeInHierarchy; }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Sweeps a sphere of the given radius (0: a ray) along the ray against the world bounds. A ray starting
		// inside misses; a sphere overlapping at the start hits at distance 0.
		internal virtual bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			Bounds b = WorldBounds();
			b.size += Vector3.one * (2.0f * radius);
			float distance;
			bool hits = b.IntersectRay(ray, out distance) && distance <= maxDistance && (distance >= 0.0f || radius > 0.0f);
			distance = Mathf.Max(distance, 0.0f);
			hit = new RaycastHit(this, distance);
			return hits;
		}

		// Whether the shape touches a world-space box.
		internal virtual bool Touches(Bounds box)
		{
			return WorldBounds().Intersects(box);
		}

		// World-space axis-aligned box around a local box taken through the transform.
		internal Bounds WorldBoxBounds(Bounds local)
		{
			Vector3 lo = local.min;
			Vector3 hi = local.max;
			Bounds world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
			}
			return world;
		}
	}
}
