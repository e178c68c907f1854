/*
 * Names the network groups used for players, bullets and explosions, and clears buffered RPCs in
 * all three groups at once.
 */
using UnityEngine;

public sealed class scriptNetworkGroups : MonoBehaviour
{
	public const int NETWORK_GROUP_ID_PLAYERS = 0;
	public const int NETWORK_GROUP_ID_BULLETS = 1;
	public const int NETWORK_GROUP_ID_EXPLOSIONS = 2;

	[Obfuscar.Obfuscate]
	public static void RemoveAllRPCs()
	{
		Network.RemoveRPCsInGroup(NETWORK_GROUP_ID_BULLETS);
		Network.RemoveRPCsInGroup(NETWORK_GROUP_ID_EXPLOSIONS);
		Network.RemoveRPCsInGroup(NETWORK_GROUP_ID_PLAYERS);
	}
}
