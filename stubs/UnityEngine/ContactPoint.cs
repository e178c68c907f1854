// Stand-in for UnityEngine.ContactPoint: one contact of a Collision, as the host builds it.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal)
		{
			this.point = point;
			this.normal = normal;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}
}
