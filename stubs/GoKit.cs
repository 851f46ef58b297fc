// Stand-in for the GoKit tween library: a small working replacement written from the game's calls.
// Tweens advance each frame on Time.deltaTime, ease, repeat, and fire their completion handlers;
// a chain runs its parts in order. Go is a hidden persistent object whose Update ticks every tween.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum EaseType
{
	Linear, SineOut, CubicIn, CubicOut, CubicInOut, ExpoIn, CircIn, CircOut, CircInOut,
	BackIn, BackOut, BounceIn, BounceOut,
	// the older names that GameManager uses
	EaseOutBack, EaseInOutCubic, EaseOutCirc, EaseOutExpo
}

public enum LoopType { None, RestartFromBeginning, PingPong }
public enum LookAtType { None }
public enum MaterialColorType { Color, _TintColor }

public static class GoTweenUtils
{
	// Penner's equations: t elapsed, b start, c change, d duration
	public static Func<float, float, float, float, float> easeFunctionForType(EaseType type)
	{
		switch (type)
		{
			case EaseType.SineOut: return (t, b, c, d) => c * Mathf.Sin(t / d * Mathf.PI / 2) + b;
			case EaseType.CubicIn: return (t, b, c, d) => c * (t /= d) * t * t + b;
			case EaseType.CubicOut: return (t, b, c, d) => c * ((t = t / d - 1) * t * t + 1) + b;
			case EaseType.CubicInOut:
			case EaseType.EaseInOutCubic:
				return InOut(easeFunctionForType(EaseType.CubicIn), easeFunctionForType(EaseType.CubicOut));
			case EaseType.ExpoIn: return (t, b, c, d) => t == 0 ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b;
			case EaseType.EaseOutExpo:
				return (t, b, c, d) => t == d ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b;
			case EaseType.CircIn: return (t, b, c, d) => -c * (Mathf.Sqrt(1 - (t /= d) * t) - 1) + b;
			case EaseType.CircOut:
			case EaseType.EaseOutCirc:
				return (t, b, c, d) => c * Mathf.Sqrt(1 - (t = t / d - 1) * t) + b;
			case EaseType.CircInOut: return InOut(easeFunctionForType(EaseType.CircIn), easeFunctionForType(EaseType.CircOut));
			case EaseType.BackIn: return (t, b, c, d) => c * (t /= d) * t * (2.70158f * t - 1.70158f) + b;
			case EaseType.BackOut:
			case EaseType.EaseOutBack:
				return (t, b, c, d) => c * ((t = t / d - 1) * t * (2.70158f * t + 1.70158f) + 1) + b;
			case EaseType.BounceOut: return BounceOut;
			case EaseType.BounceIn: return (t, b, c, d) => c - BounceOut(d - t, 0, c, d) + b;
			default: return (t, b, c, d) => c * t / d + b;
		}
	}

	static Func<float, float, float, float, float> InOut(Func<float, float, float, float, float> easeIn, Func<float, float, float, float, float> easeOut)
	{
		return (t, b, c, d) => t < d / 2 ? easeIn(t * 2, b, c / 2, d) : easeOut(t * 2 - d, b + c / 2, c / 2, d);
	}

	static float BounceOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1 / 2.75f) return c * (7.5625f * t * t) + b;
		if (t < 2 / 2.75f) return c * (7.5625f * (t -= 1.5f / 2.75f) * t + .75f) + b;
		if (t < 2.5f / 2.75f) return c * (7.5625f * (t -= 2.25f / 2.75f) * t + .9375f) + b;
		return c * (7.5625f * (t -= 2.625f / 2.75f) * t + .984375f) + b;
	}

	public static Color unclampedColorLerp(Color start, Color diff, float t) { return start + diff * t; }
	public static Vector2 unclampedVector2Lerp(Vector2 start, Vector2 diff, float t) { return start + diff * t; }

	// the transform behind a tween target: a Transform, a component or a game object
	internal static Transform TransformOf(object target)
	{
		if (target is Transform) return (Transform)target;
		if (target is Component) return ((Component)target).transform;
		if (target is GameObject) return ((GameObject)target).transform;
		return null;
	}
}

public abstract class AbstractTweenProperty
{
	protected bool _isInitialized;
	protected bool _isRelative;
	protected Tween _ownerTween;
	protected Func<float, float, float, float, float> _easeFunction;

	public AbstractTweenProperty() : this(false) { }
	public AbstractTweenProperty(bool isRelative) { _isRelative = isRelative; }

	public virtual bool validateTarget(object target) { return true; }
	public virtual void init(Tween owner)
	{
		_isInitialized = true;
		_ownerTween = owner;
		if (_easeFunction == null) _easeFunction = GoTweenUtils.easeFunctionForType(owner.easeType);
	}
	public abstract void prepareForUse();
	public abstract void tick(float totalElapsedTime);
}

