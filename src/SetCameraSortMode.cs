/*
 * Applies sortMode to this object's camera once, at start.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class SetCameraSortMode : MonoBehaviour {

	public TransparencySortMode sortMode;

	void Start()
	{
		GetComponent<Camera>().transparencySortMode = sortMode;
	}
}
