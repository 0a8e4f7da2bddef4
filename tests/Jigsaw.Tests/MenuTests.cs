/*
 * Checks the 2D main menu of level 0. OpenMenu seeds the coin count, loads the level and runs
 * three frames. Tests then click objects by name through Run, or run a panel button's onClick
 * through Press. They read PlayerPrefs, GameSettings, the log and which panels are shown.
 * WriteSave builds save files for the load-menu and Continue tests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Jigsaw.Tests
{
	public class MenuTests : GameTest
	{
		static void OpenMenu(int coins = 0)
		{
			// Coins are stored before the level loads, so the menu finds them when it starts.
			PlayerPrefs.SetInt("coins", coins);
			Engine.LoadLevel(0);
			Engine.Frames(3);
		}

		/// <summary>
		/// Any tween factor above zero counts, so a panel part way in is already shown.
		/// </summary>
		static bool Shown(string panel) { return Find<TweenPosition>(panel).tweenFactor > 0; }

		static ControlImageSelectorPanel[] Panels()
		{
			// Panels come in child order of the grid, and the tests use the index as the picture
			// number: pressing Panels()[2] writes unlocked2.
			return Find<Transform>("Grid").GetComponentsInChildren<ControlImageSelectorPanel>();
		}

		static void Press(Component panel, string button)
		{
			// The delegates run directly, without a click on screen. First throws if no button of
			// that name exists under the panel.
			EventDelegate.Execute(panel.GetComponentsInChildren<UIButton>().First(b => b.name == button).onClick);
			Engine.Frame();
		}

		[Fact]
		public void FirstStartLoadsMusicBackgroundDefaultsAndTheDailyReward()
		{
			// A seed set before the first start is cleared by the menu: it reads 0 afterwards.
			GameSettings.jigsawSeed = 99;
			Engine.LoadLevel(0);
			Engine.Frames(40);
			var music = Find<AudioSource>("Music");
			Assert.NotNull(music.clip);
			Assert.True(music.isPlaying);
			Assert.False(music.mute);
			Assert.Equal(1024, Find<UITexture>("Background").mainTexture.width);
			// A first start writes 1 for each of these keys. The -1 default tells a stored 0 coins
			// from a missing key.
			foreach (var key in new[] { "music", "sound", "3d", "tilt" }) Assert.Equal(1, PlayerPrefs.GetInt(key));
			Assert.Equal(0, PlayerPrefs.GetInt("coins", -1));
			Assert.True(Shown("Daily Reward"));
			Assert.Equal(0u, GameSettings.jigsawSeed);
			Assert.Contains("enter main_menu", Log);
			NoErrors();
		}

		[Fact]
		public void MusicOffMutesAndTodaysRewardStaysClosed()
		{
			PlayerPrefs.SetInt("music", 0);
			// Storing today's day of year marks the reward as taken, so its panel stays closed.
			PlayerPrefs.SetInt("lastDailyReward", DateTime.Now.DayOfYear);
			OpenMenu(1234);
			Assert.True(Find<AudioSource>("Music").mute);
			Assert.False(Shown("Daily Reward"));
			Engine.Frames(70);
			// The coin label shows 1234 with a thousands separator.
			Assert.Equal("1,234", Find<UILabel>("Coins").text);
		}

		[Fact]
		public void SettingsTogglesFlipTheirPrefsAndFollowers()
		{
			OpenMenu();
			// The toggle's value is the opposite of the pref: music is 1 while the toggle is
			// false, and after a click music is 0 and the toggle true.
			Assert.False(Find<UIToggle>("Music Toggle").value);
			Run("click Music Toggle");
			Assert.Equal(0, PlayerPrefs.GetInt("music"));
			Assert.True(Find<AudioSource>("Music").mute);
			Assert.True(Find<UIToggle>("Music Toggle").value);
			Run("click Music Toggle");
			Assert.Equal(1, PlayerPrefs.GetInt("music"));
			Assert.False(Find<AudioSource>("Music").mute);

			Run("click 3D Toggle");
			Assert.Equal(0, PlayerPrefs.GetInt("3d"));
			// With 3D off the Edge Style object is gone, and it comes back when 3D is switched on
			// again.
			Assert.True(GameObject.Find("Edge Style") == null);
			Run("click 3D Toggle");
			Assert.True(GameObject.Find("Edge Style") != null);
			Run("click Tilt Toggle");
			Assert.False(GameSettings.enableTilt);
			Run("click Sound Toggle");
			Assert.Equal(0, PlayerPrefs.GetInt("sound"));
		}

		[Fact]
		public void TheDailyRewardPaysOncePerDay()
		{
			OpenMenu();
			Run("click Collect");
			Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
			// A second Collect on the same day adds nothing, so coins stay at 5000.
			Run("click Collect");
			Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
			Engine.Frames(70);
			Assert.Equal("5,000", Find<UILabel>("Coins").text);
		}

		[Fact]
		public void TheGridShowsEachPictureWithStarsOrPrice()
		{
			// A best score of 150 for picture 0 earns the second star but not the third. unlocked3
			// makes picture 3 show no price and no stars.
			PlayerPrefs.SetInt("best0", 150);
			PlayerPrefs.SetInt("unlocked3", 1);
			OpenMenu(6000);
			var panels = Panels();
			Assert.Equal(4, panels.Length);
			// ImageTexture's own size follows each picture's shape: picture 0 is landscape 128 ×
			// 96 and picture 1 portrait 96 × 128.
			Assert.Equal(new[] { 128, 96 }, new[] { panels[0].ImageTexture.width, panels[0].ImageTexture.height });
			Assert.Equal(new[] { 96, 128 }, new[] { panels[1].ImageTexture.width, panels[1].ImageTexture.height });
			Assert.Equal(128, panels[0].ImageTexture.mainTexture.width);
			Assert.True(panels[0].Star2.gameObject.activeSelf);
			Assert.False(panels[0].Star3.gameObject.activeSelf);
			Assert.False(panels[0].UnlockLabel.enabled);
			// With 6000 coins the 5000 price is drawn white and the 15000 price gray, so the
			// colour tells which pictures can be bought.
			Assert.Equal("5,000 coins to unlock", panels[1].UnlockLabel.text);
			Assert.Equal(Color.white, panels[1].UnlockLabel.gradientBottom);
			Assert.Equal("15,000 coins to unlock", panels[2].UnlockLabel.text);
			Assert.Equal(Color.gray, panels[2].UnlockLabel.gradientBottom);
			Assert.False(panels[3].UnlockLabel.enabled);
			Assert.False(panels[3].Star1.gameObject.activeSelf);
		}

		[Fact]
		public void ChoosingAndUnlockingPictures()
		{
			OpenMenu(20000);
			Run("click Play");
			Engine.Frames(40);
			Press(Panels()[0], "Select");
			Engine.Frames(2);
			Assert.True(Shown("Setup"));
			// Selecting a picture loads the full 1024 × 768 image for the game, not the 128-wide
			// thumb.
			Assert.Equal(1024, GameSettings.selectedTexture.width);
			Assert.Equal(new Vector2(1024, 768), GameSettings.selectedImageDimensions);

			Press(Panels()[2], "Select");
			Assert.True(Shown("Unlock"));
			Assert.Equal("15,000", Find<UILabel>("Unlock Cost").text);
			Run("click Unlock Button");
			// 20000 − 15000 leaves 5000, and unlocked2 is written.
			Assert.Equal(5000, PlayerPrefs.GetInt("coins"));
			Assert.True(PlayerPrefs.HasKey("unlocked2"));
			Engine.Frames(2);
			Assert.False(Panels()[2].UnlockLabel.enabled);
			// A second DoUnlock for the picture just bought charges nothing.
			Find<ControlImageSelector>("Grid").DoUnlock();
			Assert.Equal(5000, PlayerPrefs.GetInt("coins"));

			// Short of coins: the coin offer opens and the grid stays as it is.
			Engine.Frames(40);
			var pictures = Find<TweenPosition>("Pictures").tweenFactor;
			// Picture 3 costs more than the 5000 coins left. Pressing it opens the coin offer
			// instead of the unlock panel, and the picture grid's tween does not move.
			Press(Panels()[3], "Select");
			Engine.Frame();
			Assert.True(Shown("Coin Offer Panel"));
			Assert.Equal(pictures, Find<TweenPosition>("Pictures").tweenFactor, 3);
			Assert.False(Shown("Unlock"));
			GameSettings.selectedID = 0;
			// For picture 0, which the grid shows with no price, DoUnlock writes no unlocked key.
			Find<ControlImageSelector>("Grid").DoUnlock();
			Assert.False(PlayerPrefs.HasKey("unlocked0"));
		}

		[Fact]
		public void ThePieceCountFollowsTheSliderAndThePicture()
		{
			OpenMenu();
			// With no picture chosen yet, the count follows the fallback portrait aspect.
			Assert.True(GameSettings.pieceHeight > GameSettings.pieceWidth);
			Run("click Play");
			Engine.Frames(40);
			Press(Panels()[0], "Select");
			Engine.Frames(2);
			// Picture 0 is 1024 × 768, so the count turns landscape: 7 wide by 5 high.
			Assert.Equal(7, GameSettings.pieceWidth);
			Assert.Equal(5, GameSettings.pieceHeight);
			Assert.True(GameObject.Find("Count Star 2") == null);

			Run("slide Piece Count 0.5");
			// At slider value 0.5 the total is at least 0.5^2.5 × 700 ≈ 123.7 pieces, and it stays
			// wider than high for the landscape picture.
			var total = GameSettings.pieceWidth * GameSettings.pieceHeight;
			Assert.True(total >= Math.Pow(0.5, 2.5) * 700);
			Assert.True(GameSettings.pieceWidth > GameSettings.pieceHeight);
			Assert.Equal(total + " Pieces", Find<UILabel>("Piece Count Label").text);
			// At this count the second star shows but not the third.
			Assert.True(GameObject.Find("Count Star 2") != null);
			Assert.True(GameObject.Find("Count Star 3") == null);

			// While partLoaded is set, here to a reader on an empty stream, the slider leaves the
			// piece count unchanged.
			GameSettings.partLoaded = new BinaryReader(new MemoryStream());
			Run("slide Piece Count 0.9");
			Assert.Equal(total, GameSettings.pieceWidth * GameSettings.pieceHeight);
		}

		[Fact]
		public void TheStyleSlidersRebuildThePreview()
		{
			OpenMenu();
			var mesh = Find<MeshFilter>("Piece").mesh;
			Assert.Equal(2, mesh.subMeshCount);
			Assert.NotEmpty(mesh.GetTriangles(1));
			// Each slider value maps to a setting: Rotation 0.25 gives 0.3, Edge Material 1 gives
			// sideMat 2 (the gold edge material), and Tabs 0 gives tabStyle 0.
			Run("slide Rotation 0.25", "slide Edge Material 1", "slide Tabs 0");
			Assert.Equal(0.3f, GameSettings.rotation, 4);
			Assert.Equal(2, GameSettings.sideMat);
			Assert.Equal(0, GameSettings.tabStyle);
			Assert.Equal("Gold", Find<Renderer>("Piece").materials[1].name);
			// The preview has turned by more than one degree away from identity.
			Assert.True(Quaternion.Angle(Quaternion.identity, Find<Transform>("Preview").localRotation) > 1);
			Run("slide Displacement 0.5");
			// Displacement 0.5 on the slider gives 0.1.
			Assert.Equal(0.1f, GameSettings.displacement, 4);

			// With the 3d pref at 0, a rebuild leaves the edge sub-mesh, index 1, with no
			// triangles.
			PlayerPrefs.SetInt("3d", 0);
			Run("slide Rotation 0.5");
			Assert.Empty(Find<MeshFilter>("Piece").mesh.GetTriangles(1));
			NoErrors();
		}

		[Fact]
		public void AdEventsSetFlagsAndRewardsAddCoins()
		{
			OpenMenu();
			var ads = Find<AdLogic>("Features");
			// All three reward flags start true, and each event below clears one: unavailable,
			// dismissed and failed.
			Assert.True(AdLogic.SuccessRewardAvailable && AdLogic.HelperRewardAvailable && AdLogic.NeutralRewardAvailable);
			ads.adsorbOnSuccessRewardedAdUnavailable(null);
			ads.adsorbOnHelperRewardedAdDismissed(null);
			ads.adsorbOnNeutralRewardedAdFailed(null);
			Assert.False(AdLogic.SuccessRewardAvailable || AdLogic.HelperRewardAvailable || AdLogic.NeutralRewardAvailable);
			// Granted currency adds its 500. A neutral reward of 0 adds nothing, so the total is
			// 500.
			ads.adsorbOnVirtualCurrencyGranted(500);
			GameSettings.neutralOfferReward = 0;
			ads.adsorbOnNeutralRewardGranted(null);
			Assert.Equal(500, PlayerPrefs.GetInt("coins"));

			// A second AdLogic is removed, and only one set of handlers grants.
			JigsawHost.Levels.Add<AdLogic>("Second Ads");
			Engine.Frame();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AdLogic>());
			GameSettings.helperOfferReward = 10;
			// While the helper flag is false, Get Coins pays nothing. Once the ready event sets
			// it, one click pays the 10 exactly once, 500 → 510, so only one set of handlers is
			// listening.
			Run("click Get Coins Button");
			Assert.Equal(500, PlayerPrefs.GetInt("coins"));
			ads.adsorbOnHelperRewardedAdReady(null);
			Run("click Get Coins Button");
			Assert.Equal(510, PlayerPrefs.GetInt("coins"));

			var success = JigsawHost.Levels.Add<SuccessOffer>("Success");
			success.reward = 3;
			// A success offer's reward of 3 is paid on accept: 510 + 3 = 513.
			success.CheckOffer();
			success.AcceptOffer();
			Assert.Equal(513, PlayerPrefs.GetInt("coins"));
		}

		[Fact]
		public void OffersWalkTheWaterfallAndPay()
		{
			OpenMenu();
			var offer = Find<AdOpportunity>("Coin Offer");
			offer.CheckOffer();
			Engine.Frame();
			Assert.True(Shown("Coin Offer Panel"));
			Run("click Watch");
			// Accepting the offer the check opened pays 50000 coins.
			Assert.Equal(50000, PlayerPrefs.GetInt("coins"));

			// A declined helper cascades to the neutral offer, which pays its own reward.
			var helper = Find<HelperOffer>("Coin Offer");
			helper.cascadeOnDecline = true;
			offer.CheckOffer();
			// Declining the helper with cascadeOnDecline set logs the neutral offer as available.
			// Accepting then pays the neutral reward of 7: 50000 + 7.
			offer.DeclineCurrentOffer();
			Assert.Contains("Available: neutral", Log);
			Find<NeutralOffer>("Coin Offer").reward = 7;
			offer.AcceptCurrentOffer();
			Assert.Equal(50007, PlayerPrefs.GetInt("coins"));

			// With helper and neutral both unavailable, the check falls through to the achievement
			// offer, whose accept logs offer_wall.
			AdLogic.HelperRewardAvailable = AdLogic.NeutralRewardAvailable = false;
			offer.CheckOffer();
			Assert.Contains("Available: achievement", Log);
			offer.AcceptCurrentOffer();
			Assert.Contains("achievement offer_wall", Log);

			// The two Free Coins clicks together add 100000: 50007 → 150007.
			Run("click Free Coins Button", "click Free Coins Button");
			Assert.Equal(150007, PlayerPrefs.GetInt("coins"));
			Run("click Offer Wall Button", "click Email Button");
			// Split gives one more piece than there are matches, so 2 means the text appears twice
			// in the log, including the one from the accept above.
			Assert.Equal(2, Log.Split("achievement offer_wall").Length - 1);
			Assert.Contains("newsletter", Log);
		}

		[Fact]
		public void TheFrequencyGateLowersTheOddsAfterTooManyDeclines()
		{
			OpenMenu();
			var offer = Find<AchievementOffer>("Coin Offer");
			offer.enableFrequencyGate = true;
			offer.declineThreshold = 2;
			offer.reducedFrequency = 0;
			// The checks run at decline counts 0, 1 and 2, none above the threshold of 2, so none
			// is gated. The third decline brings the stored count to 3.
			for (var i = 0; i < 3; i++)
			{
				offer.CheckOffer();
				offer.DeclineOffer();
			}
			Assert.DoesNotContain("frequency_gate", Log);
			Assert.Equal(3, PlayerPrefs.GetInt("achievementdeclines"));
			// With 3 declines, past the threshold, the next check is refused. reducedFrequency 0
			// leaves no chance of the offer.
			offer.CheckOffer();
			Assert.Contains("Not available: achievement, frequency_gate", Log);
		}

		/// <summary>
		/// Writes a header of a magic number and a version, then GameSettings.Save's body for a 3 ×
		/// 2 puzzle of picture 2 with seed 42, then an Int32 zero. The seed is reset afterwards, so
		/// reading 42 back proves a load took place. magic and version can be overridden to make
		/// files the loader must refuse.
		/// </summary>
		static string WriteSave(string saves, string name, uint magic = 0x75256533, int version = 2)
		{
			var file = Path.Combine(saves, name);
			using (var w = new BinaryWriter(File.Create(file)))
			{
				w.Write(magic);
				w.Write(version);
				GameSettings.jigsawSeed = 42;
				GameSettings.selectedID = 2;
				GameSettings.liveDefinition = "";
				GameSettings.pieceWidth = 3;
				GameSettings.pieceHeight = 2;
				GameSettings.Save(w, version);
				w.Write(0);
			}
			GameSettings.jigsawSeed = 0;
			return file;
		}

		[Fact]
		public void TheLoadMenuListsOpensAndDeletesSaves()
		{
			var file = WriteSave(saves, "save-14-03-05-10-20-30-2-6.ljs");
			// An empty .ljs file is left off the list and logs "Invalid save file!".
			File.WriteAllText(Path.Combine(saves, "notes.ljs"), "");
			OpenMenu();
			var list = Find<UITable>("List").GetComponentsInChildren<ControlLoadGamePanel>();
			Assert.Single(list);
			// The label takes the piece count 6 and the date 05 Mar 10:20 from the file name.
			Assert.Equal("6 pieces\n05 Mar 10:20", list[0].Label.text);
			Assert.Equal(128, list[0].ImageTexture.mainTexture.width);
			Assert.Contains("Invalid save file!", Log);

			Press(list[0], "Delete");
			Engine.Frames(30);
			Assert.True(Shown("Delete?"));
			// Confirming the delete removes the file and its panel.
			Run("click Yes");
			Assert.False(File.Exists(file));
			Assert.Empty(Find<UITable>("List").GetComponentsInChildren<ControlLoadGamePanel>());

			file = WriteSave(saves, "save-14-03-05-10-20-30-2-6.ljs");
			// Populate rebuilds the list after the file is written again. Open then loads seed 42
			// and 3 × 2 = 6 pieces.
			Find<LoadMenuPopulator>("Saved Games").Populate();
			Engine.Frame();
			Press(Find<UITable>("List").GetComponentsInChildren<ControlLoadGamePanel>()[0], "Open");
			Engine.Frames(2);
			Assert.Equal(42u, GameSettings.jigsawSeed);
			Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<JigsawPieceGO>().Length);
		}

		[Fact]
		public void ContinueIsHiddenWithoutAutosaveAndRefusesBadFiles()
		{
			OpenMenu();
			// With no autosave the Continue object is not active.
			Assert.True(GameObject.Find("Continue") == null);

			// A wrong magic number gives "Invalid save file". A version of 3 is refused as too
			// high, while the version-2 files elsewhere load.
			WriteSave(saves, "autosave.ljs", 0x12345678);
			OpenMenu();
			Run("click Continue Button");
			Assert.Contains("Invalid save file", Engine.Errors);
			WriteSave(saves, "autosave.ljs", version: 3);
			OpenMenu();
			Run("click Continue Button");
			Assert.Contains("Save version too high!", Engine.Errors);
			Engine.Frames(2);
			// After a refusal the menu stays in place.
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuSceneLogic>());

			// A game started after a refusal writes its autosave.
			Run("click Play");
			Engine.Frames(40);
			Press(Panels()[0], "Select");
			Run("click Start");
			Engine.Frames(60);
			Find<JigsawPieceCreator>("Puzzle").Save();
			// After the 4-byte magic, bytes 4 to 7 hold the version, so reading them as an Int32
			// shows the new autosave was written as version 2.
			Assert.Equal(2, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(saves, "autosave.ljs")), 4));
		}

		[Fact]
		public void QuitEndsTheProgramAndKeepsThePrefs()
		{
			OpenMenu(77);
			Run("click Quit");
			Assert.True(Engine.QuitRequested);
			// Quitting sets QuitRequested and writes PlayerPrefs to PlayerPrefs.txt in the save
			// folder, where coins=77 appears.
			Assert.Contains("coins=77", File.ReadAllText(Path.Combine(saves, "PlayerPrefs.txt")));
		}
	}
}
