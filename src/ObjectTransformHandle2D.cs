/*
 * Lets the left mouse button move, rotate and scale a 2D target within its x/y plane. A press
 * raycasts from renderCamera: hitting one of the four control points selects RotateScale, hitting
 * the target's collider selects Translate, and anything else leaves None. While the button is
 * held, each frame applies the world-space mouse movement since previousDragPosition in the chosen
 * mode. Every frame the bounds outline is then refreshed and the control points are moved onto its
 * first four vertices.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectTransformHandle2D : MonoBehaviour
{
	public enum TransformMode
	{
		None,
		Translate,
		RotateScale
	}
	
	public Camera renderCamera;
	public string renderCameraTag = "MainCamera";
	
	public Transform target;
	public BoundsOutlineRenderer2D boundsOutlineRenderer;
	
	public Collider controlPointPrefab;
	public float controlPointOffsetZ = -0.1f;
	
	public float scaleMin = 1;
	public float scaleMax = 20;
	
	public event System.Action LostFocusEvent;
	
	private Collider targetCollider;
	private List<Collider> controlPoints = new List<Collider>(4);
	private Vector3 previousDragPosition;
	private TransformMode transformMode;
	
	void Awake () 
	{
		if(renderCamera == null)
		{
			renderCamera = CameraHelper.FindCameraByTag(renderCameraTag);
		}

		// Four points, one for each outline vertex read by ArrangeControlPoints. They are parented
		// to this handle, not to the target.
		for(int i = 0; i < 4; i++) 
		{
			Collider instance = Instantiate(controlPointPrefab);
			controlPoints.Add(instance);
			instance.transform.parent = this.transform;
		}
	}
	
	void Start()
	{
		targetCollider = target.GetComponent<Collider>();
		
		boundsOutlineRenderer.targetCollider = targetCollider;
	}
	
	void Update () 
	{
		if(Input.GetMouseButtonDown(0)) 
		{
			// Reset first so that a press which hits nothing, or hits another collider, stays None
			// and raises LostFocusEvent on release.
			transformMode = TransformMode.None;
			
			RaycastHit hitInfo;
			Ray ray = renderCamera.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity)) 
			{
				if(controlPoints.Contains(hitInfo.collider))
				{
					transformMode = TransformMode.RotateScale;
				}
				else if (hitInfo.collider == targetCollider)
				{
					transformMode = TransformMode.Translate;
				}
				
				previousDragPosition = renderCamera.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		else if(Input.GetMouseButton(0)) 
		{
			if(transformMode == TransformMode.Translate || transformMode == TransformMode.RotateScale)
			{
				Vector3 mouseDragPosition = renderCamera.ScreenToWorldPoint(Input.mousePosition);
				
				Vector3 dragDistance = mouseDragPosition - previousDragPosition;
				// z is dropped so the target only moves within its x/y plane.
				dragDistance.z = 0;
				
				if(transformMode == TransformMode.Translate)
				{
					// Translate
					target.position += dragDistance;
				}
				else if(transformMode == TransformMode.RotateScale)
				{
					Vector3 prevDragToTargetV = previousDragPosition - target.position;
					prevDragToTargetV.z = 0;
					
					Vector3 currDragToTargetV = mouseDragPosition - target.position;
					currDragToTargetV.z = 0;
					
					// Scale
					float forwardLengthPrev = prevDragToTargetV.magnitude;
					float forwardLength = currDragToTargetV.magnitude;
					float deltaDistance = forwardLength - forwardLengthPrev;
					
					Vector3 scale = target.localScale;
					
					float aspectRatio = scale.x / scale.y;
					
					// Both axes grow by the change in the pointer's distance from the target. If
					// an axis leaves [scaleMin, scaleMax], it is clamped and the other axis is
					// rebuilt from the ratio taken before the change. E.g. scale (2, 4) has ratio
					// 0.5, and a delta of -1.5 gives (0.5, 2.5); x is clamped to 1, y becomes 2,
					// and the result is (1, 2).
					scale += new Vector3(1, 1, 0) * deltaDistance;
					if (scale.x < scaleMin || scale.x > scaleMax)
					{
						scale.x = Mathf.Clamp(scale.x, scaleMin, scaleMax);
						scale.y = scale.x / aspectRatio;
					}
					if (scale.y < scaleMin || scale.y > scaleMax)
					{
						scale.y = Mathf.Clamp(scale.y, scaleMin, scaleMax);
						scale.x = scale.y * aspectRatio;
					}
					
					target.localScale = scale;
					
					// Rotate
					float rotationPolarity = 
						Mathf.Sign(Vector3.Cross(prevDragToTargetV, currDragToTargetV).z);
					float rotationAngle = 
						Vector3.Angle(currDragToTargetV, prevDragToTargetV) * rotationPolarity;
					
					target.Rotate(0, 0, rotationAngle);
				}
				previousDragPosition = mouseDragPosition;
			}
		}
		else if(Input.GetMouseButtonUp(0)) 
		{
			if(transformMode == TransformMode.None)
			{
				RaiseLostFocusEvent();
			}
			transformMode = TransformMode.None;
		}
		
		// Kept disabled and updated explicitly here, so the outline vertices are recomputed after
		// this frame's transform change and before ArrangeControlPoints reads them.
		if(boundsOutlineRenderer.enabled)
		{
			boundsOutlineRenderer.enabled = false;
		}
		boundsOutlineRenderer.Update();
		
		ArrangeControlPoints();
	}
	
	/// <summary>
	/// Switches the target at runtime and refreshes the outline and control points at once, instead
	/// of waiting for the next Update.
	/// </summary>
	public void SetUpTarget(Transform target) 
	{
		this.target = target;
		targetCollider = target.GetComponent<Collider>();
		boundsOutlineRenderer.targetCollider = targetCollider;
		boundsOutlineRenderer.Update();
		ArrangeControlPoints();
	}
	
	public void StartDragTarget()
	{
		transformMode = TransformMode.Translate;
		previousDragPosition = renderCamera.ScreenToWorldPoint(Input.mousePosition);
	}
	
	private void ArrangeControlPoints()
	{
		Vector3 vertex = new Vector3();
		for(int i = 0; i < 4; i++) 
		{
			vertex = boundsOutlineRenderer.vertices[i];
			vertex.z += controlPointOffsetZ;
			controlPoints[i].transform.position = vertex;
		}
	}
	
	private void RaiseLostFocusEvent()
	{
		if(LostFocusEvent != null)
		{
			LostFocusEvent();
		}
	}
}
