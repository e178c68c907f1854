/*
 * Builds the end-of-match results screen: Start folds each player's statistics, records the local
 * player's result into its profile and saves, then fills five score columns from the sorted player
 * list and hides the win display unless the local player ties the top score. A fixed 15-row chat
 * log is cleared at Start and fed both by local input and by the RPCChatLine remote call. Update
 * drives an automatic exit while an AI-controlled host runs as server, and ButtonPressed loads the
 * scene that sm_goBack selects.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptResultsScreenManager : MonoBehaviour
{
  /// <summary>
  /// Capacity of the chat log; once m_chatRows is full, each new line pushes out the oldest.
  /// </summary>
  const int CHAT_ROWS = 15;

  public Transform m_labelPlayers;
  public Transform m_labelKills;
  public Transform m_labelSuicides;
  public Transform m_labelTotal;
  public Transform m_labelDeaths;

  public Transform m_panelSadStory;

  public Transform m_inputChat;

  public Transform m_labelChatText;

  public Transform m_youWonThings;
  public Transform m_youWonThingsDesktop;

  public Transform m_quickResultBox;
  public Transform m_quickResultBoxShipUnlocked;

  /// <summary>
  /// Seconds counted by Update while an AI-controlled host runs as server; drives the farewell
  /// lines at 2 s and the exit after 4 s.
  /// </summary>
  private float m_aiHostTimerS;

  /// <summary>
  /// The colour-coded name, set in Start, goes in angle brackets as its own row, then the message
  /// as a second row, both locally and to the other peers; the input field is cleared first.
  /// </summary>
  void OnMessageNewChatLine( string text )
  {
    string nameText ="<" +  m_myNameColorCoded + ">";

    UIInput uiInput = m_inputChat.GetComponent<UIInput>();
    uiInput.text = "";

    AddLine( nameText );
    SendChatLineToOthers( nameText );

    AddLine( text );
    SendChatLineToOthers( text );
  }

  /// <summary>
  /// Next free slot in m_chatRows, from 0 to CHAT_ROWS; it equals CHAT_ROWS when the log is full.
  /// </summary>
  int m_chatRowNext = 0;

  string[] m_chatRows = new string[CHAT_ROWS];

  string m_myNameColorCoded = "";

  [Obfuscar.Obfuscate]
  public void AddLine( string text )
  {
    UILabel uiLabelChatText = m_labelChatText.GetComponent<UILabel>();

    uiLabelChatText.text = "";

    // When full, rows shift up by one so row 0 is dropped and the new text lands in row 14; for
    // example the 16th line goes to index 14 and the first line is lost.
    if( m_chatRowNext == CHAT_ROWS )
    {
      for( int i = 0; i < (CHAT_ROWS-1); ++i )
      {
        m_chatRows[i] = m_chatRows[i+1];
      }
      
      m_chatRowNext--;
    }

    m_chatRows[m_chatRowNext] = text;
    m_chatRowNext++;

    // Joins every row with newlines, including empty ones, so the label always spans CHAT_ROWS
    // lines.
    for( int i = 0;i < CHAT_ROWS;i++ )
    {
      if( i > 0 )
      {
        uiLabelChatText.text += "\n";
      }

      uiLabelChatText.text += m_chatRows[i];
    }
  }

  void OnButtonMessageVisitWWW( GameObject gO )
  {
    Application.OpenURL( "http://www.dradenor.com" );
  }

  /// <summary>
  /// Counts Awake calls across all instances for the life of the process; Start reads it.
  /// </summary>
  public static int sm_visits = 0;

  void Awake()
  {
    ++sm_visits;
  }

  void Start()
  {
    List< scriptRemotePlayer > players = scriptMatchData.GetPlayerList();

    // AccumulateStatistics runs for every player before any accumulated field is read; only the
    // entry whose m_iD matches the local network id is written to a profile.
    foreach( scriptRemotePlayer player in players )
    {
      player.AccumulateStatistics();

      if( player.m_iD != scriptMatchData.sm_networkPlayerToString )
      {
        continue;
      }

      // Local player result
      int profileIndex =
        scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(
          player.m_localPlayerIndex );

      scriptPlayerProfiles.AddMatchResults(
        profileIndex,
        player.m_deathsAccum,
        player.m_suicidesAccum,
        player.m_killsAccum,
        scriptMatchData.sm_totalPlayTimeS );
        
      scriptPlayerProfiles.SendAnalytics( profileIndex );
    }

    scriptPlayerProfiles.AccumulateUsageTimes();

    scriptPlayerProfiles.PostBestResultToLeaderboards();

    // The list is fetched again after sorting so the display loop below sees the sorted order.
    scriptMatchData.SortPlayersAccum();

    players = scriptMatchData.GetPlayerList();

    string playerText = "";
    string scoreText = "";
    string killsText = "";
    string suicidesText = "";
    string deathsText = "";

    int playerIndex = 0;

    bool weWon = false;

    int winningScore = 0;

    foreach( scriptRemotePlayer player in players )
    {
      if( playerIndex == 0 )
      {
        winningScore = player.m_scoreAccum;
      }

      // The first listed player's score is the winning score; the local player counts as a winner
      // on any tie with it.
      if( ( winningScore == player.m_scoreAccum ) &&
          ( player.m_iD == scriptMatchData.sm_networkPlayerToString) )
      {
        weWon = true;
      }

      string lineFeed = "";
      
      // A newline goes only before the second and later entries, so the five labels stay aligned
      // with one row per player.
      if( playerIndex > 0 )
      {
        lineFeed = "\n";
      }

      playerText += lineFeed + player.GetColorCodedName();
      scoreText += lineFeed + player.m_scoreAccum;
      killsText += lineFeed + player.m_killsAccum;
      suicidesText += lineFeed + player.m_suicidesAccum;
      deathsText += lineFeed + player.m_deathsAccum;

      ++playerIndex;
    }

    UILabel uiLabelPlayers = m_labelPlayers.GetComponent<UILabel>();
    uiLabelPlayers.text = playerText;

    UILabel uiLabelKills = m_labelKills.GetComponent<UILabel>();
    uiLabelKills.text = killsText;

    UILabel uiLabelSuicides = m_labelSuicides.GetComponent<UILabel>();
    uiLabelSuicides.text = suicidesText;

    UILabel uiLabelScore = m_labelTotal.GetComponent<UILabel>();
    uiLabelScore.text = scoreText;

    UILabel uiLabelDeaths = m_labelDeaths.GetComponent<UILabel>();
    uiLabelDeaths.text = deathsText;

    if( weWon == false )
    {
      NGUITools.SetActiveChildren( m_youWonThings.gameObject, false );
      NGUITools.SetActive( m_youWonThings.gameObject, false );
    }

    scriptSaveGameManager.Save( false );

    bool showSadStory = false;

    // The panel appears only when the build is reported as not genuine, from the third visit on,
    // with a 25% chance per visit; colliders active at that moment are disabled before the panel
    // is activated.
    if( ( Application.genuineCheckAvailable == true ) &&
        ( Application.genuine == false ) )
    {
      if( ( sm_visits > 2 ) && ( Random.Range( 0.0f, 1.0f ) > 0.75f ) )
      {
        showSadStory = true;
      }
    }
    
    if( showSadStory == true )
    {
      Object[] colliders = FindObjectsOfType( typeof( Collider ) );

      foreach( Collider collider in colliders )
      {
        collider.enabled = false;
      }

      NGUITools.SetActive( m_panelSadStory.gameObject, true );
    }

    int profileID1 = scriptPlayTypeSelectionManager.sm_profileID1;

    int nameColor = scriptPlayerProfiles.GetPlayerColor( profileID1 );

    m_myNameColorCoded = scriptPlayerProfiles.GetPlayerName( profileID1 );
    m_myNameColorCoded = scriptMisc.ColorCodeString(
                           m_myNameColorCoded, nameColor);

    UILabel uiChatRows = m_labelChatText.GetComponent<UILabel>();
    uiChatRows.text = "";
    // Empties the chat log before any line can arrive.
    m_chatRowNext = 0;

    for( int i = 0; i < CHAT_ROWS; ++i )
    {
      m_chatRows[i] = "";
    }

    scriptDisableColliders.ReInitialize();

    // Assign controller buttons..
		if( scriptAssignGamepadButtons.Instance != null )
		{
			scriptAssignGamepadButtons.Instance.AssignButtons( true );
		}
	}

  void Update()
  {
    if( scriptWaitScreenManager.sm_aiControlledHost &&
        Network.isServer )
    {
      float previousTimerS = m_aiHostTimerS;
      m_aiHostTimerS += Time.deltaTime;

      // Comparing the previous and current timer makes the two farewell lines fire once, on the
      // frame the timer crosses 2 s.
      if( ( previousTimerS < 2.0f ) && ( m_aiHostTimerS >= 2.0f ) )
      {
        OnMessageNewChatLine( "Thanks for playing!" );
        OnMessageNewChatLine( "See you again." );
      }

      // Past 4 s the host sets the pass-through flag and leaves by the same path as the back
      // button.
      if( m_aiHostTimerS > 4.0f )
      {
        scriptServerScreenHostAGameManager.sm_aiHostPassthrough = true;
        ButtonPressed( scriptResultsScreenButtons.BUTTON_BACK );
      }
    }
  }

  public void ButtonPressed( int button )
  {
    switch( button )
    {
      case scriptResultsScreenButtons.BUTTON_BACK:
      {
        scriptNetworkManager.disconnectFromMMServer();

        // For any other sm_goBack value the method only disconnects and stays on this scene.
        if( scriptWaitScreenManager.sm_goBack ==
            scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME )
        {
          Application.LoadLevel( "sceneServerScreenHostAGame" );
        }
        else if( scriptWaitScreenManager.sm_goBack ==
                 scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME )
        {
          Application.LoadLevel( "sceneServerScreenLookForAGame" );
        }

        break;
      }
      default :
      {
        scriptMisc.DebugLog( "scriptResultsScreenManager::" +
                             "ButtonPressed() " +
                             "Unhandled button " + button, true );
        break;
      }
    }
  }

  #region Chat

  [Obfuscar.Obfuscate]
  public void SendChatLineToOthers( string text )
  {
    // Goes to every other peer, not this one; callers add the line locally with AddLine.
    networkView.RPC( "RPCChatLine", RPCMode.Others, text );
  }

  /// <summary>
  /// Receiving side of SendChatLineToOthers; the line enters the same 15-row log.
  /// </summary>
  [RPC]
  [Obfuscar.ObfuscateParameterNames]
  void RPCChatLine( string text )
  {
    AddLine( text );
  }

  #endregion
}
