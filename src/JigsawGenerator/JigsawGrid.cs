using System;
using System.Collections.Generic;
using UnityEngine;

namespace JigsawGenerator
{
	/// <summary>
	/// Cuts a width by height board, from (0, 0) to (width, height), into piecesX by piecesY pieces.
	/// Neighbours share one edge object. The seed alone decides the cut, so a saved game is cut
	/// again the same way.
	/// </summary>
	public class JigsawGrid
	{
		/// <summary>Row by row from the bottom: piece (x, y) is at y * piecesX + x.</summary>
		public List<JigsawPiece> pieces = new List<JigsawPiece>();

		public JigsawGrid(int piecesX, int piecesY, float width, float height, float rotation, float displacement, uint seed)
		{
			var random = new System.Random((int)seed);
			float cellWidth = width / piecesX, cellHeight = height / piecesY;

			// Inner corners move by up to half the displacement share of a cell each way.
			var corners = new JigsawPoint[piecesX + 1, piecesY + 1];
			for (var x = 0; x <= piecesX; x++) {
				for (var y = 0; y <= piecesY; y++) {
					var inner = x > 0 && x < piecesX && y > 0 && y < piecesY;
					float dx = inner ? Jitter(random) * displacement * 0.5f * cellWidth : 0;
					float dy = inner ? Jitter(random) * displacement * 0.5f * cellHeight : 0;
					corners[x, y] = new JigsawPoint(x * cellWidth + dx, y * cellHeight + dy);
				}
			}

			// The tab's size follows the smaller side of a cell, so long thin cells keep room.
			var tabLength = 0.25f * Math.Min(cellWidth, cellHeight);

			// A horizontal edge runs from its right corner (t = 0) to its left one (t = 1).
			var horizontal = new JigsawEdge[piecesX, piecesY + 1];
			for (var x = 0; x < piecesX; x++) {
				for (var y = 0; y <= piecesY; y++) {
					horizontal[x, y] = new JigsawEdge(corners[x + 1, y], corners[x, y], y > 0 && y < piecesY, rotation, displacement, tabLength, random);
				}
			}
			// A vertical edge runs from its top corner (t = 0) to its bottom one (t = 1).
			var vertical = new JigsawEdge[piecesX + 1, piecesY];
			for (var x = 0; x <= piecesX; x++) {
				for (var y = 0; y < piecesY; y++) {
					vertical[x, y] = new JigsawEdge(corners[x, y + 1], corners[x, y], x > 0 && x < piecesX, rotation, displacement, tabLength, random);
				}
			}

			for (var y = 0; y < piecesY; y++) {
				for (var x = 0; x < piecesX; x++) {
					pieces.Add(new JigsawPiece {
						bottomLeft = corners[x, y],
						bottomRight = corners[x + 1, y],
						topRight = corners[x + 1, y + 1],
						topLeft = corners[x, y + 1],
						bottom = horizontal[x, y],
						top = horizontal[x, y + 1],
						left = vertical[x, y],
						right = vertical[x + 1, y]
					});
				}
			}
		}

		/// <summary>Evenly spread over -1..1.</summary>
		internal static float Jitter(System.Random random)
		{
			return (float)(random.NextDouble() * 2 - 1);
		}
	}

	public class JigsawPoint
	{
		public float x, y;

		public JigsawPoint(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public Vector2 toVector2()
		{
			return new Vector2(x, y);
		}
	}

	/// <summary>
	/// One side between two corners, and the plug that two neighbours share on it. The plug's ends
	/// sit on the side at plugStart and plugEnd.
	/// </summary>
	public class JigsawEdge
	{
		public CubicBezier side;
		public CubicBezier plug;
		public float plugStart, plugEnd;

		public JigsawEdge(JigsawPoint from, JigsawPoint to, bool hasPlug, float rotation, float displacement, float tabLength, System.Random random)
		{
			side = new CubicBezier(from.toVector2(), to.toVector2());
			if (!hasPlug) {
				return;
			}
			// The plug's middle moves by up to half the displacement share along the side.
			var middle = 0.5f + JigsawGrid.Jitter(random) * displacement * 0.5f;
			plugStart = middle - 0.1f;
			plugEnd = middle + 0.1f;

			Vector2 start = side.lerp(plugStart), end = side.lerp(plugEnd);
			var along = (end - start) / (end - start).magnitude;
			// The knob points into one of the two pieces at random.
			var normal = new Vector2(-along.y, along.x) * (random.Next(2) == 0 ? 1 : -1);
			// Rotation leans the control points outwards, away from each other, which widens the
			// knob above a narrower neck.
			float lift = (float)Math.Cos(rotation) * tabLength, lean = (float)Math.Sin(rotation) * tabLength;
			plug = new CubicBezier(start, end, start + normal * lift - along * lean, end + normal * lift + along * lean);
		}
	}

	public class JigsawPiece
	{
		public JigsawPoint bottomLeft, bottomRight, topRight, topLeft;
		public JigsawEdge bottom, right, top, left;
	}
}
