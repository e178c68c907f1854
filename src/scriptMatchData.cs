/*
 * Keeps the whole match state in static fields: up to three level slots (a level value of 0 marks
 * an empty slot), match rules such as time limit, score target and player cap, and the list of
 * remote players. Each rule and level field has a Backup twin; BackupMatchData copies current
 * values into the twins and RestoreMatchData copies them back, so settings can be edited and later
 * reverted. InitMatch resets the timers and selects the first non-empty slot through
 * MoveToNextLevel, which later calls use to advance. EnforceRules decides when a round is over,
 * and the player methods add, find, remove, sort and gather statistics from players keyed by ID
 * and local index.
 */
using UnityEngine;
using System.Collections.Generic;
using Obfuscar;

public sealed class scriptMatchData : MonoBehaviour
{
    public const int TEAM_RED = 0;
    public const int TEAM_BLUE = 1;

    // Index to be used for networkplayer.ToString() to identify each player
    public static string sm_networkPlayerToString = string.Empty;
    public static string sm_matchName = string.Empty;
    /// <summary>
    /// Shared by every caller: GetPlayerList hands out this same instance, so changes made through
    /// it change the match state directly.
    /// </summary>
    public static List<scriptRemotePlayer> sm_playerList = new List<scriptRemotePlayer>();

    /// <summary>
    /// Parallel arrays over the three level slots; index i of every level array describes the same
    /// slot, and a 0 here marks the slot as empty for MoveToNextLevel and the count methods.
    /// </summary>
    public static int[] sm_levels = new int[3];
    public static int[] sm_levelsBackup = new int[3];

    public static string[] sm_levelNames = new string[3];
    public static string[] sm_levelNamesBackup = new string[3];

    public static string[] sm_levelGeneratorParameters = new string[3];
    public static string[] sm_levelGeneratorParametersBackup = new string[3];

    public static string[] sm_levelData = new string[3];
    public static string[] sm_levelDataBackup = new string[3];

    public static bool[] sm_levelRotate180 = new bool[3];
    public static bool[] sm_levelRotate180Backup = new bool[3];

    /// <summary>
    /// Index of the current slot. It is -1 only briefly inside InitMatch and reaches 3 once
    /// MoveToNextLevel runs past the last slot.
    /// </summary>
    public static int sm_level = 0;

    // For multiple level countdowns
    public static int sm_runningLevelNumber = 0;

    /// <summary>
    /// Time limit in minutes, compared in EnforceRules against sm_timeS in seconds; 0 or less
    /// disables the limit.
    /// </summary>
    public static int sm_timeLimitM = 5;
    public static int sm_timeLimitMBackup = 5;
    public static float sm_timeS = 0;

    public static float sm_totalPlayTimeS = 0;

    /// <summary>
    /// Score that ends the round when any player reaches it; 0 or less disables the check.
    /// </summary>
    public static int sm_scoreTarget = 5;
    public static int sm_scoreTargetBackup = 5;

    public static int sm_maxPlayers = 4;
    public static int sm_maxPlayersBackup = 4;

    public static bool sm_pickUps = true;
    public static bool sm_pickUpsBackup = true;

    public static bool sm_teams = false;
    public static bool sm_teamsBackup = false;

    public static bool sm_ownBulletsCollideWithEachOthers = false;
    public static bool sm_ownBulletsCollideWithEachOthersBackup = false;

    public static int sm_team = TEAM_RED;

	// -------------------------------------------
    static scriptMatchData()
    {
        // Level data starts as null while names and generator parameters start as empty strings,
        // so code reading sm_levelData must allow null.
        for (int i = 0; i < 3; i++)
        {
            sm_levels[i] = 0;
            sm_levelsBackup[i] = 0;
            sm_levelNames[i] = string.Empty;
            sm_levelNamesBackup[i] = string.Empty;
            sm_levelData[i] = null;
            sm_levelDataBackup[i] = null;
            sm_levelRotate180[i] = false;
            sm_levelRotate180Backup[i] = false;
            sm_levelGeneratorParameters[i] = string.Empty;
            sm_levelGeneratorParametersBackup[i] = string.Empty;
        }
    }

