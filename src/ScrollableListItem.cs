using UnityEngine;

/// <summary>
/// One item of a ScrollableListManager; a click on it tells the manager.
/// </summary>
public sealed class ScrollableListItem : MonoBehaviour
{
	public int m_iD;
	[HideInInspector]
	public Transform m_scrollableListManager;

	void OnClick()
	{
		m_scrollableListManager.GetComponent<ScrollableListManager>().ListItemPressed(this);
	}
}
