// Stand-in for UnityEngine.MeshRenderer: a Renderer for a MeshFilter's mesh; nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
