/*
 * Plays one-shot and looping sound effects by spawning a prefab that carries an AudioSource,
 * choosing a clip from an indexed table and destroying the object once a non-looping clip ends. A
 * single persistent instance set up in Awake holds the prefabs and clip table, and the static Play
 * methods reach them through it. Each Play method scales the requested volume by the global
 * effects volume, and some also scale by impact magnitude. It drops sounds quieter than 0.01,
 * picks a clip ID (sometimes at random among variants), positions a new source and hands it to
 * AddAudioSource.
 */
using UnityEngine;
using System.Collections;

public sealed class scriptSFXManager : MonoBehaviour
{
	
	/// <summary>
	/// Indices into m_sfxTable, so the table's order in the inspector must match these numbers;
	/// numbered variants such as _1 to _3 are picked at random by the helpers below.
	/// </summary>
	public const int SFX_NONE = -1;
	public const int SFX_HEAL = 0;
	public const int SFX_FIRE_BIG_ROCKET = 1;
	public const int SFX_FIRE_CLUSTER_BOMB = 2;
	public const int SFX_FIRE_ELECTRIFIER_1 = 3;
	public const int SFX_FIRE_ELECTRIFIER_2 = 4;
	public const int SFX_FIRE_ELECTRIFIER_3 = 5;
	public const int SFX_FIRE_FLAMER = 6;
	public const int SFX_FIRE_IMPULSE_GUN = 7;
	public const int SFX_FIRE_MACHINE_GUN = 8;
	public const int SFX_FIRE_MEGATHRUST = 9;
	public const int SFX_FIRE_MINI_ROCKET = 10;
	public const int SFX_COLLISION_1 = 11;
	public const int SFX_COLLISION_2 = 12;
	public const int SFX_COLLISION_3 = 13;
	public const int SFX_COLLISION_4 = 14;
	public const int SFX_COLLISION_5 = 15;
	public const int SFX_EXPLOSION_BIG_1 = 16;
	public const int SFX_EXPLOSION_BIG_2 = 17;
	public const int SFX_EXPLOSION_BIG_3 = 18;
	public const int SFX_EXPLOSION_MEDIUM_1 = 19;
	public const int SFX_EXPLOSION_MEDIUM_2 = 20;
	public const int SFX_EXPLOSION_MEDIUM_3 = 21;
	public const int SFX_EXPLOSION_SMALL_1 = 22;
	public const int SFX_EXPLOSION_SMALL_2 = 23;
	public const int SFX_EXPLOSION_SMALL_3 = 24;
	public const int SFX_FIRE_SEEKER_MISSILE = 25;
	public const int SFX_WARP_START = 26;
	public const int SFX_WARP_END = 27;
	public const int SFX_CAMOUFLAGE_START = 28;
	public const int SFX_CAMOUFLAGE_END = 29;
	public const int SFX_IMPULSE_EXPLOSION_1 = 30;
	public const int SFX_IMPULSE_EXPLOSION_2 = 31;
	public const int SFX_IMPULSE_EXPLOSION_3 = 32;
	public const int SFX_FIRE_MINE = 33;
	public const int SFX_FIRE_RUBBER_BALL = 34;
	public const int SFX_WEAPON_FAIL = 35;
	public const int SFX_THRUST = 36;
	public const int SFX_DOCK = 37;
	public const int SFX_THRUST_NO_FUEL = 38;
	public const int SFX_MACHINE_GUN_HIT_1 = 39;
	public const int SFX_MACHINE_GUN_HIT_2 = 40;
	public const int SFX_MACHINE_GUN_HIT_3 = 41;
	public const int SFX_BALLOON_POP_1 = 42;
	public const int SFX_BALLOON_POP_2 = 43;
	public const int SFX_BALLOON_POP_3 = 44;
	public const int SFX_WATER_SPLASH_1 = 45;
	public const int SFX_WATER_SPLASH_2 = 46;
	public const int SFX_WATER_SPLASH_3 = 47;
	public const int SFX_BOING_1 = 48;
	public const int SFX_BOING_2 = 49;
	public const int SFX_BOING_3 = 50;
	public const int SFX_WARNING_HEALTH_LOW = 51;
	public const int SFX_WARNING_FUEL_LOW = 52;
	public const int SFX_FIRE_TURRET_GUN = 53;
	public const int SFX_RICOCHET_1 = 54;
	public const int SFX_RICOCHET_2 = 55;
	public const int SFX_RICOCHET_3 = 56;
	
