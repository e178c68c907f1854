// Stand-in for NGUI's UIButtonColor: the colours a button tints its target widget with; nothing is tweened.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public float duration = 0.2f;

	private Color m_defaultColor;
	private bool m_hasDefaultColor;

	// The target's resting colour: until set, the colour its widget had when first asked.
	public Color defaultColor
	{
		get
		{
			if (!m_hasDefaultColor)
			{
				GameObject target = tweenTarget != null ? tweenTarget : gameObject;
				UIWidget widget = target.GetComponent<UIWidget>();
				m_defaultColor = widget != null ? widget.color : Color.white;
				m_hasDefaultColor = true;
			}
			return m_defaultColor;
		}
		set
		{
			m_defaultColor = value;
			m_hasDefaultColor = true;
		}
	}
}
