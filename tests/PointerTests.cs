/*
 * Feeds simulated mouse, touch, wheel and axis input to the collider-based controls and checks
 * their states, events and visual modifiers. The scene uses an orthographic camera at z -10 where
 * one world unit is 96 pixels from the screen centre. Box places a GameObject with a BoxCollider
 * of a given size and returns the requested component, reusing the collider when that is the type
 * asked for. The pinch facts attach to a static event, and Android touch input is enabled only for
 * the duration of a try block.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PointerTests : EngineTest
{
	static void Mouse(float x, float y, bool down, int frames = 1)
	{
		Input.mousePosition = new Vector3(320 + 96 * x, 480 + 96 * y);
		Input.SetMouseButton(0, down);
		Engine.Step(frames);
	}

	static Camera Cam(bool ortho = true)
	{
		var c = new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
		c.orthographic = ortho;
		c.transform.position = new Vector3(0, 0, -10);
		return c;
	}

	static T Box<T>(float x, float y, float z, Vector3 size) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.position = new Vector3(x, y, z);
		go.AddComponent<BoxCollider>().size = size;
		// When T is BoxCollider, the collider just added is returned instead of a second one.
		return go.GetComponent<T>() ?? go.AddComponent(typeof(T)) as T;
	}

	/// <summary>A button raises Down, HeldDown and Up from the mouse, then from a touch on a handheld.</summary>
	[Fact]
	public void ColliderButtonRaisesDownHeldAndUpFromMouseAndTouch()
	{
		ColliderButton b = null;
		LoadScene(() => { Cam(); b = Box<ColliderButton>(0, 0, 0, Vector3.one); });
		var log = new List<string>();
		b.ButtonDownEvent += s => log.Add("D");
		b.ButtonHeldDownEvent += s => log.Add("H");
		b.ButtonUpEvent += s => log.Add("U");
		Mouse(0, 0, true);
		// The first frame of a press gives Down, later held frames give HeldDown, the release
		// frame gives Up, and the next frame gives Normal.
		Assert.Equal(ButtonState.Down, b.buttonState);
		Mouse(0.3f, 0, true);
		Assert.Equal(ButtonState.HeldDown, b.buttonState);
		Mouse(0.3f, 0, false);
		Assert.Equal(ButtonState.Up, b.buttonState);
		Mouse(0.3f, 0, false);
		Assert.Equal(ButtonState.Normal, b.buttonState);
		b.alwaysUseMouseInput = false;
		// Touches are read only with mouse-only input turned off and a handheld platform set. The
		// platform is restored in finally so that later facts see the default again.
		Application.platform = RuntimePlatform.Android;
		try
		{
			foreach (var p in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
			{
				// Screen (340, 470) is about (0.21, -0.10) in world units, inside the 1-unit
				// button.
				Input.SetTouches(new Touch { fingerId = 4, position = new Vector2(340, 470), phase = p });
				Engine.Step();
			}
		}
		finally { Application.platform = RuntimePlatform.LinuxPlayer; }
		Assert.Equal("DHUDHU", string.Concat(log));
	}

	/// <summary>mustFirstClickDown, Up only when released over the button, and the layer mask past a collider in front.</summary>
	[Fact]
	public void ButtonPressMustStartOnItEndOverItAndPassTheLayerMask()
	{
		ColliderButton a = null, b = null, c = null;
		LoadScene(() =>
		{
			Cam();
			a = Box<ColliderButton>(-1, 0, 0, Vector3.one);
			b = Box<ColliderButton>(1, 0, 0, Vector3.one);
			b.mustFirstClickDown = false;
			c = Box<ColliderButton>(0, 2, 0, Vector3.one);
			// A plain collider on layer 8 sits at z -2, between the camera and c.
			Box<BoxCollider>(0, 2, -2, Vector3.one).gameObject.layer = 8;
		});
		int ups = 0;
		a.ButtonUpEvent += s => ups++;
		Mouse(0, -2, true);
		Mouse(-1, 0, true);
		// A press that starts off a button and slides onto it does not press it, since
		// mustFirstClickDown is on by default.
		Assert.Equal(ButtonState.Normal, a.buttonState);
		Mouse(-1, 0, false);
		Mouse(0, -2, true);
		Mouse(1, 0, true);
		// With mustFirstClickDown off, sliding onto b counts as a held press.
		Assert.Equal(ButtonState.HeldDown, b.buttonState);
		Mouse(1, 0, false);
		Assert.Equal(ButtonState.Up, b.buttonState);
		Mouse(-1, 0, true);
		Assert.Equal(ButtonState.Down, a.buttonState);
		Mouse(0, -2, true);
		Mouse(0, -2, false);
		// A press on a that is released away from it raises no Up event.
		Assert.Equal(0, ups);
		Mouse(0, 2, true);
		// The collider in front blocks the press until layer 8 is masked out of c's raycast.
		Assert.Equal(ButtonState.Normal, c.buttonState);
		Mouse(0, 2, false);
		c.raycastLayer = ~(1 << 8);
		Mouse(0, 2, true);
		Assert.Equal(ButtonState.Down, c.buttonState);
	}

	/// <summary>The toggle flips on Down, firing its state change before its toggle event, and its two modifiers follow.</summary>
	[Fact]
	public void ToggleButtonFlipsOnDownAndItsModifiersFollow()
	{
		ColliderToggleButton t = null;
		Texture2D on = new Texture2D(1, 1), off = new Texture2D(1, 1);
		LoadScene(() =>
		{
			Cam();
			t = Box<ColliderToggleButton>(0, 0, 0, Vector3.one);
			t.gameObject.AddComponent<MeshRenderer>();
			t.gameObject.AddComponent<ToggleButtonColorModifier>().selectedColor = Color.red;
			var x = t.gameObject.AddComponent<ToggleButtonTextureModifier>();
			x.normalTexture = off;
			x.selectedTexture = on;
		});
		var log = new List<string>();
		t.ButtonDownEvent += s => log.Add("down" + t.isSelected);
		t.ButtonSelectedStateChangedEvent += s => log.Add("changed" + t.isSelected);
		t.ButtonToggleEvent += s => log.Add("toggle");
		Material m = t.GetComponent<Renderer>().material;
		Mouse(0, 0, true);
		// The toggle flips on Down. The Down handler still sees the old state, the state-change
		// event sees the new one, and then the toggle event fires.
		Assert.Equal(new[] { "downFalse", "changedTrue", "toggle" }, log);
		Assert.Equal(Color.red, m.color);
		Assert.Same(on, m.mainTexture);
		Mouse(0, 0, false);
		Mouse(0, 0, true);
		Assert.False(t.isSelected);
		// Deselected, the colour modifier falls back to white and the texture modifier to the
		// normal texture.
		Assert.Equal(Color.white, m.color);
		Assert.Same(off, m.mainTexture);
	}

	/// <summary>The animation, colour, scale and texture modifiers follow a held press and its release.</summary>
	[Fact]
	public void ButtonModifiersFollowAHeldPress()
	{
		ColliderButton b = null;
		Animation anim = null;
		Texture2D up = new Texture2D(1, 1), down = new Texture2D(1, 1), off = new Texture2D(1, 1);
		LoadScene(() =>
		{
			Cam();
			b = Box<ColliderButton>(0, 0, 0, Vector3.one);
			var go = b.gameObject;
			go.AddComponent<MeshRenderer>();
			anim = go.AddComponent<Animation>();
			var am = go.AddComponent<ButtonAnimationModifier>();
			am.targetAnimation = anim;
			anim.AddClip(am.buttonDownClip = new AnimationClip { name = "d", length = 9 }, "d");
			anim.AddClip(am.buttonNormalClip = new AnimationClip { name = "n", length = 9 }, "n");
			go.AddComponent<ButtonColorModifier>().holdDownColor = Color.red;
			go.AddComponent<ButtonScaleModifier>();
			var tm = go.AddComponent<ButtonTextureModifier>();
			tm.normalTexture = up;
			tm.holdDownTexture = down;
			tm.disabledTexture = off;
		});
		Material m = b.GetComponent<Renderer>().material;
		// Holding the press for 60 frames lets the modifiers reach their held values.
		Mouse(0, 0, true, 60);
		Assert.True(anim.IsPlaying("d"));
		Assert.Equal(0, m.color.g, 0.001f);
		// The default scale modifier grows the button to 1.2 while held.
		Assert.Equal(1.2f, b.transform.localScale.x, 0.01f);
		Assert.Same(down, m.mainTexture);
		Mouse(0, 0, false, 60);
		Assert.True(anim.IsPlaying("n"));
		Assert.Equal(1, m.color.g, 0.001f);
		Assert.Equal(1, b.transform.localScale.x, 0.01f);
		Assert.Same(up, m.mainTexture);
		b.enabled = false;
		Engine.Step();
		// Disabling the button switches it to the disabled texture after a frame.
		Assert.Same(off, m.mainTexture);
	}

	/// <summary>The slider follows a drag on its thumb: ratio, value, thumb, progress bar, events, and a clamped ratio.</summary>
	[Fact]
	public void SliderFollowsADragAndClampsItsRatio()
	{
		SliderControl s = null;
		LoadScene(() =>
		{
			Cam();
			s = new GameObject("S").AddComponent<SliderControl>();
			s.sliderBar = Box<BoxCollider>(0, 0, 0, new Vector3(4, 0.5f, 1));
			s.sliderThumb = Box<BoxCollider>(0, 0, -1, new Vector3(0.5f, 1, 1));
			s.progressBar = new GameObject("P").transform;
			s.valueMin = 10;
			s.valueMax = 20;
		});
		var log = new List<string>();
		s.SliderDragStartedEvent += x => log.Add("S");
		s.SliderDraggingEvent += x => log.Add("D");
		s.SliderDragEndedEvent += x => log.Add("E");
		Engine.Step();
		// The bar spans -2 to 2, and a ratio of 0 puts the thumb at its left end.
		Assert.Equal(-2, s.sliderThumb.transform.position.x, 0.001f);
		Mouse(-2, 0, true);
		Mouse(1, 0, true);
		// Thumb x 1 is 3 of the bar's 4 units, so the ratio is 0.75 and the value is 10 + 0.75 ×
		// 10 = 17.5.
		Assert.Equal(0.75f, s.progressRatio, 0.001f);
		Assert.Equal(17.5f, s.selectedValue, 0.001f);
		Assert.Equal(1, s.sliderThumb.transform.position.x, 0.001f);
		Assert.Equal(0.75f, s.progressBar.localScale.x, 0.001f);
		Mouse(3, 0, true);
		// A drag past the right end clamps the ratio to 1 and the thumb to x 2.
		Assert.Equal(1, s.progressRatio);
		Assert.Equal(2, s.sliderThumb.transform.position.x, 0.001f);
		Mouse(-3, 0, true);
		Mouse(-3, 0, false);
		Assert.Equal(0, s.progressRatio);
		Assert.Equal("SDDDDE", string.Concat(log));
	}

	static ScrollingController Scroller()
	{
		ScrollingController sc = null;
		LoadScene(() =>
		{
			Cam();
			sc = Box<ScrollingController>(0, 0, 0, new Vector3(6, 6, 1));
			sc.scrollArea = sc.GetComponent<Collider>();
			sc.target = new GameObject("T").transform;
			// Horizontal scrolling ignores the vertical part of a drag.
			sc.scrollDirectionType = ScrollingController.ScrollDirectionType.Horizontal;
		});
		return sc;
	}

	/// <summary>A drag moves the target, the release raises DragEndedEvent and the momentum carries on, damped to a stop.</summary>
	[Fact]
	public void ScrollingDragsTheTargetAndCarriesDampedMomentum()
	{
		var sc = Scroller();
		var ended = new List<Vector3>();
		sc.DragEndedEvent += ended.Add;
		Mouse(-2, 0, true);
		Mouse(-1.5f, 0.5f, true);
		Mouse(-1, 1, true);
		// A one-unit horizontal drag moves the target by one unit, while the vertical movement is
		// dropped.
		Assert.Equal(1, sc.target.position.x, 0.001f);
		Assert.Equal(0, sc.target.position.y);
		Mouse(-1, 1, false);
		// The value passed to the end event has an x of 0.5, the same as the last frame's
		// movement.
		Assert.Equal(0.5f, Assert.Single(ended).x, 0.001f);
		Assert.Equal(27, sc.scrollVelocity.x, 0.01f);
		Engine.Step(120);
		Assert.Equal(Vector3.zero, sc.scrollVelocity);
		// The momentum carries the target on from x 1 and dies out between 5 and 5.5.
		Assert.InRange(sc.target.position.x, 5, 5.5f);
		float x = sc.target.position.x;
		sc.minStartDragPositionDelta = 0.5f;
		Mouse(0, 0, true);
		Mouse(0.3f, 0, true);
		Mouse(0.6f, 0, true);
		// Once the drag passes the 0.5 start threshold, the full 0.6 movement is applied,
		// including the 0.3 below the threshold.
		Assert.Equal(x + 0.6f, sc.target.position.x, 0.001f);
	}

	/// <summary>Momentum is kept only above momentumMagnitudeMin and never on an axis out of bounds.</summary>
	[Fact]
	public void MomentumOnlyAboveItsMinimumAndNeverOutOfBounds()
	{
		var sc = Scroller();
		sc.momentumMagnitudeMin = 5;
		Mouse(0, 0, true);
		Mouse(0.05f, 0, true);
		Mouse(0.05f, 0, false);
		// A slow drag stays below momentumMagnitudeMin 5 and leaves no velocity.
		Assert.Equal(Vector3.zero, sc.scrollVelocity);
		Mouse(0, 0, true);
		Mouse(-1, 0, true);
		Mouse(-1, 0, false);
		// A drag that takes the scroll past its lower bound leaves no velocity on that axis.
		Assert.Equal(Vector3.zero, sc.scrollVelocity);
	}

	/// <summary>Past its bounds the scroll amount is clamped at once, bounced back over frames, or wrapped round.</summary>
	[Fact]
	public void ScrollBoundsClampBounceAndWrap()
	{
		var s = new ScrollingController[3];
		LoadScene(() =>
		{
			Cam();
			for (int i = 0; i < 3; i++)
			{
				s[i] = new GameObject().AddComponent<ScrollingController>();
				// The enum values 0, 1 and 2 give, in order, clamp, bounce and wrap.
				s[i].boundsExceedingBehaviour = (ScrollingController.BoundsExceedingBehaviour)i;
			}
		});
		foreach (var c in s) c.SetScrollAmount(new Vector3(12, -1, 0));
		Engine.Step();
		// Clamping moves (12, -1) into the range 0 to 10 in one step.
		Assert.Equal(new Vector3(10, 0, 0), s[0].scrollAmount);
		Assert.InRange(s[1].scrollAmount.x, 10.1f, 11.9f);
		// Wrapping over a span of 10 maps 12 to 2 and -1 to 9.
		Assert.Equal(new Vector3(2, 9, 0), s[2].scrollAmount);
		Engine.Step(120);
		// Bouncing takes frames to return to the bound of 10.
		Assert.Equal(10, s[1].scrollAmount.x, 0.001f);
		Assert.Equal(0, s[1].scrollAmount.y, 0.001f);
	}

	static List<float> Pinch(System.Action input)
	{
		var got = new List<float>();
		System.Action<float> h = got.Add;
		LoadScene(() => new GameObject("G").AddComponent<InputGestureManager>());
		// The event is static, so the handler is removed in finally to keep it out of later facts.
		InputGestureManager.PinchInputEvent += h;
		try { input(); }
		finally { InputGestureManager.PinchInputEvent -= h; }
		return got;
	}

	/// <summary>The mouse wheel raises the pinch event with its value, and nothing when it rests.</summary>
	[Fact]
	public void PinchEventFromTheMouseWheel()
	{
		var got = Pinch(() =>
		{
			Input.SetAxis("Mouse ScrollWheel", 0.25f);
			Engine.Step();
			Input.SetAxis("Mouse ScrollWheel", 0);
			Engine.Step();
		});
		Assert.Equal(new[] { 0.25f }, got);
	}

	/// <summary>Two fingers that each move 10 px outward raise the pinch event with 20 px over the screen width.</summary>
	[Fact]
	public void PinchEventFromTwoMovingTouches()
	{
		var got = Pinch(() =>
		{
			Input.SetTouches(
				new Touch { fingerId = 0, position = new Vector2(170, 480), deltaPosition = new Vector2(-10, 0), phase = TouchPhase.Moved },
				new Touch { fingerId = 1, position = new Vector2(470, 480), deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved });
			Engine.Step();
		});
		// The touches start 300 pixels apart and each moves 10 pixels outward. The 20-pixel
		// increase is divided by the 640-pixel screen width.
		Assert.Equal(20f / 640, Assert.Single(got), 0.0001f);
	}

	/// <summary>A screen point hits the collider through a perspective camera even behind another collider, and misses beside it.</summary>
	[Fact]
	public void ScreenPointHitsTheColliderThroughAPerspectiveCamera()
	{
		Camera cam = null;
		BoxCollider c = null;
		LoadScene(() =>
		{
			cam = Cam(false);
			c = Box<BoxCollider>(2, 1, 5, Vector3.one);
			// This collider sits on the straight line from the camera to c, at two thirds of the
			// way to z 0.
			Box<BoxCollider>(4 / 3f, 2 / 3f, 0, Vector3.one);
		});
		Vector3 p = cam.WorldToScreenPoint(c.transform.position);
		// The hit test considers only the given collider, so the one in front does not block it.
		Assert.True(ScreenInputHelper.IsScreenPointHitCollider(p, c, cam));
		// At a depth of 15 a pixel covers about 0.018 units, so 40 pixels is about 0.72, past the
		// box's half width of 0.5.
		Assert.False(ScreenInputHelper.IsScreenPointHitCollider(p + new Vector3(40, 0, 0), c, cam));
	}
}
