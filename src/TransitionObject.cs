/*
 * Base for Unity transition components: start and stop toggle a shared started flag, while
 * subclasses decide completion and announce it through the protected raiser.
 */
using UnityEngine;

public abstract class TransitionObject : MonoBehaviour
{
	public event System.Action<TransitionObject> TransitionCompletedEvent;
	public bool isTransitionStarted { get; protected set; }

	protected virtual void OnTransitionCompletedEvent (TransitionObject sender)
	{
		// Skips raising when nothing has subscribed.
		if(TransitionCompletedEvent != null){
                        TransitionCompletedEvent(sender);
		}
	}

	public virtual void StartTransition(){
		isTransitionStarted = true;
	}
	
	public virtual void StopTransition(){
		isTransitionStarted = false;
	}
	
	public abstract bool IsTransitionCompleted();
}
