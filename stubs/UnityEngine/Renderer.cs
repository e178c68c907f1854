// Stand-in for UnityEngine.Renderer: keeps enabled and its materials, copying shared ones on first read as Unity does.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_materials = new Material[0];

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { SetFirst(value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_materials.Length == 0)
				{
					return null;
				}
				m_materials[0] = Own(m_materials[0]);
				return m_materials[0];
			}
			set { SetFirst(value); }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
				{
					m_materials[i] = Own(m_materials[i]);
				}
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private void SetFirst(Material value)
		{
			if (m_materials.Length == 0)
			{
				m_materials = new Material[1];
			}
			m_materials[0] = value;
		}

		private Material Own(Material shared)
		{
			if (shared == null || shared.m_owner == this)
			{
				return shared;
			}
			Material copy = new Material(shared);
			copy.m_name = shared.m_name + " (Instance)";
			copy.m_owner = this;
			return copy;
		}
	}
}
