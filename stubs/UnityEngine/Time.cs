// Stand-in for UnityEngine.Time: the host's frame clock.
namespace UnityEngine
{
	public static class Time
	{
		private static float sm_time;
		private static float sm_deltaTime;
		private static float sm_levelLoadTime;
		private static int sm_frameCount;

		internal static float fixedDeltaTime = 0.02f;

		public static float time
		{
			get { return sm_time; }
		}

		public static float deltaTime
		{
			get { return sm_deltaTime; }
		}

		/// <summary>
		/// Gives game time here; Unity's counts real seconds since startup.
		/// </summary>
		public static float realtimeSinceStartup
		{
			get { return sm_time; }
		}

		public static float timeSinceLevelLoad
		{
			get { return sm_time - sm_levelLoadTime; }
		}

		internal static int frameCount
		{
			get { return sm_frameCount; }
		}

		internal static void BeginFrame(float deltaTime)
		{
			sm_frameCount++;
			sm_deltaTime = deltaTime;
			// Unity's fixedDeltaTime does not follow the frame length.
			fixedDeltaTime = deltaTime;
			sm_time += deltaTime;
		}

		internal static void LevelLoaded()
		{
			sm_levelLoadTime = sm_time;
		}

		internal static void Reset()
		{
			sm_time = 0.0f;
			sm_deltaTime = 0.0f;
			sm_levelLoadTime = 0.0f;
			sm_frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
