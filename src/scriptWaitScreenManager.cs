/*
 * Runs the pre-match lobby for host and client: each frame it redraws player names and scores,
 * network status, an empty-match notice and a fixed-size chat log, and on the host it can
 * auto-start the match when the AI-hosting checkbox is ticked. Players and settings travel over
 * legacy Unity RPCs on this object's networkView: the host pushes match data to each joining
 * client, every peer announces itself through RPCSendNameAndID and RPCJoinedGame, and starting
 * goes through ButtonPressed, which the host also triggers on clients with RPCStartGame. Static
 * fields carry the mode, the back target and the spawn point across scene loads.
 */
using UnityEngine;

public sealed class scriptWaitScreenManager : MonoBehaviour {
    /// <summary>
    /// Static, so it survives scene loads; Update sets it from the checkbox each frame, and going
    /// back clears it.
    /// </summary>
    static public bool sm_aiControlledHost = false;
    /// <summary>
    /// Auto-start countdown; it is reset to 11 whenever the start condition is not met, so the
    /// first announcement on the way down reads 10s.
    /// </summary>
    static public float sm_aiStartTimerS = 11f;

    public Transform m_buttonPlay;
    public Transform m_labelPlayers;
    public Transform m_labelTotalScores;
    public Transform m_labelNetworkInfo;
    public Transform m_labelMyIP;
    public Transform m_labelEmptyMatchClient;
    public Transform m_labelEmptyMatchServer;

    public Transform m_inputChat;
	public Transform m_labelChatText;
    public Transform m_windowAIControlled;
    public UICheckbox m_checkBoxAIHost;
    /// <summary>
    /// Set only by a GOGO chat line while auto-hosting and not cleared by this class, so once set
    /// the countdown runs even if the match is not full.
    /// </summary>
    private bool m_aiStartMatch = false;

	public Transform m_labelMatchInfoName;
	public Transform m_labelMatchInfoScoreTarget;
	public Transform m_labelMatchInfoTimeLimit;
	public Transform m_labelMatchInfoLevels;

    /// <summary>
    /// Set before this scene loads; it decides the host-only parts such as the play button, match
    /// info, LAN counts and the spawn shuffle.
    /// </summary>
    static public int sm_mode = MODE_SERVER;
	static public readonly int MODE_SERVER = 0;
	static public readonly int MODE_CLIENT = 1;
    /// <summary>
    /// Picks the scene BUTTON_BACK returns to; only the host-a-game target also stops the server.
    /// </summary>
    static public int sm_goBack = GO_BACK_TO_LOOK_FOR_A_GAME;
    static public readonly int GO_BACK_TO_LOOK_FOR_A_GAME = 0;
    static public readonly int GO_BACK_TO_HOST_A_GAME = 1;

    /// <summary>
    /// The chat keeps the last 15 rows; m_chatRowNext is the next free slot and stays within 0..15.
    /// </summary>
    private const int CHAT_ROWS = 15;
    private string[] m_chatRows = new string[CHAT_ROWS];
    private int m_chatRowNext = 0;
    /// <summary>
    /// Built once in Start and sent as the name tag before each line this peer writes.
    /// </summary>
    private string m_myNameColorCoded = string.Empty;

    /// <summary>
    /// How long the player list must stay empty before the notice appears and, when auto-hosting,
    /// before returning to the host screen.
    /// </summary>
    private const float EMPTY_MATCH_WAIT_S = 3f;
    private float m_emptyMatchTimerS = 0f;

    public Transform m_versionInfoBox;
    /// <summary>
    /// Static and only ever decremented, so the countdown carries over between visits and, once
    /// spent, the box is hidden on the first frame of later visits.
    /// </summary>
    static private float sm_versionInfoBoxTimerS = 4f;

	/// <summary>
	/// The host draws it from the shuffle in ButtonPressed; clients receive theirs through
	/// RPCStartGame.
	/// </summary>
	static public int sm_spawnPointID = 0; //What spawn point I will use at the begining

