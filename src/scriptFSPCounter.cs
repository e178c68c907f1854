/*
 * Measures a smoothed frame rate and raises two one-time low-FPS warnings. One instance survives
 * scene loads, and later copies destroy themselves in Awake. Each Update feeds the frame time into
 * a 32-slot ring of integer ticks to get the average FPS. For each threshold it accumulates time
 * spent below it, and past the limit it logs once and sets the flag that HasWarningBeenGiven
 * reports. The first warning also shows an info box, which is removed when its timer runs out.
 */
using UnityEngine;

public sealed class scriptFSPCounter : MonoBehaviour {

	private const int MAX_SAMPLES=32;

	/// <summary>
	/// Ring buffer of frame times; m_tickSum is kept equal to the sum of all slots, so averaging
	/// needs no loop.
	/// </summary>
	private int[] m_tickList = new int[ MAX_SAMPLES ];
	private int m_tickIndex;
	private int m_tickSum;

	public float m_fps;
	public float m_warningLimitFPS1 = 20.0f;
	public float m_warningLimitFPS2 = 10.0f;
	public float m_warningLimitS1 = 5.0f;
	public float m_warningLimitS2 = 5.0f;

	/// <summary>
	/// Seconds the FPS has stayed continuously below each threshold; any frame at or above it
	/// resets the counter to zero.
	/// </summary>
	private float m_warningLimitCounterS1 = 0.0f;
	private float m_warningLimitCounterS2 = 0.0f;

	/// <summary>
	/// These flags are never cleared here, so each warning fires at most once per instance.
	/// </summary>
	public bool m_warningGiven1 = false;
	public bool m_warningGiven2 = false;

	public Transform m_warningInfoBoxPrefab = null;
	private Transform m_warningInfoBox = null;
	public float m_warningInfoBoxTimerS = 7.0f;

	// ----------------------------------------------------------------
	public static scriptFSPCounter sm_this = null;
	void Awake() {
		
		if ( sm_this != null ) {
			DestroyImmediate( gameObject );
		} else {
			DontDestroyOnLoad( gameObject );
			sm_this = this;
		}
		
	} // Awake()

	// ----------------------------------------------------------------	
	void Start () {
		
		for ( int i=0; i<MAX_SAMPLES; i++ ) {
			m_tickList[i] = 0;
		}
		
	} // Start()
	
	// ----------------------------------------------------------------
	void Update () {
		
		float dt = Time.deltaTime;
		m_fps = AddSample( dt );

		if ( m_warningInfoBox != null ) {
			m_warningInfoBoxTimerS -= dt;
			if ( m_warningInfoBoxTimerS <= 0.0f ) {
				Destroy ( m_warningInfoBox.gameObject );
				m_warningInfoBox = null;
			}
		}

		if ( m_fps < m_warningLimitFPS1 ) {
			
			m_warningLimitCounterS1 += dt;
			
			// Strictly greater: with the defaults, more than 5 s of frames under 20 FPS are
			// needed.
			if ( m_warningLimitCounterS1 > m_warningLimitS1 && m_warningGiven1 == false ) {
				scriptMisc.DebugLog( "scriptFPSCounter::Update(): (1) LOW FPS WARNING GIVEN! FPS BELOW " + (int)m_warningLimitFPS1 + ".", true );

				if ( m_warningInfoBoxPrefab != null ) {
					m_warningInfoBox = (Transform) Instantiate( m_warningInfoBoxPrefab, new Vector3( 0.0f, 0.0f, 0.0f ), Quaternion.identity );
				}

				m_warningGiven1 = true;
			}
			
		} else {
			m_warningLimitCounterS1 = 0.0f;
		} // if
		
		if ( m_fps < m_warningLimitFPS2 ) {
			
			m_warningLimitCounterS2 += dt;
			
			if ( m_warningLimitCounterS2 > m_warningLimitS2 && m_warningGiven2 == false ) {
				scriptMisc.DebugLog( "scriptFPSCounter::Update(): (2) LOW FPS WARNING GIVEN! FPS BELOW " + (int)m_warningLimitFPS2 + ".", true );
				m_warningGiven2 = true;
			}
			
		} else {
			m_warningLimitCounterS2 = 0.0f;
		} // if
		
	} // Update()

	// ----------------------------------------------------------------
	// static
	public static bool HasWarningBeenGiven( int warningID ) {
		// ID 0 selects the first warning and any other value the second; sm_this must already
		// exist.
		if ( warningID == 0 ) {
			return sm_this.m_warningGiven1;
		} else {
			return sm_this.m_warningGiven2;
		}
	} // HasWarningBeenGiven()

	// ----------------------------------------------------------------
	private float AddSample( float deltaTime ) {
		
		// Example: dt 0.016 s gives tick 131, and a full ring of 131s gives sum 4192, so the
		// average is 4192/8192/32 ≈ 0.016 s, about 62.5 FPS. Until the ring fills, empty slots
		// count as zero, so early readings run high.
		int tick = (int)( deltaTime * 8192.0f );
		// Removes the old slot value before it is overwritten, so the running sum stays exact.
		m_tickSum -= m_tickList[ m_tickIndex ];
		m_tickSum += tick;
		m_tickList[ m_tickIndex++ ] = tick;
		
		if ( m_tickIndex >= MAX_SAMPLES ) {
			m_tickIndex = 0;
		}
		
		float average = m_tickSum / 8192.0f / MAX_SAMPLES;
		
		// Avoids division by zero while the sum is zero, capping the result at 10000 FPS.
		if ( average < 0.0001f ) {
			average = 0.0001f;
		}
		
		return ( 1.0f / average );
		
	} // AddSample()
		
} // scriptFSPCounter
