// Stand-in for UnityEngine.SerializeField: a private field Instantiate copies.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}
}
