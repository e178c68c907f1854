// Stand-in for ClipperLib (the Clipper 4.x C# API): converts paths and hands every clipping job to Clipper2.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
	public class Clipper
	{
		private readonly Clipper64 m_clipper = new Clipper64();

		public void AddPolygons(List<List<IntPoint>> polygons, PolyType polyType)
		{
			Paths64 paths = ToPaths64(polygons);

			if (polyType == PolyType.ptSubject)
				m_clipper.AddSubject(paths);
			else
				m_clipper.AddClip(paths);
		}

		// Like Clipper 4's Execute(ClipType, solution), this uses the even-odd fill rule.
		public bool Execute(ClipType clipType, List<ExPolygon> solution)
		{
			solution.Clear();

			PolyTree64 tree = new PolyTree64();

			if (!m_clipper.Execute(ToClipper2(clipType), FillRule.EvenOdd, tree))
				return false;

			AddOuters(tree, solution);

			return true;
		}

		public static bool Orientation(List<IntPoint> polygon)
		{
			return Clipper2Lib.Clipper.IsPositive(ToPath64(polygon));
		}

		public static double Area(List<IntPoint> polygon)
		{
			return Clipper2Lib.Clipper.Area(ToPath64(polygon));
		}

		public static void ReversePolygon(List<IntPoint> polygon)
		{
			polygon.Reverse();
		}

		// The children of a node are outers when the node is the root or a hole, and holes when it is an outer.
		private static void AddOuters(PolyPath64 parent, List<ExPolygon> solution)
		{
			for (int i = 0; i < parent.Count; i++)
			{
				PolyPath64 outerNode = parent[i];

				ExPolygon exPolygon = new ExPolygon();
				exPolygon.outer = ToIntPoints(outerNode.Polygon);
				exPolygon.holes = new List<List<IntPoint>>(outerNode.Count);

				solution.Add(exPolygon);

				for (int j = 0; j < outerNode.Count; j++)
				{
					PolyPath64 holeNode = outerNode[j];

					exPolygon.holes.Add(ToIntPoints(holeNode.Polygon));

					AddOuters(holeNode, solution);
				}
			}
		}

		private static Clipper2Lib.ClipType ToClipper2(ClipType clipType)
		{
			return clipType == ClipType.ctIntersection ? Clipper2Lib.ClipType.Intersection : Clipper2Lib.ClipType.Difference;
		}

		private static Path64 ToPath64(List<IntPoint> polygon)
		{
			Path64 path = new Path64(polygon.Count);

			foreach (IntPoint point in polygon)
				path.Add(new Point64(point.X, point.Y));

			return path;
		}

		private static Paths64 ToPaths64(List<List<IntPoint>> polygons)
		{
			Paths64 paths = new Paths64(polygons.Count);

			foreach (List<IntPoint> polygon in polygons)
				paths.Add(ToPath64(polygon));

			return paths;
		}

		private static List<IntPoint> ToIntPoints(Path64 path)
		{
			List<IntPoint> polygon = new List<IntPoint>(path.Count);

			foreach (Point64 point in path)
				polygon.Add(new IntPoint(point.X, point.Y));

			return polygon;
		}
	}
}
