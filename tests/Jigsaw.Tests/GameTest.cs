/*
 * Gives each test a clean game. The constructor sends Console output into a StringWriter that Log
 * reads, resets the engine, and points persistentDataPath at a new temp folder. It also registers
 * the levels and sets the static GameSettings fields back to fixed start values. Dispose undoes
 * all of this, and the helpers drive commands, frames and mouse drags.
 */
using System;
using System.IO;
using JigsawHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jigsaw.Tests
{
	/// <summary>Each test starts from an empty level, empty PlayerPrefs and a fresh save folder.</summary>
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// A new Guid per test keeps one test's save files out of another's; Dispose deletes the
		/// folder with everything in it.
		/// </summary>
		protected readonly string saves = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid());
		readonly StringWriter log = new StringWriter();
		readonly TextWriter console = Console.Out;

		/// <summary>What the game logged since the test began.</summary>
		protected string Log { get { return log.ToString(); } }

		protected GameTest()
		{
			Console.SetOut(log);
			Engine.Reset();
			Directory.CreateDirectory(saves);
			Application.persistentDataPath = saves;
			Application.streamingAssetsPath = Program.FindStreamingAssets();
			Levels.Register();
			GameSettings.partLoaded = null;
			GameSettings.loadingStream = null;
			GameSettings.jigsawSeed = 0;
			GameSettings.saveId = 0;
			GameSettings.currentLevelCoins = 0;
			GameSettings.selectedID = 0;
			GameSettings.selectedImageDimensions = Vector2.zero;
			GameSettings.liveDefinition = "";
			GameSettings.pieceWidth = 4;
			GameSettings.pieceHeight = 3;
			GameSettings.enableTilt = true;
			MenuSceneLogic.CurrentInstance = null;
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Engine.Reset();
			Directory.Delete(saves, true);
		}

		protected static void Run(params string[] commands)
		{
			foreach (var command in commands)
			{
				Program.Run(command);
				// One frame after each command lets its effects land before the next command or
				// assertion runs.
				Engine.Frame();
			}
		}

		protected static T Find<T>(string name) where T : class
		{
			var found = GameObject.Find(name);
			Assert.True(found != null, "no active " + name);
			return found.GetComponent<T>();
		}

		/// <summary>The mouse goes down at one screen point, moves to the other over some frames, and comes up.</summary>
		protected static void Drag(Vector3 from, Vector3 to, int frames = 6)
		{
			Input.mousePosition = from;
			Input.SetMouseButton(0, true);
			Engine.Frames(3);
			for (var i = 1; i <= frames; i++)
			{
				// With frames = 6 the mouse sits at 1/6, 2/6 … 6/6 of the way, so the last move
				// lands exactly on the target before the button goes up.
				Input.mousePosition = Vector3.Lerp(from, to, (float)i / frames);
				Engine.Frame();
			}
			Input.SetMouseButton(0, false);
			Engine.Frame();
		}

		protected static Vector3 Screen(Vector3 world, Camera camera = null)
		{
			var point = (camera ?? Camera.main).WorldToScreenPoint(world);
			// The z value, a depth, is dropped so the result is a plain screen point.
			return new Vector3(point.x, point.y, 0);
		}

		protected static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
		}

		protected static void NoErrors()
		{
			Assert.Empty(Engine.Errors);
		}
	}
}
