/*
 * Plays a legacy Animation clip as a transition. Update polls every frame and, once the started
 * clip has stopped playing, stops the transition and raises the completion event.
 */
using UnityEngine;

public class AnimationTransitionObject : TransitionObject
{
    public Animation transitionAnimation;
    public AnimationClip transitionClip;
	
	public void Start()
	{
		// A clip with any other wrap mode can keep playing indefinitely, so IsTransitionCompleted
		// would never turn true.
		if(transitionAnimation[transitionClip.name].wrapMode != WrapMode.Once)
		{
			Debug.LogWarning("Please assign an TransitionClip whose WrapMode is Once, "+
			                 "otherwise the OnTransitionCompleted event will not be raised.");
		}
	}
	
	private void Update()
	{
		if(IsTransitionCompleted())
		{
			StopTransition();
			
			OnTransitionCompletedEvent(this);
		}
	}

	public override void StartTransition()
    {
		base.StartTransition();
		
        transitionAnimation.Play(transitionClip.name);
    }
	
	public override void StopTransition()
    {
		base.StopTransition();
		
        transitionAnimation.Stop(transitionClip.name);
    }

    public override bool IsTransitionCompleted()
    {
		return isTransitionStarted && !transitionAnimation.IsPlaying(transitionClip.name);
    }
}
