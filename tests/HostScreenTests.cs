using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayType = scriptPlayTypeSelectionButtons;

public class HostScreenTests : MatchTest
{
	private scriptServerScreenHostAGameManager m_host;
	private Receiver m_handler;

	/// <summary>
	/// Static fields outlive each test instance, so every test starts from these values;
	/// parallelization is off for the assembly, so no other test changes them meanwhile.
	/// </summary>
	public HostScreenTests()
	{
		scriptPlayerProfiles.InitProfiles();
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_NETWORK_MULTIPLAYER;
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 1;
		scriptServerScreenHostAGameManager.sm_mode = scriptServerScreenHostAGameManager.MODE_LOCAL;
		scriptServerScreenHostAGameManager.sm_matchName = "Friday";
		scriptServerScreenHostAGameManager.sm_levelDataCollectorThread = null;
		scriptNetworkManager.sm_systemMatchMakingServers.Clear();
		// Loopback keeps the LAN sniffer's broadcasts on this machine.
		scriptLANSniffer.sm_broadcastAddress = System.Net.IPAddress.Loopback;
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry = false;
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = false;
		scriptNetworkManager.sm_versionCC = "00";
		// These backups are what the host screen shows on entry: HostScreenShowsTheSavedMatch
		// expects "TIME LIMIT - 8min", "SCORE TARGET - OFF" for 0, "MAX PLAYERS - 6", teams
		// ticked, and "---" on the level buttons because every slot is 0.
		scriptMatchData.sm_timeLimitMBackup = 8;
		scriptMatchData.sm_scoreTargetBackup = 0;
		scriptMatchData.sm_maxPlayersBackup = 6;
		scriptMatchData.sm_teamsBackup = true;
		for (int i = 0; i < 3; i++)
		{
			scriptMatchData.sm_levelsBackup[i] = 0;
			scriptMatchData.sm_levelRotate180Backup[i] = false;
		}
	}

	/// <summary>
	/// The sniffer is shut before base.Dispose resets the engine host, deletes the prefs folder and
	/// asserts that no exceptions were recorded.
	/// </summary>
	public override void Dispose()
	{
		scriptLANSniffer.Shut();
		base.Dispose();
	}

	/// <summary>
	/// The children must be named "Label" and "Slider", since the tests reach them with Find by
	/// those names.
	/// </summary>
	private static Transform Slider(string name, Transform parent)
	{
		Transform root = Make(name, parent).transform;
		SceneBuilder.Label("Label", root);
		Make<UISlider>("Slider", root);
		return root;
	}

	/// <summary>
	/// The child "Sprite-Rotate180-Root" is what the level window's turn button shows or hides on
	/// the slot's button.
	/// </summary>
	private static Transform LevelButton(string name)
	{
		Transform button = Make(name).transform;
		SceneBuilder.Label("label", button);
		Make<UISprite>("Sprite-Rotate180-Root", button);
		return button;
	}

	/// <summary>
	/// Each named child gets a BoxCollider; the level window's "ButtonLevel-USE" child is the one
	/// the tests expect to become UICamera.selectedObject.
	/// </summary>
	private static Transform Window(string name, params string[] children)
	{
		Transform window = Make(name).transform;
		foreach (string child in children)
		{
			Make(child, window).AddComponent<BoxCollider>();
		}
		return window;
	}

	/// <summary>
	/// The item list is what OnButtonNext steps through, e.g. "S" to "M" on the generator's size
	/// selector.
	/// </summary>
	private static TwoButtonSelectorManager Selector(string name, Transform parent, params string[] items)
	{
		TwoButtonSelectorManager selector = Make<TwoButtonSelectorManager>(name, parent);
		selector.m_items = items.ToList();
		return selector;
	}

