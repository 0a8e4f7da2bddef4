/*
 * Builds a jigsaw scene and runs its play loop. Start generates a grid of piece outlines and walks
 * each outline into a polygon. It triangulates the polygon with LibTessDotNet into a face mesh,
 * adds side walls when pieces have depth, and places a plug object at the middle of every tab,
 * then pairs plugs that sit at the same world position. A resumed game restores the saved
 * arrangement from GameSettings.partLoaded; otherwise the pieces are shuffled into the tray. Each
 * frame Update sends a single pointer to the tray, to camera panning or to piece dragging, and on
 * release it tries joins, adds coins, starts CheckWin and autosaves. Save writes exactly the
 * record layout that LoadPieceStructure reads, so the two must change together.
 */
using JigsawGenerator;
using LibTessDotNet;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

/// <summary>
/// Start fills pieces and plugs, and each object's id is its index in its list, which
/// LoadPieceStructure uses to find objects again.
/// </summary>
public class JigsawPieceCreator : MonoBehaviour
{
	/// <summary>
	/// Written first in every save file, followed by SAVE_VERSION, which is also passed to
	/// GameSettings.Save.
	/// </summary>
	private const uint MAGIC = 0x75256533;
	private const int SAVE_VERSION = 2;

	public bool LoadFromSettings = true;
	public int pieceWidth = 4, pieceHeight = 4;
	public FrameScale Frame;
	public Transform SnapEffect;
	public Transform WinMenu;
	public AdOpportunity Opportunity;
	public Vector3 WinMenuFinalPosition;
	public Camera LiveCamera;
	public Renderer LiveQuad;
	public RenderTexture LiveTexture;
	public AudioSource ConnectSound;

	public Material[] materials;
	public string textureName;
	List<JigsawPieceGO> pieces;
	List<JigsawPlugLogic> plugs;

	public CameraMovement cameraMovement;

	public bool randomPosition = false;

	public float rotation, displacement;

	public float moveHeight = 0.2f;
	/// <summary>
	/// Start overwrites plugSmoothness when tabStyle is 0 to 6; any other tabStyle keeps the
	/// inspector value. sideSmoothness is the number of extra points placed on each straight
	/// stretch next to a tab.
	/// </summary>
	public int plugSmoothness = 14, sideSmoothness = 2;

	public float pieceDepth = 0.22f;
	public int tabStyle = 0, sideMat = 0;
	public StarShow[] Stars = new StarShow[3];

	public uint seed = 1;

	public Material[] sideMats;

	public Camera GUICamera;
	public PieceTray pieceTray;

	/// <summary>
	/// Save the state of this level to the file.
	/// </summary>
	public void Save(string filename="autosave") {
		if (Won) {
			return;
		}
		Debug.Log(Application.persistentDataPath + "/" + filename + ".ljs");
		var f = File.OpenWrite(Application.persistentDataPath + "/" + filename + ".ljs");
		BinaryWriter w = new BinaryWriter(f);
		w.Write(MAGIC);
		w.Write(SAVE_VERSION);
		GameSettings.Save(w, SAVE_VERSION);
		// Every direct child must carry a JigsawPieceGO, or item is null; pieces joined under
		// another piece appear as grandchildren of it.
		w.Write(transform.childCount);
		for (var i = 0; i < transform.childCount; i++) {
			var item = transform.GetChild(i).GetComponent<JigsawPieceGO>();
			w.Write(item.id);
			w.Write(item.gameObject.tag);
			w.Write(item.transform.localPosition.x);
			w.Write(item.transform.localPosition.y);
			w.Write(item.transform.localPosition.z);
			w.Write(item.gameObject.layer);
			w.Write(item.transform.childCount);
			for (var j = 0; j < item.transform.childCount; j++) {
				Transform child = item.transform.GetChild(j);
				var childPiece = child.GetComponent<JigsawPieceGO>();
				if (childPiece != null) {
					w.Write((byte) 0x00);
					w.Write(childPiece.id);
				} else {
					var childPlug = child.GetComponent<JigsawPlugLogic>();
					if (childPlug == null) {
						// Any other kind of child aborts the save partway through the file.
						throw new Exception("Invalid object in display list");
					}
					w.Write((byte) 0x01);
					w.Write(childPlug.id);
				}
				w.Write(child.gameObject.tag);
				w.Write(child.localPosition.x);
				w.Write(child.localPosition.y);
				w.Write(child.localPosition.z);
			}
		}
		f.Close();
	}

