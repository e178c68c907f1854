using UnityEngine;

/// <summary>
/// The play type screen: how the next match is played and by whom on this device. The seats'
/// profiles are scriptPlayerProfiles.sm_selectedPlayerProfile.
/// </summary>
public sealed class scriptPlayTypeSelectionManager : MonoBehaviour
{
	public const int MODE_NETWORK_MULTIPLAYER = 0;
	public const int MODE_LOCAL_MULTIPLAYER = 1;
	private const int MODES = 2;

	public static int sm_mode = MODE_NETWORK_MULTIPLAYER;
	public static int sm_localPlayerCount = 1;
	public static bool sm_rotateOtherScreen180 = false;
	// By seat: whether the AI flies that seat's ship.
	public static bool[] sm_aiControlled = new bool[4];

	// The profile of the first player on this device.
	public static int sm_profileID1
	{
		get { return GetProfileIndexForLocalPlayer(0); }
	}

	public void ButtonPressed(int button)
	{
		switch (button)
		{
			case scriptPlayTypeSelectionButtons.BUTTON_BACK:
				Application.LoadLevel("sceneMainMenu");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_NEXT_MODE:
				sm_mode = (sm_mode + 1) % MODES;
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_PREV_MODE:
				sm_mode = (sm_mode + MODES - 1) % MODES;
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_PLAY:
				// A local match is set up and started on the host screen.
				sm_mode = MODE_LOCAL_MULTIPLAYER;
				Application.LoadLevel("sceneServerScreenHostAGame");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_HOST_A_GAME:
				sm_mode = MODE_NETWORK_MULTIPLAYER;
				Application.LoadLevel("sceneServerScreenHostAGame");
				break;
			case scriptPlayTypeSelectionButtons.BUTTON_LOOK_FOR_A_GAME:
				Application.LoadLevel("sceneServerScreenLookForAGame");
				break;
		}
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