	// The host-a-game scene: the network manager and LAN sniffer from the start, and the screen's widgets.
	private void BuildHostScreen()
	{
		// The network manager and LAN sniffer are made before the host manager, so they already
		// exist when it is added.
		EngineHost.BuildScene(() =>
		{
			Make<scriptNetworkManager>("NetworkManager");
			Make<scriptLANSniffer>("LANSniffer");
			m_handler = Make<Receiver>("handler");
			SceneBuilder.SelectionBox("connectionSelectionBoxSystem", new[] { "match_making" }, null, "SelectMatchMakingSystem", "");
			SceneBuilder.SelectionBox("connectionSelectionBoxPersonal", new[] { "match_making" }, null, "SelectAndUpdateMatchMakingPersonal", "SelectAndUpdateMatchMakingPersonal");
			m_host = Make<scriptServerScreenHostAGameManager>("HostManager");
			foreach (string boxName in new[] { "connectionSelectionBoxSystem", "connectionSelectionBoxPersonal" })
			{
				scriptSelectionBoxNGUI selection = GameObject.Find(boxName).GetComponent<scriptSelectionBoxNGUI>();
				// Pointing each selection box's first handler at the host manager is what lets
				// OnSubmitSelectionName_02 and OnButtonMessageSelection_00 reach it in
				// ChosenMatchmakingServerGoesToTheNetworkManager.
				selection.ModeInputHandlers[0] = m_host.gameObject;
			}
			m_host.m_labelHostAGame = Make<UILabel>("labelHostAGame").transform;
			m_host.m_labelMatchName = Make("labelMatchName").transform;
			SceneBuilder.Label("label", m_host.m_labelMatchName);
			m_host.m_labelHostButtonLabel = Make<UILabel>("labelHost").transform;
			m_host.m_buttonPlay = Make("ButtonPlay").transform;
			m_host.m_buttonLevel1 = LevelButton("ButtonLevel1");
			m_host.m_buttonLevel2 = LevelButton("ButtonLevel2");
			m_host.m_buttonLevel3 = LevelButton("ButtonLevel3");
			m_host.m_locationSelector = Selector("locationSelector", null, "LAN", "MATCHMAKING").transform;
			m_host.m_locationSelector.GetComponent<TwoButtonSelectorManager>().m_target = m_host.gameObject;
			m_host.m_matchConfiguration = Make("matchConfiguration").transform;
			m_host.m_matchTimeLimit = Slider("timeLimit", m_host.m_matchConfiguration);
			m_host.m_matchScoreTarget = Slider("scoreTarget", m_host.m_matchConfiguration);
			m_host.m_matchMaxPlayers = Slider("maxPlayers", m_host.m_matchConfiguration);
			m_host.m_matchPickUps = Make<UICheckbox>("pickUps").transform;
			m_host.m_matchTeams = Make<UICheckbox>("teams").transform;
			m_host.m_matchOwnBullets = Make<UICheckbox>("ownBullets").transform;
			m_host.m_errorBox = Window("errorBox");
			SceneBuilder.Label("labelTitle", m_host.m_errorBox);
			SceneBuilder.Label("labelError", m_host.m_errorBox);
			// The error box starts hidden; ServerStartError waits for it to turn active.
			m_host.m_errorBox.gameObject.SetActive(false);
			m_host.m_matchNameInput = SceneBuilder.Input("inputMatchName", null);
			m_host.m_filterWindow = Window("filterWindow", "ButtonClose");
			m_host.m_buttonColorAdder = Make<scriptAddSelectionColorToButtons>("colors");
			m_host.m_buttonColorAdder.DontOperateThese = new GameObject[0];
			m_host.m_chooseOneWindow = Window("chooseOne");
			m_host.m_levelSelectionWindow = Window("levelSelection", "ButtonLevel-USE");
			m_host.m_levelSelectionLevelName = SceneBuilder.Label("levelName", m_host.m_levelSelectionWindow).transform;
			m_host.m_levelSelectionLevelNumber = SceneBuilder.Label("levelNumber", m_host.m_levelSelectionWindow).transform;
			m_host.m_levelSelectionCategoryName = SceneBuilder.Label("categoryName", m_host.m_levelSelectionWindow).transform;
			m_host.m_levelSelectionLevelIcon = Make<UISprite>("levelIcon", m_host.m_levelSelectionWindow).transform;
			m_host.m_generatorSettingsWindow = Window("generatorSettings", "buttonCancel");
			scriptGeneratorSettings generator = m_host.m_generatorSettingsWindow.gameObject.AddComponent<scriptGeneratorSettings>();
			generator.m_twoButtonSelectorTheme = Selector("theme", m_host.m_generatorSettingsWindow, "ALIEN WORLD", "DEEP SPACE", "DARK CAVE", "TOY LAND").transform;
			generator.m_twoButtonSelectorSize = Selector("size", m_host.m_generatorSettingsWindow, "S", "M", "L").transform;
			generator.m_twoButtonSelectorPlayerCount = Selector("players", m_host.m_generatorSettingsWindow, "2", "3", "4").transform;
			generator.m_twoButtonSelectorGunTurrets = Selector("gunTurrets", m_host.m_generatorSettingsWindow, "NONE", "A FEW", "SOME", "A LOT").transform;
			generator.m_twoButtonSelectorRocketTurrets = Selector("rocketTurrets", m_host.m_generatorSettingsWindow, "NONE", "A FEW", "SOME", "A LOT").transform;
			generator.m_twoButtonSelectorUFOs = Selector("ufos", m_host.m_generatorSettingsWindow, "NONE", "A FEW", "SOME", "A LOT").transform;
			// Hidden until the generator category is used from the level window.
			m_host.m_generatorSettingsWindow.gameObject.SetActive(false);
			scriptQuickResultBox box = Make<scriptQuickResultBox>("quickResultBox");
			box.m_labelTitle = SceneBuilder.Label("title", box.transform);
			box.m_labelMessage = SceneBuilder.Label("message", box.transform);
			m_host.m_quickResultBox = box.transform;
		});
		// One frame lets the screen fill its labels and sliders before the tests' first asserts.
		Step();
	}

