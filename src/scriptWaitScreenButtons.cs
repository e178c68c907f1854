/*
 * Forwards a click to the scriptWaitScreenManager on m_manager, only for the back and play IDs;
 * BUTTON_NONE and any other value do nothing.
 */
using UnityEngine;

public sealed class scriptWaitScreenButtons : MonoBehaviour {
	public Transform m_manager;
	public int m_iD = BUTTON_NONE;

	public const int BUTTON_NONE = -1;
	public const int BUTTON_BACK = 0;
	public const int BUTTON_PLAY = 1;

	void OnClick() {
        scriptWaitScreenManager manager = m_manager.GetComponent<scriptWaitScreenManager>();
		if(m_iD == BUTTON_BACK)
            manager.ButtonPressed(m_iD);
	    if (m_iD == BUTTON_PLAY)
            manager.ButtonPressed(m_iD);
	}
}
