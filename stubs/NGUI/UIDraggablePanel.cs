// Stand-in for NGUI's UIDraggablePanel: keeps the relative position a reset scrolls to; nothing is drawn or moved.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public Vector2 relativePositionOnReset;

	public void ResetPosition()
	{
	}
}
