/*
 * Splits a 2D polygon outline into triangles by ear clipping, with Segment and Triangle as
 * geometry helpers. cut drops a repeated closing point, builds the edge list, can reject
 * self-intersecting outlines, picks the winding with getDirection, then runs process, which calls
 * earCut on a copy of the points. All working state is static and shared; earCut writes into cs0,
 * cs1 and cs2, which exist only after getDirection has run, so process and earCut need a prior
 * cut.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EarClipping
{

	private static bool CW = true;
	
	/// <summary>
	/// The caller's list is changed in place: the closing duplicate is removed and getDirection may
	/// reverse it. Fewer than three points, or a detected self-intersection, give an empty list.
	/// </summary>
	public static List<Triangle> cut (List<Vector2> pts, bool performSelfIntersectionTest = false)
	{
		if (pts.Count < 3) return new List<Triangle> ();
		if (pts [0].x == pts [pts.Count - 1].x) {
			if (pts [0].y == pts [pts.Count - 1].y) {
				pts.RemoveAt (pts.Count - 1);
			}
		}
		points = pts;
		buildSegments (points); 
		if (performSelfIntersectionTest && selfIntersection ()) {
			return new List<Triangle> ();
		}	
		CW = getDirection (points);	
		process ();
		return triangles;
	}
		
	public static List<Triangle> process ()
	{
		ear = 0;
		breaker = false;
		triangles = new List<Triangle> ();
		tmp = new List<Vector2> (points);
		// Each pass either clips one ear, shrinking tmp by one, or moves ear forward; breaker
		// stops the loop once ear runs past the end, leaving a partial result.
		while (tmp.Count > 2) {
			tmp = earCut (tmp);
			if (breaker)
				return triangles;
		}	
		return triangles;
	}
		
	public static List<Vector2> earCut (List<Vector2> pts)
	{
		if (pts.Count < 3) {
			Debug.Log ("Der no tri");
			return new List<Vector2> ();
		}
		if (pts.Count == 3) {
			triangles.Add (new Triangle (pts [0], pts [1], pts [2]));
			Debug.Log ("Der 1 tri");
			return new List<Vector2> ();
		}
		
		ear = ear < 0 ? 0 : ear;
		if (pts.Count <= ear) {
			breaker = true;
			return pts;
		}
	
		p0 = pts [ear];
		p1 = pts.Count > ear + 1 ? pts [ear + 1] : pts [0];
		p2 = pts.Count > ear + 2 ? pts [ear + 2] : pts [1];
		t = new Triangle (p0, p1, p2);
		// Rejects the candidate if any other vertex lies strictly inside it.
		if (triangleContainsPoints (t, pts)) {
			ear++;
			return pts;
		}
		
		cs0.p0 = cs2.p1 = p0;
		cs1.p0 = cs0.p1 = p1;
		cs2.p0 = cs1.p1 = p2;
		
		// p is the midpoint of the would-be diagonal from p0 to p2; its side of both edges,
		// checked against CW, decides whether the corner at p1 can be clipped.
		p = cs2.getCenter ();
	
		det0 = determinant (cs0.p0, cs0.p1, p); 
		det1 = determinant (cs1.p0, cs1.p1, p); 
		if ((CW && det0 > 0 && det1 > 0) || (!CW && det0 < 0 && det1 < 0)) {
			ear++;
			return pts;
		}
		triangles.Add (t);
		// Drops the middle vertex p1 and steps ear back so the next pass retries the vertex before
		// it.
		pts.RemoveAt (pts.Count > ear + 1 ? ear + 1 : 0);
		ear--;
		return pts;
	}
		
	private static bool getDirection (List<Vector2> tmp)
	{
		int n = tmp.Count - 1;
		p0 = tmp [n];
		p1 = tmp.Count > n + 1 ? tmp [n + 1] : tmp [0];
		p2 = tmp.Count > n + 2 ? tmp [n + 2] : tmp [1];
		cs0 = new Segment (p0, p1);
		cs1 = new Segment (p1, p2);
		cs2 = new Segment (p0, p2);
		Vector2 center = cs2.getCenter ();
		Vector2 ip;
		// A horizontal ray 10000 units to the right of the midpoint counts edge crossings; an even
		// count puts that point outside the outline.
		Vector2 ipe = new Vector2 (center.x + 10000, center.y);
		Segment line = new Segment (center, ipe);
		int count = 0;
		for (int i = 0; i < segments.Count; i++) {
			s = segments [i];
			ip = s.segmentIntersct (line, true);
			if (ip.x != float.PositiveInfinity)
				count++;
		}
		t = new Triangle (p0, p1, p2);
		if (count % 2 == 0 && !triangleContainsPoints (t, tmp))
			tmp.Reverse ();
		det0 = determinant (cs0.p0, cs0.p1, center); 
		det1 = determinant (cs1.p0, cs1.p1, center); 
			
		return det0 < 0 && det1 < 0;
	}
		
	public static bool selfIntersection ()
	{
		Vector2 ip;
		foreach (Segment c0 in segments) {
			foreach (Segment c1 in segments) {
				if (c0 != cs0) {
					ip = c0.segmentIntersct (c1, true);
					// Only pairs sharing no endpoint count, so neighbouring edges meeting at a
					// vertex are not flagged; a segment against itself is parallel and yields no
					// point.
					if (ip.x != float.PositiveInfinity && !c0.p0.Equals (c1.p0) && !c0.p0.Equals (c1.p1) && !c0.p1.Equals (c1.p0) && !c0.p1.Equals (c1.p1)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public static List<Segment> buildSegments (List<Vector2> points)
	{
		segments = new List<Segment> ();
		for (int i = 0; i < points.Count; i++) {
			p0 = points [i];
			p1 = points.Count > i + 1 ? points [i + 1] : points [0];
			s = new Segment (p0, p1);
			segments.Add (s);
		}
		return segments;
	}
		
	private static bool triangleContainsPoints (Triangle t, List<Vector2> pts)
	{
		int n = pts.Count;
		for (int i = 0; i < n; ++i) {
			p = pts [i];
			// Corners are skipped by exact equality with the static p0, p1 and p2, so callers must
			// set those to t's vertices first.
			if (p != p0 && p != p1 && p != p2)
				if (t.contains (p))
					return true;
		}
		return false;
	}
		
	/// <summary>
	/// 2D cross product of (p0 − p1) and (p2 − p1): its sign tells which side of the line p2 lies
	/// on, and zero means collinear; e.g. (1,0), (0,0), (0,1) gives 1.
	/// </summary>
	public static float determinant (Vector2 p0, Vector2 p1, Vector2 p2)
	{
		return (p0.x - p1.x) * (p2.y - p1.y) - (p2.x - p1.x) * (p0.y - p1.y);
	}
		
	private static Vector2 p;
	private static Vector2 p0;
	private static Vector2 p1;
	private static Vector2 p2;
	private static Segment s;
	private static Segment cs0;
	private static Segment cs1;
	private static Segment cs2;
	private static float det0;
	private static float det1;
	private static Triangle t;
	private static int ear;
	private static bool breaker;
	
	private static List<Vector2> points;
	private static List<Vector2> tmp;
	private static List<Segment> segments;
	private static List<Triangle> triangles;
}

public class Segment
{
	public Vector2 p0;
	public Vector2 p1;
	
	public Segment (Vector2 p0, Vector2 p1)
	{
		this.p0 = p0;
		this.p1 = p1;
	}
		
	/// <summary>
	/// Intersects the infinite lines Ax + By + C = 0; parallel lines return the (+∞, +∞) sentinel.
	/// With as_seg, a point farther from either endpoint than that segment's length is rejected.
	/// E.g. (0,0)–(2,0) with (1,−1)–(1,1): denom 4, point (1,0).
	/// </summary>
	public Vector2 segmentIntersct (Segment s, bool as_seg = true)
	{ 
		Vector2 ip;
		Vector2 p0 = this.p0;
		Vector2 p1 = this.p1;
		Vector2 p2 = s.p0;
		Vector2 p3 = s.p1;
		float A1 = p1.y - p0.y;
		float B1 = p0.x - p1.x;
		float C1 = (p1.x * p0.y) - (p0.x * p1.y);
		float A2 = p3.y - p2.y;
		float B2 = p2.x - p3.x;
		float C2 = (p3.x * p2.y) - (p2.x * p3.y);
		
		float denom = A1 * B2 - A2 * B1; 
		if (denom == 0) return new Vector2 (float.PositiveInfinity, float.PositiveInfinity);
		ip = new Vector2 ((B1 * C2 - B2 * C1) / denom, (A2 * C1 - A1 * C2) / denom);
		if (as_seg) {
			if ((ip - p1).sqrMagnitude > (p0 - p1).sqrMagnitude)
				return new Vector2 (float.PositiveInfinity, float.PositiveInfinity);
			if ((ip - p0).sqrMagnitude > (p0 - p1).sqrMagnitude)
				return new Vector2 (float.PositiveInfinity, float.PositiveInfinity);
			if ((ip - p3).sqrMagnitude > (p2 - p3).sqrMagnitude)
				return new Vector2 (float.PositiveInfinity, float.PositiveInfinity);
			if ((ip - p2).sqrMagnitude > (p2 - p3).sqrMagnitude)
				return new Vector2 (float.PositiveInfinity, float.PositiveInfinity);
		}
		return ip;
	}

	public bool equals (Segment s)
	{
		return (p0 == s.p0 && p1 == s.p1) || (p0 == s.p1 && p1 == s.p0);
	}

	public Vector2 getCenter ()
	{
		return new Vector2 (p0.x + (p1.x - p0.x) / 2, p0.y + (p1.y - p0.y) / 2);
	}
		
	public float determinant (Vector2 p0, Vector2 p1, Vector2 p2)
	{
		return (p0.x - p1.x) * (p2.y - p1.y) - (p2.x - p1.x) * (p0.y - p1.y);
	}
		
	public Vector2 midPoint ()
	{
		return new Vector2 ((p0.x + p1.x) / 2, (p0.y + p1.y) / 2);
	}
		
	public void debugDraw ()
	{
		Debug.DrawLine (new Vector3 (p0.x, p0.y, 0.1f), new Vector3 (p1.x, p1.y, 0.1f), Color.red, 10);
	}
}

public class Triangle
{
	public Vector2 p0;
	public Vector2 p1;
	public Vector2 p2;
		
	public Triangle (Vector2 p0, Vector2 p1, Vector2 p2)
	{
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;	
	}
		
	public bool contains (Vector2 p)
	{
		// Strictly inside for either winding; a point on an edge gives a zero determinant and is
		// not contained.
		if (determinant (p0, p1, p) > 0 && determinant (p1, p2, p) > 0 && determinant (p2, p0, p) > 0)
			return true;	
		if (determinant (p0, p1, p) < 0 && determinant (p1, p2, p) < 0 && determinant (p2, p0, p) < 0)
			return true;
		return false;
	}
		
	public float determinant (Vector2 p0, Vector2 p1, Vector2 p2)
	{
		return (p0.x - p1.x) * (p2.y - p1.y) - (p2.x - p1.x) * (p0.y - p1.y);
	}
		
	public Vector2 getCenter ()
	{
		return new Vector2 ((p0.x + p1.x + p2.x) / 3, (p0.y + p1.y + p2.y) / 3);
	}
		
	public void debugDraw ()
	{
		Debug.DrawLine (new Vector3 (p0.x, p0.y), new Vector3 (p1.x, p1.y), Color.green, 10);
		Debug.DrawLine (new Vector3 (p1.x, p1.y), new Vector3 (p2.x, p2.y), Color.green, 10);
		Debug.DrawLine (new Vector3 (p2.x, p2.y), new Vector3 (p0.x, p0.y), Color.green, 10);
	}
}