	/// <summary>
	/// Expects the reader to be positioned at the piece count, and must run after Start has
	/// generated pieces and plugs from the same grid inputs, since saved ids are list indices.
	/// </summary>
	void LoadPieceStructure(BinaryReader r) {
		Debug.Log(pieces.Count);
		var pieceCount = r.ReadInt32();
		for (var i = 0; i < pieceCount; i++) {
			var id = r.ReadInt32();
			var piece = pieces[id];

			piece.tag = r.ReadString();
			piece.transform.localPosition = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			piece.gameObject.layer = r.ReadInt32();
			var childrenCount = r.ReadInt32();
			for (var j = 0; j < childrenCount; j++) {
				var type = r.ReadByte();
				Transform childObj;
				if ( type == 0x00  ) { //Is piece
					childObj = pieces[r.ReadInt32()].transform;
				} else if ( type == 0x01  ) { //Is plug
					var plugId = r.ReadInt32();
					// Marks the plug as listed in the save so the cleanup loop below keeps it.
					plugs[plugId].doNotCull = true;
					childObj = plugs[plugId].transform;
				} else {
					throw new Exception("Failed");
				}
				// Reparenting happens before localPosition is set, so the saved coordinates are
				// taken relative to the new parent piece.
				childObj.parent = piece.transform;
				childObj.tag = r.ReadString();
				childObj.localPosition = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			}

			// A piece on layer 10 was in the tray when saved, so it is handed back to the tray,
			// just as Update does when a piece is dropped there.
			if (piece.gameObject.layer == 10) {
				pieceTray.AddPiece(piece.transform, false, true);
			}
		}

		// Every plug not named in the save is destroyed, so plugs that were gone at save time stay
		// gone.
		foreach (var plug in plugs) {
			if (plug.doNotCull) {
				continue;
			}
			Destroy(plug.gameObject);
		}
	}

