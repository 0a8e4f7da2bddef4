using System.Linq;
using UnityEngine;
using Xunit;

namespace Jigsaw.Tests
{
	public class PuzzleTests : GameTest
	{
		[Fact]
		public void NewPuzzleCutsPairsAndTraysEveryPiece()
		{
			Engine.LoadLevel(1);
			Engine.Frames(2);
			var pieces = Object.FindObjectsOfType<JigsawPieceGO>();
			Assert.Equal(12, pieces.Length);
			Assert.All(pieces, p => Assert.Equal(10, p.gameObject.layer));
			Assert.All(Object.FindObjectsOfType<JigsawPlugLogic>(), p => Assert.NotNull(p.matchingPlug));
			Assert.NotEqual(0u, GameSettings.jigsawSeed);
			NoErrors();
		}
	}
}
