// Stand-in for NGUI's UICamera (with the game's additions): the selection and OnSelect, plus host clicks, presses and submits.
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

	// The pointer goes down (true) or up (false) on go. Down clears a different selection; up over the same
	// object selects it and clicks it, as NGUI does. Returns false when go cannot be hit (inactive, or its
	// collider is disabled).
	public static bool Press(GameObject go, bool isPressed)
	{
		if (!CanHit(go))
		{
			return false;
		}
		Notify(go, "OnPress", isPressed);
		if (isPressed)
		{
			if (sm_selectedObject != go)
			{
				selectedObject = null;
			}
		}
		else
		{
			selectedObject = go;
			Notify(go, "OnClick", null);
		}
		return true;
	}

	// A full click (press and release) on go.
	public static bool Click(GameObject go)
	{
		return Press(go, true) && Press(go, false);
	}

	// A submit key pressed and released: a selected UIInput submits its text; any other selection is pressed
	// and clicked. Returns false when nothing is selected or the submit was skipped.
	public static bool Submit()
	{
		GameObject target = sm_selectedObject;
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		UIInput input = target.GetComponent<UIInput>();
		if (input != null)
		{
			return input.Submit();
		}
		if (ConsumeSkip(target))
		{
			return false;
		}
		Notify(target, "OnPress", true);
		Notify(target, "OnPress", false);
		Notify(target, "OnClick", null);
		return true;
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

	private static bool CanHit(GameObject go)
	{
		return go != null && go.activeInHierarchy && (go.collider == null || go.collider.enabled);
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
