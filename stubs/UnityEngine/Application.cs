// Stand-in for UnityEngine.Application: level loading through the engine host, URLs, quitting. The tamper
// check is always in force: genuineCheckAvailable is true and genuine is false.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class Application
	{
		private static string sm_loadedLevelName = "";
		private static int sm_loadedLevel;

		public static bool runInBackground;
		public static int targetFrameRate = -1;

		// Every address OpenURL was asked to open, and whether Quit was called.
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitCalled;

		public static string loadedLevelName
		{
			get { return sm_loadedLevelName; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool genuineCheckAvailable
		{
			get { return true; }
		}

		public static bool genuine
		{
			get { return false; }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				string english = language == "iv" ? "" : CultureInfo.GetCultureInfo(language).EnglishName;
				SystemLanguage result;
				return Enum.TryParse(english.Split(' ', '(')[0], out result) ? result : SystemLanguage.Unknown;
			}
		}

		public static void LoadLevel(string name)
		{
			EngineHost.RequestLevel(name);
		}

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			QuitCalled = true;
			EngineHost.Quit();
		}

		internal static void SetLoadedLevel(string name, int index)
		{
			sm_loadedLevelName = name;
			sm_loadedLevel = index;
		}

		internal static void Reset()
		{
			sm_loadedLevelName = "";
			sm_loadedLevel = 0;
			runInBackground = false;
			targetFrameRate = -1;
			OpenedURLs.Clear();
			QuitCalled = false;
		}
	}
}