	/// <summary>
	/// A level already completed for this saveId gets -1 instead of a running total; CheckWin only
	/// pays out a positive total, so replays earn nothing.
	/// </summary>
	void AddCoins(int coins)
	{
		if (GameSettings.saveId > 0 && PlayerPrefs.HasKey("completed" + GameSettings.saveId))
		{
			GameSettings.currentLevelCoins = -1;
		}
		else
		{
			GameSettings.currentLevelCoins += coins;
		}
		FindObjectOfType<InGameCoinUI>().Refresh();
	}
	/// <summary>
	/// The coin count is reset only for a new game; a resumed game keeps it, apart from the
	/// completed-level -1 marker.
	/// </summary>
	void Start() {
		if(GameSettings.partLoaded == null)
		{
			GameSettings.currentLevelCoins = 0;
		} else {
			if(GameSettings.saveId > 0 && PlayerPrefs.HasKey("completed" + GameSettings.saveId))
			{
				GameSettings.currentLevelCoins = -1;
			}
			FindObjectOfType<InGameCoinUI>().Refresh();
		}
		GameSettings.paused = false;
		if(GoogleAnalytics.instance)
			GoogleAnalytics.instance.LogScreen("In Game");
		// With LoadFromSettings off, the inspector values for size, style and seed are used
		// unchanged.
		if (LoadFromSettings) {
			//from settings only
			if(GoogleAnalytics.instance)
				GoogleAnalytics.instance.LogEvent("startgame", GameSettings.selectedID, "Start #" + GameSettings.selectedID);
			// In live mode the piece face shows LiveTexture, and the chosen image goes on
			// LiveQuad. Only the camera child whose name exactly equals liveDefinition is enabled;
			// other children whose names start with "Live" are disabled, and the rest are left as
			// they are.
			if(GameSettings.liveDefinition != string.Empty)
			{ 
				Debug.Log("live mode");
				LiveQuad.material.mainTexture = GameSettings.selectedTexture;
				materials[0].mainTexture = LiveTexture;
				LiveCamera.gameObject.SetActive(true);
				for(var i = 0; i < LiveCamera.transform.childCount; i++)
				{
					var child = LiveCamera.transform.GetChild(i).gameObject;
					if (child.name == GameSettings.liveDefinition)
					{
						Debug.Log("found " + child.name);
						child.SetActive(true);
					} else if (child.name.StartsWith("Live"))
					{
						child.SetActive(false);
					}
				}
			} else {
				materials[0].mainTexture = GameSettings.selectedTexture;
				LiveCamera.gameObject.SetActive(false);
			}
			pieceWidth = GameSettings.pieceWidth;
			pieceHeight = GameSettings.pieceHeight;
			pieceDepth = GameSettings.pieceDepth;
			Debug.Log(pieceWidth + "," + pieceHeight);
			rotation = GameSettings.rotation;
			displacement = GameSettings.displacement;
			tabStyle = GameSettings.tabStyle;
			sideMat = GameSettings.sideMat;
			// Seed 0 is replaced by a random value from 1 to int.MaxValue - 1 and stored back, so
			// later reads of GameSettings.jigsawSeed see the same value.
			if(GameSettings.jigsawSeed == 0)
				GameSettings.jigsawSeed = (uint) UnityEngine.Random.Range(1, int.MaxValue);
			seed = GameSettings.jigsawSeed;
		}
		// A missing "3d" preference also reads as 0, which gives flat pieces.
		if(PlayerPrefs.GetInt("3d")==0)
			pieceDepth = 0;

		float startTime = Time.realtimeSinceStartup;

		// Exactly two materials: index 0, the image, for submesh 0 (faces), and the chosen side
		// material for submesh 1 (walls).
		materials = new Material[] {materials[0], sideMats[sideMat]};

		// Number of samples per tab curve: styles 0 to 5 give 1 to 6, and style 6 gives 14.
		switch (tabStyle) {
		case 0:
			plugSmoothness = 1;
			break;
		case 1:
			plugSmoothness = 2;
			break;
		case 2:
			plugSmoothness = 3;
			break;
		case 3:
			plugSmoothness = 4;
			break;
		case 4:
			plugSmoothness = 5;
			break;
		case 5:
			plugSmoothness = 6;
			break;
		case 6:
			plugSmoothness = 14;
			break;
		}

		pieces = new List<JigsawPieceGO>();
		plugs = new List<JigsawPlugLogic>();
		Vector2 texSize = new Vector2(600f, 1024f);

		// Scales the larger side down to 850 and keeps the aspect ratio, e.g. 1700x1000 gives ar
		// 1.7, so x = 850 and y = 850 / 1.7 = 500.
		if(GameSettings.selectedImageDimensions.magnitude > 0)
		{
			texSize = GameSettings.selectedImageDimensions;
			if (texSize.x > 850 || texSize.y > 850) {
				float ar = texSize.x / texSize.y;
				if (texSize.x > texSize.y) {
					texSize.x = 850;
					texSize.y = 850 / ar;
				} else {
					texSize.x = 850 * ar;
					texSize.y = 850;
				}
			}
		}
		LiveCamera.aspect = texSize.x / texSize.y;
		LiveQuad.transform.localScale = new Vector3(10*LiveCamera.aspect, 10, 10);

		// At 128 pixels per world unit, the default 600x1024 becomes w 4.6875 and h 8.
		float w = texSize.x / 128.0f;
		float h = texSize.y / 128.0f;
		float depthBonus = (pieceDepth > 0) ? 0.1f : 0;
		Frame.transform.localScale = new Vector3(w + depthBonus, h + depthBonus, 0.1f);


		// Static bounds shared by all pieces are set to the half extents of the frame, which is
		// 0.1 larger when pieces have depth.
		JigsawPieceGO.CurrentTopBound = (h + depthBonus)/2f;
		JigsawPieceGO.CurrentBottomBound = -(h + depthBonus) / 2f;
		JigsawPieceGO.CurrentLeftBound = -(w + depthBonus) / 2f;
		JigsawPieceGO.CurrentRightBound = (w + depthBonus) / 2f;

		// Field of view is a quadratic in the puzzle height, e.g. h = 8 gives -8.96 + 70.832 -
		// 2.806 + 2 ≈ 61.07. This value also becomes the camera's maximum zoom-out.
		Camera.main.fieldOfView = -0.140f * Mathf.Pow(h, 2) + 8.854f * h - 2.806f + 2f;
		cameraMovement.MaxFOV = Camera.main.fieldOfView;

		// LoadPieceStructure relies on this grid giving pieces in the same order for the same
		// size, rotation, displacement and seed.
		JigsawGrid grid = new JigsawGrid(pieceWidth, pieceHeight, w, h, rotation, displacement, seed);

		int smoothness = plugSmoothness;
		// Index of the tab sample used as the plug position, e.g. smoothness 14 gives midPoint 7
		// at t = 7/14 = 0.5.
		int midPoint = Mathf.RoundToInt (smoothness / 2.0f);
		float timeStep = 1f / smoothness;

		float pieceStep = 0;
		// Each piece's face sits slightly deeper than the one before, so faces of overlapping
		// pieces never share exactly the same z.
		float pieceHeightBonus = -pieceDepth;
		// The outline runs from the bottom-left corner to bottom-right, top-right and top-left.
		// Bottom and right sides are sampled with falling parameters and top and left with rising
		// ones, so each side continues from the corner just added. Sides without a plug contribute
		// only their corners.
		foreach (JigsawPiece p in grid.pieces) {
			pieceHeightBonus -= 0.00001f;
			string sideString = string.Empty;
			List<Vector2> vertices = new List<Vector2>();
			List<Vector3> connectors = new List<Vector3>();
			List<Vector3> normals = new List<Vector3> ();
			vertices.Add (p.bottomLeft.toVector2 ());
			if (p.bottom.plug != null) {
				// Splits the straight stretch between plugEnd and 1 into sideSmoothness + 1 steps,
				// endpoints excluded. For example, plugEnd 0.6 with 2 points gives a step of 0.133
				// and samples at 0.867 and 0.733.
				pieceStep = (1f - p.bottom.plugEnd) / (sideSmoothness + 1);
				float step = 1f - pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.bottom.side.lerp (step));
					step -= pieceStep;
				}
				// smoothness + 1 tab samples run from t = 1 down to 0. The midPoint sample is also
				// recorded as a connector with this side's normal.
				for (int i = smoothness; i >= 0; i--) {
					if (i == midPoint) {
						
						Vector2 m = p.bottom.plug.lerp (i * timeStep);
						connectors.Add (new Vector3 (m.x, m.y));
						normals.Add (new Vector3 (0f, 1f, 0f));
						vertices.Add (m);
					} else {
						vertices.Add (p.bottom.plug.lerp (i * timeStep));
					}
				}
				// Same split for the stretch from plugStart down to 0.
				pieceStep = p.bottom.plugStart / (sideSmoothness + 1);
				step = p.bottom.plugStart - pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.bottom.side.lerp (step));
					step -= pieceStep;
				}
			}

			vertices.Add (p.bottomRight.toVector2 ());
			if (p.right.plug != null) {
				pieceStep = (1f - p.right.plugEnd) / (sideSmoothness + 1);
				float step = 1f - pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.right.side.lerp (step));
					step -= pieceStep;
				}

				for (int i = smoothness; i >= 0; i--) {
					if (i == midPoint) {
						Vector2 m = p.right.plug.lerp (i * timeStep);
						connectors.Add (new Vector3 (m.x, m.y));
						normals.Add (new Vector3 (1f, 0f, 0f));
						vertices.Add (m);
					} else {
						vertices.Add (p.right.plug.lerp (i * timeStep));
					}
				}
				pieceStep = p.right.plugStart / (sideSmoothness + 1);
				step = p.right.plugStart - pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.right.side.lerp (step));
					step -= pieceStep;
				}
			}
			vertices.Add (p.topRight.toVector2 ());

			if (p.top.plug != null) {
				pieceStep = p.top.plugStart / (sideSmoothness + 1);
				float step = pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.top.side.lerp (step));
					step += pieceStep;
				}

				for (int i = 0; i <= smoothness; i++) {
					if (i == midPoint) {
						Vector2 m = p.top.plug.lerp (i * timeStep);
						connectors.Add (new Vector3 (m.x, m.y));
						normals.Add (new Vector3 (0f, -1f, 0f));
						vertices.Add (m);
					} else {
						vertices.Add (p.top.plug.lerp (i * timeStep));
					}
				}
				pieceStep = (1f - p.top.plugEnd) / (sideSmoothness + 1);
				step = p.top.plugEnd + pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.top.side.lerp (step));
					step += pieceStep;
				}
			}
			vertices.Add (p.topLeft.toVector2 ());
			if (p.left.plug != null) {
				pieceStep = p.left.plugStart / (sideSmoothness + 1);
				float step = pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.left.side.lerp (step));
					step += pieceStep;
				}
				for (int i = 0; i <= smoothness; i++) {
					if (i == midPoint) {
						Vector2 m = p.left.plug.lerp (i * timeStep);
						connectors.Add (new Vector3 (m.x, m.y));
						normals.Add (new Vector3 (-1f, 0f, 0f));
						vertices.Add (m);
					} else {
						vertices.Add (p.left.plug.lerp (i * timeStep));
					}
				}
				pieceStep = (1f - p.left.plugEnd) / (sideSmoothness + 1);
				step = p.left.plugEnd + pieceStep;
				for (int i = 0; i < sideSmoothness; i++) {
					vertices.Add (p.left.side.lerp (step));
					step += pieceStep;
				}
			}

			// Letters for the sides with no plug; they only go into the GameObject name.
			if (p.bottom.plug == null) {
				sideString += "b";
			}
			if (p.right.plug == null) {
				sideString += "r";
			}
			if (p.left.plug == null) {
				sideString += "l";
			}
			if (p.top.plug == null) {
				sideString += "t";
			}
			// The outline is passed as one contour; Elements holds three vertex indices per
			// triangle, and any triangle with a -1 index is logged and skipped.
			Tess polyTess = new Tess ();

			var contourVertices = new ContourVertex[vertices.Count];
			int ii = 0;
			foreach (var vertex in vertices) {
				contourVertices[ii].Position.X = vertex.x;
				contourVertices[ii].Position.Y = vertex.y;

				ii++;
			}
				
			polyTess.AddContour(contourVertices);
			polyTess.Tessellate();

			List<Triangle> triangles = new List<Triangle> ();
			for (int i = 0; i < polyTess.ElementCount; i++) {
				int i0 = polyTess.Elements [i * 3 + 0];
				int i1 = polyTess.Elements [i * 3 + 1];
				int i2 = polyTess.Elements [i * 3 + 2];
				if (i0 == -1 || i1 == -1 || i2 == -1)
					Debug.Log ("Bad triangulation?");
				else {
					triangles.Add(new Triangle(
						new Vector2(polyTess.Vertices[i0].Position.X, polyTess.Vertices[i0].Position.Y),
						new Vector2(polyTess.Vertices[i1].Position.X, polyTess.Vertices[i1].Position.Y),
						new Vector2(polyTess.Vertices[i2].Position.X, polyTess.Vertices[i2].Position.Y)));
				}
			}
			List<Vector3> finalVertices = new List<Vector3> ();
			List<int> triIndices = new List<int>();
			List<Vector2> uv = new List<Vector2>();
			List<int> sideIndices = new List<int>();
			// Bounding box of every triangle vertex; minX and minY are then turned into its
			// centre.
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;

			foreach (var tri in triangles)
			{
				if (tri.p0.x < minX)
					minX = tri.p0.x;
				if (tri.p0.y < minY)
					minY = tri.p0.y;

				if (tri.p1.x < minX)
					minX = tri.p1.x;
				if (tri.p1.y < minY)
					minY = tri.p1.y;

				if (tri.p2.x < minX)
					minX = tri.p2.x;
				if (tri.p2.y < minY)
					minY = tri.p2.y;


				if (tri.p0.x > maxX)
					maxX = tri.p0.x;
				if (tri.p0.y > maxY)
					maxY = tri.p0.y;

				if (tri.p1.x > maxX)
					maxX = tri.p1.x;
				if (tri.p1.y > maxY)
					maxY = tri.p1.y;

				if (tri.p2.x > maxX)
					maxX = tri.p2.x;
				if (tri.p2.y > maxY)
					maxY = tri.p2.y;
			}
			//Find the centre of the triangles' bounding box
			minX = minX +(maxX - minX) / 2f;
			minY = minY+(maxY - minY) / 2f;

			// Each triangle gets three vertices of its own, so indices are sequential. Positions
			// are made relative to the box centre, and UVs use the untranslated coordinates
			// divided by w and h, so a piece keeps its part of the image wherever it is moved.
			int tInd = 0;
			foreach (var tri in triangles)
			{		
				//Piece tris
				finalVertices.Add (new Vector3 (tri.p0.x - minX, tri.p0.y - minY, pieceHeightBonus));
				finalVertices.Add (new Vector3 (tri.p1.x - minX, tri.p1.y - minY, pieceHeightBonus));
				finalVertices.Add (new Vector3 (tri.p2.x - minX, tri.p2.y - minY, pieceHeightBonus));
				uv.Add(new Vector2(tri.p0.x / w, tri.p0.y / h));
				uv.Add(new Vector2(tri.p1.x / w, tri.p1.y / h));
				uv.Add(new Vector2(tri.p2.x / w, tri.p2.y / h));

				triIndices.Add(tInd);
				triIndices.Add(tInd + 1);
				triIndices.Add(tInd + 2);
				tInd += 3;

			}

			// Wall ring: each outline vertex gives one vertex at face depth and one at z = 0. The
			// whole vector is multiplied by 1.05, so x and y also spread 5% out from the centre.
			// The loop runs sideCount + 1 times, wrapping to vertex 0, so the ring closes.
			if (pieceDepth > 0) {
				float offset = 0f;
				int sideCount = vertices.Count;

				for (int i = 0; i <= sideCount ; i++)
				//back fill the outside
				{
					Vector2 pos = vertices[i % vertices.Count];
					finalVertices.Add(new Vector3(pos.x - minX, pos.y - minY, pieceHeightBonus));
					finalVertices.Add(new Vector3(pos.x - minX, pos.y - minY, 0) * 1.05f);
					uv.Add(new Vector2(offset, 0));
					uv.Add(new Vector2(offset, 1));

					offset += 0.036f;

					// From the second pair on, two triangles join the previous pair (tInd, tInd +
					// 1) to the current pair (tInd + 2, tInd + 3); tInd starts at the face vertex
					// count, so it indexes the first wall vertex.
					if(i > 0)
					{
						sideIndices.Add(tInd);
						sideIndices.Add(tInd + 1);
						sideIndices.Add(tInd + 2);
						sideIndices.Add(tInd + 3);
						sideIndices.Add(tInd + 2);
						sideIndices.Add(tInd + 1);
						tInd += 2;
					}
				}
			}
				
			// Each piece is a direct child of this transform, which is the list Save walks, and it
			// is positioned at its box centre to match the centred vertices.
			GameObject g = new GameObject("Piece " + sideString);
			g.transform.parent = transform;
			g.transform.localPosition = new Vector3(minX, minY, 0);

			var mesh = g.AddComponent<MeshFilter>().mesh;
			mesh.Clear();
			mesh.subMeshCount = 2;
			mesh.vertices = finalVertices.ToArray();
			mesh.SetTriangles(triIndices.ToArray(), 0);
			// When pieces are flat, sideIndices stays empty and submesh 1 has no triangles.
			mesh.SetTriangles(sideIndices.ToArray(), 1);
			mesh.uv = uv.ToArray();

			mesh.Optimize();
			mesh.RecalculateNormals();

			MeshRenderer mr =g.AddComponent<MeshRenderer>();
			mr.sharedMaterials = materials;
			// pieces.Count is read before the Add below, so the id equals the list index.
			JigsawPieceGO gScript = g.AddComponent<JigsawPieceGO> ().setId (pieces.Count).setPiece (p, minX, minY).set3d(pieceDepth>0);
			gScript.RecalculateBounds();
			BoxCollider boxCollider = g.AddComponent<BoxCollider>();
			// A flat mesh gives a collider with no thickness, so it is given 0.1 to be hittable by
			// raycasts.
			if(pieceDepth == 0) {
				boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 0.1f);
			}
			pieces.Add (gScript);

			// One plug per connector, positioned relative to the piece centre, with its id equal
			// to its index in plugs.
			for (int i = 0; i < connectors.Count; i++) {
				Vector3 conn = connectors [i];
				Vector3 norm = normals [i];
				GameObject plugObj = new GameObject ("Plug");
				plugObj.transform.parent = g.transform;
				plugObj.transform.localPosition = conn - new Vector3(minX,minY);
				var gPlug = plugObj.AddComponent<JigsawPlugLogic>().setId(plugs.Count);
				gPlug.direction = norm;
				plugs.Add (gPlug);
			}

		}


		//Find matching plugs
		DateTime matchStart = DateTime.Now;
		// Compares each pair of plugs, which costs O(n²). Plugs whose world positions are within a
		// squared distance of 0.001 (about 0.032 apart) are linked both ways; already-linked plugs
		// are skipped, so each plug gets at most one partner. Unmatched plugs are only logged.
		foreach (var plug in plugs) {
			if (plug.matchingPlug != null)
				continue;
			foreach (var plug2 in plugs) {
				if (plug == plug2)
					continue;
				
				if (plug2.matchingPlug != null) {
					continue;
				}
				Vector3 a = plug.transform.position - plug2.transform.position;
				if (a.sqrMagnitude > 0.001) {
					continue;
				}
				plug.matchingPlug = plug2;
				plug2.matchingPlug = plug;
				break;
			}
		}
		foreach (var plug in plugs) {
			if (plug.matchingPlug != null) {
				continue;
			}
			Debug.LogError("Unmatched plug");
		}
		DateTime matchEnd = DateTime.Now;
		Debug.Log("Plug iteration took " + (matchEnd - matchStart).TotalMilliseconds + " ms");

		// The stream and partLoaded are cleared after restoring, so the saved state is applied
		// only once.
		if (GameSettings.partLoaded != null) {
			LoadPieceStructure(GameSettings.partLoaded);
			GameSettings.partLoaded = null;
			GameSettings.loadingStream.Close();
			GameSettings.loadingStream = null;
		} else {
			pieces.Shuffle();

			foreach (var piece in pieces) {
				pieceTray.AddPiece(piece.transform, true);
			}
		}

		pieceTray.LayoutPieces();

		float endTime = Time.realtimeSinceStartup;
		float t = endTime - startTime;
		Debug.Log("took " + t);
	}



	/// <summary>
	/// Started by name on every drop. Won is checked again after the 1.5 s wait because another run
	/// may already have handled the win.
	/// </summary>
	IEnumerator CheckWin() {
		if(Won) yield break;
		yield return new WaitForSeconds(1.5f);

		if (Won) yield break;
		Debug.Log(FindObjectsOfType<JigsawPlugLogic>().Length);
		//no plugs left means every piece is joined
		if (FindObjectOfType<JigsawPlugLogic>() == null) {
			if(GoogleAnalytics.instance)
			{
				GoogleAnalytics.instance.LogEvent("wingame", GameSettings.selectedID, "Win #" + GameSettings.selectedID);
				GoogleAnalytics.instance.LogScreen("Win Screen");
			}
			Debug.Log("Win");
			AdsorbAds.EnterGameScreen("level_end", true);
			AdsorbAds.ReportAchievement("level_complete");
			// Coins are banked once per saveId, and only when the level total is positive, which
			// rules out the -1 replay marker.
			if(GameSettings.saveId > 0 && 
				GameSettings.currentLevelCoins > 0 && 
				!PlayerPrefs.HasKey("completed" + GameSettings.saveId))
			{
				var newCoins = PlayerPrefs.GetInt("coins") + GameSettings.currentLevelCoins;
				PlayerPrefs.SetInt("coins", newCoins);
				MenuSceneLogic.CurrentInstance.UpdateCoins();
				PlayerPrefs.SetInt("completed" + GameSettings.saveId, 1);
			}
			
			Won = true;
			// A failure to delete the autosave is ignored, so the win screen still appears.
			try
			{
				File.Delete(Application.persistentDataPath + "/autosave.ljs");
			} catch(Exception e)
			{
				e.GetHashCode();
			}
			WinMenu.gameObject.SetActive(true);
			if (GameFeatures.instance != null && GameFeatures.instance.ContactForm && Opportunity != null)
			{
				Opportunity.CheckOffer();
			}
			// Stores the largest piece count ever completed for this image.
			var numPieces = GameSettings.pieceHeight * GameSettings.pieceWidth;
			var prefKey = "best" + GameSettings.selectedID;
			var lastBest = 0;
			if(PlayerPrefs.HasKey(prefKey))
			{
				lastBest = PlayerPrefs.GetInt(prefKey);
			}
			if(numPieces > lastBest)
			{
				lastBest = numPieces;
			}
			PlayerPrefs.SetInt(prefKey, lastBest);

			// One star always appears; a second appears above 100 pieces and a third above 300,
			// e.g. 12x12 = 144 gets two stars.
			yield return new WaitForSeconds(0.5f);
			Stars[0].AnimationTime = 0;
			Stars[0].gameObject.SetActive(true);
			if (numPieces > 100)
			{
				yield return new WaitForSeconds(0.2f);
				Stars[1].AnimationTime = 0;
				Stars[1].gameObject.SetActive(true);
			}
			if (numPieces > 300)
			{
				yield return new WaitForSeconds(0.2f);
				Stars[2].AnimationTime = 0;
				Stars[2].gameObject.SetActive(true);
			}
		}
	}

	void onTransitionComplete() {
		// Loads the scene at build index 0.
		Application.LoadLevel(0);
	}


	/// <summary>
	/// The start y is read once; the other axes are read fresh each frame, so only y is
	/// overwritten. When frames is 0 the loop never runs and nothing moves.
	/// </summary>
	IEnumerator TweenTransformY(int frames, Transform transform, float targetY) {
		float start = transform.position.y;
		int i = 0;
		while (i < frames) {
			yield return new WaitForEndOfFrame();
			Vector3 pos = transform.position;
			// The last frame lerps by frames/frames, so the camera lands on the target.
			pos.y = Mathf.Lerp (start, targetY, (((float)(i + 1)) / ((float)frames)));
			transform.position = pos;
			i++;
		}
	}

	IEnumerator TweenTransformX(int frames, Transform transform, float targetX) {
		float start = transform.position.x;
		int i = 0;
		while (i < frames) {
			yield return new WaitForEndOfFrame();
			Vector3 pos = transform.position;
			pos.x = Mathf.Lerp (start, targetX, (((float)(i + 1)) / ((float)frames)));
			transform.position = pos;
			i++;
		}
	}

	/// <summary>
	/// DragOffset is the piece position minus the grab point, so a grabbed piece does not jump to
	/// the pointer. MouseStartOffset and CameraStartOffset hold the pan anchor, DraggingStage is
	/// true while panning, and once Won is set, Save and CheckWin stop.
	/// </summary>
	Vector3 DragOffset;
	Vector3 MouseStartOffset;
	Vector3 CameraStartOffset;
	JigsawPieceGO Dragging;
	bool DraggingStage = false;
	bool Won;

	void Update() {
		if (GameSettings.paused) {
			return;
		}
		// Frames with two or more touches are left entirely to other code.
		if (Input.touches.Length > 1) {
			return;
		}
		float x = -1f;
		float y = -1f;

		if (Input.touches.Length > 0) {
			x = Input.touches [0].position.x;
			y = Input.touches [0].position.y;
		} else if (Input.GetMouseButton(0)) {
			x = Input.mousePosition.x;
			y = Input.mousePosition.y;
		} else {
			// This branch runs on release, when there is no touch and no mouse button down.
			if (DraggingStage) {
				//snap camera to middle
				if (Mathf.Abs(Camera.main.transform.position.x) < 0.5f) {
					if (Mathf.Abs(Camera.main.transform.position.y) < 1f) {
						Debug.Log("TX");
						StartCoroutine(TweenTransformX(10, Camera.main.transform, 0));
					}
				}
				if (Mathf.Abs(Camera.main.transform.position.y) < 0.5f) {
					if (Mathf.Abs(Camera.main.transform.position.x) < 1f) {
						Debug.Log("TY");
						StartCoroutine(TweenTransformY(10, Camera.main.transform, 0f));
					}
				}
				DraggingStage = false;
			}
			if (Dragging != null) {
				// A piece released on layer 10 goes into the tray with no join attempt and no
				// autosave.
				if (Dragging.gameObject.layer == 10) {
					Debug.Log("Drop in tray");
					pieceTray.AddPiece(Dragging.transform, false, true);
					StopDraggingPiece();
					pieceTray.allowHandleInput = true;
					return;
				}
				// Tries every plug under the dragged group. Each join adds 75 coins, plays the
				// sound if "sound" is 1 (delayed 0.2 s for 3D pieces) and spawns a snap effect
				// 0.25 in front of the plug.
				var plugs = Dragging.GetComponentsInChildren<JigsawPlugLogic> ();
				int matchCount = 0;
				foreach (var p in plugs)
				{
					if (p.AttemptJoin()) {
						AddCoins(75);
						if(PlayerPrefs.GetInt("sound") == 1)
						{
							if(GameSettings.pieceDepth == 0){
							ConnectSound.mute = false;
							ConnectSound.Play();
							} else {
								ConnectSound.mute = false;
								ConnectSound.PlayDelayed(0.2f);
							}
						}
						matchCount++;

						if (SnapEffect != null) {
							var snap = (Transform) Instantiate (SnapEffect);
							snap.position = p.transform.position + new Vector3(0, 0, -0.25f);
						}
					}
				}
						
				// Drop is called only when nothing joined.
				if(matchCount == 0)
					Dragging.Drop();
				StartCoroutine("CheckWin");
				StopDraggingPiece();
				pieceTray.allowHandleInput = true;

				//Auto-save
				Save("autosave");
			}
			return;
		}
		Ray r = Camera.main.ScreenPointToRay (new Vector2(x,y));
		RaycastHit hit;

		// When the tray hands a piece over, dragging starts with zero offset, so the piece centre
		// follows the pointer.
		if (pieceTray.passDrag != null) {
			var piece = pieceTray.passDrag.gameObject.GetComponent<JigsawPieceGO>();
			if (piece != null) {
				DragOffset = Vector3.zero;
				StartDraggingPiece(piece);
				pieceTray.allowHandleInput = false;
			}
			pieceTray.passDrag = null;
		}

		// With no piece in hand, a tray that is handling input keeps the pointer.
		if (Dragging == null && pieceTray.handlingInput) {
			DraggingStage = false;
			pieceTray.allowHandleInput = true;
			return;
		}

		// Camera movement input cancels both panning and dragging.
		if (cameraMovement.isHandlingInput()) {
			DraggingStage = false;
			StopDraggingPiece();
			pieceTray.allowHandleInput = true;
			return;
		}

		// Pans so the layer 8 point grabbed earlier stays under the pointer: new position = start
		// camera + start hit - current hit, clamped to the frame's half extents. The anchor is
		// then reset from the moved camera, so the next frame applies only the new motion.
		if (DraggingStage) {
			if (!Physics.Raycast (r, out hit, 500, 1 << 8))
				return;
			Debug.DrawLine(r.origin, hit.point, Color.blue);
			Debug.DrawLine(MouseStartOffset, hit.point, Color.green);
			Camera.main.transform.position = CameraStartOffset + MouseStartOffset - hit.point;

			//clamp camera to bounds

			var camPos = Camera.main.transform.position;
			if (camPos.x < -Frame.transform.localScale.x / 2f)
			{
				camPos.x = -Frame.transform.localScale.x / 2f;
			}
			if (camPos.x > Frame.transform.localScale.x / 2f)
			{
				camPos.x = Frame.transform.localScale.x / 2f;
			}
			if (camPos.y < -Frame.transform.localScale.y / 2f)
			{
				camPos.y = -Frame.transform.localScale.y / 2f;
			}
			if (camPos.y > Frame.transform.localScale.y / 2f)
			{
				camPos.y = Frame.transform.localScale.y / 2f;
			}
			Camera.main.transform.position = camPos;

			if (Input.touches.Length > 0) {
				x = Input.touches [0].position.x;
				y = Input.touches [0].position.y;
			} else if (Input.GetMouseButton(0)) {
				x = Input.mousePosition.x;
				y = Input.mousePosition.y;
			}
			r = Camera.main.ScreenPointToRay (new Vector2(x,y));
			if (!Physics.Raycast (r, out hit, 500, 1 << 8))
				return;
			Debug.DrawLine(r.origin, hit.point, Color.cyan);
			CameraStartOffset = Camera.main.transform.position;
			MouseStartOffset = hit.point;
		} else if (Dragging != null) {

			// Only layer 8 is hit, so the dragged piece (layer 13) never blocks its own ray.
			if (!Physics.Raycast (r, out hit, 100, 1 << 8))
				return;
			Dragging.gameObject.layer = 13;

			var guiRay = GUICamera.ScreenPointToRay(new Vector2(x, y));
			RaycastHit guiHit;
			// Single pieces over the tray (layer 10 via GUICamera) are placed in the tray;
			// "compound" groups cannot be. Otherwise the piece follows the pointer, keeping its z
			// and unit scale.
			if (Dragging.tag != "compound" && Physics.Raycast(guiRay, out guiHit, 100, 1 << 10))
			{
				pieceTray.SetPieceAt(Dragging.transform, guiHit.point);
			} else
			{
				Vector3 piecePos = hit.point + DragOffset;
				piecePos.z = Dragging.transform.position.z;
				Dragging.transform.position = piecePos;
				Dragging.transform.localScale = Vector3.one;
				Debug.DrawLine(hit.point, hit.point - (Vector3.forward * 10), Color.red);
			}

		} else {
			// Hitting anything that is not a piece starts a pan from the layer 8 point under the
			// pointer.
			if (!Physics.Raycast (r, out hit, 100))
				return;
			var piece = hit.collider.gameObject.GetComponent<JigsawPieceGO> ();
			if (piece == null) {
				
				if (!Physics.Raycast (r, out hit, 500, 1 << 8))
					return;
				MouseStartOffset = hit.point;
				CameraStartOffset = Camera.main.transform.position;
				DraggingStage = true;
				return;
			} else {
				// A piece parented to another piece drags its parent instead, checking one level
				// up only, so a joined group moves as a whole. Locked pieces cannot be picked up.
				var parent = piece.transform.parent.GetComponent<JigsawPieceGO>();
				if (parent != null)
				{
					piece = parent;
				}
				if (piece.locked) {
					return;
				}
				StartDraggingPiece(piece);
				DragOffset = Dragging.transform.position - hit.point;
				pieceTray.allowHandleInput = false;
				Debug.DrawLine(hit.point, hit.point - (Vector3.forward * 10), Color.red);
			}
		}
	}

	/// <summary>
	/// Only a layer of 13 is reset to 0, on the piece and its direct children, so a layer already
	/// changed, such as 10 for tray pieces, is kept.
	/// </summary>
	void StopDraggingPiece() {
		var draggingPieceGo = Dragging;
		if (draggingPieceGo == null) {
			return;
		}
		var go = draggingPieceGo.gameObject;
		var t = go.transform;

		if (go.layer == 13) {
			go.layer = 0;
		}

		for (int i = 0; i < t.childCount; i++) {
			if (t.GetChild (i).gameObject.layer != 13) {
				continue;
			}
			t.GetChild (i).gameObject.layer = 0;
		}

		Dragging = null;
	}

	/// <summary>
	/// Sets layer 13 on the piece and its direct children only, then calls PickUp.
	/// </summary>
	void StartDraggingPiece(JigsawPieceGO piece) {
		Dragging = piece;
		Dragging.gameObject.layer = 13;

		var g = Dragging.gameObject;
		for (int i = 0; i < g.transform.childCount; i++) {
			g.transform.GetChild(i).gameObject.layer = 13;
		}
		
		Dragging.PickUp();
	}
}
