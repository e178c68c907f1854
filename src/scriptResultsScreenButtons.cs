/*
 * Passes a click to the results screen manager on m_manager, with this button's m_iD.
 */
using UnityEngine;

public sealed class scriptResultsScreenButtons : MonoBehaviour {
	public Transform m_manager;
	public int m_iD = BUTTON_NONE;

	public const int BUTTON_NONE = -1;
	public const int BUTTON_BACK = 0;

	void OnClick() {
		m_manager.GetComponent<scriptResultsScreenManager>().ButtonPressed(m_iD);
	}
}
