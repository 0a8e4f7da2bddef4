/*
 * Drives the jigsaw game end to end through a scripted engine: tests load the menu and then the
 * puzzle level, feed mouse and touch input, step frames, and then inspect scene objects,
 * PlayerPrefs and GameSettings. Helpers sort pieces by id, drag a piece from the tray onto a board
 * point, and work out where a piece must land to meet a neighbour. Scene state carries over
 * between calls within a test, so the order of LoadLevel, settings writes and frame steps matters.
 * Two tests check the cutting geometry directly, without playing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JigsawGenerator;
using UnityEngine;
using Xunit;

namespace Jigsaw.Tests
{
	public class PuzzleTests : GameTest
	{
		/// <summary>
		/// Sorting by id keeps pieces[i] the same piece on every call; the save test also relies on
		/// ids running from zero so that an id works as an array index.
		/// </summary>
		static JigsawPieceGO[] Pieces() { return Object.FindObjectsOfType<JigsawPieceGO>().OrderBy(p => p.id).ToArray(); }

		static Camera GuiCamera() { return Find<Camera>("GUI Camera"); }

		/// <summary>Drags a piece out of the tray and drops it with its centre at a board point.</summary>
		static void DropFromTray(JigsawPieceGO piece, Vector2 board)
		{
			// The start is projected through the GUI camera, where tray pieces are seen, and the
			// drop point through the other Screen overload at z 0.05.
			Drag(Screen(piece.transform.position, GuiCamera()), Screen(new Vector3(board.x, board.y, 0.05f)));
		}

		/// <summary>The board point where a piece's plug meets its partner on the board.</summary>
		static Vector2 FitPoint(JigsawPieceGO piece, JigsawPieceGO neighbour)
		{
			// First throws if the two pieces share no edge, because no plug then has a partner
			// under the neighbour.
			var plug = piece.GetComponentsInChildren<JigsawPlugLogic>().First(p => p.matchingPlug.transform.parent == neighbour.transform);
			// Subtracting the plug's local offset from its partner's world position gives the
			// origin at which the two plugs coincide. This holds only while the piece has no
			// rotation or scale against the board.
			return (Vector2)(plug.matchingPlug.transform.position - plug.transform.localPosition);
		}

		static JigsawPieceGO NeighbourOf(JigsawPieceGO piece)
		{
			// This takes the first plug's partner, whose parent is the adjacent piece, and throws
			// if the piece has no plugs.
			return piece.GetComponentsInChildren<JigsawPlugLogic>()[0].matchingPlug.transform.parent.GetComponent<JigsawPieceGO>();
		}

		/// <summary>
		/// Drops every piece of a 2 × 2 puzzle in place, the last closing the loop. A join hands the
		/// joined piece's plugs to the group's root, piece 0. Each drop comes 2 s after the one
		/// before, as a player's do.
		/// </summary>
		static void PlayAll()
		{
			var pieces = Pieces();
			DropFromTray(pieces[0], Vector2.zero);
			for (var i = 1; i < 4; i++)
			{
				Engine.Frames(120);
				// A piece need not touch piece 0. Once a neighbour of it has joined, that
				// neighbour's plugs sit under piece 0, so FitPoint still finds a matching plug.
				DropFromTray(pieces[i], FitPoint(pieces[i], pieces[0]));
			}
		}

		void StartPuzzle(int width = 4, int height = 3)
		{
			// Prefs are written before any load so the level reads them when it starts.
			PlayerPrefs.SetInt("3d", 1);
			PlayerPrefs.SetInt("sound", 1);
			// The game starts in the menu, which the puzzle asks to refresh the coins.
			Engine.LoadLevel(0);
			Engine.Frame();
			// The grid size is read when level 1 loads, so it is set between the two loads.
			GameSettings.pieceWidth = width;
			GameSettings.pieceHeight = height;
			Engine.LoadLevel(1);
			Engine.Frames(60);
		}

		[Fact]
		public void NewPuzzleCutsPairsAndTraysEveryPiece()
		{
			StartPuzzle();
			var pieces = Pieces();
			// The default 4 × 3 grid gives 12 pieces.
			Assert.Equal(12, pieces.Length);
			// Layer 10 marks tray pieces: a dropped piece moves to layer 0 and returns to 10 when
			// dragged back.
			Assert.All(pieces, p => Assert.Equal(10, p.gameObject.layer));
			Assert.All(Object.FindObjectsOfType<JigsawPlugLogic>(), p => Assert.NotNull(p.matchingPlug));
			// Worked count: 3 joins per row × 3 rows + 4 per column × 2 rows gives 17 inner edges,
			// and each edge has two plugs, so 34.
			Assert.Equal(2 * (3 * 3 + 4 * 2), Object.FindObjectsOfType<JigsawPlugLogic>().Length);
			var mesh = pieces[0].GetComponent<MeshFilter>().mesh;
			// The second submesh holds the 3D geometry that the flat test expects to be empty.
			Assert.Equal(2, mesh.subMeshCount);
			Assert.NotEmpty(mesh.GetTriangles(1));
			Assert.NotEqual(0u, GameSettings.jigsawSeed);
			Assert.Equal(Camera.main.fieldOfView, Find<CameraMovement>("Main Camera").MaxFOV);
			Assert.False(Find<FrameScale>("Frame") == null);
			Assert.DoesNotContain("Unmatched plug", Log);
			NoErrors();
		}

		[Fact]
		public void FlatPiecesWithoutThreeDAndTheLiveEffectOfALivePicture()
		{
			GameSettings.liveDefinition = "LiveRain";
			Engine.LoadLevel(1);
			// The pref is written after LoadLevel but before any frame runs, and it still takes
			// effect when the pieces are built.
			PlayerPrefs.SetInt("3d", 0);
			Engine.Frames(2);
			Assert.All(Pieces(), p => Assert.Empty(p.GetComponent<MeshFilter>().mesh.GetTriangles(1)));
			Assert.True(GameObject.Find("LiveRain") != null);
			Assert.True(GameObject.Find("LiveSnow") == null);
			// A live picture renders into a RenderTexture, which becomes the first material's
			// texture.
			Assert.IsType<RenderTexture>(Find<JigsawPieceCreator>("Puzzle").materials[0].mainTexture);
		}

		[Fact]
		public void TheSameSeedCutsTheSamePuzzle()
		{
			var a = new JigsawGrid(5, 4, 6, 5, 0.72f, 0.2f, 77);
			var b = new JigsawGrid(5, 4, 6, 5, 0.72f, 0.2f, 77);
			// Only the last argument, the seed, differs from a and b.
			var c = new JigsawGrid(5, 4, 6, 5, 0.72f, 0.2f, 78);
			// 5 × 4 gives 20 pieces.
			Assert.Equal(20, a.pieces.Count);
			Assert.Equal(a.pieces[6].topRight.toVector2(), b.pieces[6].topRight.toVector2());
			Assert.Equal(a.pieces[6].top.plug.cp1, b.pieces[6].top.plug.cp1);
			Assert.NotEqual(a.pieces[6].topRight.toVector2(), c.pieces[6].topRight.toVector2());
			// Neighbours share their edge, and each plug sits on its side between plugStart and plugEnd.
			Assert.Same(a.pieces[6].top, a.pieces[11].bottom);
			Assert.Same(a.pieces[6].right, a.pieces[7].left);
			var edge = a.pieces[6].top;
			Assert.True(edge.plugStart < edge.plugEnd);
			Assert.Equal(edge.side.lerp(edge.plugStart), edge.plug.lerp(0));
			Assert.Equal(edge.side.lerp(edge.plugEnd), edge.plug.lerp(1));
			// Piece 0's bottom lies on the puzzle border and carries no plug.
			Assert.Null(a.pieces[0].bottom.plug);
		}

		/// <summary>
		/// Returns twice the signed area of triangle abc, which is positive when c lies left of the
		/// line a→b.
		/// </summary>
		static float Cross(Vector2 a, Vector2 b, Vector2 c) { return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); }

		static bool Crosses(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			// This counts only proper crossings, where each segment's ends lie strictly on
			// opposite sides of the other; touching or collinear segments give zero and pass.
			return Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;
		}

		[Fact]
		public void EveryOutlineIsSimpleAndItsFacesCoverIt()
		{
			// Seeds and settings vary with smoothness: rotation cycles 0, 0.6, 1.2 and
			// displacement alternates 0 and 0.2.
			for (var smoothness = 1; smoothness <= 22; smoothness++)
			{
				// A reset before each pass keeps state from leaking between levels.
				Engine.Reset();
				GameSettings.tabStyle = 7;
				GameSettings.rotation = smoothness % 3 * 0.6f;
				GameSettings.displacement = smoothness % 2 * 0.2f;
				GameSettings.jigsawSeed = (uint)smoothness;
				PlayerPrefs.SetInt("3d", 1);
				Engine.LoadLevel(1);
				// This is set after LoadLevel but before the first frame, so the cut uses it.
				Find<JigsawPieceCreator>("Puzzle").plugSmoothness = smoothness;
				Engine.Frame();
				foreach (var piece in Pieces())
				{
					var mesh = piece.GetComponent<MeshFilter>().mesh;
					var faceCount = mesh.GetTriangles(0).Length;
					// The side wall walks the outline: every other vertex after the faces, the last closing the loop.
					var outline = new List<Vector2>();
					for (var i = faceCount; i + 2 < mesh.vertices.Length; i += 2) outline.Add(mesh.vertices[i]);
					var n = outline.Count;
					// Starting at j = i + 2 skips the segment that follows i, and the modulo test
					// skips the last segment, which meets the first.
					for (var i = 0; i < n; i++)
						for (var j = i + 2; j < n; j++)
							if ((j + 1) % n != i)
								Assert.False(Crosses(outline[i], outline[(i + 1) % n], outline[j], outline[(j + 1) % n]), "outline crosses itself at smoothness " + smoothness);
					var area = 0f;
					// The shoelace sum gives the signed outline area; Abs below accepts either
					// winding.
					for (var i = 0; i < n; i++) area += Cross(Vector2.zero, outline[i], outline[(i + 1) % n]) / 2;
					var faces = 0f;
					for (var i = 0; i < faceCount; i += 3) faces += Mathf.Abs(Cross(mesh.vertices[i], mesh.vertices[i + 1], mesh.vertices[i + 2])) / 2;
					// Equal areas to three places show the face triangles fill the outline without
					// gaps or overlap.
					Assert.Equal(Mathf.Abs(area), faces, 3);
				}
			}
		}

		[Fact]
		public void DroppedPiecesJoinStayOrGoBackToTheTray()
		{
			StartPuzzle();
			var pieces = Pieces();
			var fixedPiece = pieces[5];
			var moving = NeighbourOf(fixedPiece);
			DropFromTray(fixedPiece, Vector2.zero);
			// A dropped piece leaves the tray layer and lies flat at z 0.
			Assert.Equal(0, fixedPiece.gameObject.layer);
			Assert.Equal(0f, fixedPiece.transform.position.z);

			var fit = FitPoint(moving, fixedPiece);
			// A drop slightly off the fit point still snaps into place.
			DropFromTray(moving, fit + new Vector2(0.05f, -0.04f));
			Assert.Equal("compound", fixedPiece.tag);
			Assert.Same(fixedPiece.transform, moving.transform.parent);
			Near(fit, (Vector2)moving.transform.position);
			Assert.Equal(75, GameSettings.currentLevelCoins);
			Assert.True(Find<AudioSource>("Connect Sound").isPlaying);
			Assert.True(GameObject.Find("Snap Effect") != null);
			// A join removes the two plugs it used, so the count falls from 34 to 32.
			Assert.Equal(34 - 2, Object.FindObjectsOfType<JigsawPlugLogic>().Length);
			// The coin text shows only some frames after the join.
			Engine.Frames(130);
			Assert.Equal("+75 coins", Find<TextMesh>("Coin Text").text);

			// A held 3D piece tilts with its motion while tilting is on, and lands level.
			var away = pieces.First(p => p.gameObject.layer == 10);
			Input.mousePosition = Screen(away.transform.position, GuiCamera());
			Input.SetMouseButton(0, true);
			Engine.Frames(3);
			Input.mousePosition = Screen(new Vector3(-1.5f, 1f, 0.05f));
			Engine.Frames(2);
			Input.mousePosition = Screen(new Vector3(-1f, 1.5f, 0.05f));
			Engine.Frame();
			// A tilt above 1° shows the piece tilts while held; on release it must settle back to
			// zero.
			Assert.True(Quaternion.Angle(Quaternion.identity, away.transform.localRotation) > 1);
			Input.SetMouseButton(0, false);
			Engine.Frame();
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, away.transform.localRotation), 3);
			Near(new Vector2(-1f, 1.5f), (Vector2)away.transform.position);
			// Dropped over the frame's edge, it is kept within the board.
			Drag(Screen(away.transform.position), Screen(new Vector3(-2.3f, 1.5f, 0.05f)));
			// The collider's left edge is clamped to the board's current left bound.
			Assert.Equal(JigsawPieceGO.CurrentLeftBound, away.GetComponent<Collider>().bounds.min.x, 3);
			Assert.Equal("Untagged", away.tag);
			// A plain drop with no join earns no coins.
			Assert.Equal(75, GameSettings.currentLevelCoins);

			Drag(Screen(away.transform.position), Screen(Find<Transform>("Tray").position, GuiCamera()));
			Assert.Equal(10, away.gameObject.layer);
			// Returning a piece to the tray writes the autosave.
			Assert.True(File.Exists(Path.Combine(saves, "autosave.ljs")));
			NoErrors();
		}

		[Fact]
		public void DraggingTheBoardPansClampsAndEasesBackOntoTheAxis()
		{
			StartPuzzle();
			var camera = Camera.main.transform;
			// A screen point over the board, so the drag pans instead of picking up a piece.
			var middle = new Vector3(512, 500, 0);
			Drag(middle, middle + new Vector3(-30, 20, 0));
			Assert.True(camera.position.x > 0.05f);
			Engine.Frames(12);
			// Once the drag ends, the camera eases back to the axis within 12 frames.
			Assert.Equal(0f, camera.position.x);
			Assert.Equal(0f, camera.position.y);

			Drag(middle, new Vector3(-4000, 500, 0), 30);
			// Panning clamps at half the frame's width.
			Assert.Equal(Find<Transform>("Frame").localScale.x / 2f, camera.position.x, 3);
		}

		[Fact]
		public void TwoTouchesZoomWithinMaxFov()
		{
			StartPuzzle();
			var max = Camera.main.fieldOfView;
			Input.touches = new[] { new Touch { position = new Vector2(400, 400) }, new Touch { position = new Vector2(500, 400) } };
			Engine.Frame();
			Input.touches = new[] { new Touch { position = new Vector2(300, 400) }, new Touch { position = new Vector2(600, 400) } };
			Engine.Frame();
			// The finger gap grows from 100 px to 300 px, and the field of view shrinks by the
			// same ratio, to max / 3.
			Assert.Equal(max / 3, Camera.main.fieldOfView, 3);
			Assert.True(Find<CameraMovement>("Main Camera").isHandlingInput());
			Input.touches = new[] { new Touch { position = new Vector2(440, 400) }, new Touch { position = new Vector2(450, 400) } };
			Engine.Frame();
			// Pinching to 10 px would widen the view past the maximum, so it is clamped there.
			Assert.Equal(max, Camera.main.fieldOfView);
			Input.touches = new Touch[0];
			Engine.Frame();
			Assert.False(Find<CameraMovement>("Main Camera").isHandlingInput());
		}

		[Fact]
		public void AutosaveThenLoadPutsEveryPieceGroupAndTrayPieceBack()
		{
			StartPuzzle();
			var pieces = Pieces();
			var moving = NeighbourOf(pieces[4]);
			DropFromTray(pieces[4], new Vector2(0.5f, 0.5f));
			DropFromTray(moving, FitPoint(moving, pieces[4]));
			var loner = pieces.First(p => p.gameObject.layer == 10);
			DropFromTray(loner, new Vector2(-2f, -1f));
			var seed = GameSettings.jigsawSeed;
			// Records the position and parent name of each piece off the tray, so join groups can
			// be compared after loading.
			var placed = Pieces().Where(p => p.gameObject.layer != 10).ToDictionary(p => p.id, p => (p.transform.position, p.transform.parent.name));
			var plugs = Object.FindObjectsOfType<JigsawPlugLogic>().Select(p => p.id).OrderBy(id => id).ToArray();

			Engine.LoadLevel(0);
			Engine.Frames(3);
			// Continue reloads the puzzle from the autosave.
			Run("click Continue Button");
			Engine.Frames(3);
			Assert.NotNull(Object.FindObjectOfType<JigsawPieceCreator>());
			Assert.Equal(seed, GameSettings.jigsawSeed);
			var loaded = Pieces();
			// Every piece that was not placed must be back in the tray.
			Assert.Equal(12 - placed.Count, loaded.Count(p => p.gameObject.layer == 10));
			foreach (var pair in placed)
			{
				Near(pair.Value.position, loaded[pair.Key].transform.position);
				Assert.Equal(pair.Value.name, loaded[pair.Key].transform.parent.name);
			}
			// Used plugs stay removed and unused ones return with the same ids.
			Assert.Equal(plugs, Object.FindObjectsOfType<JigsawPlugLogic>().Select(p => p.id).OrderBy(id => id).ToArray());
			NoErrors();
		}

		[Fact]
		public void TheLastJoinWinsOncePerSaveId()
		{
			StartPuzzle(2, 2);
			PlayAll();
			Engine.Frames(60);
			// At 60 frames after the last drop no win shows; by 150 frames it has appeared.
			Assert.True(GameObject.Find("Win Menu") == null);
			Engine.Frames(90);
			Assert.True(GameObject.Find("Win Menu") != null);
			Assert.True(GameObject.Find("Star 1") != null);
			Assert.True(GameObject.Find("Star 2") == null);
			// Three joins at 75 coins each give 225.
			Assert.Equal(225, PlayerPrefs.GetInt("coins"));
			Assert.True(PlayerPrefs.HasKey("completed" + GameSettings.saveId));
			Assert.Equal(4, PlayerPrefs.GetInt("best" + GameSettings.selectedID));
			Assert.False(File.Exists(Path.Combine(saves, "autosave.ljs")));
			// The success opportunity shows the multiplier, and collecting it pays ten times the level's coins.
			Engine.Frames(40);
			// Ten times 225 is shown with a thousands separator.
			Assert.Equal("Collect 2,250", Find<UILabel>("Accept").text);
			Run("click Collect 10x");
			Assert.Equal(225 + 2250, PlayerPrefs.GetInt("coins"));

			// The same save id pays nothing again.
			var saveId = GameSettings.saveId;
			Engine.LoadLevel(1);
			// The save id is restored after LoadLevel but before any frame runs, so the replay
			// counts as the same puzzle.
			GameSettings.saveId = saveId;
			Engine.Frames(60);
			PlayAll();
			// A value of -1 marks a level that pays no coins.
			Assert.Equal(-1, GameSettings.currentLevelCoins);
			Engine.Frames(120);
			Assert.Equal(225 + 2250, PlayerPrefs.GetInt("coins"));
		}

		[Fact]
		public void TheMenuButtonGoesBackToTheMenu()
		{
			StartPuzzle();
			Run("click Menu Button");
			Assert.NotNull(Object.FindObjectOfType<MenuSceneLogic>());
			// The puzzle scene is gone once the menu loads.
			Assert.Null(Object.FindObjectOfType<JigsawPieceCreator>());
		}
	}
}
