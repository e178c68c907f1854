// Stand-in for ClipperLib (the Clipper 4.x C# API): a point in integer polygon units, handed on to Clipper2 as a Point64.
namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long x, long y)
		{
			X = x;
			Y = y;
		}
	}
}
