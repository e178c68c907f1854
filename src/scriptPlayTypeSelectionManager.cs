using UnityEngine;

/// <summary>
/// The play type screen: how the next match is played and by whom on this device. NEXT and PREV
/// MODE step through the local play modes, PLAY starts the chosen one, and network play takes one
/// seat of it. The seats' profiles are scriptPlayerProfiles.sm_selectedPlayerProfile.
/// </summary>
public sealed class scriptPlayTypeSelectionManager : MonoBehaviour
{
	public const int MODE_NETWORK_MULTIPLAYER = 0;
	public const int MODE_LOCAL_MULTIPLAYER = 1;

	// By local mode: the seats on this device, the seats the AI flies (a bit a seat) and, for two
	// seats, whether the other screen is turned.
	private static readonly int[,] LOCAL_MODES = { { 1, 0, 0 }, { 2, 2, 0 }, { 3, 6, 0 }, { 4, 14, 0 }, { 2, 0, 0 }, { 2, 0, 1 }, { 4, 12, 0 }, { 3, 0, 0 }, { 4, 0, 0 }, { 2, 3, 0 } };
	private static readonly string[] LOCAL_MODE_NAMES = { "1 PLAYER", "1 PLAYER VS 1 AI", "1 PLAYER VS 2 AI", "1 PLAYER VS 3 AI", "2 PLAYERS", "2 PLAYERS, OTHER SCREEN TURNED", "2 PLAYERS VS 2 AI", "3 PLAYERS", "4 PLAYERS", "AI VS AI" };

	public static int sm_mode = MODE_NETWORK_MULTIPLAYER;
	public static int sm_localMode = 0;
	public static int sm_localPlayerCount = 1;
	public static bool sm_rotateOtherScreen180 = false;
	// By seat: whether the AI flies that seat's ship.
	public static bool[] sm_aiControlled = new bool[4];

	public UILabel m_labelMode;

	// The profile of the first player on this device.
	public static int sm_profileID1
	{
		get { return GetProfileIndexForLocalPlayer(0); }
	}

	void Update()
	{
		m_labelMode.text = LOCAL_MODE_NAMES[sm_localMode];
	}

	public void ButtonPressed(int button)
	{
		switch (button)
		{
			case scriptPlayTypeSelectionButtons.BUTTON_BACK:
				Application.LoadLevel("sceneMainMenu");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_NEXT_MODE:
				sm_localMode = (sm_localMode + 1) % LOCAL_MODE_NAMES.Length;
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_PREV_MODE:
				sm_localMode = (sm_localMode + LOCAL_MODE_NAMES.Length - 1) % LOCAL_MODE_NAMES.Length;
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_PLAY:
				// A local match is set up and started on the host screen.
				SetPlay(MODE_LOCAL_MULTIPLAYER, LOCAL_MODES[sm_localMode, 0]);
				Application.LoadLevel("sceneServerScreenHostAGame");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_HOST_A_GAME:
				SetPlay(MODE_NETWORK_MULTIPLAYER, 1);
				Application.LoadLevel("sceneServerScreenHostAGame");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_LOOK_FOR_A_GAME:
				SetPlay(MODE_NETWORK_MULTIPLAYER, 1);
				Application.LoadLevel("sceneServerScreenLookForAGame");
				break;
		}
	}

	private static void SetPlay(int mode, int seats)
	{
		sm_mode = mode;
		sm_localPlayerCount = seats;
		sm_rotateOtherScreen180 = LOCAL_MODES[sm_localMode, 2] == 1;
		for (int i = 0; i < sm_aiControlled.Length; i++)
			sm_aiControlled[i] = (LOCAL_MODES[sm_localMode, 1] & (1 << i)) != 0;
	}

	/// <summary>
	/// The profile of a seat on this device, or -1 for a seat nobody sits in.
	/// </summary>
	public static int GetProfileIndexForLocalPlayer(int seat)
	{
		if (seat < 0 || seat >= sm_localPlayerCount)
			return -1;

		return scriptPlayerProfiles.sm_selectedPlayerProfile[seat];
	}

	public static bool IsLocalPlayerAIControlled(int seat)
	{
		return GetProfileIndexForLocalPlayer(seat) >= 0 && sm_aiControlled[seat];
	}
}
