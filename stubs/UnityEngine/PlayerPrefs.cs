// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in memory, read lazily from and written by
// Save to playerprefs.json in the folder UNITY_STANDIN_PREFS names (default ~/.unity-standin).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FOLDER_VARIABLE = "UNITY_STANDIN_PREFS";
		private const string DEFAULT_FOLDER = ".unity-standin";
		private const string FILE_NAME = "playerprefs.json";

		private sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static readonly JsonSerializerOptions sm_json = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
		};

		private static Store sm_store;

		private static Store Values
		{
			get
			{
				if (sm_store == null)
				{
					sm_store = Load();
				}
				return sm_store;
			}
		}

		private static string FilePath
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable(FOLDER_VARIABLE);
				if (string.IsNullOrEmpty(folder))
				{
					folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), DEFAULT_FOLDER);
				}
				return Path.Combine(folder, FILE_NAME);
			}
		}

		private static void Remove(string key)
		{
			Values.Ints.Remove(key);
			Values.Floats.Remove(key);
			Values.Strings.Remove(key);
		}

		private static Store Load()
		{
			string path = FilePath;
			if (!File.Exists(path))
			{
				return new Store();
			}
			try
			{
				return JsonSerializer.Deserialize<Store>(File.ReadAllText(path), sm_json) ?? new Store();
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
				return new Store();
			}
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Values.Ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Values.Floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Values.Strings[key] = value ?? "";
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float value;
			return Values.Floats.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Values.Strings.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Only this call writes the file; Unity also saves preferences to disk on application
		/// quit.
		/// </summary>
		public static void Save()
		{
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(Values, sm_json));
			File.Move(temp, path, true);
		}

		// Drops the values in memory; the next read loads the file again, as a restarted game would.
		internal static void Reset()
		{
			sm_store = null;
		}
	}
}
