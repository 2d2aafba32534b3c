/*
 * Transition that slides a Transform with GoKit, relative to the local position captured at
 * Initialize. Showing starts at that position plus viewReadyPositionOffset and moves back to it.
 * Closing starts at it and moves to it plus viewClosedPositionOffset. The target defaults to the
 * controller's view.
 */
using UnityEngine;
using System.Collections;

public class SlideViewTransition : GoTweenViewTransition {


	#region Editor	

	public Transform target;
	public Vector3 viewReadyPositionOffset;
	public Vector3 viewClosedPositionOffset;

	#endregion
	
	private Vector3 initialViewPosition;
	

	public override void Initialize (ViewController viewController) {
		base.Initialize (viewController);

		if (target == null)
			target = viewController.view;

		// Offsets are always added to this captured value, so any move of the target after
		// initialization is undone by the next transition.
		initialViewPosition = target.localPosition;
	}

	public override IEnumerator TransitioningViewReady () {
		isTransitioning = true;

		// Example: with a resting position of (0,0,0) and a ready offset of (0,-500,0), the view
		// starts 500 units below and rises into place.
		target.localPosition = initialViewPosition + viewReadyPositionOffset;
		var targetViewPosition = initialViewPosition;

		var tween = Go.to(target, transitionReadyDuration, new GoTweenConfig().localPosition(targetViewPosition).setEaseType(transitionReadyEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}

	public override IEnumerator TransitioningViewClosed () {
		isTransitioning = true;

		// Snapping to the resting position first keeps the closed offset relative to it, not to
		// wherever the view was left.
		target.localPosition = initialViewPosition;
		var targetViewPosition = initialViewPosition + viewClosedPositionOffset;

		var tween = Go.to(target, transitionClosedDuration, new GoTweenConfig().localPosition(targetViewPosition).setEaseType(transitionClosedEaseType).setUpdateType(updateType));
		yield return StartCoroutine(tween.waitForCompletion());

		isTransitioning = false;
	}
}
