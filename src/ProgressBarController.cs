/*
 * Drives a progress bar's fill from a value kept within [0, totalValue]. The abstract base stores
 * the value, clamps each change, and calls UpdateProgressBar only when the stored value actually
 * changes. Subclasses decide how to draw it. The material subclass writes the ratio currentValue /
 * totalValue into a shader float chosen by the bar's direction.
 */
using UnityEngine;

/// <summary>
/// Materials must have a float property called "_Progress" within the value range of [0, 1].
/// 0 means empty progress bar, 1 means full progress bar.
/// </summary>
public class MaterialProgressBarController : ProgressBarController
{
    public Renderer progressBar;

    protected override void UpdateProgressBar()
    {
        float progressBarValue = 0;

        // A total of zero or less leaves the ratio at 0 instead of dividing by it.
        if(totalValue > 0)
            progressBarValue = currentValue / totalValue;

        if(progressBarDirection == ProgressBarDirection.Horizontal)
            progressBar.material.SetFloat("_ProgressX", progressBarValue);

        else if(progressBarDirection == ProgressBarDirection.Vertical)
            progressBar.material.SetFloat("_ProgressY", progressBarValue);
    }
}


public abstract class ProgressBarController : MonoBehaviour
{
    public ProgressBarDirection progressBarDirection;

    protected float currentValue;

    public float totalValue = 100;

    public float initialValue = 100;

    protected abstract void UpdateProgressBar();

    protected virtual void Start()
    {
        SetCurrentValue(initialValue);
        // SetCurrentValue skips redrawing when nothing changes, so an initialValue of 0 (equal to
        // the default currentValue) would otherwise never draw.
        UpdateProgressBar();
    }

    public void Add(float value)
    {
        SetCurrentValue(currentValue + value);
    }

    public void Substract(float value)
    {
        SetCurrentValue(currentValue - value);
    }

    public float GetCurrentValue()
    {
        return currentValue;
    }

    public void SetCurrentValue(float newValue)
    {
        if(currentValue != newValue)
        {
            // With totalValue 100 and currentValue 100, Add(20) gives 120, which is clamped back
            // to 100, so the second check skips the redraw.
            newValue = Mathf.Clamp(newValue, 0, totalValue);

            if(currentValue != newValue)
            {
                currentValue = newValue;
                UpdateProgressBar();
            }
        }
    }

    public void SetTotalValue(float newValue)
    {
        totalValue = newValue;
        UpdateProgressBar();
    }
}
