// Stand-in for ClipperLib (the Clipper 4.x C# API): one outer polygon of a Clipper2 result with its holes.
using System.Collections.Generic;

namespace ClipperLib
{
	public class ExPolygon
	{
		public List<IntPoint> outer;
		internal List<List<IntPoint>> holes;
	}
}
