/*
 * Polls either the LAN sniffer or the matchmaking host list every frame and writes one line per
 * hosted game into three side-by-side labels. The pickable list is rebuilt only when the joined
 * game names change or a pick is made. A pick stores the list index in m_selectedHost, and JOIN
 * connects to that host. On success it hands over to the wait screen as a client; on failure an
 * error box shows, and Update hides it after ERROR_BOX_TIME_S.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The look-for-a-game screen: lists the games hosted on the LAN or on the matchmaking server,
/// one pickable item each in m_list, and joins the one picked.
/// </summary>
public sealed class scriptServerScreenLookForAGameManager : MonoBehaviour
{
	// How long an error box stays.
	public const float ERROR_BOX_TIME_S = 5.0f;
	public const int PICKED_COLOR = 0xFFFF00;

	// As the host screen's two places.
	public static int sm_mode = scriptServerScreenHostAGameManager.MODE_LOCAL;

	public UILabel m_labelMode;
	public UILabel m_labelGameNames;
	public UILabel m_labelPlayerNames;
	public UILabel m_labelPlayerCounts;
	public Transform m_errorBox;
	public ScrollableListManager m_list;
	// A list item: a ScrollableListItem with a label for the game's name.
	public Transform m_prefabListItem;
	// The place in the list of the game JOIN joins.
	public int m_selectedHost = 0;

	private List<HostData> m_hosts = new List<HostData>();
	private float m_errorBoxTimerS = 0.0f;
	/// <summary>
	/// Null forces a rebuild on the next Update; it starts null, so the first frame always builds
	/// the list, even with no games.
	/// </summary>
	private string m_listedGames = null;

	void Start()
	{
		StartSearch();
	}

	/// <summary>
	/// Stops the LAN search when the screen is left, whichever mode is active.
	/// </summary>
	void OnDestroy()
	{
		scriptLANSniffer.Stop();
	}

	private void StartSearch()
	{
		if (sm_mode == scriptServerScreenHostAGameManager.MODE_LOCAL)
		{
			scriptLANSniffer.Search(scriptNetworkManager.VERSION);
			m_labelMode.text = "LAN";
		}
		else
		{
			scriptLANSniffer.Stop();
			scriptNetworkManager.requestHostList(true);
			m_labelMode.text = "MATCHMAKING SERVER";
		}
	}

	void Update()
	{
		if (sm_mode == scriptServerScreenHostAGameManager.MODE_LOCAL)
		{
			m_hosts = scriptLANSniffer.GetServers();
		}
		else
		{
			scriptNetworkManager.requestHostList(false);
			m_hosts = scriptNetworkManager.getHostDataList();
		}

		string gameNames = string.Empty;
		string playerNames = string.Empty;
		string playerCounts = string.Empty;
		for (int i = 0; i < m_hosts.Count; i++)
		{
			// The lines are joined with newlines so the three labels stay row-aligned: two hosts
			// give "A\nB", "X\nY" and "1/4\n2/8".
			string lineFeed = i > 0 ? "\n" : string.Empty;
			gameNames += lineFeed + m_hosts[i].gameName;
			playerNames += lineFeed + scriptNetworkManager.getPlayerNameOnly(m_hosts[i].comment);
			playerCounts += lineFeed + m_hosts[i].connectedPlayers + "/" + m_hosts[i].playerLimit;
		}
		m_labelGameNames.text = gameNames;
		m_labelPlayerNames.text = playerNames;
		m_labelPlayerCounts.text = playerCounts;
		// Comparing the joined names avoids instantiating list items every frame; a change in
		// player counts alone does not rebuild the list.
		if (gameNames != m_listedGames)
		{
			m_listedGames = gameNames;
			ScrollableListData data = new ScrollableListData();
			data.m_categories.Add(new List<object>());
			for (int i = 0; i < m_hosts.Count; i++)
			{
				Transform item = (Transform)Instantiate(m_prefabListItem);
				// The item's id is its index in m_hosts, which a press copies into m_selectedHost.
				item.GetComponent<ScrollableListItem>().m_iD = i;
				item.GetComponentInChildren<UILabel>().text = i == m_selectedHost ? scriptMisc.ColorCodeString(m_hosts[i].gameName, PICKED_COLOR) : m_hosts[i].gameName;
				data.m_categories[0].Add(item);
			}
			m_list.Initialize(data, 0);
		}

		// The timer runs only while it is positive, so the box is hidden once, on the frame the
		// timer reaches zero or below.
		if (m_errorBoxTimerS > 0.0f)
		{
			m_errorBoxTimerS -= Time.deltaTime;
			if (m_errorBoxTimerS <= 0.0f)
				scriptMisc.SetEnabled(m_errorBox.gameObject, false);
		}
	}

	void ScrollableListManagerListItemPressed(ScrollableListItem item)
	{
		m_selectedHost = item.m_iD;
		// Clearing the cache makes the next Update rebuild the list, so the highlight moves to the
		// new pick.
		m_listedGames = null;
	}

	public void ButtonPressed(int button)
	{
		switch (button)
		{
			case scriptServerScreenLookForAGameButtons.BUTTON_BACK:
				Application.LoadLevel("scenePlayTypeSelection");
				break;
			case scriptServerScreenLookForAGameButtons.BUTTON_NEXT_MODE:
			case scriptServerScreenLookForAGameButtons.BUTTON_PREV_MODE:
				// With two modes, next and previous both toggle, then the search restarts in the
				// new mode.
				sm_mode = sm_mode == scriptServerScreenHostAGameManager.MODE_LOCAL ? scriptServerScreenHostAGameManager.MODE_MATCH_MAKING_SERVER : scriptServerScreenHostAGameManager.MODE_LOCAL;
				StartSearch();
				break;
			case scriptServerScreenLookForAGameButtons.BUTTON_JOIN:
				// Guards against an empty list, since m_selectedHost starts at 0, and against a
				// list that shrank after the pick.
				if (m_selectedHost < 0 || m_selectedHost >= m_hosts.Count)
					return;

				NetworkConnectionError error = Network.Connect(m_hosts[m_selectedHost]);
				if (error != NetworkConnectionError.NoError)
				{
					m_errorBoxTimerS = ShowErrorBox(error, "Error joining game", m_errorBox);
					return;
				}
				scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_CLIENT;
				scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_LOOK_FOR_A_GAME;
				Application.LoadLevel("sceneWaitScreen");
				break;
		}
	}

	/// <summary>
	/// Shows the error box, its first label the title and its second the error, and returns how
	/// long it stays.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static float ShowErrorBox(NetworkConnectionError error, string title, Transform errorBox)
	{
		// The box is switched on before the labels are fetched, since GetComponentsInChildren
		// without includeInactive skips inactive children; the first two labels found, in
		// hierarchy order, are used.
		scriptMisc.SetEnabled(errorBox.gameObject, true);
		UILabel[] labels = errorBox.GetComponentsInChildren<UILabel>();
		labels[0].text = title;
		labels[1].text = error.ToString();
		return ERROR_BOX_TIME_S;
	}
}
