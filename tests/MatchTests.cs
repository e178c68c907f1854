/*
 * Builds the match scene the tests use and checks the rocket ship, projectiles, object creation,
 * explosions, seats, respawn, split-screen cameras, bots and level progression. MatchTest's
 * constructor resets the static game state that persists from one test to the next. Controller
 * assembles the game controller with one prefab per physics object type and per projectile type,
 * and Scene wraps it with the polygon and SFX managers plus caller extras. Helpers such as Ship,
 * Land, Create, Shoot and Hit place objects or deliver events directly. Sounds, Sent and All read
 * back live audio sources, recorded RPCs and live objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClipperLib;
using UnityEngine;
using Xunit;
using Shot = scriptBullet;
using Item = scriptEditorPhysicsObject;
using Ground = scriptLand;
using Sound = scriptSFXManager;
using Game = scriptGameController;
using static SceneBuilder;

// The match scene as the tests build it: a server, the controller and its prefabs, the polygon and SFX managers, ships.
public abstract class MatchTest : GameTest
{
	/// <summary>
	/// Static fields keep their values between tests, so every list, counter and mode the scripts
	/// share is returned to one baseline here. The baseline is three level slots, network
	/// multiplayer, one local player, SFX volume 0.5, editor gravity 10 and no physics gravity.
	/// </summary>
	protected MatchTest()
	{
		scriptRocketShip.sm_instances.Clear();
		Ground.sm_instances.Clear();
		Item.sm_instances.Clear();
		scriptMatchData.sm_playerList.Clear();
		scriptMatchData.sm_level = 0;
		scriptMatchData.sm_levelData = new string[3];
		scriptMatchData.sm_levelRotate180 = new bool[3];
		scriptMatchData.sm_ownBulletsCollideWithEachOthers = false;
		scriptMatchData.sm_scoreTarget = scriptMatchData.sm_timeLimitM = 0;
		scriptSpawnPoint.sm_instancesPlayer.Clear();
		scriptBase.sm_instances.Clear();
		scriptDecoration.sm_instances.Clear();
		scriptPlayerProfiles.InitProfiles();
		scriptPlayerProfiles.ResetUsageTimes();
		Game.sm_disabled = false;
		Game.sm_aiBotsN = 0;
		Game.sm_testLevel = null;
		scriptNetworkManager.sm_versionCC = "00";
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_NETWORK_MULTIPLAYER;
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 1;
		scriptPlayTypeSelectionManager.sm_aiControlled = new bool[4];
		Sound.sm_sfxVolume = 0.5f;
		scriptEditorController.sm_gravity = 10.0f;
		scriptEditorController.sm_scrollX = scriptEditorController.sm_scrollY = true;
		scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = false;
		scriptBGMManager.sm_override = -1;
		Physics.gravity = Vector3.zero;
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
	}

	/// <summary>
	/// An empty marker on the shared explosion asset, so tests can count explosions with
	/// All&lt;Blast&gt;.
	/// </summary>
	public sealed class Blast : MonoBehaviour
	{
	}

	/// <summary>
	/// Creates the prefab for one physics object type. The name comes from TYPE_STRINGS and the tag
	/// is PhysicsObject, and only the parts that type's tests rely on are added.
	/// </summary>
	private static Transform PhysicsPrefab(int type, Transform explosion)
	{
		GameObject go = new GameObject(Item.TYPE_STRINGS[type]);
		go.tag = "PhysicsObject";
		go.AddComponent<Rigidbody>();
		go.AddComponent<NetworkView>();
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		go.AddComponent<MeshRenderer>();
		// The fireball emitter gets no collider. The gravity field's collider is a trigger, so it
		// pulls bodies without blocking them.
		if (type != Item.TYPE_FIREBALL_EMITTER)
		{
			go.AddComponent<SphereCollider>().isTrigger = type == Item.TYPE_GRAVITY_FIELD;
		}
		Item o = go.AddComponent<Item>();
		o.m_type = type;
		// Only breakable rocks split into three when destroyed.
		o.m_divideIntoThree = type == Item.TYPE_ROCK_BREAKABLE;
		if (type == Item.TYPE_MINE)
		{
			o.m_explosionPrefab = explosion;
			// The mine's fuse is a separate trigger child that detaches from the mine, which is
			// what the mine test sets off by hand.
			GameObject fuse = SceneBuilder.Child("Fuse", go.transform);
			fuse.AddComponent<SphereCollider>().isTrigger = true;
			fuse.AddComponent<scriptCollisionTransmitter>().m_detachFromParent = true;
		}
		// Turrets get a barrel child as their first sub-piece, which the turret test reads to
		// check the aim.
		if (type == Item.TYPE_TURRET_GUN || type == Item.TYPE_TURRET_ROCKET)
		{
			GameObject barrel = SceneBuilder.Child("Barrel", go.transform);
			barrel.AddComponent<SphereCollider>();
			o.m_subPieces = new[] { barrel.transform };
		}
		if (type == Item.TYPE_GRAVITY_FIELD)
		{
			go.AddComponent<scriptGravityField>();
		}
		if (type == Item.TYPE_FIREBALL_EMITTER)
		{
			go.AddComponent<scriptFireballEmitter>().m_emitDelay = 1.0f;
		}
		return go.transform;
	}

	/// <summary>
	/// Creates the prefab for one projectile type: a Bullet-tagged body with a radius-5 sphere that
	/// shares the common explosion asset.
	/// </summary>
	private static Transform ProjectilePrefab(int type, Transform explosion)
	{
		GameObject go = new GameObject("Projectile" + type);
		go.tag = "Bullet";
		go.AddComponent<Rigidbody>();
		go.AddComponent<NetworkView>();
		go.AddComponent<SphereCollider>().radius = 5.0f;
		Shot bullet = go.AddComponent<Shot>();
		bullet.m_type = type;
		bullet.m_explosionPrefab = explosion;
		return go.transform;
	}

	/// <summary>
	/// The controller carries one player input of its own. Seat replaces it when a test needs named
	/// axes.
	/// </summary>
	protected static Game Controller()
	{
		GameObject go = new GameObject("Game Controller");
		go.AddComponent<NetworkView>();
		Game controller = go.AddComponent<Game>();
		controller.m_playerInputs = new[] { go.AddComponent<scriptPlayerInput>() };
		Transform explosion = Asset<Blast>("Explosion");
		// A camera a seat, its follower's masters an empty list as the scene saves it.
		Transform[] cameras = Enumerable.Range(0, 4).Select(i => new GameObject("Camera" + i, typeof(Camera), typeof(scriptCameraLightManager), typeof(scriptXYFollower)).transform).ToArray();
		foreach (Transform camera in cameras)
		{
			camera.GetComponent<scriptXYFollower>().m_masters = new Transform[0];
			camera.GetComponent<scriptXYFollower>().m_z = -1100.0f;
		}
		// The ship, the level item prefabs and the projectiles are created inside the
		// EngineHost.Assets() scope and kept as prefabs on the controller.
		using (EngineHost.Assets())
		{
			controller.m_rocketShipPrefab = SceneBuilder.Ship(Vector3.zero).transform;
			scriptLevelItemPrefabs prefabs = new GameObject("Prefabs").AddComponent<scriptLevelItemPrefabs>();
			// There are 16 physics prefabs (types 0–15) and 22 projectile prefabs (types 0–21),
			// one for each type value, in index order.
			prefabs.m_physicsObjectPrefabs = Enumerable.Range(0, 16).Select(t => PhysicsPrefab(t, explosion)).ToArray();
			prefabs.m_polygonPrefab = new GameObject("Polygon").AddComponent<scriptEditorPolygon>().transform;
			prefabs.m_polygonVertexPrefab = new GameObject("Vertex").AddComponent<scriptEditorPolygonVertex>().transform;
			prefabs.m_cameras = cameras;
			controller.m_levelItemPrefabs = prefabs.transform;
			controller.m_projectilePrefabs = Enumerable.Range(0, 22).Select(t => ProjectilePrefab(t, explosion)).ToArray();
		}
		return controller;
	}

	// The match scene with the prefabs of a level's spawn points, base and decoration.
	protected static void LevelScene()
	{
		// Unlike Scene, this does not start a server or add the SFX manager. The level tests set
		// those up themselves.
		SceneBuilder.PolygonManager();
		scriptLevelItemPrefabs prefabs = Controller().m_levelItemPrefabs.GetComponent<scriptLevelItemPrefabs>();
		prefabs.m_spawnPointPrefabs = new[] { Asset<scriptSpawnPoint>("SpawnPoint") };
		prefabs.m_baseBasePrefab = Asset<scriptBase>("Base");
		prefabs.m_baseBaseBuildingPrefab = Asset<BoxCollider>("BaseBuilding");
		using (EngineHost.Assets())
		{
			GameObject decoration = new GameObject("Decoration", typeof(MeshFilter), typeof(MeshRenderer), typeof(scriptDecoration));
			decoration.renderer.material = new Material();
			prefabs.m_decorationPrefabs = new[] { decoration.transform };
		}
	}

	/// <summary>
	/// There are two audio source prefabs so that a test can tell single-player sounds from
	/// multiplayer ones.
	/// </summary>
	protected static Sound Sfx()
	{
		Sound sfx = new GameObject("SFX Manager").AddComponent<Sound>();
		sfx.m_prefabAudioSourceSinglePlayer = Asset<AudioSource>("Single");
		sfx.m_prefabAudioSourceMultiPlayer = Asset<AudioSource>("Multi");
		// Layer 5 marks the multiplayer prefab. The sound test checks for it once two local
		// players are set.
		sfx.m_prefabAudioSourceMultiPlayer.gameObject.layer = 5;
		// The table holds 57 one-second clips, so every SFX id used by the scripts has a clip.
		sfx.m_sfxTable = Enumerable.Range(0, 57).Select(i => new AudioClip("sfx" + i, 1.0f)).ToArray();
		return sfx;
	}

	// Starts a server unless this peer is connected and builds the scene; ships and the like come from more.
	protected static Game Scene(Action<Game> more = null)
	{
		// A peer that is already a server or client keeps that role. This lets the client
		// navigation test connect first.
		if (!Network.isServer && !Network.isClient)
		{
			Network.InitializeServer(0, 25000, false);
		}
		Game controller = null;
		EngineHost.BuildScene(() =>
		{
			SceneBuilder.PolygonManager();
			Sfx();
			controller = Controller();
			more?.Invoke(controller);
		});
		return controller;
	}

	// A ship with its network id and, unless a peer is given whose ship it is, the player flying it.
	protected static scriptRocketShip Ship(int localIndex, Vector3 position, NetworkPlayer? peer = null, int type = scriptRocketShip.TYPE_B)
	{
		scriptRocketShip ship = SceneBuilder.Ship(position);
		GameObject go = ship.gameObject;
		scriptNetworkID id = go.AddComponent<scriptNetworkID>();
		// The owner string is the given peer, or this peer when none is given.
		id.m_networkPlayerToString = (peer ?? Network.player).ToString();
		id.m_localIndex = localIndex;
		ship.m_type = type;
		// A remote ship gets a view ID from its peer and no scriptPlayer, so it is not flown by
		// local input.
		if (peer.HasValue)
		{
			ship.networkView.viewID = Network.AllocateViewID(peer.Value);
			return ship;
		}
		// A local ship is flown by a scriptPlayer with its own input, at the given local index.
		ship.m_localPlayer = go.AddComponent<scriptPlayer>();
		ship.m_localPlayer.m_localPlayerIndex = localIndex;
		ship.m_localPlayer.m_input = go.AddComponent<scriptPlayerInput>();
		return ship;
	}

	/// <summary>
	/// Makes an axis-aligned block of land centred on (x, y) through the scene's Polygon Manager,
	/// so the scene must contain one.
	/// </summary>
	protected static Ground Land(int type, float x, float y, long halfWidth, long halfHeight = 0)
	{
		// A zero or negative halfHeight gives a square. For example, Land(t, 0, -200, 80, 600)
		// spans x -80..80 and y -800..400.
		long h = halfHeight > 0 ? halfHeight : halfWidth;
		List<IntPoint> outline = new List<IntPoint> { new IntPoint(-halfWidth, -h), new IntPoint(halfWidth, -h), new IntPoint(halfWidth, h), new IntPoint(-halfWidth, h) };
		return GameObject.Find("Polygon Manager").GetComponent<scriptPolygonManager>().NewLand(outline, new Vector3(x, y, 0), type).GetComponent<Ground>();
	}

	/// <summary>
	/// Creates a physics object (kind 0) at rest, turned by rotation degrees about z. It is owned
	/// by this peer with local index -100, and the creation is sent like any other.
	/// </summary>
	protected static Item Create(int type, Vector3 position, float scale, int miscBits = 0, float rotation = 0.0f)
	{
		return Game.SendCreateObject(0, type, position, scale, Quaternion.Euler(0, 0, rotation), Vector3.zero, miscBits, true, Network.player.ToString(), -100).GetComponent<Item>();
	}

	/// <summary>
	/// Creates a projectile (kind 2) with unit scale and no rotation. The owner defaults to "0" and
	/// the local index is 0.
	/// </summary>
	protected static Shot Shoot(int type, Vector3 position, Vector3 velocity, string owner = "0")
	{
		return Game.SendCreateObject(2, type, position, 1.0f, Quaternion.identity, velocity, 0, true, owner, 0).GetComponent<Shot>();
	}

	/// <summary>
	/// Builds a collision against other's collider with the given relative velocity and one contact
	/// at other's position. Tests deliver it through SendMessage("OnCollisionEnter").
	/// </summary>
	protected static Collision Hit(Component other, Vector3 velocity, Vector3 normal = default(Vector3))
	{
		return new Collision(other.GetComponent<Collider>(), velocity, new ContactPoint(other.transform.position, normal));
	}

	/// <summary>
	/// Counts live audio sources named "SFX = id" for any listed id, so finished sounds that have
	/// already been destroyed are not counted.
	/// </summary>
	protected static int Sounds(params int[] ids)
	{
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(a => ids.Any(id => a.name == "SFX = " + id));
	}

	/// <summary>
	/// Returns the recorded RPCs of one method in the order they were sent.
	/// </summary>
	protected static Network.SentRPC[] Sent(string method)
	{
		return Network.SentRPCs.Where(s => s.Method == method).ToArray();
	}

	/// <summary>
	/// Returns live objects of type T that match the filter. Destroyed objects are no longer found.
	/// </summary>
	protected static T[] All<T>(Func<T, bool> which) where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType<T>().Where(which).ToArray();
	}
}

public class MatchTests : MatchTest
{
	/// <summary>
	/// A type A ship has 115 health, 90 fuel, mass 7.2 and explosion radius 72, and starts full on
	/// both health and fuel.
	/// </summary>
	[Fact]
	public void ShipStatsFollowItsTypeAndTheRegionRuleCutsHealth()
	{
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, Vector3.zero, null, scriptRocketShip.TYPE_A));
		Step();
		Assert.Equal(115.0f, ship.m_healthMax, 3);
		Assert.Equal(90.0f, ship.m_fuelMax, 3);
		Assert.Equal((ship.m_healthMax, ship.m_fuelMax), (ship.m_health, ship.m_fuel));
		Assert.Equal(7.2f, ship.rigidbody.mass, 3);
		Assert.Equal(72.0f, ship.m_explosionRadius, 3);

		// UpdateType(-1) steps from A to C, giving 85 health and a top speed of 950. Stepping +1
		// returns to A.
		Assert.Equal(scriptRocketShip.TYPE_C, ship.UpdateType(-1));
		Assert.Equal(85.0f, ship.m_healthMax, 3);
		Assert.Equal(950.0f, ship.GetSpeedMax(), 2);
		Assert.Equal(scriptRocketShip.TYPE_A, ship.UpdateType(1));

		// With version code "CN", UpdateModifiers cuts A's health to 86.25, which is 0.75 × 115.
		scriptNetworkManager.sm_versionCC = "CN";
		ship.UpdateModifiers();
		Assert.Equal(86.25f, ship.m_healthMax, 3);
		scriptNetworkManager.sm_versionCC = "00";
		// The zh-TW culture alone also leads to 86.25 health for type D, with 63 fuel.
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("zh-TW");
		ship.SetType(scriptRocketShip.TYPE_D);
		Assert.Equal(86.25f, ship.m_healthMax, 3);
		Assert.Equal(63.0f, ship.m_fuelMax, 3);
		// CurrentCulture stays set on the thread, so it is put back for the tests that follow.
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
	}

	/// <summary>
	/// The default type B ship is used, at the origin with no gravity.
	/// </summary>
	[Fact]
	public void ThrustBurnsFuelAndAnEmptyTankStillPushesAFifth()
	{
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, Vector3.zero));
		Step();
		// Full thrust for 0.1 s burns fuel down to 80.9 and gives 110 upward speed.
		ship.UpdateFuel(Vector3.up, 1, 1, 0.1f);
		Assert.Equal(80.9f, ship.m_fuel, 3);
		Assert.Equal(110.0f, ship.rigidbody.velocity.y, 2);

		// With camouflage active, an input of 0 still burns fuel, 2.0 over one second, down to
		// 78.9.
		ship.SpecialWeaponActivated(0, Shot.TYPE_CAMOUFLAGE, 0);
		ship.UpdateFuel(Vector3.up, 1, 0, 1.0f);
		Assert.Equal(78.9f, ship.m_fuel, 3);
		// A burn far larger than the tank empties it to zero and ends the active special. Thrust
		// to the right still reaches 220.
		ship.UpdateFuel(Vector3.right, 100, 1, 1.0f);
		Assert.Equal(0.0f, ship.m_fuel);
		Assert.Equal(-1, ship.GetSpecialWeaponActivated(0));
		Assert.Equal(220.0f, ship.rigidbody.velocity.x, 2);
		ship.IncreaseVelocity(new Vector3(-20, 0, 0));
		Assert.Equal(200.0f, ship.rigidbody.velocity.x, 2);

		// After a frame on an empty tank, the NetworkRigidbody flags read 1 | 16. The no-fuel
		// thrust and low-fuel warning sounds play, and the warning is attached to the ship.
		Step();
		Assert.Equal(1 | 16, ship.GetComponent<NetworkRigidbody>().m_flags);
		Assert.True(ship.m_sfxThrustNoFuel.isPlaying);
		Assert.False(ship.m_sfxThrust.isPlaying);
		Assert.True(ship.m_sfxWarningFuelLow.isPlaying);
		Assert.Equal(ship.transform, ship.m_sfxWarningFuelLow.transform.parent);
	}

	/// <summary>
	/// Ann is added with network player "0", the same owner as the local ship, so her label reacts
	/// to that ship's camouflage.
	/// </summary>
	[Fact]
	public void SpecialsTimeOutAndDeactivateOnEveryPeer()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		scriptMatchData.AddRemotePlayer("Ann", "", "0", 0, 0, 0, 0, 0, 0);
		scriptRemotePlayer ann = scriptMatchData.sm_playerList[0];
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, Vector3.zero));
		Step();
		Renderer look = ship.GetVisualizationGameObject().renderer;
		// The first activation returns false. Activating the same special again in the same slot
		// returns true.
		Assert.False(ship.SpecialWeaponActivated(0, Shot.TYPE_CAMOUFLAGE, 1.0f));
		Assert.True(ship.SpecialWeaponActivated(0, Shot.TYPE_CAMOUFLAGE, 1.0f));
		// Camouflage seen from others swaps the ship's material to CamoOthers and hides Ann's
		// label.
		ship.RPCGetCamouflageBy(false);
		Assert.StartsWith("CamoOthers", look.sharedMaterial.name);
		Assert.False(ann.m_labelVisibility);
		// Megathrust in slot 1 raises the top speed to 2125.
		Assert.False(ship.SpecialWeaponActivated(1, Shot.TYPE_MEGATHRUST, 5.0f));
		Assert.Equal(2125.0f, ship.m_speedMax, 1);

		// After eleven frames the one-second camouflage has ended. The material and label are
		// restored, and one deactivation RPC ("0", 0, slot 0) is sent.
		Step(11);
		Assert.Equal(-1, ship.GetSpecialWeaponActivated(0));
		Assert.StartsWith("Ship", look.sharedMaterial.name);
		Assert.True(ann.m_labelVisibility);
		Assert.Equal(new object[] { "0", 0, 0 }, Sent("RPCSpecialWeaponDeactivated").Single().Args);

		// Once warp takes slot 0, megathrust no longer holds any slot. Warp seen by its own peer
		// uses the WarpMine material.
		ship.SpecialWeaponActivated(0, Shot.TYPE_WARP, 0);
		Assert.Equal(-1, ship.GetSpecialWeaponSlot(Shot.TYPE_MEGATHRUST));
		ship.RPCGetWarpBy(true);
		Assert.StartsWith("WarpMine", look.sharedMaterial.name);
		// Sending the deactivation directly clears the slot and restores the ship material.
		Game.SendSpecialWeaponDeactivated(0, 0);
		Assert.Equal(-1, ship.GetSpecialWeaponActivated(0));
		Assert.StartsWith("Ship", look.sharedMaterial.name);
	}

	/// <summary>
	/// The base sits at the origin under the ship, so stepping frames brings the ship onto it.
	/// </summary>
	[Fact]
	public void LandingOnABaseRefuelsRepairsAndUprightsTheShip()
	{
		scriptRocketShip ship = null;
		scriptBase pad = null;
		Scene(c =>
		{
			ship = Ship(0, Vector3.zero);
			pad = Make<scriptBase>("Base");
			pad.tag = "Base";
			pad.gameObject.AddComponent<BoxCollider>();
		});
		Step();
		// The ship starts damaged, nearly dry, with a gun held and tilted 30 degrees, so landing
		// has something to refuel, repair, release and straighten.
		ship.m_health = 20;
		ship.m_fuel = 5;
		ship.m_gunButtonDown1 = 0;
		ship.transform.eulerAngles = new Vector3(0, 0, 30);
		ship.SpecialWeaponActivated(0, Shot.TYPE_HEAL, 0);
		// After 22 frames the ship is landed on this base. The heal special and the held gun are
		// cleared, the ship is upright and repair has begun.
		Step(22);
		Assert.True(ship.m_landed);
		Assert.Equal(pad.transform, ship.m_landedBase);
		Assert.Equal(-1, ship.GetSpecialWeaponActivated(0));
		Assert.Equal(-1, ship.m_gunButtonDown1);
		Assert.Equal(0.0f, ship.transform.eulerAngles.z, 2);
		Assert.InRange(ship.m_health, 20.5f, 25.0f);
		Assert.Equal(1, Sounds(Sound.SFX_DOCK));
		Assert.True(ship.m_sfxHeal.isPlaying);

		// After a hundred more frames health and fuel are full, and any thrust lifts the ship off
		// again.
		Step(100);
		Assert.Equal((ship.m_healthMax, ship.m_fuelMax), (ship.m_health, ship.m_fuel));
		ship.UpdateFuel(Vector3.up, 1, 1, 0.1f);
		Assert.False(ship.m_landed);
	}

	/// <summary>
	/// All targets sit far from the ship at y 5000, so only the hand-delivered collisions below
	/// reach it.
	/// </summary>
	[Fact]
	public void CollisionsHurtTheShipByLandAndObjectType()
	{
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, Vector3.zero));
		Step();
		Ground grass = Land(Ground.TYPE_GRASS, 0, 5000, 100);
		Ground lava = Land(Ground.TYPE_LAVA, 1000, 5000, 100);
		Ground water = Land(Ground.TYPE_WATER, 2000, 5000, 100);
		Item rock = Create(Item.TYPE_ROCK_UNBREAKABLE, new Vector3(3000, 5000, 0), 50);
		Item balloon = Create(Item.TYPE_BALLOON, new Vector3(4000, 5000, 0), 20);
		Item star = Create(Item.TYPE_STAR, new Vector3(5000, 5000, 0), 100);
		GameObject heal = Make("Heal");
		heal.tag = "Heal";
		heal.AddComponent<BoxCollider>();
		Step();
		// Sends a collision along x at the given speed and returns the health that follows.
		Func<Component, float, float> hit = (other, speed) =>
		{
			ship.SendMessage("OnCollisionEnter", Hit(other, new Vector3(speed, 0, 0)));
			return ship.m_health;
		};
		// Grass does no harm at 150 but takes 0.5 at 300.
		Assert.Equal(100.0f, hit(grass, 150), 3);
		Assert.Equal(99.5f, hit(grass, 300), 3);
		// Lava takes 10 even at speed 10. Water does no harm but cuts the top speed to 850 × 0.65.
		Assert.Equal(89.5f, hit(lava, 10), 3);
		Assert.Equal(89.5f, hit(water, 500), 3);
		Assert.Equal(850.0f * 0.65f, ship.GetSpeedMax(), 2);
		// A rock at 145 takes 1. A balloon does no harm even at 1000. A Heal-tagged collider
		// restores 0.4.
		Assert.Equal(88.5f, hit(rock, 145), 3);
		Assert.Equal(88.5f, hit(balloon, 1000), 3);
		Assert.Equal(88.9f, hit(heal.transform, 1000), 3);

		// While megathrust is active, a grass hit at 1000 does no harm.
		ship.SpecialWeaponActivated(0, Shot.TYPE_MEGATHRUST, 10);
		Assert.Equal(88.9f, hit(grass, 1000), 3);
		// After one frame megathrust no longer holds a slot and health is unchanged.
		Step();
		Assert.Equal(-1, ship.GetSpecialWeaponSlot(Shot.TYPE_MEGATHRUST));
		Assert.Equal(88.9f, ship.m_health, 3);

		// Touching a star destroys the ship by the next frame.
		hit(star, 0);
		Step();
		Assert.True(ship == null);
	}

	/// <summary>
	/// Ann is this peer's player ("0") and Bob is player "1", so kills and deaths are scored for
	/// each of them.
	/// </summary>
	[Fact]
	public void DeathScoresTheKillOrTheSuicideAndTheShipExplodes()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		scriptMatchData.AddRemotePlayer("Ann", "", "0", 0, 0, 0, 0, 0, 0);
		scriptMatchData.AddRemotePlayer("Bob", "", "1", 0, 0, 0, 0, 0, 0);
		scriptRemotePlayer ann = scriptMatchData.sm_playerList[0];
		scriptRemotePlayer bob = scriptMatchData.sm_playerList[1];
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, Vector3.zero));
		Step();
		// An explosion owned by "1" at the ship counts as Bob's kill: Ann gets a death and is
		// marked killed by Bob, and Bob gets a kill and a point.
		Game.SendExplosion("1", 0, 0, 0, 200, false, Shot.TYPE_ROCKETSHIP_SUICIDE);
		Step();
		Assert.True(ship == null);
		Assert.Empty(scriptRocketShip.sm_instances);
		Assert.Equal((1, 0, 0, bob.GetColorCodedName()), (ann.m_deaths, ann.m_suicides, ann.m_score, ann.m_lastKilledByWithColor));
		Assert.Equal((1, 1), (bob.m_kills, bob.m_score));
		Assert.Equal(new object[] { "0", 0, "1", 0 }, Sent("RPCMyDeath").Single().Args);
		// The dead ship broadcasts its own explosion at its position with size 60, flag 1 and
		// TYPE_ROCKETSHIP_DEATH. Its player explosion appears at z -10.
		Assert.Equal(new object[] { "0", 0, 0.0f, 0.0f, 60.0f, 1, Shot.TYPE_ROCKETSHIP_DEATH }, Sent("RPCExplosion").Last().Args);
		Assert.Equal(-10.0f, All<MeshRenderer>(b => b.name == "ExplosionPlayer(Clone)").Single().transform.position.z);

		// A new local ship is placed at x 500, 850 units from the next explosion's centre.
		EngineHost.BuildScene(() => ship = Ship(0, new Vector3(500, 0, 0)));
		Step();
		// With suicide pressed and zero health, the death counts as a suicide. Ann loses a point
		// and is marked killed by herself, while Bob's kills stay at 1.
		Game.SendExplosion("1", 0, 1350, 0, 100, false, Shot.TYPE_BIG_ROCKET);
		ship.m_suicidePressed = true;
		ship.m_health = 0;
		Step();
		Assert.True(ship == null);
		Assert.Equal((1, 1, -1, ann.GetColorCodedName()), (ann.m_deaths, ann.m_suicides, ann.m_score, ann.m_lastKilledByWithColor));
		Assert.Equal(1, bob.m_kills);
		// A suicide explosion has size 120, twice the 60 of an ordinary death. Its mesh appears at
		// z +10.
		Assert.Equal(new object[] { "0", 0, 500.0f, 0.0f, 120.0f, 1, Shot.TYPE_ROCKETSHIP_SUICIDE }, Sent("RPCExplosion").Last().Args);
		Assert.Equal(10.0f, All<MeshRenderer>(b => b.name == "ExplosionSuicide(Clone)").Single().transform.position.z);
	}

	/// <summary>
	/// The owner's flame and a copy delivered from the peer run side by side, to compare their
	/// scale animation and how each one ends.
	/// </summary>
	[Fact]
	public void ProjectileAnimatesItsScaleAndOnlyTheOwnerBroadcastsItsEnd()
	{
		Network.InitializeServer(0, 25000, false);
		NetworkPlayer peer = Network.AddRemotePeer();
		Game controller = Scene();
		Step();
		// Shortening the prefab's lifetime to 1.0 makes the flame end within the frames stepped
		// here.
		controller.m_projectilePrefabs[Shot.TYPE_FLAMER].GetComponent<Shot>().m_lifeTimeS = 1.0f;
		Shot flame = Shoot(Shot.TYPE_FLAMER, Vector3.zero, Vector3.zero);
		Network.DeliverRPC(controller.networkView, "RPCCreateObject", 2, Shot.TYPE_FLAMER, new Vector3(500, 0, 0), 1.0f, Quaternion.identity, Vector3.zero, 0, Network.AllocateViewID(peer), "1", 0);
		Shot copy = All<Shot>(b => !b.networkView.isMine).Single();
		Step();
		// The scale reads 0.6, then 0.8 two frames later, then 0.5 on both the flame and its copy.
		Assert.Equal(0.6f, flame.transform.localScale.x, 3);
		Step(2);
		Assert.Equal(0.8f, flame.transform.localScale.x, 3);
		Step(5);
		Assert.Equal(0.5f, flame.transform.localScale.x, 3);
		Assert.Equal(0.5f, copy.transform.localScale.x, 3);
		// The owner's flame is gone after eleven frames, while the copy lasts longer before being
		// removed.
		Step(3);
		Assert.True(flame == null);
		Assert.False(copy == null);
		Step(11);
		Assert.True(copy == null);
		// Both ends leave a Blast, but only one RPCExplosion is sent, from the owner.
		Assert.Equal(Shot.TYPE_FLAMER, Sent("RPCExplosion").Single().Args[6]);
		Assert.Equal(2, All<Blast>(b => true).Length);
	}

	/// <summary>
	/// The water block spans ±300 around the origin, so both shots start inside it.
	/// </summary>
	[Fact]
	public void ProjectileSpeedIsCappedAndWaterSlowsItAndPutsOutFire()
	{
		Scene();
		Step();
		Land(Ground.TYPE_WATER, 0, 0, 300);
		// The rocket is launched at 1000 but is capped to 400 after the first frame.
		Shot rocket = Shoot(Shot.TYPE_BIG_ROCKET, new Vector3(-100, 0, 0), new Vector3(1000, 0, 0));
		Shot flame = Shoot(Shot.TYPE_FLAMER, new Vector3(100, 0, 0), Vector3.zero);
		Step();
		// The flame dies in the water without an explosion.
		Assert.Equal(400.0f, rocket.rigidbody.velocity.x, 2);
		Assert.True(flame == null);
		Assert.Empty(All<Blast>(b => true));
		// In water the rocket slows to 350, then to 260 three frames later.
		Step();
		Assert.Equal(350.0f, rocket.rigidbody.velocity.x, 2);
		Step(3);
		Assert.Equal(260.0f, rocket.rigidbody.velocity.x, 2);
	}

	/// <summary>
	/// The owner is closest to the seeker's upward aim and the warped ship is nearer than the third
	/// ship, but both are skipped, leaving the ship at (600, 300).
	/// </summary>
	[Fact]
	public void SeekerTurnsToTheShipNearestItsAimSkippingItsOwnerAndWarpedShips()
	{
		scriptRocketShip owner = null;
		scriptRocketShip warped = null;
		Scene(c =>
		{
			owner = Ship(0, new Vector3(-50, 400, 0));
			warped = Ship(0, new Vector3(-300, 300, 0));
			Ship(0, new Vector3(600, 300, 0));
		});
		Step();
		// Warp is activated so that this ship is excluded from seeking.
		warped.SpecialWeaponActivated(0, Shot.TYPE_WARP, 0);
		Shot seeker = Shoot(Shot.TYPE_SEEKER_MISSILE, Vector3.zero, Vector3.zero);
		seeker.m_owner = owner.transform;
		Step();
		// After a frame the seeker has turned right to between 333 and 337 degrees, while its
		// velocity is still (0, 200, 0).
		Assert.InRange(seeker.transform.eulerAngles.z, 333.0f, 337.0f);
		Assert.Equal(new Vector3(0, 200, 0), seeker.rigidbody.velocity);
	}

	/// <summary>
	/// The reflector block spans x 100..300, directly in the ball's path from the origin.
	/// </summary>
	[Fact]
	public void ProjectileBouncesBackOffReflectorLand()
	{
		Scene();
		Step();
		Land(Ground.TYPE_REFLECTOR, 200, 0, 100);
		Shot ball = Shoot(Shot.TYPE_MACHINE_GUN, Vector3.zero, new Vector3(300, 0, 0));
		Step(5);
		Assert.False(ball == null);
		// Five frames later the ball is back left of x 95 at the same speed of 300, moving mostly
		// backward (-vx ≥ |vy|), and one ricochet sound has played.
		Assert.True(ball.transform.position.x < 95);
		Vector3 velocity = ball.rigidbody.velocity;
		Assert.Equal(300.0f, velocity.magnitude, 2);
		Assert.True(-velocity.x >= Mathf.Abs(velocity.y) - 0.01f);
		Assert.Equal(1, Sounds(Sound.SFX_RICOCHET_1, Sound.SFX_RICOCHET_2, Sound.SFX_RICOCHET_3));
	}

	/// <summary>
	/// The bomb is placed well above the ground so that only the hand-delivered hit sets it off.
	/// </summary>
	[Fact]
	public void ClusterBombBreaksIntoFragmentsMadeOnEveryPeer()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		Scene();
		Step();
		Ground ground = Land(Ground.TYPE_STONE, 0, -3000, 100);
		Shot bomb = Shoot(Shot.TYPE_CLUSTER_BOMB, Vector3.zero, new Vector3(0, -200, 0));
		Step();
		// The hit carries an upward contact normal, which the fragments' upward spread is checked
		// against.
		bomb.SendMessage("OnCollisionEnter", Hit(ground, new Vector3(0, -200, 0), Vector3.up));
		Step();
		Assert.True(bomb == null);
		Shot[] fragments = All<Shot>(b => b.m_type == Shot.TYPE_CLUSTER_BOMB_FRAGMENT);
		// Four or five fragments appear, and each one is announced with owner "0" and index 0.
		Assert.InRange(fragments.Length, 4, 5);
		Assert.Equal(fragments.Length, Sent("RPCCreateObject").Count(s => (int)s.Args[1] == 91 && (string)s.Args[8] == "0" && (int)s.Args[9] == 0));
		foreach (Shot fragment in fragments)
		{
			Vector3 velocity = fragment.rigidbody.velocity;
			Assert.InRange(velocity.magnitude, 41.9f, 78.1f);
			// Each fragment moves at 41.9–78.1, steeply upward (vy > 3.7 |vx|), and starts within
			// 50 of the origin.
			Assert.True(velocity.y > Mathf.Abs(velocity.x) * 3.7f);
			Assert.InRange(fragment.transform.position.magnitude, 0.0f, 50.0f);
			Assert.Equal(("0", 0), (fragment.GetComponent<scriptNetworkID>().m_networkPlayerToString, fragment.GetComponent<scriptNetworkID>().m_localIndex));
		}
	}

	/// <summary>
	/// Each shot is placed 1000 further along x, so shots never touch except through the hits
	/// delivered by hand.
	/// </summary>
	[Fact]
	public void ProjectileCollisionRulesDecideWhatSetsItOff()
	{
		scriptRocketShip me = null;
		Scene(c => me = Ship(0, new Vector3(0, -5000, 0)));
		Step();
		int x = 0;
		Func<int, string, Shot> shoot = (type, owner) => Shoot(type, new Vector3(x += 1000, 0, 0), Vector3.zero, owner);
		// Delivers a hit from other, steps a frame, and reports whether the bullet is still alive.
		Func<Shot, Component, bool> survives = (bullet, other) =>
		{
			bullet.SendMessage("OnCollisionEnter", Hit(other, Vector3.zero));
			Step();
			return bullet != null;
		};
		Shot mine = shoot(Shot.TYPE_MACHINE_GUN, "0");
		Shot mine2 = shoot(Shot.TYPE_MACHINE_GUN, "0");
		Shot mine3 = shoot(Shot.TYPE_MACHINE_GUN, "0");
		Shot enemy = shoot(Shot.TYPE_MACHINE_GUN, "1");
		Shot impulse = shoot(Shot.TYPE_IMPULSE, "0");
		Shot impulse2 = shoot(Shot.TYPE_IMPULSE, "0");
		Shot careful = shoot(Shot.TYPE_MACHINE_GUN, "0");
		Shot own = shoot(Shot.TYPE_MACHINE_GUN, "0");
		Shot quiet = shoot(Shot.TYPE_MACHINE_GUN, "1");
		Shot shot = shoot(Shot.TYPE_MACHINE_GUN, "0");
		careful.m_ignoreCollisionWithMyOwnBullets = false;
		quiet.m_makeOtherBulletsExplode = false;
		// A bullet hitting its owner's ship survives the first time, and so does a hit from
		// another own bullet.
		Assert.True(survives(mine, me));
		Assert.True(survives(mine, mine2));
		// A second hit on the owner's ship sets it off, and an enemy bullet sets off mine3.
		Assert.False(survives(mine, me));
		Assert.False(survives(mine3, enemy));
		// Impulse shots ignore each other, but an impulse shot goes off against a machine-gun
		// bullet.
		Assert.True(survives(impulse, impulse2));
		Assert.False(survives(impulse, mine2));
		// Clearing m_ignoreCollisionWithMyOwnBullets is not enough on its own. Own bullets set
		// each other off only once sm_ownBulletsCollideWithEachOthers is true.
		Assert.True(survives(careful, own));
		scriptMatchData.sm_ownBulletsCollideWithEachOthers = true;
		Assert.False(survives(careful, own));
		// An enemy bullet with m_makeOtherBulletsExplode cleared leaves this shot alive.
		Assert.True(survives(shot, quiet));
		GameObject heal = Make("Heal");
		heal.tag = "Heal";
		heal.AddComponent<BoxCollider>();
		// Heal colliders and gravity fields leave bullets alive, while a breakable rock sets them
		// off.
		Assert.True(survives(shot, heal.transform));
		Assert.True(survives(shot, Create(Item.TYPE_GRAVITY_FIELD, new Vector3(0, 3000, 0), 50)));
		Assert.False(survives(shot, Create(Item.TYPE_ROCK_BREAKABLE, new Vector3(0, 4000, 0), 50)));
	}

	/// <summary>
	/// The first argument picks the kind (0 is a physics object, 2 is a projectile). The eighth
	/// argument decides whether a view ID is allocated.
	/// </summary>
	[Fact]
	public void CreateObjectMakesEachKindHereAndTellsTheOtherPeers()
	{
		Network.InitializeServer(0, 25000, false);
		NetworkPlayer peer = Network.AddRemotePeer();
		Game controller = Scene();
		Step();
		int bits = Item.MISC_BITS_IS_STATIC;
		// The rock takes scale 50 as a uniform local scale and keeps the position, velocity,
		// 30-degree rotation, owner and index it was given.
		Transform rock = Game.SendCreateObject(0, Item.TYPE_ROCK_BREAKABLE, new Vector3(100, 200, 0), 50, Quaternion.Euler(0, 0, 30), new Vector3(5, 0, 0), bits, true, "0", -100);
		Assert.Equal(("PhysicsObject", 50.0f), (rock.tag, rock.GetComponent<Item>().m_scale));
		Assert.Equal((new Vector3(100, 200, 0), new Vector3(50, 50, 50), new Vector3(5, 0, 0)), (rock.position, rock.localScale, rock.rigidbody.velocity));
		Assert.Equal(30.0f, rock.eulerAngles.z, 3);
		Assert.Equal(("0", -100), (rock.GetComponent<scriptNetworkID>().m_networkPlayerToString, rock.GetComponent<scriptNetworkID>().m_localIndex));

		// Type 94 with kind 2 becomes a TYPE_TURRET_ROCKET with scale 2, owner "1" and index 3.
		Transform rocket = Game.SendCreateObject(2, 94, new Vector3(7, 8, 0), 2, Quaternion.identity, new Vector3(0, 9, 0), 0, false, "1", 3);
		Assert.Equal(Shot.TYPE_TURRET_ROCKET, rocket.GetComponent<Shot>().m_type);
		Assert.Equal((new Vector3(2, 2, 2), new Vector3(0, 9, 0)), (rocket.localScale, rocket.rigidbody.velocity));
		Assert.Equal(("1", 3), (rocket.GetComponent<scriptNetworkID>().m_networkPlayerToString, rocket.GetComponent<scriptNetworkID>().m_localIndex));
		// Both creations are sent to Others. The rock's RPC carries its view ID, while the
		// rocket's, made with false, carries an unassigned ID.
		Network.SentRPC[] sent = Sent("RPCCreateObject");
		Assert.All(sent, s => Assert.Equal(RPCMode.Others, s.Mode));
		Assert.Equal(rock.networkView.viewID, sent[0].Args[7]);
		Assert.Equal(NetworkViewID.unassigned, sent[1].Args[7]);
		Assert.Equal(new object[] { 2, 94, new Vector3(7, 8, 0), 2.0f }, sent[1].Args.Take(4));

		// A creation delivered from the peer builds a balloon that this peer does not own and
		// sends no new RPC.
		Network.DeliverRPC(controller.networkView, "RPCCreateObject", 0, Item.TYPE_BALLOON, new Vector3(0, 900, 0), 20.0f, Quaternion.identity, Vector3.zero, 1, Network.AllocateViewID(peer), "1", -100);
		Assert.False(All<Item>(p => p.m_type == Item.TYPE_BALLOON).Single().networkView.isMine);
		Assert.Equal(2, Sent("RPCCreateObject").Length);
	}

	/// <summary>
	/// This peer's ship is at (0, 50) and the peer's ship at (0, 100), so an explosion at the
	/// origin can reach both.
	/// </summary>
	[Fact]
	public void ExplosionReachesShipsProjectilesPhysicsObjectsAndLandAndHurtsOnlyTheOwnersShipCreditingTheHitter()
	{
		Network.InitializeServer(0, 25000, false);
		NetworkPlayer peer = Network.AddRemotePeer();
		scriptRocketShip ship = null;
		scriptRocketShip other = null;
		Scene(c =>
		{
			ship = Ship(0, new Vector3(0, 50, 0));
			other = Ship(0, new Vector3(0, 100, 0), peer);
		});
		Step();
		// The grass block spans y -250..-50, within reach of a size-100 blast at the origin.
		Ground land = Land(Ground.TYPE_GRASS, 0, -150, 100);
		Shot bullet = Shoot(Shot.TYPE_MACHINE_GUN, new Vector3(60, 0, 0), Vector3.zero);
		Item rock = Create(Item.TYPE_ROCK_BREAKABLE, new Vector3(-60, 0, 0), 100);
		Step();
		// The land's area is recorded to show which explosions cut the land.
		double area = Clipper.Area(land.m_polygons[0]);

		// A machine-gun blast owned by "1" takes 21 from this peer's ship and credits the hit to
		// "1". The rock drops to 173, and the peer's ship keeps 100.
		Game.SendExplosion("1", 0, 0, 0, 100, false, Shot.TYPE_MACHINE_GUN);
		Assert.Equal(79.0f, ship.m_health, 3);
		Assert.Equal(173.0f, rock.m_health, 3);
		Assert.Equal(("1", 0, 100.0f), (ship.m_lastHitByPlayer, ship.m_lastHitByPlayerIndex, other.m_health));
		// This blast pushes nothing and leaves the land untouched.
		Assert.Equal(Vector3.zero, ship.rigidbody.velocity + bullet.rigidbody.velocity + rock.rigidbody.velocity);
		Step();
		Assert.Equal(area, Clipper.Area(land.m_polygons[0]));

		// The big-rocket blast with the flag set takes 35 more from the ship and 45 more from the
		// rock. It pushes each body outward from the centre and cuts the land.
		Game.SendExplosion(0, 0, 0, 100, true, Shot.TYPE_BIG_ROCKET);
		Assert.Equal(44.0f, ship.m_health, 3);
		Assert.Equal(128.0f, rock.m_health, 3);
		Assert.Equal(14.0f, ship.rigidbody.velocity.y, 2);
		Assert.Equal(9.0f, bullet.rigidbody.velocity.x, 2);
		Assert.Equal(-18.0f, rock.rigidbody.velocity.x, 2);
		Step();
		// Two big-explosion sounds are live after this blast, and the impulse blast adds one
		// impulse sound.
		Assert.True(Clipper.Area(land.m_polygons[0]) < area);
		Assert.Equal(2, Sounds(Sound.SFX_EXPLOSION_BIG_1, Sound.SFX_EXPLOSION_BIG_2, Sound.SFX_EXPLOSION_BIG_3));
		Game.SendExplosion(0, 0, 0, 100, false, Shot.TYPE_IMPULSE);
		Assert.Equal(1, Sounds(Sound.SFX_IMPULSE_EXPLOSION_1, Sound.SFX_IMPULSE_EXPLOSION_2, Sound.SFX_IMPULSE_EXPLOSION_3));

		// The ship is moved back to (0, 50) so the next blasts hit it at the same distance as
		// before.
		float before = ship.m_health;
		ship.transform.position = new Vector3(0, 50, 0);
		ship.SpecialWeaponActivated(0, Shot.TYPE_MEGATHRUST, 10);
		Game.SendExplosion("1", 0, 0, 0, 100, false, Shot.TYPE_MACHINE_GUN);
		Game.SendExplosion("0", 0, 0, 0, 100, false, Shot.TYPE_MEGATHRUST);
		// Under megathrust the 21-point blast takes only a quarter (5.25), and the ship's own
		// megathrust blast takes nothing.
		Assert.Equal(before - 21 * 0.25f, ship.m_health, 3);
		Game.SendSpecialWeaponDeactivated(0, 0);
		before = ship.m_health;
		// The electrifier at 250 units takes 250 × 0.05 = 12.5. At 600 units it takes nothing.
		ship.DoDamageElectrifier("1", 0, ship.transform.position + new Vector3(250, 0, 0));
		ship.DoDamageElectrifier("1", 0, ship.transform.position + new Vector3(600, 0, 0));
		Assert.Equal(before - 250 * 0.05f, ship.m_health, 3);
		// After 31 frames the last-hit credit falls back to this peer, "0" and index 0.
		Step(31);
		Assert.Equal(("0", 0), (ship.m_lastHitByPlayer, ship.m_lastHitByPlayerIndex));
	}

	/// <summary>
	/// Adds spawn points at the given places and makes the single seat input, with named axes that
	/// Input.SetAxis can drive.
	/// </summary>
	private static scriptPlayerInput Seat(Game controller, params Vector3[] spawnPoints)
	{
		foreach (Vector3 at in spawnPoints)
		{
			Make<scriptSpawnPoint>("SpawnPoint").transform.position = at;
		}
		scriptPlayerInput input = Make<scriptPlayerInput>("Input");
		input.AxisThrusting = "Thrust";
		input.AxisTurning = "Turn";
		input.AxisShooting1 = "Fire";
		// Replacing the controller's inputs makes this the only local seat.
		controller.m_playerInputs = new[] { input };
		return input;
	}

	[Fact]
	public void SeatsShipAppearsAtItsSpawnPointAndFliesAndFiresByItsInput()
	{
		Network.InitializeServer(0, 25000, false);
		NetworkPlayer peer = Network.AddRemotePeer();
		// Spawn point ID 1 picks the second spawn point, (500, 0), and the profile picks ship type
		// C.
		scriptWaitScreenManager.sm_spawnPointID = 1;
		scriptPlayerProfiles.sm_currentRocketShipType[0] = scriptRocketShip.TYPE_C;
		Game controller = Scene(c => Seat(c, new Vector3(-500, 0, 0), new Vector3(500, 0, 0)));
		Step();
		scriptRocketShip ship = All<scriptRocketShip>(s => true).Single();
		Assert.Equal((new Vector3(500, 0, 0), scriptRocketShip.TYPE_C, 0), (ship.transform.position, ship.m_type, ship.m_localPlayer.m_localPlayerIndex));
		Assert.Equal(new object[] { scriptNetworkID.TYPE_ROCKETSHIP, scriptRocketShip.TYPE_C }, Sent("RPCCreateObject").Single().Args.Take(2));
		// A ship created by the peer gets no scriptPlayer, so local input never flies it.
		Network.DeliverRPC(controller.networkView, "RPCCreateObject", 1, scriptRocketShip.TYPE_A, Vector3.zero, 1.0f, Quaternion.identity, Vector3.zero, 0, Network.AllocateViewID(peer), "1", 0);
		Assert.Null(All<scriptRocketShip>(s => s.m_type == scriptRocketShip.TYPE_A).Single().GetComponent<scriptPlayer>());

		// Holding thrust, turn and fire for one frame should turn the ship to 342.75 (360 - 3.45 ×
		// 5), move it upward faster than 100 and burn fuel. It also fires one big rocket that the
		// ship owns.
		UnityEngine.Input.SetAxis("Thrust", 1);
		UnityEngine.Input.SetAxis("Turn", 1);
		UnityEngine.Input.SetAxis("Fire", 1);
		Step();
		Assert.Equal(360 - 3.45f * 5, ship.transform.eulerAngles.z, 2);
		Assert.True(ship.rigidbody.velocity.y > 100 && ship.m_fuel < ship.m_fuelMax);
		Shot shot = All<Shot>(b => true).Single();
		Assert.Equal((Shot.TYPE_BIG_ROCKET, ship.transform, 1, ship.m_gunButtonDown1), (shot.m_type, shot.m_owner, scriptPlayerProfiles.sm_matchGunFired[0, 1], 1));
		// Pushing the gun past its overheat limit stops firing, so the fired count stays at 1 over
		// five frames.
		ship.m_gunOverheat1 = ship.m_gunOverheatMax1 + 1;
		Step(5);
		Assert.Equal(1, scriptPlayerProfiles.sm_matchGunFired[0, 1]);
	}

	/// <summary>
	/// Profile 0 is the one the screen edits, and the next match reads it.
	/// </summary>
	[Fact]
	public void ShipAndGunsChosenOnTheProfilesScreenAreTheSeatsInItsNextMatch()
	{
		scriptPlayerProfiles.sm_selectedPlayerProfile[0] = 0;
		scriptProfilesManager profiles = SceneBuilder.Profiles();
		Step();
		// Two ship steps reach CUTTLEFISH, one gun 1 step reaches RUBBER BALL, and three gun 2
		// steps reach FLAMER.
		Click<scriptProfilesButtons>(profiles, scriptProfilesButtons.BUTTON_SHIP_NEXT);
		Click<scriptProfilesButtons>(profiles, scriptProfilesButtons.BUTTON_SHIP_NEXT);
		profiles.m_gun1Selector.SendMessage("OnButtonNext");
		for (int i = 0; i < 3; i++)
		{
			profiles.m_gun2Selector.SendMessage("OnButtonNext");
		}
		Assert.Equal(("CUTTLEFISH", "RUBBER BALL", "FLAMER"), (profiles.m_labelShipTitle.text, profiles.m_gun1Selector.m_label.text, profiles.m_gun2Selector.m_label.text));

		// The loaded match has a seat whose second fire axis is Fire2.
		EngineHost.SetLevelLoader(name => Scene(c => Seat(c, Vector3.zero).AxisShooting2 = "Fire2"));
		Application.LoadLevel("sceneInGame");
		Step(2);
		UnityEngine.Input.SetAxis("Fire", 1);
		Step();
		UnityEngine.Input.SetAxis("Fire", 0);
		UnityEngine.Input.SetAxis("Fire2", 1);
		Step(3);
		Assert.Equal(scriptRocketShip.TYPE_A, All<scriptRocketShip>(s => true).Single().m_type);
		// The match ship is type A, and each chosen gun fires exactly once.
		Assert.Equal((1, 1), (scriptPlayerProfiles.sm_matchGunFired[0, Shot.TYPE_RUBBER_BALL], scriptPlayerProfiles.sm_matchGunFired[0, Shot.TYPE_FLAMER]));
	}

	/// <summary>
	/// Two spawn points are placed: the origin and (1000, 0).
	/// </summary>
	[Fact]
	public void DeadShipComesBackAtAFreeSpawnPointAfterTheDelay()
	{
		scriptPlayerInput input = null;
		Scene(c => input = Seat(c, Vector3.zero, new Vector3(1000, 0, 0)));
		Step();
		// Holding the seat's suicide button for two frames destroys the local ship.
		UnityEngine.Input.SetKey(input.m_gamepadButtonMap["buttonSuicide"], true);
		Step(2);
		UnityEngine.Input.SetKey(input.m_gamepadButtonMap["buttonSuicide"], false);
		Assert.Empty(scriptRocketShip.sm_instances);
		// A remote ship placed at the origin takes the first spawn point.
		EngineHost.BuildScene(() => Ship(0, Vector3.zero, Network.AddRemotePeer()));
		Step(25);
		Assert.Single(scriptRocketShip.sm_instances);
		Step(10);
		// After the delay, the local ship comes back at (1000, 0), the free spawn point.
		Assert.Equal(new Vector3(1000, 0, 0), scriptRocketShip.sm_instances.Last().position);
	}

	/// <summary>
	/// Each load builds two seats, with spawn points at x 500 and -500. Spawn point ID 0 puts seat
	/// 0 at x 500.
	/// </summary>
	[Fact]
	public void SeatsCamerasShareTheScreenFollowTheirShipsWhereTheLevelScrollsAndTheLevelsGravityPullsThem()
	{
		scriptWaitScreenManager.sm_spawnPointID = 0;
		scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
		Game controller = null;
		EngineHost.SetLevelLoader(name => controller = Scene(c => c.m_playerInputs = new[] { Seat(c, new Vector3(500, 0, 0), new Vector3(-500, 0, 0)), Seat(c) }));
		foreach (int seats in new[] { 1, 2 })
		{
			scriptPlayTypeSelectionManager.sm_localPlayerCount = seats;
			// With two seats the level scrolls only in x and has gravity 40. With one seat it
			// scrolls only in y and has gravity -20.
			scriptMatchData.sm_levelData[0] = seats == 2 ? "cam;100;200;1000;scr;1;0;gra;40;" : "cam;100;200;1000;scr;0;1;gra;-20;";
			Application.LoadLevel("sceneInGame");
			Step(4);
			Transform[] cameras = controller.m_levelItemPrefabs.GetComponent<scriptLevelItemPrefabs>().m_cameras;
			Transform ship = cameras[0].GetComponent<scriptCameraLightManager>().m_myRocketShip;
			// Camera 0 follows the ship only along the scrolling axis. The other coordinate stays
			// at the level's camera value (100 or 200), and z stays at -1100.
			Assert.Equal(seats == 2 ? new Vector3(500, 200, -1100) : new Vector3(100, ship.position.y, -1100), cameras[0].position);
			// Gravity 40 pulls the ship to negative y, and gravity -20 pulls it to positive y.
			Assert.Equal(seats == 2 ? -1 : 1, Math.Sign(ship.position.y));
			// With two seats each camera gets half the screen height, camera 1 is turned 180
			// degrees and the orientation locks to LandscapeLeft. Camera 2 is never enabled.
			Assert.Equal((1.0f / seats, seats == 2, false), (cameras[0].camera.rect.yMax, cameras[1].camera.enabled, cameras[2].camera.enabled));
			Assert.Equal(seats == 2 ? 180.0f : 0.0f, cameras[1].eulerAngles.z, 2);
			Assert.Equal(seats == 2 ? ScreenOrientation.LandscapeLeft : ScreenOrientation.AutoRotation, Screen.orientation);
		}
	}

	/// <summary>
	/// The seat is AI-controlled, so the navigation engine builds its grid.
	/// </summary>
	[Fact]
	public void ClientsNavigationEngineBuildsItsGridForAnAISeat()
	{
		// Connecting as a client first makes Scene leave the network role alone.
		MasterServer.AddHost(new HostData { ip = new[] { "127.0.0.1" }, port = 25000 });
		Network.Connect("127.0.0.1", 25000);
		scriptPlayTypeSelectionManager.sm_aiControlled[0] = true;
		scriptMatchData.sm_levelData[0] = "aA;0;0;0;5;4;-100;-100;100;-100;100;100;-100;100;";
		scriptNavigationEngine navigation = null;
		Scene(c => (navigation = Make<scriptNavigationEngine>("Navigation")).m_gameController = c);
		Step(30);
		Assert.Equal(scriptNavigationEngine.STATE_READY, navigation.m_state);
	}

	/// <summary>
	/// The target is the peer's ship, far away at (1500, 1500), about 2121 units from the spawn
	/// point at the origin.
	/// </summary>
	[Fact]
	public void BotTurnsToTheNearestShipClosesOnItAndFires()
	{
		Network.InitializeServer(0, 25000, false);
		NetworkPlayer peer = Network.AddRemotePeer();
		scriptPlayTypeSelectionManager.sm_aiControlled[0] = true;
		scriptRocketShip target = null;
		Scene(c =>
		{
			Make<scriptNavigationEngine>("Navigation").m_gameController = c;
			Make<scriptSpawnPoint>("SpawnPoint");
			target = Ship(0, new Vector3(1500, 1500, 0), peer);
		});
		Step(30);
		Transform bot = scriptRocketShip.sm_instances.Single(t => t != target.transform);
		// After 30 frames the bot is within 1500 of the target and has fired a bullet at local
		// index 0.
		Assert.True((target.transform.position - bot.position).magnitude < 1500);
		Assert.Contains(Sent("RPCCreateObject"), s => (int)s.Args[0] == scriptNetworkID.TYPE_BULLET && (int)s.Args[9] == 0);
	}

	/// <summary>
	/// Ann is this peer ("0") and Bob is "1". A score target of 1 means a single kill ends each
	/// level.
	/// </summary>
	[Fact]
	public void ReachedScoreTargetMovesToTheNextLevelThenEndsTheMatchOnEveryPeerAndCreditsThePlayTime()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		// Three entries are listed in sm_levels.
		scriptMatchData.sm_levels = new[] { 1, 1, 0 };
		scriptMatchData.sm_scoreTarget = 1;
		scriptMatchData.sm_totalPlayTimeS = 0;
		scriptMatchData.sm_networkPlayerToString = "0";
		scriptMatchData.AddRemotePlayer("Ann", "", "0", 0, 0, 0, 0, 0, 0);
		scriptMatchData.AddRemotePlayer("Bob", "", "1", 0, 0, 0, 0, 0, 0);
		scriptRemotePlayer bob = scriptMatchData.sm_playerList[1];
		// The loader builds only the results screen. Other loads leave the scene empty, and the
		// loop builds each level's scene itself.
		EngineHost.SetLevelLoader(name => { if (name == "sceneResultsScreen") SceneBuilder.Results(); });
		for (int level = 0; level < 2; level++)
		{
			Game controller = Scene(c => Make<scriptBGMChanger>("Music"));
			Step(10);
			Assert.Equal((int)BGM.JingleMatchStart, scriptBGMManager.sm_override);
			// Bob's kill of Ann reaches the score target, and that decides the level.
			Network.DeliverRPC(controller.networkView, "RPCMyDeath", "0", 0, "1", 0);
			Step();
		}
		// The first level leads to the loading screen and the second to the results screen. Every
		// RPCLevelOver goes to All.
		Assert.Equal(new[] { "sceneLoadingScreen", "sceneResultsScreen" }, EngineHost.LoadedLevels);
		Assert.All(Sent("RPCLevelOver"), s => Assert.Equal(RPCMode.All, s.Mode));
		Step();
		// After another frame, sm_level reads 3, Bob's accumulated kills are 2, seat 0 is credited
		// 2.2 s of play, and the end jingle is queued.
		Assert.Equal((3, 2, 2.2f, (int)BGM.JingleMatchEnd), (scriptMatchData.sm_level, bob.m_killsAccum, scriptPlayerProfiles.sm_playTimeS[0], scriptBGMManager.sm_override));
	}
}
