using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The children of this transform must contain a component that implements the "IListItem" interface.
/// </summary>
public abstract class ItemList : MonoBehaviour
{
    /// <summary>
    /// Used by IsWithinContentArea for raycasts; when unset, Awake fills it from renderCameraTag,
    /// falling back to Camera.main.
    /// </summary>
    public Camera renderCamera;

    public Transform itemsContainer;

    public Collider contentAreaCollider;

    /// <summary>
    /// Only read in Start, where each entry is added in order; editing this list later does not
    /// change listItems.
    /// </summary>
    public List<Transform> items;

    public ListItemsOrientation orientation;

    public ScrollingController scrollingController;

    public string renderCameraTag = "MainCamera";

    public bool snapToNearestItem;
    /// <summary>
    /// When set, index 0 sits at the high end of the axis, so the drop tests in InsertAt flip their
    /// comparisons.
    /// </summary>
    public bool reversePositioningDirection;

    public float snapSpeed = 5f;

    public float snapCompletedDistance = 0.01f;

    public float scrollVelocityToStartSnapping = 10f;

    /// <summary>
    /// Snapping ends once scrollAmount is closer than this to the snap target; it is then set
    /// exactly to the target.
    /// </summary>
    public float scrollAmountEpsilonToFinishSnapping = 0.01f;

    public float itemPositioningDampingSpeed = 0.4f;

    /// <summary>
    /// Raised when snapping is completed.
    /// </summary>
    public event Action SnapCompletedEvent;

    /// <summary>
    /// Scroll position along the list axis only, mirrored from the matching component of
    /// scrollingController.scrollAmount each frame.
    /// </summary>
    public float scrollAmount
    {
        get;
        protected set;
    }

    /// <summary>
    /// Authoritative item order for arranging, snapping and drop insertion; an item appears at most
    /// once because InsertAt skips duplicates.
    /// </summary>
    protected List<IListItem> listItems = new List<IListItem>();

    /// <summary>
    /// Also set to true every frame while the controller is dragging, so a release always passes
    /// through the snap step and raises SnapCompletedEvent on landing.
    /// </summary>
    public bool isSnapping
    {
        get;
        protected set;
    }

