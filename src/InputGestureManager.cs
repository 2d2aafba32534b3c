/*
 * Persistent singleton that turns the mouse scroll wheel and two-finger pinches into one static
 * PinchInputEvent carrying a float delta. Each Update checks the mouse first, then touches, and
 * both skip the work when nothing is subscribed. Touch deltas are the change in finger distance
 * divided by screen width, which makes them independent of resolution. Scroll values are passed on
 * as Unity reports them, so listeners receive values on two different scales.
 */
using UnityEngine;

public class InputGestureManager : MonoBehaviour {


	public static event System.Action<float> PinchInputEvent;

	private static InputGestureManager instance;

	private Vector3 mouseTwistPivot;
	private Vector3 previousMousePosition;

	public float minPinchNormalizedDistance = 0.01F;
	public float minPinchDirectionDotProduct = -0.7F;


	
	/// <summary>
	/// The first instance claims the static slot and survives scene loads; any later copy destroys
	/// its whole GameObject.
	/// </summary>
	private void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(instance.gameObject);
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clearing only when this is the registered instance keeps a destroyed duplicate from emptying
	/// the live one's slot.
	/// </summary>
	private void OnDestroy () {
		if (instance == this)
			instance = null;
	}

	
	private void Update () {
		UpdateMousePinch();
		UpdateTouchPinchGesture();
	}

	private void UpdateTouchPinchGesture () {
		if (PinchInputEvent == null)
			return;

		if (Input.touchCount == 2) {
			var touchZero = Input.touches[0];
			var touchOne = Input.touches[1];
			
			// Needs at least one finger moving, and each finger must have either just begun or be
			// moving.
			if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved) {

				if (touchZero.phase == TouchPhase.Began || touchZero.phase == TouchPhase.Moved) {
					if (touchOne.phase == TouchPhase.Began || touchOne.phase == TouchPhase.Moved) {
						var vectorDistanceExtremities = touchOne.position - touchZero.position;
						var distanceExtremities = vectorDistanceExtremities.magnitude;
						
						// The previous frame's positions are rebuilt by subtracting each touch's
						// deltaPosition.
						var vectorDistanceExtremitiesPreviousFrame = (touchOne.position - touchOne.deltaPosition) - (touchZero.position - touchZero.deltaPosition);
						var distanceExtremitiesPreviousFrame = vectorDistanceExtremitiesPreviousFrame.magnitude;
						
						var deltaMagnitudeDiff = distanceExtremities - distanceExtremitiesPreviousFrame;
						
						// Example: fingers now 300 px apart that were 280 px apart, on a 1000
						// px-wide screen, give 20 / 1000 = 0.02. Spreading is positive and
						// pinching is negative.
						var deltaMagnitudeDiffNormalizedByScreenWidth = deltaMagnitudeDiff / Screen.width;
						
						if (PinchInputEvent != null)
							PinchInputEvent(deltaMagnitudeDiffNormalizedByScreenWidth);
					}
				}
			}
		}
	}

	private void UpdateMousePinch () {
		if (PinchInputEvent == null)
			return;
		
		var mouseScrollWheelValue = Input.GetAxis("Mouse ScrollWheel");

		if (Mathf.Abs(mouseScrollWheelValue) > 0) {
			PinchInputEvent(mouseScrollWheelValue);
		}
	}
}
