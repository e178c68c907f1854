using UnityEngine;

/// <summary>
/// The play type screen: how the next match is played and by whom on this device. The seats'
/// profiles are scriptPlayerProfiles.sm_selectedPlayerProfile.
/// </summary>
public sealed class scriptPlayTypeSelectionManager : MonoBehaviour
{
	public const int MODE_NETWORK_MULTIPLAYER = 0;
	public const int MODE_LOCAL_MULTIPLAYER = 1;

	public static int sm_mode = MODE_NETWORK_MULTIPLAYER;
	public static int sm_localPlayerCount = 1;
	public static bool sm_rotateOtherScreen180 = false;
	// By seat: whether the AI flies that seat's ship.
	public static bool[] sm_aiControlled = new bool[4];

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
