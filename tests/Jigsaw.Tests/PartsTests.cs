/*
 * Tests single parts built straight into an empty scene with Levels.Add and Levels.Make. These
 * include the image carousel, pack files and the byte encryption helpers, SimpleYaml and the live
 * previewer. Transitions, tweens, per-frame components, Bézier curves and two polygon
 * triangulators are covered too. MainCamera, Texts and Card build the shared pieces, and the
 * engine then runs frames before the checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JigsawHost;
using TinyTween;
using UnityEngine;
using Xunit;

namespace Jigsaw.Tests
{
	public class PartsTests : GameTest
	{
		static Camera MainCamera()
		{
			// The MainCamera tag lets Camera.main, used by Screen, find this camera at (0, 0,
			// −10).
			var camera = Levels.Add<Camera>("Main Camera", null, 0, 0, -10);
			camera.tag = "MainCamera";
			return camera;
		}

		static TextMesh[] Texts(string name, GameObject parent)
		{
			var text = Levels.Add<TextMesh>(name, parent);
			// The MeshRenderer gives the text a renderer whose colour and enabled state the
			// carousel test reads.
			text.gameObject.AddComponent<MeshRenderer>();
			return new[] { text };
		}

		/// <summary>A card template as the carousel's prefab, under an inactive holder.</summary>
		static SelectorQuad Card()
		{
			var holder = Levels.Make("Templates");
			// With its holder inactive, the template card is not active in the scene; only the
			// copies it stands for are.
			holder.SetActive(false);
			var card = Levels.Make("Card", holder);
			card.AddComponent<MeshRenderer>();
			card.AddComponent<BoxCollider>();
			var quad = card.AddComponent<SelectorQuad>();
			quad.title = Texts("Title", card);
			quad.subtitle = Texts("Subtitle", card);
			return quad;
		}

		[Fact]
		public void TheCarouselSelectsByClickAndScrollWithinItsEnds()
		{
			MainCamera();
			var selector = Levels.Add<ImageSelector>("Carousel");
			selector.QuadPrefab = Card().transform;
			selector.ArrowLeft = Levels.Add<MeshRenderer>("Left");
			selector.ArrowRight = Levels.Add<MeshRenderer>("Right");
			selector.ArrowEnabled = new Material();
			selector.ArrowDisabled = new Material();
			selector.ImageCounter = Texts("Counter", selector.gameObject);
			var thumb = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "thumbs/0.jpg"));
			// Three copies of one thumb give three cards.
			selector.setThumbs(new[] { thumb, thumb, thumb });
			Engine.Frames(60);
			Assert.Equal("Image #1 of 3", selector.ImageCounter[0].text);
			// At the first card the left arrow uses the disabled material.
			Assert.Same(selector.ArrowDisabled, selector.ArrowLeft.sharedMaterial);
			var cards = selector.GetComponentsInChildren<SelectorQuad>();
			Assert.Equal(3, cards.Length);
			Assert.Equal(1f, cards[0].title[0].renderer.material.color.a);

			// A click is the button held for one frame and then released. Twenty frames let the
			// carousel settle on card 1.
			Input.mousePosition = Screen(cards[1].collider.bounds.center);
			Input.SetMouseButton(0, true);
			Engine.Frame();
			Input.SetMouseButton(0, false);
			Engine.Frames(20);
			Assert.Equal("Image #2 of 3", selector.ImageCounter[0].text);
			Assert.Same(selector.ArrowEnabled, selector.ArrowLeft.sharedMaterial);
			Assert.Same(selector.ArrowEnabled, selector.ArrowRight.sharedMaterial);
			// The card left behind fades its title to alpha 0 and turns its renderer off, while
			// the new card's subtitle is fully opaque.
			Assert.Equal(0f, cards[0].title[0].renderer.material.color.a);
			Assert.False(cards[0].title[0].renderer.enabled);
			Assert.Equal(1f, cards[1].subtitle[0].renderer.material.color.a);

			// Scrolling up from card 1 stops at the last card, 2, and disables the right arrow.
			// Scrolling down for four frames stops at 0 and no further.
			Input.SetAxis("ScrollRaw", 1);
			Engine.Frames(3);
			Assert.Equal(2, selector.currentSelector);
			Assert.Same(selector.ArrowDisabled, selector.ArrowRight.sharedMaterial);
			Input.SetAxis("ScrollRaw", -1);
			Engine.Frames(4);
			Assert.Equal(0, selector.currentSelector);
			Assert.Equal("Image #1 of 3", selector.ImageCounter[0].text);
		}

		[Fact]
		public void APackWrittenByTestCryptReadsBack()
		{
			var before = Directory.GetCurrentDirectory();
			// The current directory moves to the test folder, so the relative other.ljpack is
			// written there. finally restores it for later tests.
			Directory.SetCurrentDirectory(saves);
			try
			{
				var source = "C:\\dev\\unity\\Jigsaw2014\\Jigsaw\\Packs\\angels-among-us.source\\";
				var thumb = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "thumbs/1.jpg"));
				File.WriteAllText(source + "pack.yaml", "name: Angels\nimage_count: 12\n");
				File.WriteAllBytes(source + "pack.jpg", thumb);
				File.WriteAllBytes(source + "payload.zip", new byte[3000]);
				Levels.Add<TestCrypt>("Packer");
				// One frame lets TestCrypt run and build the pack from the source files, and the
				// pack reads back the same yaml and thumb bytes.
				Engine.Frame();

				var pack = new JigsawPackFile("C:\\dev\\unity\\Jigsaw2014\\Jigsaw\\Packs\\angels-among-us.ljpack");
				Assert.Equal("name: Angels\nimage_count: 12\n", pack.getYaml());
				Assert.Equal(thumb, pack.getThumbBytes());
				var card = Card();
				// Taking the card out of the inactive holder makes it active.
				card.transform.parent = null;
				card.SetPack(pack);
				Assert.Equal("Angels", card.title[0].text);
				// The subtitle comes from image_count in the yaml: 12 gives "12 Images".
				Assert.Equal("12 Images", card.subtitle[0].text);
				Assert.Equal(96, card.renderer.material.mainTexture.width);

				File.WriteAllBytes("other.ljpack", new byte[16]);
				// A 16-byte file that is not a pack throws InvalidDataException when opened.
				Assert.Throws<InvalidDataException>(() => new JigsawPackFile("other.ljpack"));
			}
			finally
			{
				Directory.SetCurrentDirectory(before);
			}
		}

		[Fact]
		public void NestedYamlKeysJoinOutermostFirst()
		{
			// Nested keys join with dots, outermost first. Dedenting returns to the outer level,
			// so author goes under meta, not meta.size. The comment line and the keys that only
			// hold children make no entries, which leaves five: name, meta.size.width,
			// meta.author, license.name and last.
			var yaml = new SimpleYaml("# pack\nname: Angels\nmeta:\n    size:\n        width: 10\n    author: Ann\nlicense:\n    name: B\nlast: 1\n");
			Assert.Equal("10", yaml.values["meta.size.width"]);
			Assert.Equal("Ann", yaml.values["meta.author"]);
			Assert.Equal("B", yaml.values["license.name"]);
			Assert.Equal("1", yaml.values["last"]);
			Assert.Equal(5, yaml.values.Count);
		}

		[Fact]
		public void EncryptionRoundTripsAnyLength()
		{
			// The lengths cover empty, one byte, exactly 16 and many blocks. Seeding Random with
			// the length makes each run the same. Even empty data encrypts to something other than
			// empty, and all four ways of decrypting give back the input.
			foreach (var length in new[] { 0, 1, 16, 5000 })
			{
				var data = new byte[length];
				new System.Random(length).NextBytes(data);
				var encrypted = data.basicEncrypt();
				Assert.NotEqual(data, encrypted);
				Assert.Equal(data, encrypted.basicDecrypt());
				Assert.Equal(data, new MemoryStream(encrypted).decryptToEnd());
				var read = new MemoryStream();
				new MemoryStream(encrypted).toDecryptionStream().CopyTo(read);
				Assert.Equal(data, read.ToArray());
			}
			// Five arbitrary bytes are not valid ciphertext, so decrypting them throws.
			Assert.Throws<CryptographicException>(() => new byte[5].basicDecrypt());
		}

		[Fact]
		public void TheLivePreviewerShowsAPictureAndOneEffect()
		{
			var camera = Levels.Add<Camera>("Live Camera");
			foreach (var name in new[] { "LiveRain", "LiveSnow", "Sky" }) Levels.Make(name, camera);
			var previewer = Levels.Add<WebPreviewer>("Previewer");
			previewer.LiveCamera = camera;
			previewer.LiveQuad = Levels.Add<MeshRenderer>("Live Quad");
			Engine.Frame();
			// Of the camera's three children, only two are reported as effects, joined by a comma.
			Assert.Equal("LiveRain,LiveSnow", previewer.getEffects());
			// Choosing one effect turns the other effect off and leaves Sky alone.
			previewer.SetLiveEffect("LiveSnow");
			Assert.True(GameObject.Find("LiveSnow") != null);
			Assert.True(GameObject.Find("LiveRain") == null);
			Assert.True(GameObject.Find("Sky") != null);

			// The camera is turned off first, to show that loading an image turns it back on.
			camera.gameObject.SetActive(false);
			previewer.SetWidth(1600);
			previewer.SetHeight(900);
			previewer.LoadImage("file://" + Path.Combine(Application.streamingAssetsPath, "images/0.jpg"));
			Engine.Frames(2);
			Assert.Equal(1024, previewer.LiveQuad.material.mainTexture.width);
			Assert.True(camera.gameObject.activeSelf);
			Assert.Equal(16f / 9f, camera.aspect, 4);
			// At 1600 × 900 the aspect is 16/9. The previewer is scaled to 10 × 16/9 ≈ 17.78 wide
			// and 10 high.
			Near(new Vector3(160f / 9f, 10, 10), previewer.transform.localScale);

			previewer.LiveCamera = Levels.Add<Camera>("Plain Camera");
			// A camera with no children reports no effects, an empty string.
			Assert.Equal("", previewer.getEffects());
		}

		[Fact]
		public void TransitionsRunInAndOutUnlessSwitchedOff()
		{
			Engine.LoadLevel(1);
			Engine.Frames(40);
			// After 40 frames the level's opening transition tiles are gone.
			Assert.True(GameObject.Find("Tile 0") == null);
			var called = false;
			Find<TransitionAnim>("Transition").TransitionOut(() => called = true);
			Engine.Frames(40);
			Assert.True(called);
			// TransitionOut calls its callback within 40 frames and leaves Tile 3 at (1, 1, 0).
			Near(new Vector3(1, 1, 0), Find<Transform>("Tile 3").localPosition);

			var row = Levels.Make("Row");
			// Seventeen cells, each at x = its index, make a longer row than the level's
			// transition.
			for (var i = 0; i < 17; i++) Levels.Make("Cell " + i, row, i);
			row.AddComponent<TransitionAnim>();
			Engine.Frames(60);
			// After 60 frames even the last cell, Cell 16, has been removed.
			Assert.True(GameObject.Find("Cell 16") == null);

			Engine.LoadLevel(1);
			// Switching transitions off before the first frame means no Transition object is ever
			// made.
			Find<GameFeatures>("Features").ShowTransitions = false;
			Engine.Frame();
			Assert.True(GameObject.Find("Transition") == null);
		}

		[Fact]
		public void TweenerAndTinyTweensEaseToTheirEnds()
		{
			Engine.LoadLevel(2);
			Engine.Frames(60);
			Run("click Slide In");
			Engine.Frames(30);
			var banner = Find<Transform>("Banner").localPosition.x;
			// Thirty frames in, the banner's x is still between 3.1 and 4 on its way in. Forty
			// frames later it has settled at (3, 3, 0).
			Assert.True(banner > 3.1f && banner < 4f);
			Engine.Frames(40);
			Near(new Vector3(3, 3, 0), Find<Transform>("Banner").localPosition);

			var tween = new FloatTween();
			tween.Start(0, 10, 1, ScaleFuncs.CubicEaseOut);
			tween.Update(0.5f);
			// Cubic ease-out from 0 to 10 over 1: at t = 0.5, 1 − (1 − 0.5)³ = 0.875, so the value
			// is 8.75.
			Assert.Equal(8.75f, tween.CurrentValue, 3);
			tween.Pause();
			tween.Update(0.5f);
			// An update while paused leaves the tween paused.
			Assert.Equal(TweenState.Paused, tween.State);
			tween.Resume();
			// The updates add up to 0.5 + 0.75, past the duration of 1, so the value ends at
			// exactly 10 and the tween stops.
			tween.Update(0.75f);
			Assert.Equal(10f, tween.CurrentValue);
			Assert.Equal(TweenState.Stopped, tween.State);
			var vector = new Vector3Tween();
			vector.Start(Vector3.zero, Vector3.one, 2, ScaleFuncs.CubicEaseOut);
			// ForceComplete jumps straight to the end value.
			vector.Stop(StopBehavior.ForceComplete);
			Near(Vector3.one, vector.CurrentValue);
		}

		[Fact]
		public void PerFrameComponentsReachTheirStates()
		{
			MainCamera();
			var rotation = Levels.Add<RotationTween>("Rotating");
			rotation.targetRotation = new Vector3(0, 90, 0);
			rotation.tweenTime = AnimationCurve.EaseInOut(0, 0, 1, 1);
			rotation.destroyTime = 1.5f;
			var scale = Levels.Add<ScaleTween>("Scaling");
			scale.localScale = AnimationCurve.EaseInOut(0, 0, 1, 2);
			var star = Levels.Add<StarShow>("Star");
			var wave = Levels.Add<WaveMove>("Wave");
			wave.speedX = 1;
			wave.xAmount = 2;
			var target = Levels.Make("Target", null, 4, 0, 0);
			var alternative = Levels.Make("Alternative", null, -4, 0, 0);
			var cameraTween = Levels.Add<CameraTween>("Tweened Camera");
			cameraTween.target = target.transform;
			cameraTween.targetAlt = alternative.transform;
			var follow = Levels.Add<LocalFollowTransform>("Follower");
			follow.GlobalTarget = target.transform;
			follow.Multiplier = 0.5f;
			follow.Offset = Vector3.up;
			var path = Levels.Add<TestCameraMovement>("Path");
			path.CameraTransform = Levels.Make("Path Camera").transform;
			Levels.Make("Point A", path, 0, 0, 0);
			Levels.Make("Point B", path, 0, 5, 0);
			var shown = Levels.Make("Shown");
			var tweenToggle = Levels.Add<TweenBasedToggle>("Tween Toggle");
			tweenToggle.Tweener = tweenToggle.gameObject.AddComponent<TweenPosition>();
			tweenToggle.ObjectToToggle = shown;
			var seen = Levels.Make("Seen");
			var visibility = Levels.Add<VisibilityBasedToggle>("Visible");
			visibility.gameObject.AddComponent<MeshRenderer>();
			visibility.ObjectToToggle = seen;
			var animation = Levels.Add<Animation>("Animated");
			animation.clip = new AnimationClip { name = "spin" };
			animation.gameObject.AddComponent<DisableAnimationOnComplete>();
			var renderCamera = Levels.Add<Camera>("Render Camera", null, 0, 0, -50);
			renderCamera.gameObject.AddComponent<RenderTargetTweaker>();
			var impulse = Levels.Add<Rigidbody2D>("Pushed");
			impulse.gameObject.AddComponent<TestImpulse>().impulse = new Vector2(60, 0);
			Levels.Add<MenuCallback>("Callback").ButtonClicked();

			// Sixty frames are enough for the first checks: the wave's x is 2 · sin(1 · 1) with
			// xAmount 2 and speedX 1, about 1.683.
			Engine.Frames(60);
			Assert.Equal(90f, rotation.transform.localEulerAngles.y, 2);
			Assert.Equal(2f, scale.transform.localScale.x, 3);
			Assert.Equal(star.MaxScale, star.transform.localScale.x, 3);
			Assert.Equal(2 * Mathf.Sin(1f), wave.transform.localPosition.x, 3);
			Assert.True(cameraTween.transform.position.x > 3.9f);
			// The follower sits at half the target's (4, 0, 0) plus Vector3.up: (2, 1, 0).
			Near(new Vector3(2, 1, 0), follow.transform.localPosition);
			Assert.True(seen.activeSelf);
			Assert.Null(animation.gameObject.GetComponent<Animation>());
			Assert.Equal(0.728f, renderCamera.aspect);
			Assert.Equal(61f, impulse.velocity.x, 3);
			Assert.Contains("Clicked", Log);
			Assert.Equal(0, path.CurrentIndex);

			// Second phase: the position tween is toggled, mouse button 1 is held, and the
			// visibility object is moved to y = 500, away from the camera's view.
			tweenToggle.Tweener.Toggle();
			Input.SetMouseButton(1, true);
			visibility.transform.position = new Vector3(0, 500, 0);
			Engine.Frames(70);
			tweenToggle.CheckTweener();
			// By now the rotation tween has removed itself, past its destroyTime of 1.5. The
			// camera tween is near the alternative target at x = −4, and the path has moved on to
			// Point B.
			Assert.True(shown.activeSelf);
			Assert.Null(rotation.gameObject.GetComponent<RotationTween>());
			Assert.True(cameraTween.transform.position.x < -3.9f);
			Assert.False(seen.activeSelf);
			Assert.Equal(1, path.CurrentIndex);
			Assert.True(path.CameraTransform.position.y > 0.5f);
		}

		static float Area(IList<Vector2> points, int a, int b, int c)
		{
			// Half the absolute cross product of the two edges from point a. For (0, 0), (3, 0),
			// (0, 3) that is |3·3 − 0·0| / 2 = 4.5.
			return Mathf.Abs((points[b].x - points[a].x) * (points[c].y - points[a].y) - (points[b].y - points[a].y) * (points[c].x - points[a].x)) / 2;
		}

		[Fact]
		public void CurvesAndTriangulationsCoverAPolygon()
		{
			// lerp(1) gives (3, 0), so the second argument is the end point and the third and
			// fourth are the controls. At t = 0.5 the weights 1/8, 3/8, 3/8, 1/8 on (0, 0), (0,
			// 3), (3, 3), (3, 0) give (1.5, 2.25).
			var curve = new CubicBezier(new Vector2(0, 0), new Vector2(3, 0), new Vector2(0, 3), new Vector2(3, 3));
			Near(new Vector2(1.5f, 2.25f), curve.lerp(0.5f));
			Near(new Vector2(3, 0), curve.lerp(1));
			// With two points the curve is a straight segment, so its midpoint is (1, 2).
			Near(new Vector2(1, 2), new CubicBezier(new Vector2(0, 0), new Vector2(2, 4)).lerp(0.5f));

			// An L shape of area 5, counter-clockwise and then clockwise.
			var shape = new List<Vector2> { new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 1), new Vector2(1, 1), new Vector2(1, 3), new Vector2(0, 3) };
			for (var pass = 0; pass < 2; pass++)
			{
				var indices = new Triangulator(shape.ToArray()).Triangulate();
				var sum = 0f;
				// The index list is read as triples, and the areas of its triangles must add up to
				// the polygon's 5.
				for (var i = 0; i < indices.Length; i += 3) sum += Area(shape, indices[i], indices[i + 1], indices[i + 2]);
				Assert.Equal(5f, sum, 4);
				// A copy is passed, so shape stays as it is for the reverse pass. Six corners give
				// 6 − 2 = 4 triangles.
				var triangles = EarClipping.cut(new List<Vector2>(shape));
				var clipped = 0f;
				foreach (var t in triangles) clipped += Area(new[] { t.p0, t.p1, t.p2 }, 0, 1, 2);
				Assert.Equal(4, triangles.Count);
				Assert.Equal(5f, clipped, 4);
				// Reversing the points turns the winding clockwise for the second pass.
				shape.Reverse();
			}
		}
	}
}
