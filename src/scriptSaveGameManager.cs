/*
 * Keeps the profiles, home-made levels, settings and matchmaking addresses in PlayerPrefs, under
 * keys such as "profile2.kills" or "level4.name". Load and every Save go through one Sync walk
 * over the same keys, so a field added there is both loaded and saved. On a load, a missing key
 * gives back the field's current value, so the in-code defaults stand on a first run. The match
 * block at the end is visited only when match data is asked for.
 */
using UnityEngine;

/// <summary>
/// Loads and saves the profiles, the home-made levels and the settings through PlayerPrefs. One
/// list of fields serves both ways: Sync reads each value when loading and writes it when saving.
/// </summary>
public static class scriptSaveGameManager
{
	/// <summary>
	/// A higher value means lower quality; each value also indexes the two multiplier tables, so
	/// the constants must stay 0, 1 and 2.
	/// </summary>
	public const int GFX_QUALITY_NORMAL = 0;
	public const int GFX_QUALITY_LOW = 1;
	public const int GFX_QUALITY_LOWEST = 2;

	// Indexed by the GFX_QUALITY_ constants.
	private static readonly float[] STARS_MULTIPLIERS = { 1.0f, 0.5f, 0.25f };
	private static readonly float[] RUBBLE_MULTIPLIERS = { 1.0f, 0.5f, 0.0f };

	public static bool sm_showNetStatus = false;
	public static bool sm_acceptConnectionsOnlyFromMyCountry = false;
	public static bool sm_acceptConnectionsOnlyFromMyOS = false;
	public static int sm_gfxQuality = GFX_QUALITY_NORMAL;

	/// <summary>
	/// Built-in levels beyond the first four; nothing grants more, so it is not saved.
	/// </summary>
	public static int dg = 0;

	// As many personal matchmaking addresses as the selection box has slots.
	public const int MATCH_MAKING_SLOTS = 10;

	// The screen names of the system matchmaking servers, and the personal addresses typed in.
	public static string[] sm_systemMatchMakingServerList = new string[0];
	/// <summary>
	/// Starts as ten empty strings, so every slot has a value before PlayerPrefs is read.
	/// </summary>
	public static string[] sm_myMatchMakingServerList = NewMatchMakingSlots();

	[Obfuscar.Obfuscate]
	public static void Load()
	{
		// Loads everything, match settings included; nothing is written.
		Sync(false, true);
	}

	[Obfuscar.Obfuscate]
	public static void Save()
	{
		Save(true);
	}

