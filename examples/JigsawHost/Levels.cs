// The engine host's part: builds each level as its scene did, one line an object where possible,
// and holds no game logic of its own. See shared/SCENES.md.
using UnityEngine;

namespace JigsawHost
{
	/// <summary>
	/// Builds each level's scene in code and registers the three builders in the engine's level
	/// slots. Every builder starts with Common, which adds the camera and the shared features
	/// object. It then creates objects with Make and Add and wires their fields to one another.
	/// Button presses are lists of EventDelegates that name a method on a target object. Objects
	/// made under the inactive Templates holder serve as prefabs for grids and lists. The widget
	/// menu and the puzzle use NGUI buttons, while the 3D menu uses box colliders carrying its own
	/// button components.
	/// </summary>
	public static class Levels
	{
		/// <summary>
		/// Program calls this before Engine.LoadLevel, which gets the number from --level (default
		/// 0), so each slot index here is the number a user passes.
		/// </summary>
		public static void Register()
		{
			Engine.Levels[0] = WidgetMenu;
			Engine.Levels[1] = Puzzle;
			Engine.Levels[2] = Menu3D;
		}

		/// <summary>
		/// The parent must be a GameObject or a Component, since any other Object fails the cast.
		/// Position is set after parenting, so x, y and z are local to the parent, or world
		/// coordinates when there is none; for example Make("Tile 3", transition, 1, 1) ends at
		/// world (1, 1, -5).
		/// </summary>
		public static GameObject Make(string name, Object parent = null, float x = 0, float y = 0, float z = 0)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent is GameObject owner ? owner.transform : ((Component)parent).transform;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		/// <summary>
		/// Each call makes a new object for a single component, so every component built this way
		/// sits on its own object.
		/// </summary>
		public static T Add<T>(string name, Object parent = null, float x = 0, float y = 0, float z = 0) where T : Component, new()
		{
			return Make(name, parent, x, y, z).AddComponent<T>();
		}

		/// <summary>
		/// The method is given by name as a string, so renaming a method on the target is not
		/// caught when this compiles.
		/// </summary>
		static EventDelegate Call(MonoBehaviour target, string method)
		{
			return new EventDelegate(target, method);
		}

		/// <summary>
		/// The delegates are appended in the order given; for example, "Collect" runs TryGrant
		/// before Toggle, and Program.Click executes them in that order.
		/// </summary>
		static UIButton Button(string name, Object parent, params EventDelegate[] onClick)
		{
			var button = Add<UIButton>(name, parent);
			button.onClick.AddRange(onClick);
			return button;
		}

		/// <summary>
		/// The layer defaults to 0; the puzzle puts the tray on layer 10 and the board on layer 8.
		/// </summary>
		static BoxCollider Box(string name, Object parent, float x, float y, float z, Vector3 size, int layer = 0)
		{
			var box = Add<BoxCollider>(name, parent, x, y, z);
			box.size = size;
			box.gameObject.layer = layer;
			return box;
		}

		/// <summary>An inactive holder, so that the templates under it are active copies when instantiated.</summary>
		static Transform Templates()
		{
			// Because the holder is inactive, Program.Named, which searches with
			// FindObjectsOfType, does not find templates.
			var holder = Make("Templates");
			holder.SetActive(false);
			return holder.transform;
		}

		/// <summary>
		/// Each call makes three new materials (Wood, Card, Gold), so no two pieces share material
		/// instances.
		/// </summary>
		static Material[] SideMaterials()
		{
			return new[] { new Material { name = "Wood" }, new Material { name = "Card" }, new Material { name = "Gold" } };
		}

		/// <summary>
		/// Tagging the camera MainCamera lets Camera.main find it, and Puzzle relies on that when
		/// it adds CameraMovement.
		/// </summary>
		static void Common(string sceneName)
		{
			var camera = Add<Camera>("Main Camera", null, 0, 0, -10);
			camera.tag = "MainCamera";
			var features = Make("Features");
			var gameFeatures = features.AddComponent<GameFeatures>();
			gameFeatures.ContactForm = true;
			gameFeatures.ShowTransitions = true;
			features.AddComponent<GoogleAnalytics>();
			features.AddComponent<AdLogic>();
			// SceneName carries each level's own name, such as "main_menu" or "in_game".
			features.AddComponent<SceneEnter>().SceneName = sceneName;
		}

