using UnityEngine;

/// <summary>
/// Shows each entry of m_objects in turn (fade in, hold, fade out), then loads the main menu.
/// </summary>
public class scriptSplashManager : MonoBehaviour {
	public bool m_skipSplash;
	public Transform[] m_objects;

	public float m_timeFadeInS = 1f;
	public float m_timeWaitS = 3f;
	public float m_timeFadeOutS = 1f;

	private int m_objectID = 0;

	/// <summary>
	/// 0 is fading in, 1 is holding, 2 is fading out.
	/// </summary>
	private float m_mode = 0f;
	private float m_timer = 0f;

	void Start () {
		//Make sure all objects are invisible
		foreach (Transform o in m_objects) {
			SetAlpha (o, 0f);
		}
		//Load and save game data once here to avoid crashing at some other script
		scriptSaveGameManager.Load ();
		scriptSaveGameManager.Save ();

		//Set target framerate to 60 FPS
		Application.targetFrameRate = 60;
	}
	
	void Update () {
		if (m_skipSplash) {
			Application.LoadLevel("sceneMainMenu");
			return;
		}

		//Update display timer
		m_timer += Time.deltaTime;

		//Fade in current object
		if (m_mode == 0) {
			// With a 1 s fade, 0.5 s elapsed gives alpha 0.5.
			float alpha = m_timer / m_timeFadeInS;
			if (alpha > 1.0f) {
				alpha = 1.0f;
				m_mode++;
				m_timer = 0;
			}
			SetAlpha (m_objects [m_objectID], alpha);
		}
		//Wait for some seconds
		else if (m_mode == 1) {
			if (m_timer > m_timeWaitS) {
				m_mode++;
				m_timer = 0;
			}
		}
		//Fade out current object
		else if (m_mode == 2) {
			float alpha = m_timer / m_timeFadeOutS;
			// Keeps the old index so the finishing step still sets that object to alpha 0 after
			// m_objectID has advanced.
			int iD = m_objectID;
			if (alpha > 1.0f) {
				alpha = 1.0f;
				m_mode = 0;
				m_objectID++;
				m_timer = 0;
			}
			SetAlpha (m_objects [iD], 1f - alpha);

			if (m_mode == 0 && m_objectID >= m_objects.Length) {
				Application.LoadLevel("sceneMainMenu");
			}
		}
	}

	[Obfuscar.Obfuscate]private void SetAlpha (Transform rootT, float alpha) {
		UISprite[] sprites = rootT.GetComponentsInChildren<UISprite> ();
		foreach (UISprite sprite in sprites) {
			sprite.alpha = alpha;
		}

		UILabel[] labels = rootT.GetComponentsInChildren<UILabel> ();
		foreach (UILabel label in labels) {
			label.alpha = alpha;
		}
	}
}
