/*
 * Turns the slide list into a loop. Start switches the scrolling controller to wrap, the bounds
 * become plus and minus half the content length, and item offsets and item scroll amounts go
 * through MathHelper.Wrap over that range. Content length here counts one gap per item, including
 * the one joining the last item to the first. Negative scroll amounts are shifted up by one length
 * before being mapped to items. Snapping moves with MathHelper.WrapLerp and ends once
 * MathHelper.GetWrapDistance drops below the epsilon.
 */
using UnityEngine;

public class WrapItemList : SlideItemList
{
	protected override void Start()
	{
		if (scrollingController != null)
		{
			// Assigned before base.Start, which then runs with the controller already in wrap
			// mode.
			scrollingController.boundsExceedingBehaviour = ScrollingController.BoundsExceedingBehaviour.Wrap;
		}
		
		base.Start();
	}
	
	
	public override void UpdateScrollingControllerBounds()
	{
		if (scrollingController != null)
		{
			// The bounds are symmetric around 0: items 2, 2, 2 with gap 1 give a length of 9 and a
			// range of -4.5 to 4.5.
			float listContentSize = CalculateListContentSize();
			
			if (orientation == ListItemsOrientation.Horizontal)
			{
				scrollingController.scrollAmountXMin = -listContentSize / 2;
				scrollingController.scrollAmountXMax = listContentSize / 2;
			}
			else if (orientation == ListItemsOrientation.Vertical)
			{
				scrollingController.scrollAmountYMin = -listContentSize / 2;
				scrollingController.scrollAmountYMax = listContentSize / 2;
			}
		}
	}
	
	
	public override void ArrangeItems(bool updateItemsPositionImmediately = false)
	{
		if (listItems.Count <= 0)
		{
			return;
		}
		
		// Same layout as the slide list, except that each offset is wrapped into the plus or minus
		// half-length range.
		Vector3 itemPosition = Vector3.zero;
		float itemPositionRelativeScalarValue = 0;
		
		itemPositionRelativeScalarValue -= scrollAmount;
		
		// Computed once per call and used as the wrap range for every item offset.
		float listContentSize = CalculateListContentSize();
		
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
				
				// Wrapping the item on top of each other if exceedes (because of direction normalization it works as symmetric bounding: left on the left; right on the right).
				itemPosition.x = MathHelper.Wrap(itemPosition.x, -(listContentSize / 2), listContentSize / 2);
			}
			else if (orientation == ListItemsOrientation.Vertical)
			{
				itemPosition.y = itemPositionRelativeScalarValue * normalPositioningDirection;
				
				itemPosition.y = MathHelper.Wrap(itemPosition.y, -(listContentSize / 2), listContentSize / 2);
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
		
		// Uses the raw, possibly negative, scroll amount, which ConvertScrollAmountToItemIndex
		// normalises.
		currentItemIndex = ConvertScrollAmountToItemIndex(scrollAmount);
	}
	
	protected override float CalculateListContentSize()
	{
		float listContentSize = 0;
		
		if (listItems.Count > 0)
		{
			foreach (IListItem item in listItems)
			{
				// Each item adds its own gap: items 2, 2, 2 with gap 1 give 9, where the slide
				// list gives 8.
				listContentSize += GetListItemSize(item) + itemsGap;
			}
		}
		
		return listContentSize;
	}
	
	protected override float GetAvailableScrollAmount()
	{
		// The whole loop length is scrollable because scrolling past either end comes back round.
		return CalculateListContentSize();
	}
	
	protected override float ConvertItemIndexToScrollAmount(int itemIndex)
	{
		float convertedScrollAmount = 0;
		
		if (itemIndex >= 0 && itemIndex < listItems.Count)
		{
			for (int i = 1; i <= itemIndex; i++)
			{
				convertedScrollAmount += (GetListItemSize(listItems[i - 1]) + itemsGap) / 2;
				convertedScrollAmount += (GetListItemSize(listItems[i]) + itemsGap) / 2;
			}
		}
		
		float listContentSize = CalculateListContentSize();
		// The summed distance is wrapped into the same range that UpdateScrollingControllerBounds
		// sets.
		convertedScrollAmount = MathHelper.Wrap(convertedScrollAmount, -(listContentSize / 2), listContentSize / 2);
		
		return convertedScrollAmount;
	}
	
