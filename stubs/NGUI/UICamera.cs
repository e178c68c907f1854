// Stand-in for NGUI's UICamera (with the game's additions): the selection with OnSelect, the skipped first submit and whether the mouse is used.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;

	// The camera sending the current event in NGUI; the stand-in sends events without one, so it stays null unless set.
	public static UICamera current;

	// Set just before selecting an input or slider: the next submit aimed at the selection is ignored once.
	public static bool skipFirstSubmitOnSelected;

	private static GameObject sm_selectedObject;
	private static GameObject sm_previousNonNullSelection;
	private static bool sm_mouseUsed;

	public static GameObject selectedObject
	{
		get { return sm_selectedObject; }
		set
		{
			if (sm_selectedObject == value)
			{
				return;
			}
			GameObject old = sm_selectedObject;
			if (old != null)
			{
				Notify(old, "OnSelect", false);
			}
			sm_selectedObject = value;
			if (value != null)
			{
				sm_previousNonNullSelection = value;
				Notify(value, "OnSelect", true);
			}
		}
	}

	// The last non-null object selectedObject held (the current one while something is selected).
	public static GameObject previousNonNullSelection
	{
		get { return sm_previousNonNullSelection; }
	}

	// True while the mouse is the active input; the host sets it.
	public static bool MouseUsed
	{
		get { return sm_mouseUsed; }
		set { sm_mouseUsed = value; }
	}

	internal static bool ConsumeSkip(GameObject target)
	{
		if (skipFirstSubmitOnSelected && target == sm_selectedObject)
		{
			skipFirstSubmitOnSelected = false;
			return true;
		}
		return false;
	}

	private static void Notify(GameObject go, string message, object value)
	{
		if (NGUITools.GetActive(go))
		{
			go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	internal static void Reset()
	{
		current = null;
		skipFirstSubmitOnSelected = false;
		sm_selectedObject = null;
		sm_previousNonNullSelection = null;
		sm_mouseUsed = false;
	}
}
