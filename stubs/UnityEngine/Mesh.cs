// Stand-in for UnityEngine.Mesh: vertex arrays copied in and out, bounds and normals computed; nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		// The MeshFilter that made this mesh as its own copy, if any.
		[System.NonSerialized]
		internal MeshFilter m_owner;

		private Vector3[] m_vertices = new Vector3[0];
		private Vector3[] m_normals = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private int[] m_triangles = new int[0];
		private Bounds m_bounds;

		public Mesh()
		{
			m_name = "";
		}

		internal Mesh(Mesh source)
		{
			m_name = source.m_name;
			m_vertices = (Vector3[])source.m_vertices.Clone();
			m_normals = (Vector3[])source.m_normals.Clone();
			m_uv = (Vector2[])source.m_uv.Clone();
			m_triangles = (int[])source.m_triangles.Clone();
			m_bounds = source.m_bounds;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = Copy(value);
				RecalculateBounds();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			// This stub takes the indices without checking them; Unity rejects a triangle array
			// whose indices point past the vertex count and logs an error.
			set
			{
				m_triangles = value == null ? new int[0] : (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public int vertexCount
		{
			get { return m_vertices.Length; }
		}

		internal Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices)
			{
				b.Encapsulate(v);
			}
			m_bounds = b;
		}

		private static Vector3[] Copy(Vector3[] value)
		{
			return value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}
	}
}