	[Fact]
	public void ModeChosenWithNextModeGivesTheSeatsAndBotsAMatchStartsWith()
	{
		scriptPlayTypeSelectionManager.sm_localMode = 0;
		UILabel label = Make<UILabel>("labelMode");
		List<string> shown = new List<string>();
		// This local Click hides the base Click<T>; each id gets a fresh manager sharing one
		// label, and the label's text after a frame is recorded.
		void Click(params int[] ids)
		{
			foreach (int id in ids)
			{
				scriptPlayTypeSelectionManager manager = Make<scriptPlayTypeSelectionManager>("PlayTypeManager");
				manager.m_labelMode = label;
				Click<PlayType>(manager, id);
				Step();
				shown.Add(label.text);
			}
		}
		// From mode 0, PREV wraps to "AI VS AI", then NEXT twice gives "1 PLAYER" and "1 PLAYER VS
		// 1 AI"; BACK and PLAY then load the main menu and the host screen.
		Click(PlayType.BUTTON_PREV_MODE, PlayType.BUTTON_NEXT_MODE, PlayType.BUTTON_NEXT_MODE, PlayType.BUTTON_BACK, PlayType.BUTTON_PLAY);
		Assert.Equal(new[] { "AI VS AI", "1 PLAYER", "1 PLAYER VS 1 AI" }, shown.Take(3));
		scriptMatchData.sm_level = 3;
		// A frame is stepped before reading sm_aiBotsN, which the new controller is expected to
		// have set from the chosen mode: 2 seats and 1 bot.
		Make<scriptGameController>("GameController");
		Step();
		Assert.Equal((scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER, 2, 1), (scriptPlayTypeSelectionManager.sm_mode, scriptPlayTypeSelectionManager.sm_localPlayerCount, scriptGameController.sm_aiBotsN));

		// Looking for a game switches back to network mode with a single local player.
		Click(PlayType.BUTTON_LOOK_FOR_A_GAME);
		Assert.Equal(new[] { "sceneMainMenu", "sceneServerScreenHostAGame", "sceneServerScreenLookForAGame" }, EngineHost.LoadedLevels);
		Assert.Equal((scriptPlayTypeSelectionManager.MODE_NETWORK_MULTIPLAYER, 1), (scriptPlayTypeSelectionManager.sm_mode, scriptPlayTypeSelectionManager.sm_localPlayerCount));
	}

