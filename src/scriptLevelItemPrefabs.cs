/*
 * Holds prefab references assigned in the Unity inspector for level items: bases, repair shops,
 * polygons and their vertices, physics objects in three quality tiers, decorations, spawn points
 * and cameras.
 */
using UnityEngine;

public sealed class scriptLevelItemPrefabs : MonoBehaviour {
	public Transform m_baseBasePrefab;
	public Transform m_baseBaseBuildingPrefab;
	public Transform m_baseRepairShopPrefab;
	public Transform m_baseRepairShopBuildingPrefab;
	public Transform m_polygonPrefab;
	public Transform m_polygonVertexPrefab;
	public Transform[] m_physicsObjectPrefabs;
	public Transform[] m_physicsObjectPrefabsLowQuality;
	public Transform[] m_physicsObjectPrefabsLowestQuality;
	public Transform[] m_decorationPrefabs;
	public Transform[] m_spawnPointPrefabs;
	public Transform[] m_cameras;
}
