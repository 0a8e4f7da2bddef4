/*
 * Checks the 3D menu of level 2 through its SingleMenuLogic. Each test opens the level, clicks
 * objects by name or drags knobs, and waits frames for menus to move. It then checks which menu is
 * current, the settings the widgets write, and that nothing reached Engine.Errors.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Jigsaw.Tests
{
	public class Menu3DTests : GameTest
	{
		static SingleMenuLogic OpenMenu()
		{
			Engine.LoadLevel(2);
			Engine.Frames(60);
			return Find<SingleMenuLogic>("Menus");
		}

		[Fact]
		public void ThumbnailsLeadToTheStyleMenu()
		{
			var logic = OpenMenu();
			var thumbs = Object.FindObjectsOfType<SelectorThumb>();
			Assert.Equal(4, thumbs.Length);
			// The four thumbnails sit in one row: equal local y to three decimals.
			Assert.All(thumbs, t => Assert.Equal(thumbs[0].transform.localPosition.y, t.transform.localPosition.y, 3));
			Assert.Equal(96, thumbs[1].renderer.material.mainTexture.width);
			Assert.Equal(128, thumbs[1].renderer.material.mainTexture.height);

			Run("click Choose");
			Assert.Same(logic.SelectImage, logic.CurrentMenu);
			// Ninety frames let the image menu finish moving to (0, 3, 0) before its thumb is
			// clicked.
			Engine.Frames(90);
			Near(new Vector3(0, 3, 0), logic.SelectImage.position);
			Run("click Thumb");
			Engine.Frame();
			Assert.Same(logic.PieceStyle, logic.CurrentMenu);
			Assert.Equal(1024, Find<Renderer>("Style Piece").material.mainTexture.width);
			Engine.Frames(60);
			Run("click Back");
			Assert.Same(logic.PlayMenu, logic.CurrentMenu);
			NoErrors();
		}

		[Fact]
		public void KnobsDragOrJumpToAClickOnTheirTrack()
		{
			var logic = OpenMenu();
			logic.CurrentMenu = logic.PieceStyle;
			Engine.Frames(60);
			var knob = Find<SliderButton>("Rotation Knob");
			var track = knob.transform.parent;
			// Dragging the knob to half a unit right of the track centre gives 0.9 to one decimal,
			// written straight into GameSettings.rotation.
			Drag(Screen(knob.transform.position), Screen(track.position + new Vector3(0.5f, 0, 0)));
			Assert.Equal(0.9f, knob.currentValue, 1);
			Assert.Equal(knob.currentValue, GameSettings.rotation);
			Assert.False(knob.dragging);
			Assert.True(GameObject.Find("Stage") == null);

			// A press and release in one spot, half a unit left of centre, makes the knob jump
			// there, giving 0.3.
			Drag(Screen(track.position + new Vector3(-0.5f, 0, 0)), Screen(track.position + new Vector3(-0.5f, 0, 0)));
			Assert.Equal(0.3f, GameSettings.rotation, 1);
			// A drag far left and below the track takes the tabs knob to its lowest setting, 0.
			Drag(Screen(Find<Transform>("Tabs Knob").position), Screen(track.position + new Vector3(-4f, -2f, 0)));
			Assert.Equal(0, GameSettings.tabStyle);
			Assert.Equal(2, Find<MeshFilter>("Style Piece").mesh.subMeshCount);
			NoErrors();
		}

		[Fact]
		public void ContinueLoadsTheAutosaveOnceThePictureIsReady()
		{
			// A file that is not a valid save makes Continue report an error rather than load.
			File.WriteAllBytes(Path.Combine(saves, "autosave.ljs"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			OpenMenu();
			Run("click Continue");
			Assert.Contains("Invalid save file", Engine.Errors);

			GameSettings.pieceWidth = 3;
			GameSettings.pieceHeight = 2;
			GameSettings.selectedID = 1;
			Engine.LoadLevel(1);
			Engine.Frame();
			Find<JigsawPieceCreator>("Puzzle").Save();
			var seed = GameSettings.jigsawSeed;
			// Seed and picture are cleared after saving, so after Continue they can only come back
			// from the file; the 3 × 2 size gives the 6 pieces checked below.
			GameSettings.jigsawSeed = 0;
			GameSettings.selectedID = 0;
			OpenMenu();
			Run("click Continue");
			Engine.Frames(2);
			Assert.Equal(6, Object.FindObjectsOfType<JigsawPieceGO>().Length);
			Assert.Equal(seed, GameSettings.jigsawSeed);
			Assert.Equal(1, GameSettings.selectedID);
		}

		[Fact]
		public void GlobalSettingsWidgetsWriteAndShowTheirSettings()
		{
			OpenMenu();
			var edges = GlobalSettings.getBool("edges");
			Run("click Edges");
			Assert.Equal(!edges, GlobalSettings.getBool("edges"));
			Run("click Edges");
			Assert.Equal(edges, GlobalSettings.getBool("edges"));
			Run("click Title A");
			Assert.Equal("A", Find<TextMesh>("Title Text").text);
			// Setting the value directly also changes the text, so the widget follows the setting
			// and not only its own clicks.
			GlobalSettings.setString("title", "B");
			Assert.Equal("B", Find<TextMesh>("Title Text").text);
		}
	}
}
