/*
 * Drives the main menu. On start it hides certain buttons and repairs gamepad navigation around
 * them. Each frame it refreshes the network status label and spins two rocket ships. Feedback text
 * arrives through the OnSendFeedback setters and is kept in static fields. Pressing Send posts it
 * as a web form, and a coroutine waits for the reply and shows the outcome in a quick result box.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public sealed class scriptMainMenuManager : MonoBehaviour {
	
	public Transform m_labelNetworkInfo;
	
	public scriptAddSelectionColorToButtons m_buttonColorAdder;
	
	public Transform m_centerButtons;
	public Transform m_quitButton;
	public Transform m_buttonInstructions;
	
	public Transform m_sendFeedbackPanel;

	public Transform m_rocketShipLeft;
	public Transform m_rocketShipRight;

	public Transform m_quickResultBox;
	
	public Transform m_labelLite;
	
	
	void Start () {
		
		// When the ButtonGameCenter object exists, it is hidden and ButtonPlay's left navigation
		// link is cleared, so gamepad focus cannot move onto a hidden button.
		GameObject gameCenterButton = GameObject.Find("ButtonGameCenter");
		if (gameCenterButton) {
			gameCenterButton.SetActiveRecursively(false);
			
			UIButtonKeys playKeys = GameObject.Find("ButtonPlay").GetComponent<UIButtonKeys>();
			playKeys.selectOnLeft = null;
		}
		
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.sm_gfxQuality);
		
		bool forceLiteVersion = false;
		
		NGUITools.SetActive(m_buttonInstructions.gameObject, false);
		
		// The store button is hidden, and ButtonPlay's right link cleared, when the culture or
		// system language is Chinese, when the network manager's version code is CN, or when
		// forceLiteVersion is set.
		if (CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho" || CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh" || Application.systemLanguage == SystemLanguage.Chinese || scriptNetworkManager.sm_versionCC == "CN" || forceLiteVersion) {
			GameObject storeButton = GameObject.Find("StoreButton");
			if (storeButton != null) {
				storeButton.SetActiveRecursively(false);
				
				UIButtonKeys keys = GameObject.Find("ButtonPlay").GetComponent<UIButtonKeys>();
				keys.selectOnRight = null;
			}
		}
		
		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		
	}
	
	/// <summary>
	/// Static, so typed-in feedback survives this component being destroyed and recreated while the
	/// application runs.
	/// </summary>
	private static string sm_feedbackName = string.Empty;
	private static string sm_feedbackEMail = string.Empty;
	private static string sm_feedbackMessage = string.Empty;
	
	public void OnSendFeedbackName(string s) {
		sm_feedbackName = s;
	}
	public void OnSendFeedbackEMail(string s) {
		sm_feedbackEMail = s;
	}
	public void OnSendFeedbackMessage(string s) {
		sm_feedbackMessage = s;
	}
	
	public void OnButtonSendFeedbackCancel() {
		ShowFeedbackWindow(false);
	}
	public void OnButtonSendFeedbackSend() {
		ShowFeedbackWindow(false);
		
		SendFeedback();
	}
	
	public void OnButtonSendFeedback() {
		ShowFeedbackWindow(true);
	}
	
	private GameObject m_previousFocus = null;
	
	[Obfuscar.Obfuscate]
	private void ShowFeedbackWindow(bool show) {
		if (show) {
			// Focus is saved only when opening, so closing restores whatever was selected before
			// the panel appeared.
			m_previousFocus = UICamera.selectedObject;
		}
		NGUITools.SetActive(m_sendFeedbackPanel.gameObject, show);
		NGUITools.SetActiveChildren(m_sendFeedbackPanel.gameObject, show);
		
		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		
		if (show) {
			m_buttonColorAdder.AddColorsToButtons();
			// On open, focus moves to the panel's buttonCancel child, found recursively.
			UICamera.selectedObject = scriptMisc.FindChildRecursive(m_sendFeedbackPanel.gameObject, "buttonCancel", true);
		} else {
			UICamera.selectedObject = m_previousFocus;
		}
		
	}
	
	[Obfuscar.Obfuscate]
	private void SendFeedback() {
		
		string message = sm_feedbackMessage;
		
		// A null or empty message stops here and reports failure without sending anything; a
		// missing name or e-mail is sent as "?".
		if (message == null || message.Length < 1) {
			SendFeedbackResult(false, "RESULT - EMPTY FEEDBACK");
			return;
		}
		
		string name = sm_feedbackName;
		if (name == null || name.Length < 1) {
			name = "?";
		}
		
		string eMail = sm_feedbackEMail;
		if (eMail == null || eMail.Length < 1) {
			eMail = "?";
		}
		
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("eMail", eMail);
		form.AddField("message", message);
		
		WWW www = new WWW("http://feedback.example/Multispace/multiSpace-Feedback.php", form);
		StartCoroutine(WaitForRequestSendFeedback(www));
	}
	
	
	[Obfuscar.Obfuscate]
	private IEnumerator WaitForRequestSendFeedback(WWW www) {
		yield return www;
		
		// Success needs both no transport error and a reply body of exactly OK; any other reply
		// counts as failed.
		if (www.error == null) {
			
			if (www.text == "OK") {
				SendFeedbackResult(true, "RESULT - SUCCESS");
			} else {
				SendFeedbackResult(false, "RESULT - FAILED");
			}
			
		} else {
			
			SendFeedbackResult(false, "RESULT - FAILED");
		}
	}
	
	[Obfuscar.Obfuscate]
	private void SendFeedbackResult(bool success, string message) {
		
		scriptQuickResultBox box = m_quickResultBox.GetComponent<scriptQuickResultBox>();
		box.Show("FEEDBACK", message, -1f);
	}
	
	void Update() {
		
		UILabel networkInfo = m_labelNetworkInfo.gameObject.GetComponent<UILabel>();
		string networkInfoString = string.Empty;
		
		if (scriptSaveGameManager.sm_showNetStatus) {
			networkInfoString = "NETWORK: " + scriptNetworkManager.sm_testMessage;
		}
		
		// The label is written only when its text changes.
		if (networkInfo.text != networkInfoString) {
			networkInfo.text = networkInfoString;
		}
		
		// Ten degrees per second, turning the two ships in opposite directions.
		float rot = Time.deltaTime * 10.0f;
		
		Vector3 angles = m_rocketShipLeft.localRotation.eulerAngles;
		m_rocketShipLeft.localRotation = Quaternion.Euler(angles.x, angles.y, angles.z + rot);
		
       	angles = m_rocketShipRight.localRotation.eulerAngles;
		m_rocketShipRight.localRotation = Quaternion.Euler(angles.x, angles.y, angles.z - rot);
		
	}
	
}
