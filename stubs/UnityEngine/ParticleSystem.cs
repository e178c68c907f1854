// Stand-in for UnityEngine.ParticleSystem: keeps its settings; it plays from the start, as Unity starts it with its
// object, and nothing stops it; no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float gravityModifier;

		public bool isPlaying
		{
			get { return true; }
		}

		// It plays already.
		public void Play()
		{
		}
	}
}