		static UISlider Slider(string name, Object parent, float value)
		{
			var slider = Add<UISlider>(name, parent);
			slider.value = value;
			return slider;
		}

		/// <summary>Level 0, the widget menu.</summary>
		public static void WidgetMenu()
		{
			Common("main_menu");
			var templates = Templates();
			// The music source is found by its "Music" tag rather than through a field.
			Make("Music").AddComponent<AudioSource>().tag = "Music";

			var menu = Make("Menu");
			var logic = menu.AddComponent<MenuSceneLogic>();
			var granter = menu.AddComponent<DailyRewardGranter>();
			var loader = menu.AddComponent<JigsawLoader>();
			// Each setting field takes an array, and here each array holds one toggle.
			logic.Music = new[] { Add<UIToggle>("Music Toggle", menu.transform) };
			logic.SoundEffects = new[] { Add<UIToggle>("Sound Toggle", menu.transform) };
			logic.RaisedPieces = new[] { Add<UIToggle>("3D Toggle", menu.transform) };
			logic.PieceTilting = new[] { Add<UIToggle>("Tilt Toggle", menu.transform) };

			var background = Add<UITexture>("Background");
			background.gameObject.AddComponent<LoadMenuBackground>().texture = background;
			var coins = Add<UILabel>("Coins");
			coins.text = "0";
			coins.gameObject.AddComponent<CoinLabel>();

			logic.DailyReward = Add<TweenPosition>("Daily Reward");
			Button("Collect", logic.DailyReward, Call(granter, "TryGrant"), Call(logic.DailyReward, "Toggle"));

			// The picture grid, its setup panel and the unlock prompt.
			var pictures = Add<TweenPosition>("Pictures");
			var grid = Add<ControlImageSelector>("Grid", pictures);
			// JigsawLoader calls SetupPanels on this grid once it has read the picture list.
			loader.ImageSelector = grid;
			grid.Table = grid.gameObject.AddComponent<UITable>();
			grid.SelectorMenu = pictures;
			var panel = Add<ControlImageSelectorPanel>("Picture", templates);
			panel.ImageTexture = Add<UITexture>("Thumb", panel);
			panel.UnlockLabel = Add<UILabel>("Price", panel);
			panel.Star1 = Add<UISprite>("Star 1", panel);
			panel.Star2 = Add<UISprite>("Star 2", panel);
			panel.Star3 = Add<UISprite>("Star 3", panel);
			// All three stars start hidden, while their backgrounds stay visible.
			foreach (var star in new[] { panel.Star1, panel.Star2, panel.Star3 }) star.gameObject.SetActive(false);
			panel.StarBackgrounds = new[] { Make("Star Back 1", panel), Make("Star Back 2", panel), Make("Star Back 3", panel) };
			Button("Select", panel, Call(panel, "Select"));
			grid.ImageSelectorPanelPrefab = panel.gameObject;

			var setup = Add<TweenPosition>("Setup");
			grid.SetupMenu = setup;
			var count = Add<PieceCountSelector>("Piece Count", setup);
			count.PieceCountLabel = Add<UILabel>("Piece Count Label", count);
			count.Star1 = Add<UIWidget>("Count Star 1", count);
			count.Star2 = Add<UIWidget>("Count Star 2", count);
			count.Star3 = Add<UIWidget>("Count Star 3", count);
			count.Slider = count.gameObject.AddComponent<UISlider>();
			// The count slider starts at 0.3, and each change calls OnSliderChanged.
			count.Slider.value = 0.3f;
			count.Slider.onChange.Add(Call(count, "OnSliderChanged"));
			var edgeStyle = Make("Edge Style", setup);
			logic.EdgeStyleSlider = edgeStyle;
			var preview = Add<PiecePreviewFlipOnSlide>("Preview", setup);
			preview.targetRotation = new Vector3(0, 180, 0);
			var piece = Add<Preview3dPieceCreator>("Piece", preview);
			piece.gameObject.AddComponent<MeshFilter>();
			logic.PiecePreview = piece.gameObject.AddComponent<MeshRenderer>();
			piece.sideMats = SideMaterials();
			// The chained assignment gives the rotation slider both to the preview flip and to the
			// piece builder.
			piece.rotationSlider = preview.slider = Slider("Rotation", edgeStyle, 0.6003258f);
			piece.displacementSlider = Slider("Displacement", edgeStyle, 0.583344f);
			piece.tabsSlider = Slider("Tabs", edgeStyle, 1f);
			piece.sideMatSlider = Slider("Edge Material", edgeStyle, 0.5f);
			Button("Start", setup, Call(logic, "StartGame"));

			var unlock = Add<TweenPosition>("Unlock");
			grid.UnlockMenu = unlock;
			grid.UnlockCoinsLabel = Add<UILabel>("Unlock Cost", unlock);
			// Unlocking runs DoUnlock first and then hides the prompt.
			Button("Unlock Button", unlock, Call(grid, "DoUnlock"), Call(unlock, "Toggle"));

			Button("Play", null, Call(pictures, "Toggle"));
			var resume = Add<LoadLatestAutosaveButton>("Continue");
			Button("Continue Button", resume, Call(resume, "Load"));

			// The saved games, each a panel, and the delete prompt.
			var saved = Add<TweenPosition>("Saved Games");
			// The populator fills the "List" table with copies of the saved-game template and
			// keeps the delete prompt for confirmation.
			var populator = saved.gameObject.AddComponent<LoadMenuPopulator>();
			populator.Table = Add<UITable>("List", saved);
			populator.PanelParent = populator.Table.gameObject;
			var savedPanel = Add<ControlLoadGamePanel>("Saved Game", templates);
			savedPanel.ImageTexture = Add<UITexture>("Saved Thumb", savedPanel);
			savedPanel.Label = Add<UILabel>("Saved Label", savedPanel);
			Button("Open", savedPanel, Call(savedPanel, "Select"));
			Button("Delete", savedPanel, Call(savedPanel, "Delete"));
			populator.PanelPrefab = savedPanel.gameObject;
			populator.DeletePrompt = Add<TweenPosition>("Delete?");
			Button("Yes", populator.DeletePrompt, Call(populator, "ConfirmDelete"));
			Button("Load", null, Call(saved, "Toggle"));

			// The coin offer: a waterfall of a helper, a neutral and an achievement offer.
			var coinOffer = Add<AdOpportunity>("Coin Offer");
			coinOffer.opportunityName = "coins";
			var offerPanel = Add<TweenPosition>("Coin Offer Panel");
			var helper = coinOffer.gameObject.AddComponent<HelperOffer>();
			helper.offerUniqueName = "helper";
			helper.reward = 50000;
			var neutral = coinOffer.gameObject.AddComponent<NeutralOffer>();
			neutral.offerUniqueName = "neutral";
			var achievement = coinOffer.gameObject.AddComponent<AchievementOffer>();
			achievement.offerUniqueName = "achievement";
			coinOffer.waterfall = new AdOffer[] { helper, neutral, achievement };
			// Each offer gets its own one-element array, and when any offer becomes available it
			// shows the offer panel.
			foreach (var offer in coinOffer.waterfall) offer.onOfferAvailable = new[] { Call(offerPanel, "Toggle") };
			// Both answers first hide the panel, then accept or decline whichever offer is
			// current.
			Button("Watch", offerPanel, Call(offerPanel, "Toggle"), Call(coinOffer, "AcceptCurrentOffer"));
			Button("No Thanks", offerPanel, Call(offerPanel, "Toggle"), Call(coinOffer, "DeclineCurrentOffer"));
			// The picture grid starts the coin offer by calling CheckOffer.
			grid.onCoinOfferInvoke = Call(coinOffer, "CheckOffer");

			var getCoins = Add<GetCoinsButton>("Get Coins");
			Button("Get Coins Button", getCoins, Call(getCoins, "ShowMoreCoins"));
			var email = Add<EmailButton>("Email");
			Button("Email Button", email, Call(email, "OpenEmail"));
			var freeCoins = Add<ActionOffer>("Free Coins");
			freeCoins.offerUniqueName = "free_coins";
			// The free-coins offer accepts itself as soon as it becomes available, and the button
			// only checks for it.
			freeCoins.autoAcceptOnAvailable = true;
			Button("Free Coins Button", freeCoins, Call(freeCoins, "CheckOffer"));
			var offerWall = Add<Bee7Offer>("Offer Wall");
			Button("Offer Wall Button", offerWall, Call(offerWall, "CheckOffer"));
			Button("Quit", null, Call(logic, "Quit"));
		}

