/*
 * Runs the destructible and hazard props of a 2D physics level, each kind picked by m_type, which
 * indexes a set of parallel per-type tables. Start finds out whether the editor scene is loaded,
 * sizes health and mass through Configure, and outside the editor applies the rotation, static,
 * gravity and sub-piece collision settings. Each physics step caps speed, keeps the body on the z
 * = 0 plane and runs the mine, turret, balloon and UFO behaviour. Outside network clients it also
 * destroys objects whose health has run out, and some of these split into three smaller copies.
 * Disabling the component removes it from the shared sm_instances list and calls Die, which cleans
 * up and, during play, sends the explosion and respawns UFOs on the server.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptEditorPhysicsObject : MonoBehaviour {

	/// <summary>
	/// Type ids 0 to 15 index every per-type table below, so each table holds 16 entries in this
	/// order.
	/// </summary>
	public const int TYPE_ROCK_BREAKABLE = 0;
	public const int TYPE_ROCK_UNBREAKABLE = 1;
	public const int TYPE_CACTUS = 2;
	public const int TYPE_MUSHROOM = 3;
	public const int TYPE_VASE = 4;
	public const int TYPE_ALIEN = 5;
	public const int TYPE_BALLOON = 6;
	public const int TYPE_EXPLODING_BARREL = 7;
	public const int TYPE_GAS_TANK = 8;
	public const int TYPE_STAR = 9;
	public const int TYPE_FIREBALL_EMITTER = 10;
	public const int TYPE_GRAVITY_FIELD = 11;
	public const int TYPE_MINE = 12;
	public const int TYPE_TURRET_GUN = 13;
	public const int TYPE_TURRET_ROCKET = 14;
	public const int TYPE_UFO = 15;

	/// <summary>
	/// Used directly as a table index with no range check here; ChangeType keeps it within 0 to
	/// TYPE_UFO.
	/// </summary>
	public int m_type;
	/// <summary>
	/// Recomputed from m_scale by Configure, lowered by DoDamageInRadius and set to -1 by mine
	/// contact; FixedUpdate only acts on it when the type's BASE_HEALTH is positive.
	/// </summary>
	public float m_health;
	private Vector3 m_startPosition;
	public bool m_randomRotationAtStart;
	public bool m_randomRotationAtStartAroundZ;
	public bool m_isStatic;
	public Transform m_explosionPrefab;
	public bool m_destroyLand;
	public bool m_divideIntoThree;
	public Transform m_effectPrefab;
	public Transform m_effect;
	/// <summary>
	/// Drawn once in Start from 0 to 1023; its lowest bit picks a mine's spin direction.
	/// </summary>
	private int m_staticRandom;
	/// <summary>
	/// When true, this skips the physics setup, FixedUpdate, contact handling and the gameplay part
	/// of Die.
	/// </summary>
	private bool m_inEditor;
	public bool m_dead;
	public Transform[] m_subPieces;
	/// <summary>
	/// Set on application quit so that the OnDisable calls during shutdown do not create explosions
	/// or respawns.
	/// </summary>
	private bool m_quit;
	/// <summary>
	/// Shared by the UFO and turret firing logic: it gathers deltaTime and is reset to 0 whenever
	/// firing is not allowed.
	/// </summary>
	private float m_fireTimer;
	private float m_turnSpeed = 100f;
	public float m_scale = 1f;
	public bool m_useGravity = true;
	public float m_collisionSpeedDamageThreshold = 45f;
	public float m_explosionRadiusMultiplier = 2f;
	public float m_maxSpeed = 700f;
	/// <summary>
	/// Eases toward m_maxSpeed, or toward the water-reduced speed, each physics step; this is the
	/// cap that FixedUpdate actually enforces.
	/// </summary>
	public float m_runningMaxSpeed = 700f;
	/// <summary>
	/// -1 means no water contact was seen this step; HandleContact sets it to the water type, and
	/// FixedUpdate moves it into m_insideLandOld and resets it, so a difference between the two
	/// marks entering or leaving water.
	/// </summary>
	private int m_insideLand = -1;
	private int m_insideLandOld = -1;

	public static readonly string[] TYPE_STRINGS = { "Rock (breakable)", "Rock (unbreakable)",
		"Cactus", "Mushroom", "Vase", "Alien", "Balloon",
		"Exploding barrel", "Gas tank", "Star", "Fireball emitter", "Gravity field", "Mine", "Gun turret", "Rocket turret", "U.F.O." };
	public static readonly bool[] SUITABLE_AI_TARGET = { true, false, true, true, true, true, true, true, true, false, false, false, true, true, true, true };
	public static readonly bool[] ALLOCATE_VIEW_ID = { true, true, true, true, true, true, true, true, true, false, false, false, true, true, true, true };
	/// <summary>
	/// ChangeType skips types marked false here, which are the cactus, mushroom, vase and alien.
	/// </summary>
	public static readonly bool[] IS_AVAILABLE = { true, true, false, false, false, false, true, true, true, true, true, true, true, true, true, true };
	public static readonly bool[] CAN_GRAVITY_AFFECT = { true, true, true, true, true, true, true, true, true, false, false, false, false, true, true, false };
	public static readonly bool[] CAN_BE_STATIC = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false };
	public static readonly bool[] CAN_BE_NON_STATIC = { true, true, true, true, true, true, true, true, true, false, false, false, false, true, true, true };
	public static readonly bool[] CAN_ROTATE = { true, true, true, true, true, true, true, true, true, false, true, false, true, false, false, false };
	public static readonly float[] COLLISION_DAMAGE_MULTIPLIERS = { 1, 1, 1, 1, 1, 1, 0, 1, 1, 99, 9, 0, 1, 1, 1, 1 };
	/// <summary>
	/// SCALE_MIN and SCALE_MAX bound the final localScale; SetScale divides them by SCALE_MODIFIER
	/// to get bounds on m_scale.
	/// </summary>
	public static readonly float[] SCALE_MIN = { 30, 30, 30, 30, 30, 30, 30, 30, 30, 90, 30, 30, 60, 30, 30, 30 };
	public static readonly float[] SCALE_MAX = { 200, 200, 200, 200, 200, 200, 200, 100, 100, 1200, 300, 3600, 100, 30, 30, 30 };
	/// <summary>
	/// A value of -1 marks types that FixedUpdate never destroys for low health.
	/// </summary>
	public static readonly float[] BASE_HEALTH = { 20, -1, 10, 10, 10, 10, 10, 10, 10, -1, -1, -1, 1, 1000, 1000, 300 };
	/// <summary>
	/// A value of -1 makes Configure leave the rigidbody mass unchanged, because the product is not
	/// positive.
	/// </summary>
	public static readonly float[] BASE_MASS = { 2, 2, 1, 1, 1, 1, 0.1f, 1, 1, -1, -1, -1, 1, 4, 4, 4 };
	public static readonly float[] SCALE_MODIFIER = { 1, 1, 1, 1, 1, 1, 3, 1, 1, 3, 1, 3, 3, 1, 1, 1 };
	private static readonly float TURRET_GUN_VISION = 2000;
	private static readonly float TURRET_ROCKET_VISION = 2000;
	private static readonly float UFO_VISION = 2000;
	/// <summary>
	/// Bit flags packed by GetMiscBits: gravity alone gives 1, static alone gives 2, both give 3.
	/// </summary>
	public static readonly int MISC_BITS_USE_GRAVITY = 1;
	public static readonly int MISC_BITS_IS_STATIC = 2;
	/// <summary>
	/// Transforms of started, still-enabled instances: each one is added in Start and removed in
	/// OnDisable, and the UFO logic reads the list to keep its distance from other objects.
	/// </summary>
	public static List<Transform> sm_instances = new List<Transform>();

	[Obfuscar.Obfuscate]
	public string GetTypeString() {
		return TYPE_STRINGS[m_type];
	}
	
	[Obfuscar.Obfuscate]
	public int ChangeType(int direction) {
		while(true) {
			m_type += direction;
			if(m_type < 0) {
				m_type = TYPE_UFO;
			}
			if(m_type > TYPE_UFO) {
				m_type = 0;
			}
			if(IS_AVAILABLE[m_type]) {
				break;
			}
		}
		return m_type;
	}

	void Start() {
		m_inEditor = (Application.loadedLevelName == "sceneEditor");
		// Runs before the physics setup so that health and mass already match m_scale.
		Configure();
		if(!m_inEditor) {
			if(m_randomRotationAtStart) {
				float randomRotationX = Random.Range(0f, 360f);
				float randomRotationY = Random.Range(0f, 360f);
				float randomRotationZ = Random.Range(0f, 360f);
				transform.rotation = Quaternion.Euler(randomRotationX, randomRotationY, randomRotationZ);
			}
			// Runs after the full random rotation, so if both flags are set this Z-only rotation
			// replaces it.
			if(m_randomRotationAtStartAroundZ) {
				float randomRotationZ = Random.Range(0f, 360f);
				transform.rotation = Quaternion.Euler(0, 0, randomRotationZ);
			}
			if(m_isStatic) {
				// Adds position freezing to the existing constraints and leaves rotation free.
				rigidbody.constraints = rigidbody.constraints | RigidbodyConstraints.FreezePosition;
			}
			rigidbody.useGravity = m_useGravity;
			// Each enabled sub-piece collider ignores this object's collider and every later
			// enabled sub-piece; starting j at i+1 handles each pair once.
			if(m_subPieces != null) {
				for(int i = 0; i < m_subPieces.Length; i++) {
					Transform t1 = m_subPieces[i];
					if(t1 != null) {
						if(t1.collider == null || t1.collider.enabled == false) {
							continue;
						}
						if(collider != null && collider.enabled) {
							Physics.IgnoreCollision(collider, t1.collider);
						}
						for(int j = i+1; j < m_subPieces.Length; j++) {
							Transform t2 = m_subPieces[j];
							if(t2 != null && t2.collider != null && t2.collider.enabled) {
								Physics.IgnoreCollision(t1.collider, t2.collider);
							}
						}
					}
				}
			}
		}
		m_staticRandom = Random.Range(0, 1024);
		// Starts at full speed so that the first step does not ease up from the field's default
		// value.
		m_runningMaxSpeed = m_maxSpeed;
		if(m_effectPrefab != null) {
			// The instance belongs to this object: FixedUpdate moves it and Die destroys it.
			m_effect = (Transform) Instantiate(m_effectPrefab);
		}
		sm_instances.Add(transform);
	}

	[Obfuscar.Obfuscate]
	public void PrepareForSave() {
		if(!CAN_GRAVITY_AFFECT[m_type]) {
			m_useGravity = false;
		}
		if(m_isStatic && !CAN_BE_STATIC[m_type]) {
			m_isStatic = false;
		}
		if(!m_isStatic && !CAN_BE_NON_STATIC[m_type]) {
			m_isStatic = true;
		}
		if(!CAN_ROTATE[m_type]) {
			// For types that cannot rotate, this resets the rotation to identity, since CheckAngle
			// turns any angle into 0.
			SetRotation(0);
		}
	}

	[Obfuscar.Obfuscate]
	public void SetMiscBits(int miscBits) {
		// Reverses GetMiscBits; any other bits are ignored.
		m_useGravity = (miscBits & MISC_BITS_USE_GRAVITY) != 0;
		m_isStatic = (miscBits & MISC_BITS_IS_STATIC) != 0;
	}
	
	[Obfuscar.Obfuscate]
	public int GetMiscBits() {
		return GetMiscBits(m_useGravity, m_isStatic);
	}
	
	[Obfuscar.Obfuscate]
	public static int GetMiscBits(bool useGravity, bool isStatic) {
		int miscBits = 0;
		if(useGravity) {
			miscBits |= MISC_BITS_USE_GRAVITY;
		}
		if(isStatic) {
			miscBits |= MISC_BITS_IS_STATIC;
		}
		return miscBits;
	}
	
	void OnApplicationQuit() {
		m_quit = true;
	}

	void OnDisable() {
		// Removed before Die runs, so the list holds no disabled objects.
		sm_instances.Remove(transform);
		Die();
	}

	[Obfuscar.Obfuscate]
	private void Die() {
		if(m_dead) {
			return;
		}
		m_dead = true;
		if(m_effect != null) {
			Destroy(m_effect.gameObject);
			m_effect = null;
		}
		if(m_subPieces != null) {
			for(int i = 0; i < m_subPieces.Length; i++) {
				if(m_subPieces[i] != null) {
					Destroy(m_subPieces[i].gameObject);
					m_subPieces[i] = null;
				}
			}
		}
		if(scriptGameController.sm_disabled) {
			return;
		}
		if(m_quit) {
			return;
		}
		if(m_inEditor) {
			return;
		}
		if(m_type == TYPE_MINE) {
			scriptNavigationEngine.markMap(transform.position.x, transform.position.y, transform.localScale.x);
		}
		if(m_explosionPrefab != null) {
			Transform explosion = (Transform) Instantiate(m_explosionPrefab, transform.position, Quaternion.identity);
			// The explosion visual removes itself after 5 seconds.
			Destroy(explosion.gameObject, 5);
			// Any type with an explosion prefab other than the gas tank and the mine sends the
			// exploding-barrel damage type.
			int damageType = scriptBullet.TYPE_EXPLODING_BARREL;
			if(m_type == TYPE_GAS_TANK) {
				damageType = scriptBullet.TYPE_GAS_TANK;
			} else if(m_type == TYPE_MINE) {
				damageType = scriptBullet.TYPE_MINE;
			}
			// Radius is m_scale times the multiplier; for example 50 × 2 gives 100.
			scriptGameController.SendExplosion("-1", -1, transform.position.x, transform.position.y, m_scale*m_explosionRadiusMultiplier, m_destroyLand, damageType);
		}
		if(m_type == TYPE_BALLOON) {
			scriptSFXManager.PlayBalloonPop(transform.position, 1, 1);
			// Leaves behind a copy of the balloon's mesh, driven by scriptMeshExplosion.
			AddGrowingMeshExplosion(gameObject);
		}
		// Only the server replaces a destroyed UFO, at a random non-player spawn point and at the
		// UFO's SCALE_MAX of 30.
		if(Network.isServer) {
			if(m_type == TYPE_UFO) {
				Transform sp = scriptSpawnPoint.GetRandomSpawnPointNonPlayer(1);
				if(sp != null) {
					int newType = TYPE_UFO;
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, newType, sp.position, SCALE_MAX[newType], Quaternion.identity, Vector3.zero, 0, ALLOCATE_VIEW_ID[newType], Network.player.ToString(), -100);
				}
			}
		}
	}

	[Obfuscar.Obfuscate]
	private void AddGrowingMeshExplosion(GameObject oGO) {
		GameObject go = new GameObject();
		go.transform.position = oGO.transform.position;
		go.transform.rotation = oGO.transform.rotation;
		go.transform.localScale = oGO.transform.localScale;
		MeshFilter mfNew = go.AddComponent<MeshFilter>();
		MeshFilter mfOld = oGO.GetComponent<MeshFilter>();
		mfNew.mesh = mfOld.mesh;
		MeshRenderer mrNew = go.AddComponent<MeshRenderer>();
		MeshRenderer mrOld = oGO.GetComponent<MeshRenderer>();
		mrNew.castShadows = mrOld.castShadows;
		mrNew.receiveShadows = mrOld.receiveShadows;
		mrNew.materials = mrOld.materials;
		mrNew.material = mrOld.material;
		go.AddComponent<scriptMeshExplosion>();
	}
	
	[Obfuscar.Obfuscate]
	public void Configure() {
		float configureScale = m_scale*0.1f;
		configureScale *= configureScale*configureScale;
		m_health = BASE_HEALTH[m_type] * configureScale * 0.01f;
		float newMass = BASE_MASS[m_type] * configureScale * 0.1f;
		if(newMass > 0 && rigidbody != null) {
			rigidbody.mass = newMass;
		}
	}

	void FixedUpdate() {
		if(m_inEditor) {
			return;
		}
		// Inside FixedUpdate, Unity's Time.deltaTime gives the fixed timestep.
		float deltaTime = Time.deltaTime;
		float targetMaxSpeed = m_maxSpeed;
		if(m_insideLand == scriptLand.TYPE_WATER) {
			targetMaxSpeed *= scriptRocketShip.SPEED_IN_WATER_MULTIPLIER;
		}
		m_runningMaxSpeed = scriptRocketShip.DampenValue(m_runningMaxSpeed, targetMaxSpeed, deltaTime);
		if(rigidbody != null) {
			// Compares squared values, and for non-kinematic bodies rescales the velocity to the
			// cap while keeping its direction.
			if(rigidbody.velocity.sqrMagnitude > m_runningMaxSpeed*m_runningMaxSpeed && !rigidbody.isKinematic) {
				Vector3 direction = rigidbody.velocity.normalized;
				rigidbody.velocity = direction*m_runningMaxSpeed;
			}
		}
		// A splash plays when the object enters or leaves water between two steps.
		if(m_insideLandOld != m_insideLand) {
			if(m_insideLandOld == scriptLand.TYPE_WATER || m_insideLand == scriptLand.TYPE_WATER) {
				scriptSFXManager.PlayWaterSplash(rigidbody.velocity.magnitude, transform.position, 1, 1);
			}
		}
		m_insideLandOld = m_insideLand;
		// Cleared so that only a water contact reported again before the next step counts as still
		// being inside.
		m_insideLand = -1;

		if(rigidbody != null) {
			// Pins the body to the z = 0 play plane.
			if(rigidbody.position.z != 0) {
				rigidbody.position = new Vector3(rigidbody.position.x, rigidbody.position.y, 0f);
			}
		}
		if(m_effect != null) {
			// The effect follows x and y at z = -200, and its particle size is 1.55 times the
			// object's world x scale.
			m_effect.position = new Vector3(transform.position.x, transform.position.y, -200f);
			ParticleEmitter pe = m_effect.GetComponent<ParticleEmitter>();
			pe.minSize = 1.55f*transform.lossyScale.x;
			pe.maxSize = 1.55f*transform.lossyScale.x;
		}
		// Mines spin at 100 degrees per second, clockwise or counterclockwise by the low bit of
		// m_staticRandom.
		if(m_type == TYPE_MINE) {
			float newRotation = deltaTime*100f;
			if((m_staticRandom & 1) == 0) {
				transform.Rotate(0, 0, newRotation);
			} else {
				transform.Rotate(0, 0, -newRotation);
			}
		}
		// Turrets aim on every peer, but UpdateTurret only fires on the server.
		if(m_type == TYPE_TURRET_GUN || m_type == TYPE_TURRET_ROCKET) {
			UpdateTurret(deltaTime);
		}
		// Clients stop here, so balloon lift, UFO behaviour and destruction at zero health run
		// only where this is not a network client.
		if(Network.isClient) {
			return;
		}
		if(m_type == TYPE_BALLOON) {
			if(rigidbody != null && !rigidbody.isKinematic) {
				// A force of -gravity × mass × 1.1 cancels the balloon's weight and leaves a net
				// lift of 10% of it.
				rigidbody.AddForce(-Physics.gravity*rigidbody.mass*1.1f);
			}
		} else if(m_type == TYPE_UFO) {
			UpdateUFO(deltaTime);
		}

		if(BASE_HEALTH[m_type] > 0 && m_health <= 0) {
			// The piece position and velocity are still read from this object later in the same
			// step.
			Network.Destroy(gameObject);
			if(m_divideIntoThree) {
				// Each piece has a diameter of 0.464 × m_scale, and the three pieces sit on the
				// corners of an equilateral triangle. For m_scale 100: diameter 46.4,
				// distFromCenter about 59.16, delta about 34.16, giving corners at (±59.16, 34.16)
				// and (0, -68.32), each about 68.3 from the centre.
				float diameter = 0.464f*m_scale;
				const float ARBITRARY_MULTIPLIER = 2.5f;
				float distFromCenter = diameter*0.51f*ARBITRARY_MULTIPLIER;
				float delta = distFromCenter/1.732f;
				// Splits only if the pieces exceed 75% of the type's minimum scale; for a rock
				// that is 22.5, so m_scale must be above about 48.5.
				if(diameter > SCALE_MIN[m_type]*0.75f) {
					Vector3 pos = transform.position;
					Vector3 vel = new Vector3(0, 0, 0);
					if(rigidbody != null) {
						vel = rigidbody.velocity;
					}
					// Moves the dying object far off the play plane so it no longer overlaps the
					// pieces that spawn at z = 0.
					transform.position += new Vector3(0, 0, 10000f);
					float rotation = Random.Range(0f, 359f);
					Vector3 piecePos = pos + new Vector3(-distFromCenter, delta, 0);
					// Each piece keeps the type, velocity and misc bits and gets a random Z
					// rotation.
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, piecePos, diameter, Quaternion.Euler(0, 0, rotation), vel, GetMiscBits(), ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);
					rotation = Random.Range(0f, 359f);
					piecePos = pos + new Vector3(distFromCenter, delta, 0);
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, piecePos, diameter, Quaternion.Euler(0, 0, rotation), vel, GetMiscBits(), ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);
					rotation = Random.Range(0f, 359f);
					piecePos = pos + new Vector3(0, -2*delta, 0);
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, piecePos, diameter, Quaternion.Euler(0, 0, rotation), vel, GetMiscBits(), ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);
				}
			}
		}
	}

	[Obfuscar.Obfuscate]
	private void UpdateUFO(float deltaTime) {
		Transform closestRocket = null;
		// 10000 squared, which is larger than the 2000-unit vision range squared, so any visible
		// rocket replaces it.
		float closestDistSqr = 100000000;
		Vector3 ourPosition = transform.position;
		Vector3 newVelocity = new Vector3(0, 0, 0);
		float visionSqr = UFO_VISION*UFO_VISION;
		List<Transform> rockets = scriptRocketShip.sm_instances;
		foreach(Transform tRocket in rockets) {
			Vector3 diff;
			if(!scriptMisc.IsInVisionRange(transform, tRocket, visionSqr, out diff)) {
				continue;
			}
			scriptRocketShip sRocket = tRocket.GetComponent<scriptRocketShip>();
			// Rockets for which GetSpecialWeaponSlot(TYPE_WARP) returns 0 or more are ignored.
			if(sRocket.GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) >= 0) {
				continue;
			}
			if(diff.sqrMagnitude < 400*400) {
				newVelocity -= diff.normalized*2;
			}
			if(diff.sqrMagnitude < closestDistSqr) {
				closestRocket = tRocket;
				closestDistSqr = diff.sqrMagnitude;
			}
		}
		// The squared spacing threshold is drawn once per step and used for every other object.
		float realDistance = Random.Range(250f, 350f);
		realDistance *= realDistance;
		foreach(Transform t in sm_instances) {
			if(t == transform) {
				continue;
			}
			Vector3 dist = t.position - ourPosition;
			if(dist.sqrMagnitude < realDistance) {
				newVelocity -= dist.normalized*2;
			}
		}
		// The probes start at a random angle and step by a quarter turn, so the four directions are
		// at right angles to each other.
		float start = Random.Range(0f, Mathf.PI*2);
		for(int i = 0; i < 4; i++) {
			realDistance = Random.Range(200f, 300f);
			float y = Mathf.Sin(start)*realDistance;
			float x = Mathf.Cos(start)*realDistance;
			start += Mathf.PI*0.5f;
			Vector3 dest = new Vector3(x, y, 0) + ourPosition;
			Vector3 startPos = new Vector3(x, y, 100) + ourPosition;
			Vector3 endPos = new Vector3(x, y, -100) + ourPosition;
			Vector3 ray = startPos - endPos;
			// A 200-unit ray along z through the probe point finds anything at that x and y.
			RaycastHit[] hits = Physics.RaycastAll(endPos, ray.normalized, ray.magnitude);
			foreach(RaycastHit h in hits) {
				GameObject hitObject = h.transform.gameObject;
				if(hitObject == gameObject) {
					continue;
				}
				// Water land and players do not block a probe; each other hit pushes away with
				// weight 3 and resets the fire timer.
				if(hitObject.tag == "Land") {
					scriptLand sLand = hitObject.GetComponent<scriptLand>();
					if(sLand.m_type == scriptLand.TYPE_WATER) {
						continue;
					}
				} else if(hitObject.tag == "Player") {
					continue;
				}
				newVelocity -= (dest - ourPosition).normalized*3;
				m_fireTimer = 0;
			}
		}
		if(closestRocket != null) {
			// Beyond 800 the UFO closes in and does not fire; nearer, it fires once per second.
			if(closestDistSqr > 800*800) {
				newVelocity += (closestRocket.position - ourPosition).normalized;
				m_fireTimer = 0;
			} else {
				float TIMER = 1;
				m_fireTimer += deltaTime;
				if(m_fireTimer > TIMER) {
					// Subtracting the interval keeps the leftover time instead of dropping it.
					m_fireTimer -= TIMER;
					Vector3 diff = (closestRocket.position - ourPosition).normalized;
					// The ball spawns 80 units ahead. If adding the UFO's own velocity makes it
					// slower than 500, plain 500 is used; for example, backing away at 200 gives
					// 300, so the velocity becomes 500.
					Vector3 ballPos = ourPosition + diff*80;
					float ballSpeed = 500;
					Vector3 ballVel = diff*ballSpeed + rigidbody.velocity;
					if(ballVel.magnitude < ballSpeed) {
						ballVel = diff*ballSpeed;
					}
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, 93, ballPos, 1, Quaternion.identity, ballVel, 0, true, Network.player.ToString(), -100);
				}
			}
		} else {
			m_fireTimer = 0;
		}
		// The steering direction adds 1500 × deltaTime, which is 30 at a 0.02 step, and then 5% of
		// the velocity is removed as damping.
		newVelocity = rigidbody.velocity + newVelocity.normalized*30*deltaTime*50;
		rigidbody.velocity = newVelocity*0.95f;
		// The UFO spins 30 degrees per second, or 150 while it has a target.
		float add = deltaTime*30;
		if(closestRocket != null) {
			add *= 5;
		}
		Vector3 locrot = transform.localRotation.eulerAngles;
		transform.localRotation = Quaternion.Euler(locrot.x, locrot.y+add, locrot.z);
	}

	[Obfuscar.Obfuscate]
	private void UpdateTurret(float deltaTime) {
		Transform turret = m_subPieces[0];
		float angle = turret.rotation.eulerAngles.z/180*Mathf.PI;
		// A Z angle of 0 points along +Y, and 90 degrees points along -X.
		Vector3 dir = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0);
		Vector2 dir2 = new Vector2(dir.x, dir.y);
		Transform closestRocket = null;
		float closestAngle = 999;
		bool dir3IsRight = true;
		Vector3 turretPosition = turret.position;
		float dir3z = 0f;
		float visionSqr = 0;
		float aiFireRate = 0;
		if(m_type == TYPE_TURRET_GUN) {
			visionSqr = TURRET_GUN_VISION*TURRET_GUN_VISION;
			aiFireRate = 0.7f;
		} else if(m_type == TYPE_TURRET_ROCKET) {
			visionSqr = TURRET_ROCKET_VISION*TURRET_ROCKET_VISION;
			aiFireRate = 1f;
		}
		List<Transform> rockets = scriptRocketShip.sm_instances;
		foreach(Transform tRocket in rockets) {
			Vector3 diff;
			if(!scriptMisc.IsInVisionRange(transform, tRocket, visionSqr, out diff)) {
				continue;
			}
			scriptRocketShip sRocket = tRocket.GetComponent<scriptRocketShip>();
			if(sRocket.GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) >= 0) {
				continue;
			}
			Vector2 diff2 = new Vector2(diff.x, diff.y);
			angle = scriptMisc.GetShortestAngle(dir2, diff2);
			if(angle < closestAngle) {
				closestRocket = tRocket;
				closestAngle = angle;
				// A negative z from the cross product means the target lies clockwise, so the
				// barrel turns by a negative angle.
				Vector3 dir3 = Vector3.Cross(dir.normalized, diff.normalized);
				dir3z = dir3.z;
				if(dir3.z < 0) {
					dir3IsRight = true;
				} else {
					dir3IsRight = false;
				}
			}
		}
		if(closestRocket != null) {
			Vector3 aimDir = dir.normalized;
			// |dir3z| is the sine of the aim error. Above 0.2 the barrel turns at full speed;
			// below it the speed scales down, so 0.1 gives 50 degrees per second when m_turnSpeed
			// is 100.
			float rotationMultiplier = dir3z;
			if(rotationMultiplier < 0) {
				rotationMultiplier = -rotationMultiplier;
			}
			if(rotationMultiplier > 0.2f) {
				rotationMultiplier = 1.0f;
			} else {
				rotationMultiplier *= 5.0f;
			}
			float rotateSpace = deltaTime*m_turnSpeed*rotationMultiplier;
			if(dir3IsRight) {
				turret.Rotate(0, 0, -rotateSpace);
			} else {
				turret.Rotate(0, 0, rotateSpace);
			}
			float turretLocalZRotation = turret.localRotation.eulerAngles.z;
			// Local angles between 90 and 270 are snapped to whichever limit is nearer.
			if(turretLocalZRotation > 90 && turretLocalZRotation <= 180) {
				turret.localRotation = Quaternion.Euler(0, 0, 90);
			} else if(turretLocalZRotation > 180 && turretLocalZRotation < 270) {
				turret.localRotation = Quaternion.Euler(0, 0, 270);
			}
			// The gun fires every 0.7 seconds and the rocket turret every 1 second, only while
			// |dir3z| is below 0.2.
			if(dir3z > -0.2f && dir3z < 0.2f && Network.isServer) {
				m_fireTimer += deltaTime;
				if(m_fireTimer > aiFireRate) {
					m_fireTimer -= aiFireRate;
					// The shot spawns 110 units along the aim direction at 500 plus the body's
					// velocity.
					Vector3 aimPos = turret.position + aimDir*110;
					Vector3 aimVel = aimDir*500;
					if(rigidbody != null) {
						aimVel += rigidbody.velocity;
					}
					if(m_type == TYPE_TURRET_GUN) {
						scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, 93, aimPos, 1, turret.rotation, aimVel, 0, true, Network.player.ToString(), -100);
					} else if(m_type == TYPE_TURRET_ROCKET) {
						scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, 94, aimPos, 1, turret.rotation, aimVel, 0, true, Network.player.ToString(), -100);
					}
				}
			} else {
				m_fireTimer = 0;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public void Rotate(float rotation) {
		rotation = CheckAngle(rotation);
		transform.Rotate(0, 0, rotation);
	}

	[Obfuscar.Obfuscate]
	public void SetRotation(float rotation) {
		rotation = CheckAngle(rotation);
		transform.rotation = Quaternion.Euler(0, 0, rotation);
	}

	[Obfuscar.Obfuscate]
	public void SetRotation(Quaternion rotation) {
		if(CAN_ROTATE[m_type]) {
			transform.rotation = rotation;
		} else {
			transform.rotation = Quaternion.identity;
		}
	}

	[Obfuscar.Obfuscate]
	public float CheckAngle(float angle) {
		if(CAN_ROTATE[m_type]) {
			return angle;
		} else {
			return 0;
		}
	}
	
	[Obfuscar.Obfuscate]
	public void SetScale(float scale) {
		float scaleModifier = SCALE_MODIFIER[m_type];
		if(scale < SCALE_MIN[m_type]/scaleModifier) {
			scale = SCALE_MIN[m_type]/scaleModifier;
		} else if(scale > SCALE_MAX[m_type]/scaleModifier) {
			scale = SCALE_MAX[m_type]/scaleModifier;
		}
		m_scale = scale;
		scale *= scaleModifier;
		float height = scale;
		if(m_type == TYPE_GRAVITY_FIELD) {
			height = transform.localScale.z;
		} else if(m_type == TYPE_STAR) {
			height = 1;
		}
		transform.localScale = new Vector3(scale, scale, height);
		Configure();
	}

	[Obfuscar.Obfuscate]
	public void Scale(float scale) {
		// Multiplies the current scale, with the same clamping.
		SetScale(m_scale*scale);
	}
	
	public void OnTriggerStay(Collider other) {
		HandleContact(other.gameObject, other.gameObject.transform.position);
	}
	
	public void OnTriggerEnter(Collider other) {
		HandleContact(other.gameObject, other.gameObject.transform.position);
	}
	
	public void OnCollisionEnter(Collision collision) {
		HandleContact(collision.gameObject, collision.contacts[0].point);
	}
	
	[Obfuscar.Obfuscate]
	private void HandleContact(GameObject gO, Vector3 collisionPos) {
		if(m_inEditor) {
			return;
		}
		string tag = gO.tag;
		if(tag == "Land") {
			scriptLand sLand = gO.GetComponent<scriptLand>();
			if(sLand.m_type == scriptLand.TYPE_WATER) {
				m_insideLand = scriptLand.TYPE_WATER;
				return;
			}
		}
		// Any contact except water land or an impulse bullet sets a mine's health to -1, so it
		// dies on the next server step.
		if(m_type == TYPE_MINE) {
			bool dieFromThis = true;
			if(tag == "Bullet") {
				scriptBullet bullet = gO.GetComponent<scriptBullet>();
				if(bullet.m_type == scriptBullet.TYPE_IMPULSE) {
					dieFromThis = false;
				}
			}
			if(dieFromThis) {
				m_health = -1;
			}
		}
	}
	
	[Obfuscar.Obfuscate]
	public void DoImpulseDamageInRadius(string senderID, float pX, float pY, float radius, float impulseMultiplier) {
		float mass = 1;
		if(rigidbody != null) {
			mass = rigidbody.mass;
		}
		if(m_type == TYPE_TURRET_GUN || m_type == TYPE_TURRET_ROCKET) {
			impulseMultiplier *= 0.25f;
		}
		scriptMisc.ApplyExplosionImpulse(transform, radius*impulseMultiplier*mass, new Vector3(pX, pY, 0), radius);
	}
	
	[Obfuscar.Obfuscate]
	public void DoDamageInRadius(string senderID, float pX, float pY, float radius, float damageMultiplier) {
		float damage;
		if(scriptMisc.IsHitByExplosion(pX, pY, radius, gameObject, out damage)) {
			damage *= damageMultiplier;
			m_health -= damage;
		}
	}
}
