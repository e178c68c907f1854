// Stand-in for UnityEngine.Light: a Behaviour that keeps its range; nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float range = 10f;
	}
}
