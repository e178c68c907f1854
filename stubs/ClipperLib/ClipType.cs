// Stand-in for ClipperLib (the Clipper 4.x C# API): the boolean operation, mapped onto Clipper2's ClipType.
namespace ClipperLib
{
	public enum ClipType
	{
		ctIntersection,
		ctDifference
	}
}
