/*
 * Keeps one persistent audio object that plays background music on a set of music sources and
 * short effects on a single sound source, all reached through static methods. Each static entry
 * returns quietly when no instance exists. Music clips are loaded from Resources by name and
 * unloaded when they are replaced. Effect clips are cached in a dictionary that is emptied after
 * each level load. A cross-fade moves to the next music source in the array and fades the old and
 * new sources in opposite directions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Cross-fading steps through these in order, so with two sources the outgoing and incoming
	/// tracks play on different sources.
	/// </summary>
	public AudioSource[] musicSources;

	public AudioSource soundSource;

	private int currentMusicSourceIndex;

	/// <summary>
	/// Stays set for the whole run of CrossFadingMusic; a fade requested while it is set is
	/// dropped, not queued.
	/// </summary>
	private bool isCrossfadingMusic;

	public string musicFileDirectoryInResources = "Audio/Musics";
	public string soundFileDirectoryInResources = "Audio/Sounds";

	/// <summary>
	/// Keyed by the name passed to PlaySound, not by path; only clips that loaded are stored.
	/// </summary>
	Dictionary<string,AudioClip> soundClipsDictionary = new Dictionary<string, AudioClip>();

	#region Properties

	public static float musicVolume
	{
		get
		{
			// The getter reads only the current source, while the setter writes every music
			// source, so the two agree after any set; values outside 0..1 are clamped, e.g. 1.5
			// stores 1.
			if (instance != null)
				return instance.currentMusicSource.volume;
			return 0;
		}
		set
		{
			if (instance != null)
			{
				foreach (AudioSource musicSource in instance.musicSources)
				{
					musicSource.volume = Mathf.Clamp01(value);
				}
			}
		}
	}

	public static float soundVolume
	{
		get
		{
			if (instance != null)
				return instance.soundSource.volume;
			return 0;
		}
		set
		{
			if (instance != null)
				instance.soundSource.volume = Mathf.Clamp01(value);
		}
	}

	public AudioSource currentMusicSource
	{
		get
		{
			return musicSources[currentMusicSourceIndex];
		}
	}

	#endregion

	#region Methods

	private void Awake()
	{
		// A second copy, such as one placed in a later scene, destroys its whole GameObject and
		// returns before DontDestroyOnLoad, which leaves the first instance in charge.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}

	private void OnLevelWasLoaded(int levelIndex)
	{
		// Only the surviving instance clears the cache; the clip on soundSource is detached as
		// well, so no cached reference is kept.
		if (this == instance)
		{
			ClearSoundClipsCache();
		}
	}
	
	void ClearSoundClipsCache()
	{
		soundSource.clip = null;
		soundClipsDictionary.Clear();
	}

	public static void PlayMusic(string musicClipName)
	{
		if (instance == null)
			return;

		// Clips are compared by name, so asking for the track already assigned does nothing, even
		// if that source is paused or stopped.
		if (instance.currentMusicSource.clip != null
		    && instance.currentMusicSource.clip.name == musicClipName)
			return;
		
		AudioClip clip = LoadMusicClip(musicClipName);
		
		// LoadMusicClip has already logged the failure; the current clip keeps playing.
		if (clip == null)
		{
			Debug.LogError("Can't play the music clip named " + musicClipName);
			return;
		}
		
		if (instance.currentMusicSource.clip != null)
		{
			// The old clip is detached before UnloadAsset so the source never holds an unloaded
			// asset.
			AudioClip oldClip = instance.currentMusicSource.clip;
			
			instance.currentMusicSource.clip = null;
			Resources.UnloadAsset(oldClip);
		}
		
		instance.currentMusicSource.clip = clip;
		instance.currentMusicSource.Play();
	}

	/// <summary>
	/// Like the other statics it does nothing without an instance. With no clip playing yet it
	/// falls back to an immediate PlayMusic.
	/// </summary>
	public static void CrossFadeMusic(string musicClipName, float duration = 1f)
	{
		if (instance == null)
			return;

		if (instance.currentMusicSource.clip == null)
		{
			PlayMusic(musicClipName);
			return;
		}
		
		// Requesting the track already on the current source is ignored, so entering a scene with
		// the same music does not restart it.
		if (instance.currentMusicSource.clip.name == musicClipName)
			return;

		instance.StartCoroutine(instance.CrossFadingMusic(musicClipName, duration));
	}

	IEnumerator CrossFadingMusic(string musicClipName, float duration)
	{
		// Checked inside the coroutine, so while a fade runs, CrossFadeMusic still starts a
		// coroutine, but that coroutine exits at once.
		if (isCrossfadingMusic)
			yield break;

		isCrossfadingMusic = true;
		
		// Captured before anything changes; the new source fades up to this level, and the old one
		// is reset to it at the end.
		float originalMusicVolume = currentMusicSource.volume;

		GoTweenFlow tweenFlow = new GoTweenFlow(new GoTweenCollectionConfig().setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		tweenFlow.autoRemoveOnComplete = true;
		
		AudioSource previousMusicSource = currentMusicSource;

		tweenFlow.insert(0, Go.to(previousMusicSource, duration, new GoTweenConfig().floatProp("volume", 0)));
		
		// Advances to the next source and wraps, so with two sources the index goes 0, 1, 0.
		// PlayMusic then loads the clip onto that source because it acts on currentMusicSource.
		currentMusicSourceIndex = (currentMusicSourceIndex + 1) % musicSources.Length;
		
		PlayMusic(musicClipName);

		// Silenced right after Play, so the new track starts inaudible while both tweens, inserted
		// at time 0, run side by side.
		currentMusicSource.volume = 0;
		tweenFlow.insert(0, Go.to(currentMusicSource, duration, new GoTweenConfig().floatProp("volume", originalMusicVolume)));

		tweenFlow.play();
		
		yield return StartCoroutine(tweenFlow.waitForCompletion());
		
		// Restoring the volume after Stop leaves the spare source at the original level for the
		// next swap.
		previousMusicSource.Stop();
		previousMusicSource.clip = null;
		previousMusicSource.volume = originalMusicVolume;

		isCrossfadingMusic = false;
	}

	public static void PlaySound(string soundClipName)
	{
		if (string.IsNullOrEmpty(soundClipName))
			return;

		if (instance != null)
		{
			AudioClip clip = null;
			// On a miss TryGetValue leaves clip null, and the code falls through to loading, e.g.
			// from Audio/Sounds/click for the name click.
			instance.soundClipsDictionary.TryGetValue(soundClipName, out clip);
		
			if (clip == null)
			{
				clip = Resources.Load(instance.soundFileDirectoryInResources + "/" + soundClipName) as AudioClip;
				
				// A missing clip is not cached, so every later call with that name loads and logs
				// again.
				if (clip != null)
				{
				    instance.soundClipsDictionary[soundClipName] = clip;
				}
				else
				{
					Debug.LogError("Cannot find the sound clip named " + soundClipName);
					return;
				}
			}
			
		    // PlayOneShot lets several effects overlap on the one source without replacing its
		    // clip.
		    instance.soundSource.PlayOneShot(clip);
		}
	}

	public static void PlaySound(AudioClip clip)
	{
		if (instance == null || clip == null)
			return;
				
		instance.soundSource.PlayOneShot(clip);
	}

	public static void PlayMusic()
	{
		if (instance != null && !instance.currentMusicSource.isPlaying)
			instance.currentMusicSource.Play();
	}

	public static void PauseMusic()
	{
		if (instance != null)
			instance.currentMusicSource.Pause();
	}

	public static void StopMusic()
	{
		if (instance != null)
			instance.currentMusicSource.Stop();
	}

	public static AudioClip LoadMusicClip(string clipName)
	{
		if (instance == null)
			return null;
		
		AudioClip clip = Resources.Load(instance.musicFileDirectoryInResources + "/" + clipName) as AudioClip;
		
		if (clip == null)
			Debug.LogError("Cannot load the music clip named " + clipName);
		
		return clip;
	}

	public static void ToggleSound(bool isMute)
	{
		if (instance == null)
			return;
		
		instance.soundSource.mute = isMute;
	}

	public static void ToggleMusic(bool isMute)
	{
		if (instance == null)
			return;
		
		foreach (AudioSource musicSource in instance.musicSources)
		{
			musicSource.mute = isMute;
		}
	}

	public static bool IsSoundMute()
	{
		if (instance == null)
			return false;
		
		return instance.soundSource.mute;
	}
	
	public static bool IsMusicMute()
	{
		if (instance == null)
			return false;
		
		// Reads only the current source; ToggleMusic sets every source, so this stays accurate as
		// long as mute changes go through it.
		return instance.currentMusicSource.mute;
	}

	#endregion
}
