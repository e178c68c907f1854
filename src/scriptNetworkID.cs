/*
 * Identifies a networked object by a pair of values: a local index and a player string. isEqual
 * matches only when both are equal. The static helpers read the component from a transform and
 * return -1 (and "-1" for the player) when the transform has none.
 */
using UnityEngine;

public sealed class scriptNetworkID : MonoBehaviour
{
	public const int TYPE_PHYSICS_OBJECT = 0;
	public const int TYPE_ROCKETSHIP = 1;
	public const int TYPE_BULLET = 2;

	public int m_localIndex = -1;
	public string m_networkPlayerToString = null;

	[Obfuscar.Obfuscate]
	public bool isEqual(scriptNetworkID nID)
	{
		if(nID.m_localIndex != m_localIndex)
		{
			return false;
		}
		// C# compares strings by content with this operator, and two nulls count as equal.
		if(nID.m_networkPlayerToString != m_networkPlayerToString)
		{
			return false;
		}
		return true;
	}

	[Obfuscar.Obfuscate]
	public static void GetNetworkID(Transform t, out string playerID, out int localID)
	{
		scriptNetworkID nID = t.GetComponent<scriptNetworkID>();
		if(nID != null)
		{
			playerID = nID.m_networkPlayerToString;
			localID = nID.m_localIndex;
		}
		else
		{
			playerID = "-1";
			localID = -1;
		}
	}

	[Obfuscar.Obfuscate]
	public static int GetNetworkID(Transform t)
	{
		scriptNetworkID nID = t.GetComponent<scriptNetworkID>();
		if(nID != null)
		{
			return nID.m_localIndex;
		}
		return -1;
	}
}
