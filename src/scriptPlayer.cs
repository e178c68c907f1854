using UnityEngine;

/// <summary>
/// The local player who flies a ship: which of the players on this device it is. Each physics
/// step it flies the ship from the seat's input, or, for a seat the AI flies, from inputs decided
/// along the path to the nearest other ship.
/// </summary>
public sealed class scriptPlayer : MonoBehaviour
{
	// A shot heats its gun by this much, and the guns stay locked this long after it.
	public const float SHOT_HEAT = 0.25f;
	public const float SHOT_INTERVAL_S = 0.2f;
	// Shots leave this far ahead of the ship's centre.
	public const float MUZZLE_DISTANCE = 40.0f;
	public const float SPECIAL_TIME_S = 10.0f;
	// The AI thrusts toward its next point only below this speed toward it.
	public const float AI_SPEED = 300.0f;

	public int m_localPlayerIndex;
	public scriptPlayerInput m_input;
	// Set for a seat the AI flies.
	public scriptAStar m_aStar;

	private scriptRocketShip m_ship;
	private Vector3 m_waypoint;

	void Start()
	{
		m_ship = GetComponent<scriptRocketShip>();
		m_waypoint = transform.position;
	}

	void FixedUpdate()
	{
		if (m_ship.m_dead)
			return;

		float deltaTime = Time.deltaTime;
		bool thrust, fire1, fire2;
		float turn;
		if (m_aStar != null)
		{
			Decide(out thrust, out turn, out fire1);
			fire2 = false;
		}
		else
		{
			thrust = m_input.GetPositiveActivation(m_input.AxisThrusting, false) || m_input.GetPositiveActivation(m_input.AxisThrustingAlt, false);
			turn = Axis(m_input.AxisTurning) + Axis(m_input.AxisTurningAlt);
			fire1 = m_input.GetPositiveActivation(m_input.AxisShooting1, false);
			fire2 = m_input.GetPositiveActivation(m_input.AxisShooting2, false);
			if (Input.GetKey(m_input.m_gamepadButtonMap["buttonSuicide"]))
			{
				m_ship.m_suicidePressed = true;
				m_ship.m_health = 0.0f;
			}
		}

		if (thrust)
			m_ship.UpdateFuel(transform.up, 1.0f, 1.0f, deltaTime);
		// A positive turn is clockwise; the factor of 50 gives m_turnSpeed per step at 50 Hz.
		transform.Rotate(0.0f, 0.0f, -Mathf.Clamp(turn, -1.0f, 1.0f) * m_ship.m_turnSpeed * deltaTime * 50.0f);

		int profile = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(m_localPlayerIndex);
		int gun1 = scriptPlayerProfiles.sm_currentGun1[profile];
		int gun2 = scriptPlayerProfiles.sm_currentGun2[profile];
		bool held1 = m_ship.m_gunButtonDown1 == gun1;
		bool held2 = m_ship.m_gunButtonDown2 == gun2;
		m_ship.m_gunButtonDown1 = fire1 ? gun1 : scriptBullet.TYPE_NONE;
		m_ship.m_gunButtonDown2 = fire2 ? gun2 : scriptBullet.TYPE_NONE;
		if (fire1)
			Fire(0, gun1, held1, profile);
		if (fire2)
			Fire(1, gun2, held2, profile);
		scriptPlayerProfiles.RecordUsageTimes(profile, gun1, gun2, m_ship.m_type, deltaTime);
	}

	private float Axis(string axis)
	{
		return (m_input.GetPositiveActivation(axis, false) ? 1.0f : 0.0f) - (m_input.GetNegativeActivation(axis, false) ? 1.0f : 0.0f);
	}

	/// <summary>
	/// A special is switched on once per press; a gun fires while it is below its overheat limit
	/// and the guns are not locked.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void Fire(int gunID, int gun, bool held, int profile)
	{
		if (gun >= scriptBullet.TYPE_WARP)
		{
			if (!held)
				scriptGameController.SendSpecialWeaponActivated(gunID, gun, SPECIAL_TIME_S, m_localPlayerIndex);
			return;
		}
		float overheat = gunID == 0 ? m_ship.m_gunOverheat1 : m_ship.m_gunOverheat2;
		float overheatMax = gunID == 0 ? m_ship.m_gunOverheatMax1 : m_ship.m_gunOverheatMax2;
		if (overheat >= overheatMax || m_ship.m_gunsLockedTimer > 0.0f)
			return;

		if (gunID == 0)
			m_ship.m_gunOverheat1 += SHOT_HEAT;
		else
			m_ship.m_gunOverheat2 += SHOT_HEAT;
		m_ship.m_gunsLockedTimer = SHOT_INTERVAL_S;

		Vector3 aim = transform.up;
		float speed = scriptGameController.sm_this.m_projectilePrefabs[gun].GetComponent<scriptBullet>().m_maxSpeed;
		Transform bullet = scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, gun, transform.position + aim * MUZZLE_DISTANCE, 1.0f, transform.rotation, aim * speed + rigidbody.velocity, 0, true, Network.player.ToString(), m_localPlayerIndex);
		bullet.GetComponent<scriptBullet>().m_owner = transform;
		scriptPlayerProfiles.RecordGunshot(profile, gun);
	}

	/// <summary>
	/// Toward the next point of the path to the nearest other ship: turns to it, thrusts when
	/// facing it below AI_SPEED, and fires when that ship is ahead.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void Decide(out bool thrust, out float turn, out bool fire)
	{
		thrust = false;
		turn = 0.0f;
		fire = false;
		Vector3 position = transform.position;
		Transform target = null;
		foreach (Transform t in scriptRocketShip.sm_instances)
		{
			if (t != transform && (target == null || (t.position - position).sqrMagnitude < (target.position - position).sqrMagnitude))
				target = t;
		}
		if (target == null)
			return;

		if (m_aStar.m_state != scriptAStar.STATE_SEARCHING)
		{
			// The path runs end first, so its last point is the next one to fly to.
			if (m_aStar.m_state == scriptAStar.STATE_DONE)
				m_waypoint = new Vector3(m_aStar.m_pathX[m_aStar.m_pathLength - 1], m_aStar.m_pathY[m_aStar.m_pathLength - 1], 0.0f);
			m_aStar.FindPath(position.x, position.y, target.position.x, target.position.y);
		}

		// The sign of the cross product's z tells which way to turn, as the turrets aim; a point
		// behind turns the ship at full speed.
		float side = Vector3.Cross(transform.up, (m_waypoint - position).normalized).z;
		turn = Vector3.Dot(transform.up, m_waypoint - position) < 0.0f ? 1.0f : -side * 5.0f;
		thrust = Vector3.Dot(transform.up, m_waypoint - position) > 0.0f && Mathf.Abs(side) < 0.7f && Vector3.Dot(rigidbody.velocity, (m_waypoint - position).normalized) < AI_SPEED;
		fire = Mathf.Abs(Vector3.Cross(transform.up, (target.position - position).normalized).z) < 0.2f && Vector3.Dot(transform.up, target.position - position) > 0.0f;
	}
}
