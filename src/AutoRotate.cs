using UnityEngine;

public class AutoRotate : MonoBehaviour {

	public Vector3 localRotationAmount;

	
	private Transform thisTransform;
	
	// Use this for initialization
	void Awake () {
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Degrees per second. Smoothed delta time softens jumps from frame spikes.
		thisTransform.localEulerAngles += localRotationAmount * Time.smoothDeltaTime;
	}
}
