/*
 * Maps per-player gamepad buttons and named input axes, and turns analog axis readings into
 * button-like activations. Awake builds the button map by adding offsets to m_keyBasePlayer. It
 * also registers each configured axis name with activation limits of -0.5 and 0.5. The activation
 * queries look the axis up, read Input.GetAxis and store whether the value was past the limit, so
 * the next call can tell a fresh press from a held one. An axis that Awake did not register makes
 * the queries log a warning and return false.
 */
using UnityEngine;
using System.Collections.Generic;

public class scriptPlayerInput : MonoBehaviour
{
	public KeyCode m_keyBasePlayer;

	// these don't depend on keyBasePlayer!
	public KeyCode NGUISubmitKey0;
	public KeyCode NGUISubmitKey1;
	public KeyCode NGUICancelKey0;
	public KeyCode NGUICancelKey1;
	
	// assigned to these
	public string NGUIAxisNameVertical;
	public string NGUIAxisNameHorizontal;

	// these assignments are set to whatever key is mapped in the Axes menu in the Unity project settings
	public string AxisThrusting;
	public string AxisThrustingAlt;
	public string AxisTurning;
	public string AxisTurningAlt;
	public string AxisChangingShips;
	public string AxisChangingWeapon1;
	public string AxisChangingWeapon2;
	public string AxisShooting1;
	public string AxisShooting2;

	/// <summary>
	/// Keyed by generic action name; in the shown code it is filled only in Awake.
	/// </summary>
	public Dictionary< string, KeyCode > m_gamepadButtonMap = new Dictionary< string, KeyCode >();
	private Dictionary< string, AxisValues > m_axes = new Dictionary< string, AxisValues >();
	/// <summary>
	/// Per-axis thresholds, plus the active state seen on the previous query, kept separately for
	/// each direction.
	/// </summary>
	private class AxisValues
	{
		public string name;
		public bool lastNegativeActivation;
		public bool lastPositiveActivation;
		public float negativeActivationLimit;
		public float positiveActivationLimit;
	}

	[Obfuscar.Obfuscate]
	public bool GetPositiveActivation( string axis, bool filterNew)
	{
		if ( string.IsNullOrEmpty( axis ) )
			return false;
		if ( !m_axes.ContainsKey( axis ) )
		{
			Debug.LogWarning( string.Format( "scriptPlayerInput.GetPositiveActivation - no axis \"{0}\" for: {1}", axis, this.gameObject.name ) );
			return false;
		}
		AxisValues axisValues = m_axes[ axis ];
		float axisValue = Input.GetAxis( axis );
		// With filterNew, a held axis reports true only on the call where it first passes 0.5:
		// readings 0.2, 0.8 and 0.9 give false, true, false, while without filterNew they give
		// false, true, true. The stored state changes on every call, so a second filtered query of
		// the same axis in one frame returns false.
		bool activated = axisValues.lastPositiveActivation;
		bool active = axisValue > axisValues.positiveActivationLimit;
		axisValues.lastPositiveActivation = active;
		return active && ( !activated || !filterNew );
	}

	[Obfuscar.Obfuscate]
	public bool GetNegativeActivation( string axis, bool filterNew)
	{
		if ( string.IsNullOrEmpty( axis ) )
			return false;
		if ( !m_axes.ContainsKey( axis ) )
		{
			Debug.LogWarning( string.Format( "scriptPlayerInput.GetNegativeActivation - no axis \"{0}\" for: {1}", axis, this.gameObject.name ) );
			return false;
		}
		AxisValues axisValues = m_axes[ axis ];
		float axisValue = Input.GetAxis( axis );
		bool activated = axisValues.lastNegativeActivation;
		// Mirrors the positive case with a strict comparison, so a reading of exactly -0.5 is not
		// active.
		bool active = axisValue < axisValues.negativeActivationLimit;
		axisValues.lastNegativeActivation = active;
		return active && ( !activated || !filterNew );
	}

	[Obfuscar.Obfuscate]
	private void AddInputAxisMapping( string axis, float negativeLimit, float positiveLimit )
	{
		if ( string.IsNullOrEmpty( axis ) )
		{
			Debug.LogWarning( string.Format( "scriptPlayerInput.AddInputAxisMapping - some mapping missing for: {0}!", this.gameObject.name ) );
			return;
		}
		// Two action fields naming the same axis share one entry, so they also share its
		// activation state.
		if ( m_axes.ContainsKey( axis ) )
		{
			Debug.LogWarning( string.Format( "scriptPlayerInput.AddInputAxisMapping - NOTE! Mapping for {0} already defined for: {1}! Skipping ...", axis, this.gameObject.name ) );
			return;
		}
		AxisValues axisValues = new AxisValues { name = axis, negativeActivationLimit = negativeLimit, positiveActivationLimit = positiveLimit };
		m_axes.Add( axis, axisValues );
	}
	
	private void Awake()
	{
		// assign platform specific keys to generic actions
		// Gamepad 1/2/3/4
		m_gamepadButtonMap.Add( "buttonSuicide",  m_keyBasePlayer + 1 );
		m_gamepadButtonMap.Add( "buttonWeapon1",  m_keyBasePlayer + 0 );
		m_gamepadButtonMap.Add( "buttonWeapon2",  m_keyBasePlayer + 2 );
		m_gamepadButtonMap.Add( "CheckBoxInFlightGUI",  m_keyBasePlayer + 3 );
		m_gamepadButtonMap.Add( "buttonZoomOut",  m_keyBasePlayer + 4 );
		m_gamepadButtonMap.Add( "buttonZoomIn",  m_keyBasePlayer + 5 );
		m_gamepadButtonMap.Add( "buttonExit",  m_keyBasePlayer + 7 );

		AddInputAxisMapping( AxisThrusting, -0.5f, 0.5f );
		AddInputAxisMapping( AxisThrustingAlt, -0.5f, 0.5f );
		AddInputAxisMapping( AxisTurning, -0.5f, 0.5f );
		AddInputAxisMapping( AxisTurningAlt, -0.5f, 0.5f );
		AddInputAxisMapping( AxisChangingShips, -0.5f, 0.5f );
		AddInputAxisMapping( AxisChangingWeapon1, -0.5f, 0.5f );
		AddInputAxisMapping( AxisChangingWeapon2, -0.5f, 0.5f );
		AddInputAxisMapping( AxisShooting1, -0.5f, 0.5f );
		AddInputAxisMapping( AxisShooting2, -0.5f, 0.5f );
	}
}
