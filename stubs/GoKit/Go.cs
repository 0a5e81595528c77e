// Working replacement for the GoKit tween library (not GoKit's own code): tweens of float and
// colour properties, found by name, that go linearly from the value at start to the target, and
// chains that play them one after another with repeats. Go is the singleton that runs them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum LoopType
{
	RestartFromBeginning,
	PingPong
}

public class TweenConfig
{
	internal List<TweenProperty> properties = new List<TweenProperty>();
	internal int id;
	internal float delay;
	internal Action<AbstractTween> onCompleteHandler;

	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		properties.Add(new TweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public TweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		properties.Add(new TweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public TweenConfig setId(int id)
	{
		this.id = id;
		return this;
	}

	public TweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public TweenConfig onComplete(Action<AbstractTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}
}

/// <summary>One property of a tween: its value at start, and its end value.</summary>
class TweenProperty
{
	string _name;
	bool _isRelative;
	object _end;
	object _start;
	object _target;
	PropertyInfo _property;
	FieldInfo _field;

	public TweenProperty(string name, object end, bool isRelative)
	{
		_name = name;
		_end = end;
		_isRelative = isRelative;
	}

	public void Begin(object target)
	{
		_target = target;
		_property = target.GetType().GetProperty(_name);
		_field = _property == null ? target.GetType().GetField(_name) : null;
		_start = Get();
		if (_isRelative && _start is float)
			_end = (float)_start + (float)_end;
		else if (_isRelative)
			_end = Mix((Color)_start, (Color)_end, 1f, 1f);
	}

	static Color Mix(Color from, Color to, float fromPart, float toPart)
	{
		return new Color(from.r * fromPart + to.r * toPart, from.g * fromPart + to.g * toPart, from.b * fromPart + to.b * toPart, from.a * fromPart + to.a * toPart);
	}

	public void Apply(float t)
	{
		if (_start is float)
			Set((float)_start + ((float)_end - (float)_start) * t);
		else
			Set(Mix((Color)_start, (Color)_end, 1f - t, t));
	}

	object Get()
	{
		return _property != null ? _property.GetValue(_target) : _field.GetValue(_target);
	}

	void Set(object value)
	{
		if (_property != null)
			_property.SetValue(_target, value);
		else
			_field.SetValue(_target, value);
	}
}

public abstract class AbstractTween
{
	public int id;
	internal bool isPaused;
	internal bool isKilled;

	/// <summary>Advances by dt; true once complete.</summary>
	internal abstract bool Step(float dt);

	internal abstract void FireComplete();

	public virtual void play()
	{
		isPaused = false;
	}

	public virtual void pause()
	{
		isPaused = true;
	}
}

public class Tween : AbstractTween
{
	public object target { get; private set; }
	float _duration;
	TweenConfig _config;
	float _elapsed;
	bool _started;
	internal TweenChain chain;

	public Tween(object target, float duration, TweenConfig config)
	{
		this.target = target;
		_duration = duration;
		_config = config;
		id = config.id;
	}

	/// <summary>Returns the time left over once this pass ends, or -1 while it runs.</summary>
	internal float Run(float dt, bool reverse)
	{
		_elapsed += dt;
		if (_elapsed < _config.delay)
			return -1f;
		if (!_started)
		{
			_started = true;
			foreach (TweenProperty property in _config.properties)
				property.Begin(target);
		}
		float run = _elapsed - _config.delay;
		bool done = _duration <= 0f || run >= _duration;
		float t = done ? 1f : run / _duration;
		foreach (TweenProperty property in _config.properties)
			property.Apply(reverse ? 1f - t : t);
		return done ? Math.Max(0f, run - _duration) : -1f;
	}

	internal void Rewind()
	{
		_elapsed = 0f;
	}

	internal override bool Step(float dt)
	{
		return Run(dt, false) >= 0f;
	}

	internal override void FireComplete()
	{
		if (_config.onCompleteHandler != null)
			_config.onCompleteHandler(this);
	}

	/// <summary>A tween inside a chain pauses and resumes its chain.</summary>
	public override void play()
	{
		if (chain != null)
			chain.play();
		else
			base.play();
	}

	public override void pause()
	{
		if (chain != null)
			chain.pause();
		else
			base.pause();
	}
}

public class TweenChain : AbstractTween
{
	internal List<Tween> tweens = new List<Tween>();
	int _iterations = 1;
	LoopType _loopType;
	Action<AbstractTween> _onComplete;
	int _index;
	int _passesDone;
	bool _reverse;
	bool _started;

	public TweenChain append(Tween tween)
	{
		tween.chain = this;
		tweens.Add(tween);
		return this;
	}

	/// <summary>n passes in all (-1: forever); with PingPong every other pass plays backwards.</summary>
	public TweenChain setIterations(int iterations, LoopType loopType)
	{
		_iterations = iterations;
		_loopType = loopType;
		return this;
	}

	public void setOnCompleteHandler(Action<AbstractTween> onComplete)
	{
		_onComplete = onComplete;
	}

	public override void play()
	{
		base.play();
		if (!_started)
		{
			_started = true;
			Go.addTween(this);
		}
	}

	internal override bool Step(float dt)
	{
		for (int guard = 0; guard < 1000 && tweens.Count > 0; guard++)
		{
			Tween current = tweens[_reverse ? tweens.Count - 1 - _index : _index];
			float left = current.Run(dt, _reverse);
			if (left < 0f)
				return false;
			current.FireComplete();
			if (isKilled || isPaused)
				return false;
			dt = left;
			_index++;
			if (_index < tweens.Count)
				continue;
			_passesDone++;
			if (_iterations != -1 && _passesDone >= _iterations)
				return true;
			_index = 0;
			if (_loopType == LoopType.PingPong)
				_reverse = !_reverse;
			foreach (Tween tween in tweens)
				tween.Rewind();
		}
		return tweens.Count == 0;
	}

	internal override void FireComplete()
	{
		if (_onComplete != null)
			_onComplete(this);
	}
}

public class Go : MonoBehaviour
{
	static List<AbstractTween> _tweens = new List<AbstractTween>();

	/// <summary>A new instance starts with no tweens.</summary>
	public Go()
	{
		_tweens = new List<AbstractTween>();
	}

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractTween tween)
	{
		if (!_tweens.Contains(tween))
			_tweens.Add(tween);
	}

	public static List<Tween> tweensWithTarget(object target, bool traverseCollections)
	{
		List<Tween> found = new List<Tween>();
		foreach (AbstractTween tween in _tweens)
		{
			if (tween is Tween && ((Tween)tween).target == target)
				found.Add((Tween)tween);
			else if (tween is TweenChain && traverseCollections)
				found.AddRange(((TweenChain)tween).tweens.FindAll(inner => inner.target == target));
		}
		return found;
	}

	/// <summary>Stops the tween, or the chain that holds it, for good without completing it.</summary>
	public static void removeTween(AbstractTween tween)
	{
		Tween single = tween as Tween;
		AbstractTween running = single != null && single.chain != null ? single.chain : tween;
		running.isKilled = true;
		_tweens.Remove(running);
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractTween tween in _tweens.ToArray())
		{
			TweenChain chain = tween as TweenChain;
			if ((tween is Tween && ((Tween)tween).target == target) || (chain != null && chain.tweens.Exists(inner => inner.target == target)))
				removeTween(tween);
		}
	}

	void Update()
	{
		foreach (AbstractTween tween in _tweens.ToArray())
		{
			if (tween.isKilled || tween.isPaused)
				continue;
			if (tween.Step(Time.deltaTime) && !tween.isKilled)
			{
				_tweens.Remove(tween);
				tween.isKilled = true;
				tween.FireComplete();
			}
		}
	}
}
