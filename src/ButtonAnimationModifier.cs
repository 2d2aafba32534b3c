/*
 * Plays a down clip on a target Animation while the ColliderButton reports Down or HeldDown, and
 * cross-fades to a normal clip in every other frame, polling the button state each Update.
 */
using UnityEngine;

public class ButtonAnimationModifier : MonoBehaviour
{
    public ColliderButton button;

    public Animation targetAnimation;
    public AnimationClip buttonDownClip;
    public AnimationClip buttonNormalClip;

    private void Start()
    {
        if(button == null)
        {
            button = GetComponent<ColliderButton>();
        }
    }

    private void Update()
    {
        if(button.buttonState ==  ButtonState.Down || button.buttonState ==  ButtonState.HeldDown)
        {
            // The IsPlaying check keeps the down clip from restarting every frame while the button
            // stays held.
            if (!targetAnimation.IsPlaying(buttonDownClip.name))
            {
                targetAnimation.Play(buttonDownClip.name);
            }
        }
        else
        {
            targetAnimation.CrossFade(buttonNormalClip.name);
        }
    }
}
