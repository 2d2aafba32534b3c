// Stand-in for the game engine's audio and particles (UnityEngine): no sound device, so an
// AudioSource keeps what it plays (its clip while playing, and each one-shot clip) for the host to
// read; a ParticleSystem keeps its time and playing state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
	}

	public class AudioSource : Behaviour, IFrameAdvance
	{
		float playedTime;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1;
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		/// <summary>Host-facing: every clip played through PlayOneShot, in order.</summary>
		public List<AudioClip> oneShotsPlayed { get; } = new List<AudioClip>();

		public void Play()
		{
			isPlaying = clip != null;
			playedTime = 0;
		}

		public void Pause() => isPlaying = false;

		public void Stop()
		{
			isPlaying = false;
			playedTime = 0;
		}

		public void PlayOneShot(AudioClip clip) => oneShotsPlayed.Add(clip);

		/// <summary>A clip that does not loop stops at its end.</summary>
		void IFrameAdvance.Advance(float deltaTime)
		{
			if (!isPlaying || loop || clip == null || clip.length <= 0) return;
			playedTime += deltaTime;
			if (playedTime >= clip.length) Stop();
		}
	}

	public class ParticleSystem : Component, IFrameAdvance
	{
		/// <summary>Host-facing setter: how long one cycle of the system lasts.</summary>
		[field: SerializeField] public float duration { get; set; } = 5;
		[field: SerializeField] public bool loop { get; set; } = true;
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		public float time { get; private set; }
		public bool isPlaying { get; private set; }

		void Awake() => isPlaying = playOnAwake;

		IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this };

		/// <summary>Fast-forwards by t seconds (from the start when restart is set) and pauses.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (var s in Systems(withChildren).ToArray())
			{
				s.time = (restart ? 0 : s.time) + t;
				s.isPlaying = false;
			}
		}

		public void Play(bool withChildren)
		{
			foreach (var s in Systems(withChildren).ToArray()) s.isPlaying = true;
		}

		void IFrameAdvance.Advance(float deltaTime)
		{
			if (!isPlaying) return;
			time += deltaTime;
			if (time < duration) return;
			if (loop) time %= duration;
			else isPlaying = false;
		}
	}
}