    /// <summary>
    /// Resets the countdown, then sets up the auto-host window, key navigation, match info, this
    /// player's chat name and the empty chat rows, with the host and the client taking different
    /// branches.
    /// </summary>
    void Start() {
        sm_aiStartTimerS = 11f;

        //Enable or disable AI controlled match checkbox
        if (sm_mode == MODE_SERVER &&
            scriptPlayTypeSelectionManager.IsLocalPlayerAIControlled(0)) {
            // Restores the checkbox from the static flag so the choice is kept when the scene is
            // reloaded.
            scriptMisc.WriteCheckBox(m_checkBoxAIHost.transform, sm_aiControlledHost);
        }
        else {
            // Hidden unless hosting with the first local player AI controlled; the flag is cleared
            // too so Update's auto-host logic starts off.
            NGUITools.SetActiveChildren(m_windowAIControlled.gameObject, false);
            NGUITools.SetActive(m_windowAIControlled.gameObject, false);
            sm_aiControlledHost = false;
        }

        //Setup keys
	    UIButtonKeys playButtonKeys = m_buttonPlay.GetComponent<UIButtonKeys>();
        UIButtonKeys backButtonKeys = GameObject.Find("ButtonExit").GetComponent<UIButtonKeys>();
        if (sm_mode == MODE_SERVER) {
            // The host asks every peer, itself included, to broadcast its name and stats so the
            // player list fills in.
            networkView.RPC("RPCSendNameAndID", RPCMode.All);

            //Left right for hosts
            backButtonKeys.selectOnRight = playButtonKeys;
            // Left and right navigation between back and play exists only for the host, because
            // clients have their play button deactivated further down.
            playButtonKeys.selectOnLeft = backButtonKeys;

            //Set match info
            UpdateShownMatchInfo();
        }
        else {
            //Left right for clients
            backButtonKeys.selectOnRight = null;

            //Set unknown match info
            scriptMisc.SetLabelText(m_labelMatchInfoName, "???");
	        scriptMisc.SetLabelText(m_labelMatchInfoScoreTarget, "?");
            scriptMisc.SetLabelText(m_labelMatchInfoTimeLimit, "?");
            scriptMisc.SetLabelText(m_labelMatchInfoLevels, "?");
        }

        //Get my name and color
        int profileIDIWillUse = scriptPlayTypeSelectionManager.sm_profileID1;
        // The colour is looked up from the first local profile and applied to its name once, so
        // every chat line reuses the same tag.
        int colorIDIWillUse = scriptPlayerProfiles.GetPlayerColor(profileIDIWillUse);
        m_myNameColorCoded = scriptPlayerProfiles.GetPlayerName(profileIDIWillUse);
        m_myNameColorCoded = scriptMisc.ColorCodeString(m_myNameColorCoded, colorIDIWillUse);

        //Setup chat box
        scriptMisc.SetLabelText(m_labelChatText, string.Empty);
        // Clears every row so AddLine starts writing at slot 0.
        m_chatRowNext = 0;
        for (int i = 0; i < CHAT_ROWS; i++) {
            m_chatRows[i] = string.Empty;
        }

		//Button back works different for client and server
		if (sm_mode == MODE_CLIENT) {
			// Clients cannot start the match; they wait for the host's RPCStartGame.
			m_buttonPlay.gameObject.active = false;
		}
		else if (sm_mode == MODE_SERVER) {
			m_buttonPlay.gameObject.active = true;
		}

        //Reset visibility of widgets
        scriptMisc.SetVisibility(m_buttonPlay);

        //Assign buttons manually here for some menu situations
        if (scriptAssignGamepadButtons.Instance != null) {
            scriptAssignGamepadButtons.Instance.AssignButtons(true);
        }
    }

    /// <summary>
    /// Copies scriptMatchData's settings into the info labels; a score target or time limit of zero
    /// or less shows OFF, e.g. a limit of 5 shows 5min. The host calls it in Start, clients after
    /// RPCMatchData.
    /// </summary>
    [Obfuscar.Obfuscate]
    private void UpdateShownMatchInfo() {
        scriptMisc.SetLabelText(m_labelMatchInfoName, scriptMatchData.sm_matchName);
        string text = null;
        if (scriptMatchData.sm_scoreTarget <= 0)
            text = "OFF";
        else
            text = scriptMatchData.sm_scoreTarget + string.Empty;
        scriptMisc.SetLabelText(m_labelMatchInfoScoreTarget, text);
        text = null;
        if (scriptMatchData.sm_timeLimitM <= 0)
            text = "OFF";
        else
            text = scriptMatchData.sm_timeLimitM + "min";
        scriptMisc.SetLabelText(m_labelMatchInfoTimeLimit, text);
        scriptMisc.SetLabelText(m_labelMatchInfoLevels, scriptMatchData.GetLevelCount() + string.Empty);
    }

