/*
 * Lays out list items centred on the container origin, so that scroll amount 0 centres the first
 * item and each item's scroll amount is the distance between item centres. ArrangeItems positions
 * items and refreshes currentItemIndex. Snapping goes through GetDesiredSnapScrollAmount, which
 * prefers a pending targetItemIndex set by SnapToItem and otherwise picks the nearest item with
 * canSnap. A drag end can jump to the next snappable item in the drag direction, and Update clears
 * targetItemIndex while a drag is under way.
 */
using UnityEngine;

public class SlideItemList : ItemList
{
	public bool enableQuickSlideSnap;
	public float itemsGap = 1;
	/// <summary>
	/// Minimum drag delta along the list axis for a drag end to jump to a neighbouring snappable
	/// item instead of the nearest one.
	/// </summary>
	public float minDragPositionDeltaForSlideSnap = 0.2f;
	
	/// <summary>
	/// currentItemIndex is the item whose slot holds the current scroll amount; a non-null
	/// targetItemIndex overrides nearest-item snapping.
	/// </summary>
	protected int currentItemIndex;
	protected int? targetItemIndex;
	protected int snappedItemIndex;
	
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (scrollingController != null)
		{
			// Unsubscribing first means a second OnEnable cannot register the handler twice.
			scrollingController.DragEndedEvent -= OnScrollingControllerDragEnded;
			scrollingController.DragEndedEvent += OnScrollingControllerDragEnded;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		if (scrollingController != null)
		{
			scrollingController.DragEndedEvent -= OnScrollingControllerDragEnded;
		}
	}
	
	protected override void Update()
	{
		if (scrollingController != null)
		{
			// A new drag cancels any pending snap target, so nearest-item snapping applies after
			// release.
			if (scrollingController.isStartDragOnScrollArea || scrollingController.isDragging)
			{
				targetItemIndex = null;
			}
		}
		
		base.Update();
	}
	
	
	public override void ArrangeItems(bool updateItemsPositionImmediately = false)
	{
		if (listItems.Count <= 0)
		{
			return;
		}
		
		Vector3 itemPosition = Vector3.zero;
		float itemPositionRelativeScalarValue = 0;
		
		// Starting at -scrollAmount puts item 0 at the centre when scrollAmount is 0 and shifts
		// every item back as the scroll grows.
		itemPositionRelativeScalarValue -= scrollAmount;
		
		IListItem listItem = null;
		
		int normalPositioningDirection = reversePositioningDirection ? -1 : 1;
		
		for (int i = 0; i < listItems.Count; i++)
		{
			listItem = listItems[i];
			
			// Each step adds half of both neighbours' size plus gap. For example, sizes 2 and 4
			// with gap 1 put item 1's centre at 1.5 + 2.5 = 4. Item 0 skips the first half, so its
			// centre sits exactly at -scrollAmount.
			if (i > 0)
			{
				// Sometimes list items may have different spans (width or height).
				// We need to take the item size to add the corresponding scalar value for it,
				// which is relative to the item's offset to the center of the container.
				
				itemPositionRelativeScalarValue += (GetListItemSize(listItem) + itemsGap) / 2;
			}
			
			if (orientation == ListItemsOrientation.Horizontal)
			{
				// reversePositioningDirection mirrors the layout across the container origin.
				itemPosition.x = itemPositionRelativeScalarValue * normalPositioningDirection;
			}
			else if (orientation == ListItemsOrientation.Vertical)
			{
				itemPosition.y = itemPositionRelativeScalarValue * normalPositioningDirection;
			}
			
			// The offset is built in the container's local space and converted to world space
			// before assignment.
			Vector3 targetWorldPosition = itemsContainer.TransformPoint(itemPosition);
			
			if (updateItemsPositionImmediately)
			{
				listItem.center = targetWorldPosition;
			}
			else
			{
				// The Lerp factor is not scaled by frame time, so each call closes a fixed
				// fraction of the remaining distance.
				listItem.center = Vector3.Lerp(listItem.center, targetWorldPosition, itemPositioningDampingSpeed);
			}
			
			// Then add the span of the item to the scalar value so that the next item can be positioned correctly.
			itemPositionRelativeScalarValue += (GetListItemSize(listItem) + itemsGap) / 2;
		}
		
		
		// Refreshed after layout so that GetCurrentItem and quick-slide snapping start from the
		// item at the current scroll amount.
		currentItemIndex = ConvertScrollAmountToItemIndex(scrollAmount);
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
			
			// Gaps are counted only between items: three items of size 2 with gap 1 give 8.
			listContentSize += itemsGap * (listItems.Count - 1);
		}
		
