/*
 * Captures a camera's view into a Texture2D, optionally cropped to the screen rectangle covered by
 * a collider's bounds. The fixed-width path works out a scale and hands it to the render-texture
 * path, which renders offscreen at that scale and then crops. CaptureScreenshot instead reads the
 * finished frame straight from the screen into a texture the caller supplies.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public static class ScreenshotUtility
{
	public static Texture2D CaptureScreenRenderTextureFixedWidth(Camera renderCamera, Collider cropAreaCollider, int width)
	{
		float screenWidth = Screen.width;

		if (cropAreaCollider != null)
		{
			Bounds bounds = cropAreaCollider.bounds;
			Vector3 minPoint = renderCamera.WorldToScreenPoint(bounds.min);
			Vector3 maxPoint = renderCamera.WorldToScreenPoint(bounds.max);

			float minX = Mathf.Clamp(minPoint.x, 0, screenWidth);
			float maxX = Mathf.Clamp(maxPoint.x, 0, screenWidth);

			screenWidth = maxX - minX;
		}

		// The scale maps the crop width onto the requested width. Example: width 1024 with a
		// collider covering 512 screen pixels gives scale 2, so the whole screen is rendered at
		// twice its size.
		float scale = width / screenWidth;

		return CaptureScreenRenderTexture(renderCamera, cropAreaCollider, scale);
	}

	public static Texture2D CaptureScreenRenderTexture(Camera renderCamera, Collider cropAreaCollider, float scale = 1)
	{
		int width = Mathf.RoundToInt(Screen.width * scale);
		int height = Mathf.RoundToInt(Screen.height * scale);

		// The camera renders into a temporary texture with a 24-bit depth buffer at the scaled
		// screen size, and the texture is released once its pixels are read.
		RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);

		renderCamera.targetTexture = renderTexture;

		Texture2D originalTexture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);

		renderCamera.Render();

		// ReadPixels reads from the active render texture, so it must be set before the read and
		// cleared afterward, along with the camera target.
		RenderTexture.active = renderTexture;
		originalTexture.ReadPixels(new Rect(0, 0, originalTexture.width, originalTexture.height), 0, 0);
		originalTexture.Apply();

		renderCamera.targetTexture = null;
		RenderTexture.active = null;

		RenderTexture.ReleaseTemporary(renderTexture);
		renderCamera.ResetAspect();

		if (cropAreaCollider == null)
		{
			return originalTexture;
		}

		Bounds bounds = cropAreaCollider.bounds;
		Vector3 minPoint = renderCamera.WorldToScreenPoint(bounds.min);
		Vector3 maxPoint = renderCamera.WorldToScreenPoint(bounds.max);

		// The collider corners are scaled by the same factor as the render and clamped to the
		// texture so that GetPixels stays inside it. A corner at x 100 with scale 2 becomes 200.
		int roundedMinPointX = Mathf.RoundToInt(minPoint.x * scale);
		int roundedMaxPointX = Mathf.RoundToInt(maxPoint.x * scale);
		int roundedMinPointY = Mathf.RoundToInt(minPoint.y * scale);
		int roundedMaxPointY = Mathf.RoundToInt(maxPoint.y * scale);

		roundedMinPointX = Mathf.Clamp(roundedMinPointX, 0, originalTexture.width);
		roundedMaxPointX = Mathf.Clamp(roundedMaxPointX, 0, originalTexture.width);
		roundedMinPointY = Mathf.Clamp(roundedMinPointY, 0, originalTexture.height);
		roundedMaxPointY = Mathf.Clamp(roundedMaxPointY, 0, originalTexture.height);

		int resultTextureWidth = roundedMaxPointX - roundedMinPointX;
		int resultTextureHeight = roundedMaxPointY - roundedMinPointY;

		Texture2D resultTexture = new Texture2D(resultTextureWidth, resultTextureHeight);
		resultTexture.SetPixels(originalTexture.GetPixels(roundedMinPointX, roundedMinPointY, resultTextureWidth, resultTextureHeight));
		resultTexture.Apply();

		// The full-size capture is destroyed once the cropped copy exists.
		GameObject.Destroy(originalTexture);

		return resultTexture;
	}

	public static IEnumerator CaptureScreenshot(Camera renderCamera, Collider cropAreaCollider, Texture2D resultTexture)
    {
        // Waiting for the end of the frame lets ReadPixels take the fully rendered frame from the
        // screen, and the texture is resized to the rounded crop rect before the read. The
        // collider must not be null here.
        yield return new WaitForEndOfFrame();

        Vector3 cropAreaMin = renderCamera.WorldToScreenPoint(cropAreaCollider.bounds.min);
        Vector3 cropAreaMax = renderCamera.WorldToScreenPoint(cropAreaCollider.bounds.max);

        Rect captureRect = new Rect();
        captureRect.xMin = Mathf.RoundToInt(cropAreaMin.x);
        captureRect.xMax = Mathf.RoundToInt(cropAreaMax.x);
        captureRect.yMin = Mathf.RoundToInt(cropAreaMin.y);
        captureRect.yMax = Mathf.RoundToInt(cropAreaMax.y);

        resultTexture.Resize(Mathf.RoundToInt(captureRect.width), Mathf.RoundToInt(captureRect.height));

        resultTexture.ReadPixels(captureRect, 0, 0);
        resultTexture.Apply();
    }
}
