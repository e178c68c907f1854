// Stand-in for UnityEngine.ParticleSystem: keeps its settings and whether it plays; no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Not played yet: it plays, as Unity starts it with its object.
		[System.NonSerialized]
		private bool? m_playing;

		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float gravityModifier;

		public bool isPlaying
		{
			get { return m_playing ?? true; }
		}

		public void Play()
		{
			m_playing = true;
		}
	}
}
