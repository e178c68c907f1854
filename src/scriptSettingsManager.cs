using UnityEngine;

/// <summary>
/// The settings screen: graphics quality, the network status line and the music and sound volumes.
/// The widgets start from the settings and write them back each frame; BACK saves.
/// </summary>
public sealed class scriptSettingsManager : MonoBehaviour
{
	// Its items in the order of the GFX_QUALITY_ constants.
	public TwoButtonSelectorManager m_gfxQuality;
	public Transform m_checkBoxNetStatus;
	public UISlider m_sliderMusicVolume;
	public UISlider m_sliderSoundVolume;

	void Start()
	{
		m_gfxQuality.SetSelection(scriptSaveGameManager.sm_gfxQuality);
		scriptMisc.WriteCheckBox(m_checkBoxNetStatus, scriptSaveGameManager.sm_showNetStatus);
		m_sliderMusicVolume.sliderValue = scriptBGMManager.sm_bgmVolume;
		m_sliderSoundVolume.sliderValue = scriptSFXManager.sm_sfxVolume;
	}

	void Update()
	{
		scriptSaveGameManager.SetGFXQuality(m_gfxQuality.GetSelection());
		scriptSaveGameManager.sm_showNetStatus = scriptMisc.ReadCheckBox(m_checkBoxNetStatus);
		scriptBGMManager.sm_bgmVolume = m_sliderMusicVolume.sliderValue;
		scriptSFXManager.SetVolume(m_sliderSoundVolume.sliderValue);
	}

	public void ButtonPressed(int button)
	{
		if (button == scriptSettingsButtons.BUTTON_BACK)
		{
			scriptSaveGameManager.Save(false);
			Application.LoadLevel("sceneMainMenu");
		}
	}
}