    /// <summary>
    /// Runs every frame; each label is reassigned only when its new text differs, so unchanged text
    /// is not set again.
    /// </summary>
    void Update () {
        float dt = Time.deltaTime;

        //Version info
        sm_versionInfoBoxTimerS -= dt;
	    // The active check keeps SetActive from being called again on each frame after the timer
	    // has run out.
	    if (sm_versionInfoBoxTimerS <= 0f && m_versionInfoBox.gameObject.active) {
		    NGUITools.SetActive(m_versionInfoBox.gameObject, false);
	    }

        //Update network info
        UILabel label = m_labelNetworkInfo.GetComponent<UILabel>();
        string text = string.Empty;
        if (scriptSaveGameManager.sm_showNetStatus) {
            text = "NETWORK: " + scriptNetworkManager.sm_testMessage;
        }
        if (label.text != text) {
            label.text = text;
        }

        //Update my IP
        label = m_labelMyIP.GetComponent<UILabel>();
        text = string.Empty;
        if (scriptSaveGameManager.sm_showNetStatus) {
            if (sm_mode == MODE_CLIENT) {
                // Clients show only their external IP; the host adds the server port that others
                // connect to.
                text = "MY IP = " + Network.player.externalIP;
            }
            else {
                text = "MY IP = " + Network.player.externalIP + ":" + scriptNetworkManager.SERVER_PORT;
            }
        }
        if (label.text != text) {
            label.text = text;
        }

        //Get players list and total scores
        UILabel playerLabel = m_labelPlayers.GetComponent<UILabel>();
        UILabel scoreLabel = m_labelTotalScores.GetComponent<UILabel>();
        // Names and scores are built as two newline-joined columns, one row per player in list
        // order, so the rows line up; count ends as the number of players.
        System.Collections.Generic.List<scriptRemotePlayer> players = scriptMatchData.GetPlayerList();
        
        //Update labels
        text = string.Empty;
        string scoresText = string.Empty;
        int count = 0;
        foreach (scriptRemotePlayer p in players) {
            if (count > 0) {
                text += "\n";
                scoresText += "\n";
            }
            text += p.GetColorCodedName();
            scoresText += string.Empty + p.m_score;
            count++;
        }

        if (playerLabel.text != text) {
            playerLabel.text = text;
        }
        if (scoreLabel.text != scoresText) {
            scoreLabel.text = scoresText;
        }

        //Update LAN search status so this host can be found by others
        if (sm_mode == MODE_SERVER) {
            // Network counts leave out the host, hence +1 on both; e.g. 2 clients with 3 allowed
            // connections are reported as 3 of 4.
            scriptLANSniffer.SetPlayerCounts(Network.connections.Length + 1, Network.maxConnections + 1);
        }

        //Display empty match notice
        Transform emptyMatchNotice = (sm_mode == MODE_SERVER ? m_labelEmptyMatchServer : m_labelEmptyMatchClient);
	    // Any listed player resets the timer, so the notice needs more than three uninterrupted
	    // seconds of an empty list.
	    if (count > 0) {
		    m_emptyMatchTimerS = 0;
		    if (emptyMatchNotice.gameObject.active) {
			    NGUITools.SetActive(emptyMatchNotice.gameObject, false);
		    }
	    }
	    else {
		    m_emptyMatchTimerS += Time.deltaTime;
		    if (m_emptyMatchTimerS > EMPTY_MATCH_WAIT_S) {
			    if (emptyMatchNotice.gameObject.active == false) {
				    NGUITools.SetActive(emptyMatchNotice.gameObject, true);
			    }

                //If AI controlled host is on and nobody is in the match, go back to hosting with passthrough
                if (sm_aiControlledHost) {
                    // The passthrough flag is set before BUTTON_BACK loads the host screen; going
                    // back also clears sm_aiControlledHost.
                    scriptServerScreenHostAGameManager.sm_aiHostPassthrough = true;
                    ButtonPressed(scriptWaitScreenButtons.BUTTON_BACK);
                }
		    }
	    }

        //AI controlled host player
        if (scriptMisc.ReadCheckBox(m_checkBoxAIHost.transform)) {
            // The static flag follows the checkbox each frame, and m_aiOld holds last frame's
            // value so the on and off messages are added only once per change.
            sm_aiControlledHost = true;

            if (sm_aiControlledHost != m_aiOld) {
                AddLine(scriptMisc.ColorCodeString("MATCH AUTO HOSTING IS ON,", 0xFFFFFF));
                AddLine(scriptMisc.ColorCodeString("SIT BACK AND RELAX.", 0xFFFFFF));
                AddLine(scriptMisc.ColorCodeString("WAITING FOR PLAYERS...", 0xFFFFFF));
            }

            //Start when the match is full or chat contains GOGO 
            if (count >= scriptMatchData.sm_maxPlayers || m_aiStartMatch) {
                float aiStartTimerSBef = sm_aiStartTimerS;
                // Announces when the timer crosses a multiple of 5: from 11, crossing 10 moves the
                // step from 2 to 1 and prints 10s, crossing 5 prints 5s, and crossing 0 prints
                // nothing because a small negative value still truncates to step 0.
                int fiveSecondStepBefore = (int)(sm_aiStartTimerS / 5f);
                sm_aiStartTimerS -= dt;
                int fiveSecondStep = (int)(sm_aiStartTimerS / 5f);
                if (fiveSecondStep != fiveSecondStepBefore) {
                    int secondsLeft = (int)aiStartTimerSBef;
                    OnMessageNewChatLine("Match will begin in " + secondsLeft + "s");
                }
                if (sm_aiStartTimerS <= 0f) {
                    // At zero the play path runs, which on the host also sends RPCStartGame with a
                    // spawn point to every client.
                    ButtonPressed(scriptWaitScreenButtons.BUTTON_PLAY);
                }
            }
            else {
                sm_aiStartTimerS = 11f;
            }
        }
        else {
            sm_aiControlledHost = false;
            sm_aiStartTimerS = 11f;
            if (m_aiOld) {
                AddLine(scriptMisc.ColorCodeString("MATCH AUTO HOSTING IS OFF.", 0xFFFFFF));
            }
        }
        m_aiOld = sm_aiControlledHost;
    }