		/// <summary>Level 1, the puzzle.</summary>
		public static void Puzzle()
		{
			Common("in_game");
			var templates = Templates();
			// Camera.main finds the camera that Common tagged; FindObjectOfType is the fallback if
			// none is tagged.
			var mainCamera = Camera.main ?? Object.FindObjectOfType<Camera>();
			var cameraMovement = mainCamera.gameObject.AddComponent<CameraMovement>();

			// The tray: a strip along the bottom of a second camera's view, far from the board.
			var guiCamera = Add<Camera>("GUI Camera", null, 0, -100, -10);
			// The tray strip is 15.4 units wide, spanning x from -7.7 to 7.7, at 4.77 units below
			// the GUI camera's centre.
			Box("Tray", null, 0, -104.77f, 0, new Vector3(15.4f, 2f, 0.1f), 10);
			// The tray pulls its slide back to -2, so its left end sits 2 units inside the view.
			var tray = Add<PieceTray>("Piece Tray", null, -5.7f, -104.77f, 0);
			tray.guiCamera = guiCamera;
			tray.addArrow = Make("Add Arrow", tray);

			// The board is 200 by 200 units at z 0.05, just behind dropped pieces, which
			// JigsawPieceGO.Drop sets to z 0.
			Box("Board", null, 0, 0, 0.05f, new Vector3(200, 200, 0.01f), 8);
			var frame = Add<FrameScale>("Frame");

			// The live camera and its quad sit at y 50, away from the board at the origin.
			var liveCamera = Add<Camera>("Live Camera", null, 0, 50, -10);
			Make("LiveRain", liveCamera);
			Make("LiveSnow", liveCamera);
			var liveQuad = Add<MeshRenderer>("Live Quad", null, 0, 50, 0);

			var banner = Add<InGameCoinUI>("Coin Banner", null, 0, 4, -1);
			Add<TextMesh>("Coin Text", banner);

			var winMenu = Make("Win Menu");
			// The three stars start hidden, and the win menu is switched off only after all of its
			// children are built.
			var stars = new StarShow[3];
			for (var i = 0; i < 3; i++)
			{
				stars[i] = Add<StarShow>("Star " + (i + 1), winMenu);
				stars[i].gameObject.SetActive(false);
			}
			var multiplier = Add<MultiplierOffer>("Multiplier", winMenu);
			multiplier.gameObject.AddComponent<TweenPosition>();
			multiplier.ScoreLabel = Add<UILabel>("Score", multiplier);
			multiplier.AcceptLabel = Add<UILabel>("Accept", multiplier);
			multiplier.DeclineLabel = Add<UILabel>("Decline", multiplier);
			winMenu.SetActive(false);

			var successOffer = Add<AdOpportunity>("Success Offer");
			successOffer.opportunityName = "success";
			var levelMultiplier = successOffer.gameObject.AddComponent<SuccessLevelMultiplierOffer>();
			levelMultiplier.offerUniqueName = "level_multiplier";
			// When the level multiplier is available, the multiplier panel runs its own
			// CheckOffer.
			levelMultiplier.onOfferAvailable = new[] { Call(multiplier, "CheckOffer") };
			var success = successOffer.gameObject.AddComponent<SuccessOffer>();
			success.offerUniqueName = "success";
			// The waterfall is ordered level multiplier, then success.
			successOffer.waterfall = new AdOffer[] { levelMultiplier, success };
			Button("Collect 10x", multiplier, Call(successOffer, "AcceptCurrentOffer"));

			var creator = Add<JigsawPieceCreator>("Puzzle");
			creator.materials = new[] { new Material { name = "Picture" } };
			creator.sideMats = SideMaterials();
			creator.Stars = stars;
			creator.WinMenu = winMenu.transform;
			creator.Opportunity = successOffer;
			creator.ConnectSound = Add<AudioSource>("Connect Sound");
			creator.ConnectSound.clip = new AudioClip { name = "connect" };
			creator.SnapEffect = Make("Snap Effect", templates).transform;
			creator.GUICamera = guiCamera;
			creator.pieceTray = tray;
			creator.cameraMovement = cameraMovement;
			creator.Frame = frame;
			creator.LiveCamera = liveCamera;
			creator.LiveQuad = liveQuad;
			// The live texture is 512 by 512 with a 16-bit depth buffer.
			creator.LiveTexture = new RenderTexture(512, 512, 16);

			Button("Menu Button", null, Call(creator, "onTransitionComplete"));
			var transition = Make("Transition", null, 0, 0, -5);
			// The four tiles form a 2 by 2 grid: with i % 2 and i / 2, tile 0 is at (0, 0), 1 at
			// (1, 0), 2 at (0, 1) and 3 at (1, 1).
			for (var i = 0; i < 4; i++) Make("Tile " + i, transition, i % 2, i / 2);
			transition.AddComponent<TransitionAnim>();
		}

