/*
 * Grows a target transform to scaleMultiplier times its starting scale while the ColliderButton is
 * pressed, and eases it back otherwise. The starting scale is read once in Awake, so the scale at
 * that moment is the base for both states.
 */
using UnityEngine;

public class ButtonScaleModifier : MonoBehaviour
{
    /// <summary>
    /// Squared distance under which the scale counts as arrived and easing stops, which is 0.01
    /// units of distance.
    /// </summary>
    private const float TargetScaleEpsilon = 0.0001f;

    public ColliderButton button;

    public Transform target;
    public float scaleMultiplier = 1.2f;
    public float scaleSpeed = 10.0f;

    private Vector3 originalScale;
    private Vector3 targetScale;

    private void Awake()
    {
        if (target == null)
        {
            target = transform;
        }
        if (button == null)
        {
            button = GetComponent<ColliderButton>();
        }

        originalScale = target.localScale;
    }

    private void Update()
    {
        if (button.buttonState ==  ButtonState.Down || button.buttonState ==  ButtonState.HeldDown)
        {
            targetScale = originalScale * scaleMultiplier;
        }
        else
        {
            targetScale = originalScale;
        }

        if ((target.localScale - targetScale).sqrMagnitude > TargetScaleEpsilon)
        {
            // With scaleSpeed 10 at 60 fps, each frame closes about a sixth of the gap; going from
            // scale 1 toward 1.2, the first step lands near 1.033.
            target.localScale = Vector3.Lerp(target.localScale, targetScale, Time.deltaTime * scaleSpeed);
        }
    }
}
