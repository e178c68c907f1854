/*
 * Passes a click to the profiles manager on m_manager as this button's m_iD; the default
 * BUTTON_NONE matches no action there.
 */
using UnityEngine;

public sealed class scriptProfilesButtons : MonoBehaviour
{
	public const int BUTTON_NONE = -1;
	public const int BUTTON_BACK = 0;
	public const int BUTTON_SHIP_PREVIOUS = 1;
	public const int BUTTON_SHIP_NEXT = 2;

	public Transform m_manager;
	public int m_iD = BUTTON_NONE;

	void OnClick()
	{
		m_manager.GetComponent<scriptProfilesManager>().ButtonPressed(m_iD);
	}
}
