/*
 * Builds a 3D preview mesh of one jigsaw piece from UI sliders and rebuilds it only when a tracked
 * setting changes. Update reads the sliders, compares them with the _c copies and publishes them
 * to GameSettings. It then traces the centre piece of a 3x3 JigsawGrid into one 2D outline,
 * walking the bottom, right, top and left edges in turn. LibTessDotNet triangulates the outline
 * into the face, submesh 0, and the outline is extruded into a side wall, submesh 1.
 * SetPreviewImage swaps the face texture and forces a rebuild.
 */
using JigsawGenerator;
using UnityEngine;
using System.Collections.Generic;
using LibTessDotNet;

public class SinglePieceCreator : MonoBehaviour
{
	public float rotation = 0f;
	public float displacement = 0f;
	/// <summary>
	/// Number of segments each plug curve is sampled into; tabStyle 0 to 6 replaces it with 1, 2,
	/// 3, 4, 5, 6 or 22.
	/// </summary>
	public int plugSmoothness = 14;
	public int sideSmoothness = 2;
	public int tabStyle = 0;
	public float pieceDepth = 0.06f;
	public int sideMat = 0;

	public Material[] sideMats;

	/// <summary>
	/// Values of the last build; -1 means nothing is built yet, and SetPreviewImage writes -1 here
	/// to force a rebuild.
	/// </summary>
	private float _cRotation = -1;
	private float _cDisplacement = -1;
	private int _cPlugSmoothness = -1;
	private int _cSideSmoothness = -1;
	private float _cPieceDepth = -1;
	private int _cTabStyle = -1;
	private int _cSideMat = -1;

	public SliderButton displacementSlider;
	public SliderButton rotationSlider;
	public SliderButton tabsSlider;
	public SliderButton sideMatSlider;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void SetPreviewImage(Texture2D texture)
	{
		this.renderer.material.mainTexture = texture;
		this._cRotation = -1;
		GameSettings.selectedTexture = texture;
	}

