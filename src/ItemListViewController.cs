using UnityEngine;

/// <summary>
/// Turns a press-and-release on the same list item into a selection, and tracks a single selected
/// item for itemList.
/// </summary>
public class ItemListViewController : MonoBehaviour
{
    /// <summary>
    /// Arguments: (IListItem listItem, bool isSelected)
    /// </summary>
    public delegate void ItemSelectedDelegate(IListItem listItem, bool isSelected);

    /// <summary>
    /// Occurs when an item is selected or deselected.
    /// </summary>
    public event ItemSelectedDelegate ItemSelectedEvent;

    public Camera renderCamera;

    public ItemList itemList;

    /// <summary>
    /// Unlike ItemList, the lookup has no Camera.main fallback, so an unmatched tag leaves
    /// renderCamera as the lookup returns it.
    /// </summary>
    public string renderCameraTag = "MainCamera";

    /// <summary>
    /// Starts null; RaiseItemSelectedEvent raises nothing until something has been selected.
    /// </summary>
    private IListItem selectedListItem;

    /// <summary>
    /// Item that is being clicked.
    /// </summary>
    private IListItem clickedListItem;

    protected void Awake()
    {
        // Getting the render camera for this item list.
        if(renderCamera == null)
            renderCamera = CameraHelper.FindCameraByTag(renderCameraTag);
    }

    protected void Update()
    {
        // Cancel item click if the user is scrolling the list.
        if(clickedListItem != null && itemList.scrollingController != null)
        {
            if(itemList.scrollingController.isDragging)
            {
                clickedListItem.isPressed = false;
                clickedListItem = null;
            }
        }

        // Mouse left button was pressed?
        if(Input.GetMouseButtonDown(0))
        {
            // Use mouse position to raycast item.
            RaycastHit hit;
            Ray ray = renderCamera.ScreenPointToRay(Input.mousePosition);

            if(Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                // Raycast hit an item?
                IListItem listItem = hit.transform.GetComponent(typeof(IListItem)) as IListItem;

                // Only items belonging to itemList can become clicked; any collider hit counts,
                // whatever its layer.
                if(listItem != null && itemList.Contains(listItem))
                    clickedListItem = listItem;
            }
        }
        // Mouse left button is being pressed (and was pressed before).
        else if(Input.GetMouseButton(0) && clickedListItem != null)
        {
            // Use mouse position to raycast item.
            RaycastHit hit;
            Ray ray = renderCamera.ScreenPointToRay(Input.mousePosition);

            // Press feedback follows the pointer: leaving the item clears isPressed, returning
            // sets it again.
            if(Physics.Raycast(ray, out hit, Mathf.Infinity) &&
               hit.transform == clickedListItem.itemTransform)
            {
                // Mouse is above the item that is being clicked: Pressed.
                clickedListItem.isPressed = true;
            }
            else
                clickedListItem.isPressed = false;
        }
        // Mouse left button is no longer being pressed (and was being pressed before).
        else if(Input.GetMouseButtonUp(0) && clickedListItem != null)
        {
            // Use mouse position to raycast item.
            RaycastHit hit;
            Ray ray = renderCamera.ScreenPointToRay(Input.mousePosition);

            // Raycasting item again?
            if(Physics.Raycast(ray, out hit, Mathf.Infinity) &&
               hit.transform == clickedListItem.itemTransform)
                SelectItem(clickedListItem);

            // A release away from the item ends the click too, so a later release over it selects
            // nothing.
            clickedListItem.isPressed = false;
            clickedListItem = null;
        }
    }

    /// <summary>
    /// listItem must not be null, since canSelect is read first. Items that cannot be selected
    /// report false, and selecting the current item again still raises true.
    /// </summary>
    public void SelectItem(IListItem listItem)
    {
        if(!listItem.canSelect)
        {
            RaiseItemSelectedEvent(listItem, false);
            return;
        }

        if(itemList.Contains(listItem))
        {
            IListItem previouslySelectedListItem = selectedListItem;
            selectedListItem = listItem;

            // Deselect previously selected.
            if(previouslySelectedListItem != null && previouslySelectedListItem != listItem)
                previouslySelectedListItem.isSelected = false;

            // Select the clicked item.
            selectedListItem.isSelected = true;

            RaiseItemSelectedEvent(selectedListItem, true);
        }
    }

    public void SelectItem(int index)
    {
        // An out-of-range index yields null from GetListItemAt, which SelectItem then
        // dereferences.
        SelectItem(itemList.GetListItemAt(index));
    }

    protected void RaiseItemSelectedEvent(IListItem listItem, bool isSelected)
    {
        // Events are raised only after a selection exists, so early false reports for unselectable
        // items are dropped.
        if(selectedListItem != null)
        {
            if(ItemSelectedEvent != null)
                ItemSelectedEvent(listItem, isSelected);
        }
    }
}
