// Stands in for the LeanTween tweening library: LTSeq, a sequence that runs its tweens, waits and callbacks one after another.
using System;

/// <summary>
/// A timeline started when the sequence is made: append(seconds) waits, append(callback) calls back at that point
/// (on a frame, never at once), append(tween) delays the tween to start at that point and moves the point past its end.
/// </summary>
public class LTSeq
{
	private readonly double _startClock;
	private double _length;

	internal LTSeq(double startClock)
	{
		_startClock = startClock;
	}

	/// <summary>The delay from now to the sequence's current end.</summary>
	private double DelayFromNow
	{
		get { return Math.Max(0.0, _startClock + _length - LeanTween.Clock); }
	}

	public LTSeq append(float delay)
	{
		_length += delay;
		return this;
	}

	public LTSeq append(Action callback)
	{
		LeanTween.AddCallback(callback, DelayFromNow);
		return this;
	}

	public LTSeq append(LTDescr tween)
	{
		tween.Delay = DelayFromNow;
		_length += tween.Duration;
		return this;
	}
}
