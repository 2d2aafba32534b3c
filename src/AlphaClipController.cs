/*
 * Copies the world-space bounds of a collider into four float properties (_ClipRectTop,
 * _ClipRectLeft, _ClipRectBottom, _ClipRectRight) on a renderer's material for its shader to read.
 * It does this every LateUpdate, and UpdateClipping is public so callers can refresh the values
 * mid-frame.
 */
using UnityEngine;

public class AlphaClipController : MonoBehaviour {


	#region Editor

	public Renderer targetRenderer;
	public Collider clipRectCollider;

	#endregion


	private float clipRectTop;
	private float clipRectLeft;
	private float clipRectBottom;
	private float clipRectRight;
	private Bounds clipRectBounds;

	
	/// <summary>
	/// LateUpdate runs after all Update calls, so the rectangle includes any collider movement made
	/// this frame.
	/// </summary>
	private void LateUpdate () {
		UpdateClipping();
	}

	public void UpdateClipping () {
		// Bounds are axis-aligned, and only their x and y extents are used; depth is ignored.
		clipRectBounds = clipRectCollider.bounds;

		clipRectLeft = clipRectBounds.min.x;
		clipRectRight = clipRectBounds.max.x;
		clipRectBottom = clipRectBounds.min.y;
		clipRectTop = clipRectBounds.max.y;

		targetRenderer.material.SetFloat("_ClipRectTop", clipRectTop);
		targetRenderer.material.SetFloat("_ClipRectLeft", clipRectLeft);
		targetRenderer.material.SetFloat("_ClipRectBottom", clipRectBottom);
		targetRenderer.material.SetFloat("_ClipRectRight", clipRectRight);
	}

}