	protected override int ConvertScrollAmountToItemIndex(float targetScrollAmount)
	{
		if (listItems.Count == 0)
		{
			return -1;
		}
		
		float normalizedTargetScrollAmount = targetScrollAmount;
		
		// Normalising so that it works on barriers.
		if (normalizedTargetScrollAmount < 0)
		{
			// Adding one length maps -1 to 8 when the length is 9, the same point on the loop.
			normalizedTargetScrollAmount += CalculateListContentSize();
		}
		
		// See base class function for more information on this algorithm.
		float nextItemSeparation = (GetListItemSize(listItems[0]) + itemsGap) / 2;
		
		for (int i = 0; i < listItems.Count; i++)
		{
			// With items 2, 2, 2 and gap 1, the slot ends are 1.5, 4.5 and 7.5. An amount of 8
			// lies past the last slot in the gap and half of item 0 that wrap round, so the
			// last-item test returns 0.
			if (normalizedTargetScrollAmount <= nextItemSeparation)
			{
				return i;
			}
			
			if (i == listItems.Count - 1)
			{
				return 0;
			}
			
			nextItemSeparation += GetListItemSize(listItems[i + 1]) + itemsGap;
		}
		
		return -1;
	}
	
	protected override int GetNearestSnappableItemIndex(float targetScrollAmount)
	{
		if (listItems.Count == 0)
		{
			return -1;
		}
		else if (listItems.Count == 1)
		{
			return 0;
		}
		
		
		float normalizedTargetScrollAmount = targetScrollAmount;
		
		// Normalising for comparisons on the wrapping edges.
		if (normalizedTargetScrollAmount < 0)
		{
			normalizedTargetScrollAmount += CalculateListContentSize();
		}
		
		
		bool containsSnappableItems = false;
		int firstSnappableItemIndex = -1;
		
		for (int resi = 0; resi < listItems.Count; resi++)
		{
			if (listItems[resi].canSnap)
			{
				containsSnappableItems = true;
				firstSnappableItemIndex = resi;
				break;
			}
		}
		
		if (!containsSnappableItems)
		{
			return -1;
		}
		
		
		// First pass: the same far-edge to near-edge midpoint walk as the base class. It breaks
		// out at the last snappable item instead of returning it, and when the answer would be the
		// first snappable item, because both border the point where the loop joins.
		float previousSnapAreaBound = -GetListItemSize(listItems[0]) / 2;
		float nextSnapAreaBound = 0;
		
		int currentItemIndex = 0;
		int followingItemIndex = 0;
		
		while (true)
		{
			for (int ci = currentItemIndex; ci < listItems.Count; ci++)
			{
				previousSnapAreaBound += GetListItemSize(listItems[ci]);
				if (listItems[ci].canSnap)
				{
					currentItemIndex = ci;
					break;
				}
				if (ci < listItems.Count - 1)
				{
					previousSnapAreaBound += itemsGap;
				}
			}
			
			nextSnapAreaBound = previousSnapAreaBound;
			followingItemIndex = currentItemIndex;
			
			for (int fi = currentItemIndex + 1; fi < listItems.Count; fi++)
			{
				nextSnapAreaBound += itemsGap;
				if (listItems[fi].canSnap)
				{
					followingItemIndex = fi;
					break;
				}
				nextSnapAreaBound += GetListItemSize(listItems[fi]);
			}
			
			if (followingItemIndex <= currentItemIndex)
			{
				// Only one snappable item
				break;
			}
			
			// Setting the snap area bound at the middle between the end of one isnappable item and the beginning of the next snappable item.
			float snapAreaBoundRange = (previousSnapAreaBound + nextSnapAreaBound) / 2;
			
			if (normalizedTargetScrollAmount <= snapAreaBoundRange)
			{
				if (currentItemIndex == firstSnappableItemIndex)
				{
					break;
				}
				
				return currentItemIndex;
			}
			
			previousSnapAreaBound = nextSnapAreaBound;
			currentItemIndex = followingItemIndex;
		}
		
		
		// First case
		// On Horizontal disposition, offsets relative to the right and left edges of the list container.
		
		previousSnapAreaBound = -GetListItemSize(listItems[0]) / 2;
		// Second pass: previousSnapAreaBound moves to the near edge of the first snappable item
		// and nextSnapAreaBound to the far edge of the last one, starting from the last item's far
		// edge at length - gap - size0/2.
		nextSnapAreaBound = CalculateListContentSize() - itemsGap + previousSnapAreaBound;
		
		currentItemIndex = 0;
		followingItemIndex = 0;
		
		for (int ci = 0; ci < listItems.Count; ci++)
		{
			if (listItems[ci].canSnap)
			{
				currentItemIndex = ci;
				break;
			}
			previousSnapAreaBound += GetListItemSize(listItems[ci]) + itemsGap;
		}
		
		for (int fi = listItems.Count - 1; fi >= 0; fi--)
		{
			if (listItems[fi].canSnap)
			{
				followingItemIndex = fi;
				break;
			}
			nextSnapAreaBound -= GetListItemSize(listItems[fi]) + itemsGap;
		}
		
		float listContentSize = CalculateListContentSize();
		previousSnapAreaBound = MathHelper.Wrap(previousSnapAreaBound, -(listContentSize / 2), listContentSize / 2);
		nextSnapAreaBound = MathHelper.Wrap(nextSnapAreaBound, -(listContentSize / 2), listContentSize / 2);
		
		float previousSnapAreaBoundDistance = 0;
		float nextSnapAreaBoundDistance = 0;
		// This pass uses the raw amount against the wrapped bounds. Each distance is how far the
		// amount must travel forward to the first snappable item's near edge, or backward to the
		// last one's far edge, adding one loop length when that path crosses an end of the range.
		// A tie goes to the last snappable item.
		if (previousSnapAreaBound < nextSnapAreaBound)
		{
			if (targetScrollAmount <= previousSnapAreaBound)
			{
				previousSnapAreaBoundDistance = previousSnapAreaBound - targetScrollAmount;
			}
			else
			{
				previousSnapAreaBoundDistance = listContentSize / 2 - targetScrollAmount + previousSnapAreaBound + listContentSize / 2;
			}
			
			if (targetScrollAmount >= nextSnapAreaBound)
			{
				nextSnapAreaBoundDistance = targetScrollAmount - nextSnapAreaBound;
			}
			else
			{
				nextSnapAreaBoundDistance = listContentSize / 2 - nextSnapAreaBound + targetScrollAmount + listContentSize / 2;
			}
		}
		else
		{
			previousSnapAreaBoundDistance = previousSnapAreaBound - targetScrollAmount;
			nextSnapAreaBoundDistance = targetScrollAmount - nextSnapAreaBound;
		}
		
		if (previousSnapAreaBoundDistance < nextSnapAreaBoundDistance)
		{
			return currentItemIndex;
		}
		
		return followingItemIndex;
	}
	
	
	protected override void UpdateScrollAmountSnapping()
	{
		float desiredSnapScrollAmount = GetDesiredSnapScrollAmount();
		
		float listContentSize = CalculateListContentSize();
		
		// Moves by snapSpeed times frame time, using MathHelper.WrapLerp over the same plus or
		// minus half-length range the bounds use.
		scrollAmount = MathHelper.WrapLerp(scrollAmount, desiredSnapScrollAmount, -(listContentSize / 2), listContentSize / 2, snapSpeed * Time.deltaTime);
		
		// Within the epsilon, the amount is set exactly to the target, and the completed event
		// fires only when a snap that was in progress lands. Any remaining distance marks a snap
		// as in progress.
		if (MathHelper.GetWrapDistance(scrollAmount, desiredSnapScrollAmount, -(listContentSize / 2), listContentSize / 2) < scrollAmountEpsilonToFinishSnapping)
		{
			scrollAmount = desiredSnapScrollAmount;
			
			if (isSnapping)
			{
				RaiseSnapCompletedEvent();
			}
			
			isSnapping = false;
		}
		else
		{
			isSnapping = true;
		}
	}
	
	protected override int TryFindSnappableItemIndex(int startItemIndex, int searchDirection)
	{
		if (searchDirection < 0)
		{
			searchDirection = -1;
		}
		else
		{
			searchDirection = 1;
		}
		
		int currentItemIndex = startItemIndex;
		// Takes at most Count steps, so each item is tried once. The start index, which quick
		// slide can set to -1 or Count, goes through MathHelper.Wrap before each check. The result
		// is -1 only if nothing passes the check.
		for (int i = 0; i < listItems.Count; i++)
		{
			currentItemIndex = MathHelper.Wrap(currentItemIndex, 0, listItems.Count);
			
			if (listItems[currentItemIndex].canSnap)
			{
				Debug.Log(currentItemIndex);
				return currentItemIndex;
			}
			
			currentItemIndex += searchDirection;
		}
		
		return -1;
	}
}
