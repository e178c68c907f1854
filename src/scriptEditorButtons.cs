using UnityEngine;

public sealed class scriptEditorButtons : MonoBehaviour
{
	public Transform m_manager;
	public int m_iD = scriptEditorController.GUI_BUTTON_NONE;

	// A checkbox reports its new value by OnActivate after the click, so its press sets no button.
	void OnPress(bool isDown)
	{
		scriptEditorController controller = m_manager.GetComponent<scriptEditorController>();
		if (!isDown)
		{
			controller.Release();
		}
		else if (GetComponent<UICheckbox>() == null)
		{
			controller.m_guiButtonPressed = m_iD;
		}
	}

	void OnHover(bool isOver)
	{
		m_manager.GetComponent<scriptEditorController>().m_mouseInsideGUIButton = isOver;
	}

	void OnActivate(bool isChecked)
	{
		scriptEditorController controller = m_manager.GetComponent<scriptEditorController>();
		controller.m_guiButtonBool = isChecked;
		controller.m_guiButtonPressed = m_iD;
	}
}