    /// <summary>
    /// Last frame's auto-hosting state, compared in Update to detect the checkbox turning on or
    /// off.
    /// </summary>
    private bool m_aiOld = false;

    /// <summary>
    /// Shared by the on-screen buttons, the auto-host logic and RPCStartGame; any other ID is only
    /// logged.
    /// </summary>
    public void ButtonPressed(int button) {
        switch (button) {
            case scriptWaitScreenButtons.BUTTON_BACK: {
                //If AI controlled game was selected earlier, toggle the control flag back to OFF
                sm_aiControlledHost = false;

                // The matchmaking server is always left, but the game server is stopped only on
                // the way back to the host screen.
                scriptNetworkManager.disconnectFromMMServer ();
                if (sm_goBack == GO_BACK_TO_HOST_A_GAME) {
                    scriptNetworkManager.stopServer();
                    //Remove from LAN search
                    if (scriptServerScreenHostAGameManager.sm_mode == scriptServerScreenHostAGameManager.MODE_LOCAL) {
                        // The LAN advertisement is shut only for local-mode hosting.
                        scriptLANSniffer.Shut();
                    }
                    Application.LoadLevel("sceneServerScreenHostAGame");
                }
                else if (sm_goBack == GO_BACK_TO_LOOK_FOR_A_GAME) {
                    Application.LoadLevel("sceneServerScreenLookForAGame");
                }
                break;
            }
		
		    case scriptWaitScreenButtons.BUTTON_PLAY: {
			    if (sm_mode == MODE_SERVER) {
                    //Keep the server alive
                    scriptNetworkManager.unregisterHostInServer();

                    //Shuffle the spawn points
                    int count = Network.connections.Length + 1;
                    int[] spawnPoints = new int[count];
                    for (int spi = 0; spi < count; spi++) {
                        spawnPoints[spi] = spi;
                    }
                    // 256 random swaps of two slots shuffle the IDs; e.g. with 3 players [0,1,2]
                    // might end as [2,0,1], giving the host 2 and the clients 0 and 1 in
                    // connection order.
                    for (int mi = 0; mi < 256; mi++) {
                        int a, b;
                        a = Random.Range(0, count);
                        if (a > count - 1) a = count - 1;
                        b = Random.Range(0, count);
                        if (b > count - 1) b = count - 1;
                        int tmp = spawnPoints[a];
                        spawnPoints[a] = spawnPoints[b];
                        spawnPoints[b] = tmp;
                    }
                    // Slot 0 goes to the host and slot i to the i-th connection, so no two players
                    // get the same ID.
                    sm_spawnPointID = spawnPoints[0];

                    //All tell other players to start the game                            
                    int i = 1;
                    foreach (NetworkPlayer player in Network.connections) {
                        // Each client gets its own ID and runs this same method through
                        // RPCStartGame, this time on the client branch.
                        networkView.RPC("RPCStartGame", player, spawnPoints[i]);
                        i++;
                    }
			    }

                //Open the loading screen which in turn knows how to load the game scene
                scriptMatchData.sm_networkPlayerToString = Network.player.ToString();
                scriptMatchData.ClearRemotePlayersStatistics();
                scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
                Application.LoadLevel("sceneLoadingScreen");
            }
            break;

            default: {
                scriptMisc.DebugLog("scriptWaitScreenManager::ButtonPressed() Unhandled button " + button, true);
                break;
            }
        }
    }

