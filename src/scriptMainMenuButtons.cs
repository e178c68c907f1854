/*
 * Routes a menu button click, chosen by the m_iD set on each button, either to a scene load or to
 * the main menu manager's feedback window.
 */
using UnityEngine;

public sealed class scriptMainMenuButtons : MonoBehaviour {
	
	public int m_iD = 0;

	private scriptMainMenuManager m_mainMenuManager;
	
	void Awake() {
		m_mainMenuManager = (scriptMainMenuManager)FindObjectOfType(typeof(scriptMainMenuManager));
	}
	
	void OnClick() {
		
		if (m_iD == 0) {
			Application.LoadLevel("scenePlayTypeSelection");
		}
		
		if (m_iD == 1) {
			Application.LoadLevel("sceneEditor");
		}
		
		if (m_iD == 2) {
			Application.LoadLevel("sceneProfiles");
		}
		
		if (m_iD == 3) {
			Application.LoadLevel("sceneInstructions");
		}
		
		if (m_iD == 4) {
			Application.LoadLevel("sceneApplicationEnd");
		}
		
		if (m_iD == 5) {
			Application.LoadLevel("sceneCredits");
		}
		
		if (m_iD == 6) {
			Application.LoadLevel("sceneInAppStore");
		}
		
		if (m_iD == 11) {
			Application.LoadLevel("sceneSettings");
		}
		
		// Id 13 uses the manager found in Awake; ids not listed here, such as 7 to 10 and 12, do
		// nothing.
		if (m_iD == 13) {
			// feedback
			m_mainMenuManager.OnButtonSendFeedback();
		}
		
		
	}
}