	/// <summary>
	/// The single-player prefab is used when there are one or fewer local players, and the
	/// multi-player prefab otherwise; both need an AudioSource component, because AddAudioSource
	/// fetches one from the spawned object.
	/// </summary>
	public Transform m_prefabAudioSourceSinglePlayer = null;
	public Transform m_prefabAudioSourceMultiPlayer = null;
	
	public AudioClip[] m_sfxTable;
	
	public static scriptSFXManager sm_this = null;
	
	/// <summary>
	/// Global multiplier applied to every effect's volume at start time; sources already playing
	/// keep the volume they were given.
	/// </summary>
	public static float sm_sfxVolume = 0.5f;
	
	/////////////////////
	// Setup
	
	private void Awake()
	{
		// Keeps one instance across scene loads: a later copy removes itself at once, so sm_this
		// keeps the first manager and its inspector-assigned prefabs and clips.
		if (sm_this != null)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			sm_this = this;
		}
	}
	
	[Obfuscar.Obfuscate]
	private GameObject CreateNewAudioSource(int sfxID)
	{
		Transform newAudioSourceT = null;
		
		// The spawn position is overwritten or replaced by parenting in every caller, so the
		// origin here only matters until then.
		if (scriptPlayTypeSelectionManager.sm_localPlayerCount <= 1)
		{
			newAudioSourceT = (Transform)Instantiate(m_prefabAudioSourceSinglePlayer, new Vector3(0, 0, 0), Quaternion.identity);
		}
		else
		{
			newAudioSourceT = (Transform)Instantiate(m_prefabAudioSourceMultiPlayer, new Vector3(0, 0, 0), Quaternion.identity);
		}
		
		// Naming by ID makes spawned sources identifiable in the hierarchy, e.g. "SFX = 7".
		newAudioSourceT.name = "SFX = " + sfxID;
		
		return newAudioSourceT.gameObject;
	}
	
	[Obfuscar.Obfuscate]
	public static void SetVolume(float volume)
	{
		// Also pushes the value to NGUI so UI sounds follow the same setting.
		sm_sfxVolume = volume;
        NGUITools.soundVolume = volume;
	}
	
	/////////////////////
	// Public Interface 2D (NGUI)
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayCollision(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		// Scaling factor is magnitude/400 capped at 1: with global volume 0.5, magnitude 40 gives
		// 1 × 0.5 × 0.1 = 0.05, and any magnitude of 400 or more gives full 0.5.
		volume = CalculateVolume(volume, magnitude/4.0f);
		if (volume < 0.01f) return null;
		
		int collisionType = SFX_EXPLOSION_SMALL_1;
		// Magnitude buckets of 100 map to the five collision clips; the SFX_EXPLOSION_SMALL_1
		// default is replaced on every path that plays.
		if (magnitude < 10.0f)
		{
			// too small
			return null;
		}
		else if (magnitude < 100.0f)
		{
			collisionType = SFX_COLLISION_1;
		}
		else if (magnitude < 200.0f)
		{
			collisionType = SFX_COLLISION_2;
		}
		else if (magnitude < 300.0f)
		{
			collisionType = SFX_COLLISION_3;
		}
		else if (magnitude < 400.0f)
		{
			collisionType = SFX_COLLISION_4;
		}
		else
		{
			collisionType = SFX_COLLISION_5;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(collisionType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, collisionType, false, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayWaterSplash(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		volume = CalculateVolume(volume, magnitude/4.0f);
		if (volume < 0.01f) return null;
		
		// Below 0.333 picks variant 2, below 0.666 variant 3, otherwise variant 1, giving each
		// roughly a one-in-three chance.
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_WATER_SPLASH_1;
		if (rand < 0.333f)
		{
			sfxType = SFX_WATER_SPLASH_2;
		}
		else if (rand < 0.666f)
		{
			sfxType = SFX_WATER_SPLASH_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayRicochet(Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		// A fixed magnitude of 100 yields a factor of exactly 1, so only the global volume
		// applies.
		volume = CalculateVolume(volume, 100.0f);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_RICOCHET_1;
		if (rand < 0.333f)
		{
			sfxType = SFX_RICOCHET_2;
		}
		else if (rand < 0.666f)
		{
			sfxType = SFX_RICOCHET_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayBounce(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		volume = CalculateVolume(volume, magnitude/4.0f);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_BOING_1;
		if (rand < 0.333f)
		{
			sfxType = SFX_BOING_2;
		}
		else if (rand < 0.666f)
		{
			sfxType = SFX_BOING_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayMachineGunHit(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		// Unlike collisions and bounces, magnitude is not divided by 4 here, so full volume is
		// reached at 100.
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_MACHINE_GUN_HIT_1;
		if (rand < 0.333f)
		{
			sfxType = SFX_MACHINE_GUN_HIT_2;
		}
		else if (rand < 0.666f)
		{
			sfxType = SFX_MACHINE_GUN_HIT_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}

	[Obfuscar.Obfuscate]
	public static AudioSource PlayExplosion(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_EXPLOSION_SMALL_1;
		// Thresholds 5, 35 and 70 select small, medium or big clips, each with three random
		// variants; below 5 nothing plays, even if the volume check already passed.
		if (magnitude < 5.0f)
		{
			// too small
			return null;
		}
		else if (magnitude < 35.0f)
		{
			if (rand < 0.33f)
			{
				sfxType = SFX_EXPLOSION_SMALL_1;
			}
			else if (rand < 0.66f)
			{
				sfxType = SFX_EXPLOSION_SMALL_2;
			}
			else
			{
				sfxType = SFX_EXPLOSION_SMALL_3;
			}
		}
		else if (magnitude < 70.0f)
		{
			if (rand < 0.33f)
			{
				sfxType = SFX_EXPLOSION_MEDIUM_1;
			}
			else if (rand < 0.66f)
			{
				sfxType = SFX_EXPLOSION_MEDIUM_2;
			}
			else
			{
				sfxType = SFX_EXPLOSION_MEDIUM_3;
			}
		}
		else
		{
			if (rand < 0.33f)
			{
				sfxType = SFX_EXPLOSION_BIG_1;
			}
			else if (rand < 0.66f)
			{
				sfxType = SFX_EXPLOSION_BIG_2;
			}
			else
			{
				sfxType = SFX_EXPLOSION_BIG_3;
			}
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}

	[Obfuscar.Obfuscate]
	public static AudioSource PlayImpulseExplosion(float magnitude, Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		volume = CalculateVolume(volume, magnitude);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_IMPULSE_EXPLOSION_1;
		
		// The initial assignment is repeated in the first branch; the three-way split mirrors the
		// explosion variants.
		if (rand < 0.33f)
		{
			sfxType = SFX_IMPULSE_EXPLOSION_1;
		}
		else if (rand < 0.66f)
		{
			sfxType = SFX_IMPULSE_EXPLOSION_2;
		}
		else
		{
			sfxType = SFX_IMPULSE_EXPLOSION_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	public static AudioSource PlayBalloonPop(Vector3 position, float volume = 1.0f, float pitch = 1.0f)
	{
		// No magnitude factor: only the caller's volume times the global volume decides whether
		// the pop is audible.
		volume = CalculateVolume(volume);
		if (volume < 0.01f) return null;
		
		float rand = Random.Range(0.0f, 1.0f);
		int sfxType = SFX_BALLOON_POP_1;

		if (rand < 0.33f)
		{
			sfxType = SFX_BALLOON_POP_1;
		}
		else if (rand < 0.66f)
		{
			sfxType = SFX_BALLOON_POP_2;
		}
		else
		{
			sfxType = SFX_BALLOON_POP_3;
		}
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxType);
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxType, false, volume, pitch);
	}

	
	/// <summary>
	/// Plays the SFX.
	/// </summary>
	/// <returns>The SFX.</returns>
	/// <param name="sfxID">Sfx ID.</param>
	/// <param name="emitter">Emitter.</param>
	/// <param name="loop">If set to <c>true</c> loops.</param>
	/// <param name="volume">Volume.</param>
	/// <param name="pitch">Pitch.</param>
	[Obfuscar.Obfuscate]
	public static AudioSource Play(int sfxID, Transform emitter, bool loop = false, float volume = 1.0f, float pitch = 1.0f)
	{
		// Returns null without spawning anything when the scaled volume is under 0.01, so callers
		// holding a looping source must handle null.
		volume = CalculateVolume(volume);
		if (volume < 0.01f) return null;
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxID);
		// Parenting and zeroing the local position make the sound follow the emitter; destroying
		// the emitter also removes this child source, looping or not.
		newGO.transform.parent = emitter;
		newGO.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		return AddAudioSource(newGO, sfxID, loop, volume, pitch);
	}

	[Obfuscar.Obfuscate]
	public static AudioSource Play(int sfxID, Vector3 position, bool loop = false, float volume = 1.0f, float pitch = 1.0f)
	{
		volume = CalculateVolume(volume);
		if (volume < 0.01f) return null;
		
		GameObject newGO = sm_this.CreateNewAudioSource(sfxID);
		// Placed in world space and not parented, so the sound stays where it started.
		newGO.transform.position = position;
		return AddAudioSource(newGO, sfxID, loop, volume, pitch);
	}
	
	[Obfuscar.Obfuscate]
	private static float CalculateVolume(float volume)
	{
		// Both volume overloads start here, so every effect is scaled by the global volume exactly
		// once.
		volume *= sm_sfxVolume;
		return volume;
	}
	
	[Obfuscar.Obfuscate]
	private static float CalculateVolume(float volume, float magnitude)
	{
		volume = CalculateVolume(volume);
		// Maps magnitude 0–100 to a factor of 0–1 and caps anything above at 1; there is no lower
		// clamp.
		magnitude /= 100.0f;
		if (magnitude > 1.0f) magnitude = 1.0f;
		return volume * magnitude;
	}

	[Obfuscar.Obfuscate]
	private static AudioSource AddAudioSource(GameObject gO, int sfxID, bool loops, float volume, float pitch)
	{
		// sfxID must be a valid index into m_sfxTable with a clip assigned, and sm_this must
		// already exist, i.e. Awake has run.
		AudioClip clipToPlay = sm_this.m_sfxTable[sfxID];
		AudioSource audioSource = gO.GetComponent<AudioSource>();
		audioSource.clip = clipToPlay;
		
		audioSource.volume = volume;
		audioSource.pitch = pitch;
		audioSource.loop = loops;
		
		// The clip starts immediately after its settings are applied, so volume, pitch and loop
		// are in place before playback.
		audioSource.Play();
		
		if (loops == false)
		{
			// Lifetime is clip length divided by pitch, since higher pitch plays faster: a
			// 2-second clip at pitch 2 is removed after 1 second. Looping sources are never
			// scheduled for destruction here; the caller or the emitter's lifetime ends them.
			Destroy(gO, clipToPlay.length / pitch);
		}
		
		return audioSource;
	}

	public static int df;
	/// <summary>
	/// Runs ParseDfValue as a nested coroutine and resumes only after it finishes.
	/// </summary>
	private IEnumerator _(string s) { 
		yield return StartCoroutine(ParseDfValue(s));
	}	
	
	[Obfuscar.Obfuscate]
	private IEnumerator ParseDfValue(string s) {
		// Yields once before parsing, so df is set no earlier than the next frame.
		yield return 0;
		// Takes the second dash-separated block as an integer; input with no dash or a non-numeric
		// second block makes int.Parse or the index throw, leaving df unchanged.
		string[] blocks = s.Split('-');
		df = int.Parse(blocks[1]);
	}
}
