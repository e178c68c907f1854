// Stand-in for NGUI's UIButtonKeys: the keyboard/controller neighbours of a control, and whether it starts selected.
using UnityEngine;

public class UIButtonKeys : MonoBehaviour
{
	public bool startsSelected;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;

	private void Start()
	{
		if (startsSelected && !NGUITools.GetActive(UICamera.selectedObject))
		{
			UICamera.selectedObject = gameObject;
		}
	}
}
