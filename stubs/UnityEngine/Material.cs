// Stand-in for UnityEngine.Material: keeps its name, colour and render queue; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		private const int DEFAULT_RENDER_QUEUE = 2000;

		// The renderer that made this material as its own copy, if any.
		[System.NonSerialized]
		internal Renderer m_owner;

		public Color color = Color.white;
		public int renderQueue = DEFAULT_RENDER_QUEUE;

		public Material()
		{
			m_name = "New Material";
		}

		public Material(Material source)
		{
			m_name = source.m_name;
			color = source.color;
			renderQueue = source.renderQueue;
		}
	}
}
