/*
 * View transition that fades an Image with GoKit. Showing snaps its alpha to zero and tweens back
 * to the colour captured at Initialize. Closing tweens to the current colour with alpha zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeViewTransition : GoTweenViewTransition {


	#region Editor	

	public Image fadeTarget;

	#endregion

	private Color initialTargetColor;

	public override void Initialize (ViewController viewController) {
		base.Initialize (viewController);
		// Captured once, so every show fade returns to the colour the image had at initialization.
		initialTargetColor = fadeTarget.color;
	}

	public override System.Collections.IEnumerator TransitioningViewReady () {
		// ViewController polls this flag each frame and waits until it is false.
		isTransitioning = true;

		var targetColor = fadeTarget.color;
		targetColor.a = 0;
		fadeTarget.color = targetColor;
		
		var tween = Go.to(fadeTarget, transitionReadyDuration, new GoTweenConfig().colorProp(@"color", initialTargetColor).setEaseType(transitionReadyEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}

	public override System.Collections.IEnumerator TransitioningViewClosed () {
		isTransitioning = true;

		var targetColor = fadeTarget.color;
		targetColor.a = 0;
		
		// The closed state leaves the image transparent; the next show snaps alpha to zero anyway
		// and restores the captured colour.
		var tween = Go.to(fadeTarget, transitionClosedDuration, new GoTweenConfig().colorProp(@"color", targetColor).setEaseType(transitionClosedEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}
}
