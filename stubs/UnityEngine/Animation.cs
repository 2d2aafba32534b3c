// Stand-in for the game engine's animation (UnityEngine): clips with a length, a wrap mode and
// events, the Animation component with its states, and the Animator with named states. Clips carry
// no curves here, so playing one advances time and sends its events but moves nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, ClampForever = 8 }

	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		/// <summary>Host-facing setter: the clip's length in seconds.</summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddEvent(AnimationEvent evt) => eventList.Add(evt);

		/// <summary>Sends each event whose time lies in (from, to] to the object's scripts.</summary>
		internal void SendEvents(GameObject target, float from, float to)
		{
			foreach (var e in eventList)
				if (e.time > from && e.time <= to) target.SendMessage(e.functionName);
		}
	}

	public class AnimationState
	{
		internal bool fresh;

		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip.length;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
	}

	public class Animation : Behaviour, IFrameAdvance
	{
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] List<string> clipNames = new List<string>();
		Dictionary<string, AnimationState> stateTable;

		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public bool playAutomatically { get; set; } = true;

		Dictionary<string, AnimationState> States => stateTable ??= clips.Select((c, i) => new AnimationState { clip = c, name = clipNames[i], wrapMode = c.wrapMode })
			.ToDictionary(s => s.name);

		public void AddClip(AnimationClip clip, string newName)
		{
			clips.Add(clip);
			clipNames.Add(newName);
			States[newName] = new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode };
		}

		public AnimationState this[string name] => States.TryGetValue(name, out var s) ? s : null;

		void OnEnable()
		{
			if (playAutomatically && clip != null) Play();
		}

		public bool Play() => Play(clip.name);

		/// <summary>Stops the other clips and plays this one from the start.</summary>
		public bool Play(string animation)
		{
			if (!States.TryGetValue(animation, out var state)) return false;
			Stop();
			state.time = 0;
			state.enabled = true;
			state.fresh = true;
			return true;
		}

		/// <summary>Goes over to the clip without restarting it when it already plays.</summary>
		public void CrossFade(string animation)
		{
			if (IsPlaying(animation)) foreach (var s in States.Values.Where(s => s.name != animation)) s.enabled = false;
			else Play(animation);
		}

		public void Stop()
		{
			foreach (var s in States.Values) s.enabled = false;
		}

		public void Stop(string name)
		{
			if (States.TryGetValue(name, out var s)) s.enabled = false;
		}

		public bool IsPlaying(string name) => States.TryGetValue(name, out var s) && s.enabled;
		public bool isPlaying => States.Values.Any(s => s.enabled);

		/// <summary>Applies the states' current times; the clips here have no curves to apply.</summary>
		public void Sample()
		{
			foreach (var s in States.Values) s.fresh = false;
		}

		/// <summary>Advances the playing states; a Once clip stops at its end and rewinds, a Loop clip
		/// wraps, a ClampForever clip holds its end.</summary>
		void IFrameAdvance.Advance(float deltaTime)
		{
			if (!enabled) return;
			foreach (var s in States.Values.Where(s => s.enabled).ToArray())
			{
				float from = s.fresh ? -1 : s.time;
				s.fresh = false;
				s.time += deltaTime;
				s.clip.SendEvents(gameObject, from, s.time);
				if (s.time < s.length) continue;
				if (s.wrapMode == WrapMode.Loop && s.length > 0) s.time %= s.length;
				else if (s.wrapMode == WrapMode.ClampForever) s.time = s.length;
				else
				{
					s.enabled = false;
					s.time = 0;
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;

		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) => this.name == name;
	}

	/// <summary>Plays one named state at a time; the first state added is the default one.</summary>
	public class Animator : Behaviour, IFrameAdvance
	{
		[SerializeField] List<string> stateNames = new List<string>();
		[SerializeField] List<AnimationClip> stateClips = new List<AnimationClip>();
		int current = -1;
		float time;
		bool fresh;

		/// <summary>Host-facing: adds a state of the controller with the clip it plays.</summary>
		public void AddState(string name, AnimationClip clip = null)
		{
			stateNames.Add(name);
			stateClips.Add(clip);
		}

		void OnEnable()
		{
			if (stateNames.Count > 0) Enter(0, 0);
		}

		void Enter(int state, float at)
		{
			current = state;
			time = at;
			fresh = true;
		}

		/// <summary>Keeps the state's time when it is the current one, unless a time is given.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int state = stateNames.IndexOf(stateName);
			if (state < 0) return;
			if (state != current) Enter(state, 0);
			if (!float.IsNegativeInfinity(normalizedTime)) Enter(state, normalizedTime * (stateClips[state]?.length ?? 0));
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float length = current >= 0 ? stateClips[current]?.length ?? 0 : 0;
			return new AnimatorStateInfo { name = current >= 0 ? stateNames[current] : null, length = length, normalizedTime = length > 0 ? time / length : 0 };
		}

		void IFrameAdvance.Advance(float deltaTime)
		{
			if (current < 0 || !enabled) return;
			var clip = stateClips[current];
			float from = fresh ? -1 : time;
			fresh = false;
			time += deltaTime;
			if (clip == null) return;
			clip.SendEvents(gameObject, from, time);
			if (time >= clip.length)
				time = clip.wrapMode == WrapMode.Loop && clip.length > 0 ? time % clip.length : clip.length;
		}
	}
}
