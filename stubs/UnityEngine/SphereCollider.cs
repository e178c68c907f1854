// Stand-in for UnityEngine.SphereCollider: a sphere whose radius scales with the largest lossyScale component.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.position, Vector3.one * (2.0f * r));
		}
	}
}