public abstract class AbstractColorTweenProperty : AbstractTweenProperty
{
	protected Color _originalEndValue, _startValue, _endValue, _diffValue;

	public AbstractColorTweenProperty(Color endValue, bool isRelative) : base(isRelative) { _originalEndValue = endValue; }

	public override void prepareForUse()
	{
		_diffValue = _isRelative && !_ownerTween.isFrom ? _endValue : _endValue - _startValue;
	}
}

// a Vector3 read and written through a getter and a setter: positions, scales, euler angles
class Vector3TweenProperty : AbstractTweenProperty
{
	readonly Vector3 end;
	readonly Func<object, Vector3> get;
	readonly Action<object, Vector3> set;
	object target;
	Vector3 start, diff;

	public Vector3TweenProperty(Vector3 end, bool isRelative, Func<object, Vector3> get, Action<object, Vector3> set) : base(isRelative)
	{
		this.end = end; this.get = get; this.set = set;
	}
	public override void prepareForUse()
	{
		target = _ownerTween.target;
		start = get(target);
		diff = _isRelative ? end : end - start;
	}
	public override void tick(float t) { set(target, start + diff * _easeFunction(t, 0, 1, _ownerTween.duration)); }

	internal static Vector3 Position(object o)
	{
		Transform t = GoTweenUtils.TransformOf(o);
		if (t != null) return t.position;
		PropertyInfo p = o.GetType().GetProperty("position");
		return p == null ? Vector3.zero : (Vector3)p.GetValue(o);
	}
	internal static void SetPosition(object o, Vector3 v)
	{
		Transform t = GoTweenUtils.TransformOf(o);
		if (t != null) t.position = v;
		else { PropertyInfo p = o.GetType().GetProperty("position"); if (p != null) p.SetValue(o, v); }
	}
}

class MaterialColorTweenProperty : AbstractColorTweenProperty
{
	readonly string property;
	Material material;
	public MaterialColorTweenProperty(Color end, string property) : base(end, false) { this.property = property; }
	public override void prepareForUse()
	{
		material = _ownerTween.target as Material;
		if (material == null)
		{
			Transform t = GoTweenUtils.TransformOf(_ownerTween.target);
			material = t != null && t.renderer != null ? t.renderer.material : null;
		}
		_endValue = _originalEndValue;
		_startValue = material != null ? material.GetColor(property) : _endValue;
		base.prepareForUse();
	}
	public override void tick(float t)
	{
		if (material != null) material.SetColor(property, GoTweenUtils.unclampedColorLerp(_startValue, _diffValue, _easeFunction(t, 0, 1, _ownerTween.duration)));
	}
}

class ShakeTweenProperty : AbstractTweenProperty
{
	readonly Vector3 amount;
	Vector3 origin;
	public ShakeTweenProperty(Vector3 amount) { this.amount = amount; }
	public override void prepareForUse() { origin = Vector3TweenProperty.Position(_ownerTween.target); }
	public override void tick(float t)
	{
		Vector3 v = origin;
		if (t < _ownerTween.duration)
		{
			float fade = 1 - t / _ownerTween.duration;
			v += new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)) * fade;
		}
		Vector3TweenProperty.SetPosition(_ownerTween.target, v);
	}
}

public class GoSpline
{
	internal readonly List<Vector3> nodes;
	/// <summary>
	/// useStraightLines is ignored, so getPointOnPath always walks straight segments between the
	/// nodes. GoKit's own GoSpline fits a curve through the nodes unless this flag is true, so a
	/// path tween in this stub turns its corners sharply where the library's would round them.
	/// </summary>
	public GoSpline(List<Vector3> nodes, bool useStraightLines = false) { this.nodes = nodes; }
	public GoSpline(Vector3[] nodes, bool useStraightLines = false) : this(nodes.ToList(), useStraightLines) { }

	// a point at fraction t of the path's length, along straight segments
	public Vector3 getPointOnPath(float t)
	{
		if (nodes.Count == 1) return nodes[0];
		float total = 0;
		for (int i = 1; i < nodes.Count; i++) total += Vector3.Distance(nodes[i - 1], nodes[i]);
		float want = Mathf.Clamp01(t) * total;
		for (int i = 1; i < nodes.Count; i++)
		{
			float len = Vector3.Distance(nodes[i - 1], nodes[i]);
			if (want <= len || i == nodes.Count - 1) return Vector3.Lerp(nodes[i - 1], nodes[i], len > 0 ? want / len : 1);
			want -= len;
		}
		return nodes[nodes.Count - 1];
	}
}

