using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A place where players (kind 0) or other objects appear. Spawn points register themselves by
/// kind while they are enabled.
/// </summary>
public sealed class scriptSpawnPoint : MonoBehaviour
{
	public const int TYPE_PLAYER = 0;

	public static List<Transform> sm_instancesPlayer = new List<Transform>();
	public static List<Transform> sm_instancesNonPlayer = new List<Transform>();

	public int m_type = TYPE_PLAYER;

	void OnEnable()
	{
		Registry().Add(transform);
	}

	void OnDisable()
	{
		Registry().Remove(transform);
	}

	private List<Transform> Registry()
	{
		return m_type == TYPE_PLAYER ? sm_instancesPlayer : sm_instancesNonPlayer;
	}

	/// <summary>
	/// Steps through the kinds the spawn point prefabs hold, wrapping at both ends.
	/// </summary>
	public int ChangeType(int direction)
	{
		scriptLevelItemPrefabs prefabs = (scriptLevelItemPrefabs)FindObjectOfType(typeof(scriptLevelItemPrefabs));
		int kinds = prefabs.m_spawnPointPrefabs.Length;
		m_type = ((m_type + direction) % kinds + kinds) % kinds;
		return m_type;
	}

	public string GetTypeString()
	{
		return m_type == TYPE_PLAYER ? "Player spawn point" : "Spawn point " + m_type;
	}

	/// <summary>
	/// A random spawn point of the given kind, or null when there is none.
	/// </summary>
	public static Transform GetRandomSpawnPointNonPlayer(int kind)
	{
		List<Transform> found = sm_instancesNonPlayer.FindAll(t => t.GetComponent<scriptSpawnPoint>().m_type == kind);
		return found.Count > 0 ? found[Random.Range(0, found.Count)] : null;
	}
}
