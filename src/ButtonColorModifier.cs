/*
 * Eases a renderer's material color toward a pressed color while the ColliderButton is Down or
 * HeldDown, and toward a normal color otherwise, re-evaluated every frame.
 */
using UnityEngine;

public class ButtonColorModifier : MonoBehaviour
{
    public ColliderButton button;

    public Renderer targetRenderer;
    public Color normalColor = Color.white;
    public Color holdDownColor = Color.white;
    public float colorUpdateTime = 10.0f;

    private void Start()
    {
        if(targetRenderer == null)
        {
            targetRenderer = GetComponent<Renderer>();
        }
        if(button == null)
        {
            button = GetComponent<ColliderButton>();
        }
    }

    private void Update()
    {
        if(button.buttonState ==  ButtonState.Down || button.buttonState ==  ButtonState.HeldDown)
        {
            ChangeColor(holdDownColor);
        }
        else
        {
            ChangeColor(normalColor);
        }
    }

    private void ChangeColor(Color targetColor)
    {
        // The blend factor is colorUpdateTime times deltaTime, so at 10 and 60 fps about a sixth
        // of the remaining difference closes each frame; Lerp clamps a factor of 1 or more, which
        // snaps straight to the target.
        targetRenderer.material.color = Color.Lerp(targetRenderer.material.color, targetColor, colorUpdateTime * Time.deltaTime);
    }
}
