/*
 * Watches a UIInput's selection each frame and, when editing ends by deselection or submit, sends
 * the result to a handler object by message name. The text is recorded while the field is idle, so
 * a deselection without submit can report that earlier text when ResetIfNotAccepted is set.
 */
using UnityEngine;

public sealed class scriptTextInputHelper : MonoBehaviour {
	public GameObject Handler;
	public string HandlerFunction;
	public bool ResetIfNotAccepted;

	private UIInput m_input;
	private string m_nameBeforeEditing;
	private bool m_gettingInput;

	private void Start () {
		m_input = GetComponent<UIInput> ();
		m_nameBeforeEditing = m_input.label.text;
		m_gettingInput = false;
	}

	private void Update () {
		//If not called
		if(!m_gettingInput && !m_input.selected) {
			m_nameBeforeEditing = m_input.label.text;
		}
		//If currently called
		else if(m_gettingInput && m_input.selected) {
			//Do nothing
		}
		//If deselected
		else if(m_gettingInput && !m_input.selected) {
			if (Handler != null) Handler.SendMessage (HandlerFunction, ResetIfNotAccepted ? m_nameBeforeEditing : m_input.text, SendMessageOptions.DontRequireReceiver);
			m_gettingInput = false;
		}
		//If just selected
		else if(!m_gettingInput && m_input.selected) {
			m_gettingInput = true;
		}
	}

	/// <summary>
	/// Clearing the flag here makes the later deselection fall into the idle branch of Update, so
	/// the handler is not messaged a second time.
	/// </summary>
	private void OnSubmit (string name) {
		m_gettingInput = false;
		if (Handler != null) Handler.SendMessage (HandlerFunction, name, SendMessageOptions.DontRequireReceiver);
	}
}