    /*
        Chat stuff
    */

    private void OnMessageNewChatLine(string text) {
        // Writes a chat line as this player: clears the chat input, then adds locally and sends to
        // others a name tag row followed by the text row, so each message takes two rows. The
        // auto-host announcements also go through here.
        string nameTag = "<" + m_myNameColorCoded + ">";

        //Clear the input
        UIInput input = m_inputChat.GetComponent<UIInput>();
        input.text = string.Empty;

        //Echo self by adding lines to screen
        AddLine(nameTag);
        SendChatLineToOthers(nameTag);
        AddLine(text);
        SendChatLineToOthers(text);
    }

    /// <summary>
    /// Appends one row locally only: when all 15 slots are full every row shifts up one, dropping
    /// the oldest, and then the whole label is rewritten from all 15 rows, empty ones included.
    /// </summary>
    [Obfuscar.Obfuscate]
    public void AddLine(string text) {
        UILabel label = m_labelChatText.GetComponent<UILabel>();

        //Clear rows
        label.text = string.Empty;

        //If maximum visible chat lines are reached, scroll up
        if (m_chatRowNext == CHAT_ROWS) {
            // E.g. row 1 moves to 0 and row 14 to 13, which frees slot 14 for the new text.
            for (int i = 0; i < CHAT_ROWS - 1; i++) {
                m_chatRows[i] = m_chatRows[i + 1];
            }
            m_chatRowNext--;
        }

        //Add row
        m_chatRows[m_chatRowNext++] = text;

        //Rebuild chat buffer
        for (int i = 0; i < CHAT_ROWS; i++) {
            if (i > 0)
                label.text += "\n";
            label.text += m_chatRows[i];
        }
    }

    /// <summary>
    /// Goes to every other peer, where RPCChatLine adds it without sending it on, apart from the
    /// auto-host's reply to GOGO.
    /// </summary>
    [Obfuscar.Obfuscate]
    public void SendChatLineToOthers(string text) {
        networkView.RPC("RPCChatLine", RPCMode.Others, text);
    }

    /*
        Funcs
    */

    [Obfuscar.Obfuscate]
    public void CallRPCWithMyDetails(string rpcFunctionName) {
        // Broadcasts this peer's profile name, scriptNetworkManager.sm_versionCC, network player
        // ID and saved deaths, suicides, kills, play time and colour to the named RPC on all
        // peers, this one included; the local index is always 0.
        int profileID1 = scriptPlayTypeSelectionManager.sm_profileID1;
        string name = scriptPlayerProfiles.GetPlayerName(profileID1);
        string playerID = Network.player.ToString();

        int localIndex = 0;
        int deaths = 0, suicides = 0, kills = 0;
        float playTimeS = 0f;
        int color = 0;
        scriptPlayerProfiles.GetPlayerDSKPC(profileID1, out deaths, out suicides, out kills, out playTimeS, out color);
        networkView.RPC(rpcFunctionName, RPCMode.All, name, scriptNetworkManager.sm_versionCC, playerID, localIndex, deaths, suicides, kills, playTimeS, color);
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
        // Clears the departed player's buffered RPCs and network objects before announcing the
        // departure.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);

        // Buffered, so peers that join later also drop this player; it is matched by network ID,
        // with ??? as the name and 0 as the local index.
        networkView.RPC("RPCLeftGame", RPCMode.AllBuffered, "???", player.ToString(), 0);
    }

