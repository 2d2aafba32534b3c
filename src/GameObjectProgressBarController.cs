/*
 * Shows progress by scaling a bar transform along one axis to the fraction currentValue/totalValue
 * of the scale it had in Awake.
 */
using UnityEngine;

public class GameObjectProgressBarController : ProgressBarController
{
    public Transform progressBar;

    /// <summary>
    /// Nullable so that UpdateProgressBar does nothing until Awake has recorded the full-size
    /// scale.
    /// </summary>
    protected Vector3? initialProgressBarScale;

    protected virtual void Awake()
    {
        this.initialProgressBarScale = this.progressBar.localScale;
    }

    protected override void UpdateProgressBar()
    {
        if (!this.initialProgressBarScale.HasValue)
        {
            return;
        }

        float barFactor = 0.0f;
        // A totalValue of zero or less gives an empty bar instead of a division; the ratio itself
        // is not clamped.
        if (this.totalValue > 0)
        {
            barFactor = this.currentValue / this.totalValue;
        }

        // Starting from the current scale keeps the other axes as they are, and only the chosen
        // axis is rewritten.
        Vector3 newProgressBarScale = this.progressBar.localScale;
        if (this.progressBarDirection == ProgressBarDirection.Horizontal)
        {
            newProgressBarScale.x = this.initialProgressBarScale.Value.x * barFactor;
        }
        else if (this.progressBarDirection == ProgressBarDirection.Vertical)
        {
            newProgressBarScale.y = this.initialProgressBarScale.Value.y * barFactor;
        }
        this.progressBar.localScale = newProgressBarScale;
    }
}
