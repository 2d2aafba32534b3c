/*
 * Pins an object to the edges, centre or full span of the render camera's view at the object's
 * depth, moving it and optionally rescaling it. Awake resolves the camera and records the starting
 * scale, which SetPlacement uses as the default and for aspect ratios. SetPlacement runs once in
 * Awake and again every frame when setPlacementInUpdate is set. With constrainProportions,
 * stretching along one axis rescales the other by the original ratio unless both axes stretch.
 */
using UnityEngine;

public class ObjectPlacementController : MonoBehaviour
{
	public Camera renderCamera;
	public string renderCameraTag = "MainCamera";
	
	/// <summary>
	/// Multiplies the visible world span when stretching; with 1, a view 10 units wide becomes an x
	/// scale of 10 before margins.
	/// </summary>
	public float scalePerMeter = 1;
	
	public HorizontalAlignment horizontalAlignment;
	public VerticalAlignment verticalAlignment;
	public Margin margin;
	public bool constrainProportions = true;
	public ObjectPlane objectPlane;
	/// <summary>
	/// When set, the computed coordinates go to localPosition rather than position, although the
	/// screen edges they come from are world coordinates.
	/// </summary>
	public bool isRelative;
	public bool setPlacementInUpdate;
	
	/// <summary>
	/// Starting scale captured in Awake; for the XZ plane the vertical value is the z scale. Axes
	/// that are not stretched fall back to these values.
	/// </summary>
	private float originalHorizontalScale;
	private float originalVerticalScale;
	
	
	[System.Serializable]
	public class Margin
	{
		public float left;
		public float top;
		public float right;
		public float bottom;
		
		public Margin()
		{}
		
		public Margin(float left, float top, float right, float bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}
	}
	
	public enum HorizontalAlignment
	{
		None,
		Left,
		Center,
		Right,
		Stretch
	}
	
	public enum VerticalAlignment
	{
		None,
		Top,
		Center,
		Bottom,
		Stretch
	}
	
	public enum ObjectPlane
	{
		XY,
		XZ
	}
	
	
	void Awake()
	{
		if (renderCamera == null)
		{
			// Takes the first camera in Camera.allCameras whose tag matches; if none matches,
			// renderCamera stays null.
			foreach (Camera cam in Camera.allCameras)
			{
				if (cam.tag == renderCameraTag)
				{
					renderCamera = cam;
					break;
				}
			}
		}
		
		originalHorizontalScale = transform.localScale.x;
		originalVerticalScale = transform.localScale.y;
		// For an object lying in the XZ plane, its on-screen vertical extent comes from its z
		// scale.
		if (objectPlane == ObjectPlane.XZ)
		{
			originalVerticalScale = transform.localScale.z;
		}
		
		SetPlacement();
	}
	
	void Update()
	{
		if (setPlacementInUpdate)
		{
			SetPlacement();
		}
	}
	
