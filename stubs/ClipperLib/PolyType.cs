// Stand-in for ClipperLib (the Clipper 4.x C# API): whether polygons go to Clipper2 as subject or clip.
namespace ClipperLib
{
	public enum PolyType
	{
		ptSubject,
		ptClip
	}
}
