// Stand-in for NGUI's UISlider: keeps its value, clamped to 0..1, and sends each change to its receiver; nothing is drawn.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	private float m_value = 1f;

	public GameObject eventReceiver;

	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float clamped = Mathf.Clamp(value, 0.0f, 1.0f);
			if (m_value != clamped)
			{
				m_value = clamped;
				if (eventReceiver != null)
				{
					eventReceiver.SendMessage("OnSliderChange", clamped, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
