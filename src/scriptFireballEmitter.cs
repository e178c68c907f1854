/*
 * On the server only, periodically requests creation of a ball object pushed along the emitter's
 * rotated up direction. Start spreads the first emission randomly across one delay period.
 * FixedUpdate accumulates time and calls Emit each time the delay is exceeded.
 */
using UnityEngine;

// hack. coupling back to iFootballManager
using iFootballNamespace;

public sealed class scriptFireballEmitter : MonoBehaviour {

	public float m_emitTimer = 0.0f;
	public float m_emitDelay = 5.0f;

	// ----------------------------------------------------------------
	void Start () {
		m_emitTimer = Random.Range( 0.0f, m_emitDelay );
	} // Start ()
	
	// ----------------------------------------------------------------
	void FixedUpdate () {

		// Emit only on server
		if ( Network.isServer == false ) {
			return;
		}

		m_emitTimer += Time.deltaTime;

		if ( m_emitTimer > m_emitDelay ) {

			// Subtracting the delay instead of zeroing carries any overshoot into the next cycle,
			// keeping the average period at m_emitDelay.
			m_emitTimer = m_emitTimer - m_emitDelay;

			Emit();

		}


	} // FixedUpdate()
	
	// ---------------------------------------------------------------- Emit a new fireball for destruction
	public void Emit() {

		// Adding 90 degrees makes z rotation 0 point along +y: angle π/2 gives direction (0,1,0).
		float angle = ( transform.rotation.eulerAngles.z + 90.0f ) * Mathf.PI / 180.0f;
		Vector3 angleV = new Vector3( Mathf.Cos( angle ), Mathf.Sin( angle ), 0 );
		angleV *= 57.29578f; // 360.0f / (2.0f * PI)
		
		// Force magnitude is about 5.73 times localScale.z, as 57.29578 × 0.1 ≈ 5.73.
		Vector3 force = angleV * transform.localScale.z * 0.1f;
		scriptGameController.SendCreateObject( (int)ObjectType.BALL_MISC, 92, transform.position, 1.0f, Quaternion.Euler( 0.0f, 0.0f, angle * Mathf.Rad2Deg ), force, 0, true, Network.player.ToString(), -100 );

	} // Emit()
	
} // scriptFireballEmitter
