// Stand-in for NGUI's UISlider: keeps its value, clamped to 0..1; nothing is drawn.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	private float m_value = 1f;

	public float sliderValue
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp(value, 0.0f, 1.0f); }
	}
}
