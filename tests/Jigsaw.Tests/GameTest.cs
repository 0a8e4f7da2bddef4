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
		protected readonly string saves = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid());

		protected GameTest()
		{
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
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(saves, true);
		}

		protected static void Run(params string[] commands)
		{
			foreach (var command in commands)
			{
				Program.Run(command);
				Engine.Frame();
			}
		}

		protected static T Find<T>(string name) where T : class
		{
			var found = GameObject.Find(name);
			Assert.True(found != null, "no active " + name);
			return found.GetComponent<T>();
		}

		protected static void NoErrors()
		{
			Assert.Empty(Engine.Errors);
		}
	}
}
