/*
 * Evaluates points on a 2D cubic Bézier curve from two endpoints and two control points, with a
 * linear shortcut for curves built as straight lines. The intermediate points of each evaluation
 * live in static fields shared by every instance, so each lerp call overwrites them.
 */
using UnityEngine;

public class CubicBezier
{
	private static float _tmpPntA2x;
	private static float _tmpPntA3x;
	private static float _tmpPntB1x;
	private static float _tmpPntB2x;
	private static float _tmpPntC1x;
	private static float _tmpPntA1y;
	private static float _tmpPntA2y;
	private static float _tmpPntA3y;
	private static float _tmpPntB1y;
	private static float _tmpPntB2y;
	private static float _tmpPntC1y;
	public Vector2 p1;
	public Vector2 p2;
	public Vector2 cp1;
	public Vector2 cp2;
	public bool isActuallyALine;

	public CubicBezier (Vector2 p1, Vector2 p2, Vector2 cp1, Vector2 cp2)
	{
		this.p1 = p1;
		this.p2 = p2;
		this.cp1 = cp1;
		this.cp2 = cp2;
	}
	
	/// <summary>
	/// Control points equal the endpoints, and isActuallyALine sends lerp straight to lerpLine.
	/// </summary>
	public CubicBezier (Vector2 p1, Vector2 p2)
	{ // straight line
		this.p1 = p1;
		this.p2 = p2;
		this.cp1 = p1;
		this.cp2 = p2;
		this.isActuallyALine = true;
	}

	private static float _tmpPntA1x = 0;
	
	private Vector2 lerpLine (float distance)
	{
		return new Vector2 (p1.x + (p2.x - p1.x) * distance, p1.y + (p2.y - p1.y) * distance);
	}
	
	/// <summary>
	/// Repeated interpolation reduces four points to three, then two, then one; distance 0 gives
	/// p1, 1 gives p2, and 0.5 gives (p1 + 3·cp1 + 3·cp2 + p2) / 8.
	/// </summary>
	public Vector2 lerp (float distance)
	{
		if (this.isActuallyALine)
			return lerpLine (distance);
		
		_tmpPntA1x = p1.x + (cp1.x - p1.x) * distance;
		_tmpPntA1y = p1.y + (cp1.y - p1.y) * distance;
		_tmpPntA2x = cp1.x + (cp2.x - cp1.x) * distance;
		_tmpPntA2y = cp1.y + (cp2.y - cp1.y) * distance;
		_tmpPntA3x = cp2.x + (p2.x - cp2.x) * distance;
		_tmpPntA3y = cp2.y + (p2.y - cp2.y) * distance;
		_tmpPntB1x = _tmpPntA1x + (_tmpPntA2x - _tmpPntA1x) * distance;
		_tmpPntB1y = _tmpPntA1y + (_tmpPntA2y - _tmpPntA1y) * distance;
		_tmpPntB2x = _tmpPntA2x + (_tmpPntA3x - _tmpPntA2x) * distance;
		_tmpPntB2y = _tmpPntA2y + (_tmpPntA3y - _tmpPntA2y) * distance;
		_tmpPntC1x = _tmpPntB1x + (_tmpPntB2x - _tmpPntB1x) * distance;
		_tmpPntC1y = _tmpPntB1y + (_tmpPntB2y - _tmpPntB1y) * distance;
		return new Vector2 (_tmpPntC1x, _tmpPntC1y);
	}
}
