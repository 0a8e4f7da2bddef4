// Stand-in for the LibTessDotNet tessellator (not the library itself): it fills one simple
// outline with triangles, through the project's own Triangulator where that covers the whole
// outline, else by ear clipping here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LibTessDotNet
{
	public struct Vec3
	{
		public float X, Y, Z;
	}

	public class Tess
	{
		readonly List<ContourVertex> contour = new List<ContourVertex>();

		public ContourVertex[] Vertices { get; private set; }
		public int[] Elements { get; private set; }
		public int ElementCount { get; private set; }

		public void AddContour(ContourVertex[] vertices)
		{
			// Each call adds its points to one single outline, where the library keeps every added
			// contour apart so that later ones can cut holes.
			contour.AddRange(vertices);
		}

		/// <summary>
		/// The winding rule, element type and polygon size are ignored here and the result is
		/// always triangles, where the library applies all three.
		/// </summary>
		public void Tessellate(WindingRule windingRule = WindingRule.EvenOdd, ElementType elementType = ElementType.Polygons, int polySize = 3)
		{
			var points = contour.ConvertAll(v => new Vector2(v.Position.X, v.Position.Y)).ToArray();
			var triangles = new Triangulator(points).Triangulate();
			var area = Math.Abs(Area(points));
			if (Math.Abs(TriangleArea(points, triangles) - area) > 1e-4 * area)
				triangles = EarClip(points);
			// Vertices are the input points in their input order, where the library gives its own
			// output vertex list.
			Vertices = contour.ToArray();
			Elements = triangles;
			ElementCount = triangles.Length / 3;
		}

		static float Cross(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
		}

		static float Area(Vector2[] points)
		{
			var area = 0f;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				area += points[j].x * points[i].y - points[i].x * points[j].y;
			return area / 2;
		}

		static float TriangleArea(Vector2[] points, int[] triangles)
		{
			var sum = 0f;
			for (var i = 0; i + 2 < triangles.Length; i += 3)
				sum += Math.Abs(Cross(points[triangles[i]], points[triangles[i + 1]], points[triangles[i + 2]])) / 2;
			return sum;
		}

		/// <summary>Cuts convex ears that hold no other point; collinear and repeated points go without a triangle.</summary>
		static int[] EarClip(Vector2[] points)
		{
			var sign = Area(points) >= 0 ? 1 : -1;
			var size = Bounds.FromPoints(Array.ConvertAll(points, p => (Vector3)p)).size;
			var epsilon = 1e-9f * (size.x * size.x + size.y * size.y);
			var open = new List<int>();
			for (var i = 0; i < points.Length; i++) open.Add(i);
			var result = new List<int>();
			var clipped = true;
			while (open.Count > 2 && clipped)
			{
				clipped = false;
				for (var i = 0; i < open.Count && !clipped; i++)
				{
					int a = open[(i + open.Count - 1) % open.Count], b = open[i], c = open[(i + 1) % open.Count];
					var cross = sign * Cross(points[a], points[b], points[c]);
					if (cross > epsilon && HoldsPoint(points, open, a, b, c, sign)) continue;
					if (cross > epsilon) result.AddRange(new[] { a, b, c });
					else if (cross < -epsilon) continue;
					open.RemoveAt(i);
					clipped = true;
				}
			}
			return result.ToArray();
		}

		static bool HoldsPoint(Vector2[] points, List<int> open, int a, int b, int c, int sign)
		{
			foreach (var k in open)
			{
				var p = points[k];
				if (k == a || k == b || k == c || p == points[a] || p == points[b] || p == points[c]) continue;
				if (sign * Cross(points[a], points[b], p) >= 0 && sign * Cross(points[b], points[c], p) >= 0 && sign * Cross(points[c], points[a], p) >= 0) return true;
			}
			return false;
		}
	}
}
