// Stand-in for the outside tween library GoKit (Go, GoTween, GoTweenFlow, GoTweenConfig and the
// tween properties): tweens of named float and colour members, scale and positions, eased over
// their duration on the update type's clock; flows play tweens inserted at set times; the shake
// property moves the target by a random offset that fades and puts it back at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
	Linear,
	SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
	QuartIn, QuartOut, QuartInOut, QuintIn, QuintOut, QuintInOut, ExpoIn, ExpoOut, ExpoInOut,
	CircIn, CircOut, CircInOut, ElasticIn, ElasticOut, ElasticInOut, BackIn, BackOut, BackInOut,
	BounceIn, BounceOut, BounceInOut
}

public enum GoUpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

public enum GoTweenState { Running, Paused, Complete, Destroyed }

[Flags]
public enum GoShakeType { Position = 1, Scale = 2, Eulers = 4 }

/// <summary>Ease curves as (elapsed, start, change, duration) functions.</summary>
public static class GoEase
{
	static float BounceOut(float t) =>
		t < 1 / 2.75f ? 7.5625f * t * t :
		t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f :
		t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f :
		7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;

	/// <summary>The "In" curve of each family, in enum order.</summary>
	static readonly Func<float, float>[] easeIn =
	{
		t => 1 - Mathf.Cos(t * Mathf.PI / 2),
		t => t * t,
		t => t * t * t,
		t => t * t * t * t,
		t => t * t * t * t * t,
		t => t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1)),
		t => 1 - Mathf.Sqrt(1 - t * t),
		t => t == 0 || t == 1 ? t : -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1.075f) * 2 * Mathf.PI / 0.3f),
		t => t * t * (2.70158f * t - 1.70158f),
		t => 1 - BounceOut(1 - t),
	};

	public static Func<float, float, float, float, float> Get(GoEaseType type)
	{
		Func<float, float> f = t => t;
		if (type != GoEaseType.Linear)
		{
			var inCurve = easeIn[((int)type - 1) / 3];
			switch (((int)type - 1) % 3)
			{
				case 0: f = inCurve; break;
				case 1: f = t => 1 - inCurve(1 - t); break;
				default: f = t => t < 0.5f ? inCurve(2 * t) / 2 : 1 - inCurve(2 - 2 * t) / 2; break;
			}
		}
		return (t, b, c, d) => b + c * f(d > 0 ? Mathf.Clamp01(t / d) : 1);
	}
}

public static class Go
{
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

	/// <summary>Starts a tween of the target's properties that the config names.</summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	public static bool removeTween(AbstractGoTween tween) => tweens.Remove(tween);

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var tween in tweens.OfType<GoTween>().Where(t => ReferenceEquals(t.target, target)).ToArray()) tween.destroy();
	}

	/// <summary>
	/// The engine's frame loop calls this once per update type. GoKit itself runs tweens from the
	/// update methods of a Go MonoBehaviour that it creates.
	/// </summary>
	internal static void Update(GoUpdateType updateType, float deltaTime)
	{
		foreach (var tween in tweens.Where(t => t.updateType == updateType && t.state == GoTweenState.Running).ToArray())
			if (tween.goTo(tween.totalElapsedTime + deltaTime) && tween.autoRemoveOnComplete) tweens.Remove(tween);
	}

	internal static void Reset() => tweens.Clear();
}

public abstract class AbstractGoTween
{
	public float duration { get; protected set; }
	public GoTweenState state { get; internal set; } = GoTweenState.Paused;
	public bool autoRemoveOnComplete { get; set; } = true;
	public GoUpdateType updateType { get; protected set; }
	public float totalElapsedTime { get; protected set; }

	public void play()
	{
		if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
		state = GoTweenState.Running;
		Go.addTween(this);
	}

	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	/// <summary>Moves to the given time; true once it has reached its end.</summary>
	internal abstract bool goTo(float time);

	/// <summary>Ends once the tween completes; a destroyed tween never completes.</summary>
	public IEnumerator waitForCompletion()
	{
		while (state != GoTweenState.Complete) yield return null;
	}
}

public class GoTween : AbstractGoTween
{
	readonly List<AbstractTweenProperty> properties;
	bool prepared;

	public object target { get; }
	public GoEaseType easeType { get; }

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		easeType = config.easeType;
		updateType = config.updateType;
		state = GoTweenState.Running;
		properties = config.properties.ToList();
		foreach (var p in properties) p.init(this);
	}

	internal override bool goTo(float time)
	{
		if (state == GoTweenState.Complete) return true;
		if (target is UnityEngine.Object o && o == null)
		{
			destroy();
			return false;
		}
		if (!prepared)
		{
			foreach (var p in properties) p.prepareForUse();
			prepared = true;
		}
		totalElapsedTime = Math.Min(time, duration);
		foreach (var p in properties) p.tick(totalElapsedTime);
		if (totalElapsedTime < duration) return false;
		state = GoTweenState.Complete;
		return true;
	}
}

public class GoTweenCollectionConfig
{
	internal GoUpdateType updateType;

	public GoTweenCollectionConfig setUpdateType(GoUpdateType updateType)
	{
		this.updateType = updateType;
		return this;
	}
}

/// <summary>Plays the tweens inserted into it, each from its start time on the flow's clock.</summary>
public class GoTweenFlow : AbstractGoTween
{
	readonly List<(float start, AbstractGoTween tween)> items = new List<(float, AbstractGoTween)>();

