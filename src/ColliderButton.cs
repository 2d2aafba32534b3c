/*
 * Turns mouse clicks or touches into button states and events for the collider on its own
 * GameObject, by raycasting the pointer position through a camera. Each Update first resets the
 * state to Normal. The mouse or touch path then sets Down, HeldDown or Up when the pointer hits
 * the collider and fires the matching event at once. As a result, buttonState lasts only for the
 * frame that set it, and that is what the modifier components poll. isDownOnButton records whether
 * the current press began on this button, and firstTouchId records which finger is being followed.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ColliderButton : MonoBehaviour
{
    /// <summary>
    /// Sentinel for firstTouchId meaning that no finger is being followed.
    /// </summary>
    public const int NullTouchId = -1;
    
    public Camera renderCamera;
    public string renderCameraTag = "MainCamera";
    public bool alwaysUseMouseInput = true;
    public bool mustFirstClickDown = true;
    /// <summary>
    /// The value -1 sets every bit, so by default the mask includes all layers.
    /// </summary>
    public LayerMask raycastLayer = -1;
    /// <summary>
    /// When true, only the attached collider is tested, so other colliders in front cannot block
    /// the button.
    /// </summary>
    public bool raycastOnAttachedColliderOnly;

    public Collider attachedCollider { get; protected set; }
    public ButtonState buttonState { get; protected set; }

    private bool isDownOnButton;
    private int firstTouchId = NullTouchId;

    protected virtual void Awake()
    {
        this.attachedCollider = GetComponent<Collider>();

        // With no camera assigned, the first object tagged renderCameraTag is used; if there is
        // none, or it has no Camera, an error is logged and renderCamera stays null.
        if (renderCamera == null)
        {
            GameObject renderCameraGameObject = GameObject.FindWithTag(this.renderCameraTag);
            if (renderCameraGameObject == null || renderCameraGameObject.GetComponent<Camera>() == null)
            {
                Debug.LogError("Please specify a Render Camera for the ColliderButton");
            }
            else
            {
                this.renderCamera = renderCameraGameObject.GetComponent<Camera>();
            }
        }

        this.buttonState = ButtonState.Normal;
    }

    protected virtual void Update()
    {
        // Touch input is used only on Android or iPhone players with alwaysUseMouseInput off;
        // every other case, including the editor, reads the mouse.
        if (!this.alwaysUseMouseInput
            && (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer))
        {
            this.UpdateTouchInput();
        }
        else
        {
            this.UpdateMouseInput();
        }
    }

    protected virtual void OnDisable()
    {
        // Resetting here means a button that is re-enabled during a press starts from Normal, with
        // no followed finger and no press in progress.
        this.Reset();
    }

    public virtual void Reset()
    {
        this.buttonState = ButtonState.Normal;
        this.firstTouchId = NullTouchId;
        this.isDownOnButton = false;
    }

    public delegate void ButtonEventHandler(ColliderButton sender);
    public event ButtonEventHandler ButtonDownEvent;
    public event ButtonEventHandler ButtonUpEvent;
    public event ButtonEventHandler ButtonHeldDownEvent;

    /// <summary>
    /// Callers set buttonState before calling this, and it fires the event that matches that state.
    /// Normal has no event, so reaching here with it logs the state and the time.
    /// </summary>
    protected virtual void InvokeButtonEvent()
    {
        switch (this.buttonState)
        {
            case ButtonState.Down:
                if (this.ButtonDownEvent != null)
                {
                    this.ButtonDownEvent(this);
                }
                break;
            case ButtonState.Up:
                if (this.ButtonUpEvent != null)
                {
                    this.ButtonUpEvent(this);
                }
                break;
            case ButtonState.HeldDown:
                if (this.ButtonHeldDownEvent != null)
                {
                    this.ButtonHeldDownEvent(this);
                }
                break;
            default:
                Debug.LogError(this.buttonState + " @ " + Time.time);
                break;
        }
    }

    /// <summary>
    /// Only mouse button 0 is read. Down is checked before held because GetMouseButton is also true
    /// on the frame the button goes down, and it is false on the release frame.
    /// </summary>
    private void UpdateMouseInput()
    {
        this.buttonState = ButtonState.Normal;

        if (Input.GetMouseButtonDown(0))
        {
            if (this.IsInputPositionWithinButtonBounds(Input.mousePosition))
            {
                this.buttonState = ButtonState.Down;
                this.InvokeButtonEvent();
                this.isDownOnButton = true;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // With mustFirstClickDown, dragging onto the button while held does nothing unless the
            // press began on it; with it off, any held pointer over the collider counts as
            // HeldDown.
            if (!this.mustFirstClickDown || this.isDownOnButton)
            {
                if (this.IsInputPositionWithinButtonBounds(Input.mousePosition))
                {
                    this.buttonState = ButtonState.HeldDown;
                    this.InvokeButtonEvent();
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (!this.mustFirstClickDown || this.isDownOnButton)
            {
                if (this.IsInputPositionWithinButtonBounds(Input.mousePosition))
                {
                    this.buttonState = ButtonState.Up;
                    this.InvokeButtonEvent();
                }
            }
            // The press ends on release whether or not the pointer is over the button, so a later
            // press must start again from Down.
            this.isDownOnButton = false;
        }
        else
        {
            this.isDownOnButton = false;
        }
    }

    /// <summary>
    /// Each button follows one finger. The first touch to begin while none is tracked claims
    /// firstTouchId, even when it misses the button, so a miss still blocks other fingers until it
    /// ends. If several touches begin in the same frame, the earliest in Input.touches wins.
    /// </summary>
    private void UpdateTouchInput()
    {
        this.buttonState = ButtonState.Normal;

        if (Input.touchCount <= 0)
        {
            this.isDownOnButton = false;
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                if (this.firstTouchId == NullTouchId)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        this.firstTouchId = touch.fingerId;
                        if (this.IsInputPositionWithinButtonBounds(touch.position))
                        {
                            this.buttonState = ButtonState.Down;
                            this.InvokeButtonEvent();
                            this.isDownOnButton = true;
                        }
                    }
                }
                else
                {
                    if (this.firstTouchId == touch.fingerId)
                    {
                        if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            if (!this.mustFirstClickDown || this.isDownOnButton)
                            {
                                if (this.IsInputPositionWithinButtonBounds(touch.position))
                                {
                                    this.buttonState = ButtonState.HeldDown;
                                    this.InvokeButtonEvent();
                                }
                            }
                        }
                        else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                        {
                            // Canceled and Ended both release the finger, but only Ended over the
                            // button, with the press allowed by mustFirstClickDown, produces Up.
                            this.firstTouchId = NullTouchId;
                            if(touch.phase == TouchPhase.Ended)
                            {
                                if (!this.mustFirstClickDown || this.isDownOnButton)
                                {
                                    if (this.IsInputPositionWithinButtonBounds(touch.position))
                                    {
                                        this.buttonState = ButtonState.Up;
                                        this.InvokeButtonEvent();
                                    }
                                }
                            }
                            this.isDownOnButton = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts an unlimited-length ray from the camera through the screen point. In the default mode
    /// the hit counts only if the nearest collider hit on raycastLayer is this button's own
    /// collider.
    /// </summary>
    private bool IsInputPositionWithinButtonBounds(Vector2 inputPositionOnScreen)
    {
        Ray inputRay = this.renderCamera.ScreenPointToRay(inputPositionOnScreen);

        RaycastHit raycastHitInfo;
        if (this.raycastOnAttachedColliderOnly)
        {
            return this.attachedCollider.Raycast(inputRay, out raycastHitInfo, Mathf.Infinity);
        }
        else
        {
            return (Physics.Raycast(inputRay, out raycastHitInfo, Mathf.Infinity, this.raycastLayer) && raycastHitInfo.collider == this.attachedCollider);
        }
    }
}
