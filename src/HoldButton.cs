/*
 * A Button that raises OnHoldEvent with its GameObject on every frame it is both interactable and
 * pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HoldButton : Button
{
	public event Action<GameObject> OnHoldEvent;
	
	public void Update()
	{
		if(interactable && currentSelectionState == SelectionState.Pressed)
		{
			OnHold();
		}
	}
	
	protected virtual void OnHold()
	{
		if(OnHoldEvent != null)
		{
			OnHoldEvent(gameObject);
		}
	}
}
