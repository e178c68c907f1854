// Stand-in for UnityEngine.AudioListener: the global volume and pause; nothing is heard.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;

		internal static void Reset()
		{
			volume = 1f;
			pause = false;
		}
	}
}
