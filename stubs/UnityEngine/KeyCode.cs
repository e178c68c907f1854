// Stand-in for UnityEngine.KeyCode: the keys the scripts name, with Unity's values; joystick buttons are numbered on from
// each joystick's button 0, so scripts can add a button number to it.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Delete = 127,
		Mouse0 = 323,
		JoystickButton0 = 330,
		JoystickButton2 = 332,
		Joystick1Button0 = 350,
		Joystick1Button7 = 357
	}
}
