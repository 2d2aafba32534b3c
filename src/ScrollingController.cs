using System;
using UnityEngine;

/// <summary>
/// Handles scrolling touch/drag in a transform.
/// </summary>
public class ScrollingController : MonoBehaviour
{
    public enum ScrollDirectionType
    {
        Horizontal,
        Vertical,
        Both
    }

    public enum BoundsExceedingBehaviour
    {
        /// <summary>
        /// The position will stop exactly when it reaches the border.
        /// </summary>
        Clamp,

        /// <summary>
        /// The position will bounce back slightly when it exceeds the border.
        /// </summary>
        Bounce,

        /// <summary>
        /// The position will wrap around to the other side of the border.
        /// </summary>
        Wrap
    }

    /// <summary>
    /// Arguments: (Vector3 dragPositionDelta)
    /// </summary>
    public event Action<Vector3> DragEndedEvent;

    public Camera scrollAreaCamera;

    public string scrollAreaCameraTag = "MainCamera";

    public bool raycastOnScrollAreaOnly = true;

    public LayerMask raycastLayer = -1;

    /// <summary>
    /// Target: The object that will be affected by the scrolling.
    /// </summary>
    public Transform target;

    /// <summary>
    /// Scroll area.
    /// </summary>
    public Collider scrollArea;

    public ScrollDirectionType scrollDirectionType;

    public float scrollAmountXMin = 0;
    public float scrollAmountXMax = 10;

    public float scrollAmountYMin = 0;
    public float scrollAmountYMax = 10;

    public float dragSpeed = 1;

    public float scrollSpeedMax = 2000;

    public float scrollSpeedMin = 1;

    public float minStartDragPositionDelta;

    public float inertiaMultiplier = 1;

    public float momentumMagnitudeMin = .5f;

    public float scrollVelocityDampMultiplier = 0.9f;

    public float scrollVelocityBrakeMultiplierWhenDragging = 0.8f;

    public float scrollVelocityBrakeMultiplierWhenOutOfBounds = 0.9f;

    public BoundsExceedingBehaviour boundsExceedingBehaviour = BoundsExceedingBehaviour.Bounce;

    public float bounciness = 8;

    public float targetPositionSmoothDampTime;

    public bool reverseDragDirection;

    public bool canDrag = true;

    public bool isStartDragOnScrollArea
    {
        get;
        private set;
    }

    public bool isDragging
    {
        get;
        private set;
    }

    /// <summary>
    /// If enabled, the scroll update loop must be triggered by <see cref="UpdateScrolling"/>.
    /// </summary>
    public bool updateManually;

    public Vector3 scrollAmount
    {
        get;
        private set;
    }

    private Vector3 _scrollVelocity;
    public Vector3 scrollVelocity
    {
        get
        {
            return _scrollVelocity;
        }
        private set
        {
            // The setter zeroes the locked axis, so inertia or momentum cannot move a single-axis
            // scroller sideways.
            _scrollVelocity = value;

            if(scrollDirectionType == ScrollDirectionType.Horizontal)
                _scrollVelocity.y = 0;

            else if(scrollDirectionType == ScrollDirectionType.Vertical)
                _scrollVelocity.x = 0;
        }
    }

    private int dragFingerId = -1;

    private Vector3 initialScrollAmount = Vector3.zero;

    private Vector3 previousDragPosition;

    private float previousDragTime;

    private Vector3 dragPositionDelta;

    private Vector3 targetPositionSmoothDampVelocity = Vector3.zero;

    public int dragDirectionSign
    {
        get
        {
            if(reverseDragDirection)
                return -1;

            return 1;
        }
    }

    private void Awake()
    {
        // Getting the scroll area camera.
        if(scrollAreaCamera == null)
            scrollAreaCamera = CameraHelper.FindCameraByTag(scrollAreaCameraTag, Camera.main);

        // The target's position determines the initial scrolling amount.
        if(target != null)
        {
            // Scroll amount is in world units and starts at the target's position, so the x and y
            // bounds are world coordinates of the target.
            scrollAmount = new Vector3(target.position.x, target.position.y, 0);
            initialScrollAmount = scrollAmount;
        }
    }

    /// <summary>
    /// Dropping the drag and velocity stops the inertia from resuming when the component is enabled
    /// again.
    /// </summary>
    private void OnDisable()
    {
        CancelDrag();
        Stop();
    }

    /// <summary>
    /// Reset this controller to the initial scrolling amount (given at the Awake method).
    /// </summary>
    public void Reset()
    {
        scrollAmount = initialScrollAmount;

        CancelDrag();
        Stop();
    }

    private void Update()
    {
        // If is updating manually, don't update on Update().
        if(updateManually)
            return;

        UpdateScrolling();
    }

