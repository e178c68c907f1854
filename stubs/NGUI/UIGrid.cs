// Stand-in for NGUI's UIGrid: Reposition lays the children out in a column of cells; z is kept.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	internal float cellHeight = 200f;

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			children.Add(transform.GetChild(i));
		}
		for (int i = 0; i < children.Count; i++)
		{
			Transform t = children[i];
			t.localPosition = new Vector3(0f, -cellHeight * i, t.localPosition.z);
		}
	}
}