	[Fact]
	public void HostScreenShowsTheSavedMatchAndItsSlidersWriteTheSettings()
	{
		BuildHostScreen();
		Assert.Equal("HOST", m_host.m_labelHostButtonLabel.GetComponent<UILabel>().text);
		Assert.Equal("HOST A MATCH", m_host.m_labelHostAGame.GetComponent<UILabel>().text);
		Assert.Equal("Friday", m_host.m_matchNameInput.text);
		Assert.Equal("Friday", scriptServerScreenHostAGameManager.GetRecursiveLabel(m_host.m_labelMatchName));
		Assert.Equal("---", m_host.m_buttonLevel2.GetComponentInChildren<UILabel>().text);
		Assert.True(scriptMisc.ReadCheckBox(m_host.m_matchTeams));
		Assert.Equal("TIME LIMIT - 8min", m_host.m_matchTimeLimit.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("SCORE TARGET - OFF", m_host.m_matchScoreTarget.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("MAX PLAYERS - 6", m_host.m_matchMaxPlayers.Find("Label").GetComponent<UILabel>().text);
		Assert.False(m_host.m_buttonPlay.gameObject.activeSelf);

		// Worked values: score slider 0.5 gives a target of 10 and max-players slider 0.0 gives 2,
		// while time limit stays at 8; the frame after the messages is what writes them to
		// scriptMatchData.
		m_host.m_matchScoreTarget.Find("Slider").GetComponent<UISlider>().sliderValue = 0.5f;
		m_host.m_matchMaxPlayers.Find("Slider").GetComponent<UISlider>().sliderValue = 0.0f;
		m_host.SendMessage("OnMessageDoChangeName", "Saturday");
		Step();
		Assert.Equal((8, 10, 2), (scriptMatchData.sm_timeLimitM, scriptMatchData.sm_scoreTarget, scriptMatchData.sm_maxPlayers));
		Assert.Equal("MAX PLAYERS - 2", m_host.m_matchMaxPlayers.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal("Saturday", scriptServerScreenHostAGameManager.sm_matchName);

		// The label is changed directly, not by message, so the saved name "Sunday" shows that
		// BACK reads the label when it saves.
		scriptServerScreenHostAGameManager.SetRecursiveLabels(m_host.m_labelMatchName, "Sunday");
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_BACK);
		Step();
		Assert.Equal("scenePlayTypeSelection", LastLevel);
		// The in-memory values are blanked so only Load can bring back "Sunday", 10 and 2.
		scriptMatchData.sm_maxPlayersBackup = 0;
		scriptServerScreenHostAGameManager.sm_matchName = "";
		scriptSaveGameManager.Load();
		Assert.Equal(("Sunday", 10, 2), (scriptServerScreenHostAGameManager.sm_matchName, scriptMatchData.sm_scoreTargetBackup, scriptMatchData.sm_maxPlayersBackup));
	}

	[Fact]
	public void LevelWindowBrowsesUsesAndGeneratesLevels()
	{
		BuildHostScreen();
		// The level window opens on slot 1 with the USE button selected, showing built-in level 1
		// of 4 and its icon "01".
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_LEVEL_1);
		Assert.True(m_host.m_levelSelectionWindow.gameObject.activeSelf);
		Assert.Equal("ButtonLevel-USE", UICamera.selectedObject.name);
		Assert.Equal(("LEVEL 1", "1 of 4", "BUILT-IN", "01"), (m_host.m_levelSelectionLevelName.GetComponent<UILabel>().text, m_host.m_levelSelectionLevelNumber.GetComponent<UILabel>().text, m_host.m_levelSelectionCategoryName.GetComponent<UILabel>().text, m_host.m_levelSelectionLevelIcon.GetComponent<UISprite>().spriteName));
		// PREV from the first level wraps to the last, "4 of 4".
		m_host.SendMessage("ButtonPressedLSPrevLevel");
		Assert.Equal("4 of 4", m_host.m_levelSelectionLevelNumber.GetComponent<UILabel>().text);
		// Turning also uses the shown level: slot 0 gets level 4 with the turn flag, and slot 1's
		// button shows "LEVEL 4" and its turn sprite.
		m_host.SendMessage("ButtonPressedLS180");
		Assert.Equal((4, true, "LEVEL 4"), (scriptMatchData.sm_levels[0], scriptMatchData.sm_levelRotate180[0], m_host.m_buttonLevel1.GetComponentInChildren<UILabel>().text));
		Assert.True(m_host.m_buttonLevel1.Find("Sprite-Rotate180-Root").gameObject.activeInHierarchy);
		// After a frame the play button appears, unlike on entry when every slot was 0.
		Step();
		Assert.True(m_host.m_buttonPlay.gameObject.activeSelf);

		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_LEVEL_2);
		// Stepping back through categories goes from BUILT-IN to BONUS (icon "100") and then
		// GENERATOR (icon "-100").
		m_host.SendMessage("ButtonPressedLSPrevCategory");
		Assert.Equal(("BONUS", "100"), (m_host.m_levelSelectionCategoryName.GetComponent<UILabel>().text, m_host.m_levelSelectionLevelIcon.GetComponent<UISprite>().spriteName));
		m_host.SendMessage("ButtonPressedLSPrevCategory");
		Assert.Equal(("GENERATOR", "-100"), (m_host.m_levelSelectionCategoryName.GetComponent<UILabel>().text, m_host.m_levelSelectionLevelIcon.GetComponent<UISprite>().spriteName));
		m_host.SendMessage("ButtonPressedLSUse");
		Assert.True(m_host.m_generatorSettingsWindow.gameObject.activeSelf);
		Assert.False(m_host.m_levelSelectionWindow.gameObject.activeSelf);
		// The size selector moves from "S" to "M"; the theme stays on its first item, giving the
		// name "ALIEN WORLD / M".
		m_host.m_generatorSettingsWindow.Find("size").SendMessage("OnButtonNext");
		m_host.SendMessage("OnButtonMessageGeneratorGenerate");
		Assert.Equal((-100, "ALIEN WORLD / M", "1;2;0;0;0;0"), (scriptMatchData.sm_levels[1], scriptMatchData.sm_levelNames[1], scriptMatchData.sm_levelGeneratorParameters[1]));
		Assert.False(m_host.m_generatorSettingsWindow.gameObject.activeSelf);

		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_LEVEL_1);
		// NONE empties the slot back to 0 and "---".
		m_host.SendMessage("ButtonPressedLSNone");
		Assert.Equal((0, "---"), (scriptMatchData.sm_levels[0], m_host.m_buttonLevel1.GetComponentInChildren<UILabel>().text));
	}

	[Fact]
	public void ChosenLevelsAndSeatsProfilesComeBackAfterARestart()
	{
		// Seat 1's profile is set before the screen is built so the save on BACK stores it; it is
		// cleared at restart and must come back as 3 from Load.
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 3;
		BuildHostScreen();
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_LEVEL_3);
		m_host.SendMessage("ButtonPressedLSNextLevel");
		m_host.SendMessage("ButtonPressedLS180");
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_BACK);

		// The simulated restart clears slot 3's in-memory level, turn flag and name, so the
		// asserts below can only pass through the prefs written on BACK.
		EngineHost.Reset();
		scriptMatchData.sm_levelsBackup[2] = 0;
		scriptMatchData.sm_levelRotate180Backup[2] = false;
		scriptServerScreenHostAGameManager.sm_levelName3 = "";
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 0;
		scriptSaveGameManager.Load();
		BuildHostScreen();
		Assert.Equal("LEVEL 2", m_host.m_buttonLevel3.GetComponentInChildren<UILabel>().text);
		Assert.Equal((2, true, 3), (scriptMatchData.sm_levels[2], scriptMatchData.sm_levelRotate180[2], scriptPlayerProfiles.sm_selectedPlayerProfile[1]));
		// Reset by hand because the profile array is static and would leak into later tests.
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 0;
	}

	[Fact]
	public void ChosenMatchmakingServerGoesToTheNetworkManager()
	{
		// A single system server, so the selector's next item MATCHMAKING has one entry to show.
		scriptNetworkManager.sm_systemMatchMakingServers.Add(new scriptMatchMakingServer { m_screenName = "Europe", m_mmsIP = "10.1.2.3", m_mmsPort = 23000, m_natFacilitatorIP = "10.1.2.4", m_natFacilitatorPort = 50000 });
		BuildHostScreen();
		m_host.m_locationSelector.SendMessage("OnButtonNext");
		Step();
		Assert.Equal(scriptServerScreenHostAGameManager.MODE_MATCH_MAKING_SERVER, scriptServerScreenHostAGameManager.sm_mode);
		scriptSelectionBoxNGUI system = GameObject.Find("connectionSelectionBoxSystem").GetComponent<scriptSelectionBoxNGUI>();
		scriptSelectionBoxNGUI personal = GameObject.Find("connectionSelectionBoxPersonal").GetComponent<scriptSelectionBoxNGUI>();
		Assert.Equal("Europe", system.GetInputValue(0));

		// Submitting in personal slot 02 selects user server 2 and stores the text in the saved
		// list; after a frame the address is split at the colon into MasterServer's IP and port,
		// with the NAT facilitator on the same host.
		personal.SendMessage("OnSubmitSelectionName_02", "127.0.0.1:23467");
		Assert.Equal(2, scriptServerScreenHostAGameManager.sm_selectedMatchMakingUser);
		Assert.Equal("127.0.0.1:23467", scriptSaveGameManager.sm_myMatchMakingServerList[2]);
		Step();
		Assert.Equal(("127.0.0.1", 23467, "127.0.0.1"), (MasterServer.ipAddress, MasterServer.port, Network.natFacilitatorIP));

		// Choosing system entry 00 clears the user choice to -1 and switches to that entry's IP,
		// port and NAT port.
		system.SendMessage("OnButtonMessageSelection_00");
		Step();
		Assert.Equal((0, -1), (scriptServerScreenHostAGameManager.sm_selectedMatchMakingSystem, scriptServerScreenHostAGameManager.sm_selectedMatchMakingUser));
		Assert.Equal(("10.1.2.3", 23000, 50000), (MasterServer.ipAddress, MasterServer.port, Network.natFacilitatorPort));

		EngineHost.Reset();
		scriptSaveGameManager.sm_myMatchMakingServerList[2] = "";
		scriptSaveGameManager.Load();
		Assert.Equal("127.0.0.1:23467", scriptSaveGameManager.sm_myMatchMakingServerList[2]);
	}

	[Fact]
	public void HostStartsTheServerAdvertisesOnLanAndGoesToTheLobby()
	{
		// Slot 1 holds the generator value -100 with its parameter string, so hosting has to build
		// level data from it, checked by the "cam;" prefix below.
		scriptMatchData.sm_levelsBackup[0] = -100;
		scriptMatchData.sm_levelGeneratorParametersBackup[0] = "0;2;0;0;0;0";
		BuildHostScreen();
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_HOST);
		// Hosting finishes over several frames, so frames are stepped until a scene is loaded.
		Assert.True(StepUntil(() => LastLevel != null));
		Assert.Equal("sceneWaitScreen", LastLevel);
		Assert.True(Network.isServer);
		// With max players 6 from the constructor, the test expects 5 connections.
		Assert.Equal(5, Network.maxConnections);
		Assert.Equal(scriptLANSniffer.MODE_HOST, scriptLANSniffer.sm_mode);
		Assert.Equal("Friday", scriptLANSniffer.sm_gameName);
		// The LAN advert uses the match name "Friday" from the constructor and a comment that
		// starts with the first profile's name and " (0)".
		Assert.Equal(scriptPlayerProfiles.sm_names[0] + " (0)^00^N^ANDROID^N", scriptLANSniffer.sm_comment);
		Assert.StartsWith("cam;", scriptMatchData.sm_levelData[0]);
		Assert.Equal(scriptWaitScreenManager.MODE_SERVER, scriptWaitScreenManager.sm_mode);
		Assert.Equal(scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME, scriptWaitScreenManager.sm_goBack);
	}

	[Fact]
	public void LocalMatchStartsALocalServerAndGoesThroughTheLoadingScreen()
	{
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER;
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 2;
		scriptPlayerProfiles.sm_names[1] = "SECOND";
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 1;
		// Only the third slot holds a level (3); the test expects sm_level to be 2 once the match
		// starts.
		scriptMatchData.sm_levelsBackup[2] = 3;
		BuildHostScreen();
		Assert.Equal("START", m_host.m_labelHostButtonLabel.GetComponent<UILabel>().text);
		Assert.Equal("LOCAL MULTIPLAYER", m_host.m_labelHostAGame.GetComponent<UILabel>().text);
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_HOST);
		Assert.True(StepUntil(() => LastLevel != null));
		Assert.Equal("sceneLoadingScreen", LastLevel);
		Assert.Equal("sceneInGame", scriptLoadingScreenManager.sm_loadNextSceneName);
		Assert.True(Network.isServer);
		// A local match starts a server but leaves the sniffer idle, so nothing is advertised on
		// the LAN.
		Assert.Equal(scriptLANSniffer.MODE_IDLE, scriptLANSniffer.sm_mode);
		Assert.Equal(new[] { scriptPlayerProfiles.sm_names[0], "SECOND" }, scriptMatchData.sm_playerList.Select(p => p.m_name));
		// Each seat becomes a player with its own local index, named from the selected profiles.
		Assert.Equal(new[] { 0, 1 }, scriptMatchData.sm_playerList.Select(p => p.m_localPlayerIndex));
		Assert.Equal(2, scriptMatchData.sm_level);
		// Static seat count and profile are put back so later tests start from one seat.
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 1;
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 0;
	}

	[Fact]
	public void LevelUsedTurnedPlaysTurnedByHalfACircle()
	{
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER;
		scriptWaitScreenManager.sm_spawnPointID = 0;
		BuildHostScreen();
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_LEVEL_1);
		m_host.SendMessage("ButtonPressedLS180");
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_HOST);
		Assert.True(StepUntil(() => LastLevel != null));
		// The loader is replaced so that loading "sceneInGame" builds the match scene from
		// LevelScene; two frames then let it spawn.
		EngineHost.SetLevelLoader(name => LevelScene());
		Application.LoadLevel("sceneInGame");
		Step(2);
		// LEVEL 1's first spawn point (-1750, -900), its base (0, -1192) with its building (145, -1162) and the floor's first corner (-2200, -1400).
		Assert.True((scriptRocketShip.sm_instances.Single().position - new Vector3(1750, 900, 0)).magnitude < 1);
		Transform pad = scriptBase.sm_instances.Single();
		// A half turn about the origin maps (x, y) to (-x, -y): the base (0, -1192) lands at (0,
		// 1192) with angle 180, and its building (145, -1162) at (-145, 1162).
		Assert.Equal((new Vector3(0, 1192, 0), 180.0f, new Vector3(-145, 1162, 0)), (pad.position, pad.eulerAngles.z, pad.GetComponent<scriptBase>().m_building.position));
		// Only the turned floor is expected to lie above zero, so Single picks it; its first
		// corner (-2200, -1400) must now be at (2200, 1400).
		scriptEditorPolygon floor = Object.FindObjectsOfType<scriptEditorPolygon>().Single(p => p.transform.position.y > 0);
		Assert.True((floor.m_vertices[0].position - new Vector3(2200, 1400, 0)).magnitude < 0.01f);
	}

	[Fact]
	public void ServerStartErrorShowsInTheErrorBoxUntilItsTimeRunsOut()
	{
		BuildHostScreen();
		// A server is started first so the host button's own start fails, with the reason
		// "CreateSocketOrThreadFailure" shown in the box and no scene loaded.
		Network.InitializeServer(0, 25000, false);
		Click<scriptServerScreenHostAGameButtons>(m_host, scriptServerScreenHostAGameButtons.BUTTON_HOST);
		Assert.True(StepUntil(() => m_host.m_errorBox.gameObject.activeSelf));
		UILabel[] labels = m_host.m_errorBox.GetComponentsInChildren<UILabel>();
		Assert.Equal(("Error starting server", "CreateSocketOrThreadFailure"), (labels[0].text, labels[1].text));
		Assert.Empty(EngineHost.LoadedLevels);
		// At 0.1 s a frame, 48 frames (4.8 s) leave the box open and 3 more (5.1 s) close it, so
		// its expected closing time falls between those counts.
		Step(48);
		Assert.True(m_host.m_errorBox.gameObject.activeSelf);
		Step(3);
		Assert.False(m_host.m_errorBox.gameObject.activeSelf);
	}
}
