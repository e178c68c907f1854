using UnityEngine;

/// <summary>
/// The profiles screen: the selection box holds a slot a profile. A name typed into a slot makes
/// or renames that profile, SELECT gives it to the seat the seat selector shows, and BACK saves.
/// </summary>
public sealed class scriptProfilesManager : MonoBehaviour
{
	public scriptSelectionBoxNGUI m_profileBox;
	// An item a seat, which tells this manager of each change.
	public TwoButtonSelectorManager m_seatSelector;

	void Start()
	{
		m_profileBox.OnMessageOpenInMode("profiles");
		m_profileBox.SetSelectionCountEnabled(scriptPlayerProfiles.MAX_PROFILES);
		ShowProfiles();
	}

	private void ShowProfiles()
	{
		string[] names;
		int[] iDs;
		scriptPlayerProfiles.GetValidProfiles(out names, out iDs, false);
		string[] slots = new string[scriptPlayerProfiles.MAX_PROFILES];
		for (int i = 0; i < iDs.Length; i++)
			slots[iDs[i]] = names[i];
		m_profileBox.UpdateSelectionNames(slots);
		m_profileBox.UpdateSelectedSprites(scriptPlayerProfiles.sm_selectedPlayerProfile[m_seatSelector.GetSelection()]);
	}

	void TwoButtonSelectorManagerSelectionChanged(int seat)
	{
		ShowProfiles();
	}

	// The box's message for a name typed into a slot: {slot, name}. An empty name is refused.
	public void ChangeProfileName(string[] vals)
	{
		if (!string.IsNullOrEmpty(vals[1]))
			scriptPlayerProfiles.sm_names[int.Parse(vals[0])] = vals[1];
		ShowProfiles();
	}

	// The box's message for a slot's SELECT: {slot, name}. Only a named profile can be picked.
	public void SelectProfile(string[] vals)
	{
		int slot = int.Parse(vals[0]);
		if (scriptPlayerProfiles.sm_names[slot] != string.Empty)
			scriptPlayerProfiles.sm_selectedPlayerProfile[m_seatSelector.GetSelection()] = slot;
		ShowProfiles();
	}

	public void ButtonPressed(int button)
	{
		if (button == scriptProfilesButtons.BUTTON_BACK)
		{
			scriptSaveGameManager.dh(true);
			Application.LoadLevel("sceneMainMenu");
		}
	}
}
