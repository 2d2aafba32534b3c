/*
 * Drives ViewController through each kind of view transition and checks its state machine. Show
 * and Close take the view through Transitioning to Ready or Closed and keep it locked while a
 * transition runs. They fire the showing, ready, closing and closed events in order and switch the
 * panel on or off. Engine.Step advances time, and the slide numbers below show that 15 steps make
 * a quarter second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewTests : EngineTest
{
	/// <summary>
	/// Builds a View object with a child Panel inside LoadScene. The callback adds the transition
	/// components before the ViewController is added, and the panel starts inactive, as a closed
	/// view would be.
	/// </summary>
	static (ViewController vc, GameObject panel) View(System.Action<GameObject, GameObject> add)
	{
		ViewController vc = null; GameObject panel = null;
		LoadScene(() => {
			var go = new GameObject("View"); panel = new GameObject("Panel"); panel.transform.parent = go.transform;
			add(go, panel);
			vc = go.AddComponent<ViewController>(); vc.view = panel.transform;
			panel.SetActive(false);
		});
		return (vc, panel);
	}

	/// <summary>
	/// Makes a clip of the given length. When evt is given, an animation event calling that
	/// function fires at the clip's end.
	/// </summary>
	static AnimationClip Clip(string name, float length, string evt = null)
	{
		var c = new AnimationClip { name = name, length = length };
		if (evt != null) c.AddEvent(new AnimationEvent { time = length, functionName = evt });
		return c;
	}

	[Fact]
	public void FadeViewShowsAndClosesInOrderUnderTheLock()
	{
		Image img = null;
		var (vc, panel) = View((go, p) => { img = p.AddComponent<Image>(); img.color = new Color(1, 1, 1, 0.8f); go.AddComponent<FadeViewTransition>().fadeTarget = img; });
		var log = new List<string>();
		vc.ViewStartShowingEvent += () => log.Add("showing");
		vc.ViewReadyEvent += () => log.Add("ready");
		vc.ViewStartClosingEvent += () => log.Add("closing");
		vc.ViewClosedEvent += () => log.Add("closed " + panel.activeSelf);
		IEnumerator Wait() { yield return vc.WaitForReady(); log.Add("waited ready"); yield return vc.WaitForClosed(); log.Add("waited closed"); }
		vc.StartCoroutine(Wait());
		vc.Show();
		Engine.Step(15);
		Assert.Equal(ViewState.Transitioning, vc.viewState);
		Assert.True(vc.isLocked && panel.activeSelf);
		// After 15 steps the alpha is halfway to 0.8, so the fade-in takes 30 steps.
		Assert.Equal(0.4f, img.color.a, 0.02f);
		// Show and Close are ignored while a transition runs: the log ends up with a single
		// showing entry, and the view still finishes Ready.
		vc.Show(); vc.Close();
		Engine.Step(20);
		Assert.Equal(ViewState.Ready, vc.viewState);
		Assert.False(vc.isLocked);
		Assert.Equal(0.8f, img.color.a, 0.001f);
		// Setting isLocked by hand blocks Close even when the view is Ready.
		vc.Show(); vc.isLocked = true; vc.Close();
		Engine.Step(5);
		Assert.Equal(ViewState.Ready, vc.viewState);
		vc.isLocked = false; vc.Close();
		Engine.Step(15);
		Assert.True(vc.isLocked && panel.activeSelf);
		Assert.Equal(0.4f, img.color.a, 0.02f);
		Engine.Step(20);
		Assert.Equal(ViewState.Closed, vc.viewState);
		Assert.False(vc.isLocked || panel.activeSelf);
		Assert.Equal(0f, img.color.a, 0.001f);
		// The closed event runs while the panel is still active, and each WaitFor coroutine
		// resumes only after its own event has fired.
		Assert.Equal(new[] { "showing", "ready", "waited ready", "closing", "closed True", "waited closed" }, log);
		vc.ShowImmediately();
		Assert.True(vc.viewState == ViewState.Ready && panel.activeSelf);
		vc.CloseImmediately();
		Assert.True(vc.viewState == ViewState.Closed && !panel.activeSelf);
		// The immediate calls skip the showing and closing events, so only ready and closed are
		// logged.
		Assert.Equal(new[] { "ready", "closed True" }, log.GetRange(6, 2));
	}

	[Fact]
	public void ScaleAndSlideTweenTheViewAndTheLongerOneEndsTheShow()
	{
		var (vc, panel) = View((go, p) => {
			p.transform.localPosition = new Vector3(10, 0, 0);
			go.AddComponent<ScaleViewTransition>();
			var s = go.AddComponent<SlideViewTransition>();
			s.transitionReadyDuration = 1; s.transitionReadyEaseType = GoEaseType.QuadOut;
			s.viewReadyPositionOffset = new Vector3(0, -500, 0); s.viewClosedPositionOffset = new Vector3(300, 0, 0);
		});
		var view = panel.transform;
		vc.Show();
		Engine.Step(15);
		Assert.Equal(0.5f, view.localScale.x, 0.01f);
		// QuadOut gives y = -500·(1 − t(2 − t)). A value of -281.25 means t = 0.25 of the 1 s
		// slide, so 15 steps make a quarter second.
		Assert.Equal(-281.25f, view.localPosition.y, 1f);
		Engine.Step(25);
		Assert.Equal(Vector3.one, view.localScale);
		Assert.Equal(-55.6f, view.localPosition.y, 1f);
		// At 40 steps the scale has finished but the slide has not (t = 2/3, y = -500/9 ≈ -55.6),
		// so the view stays Transitioning until the longer tween ends.
		Assert.Equal(ViewState.Transitioning, vc.viewState);
		Engine.Step(25);
		Assert.Equal(ViewState.Ready, vc.viewState);
		Assert.Equal(new Vector3(10, 0, 0), view.localPosition);
		vc.Close();
		Engine.Step(15);
		Assert.Equal(0.5f, view.localScale.x, 0.01f);
		// Closing slides x from 10 toward 10 + 300, and 160 is the halfway point.
		Assert.Equal(160f, view.localPosition.x, 2f);
		Engine.Step(20);
		Assert.Equal(ViewState.Closed, vc.viewState);
		Assert.False(panel.activeSelf);
		Assert.Equal(Vector3.zero, view.localScale);
		// A closed view keeps its closed pose: zero scale, with the closed offset added to its
		// starting position.
		Assert.Equal(new Vector3(310, 0, 0), view.localPosition);
	}

	[Fact]
	public void AnimatorTransitionEndsOnItsAnimationEvent()
	{
		var (vc, panel) = View((go, p) => {
			var a = go.AddComponent<Animator>(); a.AddState("Idle");
			// These clips carry an OnAnimationCompleted event at their end, while the clips in the
			// Animation test carry no event.
			a.AddState("TransitioningViewReady", Clip("In", 0.5f, "OnAnimationCompleted"));
			a.AddState("TransitioningViewClosed", Clip("Out", 0.5f, "OnAnimationCompleted"));
			go.AddComponent<AnimatorViewTransition>().animator = a;
		});
		HeldThroughHalfSecondClips(vc, panel);
	}

	[Fact]
	public void AnimationTransitionHoldsTheViewUntilItsClipStops()
	{
		var (vc, panel) = View((go, p) => {
			var t = go.AddComponent<AnimationViewTransition>();
			t.viewAnimation = p.AddComponent<Animation>();
			t.viewReadyClip = Clip("In", 0.5f); t.viewClosedClip = Clip("Out", 0.5f);
			t.viewAnimation.AddClip(t.viewReadyClip, "In"); t.viewAnimation.AddClip(t.viewClosedClip, "Out");
		});
		HeldThroughHalfSecondClips(vc, panel);
	}

	/// <summary>Show and Close each keep the view Transitioning (and locked, and on) for their 0.5 s clip.</summary>
	static void HeldThroughHalfSecondClips(ViewController vc, GameObject panel)
	{
		vc.Show();
		// 20 steps fall short of the 0.5 s clip, and 35 steps go past it.
		Engine.Step(20);
		Assert.True(vc.viewState == ViewState.Transitioning && vc.isLocked);
		Engine.Step(15);
		Assert.True(vc.viewState == ViewState.Ready && !vc.isLocked);
		vc.Close();
		Engine.Step(20);
		Assert.True(vc.viewState == ViewState.Transitioning && panel.activeSelf);
		Engine.Step(15);
		Assert.True(vc.viewState == ViewState.Closed && !panel.activeSelf);
	}

	[Fact]
	public void TransitionObjectsReportCompletionOnce()
	{
		// b is never started, yet its animator's only state plays the 0.3 s clip from load. Its
		// event therefore fires between the 10-step and 25-step checks, while a needs 30 steps
		// after StartTransition.
		AnimationTransitionObject a = null; AnimatorTransitionObject b = null;
		LoadScene(() => {
			var go = new GameObject("A");
			a = go.AddComponent<AnimationTransitionObject>(); a.transitionAnimation = go.AddComponent<Animation>();
			a.transitionClip = Clip("Out", 0.5f); a.transitionClip.wrapMode = WrapMode.Once;
			a.transitionAnimation.AddClip(a.transitionClip, "Out");
			var go2 = new GameObject("B");
			b = go2.AddComponent<AnimatorTransitionObject>(); b.animator = go2.AddComponent<Animator>();
			b.animator.AddState("Out", Clip("Out", 0.3f, "OnAnimationCompleted"));
		});
		var done = new List<TransitionObject>();
		a.TransitionCompletedEvent += done.Add; b.TransitionCompletedEvent += done.Add;
		Engine.Step(10);
		Assert.False(a.IsTransitionCompleted() || b.IsTransitionCompleted());
		a.StartTransition();
		Engine.Step(15);
		Assert.Equal(new TransitionObject[] { b }, done);
		Assert.True(b.IsTransitionCompleted() && a.isTransitionStarted && a.transitionAnimation.isPlaying);
		Engine.Step(30);
		Assert.Equal(new TransitionObject[] { b, a }, done);
		// Once a's clip stops, a reports completion and then resets, so neither its started flag
		// nor its completed flag stays true.
		Assert.False(a.isTransitionStarted || a.IsTransitionCompleted());
	}
}