	/// <summary>
	/// Saves the profiles, levels and settings, and the host screen's match settings when
	/// saveMatchData is set.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static void Save(bool saveMatchData)
	{
		// Sync writes each key and reads it back, so the fields keep their values;
		// PlayerPrefs.Save then flushes the writes to storage.
		Sync(true, saveMatchData);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stores the personal matchmaking address typed for a slot and saves.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static void SaveMatchMakingAddress(int slot, string address)
	{
		// slot must be in 0 to MATCH_MAKING_SLOTS - 1. The lists are rebuilt before the save so
		// the network side sees the new address at once, and the stored match data is left
		// untouched.
		sm_myMatchMakingServerList[slot] = address;
		RebuildMatchMakingServerLists();
		Save(false);
	}

	/// <summary>
	/// Rebuilds the matchmaking server lists the host screen shows, and the network manager's
	/// personal servers from the stored addresses, one per slot: "host" or "host:port", the
	/// NAT facilitator on the same host.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static void RebuildMatchMakingServerLists()
	{
		// Only the screen names are kept, for the host screen's list.
		sm_systemMatchMakingServerList = scriptNetworkManager.sm_systemMatchMakingServers.ConvertAll(s => s.m_screenName).ToArray();

		// Cleared first, so each rebuild holds exactly one server per slot, an empty slot
		// included.
		scriptNetworkManager.sm_personalMatchMakingServers.Clear();
		foreach (string address in sm_myMatchMakingServerList)
		{
			// "host" gives one part and the default master server port; "host:9000" gives port
			// 9000; anything after a second colon is ignored.
			string[] parts = address.Split(':');
			scriptMatchMakingServer server = new scriptMatchMakingServer();
			server.m_screenName = address;
			server.m_mmsIP = parts[0];
			server.m_mmsPort = MasterServer.port;
			// When the text after the colon is not a number, int.TryParse sets the port to 0, not
			// to the default.
			if (parts.Length > 1)
				int.TryParse(parts[1], out server.m_mmsPort);
			// The NAT facilitator shares the host part but always uses Unity's facilitator port.
			server.m_natFacilitatorIP = parts[0];
			server.m_natFacilitatorPort = Network.natFacilitatorPort;
			scriptNetworkManager.sm_personalMatchMakingServers.Add(server);
		}
	}

	private static string[] NewMatchMakingSlots()
	{
		string[] slots = new string[MATCH_MAKING_SLOTS];
		for (int i = 0; i < MATCH_MAKING_SLOTS; i++)
			slots[i] = string.Empty;
		return slots;
	}

	public static void SaveAll(bool saveMatchData)
	{
		Save(saveMatchData);
	}

	public static void SetGFXQuality(int quality)
	{
		// Clamps to 0..2, so the multiplier getters never index out of range: 5 becomes 2 and -1
		// becomes 0.
		sm_gfxQuality = Mathf.Clamp(quality, GFX_QUALITY_NORMAL, GFX_QUALITY_LOWEST);
	}

	public static float GetStarsMultiplier()
	{
		return STARS_MULTIPLIERS[sm_gfxQuality];
	}

	public static float GetAddRubbleMultiplier()
	{
		return RUBBLE_MULTIPLIERS[sm_gfxQuality];
	}

	/// <summary>
	/// With save false only reads happen; with save true each field is written and then read back.
	/// The match block must stay after the early return so that Save(false) skips it.
	/// </summary>
	private static void Sync(bool save, bool matchData)
	{
		for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; i++)
		{
			// The per-profile prefix: "profile3." makes "profile3.deaths".
			string p = "profile" + i + ".";
			scriptPlayerProfiles.sm_names[i] = Sync(save, p + "name", scriptPlayerProfiles.sm_names[i]);
			Color c = scriptPlayerProfiles.sm_colors[i];
			// Red, green and blue are stored as three floats; the three-argument Color constructor
			// sets alpha to 1, so any other alpha is lost on each sync.
			scriptPlayerProfiles.sm_colors[i] = new Color(Sync(save, p + "red", c.r), Sync(save, p + "green", c.g), Sync(save, p + "blue", c.b));
			scriptPlayerProfiles.sm_deaths[i] = Sync(save, p + "deaths", scriptPlayerProfiles.sm_deaths[i]);
			scriptPlayerProfiles.sm_suicides[i] = Sync(save, p + "suicides", scriptPlayerProfiles.sm_suicides[i]);
			scriptPlayerProfiles.sm_kills[i] = Sync(save, p + "kills", scriptPlayerProfiles.sm_kills[i]);
			scriptPlayerProfiles.sm_playTimeS[i] = Sync(save, p + "playTime", scriptPlayerProfiles.sm_playTimeS[i]);
			scriptPlayerProfiles.sm_matchesPlayed[i] = Sync(save, p + "matchesPlayed", scriptPlayerProfiles.sm_matchesPlayed[i]);
			scriptPlayerProfiles.sm_showInFlightHUD[i] = Sync(save, p + "showInFlightHUD", scriptPlayerProfiles.sm_showInFlightHUD[i]);
			scriptPlayerProfiles.sm_handedness[i] = (scriptPlayerProfiles.Handedness)Sync(save, p + "handedness", (int)scriptPlayerProfiles.sm_handedness[i]);
			scriptPlayerProfiles.sm_currentGun1[i] = Sync(save, p + "gun1", scriptPlayerProfiles.sm_currentGun1[i]);
			scriptPlayerProfiles.sm_currentGun2[i] = Sync(save, p + "gun2", scriptPlayerProfiles.sm_currentGun2[i]);
			scriptPlayerProfiles.sm_currentRocketShipType[i] = Sync(save, p + "rocketShip", scriptPlayerProfiles.sm_currentRocketShipType[i]);
			// The width of sm_accumGunFired bounds both gun arrays, so sm_accumGunWieldTimeS needs
			// at least as many columns.
			for (int j = 0; j < scriptPlayerProfiles.sm_accumGunFired.GetLength(1); j++)
			{
				scriptPlayerProfiles.sm_accumGunWieldTimeS[i, j] = Sync(save, p + "gunWieldTime" + j, scriptPlayerProfiles.sm_accumGunWieldTimeS[i, j]);
				scriptPlayerProfiles.sm_accumGunFired[i, j] = Sync(save, p + "gunFired" + j, scriptPlayerProfiles.sm_accumGunFired[i, j]);
			}
			for (int j = 0; j < scriptPlayerProfiles.sm_accumRocketShipUsageTimeS.GetLength(1); j++)
			{
				scriptPlayerProfiles.sm_accumRocketShipUsageTimeS[i, j] = Sync(save, p + "rocketShipTime" + j, scriptPlayerProfiles.sm_accumRocketShipUsageTimeS[i, j]);
			}
		}
		// Level keys have no profile prefix: "level0.data" and "level0.name", up to MAX_LEVELS -
		// 1.
		for (int i = 0; i < scriptPlayerProfiles.MAX_LEVELS; i++)
		{
			scriptPlayerProfiles.sm_levels[i] = Sync(save, "level" + i + ".data", scriptPlayerProfiles.sm_levels[i]);
			scriptPlayerProfiles.sm_levelNames[i] = Sync(save, "level" + i + ".name", scriptPlayerProfiles.sm_levelNames[i]);
		}
		sm_showNetStatus = Sync(save, "showNetStatus", sm_showNetStatus);
		sm_acceptConnectionsOnlyFromMyCountry = Sync(save, "acceptConnectionsOnlyFromMyCountry", sm_acceptConnectionsOnlyFromMyCountry);
		sm_acceptConnectionsOnlyFromMyOS = Sync(save, "acceptConnectionsOnlyFromMyOS", sm_acceptConnectionsOnlyFromMyOS);
		// A stored quality that is out of range is clamped on load as well.
		SetGFXQuality(Sync(save, "gfxQuality", sm_gfxQuality));
		scriptBGMManager.sm_bgmVolume = Sync(save, "bgmVolume", scriptBGMManager.sm_bgmVolume);
		scriptSFXManager.SetVolume(Sync(save, "sfxVolume", scriptSFXManager.sm_sfxVolume));
		for (int i = 0; i < MATCH_MAKING_SLOTS; i++)
		{
			sm_myMatchMakingServerList[i] = Sync(save, "matchMakingAddress" + i, sm_myMatchMakingServerList[i]);
		}
		// Save(false), used by the settings screen and the address save, stops here and leaves the
		// stored match settings as they were.
		if (!matchData)
			return;

		// The match settings the host screen keeps, its chosen levels among them; its Start restores
		// them from the backups. With them the seats' profiles.
		for (int i = 0; i < 3; i++)
		{
			string p = "matchLevel" + i + ".";
			scriptMatchData.sm_levelsBackup[i] = Sync(save, p + "id", scriptMatchData.sm_levelsBackup[i]);
			scriptMatchData.sm_levelNamesBackup[i] = Sync(save, p + "name", scriptMatchData.sm_levelNamesBackup[i]);
			scriptMatchData.sm_levelRotate180Backup[i] = Sync(save, p + "rotate180", scriptMatchData.sm_levelRotate180Backup[i]);
			scriptMatchData.sm_levelGeneratorParametersBackup[i] = Sync(save, p + "generator", scriptMatchData.sm_levelGeneratorParametersBackup[i]);
		}
		// These keys share the "matchLevelN." prefix with the loop above but end in ".label", so
		// they do not clash.
		scriptServerScreenHostAGameManager.sm_levelName1 = Sync(save, "matchLevel0.label", scriptServerScreenHostAGameManager.sm_levelName1);
		scriptServerScreenHostAGameManager.sm_levelName2 = Sync(save, "matchLevel1.label", scriptServerScreenHostAGameManager.sm_levelName2);
		scriptServerScreenHostAGameManager.sm_levelName3 = Sync(save, "matchLevel2.label", scriptServerScreenHostAGameManager.sm_levelName3);
		// One key per seat, as many as sm_selectedPlayerProfile holds.
		for (int i = 0; i < scriptPlayerProfiles.sm_selectedPlayerProfile.Length; i++)
		{
			scriptPlayerProfiles.sm_selectedPlayerProfile[i] = Sync(save, "seat" + i + ".profile", scriptPlayerProfiles.sm_selectedPlayerProfile[i]);
		}
		scriptServerScreenHostAGameManager.sm_matchName = Sync(save, "matchName", scriptServerScreenHostAGameManager.sm_matchName);
		scriptMatchData.sm_timeLimitMBackup = Sync(save, "matchTimeLimit", scriptMatchData.sm_timeLimitMBackup);
		scriptMatchData.sm_scoreTargetBackup = Sync(save, "matchScoreTarget", scriptMatchData.sm_scoreTargetBackup);
		scriptMatchData.sm_maxPlayersBackup = Sync(save, "matchMaxPlayers", scriptMatchData.sm_maxPlayersBackup);
		scriptMatchData.sm_pickUpsBackup = Sync(save, "matchPickUps", scriptMatchData.sm_pickUpsBackup);
		scriptMatchData.sm_teamsBackup = Sync(save, "matchTeams", scriptMatchData.sm_teamsBackup);
		scriptMatchData.sm_ownBulletsCollideWithEachOthersBackup = Sync(save, "matchOwnBullets", scriptMatchData.sm_ownBulletsCollideWithEachOthersBackup);
	}

	private static int Sync(bool save, string key, int value)
	{
		if (save)
			PlayerPrefs.SetInt(key, value);
		// The value passed in is the default: a missing key leaves the field as it was, and after
		// a SetInt the same value comes back.
		return PlayerPrefs.GetInt(key, value);
	}

	private static float Sync(bool save, string key, float value)
	{
		if (save)
			PlayerPrefs.SetFloat(key, value);
		return PlayerPrefs.GetFloat(key, value);
	}

	private static string Sync(bool save, string key, string value)
	{
		if (save)
			PlayerPrefs.SetString(key, value);
		return PlayerPrefs.GetString(key, value);
	}

	/// <summary>
	/// Bools travel as ints through the int overload, so they are stored with SetInt and GetInt
	/// under the same key.
	/// </summary>
	private static bool Sync(bool save, string key, bool value)
	{
		return scriptMisc.IntToBool(Sync(save, key, scriptMisc.BoolToInt(value)));
	}
}
