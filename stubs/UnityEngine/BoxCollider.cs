// Stand-in for UnityEngine.BoxCollider: a box of center and size taken through the transform.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		internal Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return WorldBoxBounds(new Bounds(center, size));
		}
	}
}
