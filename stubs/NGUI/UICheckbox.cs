// Stand-in for NGUI's UICheckbox: keeps its state and toggles on OnClick.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	// Checked until set, as NGUI starts a checkbox by default.
	public bool isChecked = true;

	private void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}
}
