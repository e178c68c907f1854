// Stand-in for NGUI's UICheckbox: keeps its state, toggles on OnClick and sends each change to its receiver.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	// Checked until set, as NGUI starts a checkbox by default.
	private bool m_checked = true;

	public GameObject eventReceiver;

	public bool isChecked
	{
		get { return m_checked; }
		set
		{
			if (m_checked != value)
			{
				m_checked = value;
				if (eventReceiver != null)
				{
					eventReceiver.SendMessage("OnActivate", value, SendMessageOptions.DontRequireReceiver);
				}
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
