/*
 * Transition that tweens a Transform's scale with GoKit. Showing snaps it to viewClosedScale and
 * grows it to the scale captured at Initialize; closing snaps it to that scale and shrinks it to
 * viewClosedScale. The target defaults to the controller's view.
 */
using UnityEngine;
using System.Collections;

public class ScaleViewTransition : GoTweenViewTransition {
	

	#region Editor

	public Transform target;
	public Vector3 viewClosedScale = Vector3.zero;

	#endregion

	private Vector3 initialViewScale;

	public override void Initialize (ViewController viewController) {
		base.Initialize (viewController);
		
		if (target == null)
			target = viewController.view;

		// Captured once, so the resting scale must already be set when the controller initializes.
		initialViewScale = target.localScale;
	}

	public override IEnumerator TransitioningViewReady () {
		isTransitioning = true;

		target.localScale = viewClosedScale;
		var targetViewScale = initialViewScale;

		var tween = Go.to(target, transitionReadyDuration, new GoTweenConfig().scale(targetViewScale).setEaseType(transitionReadyEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}
	
	public override IEnumerator TransitioningViewClosed () {
		isTransitioning = true;

		// Snapping first makes every close start from the resting scale, wherever an earlier tween
		// left the target.
		target.localScale = initialViewScale;
		var targetViewScale = viewClosedScale;

		var tween = Go.to(target, transitionClosedDuration, new GoTweenConfig().scale(targetViewScale).setEaseType(transitionClosedEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}
}
