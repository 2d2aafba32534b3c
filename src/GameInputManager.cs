using UnityEngine;

/// <summary>
/// Game input over the engine's axes and buttons: directions come from the Horizontal and Vertical
/// axes, buttons by name.
/// </summary>
public static class GameInputManager
{
	public static bool GetInputDirection(InputDirection direction)
	{
		switch (direction)
		{
			case InputDirection.Left:
				return Input.GetAxis("Horizontal") < 0;
			case InputDirection.Right:
				return Input.GetAxis("Horizontal") > 0;
			case InputDirection.Up:
				return Input.GetAxis("Vertical") > 0;
			case InputDirection.Down:
				return Input.GetAxis("Vertical") < 0;
		}
		return false;
	}

	public static bool GetButtonDown(string buttonName)
	{
		return Input.GetButtonDown(buttonName);
	}

	public static bool GetButton(string buttonName)
	{
		return Input.GetButton(buttonName);
	}
}
