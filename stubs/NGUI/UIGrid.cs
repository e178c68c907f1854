// Stand-in for NGUI's UIGrid: Reposition lays the children out in a column of cells, sorted by name when asked; z is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	internal float cellHeight = 200f;
	internal bool sorted;

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			children.Add(transform.GetChild(i));
		}
		if (sorted)
		{
			children = children.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
		}
		for (int i = 0; i < children.Count; i++)
		{
			Transform t = children[i];
			t.localPosition = new Vector3(0f, -cellHeight * i, t.localPosition.z);
		}
	}
}
