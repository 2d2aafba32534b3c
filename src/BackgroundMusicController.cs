/*
 * On scene start, asks the persistent AudioManager to switch to this scene's track, either fading
 * over crossFadeDuration seconds or cutting over at once.
 */
using UnityEngine;

public class BackgroundMusicController : MonoBehaviour
{
    public string musicClipName;
    public bool crossFade = true;
    public float crossFadeDuration = 1;

    private void Start()
    {
        if (crossFade)
        {
            AudioManager.CrossFadeMusic(musicClipName, crossFadeDuration);
        }
        else
        {
            AudioManager.PlayMusic(musicClipName);
        }
    }
}
