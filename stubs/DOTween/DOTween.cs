// Stand-in for the outside tween library DOTween (namespace DG.Tweening): moves, punches and shakes
// of a Transform run by the engine's frame, with OnStart and OnComplete callbacks and DOComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public class Tween
	{
		internal object target;
		internal float duration, elapsed;
		internal bool started;
		internal TweenCallback onStart, onComplete;
		/// <summary>Reads the start values and gives the setter for a 0..1 progress.</summary>
		internal Func<Action<float>> begin;
		Action<float> apply;

		void Start()
		{
			started = true;
			apply = begin();
			onStart?.Invoke();
		}

		/// <summary>True once the tween has ended.</summary>
		internal bool Advance(float deltaTime)
		{
			if (!started) Start();
			elapsed += deltaTime;
			apply(duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1);
			if (elapsed < duration) return false;
			onComplete?.Invoke();
			return true;
		}

		internal void Complete()
		{
			if (!started) Start();
			elapsed = duration;
			apply(1);
			onComplete?.Invoke();
		}
	}

	public class Tweener : Tween { }

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		internal static Tweener Add(Transform target, float duration, Func<Action<float>> begin)
		{
			var tween = new Tweener { target = target, duration = duration, begin = begin };
			tweens.Add(tween);
			return tween;
		}

		/// <summary>Kills the tweens of destroyed targets, as the safe mode does.</summary>
		internal static void Update(float deltaTime)
		{
			foreach (var tween in tweens.ToArray())
				if (tween.target is UnityEngine.Object o && o == null || tween.Advance(deltaTime)) tweens.Remove(tween);
		}

		/// <summary>Sends the target's tweens to their end; returns how many.</summary>
		internal static int Complete(object target)
		{
			var done = tweens.Where(t => ReferenceEquals(t.target, target)).ToArray();
			foreach (var tween in done)
			{
				tweens.Remove(tween);
				tween.Complete();
			}
			return done.Length;
		}

		internal static void Reset() => tweens.Clear();
	}

	public static class ShortcutExtensions
	{
		static float OutQuad(float t) => t * (2 - t);

		/// <summary>Decaying oscillation around 0 that is 0 at both ends.</summary>
		static float Punch(float t, int vibrato, float elasticity) => t >= 1 ? 0 : Mathf.Sin(t * vibrato * Mathf.PI) * Mathf.Pow(1 - t, 1 + elasticity);

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.position;
				return t => target.position = from + (endValue - from) * OutQuad(t);
			});

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
			DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.localPosition;
				return t => target.localPosition = from + punch * Punch(t, vibrato, elasticity);
			});

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
			DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.localScale;
				return t => target.localScale = from + punch * Punch(t, vibrato, elasticity);
			});

		/// <summary>Shakes the camera's transform by a random offset of up to strength that fades out.</summary>
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90) =>
			DOTween.Add(target.transform, duration, () =>
			{
				Vector3 from = target.transform.localPosition;
				return t => target.transform.localPosition = t >= 1 ? from
					: from + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * strength * (1 - t);
			});

		public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target);
	}

	public static class TweenSettingsExtensions
	{
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
