using UnityEngine;
using System.Collections.Generic;
using ClipperLib;

/// <summary>
/// Builds land objects from outlines: a mesh triangulated from the outline, its collider, the
/// material for its land type and scriptLand holding the outline for the explosion cuts. It sits on
/// the scene object named "Polygon Manager".
/// </summary>
public sealed class scriptPolygonManager : MonoBehaviour
{
	// Indexed by scriptLand.TYPE_*.
	public Material[] m_materials;
	public Transform m_prefabRubble;

	/// <summary>
	/// One Clipper path from the points plus the offset, in the land's local units.
	/// </summary>
	public static List<List<IntPoint>> ConvertToClipperPolygons(Vector2[] vertices, Vector2 offset)
	{
		List<IntPoint> path = new List<IntPoint>(vertices.Length);
		foreach (Vector2 v in vertices)
		{
			path.Add(new IntPoint((long)(v.x + offset.x), (long)(v.y + offset.y)));
		}
		List<List<IntPoint>> polygons = new List<List<IntPoint>>(1);
		polygons.Add(path);
		return polygons;
	}

	/// <summary>
	/// A new land for an editor polygon, at the polygon's pivot, from the vertex offsets.
	/// </summary>
	public Transform CreateLand(Transform polygonT)
	{
		scriptEditorPolygon polygon = polygonT.GetComponent<scriptEditorPolygon>();
		List<IntPoint> outline = ConvertToClipperPolygons(polygon.GetVertice2Ds(), Vector2.zero)[0];
		if (!Clipper.Orientation(outline))
		{
			Clipper.ReversePolygon(outline);
		}
		Transform landT = NewLand(outline, polygonT.position, polygon.m_type);
		polygon.CopyPropertiesToLand(landT);
		return landT;
	}

	/// <summary>
	/// Rebuilds an existing land from a new outline, which becomes its own outline list.
	/// </summary>
	[Obfuscar.Obfuscate]
	public void RebuildLand(GameObject land, List<IntPoint> outline, int type)
	{
		Vector3[] vertices = new Vector3[outline.Count];
		Vector2[] uvs = new Vector2[outline.Count];
		Dictionary<IntPoint, int> indices = new Dictionary<IntPoint, int>();
		for (int i = 0; i < outline.Count; i++)
		{
			vertices[i] = new Vector3(outline[i].X, outline[i].Y, 0.0f);
			uvs[i] = new Vector2(outline[i].X * scriptLand.TEXTURE_MAP_UV_SCALE[type], outline[i].Y * scriptLand.TEXTURE_MAP_UV_SCALE[type]);
			indices[outline[i]] = i;
		}

		List<int> triangles = new List<int>();
		Clipper2Lib.Paths64 solution;
		Clipper2Lib.Clipper.Triangulate(new Clipper2Lib.Paths64 { ToPath64(outline) }, out solution, true);
		foreach (Clipper2Lib.Path64 triangle in solution)
		{
			// Clockwise in the XY plane as Unity's front faces, seen from the camera at -z.
			int[] corners = new int[3];
			for (int i = 0; i < 3; i++)
			{
				corners[i] = indices[new IntPoint(triangle[i].X, triangle[i].Y)];
			}
			bool counterClockwise = Clipper2Lib.Clipper.IsPositive(triangle);
			triangles.Add(corners[0]);
			triangles.Add(counterClockwise ? corners[2] : corners[1]);
			triangles.Add(counterClockwise ? corners[1] : corners[2]);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		land.GetComponent<MeshFilter>().mesh = mesh;
		land.GetComponent<MeshCollider>().sharedMesh = mesh;
		land.renderer.sharedMaterial = m_materials[type];

		scriptLand script = land.GetComponent<scriptLand>();
		script.m_type = type;
		script.m_polygons = new List<List<IntPoint>>(1);
		script.m_polygons.Add(outline);
		script.RecalculateAABB();
	}

	/// <summary>
	/// A new land at position from an outline.
	/// </summary>
	[Obfuscar.Obfuscate]
	public Transform NewLand(List<IntPoint> outline, Vector3 position, int type)
	{
		GameObject land = new GameObject("Land");
		land.tag = "Land";
		land.transform.position = position;
		land.AddComponent<MeshFilter>();
		land.AddComponent<MeshRenderer>();
		land.AddComponent<MeshCollider>();
		scriptLand script = land.AddComponent<scriptLand>();
		script.m_prefabRubble = m_prefabRubble;
		RebuildLand(land, outline, type);
		return land.transform;
	}

	private static Clipper2Lib.Path64 ToPath64(List<IntPoint> outline)
	{
		Clipper2Lib.Path64 path = new Clipper2Lib.Path64(outline.Count);
		foreach (IntPoint p in outline)
		{
			path.Add(new Clipper2Lib.Point64(p.X, p.Y));
		}
		return path;
	}
}
