/*
 * Drives item lists and the 2D transform handle with simulated mouse input in an orthographic
 * scene where one world unit is 96 pixels about the screen centre (320, 480). Build creates a list
 * of 2-by-1 items over a 6 by 2 content area that also serves as the scroll area of a
 * ScrollingController. Each list type then lays out its items, sets the scroll bounds, and snaps
 * on drags. Handle sets up an ObjectTransformHandle2D whose drags move, rotate and scale a target,
 * with an outline drawn through a line mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemListTests : EngineTest
{
	/// <summary>
	/// A minimal list item whose size comes from its collider bounds and whose centre is its
	/// position. It records the list that adopts it.
	/// </summary>
	public class Item : MonoBehaviour, IListItem
	{
		public bool canSnap { get; set; } = true;
		public bool canSelect { get; set; } = true;
		public bool isPressed { get; set; }
		public bool isSelected { get; set; }
		public float width => GetComponent<Collider>().bounds.size.x;
		public float height => GetComponent<Collider>().bounds.size.y;
		public Vector3 center { get => transform.position; set => transform.position = value; }
		public Transform itemTransform => transform;
		public ItemList list;
		public void DefineItemList(ItemList itemList) => list = itemList;
	}

	static void Mouse(float x, float y, bool down, int frames = 1)
	{
		// Converts world units to screen pixels: 96 per unit, offset from the screen centre.
		Input.mousePosition = new Vector3(320 + 96 * x, 480 + 96 * y);
		Input.SetMouseButton(0, down);
		Engine.Step(frames);
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);

	static Item NewItem(int i)
	{
		var item = new GameObject("I" + i).AddComponent<Item>();
		item.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
		return item;
	}

	static Item At(ItemList list, int i) => (Item)list.GetListItemAt(i);

	/// <summary>A list of n items 2 wide with a 6 by 2 content area behind them and its scrolling controller.</summary>
	static T Build<T>(int n) where T : ItemList
	{
		T list = null;
		LoadScene(() =>
		{
			var cam = new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.orthographic = true;
			cam.transform.position = new Vector3(0, 0, -10);
			var go = new GameObject("List");
			var sc = go.AddComponent<ScrollingController>();
			list = go.AddComponent<T>();
			var area = go.AddComponent<BoxCollider>();
			area.size = new Vector3(6, 2, 1);
			area.center = Vector3.forward;
			// The same collider bounds both the scrolling and the layout of the list content.
			sc.scrollArea = list.contentAreaCollider = area;
			list.scrollingController = sc;
			list.itemsContainer = go.transform;
			for (int i = 0; i < n; i++) list.items.Add(NewItem(i).transform);
		});
		return list;
	}

	/// <summary>A stack list arranges its items, sets its bounds, inserts at a screen point, finds and removes, and its view controller selects the item clicked.</summary>
	[Fact]
	public void StackListArrangesInsertsFindsAndSelectsTheClickedItem()
	{
		var list = Build<StackItemList>(4);
		var view = list.gameObject.AddComponent<ItemListViewController>();
		view.itemList = list;
		Engine.Step(60);
		// Items 2 wide are laid out 3 apart from -2, so the first item's left edge meets the
		// content area's left edge at -3.
		for (int i = 0; i < 4; i++) Near(new Vector3(-2 + 3 * i, 0, 0), At(list, i).center);
		// The content spans -3 to 8 (11 units). The 6-unit view leaves 5 units of scroll.
		Assert.Equal(5, list.scrollingController.scrollAmountXMax);
		var extra = NewItem(9);
		// Screen x 368 is world x 0.5, which falls before the item at 1, so the new item goes in
		// at index 1.
		list.InsertAt(new Vector3(320 + 48, 480), extra.transform);
		Assert.Equal(1, list.IndexOf(extra.transform));
		Assert.Same(list, extra.list);
		// Inserting an item that is already in the list leaves the count and its index unchanged.
		list.InsertAt(3, extra);
		Assert.Equal(5, list.GetListItemsCount());
		Assert.Equal(1, list.IndexOf(extra));
		list.Remove(extra.transform);
		Assert.False(list.Contains(extra));
		Assert.Equal(4, list.GetListItemsCount());
		var selected = new List<string>();
		view.ItemSelectedEvent += (item, on) => selected.Add(item.itemTransform.name + on);
		Mouse(1.5f, 0, true);
		Mouse(1.5f, 0, false);
		Mouse(-2.5f, 0, true);
		Mouse(-2.5f, 0, false);
		Mouse(1.5f, 0, true);
		// A press that is released off the item selects nothing, as does a press that starts off
		// it and ends on it.
		Mouse(1.5f, 4, false);
		Mouse(1.5f, 4, true);
		Mouse(1.5f, 0, false);
		Assert.Equal(new[] { "I1True", "I0True" }, selected);
		Assert.True(At(list, 0).isSelected);
		// The earlier selection is cleared when another item is selected, and no pressed state is
		// left behind.
		Assert.False(At(list, 1).isSelected || At(list, 1).isPressed);
		Mouse(0, 0, true);
		Mouse(-1, 0, true);
		// The ten extra frames after release give the drag time to come to rest.
		Mouse(-1, 0, false, 10);
		Assert.False(list.isMoving);
	}

	/// <summary>Each list sets the scrolling bounds from its content size and snaps a scroll of 2 to the item at 3.</summary>
	[Fact]
	public void EachListSetsItsBoundsAndSnapsToTheNearestItem()
	{
		void Check(ItemList list, float min, float max)
		{
			list.snapToNearestItem = true;
			Engine.Step();
			Assert.Equal(min, list.scrollingController.scrollAmountXMin);
			Assert.Equal(max, list.scrollingController.scrollAmountXMax);
			list.scrollingController.SetScrollAmount(new Vector3(2, 0));
			Engine.Step(120);
			// A scroll of 2 is nearer the item at 3 than the one at 0, so each list snaps to 3.
			Assert.Equal(3, list.scrollAmount, 0.0001f);
		}
		Check(Build<StackItemList>(4), 0, 5);
		Check(Build<SlideItemList>(4), 0, 9);
		// The wrap list has no hard ends, so its bounds run one period of 12 (4 items × 3),
		// centred on 0.
		Check(Build<WrapItemList>(4), -6, 6);
		var grid = Build<GridItemList>(8);
		grid.columnWidth = 2;
		grid.columnsOrRowsCount = 2;
		Check(grid, 0, 5);
		var dropped = NewItem(8);
		grid.InsertAt(new Vector3(320 + 96, 480 - 96), dropped.transform);
		Assert.Equal(5, grid.IndexOf(dropped.transform));
		var last = NewItem(9);
		grid.InsertAt(new Vector3(320 + 96 * 9, 480 + 96), last.transform);
		// A point past the last column appends the item at the end, index 9.
		Assert.Equal(9, grid.IndexOf(last.transform));
	}

	/// <summary>With quick slide snap a short drag past the threshold snaps to the next item; a shorter one goes back.</summary>
	[Fact]
	public void SlideListQuickSlideSnapsToTheNextItem()
	{
		var list = Build<SlideItemList>(4);
		list.snapToNearestItem = list.enableQuickSlideSnap = true;
		// With inertia off, only the quick-slide rule can carry a release to the next item.
		list.scrollingController.inertiaMultiplier = 0;
		Engine.Step();
		// A drag of 0.1 snaps back to 0, while 0.3 passes the threshold and moves on to the item
		// at 3.
		foreach (var (drag, end) in new[] { (0.1f, 0f), (0.3f, 3f) })
		{
			Mouse(0, 0, true);
			Mouse(drag, 0, true);
			Mouse(drag, 0, false, 120);
			Assert.Equal(end, list.scrollAmount, 0.0001f);
		}
		Assert.Same(At(list, 1), list.GetCurrentItem());
	}

	/// <summary>A wrap list snaps across the seam the short way round.</summary>
	[Fact]
	public void WrapListSnapsTheShortWayRound()
	{
		var list = Build<WrapItemList>(4);
		list.snapToNearestItem = true;
		Engine.Step();
		list.scrollingController.SetScrollAmount(new Vector3(5, 0));
		Engine.Step();
		// From 5 the snap heads toward 6 rather than back to 3.
		Assert.InRange(list.scrollAmount, 5.01f, 6);
		Engine.Step(120);
		// Reaching 6 wraps to -6, the same point across the seam.
		Assert.Equal(-6, list.scrollAmount);
		Assert.Same(At(list, 2), list.GetCurrentItem());
	}

	/// <summary>With only items 0 and 1 snappable, a scroll of -3 snaps to item 0, the nearer across the seam.</summary>
	[Fact]
	public void WrapListSnapsToTheNearerSnappableItemAcrossTheSeam()
	{
		var list = Build<WrapItemList>(4);
		Engine.Step();
		// Only the items at 0 and 3 remain snappable. From -3, item 0 is 3 away while item 1 is 6
		// away across the seam.
		At(list, 2).canSnap = At(list, 3).canSnap = false;
		list.scrollingController.SetScrollAmount(new Vector3(-3, 0));
		Engine.Step();
		// CompleteSnap finishes the snap at once instead of waiting for frames.
		list.CompleteSnap();
		Assert.Equal(0, list.scrollAmount);
		Assert.Equal(Vector3.zero, list.scrollingController.scrollAmount);
	}

	static ObjectTransformHandle2D Handle()
	{
		ObjectTransformHandle2D h = null;
		LoadScene(() =>
		{
			var cam = new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.orthographic = true;
			cam.transform.position = new Vector3(0, 0, -10);
			var target = new GameObject("Target");
			target.AddComponent<BoxCollider>();
			// The target's box scales to 2 by 1, which sets the corners that the handle's control
			// points sit on.
			target.transform.localScale = new Vector3(2, 1, 1);
			var outline = new GameObject("Outline").AddComponent<BoundsOutlineRenderer2D>();
			outline.lineRenderer = new GameObject("Line").AddComponent<CustomLineRenderer>();
			var point = Engine.CreatePrefab("Point").AddComponent<BoxCollider>();
			point.size = Vector3.one * 0.3f;
			h = new GameObject("Handle").AddComponent<ObjectTransformHandle2D>();
			h.target = target.transform;
			h.boundsOutlineRenderer = outline;
			h.controlPointPrefab = point;
		});
		Engine.Step();
		return h;
	}

	/// <summary>The handle moves its target by a drag, rotates and scales it from a corner, outlines it in the line mesh, and loses focus on a click elsewhere.</summary>
	[Fact]
	public void TransformHandleMovesRotatesScalesAndOutlinesItsTarget()
	{
		var h = Handle();
		int lost = 0;
		h.LostFocusEvent += () => lost++;
		Mouse(0, 0, true);
		Mouse(1, 0.5f, true);
		// A drag that starts on the target moves it by the full mouse offset.
		Near(new Vector3(1, 0.5f, 0), h.target.position);
		var v = h.boundsOutlineRenderer.vertices;
		// The outline corners follow the moved bounds (0 to 2 in x, 0 to 1 in y), placed at z
		// -0.6.
		Near(new Vector3(0, 0, -0.6f), v[0]);
		Near(new Vector3(2, 1, -0.6f), v[2]);
		Vector3[] mesh = h.boundsOutlineRenderer.lineRenderer.GetComponent<MeshFilter>().sharedMesh.vertices;
		// The closed outline of 4 corners repeats the first one, so 5 points of 2 vertices each
		// give 10.
		Assert.Equal(10, mesh.Length);
		for (int i = 0; i < 5; i++) Near(v[i % 4], (mesh[2 * i] + mesh[2 * i + 1]) / 2);
		// The two vertices of a point are 1 apart, so each pair is centred on its corner.
		Assert.Equal(1, (mesh[2] - mesh[3]).magnitude, 0.001f);
		h.boundsOutlineRenderer.lineRenderer.SetVertexCount(3);
		Assert.Equal(6, h.boundsOutlineRenderer.lineRenderer.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Mouse(1, 0.5f, false);
		// Dragging the (2, 1) corner to (2, -1.5) turns the offset from the centre (1, 0.5) by -90
		// degrees, which reads as 270, and also scales the target.
		Mouse(2, 1, true);
		Mouse(2, -1.5f, true);
		Mouse(2, -1.5f, false);
		Assert.Equal(270, h.target.eulerAngles.z, 0.01f);
		Near(new Vector3(2 + Mathf.Sqrt(1.25f), 1 + Mathf.Sqrt(1.25f), 1), h.target.localScale);
		Assert.Equal(0, lost);
		Mouse(3, 4, true);
		// A click off the target and its handles raises LostFocusEvent once.
		Mouse(3, 4, false);
		Assert.Equal(1, lost);
	}

	/// <summary>A scale clamped at scaleMin or scaleMax keeps the target's aspect ratio.</summary>
	[Fact]
	public void TransformHandleScaleClampKeepsTheAspectRatio()
	{
		var h = Handle();
		h.scaleMax = 3;
		Mouse(1, 0.5f, true);
		Mouse(0.1f, 0.05f, true);
		Mouse(0.1f, 0.05f, false);
		// Dragging the corner toward the centre clamps the scale at its minimum, and the 2:1 ratio
		// is kept.
		Near(new Vector3(2, 1, 1), h.target.localScale);
		Mouse(1, 0.5f, true);
		Mouse(3, 1.5f, true);
		// The scale stops at scaleMax 3 on x, with y held at half of it.
		Near(new Vector3(3, 1.5f, 1), h.target.localScale);
	}
}
