// Stand-in for NGUI's UIWidget: the base of labels and sprites, keeping a colour and its alpha; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	private Color m_color = Color.white;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}
}