	// -------------------------------------------
    [Obfuscate]
    public static void BackupMatchData()
    {
        // Only the level arrays and rule settings are saved; sm_timeS, sm_level, sm_team and the
        // player list are not part of the backup.
        for (int i = 0; i < 3; i++)
        {
            sm_levelsBackup[i] = sm_levels[i];
            sm_levelNamesBackup[i] = sm_levelNames[i];
            sm_levelDataBackup[i] = sm_levelData[i];
            sm_levelRotate180Backup[i] = sm_levelRotate180[i];
            sm_levelGeneratorParametersBackup[i] = sm_levelGeneratorParameters[i];
        }

        sm_timeLimitMBackup = sm_timeLimitM;
        sm_scoreTargetBackup = sm_scoreTarget;
        sm_maxPlayersBackup = sm_maxPlayers;
        sm_pickUpsBackup = sm_pickUps;
        sm_teamsBackup = sm_teams;
        sm_ownBulletsCollideWithEachOthersBackup = sm_ownBulletsCollideWithEachOthers;
    }

	// -------------------------------------------
    [Obfuscate]
    public static void RestoreMatchData()
    {
        // Exact mirror of BackupMatchData. Calling it before any backup restores the defaults set
        // by the field initialisers and the static constructor.
        for (int i = 0; i < 3; i++)
        {
            sm_levels[i] = sm_levelsBackup[i];
            sm_levelNames[i] = sm_levelNamesBackup[i];
            sm_levelData[i] = sm_levelDataBackup[i];
            sm_levelRotate180[i] = sm_levelRotate180Backup[i];
            sm_levelGeneratorParameters[i] = sm_levelGeneratorParametersBackup[i];
        }

        sm_timeLimitM = sm_timeLimitMBackup;
        sm_scoreTarget = sm_scoreTargetBackup;
        sm_maxPlayers = sm_maxPlayersBackup;
        sm_pickUps = sm_pickUpsBackup;
        sm_teams = sm_teamsBackup;
        sm_ownBulletsCollideWithEachOthers = sm_ownBulletsCollideWithEachOthersBackup;
    }

	// -------------------------------------------
    [Obfuscate]
    public static bool MoveToNextLevel()
    {
        // Counts every advance, including the final call that finds no further level.
        ++sm_runningLevelNumber;

        // Steps forward and skips empty slots. With sm_levels {5, 0, 7} and sm_level 0, the loop
        // tries slot 1 (empty) and returns true at slot 2; the next call leaves sm_level at 3 and
        // returns false, so callers must not index the arrays after a false result.
        ++sm_level;
        while (sm_level < 3)
        {
            if (sm_levels[sm_level] != 0)
                return true;

            ++sm_level;
        }

        return false;
    }

	// -------------------------------------------
    [Obfuscate]
    public static int GetLevelCount()
    {
        // Counts the non-zero slots over a fixed three entries.
        int count = 0;
        for (int i = 0; i < 3; i++)
            if (sm_levels[i] != 0)
                count++;

        return count;
    }

	// -------------------------------------------
    [Obfuscate]
    public static int GetValidMatchLevelCount()
    {
        int matchLevels = 0;

        // Gives the same count as GetLevelCount but bounds the loop by the array length.
        for (int i = 0; i < sm_levels.Length; i++)
        {
            if (sm_levels[i] != 0)
                ++matchLevels;
        }

        return matchLevels;
    }

	// -------------------------------------------
    [Obfuscate]
    public static void AccumulateStatistics()
    {
        // Each player folds its own per-round figures into its totals.
        foreach (scriptRemotePlayer p in sm_playerList)
            p.AccumulateStatistics();
    }

	// -------------------------------------------
    [Obfuscate]
    public static void InitMatch(bool isServer)
    {
        // Select the first level
        sm_level = -1;
        // Both start at -1 so the pre-increment in MoveToNextLevel checks slot 0 first and leaves
        // the running number at 0. If all slots are empty, sm_level ends at 3.
        sm_runningLevelNumber = -1;

        MoveToNextLevel();

        sm_timeS = 0;

        sm_totalPlayTimeS = 0;

        scriptPlayerProfiles.ResetUsageTimes();

        sm_networkPlayerToString = string.Empty;

        // Only the server empties the list here; a client keeps its current entries.
        if (isServer) 
            sm_playerList.Clear();
    }

	// -------------------------------------------
    [Obfuscate]
    public static bool EnforceRules()
    {
        // With sm_timeLimitM 5 the round ends once sm_timeS reaches 300.
        if (sm_timeLimitM > 0 && (sm_timeS >= sm_timeLimitM * 60f))
            return true;

        // The first player at or above the target ends the round; scores are checked per player,
        // not per team.
        if (sm_scoreTarget > 0)
        {
            foreach (scriptRemotePlayer player in sm_playerList)
            {
                if (player.m_score >= sm_scoreTarget)
                    return true;
            }
        }

        // RULES NOT ENFORCED
        return false;
    }

