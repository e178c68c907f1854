/*
 * Checks the level objects of a match (turret, UFO, balloon, mine, breakable rock, gravity field
 * and fireball emitter), along with the navigation grid and A* search, the SFX manager, the camera
 * light manager and level loading, all on the scene that MatchTest builds. Each test builds a
 * scene, advances frames with Step, and then asserts on component state. It also checks the RPCs
 * recorded in Network.SentRPCs, read through Sent, and the live objects found through All. Some
 * tests start a server and add a remote peer so that RPCs go out to Others. Calling
 * Network.Disconnect partway through checks which behaviour is kept to the server.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Shot = scriptBullet;
using Item = scriptEditorPhysicsObject;
using Ground = scriptLand;
using Sound = scriptSFXManager;
using Game = scriptGameController;
using static SceneBuilder;

public class MatchObjectTests : MatchTest
{
	/// <summary>
	/// The ship sits straight above the turret, so the single turret shot should leave at (0,200,0)
	/// heading straight up. It carries the same -100 local index that Create gives the turret.
	/// </summary>
	[Fact]
	public void TurretAimsAtTheShipAndFiresOnTheServerOnly()
	{
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, new Vector3(0, 1000, 0)));
		Step();
		Item turret = Create(Item.TYPE_TURRET_GUN, Vector3.zero, 30);
		Transform barrel = turret.m_subPieces[0];
		Step(8);
		Shot shot = All<Shot>(b => b.m_type == Shot.TYPE_TURRET_GUN).Single();
		Assert.Equal((new Vector3(0, 200, 0), new Vector3(0, 1, 0)), (shot.transform.position, shot.rigidbody.velocity.normalized));
		Assert.Equal(-100, shot.GetComponent<scriptNetworkID>().m_localIndex);

		// Moving the ship to (1000,1000) puts it 45 degrees right of straight up. The barrel reads
		// 330 after three frames and settles at 315 (360 - 45) later on.
		ship.transform.position = new Vector3(1000, 1000, 0);
		Step(3);
		Assert.Equal(330.0f, barrel.eulerAngles.z, 1);
		// Once this peer is no longer the server, the barrel still turns but no second turret shot
		// may appear.
		Network.Disconnect();
		Step(20);
		Assert.Equal(315.0f, barrel.eulerAngles.z, 0);
		Assert.Single(All<Shot>(b => b.m_type == Shot.TYPE_TURRET_GUN));
	}

	/// <summary>
	/// A server with a remote peer is needed so that the UFO's creations are sent out as RPCs that
	/// Sent can read.
	/// </summary>
	[Fact]
	public void UfoChasesFiresAndProbesAQuarterTurnApartPastPlayers()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, new Vector3(1500, 0, 0)));
		Step();
		// Land takes centre and half sizes, so these four blocks form a closed square ring whose
		// free inside spans -140..140 on both axes. For example, the first block spans x -140..320
		// and y 140..320. The UFO created at the origin starts inside it.
		Ground[] ring =
		{
			Land(Ground.TYPE_STONE, 90, 230, 230, 90),
			Land(Ground.TYPE_STONE, 230, -90, 90, 230),
			Land(Ground.TYPE_STONE, -90, -230, 230, 90),
			Land(Ground.TYPE_STONE, -230, 90, 90, 230),
		};
		Item ufo = Create(Item.TYPE_UFO, Vector3.zero, 30);
		Step();
		// Even while enclosed, the UFO's first-frame velocity is expected to point at the ship on
		// +x at 142.5, with no y part.
		Assert.Equal(142.5f, ufo.rigidbody.velocity.x, 1);
		Assert.Equal(0.0f, ufo.rigidbody.velocity.y, 0);

		// Removing the ring opens the way to the ship.
		foreach (Ground land in ring)
		{
			Object.Destroy(land.gameObject);
		}
		ship.transform.position = new Vector3(500, 0, 0);
		// An 800-unit box on the ship spans x 100..900, so the ship's collider now reaches far
		// toward the UFO.
		ship.gameObject.AddComponent<BoxCollider>().size = new Vector3(800, 800, 1);
		Step(12);
		// Args[1] of RPCCreateObject is the object type and Args[5] is the velocity, following the
		// argument order of SendCreateObject.
		object[] ball = Sent("RPCCreateObject").First(s => (int)s.Args[1] == 93).Args;
		Assert.True(((Vector3)ball[5]).x > 390);
	}

	/// <summary>
	/// The ship is parked far below everything and the three objects are 2000 apart, so each effect
	/// is tested on its own.
	/// </summary>
	[Fact]
	public void BalloonFloatsAndPopsMineGoesOffAtATouchRockSplitsInThree()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, new Vector3(0, -3000, 0)));
		Step();
		Item balloon = Create(Item.TYPE_BALLOON, new Vector3(-2000, 0, 0), 20);
		Item mine = Create(Item.TYPE_MINE, new Vector3(0, -2950, 0), 20);
		Item rock = Create(Item.TYPE_ROCK_BREAKABLE, new Vector3(2000, 0, 0), 100);
		// Gravity is switched on only after creation. MatchTest's constructor leaves it at zero.
		Physics.gravity = new Vector3(0, -9.81f, 0);
		Step();
		// After one frame under -9.81 gravity, the balloon's y velocity must be positive (9.81 ×
		// 1.1 × 0.1), so it rises rather than falls.
		Assert.Equal(9.81f * 1.1f * 0.1f, balloon.rigidbody.velocity.y, 3);
		// The explosion is centred on the balloon. It must pop the balloon, leave exactly one live
		// pop sound out of the three variants, and leave one mesh explosion.
		Game.SendExplosion("1", 0, -2000, 0, 100, false, Shot.TYPE_BIG_ROCKET);
		Step();
		Assert.True(balloon == null);
		Assert.Equal(1, Sounds(Sound.SFX_BALLOON_POP_1, Sound.SFX_BALLOON_POP_2, Sound.SFX_BALLOON_POP_3));
		Assert.Single(All<scriptMeshExplosion>(e => true));

		// PhysicsPrefab gives the mine a trigger fuse flagged to detach, so after the first frame
		// the fuse stands alone without a parent.
		scriptCollisionTransmitter fuse = All<scriptCollisionTransmitter>(t => true).Single();
		Assert.Null(fuse.transform.parent);
		// Touching the fuse with the ship's collider sets the mine off. The mine is gone, the ship
		// drops to 95 health, and the broadcast explosion carries owner "-1", index -1 and the
		// mine's position.
		fuse.SendMessage("OnTriggerEnter", ship.collider);
		Step();
		Assert.True(mine == null);
		Assert.Equal(95.0f, ship.m_health, 0);
		Assert.Equal(new object[] { "-1", -1, 0.0f, -2950.0f, 40.0f, 0, Shot.TYPE_MINE }, Sent("RPCExplosion").Last().Args);

		// A strong explosion on the breakable rock replaces it with three pieces of scale 46.4.
		// Each piece is about 68.3 units (59.16 / 1.732 × 2) from the rock's old centre.
		Game.SendExplosion("1", 0, 2000, 0, 1000, false, Shot.TYPE_ROCKETSHIP_SUICIDE);
		Step();
		Assert.True(rock == null);
		Item[] pieces = All<Item>(p => p.m_type == Item.TYPE_ROCK_BREAKABLE);
		Assert.Equal(3, pieces.Length);
		foreach (Item piece in pieces)
		{
			Assert.Equal(46.4f, piece.m_scale, 3);
			Assert.Equal(59.16f / 1.732f * 2, (piece.transform.position - new Vector3(2000, 0, 0)).magnitude, 0);
		}
		Step();
		// A smaller blast on one piece destroys it without a further split, so the count drops
		// from three to two.
		Game.SendExplosion("1", 0, pieces[0].transform.position.x, pieces[0].transform.position.y, 50, false, Shot.TYPE_ROCKETSHIP_SUICIDE);
		Step();
		Assert.Equal(2, All<Item>(p => p.m_type == Item.TYPE_ROCK_BREAKABLE).Length);
	}

	/// <summary>
	/// The ship starts 37.5 units right of the field's centre. After one frame it should move
	/// toward the centre at 150, while the kinematic body stays put with zero velocity.
	/// </summary>
	[Fact]
	public void GravityFieldPullsLooseBodiesTowardItsCentre()
	{
		scriptRocketShip ship = null;
		Scene(c => ship = Ship(0, new Vector3(37.5f, 0, 0)));
		Step();
		Item field = Create(Item.TYPE_GRAVITY_FIELD, Vector3.zero, 100);
		// A kinematic body with its own collider checks that the field leaves bodies that physics
		// does not move.
		Rigidbody pinned = Make<Rigidbody>("pinned");
		pinned.transform.position = new Vector3(0, 50, 0);
		pinned.isKinematic = true;
		pinned.gameObject.AddComponent<BoxCollider>();
		Step();
		Assert.Equal((new Vector3(-150, 0, 0), Vector3.zero), (ship.rigidbody.velocity, pinned.velocity));
	}

	/// <summary>
	/// The emitter is static and rotated 90 degrees, and PhysicsPrefab gives it an emit delay of
	/// 1.0.
	/// </summary>
	[Fact]
	public void FireballEmitterFiresAlongItsAimEveryDelayOnTheServerOnly()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		Scene();
		Step();
		Item emitter = Create(Item.TYPE_FIREBALL_EMITTER, new Vector3(0, 500, 0), 100, Item.MISC_BITS_IS_STATIC, 90);
		Step();
		// Zeroing the timer makes emission start from this moment, so 25 frames yield exactly two
		// RPCCreateObject calls.
		emitter.GetComponent<scriptFireballEmitter>().m_emitTimer = 0;
		int before = Sent("RPCCreateObject").Length;
		Step(25);
		// Skip(before) ignores the RPC that created the emitter itself.
		Network.SentRPC[] shots = Sent("RPCCreateObject").Skip(before).ToArray();
		Assert.Equal(2, shots.Length);
		// The shot starts at the emitter with rotation 180 about z and a velocity purely along -x.
		// Its owner is "0" and its index is -100, as Create gave the emitter.
		Assert.Equal(new Vector3(0, 500, 0), shots[0].Args[2]);
		Assert.Equal(180.0f, ((Quaternion)shots[0].Args[4]).eulerAngles.z, 2);
		Vector3 force = (Vector3)shots[0].Args[5];
		Assert.Equal(-572.96f, force.x, 1);
		Assert.Equal(0.0f, force.y, 2);
		Assert.Equal(("0", -100), ((string)shots[0].Args[8], (int)shots[0].Args[9]));

		// Between two and three local fireballs are expected, depending on timing.
		int fireballs = All<Shot>(b => b.m_type == Shot.TYPE_FIREBALL).Length;
		Assert.InRange(fireballs, 2, 3);
		// After disconnecting, no fireball may be added or removed over twenty frames.
		Network.Disconnect();
		Step(20);
		Assert.Equal(fireballs, All<Shot>(b => b.m_type == Shot.TYPE_FIREBALL).Length);
	}

	/// <summary>
	/// Profile 0 is selected and seat 0 is AI-controlled, so the navigation engine has a bot to
	/// build its grid for.
	/// </summary>
	[Fact]
	public void NavigationGridBuildsForBotsAndThePathGoesRoundTheWall()
	{
		scriptPlayerProfiles.sm_selectedPlayerProfile[0] = 0;
		scriptPlayTypeSelectionManager.sm_aiControlled[0] = true;
		scriptNavigationEngine nav = null;
		scriptAStar star = null;
		Scene(c =>
		{
			nav = Make<scriptNavigationEngine>("Navigation");
			nav.m_gameController = c;
			star = nav.gameObject.AddComponent<scriptAStar>();
			star.m_sNE = nav;
			// The wall spans x -80..80 and y -800..400. The two small corner blocks at ±1200 widen
			// the land that the grid has to cover.
			Land(Ground.TYPE_STONE, 0, -200, 80, 600);
			Land(Ground.TYPE_STONE, -1200, -1200, 40);
			Land(Ground.TYPE_STONE, 1200, 1200, 40);
		});
		// Before the grid is ready, FindPath returns true with a single point, the goal (600,
		// 200).
		Assert.True(star.FindPath(-600, 200, 600, 200));
		Assert.Equal((1, 600.0f), (star.m_pathLength, star.m_pathX[0]));
		// Adding a gravity field before the grid is built lets the expense table be checked around
		// it.
		Item field = Create(Item.TYPE_GRAVITY_FIELD, new Vector3(-800, 800, 0), 40);
		Assert.True(StepUntil(() => nav.m_state == scriptNavigationEngine.STATE_READY));
		Assert.Equal(1, Game.sm_aiBotsN);
		// The grid starts at x -1560 and is 19 by 19 cells. The cells checked below are indexed as
		// 19 × one coordinate plus the other.
		Assert.Equal((-1560.0f, 19, 19), (nav.m_mapMinX, nav.m_mapNX, nav.m_mapNY));
		Assert.True(nav.m_map[6 * 19 + 9]);
		Assert.False(nav.m_map[13 * 19 + 9]);
		Assert.Equal(100.0f, nav.m_expense[14 * 19 + 7]);
		Assert.Equal(0.0f, nav.m_expense[16 * 19 + 7]);

		// With the grid ready, FindPath returns false and the search runs over later frames until
		// STATE_DONE.
		Assert.False(star.FindPath(-600, 200, 600, 200));
		Assert.True(StepUntil(() => star.m_state == scriptAStar.STATE_DONE));
		// Point 0 of the path is the goal. At least one point must climb above y 400, the top of
		// the wall, and no point may come within 160 of x = 0 below y 480.
		Vector2[] path = Enumerable.Range(0, star.m_pathLength).Select(i => new Vector2(star.m_pathX[i], star.m_pathY[i])).ToArray();
		Assert.Equal(new Vector2(600, 200), path[0]);
		Assert.Contains(path, p => p.y > 400);
		Assert.DoesNotContain(path, p => Mathf.Abs(p.x) < 160 && p.y < 480);
	}

	/// <summary>
	/// Only the SFX manager is built, so Sound's static Play calls run with no match around them.
	/// </summary>
	[Fact]
	public void SoundsPlayWithTheirVolumeRules()
	{
		Sound sfx = null;
		EngineHost.BuildScene(() => sfx = Sfx());
		GameObject emitter = Make("emitter");
		// Playing on a transform parents the source to it. The source is named "SFX = 37" and
		// takes clip 37 from the table, at the sm_sfxVolume of 0.5 that MatchTest sets.
		AudioSource dock = Sound.Play(Sound.SFX_DOCK, emitter.transform);
		Assert.Equal((emitter.transform, "SFX = 37", sfx.m_sfxTable[37]), (dock.transform.parent, dock.name, dock.clip));
		Assert.Equal((0.5f, false, true), (dock.volume, dock.loop, dock.isPlaying));
		AudioSource thrust = Sound.Play(Sound.SFX_THRUST, Vector3.one, true);
		// Collision sounds need a large enough impact. Strength 9 yields no source, while 450
		// plays sound 15 at 0.5.
		Assert.Null(Sound.PlayCollision(9, Vector3.zero));
		AudioSource bump = Sound.PlayCollision(450, Vector3.zero);
		Assert.Equal(("SFX = 15", 0.5f), (bump.name, bump.volume));
		// Explosion sounds also have a floor. Size 4 yields nothing, while 50 plays one of sounds
		// 19–21 at 0.25.
		Assert.Null(Sound.PlayExplosion(4, Vector3.zero));
		AudioSource boom = Sound.PlayExplosion(50, Vector3.zero);
		Assert.Contains(boom.name, new[] { "SFX = 19", "SFX = 20", "SFX = 21" });
		Assert.Equal(0.25f, boom.volume);
		// After eleven frames the one-shot sources are destroyed, but the looping thrust source
		// keeps playing.
		Step(11);
		Assert.True(dock == null && bump == null && boom == null);
		Assert.True(thrust.isPlaying);

		// With two local players, Play uses the multiplayer prefab, which Sfx put on layer 5.
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 2;
		Assert.Equal(5, Sound.Play(0, Vector3.zero).gameObject.layer);
		// A volume of zero makes Play return null and also sets NGUITools.soundVolume to zero.
		Sound.SetVolume(0);
		Assert.Null(Sound.Play(0, Vector3.zero));
		Assert.Equal(0.0f, NGUITools.soundVolume);
		// A second manager removes itself, so sm_this still refers to the first one.
		Assert.True(Make<Sound>("another") == null);
		Assert.Same(sfx, Sound.sm_this);
	}

	/// <summary>
	/// Records the lamp's state and the watched transforms' local z just before its camera renders,
	/// which is the state that the camera light manager sets for that camera only.
	/// </summary>
	private sealed class RenderProbe : MonoBehaviour
	{
		public Light m_lamp;
		public Transform[] m_watched;
		public string m_seen;

		private void OnPreRender()
		{
			m_seen = m_lamp.enabled + string.Concat(m_watched.Select(t => " " + t.localPosition.z));
		}
	}

	/// <summary>
	/// The manager's camera should render with the lamp off and hidden transforms pushed away,
	/// except its own ship. The second camera, at depth 1, should see everything restored.
	/// </summary>
	[Fact]
	public void CameraLightManagerHidesAndRestoresForItsOwnCamera()
	{
		Light lamp = null;
		Transform mine = null, enemy = null, gone = null;
		scriptCameraLightManager manager = null;
		RenderProbe first = null, second = null;
		EngineHost.BuildScene(() =>
		{
			lamp = Make<Light>("lamp");
			mine = Make<MeshRenderer>("mine").transform;
			enemy = Make<MeshRenderer>("enemy").transform;
			gone = Make<MeshRenderer>("gone").transform;
			manager = Make<scriptCameraLightManager>("camera 1");
			manager.m_ignoreLights = new[] { lamp.transform };
			manager.m_myRocketShip = mine;
			// The enemy is added twice and the own ship is added too. The count below shows the
			// duplicate is kept only once.
			foreach (Transform t in new[] { enemy, enemy, mine, gone })
			{
				manager.AddToHiddenList(t);
			}
			first = manager.gameObject.AddComponent<RenderProbe>();
			// Depth 1 makes this camera render after the manager's camera.
			Camera other = Make<Camera>("camera 2");
			other.depth = 1;
			second = other.gameObject.AddComponent<RenderProbe>();
			first.m_lamp = second.m_lamp = lamp;
			first.m_watched = second.m_watched = new[] { mine, enemy };
		});
		// The first camera sees "False 0 -1000000", meaning the lamp is off, its own ship stays at
		// 0 and the enemy is moved to z -1000000. The second camera and the state between frames
		// both show everything back in place.
		Step();
		Assert.Equal("False 0 -1000000", first.m_seen);
		Assert.Equal("True 0 0", second.m_seen);
		Assert.True(lamp.enabled);
		Assert.Equal(0.0f, enemy.localPosition.z);

		// The list held enemy, mine and gone. Once gone is destroyed, two entries remain.
		Object.Destroy(gone.gameObject);
		Step(2);
		Assert.Equal(2, manager.m_hiddenTransforms.Count);
		// Removing the enemy leaves it in place even for the first camera.
		manager.RemoveFromHiddenList(enemy);
		Step();
		Assert.Equal("False 0 0", first.m_seen);
	}

	/// <summary>
	/// Only the level loader's scene is built, so each load brings in just the level's own objects.
	/// </summary>
	[Fact]
	public void BuiltInLevelsLoadAClosedArenaWithASpawnPointForEachPlayerAndABase()
	{
		Network.InitializeServer(0, 25000, false);
		EngineHost.SetLevelLoader(name => LevelScene());
		foreach (int level in new[] { 1, 100 })
		{
			// Level 1 and level 100 each come from GetLevelDataForDistribution and must give 4
			// lands, 8 player spawn points, 1 base and 1 ship.
			scriptMatchData.sm_levelData[0] = scriptPlayerProfiles.GetLevelDataForDistribution(level, "");
			Application.LoadLevel("sceneInGame");
			Step(2);
			Assert.Equal((4, 8, 1, 1), (Ground.sm_instances.Count, scriptSpawnPoint.sm_instancesPlayer.Count, scriptBase.sm_instances.Count, scriptRocketShip.sm_instances.Count));
			Bounds[] lands = Ground.sm_instances.Select(g => g.collider.bounds).ToArray();
			// Every spawn point and the base must lie outside all land.
			foreach (Transform t in scriptSpawnPoint.sm_instancesPlayer.Concat(scriptBase.sm_instances))
			{
				Assert.DoesNotContain(lands, r => r.Contains(t.position));
				foreach (Vector3 way in new[] { Vector3.up, -Vector3.up, Vector3.right, -Vector3.right })
				{
					// Stepping out from each point in 100-unit steps, up to 100 times, must hit
					// land in all four directions, so the arena is closed around it.
					Assert.Contains(Enumerable.Range(1, 100), k => lands.Any(r => r.Contains(t.position + way * 100 * k)));
				}
			}
		}
	}

	/// <summary>
	/// The test level is loaded first from sm_testLevel, then a match level from sm_levelData[1]
	/// with its 180-degree rotation.
	/// </summary>
	[Fact]
	public void GameControllerLoadsTheTestLevelOrTheMatchLevelOnStart()
	{
		Network.InitializeServer(0, 25000, false);
		Network.AddRemotePeer();
		// Gravity is -7, one land has the four corners ±100, and one unbreakable rock sits at
		// (600, 0).
		Game.sm_testLevel = "gra -7 aA 0 0 0 5 4 -100 -100 100 -100 100 100 -100 100 a3+ 600 0 1 100 0 2";
		scriptMatchData.sm_level = 1;
		// This level puts a balloon at x -600. With sm_levelRotate180 set, it is expected at x
		// 600.
		scriptMatchData.sm_levelData[1] = "gra 3 cam 100 200 1000 a3+ -600 0 6 20 0 1 a4 50 60 0 5 40 30 1 1";
		scriptMatchData.sm_levelRotate180[1] = true;
		EngineHost.SetLevelLoader(name => LevelScene());
		// Loading sceneTestLevel uses the test string, giving a 200 by 200 grass rectangle and a
		// static rock without gravity.
		Application.LoadLevel("sceneTestLevel");
		Step(3);
		Assert.Equal(-7.0f, scriptEditorController.sm_gravity);
		Ground land = Ground.sm_instances.Single().GetComponent<Ground>();
		Assert.Equal((Ground.TYPE_GRASS, new Rect(-100, -100, 200, 200)), (land.m_type, land.m_aabb));
		Item rock = Item.sm_instances.Single().GetComponent<Item>();
		Assert.Equal((Item.TYPE_ROCK_UNBREAKABLE, new Vector3(600, 0, 0), false, true), (rock.m_type, rock.transform.position, rock.m_useGravity, rock.m_isStatic));

		// Loading sceneInGame replaces the objects with level 1's. The gravity becomes 3 and no
		// land is left.
		Application.LoadLevel("sceneInGame");
		Step(3);
		Assert.Equal(3.0f, scriptEditorController.sm_gravity);
		Assert.Empty(Ground.sm_instances);
		Item balloon = Item.sm_instances.Single().GetComponent<Item>();
		// The balloon sits at x 600 both locally and in the RPC that announces it, so the rotation
		// is applied before the broadcast.
		Assert.Equal((Item.TYPE_BALLOON, 600.0f, 600.0f, true), (balloon.m_type, balloon.transform.position.x, ((Vector3)Sent("RPCCreateObject").Last().Args[2]).x, balloon.m_useGravity));
		Transform decoration = scriptDecoration.sm_instances.Single();
		// The camera and the decoration have their x and y negated by the rotation. The camera
		// lands at (-100,-200) and the decoration at (-50,-60). The balloon is turned half a turn.
		Assert.Equal((new Vector3(-100, -200, -1100), new Vector3(-50, -60, 50)), (GameObject.Find("Camera0").transform.position, decoration.position));
		Assert.Equal(210.0f, decoration.eulerAngles.z, 2);
		Assert.Equal(180.0f, balloon.transform.eulerAngles.z, 2);
	}
}