class PositionPathTweenProperty : AbstractTweenProperty
{
	readonly GoSpline path;
	Vector3 origin;
	public PositionPathTweenProperty(GoSpline path, bool isRelative) : base(isRelative) { this.path = path; }
	public override void prepareForUse() { origin = _isRelative ? Vector3TweenProperty.Position(_ownerTween.target) : Vector3.zero; }
	public override void tick(float t)
	{
		Vector3TweenProperty.SetPosition(_ownerTween.target, origin + path.getPointOnPath(_easeFunction(t, 0, 1, _ownerTween.duration)));
	}
}

public class TweenConfig
{
	public readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
	public float delay;
	public int iterations = 1;
	public LoopType loopType = LoopType.RestartFromBeginning;
	public EaseType easeType = EaseType.Linear;
	public Action<AbstractTween> onCompleteHandler;

	public TweenConfig addTweenProperty(AbstractTweenProperty p) { tweenProperties.Add(p); return this; }

	public TweenConfig position(Vector3 end, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty(end, isRelative, Vector3TweenProperty.Position, Vector3TweenProperty.SetPosition));
	}
	public TweenConfig scale(Vector3 end, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty(end, isRelative, o => GoTweenUtils.TransformOf(o).localScale, (o, v) => GoTweenUtils.TransformOf(o).localScale = v));
	}
	public TweenConfig scale(float end, bool isRelative = false) { return scale(new Vector3(end, end, end), isRelative); }
	public TweenConfig rotation(Vector3 endEulers, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty(endEulers, isRelative, o => Unwrap(GoTweenUtils.TransformOf(o).eulerAngles), (o, v) => GoTweenUtils.TransformOf(o).eulerAngles = v));
	}
	public TweenConfig localRotation(Vector3 endEulers, bool isRelative = false)
	{
		return addTweenProperty(new Vector3TweenProperty(endEulers, isRelative, o => Unwrap(GoTweenUtils.TransformOf(o).localEulerAngles), (o, v) => GoTweenUtils.TransformOf(o).localEulerAngles = v));
	}
	// angles above 180 read as negative, so that a turn takes the short way
	static Vector3 Unwrap(Vector3 e) { return new Vector3(e.x > 180 ? e.x - 360 : e.x, e.y > 180 ? e.y - 360 : e.y, e.z > 180 ? e.z - 360 : e.z); }
	public TweenConfig materialColor(Color end, MaterialColorType type = MaterialColorType.Color)
	{
		return addTweenProperty(new MaterialColorTweenProperty(end, type == MaterialColorType.Color ? "_Color" : type.ToString()));
	}
	public TweenConfig shake(Vector3 amount) { return addTweenProperty(new ShakeTweenProperty(amount)); }
	public TweenConfig positionPath(GoSpline path, bool isRelative = false, LookAtType lookAtType = LookAtType.None)
	{
		return addTweenProperty(new PositionPathTweenProperty(path, isRelative));
	}

	public TweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public TweenConfig setIterations(int n) { iterations = n; return this; }
	public TweenConfig setIterations(int n, LoopType type) { iterations = n; loopType = type; return this; }
	public TweenConfig setLoopType(LoopType type) { loopType = type; return this; }
	public TweenConfig setEaseType(EaseType type) { easeType = type; return this; }
	public TweenConfig onComplete(Action<AbstractTween> handler) { onCompleteHandler = handler; return this; }
}

public abstract class AbstractTween
{
	public float duration, delay, totalElapsedTime;
	public int iterations = 1;
	public LoopType loopType = LoopType.RestartFromBeginning;
	public bool isDone { get; protected set; }
	internal bool killed;
	protected Action<AbstractTween> _onComplete;

	public void setOnCompleteHandler(Action<AbstractTween> handler) { _onComplete = handler; }
	public AbstractTween setIterations(int n) { iterations = n; return this; }
	public AbstractTween setLoopType(LoopType type) { loopType = type; return this; }

	public void play() { Go.addTween(this); }
	public void destroy() { killed = true; }
	// jumps to the end, firing the completion
	public void complete()
	{
		if (isDone || killed) return;
		SetTime(float.MaxValue);
		Finish();
	}

	internal virtual void Reset() { totalElapsedTime = 0; isDone = false; }
	internal virtual bool Targets(object target) { return false; }
	internal virtual bool TargetGone() { return false; }
	protected abstract void SetTime(float t);

	// advances by dt; true once done
	internal bool Advance(float dt)
	{
		if (isDone || killed) return true;
		totalElapsedTime += dt;
		if (iterations > 0 && totalElapsedTime >= delay + duration * iterations) { SetTime(float.MaxValue); Finish(); return true; }
		SetTime(totalElapsedTime);
		return false;
	}

