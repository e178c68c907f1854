using UnityEngine;

/// <summary>
/// The play type screen: how the next match is played and by whom on this device.
/// </summary>
public sealed class scriptPlayTypeSelectionManager : MonoBehaviour
{
	public const int MODE_NETWORK_MULTIPLAYER = 0;
	public const int MODE_LOCAL_MULTIPLAYER = 1;

	public static int sm_mode = MODE_NETWORK_MULTIPLAYER;
	public static int sm_localPlayerCount = 1;
	public static bool sm_rotateOtherScreen180 = false;
}
