// Stand-in for UnityEngine.MeshFilter: holds a mesh; reading mesh gives the filter its own copy, as Unity does.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh m_mesh;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}

		// A shared mesh is copied on the first read; with no mesh, a new empty one is made.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
					m_mesh.m_owner = this;
				}
				else if (m_mesh.m_owner != this)
				{
					Mesh copy = new Mesh(m_mesh);
					copy.m_name = m_mesh.m_name + " Instance";
					copy.m_owner = this;
					m_mesh = copy;
				}
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
