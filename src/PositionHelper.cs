/*
 * Converts camera viewport corners into world points at a given distance and places
 * screen-anchored positions from them. GetAnchorWorldPosition builds on the two corner methods,
 * taking x and y from the corners and z from the camera. GetWorldUnitPerPixel gives the world size
 * of one screen pixel, for turning pixel sizes into world units.
 */
using UnityEngine;

public static class PositionHelper
{
	public const float DefaultCameraDistance = 10;

	public static Vector3 GetScreenBottomLeftWorldPoint(Camera renderCamera, float distanceToRenderCamera = DefaultCameraDistance)
	{
		return renderCamera.ViewportToWorldPoint(new Vector3(0, 0, distanceToRenderCamera));
	}

	public static Vector3 GetScreenTopRightWorldPoint(Camera renderCamera, float distanceToRenderCamera = DefaultCameraDistance)
	{
		return renderCamera.ViewportToWorldPoint(new Vector3(1, 1, distanceToRenderCamera));
	}

	public static Vector3 GetAnchorWorldPosition(Camera renderCamera, Anchor anchor, float marginX, float marginY, float distanceToRenderCamera = DefaultCameraDistance)
	{
		Vector3 anchorPosition = new Vector3();
		// z comes from the camera's own z plus the distance, not from the corner points.
		anchorPosition.z = renderCamera.transform.position.z + distanceToRenderCamera;

		Vector3 screenBottomLeft = GetScreenBottomLeftWorldPoint(renderCamera, distanceToRenderCamera);
		Vector3 screenTopRight = GetScreenTopRightWorldPoint(renderCamera, distanceToRenderCamera);

		// Margins move the point inward from the named edge, and center axes take the midpoint and
		// ignore the margin. Example: corners at x -8 and 8 with UpperRight and marginX 1 give x
		// 7. An anchor value not listed here leaves x and y at 0.
		switch (anchor)
		{
		case Anchor.UpperLeft:
			anchorPosition.x = screenBottomLeft.x + marginX;
			anchorPosition.y = screenTopRight.y - marginY;
			break;

		case Anchor.UpperCenter:
			anchorPosition.x = (screenTopRight.x + screenBottomLeft.x) / 2;
			anchorPosition.y = screenTopRight.y - marginY;
			break;

		case Anchor.UpperRight:
			anchorPosition.x = screenTopRight.x - marginX;
			anchorPosition.y = screenTopRight.y - marginY;
			break;

		case Anchor.MiddleLeft:
			anchorPosition.x = screenBottomLeft.x + marginX;
			anchorPosition.y = (screenTopRight.y + screenBottomLeft.y) / 2;
			break;

		case Anchor.MiddleCenter:
			anchorPosition.x = (screenTopRight.x + screenBottomLeft.x) / 2;
			anchorPosition.y = (screenTopRight.y + screenBottomLeft.y) / 2;
			break;

		case Anchor.MiddleRight:
			anchorPosition.x = screenTopRight.x - marginX;
			anchorPosition.y = (screenTopRight.y + screenBottomLeft.y) / 2;
			break;

		case Anchor.LowerLeft:
			anchorPosition.x = screenBottomLeft.x + marginX;
			anchorPosition.y = screenBottomLeft.y + marginY;
			break;

		case Anchor.LowerCenter:
			Debug.Log(screenBottomLeft.x);
			anchorPosition.x = (screenTopRight.x + screenBottomLeft.x) / 2;
			anchorPosition.y = screenBottomLeft.y + marginY;
			break;
			
		case Anchor.LowerRight:
			anchorPosition.x = screenTopRight.x - marginX;
			anchorPosition.y = screenBottomLeft.y + marginY;
			break;
		}

		return anchorPosition;
	}

	public static float GetWorldUnitPerPixel(Camera renderCamera, float distanceToRenderCamera = DefaultCameraDistance)
	{
		float worldScreenHeight = 0;

		// Orthographic size is half the view height, and the distance only matters for a
		// perspective camera, where it sets the frustum height. Example: size 5 on a
		// 1000-pixel-high screen gives 10 / 1000 = 0.01 units per pixel, and a 60 degree field of
		// view at distance 10 spans about 11.55 units.
		if (renderCamera.orthographic)
		{
			worldScreenHeight = renderCamera.orthographicSize * 2;
		}
		else
		{
			worldScreenHeight = 2.0f * distanceToRenderCamera * Mathf.Tan(renderCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		return worldScreenHeight / Screen.height;
	}
}
