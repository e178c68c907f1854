/*
 * Forwards a click to the manager on m_manager, passing the button's own id. Only the six ids from
 * BUTTON_BACK to BUTTON_LOOK_FOR_A_GAME are sent. BUTTON_NONE or any other value does nothing.
 */
using UnityEngine;

public sealed class scriptPlayTypeSelectionButtons : MonoBehaviour
{
	public const int BUTTON_NONE = -1;
	public const int BUTTON_BACK = 0;
	public const int BUTTON_NEXT_MODE = 1;
	public const int BUTTON_PREV_MODE = 2;
	public const int BUTTON_PLAY = 3;
	public const int BUTTON_HOST_A_GAME = 4;
	public const int BUTTON_LOOK_FOR_A_GAME = 5;

	public Transform		m_manager	= null;
	
	public int				m_iD		= BUTTON_NONE;

	void OnClick()
	{
		// The lookup runs before any id check, so m_manager must be set even on a button whose id
		// matches none of the checks.
		scriptPlayTypeSelectionManager manager = m_manager.GetComponent<scriptPlayTypeSelectionManager>();
		
		if( m_iD == BUTTON_BACK )
		{
			manager.ButtonPressed (m_iD) ;
		}
		if( m_iD == BUTTON_NEXT_MODE )
		{
			manager.ButtonPressed (m_iD) ;
		}
		if( m_iD == BUTTON_PREV_MODE )
		{
			manager.ButtonPressed (m_iD) ;
		}
		if( m_iD == BUTTON_PLAY)
		{
			manager.ButtonPressed (m_iD) ;
		}
		if( m_iD == BUTTON_HOST_A_GAME)
		{
			manager.ButtonPressed (m_iD) ;
		}
		if( m_iD == BUTTON_LOOK_FOR_A_GAME)
		{
			manager.ButtonPressed (m_iD) ;
		}

	}
}