    /// <summary>
    /// The host sends the new client all three level slots and the match settings, then asks every
    /// peer to announce itself again so the newcomer learns every name.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player) {
        scriptMisc.DebugLog("Player " + player.ToString() + " has joined the game", true);

        // Level data is sent as ASCII bytes; an empty slot becomes a single 0 byte, which the
        // receiver turns back into an empty string.
        byte[] levelData1 = GetLevelDataAsByteArray(0);
        byte[] levelData2 = GetLevelDataAsByteArray(1);
        byte[] levelData3 = GetLevelDataAsByteArray(2);
        networkView.RPC("RPCMatchData", player,
            scriptMatchData.sm_levels[0], scriptMatchData.sm_levelNames[0], levelData1, scriptMatchData.sm_levelRotate180[0],
            scriptMatchData.sm_levels[1], scriptMatchData.sm_levelNames[1], levelData2, scriptMatchData.sm_levelRotate180[1],
            scriptMatchData.sm_levels[2], scriptMatchData.sm_levelNames[2], levelData3, scriptMatchData.sm_levelRotate180[2],
            scriptMatchData.sm_matchName, scriptMatchData.sm_scoreTarget, scriptMatchData.sm_maxPlayers, scriptMatchData.sm_pickUps,
            scriptMatchData.sm_teams, scriptMatchData.sm_ownBulletsCollideWithEachOthers, scriptMatchData.sm_timeLimitM);
        networkView.RPC("RPCSendNameAndID", RPCMode.All);

