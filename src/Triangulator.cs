using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear-clipping triangulation of a simple polygon, returning index triples into the given points.
/// </summary>
public class Triangulator
{
	/// List of holding points
	private List<UnityEngine.Vector2> m_points = new List<UnityEngine.Vector2>();
	
	public Triangulator(UnityEngine.Vector2[] points)
	{
		m_points = new List<UnityEngine.Vector2>(points);
	}
	
	/// Triangulate
	///
	/// Return an int array of 3p dimension holding the indices into the Vector2 array that is supplied.
	public int[] Triangulate()
	{
		List<int> indices = new List<int>();
		
		int n = m_points.Count;
		if (n < 3)
			return indices.ToArray();
		
		// V holds the indices of the vertices not yet clipped, kept in counter-clockwise order.
		int[] V = new int[n];
		
		// we want a counter-clockwise polygon in V
		if (0.0f < Area())
		{
			for (int v = 0; v < n; v++)
				V[v] = v;
		}
		else
		{
			for (int v = 0; v < n; v++)
				V[v] = (n - 1) - v;
		}
		
		int nv = n;
		// If 2*nv steps pass without a clip, the polygon is treated as non-simple and the partial
		// result is returned.
		int count = 2 * nv;   /* error detection */
		
		int tri_count = 0;
		
		for (int v = nv - 1; nv > 2; )
		{
			/* if we loop, it is probably a non-simple polygon */
			if (0 >= (count--))
			{
				// Return the triangles we've found already
				return indices.ToArray();
			}
			
			/* three consecutive vertices in current polygon, <u,v,w> */
			int u = v;
			// u, v and w wrap around the nv remaining vertices.
			if (nv <= u)
			{
				u = 0;     /* previous */
			}
			
			v = u + 1;
			
			if (nv <= v)
			{
				v = 0;     /* new v    */
			}
			
			int w = v + 1;
			if (nv <= w)
			{
				w = 0;     /* next     */
			}
			
			if (Snip(u, v, w, nv, V))
			{
				int a, b, c, s, t;
				
				/* true names of the vertices */
				a = V[u];
				b = V[v];
				c = V[w];
				
				/// output Triangle
				indices.Add(a);
				indices.Add(b);
				indices.Add(c);
				
				++tri_count;
				
				/* remove v from the remaining polygon */
				for (s = v, t = v + 1; t < nv; s++, t++)
				{
					V[s] = V[t];
				}
				
				nv--;
				
				/* reset error detection counter */
				count = 2 * nv;
			}
		}
		
		// Reverses both the triangle order and each triangle's corner order, so every triangle
		// comes out clockwise.
		indices.Reverse();
		return indices.ToArray();
	}
	
	
	/// <summary>
	/// Shoelace signed area: the square (0,0),(1,0),(1,1),(0,1) gives +1.
	/// </summary>
	private float Area()
	{
		int n = m_points.Count;
		float A = 0.0f;
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			Vector2 pval = m_points[p];
			Vector2 qval = m_points[q];
			A += pval.x * qval.y - qval.x * pval.y;
		}
		
		return (A * 0.5f);
	}
	
	/// Snip
	///
	/// Private function to make sure a triangle is created properly
	///
	/// <param name="u">Point 1</param>
	/// <param name="v">Point 2</param>
	/// <param name="w">Point 3</param>
	/// <param name="n">Number of remaining points</param>
	/// <param name="V">Vertices</param>
	/// <returns></returns>
	private bool Snip(int u, int v, int w, int n, int[] V)
	{
		int p;
		Vector2 A = m_points[V[u]];
		Vector2 B = m_points[V[v]];
		Vector2 C = m_points[V[w]];
		
		// Rejects the ear unless ABC turns strictly counter-clockwise at B, which excludes
		// collinear and reflex corners.
		if (float.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
			return false;
		
		// Any other remaining vertex inside ABC or on its edge blocks the ear.
		for (p = 0; p < n; p++)
		{
			if ((p == u) || (p == v) || (p == w))
				continue;
			
			Vector2 P = m_points[V[p]];
			
			if (InsideTriangle(A, B, C, P))
				return false;
		}
		
		return true;
	}
	
	private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
		
		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;
		
		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;
		
		// Inclusive tests, so a point on an edge counts as inside. Assumes ABC is
		// counter-clockwise.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
