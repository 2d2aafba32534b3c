/*
 * Sets orthographic size to half the screen height, so one world unit maps to one pixel.
 */
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour
{
	public Camera targetCamera;

	void Awake()
	{
		targetCamera.orthographicSize = Screen.height / 2.0f;	
	}
}
