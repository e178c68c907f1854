// Stand-in for UnityEngine.ParticleEmitter: keeps its particle sizes; no particles.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
	}
}