	void Finish()
	{
		isDone = true;
		if (_onComplete != null) _onComplete(this);
	}

	// where time t (from the start, delay included) falls within one run, or -1 during the delay
	protected float Local(float t)
	{
		if (t < delay) return -1;
		if (t == float.MaxValue) return iterations > 0 && iterations % 2 == 0 && loopType == LoopType.PingPong ? 0 : duration;
		if (duration <= 0) return 0;
		t -= delay;
		int run = (int)(t / duration);
		float local = t - run * duration;
		return loopType == LoopType.PingPong && run % 2 == 1 ? duration - local : local;
	}
}

public class Tween : AbstractTween
{
	public object target { get; private set; }
	public bool isFrom { get; private set; }
	public EaseType easeType;
	readonly List<AbstractTweenProperty> properties;
	bool prepared;

	public Tween(object target, float duration, TweenConfig config, Action<AbstractTween> onComplete = null)
	{
		this.target = target;
		this.duration = duration;
		properties = config.tweenProperties.Where(p => p.validateTarget(target)).ToList();
		delay = config.delay;
		iterations = config.iterations;
		loopType = config.loopType;
		easeType = config.easeType;
		_onComplete = onComplete ?? config.onCompleteHandler;
	}

	internal override bool Targets(object t) { return ReferenceEquals(target, t); }
	internal override bool TargetGone() { return target is UnityEngine.Object && !(UnityEngine.Object)target; }

	protected override void SetTime(float t)
	{
		float local = Local(t);
		if (local < 0) return;
		if (!prepared)
		{
			prepared = true;
			foreach (AbstractTweenProperty p in properties) { p.init(this); p.prepareForUse(); }
		}
		foreach (AbstractTweenProperty p in properties) p.tick(local);
	}
}

public class TweenChain : AbstractTween
{
	readonly List<AbstractTween> items = new List<AbstractTween>();
	int current;
	float itemStart;

	public TweenChain() { duration = 0; }

	public TweenChain append(AbstractTween tween)
	{
		Go.removeTween(tween);
		items.Add(tween);
		duration += tween.delay + tween.duration * Math.Max(tween.iterations, 1);
		return this;
	}
	public TweenChain appendDelay(float seconds) { return append(new Tween(null, seconds, new TweenConfig())); }

	internal override bool Targets(object target) { return items.Skip(current).Any(i => i.Targets(target)); }

	protected override void SetTime(float t)
	{
		if (t < delay) return;
		float local = t == float.MaxValue ? float.MaxValue : duration <= 0 ? 0 : (t - delay) % duration;
		if (t != float.MaxValue && duration > 0 && local < itemStart) Restart();
		while (current < items.Count)
		{
			AbstractTween item = items[current];
			if (item.killed) { current++; continue; }
			if (!item.Advance(local == float.MaxValue ? float.MaxValue : local - itemStart - item.totalElapsedTime)) return;
			itemStart += item.delay + item.duration * Math.Max(item.iterations, 1);
			current++;
		}
	}

	internal override void Reset() { base.Reset(); Restart(); }

	// the next run of a repeating chain
	void Restart()
	{
		current = 0;
		itemStart = 0;
		foreach (AbstractTween i in items) i.Reset();
	}
}

/// <summary>The tween runner: a hidden object that survives scene loads and ticks every tween each frame.</summary>
public class Go : MonoBehaviour
{
	static Go instance;
	static readonly List<AbstractTween> tweens = new List<AbstractTween>();
	public static bool validateTargetObjectsEachTick = true;

	static void EnsureRunner()
	{
		if (instance) return;
		tweens.Clear();
		GameObject go = new GameObject("GoKit");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<Go>();
	}

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween t = new Tween(target, duration, config);
		addTween(t);
		return t;
	}

	public static void addTween(AbstractTween tween)
	{
		EnsureRunner();
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	public static void removeTween(AbstractTween tween) { tweens.Remove(tween); }

	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractTween t in tweens.Where(t => t.Targets(target)).ToList()) { t.destroy(); tweens.Remove(t); }
	}

	public static void killAllTweens()
	{
		foreach (AbstractTween t in tweens) t.destroy();
		tweens.Clear();
	}

	void Update()
	{
		foreach (AbstractTween t in tweens.ToList())
		{
			bool gone = validateTargetObjectsEachTick && t.TargetGone();
			if (gone || t.Advance(Time.deltaTime)) tweens.Remove(t);
		}
	}
}

public static class GoKitTweenExtensions
{
	public static Tween colorTo(this Material self, float duration, Color endValue, MaterialColorType colorType = MaterialColorType.Color)
	{
		return Go.to(self, duration, new TweenConfig().materialColor(endValue, colorType));
	}
}
