// Part of the UnityEngine stand-in: finds and calls a script's message methods by name, of any visibility.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Finds methods of a name with at most one parameter in the first class, walking up from the
	/// script's type to MonoBehaviour, that declares any, cached per type and name. A one-parameter
	/// method accepting the value beats a parameterless one; Run reports what the method throws and
	/// starts a returned IEnumerator as a coroutine.
	/// </summary>
	internal static class Messages
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static ConcurrentDictionary<(Type, string), MethodInfo[]> sm_cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

		private static MethodInfo[] Find(Type type, string name)
		{
			return sm_cache.GetOrAdd((type, name), key =>
			{
				for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					MethodInfo[] found = Array.FindAll(t.GetMethods(FLAGS), m => m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
					if (found.Length > 0)
					{
						return found;
					}
				}
				return new MethodInfo[0];
			});
		}

		private static MethodInfo Choose(MethodInfo[] methods, object value)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					return m;
				}
				if (ps.Length == 0 && best == null)
				{
					best = m;
				}
			}
			return best;
		}

		// Calls the named method; an IEnumerator it returns runs as a coroutine of the behaviour.
		public static bool Deliver(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Choose(Find(target.GetType(), name), value);
			if (m == null)
			{
				return false;
			}
			Run(target, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			return true;
		}

		// Calls m: an exception it throws is reported, as Unity logs it, and an IEnumerator it returns runs as a
		// coroutine of the behaviour.
		public static void Run(MonoBehaviour target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.ReportException(e.InnerException);
				return;
			}
			if (result is IEnumerator)
			{
				EngineHost.StartCoroutine(target, (IEnumerator)result);
			}
		}

		public static bool Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go != null && go.activeInHierarchy)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_destroyed && Deliver(mb, name, value))
					{
						received = true;
					}
				}
			}
			CheckReceived(received, name, options, go);
			return received;
		}

		public static void CheckReceived(bool received, string name, SendMessageOptions options, GameObject go)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!" + (go == null ? "" : " (" + go.name + ")"));
			}
		}
	}
}
