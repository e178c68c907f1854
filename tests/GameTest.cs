using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh stand-in world and a PlayerPrefs folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_prefsFolder;
	private readonly string m_http = Environment.GetEnvironmentVariable("UNITY_STANDIN_HTTP");

	protected GameTest()
	{
		m_prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_prefsFolder);
		Environment.SetEnvironmentVariable("UNITY_STANDIN_PREFS", m_prefsFolder);
		EngineHost.Reset();
	}

	public virtual void Dispose()
	{
		Exception[] thrown = EngineHost.Exceptions.ToArray();
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("UNITY_STANDIN_HTTP", m_http);
		Directory.Delete(m_prefsFolder, true);
		Assert.Empty(thrown);
	}

	protected static void Step(int frames = 1, float deltaTime = 0.1f)
	{
		EngineHost.Steps(frames, deltaTime);
	}

	// Steps frames until the condition holds (a web request, a thread), within a few seconds of real time.
	protected static bool StepUntil(Func<bool> condition, int maxMilliseconds = 5000)
	{
		DateTime end = DateTime.Now.AddMilliseconds(maxMilliseconds);
		while (!condition())
		{
			if (DateTime.Now > end)
			{
				return false;
			}
			System.Threading.Thread.Sleep(5);
			Step();
		}
		return true;
	}

	protected static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	// A click on a new button of the screen's buttons class T, which reports its id to the manager.
	protected static void Click<T>(Component manager, int id) where T : MonoBehaviour
	{
		dynamic button = Make<T>("button");
		button.m_manager = manager.transform;
		button.m_iD = id;
		button.SendMessage("OnClick");
	}

	protected static string LastLevel
	{
		get { return EngineHost.LoadedLevels.Count > 0 ? EngineHost.LoadedLevels[EngineHost.LoadedLevels.Count - 1] : null; }
	}
}
