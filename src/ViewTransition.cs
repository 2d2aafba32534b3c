/*
 * Abstract base for components that animate a ViewController's view. The controller calls
 * Initialize once, then runs one of the two coroutines and polls isTransitioning until it turns
 * false.
 */
using UnityEngine;
using System.Collections;

public abstract class ViewTransition : MonoBehaviour {

	public ViewController viewController { get; protected set; }
	public bool isTransitioning { get; protected set; }
	
	
	public virtual void Initialize (ViewController viewController) {
		this.viewController = viewController;
	}

	public abstract IEnumerator TransitioningViewReady ();
	public abstract IEnumerator TransitioningViewClosed ();

}
