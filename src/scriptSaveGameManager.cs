using UnityEngine;

/// <summary>
/// Loads and saves the profiles, the home-made levels and the settings through PlayerPrefs. One
/// list of fields serves both ways: Sync reads each value when loading and writes it when saving.
/// </summary>
public static class scriptSaveGameManager
{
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

	[Obfuscar.Obfuscate]
	public static void oo()
	{
		Sync(false, true);
	}

	[Obfuscar.Obfuscate]
	public static void dh()
	{
		dh(true);
	}

	/// <summary>
	/// Saves everything; the match settings of the host screen only when saveMatchData is set.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static void dh(bool saveMatchData)
	{
		Sync(true, saveMatchData);
		PlayerPrefs.Save();
	}

	public static void Save(bool saveMatchData)
	{
		dh(saveMatchData);
	}

	public static void SaveAll(bool saveMatchData)
	{
		dh(saveMatchData);
	}

	public static void SetGFXQuality(int quality)
	{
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

	private static void Sync(bool save, bool matchData)
	{
		for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; i++)
		{
			string p = "profile" + i + ".";
			scriptPlayerProfiles.sm_names[i] = Sync(save, p + "name", scriptPlayerProfiles.sm_names[i]);
			Color c = scriptPlayerProfiles.sm_colors[i];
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
		for (int i = 0; i < scriptPlayerProfiles.MAX_LEVELS; i++)
		{
			scriptPlayerProfiles.sm_levels[i] = Sync(save, "level" + i + ".data", scriptPlayerProfiles.sm_levels[i]);
			scriptPlayerProfiles.sm_levelNames[i] = Sync(save, "level" + i + ".name", scriptPlayerProfiles.sm_levelNames[i]);
		}
		sm_showNetStatus = Sync(save, "showNetStatus", sm_showNetStatus);
		sm_acceptConnectionsOnlyFromMyCountry = Sync(save, "acceptConnectionsOnlyFromMyCountry", sm_acceptConnectionsOnlyFromMyCountry);
		sm_acceptConnectionsOnlyFromMyOS = Sync(save, "acceptConnectionsOnlyFromMyOS", sm_acceptConnectionsOnlyFromMyOS);
		SetGFXQuality(Sync(save, "gfxQuality", sm_gfxQuality));
	}

	private static int Sync(bool save, string key, int value)
	{
		if (save)
			PlayerPrefs.SetInt(key, value);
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

	private static bool Sync(bool save, string key, bool value)
	{
		return scriptMisc.IntToBool(Sync(save, key, scriptMisc.BoolToInt(value)));
	}
}