    /// <summary>
    /// Update the scrolling amount and the target position.
    /// </summary>
    public void UpdateScrolling()
    {
        // Only mouse input is processed here; touch scrolling is not called from this loop.
        if(canDrag)
            ProcessMouseScrolling();

        // Per-frame damping, so slowdown depends on frame rate: at 0.9 and 60 fps, velocity falls
        // to about 0.18% within one second.
        scrollVelocity *= scrollVelocityDampMultiplier;

        if(IsOutOfScrollBounds())
            scrollVelocity *= scrollVelocityBrakeMultiplierWhenOutOfBounds;

        if(scrollVelocity.magnitude < scrollSpeedMin)
            scrollVelocity = Vector3.zero;

        // While dragging, position comes only from the pointer delta, so stored velocity does not
        // add to it.
        if(!isDragging)
            scrollAmount += scrollVelocity * Time.deltaTime;

        switch(boundsExceedingBehaviour)
        {
            case BoundsExceedingBehaviour.Clamp:
                ClampScrollAmount();
                break;

            case BoundsExceedingBehaviour.Bounce:
                BounceBackScrollAmount();
                break;

            case BoundsExceedingBehaviour.Wrap:
                WrapScrollAmount();
                break;
        }

        UpdateTargetPosition();
    }

    /// <summary>
    /// Stop the scrolling inertia.
    /// </summary>
    public void Stop()
    {
        scrollVelocity = Vector3.zero;
    }

    public void SetScrollAmount(Vector3 scrollAmount)
    {
        this.scrollAmount = scrollAmount;
    }

    public void IncreaseScrollAmount(Vector3 amount)
    {
        scrollAmount += amount;
    }

    public void DecreaseScrollAmount(Vector3 amount)
    {
        scrollAmount -= amount;
    }

    /// <summary>
    /// Returns true if the position is within the scroll area, false otherwise.
    /// </summary>
    public bool IsWithinScrollArea(Vector3 screenPosition)
    {
        Ray ray = scrollAreaCamera.ScreenPointToRay(screenPosition);
        RaycastHit hit;

        if(raycastOnScrollAreaOnly)
            return scrollArea.Raycast(ray, out hit, Mathf.Infinity);

        // With raycastOnScrollAreaOnly off, the nearest hit on raycastLayer must be the scroll
        // area itself, so anything in front of it blocks the drag.
        return (Physics.Raycast(ray, out hit, Mathf.Infinity, raycastLayer) &&
                hit.collider == scrollArea);
    }

    public bool IsOutOfScrollBounds()
    {
        return (scrollAmount.x < scrollAmountXMin ||
                scrollAmount.x > scrollAmountXMax ||
                scrollAmount.y < scrollAmountYMin ||
                scrollAmount.y > scrollAmountYMax);
    }

    private void StartDrag(Vector3 screenPosition)
    {
        // Without a scroll area collider, a press anywhere starts a drag.
        isStartDragOnScrollArea = true;

        // Is there a scroll area collider?
        if(scrollArea != null)
        {
            // Is the user dragging inside the scroll area?
            isStartDragOnScrollArea = IsWithinScrollArea(screenPosition);
        }

        previousDragPosition = scrollAreaCamera.ScreenToWorldPoint(screenPosition);
        previousDragTime = Time.time;
    }

    private void Dragging(Vector3 screenPosition)
    {
        Vector3 dragPosition = scrollAreaCamera.ScreenToWorldPoint(screenPosition);

        // Calculating drag position delta (the sign is used to invert the direction of dragging).
        dragPositionDelta = (dragPosition - previousDragPosition) * dragDirectionSign;

        if(scrollDirectionType == ScrollDirectionType.Horizontal)
            dragPositionDelta.y = 0;

        else if(scrollDirectionType == ScrollDirectionType.Vertical)
            dragPositionDelta.x = 0;

        // Checking if the user is being dragging.
        if(!isDragging)
        {
            // Checking if drag distance is above the minimum value required to start the drag.
            if(dragPositionDelta.sqrMagnitude > minStartDragPositionDelta * minStartDragPositionDelta)
                isDragging = true;

            // Apply velocity damping caused by the touch not being moving.
            else
                scrollVelocity *= scrollVelocityBrakeMultiplierWhenDragging;
        }

        // Until the drag starts, the delta is measured from the press, so slow moves add up.
        if(isDragging)
        {
            scrollAmount += dragPositionDelta * dragSpeed;
            previousDragPosition = dragPosition;
        }

        previousDragTime = Time.time;
    }