	public GoTweenFlow(GoTweenCollectionConfig config) { updateType = config.updateType; }

	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		Go.removeTween(tween);
		tween.state = GoTweenState.Paused;
		items.Add((startTime, tween));
		duration = Math.Max(duration, startTime + tween.duration);
		return this;
	}

	internal override bool goTo(float time)
	{
		totalElapsedTime = Math.Min(time, duration);
		foreach (var (start, tween) in items)
			if (totalElapsedTime >= start && tween.state != GoTweenState.Destroyed) tween.goTo(totalElapsedTime - start);
		if (totalElapsedTime < duration) return false;
		state = GoTweenState.Complete;
		return true;
	}
}

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal GoEaseType easeType;
	internal GoUpdateType updateType;

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) =>
		addTweenProperty(new MemberTweenProperty<float>(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t));

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) =>
		addTweenProperty(new MemberTweenProperty<Color>(propertyName, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t));

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => Vector("localScale", endValue, isRelative);
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => Vector("localPosition", endValue, isRelative);

	GoTweenConfig Vector(string member, Vector3 endValue, bool isRelative) =>
		addTweenProperty(new MemberTweenProperty<Vector3>(member, endValue, isRelative, (a, b) => a + b, (a, b, t) => a + (b - a) * t));

	public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
	{
		properties.Add(tweenProp);
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setUpdateType(GoUpdateType updateType)
	{
		this.updateType = updateType;
		return this;
	}
}

public abstract class AbstractTweenProperty
{
	protected GoTween _ownerTween;
	protected Func<float, float, float, float, float> _easeFunction;

	public virtual void init(GoTween owner)
	{
		_ownerTween = owner;
		_easeFunction = GoEase.Get(owner.easeType);
	}

	/// <summary>Reads the start values when the tween first runs.</summary>
	public virtual void prepareForUse() { }

	/// <summary>Sets the target for the time since the tween started.</summary>
	public abstract void tick(float totalElapsedTime);
}

/// <summary>Tweens a property or field of the target, found by name.</summary>
class MemberTweenProperty<T> : AbstractTweenProperty
{
	readonly string member;
	readonly T endGiven;
	readonly bool relative;
	readonly Func<T, T, T> add;
	readonly Func<T, T, float, T> lerp;
	T start, end;
	PropertyInfo property;
	FieldInfo field;

	public MemberTweenProperty(string member, T end, bool relative, Func<T, T, T> add, Func<T, T, float, T> lerp)
	{
		this.member = member;
		endGiven = end;
		this.relative = relative;
		this.add = add;
		this.lerp = lerp;
	}

	public override void prepareForUse()
	{
		var type = _ownerTween.target.GetType();
		property = type.GetProperty(member);
		field = property == null ? type.GetField(member) : null;
		start = (T)(property != null ? property.GetValue(_ownerTween.target) : field.GetValue(_ownerTween.target));
		end = relative ? add(start, endGiven) : endGiven;
	}

	public override void tick(float totalElapsedTime)
	{
		T value = lerp(start, end, _easeFunction(totalElapsedTime, 0, 1, _ownerTween.duration));
		if (property != null) property.SetValue(_ownerTween.target, value);
		else field.SetValue(_ownerTween.target, value);
	}
}

/// <summary>Shakes the target Transform's position, scale or rotation by a random offset within the
/// magnitude that fades with the eased time, every frameMod ticks; the end puts it back.</summary>
public class ShakeTweenProperty : AbstractTweenProperty
{
	readonly Vector3 shakeMagnitude;
	readonly GoShakeType shakeType;
	readonly int frameMod;
	readonly bool useLocalProperties;
	Vector3 position, scale, eulers;
	int ticks;

	public ShakeTweenProperty(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod = 1, bool useLocalProperties = false)
	{
		this.shakeMagnitude = shakeMagnitude;
		this.shakeType = shakeType;
		this.frameMod = Math.Max(1, frameMod);
		this.useLocalProperties = useLocalProperties;
	}

	Transform Target => (Transform)_ownerTween.target;

	public override void prepareForUse()
	{
		ticks = 0;
		position = useLocalProperties ? Target.localPosition : Target.position;
		scale = Target.localScale;
		eulers = useLocalProperties ? Target.localEulerAngles : Target.eulerAngles;
	}

	void Apply(Vector3 offset)
	{
		if ((shakeType & GoShakeType.Position) != 0)
		{
			if (useLocalProperties) Target.localPosition = position + offset;
			else Target.position = position + offset;
		}
		if ((shakeType & GoShakeType.Scale) != 0) Target.localScale = scale + offset;
		if ((shakeType & GoShakeType.Eulers) != 0)
		{
			if (useLocalProperties) Target.localEulerAngles = eulers + offset;
			else Target.eulerAngles = eulers + offset;
		}
	}

	public override void tick(float totalElapsedTime)
	{
		if (totalElapsedTime >= _ownerTween.duration)
		{
			Apply(Vector3.zero);
			return;
		}
		if (ticks++ % frameMod != 0) return;
		float left = 1 - _easeFunction(totalElapsedTime, 0, 1, _ownerTween.duration);
		Apply(Vector3.Scale(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)), shakeMagnitude) * left);
	}
}