		/// <summary>Level 2, the 3D menu.</summary>
		public static void Menu3D()
		{
			Common("main_menu_3d");
			var templates = Templates();
			// The camera found here is the one Common just added, and later it becomes each knob's
			// camera and the backdrop's follow target.
			var mainCamera = Object.FindObjectOfType<Camera>();

			var logic = Add<SingleMenuLogic>("Menus");
			logic.PlayMenu = Make("Play Menu", null, 0, 0).transform;
			// The image wall sits 3 units up, and the title moves from y 4 to its inactive place
			// at y 8.
			logic.SelectImage = Make("Select Image", null, 0, 3).transform;
			logic.GameSettingsSlate = Make("Settings", null, 0, 0).transform;
			logic.PieceStyle = Make("Piece Style", null, 0, 0).transform;
			logic.GameTitle = Make("Title", null, 0, 4).transform;
			logic.GameTitleInactivePos = new Vector3(0, 8, 0);

			// A chosen picture leads on to the piece style menu.
			var selector = logic.SelectImage.gameObject.AddComponent<SceneSelector>();
			selector.menuLogic = logic;
			selector.nextMenu = logic.PieceStyle;
			selector.BackgroundRoot = Make("Thumb Background", logic.SelectImage).transform;
			var thumb = Make("Thumb", templates);
			thumb.AddComponent<MeshRenderer>();
			thumb.AddComponent<BoxCollider>();
			thumb.AddComponent<SelectorThumb>();
			selector.QuadPrefab = thumb.transform;
			// The loader calls SetupThumbs on this selector once the picture list is read.
			Add<JigsawLoader>("Loader").SceneSelector = selector;

			// Every play-menu button uses a 1.5 by 0.5 by 0.1 box, the same size MenuButton uses.
			var size = new Vector3(1.5f, 0.5f, 0.1f);
			MenuButton("Choose", logic.PlayMenu, 0, 1, logic, logic.SelectImage);
			var resume = Box("Continue", logic.PlayMenu, 0, 0, 0, size).gameObject.AddComponent<LoadGameButton>();
			resume.MenuLogic = logic;
			logic.LoadCallback = resume;
			// The slide-in button moves the banner from (8, 3) to (3, 3).
			var slideIn = Box("Slide In", logic.PlayMenu, 0, -1, 0, size).gameObject.AddComponent<Tweener>();
			slideIn.ObjectToMove = Make("Banner", null, 8, 3).transform;
			slideIn.FinalPosition = new Vector3(3, 3, 0);
			Box("Edges", logic.PlayMenu, 0, -2, 0, size).gameObject.AddComponent<ToggleButton>().GlobalBool = "edges";
			var titleA = Box("Title A", logic.PlayMenu, -2, -2, 0, size).gameObject.AddComponent<StringSettingSetter>();
			titleA.GlobalString = "title";
			titleA.OnClickValue = "A";
			var titleText = Add<TextMesh>("Title Text", logic.PlayMenu, 2, -2);
			titleText.gameObject.AddComponent<TextSetter>().GlobalString = "title";
			// "Back" sits on the piece style menu and returns to the play menu.
			MenuButton("Back", logic.PieceStyle, -3, 2, logic, logic.PlayMenu);

			// The style piece and its four knobs, each on a track, over a stage that catches drags.
			var container = Make("Style Render", logic.PieceStyle, 2, 0);
			logic.PieceStyleRenderContainer = container;
			var piece = Add<SinglePieceCreator>("Style Piece", container);
			piece.gameObject.AddComponent<MeshFilter>();
			piece.gameObject.AddComponent<MeshRenderer>();
			piece.sideMats = SideMaterials();
			logic.PieceCreator = piece;
			// The stage is a 40 by 40 box half a unit behind the knobs, and it starts inactive.
			var stage = Box("Stage", logic.PieceStyle, 0, 0, 0.5f, new Vector3(40, 40, 0.1f)).gameObject;
			stage.SetActive(false);
			// The knobs stand at y 1, 0, -1 and -2, with value ranges 0 to 1.2, 0 to 0.2, 0 to 6
			// and 0 to 1.
			piece.rotationSlider = Knob("Rotation", logic.PieceStyle, 1, 0, 1.2f, 0.6003258f, mainCamera, stage);
			piece.displacementSlider = Knob("Displacement", logic.PieceStyle, 0, 0, 0.2f, 0.583344f, mainCamera, stage);
			piece.tabsSlider = Knob("Tabs", logic.PieceStyle, -1, 0, 6, 1f, mainCamera, stage);
			piece.sideMatSlider = Knob("Edge Material", logic.PieceStyle, -2, 0, 1, 0.5f, mainCamera, stage);

			var wave = Add<WaveMove>("Cloud", null, 0, 5, 5);
			wave.speedX = 1;
			wave.xAmount = 0.5f;
			var follow = Add<LocalFollowTransform>("Backdrop", null, 0, 0, 10);
			follow.GlobalTarget = mainCamera.transform;
			follow.Multiplier = 0.1f;
		}

