/*
 * Holds player profiles, statistics and the level list in static arrays indexed by profile slot or
 * level slot, so every instance sees the same data. The static constructor runs InitProfiles
 * before first use. A signed level ID scheme links the level methods: IDs from 100 up are bonus
 * levels, 1 to 99 are built-in levels, 0 means no level, -1 to -99 are home-made slots, and -100
 * and below are generator presets. Per-match gun and ship usage is collected in the match arrays
 * and added into the accumulated arrays by AccumulateUsageTimes. ResetUsageTimes, the Record calls
 * and AccumulateUsageTimes must run in that order for each match to be counted exactly once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class scriptPlayerProfiles : MonoBehaviour
{
	public enum Handedness
	{
		Right,
		Left
	}
	public static readonly int MAX_PROFILES = 5;
	public static readonly int MAX_LEVELS = 10;
	public static int[] sm_selectedPlayerProfile = new int[ 4 ];
	public static string[] sm_names = new string[ MAX_PROFILES ];
	public static int[] sm_deaths = new int[ MAX_PROFILES ];
	public static int[] sm_suicides = new int[ MAX_PROFILES ];
	public static int[] sm_kills = new int[ MAX_PROFILES ];
	public static bool[] sm_showInFlightHUD = new bool[ MAX_PROFILES ];
	public static Color[] sm_colors = new Color[ MAX_PROFILES ];
	public static float[] sm_playTimeS = new float[ MAX_PROFILES ];
	/// <summary>
	/// The second dimension is the gun index, matching the 14 entries of GUN_NAMES_FOR_ANALYTICS;
	/// the ship arrays use 4, matching SHIP_NAMES_FOR_ANALYTICS.
	/// </summary>
	public static float[,] sm_accumGunWieldTimeS = new float[ MAX_PROFILES, 14 ];
	public static int[,] sm_accumGunFired = new int[ MAX_PROFILES, 14 ];
	public static float[,] sm_accumRocketShipUsageTimeS = new float[ MAX_PROFILES, 4 ];	
	/// <summary>
	/// Per-match counters, cleared by ResetUsageTimes and added into the accumulated arrays by
	/// AccumulateUsageTimes.
	/// </summary>
	public static float[,] sm_matchGunWieldTimeS = new float[ MAX_PROFILES, 14 ];
	public static int[,] sm_matchGunFired = new int[ MAX_PROFILES, 14 ];
	public static float[,] sm_matchRocketShipUsageTimeS = new float[ MAX_PROFILES, 4 ];

	/// <summary>
	/// Home-made level layouts and their names; GetAllLevels lists a slot only when both strings
	/// are non-empty.
	/// </summary>
	public static string[] sm_levels = new string[ MAX_LEVELS ];
	public static string[] sm_levelNames = new string[ MAX_LEVELS ];
	/// <summary>
	/// Sized by MAX_LEVELS, but InitializeProfile and AddMatchResults index it by profile slot.
	/// </summary>
	public static int[] sm_matchesPlayed = new int[ MAX_LEVELS ];
	public static Handedness[] sm_handedness = new Handedness[ MAX_PROFILES ];
	public static int[] sm_currentGun1 = new int[ MAX_PROFILES ];
	public static int[] sm_currentGun2 = new int[ MAX_PROFILES ];
	public static int[] sm_currentRocketShipType = new int[ MAX_PROFILES ];

	// for analytics
	public static readonly string[] GUN_NAMES_FOR_ANALYTICS = new string[]{ "MACHINE GUN", "BIG ROCKET", "RUBBER BALL", "FLAMER", "MINI-ROCKETS", "CLUSTER BOMB", "SEEKER MISSILE", "MINES", "ELECTRIFIER", "IMPULSE GUN", "WARP", "MEGATHRUST", "CLOAKING DEVICE", "HEAL" };
	static readonly string[] SHIP_NAMES_FOR_ANALYTICS = new string[]{ "CUTTLEFISH", "RETRO ROCKET", "SPACESHIP", "OCTOPUS" };

	static scriptPlayerProfiles()
	{
		InitProfiles();
	}

	[Obfuscar.Obfuscate]
	public static void InitProfiles()
	{
		for ( int i = 0; i < MAX_PROFILES; ++i )
		{
			InitializeProfile( i, true );
		}
		for ( int i = 0; i < MAX_LEVELS; ++i )
		{
			sm_levels[ i ] = string.Empty;
			sm_levelNames[ i ] = string.Empty;
		}
		// Only slot 0 gets a default name, such as "PLAYER 4217", so after InitProfiles
		// GetValidProfiles finds exactly one profile; the upper bound of Next is exclusive, which
		// gives 0 to 9999.
		System.Random random = new System.Random();
		sm_names[ 0 ] = "PLAYER " + random.Next( 0, 10000 );
	}

	[Obfuscar.Obfuscate]
	public static string GetLevelNameForDistribution( int levelID )
	{
		// For example, 105 reads BONUS_LEVEL_NAMES[5] and 3 reads BUILT_IN_LEVEL_NAMES[2].
		if ( levelID > 0 )
		{
			string nameAndData = null;
			if ( levelID >= 100 )
			{
				nameAndData = scriptLevelData.BONUS_LEVEL_NAMES[ levelID - 100 ];
			}
			else
			{
				nameAndData = scriptLevelData.BUILT_IN_LEVEL_NAMES[ levelID - 1 ];
			}
			return GetCleanLevelName( nameAndData, true );
		}
		if ( levelID == 0 )
		{
			return "?";
		}
		// For example, -102 becomes index 2 of GENERATOR_LEVEL_NAMES.
		if ( levelID <= -100 )
		{
			levelID = -levelID - 100;
			string nameAndData = scriptLevelData.GENERATOR_LEVEL_NAMES[ levelID ];
			return GetCleanLevelName( nameAndData, true );
		}
		// The remaining IDs map to home-made slot -ID-1, so -3 reads sm_levelNames[2].
		return sm_levelNames[ -levelID - 1 ];
	}

	// this should only be used for creating level distribution files
	[Obfuscar.Obfuscate]
	public static string GenerateLevel( string parameters )
	{
		// Expects six semicolon-separated integers in the order size, players, theme, gun turrets,
		// rocket turrets and UFOs, for example "1;4;0;2;1;0". int.Parse throws on a non-numeric
		// field, and fewer than six blocks throws an index exception.
		string[] blocks = parameters.Split( ';' );
		int size = int.Parse( blocks[ 0 ] );
		int playersN = int.Parse( blocks[ 1 ] );
		int theme = int.Parse( blocks[ 2 ] );
		int gunTurrets = int.Parse( blocks[ 3 ] );
		int rocketTurrets = int.Parse( blocks[ 4 ] );
		int ufos = int.Parse( blocks[ 5 ] );
		return GenerateLevel( size, playersN, theme, gunTurrets, rocketTurrets, ufos );
	}

	[Obfuscar.Obfuscate]
	public static string GenerateLevel( int size, int playersN, int theme, int gunTurrets, int rocketTurrets, int ufos )
	{
		int width = 0;
		int height = 0;
		float obsDensity = 0.0f;
		// Sizes 0 and 1 differ only in obstacle density; any other size leaves width, height and
		// density at zero.
		if ( size == 0 )
		{
			width = 30;
			height = 5;
			obsDensity = 0.2f;
		}
		else if ( size == 1 )
		{
			width = 30;
			height = 5;
			obsDensity = 0.3f;
		}
		else if ( size == 2 )
		{
			width = 40;
			height = 4;
			obsDensity = 0.3f;
		}
		string resultLevelCode = null;
		// Each attempt uses a fresh generator, and the loop ends only when one finishes without
		// setting m_bad, so the returned code always comes from an accepted run.
		while ( true )
		{
			scriptLevelGenerator generator = new scriptLevelGenerator();
			generator.Generate( width, width, playersN, height, obsDensity, theme, gunTurrets, rocketTurrets, ufos );
			resultLevelCode = generator.GetLevelAsString();
			if ( !generator.m_bad )
				break;
		}
		return resultLevelCode;
	}

	[Obfuscar.Obfuscate]
	public static string GetLevelDataForDistribution( int levelID, string generatorConfiguration )
	{
		// Built-in and bonus levels return their layouts; generator IDs regenerate from the
		// configuration string.
		if ( levelID >= 100 )
			return scriptLevelData.BONUS_LEVEL_DATA[ levelID - 100 ];
		if ( levelID > 0 )
			return scriptLevelData.BUILT_IN_LEVEL_DATA[ levelID - 1 ];
		if ( levelID == 0 )
			return string.Empty;
		// Generator levels are rebuilt from generatorConfiguration instead of being looked up, so
		// the ID only selects this branch.
		if ( levelID <= -100 )
			return GenerateLevel( generatorConfiguration );
		// Home-made IDs map to slot -ID-1 and are clamped to the last slot: -3 gives slot 2 and
		// -15 gives slot 9.
		levelID = -levelID - 1;
		if ( levelID > MAX_LEVELS - 1 )
			levelID = MAX_LEVELS - 1;
		return sm_levels[ levelID ];
	}

	[Obfuscar.Obfuscate]
	public static int dc()
	{
		// Returns 4 plus scriptSaveGameManager.dg; GetAllLevels uses the result as the number of
		// built-in levels to list.
		return 4 + scriptSaveGameManager.dg;
	}

	[Obfuscar.Obfuscate]
	public static void GetAllLevels( out List< string > categoryNames, out List< List< scriptLevel > > levels )
	{
		// categoryNames and levels are parallel lists. Each name is added together with its level
		// list, and HOME MADE is added only when some slot is filled, so their indices stay
		// aligned.
		categoryNames = new List< string >();
		levels = new List< List< scriptLevel > >();
		categoryNames.Add( "BUILT-IN" );

		// build-in levels
		int levelsToPublishN = dc();
		List< scriptLevel > levelsOut = new List< scriptLevel >();
		// IDs start at 1 so the lookup methods map them back to BUILT_IN_LEVEL_NAMES[ID-1].
		for ( int i = 0; i < levelsToPublishN; ++i )
		{
			scriptLevel level = new scriptLevel();
			level.m_iD = i + 1;
			level.m_name = scriptLevelData.BUILT_IN_LEVEL_NAMES[ i ];
			levelsOut.Add( level );
		}
		levels.Add( levelsOut );
		
		// home made levels
		levelsOut = new List< scriptLevel >();
		for ( int i = 0; i < MAX_LEVELS; ++i )
		{
			if ( sm_levels[ i ] != string.Empty && sm_levelNames[ i ] != string.Empty )
			{
				scriptLevel level = new scriptLevel();
				level.m_iD = -i - 1;
				level.m_name = sm_levelNames[ i ];
				levelsOut.Add( level );
			}
		}
		if ( levelsOut.Count > 0 )
		{
			levels.Add( levelsOut );
			categoryNames.Add( "HOME MADE" );
		}

		// generator
		categoryNames.Add( "GENERATOR" );
		levelsOut = new List< scriptLevel >();
		for ( int i = 0; i < scriptLevelData.GENERATOR_LEVEL_NAMES.Length; ++i )
		{
			scriptLevel level = new scriptLevel();
			// Generator IDs count down from -100, matching the -ID-100 decoding in
			// GetLevelNameForDistribution.
			level.m_iD = -100 - i;
			level.m_name = scriptLevelData.GENERATOR_LEVEL_NAMES[ i ];
			levelsOut.Add( level );
		}
		levels.Add( levelsOut );

		// bonus
		categoryNames.Add( "BONUS" );
		levelsOut = new List< scriptLevel >();
		// Exactly one bonus level is listed, with ID 100.
		for ( int i = 0; i < 1; ++i )
		{
			scriptLevel level = new scriptLevel();
			level.m_iD = 100 + i;
			level.m_name = scriptLevelData.BONUS_LEVEL_NAMES[ i ];
			levelsOut.Add( level );
		}
		levels.Add( levelsOut );
	}

	[Obfuscar.Obfuscate]
	public static string GetCleanLevelName( string levelName, bool returnOnlyFirstPart )
	{
		// Level entries may carry extra fields after a semicolon: "A;B;C" gives "A", or "AB" when
		// returnOnlyFirstPart is false. A string that contains a semicolon always splits into at
		// least two blocks, so blocks[1] exists.
		if ( levelName.Contains( ";" ) )
		{
			string[] blocks = levelName.Split( ';' );
			if ( returnOnlyFirstPart )
				levelName = blocks[0];
			else
				levelName = blocks[0] + blocks[1];
		}
		return levelName;
	}

	[Obfuscar.Obfuscate]
	public static scriptLevel GetNonExistingLevel()
	{
		// ID 0 is the no-level value, which the lookup methods turn into "?" or an empty layout.
		scriptLevel level = new scriptLevel();
		level.m_iD = 0;
		level.m_name = "---";
		return level;
	}

	[Obfuscar.Obfuscate]
	public static void GetValidProfiles( out string[] names, out int[] iDs, bool colorCoding )
	{
		var namesList = new List< string >();
		var idsList = new List< int >();
		int profilesN = 0;
		for ( int i = 0; i < MAX_PROFILES; ++i )
		{
			// An empty name marks an unused slot. The returned IDs are slot indices, so names[k]
			// belongs to iDs[k].
			if ( sm_names[ i ] != string.Empty )
			{
				if ( colorCoding )
					namesList.Add( scriptMisc.ColorCodeString( sm_names[ i ], scriptMisc.ColorToInt( sm_colors[ i ] ) ) );
				else
					namesList.Add( sm_names[ i ] );
				idsList.Add( i );
				profilesN++;
			}
		}
		
		// With no valid profile, a single *EMPTY* entry with ID 0 is returned, so the arrays are
		// never empty.
		if ( profilesN <= 0 )
		{
			namesList.Add( "*EMPTY*" );
			idsList.Add( 0 );
		}
		names = namesList.ToArray();
		iDs = idsList.ToArray();
	}

	[Obfuscar.Obfuscate]
	public static void InitializeProfile( int i, bool clearName )
	{
		// When clearName is false, the name is kept, so GetValidProfiles still lists the slot
		// after its statistics are reset.
		if ( clearName )
			sm_names[ i ] = string.Empty;
		sm_deaths[ i ] = 0;
		sm_suicides[ i ] = 0;
		sm_kills[ i ] = 0;
		sm_showInFlightHUD[ i ] = true;
		sm_playTimeS[ i ] = 0.0f;
		sm_handedness[ i ] = Handedness.Right;
		sm_matchesPlayed[ i ] = 0;
		sm_currentGun1[ i ] = 1;
		sm_currentGun2[ i ] = 0;
		sm_currentRocketShipType[ i ] = 1;
		sm_colors[ i ] = new Color( 1, 1, 1 );
		// Only lifetime totals are cleared here; the per-match arrays are left to ResetUsageTimes.
		for ( int j = 0; j < 14; ++j )
		{
			sm_accumGunWieldTimeS[ i, j ] = 0;
			sm_accumGunFired[ i, j ] = 0;
		}
		for ( int j = 0; j < 4; ++j )
		{
			sm_accumRocketShipUsageTimeS[ i, j ] = 0;
		}
	}

	[Obfuscar.Obfuscate]
	public static void ResetUsageTimes()
	{
		for ( int i = 0; i < MAX_PROFILES; ++i )
		{
			for ( int j = 0; j < 14; ++j )
			{
				sm_matchGunWieldTimeS[ i, j ] = 0;
				sm_matchGunFired[ i, j ] = 0;
			}
			for ( int j = 0; j < 4; ++j )
			{
				sm_matchRocketShipUsageTimeS[ i, j ] = 0;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public static void AccumulateUsageTimes()
	{
		for ( int i = 0; i < MAX_PROFILES; ++i )
		{
			for ( int j = 0; j < 14; ++j )
			{
				// Adds rather than copies, so calling it twice for one match counts that match
				// twice.
				sm_accumGunWieldTimeS[ i, j ] += sm_matchGunWieldTimeS[ i, j ];
				sm_accumGunFired[ i, j ] += sm_matchGunFired[ i, j ];
			}
			for ( int j = 0; j < 4; ++j )
			{
				sm_accumRocketShipUsageTimeS[ i, j ] += sm_matchRocketShipUsageTimeS[ i, j ];
			}
		}
	}

	[Obfuscar.Obfuscate]
	public static void RecordUsageTimes( int profileID, int gun1, int gun2, int rocketShip, float deltaTime )
	{
		// Both wielded guns get the full frame time; if gun1 equals gun2, that gun gains twice
		// deltaTime.
		sm_matchGunWieldTimeS[ profileID, gun1 ] += deltaTime;
		sm_matchGunWieldTimeS[ profileID, gun2 ] += deltaTime;
		sm_matchRocketShipUsageTimeS[ profileID, rocketShip ] += deltaTime;
	}

	[Obfuscar.Obfuscate]
	public static void RecordGunshot( int profileID, int gun )
	{
		++sm_matchGunFired[ profileID, gun ];
	}

	[Obfuscar.Obfuscate]
	public static string GetPlayerName( int profileID )
	{
		return sm_names[ profileID ];
	}

	[Obfuscar.Obfuscate]
	public static int GetPlayerColor( int profileID )
	{
		return scriptMisc.ColorToInt( sm_colors[ profileID ] );
	}

	[Obfuscar.Obfuscate]
	public static int GetPlayerScore( int profileID )
	{
		// Deaths do not affect the score: 10 kills and 3 suicides give 7.
		return sm_kills[ profileID ] - sm_suicides[ profileID ];
	}

	[Obfuscar.Obfuscate]
	public static void GetPlayerDSKPC( int profileID, out int deaths, out int suicides, out int kills, out float playTimeS, out int color )
	{
		deaths = sm_deaths[ profileID ];
		suicides = sm_suicides[ profileID ];
		kills = sm_kills[ profileID ];
		color = scriptMisc.ColorToInt( sm_colors[ profileID ] );
		playTimeS = sm_playTimeS[ profileID ];
	}

	[Obfuscar.Obfuscate]
	public static void AddMatchResults( int profileID, int deaths, int suicides, int kills, float playTimeS )
	{
		sm_deaths[ profileID ] += deaths;
		sm_suicides[ profileID ] += suicides;
		sm_kills[ profileID ] += kills;
		sm_playTimeS[ profileID ] += playTimeS;
		++sm_matchesPlayed[ profileID ];
	}

	[Obfuscar.Obfuscate]
	public static void SendAnalytics( int profileID )
	{
		// Finds the guns with the longest and shortest wield time in this match. The strict
		// comparisons keep the lowest index on ties, so when all times are zero both results are
		// gun 0.
		int leastUsedGun = -1;
		int mostUsedGun = -1;
		float min = float.MaxValue;
		float max = float.MinValue;
		for ( int i = 0; i < 14; ++i )
		{
			if ( sm_matchGunWieldTimeS[ profileID, i ] > max )
			{
				mostUsedGun = i;
				max = sm_matchGunWieldTimeS[ profileID, i ];
			}
			if ( sm_matchGunWieldTimeS[ profileID, i ] < min )
			{
				leastUsedGun = i;
				min = sm_matchGunWieldTimeS[ profileID, i ];
			}
		}

		// The same search over the four ship types.
		int leastUsedShipType = -1;
		int mostUsedShipType = -1;
		min = float.MaxValue;
		max = float.MinValue;
		for ( int i = 0; i < 4; ++i )
		{
			if ( sm_matchRocketShipUsageTimeS[ profileID, i ] > max )
			{
				mostUsedShipType = i;
				max = sm_matchRocketShipUsageTimeS[ profileID, i ];
			}
			if ( sm_matchRocketShipUsageTimeS[ profileID, i ] < min )
			{
				leastUsedShipType = i;
				min = sm_matchRocketShipUsageTimeS[ profileID, i ];
			}
		}
	}

	[Obfuscar.Obfuscate]
	public static void PostBestResultToLeaderboards()
	{
		int bestScore = int.MinValue;
		for ( int i = 0; i < MAX_PROFILES; ++i )
		{
			// Scores are kills minus suicides, as in GetPlayerScore, taken over all five slots;
			// unused slots count as 0 after InitializeProfile.
			bestScore = Mathf.Max( sm_kills[ i ] - sm_suicides[ i ], bestScore );
		}
		if ( bestScore > int.MinValue )
		{
		}
	}

	/// <summary>
	/// Starts ApplyCodeDelayed and waits for it to finish.
	/// </summary>
	private IEnumerator _( string s )
	{
		yield return StartCoroutine( ApplyCodeDelayed( s ) );
	}
	public static int db = 0;
	[Obfuscar.Obfuscate]
	private IEnumerator ApplyCodeDelayed( string s )
	{
		// Waits one frame before parsing. The string must contain a dash, and the integer after
		// the first dash is stored in db, so "X-12" sets db to 12.
		yield return 0;
		string[] blocks = s.Split('-');
		db = int.Parse( blocks[ 1 ] );
	}
}
