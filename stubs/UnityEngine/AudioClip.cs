// Stand-in for UnityEngine.AudioClip: a name and a length in seconds that a test can set; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip()
		{
		}

		public AudioClip(string name, float length)
		{
			m_name = name;
			this.length = length;
		}

		public float length { get; set; }
	}
}
