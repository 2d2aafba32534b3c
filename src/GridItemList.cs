/*
 * Lays out ItemList entries as a grid of fixed-size cells. Horizontal lists fill
 * columnsOrRowsCount rows per column and scroll in x; vertical lists fill that many columns per
 * row and scroll in y. ArrangeItems places each item from its index and the scroll amount.
 * CalculateListContentSize, GetAvailableScrollAmount and GetDesiredSnapScrollAmount give the base
 * list the scrolled extent, its limit and a snap target. InsertAt maps a screen drop point back to
 * an index using the same layout terms.
 */
using UnityEngine;

public class GridItemList : ItemList
{
    public float columnWidth = 1.0f;
    public float rowHeight = 1.0f;
    public float itemsGapHorizonatal = 1.0f;
    public float itemsGapVertical = 1.0f;
    public int columnsOrRowsCount = 3;

    /// <summary>
    /// Size of the content area collider's bounds along the scrolling axis only; it is zero with no
    /// collider or an unknown orientation.
    /// </summary>
    public float contentAreaSize
    {
        get
        {
            if (this.contentAreaCollider == null)
            {
                return 0.0f;
            }

            if (this.orientation == ListItemsOrientation.Horizontal)
            {
                return this.contentAreaCollider.bounds.size.x;
            }
            else if (this.orientation == ListItemsOrientation.Vertical)
            {
                return this.contentAreaCollider.bounds.size.y;
            }
            else
            {
                return 0;
            }
        }
    }

    public override void ArrangeItems(bool updateItemsPositionImmediately = false)
    {
        if (this.listItems.Count > 0)
        {
            Vector2 standardListItemSize = this.GetStandardListItemSize();

            Vector2 gridOriginOffset = new Vector2();
            // Centres the block of cells on the fixed axis. With an area of 10, cell 1, gap 1 and
            // 3 per line, the result is 5 - (2*3 - 1)/2 = 2.5.
            gridOriginOffset.x = (this.contentAreaSize / 2.0f - ((standardListItemSize.x + this.itemsGapHorizonatal) * this.columnsOrRowsCount - this.itemsGapHorizonatal) / 2.0f);
            gridOriginOffset.y = (this.contentAreaSize / 2.0f - ((standardListItemSize.y + this.itemsGapVertical) * this.columnsOrRowsCount - this.itemsGapVertical) / 2.0f);

            Vector2 margin = new Vector2();
            // Puts the first cell's centre half a cell in from the area's leading edge; an area of
            // 10 and cell 1 give -4.5.
            margin.x = -(this.contentAreaSize / 2.0f) + standardListItemSize.x / 2.0f;
            margin.y = -(this.contentAreaSize / 2.0f) + standardListItemSize.y / 2.0f;

            int column = 0;
            int row = 0;
            Vector3 localPosition = new Vector3();
            Vector3 itemCenterPosition = new Vector3();
            IListItem listItem = null;

            // Reversing negates the scrolling-axis coordinate after scrolling is applied,
            // mirroring the list about the container origin.
            int mult = this.reversePositioningDirection ? -1 : 1;

            for (int i = 0; i < this.listItems.Count; i++)
            {
                listItem = this.listItems[i];

                if (this.orientation == ListItemsOrientation.Horizontal)
                {
                    // Horizontal lists fill each column top to bottom before moving right; with 3
                    // per column, index 4 falls in column 1, row 1.
                    column = i / this.columnsOrRowsCount;
                    row = i % this.columnsOrRowsCount;

                    localPosition.x = margin.x + (standardListItemSize.x + this.itemsGapHorizonatal) * column;
                    localPosition.x -= this.scrollAmount;
                    localPosition.x *= mult;

                    // Rows go downward. With the example numbers, y = 4.5 - 2*row - 2.5, which
                    // puts rows at 2, 0 and -2, centred on the origin.
                    localPosition.y = -margin.y - (standardListItemSize.y + this.itemsGapVertical) * row;
                    localPosition.y -= gridOriginOffset.y;
                }
                else if (this.orientation == ListItemsOrientation.Vertical)
                {
                    // Vertical lists fill each row left to right before starting the next row.
                    column = i % this.columnsOrRowsCount;
                    row = i / this.columnsOrRowsCount;

                    localPosition.x = margin.x + (standardListItemSize.x + this.itemsGapHorizonatal) * column;
                    localPosition.x += gridOriginOffset.x;
                    // Rows climb in positive y from the bottom edge, and the scroll amount is
                    // subtracted before any reversal.
                    localPosition.y = margin.y + (standardListItemSize.y + this.itemsGapVertical) * row;
                    localPosition.y -= this.scrollAmount;
                    localPosition.y *= mult;
                }

                // Targets are computed in itemsContainer's local space, so the container's
                // position, rotation and scale all apply.
                itemCenterPosition = this.itemsContainer.TransformPoint(localPosition);

                if (updateItemsPositionImmediately)
                {
                    listItem.center = itemCenterPosition;
                }
                else
                {
                    // The Lerp factor is a fixed fraction per call and is not scaled by frame
                    // time; a value of 0.2 moves each item a fifth of the way every call.
                    listItem.center = Vector3.Lerp(listItem.center, itemCenterPosition, this.itemPositioningDampingSpeed);
                }
            }
        }
    }