        // When auto-hosting, the host posts the head count including itself, e.g. 2 of 4, and how
        // to start early; a full match only gets the go-ahead line, while the countdown itself
        // runs in Update.
        if (sm_aiControlledHost) {
            int totalPlayers = Network.connections.Length + 1;
            int lookingFor = scriptMatchData.sm_maxPlayers;
            if (totalPlayers < lookingFor) {
                OnMessageNewChatLine(totalPlayers + " of " + lookingFor + " players present");
                OnMessageNewChatLine("Say \"GOGO\" to start right now");
            } else {
                OnMessageNewChatLine("Ok, let's begin!");
            }
        }
    }

    /// <summary>
    /// Encodes a level slot's text as ASCII; if that yields no bytes it returns the one-byte array
    /// {0}, so the RPC always carries at least one byte.
    /// </summary>
    [Obfuscar.Obfuscate]
    private byte[] GetLevelDataAsByteArray(int levelID) {
        byte[] levelData = System.Text.Encoding.ASCII.GetBytes(scriptMatchData.sm_levelData[levelID]);
        if (levelData == null || levelData.Length <= 0) {
            return new byte[1] { 0 };
        }
        return levelData;
    }

    /// <summary>
    /// Inverse of GetLevelDataAsByteArray: arrays of length 0 or 1 give an empty string, which
    /// covers the single 0 byte sent for an empty slot.
    /// </summary>
    [Obfuscar.Obfuscate]
    private string ConvertLevelDataByteArrayToString(byte[] levelData) {
        if (levelData == null || levelData.Length <= 1) {
            return string.Empty;
        }
        return System.Text.Encoding.ASCII.GetString(levelData);
    }

    /// <summary>
    /// Losing the connection sends this player back to the game search screen.
    /// </summary>
    void OnDisconnectedFromServer() {
        Application.LoadLevel("sceneServerScreenLookForAGame");
    }

    /*
        RPCs
    */
    [RPC]
    [Obfuscar.ObfuscateParameterNames]
    private void RPCChatLine(string text) {
        //Bounce the text to chat row stack
        AddLine(text);

        //If text contains the start word, set auto start
        if (sm_aiControlledHost && text.Contains("GOGO")) {
            // Makes Update run the countdown even though the match is not full.
            m_aiStartMatch = true;
            OnMessageNewChatLine("Ok, let's begin!");
        }
    }

    /// <summary>
    /// Client side of OnPlayerConnected: stores the three level slots and the settings in
    /// scriptMatchData in the order they were sent, calls InitMatch(false) and refreshes the info
    /// labels.
    /// </summary>
    [Obfuscar.ObfuscateParameterNames]
    [RPC]
    private void RPCMatchData(int levelID1, string levelName1, byte[] levelData1, bool rotate1,
        int levelID2, string levelName2, byte[] levelData2, bool rotate2,
        int levelID3, string levelName3, byte[] levelData3, bool rotate3,
        string matchName, int scoreTarget, int maxPlayers, bool pickUps, bool teams, bool ownBullets,
		int timeLimitM) {
        
        //Convert level data to string
        string levelDataStr1 = ConvertLevelDataByteArrayToString(levelData1);
        string levelDataStr2 = ConvertLevelDataByteArrayToString(levelData2);
        string levelDataStr3 = ConvertLevelDataByteArrayToString(levelData3);

        //Set match data parameters
        scriptMatchData.sm_levels[0] = levelID1;
        scriptMatchData.sm_levels[1] = levelID2;
        scriptMatchData.sm_levels[2] = levelID3;
        scriptMatchData.sm_levelData[0] = levelDataStr1;
        scriptMatchData.sm_levelData[1] = levelDataStr2;
        scriptMatchData.sm_levelData[2] = levelDataStr3;
        scriptMatchData.sm_levelNames[0] = levelName1;
        scriptMatchData.sm_levelNames[1] = levelName2;
        scriptMatchData.sm_levelNames[2] = levelName3;
        scriptMatchData.sm_levelRotate180[0] = rotate1;
        scriptMatchData.sm_levelRotate180[1] = rotate2;
        scriptMatchData.sm_levelRotate180[2] = rotate3;
        scriptMatchData.sm_matchName = matchName;
        scriptMatchData.sm_scoreTarget = scoreTarget;
        scriptMatchData.sm_maxPlayers = maxPlayers;
        scriptMatchData.sm_pickUps = pickUps;
        scriptMatchData.sm_teams = teams;
        scriptMatchData.sm_ownBulletsCollideWithEachOthers = ownBullets;
		scriptMatchData.sm_timeLimitM = timeLimitM;

        //Init match
        scriptMatchData.InitMatch(false);

        //Update match info display
        UpdateShownMatchInfo();
    }

    /// <summary>
    /// Every peer that receives this answers with a broadcast of its own details, so a single call
    /// rebuilds every player list.
    /// </summary>
    [RPC]
    [Obfuscar.ObfuscateParameterNames]
    private void RPCSendNameAndID() {
        CallRPCWithMyDetails("RPCJoinedGame");
    }

    /// <summary>
    /// Passes the sender's details to scriptMatchData.AddRemotePlayer, whose list Update draws each
    /// frame.
    /// </summary>
    [Obfuscar.ObfuscateParameterNames]
    [RPC]
    private void RPCJoinedGame(string name, string countryCode, string iD, int localIndex, int deaths, int suicides, int kills, float playTimeS, int color) {
        scriptMatchData.AddRemotePlayer(name, countryCode, iD, localIndex, deaths, suicides, kills, playTimeS, color);
    }

    /// <summary>
    /// Removes the player by the name, ID and index that OnPlayerDisconnected sent.
    /// </summary>
    [RPC]
    [Obfuscar.ObfuscateParameterNames]
    private void RPCLeftGame(string name, string iD, int localIndex) {
        scriptMatchData.RemoveRemotePlayer(name, iD, localIndex);
    }

    /// <summary>
    /// Client entry into the match: store the host-assigned spawn point, then take the same path as
    /// pressing play.
    /// </summary>
    [RPC]
    [Obfuscar.ObfuscateParameterNames]
    private void RPCStartGame(int spawnPointID) {
        sm_spawnPointID = spawnPointID;
        ButtonPressed(scriptWaitScreenButtons.BUTTON_PLAY);
    }
}