    private void EndDrag(Vector3 screenPosition)
    {
        if(scrollDirectionType == ScrollDirectionType.Horizontal)
            dragPositionDelta.y = 0;

        else if(scrollDirectionType == ScrollDirectionType.Vertical)
            dragPositionDelta.x = 0;

        // Divides by the time since the last drag frame. If the release comes in the same frame as
        // that update, the divisor is zero and momentum becomes infinite or NaN.
        Vector3 momentum = inertiaMultiplier * dragPositionDelta / (Time.time - previousDragTime);

        // Don't handle momentum in a direction that is out of the bounds.
        if(scrollAmount.x < scrollAmountXMin ||
           scrollAmount.x > scrollAmountXMax)
        {
            momentum.x = 0;
        }

        // Don't handle momentum in a direction that is out of the bounds.
        if(scrollAmount.y < scrollAmountYMin ||
           scrollAmount.y > scrollAmountYMax)
        {
            momentum.y = 0;
        }

        // Applying momentum to scroll velocity.
        if(momentum.sqrMagnitude > momentumMagnitudeMin * momentumMagnitudeMin)
        {
            // Invert velocity direction.
            if(Vector3.Dot(scrollVelocity.normalized, momentum.normalized) < 0)
                scrollVelocity = momentum;

            else
                scrollVelocity += momentum;
        }

        // Clamp velocity.
        if (scrollVelocity.sqrMagnitude > scrollSpeedMax * scrollSpeedMax)
            scrollVelocity = (scrollVelocity.normalized) * scrollSpeedMax;

        if(DragEndedEvent != null)
            DragEndedEvent(dragPositionDelta);

        isStartDragOnScrollArea = false;
        isDragging = false;
        dragFingerId = -1;
    }

    public void CancelDrag()
    {
        isStartDragOnScrollArea = false;
        isDragging = false;
        dragFingerId = -1;
    }

    private void ProcessMouseScrolling()
    {
        if(Input.GetMouseButtonDown(0))
            StartDrag(Input.mousePosition);

        else if(Input.GetMouseButton(0) && isStartDragOnScrollArea)
            Dragging(Input.mousePosition);

        else if(Input.GetMouseButtonUp(0) && isDragging)
            EndDrag(Input.mousePosition);

        else
            CancelDrag();
    }

    private void ProcessTouchScrolling()
    {
        if(Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);

            // Only one touch is tracked; a second finger cancels the drag without momentum.
            if(touch.phase == TouchPhase.Began)
            {
                dragFingerId = touch.fingerId;
                StartDrag(touch.position);
            }
            else if(touch.fingerId == dragFingerId && isStartDragOnScrollArea &&
                    (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved))
            {
                Dragging(touch.position);
            }
            else if(touch.fingerId == dragFingerId && isDragging && touch.phase == TouchPhase.Ended)
                EndDrag(touch.position);

            else
                CancelDrag();
        }
        else
            CancelDrag();
    }

    private void ClampScrollAmount()
    {
        Vector3 position = scrollAmount;

        position.x = Mathf.Clamp(scrollAmount.x, scrollAmountXMin, scrollAmountXMax);
        position.y = Mathf.Clamp(scrollAmount.y, scrollAmountYMin, scrollAmountYMax);

        scrollAmount = position;
    }

    private void BounceBackScrollAmount()
    {
        if(isDragging)
            return;

        Vector3 offset = Vector3.zero;

        // Bounce pulls back by bounciness times the overshoot per second. Example: 2 units over,
        // bounciness 8, 60 fps, pulls back about 0.27 units this frame, easing toward the bound.
        if(scrollAmount.x < scrollAmountXMin)
            offset.x = scrollAmountXMin - scrollAmount.x;

        else if(scrollAmount.x > scrollAmountXMax)
            offset.x = scrollAmountXMax - scrollAmount.x;

        if(scrollAmount.y < scrollAmountYMin)
            offset.y = scrollAmountYMin - scrollAmount.y;

        else if(scrollAmount.y > scrollAmountYMax)
            offset.y = scrollAmountYMax - scrollAmount.y;

        scrollAmount += offset * bounciness * Time.deltaTime;
    }

    private void WrapScrollAmount()
    {
        Vector3 position = scrollAmount;

        // Both axes are wrapped, so on the locked axis ItemList pins the bounds to 0..0.
        position.x = MathHelper.Wrap(scrollAmount.x, scrollAmountXMin, scrollAmountXMax);
        position.y = MathHelper.Wrap(scrollAmount.y, scrollAmountYMin, scrollAmountYMax);

        scrollAmount = position;
    }

    private void UpdateTargetPosition()
    {
        // No target?
        if(target == null)
            return;

        Vector3 targetPosition = target.position;

        if(scrollDirectionType == ScrollDirectionType.Horizontal || scrollDirectionType == ScrollDirectionType.Both)
            targetPosition.x = scrollAmount.x;

        if(scrollDirectionType == ScrollDirectionType.Vertical || scrollDirectionType == ScrollDirectionType.Both)
            targetPosition.y = scrollAmount.y;

        // With smooth damping the target lags behind scrollAmount, so the visible position can
        // trail the bounds checks.
        if(targetPositionSmoothDampTime > 0)
        {
            target.position = Vector3.SmoothDamp(target.position,
                                                 targetPosition,
                                                 ref targetPositionSmoothDampVelocity,
                                                 targetPositionSmoothDampTime);
        }
        else
            target.position = targetPosition;
    }
}
