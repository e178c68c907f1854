/*
 * Forwards a click to the scriptServerScreenHostAGameManager on m_manager, passing m_iD, which
 * holds one of the BUTTON_ constants below.
 */
using UnityEngine;
public sealed class scriptServerScreenHostAGameButtons : MonoBehaviour
{
	public Transform m_manager;
    /// <summary>
    /// Left at BUTTON_NONE, a click still reaches the manager with -1.
    /// </summary>
    public int m_iD = BUTTON_NONE;
	
	public const int BUTTON_NONE		= -1;
	public const int BUTTON_BACK   		= 0;
	public const int BUTTON_HOST		= 1;
	
	public const int BUTTON_LEVEL_1	    = 2;
	public const int BUTTON_LEVEL_2	    = 3;
	public const int BUTTON_LEVEL_3	    = 4;
	
	private void OnClick()
	{
		scriptServerScreenHostAGameManager manager = m_manager.GetComponent<scriptServerScreenHostAGameManager>();
		manager.ButtonPressed(m_iD);
	}
}