	// Update is called once per frame
	void Update ()
	{
		rotation = rotationSlider.currentValue;
		displacement = displacementSlider.currentValue;
		tabStyle = Mathf.RoundToInt(tabsSlider.currentValue);

		// Maps the slider percent to a side material index. With 4 materials, a percent of 1 gives
		// floor(3.5) = 3 and 0.5 gives floor(1.75) = 1, so a full slider stays inside the array.
		sideMat = Mathf.FloorToInt(sideMatSlider.currentPercent * (sideMats.Length - 0.5f));

		// Exact comparison with the last build; any difference rebuilds the whole mesh this frame.
		if (rotation == _cRotation &&
			displacement == _cDisplacement &&
			plugSmoothness == _cPlugSmoothness &&
			pieceDepth == _cPieceDepth &&
			sideSmoothness == _cSideSmoothness &&
			tabStyle == _cTabStyle &&
			sideMat == _cSideMat)
			return;
		_cRotation = rotation;
		_cDisplacement = displacement;
		_cPlugSmoothness = plugSmoothness;
		_cPieceDepth = pieceDepth;
		_cSideSmoothness = sideSmoothness;
		_cTabStyle = tabStyle;
		_cSideMat = sideMat;

		GameSettings.rotation = rotation;
		GameSettings.displacement = displacement;
		GameSettings.tabStyle = tabStyle;
		GameSettings.sideMat = sideMat;

		// Slot 0 keeps the textured face material and slot 1 takes the chosen side material,
		// matching submeshes 0 and 1.
		this.renderer.materials = new Material[] {
			this.renderer.material,
			this.sideMats[_cSideMat]
		};
		// Also writing _cPlugSmoothness stops the changed plugSmoothness from forcing another
		// rebuild next frame; styles outside 0 to 6 keep the current value.
		switch(tabStyle) {
		case 0:
			plugSmoothness = _cPlugSmoothness = 1;
			break;
		case 1:
			plugSmoothness = _cPlugSmoothness = 2;
			break;
		case 2:
			plugSmoothness = _cPlugSmoothness = 3;
			break;
		case 3:
			plugSmoothness = _cPlugSmoothness = 4;
			break;
		case 4:
			plugSmoothness = _cPlugSmoothness = 5;
			break;
		case 5:
			plugSmoothness = _cPlugSmoothness = 6;
			break;
		case 6:
			plugSmoothness = _cPlugSmoothness = 22;
			break;
		}
		float width = 3;
		float height = 3;
		
		JigsawGrid grid = new JigsawGrid(3, 3, width, height, rotation, displacement, 4);

		int plugS = plugSmoothness;
		int sideS = sideSmoothness;

		// Index of the plug sample also copied into innerVertices; Mathf.RoundToInt rounds halves
		// to even, so plugS 5 gives 2 and plugS 3 gives 2.
		int middle = Mathf.RoundToInt(plugS / 2f);

		// Spacing of plug samples; with plugS 4, s * step takes the values 0, 0.25, 0.5, 0.75 and
		// 1.
		float step = 1f / plugS;

		float sideStep = 0;

		var piece = grid.pieces[4];
		var outline = new List<Vector2>();
		var innerVertices = new List<Vector3>();

		// Bottom edge runs from side parameter 1 to 0: straight points after plugEnd, then plug
		// samples from 1 down to 0, then straight points before plugStart. With plugEnd 0.6 and
		// sideS 2, sideStep is 0.2 and the first side points fall at 0.8 and 0.6.
		outline.Add(piece.bottom.side.lerp(1));
		if(piece.bottom.plug != null) {
			sideStep = (1 - piece.bottom.plugEnd) / sideS;
			float f = 1 - sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.bottom.side.lerp(f));
				f -= sideStep;
			}
			for(var s = plugS; s >= 0; --s) {
				if(s == middle) {
					var p = piece.bottom.plug.lerp(s * step);
					innerVertices.Add(new Vector3(p.x, p.y));
					outline.Add(p);
				} else {
					outline.Add(piece.bottom.plug.lerp(s * step));
				}
			}
			sideStep = piece.bottom.plugStart / sideS;
			f = piece.bottom.plugStart - sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.bottom.side.lerp(f));
				f -= sideStep;
			}
		}
		// Added with or without a plug; an edge with no plug adds nothing else, apart from the
		// bottom edge's first point.
		outline.Add(piece.bottom.side.lerp(0));
		
		if(piece.right.plug != null) {
			sideStep = (1 - piece.right.plugEnd) / sideS;
			float f = 1 - sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.right.side.lerp(f));
				f -= sideStep;
			}
			for(var s = plugS; s >= 0; --s) {
				if(s == middle) {
					var p = piece.right.plug.lerp(s * step);
					innerVertices.Add(new Vector3(p.x, p.y));
					outline.Add(p);
				} else
					outline.Add(piece.right.plug.lerp(s * step));
			}
			sideStep = piece.right.plugStart / sideS;
			f = piece.right.plugStart - sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.right.side.lerp(f));
				f -= sideStep;
			}
		}
		outline.Add(piece.right.side.lerp(0));
		
		// Top and left edges run the other way, from side parameter 0 to 1 with plug samples
		// rising, and they end at lerp(1) instead of lerp(0).
		if(piece.top.plug != null) {
			sideStep = piece.top.plugStart / sideS;
			float f = sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.top.side.lerp(f));
				f += sideStep;
			}
			for(var s = 0; s <= plugS; ++s) {
				if(s == middle) {
					var p = piece.top.plug.lerp(s * step);
					innerVertices.Add(new Vector3(p.x, p.y));
					outline.Add(p);
				} else
					outline.Add(piece.top.plug.lerp(s * step));
			}
			sideStep = (1 - piece.top.plugEnd) / sideS;
			f = piece.top.plugEnd + sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.top.side.lerp(f));
				f += sideStep;
			}
		}
		outline.Add(piece.top.side.lerp(1));
		
		if(piece.left.plug != null) {
			sideStep = piece.left.plugStart / sideS;
			float f = sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.left.side.lerp(f));
				f += sideStep;
			}
			for(var s = 0; s <= plugS; ++s) {
				if(s == middle) {
					var p = piece.left.plug.lerp(s * step);
					innerVertices.Add(new Vector3(p.x, p.y));
					outline.Add(p);
				} else
					outline.Add(piece.left.plug.lerp(s * step));
			}
			sideStep = (1 - piece.left.plugEnd) / sideS;
			f = piece.left.plugEnd + sideStep;
			for(var i = 0; i < sideS; ++i) {
				outline.Add(piece.left.side.lerp(f));
				f += sideStep;
			}
		}
		outline.Add(piece.left.side.lerp(1));

		var t = new Tess();
		var contour = new ContourVertex[outline.Count];
		var ind = 0;
		foreach(var point in outline) {
			contour[ind].Position = new Vec3() { X = point.x, Y = point.y };
			++ind;
		}
		t.AddContour(contour);
		// Polygons of at most 3 vertices make each element a triangle of three indices into
		// Vertices; any element holding -1 is skipped with a log.
		t.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
		var triangles = new List<Triangle>();
		for(var i = 0; i < t.ElementCount; ++i) {
			var a = t.Elements[i * 3];
			var b = t.Elements[i * 3 + 1];
			var c = t.Elements[i * 3 + 2];
			if(a == -1 || b == -1 || c == -1)
				Debug.Log("Bad triangulation?");
			else
				triangles.Add(new Triangle(new Vector2(t.Vertices[a].Position.X, t.Vertices[a].Position.Y), new Vector2(t.Vertices[b].Position.X, t.Vertices[b].Position.Y), new Vector2(t.Vertices[c].Position.X, t.Vertices[c].Position.Y)));
		}
		var verts = new List<Vector3>();
		var tris = new List<int>();
		var uvs = new List<Vector2>();
		var tris2 = new List<int>();
		
		float minX = float.MaxValue;
		float minY = float.MaxValue;
		float maxX = float.MinValue;
		float maxY = float.MinValue;
		foreach(var tri in triangles) {
			if(tri.p0.x < minX)
				minX = tri.p0.x;
			if(tri.p0.y < minY)
				minY = tri.p0.y;
			if(tri.p1.x < minX)
				minX = tri.p1.x;
			if(tri.p1.y < minY)
				minY = tri.p1.y;
			if(tri.p2.x < minX)
				minX = tri.p2.x;
			if(tri.p2.y < minY)
				minY = tri.p2.y;
			if(tri.p0.x > maxX)
				maxX = tri.p0.x;
			if(tri.p0.y > maxY)
				maxY = tri.p0.y;
			if(tri.p1.x > maxX)
				maxX = tri.p1.x;
			if(tri.p1.y > maxY)
				maxY = tri.p1.y;
			if(tri.p2.x > maxX)
				maxX = tri.p2.x;
			if(tri.p2.y > maxY)
				maxY = tri.p2.y;
		}
		// minX and minY now hold the centre of the bounding box: x from 0.5 to 2.5 gives 1.5,
		// which is subtracted from every vertex.
		minX += (maxX - minX) / 2;
		minY += (maxY - minY) / 2;
		int vind = 0;
		// Each triangle gets three unshared vertices, hence vind += 3. UVs use the uncentred
		// coordinates over the 3 by 3 grid, so x 1.5 maps to u 0.5 and the piece shows its own
		// part of the image.
		foreach(var tri in triangles) {
			verts.Add(new Vector3(tri.p0.x - minX, tri.p0.y - minY, 0));
			verts.Add(new Vector3(tri.p1.x - minX, tri.p1.y - minY, 0));
			verts.Add(new Vector3(tri.p2.x - minX, tri.p2.y - minY, 0));
			uvs.Add(new Vector2(tri.p0.x / width, tri.p0.y / height));
			uvs.Add(new Vector2(tri.p1.x / width, tri.p1.y / height));
			uvs.Add(new Vector2(tri.p2.x / width, tri.p2.y / height));
			tris.Add(vind);
			tris.Add(vind + 1);
			tris.Add(vind + 2);
			vind += 3;
		}

		// Side wall: each outline point gives a vertex at z 0 and one at pieceDepth, the whole
		// second vector scaled by 1.05. u grows by 0.036 per point, and v is 0 below and 1 above.
		var u = 0f;
		var outlineCount = outline.Count - 1;

		for(var i = 0; i <= outlineCount; ++i) {
			var p = outline[i];
			verts.Add(new Vector3(p.x - minX, p.y - minY, 0));
			verts.Add(new Vector3(p.x - minX, p.y - minY, 0 + pieceDepth) * 1.05f);
			uvs.Add(new Vector2(u, 0));
			uvs.Add(new Vector2(u, 1));
			u += 0.036f;
			
			// From the second point on, two triangles join the previous pair (vind, vind + 1) to
			// the new pair (vind + 2, vind + 3), then vind moves to the new pair.
			if(i > 0) {
				tris2.Add(vind);
				tris2.Add(vind + 1);
				tris2.Add(vind + 2);
				tris2.Add(vind + 3);
				tris2.Add(vind + 2);
				tris2.Add(vind + 1);
				vind += 2;
			}
		}
		
		var mesh = this.GetComponent<MeshFilter>().mesh;
		// Clearing first drops the old triangles, so assigning fewer vertices cannot leave indices
		// out of range.
		mesh.Clear();
		
		mesh.subMeshCount = 2;
		mesh.vertices = verts.ToArray();
		mesh.SetTriangles(tris.ToArray(), 0);
		mesh.SetTriangles(tris2.ToArray(), 1);
		mesh.uv = uvs.ToArray();
		
		mesh.Optimize();
		mesh.RecalculateNormals();
	}
}