    /// <summary>
    /// Is the list being scrolled?
    /// Note: Do not use the "ScrollingController.isDragging" property; The list may be scrolled while this property is false.
    /// </summary>
    public bool isMoving
    {
        get
        {
            if(scrollingController != null && scrollingController.isDragging)
                return true;

            if(isSnapping)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Enabling or disabling the list enables or disables its scrolling controller too, so input
    /// stops while the list is hidden.
    /// </summary>
    protected virtual void OnEnable()
    {
        if(scrollingController != null)
            scrollingController.enabled = true;
    }

    protected virtual void OnDisable()
    {
        if(scrollingController != null)
            scrollingController.enabled = false;
    }

    /// <summary>
    /// Clears scrollAmount, then puts the controller back to the scroll amount captured in its
    /// Awake and cancels any drag or inertia.
    /// </summary>
    public virtual void Reset()
    {
        scrollAmount = 0;

        if(scrollingController != null)
            scrollingController.Reset();
    }

    protected virtual void Awake()
    {
        // Getting the render camera for this item list.
        if(renderCamera == null)
            renderCamera = CameraHelper.FindCameraByTag(renderCameraTag, Camera.main);
    }

    /// <summary>
    /// Items are added first, then the unused axis of the controller is pinned to 0..0 so it cannot
    /// scroll across the list.
    /// </summary>
    protected virtual void Start()
    {
        foreach(Transform itemTransform in items)
            Add(itemTransform);

        // Setting up the scrolling controller.
        if(scrollingController != null)
        {
            if(orientation == ListItemsOrientation.Horizontal)
            {
                scrollingController.scrollDirectionType = ScrollingController.ScrollDirectionType.Horizontal;
                scrollingController.scrollAmountYMin = 0f;
                scrollingController.scrollAmountYMax = 0f;
            }
            else if(orientation == ListItemsOrientation.Vertical)
            {
                scrollingController.scrollDirectionType = ScrollingController.ScrollDirectionType.Vertical;
                scrollingController.scrollAmountXMin = 0f;
                scrollingController.scrollAmountXMax = 0f;
            }
        }
    }

    /// <summary>
    /// Order matters: pull the controller's position, snap it, lay out items for it, then refresh
    /// bounds, so the next frame's clamp or bounce uses the current content size.
    /// </summary>
    protected virtual void Update()
    {
        if(listItems == null || listItems.Count == 0)
            return;

        // Without this pull, snapping would lerp from a stale value and overwrite the user's drag.
        SyncScrollAmountFromScrollingController();

        UpdateSnapping();

        ArrangeItems();

        UpdateScrollingControllerBounds();

        // Set after snapping so a release on the next frame is still treated as in progress until
        // the target is reached.
        if(scrollingController != null && scrollingController.isDragging)
            isSnapping = true;
    }

    /// <summary>
    /// Position the list items.
    /// </summary>
    public abstract void ArrangeItems(bool updateItemsPositionImmediately = false);

    /// <summary>
    /// Returns true if the screen position is within the content area collider, false otherwise.
    /// </summary>
    public virtual bool IsWithinContentArea(Vector3 screenPosition)
    {
        // Only contentAreaCollider is tested, so other colliders in front of it do not block the
        // hit.
        Ray ray = renderCamera.ScreenPointToRay(screenPosition);
        RaycastHit hit;
        return contentAreaCollider.Raycast(ray, out hit, Mathf.Infinity);
    }

    /// <summary>
    /// Sets scroll amount at the center of the list.
    /// </summary>
    public void SetScrollAmountAtListCenter()
    {
        // Example: with 8 units of available scroll, this sets 4.
        scrollAmount = GetAvailableScrollAmount() / 2f;
        UpdateScrollingControllerScrollAmount();
    }

    /// <summary>
    /// Sets scroll amount at the end of the list.
    /// </summary>
    public void SetScrollAmountAtListEnd()
    {
        scrollAmount = GetAvailableScrollAmount();
        UpdateScrollingControllerScrollAmount();
    }

    /// <summary>
    /// Scroll the list to a position so that the item is visible.
    /// Do nothing if the item index does not exist.
    /// </summary>
    public virtual void SetScrollAmountAt(int itemIndex) {}

    /// <summary>
    /// Removes the item in the given index.
    /// Do nothing if the index does not exist.
    /// </summary>
    public virtual void RemoveAt(int itemIndex)
    {
        if(itemIndex >= 0 && itemIndex < listItems.Count)
            listItems.RemoveAt(itemIndex);
    }

    /// <summary>
    /// Removes the list item from the list.
    /// Do nothing if the list item is not in the list.
    /// </summary>
    public void Remove(IListItem listItem)
    {
        // IndexOf returns -1 for a missing item, which RemoveAt ignores.
        RemoveAt(listItems.IndexOf(listItem));
    }

    /// <summary>
    /// Removes the item with the given transform from the list.
    /// Do nothing if the item is not in the list.
    /// </summary>
    public void Remove(Transform itemTransform)
    {
        // Compares transforms rather than components, so an item can be found by the object it
        // sits on.
        int itemIndex = -1;

        for(int i = 0; i < listItems.Count; i++)
        {
            if(listItems[i].itemTransform == itemTransform)
            {
                itemIndex = i;
                break;
            }
        }

        if(itemIndex != -1)
            RemoveAt(itemIndex);
    }

    /// <summary>
    /// Insert the list item at the given position.
    /// </summary>
    public void InsertAt(int insertIndex, IListItem listItem)
    {
        // Duplicate inserts are ignored. insertIndex must lie in 0..Count, or List.Insert throws.
        if(!listItems.Contains(listItem))
        {
            listItems.Insert(insertIndex, listItem);
            // Reparents under itemsContainer so ArrangeItems can position it; DefineItemList gives
            // the item a back reference to this list.
            listItem.itemTransform.parent = itemsContainer;
            listItem.DefineItemList(this);
        }
    }

    /// <summary>
    /// Insert the item at the position given by the screen position.
    /// </summary>
    public virtual void InsertAt(Vector3 insertScreenPosition, Transform itemTransform)
    {
        IListItem listItem = itemTransform.GetComponent(typeof(IListItem)) as IListItem;

        if(listItem != null)
        {
            // Converting the screen position to a world position.
            Vector3 insertWorldPosition = scrollingController.scrollAreaCamera.ScreenToWorldPoint(insertScreenPosition);

            int insertIndex = 0;

            // Is there at least one item in the list?
            if(listItems.Count > 0)
            {
                // Distance between items in the list.
                float itemA_Center = 0f;
                float itemB_Center = 0f;
                float itemDistance = 0f;

                // Before the first center gives 0 and past the last gives Count; in between, the
                // index is the first neighbor pair with the point within one spacing of both
                // centers. Example: centers 0 and 2, drop at 0.5, gives index 1.
                if(orientation == ListItemsOrientation.Horizontal)
                {
                    if((insertWorldPosition.x < listItems[0].center.x && !reversePositioningDirection) ||
                       (insertWorldPosition.x > listItems[0].center.x && reversePositioningDirection))
                        insertIndex = 0;

                    else if((insertWorldPosition.x > listItems[listItems.Count - 1].center.x && !reversePositioningDirection) ||
                            (insertWorldPosition.x < listItems[listItems.Count - 1].center.x && reversePositioningDirection))
                        insertIndex = listItems.Count;

                    else
                    {
                        for(int i = 0; i < listItems.Count - 1; i++)
                        {
                            itemA_Center = listItems[i].center.x;
                            itemB_Center = listItems[i + 1].center.x;
                            itemDistance = Mathf.Abs(itemA_Center - itemB_Center);

                            // The position is within the gap between 2 items?
                            if(Mathf.Abs(insertWorldPosition.x - itemA_Center) <= itemDistance &&
                               Mathf.Abs(insertWorldPosition.x - itemB_Center) <= itemDistance)
                            {
                                // Make it like this explicitly because the gap (or margin) between items could receive the item (if it is dragged to the gap).
                                insertIndex = i + 1;
                                break;
                            }
                        }
                    }
                }
                else if(orientation == ListItemsOrientation.Vertical)
                {
                    if((insertWorldPosition.y < listItems[0].center.y && !reversePositioningDirection) ||
                       (insertWorldPosition.y > listItems[0].center.y && reversePositioningDirection))
                        insertIndex = 0;

                    else if((insertWorldPosition.y > listItems[listItems.Count - 1].center.y && !reversePositioningDirection) ||
                            (insertWorldPosition.y < listItems[listItems.Count - 1].center.y && reversePositioningDirection))
                        insertIndex = listItems.Count;

                    else
                    {
                        for(int i = 0; i < listItems.Count - 1; i++)
                        {
                            itemA_Center = listItems[i].center.y;
                            itemB_Center = listItems[i + 1].center.y;
                            itemDistance = Mathf.Abs(itemA_Center - itemB_Center);

                            // The position is within the gap between 2 items?
                            if(Mathf.Abs(insertWorldPosition.y - itemA_Center) <= itemDistance &&
                               Mathf.Abs(insertWorldPosition.y - itemB_Center) <= itemDistance)
                            {
                                // Make it like this explicitly because the gap (or margin) between items could receive the item (if it is dragged to the gap).
                                insertIndex = i + 1;
                                break;
                            }
                        }
                    }
                }
            }

            // A transform without an IListItem is silently ignored here, unlike Add(Transform),
            // which logs an error.
            InsertAt(insertIndex, listItem);
        }
    }

    /// <summary>
    /// Add the list item at the end of the list.
    /// </summary>
    public void Add(IListItem listItem)
    {
        InsertAt(listItems.Count, listItem);
    }

    /// <summary>
    /// Add the item at the end of the list.
    /// </summary>
    public void Add(Transform itemTransform)
    {
        IListItem listItem = itemTransform.GetComponent(typeof(IListItem)) as IListItem;

        if(listItem == null)
        {
            Debug.LogError("The list item must implements the IListItem interface.");
            return;
        }

        InsertAt(listItems.Count, listItem);
    }

    /// <summary>
    /// Returns the list item index, -1 if the item is not in the list.
    /// </summary>
    public int IndexOf(IListItem listItem)
    {
        return listItems.IndexOf(listItem);
    }

    /// <summary>
    /// Returns the list item index, -1 if the item is not in the list.
    /// </summary>
    public int IndexOf(Transform itemTransform)
    {
        IListItem listItem = itemTransform.GetComponent(typeof(IListItem)) as IListItem;

        if(listItem == null)
            return -1;

        return listItems.IndexOf(listItem);
    }

    /// <summary>
    /// Returns true if the item is in this list, false otherwise.
    /// </summary>
    public bool Contains(IListItem listItem)
    {
        return listItems.Contains(listItem);
    }

    /// <summary>
    /// Returns true if the item is in this list, false otherwise.
    /// </summary>
    public bool Contains(Transform itemTransform)
    {
        foreach(IListItem listItem in listItems)
        {
            if(listItem != null && listItem.itemTransform == itemTransform)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the count of items in the list.
    /// </summary>
    public int GetListItemsCount()
    {
        return listItems.Count;
    }

    /// <summary>
    /// Returns the list item at the given index.
    /// </summary>
    public IListItem GetListItemAt(int index)
    {
        if(index >= 0 && index < listItems.Count)
            return listItems[index];

        return null;
    }

    /// <summary>
    /// Only clears the internal list; the item objects and their parents are left as they are.
    /// </summary>
    public void ClearItems()
    {
        listItems.Clear();
    }

    /// <summary>
    /// Completes snapping normally (quickly).
    /// </summary>
    public void CompleteSnap()
    {
        float desiredSnapAmount = GetDesiredSnapScrollAmount();
        scrollAmount = desiredSnapAmount;
        UpdateScrollingControllerScrollAmount();

        if (isSnapping)
            RaiseSnapCompletedEvent();
        
        isSnapping = false;
    }

    protected virtual void UpdateSnapping()
    {
        // With snapping off nothing ends a snap, so the flag a drag set is cleared here.
        if(!snapToNearestItem)
        {
            isSnapping = false;
            return;
        }

        if(listItems.Count == 0)
            return;

        // Snapping waits until the press ends and the inertia slows below
        // scrollVelocityToStartSnapping, so a fling is not cut short.
        if(scrollingController != null)
        {
            // Update snapping if the user is not dragging.
            if(scrollingController.isDragging || scrollingController.isStartDragOnScrollArea)
                return;

            // Update snapping only if speed is small.
            if(orientation == ListItemsOrientation.Horizontal)
            {
                if(Mathf.Abs(scrollingController.scrollVelocity.x) > scrollVelocityToStartSnapping)
                    return;
            }
            else if(orientation == ListItemsOrientation.Vertical)
            {
                if(Mathf.Abs(scrollingController.scrollVelocity.y) > scrollVelocityToStartSnapping)
                    return;
            }

            // Stop it so that the scrolling velocity doesn't influence the snapping.
            scrollingController.Stop();
        }

        UpdateScrollAmountSnapping();
        UpdateScrollingControllerScrollAmount();
    }

    protected virtual void UpdateScrollAmountSnapping()
    {
        float desiredSnapAmount = GetDesiredSnapScrollAmount();

        // Frame-rate dependent easing: with snapSpeed 5 at 60 fps, each frame closes about 8% of
        // the remaining gap. If snapSpeed times deltaTime reaches 1, Lerp clamps and the snap
        // finishes in one step.
        scrollAmount = Mathf.Lerp(scrollAmount, desiredSnapAmount, snapSpeed * Time.deltaTime);

        if(Mathf.Abs(scrollAmount - desiredSnapAmount) < scrollAmountEpsilonToFinishSnapping)
        {
            scrollAmount = desiredSnapAmount;

            // The check on isSnapping keeps the event from firing every frame while the list rests
            // on an item.
            if (isSnapping)
                RaiseSnapCompletedEvent();
  
            isSnapping = false;
        }
        else
            isSnapping = true;
    }

    /// <summary>
    /// Update the bounds of the scrolling controller.
    /// </summary>
    public virtual void UpdateScrollingControllerBounds()
    {
        // The lower bound is always 0, so scrollAmount runs from 0 at the list start to
        // GetAvailableScrollAmount at its end.
        if(scrollingController != null)
        {
            if(orientation == ListItemsOrientation.Horizontal)
            {
                scrollingController.scrollAmountXMin = 0;
                scrollingController.scrollAmountXMax = GetAvailableScrollAmount();
            }
            else if(orientation == ListItemsOrientation.Vertical)
            {
                scrollingController.scrollAmountYMin = 0;
                scrollingController.scrollAmountYMax = GetAvailableScrollAmount();
            }
        }
    }

    protected void SyncScrollAmountFromScrollingController()
    {
        if(scrollingController != null)
        {
            if(orientation == ListItemsOrientation.Horizontal)
                scrollAmount = scrollingController.scrollAmount.x;

            else if(orientation == ListItemsOrientation.Vertical)
                scrollAmount = scrollingController.scrollAmount.y;
        }
    }

    protected void UpdateScrollingControllerScrollAmount()
    {
        if(scrollingController != null)
        {
            if(orientation == ListItemsOrientation.Horizontal)
                scrollingController.SetScrollAmount(new Vector3(scrollAmount, 0));

            else if(orientation == ListItemsOrientation.Vertical)
                scrollingController.SetScrollAmount(new Vector3(0, scrollAmount));
        }
    }

    protected abstract float CalculateListContentSize();

    protected abstract float GetAvailableScrollAmount();

    protected abstract float GetDesiredSnapScrollAmount();

    protected virtual void RaiseSnapCompletedEvent()
    {
        // Copied to a local so a handler removed between the null check and the call cannot cause
        // a null invocation.
        var snapCompletedEvent = SnapCompletedEvent;
        if (snapCompletedEvent != null)
            snapCompletedEvent();
    }
}
