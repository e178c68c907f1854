// Stand-in for NGUI's NGUITools: SetActive/SetActiveChildren with NGUI 2.x's Unity 4 rules, GetActive, FindInParents, soundVolume.
using UnityEngine;

public static class NGUITools
{
	private const float DEFAULT_SOUND_VOLUME = 1f;

	private static float sm_soundVolume = DEFAULT_SOUND_VOLUME;

	public static float soundVolume
	{
		get { return sm_soundVolume; }
		set { sm_soundVolume = value; }
	}

	// Activating turns the object on, and also its children (the same way, down the tree) when none of them is
	// on by itself, as objects switched off in the older, non-nested way are. Deactivating turns off the object only.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	// SetActive on each direct child; the object itself is left as it is.
	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The first T on go or on one of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.gameObject.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	private static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
		{
			if (t.GetChild(i).gameObject.activeSelf)
			{
				return;
			}
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Activate(t.GetChild(i));
		}
	}

	internal static void Reset()
	{
		sm_soundVolume = DEFAULT_SOUND_VOLUME;
	}
}
