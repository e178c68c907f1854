using UnityEngine;

/// <summary>
/// The local player who flies a ship: which of the players on this device it is.
/// </summary>
public sealed class scriptPlayer : MonoBehaviour
{
	public int m_localPlayerIndex;
}
