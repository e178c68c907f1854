/*
 * Edits two connection filter settings. OnEnable copies the saved country and OS flags into the
 * checkboxes, and OnDisable writes the checkbox states back into the static save fields, so
 * disabling the window is what commits changes. Start appends the current country and OS values to
 * the labels.
 */
using UnityEngine;

public class scriptFilterWindow : MonoBehaviour {
	
	public Transform m_checkBoxCountry = null;
	public Transform m_checkBoxOS = null;

	public Transform m_labelCountry = null;
	public Transform m_labelOS = null;

	// ----------------------------------------------------------------
	void Start () {
	
		{
			UILabel label = m_labelCountry.GetComponent<UILabel>();
			// Start runs once per component, so each label gets the suffix only once, however
			// often the window is shown again.
			label.text = label.text + "(" + scriptNetworkManager.sm_versionCC + ")";
		}
		{
			UILabel label = m_labelOS.GetComponent<UILabel>();
			label.text = label.text + "(" + scriptNetworkManager.sm_versionOS + ")";
		}

	} // Start()
	
	// ----------------------------------------------------------------
	void OnEnable() {
		scriptMisc.WriteCheckBox( m_checkBoxCountry, scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry );
		scriptMisc.WriteCheckBox( m_checkBoxOS,      scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS );
	} // OnEnable()

	// ----------------------------------------------------------------
	void OnDisable() {
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry = scriptMisc.ReadCheckBox( m_checkBoxCountry );
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS      = scriptMisc.ReadCheckBox( m_checkBoxOS );
	} // OnDisable()
	
} // scriptFilterWindow
