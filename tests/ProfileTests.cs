/*
 * Covers the profile store and level tools: a save/load round trip, the profile screen, the level
 * generator and its settings selectors, the level catalogue, and per-profile scores and usage
 * statistics. Profiles, levels and settings live in static arrays, so the constructor, which xUnit
 * runs before each test, reinitialises profiles and sets normal quality. The round trip resets and
 * overwrites values before Load to prove they come from the save, and the profile-screen test puts
 * its seat choice back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	public ProfileTests()
	{
		scriptPlayerProfiles.InitProfiles();
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
	}

	[Fact]
	public void SavedProfilesLevelsAndSettingsComeBackOnAFreshStart()
	{
		scriptPlayerProfiles.sm_names[1] = "ALICE";
		scriptPlayerProfiles.sm_colors[1] = new Color(0.2f, 0.4f, 0.6f);
		// Profile 1 gains 3 deaths, 1 suicide, 5 kills and 60.5 s, and one match played.
		scriptPlayerProfiles.AddMatchResults(1, 3, 1, 5, 60.5f);
		scriptPlayerProfiles.sm_handedness[1] = scriptPlayerProfiles.Handedness.Left;
		scriptPlayerProfiles.sm_currentGun2[1] = 4;
		scriptPlayerProfiles.sm_currentRocketShipType[1] = 2;
		// Gun 3 and ship 1 are credited 1.5 s and one shot of gun 2 is counted, but these reach
		// the saved accumulated tables only through AccumulateUsageTimes.
		scriptPlayerProfiles.RecordUsageTimes(1, 2, 3, 1, 1.5f);
		scriptPlayerProfiles.RecordGunshot(1, 2);
		scriptPlayerProfiles.AccumulateUsageTimes();
		scriptPlayerProfiles.sm_levels[2] = "gra;4;";
		scriptPlayerProfiles.sm_levelNames[2] = "MY LEVEL";
		scriptSaveGameManager.sm_showNetStatus = true;
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = true;
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOWEST);
		// Profile 0 is left alone, so after Load it must still carry the name InitProfiles gave
		// it.
		string player0 = scriptPlayerProfiles.sm_names[0];
		scriptSaveGameManager.Save();

		EngineHost.Reset();
		scriptPlayerProfiles.InitProfiles();
		// Reset, InitProfiles and these opposite values clear memory, so everything asserted below
		// has to come from Load.
		scriptSaveGameManager.sm_showNetStatus = false;
		scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS = false;
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
		scriptSaveGameManager.Load();

		Assert.Equal(player0, scriptPlayerProfiles.sm_names[0]);
		Assert.Equal("ALICE", scriptPlayerProfiles.sm_names[1]);
		Assert.Equal(new Color(0.2f, 0.4f, 0.6f), scriptPlayerProfiles.sm_colors[1]);
		int deaths, suicides, kills, color;
		float playTime;
		scriptPlayerProfiles.GetPlayerDSKPC(1, out deaths, out suicides, out kills, out playTime, out color);
		Assert.Equal((3, 1, 5, 60.5f), (deaths, suicides, kills, playTime));
		Assert.Equal(1, scriptPlayerProfiles.sm_matchesPlayed[1]);
		Assert.Equal(scriptPlayerProfiles.Handedness.Left, scriptPlayerProfiles.sm_handedness[1]);
		Assert.Equal((1, 4, 2), (scriptPlayerProfiles.sm_currentGun1[1], scriptPlayerProfiles.sm_currentGun2[1], scriptPlayerProfiles.sm_currentRocketShipType[1]));
		Assert.Equal(1.5f, scriptPlayerProfiles.sm_accumGunWieldTimeS[1, 3]);
		Assert.Equal(1, scriptPlayerProfiles.sm_accumGunFired[1, 2]);
		Assert.Equal(1.5f, scriptPlayerProfiles.sm_accumRocketShipUsageTimeS[1, 1]);
		Assert.Equal(("gra;4;", "MY LEVEL"), (scriptPlayerProfiles.sm_levels[2], scriptPlayerProfiles.sm_levelNames[2]));
		Assert.True(scriptSaveGameManager.sm_showNetStatus);
		Assert.True(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyOS);
		Assert.False(scriptSaveGameManager.sm_acceptConnectionsOnlyFromMyCountry);
		Assert.Equal(scriptSaveGameManager.GFX_QUALITY_LOWEST, scriptSaveGameManager.sm_gfxQuality);
		// The lowest graphics quality is expected to bring the stars multiplier below 1.
		Assert.True(scriptSaveGameManager.GetStarsMultiplier() < 1.0f);
	}

	[Fact]
	public void ProfileIsMadeRenamedAndPickedForASeatAndAnEmptyNameRefused()
	{
		scriptProfilesManager manager = SceneBuilder.Profiles();
		Step();
		scriptSelectionBoxNGUI box = manager.m_profileBox;
		// Slot 0 shows profile 0's name and slot 1 is still empty.
		Assert.Equal((scriptPlayerProfiles.sm_names[0], ""), (box.GetInputValue(0), box.GetInputValue(1)));
		box.SendMessage("OnSubmitSelectionName_01", "ALICE");
		Assert.Equal("ALICE", scriptPlayerProfiles.sm_names[1]);
		box.SendMessage("OnSubmitSelectionName_01", "ALICIA");
		// An empty name is refused: profile 1 keeps ALICIA and the input shows it again.
		box.SendMessage("OnSubmitSelectionName_01", "");
		Assert.Equal(("ALICIA", "ALICIA"), (scriptPlayerProfiles.sm_names[1], box.GetInputValue(1)));

		// After Next on the seat selector, the slot clicks leave seat 0 on profile 0 and give seat
		// 1 profile 1; the later click on slot 02 does not replace it.
		manager.m_seatSelector.SendMessage("OnButtonNext");
		box.SendMessage("OnButtonMessageSelection_01");
		box.SendMessage("OnButtonMessageSelection_02");
		Step();
		Assert.Equal((0, 1), (scriptPlayerProfiles.sm_selectedPlayerProfile[0], scriptPlayerProfiles.sm_selectedPlayerProfile[1]));
		Assert.Equal(new[] { false, true, false }, box.Slots.Take(3).Select(s => s.transform.Find("selectionBoxSelectedSprite/sprite").gameObject.activeSelf));
		Click<scriptProfilesButtons>(manager, scriptProfilesButtons.BUTTON_BACK);
		Step();
		Assert.Equal("sceneMainMenu", LastLevel);
		// Seat 1 is set back to profile 0 so this choice does not carry into other tests.
		scriptPlayerProfiles.sm_selectedPlayerProfile[1] = 0;
	}

	/// <summary>
	/// Counts every word starting with "a", by exact word, and for each "a3+" takes the word three
	/// places after it as an object type, so "a3+;x;y;13" adds 13.
	/// </summary>
	private static Dictionary<string, int> CountRecords(string[] words, out List<int> objectTypes)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		objectTypes = new List<int>();
		for (int i = 0; i < words.Length; i++)
		{
			if (words[i].StartsWith("a"))
			{
				counts[words[i]] = counts.GetValueOrDefault(words[i]) + 1;
			}
			if (words[i] == "a3+")
			{
				objectTypes.Add(int.Parse(words[i + 3]));
			}
		}
		return counts;
	}

	[Fact]
	public void GeneratedLevelFollowsItsThemePlayersAndAmounts()
	{
		string level = scriptPlayerProfiles.GenerateLevel("0;3;1;2;1;1");
		Assert.StartsWith("cam;0.000;0.000;1600.000;scr;1;1;gra;15;bim;2;bgm; 0;aA;", level);
		List<int> types;
		Dictionary<string, int> counts = CountRecords(level.Split(';'), out types);
		// Object types are checked as ranges, not exact counts.
		Assert.Equal(3, counts["a2"]);
		Assert.Equal(3, counts["a1"]);
		Assert.InRange(types.Count(t => t == 13), 3, 5);
		Assert.InRange(types.Count(t => t == 14), 1, 2);
		Assert.InRange(types.Count(t => t == 15), 2, 4);

		Assert.Contains("gra;40;bim;3;bgm; 1;", scriptPlayerProfiles.GenerateLevel("1;2;3;0;0;0"));
	}

	private static TwoButtonSelectorManager Selector(string name, int items, int selection)
	{
		TwoButtonSelectorManager selector = Make<TwoButtonSelectorManager>(name);
		// Items are named after the selector, as size0 to size2, and OnButtonNext is sent
		// selection times; with four items four presses wrap back to the first, hence rocket0
		// below.
		selector.m_items = Enumerable.Range(0, items).Select(i => name + i).ToList();
		selector.m_label = SceneBuilder.Label("label", selector.transform);
		for (int i = 0; i < selection; i++)
		{
			selector.SendMessage("OnButtonNext");
		}
		return selector;
	}

	[Fact]
	public void GeneratorSettingsComeFromTheSixSelectors()
	{
		scriptGeneratorSettings settings = Make<scriptGeneratorSettings>("generator");
		settings.m_twoButtonSelectorTheme = Selector("theme", 4, 1).transform;
		settings.m_twoButtonSelectorSize = Selector("size", 3, 2).transform;
		settings.m_twoButtonSelectorPlayerCount = Selector("players", 3, 2).transform;
		settings.m_twoButtonSelectorGunTurrets = Selector("gun", 4, 3).transform;
		settings.m_twoButtonSelectorRocketTurrets = Selector("rocket", 4, 4).transform;
		settings.m_twoButtonSelectorUFOs = Selector("ufo", 4, 2).transform;
		Assert.Equal("2;4;1;3;0;2", settings.GetSettingsAsString());
		Assert.Equal("DEEP SPACE / L;  /  2-4P", settings.GetLevelName());
		Assert.Equal("rocket0", settings.m_twoButtonSelectorRocketTurrets.GetComponentInChildren<UILabel>().text);
		// Two presses back on players turn the name's 2-4P suffix into 2P.
		settings.m_twoButtonSelectorPlayerCount.SendMessage("OnButtonPrevious");
		settings.m_twoButtonSelectorPlayerCount.SendMessage("OnButtonPrevious");
		Assert.Equal("DEEP SPACE / L;  /  2P", settings.GetLevelName());
		Assert.Contains("gra;15;", settings.GetLevelData());
	}

	[Fact]
	public void LevelCatalogueListsAndNamesTheLevels()
	{
		List<string> categories;
		List<List<scriptLevel>> levels;
		scriptPlayerProfiles.GetAllLevels(out categories, out levels);
		Assert.Equal(new[] { "BUILT-IN", "GENERATOR", "BONUS" }, categories);
		Assert.Equal(new[] { 1, 2, 3, 4 }, levels[0].Select(l => l.m_iD));
		Assert.Equal(new[] { -100 }, levels[1].Select(l => l.m_iD));
		Assert.Equal(new[] { 100 }, levels[2].Select(l => l.m_iD));

		// Slot 3 has both data and name, slot 4 only a name and slot 9 only data; only slot 3 is
		// listed, under HOME MADE, as id -4.
		scriptPlayerProfiles.sm_levels[3] = "gra;5;";
		scriptPlayerProfiles.sm_levelNames[3] = "MINE";
		scriptPlayerProfiles.sm_levelNames[4] = "NO DATA";
		scriptPlayerProfiles.sm_levels[9] = "gra;9;";
		scriptPlayerProfiles.GetAllLevels(out categories, out levels);
		Assert.Equal(new[] { "BUILT-IN", "HOME MADE", "GENERATOR", "BONUS" }, categories);
		Assert.Equal(new[] { "MINE" }, levels[1].Select(l => l.m_name));
		Assert.Equal(-4, levels[1][0].m_iD);

		Assert.Equal(("---", 0), (scriptPlayerProfiles.GetNonExistingLevel().m_name, scriptPlayerProfiles.GetNonExistingLevel().m_iD));
		Assert.Equal("GENERATOR", scriptPlayerProfiles.GetCleanLevelName(scriptLevelData.GENERATOR_LEVEL_NAMES[0], true));
		Assert.Equal("GENERATOR  /  2-4P", scriptPlayerProfiles.GetCleanLevelName(scriptLevelData.GENERATOR_LEVEL_NAMES[0], false));
		// Names follow the id's kind: positive built-in, 100 bonus, 0 unknown, -100 generator,
		// other negatives a home-made slot's name.
		Assert.Equal(new[] { "LEVEL 1", "BONUS", "?", "GENERATOR", "MINE" }, new[] { 1, 100, 0, -100, -4 }.Select(scriptPlayerProfiles.GetLevelNameForDistribution));
		Assert.Equal("", scriptPlayerProfiles.GetLevelDataForDistribution(0, null));
		Assert.Equal("gra;5;", scriptPlayerProfiles.GetLevelDataForDistribution(-4, null));
		// Slot 9 is not listed for lack of a name, yet id -50 still yields its data.
		Assert.Equal("gra;9;", scriptPlayerProfiles.GetLevelDataForDistribution(-50, null));
		Assert.StartsWith("cam;", scriptPlayerProfiles.GetLevelDataForDistribution(-100, "0;2;0;0;0;0"));
	}

	[Fact]
	public void ProfilesListScoreAndRecordUsage()
	{
		string[] names;
		int[] ids;
		scriptPlayerProfiles.sm_names[3] = "BOB";
		scriptPlayerProfiles.sm_colors[3] = new Color(1, 0.5f, 0);
		scriptPlayerProfiles.GetValidProfiles(out names, out ids, true);
		// Only named profiles are listed; BOB's colour (1, 0.5, 0) becomes the NGUI tag FF7F00,
		// where 0.5 × 255 = 127.5 appears as 7F (127).
		Assert.Equal(new[] { 0, 3 }, ids);
		Assert.Equal("[FF7F00]BOB[-]", names[1]);
		scriptPlayerProfiles.sm_names[0] = "";
		scriptPlayerProfiles.sm_names[3] = "";
		scriptPlayerProfiles.GetValidProfiles(out names, out ids, false);
		// With no named profile the list still holds one *EMPTY* entry for id 0.
		Assert.Equal(new[] { "*EMPTY*" }, names);
		Assert.Equal(new[] { 0 }, ids);

		scriptPlayerProfiles.AddMatchResults(2, 3, 1, 5, 60.0f);
		scriptPlayerProfiles.AddMatchResults(2, 0, 2, 1, 30.0f);
		Assert.Equal(3, scriptPlayerProfiles.GetPlayerScore(2));
		int deaths, suicides, kills, color;
		float playTime;
		scriptPlayerProfiles.GetPlayerDSKPC(2, out deaths, out suicides, out kills, out playTime, out color);
		// Totals sum both matches: deaths 3+0, suicides 1+2, kills 5+1, time 60+30 s; profile 2's
		// colour is white.
		Assert.Equal((3, 3, 6, 90.0f, 0xFFFFFF), (deaths, suicides, kills, playTime, color));

		scriptPlayerProfiles.ResetUsageTimes();
		scriptPlayerProfiles.RecordUsageTimes(0, 1, 1, 2, 0.5f);
		scriptPlayerProfiles.RecordGunshot(0, 1);
		scriptPlayerProfiles.AccumulateUsageTimes();
		scriptPlayerProfiles.AccumulateUsageTimes();
		// Each AccumulateUsageTimes adds the session values again: the 2.0 s for gun 1 matches 0.5
		// s from each of the two gun arguments set to 1, over two calls; the shot gives 2 and ship
		// 2 gives 1.0 s.
		Assert.Equal(2.0f, scriptPlayerProfiles.sm_accumGunWieldTimeS[0, 1]);
		Assert.Equal(2, scriptPlayerProfiles.sm_accumGunFired[0, 1]);
		Assert.Equal(1.0f, scriptPlayerProfiles.sm_accumRocketShipUsageTimeS[0, 2]);
		scriptPlayerProfiles.ResetUsageTimes();
		scriptPlayerProfiles.AccumulateUsageTimes();
		// After ResetUsageTimes the session values are zero, so one more AccumulateUsageTimes
		// leaves 2.0 s.
		Assert.Equal(2.0f, scriptPlayerProfiles.sm_accumGunWieldTimeS[0, 1]);

		scriptPlayerProfiles.InitializeProfile(2, false);
		Assert.Equal(0, scriptPlayerProfiles.GetPlayerScore(2));
		Assert.Equal(0.0f, scriptPlayerProfiles.sm_accumGunWieldTimeS[2, 1]);
	}
}
