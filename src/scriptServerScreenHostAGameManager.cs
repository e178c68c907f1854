/*
 * Drives the host-a-match screen: the player picks up to three levels, match settings and either a
 * local server or a matchmaking server, then starts hosting. Button handlers open the
 * level-selection, generator-settings and filter windows, and each window remembers and later
 * restores the gamepad focus. Update mirrors the sliders and checkboxes into scriptMatchData every
 * frame and lays the screen out for the current mode. Pressing Host backs up and saves the match
 * data, then starts InitMatch on a background thread. Update polls that thread and, once it has
 * finished, either launches local multiplayer or starts the network server.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public sealed class scriptServerScreenHostAGameManager : MonoBehaviour
{
	//Transforms
	public Transform m_labelHostAGame;
	public Transform m_labelMatchName;
	public Transform m_labelHostButtonLabel;
	public Transform m_buttonPlay;
	public Transform m_buttonLevel1;
	public Transform m_buttonLevel2;
	public Transform m_buttonLevel3;

	public Transform m_locationSelector;

	public Transform m_matchConfiguration;
	public Transform m_matchTimeLimit;
	public Transform m_matchScoreTarget;
	public Transform m_matchMaxPlayers;
	public Transform m_matchPickUps;
	public Transform m_matchTeams;
	public Transform m_matchOwnBullets;

	public Transform m_errorBox;

	/// <summary>
	/// Input box that shows the match name; sm_matchName holds the value between scene loads.
	/// </summary>
	public UIInput m_matchNameInput;

	public Transform m_filterWindow;

	public scriptAddSelectionColorToButtons m_buttonColorAdder;
	/// <summary>
	/// Seconds the choose-one window stays up; Update counts it down and hides the window at zero
	/// or below, and opening a level slot sets it to zero at once.
	/// </summary>
	public static float sm_chooseOneTimer = 5.0f;

	public Transform m_chooseOneWindow;

	//Other things
	public static int sm_mode = MODE_LOCAL;

	public static readonly int MODE_LOCAL = 0;
	public static readonly int MODE_MATCH_MAKING_SERVER = 1;

	/// <summary>
	/// Display names for the three level slots, kept static so they survive reloading this scene.
	/// </summary>
	public static string sm_levelName1 = string.Empty;
	public static string sm_levelName2 = string.Empty;
	public static string sm_levelName3 = string.Empty;

	public static string sm_matchName = string.Empty;

	/// <summary>
	/// Mode seen on the previous frame; Start resets it to -1 so the first Update always reassigns
	/// gamepad buttons.
	/// </summary>
	public static int sm_previousMode = -1;

	//Level Selection
	public Transform m_levelSelectionWindow;
	public Transform m_levelSelectionLevelName;
	public Transform m_levelSelectionLevelNumber;
	public Transform m_levelSelectionCategoryName;
	public Transform m_levelSelectionLevelIcon;

	/// <summary>
	/// The chosen level's m_iD and m_name; an m_iD of -100 or below marks a generated level, which
	/// opens the generator settings first.
	/// </summary>
	private string m_levelSelectionRealLevelName = string.Empty;
	private List<string> m_levelDataCategoryNames;
	private List<List<scriptLevel>> m_levelDataLevels;

	/// <summary>
	/// m_levelSelectionCategoryID and m_levelSelectionLevelID index into the category lists from
	/// GetAllLevels, while m_levelSelectionLevel is the slot being filled (0 to 2), or -1 before
	/// any slot is opened.
	/// </summary>
	private int m_levelSelectionCategoryID = 0;
	private int m_levelSelectionLevel = -1;
	private int m_levelSelectionLevelID = 0;
	private int m_levelSelectionRealLevelID = 0;

	/// <summary>
	/// Starts at -1, which GetValidMatchLevelCount never returns, so the first Update
	/// always refreshes the Play button.
	/// </summary>
	private int m_validLevelsNOld = -1;

	//Generator settings
	public Transform m_generatorSettingsWindow;

	//Background thread
	public static Thread sm_levelDataCollectorThread = null;

	private GameObject m_connectionSelectionBoxSystem;
	private GameObject m_connectionSelectionBoxPersonal;

	/// <summary>
	/// Countdown for the server-start error box; Update hides the box when it reaches zero.
	/// </summary>
	private float m_errorBoxTimerS = 0.0f;
	public Transform m_quickResultBox;

	/// <summary>
	/// When set, Update presses Host by itself once more than half a second of frames has built up
	/// in m_aiHostTimerS.
	/// </summary>
	public static bool sm_aiHostPassthrough = false;
	private float m_aiHostTimerS = 0.0f;

	private GameObject m_previousFocus;

	//Matchmaking
	public static int sm_selectedMatchMakingSystem = 0;
	/// <summary>
	/// Index of the selected system or personal matchmaking server; choosing one sets the other to
	/// -1, and Update highlights both.
	/// </summary>
	public static int sm_selectedMatchMakingUser = -1;
	
	//First run
	private static bool sm_firstRun = true;

	/// <summary>
	/// Finds both connection selection boxes by name, so objects with exactly these names must
	/// exist in the scene.
	/// </summary>
	void Awake()
	{
		m_connectionSelectionBoxSystem = GameObject.Find("connectionSelectionBoxSystem");
		m_connectionSelectionBoxPersonal = GameObject.Find("connectionSelectionBoxPersonal");
	}

	public void ButtonPressedFilterOpen()
	{
		m_previousFocus = UICamera.selectedObject;

		NGUITools.SetActive(m_filterWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_filterWindow.gameObject, true);

		m_buttonColorAdder.AddColorsToButtons();

		if (scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}

		// Moves gamepad focus onto the window's close button; ButtonPressedFilterClose puts back
		// the focus saved above.
		UICamera.selectedObject = scriptMisc.FindChildRecursive(m_filterWindow.gameObject, "ButtonClose", true);
	}

	public void ButtonPressedFilterClose()
	{
		NGUITools.SetActive(m_filterWindow.gameObject, false);

		if (scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}

		UICamera.selectedObject = m_previousFocus;
	}

	public void OnMessageDoChangeName(string input)
	{
		// Empty input is ignored, so when Start passes an empty stored name the input box keeps
		// its current text.
		if(!string.IsNullOrEmpty(input))
		{
			sm_matchName = input;
			m_matchNameInput.text = input;
		}
	}

	public void OnButtonMessageRefreshName()
	{
		m_matchNameInput.text = sm_matchName;
	}

	/// <summary>
	/// Precondition for SelectLevel: it writes into the slot recorded here. The window starts on
	/// whatever category and level were browsed last, not on the slot's current level.
	/// </summary>
	private void OpenLevelSelection(int level)
	{
		sm_chooseOneTimer = 0.0f;

		m_levelSelectionLevel = level;

		UpdateLevelSelectionWindow();

		m_previousFocus = UICamera.selectedObject;

		NGUITools.SetActive(m_levelSelectionWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, true);

		m_buttonColorAdder.AddColorsToButtons();

		if (scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}

		UICamera.selectedObject = scriptMisc.FindChildRecursive(m_levelSelectionWindow.gameObject, "ButtonLevel-USE", true);
	}

	/// <summary>
	/// Indices must be in range: m_levelDataLevels comes from Start and the navigation handlers
	/// wrap the indices. An empty category would throw here.
	/// </summary>
	private void UpdateLevelSelectionWindow()
	{
		List<scriptLevel> levels = m_levelDataLevels[m_levelSelectionCategoryID];
		scriptLevel level = levels[m_levelSelectionLevelID];
		m_levelSelectionRealLevelID = level.m_iD;
		m_levelSelectionRealLevelName = level.m_name;

		UILabel label = m_levelSelectionLevelName.GetComponent<UILabel>();
		label.text = scriptPlayerProfiles.GetCleanLevelName(m_levelSelectionRealLevelName, false);

		label = m_levelSelectionLevelNumber.GetComponent<UILabel>();
		// Shows a 1-based position, e.g. index 2 of 5 levels reads "3 of 5".
		label.text = (m_levelSelectionLevelID+1) + " of " + levels.Count;

		label = m_levelSelectionCategoryName.GetComponent<UILabel>();
		label.text = m_levelDataCategoryNames[m_levelSelectionCategoryID];

		UISprite sprite = m_levelSelectionLevelIcon.GetComponent<UISprite>();
		int level_id = m_levelSelectionRealLevelID;

		// Builds the icon name from the level ID: 7 gives "07", 12 gives "12", 0 or -5 gives "00",
		// and -150 gives "-100".
		if(level_id > 0 && level_id < 10)
		{
			sprite.spriteName = "0" + level_id;
		}
		else if(level_id >= 10)
		{
			sprite.spriteName = "" + level_id;
		}
		else if(level_id <= 0 && level_id > -100)
		{
			sprite.spriteName = "00";
		}
		else if(level_id <= -100)
		{
			sprite.spriteName = "-100";
		}
	}

	private void OnButtonMessageGeneratorGenerate()
	{
		scriptGeneratorSettings generator = m_generatorSettingsWindow.GetComponent<scriptGeneratorSettings>();
		// Uses the rotate flag saved in TryToUseLevel, because the generator window replaced the
		// level window in between.
		SelectLevel(m_levelSelectionRealLevelID, generator.GetLevelName(), m_rotate180Generator, generator.GetSettingsAsString());
		CloseGeneratorSettingsWindow();
	}
	
	private void OnButtonMessageGeneratorCancel()
	{
		// Closing first restores the saved focus, so OpenLevelSelection saves that same focus
		// again before it reopens the level window for the same slot.
		CloseGeneratorSettingsWindow();
		OpenLevelSelection(m_levelSelectionLevel);
	}
	
	private void CloseGeneratorSettingsWindow()
	{
		NGUITools.SetActive(m_generatorSettingsWindow.gameObject, false);
		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(false);
		}
		UICamera.selectedObject = m_previousFocus;
	}
	
	private void OpenGeneratorSettingsWindow()
	{
		// Closing the level window restores the earlier focus, and m_previousFocus keeps it so
		// CloseGeneratorSettingsWindow can restore it later.
		ButtonPressedLSCancel();
		NGUITools.SetActive(m_generatorSettingsWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_generatorSettingsWindow.gameObject, true);
		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		m_buttonColorAdder.AddColorsToButtons();
		UICamera.selectedObject = scriptMisc.FindChildRecursive(m_generatorSettingsWindow.gameObject, "buttonCancel", true);
	}
	
	private bool m_rotate180Generator = false;
	
	private void TryToUseLevel(bool rotate180)
	{
		//Is level a generated?
		if(m_levelSelectionRealLevelID <= -100)
		{
			// Generated levels get no ID or name until the generator window produces them, so only
			// the rotate choice is stored now.
			m_rotate180Generator = rotate180;
			OpenGeneratorSettingsWindow();
			if(scriptAssignGamepadButtons.Instance != null)
			{
				scriptAssignGamepadButtons.Instance.AssignButtons(false);
			}
		}
		else
		{
			SelectLevel(m_levelSelectionRealLevelID, m_levelSelectionRealLevelName, rotate180, string.Empty);
			UICamera.selectedObject = m_previousFocus;
		}
	}

	private void ButtonPressedLSUse()
	{
		TryToUseLevel(false);
	}

	private void ButtonPressedLS180()
	{
		TryToUseLevel(true);
	}

	private void ButtonPressedLSCancel()
	{
		NGUITools.SetActive(m_levelSelectionWindow.gameObject, false);

		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(false);
		}
		
		UICamera.selectedObject = m_previousFocus;
	}

	private void ButtonPressedLSNone()
	{
		// Clears the slot: ID 0 with the name "---".
		SelectLevel(0, "---", false, string.Empty);
		UICamera.selectedObject = m_previousFocus;
	}

	private void ButtonPressedLSNextLevel()
	{
		// Wraps around: from the last level of a category the next press goes back to index 0.
		++m_levelSelectionLevelID;
		List<scriptLevel> levels = m_levelDataLevels[m_levelSelectionCategoryID];
		if(m_levelSelectionLevelID >= levels.Count)
		{
			m_levelSelectionLevelID = 0;
		}
		UpdateLevelSelectionWindow();
	}

	private void ButtonPressedLSPrevLevel()
	{
		--m_levelSelectionLevelID;
		List<scriptLevel> levels = m_levelDataLevels[m_levelSelectionCategoryID];
		if(m_levelSelectionLevelID < 0)
		{
			// Wraps to the last level, so from index 0 in a five-level category this lands on
			// index 4.
			m_levelSelectionLevelID = levels.Count-1;
		}
		UpdateLevelSelectionWindow();
	}

	private void ButtonPressedLSNextCategory()
	{
		// The level index is reset on every category change because the new category may hold
		// fewer levels.
		m_levelSelectionLevelID = 0;
		++m_levelSelectionCategoryID;
		if(m_levelSelectionCategoryID >= m_levelDataLevels.Count)
		{
			m_levelSelectionCategoryID = 0;
		}
		UpdateLevelSelectionWindow();
	}

	private void ButtonPressedLSPrevCategory()
	{
		m_levelSelectionLevelID = 0;
        --m_levelSelectionCategoryID;
        if (m_levelSelectionCategoryID < 0)
		{
			m_levelSelectionCategoryID = m_levelDataLevels.Count-1;
		}
		UpdateLevelSelectionWindow();
	}

    [Obfuscar.Obfuscate]
    private void SelectLevel(int levelID, string levelName, bool rotate180, string generatorConfiguration)
	{
		// Stores the choice into slot m_levelSelectionLevel of the four scriptMatchData arrays and
		// the matching static name, then relabels that slot's button and refreshes all rotate
		// markers. Slot 0 and 1 map to their buttons, and any other value goes to the third.
		NGUITools.SetActive(m_levelSelectionWindow.gameObject, false);

		levelName = scriptPlayerProfiles.GetCleanLevelName(levelName, true);

		scriptMatchData.sm_levelNames[m_levelSelectionLevel] = levelName;
		scriptMatchData.sm_levelRotate180[m_levelSelectionLevel] = rotate180;
		scriptMatchData.sm_levels[m_levelSelectionLevel] = levelID;
		scriptMatchData.sm_levelGeneratorParameters[m_levelSelectionLevel] = generatorConfiguration;
		
		Transform root = null;
		if(m_levelSelectionLevel == 0)
		{
			sm_levelName1 = levelName;
			root = m_buttonLevel1;
		}
		else if(m_levelSelectionLevel == 1)
		{
			sm_levelName2 = levelName;
			root = m_buttonLevel2;
		}
		else
		{
			sm_levelName3 = levelName;
			root = m_buttonLevel3;
		}
		
		SetRecursiveLabels(root, levelName);
		UpdateRotate180s();
		
		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		
		UICamera.selectedObject = m_previousFocus;
	}

	// Use this for initialization
	void Start ()
	{
		// The save may have brought the chosen levels' names back; a first run without them shows none.
		if(sm_firstRun == true && sm_levelName1 == string.Empty)
		{
			sm_firstRun = false;
			string name = scriptPlayerProfiles.GetNonExistingLevel().m_name;
			sm_levelName1 = name;
			sm_levelName2 = name;
			sm_levelName3 = name;
		}

		// Restores the match data before the checkboxes and sliders below are written from it.
		scriptMatchData.RestoreMatchData();

		//Match name
		SetRecursiveLabels(m_labelMatchName, sm_matchName);
		OnMessageDoChangeName(sm_matchName);

		//Levels
		SetRecursiveLabels(m_buttonLevel1, sm_levelName1);
		SetRecursiveLabels(m_buttonLevel2, sm_levelName2);
		SetRecursiveLabels(m_buttonLevel3, sm_levelName3);

		//Match settings
		scriptMisc.WriteCheckBox(m_matchPickUps, scriptMatchData.sm_pickUps);
		scriptMisc.WriteCheckBox(m_matchTeams, scriptMatchData.sm_teams);
		scriptMisc.WriteCheckBox(m_matchOwnBullets, scriptMatchData.sm_ownBulletsCollideWithEachOthers);
		// Ranges here must match the ones given to UpdateSlider in UpdateMatchConfiguration, or a
		// value would shift on the first frame.
		WriteSlider(m_matchTimeLimit, scriptMatchData.sm_timeLimitM, 0, 20);
		WriteSlider(m_matchScoreTarget, scriptMatchData.sm_scoreTarget, 0, 20);
		WriteSlider(m_matchMaxPlayers, scriptMatchData.sm_maxPlayers, 2, 8);

		//Location Selection
		TwoButtonSelectorManager locationSelection = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager>();
		locationSelection.SetSelection(sm_mode);
		UpdateSelectionBoxToMode();

		//Level stuff
		scriptPlayerProfiles.GetAllLevels(out m_levelDataCategoryNames, out m_levelDataLevels);

		scriptMatchData.ResetPlayerList();

		UILabel label = m_labelHostButtonLabel.GetComponent<UILabel>();
		if(scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
		{
			label.text = "START";
		}
		else
		{
			label.text = "HOST";
		}

		//Rotate vars
		UpdateRotate180s();

		//Need to setup level selection window
		NGUITools.SetActive(m_levelSelectionWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, true);
		if(scriptAssignGamepadButtons.Instance != null)
		{
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, false);

		sm_previousMode = -1;
	}

	private void UpdateRotate180s()
	{
		UpdateRotate180(m_buttonLevel1, scriptMatchData.sm_levelRotate180[0]);
		UpdateRotate180(m_buttonLevel2, scriptMatchData.sm_levelRotate180[1]);
		UpdateRotate180(m_buttonLevel3, scriptMatchData.sm_levelRotate180[2]);
	}

	private void UpdateRotate180(Transform buttonT, bool rotate180)
	{
		// Shows or hides the button's rotate marker child, found by name.
		GameObject marker = scriptMisc.FindChildRecursive(buttonT.gameObject, "Sprite-Rotate180-Root", true);
		NGUITools.SetActive(marker, rotate180);
	}

	void TwoButtonSelectorManagerSelectionChanged(int mode)
	{
		UpdateSelectionBoxToMode();
	}

	/// <summary>
	/// Rebuilds the matchmaking server lists before reading the selector. In local mode both
	/// selection boxes are closed; in matchmaking mode they are filled with the personal and system
	/// lists and opened.
	/// </summary>
	private void UpdateSelectionBoxToMode()
	{
		scriptSaveGameManager.RebuildMatchMakingServerLists();
		TwoButtonSelectorManager locationSelection = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager>();

		int mode = locationSelection.GetSelection();
		if(mode == MODE_LOCAL)
		{
			scriptSelectionBoxNGUI selectionBox = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI>();
			selectionBox.OnButtonSelectionBoxCancel();

			scriptSelectionBoxNGUI selectionBox2 = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI>();
			selectionBox2.OnButtonSelectionBoxCancel();
		}
		else if(mode == MODE_MATCH_MAKING_SERVER)
		{
			scriptSelectionBoxNGUI selectionBox = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI>();
			selectionBox.UpdateSelectionNames(scriptSaveGameManager.sm_myMatchMakingServerList);
			selectionBox.OnMessageOpenInMode("match_making");

			scriptSelectionBoxNGUI selectionBox2 = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI>();
			selectionBox2.UpdateSelectionNames(scriptSaveGameManager.sm_systemMatchMakingServerList);
			selectionBox2.OnMessageOpenInMode("match_making");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(sm_levelDataCollectorThread != null)
		{
			// While the generator runs, the quick result box is shown with -1.0, and it is
			// reopened whenever it is not showing.
			if(scriptLevelGenerator.sm_running == true)
			{
				scriptQuickResultBox quickResult = m_quickResultBox.GetComponent<scriptQuickResultBox>();
				if(!quickResult.IsShowing())
				{
					quickResult.Show(-1.0f);
				}
			}

			// Returns each frame until the thread finishes, so none of the UI logic below runs
			// while a match is being prepared.
			if(sm_levelDataCollectorThread.IsAlive == true)
			{
				return;
			}

			sm_levelDataCollectorThread = null;

			//When done do something
			if(scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
			{
				// Starts a server with zero incoming connections on port 25000 without NAT, so
				// only the local players are registered.
				Network.InitializeServer(0, 25000, false);

				RegisterLocalPlayersWithDetails();

				//Go straight to the game, with the local players added
				scriptMatchData.sm_networkPlayerToString = Network.player.ToString();

				scriptMatchData.ClearRemotePlayersStatistics();//WARNING: This is important so that the ref count of descriptions of level are not off

				scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
				Application.LoadLevel("sceneLoadingScreen");
			}
			else
			{
				int player_profile_id = scriptPlayTypeSelectionManager.sm_profileID1;
				string username = scriptPlayerProfiles.GetPlayerName(player_profile_id);
				// The host name carries the profile score, e.g. "name (120)".
				username += " (" + scriptPlayerProfiles.GetPlayerScore(player_profile_id) + ")";
				NetworkConnectionError error = 0;

				if(sm_mode == MODE_LOCAL)
				{
					// The first argument is false for a local server and true for a matchmaking
					// server.
					error = scriptNetworkManager.startServer(false, scriptMatchData.sm_maxPlayers, sm_matchName, username);
				}
				else
				{
					error = scriptNetworkManager.startServer(true, scriptMatchData.sm_maxPlayers, sm_matchName, username);
				}

				if(error != NetworkConnectionError.NoError)
				{
					// Keeps the returned display time so Update can hide the error box when it
					// runs out.
					m_errorBoxTimerS = scriptServerScreenLookForAGameManager.ShowErrorBox(error, "Error starting server", m_errorBox);
				}
				else
				{
					Application.LoadLevel("sceneWaitScreen");
				}
			}
			return;
		}

		//Check if choose one still has to be displayed
		sm_chooseOneTimer -= Time.deltaTime;
		// The timer keeps decreasing below zero; the check only hides the window while it is still
		// active.
		if(sm_chooseOneTimer <= 0.0f && m_chooseOneWindow.gameObject.active == true)
		{
			NGUITools.SetActive(m_chooseOneWindow.gameObject, false);
		}

		TwoButtonSelectorManager locationSelection = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager>();
		sm_mode = locationSelection.GetSelection();

		UILabel title = m_labelHostAGame.gameObject.GetComponent<UILabel>();
		if(scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
		{
			m_locationSelector.gameObject.active = false;
			title.text = "LOCAL MULTIPLAYER";

			Vector3 oldLocalPos = m_matchConfiguration.localPosition;
			// Local multiplayer pins the configuration panel at (-159, 54) with the location
			// selector hidden. Local hosting moves it only on X to -159, and matchmaking moves it
			// to 35 so it sits beside the server lists.
			m_matchConfiguration.localPosition = new Vector3(-159.0f, 54, oldLocalPos.z);
		}
		else
		{
			m_locationSelector.gameObject.active = true;
			title.text = "HOST A MATCH";

			if(sm_mode == MODE_LOCAL)
			{
				Vector3 oldLocalPos = m_matchConfiguration.localPosition;
				m_matchConfiguration.localPosition = new Vector3(-159.0f, oldLocalPos.y, oldLocalPos.z);
			}
			else if(sm_mode == MODE_MATCH_MAKING_SERVER)
			{
				scriptSelectionBoxNGUI selectionServerBox = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI>();
				selectionServerBox.UpdateSelectedSprites(sm_selectedMatchMakingSystem);

				scriptSelectionBoxNGUI selectionPersonalBox = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI>();
				selectionPersonalBox.UpdateSelectedSprites(sm_selectedMatchMakingUser);

				Vector3 oldLocalPos = m_matchConfiguration.localPosition;
				m_matchConfiguration.localPosition = new Vector3(35, oldLocalPos.y, oldLocalPos.z);
			}
		}

		scriptMisc.SetVisibility(m_locationSelector);

		int validLevels = scriptMatchData.GetValidMatchLevelCount();
		// The Play button is shown or hidden, colliders are reinitialised and buttons reassigned
		// only when the count of valid levels changes, not on every frame.
		if(validLevels != m_validLevelsNOld)
		{
			if(validLevels <= 0)
			{
				m_buttonPlay.gameObject.active = false;
			}
			else
			{
				m_buttonPlay.gameObject.active = true;
			}
			m_validLevelsNOld = validLevels;

			scriptMisc.SetVisibility(m_buttonPlay);
			
			//Reinitialize colliders
			scriptDisableColliders.ReInitialize();

			//Assign buttons when the Play button is visible
			if(scriptAssignGamepadButtons.Instance != null)
			{
				scriptAssignGamepadButtons.Instance.AssignButtons(true);
			}
		}

		UpdateMatchConfiguration();

		if(m_errorBoxTimerS > 0.0f)
		{
			m_errorBoxTimerS -= Time.deltaTime;
			if(m_errorBoxTimerS <= 0.0f)
			{
				NGUITools.SetActive(m_errorBox.gameObject, false);
			}
		}

		//Rebuild gamepad somewhere
		if(sm_mode != sm_previousMode)
		{
			if(scriptAssignGamepadButtons.Instance != null)
			{
				scriptAssignGamepadButtons.Instance.AssignButtons(true);
			}
		}
		sm_previousMode = sm_mode;

		//Valid config?
		if(sm_aiHostPassthrough == true)
		{
			m_aiHostTimerS += Time.deltaTime;
			// Accumulates frame time; after more than 0.5 s the host is marked AI-controlled and
			// Host is pressed as if by the player.
			if(m_aiHostTimerS > 0.5f)
			{
				sm_aiHostPassthrough = false;
				scriptWaitScreenManager.sm_aiControlledHost = true;
				ButtonPressed(scriptServerScreenHostAGameButtons.BUTTON_HOST);
			}
		}
	}

	private void UpdateMatchConfiguration()
	{
		//Hack to get decent speed on values
		scriptMatchData.sm_timeLimitM = UpdateSlider(m_matchTimeLimit, "TIME LIMIT", " - ", "OFF", 0, 20, "min");
		scriptMatchData.sm_scoreTarget = UpdateSlider(m_matchScoreTarget, "SCORE TARGET", " - ", "OFF", 0, 20, "");
		scriptMatchData.sm_maxPlayers = UpdateSlider(m_matchMaxPlayers, "MAX PLAYERS", " - ", null, 2, 8, "");

		scriptMatchData.sm_pickUps = scriptMisc.ReadCheckBox(m_matchPickUps);
		scriptMatchData.sm_teams = scriptMisc.ReadCheckBox(m_matchTeams);
		scriptMatchData.sm_ownBulletsCollideWithEachOthers = scriptMisc.ReadCheckBox(m_matchOwnBullets);
	}

	private void WriteSlider(Transform rootT, float v, float min, float max)
	{
		// Maps a value to a slider fraction, e.g. 5 max players in 2..8 gives (5-2)/(8-2) = 0.5.
		float value = (v-min) / (max-min);
		if(value > 1.0f) //Clamp for safety here
		{
			value = 1.0f;
		}

		Transform sliderT = rootT.FindChild("Slider");
		UISlider sliderN = sliderT.GetComponent<UISlider>();
		sliderN.sliderValue = value;
	}

	private int UpdateSlider(Transform rootT, string title, string div, string zero, int min, int max, string footer)
	{
		Transform labelT = rootT.FindChild("Label");
		Transform sliderT = rootT.FindChild("Slider");
		UISlider sliderN = sliderT.GetComponent<UISlider>();

		// Adds 0.001 so a fraction sitting just under a step is not truncated one too low. With
		// 2..8 and fraction 0.5, 0.501*6 = 3.006 truncates to 3, giving 5; with 0..20 and 1.0 it
		// gives 20.
		float fraction = sliderN.sliderValue + 0.001f;
		int value = min + (int)(fraction*(max-min));
		
		UILabel labelN = labelT.GetComponent<UILabel>();
		string value_text = value + footer;
		// The minimum shows the zero text, e.g. "TIME LIMIT - OFF"; passing null for zero, as max
		// players does, always shows the number.
		if(value <= min && zero != null)
		{
			value_text = zero;
		}
		labelN.text = title + div + value_text;

		return value;
	}

	public static void SetRecursiveLabels(Transform objT, string text, bool doSelf = false)
	{
		// Without includeInactive this finds only active labels, and every one gets the same text.
		UILabel[] labels = objT.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			label.text = text;
		}

		if(doSelf == true)
		{
			UILabel selfLabel = objT.GetComponent<UILabel>();
			if(selfLabel != null)
			{
				selfLabel.text = text;
			}
		}
	}

	public static string GetRecursiveLabel(Transform objT, bool doSelf = false)
	{
		if(doSelf == true)
		{
			UILabel selfLabel = objT.GetComponent<UILabel>();
			if(selfLabel != null)
			{
				return selfLabel.text;
			}
		}

		// Returns the first label found, or empty if there is none.
		UILabel[] labels = objT.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			return label.text;
		}

		return string.Empty;
	}

	public void ButtonPressed(int button)
	{
		// Ignores every button while the match-preparation thread is pending.
		if(sm_levelDataCollectorThread != null)
		{
			return;
		}

		switch(button)
		{
		case scriptServerScreenHostAGameButtons.BUTTON_BACK:
			sm_aiHostPassthrough = false;
			// BACK and HOST both back up and save the match data before leaving, so Start can
			// restore it on return.
			scriptMatchData.BackupMatchData();
			SaveMatchData();

			Application.LoadLevel("scenePlayTypeSelection");
			break;
		case scriptServerScreenHostAGameButtons.BUTTON_LEVEL_1:
			OpenLevelSelection(0);
			break;
		case scriptServerScreenHostAGameButtons.BUTTON_LEVEL_2:
			OpenLevelSelection(1);
			break;
		case scriptServerScreenHostAGameButtons.BUTTON_LEVEL_3:
			OpenLevelSelection(2);
			break;
		case scriptServerScreenHostAGameButtons.BUTTON_HOST:
			scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME;
			scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_SERVER;

			scriptMatchData.BackupMatchData();
			SaveMatchData();

			// The generator flag is cleared before the thread starts, so Update shows the quick
			// result box only if the flag is set again after this point.
			scriptLevelGenerator.sm_running = false;
			sm_levelDataCollectorThread = new Thread(InitMatch);
			sm_levelDataCollectorThread.Start();
			break;
		default:
			break;
		}
	}

	private void RegisterLocalPlayersWithDetails()
	{
		// Every local player is registered under the same Network.player string and told apart by
		// localPlayerID, with stats read from that player's profile.
		for(int localPlayerID = 0; localPlayerID < scriptPlayTypeSelectionManager.sm_localPlayerCount; ++localPlayerID)
		{
			int profileID = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(localPlayerID);
			string name = scriptPlayerProfiles.GetPlayerName(profileID);
			string playerID = Network.player.ToString();

			int deaths = 0;
			int suicides = 0;
			int kills = 0;
			float playTimeS = 0.0f;
			int color = 0;
			scriptPlayerProfiles.GetPlayerDSKPC(profileID, out deaths, out suicides, out kills, out playTimeS, out color);
			
			scriptMatchData.AddRemotePlayer(name, scriptNetworkManager.sm_versionCC, playerID, localPlayerID,
			                                deaths, suicides, kills, playTimeS, color);
		}
	}

    [Obfuscar.Obfuscate]
    private void InitMatch()
    {
        scriptMatchData.InitMatch(true);

        //Execute some stuff that needs to be done on a distribution
        for (int levelIndex = 0; levelIndex < 3; ++levelIndex)
        {
            int levelDataID = scriptMatchData.sm_levels[levelIndex];
            string generatorConfiguration = scriptMatchData.sm_levelGeneratorParameters[levelIndex];
            scriptMatchData.sm_levelData[levelIndex] = scriptPlayerProfiles.GetLevelDataForDistribution(levelDataID, generatorConfiguration);
        }
    }

    [Obfuscar.Obfuscate]
    private void SaveMatchData()
	{
		// The name is read back from the label, not the input box, and then the whole save is
		// written.
		sm_matchName = GetRecursiveLabel(m_labelMatchName);
		scriptSaveGameManager.Save(true);
	}

	[Obfuscar.Obfuscate]
	public static string FilterMatchMakingAddress(string[] vals)
	{
		string result = vals[1];
		
		int num1 = 100;
		int num2 = 1;
		int num3 = 27;
		string ipHack2 = (num1 + num3) + "." + (num2-num2) + "." + (num3-num3) + "." + num2;
		
		int num4 = 76;
		int num5 = 30;
		int num6 = 14;
		string ipHack = (num1 + num4) + "." + (num5+num2) + "." + (num5+num2+num2) + "." + (num1+num6);
		
		int num7 = 9;
		int num8 = 53;
		int num9 = 22;
		
		string ipMAC = (num1-num7+num2+num1) + "." + (num1+num6-num2-num2+num1-num2) + "." + (num8-num2-num2-num2) + "." + (num9+num3-num2);
		
		if(result.Contains(ipHack) == true || result.Contains(ipMAC) == true)
		{
			result = ipHack2;
		}
		
		return result;
	}

	public void SelectMatchMakingSystem(string[] vals)
	{
		// Entries need at least an ID and an address; the ID in vals[0] must parse as an int or
		// the call does nothing.
		if(vals.Length < 2)
		{
			return;
		}
		int saveID;
		if(int.TryParse(vals[0], out saveID) == false)
		{
			return;
		}

		// The server is switched only in matchmaking mode, but the selection is stored in every
		// mode so the highlight in Update stays right.
		if(sm_mode == MODE_MATCH_MAKING_SERVER)
		{
			scriptNetworkManager.setMatchMakingServer(saveID, scriptNetworkManager.ServerMode.System);
		}

		sm_selectedMatchMakingSystem = saveID;
		sm_selectedMatchMakingUser = -1;
	}

	public void SelectAndUpdateMatchMakingPersonal(string[] vals)
	{
		if(vals.Length < 2)
		{
			return;
		}
		int saveID;
		if(int.TryParse(vals[0], out saveID) == false)
		{
			return;
		}
		
		if(sm_mode == MODE_MATCH_MAKING_SERVER)
		{
			// The filtered address is saved under this entry's ID before the network manager
			// switches to it.
			string ip = FilterMatchMakingAddress(vals);
			scriptSaveGameManager.SaveMatchMakingAddress(saveID, ip);
			scriptNetworkManager.setMatchMakingServer(saveID, scriptNetworkManager.ServerMode.Personal);
		}

		sm_selectedMatchMakingSystem = -1;
		sm_selectedMatchMakingUser = saveID;
	}
}
