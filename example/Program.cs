// The start program: builds what the game's first scene holds for the start, the network manager and the start
// screen with its error label, steps frames for ten seconds of game time, and prints every level that loads and
// every text the start screen and the network status show.
using System;
using UnityEngine;

public static class Program
{
	private const float FRAME_S = 1.0f / 60.0f;
	private const int FRAMES = 600;

	public static void Main()
	{
		EngineHost.LevelLoaded += name => Console.WriteLine("level loaded: " + name);
		GameObject errorLabel = null;
		EngineHost.BuildScene(() =>
		{
			new GameObject("NetworkManager").AddComponent<scriptNetworkManager>();
			errorLabel = new GameObject("labelError");
			errorLabel.AddComponent<UILabel>();
			errorLabel.SetActive(false);
			new GameObject("ApplicationStartManager").AddComponent<scriptApplicationStartManager>().m_labelError = errorLabel.transform;
		});

		string status = null;
		bool errorShown = false;
		for (int frame = 0; frame < FRAMES; frame++)
		{
			EngineHost.Step(FRAME_S);
			if (scriptNetworkManager.sm_testMessage != status)
			{
				status = scriptNetworkManager.sm_testMessage;
				Console.WriteLine("network status: " + status);
			}
			if (errorLabel != null && errorLabel.activeInHierarchy != errorShown)
			{
				errorShown = errorLabel.activeInHierarchy;
				Console.WriteLine("start screen error label " + (errorShown ? "shown" : "hidden"));
			}
		}
		Console.WriteLine("after " + (FRAMES * FRAME_S).ToString("0") + " s: level " + (Application.loadedLevelName == "" ? "(the start scene)" : Application.loadedLevelName) + ", matchmaking reply received: " + scriptNetworkManager.sm_mmRequestGot);
	}
}
