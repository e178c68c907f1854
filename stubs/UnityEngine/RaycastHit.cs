// Stand-in for UnityEngine.RaycastHit: the collider a ray or sphere cast met, and how far along the cast.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private float m_distance;
		private Collider m_collider;

		internal RaycastHit(Collider collider, float distance)
		{
			m_collider = collider;
			m_distance = distance;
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
	}
}
