using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object that records what the game sends it by SendMessage under the name "Received" and the fixed names some scripts use.
/// </summary>
public sealed class Receiver : MonoBehaviour
{
	public readonly List<object> m_received = new List<object>();

	private void Received(object value)
	{
		m_received.Add(value);
	}

	private void ScrollableListManagerListItemPressed(ScrollableListItem item)
	{
		m_received.Add(item);
	}
}
