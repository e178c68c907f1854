using UnityEngine;

/// <summary>
/// Networked state of a ship beside its rigidbody: the effect flags that the owner's ship writes
/// and the other copies read.
/// </summary>
public sealed class NetworkRigidbody : MonoBehaviour
{
	public int m_flags;
}
