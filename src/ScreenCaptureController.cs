/*
 * Component that captures its camera's view cropped to a collider's screen area, either at screen
 * resolution or scaled so the result is about fixedTextureWidth pixels wide.
 */
using UnityEngine;

public class ScreenCaptureController : MonoBehaviour
{
	public Camera captureCamera;
	public Collider captureAreaCollider;

    public bool useFixedTextureWidth;
    public int fixedTextureWidth = 1024;

	public Texture2D Capture()
	{
        if (useFixedTextureWidth)
        {
            return ScreenshotUtility.CaptureScreenRenderTextureFixedWidth(captureCamera, captureAreaCollider, fixedTextureWidth);
        }
        else
        {
            return ScreenshotUtility.CaptureScreenRenderTexture(captureCamera, captureAreaCollider);
        }
	}
}
