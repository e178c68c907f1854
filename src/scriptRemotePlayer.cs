/*
 * Holds one player's counters for the level being played beside running totals for the match.
 * AccumulateStatistics adds the level counters into the totals, and ClearStatistics zeroes both
 * sets.
 */
using UnityEngine;

/// <summary>
/// One player of a match: the numbers of the level being played, their totals over the match,
/// and how the player is shown.
/// </summary>
public sealed class scriptRemotePlayer
{
	public string m_name;
	public string m_iD;
	public int m_localPlayerIndex;

	public int m_deaths;
	public int m_suicides;
	public int m_kills;
	public int m_score;

	public int m_deathsAccum;
	public int m_suicidesAccum;
	public int m_killsAccum;
	public int m_scoreAccum;

	public int m_color;
	public Color m_colorColor;
	public bool m_labelVisibility = true;
	public string m_lastKilledByWithColor;

	public scriptRemotePlayer(string name, string countryCode, string iD, int localPlayerIndex, int deaths, int suicides, int kills, float playTimeS, int color)
	{
		m_name = name;
		m_iD = iD;
		m_localPlayerIndex = localPlayerIndex;
		m_deaths = deaths;
		m_suicides = suicides;
		m_kills = kills;
		// Score is kills minus suicides: 5 kills and 2 suicides give 3.
		m_score = kills - suicides;
		m_color = color;
		// Computed once, here; a later change to m_color does not update it, while
		// GetColorCodedName reads m_color itself.
		m_colorColor = scriptMisc.IntToColor(color);
	}

	/// <summary>
	/// Call once per finished level; a second call before the level counters change adds the same
	/// numbers again.
	/// </summary>
	public void AccumulateStatistics()
	{
		m_deathsAccum += m_deaths;
		m_suicidesAccum += m_suicides;
		m_killsAccum += m_kills;
		m_scoreAccum += m_score;
	}

	public void ClearStatistics()
	{
		m_deaths = 0;
		m_suicides = 0;
		m_kills = 0;
		m_score = 0;
		m_deathsAccum = 0;
		m_suicidesAccum = 0;
		m_killsAccum = 0;
		m_scoreAccum = 0;
	}

	public string GetColorCodedName()
	{
		return scriptMisc.ColorCodeString(m_name, m_color);
	}
}
