/*
 * Shows a loading screen for a few frames, then loads the scene named in the static
 * sm_loadNextSceneName, which callers set before switching here; sm_visits counts how many times
 * the screen has woken.
 */
using UnityEngine;

public sealed class scriptLoadingScreenManager : MonoBehaviour {
	
	public static string sm_loadNextSceneName = string.Empty;
	public static int sm_visits = 0;
	
	public int m_framesUntilNextScreen = 3;
	
	public Transform m_desktopHelp;
	
	private ScreenOrientation m_screenOrientation = ScreenOrientation.AutoRotation;
	
	void Awake () {
		m_screenOrientation = Screen.orientation;
		sm_visits += 1;
	}
	
	void Start () {
		if (sm_loadNextSceneName == "sceneInGame") {
			if (
				scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER &&
				scriptPlayTypeSelectionManager.sm_localPlayerCount == 2 && 
				scriptPlayTypeSelectionManager.sm_rotateOtherScreen180
			) {
				// load in game will change orientation in Start(), so we are resetting it here
				Screen.orientation = m_screenOrientation;
			}
		} else {
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}
	
	void Update () {
		
		// With the default of 3, the first three Update calls return early (counter 2, 1, 0) and
		// the fourth loads the scene.
		m_framesUntilNextScreen -= 1;
		if (m_framesUntilNextScreen >= 0) {
			return;
		}
		
		Application.LoadLevel(sm_loadNextSceneName);
	}
}
