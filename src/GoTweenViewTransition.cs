/*
 * Abstract base adding GoKit tween settings (durations, ease types and update type) that subclass
 * transitions pass to their tweens.
 */
using UnityEngine;

public abstract class GoTweenViewTransition : ViewTransition {


	#region Editor

	public float transitionReadyDuration = 0.5f;
	public float transitionClosedDuration = 0.5f;
	public GoEaseType transitionReadyEaseType;
	public GoEaseType transitionClosedEaseType;
	public GoUpdateType updateType;

	#endregion

}
