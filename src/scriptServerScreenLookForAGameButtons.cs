using UnityEngine;

public sealed class scriptServerScreenLookForAGameButtons : MonoBehaviour
{
	public Transform m_manager;
	
	public const int BUTTON_NONE = -1;
	/// <summary>
	/// The values are passed as-is to the manager's ButtonPressed, so they must match its switch
	/// cases.
	/// </summary>
	public const int BUTTON_BACK = 0; // do not change
	public const int BUTTON_NEXT_MODE = 1; // do not change
	public const int BUTTON_PREV_MODE = 2; // do not change
	public const int BUTTON_JOIN = 3; // do not change
	public int m_iD = BUTTON_NONE;
	
	/// <summary>
	/// Forwards this button's id to the manager.
	/// </summary>
	private void OnClick()
	{
		scriptServerScreenLookForAGameManager manager = m_manager.GetComponent<scriptServerScreenLookForAGameManager>();
		manager.ButtonPressed(m_iD);
	}
}
