/*
 * Turns mouse drags on a thumb or bar collider into a 0 to 1 progress ratio along the bar's world
 * x extent, mapped linearly onto valueMin to valueMax. Update polls input every frame. A press
 * that raycasts onto either collider starts a drag, holding the button updates the ratio and moves
 * the thumb and optional progress bar, and releasing ends the drag, with an event raised at each
 * stage.
 */
using UnityEngine;

public class SliderControl : MonoBehaviour
{
	public Camera renderCamera;
	public string renderCameraTag = "MainCamera";
	public Collider sliderThumb;
	public Collider sliderBar;
	public Transform progressBar;
	public float valueMin = 0;
	public float valueMax = 1;
	public bool canDrag = true;
	
	
	public event System.Action<SliderControl> SliderDragStartedEvent;
	public event System.Action<SliderControl> SliderDraggingEvent;
	public event System.Action<SliderControl> SliderDragEndedEvent;
	
	
	private float _progressRatio = 0;
	
	private bool isDragging;
	
	
	public float progressRatio
	{
		get
		{
			return _progressRatio;
		}
		set
		{
			// Every write clamps to the 0 to 1 range and repositions the thumb, so sliderThumb and
			// sliderBar must be assigned before the first write.
			_progressRatio = Mathf.Clamp01(value);
			
			UpdateProgressDisplay();
		}
	}
	
	public float selectedValue
	{
		get
		{
			return valueMin + (valueMax - valueMin) * progressRatio;
		}
		set
		{
			// Inverse of the getter and needs valueMax to differ from valueMin: with 10 and 20, a
			// value of 15 gives 0.5, and 25 clamps to 1.
			progressRatio = (value - valueMin) / (valueMax - valueMin);
		}
	}
	
	
	private float sliderBarLeftEdge
	{
		get
		{
			return sliderBar.bounds.min.x;
		}
	}
	
	private float sliderBarWidth
	{
		get
		{
			return sliderBar.bounds.size.x;
		}
	}
	
	
	void Awake()
	{
		// Falls back to the object found by renderCameraTag and logs an error if none is found or
		// it has no Camera.
		if (renderCamera == null)
		{
			GameObject renderCameraGameObject = GameObject.FindWithTag(renderCameraTag);
			if (renderCameraGameObject == null || renderCameraGameObject.GetComponent<Camera>() == null)
			{
				Debug.LogError("Please specify a Render Camera for the ColliderButton");
			}
			else
			{
				renderCamera = renderCameraGameObject.GetComponent<Camera>();
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		UpdateProgressDisplay();
	}
	
	// Update is called once per frame
	void Update()
	{
		ProcessSliderInput();
	}
	
	
	public void Initialize(float progressRatio)
	{
		this.progressRatio = progressRatio;
	}
	
	void ProcessSliderInput()
	{
		if (!canDrag)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hitInfo;
			
			Ray touchRay = renderCamera.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(touchRay, out hitInfo, Mathf.Infinity))
			{
				if (hitInfo.collider == sliderThumb || hitInfo.collider == sliderBar)
				{
					isDragging = true;
					
					if (SliderDragStartedEvent != null)
					{
						SliderDragStartedEvent(this);
					}
				}
			}
		}
		
		if (isDragging)
		{
			if (Input.GetMouseButton(0))
			{
				Vector3 mousePosition = Input.mousePosition;
				// The screen depth is the camera's distance to world z = 0, so the pointer is
				// projected onto that plane when the camera looks along world z.
				mousePosition.z = -renderCamera.transform.position.z;
				Vector3 inputRayPositionAtCamera = renderCamera.ScreenToWorldPoint(mousePosition);
				
				// Example: a bar starting at x = -2 with width 4 and a pointer at x = 1 gives
				// 0.75; pointers past either end clamp to 0 or 1.
				float newProgressRatio = (inputRayPositionAtCamera.x - sliderBarLeftEdge) / sliderBarWidth;
				progressRatio = newProgressRatio;
				
				if (SliderDraggingEvent != null)
				{
					SliderDraggingEvent(this);
				}
			}
			if (Input.GetMouseButtonUp(0))
			{
				isDragging = false;
				
				if (SliderDragEndedEvent != null)
				{
					SliderDragEndedEvent(this);
				}
			}
		}
	}
	
	
	public void UpdateProgressDisplay()
	{
		Vector3 sliderThumbPosition = sliderThumb.transform.position;
		
		// Only the thumb's world x changes; its y and z stay where they are.
		sliderThumbPosition.x = sliderBarLeftEdge + sliderBarWidth * progressRatio;
		
		sliderThumb.transform.position = sliderThumbPosition;
		
		
		if (progressBar != null)
		{
			Vector3 progressBarScale = progressBar.localScale;
			
			// progressBar's x scale is set to the ratio itself, so a bar that is full length at
			// scale 1 shrinks around its pivot.
			progressBarScale.x = progressRatio;
			
			progressBar.localScale = progressBarScale;
		}
	}
}
