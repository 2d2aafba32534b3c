/*
 * Reports an Animator-driven transition complete once OnAnimationCompleted runs, and that call
 * also raises the completion event.
 */
using UnityEngine;


public class AnimatorTransitionObject : TransitionObject
{
    public Animator animator;

    private bool isAnimationCompleted = false;

    private void OnAnimationCompleted()
    {
        // Set until the next start clears it.
        isAnimationCompleted = true;
        OnTransitionCompletedEvent(this);
    }

    public override void StartTransition()
    {
        // Cleared first so that a completion from an earlier run isn't reported for this one.
        isAnimationCompleted = false;
        base.StartTransition();
    }

    public override bool IsTransitionCompleted()
    {
        return isAnimationCompleted;
    }
}
