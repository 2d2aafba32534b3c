/*
 * Swaps a renderer's main texture among normal, pressed and disabled textures each frame, based on
 * the ColliderButton's enabled flag and its current state.
 */
using UnityEngine;

/// <summary>
/// Makes Unity add a ColliderButton alongside this component, which the GetComponent fallback in
/// Start depends on.
/// </summary>
[RequireComponent(typeof(ColliderButton))]
public class ButtonTextureModifier : MonoBehaviour
{
    public ColliderButton button;

    public Renderer targetRenderer;
    public Texture2D normalTexture;
    public Texture2D holdDownTexture;
    public Texture2D disabledTexture;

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
        // A disabled button takes priority over its state, so the disabled texture shows whatever
        // buttonState holds.
        if(!button.enabled)
        {
            ChangeTexture(disabledTexture);
            return;
        }

        if(button.buttonState == ButtonState.Down || button.buttonState ==  ButtonState.HeldDown)
        {
            ChangeTexture(holdDownTexture);
        }
        else
        {
            ChangeTexture(normalTexture);
        }
    }

    private void ChangeTexture(Texture2D texture)
    {
        // A null texture leaves the current one in place, so an unassigned slot is skipped; the
        // inequality check avoids reassigning the same texture every frame.
        if (texture != null && targetRenderer.material.mainTexture != texture)
        {
            targetRenderer.material.mainTexture = texture;
        }
    }
}
