/*
 * Exercises the screen-placement, capture, texture, animation, effect and small utility helpers,
 * each inside a scene built through LoadScene. Most checks rely on a 640 by 960 screen and an
 * orthographic main camera at z -10 whose view spans 10 world units vertically, so one unit is 96
 * pixels and the half width is 10/3. Engine.Step advances whole frames, and the expected times
 * imply 1/60 s per step. Each fact builds its own objects, so the facts share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperTests : EngineTest
{
	class Runner : MonoBehaviour { }

	/// <summary>
	/// Every fact that works in world units relies on this camera being tagged MainCamera, because
	/// the helpers reach it through Camera.main.
	/// </summary>
	static Camera MainCamera()
	{
		var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	/// <summary>
	/// Compares vectors within a distance of 0.001 so that float rounding in the placement maths
	/// does not fail an exact equality check.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected:F3}, got {actual:F3}");

	/// <summary>
	/// The scale set here is what the stretch cases later resize and what the alignment cases use
	/// as the object's extent.
	/// </summary>
	static ObjectPlacementController Placed(ObjectPlacementController.HorizontalAlignment h, ObjectPlacementController.VerticalAlignment v, Vector3 scale)
	{
		var placed = new GameObject("Placed").AddComponent<ObjectPlacementController>();
		placed.horizontalAlignment = h;
		placed.verticalAlignment = v;
		placed.transform.localScale = scale;
		return placed;
	}

	[Fact]
	public void PlacementAndCameraSetUpFollowTheScreen()
	{
		// Fields are captured from the LoadScene lambda because the scene is built inside it and
		// read afterwards.
		ObjectPlacementController pin = null; Camera side = null; Transform scaled = null;
		LoadScene(() =>
		{
			MainCamera();
			side = new GameObject("Side").AddComponent<Camera>();
			side.gameObject.AddComponent<CameraViewportRatioController>().aspectRatioHeight = 2;
			side.gameObject.AddComponent<PixelPerfectCamera>().targetCamera = side;
			side.gameObject.AddComponent<SetCameraSortMode>().sortMode = TransparencySortMode.Orthographic;
			pin = Placed(ObjectPlacementController.HorizontalAlignment.Right, ObjectPlacementController.VerticalAlignment.Top, Vector3.one);
			pin.margin = new ObjectPlacementController.Margin(0, 1, 0.5f, 0);
			pin.setPlacementInUpdate = true;
			scaled = new GameObject("Scaled").AddComponent<TransformScaleAspectRatioController>().transform;
		});
		// With a 1-unit object, the top-right pin sits 0.5 in from the right edge at 10/3 and has
		// its centre at y 4.
		Near(new Vector3(10 / 3f - 0.5f, 4, 0), pin.transform.position);
		// A square viewport 640 pixels high is centred in the 960-pixel height, which leaves 160
		// pixels below it.
		Assert.Equal(new Rect(0, 160, 640, 640), side.pixelRect);
		// The orthographic size comes out as half the 960-pixel screen height, not half the
		// 640-pixel viewport.
		Assert.Equal(480, side.orthographicSize);
		// The screen aspect of 640/960 divided by 0.75 gives about 0.889.
		Assert.Equal(640f / 960 / 0.75f, scaled.localScale.x, 4);
		// The sort mode only shows after a frame has run, so the scene's components must update
		// before it is checked.
		Engine.Step();
		Assert.Equal(TransparencySortMode.Orthographic, side.transparencySortMode);
		Screen.SetResolution(960, 960, false);
		// setPlacementInUpdate makes the pin follow the new resolution. With a half width of 5,
		// its x becomes 4.5.
		Engine.Step();
		Near(new Vector3(4.5f, 4, 0), pin.transform.position);
		// The anchor offsets point inward from the lower-right corner (5, -5), giving (5 - 1, -5 +
		// 2).
		Near(new Vector3(4, -3, 0), PositionHelper.GetAnchorWorldPosition(Camera.main, Anchor.LowerRight, 1, 2));
		// Ten visible units over 960 pixels.
		Assert.Equal(10f / 960, PositionHelper.GetWorldUnitPerPixel(Camera.main), 6);
		Camera.main.orthographic = false;
		// A perspective camera at distance 10 with the default 60-degree field of view sees 2 * 10
		// * tan 30° units over 960 pixels.
		Assert.Equal(20 * Mathf.Tan(30 * Mathf.Deg2Rad) / 960, PositionHelper.GetWorldUnitPerPixel(Camera.main), 6);
	}

	[Fact]
	public void StretchTakesMarginsAndKeepsProportionsWhenAsked()
	{
		ObjectPlacementController wide = null, free = null, tall = null;
		LoadScene(() =>
		{
			MainCamera();
			wide = Placed(ObjectPlacementController.HorizontalAlignment.Stretch, ObjectPlacementController.VerticalAlignment.None, new Vector3(2, 1, 1));
			wide.margin = new ObjectPlacementController.Margin(1, 0, 0.5f, 0);
			free = Placed(ObjectPlacementController.HorizontalAlignment.Stretch, ObjectPlacementController.VerticalAlignment.None, new Vector3(2, 1, 1));
			free.constrainProportions = false;
			tall = Placed(ObjectPlacementController.HorizontalAlignment.None, ObjectPlacementController.VerticalAlignment.Stretch, new Vector3(2, 1, 4));
			tall.objectPlane = ObjectPlacementController.ObjectPlane.XZ;
		});
		// The screen width of 20/3 minus 1.5 units of horizontal margin.
		float width = 20 / 3f - 1.5f;
		// The centre shifts 0.25 to the right, so the margin on the left is 0.5 larger than on the
		// right.
		Near(new Vector3(0.25f, 0, 0), wide.transform.position);
		// constrainProportions keeps the 2:1 ratio, so y follows as width / 2.
		Near(new Vector3(width, width / 2, 1), wide.transform.localScale);
		// Without proportions kept, only x stretches to the full screen width and y stays 1.
		Near(new Vector3(20 / 3f, 1, 1), free.transform.localScale);
		// On the XZ plane a vertical stretch sets z to the full height of 10, and x keeps the 2:4
		// ratio, giving 5.
		Near(new Vector3(5, 1, 10), tall.transform.localScale);
	}

	[Fact]
	public void ProgressBarsShowTheValueAgainstTheTotal()
	{
		MaterialProgressBarController material = null; GameObjectProgressBarController bar = null;
		LoadScene(() =>
		{
			material = new GameObject("Material").AddComponent<MaterialProgressBarController>();
			material.progressBar = material.gameObject.AddComponent<MeshRenderer>();
			bar = new GameObject("Bar").AddComponent<GameObjectProgressBarController>();
			bar.progressBar = new GameObject("Fill").transform;
			bar.progressBar.localScale = new Vector3(4, 2, 1);
			bar.progressBarDirection = ProgressBarDirection.Vertical;
			bar.initialValue = 50;
		});
		// The bars show their values only after a frame has run.
		Engine.Step();
		// The material bar starts full, at ratio 1.
		Assert.Equal(1, material.progressBar.material.GetFloat("_ProgressX"));
		// An initial value of 50 halves the vertical fill's y scale from 2 to 1.
		Assert.Equal(new Vector3(4, 1, 1), bar.progressBar.localScale);
		material.Substract(75);
		bar.Add(25);
		Assert.Equal(0.25f, material.progressBar.material.GetFloat("_ProgressX"));
		// 75 out of 100 gives 0.75 of the original height of 2, which is 1.5.
		Assert.Equal(new Vector3(4, 1.5f, 1), bar.progressBar.localScale);
		material.Add(500);
		// Adding past the total clamps the value at 100.
		Assert.Equal(100, material.GetCurrentValue());
		material.Substract(500);
		Assert.Equal(0, material.progressBar.material.GetFloat("_ProgressX"));
		material.SetCurrentValue(50);
		material.SetTotalValue(0);
		bar.SetTotalValue(0);
		// A total of zero yields a ratio of 0, not a division result.
		Assert.Equal(0, material.progressBar.material.GetFloat("_ProgressX"));
		Assert.Equal(new Vector3(4, 0, 1), bar.progressBar.localScale);
	}

	[Fact]
	public void CaptureCropsTheRenderedFrameToTheCollider()
	{
		ScreenCaptureController capture = null;
		LoadScene(() =>
		{
			var camera = MainCamera();
			new GameObject("Red").AddComponent<MeshRenderer>().material.color = Color.red;
			var area = new GameObject("Area").AddComponent<BoxCollider>();
			area.size = new Vector3(2, 2, 1);
			capture = new GameObject("Capture").AddComponent<ScreenCaptureController>();
			capture.captureCamera = camera;
			capture.captureAreaCollider = area;
		});
		Color background = capture.captureCamera.backgroundColor;
		var texture = capture.Capture();
		// A 2 by 2 unit collider at 96 pixels per unit gives 192 by 192 pixels.
		Assert.Equal((192, 192), (texture.width, texture.height));
		// The red object covers the centre pixel, while column 47 lies just left of it on the
		// background colour.
		Assert.Equal((Color.red, background), (texture.GetPixel(96, 96), texture.GetPixel(47, 96)));
		capture.useFixedTextureWidth = true;
		capture.fixedTextureWidth = 96;
		texture = capture.Capture();
		// A fixed width of 96 halves the square crop and scales every pixel coordinate by half.
		Assert.Equal((96, 96), (texture.width, texture.height));
		Assert.Equal((Color.red, background), (texture.GetPixel(48, 48), texture.GetPixel(23, 48)));
		var shot = new Texture2D(1, 1);
		capture.gameObject.AddComponent<Runner>().StartCoroutine(ScreenshotUtility.CaptureScreenshot(capture.captureCamera, capture.captureAreaCollider, shot));
		// The coroutine has not written the texture yet. It fills it only after a frame step.
		Assert.Equal(1, shot.width);
		Engine.Step();
		Assert.Equal((192, 192), (shot.width, shot.height));
		Assert.Equal((Color.red, background), (shot.GetPixel(96, 96), shot.GetPixel(47, 96)));
	}

	[Fact]
	public void CropIsClampedToTheTexture()
	{
		Camera camera = null; BoxCollider area = null;
		LoadScene(() =>
		{
			camera = MainCamera();
			var red = new GameObject("Red").AddComponent<MeshRenderer>();
			red.material.color = Color.red;
			red.transform.position = new Vector3(3, -5, 0);
			area = new GameObject("Area").AddComponent<BoxCollider>();
			area.size = new Vector3(2, 2, 1);
			area.transform.position = new Vector3(3, -5, 0);
		});
		var texture = ScreenshotUtility.CaptureScreenRenderTexture(camera, area);
		// The area spans x 2 to 4 and y -6 to -4. It is clamped to the screen edges at x 10/3 and
		// y -5, leaving 4/3 by 1 units, which is 128 by 96 pixels.
		Assert.Equal((128, 96), (texture.width, texture.height));
		// Texture x 60 maps to world x 2.625, inside the red object centred at 3. Texture x 10
		// maps to about 2.1, outside it.
		Assert.Equal((Color.red, camera.backgroundColor), (texture.GetPixel(60, 10), texture.GetPixel(10, 10)));
		texture = ScreenshotUtility.CaptureScreenRenderTextureFixedWidth(camera, area, 96);
		// Fixed width keeps the 4:3 crop ratio, so 96 wide gives 72 high.
		Assert.Equal((96, 72), (texture.width, texture.height));
		texture = ScreenshotUtility.CaptureScreenRenderTexture(camera, null);
		// Without a collider the whole 640 by 960 screen is captured.
		Assert.Equal((640, 960), (texture.width, texture.height));
	}

	[Fact]
	public void PvrTextureTakesItsSizeAndTheDataAfterTheMetadata()
	{
		// A 52-byte header, then 3 metadata bytes, then 8 × 4 RGBA32 pixels of 4 bytes each.
		var file = new byte[52 + 3 + 8 * 4 * 4];
		// The header fields are written at the offsets the loader reads: offset 24 holds the
		// height (4), offset 28 the width (8), and offset 48 the metadata length (3).
		BitConverter.GetBytes(4).CopyTo(file, 24);
		BitConverter.GetBytes(8).CopyTo(file, 28);
		BitConverter.GetBytes(3).CopyTo(file, 48);
		// Each byte holds its own file offset, so any pixel's expected bytes can be computed
		// directly.
		for (int i = 52; i < file.Length; i++) file[i] = (byte)i;
		var texture = TextureUtility.LoadPVRTexture(file, TextureFormat.RGBA32);
		Assert.Equal((8, 4), (texture.width, texture.height));
		Assert.Equal(file.Skip(55).ToArray(), texture.GetRawTextureData());
		// Pixel (5, 1) starts at data byte (1 * 8 + 5) * 4 = 52, which is file offset 55 + 52 =
		// 107.
		Assert.Equal(new Color32(107, 108, 109, 110), (Color32)texture.GetPixel(5, 1));
		Assert.False(TextureUtility.IsInvalidWWWTexture(texture));
		Assert.False(WWWHelper.IsInvalidTexture(texture));
		// A fresh 8 by 8 texture counts as invalid, as does null on the next check.
		Assert.True(TextureUtility.IsInvalidWWWTexture(new Texture2D(8, 8)));
		Assert.True(WWWHelper.IsInvalidTexture(new Texture2D(8, 8)));
		Assert.True(TextureUtility.IsInvalidWWWTexture(null));
	}

	[Fact]
	public void AnimationHelpersFollowTheirClipsAndSystems()
	{
		AnimationTimeModifier sampled = null; TimeScaleIgnoreAnimationController unscaled = null; GameObject played = null, burst = null;
		SpriteRenderer sprite = null; ParticleSystem sparks = null;
		// Three one-pixel sprites serve as the frames, so each frame can be identified by
		// reference.
		var frames = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
		LoadScene(() =>
		{
			sampled = new GameObject("Sampled").AddComponent<AnimationTimeModifier>();
			sampled.initialSampleTime = 0.5f;
			var idle = new AnimationClip { name = "idle", length = 2 };
			sampled.GetComponent<Animation>().AddClip(idle, "idle");
			sampled.GetComponent<Animation>().clip = idle;
			sampled.GetComponent<Animation>().playAutomatically = false;
			unscaled = new GameObject("Unscaled").AddComponent<TimeScaleIgnoreAnimationController>();
			unscaled.clip = new AnimationClip { name = "spin", length = 10 };
			unscaled.animationTarget = unscaled.gameObject.AddComponent<Animation>();
			unscaled.animationTarget.AddClip(unscaled.clip, "spin");
			played = new GameObject("Played");
			var pop = new AnimationClip { name = "pop", length = 0.5f, wrapMode = WrapMode.Once };
			played.AddComponent<Animation>().AddClip(pop, "pop");
			played.GetComponent<Animation>().clip = pop;
			played.AddComponent<DestroyObjectOnAnimationEnd>();
			var animator = new GameObject("Sprite").AddComponent<SimpleSpriteAnimator>();
			animator.spriteRenderer = sprite = animator.gameObject.AddComponent<SpriteRenderer>();
			animator.frames = frames;
			animator.frameRate = 10;
			animator.loop = false;
			burst = new GameObject("Burst").AddComponent<AutoDestroyParticleSystem>().gameObject;
			burst.GetComponent<ParticleSystem>().duration = 0.5f;
			sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
			sparks.playOnAwake = false;
			sparks.gameObject.AddComponent<ResetParticleSystemOnEnable>().target = sparks;
		});
		// Even with playOnAwake off, the system is playing once loaded, because the reset
		// component starts it when enabled.
		Assert.True(sparks.isPlaying);
		// Seven steps are about 0.117 s. At 10 frames per second that is frame 1, and the sampled
		// clip is held at its initial sample time.
		Engine.Step(7);
		Assert.Equal(0.5f, sampled.GetComponent<Animation>()["idle"].time);
		Assert.Same(frames[1], sprite.sprite);
		Engine.Step(13);
		// At 20 steps (about 0.33 s) the half-second clip and the half-second particle burst have
		// not ended yet.
		Assert.True(played && burst);
		sparks.gameObject.SetActive(false);
		sparks.gameObject.SetActive(true);
		// Re-enabling the object rewinds the system to time 0 and plays it again.
		Assert.Equal(0, sparks.time);
		Assert.True(sparks.isPlaying);
		Engine.Step(20);
		// By 40 steps (about 0.67 s) both objects have been destroyed. Unity's overloaded bool
		// treats a destroyed object as false.
		Assert.False(played || burst);
		// The non-looping animator stops on its last frame instead of wrapping.
		Assert.Same(frames[2], sprite.sprite);
		Time.timeScale = 0;
		Engine.Step(30);
		// The clip advances through all 70 steps, including the 30 run with timeScale 0: 70/60 s
		// over a 10 s clip gives 70/600.
		Assert.Equal(70 / 600f, unscaled.animationTarget["spin"].normalizedTime, 4);
	}

	[Fact]
	public void EffectsMoveRotateScrollClipColourBlendAndShake()
	{
		Transform spin = null, mover = null, shaker = null; Renderer scroll = null, clipped = null, fade = null; MeshColorModifier colour = null; Runner runner = null;
		Texture2D first = new Texture2D(1, 1), second = new Texture2D(1, 1);
		LoadScene(() =>
		{
			var rotate = new GameObject("Spin").AddComponent<AutoRotate>();
			rotate.localRotationAmount = new Vector3(0, 0, 90);
			spin = rotate.transform;
			scroll = new GameObject("Scroll").AddComponent<MeshRenderer>();
			scroll.gameObject.AddComponent<TextureOffsetScroller>().scrollSpeed = new Vector2(0.5f, 0);
			var area = new GameObject("Area").AddComponent<BoxCollider>();
			area.transform.position = new Vector3(1, 2, 0);
			area.size = new Vector3(2, 4, 1);
			var clip = new GameObject("Clip").AddComponent<AlphaClipController>();
			clip.clipRectCollider = area;
			clip.targetRenderer = clipped = clip.gameObject.AddComponent<MeshRenderer>();
			var filter = new GameObject("Mesh").AddComponent<MeshFilter>();
			filter.sharedMesh = new Mesh { vertices = new Vector3[3] };
			colour = filter.gameObject.AddComponent<MeshColorModifier>();
			fade = new GameObject("Fade").AddComponent<MeshRenderer>();
			// The shader declares the two textures and the blend property that Crossfade drives.
			fade.material = new Material(new Shader("Blend", "_MainTex", "_Texture2", "_Blend")) { mainTexture = first };
			mover = new GameObject("Mover").transform;
			mover.localPosition = new Vector3(10, 0, 5);
			shaker = new GameObject("Shaker").transform;
			shaker.position = new Vector3(1, 2, 3);
			runner = new GameObject("Runner").AddComponent<Runner>();
		});
		runner.StartCoroutine(RendererHelper.Crossfade(fade, second, 0.5f));
		runner.StartCoroutine(TransformUtility.SineMoveTowards(mover, new Vector3(6, 4, 5), 1, 2, 2));
		shaker.shakeTimeBased(0.5f, new Vector3(1, 1, 0));
		colour.SetColor(Color.red);
		// SetColor gives each of the mesh's three vertices the same colour.
		Assert.Equal(Enumerable.Repeat(Color.red, 3), colour.meshFilter.mesh.colors);
		Engine.Step(15);
		// Fifteen steps are 0.25 s, half of the 0.5 s crossfade.
		Assert.Equal(0.5f, fade.material.GetFloat("_Blend"), 4);
		Assert.NotEqual(new Vector3(1, 2, 3), shaker.position);
		// The shake moves only within the given x/y amplitude, so z stays 3.
		Assert.Equal(3, shaker.position.z);
		Near(new Vector3(9, 3, 5), mover.localPosition);
		Engine.Step(15);
		// After 30 steps (0.5 s), 90 degrees per second gives 45 degrees and a scroll speed of 0.5
		// gives an offset of 0.25.
		Assert.Equal(45, spin.localEulerAngles.z, 3);
		Assert.Equal(0.25f, scroll.material.mainTextureOffset.x, 4);
		// The collider centred at (1, 2) with size (2, 4) gives edges at left 0, right 2, bottom 0
		// and top 4.
		Assert.Equal(new[] { 0f, 2, 0, 4 }, new[] { "_ClipRectLeft", "_ClipRectRight", "_ClipRectBottom", "_ClipRectTop" }.Select(clipped.material.GetFloat));
		Engine.Step(40);
		// When the crossfade ends, the new texture becomes the main one, the old one moves to the
		// second slot, and the blend resets to 0.
		Assert.Equal((second, first, 0f), (fade.material.mainTexture, fade.material.GetTexture("_Texture2"), fade.material.GetFloat("_Blend")));
		Near(new Vector3(6, 4, 5), mover.localPosition);
		// Once the shake has ended, the object is back at its starting position.
		Assert.Equal(new Vector3(1, 2, 3), shaker.position);
		var text = new GameObject("Text").AddComponent<Text>();
		text.resizeTextForBestFit = true;
		text.fontSize = 20;
		text.resizeTextMaxSize = 41;
		var outline = text.gameObject.AddComponent<BestFitOutline>();
		outline.effectDistance = new Vector2(2, 2);
		var verts = new List<UIVertex> { new UIVertex() };
		outline.ModifyVertices(verts);
		// The outline adds four copies of each vertex, offset diagonally by 1 (the effect distance
		// of 2 adjusted for best fit), ahead of the original vertex.
		Assert.Equal(new[] { new Vector3(1, 1), new Vector3(1, -1), new Vector3(-1, 1), new Vector3(-1, -1), Vector3.zero }, verts.Select(v => v.position));
	}

	[Fact]
	public void PrefabListFillsAndTrimsUnderItsParentAndPathsJoin()
	{
		var prefab = Engine.CreatePrefab("Item").transform;
		var parent = new GameObject("List").transform;
		var list = new List<Transform>();
		PrefabCreationHelper.FillElementsList(prefab, list, 3, parent);
		Assert.Equal(3, parent.childCount);
		Assert.All(list, item => Assert.Same(parent, item.parent));
		var kept = list[0];
		// Filling to a smaller count keeps the first element and drops the rest.
		PrefabCreationHelper.FillElementsList(prefab, list, 1, parent);
		// The removed children leave the parent only after a frame, because destruction is
		// deferred.
		Engine.Step();
		Assert.Equal(new[] { kept }, list);
		Assert.Equal(1, parent.childCount);
		Assert.Equal("Resources/levels/1.json", PathHelper.Combine(PathHelper.Combine("Resources", "levels"), "1.json"));
	}

	[Fact]
	public void RandomIndexesAreDistinctAndCappedAtTheLength()
	{
		var picked = RandomHelper.GetRandomArrayIndexes(3, 5);
		// Three distinct indexes, all within 0 to 4.
		Assert.Equal(3, picked.Distinct().Count(i => i >= 0 && i < 5));
		// Asking for more indexes than the length returns every index exactly once.
		Assert.Equal(new[] { 0, 1, 2, 3 }, RandomHelper.GetRandomArrayIndexes(10, 4).OrderBy(i => i));
		Assert.Null(RandomHelper.GetRandomArrayIndexes(0, 4));
	}
}