    protected override float CalculateListContentSize()
    {
        float contentSize = 0.0f;
        if (this.listItems.Count > 0)
        {
            if (this.orientation == ListItemsOrientation.Horizontal)
            {
                // Counts the lines along the scrolling axis. Seven items at 3 per line need
                // ceil(7/3) = 3 lines, and with cell 1 and gap 1 that spans 2*3 - 1 = 5, dropping
                // the trailing gap.
                int columnsCount = Mathf.CeilToInt((float)this.listItems.Count / this.columnsOrRowsCount);
                contentSize = (this.GetStandardListItemSize().x + this.itemsGapHorizonatal) * columnsCount - this.itemsGapHorizonatal;
            }
            else if (this.orientation == ListItemsOrientation.Vertical)
            {
                int rowsCount = Mathf.CeilToInt((float)this.listItems.Count / this.columnsOrRowsCount);
                contentSize = (this.GetStandardListItemSize().y + this.itemsGapVertical) * rowsCount - this.itemsGapVertical;
            }
        }
        return contentSize;
    }

    protected override float GetAvailableScrollAmount()
    {
        float availableScrollAmount = 0.0f;
        if (this.listItems.Count > 0)
        {
            // The scroll limit is how far the content extends past the visible area, floored at
            // zero so a list that fits cannot scroll.
            availableScrollAmount = this.CalculateListContentSize() - this.contentAreaSize;
            if (availableScrollAmount < 0.0f)
            {
                availableScrollAmount = 0.0f;
            }
        }
        return availableScrollAmount;
    }

    protected override float GetDesiredSnapScrollAmount()
    {
        if (this.listItems.Count == 0)
        {
            return 0.0f;
        }

        float standardListItemSize = 0.0f;
        float itemGap = 0.0f;
        if (this.orientation == ListItemsOrientation.Horizontal)
        {
            standardListItemSize = this.GetStandardListItemSize().x;
            itemGap = this.itemsGapHorizonatal;
        }
        else if (this.orientation == ListItemsOrientation.Vertical)
        {
            standardListItemSize = this.GetStandardListItemSize().y;
            itemGap = this.itemsGapVertical;
        }

        float offset = 0.0f;
        float desiredSnapScrollAmount = 0.0f;
        int columnsOrRowsCount = Mathf.CeilToInt((float)this.listItems.Count / this.columnsOrRowsCount);
        for (int i = 0; i < columnsOrRowsCount; i++)
        {
            float itemSize = standardListItemSize + itemGap;
            offset += itemSize / 2.0f;

            if (this.scrollAmount <= offset)
            {
                desiredSnapScrollAmount = offset - itemSize / 2.0f;
                break;
            }
            else
            {
                offset += itemSize / 2.0f;
                if (i == columnsOrRowsCount - 1)
                {
                    desiredSnapScrollAmount = offset - itemSize;
                }
            }
        }

        return desiredSnapScrollAmount;
    }

    protected Vector2 GetStandardListItemSize()
    {
        if (this.listItems.Count == 0)
        {
            return Vector2.zero;
        }

        // Every cell has the configured column width and row height; an empty list reports zero.
        return new Vector2(this.columnWidth, this.rowHeight);
    }

    public override void InsertAt(Vector3 insertScreenPosition, Transform itemTransform)
    {
        // A transform without an IListItem component is ignored, and an empty list receives the
        // item at index 0.
        IListItem listItem = itemTransform.GetComponent(typeof(IListItem)) as IListItem;

        if (listItem != null)
        {
            int insertIndex = 0;

            if (this.listItems.Count > 0)
            {
                // Works ArrangeItems backwards: the drop point in the container's local space gives
                // the grid cell under it, and a cell past the last item gives Count.
                Vector3 insertWorldPosition = this.scrollingController.scrollAreaCamera.ScreenToWorldPoint(insertScreenPosition);
                Vector3 localPosition = this.itemsContainer.InverseTransformPoint(insertWorldPosition);
                Vector2 standardListItemSize = this.GetStandardListItemSize();
                float columnPitch = standardListItemSize.x + this.itemsGapHorizonatal;
                float rowPitch = standardListItemSize.y + this.itemsGapVertical;
                float marginX = -(this.contentAreaSize / 2.0f) + standardListItemSize.x / 2.0f;
                float marginY = -(this.contentAreaSize / 2.0f) + standardListItemSize.y / 2.0f;
                int mult = this.reversePositioningDirection ? -1 : 1;

                if (this.orientation == ListItemsOrientation.Horizontal)
                {
                    float gridOriginOffsetY = this.contentAreaSize / 2.0f - (rowPitch * this.columnsOrRowsCount - this.itemsGapVertical) / 2.0f;
                    // The column is left unclamped here so that the final clamp can send drops
                    // before or after the list to its ends. The row is clamped within a column;
                    // with 3 per column, column 2 and row 1 give index 7.
                    int column = Mathf.RoundToInt((localPosition.x * mult + this.scrollAmount - marginX) / columnPitch);
                    int row = Mathf.Clamp(Mathf.RoundToInt((-marginY - gridOriginOffsetY - localPosition.y) / rowPitch), 0, this.columnsOrRowsCount - 1);
                    insertIndex = column * this.columnsOrRowsCount + row;
                }
                else if (this.orientation == ListItemsOrientation.Vertical)
                {
                    float gridOriginOffsetX = this.contentAreaSize / 2.0f - (columnPitch * this.columnsOrRowsCount - this.itemsGapHorizonatal) / 2.0f;
                    int column = Mathf.Clamp(Mathf.RoundToInt((localPosition.x - marginX - gridOriginOffsetX) / columnPitch), 0, this.columnsOrRowsCount - 1);
                    int row = Mathf.RoundToInt((localPosition.y * mult + this.scrollAmount - marginY) / rowPitch);
                    insertIndex = row * this.columnsOrRowsCount + column;
                }

                // A negative index from a drop before the first line becomes 0.
                insertIndex = Mathf.Clamp(insertIndex, 0, this.listItems.Count);
            }

            // Hands the resolved index to the index-based InsertAt overload.
            this.InsertAt(insertIndex, listItem);
        }
    }
}
