/*
 * Asks AudioManager to play the clip each time the object becomes enabled, not only the first
 * time.
 */
using UnityEngine;

/// <summary>
/// 在GameObject启用时播放某个声音
/// </summary>
public class PlaySoundOnEnable : MonoBehaviour {
    public AudioClip clip;

    void OnEnable() {
        AudioManager.PlaySound(clip);
    }
}
