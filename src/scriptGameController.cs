using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the match in the game scenes: loads the scene's level, creates the ships of the seats on
/// this device and again after they die, creates objects and explosions on every peer through
/// RPCs, scores the deaths and kills, and on the server ends the level when the rules say so.
/// </summary>
public sealed class scriptGameController : MonoBehaviour
{
	// Explosions push with this strength, scaled by radius and mass.
	private const float IMPULSE_MULTIPLIER = 1.0f;
	public const float RESPAWN_DELAY_S = 3.0f;
	// A spawn point with no ship this near is free.
	public const float FREE_SPAWN_POINT_DISTANCE = 200.0f;

	public static scriptGameController sm_this = null;

	/// <summary>
	/// True while the match scene is torn down or the game quits: nothing explodes then.
	/// </summary>
	public static bool sm_disabled = false;
	public static float sm_deltaTime = 0.02f;
	// Kept by the main thread for the path-finding thread.
	public static float sm_timeSinceLevelLoad = 0.0f;
	public static int sm_aiBotsN = 0;
	// The editor's level, which the test scene plays.
	public static string sm_testLevel = null;

	public bool m_gameIsOn = false;
	public Transform m_levelItemPrefabs;
	// Indexed by scriptBullet.TYPE_*.
	public Transform[] m_projectilePrefabs;
	public Transform m_rocketShipPrefab;
	// The input of each seat on this device.
	public scriptPlayerInput[] m_playerInputs;

	private float[] m_respawnTimersS = new float[4];
	private bool m_levelOver = false;
	private bool m_levelBegun = false;
	private bool m_testLevel = false;
	// True while a level used turned by 180° loads, so that the physics objects it sends are turned.
	private bool m_loadingTurned = false;

	void Awake()
	{
		sm_this = this;
		sm_disabled = false;
	}

