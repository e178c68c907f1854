using UnityEngine;

/// <summary>
/// The editor's NGUI panel: the note, the selected object's type, the depth slider, the gravity
/// and static checkboxes, the gamepad selector sprite and the home-made level slots that SAVE and
/// LOAD open.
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
	public scriptSelectionBoxNGUI m_levelSlots;

	private scriptEditorController m_editorController;

	void Awake()
	{
		sm_this = this;
		m_editorController = (scriptEditorController)FindObjectOfType(typeof(scriptEditorController));
		if (!scriptEditorController.sm_handledExternally.Contains(scriptEditorController.GUI_BUTTON_SAVE))
		{
			scriptEditorController.sm_handledExternally.AddRange(new int[] { scriptEditorController.GUI_BUTTON_LOAD, scriptEditorController.GUI_BUTTON_SAVE });
		}
	}

	void Update()
	{
		int button = m_editorController.m_guiButtonPressed;
		if (scriptEditorController.sm_handledExternally.Contains(button))
		{
			m_editorController.m_guiButtonPressed = scriptEditorController.GUI_BUTTON_NONE;
			m_levelSlots.UpdateSelectionNames(scriptPlayerProfiles.sm_levelNames);
			m_levelSlots.OnMessageOpenInMode(button == scriptEditorController.GUI_BUTTON_SAVE ? "save" : "load");
		}
	}

	void OnSliderChange(float value)
	{
		scriptEditorController.sm_depth = value * DEPTH_MAX;
	}

	/// <summary>
	/// The slot box sends {slot, name}: SAVE keeps the level under the typed name, LOAD replaces the
	/// editor's level with the slot's.
	/// </summary>
	public void OnSaveLevel(string[] vals)
	{
		int slot = int.Parse(vals[0]);
		scriptPlayerProfiles.sm_levels[slot] = scriptEditorController.GetLevelAsString(m_editorController.m_levelItemPrefabs);
		scriptPlayerProfiles.sm_levelNames[slot] = vals[1];
		scriptSaveGameManager.SaveAll(false);
	}

	public void OnLoadLevel(string[] vals)
	{
		string level = scriptPlayerProfiles.sm_levels[int.Parse(vals[0])];
		if (string.IsNullOrEmpty(level))
			return;
		m_editorController.ClearLevel(true);
		scriptEditorController.LoadLevelFromString(level, m_editorController.m_levelItemPrefabs);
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
