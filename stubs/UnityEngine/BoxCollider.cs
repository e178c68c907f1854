// Stand-in for UnityEngine.BoxCollider: a box of its size about its object's origin, taken through the transform.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return WorldBoxBounds(new Bounds(Vector3.zero, size));
		}
	}
}
