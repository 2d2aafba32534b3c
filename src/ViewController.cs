/*
 * Drives a view through the Closed, Transitioning and Ready states. Show and Close run coroutines
 * that raise start events and toggle the view object. They let every ViewTransition on the same
 * GameObject animate at once, then set the final state and raise the ready or closed event. While
 * transitions play the controller is locked, which blocks Close and, in subclasses that check it,
 * input. ShowImmediately and CloseImmediately skip the animation and the start events.
 */
using UnityEngine;
using System.Collections;

public class ViewController : MonoBehaviour {


	#region Editor
	
	public Transform view;
	public bool isViewReadyInitially;
	public bool hasViewTransition = true;
	public bool needToActivateDeactivateView = true;
	public ViewTransition[] viewTransitions;

	#endregion


	#region Events

	public event System.Action ViewStartShowingEvent;
	public event System.Action ViewReadyEvent;
	public event System.Action ViewStartClosingEvent;
	public event System.Action ViewClosedEvent;

	#endregion
	

	private bool _isLocked;
	/// <summary>
	/// Starts Closed unless Awake finds isViewReadyInitially set.
	/// </summary>
	private ViewState _viewState = ViewState.Closed;
	protected bool isInitialized;
	
	
	public ViewState viewState { get { return _viewState; } protected set { _viewState = value; } }

	public bool isLocked { 
		get { return _isLocked; } 
		set {
			// OnViewLockStateChanged runs only on a real change, not when the same value is
			// assigned again.
			if (_isLocked != value) {
				_isLocked = value;
				OnViewLockStateChanged();
			}
		} 
	}

	
	protected virtual void Awake () {
		if (isViewReadyInitially)
			viewState = ViewState.Ready;

		// Guarded so that Initialize runs only once, whether Awake or Show reaches it first.
		if (!isInitialized) {
			Initialize();
		}
		
	}

	protected virtual void Initialize () {
		isInitialized = true;

		// Replaces whatever the array held with the ViewTransition components on this same
		// GameObject.
		viewTransitions = GetComponents<ViewTransition>();
		if (viewTransitions != null) {
			foreach (var viewTransition in viewTransitions) {
				viewTransition.Initialize(this);
			}
		}
	}

	public virtual void Show () {
		if (!CanShowView())
			return;

		// Unity cannot start a coroutine on an inactive GameObject, so the object is activated
		// before ShowingView starts.
		this.gameObject.SetActive(true);

		if (!isInitialized) {
			Initialize();
		}

		StartCoroutine(ShowingView());
	}

	public virtual void Close () {
		if (!CanCloseView())
			return;

		// Activated for the same reason: ClosingView must run as a coroutine on this object.
		this.gameObject.SetActive(true);

		StartCoroutine(ClosingView());
	}
	
	/// <summary>
	/// Neither checks CanShowView or CanCloseView nor raises start events, and a transition
	/// coroutine that is already running is not stopped.
	/// </summary>
	public void ShowImmediately () {
		ActivateView();

		viewState = ViewState.Ready;

		OnViewReady();
	}

	public void CloseImmediately () {
		viewState = ViewState.Closed;

		// Events fire before the view object is hidden, in the same order as ClosingView.
		OnViewClosed();
		DeactivateView();
	}

	/// <summary>
	/// Only a Closed view can be shown, so a Show while Ready or during a transition is ignored.
	/// </summary>
	protected virtual bool CanShowView () {
		if (viewState != ViewState.Closed)
			return false;
		
		return true;
	}
	
	protected virtual bool CanCloseView () {
		if (viewState != ViewState.Ready)
			return false;

		if (isLocked)
			return false;
		
		return true;
	}

	protected virtual void ActivateView () {
		if (needToActivateDeactivateView && view != null)
			view.gameObject.SetActive(true);
	}

	protected virtual void DeactivateView () {
		if (needToActivateDeactivateView && view != null)
			view.gameObject.SetActive(false);
	}

	protected virtual IEnumerator ShowingView () {
		RaiseViewStartShowingEvent();		

		ActivateView();
		
		if (hasViewTransition) {
			viewState = ViewState.Transitioning;
			// The lock makes CanCloseView refuse a Close until the show animation has finished.
			isLocked = true;
			
			yield return StartCoroutine(TransitioningViewReady());
			
			isLocked = false;
		}

		// Without a transition this runs in the same frame as Show, because nothing yields.
		viewState = ViewState.Ready;
		
		OnViewReady();
	}
	
	protected virtual IEnumerator ClosingView () {
		RaiseViewStartClosingEvent();		

		if (hasViewTransition) {
			viewState = ViewState.Transitioning;
			isLocked = true;

			yield return StartCoroutine(TransitioningViewClosed());

			isLocked = false;
		}

		viewState = ViewState.Closed;

		OnViewClosed();
		DeactivateView();
	}

	protected virtual IEnumerator TransitioningViewReady () {
		// StartCoroutine runs each transition up to its first yield straight away, so
		// isTransitioning is already true at the first check. The loop then polls every frame
		// until none reports it, so the wait lasts as long as the slowest transition.
		if (viewTransitions != null && viewTransitions.Length > 0) {
			foreach (var transition in viewTransitions) {
				StartCoroutine(transition.TransitioningViewReady());
			}
			
			bool isTransitioning = true;
			while (isTransitioning) {
				isTransitioning = false;

				foreach (var transition in viewTransitions) {
					if (transition.isTransitioning) {
						isTransitioning = true;
						break;
					}
				}
				
				yield return null;
			}
		} else {
			// Even with no transitions, one frame passes before the state changes.
			yield return null;
		}
	}

	protected virtual IEnumerator TransitioningViewClosed () {
		if (viewTransitions != null && viewTransitions.Length > 0) {
			foreach (var transition in viewTransitions) {
				StartCoroutine(transition.TransitioningViewClosed());
			}

			bool isTransitioning = true;
			while (isTransitioning) {
				isTransitioning = false;
				
				foreach (var transition in viewTransitions) {
					if (transition.isTransitioning) {
						isTransitioning = true;
						break;
					}
				}
				
				yield return null;
			}
		} else {
			yield return null;
		}
	}
	
	protected virtual void OnViewLockStateChanged () {
		// Intended to be overridden only
	}

	protected virtual void OnViewReady () {
		RaiseViewReadyEvent();
	}

	protected virtual void OnViewClosed () {
		RaiseViewClosedEvent();
	}

	protected void RaiseViewStartShowingEvent () {
		if (ViewStartShowingEvent != null)
			ViewStartShowingEvent();
	}

	protected void RaiseViewReadyEvent () {
		if (ViewReadyEvent != null)
			ViewReadyEvent();
	}

	protected void RaiseViewStartClosingEvent () {
		if (ViewStartClosingEvent != null)
			ViewStartClosingEvent();
	}

	protected void RaiseViewClosedEvent () {
		if (ViewClosedEvent != null)
			ViewClosedEvent();
	}
	
	/// <summary>
	/// Yield either of these from another coroutine to wait for a state; the wait never ends if
	/// that state is never reached.
	/// </summary>
	public IEnumerator WaitForReady () {
		while (viewState != ViewState.Ready) {
			yield return null;
		} 
	}

	public IEnumerator WaitForClosed () {
		while (viewState != ViewState.Closed) {
			yield return null;
		}
	}

	/// <summary>
	/// These set the state directly, with no lock, no events and no view toggling.
	/// </summary>
	public void BeginTransition () {
		viewState = ViewState.Transitioning;
	}

	public void EndTransition () {
		viewState = ViewState.Ready;
	}

}