	// -------------------------------------------
	[Obfuscate]
    public static void SortPlayers()
    {
        // Descending by m_score. List.Sort is not stable, so players with equal scores may swap
        // places between calls.
        sm_playerList.Sort((p1, p2) =>
        {
            if (p1.m_score > p2.m_score)
                return -1;
            else if (p1.m_score < p2.m_score)
                return 1;
            else
                return 0;
        });
    }

	// -------------------------------------------
    [Obfuscate]
    public static void SortPlayersAccum()
    {
        // Same ordering as SortPlayers but on the accumulated score.
        sm_playerList.Sort((p1, p2) =>
        {
            if (p1.m_scoreAccum > p2.m_scoreAccum)
                return -1;
            else if (p1.m_scoreAccum < p2.m_scoreAccum)
                return 1;
            else
                return 0;
        });
    }

	// -------------------------------------------
    [Obfuscate]
    public static void ResetPlayerList()
    {
        sm_playerList.Clear();
    }

	// -------------------------------------------
    [Obfuscate]
    public static List<scriptRemotePlayer> GetPlayerList()
    {
        return sm_playerList;
    }

	// -------------------------------------------
    [Obfuscate]
    public static void ClearRemotePlayersStatistics()
    {
        for (int i = 0; i < sm_playerList.Count; i++)
        {
            scriptRemotePlayer player = sm_playerList[i];
            player.ClearStatistics();
        }
    }

	// -------------------------------------------
    [Obfuscate]
    public static scriptRemotePlayer GetPlayerWithID(string iD, int localPlayerIndex)
    {
        // When -1 is passed or the mode is not local multiplayer, the ID alone decides a match;
        // otherwise entries sharing an ID are told apart by their local player index.
        bool localIndexSameForAll = (localPlayerIndex == -1) || (scriptPlayTypeSelectionManager.sm_mode != scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER);

        foreach (scriptRemotePlayer p in sm_playerList)
        {
            // Returns the first entry that matches, so if duplicates existed only the earliest
            // would be found.
            if (p.m_iD == iD)
            {
                if (localIndexSameForAll || (p.m_localPlayerIndex == localPlayerIndex))
                    return p;
            }
        }

        // On a miss the result is null, which RemoveRemotePlayer and AddRemotePlayer rely on.
        scriptMisc.DebugLog("GetPlayerWithID(): Could not find player \"" + iD + "\" (localIndex: " + localPlayerIndex + ")!");
        return null;
    }

	// -------------------------------------------
    [Obfuscate]
    public static void RemoveRemotePlayer(string name, string iD, int localPlayerIndex)
    {
        // Removes at most one entry, the one GetPlayerWithID finds.
        scriptRemotePlayer removedPlayer = GetPlayerWithID(iD, localPlayerIndex);
        if (removedPlayer != null)
        {
            sm_playerList.Remove(removedPlayer);
        }
        else
        {
            scriptMisc.DebugLog("RemoveRemotePlayer(): Tried to remove a missing player, ID = " + iD + " (localPlayerIndex: " + localPlayerIndex + ")  NAME = " + name);
        }
    }

	// -------------------------------------------
    [Obfuscate]
    public static void AddRemotePlayer(string name, string countryCode, string iD, int localPlayerIndex, int deaths, int suicides, int kills, float playTimeS, int color)
    {
        // An existing ID and index pair is never added twice; only a changed name is applied, and
        // the statistics and colour arguments are ignored in that case.
        scriptRemotePlayer currentPlayer = GetPlayerWithID(iD, localPlayerIndex);
        if (currentPlayer != null)
        {
            if (currentPlayer.m_name != name)
            {
                scriptMisc.DebugLog("AddRemotePlayer(): ID = " + iD + " (localPlayerIndex: " + localPlayerIndex + ")  OLD NAME = " + currentPlayer.m_name + " NEW NAME = " + name);
                currentPlayer.m_name = name;
            }
            else
            {
                scriptMisc.DebugLog("AddRemotePlayer(): PLAYER ID = " + iD + " (localPlayerIndex: " + localPlayerIndex + ")  NAME = " + name + " is already in the players list.");
            }

            return;
        }

        sm_playerList.Add(new scriptRemotePlayer(name, countryCode, iD, localPlayerIndex, deaths, suicides, kills, playTimeS, color));
        scriptMisc.DebugLog("AddRemotePlayer(): ADDED A NEW PLAYER ID = " + iD + " NAME = " + name + " (localPlayerIndex: " + localPlayerIndex + ")");
    }
}
