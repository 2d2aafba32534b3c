/*
 * Letterboxes or pillarboxes the camera once in Awake by setting its pixel rect to the configured
 * width-to-height ratio. It fills either the full screen width or the full height and centres the
 * other axis.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraViewportRatioController : MonoBehaviour {

	public enum AspectType {
		Width,
		Height
	}


	#region Editor

	public AspectType aspectType;

	public float aspectRatioWidth = 2;
	public float aspectRatioHeight = 3;

	#endregion
	
	
	
	void Awake () {
		var targetRect = new Rect();

		if (aspectType == AspectType.Width) {
			targetRect.width = Screen.width;
			// Example: on a 1080x1920 screen with a 2:3 ratio, height = 1080 / 2 * 3 = 1620 and y
			// = (1920 - 1620) / 2 = 150.
			targetRect.height = (targetRect.width / aspectRatioWidth) * aspectRatioHeight;
			targetRect.y = (Screen.height - targetRect.height) / 2;
		} else if (aspectType == AspectType.Height) {
			targetRect.height = Screen.height;
			targetRect.width = (targetRect.height / aspectRatioHeight) * aspectRatioWidth;
			targetRect.x = (Screen.width - targetRect.width) / 2;
		}

		GetComponent<Camera>().pixelRect = targetRect;
	}
}
