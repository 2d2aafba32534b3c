/*
 * Starts a named Animator state per transition, then yields every frame until OnAnimationCompleted
 * clears isTransitioning; within this class only that method ends the wait.
 */
using UnityEngine;
using System.Collections;

public class AnimatorViewTransition : ViewTransition
{
	public Animator animator;
	
	
	public override IEnumerator TransitioningViewReady()
	{
		isTransitioning = true;
		animator.Play("TransitioningViewReady");
		
		while (isTransitioning)
		{
			yield return null;
		}
	}
	
	public override IEnumerator TransitioningViewClosed()
	{
		isTransitioning = true;
		animator.Play("TransitioningViewClosed");
		
		while (isTransitioning)
		{
			yield return null;
		}
	}
	
	void OnAnimationCompleted()
	{
		isTransitioning = false;
	}
}
