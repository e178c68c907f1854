/*
 * Runs one rocket ship: per-type stats, health and fuel, two special-weapon slots, docking at
 * bases, collision and explosion damage, death, and the ship's visuals and looping sounds. Start
 * finds the owning player and spawns the thrust particles. Each FixedUpdate fills in stats the
 * first time, ticks timers, acts on collisions and water contact recorded since the last step,
 * handles landing, and runs UpdateEffects. It ends with a raycast against solid land. Damage and
 * death only happen on the copy whose NetworkView is locally owned; other copies mirror thrust,
 * heal, gun and fuel state through the bit flags in NetworkRigidbody.m_flags. sm_instances holds
 * every ship's transform from Awake until OnDisable.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class scriptRocketShip : MonoBehaviour
{
	/// <summary>
	/// Ship type indices; m_type selects the same column in every per-type table below.
	/// </summary>
	public const int TYPE_A = 0;
	public const int TYPE_B = 1;
	public const int TYPE_C = 2;
	public const int TYPE_D = 3;
	public const int TYPES_MAX = 4;
	/// <summary>
	/// Fraction of the maximum below which the owned ship loops the low-health warning sound.
	/// </summary>
	public const float WARNING_PCT_HEALTH = 0.2f;
	/// <summary>
	/// Fraction of the maximum below which the owned ship loops the low-fuel warning sound.
	/// </summary>
	public const float WARNING_PCT_FUEL = 0.2f;
	/// <summary>
	/// Applied by GetSpeedMax while m_insideLand is water.
	/// </summary>
	public const float SPEED_IN_WATER_MULTIPLIER = 0.65f;
	/// <summary>
	/// Minimum seconds between two collision or bounce sounds.
	/// </summary>
	public const float SFX_SKIP_TIME = 0.2f;
	public Material[] m_materialsDefault;
	public Material[] m_materialsCamouflageMyself;
	public Material[] m_materialsCamouflageOthers;
	public Material[] m_materialsWarpMyself;
	public Material[] m_materialsWarpOthers;
	/// <summary>
	/// One entry per gun slot (0 and 1), holding a scriptBullet type or TYPE_NONE.
	/// </summary>
	public int[] m_specialActivated = new int[2];
	/// <summary>
	/// Seconds left per slot; FixedUpdate counts down only positive entries and sends one
	/// deactivation when an entry crosses zero.
	/// </summary>
	public float[] m_specialTimeLeft = new float[2];
	public float m_health;
	public float m_fuel;
	/// <summary>
	/// Gun heat; FixedUpdate cools it and clamps it at zero, and pins it above m_gunOverheatMax1
	/// while warp or megathrust is active.
	/// </summary>
	public float m_gunOverheat1;
	public float m_gunOverheat2;
	/// <summary>
	/// Shared by all ships: Awake adds the transform and OnDisable removes it.
	/// </summary>
	public static List<Transform> sm_instances = new List<Transform>();
	/// <summary>
	/// Compared with m_landingTimeLimit in FixedUpdate; UpdateFuel, IncreaseVelocity and
	/// LeaveLanding reset it to zero.
	/// </summary>
	public float m_landingTimer;
	public bool m_landed;
	public Transform m_landedBase;
	public bool m_collidingWithABase;
	/// <summary>
	/// Stays false until the first FixedUpdate runs InitializeWhenNetworkConnectionIsAlive.
	/// </summary>
	private bool m_initialized;
	public int m_type = 1;
	public Transform m_explosionPrefabPlayer;
	public Transform m_explosionPrefabEnemy;
	public Transform m_explosionPrefabSuicide;
	/// <summary>
	/// Seconds that last-hit credit is kept; when it runs out, the credit goes back to this ship's
	/// own network player.
	/// </summary>
	public float m_lastHitTimer;
	/// <summary>
	/// Set by OnCollisionUpdate and consumed and cleared by the next FixedUpdate.
	/// </summary>
	private bool m_collided;
	private Vector3 m_collisionPosition;
	public float m_gunsLockedTimer;
	/// <summary>
	/// While positive, any recorded collision sets health to zero.
	/// </summary>
	public float m_dieIfCollisionTimer;
	public Transform m_prefabParticleSystemThrust;
	public Transform m_prefabParticleSystemThrustNoFuel;
	private Transform m_particleSystemThrust;
	private Transform m_particleSystemThrustNoFuel;
	public AudioSource m_sfxHeal;
	public AudioSource m_sfxThrust;
	public AudioSource m_sfxThrustNoFuel;
	public AudioSource m_sfxMachineGun;
	public AudioSource m_sfxFlamer;
	public AudioSource m_sfxWarningHealthLow;
	public AudioSource m_sfxWarningFuelLow;
	/// <summary>
	/// UpdateFuel sets it to 0.01 whenever fuel is burned; UpdateEffects treats a positive value as
	/// thrusting and counts it down.
	/// </summary>
	private float m_thrustParticlesTimer;
	public float m_turboThrustTimerS;
	/// <summary>
	/// Velocity captured in UpdateEffects; the next step's collision sound uses its magnitude for
	/// loudness.
	/// </summary>
	private Vector3 m_oldVelocity = Vector3.zero;
	/// <summary>
	/// Position at the end of the last FixedUpdate; the land raycast puts the ship back here on a
	/// hit.
	/// </summary>
	public Vector3 m_oldPosition = Vector3.zero;
	public float m_oldAIPositionTimerS;
	public Vector3 m_oldAIPosition = Vector3.zero;
	private bool m_playSFXCollision;
	/// <summary>
	/// Land type of the last collision; rubber picks the bounce sound, anything else the plain
	/// collision sound.
	/// </summary>
	private int m_playSFXCollisionType = -1;
	private float m_playSFXCollisionSkipperS;
	public bool m_suicidePressed;
	/// <summary>
	/// Display strings indexed by m_type.
	/// </summary>
	public readonly string[] TYPE_STRING_TITLE = new string[4]
	{
		"CUTTLEFISH",
		"RETRO ROCKET",
		"MOSQUITO",
		"OCTOPUS"
	};
	public readonly string[] TYPE_STRING_DESCRIPTION = new string[4]
	{
		"STRONG, BUT SLOW, LOTS OF FUEL",
		"MEDIUM IN EVERY WAY",
		"FAST, BUT WEAK, LITTLE FUEL",
		"STRONG, MEDIUM SPEED, BUT WEAK THRUST, LITTLE FUEL"
	};
	/// <summary>
	/// Percentages of the base values that UpdateModifiers multiplies in, one per type.
	/// </summary>
	public readonly int[] MODIFIER_HEALTH_MAX = new int[4]
	{
		115,
		100,
		85,
		115
	};
	public readonly int[] MODIFIER_FUEL_MAX = new int[4]
	{
		300,
		270,
		240,
		210
	};
	public readonly int[] MODIFIER_SPEED_MAX = new int[4]
	{
		150,
		170,
		190,
		170
	};
	public readonly int[] MODIFIER_SIZE = new int[4]
	{
		120,
		100,
		80,
		80
	};
	public readonly int[] MODIFIER_THRUST_POWER = new int[4]
	{
		90,
		110,
		130,
		70
	};
	public readonly int[] MODIFIER_TURN_SPEED = new int[4]
	{
		85,
		100,
		115,
		100
	};
	/// <summary>
	/// Scales how far the thrust particles sit from the ship in AttachParticleToTransform.
	/// </summary>
	public readonly float[] MULTIPLIER_PS_DISTANCE = new float[4]
	{
		0.7f,
		0.5f,
		0.4f,
		0.3f
	};
	public scriptRemotePlayer m_remotePlayer;
	public bool m_dead;
	public bool m_explosionWhenDies = true;
	/// <summary>
	/// Killer credit passed to SendMyDeath; Start sets it to the ship's own ID, so a death with no
	/// recent hit credits the ship itself.
	/// </summary>
	public string m_lastHitByPlayer = string.Empty;
	public int m_lastHitByPlayerIndex = -1;
	/// <summary>
	/// scriptBullet type of the gun currently held, or -1; UpdateEffects turns machine gun and
	/// flamer into flag bits 8 and 4.
	/// </summary>
	public int m_gunButtonDown1 = -1;
	public int m_gunButtonDown2 = -1;
	/// <summary>
	/// These defaults are overwritten by UpdateModifiers before play.
	/// </summary>
	public float m_healthMax = 100f;
	public float m_fuelMax = 30f;
	public float m_speedMax = 350f;
	public float m_size = 1f;
	public float m_thrustPower = 13f;
	public float m_turnSpeed = 4f;
	public float m_fuelConsumptionRate = 1f;
	public float m_gunOverheatMax1 = 2f;
	public float m_gunOverheatMax2 = 2f;
	public float m_landingTimeLimit = 2f;
	public int m_landedBaseType = -1;
	public float m_explosionRadius = 60f;
	public scriptPlayer m_localPlayer;
	public bool m_started;
	public float m_aliveTimeS;
	private bool m_quit;
	public Transform[] m_specialWeaponVisualizations = new Transform[2];
	/// <summary>
	/// TYPE_WATER while a water trigger touched the ship since the last FixedUpdate, which resets
	/// it to TYPE_NONE each step.
	/// </summary>
	public int m_insideLand = -1;
	/// <summary>
	/// Value of m_insideLand from the previous step; a change into or out of water plays a splash.
	/// </summary>
	public int m_insideLandOld = -1;

	[Obfuscar.Obfuscate]
	public void GetTypeStrings(out string title, out string description)
	{
		// m_type must be 0..3, since there is no range check.
		title = TYPE_STRING_TITLE[m_type];
		description = TYPE_STRING_DESCRIPTION[m_type];
	}

	[Obfuscar.Obfuscate]
	public int UpdateType(int direction)
	{
		// Wraps m_type within 0..2: from 2 with +1 it becomes 0, from 0 with -1 it becomes 2. Type
		// 3 can only be set through SetType.
		int lastType = 2;
		m_type += direction;
		if (m_type < 0)
		{
			m_type = lastType;
		}
		if (m_type > lastType)
		{
			m_type = 0;
		}
		UpdateModifiers();
		return m_type;
	}

	[Obfuscar.Obfuscate]
	public bool SpecialWeaponActivated(int gunID, int gunType, float timeLeft)
	{
		// Returns true and changes nothing if the slot already holds this type; otherwise it
		// installs the type and returns false.
		if (m_specialActivated[gunID] == gunType)
		{
			return true;
		}
		// Activating warp clears the other slot first, so warp starts alone.
		if (gunType == scriptBullet.TYPE_WARP)
		{
			if (gunID == 0)
			{
				SpecialWeaponDeactivated(1);
			}
			else
			{
				SpecialWeaponDeactivated(0);
			}
		}
		m_specialActivated[gunID] = gunType;
		m_specialTimeLeft[gunID] = timeLeft;
		// Sets the cap directly, so a megathrust jump takes effect at once instead of ramping
		// through DampenValue.
		m_speedMax = GetSpeedMax();
		return false;
	}

	[Obfuscar.Obfuscate]
	public int GetSpecialWeaponSlot(int gunType)
	{
		// Slot 0 is checked first and wins if both slots hold the type; -1 means the type is not
		// active.
		for (int i = 0; i < 2; i++)
		{
			if (m_specialActivated[i] == gunType)
			{
				return i;
			}
		}
		return -1;
	}

	[Obfuscar.Obfuscate]
	public void SpecialWeaponDeactivated(int gunID)
	{
		// Does not recompute m_speedMax; FixedUpdate's DampenValue lowers it gradually after
		// megathrust ends.
		m_specialActivated[gunID] = scriptBullet.TYPE_NONE;
		m_specialTimeLeft[gunID] = 0f;
		ClearWeaponVisualization(gunID);
	}

	[Obfuscar.Obfuscate]
	public void ProcessSpecialWeapons()
	{
		// Sends a deactivation for each occupied slot, tagged with the local player index or -1
		// when there is no local player; docking calls this.
		for (int i = 0; i < 2; i++)
		{
			if (m_specialActivated[i] != scriptBullet.TYPE_NONE)
			{
				scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex);
			}
		}
	}

	[Obfuscar.Obfuscate]
	public int GetSpecialWeaponActivated(int gunID)
	{
		return m_specialActivated[gunID];
	}

	[Obfuscar.Obfuscate]
	public void SetType(int type)
	{
		m_type = type;
		UpdateModifiers();
	}

	[Obfuscar.Obfuscate]
	public void UpdateModifiers()
	{
		// Example for type 0: health 115, fuel 30*300% = 90, size 1.2, thrust 9, turn 2.55,
		// explosion radius 72, mass 7.2.
		m_healthMax = 100f * MODIFIER_HEALTH_MAX[m_type] * 0.01f;
		// Max health drops to 75% when the version code is "CN" or the system or culture language
		// is Chinese, for example 100 to 75.
		if (scriptNetworkManager.sm_versionCC == "CN" || Application.systemLanguage == SystemLanguage.Chinese || CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho" || CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
		{
			m_healthMax *= 0.75f;
		}
		m_fuelMax = 30f * MODIFIER_FUEL_MAX[m_type] * 0.01f;
		m_size = 1f * MODIFIER_SIZE[m_type] * 0.01f;
		m_thrustPower = 10f * MODIFIER_THRUST_POWER[m_type] * 0.01f;
		m_turnSpeed = 3f * MODIFIER_TURN_SPEED[m_type] * 0.01f;
		m_explosionRadius = 60f * MODIFIER_SIZE[m_type] * 0.01f;
		m_speedMax = GetSpeedMax();
		// Needs a Rigidbody on the same object, or GetComponent returns null and this line throws.
		GetComponent<Rigidbody>().mass = 6f * MODIFIER_SIZE[m_type] * 0.01f;
	}

	[Obfuscar.Obfuscate]
	public float GetSpeedMax()
	{
		// Type 1 gives 500*170% = 850; megathrust makes it 2125, water makes it 552.5, and both
		// give 1381.25.
		float speedMax = 500f * MODIFIER_SPEED_MAX[m_type] * 0.01f;
		if (GetSpecialWeaponSlot(scriptBullet.TYPE_MEGATHRUST) >= 0)
		{
			speedMax *= 2.5f;
		}
		if (m_insideLand == scriptLand.TYPE_WATER)
		{
			speedMax *= SPEED_IN_WATER_MULTIPLIER;
		}
		return speedMax;
	}

	/// <summary>
	/// Stats must be computed before health and fuel are filled to their maximums, so
	/// UpdateModifiers runs first.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void InitializeWhenNetworkConnectionIsAlive()
	{
		UpdateModifiers();
		m_health = m_healthMax;
		m_fuel = m_fuelMax;
		m_initialized = true;
	}

	private void Awake()
	{
		// Registered in Awake so the list holds the ship before any Start runs.
		sm_instances.Add(transform);
	}

	private void Start()
	{
		string playerID;
		int playerLocalID;
		// The ship's own network identity becomes its first last-hit credit.
		scriptNetworkID.GetNetworkID(transform, out playerID, out playerLocalID);
		m_lastHitByPlayer = playerID;
		m_lastHitByPlayerIndex = playerLocalID;
		// Null for ships with no matching match-data player; every later use of m_remotePlayer
		// checks for that.
		m_remotePlayer = scriptMatchData.GetPlayerWithID(playerID, playerLocalID);
		if (m_remotePlayer != null)
		{
			m_remotePlayer.m_lastKilledByWithColor = null;
			m_remotePlayer.m_labelVisibility = true;
		}
		GameObject visualizationGameObject = GetVisualizationGameObject();
		// The default materials are captured before any camouflage or warp swap, so
		// GetCamouflageOff and GetWarpOff can restore them.
		m_materialsDefault = visualizationGameObject.GetComponent<Renderer>().materials;
		UpdateMaterialColorFromRemotePlayerColor(all: false);
		m_oldPosition = GetComponent<Rigidbody>().position;
		for (int i = 0; i < 2; i++)
		{
			m_specialWeaponVisualizations[i] = null;
			m_specialTimeLeft[i] = 0f;
			m_specialActivated[i] = scriptBullet.TYPE_NONE;
		}
		// Both particle systems exist for the ship's whole life with emission off; UpdateEffects
		// only toggles emission.
		m_particleSystemThrust = InstantiateParticle(m_prefabParticleSystemThrust);
		m_particleSystemThrustNoFuel = InstantiateParticle(m_prefabParticleSystemThrustNoFuel);
		m_started = true;
	}

	[Obfuscar.Obfuscate]
	private void LastHittedByUpdate(string playerID, int playerLocalID)
	{
		// Hits are ignored once the ship is dead or out of health, and for local IDs of -100 or
		// below. Valid hits keep their credit for 3 seconds.
		if (!m_dead && m_health > 0f && playerLocalID > -100)
		{
			m_lastHitByPlayer = playerID;
			m_lastHitByPlayerIndex = playerLocalID;
			m_lastHitTimer = 3f;
		}
	}

	private void OnApplicationQuit()
	{
		// Lets OnDisable skip explosions while the application shuts down.
		m_quit = true;
	}

	private void OnDisable()
	{
		// Runs on every disable, so a disabled ship explodes unless m_quit or m_explosionWhenDies
		// prevents it.
		CreateExplosions();
		sm_instances.Remove(transform);
	}

	[Obfuscar.Obfuscate]
	private void CreateExplosions()
	{
		// The ship is marked dead even when quitting.
		m_dead = true;
		if (m_quit)
		{
			return;
		}
		if (!scriptGameController.sm_disabled && m_explosionWhenDies)
		{
			if (m_suicidePressed)
			{
				// The suicide effect spawns at z+10 in addition to, not instead of, the normal
				// explosion at z-10.
				Instantiate(m_explosionPrefabSuicide, rigidbody.position + new Vector3(0f, 0f, 10f), Quaternion.identity);
			}
			// The owner's copy uses the player explosion prefab; every other copy uses the enemy
			// one.
			if (GetComponent<NetworkView>().isMine)
			{
				Instantiate(m_explosionPrefabPlayer, rigidbody.position + new Vector3(0f, 0f, -10f), Quaternion.identity);
			}
			else
			{
				Instantiate(m_explosionPrefabEnemy, rigidbody.position + new Vector3(0f, 0f, -10f), Quaternion.identity);
			}
		}
		// Weapon visualizations and particles are cleaned up even when no explosion is spawned.
		ClearWeaponVisualization(0);
		ClearWeaponVisualization(1);
		// DestroyParticle always returns null, which clears the field.
		m_particleSystemThrust = DestroyParticle(m_particleSystemThrust);
		m_particleSystemThrustNoFuel = DestroyParticle(m_particleSystemThrustNoFuel);
	}

	[Obfuscar.Obfuscate]
	public static Color ColorOfPlayer(scriptRocketShip sRS)
	{
		// Lookup order is remote player colour, then the local player's profile colour, then
		// white.
		if (sRS.m_remotePlayer != null)
		{
			return sRS.m_remotePlayer.m_colorColor;
		}
		if (sRS.m_localPlayer != null)
		{
			int profileIndexForLocalPlayer = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(sRS.m_localPlayer.m_localPlayerIndex);
			if (profileIndexForLocalPlayer > -1)
			{
				return scriptPlayerProfiles.sm_colors[profileIndexForLocalPlayer];
			}
		}
		return Color.white;
	}

	[Obfuscar.Obfuscate]
	public static string PlayerNameOfPlayer(scriptRocketShip sRS)
	{
		// Same lookup order as ColorOfPlayer; null when neither source gives a name.
		if (sRS.m_remotePlayer != null)
		{
			return sRS.m_remotePlayer.m_name;
		}
		if (sRS.m_localPlayer != null)
		{
			int profileIndexForLocalPlayer = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(sRS.m_localPlayer.m_localPlayerIndex);
			if (profileIndexForLocalPlayer > -1)
			{
				return scriptPlayerProfiles.sm_names[profileIndexForLocalPlayer];
			}
		}
		return null;
	}

	[Obfuscar.Obfuscate]
	public void RPCGetCamouflageBy(bool myself)
	{
		GameObject visualizationGameObject = GetVisualizationGameObject();
		// In local multiplayer mode the "others" materials are always used, so the label is hidden
		// too.
		if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
		{
			myself = false;
		}
		if (myself)
		{
			visualizationGameObject.GetComponent<Renderer>().materials = m_materialsCamouflageMyself;
		}
		else
		{
			visualizationGameObject.GetComponent<Renderer>().materials = m_materialsCamouflageOthers;
			if (m_remotePlayer != null)
			{
				m_remotePlayer.m_labelVisibility = false;
			}
		}
		// The renderer's main material is set to the first entry of the new set.
		visualizationGameObject.GetComponent<Renderer>().material = visualizationGameObject.GetComponent<Renderer>().materials[0];
		Transform visualization = visualizationGameObject.transform;
		// Clears the yaw that thrusting builds up in UpdateEffects, so the camouflaged mesh sits
		// level.
		Vector3 angles = visualization.localRotation.eulerAngles;
		angles.y = 0f;
		visualization.localRotation = Quaternion.Euler(angles);
		// Only the first material is recoloured with the player colour.
		UpdateMaterialColorFromRemotePlayerColor(all: false);
	}

	[Obfuscar.Obfuscate]
	public void GetCamouflageOff()
	{
		GameObject visualizationGameObject = GetVisualizationGameObject();
		visualizationGameObject.GetComponent<Renderer>().materials = m_materialsDefault;
		visualizationGameObject.GetComponent<Renderer>().material = visualizationGameObject.GetComponent<Renderer>().materials[0];
		if (m_remotePlayer != null)
		{
			m_remotePlayer.m_labelVisibility = true;
		}
		UpdateMaterialColorFromRemotePlayerColor(all: false);
	}

	[Obfuscar.Obfuscate]
	public void RPCGetWarpBy(bool myself)
	{
		GameObject visualizationGameObject = GetVisualizationGameObject();
		// Unlike camouflage, warp has no local-multiplayer override, no yaw reset and no recolour.
		if (myself)
		{
			visualizationGameObject.GetComponent<Renderer>().materials = m_materialsWarpMyself;
		}
		else
		{
			visualizationGameObject.GetComponent<Renderer>().materials = m_materialsWarpOthers;
			if (m_remotePlayer != null)
			{
				m_remotePlayer.m_labelVisibility = false;
			}
		}
		visualizationGameObject.GetComponent<Renderer>().material = visualizationGameObject.GetComponent<Renderer>().materials[0];
	}

	[Obfuscar.Obfuscate]
	public void GetWarpOff()
	{
		GameObject visualizationGameObject = GetVisualizationGameObject();
		visualizationGameObject.GetComponent<Renderer>().materials = m_materialsDefault;
		visualizationGameObject.GetComponent<Renderer>().material = visualizationGameObject.GetComponent<Renderer>().materials[0];
		if (m_remotePlayer != null)
		{
			m_remotePlayer.m_labelVisibility = true;
		}
		UpdateMaterialColorFromRemotePlayerColor(all: false);
	}

	[Obfuscar.Obfuscate]
	public void UpdateMaterialColorFromRemotePlayerColor(bool all = false)
	{
		// Does nothing for ships without a remote player.
		if (m_remotePlayer == null)
		{
			return;
		}
		GameObject visualizationGameObject = GetVisualizationGameObject();
		Color colorColor = m_remotePlayer.m_colorColor;
		Material[] materials = visualizationGameObject.GetComponent<Renderer>().materials;
		int count = materials.Length;
		// Unless all is true, only the first material is recoloured; alpha always keeps each
		// material's own value.
		if (!all && count > 1)
		{
			count = 1;
		}
		for (int i = 0; i < count; i++)
		{
			Material material = materials[i];
			material.color = new Color(colorColor.r, colorColor.g, colorColor.b, material.color.a);
		}
		visualizationGameObject.GetComponent<Renderer>().material.color = new Color(colorColor.r, colorColor.g, colorColor.b, visualizationGameObject.GetComponent<Renderer>().material.color.a);
	}

	[Obfuscar.Obfuscate]
	public GameObject GetVisualizationGameObject()
	{
		// Needs a child named "Visualization"; without it .gameObject is read from null and
		// throws.
		return transform.FindChild("Visualization").gameObject;
	}

	[Obfuscar.Obfuscate]
	public Transform InstantiateParticle(Transform prefabT)
	{
		// Spawned at (0,0,1) and moved into place each step by AttachParticleToTransform.
		Transform instance = (Transform)Instantiate(prefabT, new Vector3(0f, 0f, 1f), Quaternion.identity);
		ParticleSystem emitter = instance.GetComponent<ParticleSystem>();
		// Playing with emission off keeps the system alive, so later code only flips
		// enableEmission.
		emitter.Play();
		emitter.enableEmission = false;
		return instance;
	}

	[Obfuscar.Obfuscate]
	public Transform DestroyParticle(Transform pST)
	{
		// Null-safe, and returns null so callers can clear their field in one assignment.
		if (pST == null)
		{
			return null;
		}
		ParticleSystem emitter = pST.GetComponent<ParticleSystem>();
		emitter.enableEmission = false;
		// The one-second delay lets particles already emitted fade out before the object goes.
		Destroy(pST.gameObject, 1f);
		return null;
	}

	[Obfuscar.Obfuscate]
	public void SetWeaponVisualization(Transform effect, int gunID, float offsetZ)
	{
		// Stored so LateUpdate can keep it on the ship and ClearWeaponVisualization can destroy
		// it.
		m_specialWeaponVisualizations[gunID] = effect;
	}

	[Obfuscar.Obfuscate]
	public void ClearWeaponVisualization(int gunID)
	{
		if (m_specialWeaponVisualizations[gunID] != null)
		{
			Destroy(m_specialWeaponVisualizations[gunID].gameObject);
			m_specialWeaponVisualizations[gunID] = null;
		}
	}

	[Obfuscar.Obfuscate]
	public void UpdateFuel(Vector3 forward, float fuelBurnMultiplier, float thrustMultiplier, float deltaTime)
	{
		// Any thrust call cancels docking.
		m_landed = false;
		m_landingTimer = 0f;
		// Camouflage doubles the fuel burn.
		if (GetSpecialWeaponSlot(scriptBullet.TYPE_CAMOUFLAGE) >= 0)
		{
			fuelBurnMultiplier *= 2f;
		}
		if (fuelBurnMultiplier > 0f)
		{
			// Marks this step as thrusting for UpdateEffects' particles and sounds.
			m_thrustParticlesTimer = 0.01f;
		}
		if (m_fuel > 0f)
		{
			// Example: rate 1, multiplier 1 and a 0.02 s step burn 0.02 fuel, so type 1's 81 fuel
			// lasts 81 seconds of thrust.
			m_fuel -= deltaTime * m_fuelConsumptionRate * fuelBurnMultiplier;
			if (m_fuel <= 0f)
			{
				m_fuel = 0f;
				// Running dry while camouflaged sends a deactivation for each camouflage slot.
				if (GetSpecialWeaponSlot(scriptBullet.TYPE_CAMOUFLAGE) >= 0)
				{
					for (int i = 0; i < 2; i++)
					{
						if (m_specialActivated[i] == scriptBullet.TYPE_CAMOUFLAGE)
						{
							scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex);
						}
					}
				}
			}
		}
		if (m_fuel <= 0f && fuelBurnMultiplier > 0f)
		{
			// With no fuel the thrust still works at 20%.
			thrustMultiplier = 0.2f;
		}
		// Example: type 1 thrust 11, multiplier 1 and a 0.02 s step add 22 to the velocity along
		// forward.
		rigidbody.velocity += forward * m_thrustPower * thrustMultiplier * deltaTime * 100f;
	}

	[Obfuscar.Obfuscate]
	public void IncreaseVelocity(Vector3 forward)
	{
		m_landed = false;
		m_landingTimer = 0f;
		// Adds the vector straight to velocity with no fuel cost, and also cancels docking.
		GetComponent<Rigidbody>().velocity += forward;
	}

	[Obfuscar.Obfuscate]
	private void UpdateEffects(float deltaTime)
	{
		// Saved for the next step's collision sound loudness.
		m_oldVelocity = GetComponent<Rigidbody>().velocity;
		bool isMine = GetComponent<NetworkView>().isMine;
		bool warp = GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) >= 0;
		bool camouflage = GetSpecialWeaponSlot(scriptBullet.TYPE_CAMOUFLAGE) >= 0;
		NetworkRigidbody networkRigidbody = GetComponent<NetworkRigidbody>();
		// Flag bits: 1 thrusting, 2 healing, 4 flamer, 8 machine gun, 16 no fuel. The owned ship
		// builds them and publishes them; other copies read them.
		int flags = 0;
		if (!isMine)
		{
			flags = networkRigidbody.m_flags;
		}
		// The owned ship checks its own fuel, while copies trust bit 16.
		bool hasFuel = true;
		if (isMine)
		{
			hasFuel = (m_fuel > 0f);
		}
		else if ((flags & 0x10) != 0)
		{
			hasFuel = false;
		}
		// A positive timer or bit 1 means thrusting.
		bool thrusting = m_thrustParticlesTimer > 0f;
		if ((flags & 1) != 0)
		{
			thrusting = true;
		}
		// Warped ships owned elsewhere show no thrust.
		if (warp && !isMine)
		{
			thrusting = false;
		}
		if (thrusting)
		{
			// Spins the mesh around its y axis at 200 degrees per second while thrusting, except
			// under camouflage.
			if (!camouflage)
			{
				Transform visualization = GetVisualizationGameObject().transform;
				Vector3 angles = visualization.localRotation.eulerAngles;
				angles.y += deltaTime * 200f;
				visualization.localRotation = Quaternion.Euler(angles);
			}
			flags |= 1;
			// Looping sources are created once per ship and then only started and stopped.
			if (m_sfxThrust == null)
			{
				m_sfxThrust = scriptSFXManager.Play(scriptSFXManager.SFX_THRUST, transform, loop: true);
			}
			if (m_sfxThrustNoFuel == null)
			{
				m_sfxThrustNoFuel = scriptSFXManager.Play(scriptSFXManager.SFX_THRUST_NO_FUEL, transform, loop: true);
			}
			// Exactly one of the two thrust loops plays, chosen by fuel.
			if (!hasFuel)
			{
				if (m_sfxThrustNoFuel != null && !m_sfxThrustNoFuel.isPlaying)
				{
					m_sfxThrustNoFuel.Play();
				}
				if (m_sfxThrust != null && m_sfxThrust.isPlaying)
				{
					m_sfxThrust.Stop();
				}
			}
			else
			{
				if (m_sfxThrust != null && !m_sfxThrust.isPlaying)
				{
					m_sfxThrust.Play();
				}
				if (m_sfxThrustNoFuel != null && m_sfxThrustNoFuel.isPlaying)
				{
					m_sfxThrustNoFuel.Stop();
				}
			}
		}
		else
		{
			if (m_sfxThrust != null && m_sfxThrust.isPlaying)
			{
				m_sfxThrust.Stop();
			}
			if (m_sfxThrustNoFuel != null && m_sfxThrustNoFuel.isPlaying)
			{
				m_sfxThrustNoFuel.Stop();
			}
		}
		// Both systems are repositioned every step, even the one not emitting.
		if (m_particleSystemThrust != null)
		{
			AttachParticleToTransform(m_particleSystemThrust, transform);
		}
		if (m_particleSystemThrustNoFuel != null)
		{
			AttachParticleToTransform(m_particleSystemThrustNoFuel, transform);
		}
		// The no-fuel system emits when the tank is empty and the normal one otherwise; the other
		// is switched off.
		Transform thrustParticles = m_particleSystemThrust;
		if (!hasFuel)
		{
			thrustParticles = m_particleSystemThrustNoFuel;
			DisableParticleEmission(m_particleSystemThrust);
		}
		else
		{
			DisableParticleEmission(m_particleSystemThrustNoFuel);
		}
		if (thrustParticles != null)
		{
			ParticleSystem emitter = thrustParticles.GetComponent<ParticleSystem>();
			// The owner emits while the thrust timer is positive and counts it down, so emission
			// lasts about one step after the last burn.
			if (isMine)
			{
				if (m_thrustParticlesTimer > 0f)
				{
					m_thrustParticlesTimer -= deltaTime;
					emitter.enableEmission = true;
				}
				else
				{
					emitter.enableEmission = false;
				}
			}
			else if ((flags & 1) != 0 && !warp)
			{
				emitter.enableEmission = true;
			}
			else
			{
				emitter.enableEmission = false;
			}
			// Warp turns the particles black, and local multiplayer hides them completely.
			if (warp)
			{
				emitter.startColor = new Color(0f, 0f, 0f, 1f);
				if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
				{
					emitter.enableEmission = false;
				}
			}
			else if (camouflage)
			{
				// Camouflaged thrust is nearly invisible (alpha 0.05), except on the owner's own
				// online view (alpha 0.3).
				if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
				{
					emitter.startColor = new Color(1f, 1f, 1f, 0.05f);
				}
				else if (isMine)
				{
					emitter.startColor = new Color(1f, 1f, 1f, 0.3f);
				}
				else
				{
					emitter.startColor = new Color(1f, 1f, 1f, 0.05f);
				}
			}
			else
			{
				emitter.startColor = new Color(1f, 1f, 1f, 1f);
			}
		}
		// Heal sound plays while docked, while a heal weapon is active, or when a remote copy
		// reports bit 2.
		if (m_landed || GetSpecialWeaponSlot(scriptBullet.TYPE_HEAL) >= 0 || (flags & 2) != 0)
		{
			flags |= 2;
			if (m_sfxHeal == null)
			{
				m_sfxHeal = scriptSFXManager.Play(scriptSFXManager.SFX_HEAL, transform, loop: true);
			}
			if (m_sfxHeal != null && !m_sfxHeal.isPlaying)
			{
				m_sfxHeal.Play();
			}
		}
		else if (m_sfxHeal != null && m_sfxHeal.isPlaying)
		{
			m_sfxHeal.Stop();
		}
		// Only the owned ship publishes flags, so the gun and no-fuel bits come from its own
		// state.
		if (isMine)
		{
			if (m_gunButtonDown1 == scriptBullet.TYPE_MACHINE_GUN || m_gunButtonDown2 == scriptBullet.TYPE_MACHINE_GUN)
			{
				flags |= 8;
			}
			if (m_gunButtonDown1 == scriptBullet.TYPE_FLAMER || m_gunButtonDown2 == scriptBullet.TYPE_FLAMER)
			{
				flags |= 4;
			}
			if (m_fuel <= 0f)
			{
				flags |= 16;
			}
			networkRigidbody.m_flags = flags;
		}
		if ((flags & 8) != 0)
		{
			if (m_sfxMachineGun == null)
			{
				m_sfxMachineGun = scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_MACHINE_GUN, transform, loop: true);
			}
			if (m_sfxMachineGun != null && !m_sfxMachineGun.isPlaying)
			{
				m_sfxMachineGun.Play();
			}
		}
		else if (m_sfxMachineGun != null && m_sfxMachineGun.isPlaying)
		{
			m_sfxMachineGun.Stop();
		}
		if ((flags & 4) != 0)
		{
			if (m_sfxFlamer == null)
			{
				m_sfxFlamer = scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_FLAMER, transform, loop: true);
			}
			if (m_sfxFlamer != null && !m_sfxFlamer.isPlaying)
			{
				m_sfxFlamer.Play();
			}
		}
		else if (m_sfxFlamer != null && m_sfxFlamer.isPlaying)
		{
			m_sfxFlamer.Stop();
		}
		// Warning sounds are only for the owner.
		if (!isMine)
		{
			return;
		}
		// Example: type 1 with 100 max health warns below 20 health.
		if (m_health / m_healthMax < WARNING_PCT_HEALTH)
		{
			if (m_sfxWarningHealthLow == null)
			{
				m_sfxWarningHealthLow = scriptSFXManager.Play(scriptSFXManager.SFX_WARNING_HEALTH_LOW, transform, loop: true);
			}
			if (m_sfxWarningHealthLow != null && !m_sfxWarningHealthLow.isPlaying)
			{
				m_sfxWarningHealthLow.Play();
			}
		}
		else if (m_sfxWarningHealthLow != null && m_sfxWarningHealthLow.isPlaying)
		{
			m_sfxWarningHealthLow.Stop();
		}
		if (m_fuel / m_fuelMax < WARNING_PCT_FUEL)
		{
			if (m_sfxWarningFuelLow == null)
			{
				m_sfxWarningFuelLow = scriptSFXManager.Play(scriptSFXManager.SFX_WARNING_FUEL_LOW, transform, loop: true);
			}
			if (m_sfxWarningFuelLow != null && !m_sfxWarningFuelLow.isPlaying)
			{
				m_sfxWarningFuelLow.Play();
			}
		}
		else if (m_sfxWarningFuelLow != null && m_sfxWarningFuelLow.isPlaying)
		{
			m_sfxWarningFuelLow.Stop();
		}
	}

	[Obfuscar.Obfuscate]
	private void AttachParticleToTransform(Transform follower, Transform target)
	{
		float distance = MULTIPLIER_PS_DISTANCE[m_type];
		// The angle is the ship's z rotation plus 180 degrees, in radians.
		float angle = (target.rotation.eulerAngles.z + 180f) / 180f * Mathf.PI;
		// The offset is (-sin, cos) * 180/pi * distance. For z = 0 and type 1 (0.5) that is about
		// 28.6 units along -y from the ship centre, rotating with the ship.
		follower.position = target.GetComponent<Rigidbody>().position + new Vector3(0f - Mathf.Sin(angle) * 180f / Mathf.PI, Mathf.Cos(angle) * 180f / Mathf.PI, 0f) * distance;
		angle = (target.rotation.eulerAngles.z - 90f) / 180f * Mathf.PI;
		// The Euler angles are built from the sine and cosine of z-90 degrees, scaled by 180/pi.
		follower.rotation = Quaternion.Euler(new Vector3(0f - Mathf.Sin(angle) * 180f / Mathf.PI, Mathf.Cos(angle) * 180f / Mathf.PI, 0f));
	}

	[Obfuscar.Obfuscate]
	public void DisableParticleEmission(Transform pST)
	{
		if (pST != null)
		{
			ParticleSystem emitter = pST.GetComponent<ParticleSystem>();
			if (emitter.isPlaying)
			{
				// Only a playing system is changed; null input is ignored.
				emitter.enableEmission = false;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public static float DampenValue(float speed, float max, float deltaTime)
	{
		// Moves speed toward max by 500 units per second without passing it. Example: from 2125 to
		// 850 in 0.02 s steps drops 10 per step and takes about 2.55 s.
		if (speed > max)
		{
			speed -= deltaTime * 500f;
			if (speed < max)
			{
				speed = max;
			}
		}
		else if (speed < max)
		{
			speed += deltaTime * 500f;
			if (speed > max)
			{
				speed = max;
			}
		}
		return speed;
	}

	private void FixedUpdate()
	{
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
		float deltaTime = Time.deltaTime;
		if (!m_initialized)
		{
			// Runs on the first physics step, after Start has resolved the network identity.
			InitializeWhenNetworkConnectionIsAlive();
		}
		m_aliveTimeS += deltaTime;
		if (m_lastHitTimer > 0f)
		{
			m_lastHitTimer -= deltaTime;
			if (m_lastHitTimer <= 0f)
			{
				// When the credit expires, the kill credit goes back to this machine's network
				// player and the local player index.
				m_lastHitByPlayer = Network.player.ToString();
				m_lastHitByPlayerIndex = m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex;
			}
		}
		// Keeps counting below zero; a negative value means a collision sound may play.
		m_playSFXCollisionSkipperS -= deltaTime;
		bool megathrust = GetSpecialWeaponSlot(scriptBullet.TYPE_MEGATHRUST) >= 0;
		float speedMax = GetSpeedMax();
		// A raised cap (megathrust) is set directly elsewhere; a lowered cap is approached here at
		// 500 per second.
		m_speedMax = DampenValue(m_speedMax, speedMax, deltaTime);
		for (int i = 0; i < 2; i++)
		{
			if (m_specialTimeLeft[i] <= 0f)
			{
				continue;
			}
			m_specialTimeLeft[i] -= deltaTime;
			// Because only positive entries are ticked, this fires once per activation.
			if (m_specialTimeLeft[i] <= 0f)
			{
				scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex);
			}
		}
		if (m_gunsLockedTimer > 0f)
		{
			m_gunsLockedTimer -= deltaTime;
		}
		// While this timer runs, any collision recorded last step is fatal.
		if (m_dieIfCollisionTimer > 0f)
		{
			m_dieIfCollisionTimer -= deltaTime;
			if (m_collided)
			{
				m_health = 0f;
			}
		}
		// Collision state is consumed here once per step, however many contacts set it.
		if (m_collided)
		{
			m_collided = false;
			if (m_playSFXCollision)
			{
				m_playSFXCollision = false;
				if (m_playSFXCollisionSkipperS <= 0f)
				{
					// Loudness comes from the velocity saved before the collision response.
					if (m_playSFXCollisionType == scriptLand.TYPE_RUBBER)
					{
						scriptSFXManager.PlayBounce(m_oldVelocity.magnitude, transform.position);
					}
					else
					{
						scriptSFXManager.PlayCollision(m_oldVelocity.magnitude, transform.position);
					}
					m_playSFXCollisionSkipperS = SFX_SKIP_TIME;
				}
			}
			// A collision while megathrust is active ends it and creates a megathrust bullet at
			// the contact point through the network, destroying it immediately.
			if (megathrust)
			{
				for (int j = 0; j < 2; j++)
				{
					if (m_specialActivated[j] != scriptBullet.TYPE_MEGATHRUST)
					{
						continue;
					}
					scriptGameController.SendSpecialWeaponDeactivated(j, m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex);
					string playerID;
					int playerLocalID;
					scriptNetworkID.GetNetworkID(transform, out playerID, out playerLocalID);
					Transform bullet = scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptBullet.TYPE_MEGATHRUST, m_collisionPosition, 1f, Quaternion.identity, Vector3.zero, 0, true, playerID, playerLocalID);
					Network.Destroy(bullet.gameObject);
				}
			}
		}
		// Docking starts once the landing timer reaches the limit; the first docked step plays the
		// dock sound, ends special weapons and releases both guns.
		if (m_landingTimer >= m_landingTimeLimit)
		{
			if (!m_landed)
			{
				m_landed = true;
				scriptSFXManager.Play(scriptSFXManager.SFX_DOCK, transform, loop: false);
				ProcessSpecialWeapons();
				m_gunButtonDown1 = scriptBullet.TYPE_NONE;
				m_gunButtonDown2 = scriptBullet.TYPE_NONE;
			}
			// m_landedBase must be set by the time docking starts.
			scriptBase landedBase = m_landedBase.GetComponent<scriptBase>();
			// Health and fuel both refill at the base's m_refuelHealthSpeed and are capped at
			// their maximums.
			m_health += landedBase.m_refuelHealthSpeed * deltaTime;
			if (m_health > m_healthMax)
			{
				m_health = m_healthMax;
			}
			m_fuel += landedBase.m_refuelHealthSpeed * deltaTime;
			if (m_fuel > m_fuelMax)
			{
				m_fuel = m_fuelMax;
			}
			// Rotates z toward 0 at 200 degrees per second with gravity at zero or above, or
			// toward 180 with negative gravity. Example: z 30 becomes 26 in a 0.02 s step, and z
			// 358 reaches 360 and snaps to 0.
			float z = transform.eulerAngles.z;
			float turn = deltaTime * 200f;
			if (scriptEditorController.sm_gravity >= 0f)
			{
				if (z < 180f)
				{
					z -= turn;
					if (z < 0f)
					{
						z = 0f;
					}
				}
				else
				{
					z += turn;
					if (z >= 360f)
					{
						z = 0f;
					}
				}
			}
			else if (z < 180f)
			{
				z += turn;
				if (z > 180f)
				{
					z = 180f;
				}
			}
			else
			{
				z -= turn;
				if (z < 180f)
				{
					z = 180f;
				}
			}
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, z);
		}
		else
		{
			// The ship counts as not docked whenever the timer is under the limit.
			m_landed = false;
		}
		// A speed above about 3.16 (squared 10) resets docking for the following steps.
		if (rigidbody.velocity.sqrMagnitude > 10f)
		{
			LeaveLanding();
		}
		if (m_landed)
		{
			// Guns cool at 1 per second while docked and 0.5 per second otherwise.
			m_gunOverheat1 -= deltaTime * 1f;
			m_gunOverheat2 -= deltaTime * 1f;
		}
		else
		{
			m_gunOverheat1 -= deltaTime * 0.5f;
			m_gunOverheat2 -= deltaTime * 0.5f;
		}
		if (m_gunOverheat1 < 0f)
		{
			m_gunOverheat1 = 0f;
		}
		if (m_gunOverheat2 < 0f)
		{
			m_gunOverheat2 = 0f;
		}
		// Warp in either slot holds both guns above their maximum heat every step.
		if (m_specialActivated[0] == scriptBullet.TYPE_WARP)
		{
			m_gunOverheat1 = m_gunOverheatMax1 + 1f;
			m_gunOverheat2 = m_gunOverheatMax2 + 1f;
		}
		if (m_specialActivated[1] == scriptBullet.TYPE_WARP)
		{
			m_gunOverheat1 = m_gunOverheatMax1 + 1f;
			m_gunOverheat2 = m_gunOverheatMax2 + 1f;
		}
		// Megathrust only holds its own slot's gun above its maximum.
		if (m_specialActivated[0] == scriptBullet.TYPE_MEGATHRUST)
		{
			m_gunOverheat1 = m_gunOverheatMax1 + 1f;
		}
		if (m_specialActivated[1] == scriptBullet.TYPE_MEGATHRUST)
		{
			m_gunOverheat2 = m_gunOverheatMax2 + 1f;
		}
		UpdateEffects(deltaTime);
		// Only the owner reports death, crediting m_lastHitByPlayer. A suicide explosion uses
		// twice the normal radius.
		if (m_health <= 0f && GetComponent<NetworkView>().isMine)
		{
			Vector3 position = gameObject.GetComponent<Rigidbody>().position;
			scriptGameController.SendMyDeath(m_lastHitByPlayer, m_lastHitByPlayerIndex, m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex);
			if (m_suicidePressed)
			{
				scriptGameController.SendExplosion(m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex, position.x, position.y, m_explosionRadius * 2f, true, scriptBullet.TYPE_ROCKETSHIP_SUICIDE);
			}
			else
			{
				scriptGameController.SendExplosion(m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex, position.x, position.y, m_explosionRadius, true, scriptBullet.TYPE_ROCKETSHIP_DEATH);
			}
			m_dead = true;
		}
		else
		{
			rigidbody.AddForce(0f, 0f, 0f);
		}
		// A splash plays on entering or leaving water, judged by the flags of the last two steps.
		if (m_insideLandOld != m_insideLand && (m_insideLandOld == scriptLand.TYPE_WATER || m_insideLand == scriptLand.TYPE_WATER))
		{
			scriptSFXManager.PlayWaterSplash(rigidbody.velocity.magnitude, transform.position);
		}
		m_insideLandOld = m_insideLand;
		// Cleared here, so water triggers must set it again before the next step.
		m_insideLand = scriptLand.TYPE_NONE;
		// A ray along z from -100 to +100 through the ship's x,y finds land under the ship; it is
		// skipped while warp is active.
		Vector3 rayEnd = rigidbody.position;
		rayEnd.z = 100f;
		Vector3 rayStart = rigidbody.position;
		rayStart.z = -100f;
		Vector3 direction = rayEnd - rayStart;
		if (GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) < 0)
		{
			RaycastHit[] hits = Physics.RaycastAll(rayStart, direction.normalized, direction.magnitude);
			foreach (RaycastHit hit in hits)
			{
				GameObject hitObject = hit.transform.gameObject;
				// The first solid land hit sends the ship back to the last position and reverses
				// its velocity at 30%, for example (100,0,0) becomes (-30,0,0). The hit then goes
				// through OnCollisionUpdate like a normal contact.
				if (hitObject.tag == "Land" && hitObject.GetComponent<scriptLand>().m_type != scriptLand.TYPE_WATER)
				{
					rigidbody.position = m_oldPosition;
					rigidbody.velocity = -rigidbody.velocity * 0.3f;
					OnCollisionUpdate(hitObject, transform.position, rigidbody.velocity);
					break;
				}
			}
		}
		// Saved after any push-back, so the next hit returns here.
		m_oldPosition = rigidbody.position;
	}

	private void LateUpdate()
	{
		// Done after the physics steps so special-weapon effects follow the ship's final position
		// each frame.
		for (int i = 0; i < 2; i++)
		{
			if (m_specialWeaponVisualizations[i] != null)
			{
				m_specialWeaponVisualizations[i].position = transform.position;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public void LeaveLanding()
	{
		m_landed = false;
		m_landingTimer = 0f;
	}

	/// <summary>
	/// Only the owner takes damage. Its own megathrust blasts are ignored, and an active megathrust
	/// cuts other damage to 25%.
	/// </summary>
	[Obfuscar.Obfuscate]
	public void DoDamageInRadius(string senderID, int senderLocalID, float pX, float pY, float radius, float damageMultiplier, int bulletType)
	{
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		if (senderID == Network.player.ToString() && (m_localPlayer == null ? -1 : m_localPlayer.m_localPlayerIndex) == senderLocalID && bulletType == scriptBullet.TYPE_MEGATHRUST)
		{
			return;
		}
		if (GetSpecialWeaponSlot(scriptBullet.TYPE_MEGATHRUST) >= 0)
		{
			damageMultiplier *= 0.25f;
		}
		float damage = 0f;
		// scriptMisc.IsHitByExplosion decides whether the ship is hit and how much base damage it
		// takes.
		if (scriptMisc.IsHitByExplosion(pX, pY, radius, gameObject, out damage))
		{
			damage *= damageMultiplier;
			LastHittedByUpdate(senderID, senderLocalID);
			m_health -= damage;
		}
	}

	[Obfuscar.Obfuscate]
	public void DoDamageElectrifier(string senderID, int senderLocalID, Vector3 senderPos)
	{
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		// Megathrust cuts this factor to 25% as well.
		float damageFactor = 0.1f * scriptBullet.BULLET_DAMAGE_MULTIPLIER[scriptBullet.TYPE_ELECTRIFIER];
		if (GetSpecialWeaponSlot(scriptBullet.TYPE_MEGATHRUST) >= 0)
		{
			damageFactor *= 0.25f;
		}
		Vector3 position = gameObject.GetComponent<Rigidbody>().position;
		float dx = position.x - senderPos.x;
		float dy = position.y - senderPos.y;
		float distanceSq = dx * dx + dy * dy;
		if (distanceSq <= scriptBullet.ELECTRIFIER_RANGE * scriptBullet.ELECTRIFIER_RANGE)
		{
			float distance = Mathf.Sqrt(distanceSq);
			// Damage falls off linearly: full at the sender's position, half at half range, zero
			// at ELECTRIFIER_RANGE; only x and y distance count.
			float damage = (scriptBullet.ELECTRIFIER_RANGE - distance) * damageFactor;
			LastHittedByUpdate(senderID, senderLocalID);
			m_health -= damage;
		}
	}

	[Obfuscar.Obfuscate]
	public void DoImpulseDamageInRadius(string senderID, int senderLocalID, float pX, float pY, float radius, float impulseMultiplier)
	{
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		// The impulse strength scales with radius, multiplier and ship mass, and mass is 1 without
		// a rigidbody. Health does not change; only the hit credit updates.
		float mass = 1f;
		if (rigidbody != null)
		{
			mass = rigidbody.mass;
		}
		scriptMisc.ApplyExplosionImpulse(transform, radius * impulseMultiplier * mass, new Vector3(pX, pY, 0f), radius);
		LastHittedByUpdate(senderID, senderLocalID);
	}

	public void OnTriggerStay(Collider other)
	{
		// The other object's velocity is used when it has a rigidbody, otherwise this ship's own.
		if (other.GetComponent<Rigidbody>() != null)
		{
			OnCollisionUpdate(other.gameObject, other.transform.position, other.GetComponent<Rigidbody>().velocity);
		}
		else
		{
			OnCollisionUpdate(other.gameObject, other.transform.position, rigidbody.velocity);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<Rigidbody>() != null)
		{
			OnCollisionUpdate(other.gameObject, other.transform.position, other.GetComponent<Rigidbody>().velocity);
		}
		else
		{
			OnCollisionUpdate(other.gameObject, other.transform.position, rigidbody.velocity);
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		// Only the first contact point is used.
		OnCollisionUpdate(collision.gameObject, collision.contacts[0].point, collision.relativeVelocity);
	}

	[Obfuscar.Obfuscate]
	public void OnCollisionUpdate(GameObject gO, Vector3 collisionPos, Vector3 relativeVelocity)
	{
		// Only the owner records collisions and takes contact damage.
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		string tag = gO.tag;
		// Rubble never counts as a collision.
		if (tag == "Rubble")
		{
			return;
		}
		bool megathrust = GetSpecialWeaponSlot(scriptBullet.TYPE_MEGATHRUST) >= 0;
		float speed = relativeVelocity.magnitude;
		// Megathrust makes contact damage zero, though collisions are still recorded.
		float damageFactor = 0.02f;
		if (megathrust)
		{
			damageFactor = 0f;
		}
		if (tag == "Land")
		{
			scriptLand land = gO.GetComponent<scriptLand>();
			// Water only marks the ship as inside water; it deals no damage and records no
			// collision.
			if (land.m_type == scriptLand.TYPE_WATER)
			{
				m_insideLand = scriptLand.TYPE_WATER;
				return;
			}
			int type = land.m_type;
			// Each land type has its own speed threshold, and some types always apply the damage
			// branch.
			float overSpeed = speed - scriptLand.COLLISION_SPEED_DAMAGE_THRESHOLD[type];
			if (overSpeed > 0f || scriptLand.COLLISION_DAMAGE_ALWAYS[type])
			{
				// Example: speed 60 against a threshold of 20 gives 40 * 0.02 * multiplier * 0.5,
				// which is 0.4 times the multiplier. Below the threshold the damage is zero.
				float damage = Mathf.Max(overSpeed, 0f) * damageFactor * scriptLand.COLLISION_DAMAGE_MULTIPLIERS[type] * 0.5f;
				m_health -= damage;
			}
			// A land contact queues a sound for the next FixedUpdate.
			m_playSFXCollision = true;
			m_playSFXCollisionType = land.m_type;
		}
		else
		{
			// Base contacts record nothing, so they never trigger collision sounds or the
			// die-if-collision rule.
			if (tag == "Base")
			{
				return;
			}
			if (tag == "Heal")
			{
				// Heals 4% of max health per second of contact, for example 4 per second at 100
				// max, capped at the maximum.
				m_health += m_healthMax * 0.04f * Time.deltaTime;
				if (m_health > m_healthMax)
				{
					m_health = m_healthMax;
				}
				return;
			}
			if (tag == "PhysicsObject")
			{
				scriptEditorPhysicsObject physicsObject = gO.GetComponent<scriptEditorPhysicsObject>();
				int physicsObjectType = physicsObject.m_type;
				float damageMultiplier = scriptEditorPhysicsObject.COLLISION_DAMAGE_MULTIPLIERS[physicsObjectType];
				// Physics objects with a near-zero multiplier are ignored entirely.
				if (damageMultiplier < 0.001f)
				{
					return;
				}
				damageFactor *= damageMultiplier;
				// A star sets health to -100, which kills the ship on the next FixedUpdate.
				if (physicsObjectType == scriptEditorPhysicsObject.TYPE_STAR)
				{
					m_health = -100f;
				}
				else
				{
					// Damage is (speed - threshold) * 0.02 * multiplier * 0.5, zero below the
					// threshold.
					if (speed > physicsObject.m_collisionSpeedDamageThreshold)
					{
						float damage = (speed - physicsObject.m_collisionSpeedDamageThreshold) * damageFactor * 0.5f;
						m_health -= damage;
					}
					m_playSFXCollision = true;
					m_playSFXCollisionType = scriptLand.TYPE_NONE;
				}
			}
		}
		// While megathrust is active, bullet contacts are not recorded as collisions.
		if ((tag == "Bullet" || tag == "Heal") && megathrust)
		{
			return;
		}
		// Any other tag reaches here, so bullets and ships count as collisions for sounds and the
		// die-if-collision rule without contact damage here.
		m_collided = true;
		m_collisionPosition = collisionPos;
	}

	[Obfuscar.Obfuscate]
	public void TurnExplosionWhenDiesOff()
	{
		// Other peers are told first, then the local flag is cleared, so no copy explodes when
		// this ship goes.
		GetComponent<NetworkView>().RPC("RPCVanishWithoutExplosion", RPCMode.Others, GetComponent<NetworkView>().viewID);
		m_explosionWhenDies = false;
	}

	[RPC]
	[Obfuscar.ObfuscateParameterNames]
	private void RPCVanishWithoutExplosion(NetworkViewID viewID)
	{
		// Looks up the ship by view ID and does nothing if it is no longer found.
		NetworkView networkView = NetworkView.Find(viewID);
		if (networkView != null)
		{
			scriptRocketShip ship = networkView.gameObject.GetComponent<scriptRocketShip>();
			ship.m_explosionWhenDies = false;
		}
	}
}
