/*
 * Tests start-up: the start screen waiting for the matchmaking reply, the country error, reading
 * the reply, connection-test messages and the splash screen. The constructor clears the static
 * network state that would otherwise carry over between tests. BuildStartScene builds the network
 * manager, a hidden error label and the start manager that shows it.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	private GameObject m_errorLabel;

	/// <summary>
	/// These are static fields, so a new test instance does not reset them by itself.
	/// </summary>
	public StartTests()
	{
		scriptNetworkManager.sm_mmRequestGot = false;
		scriptNetworkManager.sm_versionCC = "00";
		scriptNetworkManager.sm_systemMatchMakingServers.Clear();
	}

	private void BuildStartScene()
	{
		EngineHost.BuildScene(() =>
		{
			new GameObject("NetworkManager").AddComponent<scriptNetworkManager>();
			m_errorLabel = Make("labelError");
			m_errorLabel.AddComponent<UILabel>();
			// The label starts inactive, and tests read activeSelf to see whether the start
			// manager showed the error.
			m_errorLabel.SetActive(false);
			Make<scriptApplicationStartManager>("ApplicationStartManager").m_labelError = m_errorLabel.transform;
		});
	}

	[Fact]
	public void StartScreenWaitsForTheMatchmakingReplyThenLoadsTheSplash()
	{
		BuildStartScene();
		// While sm_mmRequestGot is false, twenty frames load nothing.
		Step(20);
		Assert.False(scriptNetworkManager.sm_mmRequestGot);
		Assert.Empty(EngineHost.LoadedLevels);

		scriptNetworkManager.sm_mmRequestGot = true;
		// Once the flag is set, three frames still load nothing and the fourth loads the splash
		// screen.
		Step(3);
		Assert.Empty(EngineHost.LoadedLevels);
		Step();
		Assert.Equal(new[] { "sceneSplashScreen" }, EngineHost.LoadedLevels);
		Assert.False(m_errorLabel.activeSelf);
	}

	[Fact]
	public void StartScreenShowsItsErrorInChinaAndGoesNoFurther()
	{
		BuildStartScene();
		scriptNetworkManager.sm_mmRequestGot = true;
		// Country code "CN" shows the error. The second half resets the engine, sets the culture
		// to zh-CN and uses code "FI", and the error still shows, so the culture alone is enough.
		scriptNetworkManager.sm_versionCC = "CN";
		Step(10);
		Assert.True(m_errorLabel.activeSelf);
		Assert.Empty(EngineHost.LoadedLevels);

		EngineHost.Reset();
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("zh-CN");
		scriptNetworkManager.sm_versionCC = "FI";
		BuildStartScene();
		Step(10);
		Assert.True(m_errorLabel.activeSelf);
		Assert.Empty(EngineHost.LoadedLevels);
	}

	[Fact]
	public void MatchmakingReplyGivesCountryAndServers()
	{
		BuildStartScene();
		string reply = Path.Combine(m_prefsFolder, "reply.txt");
		// WaitVersion is a private static coroutine taking a WWW, so it is reached by reflection.
		MethodInfo waitVersion = typeof(scriptNetworkManager).GetMethod("WaitVersion", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(WWW) });
		// The answer helper writes the reply to a file, clears the flag, runs WaitVersion on that
		// file's URL and steps until the flag is set again.
		System.Action<string> answer = text =>
		{
			File.WriteAllText(reply, text);
			scriptNetworkManager.sm_mmRequestGot = false;
			scriptNetworkManager.sm_this.StartCoroutine((IEnumerator)waitVersion.Invoke(null, new object[] { new WWW("file://" + reply) }));
			Assert.True(StepUntil(() => scriptNetworkManager.sm_mmRequestGot));
		};
		// The reply is a country code, "!", then comma-separated name:ip:port:natIp:natPort
		// entries. "broken:1" is dropped, so two servers remain and entry 1 is America.
		answer("FI!Europe:10.1.2.3:23466:10.1.2.4:50005,broken:1,America:10.5.6.7:23466:10.5.6.8:50005");
		Assert.Equal("FI", scriptNetworkManager.sm_versionCC);
		Assert.Equal(2, scriptNetworkManager.sm_systemMatchMakingServers.Count);
		Assert.Equal("ip - 10.5.6.7:23466, natIp - 10.5.6.8:50005", scriptNetworkManager.sm_systemMatchMakingServers[1].ToString());
		Assert.Equal("America", scriptNetworkManager.sm_systemMatchMakingServers[1].m_screenName);
		// A "Not Found" reply leaves the country and the server list as they were.
		answer("Not Found");
		Assert.Equal(("FI", 2), (scriptNetworkManager.sm_versionCC, scriptNetworkManager.sm_systemMatchMakingServers.Count));
		Step();
		Assert.Equal("10.1.2.3", MasterServer.ipAddress);
		Assert.Equal(50005, Network.natFacilitatorPort);
	}

	[Fact]
	public void ConnectionTestResultBecomesTheNetworkStatus()
	{
		BuildStartScene();
		// Before any result is set, the first frame gives the restarting message.
		Step();
		Assert.Equal("Problem determining NAT capabilities. Restarting connection test...", scriptNetworkManager.sm_testMessage);
		Network.ConnectionTestResult = ConnectionTesterStatus.PublicIPIsConnectable;
		Step(40);
		Assert.Equal("Directly connectable public IP address.", scriptNetworkManager.sm_testMessage);

		Network.ConnectionTestResult = ConnectionTesterStatus.LimitedNATPunchthroughSymmetric;
		// hardReset makes the next frame read the newly set test result.
		scriptNetworkManager.hardReset();
		Step();
		Assert.StartsWith("Limited NAT punchthrough.", scriptNetworkManager.sm_testMessage);
		Network.ConnectionTestResult = ConnectionTesterStatus.PublicIPPortBlocked;
		scriptNetworkManager.hardReset();
		Step();
		Assert.Equal("Non-connectble public IP address (port 25002 blocked), running a server is impossible.", scriptNetworkManager.sm_testMessage);

		// With sm_showNetStatus on, the menu label shows "NETWORK: " plus the message; turning it
		// off empties the label on the next frame.
		scriptSaveGameManager.sm_showNetStatus = true;
		scriptMainMenuManager menu = MainMenu();
		Step();
		Assert.Equal("NETWORK: " + scriptNetworkManager.sm_testMessage, menu.m_labelNetworkInfo.GetComponent<UILabel>().text);
		scriptSaveGameManager.sm_showNetStatus = false;
		Step();
		Assert.Equal("", menu.m_labelNetworkInfo.GetComponent<UILabel>().text);
	}

	[Fact]
	public void SplashLoadsAndSavesFadesEachObjectAndGoesToTheMenu()
	{
		// A name is saved for profile 2 before the splash scene is built. The splash loads it in
		// its first frame and writes playerprefs.json to m_prefsFolder.
		scriptPlayerProfiles.InitProfiles();
		PlayerPrefs.SetString("profile2.name", "SAVED");
		PlayerPrefs.Save();
		UISprite logo = null;
		UILabel credit = null;
		EngineHost.BuildScene(() =>
		{
			logo = Make<UISprite>("logo");
			credit = Make<UILabel>("credit");
			scriptSplashManager splash = Make<scriptSplashManager>("splash");
			splash.m_objects = new[] { logo.transform, credit.transform };
			splash.m_timeFadeInS = 1.0f;
			splash.m_timeWaitS = 1.0f;
			splash.m_timeFadeOutS = 1.0f;
		});
		// At 0.5 s the logo is half in and the credit is hidden. At 1 s the logo is full. At 5 s
		// the logo is gone and the credit is half in. At 9 s the credit is gone and the main menu
		// loads.
		Step(1, 0.5f);
		Assert.Equal("SAVED", scriptPlayerProfiles.sm_names[2]);
		Assert.True(File.Exists(Path.Combine(m_prefsFolder, "playerprefs.json")));
		Assert.Equal((0.5f, 0.0f), (logo.alpha, credit.alpha));
		Step(1, 0.5f);
		Assert.Equal(1.0f, logo.alpha);
		Step(8, 0.5f);
		Assert.Equal((0.0f, 0.5f), (logo.alpha, credit.alpha));
		Step(7, 0.5f);
		Assert.Empty(EngineHost.LoadedLevels);
		Step(1, 0.5f);
		Assert.Equal(0.0f, credit.alpha);
		Assert.Equal(new[] { "sceneMainMenu" }, EngineHost.LoadedLevels);
	}

	/// <summary>
	/// Builds a main menu with the fields its manager reads, and leaves the feedback panel and
	/// quick result box inactive; other tests call it too.
	/// </summary>
	internal static scriptMainMenuManager MainMenu()
	{
		scriptMainMenuManager menu = null;
		EngineHost.BuildScene(() =>
		{
			menu = Make<scriptMainMenuManager>("MainMenuManager");
			menu.m_labelNetworkInfo = Make<UILabel>("labelNetworkInfo").transform;
			menu.m_buttonColorAdder = Make<scriptAddSelectionColorToButtons>("colors");
			menu.m_buttonColorAdder.DontOperateThese = new GameObject[0];
			menu.m_buttonInstructions = Make("ButtonInstructions").transform;
			menu.m_sendFeedbackPanel = Make("panelFeedback").transform;
			Make("buttonCancel", menu.m_sendFeedbackPanel).AddComponent<BoxCollider>();
			menu.m_sendFeedbackPanel.gameObject.SetActive(false);
			menu.m_rocketShipLeft = Make("rocketShipLeft").transform;
			menu.m_rocketShipRight = Make("rocketShipRight").transform;
			scriptQuickResultBox box = Make<scriptQuickResultBox>("quickResultBox");
			box.m_labelTitle = SceneBuilder.Label("labelTitle", box.transform);
			box.m_labelMessage = SceneBuilder.Label("labelMessage", box.transform);
			box.gameObject.SetActive(false);
			menu.m_quickResultBox = box.transform;
			Make("ButtonPlay").AddComponent<UIButtonKeys>();
		});
		return menu;
	}
}
