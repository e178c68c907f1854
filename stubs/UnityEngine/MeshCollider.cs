// Stand-in for UnityEngine.MeshCollider: its mesh's triangles taken through the transform. Rays, sphere casts and
// contacts test the triangles in the xy plane, where the game's land meshes lie.
using System.Collections.Generic;

namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		private Mesh m_sharedMesh;
		private bool m_meshSet;

		// Until one is assigned, the mesh is the MeshFilter's, as Unity picks it when the collider is added.
		public Mesh sharedMesh
		{
			get
			{
				if (m_meshSet)
				{
					return m_sharedMesh;
				}
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter == null ? null : filter.sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_meshSet = true;
			}
		}

		internal override Bounds WorldBounds()
		{
			Mesh mesh = sharedMesh;
			return mesh == null ? new Bounds() : WorldBoxBounds(mesh.bounds);
		}

		// The nearest triangle where the ray meets its plane inside it, or within the sphere's radius of it.
		internal override bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (Vector3[] t in Triangles())
			{
				Vector3 normal = Vector3.Cross(t[1] - t[0], t[2] - t[0]);
				float facing = Vector3.Dot(normal, ray.direction);
				float distance = facing == 0.0f ? -1.0f : Vector3.Dot(normal, t[0] - ray.origin) / facing;
				Vector3 point = ray.GetPoint(distance);
				if (distance >= 0.0f && distance <= maxDistance && Overlaps(t, new Bounds(point, Vector3.one * (2.0f * radius))))
				{
					maxDistance = distance;
					hit = new RaycastHit(this, distance);
					found = true;
				}
			}
			return found;
		}

		internal override bool Touches(Bounds box)
		{
			if (!WorldBounds().Intersects(box))
			{
				return false;
			}
			foreach (Vector3[] t in Triangles())
			{
				if (Overlaps(t, box))
				{
					return true;
				}
			}
			return false;
		}

		private IEnumerable<Vector3[]> Triangles()
		{
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				yield break;
			}
			Vector3[] v = mesh.vertices;
			int[] t = mesh.triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				yield return new Vector3[] { transform.TransformPoint(v[t[i]]), transform.TransformPoint(v[t[i + 1]]), transform.TransformPoint(v[t[i + 2]]) };
			}
		}

		// In the xy plane: apart only if the box's axes or an edge's normal separate them.
		private static bool Overlaps(Vector3[] t, Bounds box)
		{
			Vector2[] axes = { new Vector2(1, 0), new Vector2(0, 1), new Vector2(t[0].y - t[1].y, t[1].x - t[0].x), new Vector2(t[1].y - t[2].y, t[2].x - t[1].x), new Vector2(t[2].y - t[0].y, t[0].x - t[2].x) };
			foreach (Vector2 axis in axes)
			{
				float lo = Mathf.Infinity;
				float hi = -Mathf.Infinity;
				foreach (Vector3 p in t)
				{
					lo = Mathf.Min(lo, axis.x * p.x + axis.y * p.y);
					hi = Mathf.Max(hi, axis.x * p.x + axis.y * p.y);
				}
				float centre = axis.x * box.center.x + axis.y * box.center.y;
				float reach = Mathf.Abs(axis.x) * box.extents.x + Mathf.Abs(axis.y) * box.extents.y;
				if (lo > centre + reach || hi < centre - reach)
				{
					return false;
				}
			}
			return true;
		}
	}
}
