using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The profiles screen: the selection box holds one slot per profile. A name typed into a slot makes
/// or renames that profile, SELECT gives it to the seat the seat selector shows, the ship buttons
/// and the gun selectors choose that profile's ship and guns, and BACK saves.
/// </summary>
public sealed class scriptProfilesManager : MonoBehaviour
{
	public scriptSelectionBoxNGUI m_profileBox;
	// One item per seat; it tells this manager of each change.
	public TwoButtonSelectorManager m_seatSelector;
	// One item per gun; each tells this manager of a change.
	public TwoButtonSelectorManager m_gun1Selector;
	public TwoButtonSelectorManager m_gun2Selector;
	// Held inactive, so that it never flies: it keeps the shown type and gives its strings.
	public scriptRocketShip m_ship;
	public UILabel m_labelShipTitle;
	public UILabel m_labelShipDescription;

	// The profile of the seat shown.
	private int m_profile;

	void Start()
	{
		m_profileBox.OnMessageOpenInMode("profiles");
		m_profileBox.SetSelectionCountEnabled(scriptPlayerProfiles.MAX_PROFILES);
		m_gun1Selector.SetSelectionItems(new List<string>(scriptPlayerProfiles.GUN_NAMES_FOR_ANALYTICS), 0);
		m_gun2Selector.SetSelectionItems(new List<string>(scriptPlayerProfiles.GUN_NAMES_FOR_ANALYTICS), 0);
		ShowProfiles();
	}

	void Update()
	{
		m_profileBox.UpdateSelectedSprites(scriptPlayerProfiles.sm_selectedPlayerProfile[m_seatSelector.GetSelection()]);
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
		m_profile = scriptPlayerProfiles.sm_selectedPlayerProfile[m_seatSelector.GetSelection()];
		ShowShip(scriptPlayerProfiles.sm_currentRocketShipType[m_profile]);
		m_gun1Selector.SetSelection(scriptPlayerProfiles.sm_currentGun1[m_profile]);
		m_gun2Selector.SetSelection(scriptPlayerProfiles.sm_currentGun2[m_profile]);
	}

	// The shown profile flies the ship type shown.
	private void ShowShip(int type)
	{
		scriptPlayerProfiles.sm_currentRocketShipType[m_profile] = type;
		m_ship.SetType(type);
		string title;
		string description;
		m_ship.GetTypeStrings(out title, out description);
		m_labelShipTitle.text = title;
		m_labelShipDescription.text = description;
	}

	// A gun selector's change is the shown profile's gun; after a seat's change, that seat's profile is shown.
	void TwoButtonSelectorManagerSelectionChanged(int selection)
	{
		scriptPlayerProfiles.sm_currentGun1[m_profile] = m_gun1Selector.GetSelection();
		scriptPlayerProfiles.sm_currentGun2[m_profile] = m_gun2Selector.GetSelection();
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
			scriptSaveGameManager.Save(true);
			Application.LoadLevel("sceneMainMenu");
		}
		else if (button == scriptProfilesButtons.BUTTON_SHIP_PREVIOUS || button == scriptProfilesButtons.BUTTON_SHIP_NEXT)
		{
			ShowShip(m_ship.UpdateType(button == scriptProfilesButtons.BUTTON_SHIP_NEXT ? 1 : -1));
		}
	}
}
