/*
 * Shared vocabulary for the game: generic callback delegates with zero to three arguments, enums
 * for input, facing, UI and game state, and the selectable and list-item interfaces that list
 * entries implement.
 */
using UnityEngine;

public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
public delegate void Callback();

public enum InputDirection {
	Left,Right,Up,Down
}

/// <summary>
/// Right and Left are 1 and -1, so casting a value to int gives a sign. PlayerController multiplies
/// run speed and projectile direction by it.
/// </summary>
public enum FaceDirection {
	Right	=	1,
	Left	=	-1
}

public enum ListItemsOrientation {
	Horizontal,
	Vertical,
}
	
public enum ViewState {
	Ready,
	Closed,
	Transitioning,
}

public enum ProgressBarDirection {
	Horizontal,
	Vertical
}

public enum ButtonState {
	Normal,
	Down,
	HeldDown,
	Up
}

public enum MessageBoxButtons {
	None,
	Ok,
	YesNo,
	Cancel
}

public enum MessageBoxResult {
	None,
	Ok,
	Yes,
	No,
	Cancel
}

public enum Anchor
{
	UpperLeft	=	0,
	UpperCenter	=	1,
	UpperRight	=	2,
	MiddleLeft	=	3,
	MiddleCenter=	4,
	MiddleRight	=	5,
	LowerLeft	=	6,
	LowerCenter	=	7,
	LowerRight	=	8
}

public enum GameState {
	Started,
	GameOver
}

public interface ISelectable {
	bool	canSelect	{ get; set; }
	bool	isPressed	{ get; set; }
	bool	isSelected	{ get; set; }
}

public interface IListItem : ISelectable {
	bool		canSnap			{ get; }
	float		width			{ get; }
	float		height			{ get; }
	Vector3		center			{ get; set; }
	Transform	itemTransform	{ get; }
	void		DefineItemList(ItemList itemList);
}
