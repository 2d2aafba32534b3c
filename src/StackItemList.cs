/*
 * Stacks items along one axis starting from the near edge of the content area collider. At scroll
 * 0 the first item's edge sits at the area's edge, and scrolling stops when the list's far end
 * reaches the area's far end. Snapping picks the start of whichever item slot the scroll amount is
 * nearer, and SetScrollAmountAt jumps straight to an item's start.
 */
using UnityEngine;

public class StackItemList : ItemList
{
	public float itemsGap = 1;
	
	
	/// <summary>
	/// Returns 0 without a collider. The first item's edge then sits at the container origin, and
	/// the full list length becomes scrollable.
	/// </summary>
	public float contentAreaSize
	{
		get
		{
			float contentAreaSize = 0;
			
			if (contentAreaCollider != null)
			{
				if (orientation == ListItemsOrientation.Horizontal)
				{
					contentAreaSize = contentAreaCollider.bounds.size.x;
				}
				else if (orientation == ListItemsOrientation.Vertical)
				{
					contentAreaSize = contentAreaCollider.bounds.size.y;
				}
			}
			
			return contentAreaSize;
		}
	}
	
	
	public override void ArrangeItems(bool updateItemsPositionImmediately = false)
	{
		if (listItems.Count <= 0)
		{
			return;
		}
		
		
		Vector3 itemPosition = Vector3.zero;
		float itemPositionRelativeScalarValue = 0;
		
		
		float ratio = 0.5f;
		
		// Example: with an area of 10 and a first item of size 2, the first centre sits at -5 + 1
		// = -4, so its leading edge meets the area's edge.
		itemPositionRelativeScalarValue = -(contentAreaSize * ratio) + GetListItemSize(listItems[0]) / 2;
		
		itemPositionRelativeScalarValue -= scrollAmount;
		
		
		IListItem listItem = null;
		
		int normalPositioningDirection = reversePositioningDirection ? -1 : 1;
		
		for (int i = 0; i < listItems.Count; i++)
		{
			listItem = listItems[i];
			
			if (i > 0)
			{
				// Sometimes list items may have different spans (width or height).
				// We need to take the item size to add the corresponding scalar value for it,
				// which is relative to the item's offset to the center of the container.
				
				itemPositionRelativeScalarValue += (GetListItemSize(listItem) + itemsGap) / 2;
			}
			
			if (orientation == ListItemsOrientation.Horizontal)
			{
				itemPosition.x = itemPositionRelativeScalarValue * normalPositioningDirection;
			}
			else if (orientation == ListItemsOrientation.Vertical)
			{
				itemPosition.y = itemPositionRelativeScalarValue * normalPositioningDirection;
			}
			
			Vector3 targetWorldPosition = itemsContainer.TransformPoint(itemPosition);
			
			if (updateItemsPositionImmediately)
			{
				listItem.center = targetWorldPosition;
			}
			else
			{
				listItem.center = Vector3.Lerp(listItem.center, targetWorldPosition, itemPositioningDampingSpeed);
			}
			
			// Then add the span of the item to the scalar value so that the next item can be positioned correctly.
			itemPositionRelativeScalarValue += (GetListItemSize(listItem) + itemsGap) / 2;
		}
	}

	protected override float CalculateListContentSize()
	{
		float listContentSize = 0;
		
		if (listItems.Count > 0)
		{
			foreach (IListItem item in listItems)
			{
				listContentSize += GetListItemSize(item);
			}
			
			listContentSize += itemsGap * (listItems.Count - 1);
		}
		
		return listContentSize;
	}
	
	protected override float GetAvailableScrollAmount()
	{
		float availableScrollAmount = 0;
		
		if (listItems.Count > 0)
		{
			// Scrolling is limited to the overflow: content of 14 in an area of 10 allows 4, and a
			// list that fits allows none.
			availableScrollAmount = CalculateListContentSize() - contentAreaSize;
			if (availableScrollAmount < 0)
			{
				availableScrollAmount = 0;
			}
		}
		
		return availableScrollAmount;
	}
	
	protected override float GetDesiredSnapScrollAmount()
	{
		if (listItems.Count == 0)
		{
			return 0;
		}
		
		// Walks item slots, each the item's size plus the gap. If scrollAmount lies in the first
		// half of a slot, the result is that slot's start. With sizes 2, 2 and gap 1, an amount of
		// 1 snaps to 0 and an amount of 2 snaps to 3.
		float nextItemSeparation = 0;
		float desiredSnapScrollAmount = 0;
		
		for (int itemIndex = 0; itemIndex < listItems.Count; itemIndex++)
		{
			float itemSize = GetListItemSize(listItems[itemIndex]) + itemsGap;
			
			nextItemSeparation += itemSize / 2;
			
			if (scrollAmount <= nextItemSeparation)
			{
				desiredSnapScrollAmount = nextItemSeparation - itemSize / 2;
				break;
			}
			
			nextItemSeparation += itemSize / 2;
			
			// Past the last slot's midpoint, the result is the last slot's start.
			if (itemIndex == (listItems.Count - 1))
			{
				desiredSnapScrollAmount = nextItemSeparation - itemSize;
			}
		}
		
		return desiredSnapScrollAmount;
	}
	
	protected float GetListItemSize(IListItem item)
	{
		float itemSize = 0;
		
		if (orientation == ListItemsOrientation.Horizontal)
		{
			itemSize = item.width;
		}
		else if (orientation == ListItemsOrientation.Vertical)
		{
			itemSize = item.height;
		}
		
		return itemSize;
	}
	
	
	public override void SetScrollAmountAt(int itemIndex)
	{
		if (itemIndex < 0 || itemIndex >= listItems.Count)
		{
			return;
		}
		
		float scrollAmountAtItemIndex = 0;
		
		for (int i = 0; i < itemIndex; i++)
		{
			// An item's start is the sum of the preceding sizes and gaps, clamped below so the
			// list never scrolls past its end.
			scrollAmountAtItemIndex += GetListItemSize(listItems[i]) + itemsGap;
		}
		
		scrollAmount = Mathf.Clamp(scrollAmountAtItemIndex, 0, GetAvailableScrollAmount());
		// Keeps the scrolling controller in step with the amount set here.
		UpdateScrollingControllerScrollAmount();
	}
}
