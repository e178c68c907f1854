// Stand-in for NGUI's UIGrid: Reposition lays the children out in cells, sorted by name when asked; z is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;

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
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int place = maxPerLine > 0 ? i % maxPerLine : i;
			Transform t = children[i];
			float z = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
			{
				t.localPosition = new Vector3(cellWidth * place, 0f - cellHeight * line, z);
			}
			else
			{
				t.localPosition = new Vector3(cellWidth * line, 0f - cellHeight * place, z);
			}
		}
	}
}
