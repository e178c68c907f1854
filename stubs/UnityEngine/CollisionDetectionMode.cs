// Stand-in for UnityEngine.CollisionDetectionMode: kept on the Rigidbody, no effect.
namespace UnityEngine
{
	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}
}
