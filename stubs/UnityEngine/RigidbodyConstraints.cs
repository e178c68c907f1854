// Stand-in for UnityEngine.RigidbodyConstraints: the axes a Rigidbody may not move along.
namespace UnityEngine
{
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14
	}
}
