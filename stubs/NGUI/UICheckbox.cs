// Stand-in for NGUI's UICheckbox: keeps its state, toggles on OnClick and sends functionName to eventReceiver on a change.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	// Checked until set, as NGUI starts a checkbox by default.
	private bool m_checked = true;

	public bool isChecked
	{
		get { return m_checked; }
		set
		{
			if (m_checked == value)
			{
				return;
			}
			m_checked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, m_checked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}
}