	void Start()
	{
		sm_aiBotsN = 0;
		for (int i = 0; i < scriptPlayTypeSelectionManager.sm_localPlayerCount; i++)
		{
			if (scriptPlayTypeSelectionManager.IsLocalPlayerAIControlled(i))
				sm_aiBotsN++;
		}

		scriptNetworkManager.onServerStartUp(this);

		string level = null;
		m_testLevel = Application.loadedLevelName == "sceneTestLevel";
		if (m_testLevel)
			level = sm_testLevel;
		else if (scriptMatchData.sm_level < scriptMatchData.sm_levelData.Length)
			level = scriptMatchData.sm_levelData[scriptMatchData.sm_level];

		int seats = scriptPlayTypeSelectionManager.sm_localPlayerCount;
		if (level != null)
		{
			m_loadingTurned = !m_testLevel && scriptMatchData.sm_levelRotate180[scriptMatchData.sm_level];
			scriptEditorController.LoadLevelFromString(level, m_levelItemPrefabs);
			if (m_loadingTurned)
				TurnLevel180();
			m_loadingTurned = false;
			Physics.gravity = new Vector3(0.0f, -scriptEditorController.sm_gravity, 0.0f);
			if (Network.isClient)
				m_gameIsOn = true;

			// A camera a seat, each on its part of the screen, following its ship where the level scrolls.
			Transform[] cameras = m_levelItemPrefabs.GetComponent<scriptLevelItemPrefabs>().m_cameras;
			int columns = seats > 2 ? 2 : 1;
			float height = seats > 1 ? 0.5f : 1.0f;
			for (int i = 0; i < cameras.Length; i++)
			{
				cameras[i].camera.enabled = i < seats;
				cameras[i].camera.rect = new Rect((float)(i % columns) / columns, (i / columns) * height, 1.0f / columns, height);
				scriptXYFollower follower = cameras[i].GetComponent<scriptXYFollower>();
				follower.m_followX = scriptEditorController.sm_scrollX;
				follower.m_followY = scriptEditorController.sm_scrollY;
			}
			if (seats == 2 && scriptPlayTypeSelectionManager.sm_rotateOtherScreen180)
			{
				cameras[1].rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
		}

		// The lobby dealt this device its first spawn point; the test level has none.
		for (int i = 0; i < seats; i++)
			CreateShip(i, m_testLevel ? -1 : scriptWaitScreenManager.sm_spawnPointID + i);
	}

	void FixedUpdate()
	{
		sm_deltaTime = Time.deltaTime;

		for (int i = 0; i < scriptPlayTypeSelectionManager.sm_localPlayerCount; i++)
		{
			if (FindShip(Network.player.ToString(), i) != null)
				continue;
			m_respawnTimersS[i] += Time.deltaTime;
			if (m_respawnTimersS[i] >= RESPAWN_DELAY_S)
				CreateShip(i, -1);
		}
	}

	void Update()
	{
		sm_timeSinceLevelLoad = Time.timeSinceLevelLoad;
		if (m_testLevel)
			return;
		// After every Start of the scene, so that the level's track is chosen and the jingle goes over it.
		if (!m_levelBegun)
		{
			m_levelBegun = true;
			scriptBGMManager.Override((int)BGM.JingleMatchStart);
		}
		scriptMatchData.sm_timeS += Time.deltaTime;
		scriptMatchData.sm_totalPlayTimeS += Time.deltaTime;
		if (Network.isServer && !m_levelOver && scriptMatchData.EnforceRules())
		{
			m_levelOver = true;
			networkView.RPC("RPCLevelOver", RPCMode.All);
		}
	}

	/// <summary>
	/// The level just loaded turned by 180° about the origin: each of its objects at the opposite point
	/// and turned by its own turning, and the cameras' point with them.
	/// </summary>
	private void TurnLevel180()
	{
		foreach (Transform camera in m_levelItemPrefabs.GetComponent<scriptLevelItemPrefabs>().m_cameras)
			camera.position = new Vector3(-camera.position.x, -camera.position.y, camera.position.z);
		foreach (scriptEditorPolygon polygon in (scriptEditorPolygon[])FindObjectsOfType(typeof(scriptEditorPolygon)))
		{
			polygon.transform.position = -polygon.transform.position;
			polygon.UpdateChanges();
			polygon.Rotate(180.0f);
		}
		foreach (scriptDecoration decoration in (scriptDecoration[])FindObjectsOfType(typeof(scriptDecoration)))
		{
			decoration.transform.position = -decoration.transform.position;
			decoration.Rotate(180.0f);
		}
		foreach (scriptSpawnPoint point in (scriptSpawnPoint[])FindObjectsOfType(typeof(scriptSpawnPoint)))
			point.transform.position = -point.transform.position;
		foreach (scriptBase pad in (scriptBase[])FindObjectsOfType(typeof(scriptBase)))
		{
			foreach (Transform t in new[] { pad.transform, pad.m_building })
			{
				if (t == null)
					continue;
				t.position = -t.position;
				t.Rotate(0.0f, 0.0f, 180.0f);
			}
		}
	}

	/// <summary>
	/// The ship of a seat on this device, of its profile's type, at that player spawn point, or
	/// at a free one for -1; none without player spawn points.
	/// </summary>
	private void CreateShip(int seat, int spawnPoint)
	{
		List<Transform> points = scriptSpawnPoint.sm_instancesPlayer;
		if (points.Count == 0)
			return;
		if (spawnPoint < 0)
		{
			spawnPoint = points.FindIndex(p => !scriptRocketShip.sm_instances.Exists(s => (s.position - p.position).sqrMagnitude < FREE_SPAWN_POINT_DISTANCE * FREE_SPAWN_POINT_DISTANCE));
			if (spawnPoint < 0)
				spawnPoint = Random.Range(0, points.Count);
		}
		m_respawnTimersS[seat] = 0.0f;

		int profile = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(seat);
		Transform t = SendCreateObject(scriptNetworkID.TYPE_ROCKETSHIP, scriptPlayerProfiles.sm_currentRocketShipType[profile], points[spawnPoint % points.Count].position, 1.0f, Quaternion.identity, Vector3.zero, 0, true, Network.player.ToString(), seat);
		scriptPlayer player = t.gameObject.AddComponent<scriptPlayer>();
		player.m_localPlayerIndex = seat;
		if (scriptPlayTypeSelectionManager.IsLocalPlayerAIControlled(seat))
		{
			player.m_aStar = t.gameObject.AddComponent<scriptAStar>();
			player.m_aStar.m_sNE = (scriptNavigationEngine)FindObjectOfType(typeof(scriptNavigationEngine));
		}
		else
		{
			player.m_input = m_playerInputs[seat];
		}
		t.GetComponent<scriptRocketShip>().m_localPlayer = player;

		Transform camera = m_levelItemPrefabs.GetComponent<scriptLevelItemPrefabs>().m_cameras[seat];
		camera.GetComponent<scriptXYFollower>().m_masters = new Transform[] { t };
		camera.GetComponent<scriptCameraLightManager>().m_myRocketShip = t;
	}

	/// <summary>
	/// On every peer: the match moves to its next chosen level, or ends on the results screen.
	/// </summary>
	[RPC]
	private void RPCLevelOver()
	{
		scriptBGMManager.Override((int)BGM.JingleMatchEnd);
		scriptMatchData.SortPlayers();
		if (scriptMatchData.MoveToNextLevel())
		{
			// The results screen adds the last level's numbers to the totals itself.
			scriptMatchData.AccumulateStatistics();
			foreach (scriptRemotePlayer player in scriptMatchData.sm_playerList)
			{
				player.m_deaths = player.m_suicides = player.m_kills = player.m_score = 0;
			}
			scriptMatchData.sm_timeS = 0.0f;
			scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
			Application.LoadLevel("sceneLoadingScreen");
		}
		else
		{
			Application.LoadLevel("sceneResultsScreen");
		}
	}

	void OnDisable()
	{
		sm_disabled = true;
	}

	void OnApplicationQuit()
	{
		sm_disabled = true;
	}

	public void OnServerInitialized()
	{
		m_gameIsOn = true;
	}

	/// <summary>
	/// Creates the object on every peer and returns this peer's copy. Kind 0 is a physics object of
	/// the type subType, kind 2 a projectile.
	/// </summary>
	public static Transform SendCreateObject(int kind, int subType, Vector3 position, float scale, Quaternion rotation, Vector3 velocity, int miscBits, bool allocateViewID, string ownerPlayerID, int ownerLocalIndex)
	{
		NetworkViewID viewID = allocateViewID ? Network.AllocateViewID() : NetworkViewID.unassigned;
		if (sm_this.m_loadingTurned)
		{
			// A physics object of a level used turned, turned as its own turning would, on every peer.
			position = -position;
			rotation = Quaternion.Euler(0.0f, 0.0f, scriptEditorPhysicsObject.CAN_ROTATE[subType] ? 180.0f : 0.0f) * rotation;
		}
		sm_this.networkView.RPC("RPCCreateObject", RPCMode.Others, kind, subType, position, scale, rotation, velocity, miscBits, viewID, ownerPlayerID, ownerLocalIndex);
		return sm_this.RPCCreateObject(kind, subType, position, scale, rotation, velocity, miscBits, viewID, ownerPlayerID, ownerLocalIndex);
	}

	[RPC]
	private Transform RPCCreateObject(int kind, int subType, Vector3 position, float scale, Quaternion rotation, Vector3 velocity, int miscBits, NetworkViewID viewID, string ownerPlayerID, int ownerLocalIndex)
	{
		Transform t;
		if (kind == scriptNetworkID.TYPE_PHYSICS_OBJECT)
		{
			t = CreateSharedPhysicsObject(subType, position, scale, rotation, miscBits, m_levelItemPrefabs);
		}
		else if (kind == scriptNetworkID.TYPE_ROCKETSHIP)
		{
			t = (Transform)Instantiate(m_rocketShipPrefab, position, rotation);
			t.GetComponent<scriptRocketShip>().m_type = subType;
		}
		else
		{
			t = (Transform)Instantiate(m_projectilePrefabs[ProjectileType(subType)], position, rotation);
			t.localScale *= scale;
		}

		if (t.rigidbody != null)
			t.rigidbody.velocity = velocity;
		if (t.networkView != null && viewID != NetworkViewID.unassigned)
			t.networkView.viewID = viewID;

		scriptNetworkID networkID = t.GetComponent<scriptNetworkID>();
		if (networkID == null)
			networkID = t.gameObject.AddComponent<scriptNetworkID>();
		networkID.m_networkPlayerToString = ownerPlayerID;
		networkID.m_localIndex = ownerLocalIndex;
		return t;
	}

	// Projectile subtypes are the weapon types, and 91..94 the hazards' and fragments' types.
	private static int ProjectileType(int subType)
	{
		switch (subType)
		{
			case 91: return scriptBullet.TYPE_CLUSTER_BOMB_FRAGMENT;
			case 92: return scriptBullet.TYPE_FIREBALL;
			case 93: return scriptBullet.TYPE_TURRET_GUN;
			case 94: return scriptBullet.TYPE_TURRET_ROCKET;
			default: return subType;
		}
	}

	/// <summary>
	/// A physics object made on this peer only: the prefab of its type at the graphics quality.
	/// </summary>
	public static Transform CreateSharedPhysicsObject(int type, Vector3 position, float scale, Quaternion rotation, int miscBits, Transform prefabsT)
	{
		scriptLevelItemPrefabs prefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
		Transform[] byQuality = prefabs.m_physicsObjectPrefabs;
		if (scriptSaveGameManager.sm_gfxQuality == scriptSaveGameManager.GFX_QUALITY_LOW)
			byQuality = prefabs.m_physicsObjectPrefabsLowQuality;
		else if (scriptSaveGameManager.sm_gfxQuality == scriptSaveGameManager.GFX_QUALITY_LOWEST)
			byQuality = prefabs.m_physicsObjectPrefabsLowestQuality;

		Transform t = (Transform)Instantiate(byQuality[type], position, rotation);
		t.tag = "PhysicsObject";
		scriptEditorPhysicsObject physicsObject = t.GetComponent<scriptEditorPhysicsObject>();
		physicsObject.SetScale(scale);
		physicsObject.SetMiscBits(miscBits);
		return t;
	}

	public static void SendExplosion(int senderLocalID, float x, float y, float radius, bool destroyLand, int type)
	{
		SendExplosion(Network.player.ToString(), senderLocalID, x, y, radius, destroyLand, type);
	}

	/// <summary>
	/// An explosion of a projectile type on every peer: it hurts and pushes what it reaches, and cuts
	/// the land when destroyLand is set.
	/// </summary>
	[Obfuscar.Obfuscate]
	public static void SendExplosion(string senderID, int senderLocalID, float x, float y, float radius, bool destroyLand, int type)
	{
		sm_this.networkView.RPC("RPCExplosion", RPCMode.All, senderID, senderLocalID, x, y, radius, scriptMisc.BoolToInt(destroyLand), type);
	}

	[RPC]
	private void RPCExplosion(string senderID, int senderLocalID, float x, float y, float radius, int destroyLand, int type)
	{
		float damageMultiplier = scriptBullet.BULLET_DAMAGE_MULTIPLIER[type];
		bool impulse = scriptBullet.GENERATE_IMPULSE[type];

		foreach (Transform t in scriptRocketShip.sm_instances.ToArray())
		{
			scriptRocketShip ship = t.GetComponent<scriptRocketShip>();
			ship.DoDamageInRadius(senderID, senderLocalID, x, y, radius, damageMultiplier, type);
			float reached;
			if (impulse && scriptMisc.IsHitByExplosion(x, y, radius, t.gameObject, out reached))
				ship.DoImpulseDamageInRadius(senderID, senderLocalID, x, y, radius, IMPULSE_MULTIPLIER);
		}

		if (impulse)
		{
			foreach (scriptBullet bullet in (scriptBullet[])FindObjectsOfType(typeof(scriptBullet)))
			{
				bullet.DoImpulseDamageInRadius(senderID, senderLocalID, x, y, radius, IMPULSE_MULTIPLIER);
			}
		}

		foreach (Transform t in scriptEditorPhysicsObject.sm_instances.ToArray())
		{
			scriptEditorPhysicsObject physicsObject = t.GetComponent<scriptEditorPhysicsObject>();
			physicsObject.DoDamageInRadius(senderID, x, y, radius, damageMultiplier);
			if (impulse)
				physicsObject.DoImpulseDamageInRadius(senderID, x, y, radius, IMPULSE_MULTIPLIER);
		}

		if (scriptMisc.IntToBool(destroyLand))
		{
			foreach (Transform t in scriptLand.sm_instances.ToArray())
			{
				t.GetComponent<scriptLand>().IsExplosionOverlapping(x, y, radius);
			}
		}

		if (scriptBullet.AUDIBLE_EXPLOSION[type])
		{
			if (type == scriptBullet.TYPE_IMPULSE)
				scriptSFXManager.PlayImpulseExplosion(radius, new Vector3(x, y, 0.0f));
			else
				scriptSFXManager.PlayExplosion(radius, new Vector3(x, y, 0.0f));
		}
	}

	/// <summary>
	/// On every peer: the death goes to the dead player, a suicide when the killer is the player
	/// itself, the kill to the killer, and the dead ship goes.
	/// </summary>
	public static void SendMyDeath(string killerID, int killerLocalIndex, int myLocalIndex)
	{
		sm_this.networkView.RPC("RPCMyDeath", RPCMode.All, Network.player.ToString(), myLocalIndex, killerID, killerLocalIndex);
	}

	[RPC]
	private void RPCMyDeath(string deadID, int deadLocalIndex, string killerID, int killerLocalIndex)
	{
		scriptRemotePlayer dead = scriptMatchData.GetPlayerWithID(deadID, deadLocalIndex);
		scriptRemotePlayer killer = scriptMatchData.GetPlayerWithID(killerID, killerLocalIndex);
		if (dead != null)
		{
			if (killer == dead)
				dead.m_suicides++;
			else
				dead.m_deaths++;
			dead.m_score = dead.m_kills - dead.m_suicides;
			dead.m_lastKilledByWithColor = killer == null ? null : killer.GetColorCodedName();
		}
		if (killer != null && killer != dead)
		{
			killer.m_kills++;
			killer.m_score = killer.m_kills - killer.m_suicides;
		}

		Transform ship = FindShip(deadID, deadLocalIndex);
		if (ship != null)
			Destroy(ship.gameObject);
	}

	/// <summary>
	/// On every peer: that player's ship starts the special weapon in the slot, and shows the
	/// camouflage or warp it brings.
	/// </summary>
	public static void SendSpecialWeaponActivated(int gunID, int gunType, float timeLeft, int localIndex)
	{
		sm_this.networkView.RPC("RPCSpecialWeaponActivated", RPCMode.All, Network.player.ToString(), localIndex, gunID, gunType, timeLeft);
	}

	[RPC]
	private void RPCSpecialWeaponActivated(string playerID, int localIndex, int gunID, int gunType, float timeLeft)
	{
		Transform shipT = FindShip(playerID, localIndex);
		if (shipT == null)
			return;

		scriptRocketShip ship = shipT.GetComponent<scriptRocketShip>();
		if (ship.SpecialWeaponActivated(gunID, gunType, timeLeft))
			return;
		if (gunType == scriptBullet.TYPE_CAMOUFLAGE)
			ship.RPCGetCamouflageBy(ship.networkView.isMine);
		if (gunType == scriptBullet.TYPE_WARP)
			ship.RPCGetWarpBy(ship.networkView.isMine);
	}

	/// <summary>
	/// On every peer: that player's ship ends the special weapon in the slot.
	/// </summary>
	public static void SendSpecialWeaponDeactivated(int gunID, int localIndex)
	{
		sm_this.networkView.RPC("RPCSpecialWeaponDeactivated", RPCMode.All, Network.player.ToString(), localIndex, gunID);
	}

	[RPC]
	private void RPCSpecialWeaponDeactivated(string playerID, int localIndex, int gunID)
	{
		Transform shipT = FindShip(playerID, localIndex);
		if (shipT == null)
			return;

		scriptRocketShip ship = shipT.GetComponent<scriptRocketShip>();
		if (ship.GetSpecialWeaponSlot(scriptBullet.TYPE_CAMOUFLAGE) == gunID)
			ship.GetCamouflageOff();
		if (ship.GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) == gunID)
			ship.GetWarpOff();
		ship.SpecialWeaponDeactivated(gunID);
	}

	private static Transform FindShip(string playerID, int localIndex)
	{
		foreach (Transform t in scriptRocketShip.sm_instances)
		{
			string id;
			int index;
			scriptNetworkID.GetNetworkID(t, out id, out index);
			if (id == playerID && index == localIndex)
				return t;
		}
		return null;
	}
}
