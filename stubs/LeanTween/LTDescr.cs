// Stands in for the LeanTween tweening library: LTDescr, one running tween and its settings (ease, delay, loops, onComplete).
using System;
using UnityEngine;

/// <summary>
/// One tween. It waits its delay, then captures the start value of what it animates and moves it to the end value
/// over its time, once a frame (LeanTween runs it), following its ease. Loops: clamp restarts from the start value,
/// ping-pong goes there and back (a count counts round trips); no count means forever. onComplete fires once,
/// after the last pass; a cancelled tween, or one whose object was destroyed, stops without it.
/// </summary>
public class LTDescr
{
	private enum LoopMode
	{
		Once,
		Clamp,
		PingPong
	}

	private readonly Func<Action<float>> _begin;
	private Action<float> _apply;
	private LoopMode _loop = LoopMode.Once;
	private int _loopCount = 1;
	private LeanTweenType _ease = LeanTweenType.linear;
	private double _time;
	private bool _started;

	/// <param name="target">the GameObject cancel / isTweening know it by (null for a sequence's callback)</param>
	/// <param name="owner">the object that must stay alive (the tweened GameObject or component)</param>
	/// <param name="begin">called when the tween starts: captures the start value, returns the setter of the eased ratio</param>
	internal LTDescr(GameObject target, UnityEngine.Object owner, float time, Func<Action<float>> begin)
	{
		Target = target;
		Owner = owner;
		TweenTime = time;
		_begin = begin;
	}

	internal GameObject Target { get; private set; }

	internal UnityEngine.Object Owner { get; private set; }

	internal float TweenTime { get; private set; }

	/// <summary>Seconds from now until the tween starts.</summary>
	internal double Delay { get; set; }

	internal Action OnComplete { get; private set; }

	internal bool Finished { get; set; }

	/// <summary>Seconds from its start to its end; infinity when it loops forever.</summary>
	internal double Duration
	{
		get
		{
			if (_loopCount < 1)
			{
				return double.PositiveInfinity;
			}
			return (double)TweenTime * Passes;
		}
	}

	private int Passes
	{
		get { return _loop == LoopMode.PingPong ? _loopCount * 2 : _loopCount; }
	}

	internal bool OwnerDestroyed
	{
		get { return !ReferenceEquals(Owner, null) && Owner == null; }
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		_ease = easeType;
		return this;
	}

	public LTDescr setEaseInOutQuad()
	{
		return setEase(LeanTweenType.easeInOutQuad);
	}

	public LTDescr setEaseInCubic()
	{
		return setEase(LeanTweenType.easeInCubic);
	}

	public LTDescr setEaseOutCubic()
	{
		return setEase(LeanTweenType.easeOutCubic);
	}

	public LTDescr setEaseInOutCubic()
	{
		return setEase(LeanTweenType.easeInOutCubic);
	}

	public LTDescr setEaseInOutSine()
	{
		return setEase(LeanTweenType.easeInOutSine);
	}

	public LTDescr setEaseOutBounce()
	{
		return setEase(LeanTweenType.easeOutBounce);
	}

	public LTDescr setEaseInOutBounce()
	{
		return setEase(LeanTweenType.easeInOutBounce);
	}

	public LTDescr setEaseOutBack()
	{
		return setEase(LeanTweenType.easeOutBack);
	}

	public LTDescr setEaseInElastic()
	{
		return setEase(LeanTweenType.easeInElastic);
	}

	public LTDescr setEaseOutElastic()
	{
		return setEase(LeanTweenType.easeOutElastic);
	}

	public LTDescr setDelay(float delay)
	{
		Delay = delay;
		return this;
	}

	/// <summary>Repeats from the start value; loops passes in all, forever without a count.</summary>
	public LTDescr setLoopClamp(int loops = -1)
	{
		_loop = LoopMode.Clamp;
		_loopCount = loops;
		return this;
	}

	/// <summary>Goes to the end value and back; loops round trips in all, forever without a count.</summary>
	public LTDescr setLoopPingPong(int loops = -1)
	{
		_loop = LoopMode.PingPong;
		_loopCount = loops;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		OnComplete = onComplete;
		return this;
	}

	/// <summary>Advances the tween by dt seconds; true once it has reached its end (its final value applied).</summary>
	internal bool Advance(double dt)
	{
		_time += dt;
		if (_time < Delay)
		{
			return false;
		}
		if (!_started)
		{
			_started = true;
			_apply = _begin == null ? null : _begin();
		}
		bool forever = _loopCount < 1;
		double run = _time - Delay;
		if (TweenTime <= 0f || (!forever && run >= Duration))
		{
			Apply(LTEase.Evaluate(_ease, _loop == LoopMode.PingPong ? 0f : 1f));
			return !forever;
		}
		double passes = run / TweenTime;
		double pass = Math.Floor(passes);
		float ratio = (float)(passes - pass);
		if (_loop == LoopMode.PingPong && ((long)pass) % 2 == 1)
		{
			ratio = 1f - ratio;
		}
		Apply(LTEase.Evaluate(_ease, ratio));
		return false;
	}

	private void Apply(float eased)
	{
		if (_apply != null)
		{
			_apply(eased);
		}
	}
}
