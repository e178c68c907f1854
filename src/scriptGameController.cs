using UnityEngine;

/// <summary>
/// Runs the match in the game scenes.
/// </summary>
public sealed class scriptGameController : MonoBehaviour
{
	public bool m_gameIsOn = false;

	public void OnServerInitialized()
	{
		m_gameIsOn = true;
	}
}
