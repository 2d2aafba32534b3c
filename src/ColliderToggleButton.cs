/*
 * Extends ColliderButton so that each press flips a selected flag. It raises a toggle event on
 * every Down, and a selection-changed event whenever the flag actually changes, including when
 * code sets it.
 */
using UnityEngine;

public class ColliderToggleButton : ColliderButton
{
    public delegate void ToggleButtonEventHandler(ColliderToggleButton sender);
    public event ToggleButtonEventHandler ButtonToggleEvent;
    public event ToggleButtonEventHandler ButtonSelectedStateChangedEvent;

    private bool _isSelected;
    public virtual bool isSelected
    {
        get
        {
            return this._isSelected;
        }
        set
        {
            // Assigning the current value raises nothing.
            if (this._isSelected != value)
            {
                this._isSelected = value;
                this.RaiseButtonSelectedStateChangedEvent();
            }
        }
    }

    protected override void InvokeButtonEvent()
    {
        base.InvokeButtonEvent();

        // Order: the base ButtonDownEvent fires first, then isSelected flips and raises its change
        // event, then ButtonToggleEvent fires, so down handlers still see the old selection.
        if (this.buttonState == ButtonState.Down)
        {
            this.isSelected = !this.isSelected;

            this.RaiseButtonToggleEvent();
        }
    }

    private void RaiseButtonToggleEvent()
    {
        if (this.ButtonToggleEvent != null)
        {
            this.ButtonToggleEvent(this);
        }
    }

    private void RaiseButtonSelectedStateChangedEvent()
    {
        if (this.ButtonSelectedStateChangedEvent != null)
        {
            this.ButtonSelectedStateChangedEvent(this);
        }
    }
}