	void SetPlacement()
	{
		Transform cachedTransform = transform;
		
		// Edges are sampled at the object's world z even when isRelative is set, so the placement
		// fits the view at that depth.
		Vector3 screenBottomLeftWorldPoint = GetScreenBottomLeftWorldPoint(cachedTransform.position.z, renderCamera);
		Vector3 screenTopRightWorldPoint = GetScreenTopRightWorldPoint(cachedTransform.position.z, renderCamera);
		
		Vector3 targetPosition = new Vector3();
		
		if (isRelative)
		{
			targetPosition = cachedTransform.localPosition;
		}
		else
		{
			targetPosition = cachedTransform.position;
		}
		
		
		// An axis set to None keeps its current coordinate, and its scale resets to the original
		// value unless the other axis stretches with constrainProportions.
		float targetHorizontalScale = originalHorizontalScale;
		float targetVerticalScale = originalVerticalScale;
		
		
		// X Axis
		switch (horizontalAlignment)
		{
		case HorizontalAlignment.Left:
			targetPosition.x = screenBottomLeftWorldPoint.x + margin.left;
			break;
		case HorizontalAlignment.Right:
			targetPosition.x = screenTopRightWorldPoint.x - margin.right;
			break;
		case HorizontalAlignment.Center:
			targetPosition.x = (screenBottomLeftWorldPoint.x + screenTopRightWorldPoint.x) / 2;
			break;
		case HorizontalAlignment.Stretch:
			// Margins are subtracted from scale directly, not multiplied by scalePerMeter.
			// Example: a view 10 wide, scalePerMeter 1, left margin 1 and right margin 2 give
			// scale 7 and x = centre + 0.5 - 1 = centre - 0.5.
			targetHorizontalScale = (screenTopRightWorldPoint.x - screenBottomLeftWorldPoint.x) * scalePerMeter;
			targetHorizontalScale -= margin.left + margin.right;
			
			targetPosition.x = (screenBottomLeftWorldPoint.x + screenTopRightWorldPoint.x) / 2;
			targetPosition.x += margin.left / 2;
			targetPosition.x -= margin.right / 2;
			
			if (constrainProportions && verticalAlignment != VerticalAlignment.Stretch)
			{
				// Keeps the original aspect: an object originally 2 by 1 that is stretched to 8
				// wide becomes 8 by 4.
				targetVerticalScale = targetHorizontalScale * originalVerticalScale / originalHorizontalScale;
			}
			break;
		}
		
		// Y Axis
		switch (verticalAlignment)
		{
		case VerticalAlignment.Top:
			targetPosition.y = screenTopRightWorldPoint.y - margin.top;
			break;
		case VerticalAlignment.Center:
			targetPosition.y = (screenTopRightWorldPoint.y + screenBottomLeftWorldPoint.y) / 2;
			break;
		case VerticalAlignment.Bottom:
			targetPosition.y = screenBottomLeftWorldPoint.y + margin.bottom;
			break;
		case VerticalAlignment.Stretch:
			// The bottom margin raises the centre and the top margin lowers it, each by half,
			// mirroring the horizontal case.
			targetPosition.y = (screenTopRightWorldPoint.y + screenBottomLeftWorldPoint.y) / 2;
			targetPosition.y += margin.bottom / 2;
			targetPosition.y -= margin.top / 2;
			
			targetVerticalScale = (screenTopRightWorldPoint.y - screenBottomLeftWorldPoint.y) * scalePerMeter;
			targetVerticalScale -= margin.top + margin.bottom;
			
			if (constrainProportions && horizontalAlignment != HorizontalAlignment.Stretch)
			{
				targetHorizontalScale = targetVerticalScale * originalHorizontalScale / originalVerticalScale;
			}
			break;
		}
		
		
		// Moving
		if (isRelative)
		{
			cachedTransform.localPosition = targetPosition;
		}
		else
		{
			cachedTransform.position = targetPosition;
		}
		
		
		// Scaling
		Vector3 targetScale = cachedTransform.localScale;
		
		// Only x and the chosen vertical axis are overwritten; the remaining axis keeps its
		// current scale.
		targetScale.x = targetHorizontalScale;
		
		if (objectPlane == ObjectPlane.XZ)
		{
			targetScale.z = targetVerticalScale;
		}
		else
		{
			targetScale.y = targetVerticalScale;
		}
		
		cachedTransform.localScale = targetScale;
	}
	
	
	public static Vector3 GetScreenBottomLeftWorldPoint(float positionZ, Camera renderCamera)
	{
		// ViewportToWorldPoint reads z as a distance along the camera's forward axis, so the world
		// z difference gives the right depth only for a camera looking along world z.
		float depthOffsetToCamera = positionZ - renderCamera.transform.position.z;
		
		return renderCamera.ViewportToWorldPoint(new Vector3(0, 0, depthOffsetToCamera));
	}
	
	public static Vector3 GetScreenTopRightWorldPoint(float positionZ, Camera renderCamera)
	{
		float depthOffsetToCamera = positionZ - renderCamera.transform.position.z;
		
		return renderCamera.ViewportToWorldPoint(new Vector3(1, 1, depthOffsetToCamera));
	}
}
