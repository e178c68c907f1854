// Stand-in for UnityEngine.RaycastHit: where a ray or sphere cast met a collider.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private Vector3 m_point;
		private Vector3 m_normal;
		private float m_distance;
		private Collider m_collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_collider = collider;
			m_point = point;
			m_normal = normal;
			m_distance = distance;
		}

		internal Vector3 point
		{
			get { return m_point; }
			set { m_point = value; }
		}

		internal Vector3 normal
		{
			get { return m_normal; }
			set { m_normal = value; }
		}

		public float distance
		{
			get { return m_distance; }
			set { m_distance = value; }
		}

		public Collider collider
		{
			get { return m_collider; }
		}

		public Transform transform
		{
			get { return m_collider == null ? null : m_collider.transform; }
		}

		internal Rigidbody rigidbody
		{
			get { return m_collider == null ? null : m_collider.attachedRigidbody; }
		}
	}
}
