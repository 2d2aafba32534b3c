using UnityEngine;


public class AnimatorTransitionObject : TransitionObject
{
    public Animator animator;

    private bool isAnimationCompleted = false;

    private void OnAnimationCompleted()
    {
        // Nothing here clears this flag, so once set it stays true.
        isAnimationCompleted = true;
        OnTransitionCompletedEvent(this);
    }

    public override bool IsTransitionCompleted()
    {
        return isAnimationCompleted;
    }
}
