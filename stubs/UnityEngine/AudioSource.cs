// Stand-in for UnityEngine.AudioSource: keeps its settings and whether it plays; nothing is heard.
// A clip that does not loop stops playing once its length (over the pitch) has passed; a clip of length 0 plays until stopped.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[System.NonSerialized]
		private bool m_playing;
		[System.NonSerialized]
		private float m_startTime;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		public bool isPlaying
		{
			get
			{
				if (!m_playing || clip == null)
				{
					return false;
				}
				if (loop || clip.length <= 0f || pitch == 0f)
				{
					return true;
				}
				return Time.time - m_startTime < clip.length / Mathf.Abs(pitch);
			}
		}

		public void Play()
		{
			m_playing = clip != null;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}

	}
}