		return listContentSize;
	}
	
	protected override float GetAvailableScrollAmount()
	{
		float availableScrollAmount = 0;
		
		if (listItems.Count > 0)
		{
			// Scrolling runs from centring the first item to centring the last, so half of each
			// end item is excluded. With the 8 above, that gives 8 - 1 - 1 = 6.
			availableScrollAmount
				= CalculateListContentSize()
				- GetListItemSize(listItems[0]) / 2
				- GetListItemSize(listItems[listItems.Count - 1]) / 2;
			if (availableScrollAmount < 0)
			{
				availableScrollAmount = 0;
			}
		}
		
		return availableScrollAmount;
	}
	
	protected override float GetDesiredSnapScrollAmount()
	{
		if (targetItemIndex != null)
		{
			return ConvertItemIndexToScrollAmount((int)targetItemIndex);
		}
		
		int nearestSnappableItemIndex = GetNearestSnappableItemIndex(scrollAmount);
		
		// -1 means no item can snap; returning the current amount then leaves the list where it
		// is.
		if (nearestSnappableItemIndex < 0 || nearestSnappableItemIndex >= listItems.Count)
		{
			return scrollAmount;
		}
		
		return ConvertItemIndexToScrollAmount(nearestSnappableItemIndex);
	}
	
	protected float GetListItemSize(IListItem item)
	{
		if (orientation == ListItemsOrientation.Horizontal)
		{
			return item.width;
		}
		else if (orientation == ListItemsOrientation.Vertical)
		{
			return item.height;
		}
		return 0;
	}
	
	
	protected virtual float ConvertItemIndexToScrollAmount(int itemIndex)
	{
		float convertedScrollAmount = 0;
		
		if (itemIndex >= 0 && itemIndex < listItems.Count)
		{
			// Sums centre-to-centre distances up to itemIndex; an out-of-range index gives 0, the
			// first item's position.
			for (int i = 1; i <= itemIndex; i++)
			{
				convertedScrollAmount += (GetListItemSize(listItems[i - 1]) + itemsGap) / 2;
				convertedScrollAmount += (GetListItemSize(listItems[i]) + itemsGap) / 2;
			}
		}
		
		return convertedScrollAmount;
	}
	
	protected virtual int ConvertScrollAmountToItemIndex(float targetScrollAmount)
	{
		if (listItems.Count == 0)
		{
			return -1;
		}
		
		else if (targetScrollAmount <= 0)
		{
			// Amounts at or before the first centre map to item 0, and amounts at or past the end
			// map to the last item.
			return 0;
		}
		else if (targetScrollAmount >= GetAvailableScrollAmount())
		{
			return listItems.Count - 1;
		}
		
		// The list is positioned with the focus in its center.
		// At the beginning, scroll amount is 0 (zero).
		// As we advance on the list, the scroll amount increases.
		// The next item separation is calculated based on the previous onset.
		float nextItemSeparation = (GetListItemSize(listItems[0]) + itemsGap) / 2;
		
		// nextItemSeparation is where item i's slot ends: its centre plus half its size and half
		// the gap. Sizes 2 and 4 with gap 1 give 1.5 and then 6.5, so a scroll of 3 maps to item
		// 1.
		for (int i = 0; i < listItems.Count; i++)
		{
			if (i == listItems.Count - 1)
			{
				return i;
			}
			else if (targetScrollAmount <= nextItemSeparation)
			{
				return i;
			}
			
			nextItemSeparation += GetListItemSize(listItems[i + 1]) + itemsGap;
		}
		
		return -1;
	}
	
	protected virtual int GetNearestSnappableItemIndex(float targetScrollAmount)
	{
		if (listItems.Count == 0)
		{
			return -1;
		}
		else if (listItems.Count == 1)
		{
			return 0;
		}
		
		
		// Returns -1 when no item has canSnap, which GetDesiredSnapScrollAmount treats as keeping
		// the current amount.
		bool containsSnappableItems = false;
		
		for (int resi = 0; resi < listItems.Count; resi++)
		{
			if (listItems[resi].canSnap)
			{
				containsSnappableItems = true;
				break;
			}
		}
		
		if (!containsSnappableItems)
		{
			return -1;
		}
		
		
		// Bounds are measured from item 0's near edge at -size/2. previousSnapAreaBound ends at
		// the far edge of the current snappable item and nextSnapAreaBound at the near edge of the
		// next one, and their midpoint is the cut. With sizes 2, 2, 2, gap 1 and only items 0 and
		// 2 snappable, the bounds are 1 and 5, so amounts up to 3 pick item 0.
		float previousSnapAreaBound = -GetListItemSize(listItems[0]) / 2;
		float nextSnapAreaBound = 0;
		
		int currentItemIndex = 0;
		int followingItemIndex = 0;
		
		while (true)
		{
			for (; currentItemIndex < listItems.Count; currentItemIndex++)
			{
				previousSnapAreaBound += GetListItemSize(listItems[currentItemIndex]);
				if (listItems[currentItemIndex].canSnap)
				{
					break;
				}
				previousSnapAreaBound += itemsGap;
			}
			
			nextSnapAreaBound = previousSnapAreaBound;
			followingItemIndex = currentItemIndex;
			while (followingItemIndex < listItems.Count)
			{
				followingItemIndex++;
				if (followingItemIndex >= listItems.Count)
				{
					// With no later snappable item, the current one owns everything past this
					// point.
					return currentItemIndex;
				}
				
				nextSnapAreaBound += itemsGap;
				if (listItems[followingItemIndex].canSnap)
				{
					break;
				}
				nextSnapAreaBound += GetListItemSize(listItems[followingItemIndex]);
			}
			
			// Setting the snap area bound at the middle between the end of one isnappable item and the beginning of the next snappable item.
			float snapAreaBoundRange = (previousSnapAreaBound + nextSnapAreaBound) / 2;
			
			if (targetScrollAmount <= snapAreaBoundRange)
			{
				return currentItemIndex;
			}
			
			// The next snappable item's near edge becomes the start, and the for loop adds its
			// size to reach its far edge.
			previousSnapAreaBound = nextSnapAreaBound;
			currentItemIndex = followingItemIndex;
		}
	}
	
	protected void SnapToItem(int itemIndex)
	{
		// Out-of-range indices, including -1 from a failed search, are ignored.
		if (itemIndex < 0 || itemIndex >= listItems.Count)
		{
			return;
		}
		
		isSnapping = true;
		// Makes GetDesiredSnapScrollAmount aim at this item until a new drag clears it in Update.
		targetItemIndex = itemIndex;
		
		if (scrollingController != null)
		{
			scrollingController.Stop();
		}
	}
	
	
	public override void RemoveAt(int itemIndex)
	{
		if (itemIndex >= 0 && itemIndex < listItems.Count)
		{
			// Removing the last item while it is current first snaps to its predecessor. With a
			// single item that index is -1, which SnapToItem ignores.
			if (itemIndex == listItems.Count - 1 && currentItemIndex == itemIndex)
			{
				SnapToItem(itemIndex - 1);
			}
			
			listItems.RemoveAt(itemIndex);
		}
	}
	
	
	protected void OnScrollingControllerDragEnded(Vector3 dragPositionDelta)
	{
		if (enableQuickSlideSnap)
		{
			float dragSpanDir = 0;
			
			if (orientation == ListItemsOrientation.Horizontal)
			{
				dragSpanDir = dragPositionDelta.x;
			}
			else if (orientation == ListItemsOrientation.Vertical)
			{
				dragSpanDir = dragPositionDelta.y;
			}
			
			bool doSlideSnap = false;
			int snappableItemSearchDirection = 1;
			
			// Small drags fall through to nearest-item snapping. With the 0.2 default, a delta of
			// 0.3 searches forward from the next index, and -0.3 searches backward from the
			// previous index.
			if (Mathf.Abs(dragSpanDir) > minDragPositionDeltaForSlideSnap)
			{
				doSlideSnap = true;
				snappableItemSearchDirection = (int)Mathf.Sign(dragSpanDir);
			}
			
			if (doSlideSnap)
			{
				// The search skips items that cannot snap; if it returns -1, SnapToItem leaves
				// snapping unchanged.
				int snappableItemIndex = TryFindSnappableItemIndex(currentItemIndex + snappableItemSearchDirection, snappableItemSearchDirection);
				
				SnapToItem(snappableItemIndex);
			}
		}
	}
	
	protected virtual int TryFindSnappableItemIndex(int startItemIndex, int searchDirection)
	{
		// Only the sign of searchDirection matters, and 0 counts as forward.
		if (searchDirection < 0)
		{
			searchDirection = -1;
		}
		else
		{
			searchDirection = 1;
		}
		
		for (int i = startItemIndex; i >= 0 && i < listItems.Count; i += searchDirection)
		{
			if (listItems[i].canSnap)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	
	public IListItem GetCurrentItem()
	{
		if (listItems == null || listItems.Count == 0)
		{
			return null;
		}
		
		// RemoveAt does not update currentItemIndex, so it can point past the end until the next
		// ArrangeItems.
		if (currentItemIndex < 0 || currentItemIndex >= listItems.Count)
		{
			return null;
		}
		
		return listItems[currentItemIndex];
	}
	
	
	protected override void RaiseSnapCompletedEvent()
	{
		// Refreshes the index from the settled scroll amount before the base raises the event, so
		// handlers see the snapped item.
		currentItemIndex = ConvertScrollAmountToItemIndex(scrollAmount);
		
		base.RaiseSnapCompletedEvent();
	}
}
