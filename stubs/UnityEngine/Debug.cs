// Stand-in for UnityEngine.Debug: writes to the console and keeps what was logged for the host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		// Every line logged, prefixed by its level ("Log: ", "Warning: ", "Error: ").
		public static readonly List<string> Logged = new List<string>();

		public static void Log(object message)
		{
			Write("Log: ", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		internal static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		private static void Write(string level, object message)
		{
			string line = level + message;
			lock (Logged)
			{
				Logged.Add(line);
			}
			Console.Error.WriteLine(line);
		}

		internal static void Reset()
		{
			lock (Logged)
			{
				Logged.Clear();
			}
		}
	}
}
