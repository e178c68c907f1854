// Stand-in for UnityEngine.MeshCollider: stands for its mesh's bounds taken through the transform.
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
	}
}
