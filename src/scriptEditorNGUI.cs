using UnityEngine;

/// <summary>
/// The editor's NGUI panel: the note, the selected object's type, the depth slider, the gravity
/// and static checkboxes and the gamepad selector sprite.
/// </summary>
public sealed class scriptEditorNGUI : MonoBehaviour
{
	// The depth slider runs over depths 0..DEPTH_MAX.
	public const float DEPTH_MAX = 10.0f;

	public static scriptEditorNGUI sm_this = null;

	public UILabel m_labelNoteTitle;
	public UILabel m_labelNoteText;
	public UILabel m_labelSelectedType;
	public UISlider m_sliderDepth;
	public UICheckbox m_checkboxUseGravity;
	public UICheckbox m_checkboxIsStatic;
	public Transform m_selectorSprite;
	public Camera m_uiCamera;

	private scriptEditorController m_editorController;

	void Awake()
	{
		sm_this = this;
		m_editorController = (scriptEditorController)FindObjectOfType(typeof(scriptEditorController));
	}

	void OnSliderChange(float value)
	{
		scriptEditorController.sm_depth = value * DEPTH_MAX;
	}

	public void UpdateSelectedObject(Transform selected, string noteText, string noteTitle)
	{
		m_labelNoteTitle.text = noteTitle;
		m_labelNoteText.text = noteText;
		m_labelSelectedType.text = selected == null ? string.Empty : m_editorController.GetTypeString(selected);
	}

	public static void SetDepthSliderValue()
	{
		sm_this.m_sliderDepth.sliderValue = scriptEditorController.sm_depth / DEPTH_MAX;
	}

	public static void SetUseGravityValue()
	{
		sm_this.m_checkboxUseGravity.isChecked = scriptEditorController.sm_useGravity;
	}

	public static void SetIsStaticValue()
	{
		sm_this.m_checkboxIsStatic.isChecked = scriptEditorController.sm_isStatic;
	}

	/// <summary>
	/// The screen position of the gamepad selector sprite while it is shown.
	/// </summary>
	public bool GetSelectorSpriteScreenPosition(ref Vector3 screenPos)
	{
		if (m_selectorSprite == null || !m_selectorSprite.gameObject.activeInHierarchy)
			return false;

		screenPos = m_uiCamera.WorldToScreenPoint(m_selectorSprite.position);
		return true;
	}
}