		static void MenuButton(string name, Transform menu, float x, float y, SingleMenuLogic logic, Transform target)
		{
			// The collider is the button's hit area, and SetCurrentMenuButton names the menu it
			// switches to.
			var button = Box(name, menu, x, y, 0, new Vector3(1.5f, 0.5f, 0.1f)).gameObject.AddComponent<SetCurrentMenuButton>();
			button.logic = logic;
			button.targetMenu = target;
		}

		static SliderButton Knob(string name, Transform menu, float y, float min, float max, float percent, Camera camera, GameObject stage)
		{
			var track = Box(name + " Track", menu, -2, y, 0, new Vector3(2.2f, 0.3f, 0.1f));
			// The knob's local x maps a percent of 0..1 onto the track's -1..1; for example,
			// 0.6003258 gives about 0.2007, and Tabs at 1 gives 1, the right end. The knob sits
			// 0.05 units in front of its track.
			var knob = Box(name + " Knob", track, -1 + 2 * percent, 0, -0.05f, new Vector3(0.3f, 0.3f, 0.1f)).gameObject.AddComponent<SliderButton>();
			track.gameObject.AddComponent<SliderTrack>().button = knob;
			// minX and maxX match the track's local span, while min and max are the value range
			// the knob reports.
			knob.minX = -1;
			knob.maxX = 1;
			knob.min = min;
			knob.max = max;
			knob.cam = camera;
			knob.stageCollider = stage;
			return knob;
		}
	}
}
