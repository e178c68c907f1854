/*
 * Covers LAN host discovery, the look-for-a-game screen with its filters and matchmaking list, the
 * wait-screen lobby as server and as client, AI auto-hosting and the results screen. The
 * constructor resets the static profile, version, filter, match and wait-screen state that these
 * screens read, so every test starts as a local server host with empty level slots. Networking is
 * driven through test hooks: peers are added or removed, RPCs are delivered with DeliverRPC, and
 * outgoing RPCs are checked in SentRPCs. Dispose stops the LAN sniffer before the base cleanup.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
	/// <summary>
	/// Advert comment fields are separated by '^'. The first field is shown as the player name, and
	/// tests swap the later fields to make hosts from another country or OS.
	/// </summary>
	private const string HOST_COMMENT = "Bob (3)^FI^N^ANDROID^N";

	public LobbyTests()
	{
		scriptPlayerProfiles.InitProfiles();
		scriptPlayerProfiles.sm_names[0] = "ME";
		// Broadcasting to loopback keeps adverts on this machine, where a test socket on port
		// 22043 can receive them.
		scriptLANSniffer.sm_broadcastAddress = IPAddress.Loopback;
		scriptNetworkManager.sm_versionCC = "FI";
		scriptNetworkManager.sm_versionOS = "ANDROID";
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry = false;
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = false;
		scriptMatchData.ResetPlayerList();
		scriptWaitScreenManager.sm_aiControlledHost = false;
		scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_SERVER;
		scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME;
		scriptServerScreenLookForAGameManager.sm_mode = scriptServerScreenHostAGameManager.MODE_LOCAL;
		scriptMatchData.sm_maxPlayers = 4;
		// Only level slots 0 to 2 are cleared, since the client test checks slots 1 and 2.
		for (int i = 0; i < 3; i++)
		{
			scriptMatchData.sm_levels[i] = 0;
			scriptMatchData.sm_levelData[i] = "";
		}
	}

	public override void Dispose()
	{
		scriptLANSniffer.Stop();
		base.Dispose();
	}

	private static void Advertise(UdpClient sender, string name, int players, int limit, string comment)
	{
		// An advert is ASCII "version;name;players;limit;comment;port", sent to port 22043, where
		// the sniffer is expected to hear it.
		byte[] packet = Encoding.ASCII.GetBytes(scriptNetworkManager.VERSION + ";" + name + ";" + players + ";" + limit + ";" + comment + ";25002");
		sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 22043));
	}

	private static bool Listed(string name)
	{
		// Keeps stepping until the named host is listed, or gives up once the 2000 limit is
		// reached.
		return StepUntil(() => scriptLANSniffer.GetServers().Any(h => h.gameName == name), 2000);
	}

	[Fact]
	public void LanHostAdvertisesOnceASecond()
	{
		EngineHost.BuildScene(() => Make<scriptLANSniffer>("LANSniffer"));
		using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 22043)))
		{
			scriptLANSniffer.Host(scriptNetworkManager.VERSION, "Friday", HOST_COMMENT, 25002);
			scriptLANSniffer.SetPlayerCounts(2, 4);
			// Nothing is sent in the first nine steps, but one packet arrives by step eleven.
			Step(9);
			Assert.Equal(0, listener.Available);
			Step(2);
			IPEndPoint from = null;
			Assert.Equal(scriptNetworkManager.VERSION + ";Friday;2;4;" + HOST_COMMENT + ";25002", Encoding.ASCII.GetString(listener.Receive(ref from)));
			Step(20);
			// A second packet arrives after more steps, so adverts repeat instead of going out
			// once.
			Assert.True(StepUntil(() => listener.Available > 0));
			scriptLANSniffer.Shut();
			Assert.Equal(scriptLANSniffer.MODE_IDLE, scriptLANSniffer.sm_mode);
		}
	}

	private scriptServerScreenLookForAGameManager LookForAGameScreen()
	{
		scriptServerScreenLookForAGameManager manager = null;
		EngineHost.BuildScene(() =>
		{
			Make<scriptLANSniffer>("LANSniffer");
			manager = Make<scriptServerScreenLookForAGameManager>("LookForManager");
			manager.m_labelMode = Make<UILabel>("labelMode");
			manager.m_labelGameNames = Make<UILabel>("labelGames");
			manager.m_labelPlayerNames = Make<UILabel>("labelPlayers");
			manager.m_labelPlayerCounts = Make<UILabel>("labelCounts");
			manager.m_errorBox = Make("errorBox").transform;
			SceneBuilder.Label("labelTitle", manager.m_errorBox);
			SceneBuilder.Label("labelError", manager.m_errorBox);
			// The error box starts hidden; join failures show it with a title and an error label.
			manager.m_errorBox.gameObject.SetActive(false);
			manager.m_list = Make<ScrollableListManager>("list");
			manager.m_list.m_grid = Make<UIGrid>("grid").transform;
			manager.m_list.m_target = manager.transform;
			// Inside Assets the item is a prefab, which the manager copies for each row.
			using (EngineHost.Assets())
			{
				manager.m_prefabListItem = Make<ScrollableListItem>("item").transform;
				SceneBuilder.Label("label", manager.m_prefabListItem);
			}
		});
		return manager;
	}

	[Fact]
	public void LookForAGameListsLanHostsDropsSilentFullOrRefusedOnesAndListsMatchmakingHostsAndJoinsOne()
	{
		scriptServerScreenLookForAGameManager manager = LookForAGameScreen();
		// Passing true includes inactive children; index 1 is the error label, created after the
		// title.
		UILabel[] labels = manager.m_errorBox.GetComponentsInChildren<UILabel>(true);
		using (UdpClient sender = new UdpClient())
		{
			Step();
			Assert.Equal("LAN", manager.m_labelMode.text);
			Advertise(sender, "Friday", 1, 4, HOST_COMMENT);
			Assert.True(StepUntil(() => manager.m_labelGameNames.text == "Friday", 2000));
			// The player label shows the comment's first field, the count shows players/limit, and
			// the address comes from the packet's sender.
			Assert.Equal(("Bob (3)", "1/4", "127.0.0.1", 25002), (manager.m_labelPlayerNames.text, manager.m_labelPlayerCounts.text, scriptLANSniffer.GetServers()[0].ip[0], scriptLANSniffer.GetServers()[0].port));
			Step();
			Advertise(sender, "Friday", 2, 4, HOST_COMMENT);
			Assert.True(StepUntil(() => manager.m_labelPlayerCounts.text == "2/4", 2000));
			Click<scriptServerScreenLookForAGameButtons>(manager, scriptServerScreenLookForAGameButtons.BUTTON_JOIN);
			// Joining a LAN host that is not running reports ConnectionFailed, and the test stays
			// a non-client.
			Assert.Equal(("ConnectionFailed", false), (labels[1].text, Network.isClient));
			// After 55 steps with no fresh advert the silent host is dropped from the list.
			Step(55);
			Assert.Equal("", manager.m_labelGameNames.text);

			scriptFilterWindow filter = null;
			EngineHost.BuildScene(() =>
			{
				filter = Make<scriptFilterWindow>("filterWindow");
				filter.m_checkBoxCountry = Make<UICheckbox>("checkBoxCountry").transform;
				filter.m_checkBoxOS = Make<UICheckbox>("checkBoxOS").transform;
				filter.m_labelCountry = SceneBuilder.Label("labelCountry", null, "ONLY MY COUNTRY ").transform;
				filter.m_labelOS = SceneBuilder.Label("labelOS", null, "ONLY MY OS ").transform;
			});
			Step();
			// The filter window adds the local OS in parentheses to its label.
			Assert.Equal("ONLY MY OS (ANDROID)", filter.m_labelOS.GetComponent<UILabel>().text);
			scriptMisc.WriteCheckBox(filter.m_checkBoxOS, true);
			filter.gameObject.SetActive(false);
			// Writing the checkbox and closing the window stores the choice in the save-game
			// static.
			Assert.True(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS);
			string[] refused = { "Full", "OtherCountry", "OtherOS" };
			int[] players = { 4, 1, 1 };
			string[] comments = { HOST_COMMENT, "Bob (3)^SE^Y^ANDROID^N", "Bob (3)^FI^N^OUYA^N" };
			// Each advert has either a full count (4/4) or changed comment fields, and none may be
			// listed within the wait; the 55 steps between them let the previous entry lapse.
			for (int i = 0; i < refused.Length; i++)
			{
				Advertise(sender, refused[i], players[i], 4, comments[i]);
				Assert.False(Listed(refused[i]));
				Step(55);
			}
		}

		foreach (string name in new[] { "Online", "Packed", "Second", "Third" })
		{
			// The port is 25000 plus the first letter's code, so "Second" gets 25000 + 83 = 25083,
			// which is checked after joining.
			MasterServer.AddHost(new HostData { gameType = scriptNetworkManager.VERSION, gameName = name, comment = "Ann (9)^FI^N^ANDROID^N", connectedPlayers = name == "Packed" ? 8 : 2, playerLimit = 8, ip = new[] { "127.0.0.1" }, port = 25000 + name[0] });
		}
		Click<scriptServerScreenLookForAGameButtons>(manager, scriptServerScreenLookForAGameButtons.BUTTON_NEXT_MODE);
		Step();
		// The full "Packed" host (8/8) is left out, leaving three rows.
		Assert.Equal(("MATCHMAKING SERVER", "Online\nSecond\nThird", "Ann (9)\nAnn (9)\nAnn (9)", "2/8\n2/8\n2/8"), (manager.m_labelMode.text, manager.m_labelGameNames.text, manager.m_labelPlayerNames.text, manager.m_labelPlayerCounts.text));
		manager.m_list.m_grid.GetChild(1).SendMessage("OnClick");
		Step();
		// The clicked row's label is wrapped in a yellow colour tag to mark it as selected.
		Assert.Equal("[FFFF00]Second[-]", manager.m_list.m_grid.GetChild(1).GetComponentInChildren<UILabel>().text);
		// In matchmaking mode the LAN sniffer is idle.
		Assert.Equal(scriptLANSniffer.MODE_IDLE, scriptLANSniffer.sm_mode);

		// A server is already running, so the join must fail with AlreadyConnectedToServer.
		Network.InitializeServer(0, 25000, false);
		Click<scriptServerScreenLookForAGameButtons>(manager, scriptServerScreenLookForAGameButtons.BUTTON_JOIN);
		Assert.Equal("AlreadyConnectedToServer", labels[1].text);
		// After 51 steps the error box has hidden itself again.
		Step(51);
		Assert.False(manager.m_errorBox.gameObject.activeSelf);

		Network.Disconnect();
		Click<scriptServerScreenLookForAGameButtons>(manager, scriptServerScreenLookForAGameButtons.BUTTON_JOIN);
		Step();
		// The connection goes to the selected row's host, "Second", on port 25083.
		Assert.Equal(25000 + (int)'S', Network.connections[0].port);
		Assert.Equal("sceneWaitScreen", LastLevel);
		// The wait screen opens as a client, and its back target is the look-for-a-game screen.
		Assert.Equal((scriptWaitScreenManager.MODE_CLIENT, scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME), (scriptWaitScreenManager.sm_mode, scriptWaitScreenManager.sm_goBack));
	}

	private scriptWaitScreenManager m_lobby;

	private static Transform Label(string name)
	{
		return Make<UILabel>(name).transform;
	}

	/// <summary>
	/// Builds a lobby with every label and control the wait screen uses, then steps once so it
	/// fills them before any assertion.
	/// </summary>
	private void BuildLobby()
	{
		EngineHost.BuildScene(() =>
		{
			m_lobby = Make<scriptWaitScreenManager>("WaitScreenManager");
			m_lobby.gameObject.AddComponent<NetworkView>();
			m_lobby.m_buttonPlay = Make<UIButtonKeys>("ButtonPlay").transform;
			Make<UIButtonKeys>("ButtonExit");
			m_lobby.m_labelPlayers = Label("labelPlayers");
			m_lobby.m_labelTotalScores = Label("labelScores");
			m_lobby.m_labelNetworkInfo = Label("labelNetworkInfo");
			m_lobby.m_labelMyIP = Label("labelMyIP");
			m_lobby.m_labelEmptyMatchClient = Label("labelEmptyClient");
			m_lobby.m_labelEmptyMatchServer = Label("labelEmptyServer");
			m_lobby.m_inputChat = SceneBuilder.Input("inputChat", null).transform;
			m_lobby.m_labelChatText = Label("labelChat");
			m_lobby.m_windowAIControlled = Make("windowAI").transform;
			m_lobby.m_checkBoxAIHost = Make<UICheckbox>("checkBoxAI", m_lobby.m_windowAIControlled);
			// The AI-host checkbox starts unchecked; the auto-host test turns it on.
			m_lobby.m_checkBoxAIHost.isChecked = false;
			m_lobby.m_labelMatchInfoName = Label("infoName");
			m_lobby.m_labelMatchInfoScoreTarget = Label("infoScore");
			m_lobby.m_labelMatchInfoTimeLimit = Label("infoTime");
			m_lobby.m_labelMatchInfoLevels = Label("infoLevels");
			m_lobby.m_versionInfoBox = Make("versionInfo").transform;
		});
		Step();
	}

	private static string Text(Transform label)
	{
		return label.GetComponent<UILabel>().text;
	}

	[Fact]
	public void LobbyServerListsPlayersSendsMatchDataChatsAndStartsTheGame()
	{
		Network.InitializeServer(3, 25002, false);
		scriptMatchData.sm_matchName = "Friday";
		scriptMatchData.sm_levels[0] = 2;
		scriptMatchData.sm_levelData[0] = "gra;5;";
		BuildLobby();
		Assert.Equal("[FFFFFF]ME[-]", Text(m_lobby.m_labelPlayers));
		Assert.Equal("Friday", Text(m_lobby.m_labelMatchInfoName));

		NetworkPlayer alice = Network.AddRemotePeer();
		// A new peer immediately gets RPCMatchData, with the level data of slot 0 as ASCII bytes
		// in argument 2.
		Network.SentRPC matchData = Network.SentRPCs.Single(r => r.Method == "RPCMatchData");
		Assert.Equal(alice, matchData.Target);
		Assert.Equal("gra;5;", Encoding.ASCII.GetString((byte[])matchData.Args[2]));
		// The joining colour 0xFF0000 shows up as the [FF0000] tag around the name.
		Network.DeliverRPC(m_lobby.networkView, "RPCJoinedGame", "ALICE", "SE", alice.ToString(), 0, 2, 1, 7, 30.0f, 0xFF0000);
		Step();
		Assert.Equal("[FFFFFF]ME[-]\n[FF0000]ALICE[-]", Text(m_lobby.m_labelPlayers));
		Assert.Equal("0\n6", Text(m_lobby.m_labelTotalScores));
		NetworkPlayer bob = Network.AddRemotePeer();
		Network.DeliverRPC(m_lobby.networkView, "RPCJoinedGame", "BOB", "FI", bob.ToString(), 0, 0, 0, 0, 0.0f, 0x00FF00);
		// Bob joins and then disconnects, so the list must drop him again.
		Network.RemoveRemotePeer(bob);
		Step();
		Assert.Equal("[FFFFFF]ME[-]\n[FF0000]ALICE[-]", Text(m_lobby.m_labelPlayers));

		for (int i = 0; i < 9; i++)
		{
			m_lobby.SendMessage("OnMessageNewChatLine", "line " + i);
		}
		string[] rows = Text(m_lobby.m_labelChatText).Split('\n');
		Assert.Equal(15, rows.Length);
		Assert.Equal(("<[FFFFFF]ME[-]>", "line 8"), (rows[13], rows[14]));
		Assert.Equal(18, Network.SentRPCs.Count(r => r.Method == "RPCChatLine" && r.Mode == RPCMode.Others));
		Network.DeliverRPC(m_lobby.networkView, "RPCChatLine", "hi all");
		// A received line is appended without a sender tag row.
		Assert.EndsWith("line 8\nhi all", Text(m_lobby.m_labelChatText));

		m_lobby.ButtonPressed(scriptWaitScreenButtons.BUTTON_PLAY);
		Network.SentRPC start = Network.SentRPCs.Single(r => r.Method == "RPCStartGame");
		Assert.Equal(alice, start.Target);
		// The remote player gets a spawn point other than the server's own.
		Assert.NotEqual(scriptWaitScreenManager.sm_spawnPointID, (int)start.Args[0]);
		Step();
		Assert.Equal(("sceneLoadingScreen", "sceneInGame"), (LastLevel, scriptLoadingScreenManager.sm_loadNextSceneName));
		// The server's network player string is "0", and all scores are reset to 0 when the match
		// starts.
		Assert.Equal("0", scriptMatchData.sm_networkPlayerToString);
		Assert.All(scriptMatchData.sm_playerList, p => Assert.Equal(0, p.m_score));
	}

	[Fact]
	public void LobbyClientGetsTheMatchAndGoesBackWhenTheServerIsLost()
	{
		scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_CLIENT;
		scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME;
		MasterServer.AddHost(new HostData { ip = new[] { "127.0.0.1" }, port = 25002 });
		Network.Connect("127.0.0.1", 25002);
		BuildLobby();
		// Before match data arrives the name shows "???", and a client has no play button.
		Assert.Equal("???", Text(m_lobby.m_labelMatchInfoName));
		Assert.False(m_lobby.m_buttonPlay.gameObject.activeSelf);
		byte[] level = Encoding.ASCII.GetBytes("gra;7;");
		Network.DeliverRPC(m_lobby.networkView, "RPCMatchData", 1, "LEVEL 1", level, false, -100, "GEN", level, true, 0, "---", new byte[] { 0 }, false, "Friday", 0, 6, true, false, true, 5);
		Assert.Equal(("Friday", "OFF", "5min", "2"), (Text(m_lobby.m_labelMatchInfoName), Text(m_lobby.m_labelMatchInfoScoreTarget), Text(m_lobby.m_labelMatchInfoTimeLimit), Text(m_lobby.m_labelMatchInfoLevels)));
		// Data lands in level slot 1 with its rotate flag set, while slot 2 stays empty.
		Assert.Equal(("gra;7;", "", true), (scriptMatchData.sm_levelData[1], scriptMatchData.sm_levelData[2], scriptMatchData.sm_levelRotate180[1]));
		Network.DeliverRPC(m_lobby.networkView, "RPCSendNameAndID");
		// A name request is answered with RPCJoinedGame, which carries the local profile name.
		Assert.Contains(Network.SentRPCs, r => r.Method == "RPCJoinedGame" && (string)r.Args[0] == "ME");

		Network.DeliverRPC(m_lobby.networkView, "RPCStartGame", 2);
		Step();
		// The RPC's argument becomes the spawn point, and the loading screen is loaded.
		Assert.Equal((2, "sceneLoadingScreen"), (scriptWaitScreenManager.sm_spawnPointID, LastLevel));

		BuildLobby();
		Network.Disconnect();
		Step();
		// Losing the server while in the lobby returns to the screen named by sm_goBack.
		Assert.Equal("sceneServerScreenLookForAGame", LastLevel);
	}

	[Fact]
	public void AiAutoHostCountsDownAndStartsAndBackReturnsToTheHostScreen()
	{
		scriptPlayTypeSelectionManager.sm_aiControlled[0] = true;
		scriptMatchData.sm_maxPlayers = 2;
		Network.InitializeServer(1, 25002, false);
		BuildLobby();
		// Turning on the AI-host checkbox for an AI-controlled first profile announces auto
		// hosting in the chat.
		scriptMisc.WriteCheckBox(m_lobby.m_checkBoxAIHost.transform, true);
		Step();
		Assert.Contains("MATCH AUTO HOSTING IS ON,", Text(m_lobby.m_labelChatText));
		Network.AddRemotePeer();
		Network.DeliverRPC(m_lobby.networkView, "RPCChatLine", "GOGO");
		// Once a peer joins and says "GOGO", the host answers in the chat.
		Assert.Contains("Ok, let's begin!", Text(m_lobby.m_labelChatText));
		Step(100);
		Assert.Contains("Match will begin in", Text(m_lobby.m_labelChatText));
		// After 100 steps the countdown is shown but no level has loaded; by step 115 the loading
		// screen is loaded.
		Assert.Empty(EngineHost.LoadedLevels);
		Step(15);
		Assert.Equal("sceneLoadingScreen", LastLevel);

		scriptPlayTypeSelectionManager.sm_aiControlled[0] = false;
		BuildLobby();
		m_lobby.ButtonPressed(scriptWaitScreenButtons.BUTTON_BACK);
		Step();
		// The back button shuts the server down, returns to the host screen and clears the AI host
		// flag.
		Assert.False(Network.isServer);
		Assert.Equal("sceneServerScreenHostAGame", LastLevel);
		Assert.False(scriptWaitScreenManager.sm_aiControlledHost);
	}

	[Fact]
	public void ResultsAccumulateCreditTheProfileShowTheWinnerAndGoBack()
	{
		Network.InitializeServer(1, 25002, false);
		scriptMatchData.sm_networkPlayerToString = "0";
		scriptMatchData.sm_totalPlayTimeS = 90.0f;
		scriptMatchData.AddRemotePlayer("ME", "FI", "0", 0, 0, 0, 0, 0.0f, 0xFFFFFF);
		scriptMatchData.AddRemotePlayer("ALICE", "SE", "1", 0, 0, 0, 0, 0.0f, 0xFF0000);
		// Statistics are cleared first so that the values set below are the only ones counted.
		scriptMatchData.ClearRemotePlayersStatistics();
		scriptMatchData.sm_playerList[0].m_deaths = 2;
		scriptMatchData.sm_playerList[0].m_kills = 1;
		scriptMatchData.sm_playerList[0].m_score = 1;
		scriptMatchData.sm_playerList[1].m_kills = 3;
		scriptMatchData.sm_playerList[1].m_suicides = 1;
		scriptMatchData.sm_playerList[1].m_score = 2;
		// With no earlier visits the tamper notice cannot appear.
		scriptResultsScreenManager.sm_visits = 0;
		scriptResultsScreenManager results = SceneBuilder.Results();
		Step();
		// Rows are ordered by total score: Alice's 2 above ME's 1.
		Assert.Equal(("[FF0000]ALICE[-]\n[FFFFFF]ME[-]", "2\n1", "3\n1", "1\n0", "0\n2"), (Text(results.m_labelPlayers), Text(results.m_labelTotal), Text(results.m_labelKills), Text(results.m_labelSuicides), Text(results.m_labelDeaths)));
		Assert.False(results.m_youWonThings.gameObject.activeSelf);
		// Only the local player's deaths, suicides, kills and play time go into profile 0, and
		// they are saved to the prefs file.
		Assert.Equal((2, 0, 1, 90.0f), (scriptPlayerProfiles.sm_deaths[0], scriptPlayerProfiles.sm_suicides[0], scriptPlayerProfiles.sm_kills[0], scriptPlayerProfiles.sm_playTimeS[0]));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(m_prefsFolder, "playerprefs.json")));
		Assert.False(results.m_panelSadStory.gameObject.activeSelf);

		results.SendMessage("OnMessageNewChatLine", "gg");
		Assert.EndsWith("<[FFFFFF]ME[-]>\ngg", Text(results.m_labelChatText).TrimEnd('\n'));
		GameObject.Find("ButtonBack").SendMessage("OnClick");
		Step();
		Assert.False(Network.isServer);
		Assert.Equal("sceneServerScreenHostAGame", LastLevel);
	}

	[Fact]
	public void ResultsShowTheTamperNoticeSometimesAfterTheThirdVisit()
	{
		scriptMatchData.AddRemotePlayer("ME", "FI", "0", 0, 0, 0, 0, 0.0f, 0xFFFFFF);
		scriptMatchData.sm_networkPlayerToString = "0";
		// Finds the first seed whose first random value is above 0.75, so that the chance check
		// passes for the notice.
		int seed = 0;
		do
		{
			UnityEngine.Random.seed = ++seed;
		}
		while (UnityEngine.Random.Range(0.0f, 1.0f) <= 0.75f);
		// Starting from one visit, the first results screen is still too early for the notice even
		// with this seed, and the second one shows it.
		scriptResultsScreenManager.sm_visits = 1;
		UnityEngine.Random.seed = seed;
		scriptResultsScreenManager results = SceneBuilder.Results();
		Step();
		Assert.False(results.m_panelSadStory.gameObject.activeSelf);

		UnityEngine.Random.seed = seed;
		results = SceneBuilder.Results();
		Step();
		Assert.True(results.m_panelSadStory.gameObject.activeSelf);
		// While the notice is shown, the back button's collider is disabled.
		Assert.False(GameObject.Find("ButtonBack").collider.enabled);
		Assert.True(results.m_youWonThings.gameObject.activeSelf);
	}
}
