/*
 * Plays one named legacy Animation clip per transition direction. The coroutine, and the inherited
 * isTransitioning flag, stay alive until the component reports that it has stopped playing.
 */
using UnityEngine;
using System.Collections;

public class AnimationViewTransition : ViewTransition
{
	public Animation viewAnimation;
	
	public AnimationClip viewReadyClip;
	public AnimationClip viewClosedClip;
	
	
	public override IEnumerator TransitioningViewReady()
	{
		isTransitioning = true;
		viewAnimation.Play(viewReadyClip.name);
		
		while (viewAnimation.isPlaying)
		{
			yield return null;
		}
		isTransitioning = false;
	}
	
	public override IEnumerator TransitioningViewClosed()
	{
		isTransitioning = true;
		viewAnimation.Play(viewClosedClip.name);
		
		while (viewAnimation.isPlaying)
		{
			yield return null;
		}
		isTransitioning = false;
	}
}
