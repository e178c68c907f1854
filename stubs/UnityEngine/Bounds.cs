// Stand-in for UnityEngine.Bounds: an axis-aligned box given by centre and half-size (extents).
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_center = center;
			m_extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_extents * 2f; }
			set { m_extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_extents; }
			set { m_extents = value; }
		}

		/// <summary>
		/// Internal in this stub, where Unity's Bounds makes min and max public.
		/// </summary>
		internal Vector3 min
		{
			get { return m_center - m_extents; }
			set { SetFromCorners(value, max); }
		}

		internal Vector3 max
		{
			get { return m_center + m_extents; }
			set { SetFromCorners(min, value); }
		}

		// Faces count as inside.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Touching boxes count as intersecting.
		public bool Intersects(Bounds other)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 otherLo = other.min;
			Vector3 otherHi = other.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
		}

		/// <summary>
		/// Internal and point-only in this stub; Unity's Encapsulate is public and also has an
		/// overload that takes a Bounds.
		/// </summary>
		internal void Encapsulate(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			SetFromCorners(
				new Vector3(Mathf.Min(lo.x, point.x), Mathf.Min(lo.y, point.y), Mathf.Min(lo.z, point.z)),
				new Vector3(Mathf.Max(hi.x, point.x), Mathf.Max(hi.y, point.y), Mathf.Max(hi.z, point.z)));
		}

		// distance is how far along the ray it enters the box; negative when the ray starts inside.
		internal bool IntersectRay(Ray ray, out float distance)
		{
			// IntersectRay is internal in this stub, while Unity's is public.
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			double near = double.NegativeInfinity;
			double far = double.PositiveInfinity;
			if (!ClipSlab(o.x, d.x, lo.x, hi.x, ref near, ref far) || !ClipSlab(o.y, d.y, lo.y, hi.y, ref near, ref far) || !ClipSlab(o.z, d.z, lo.z, hi.z, ref near, ref far) || far < 0.0)
			{
				distance = 0f;
				return false;
			}
			distance = (float)near;
			return true;
		}

		private static bool ClipSlab(float origin, float direction, float lo, float hi, ref double near, ref double far)
		{
			if (direction == 0f)
				return origin >= lo && origin <= hi;
			double t1 = ((double)lo - origin) / direction;
			double t2 = ((double)hi - origin) / direction;
			if (t1 > t2)
			{
				double swap = t1;
				t1 = t2;
				t2 = swap;
			}
			if (t1 > near)
				near = t1;
			if (t2 < far)
				far = t2;
			return near <= far;
		}

		private void SetFromCorners(Vector3 lo, Vector3 hi)
		{
			m_extents = (hi - lo) * 0.5f;
			m_center = lo + m_extents;
		}
	}
}
