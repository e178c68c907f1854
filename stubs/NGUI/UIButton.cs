// Stand-in for NGUI's UIButton: a UIButtonColor that also keeps the colour shown while disabled.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
}
