// Stands in for the LeanTween tweening library: the ease curves of LeanTweenType, as functions of the time ratio 0..1.
using System;

internal static class LTEase
{
	private const float BackC1 = 1.70158f;
	private const float BackC2 = BackC1 * 1.525f;
	private const float BackC3 = BackC1 + 1f;
	private const float ElasticC4 = (float)(2.0 * Math.PI / 3.0);
	private const float ElasticC5 = (float)(2.0 * Math.PI / 4.5);

	/// <summary>The eased ratio for the time ratio t (0 at the start, 1 at the end); may leave 0..1 (back, elastic, spring, punch).</summary>
	public static float Evaluate(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - Pow(1f - t, 2);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - Pow(1f - t, 3);
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
			case LeanTweenType.easeInQuart: return Pow(t, 4);
			case LeanTweenType.easeOutQuart: return 1f - Pow(1f - t, 4);
			case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
			case LeanTweenType.easeInQuint: return Pow(t, 5);
			case LeanTweenType.easeOutQuint: return 1f - Pow(1f - t, 5);
			case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
			case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2.0);
			case LeanTweenType.easeInOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case LeanTweenType.easeInOutExpo:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return t < 0.5f
					? (float)Math.Pow(2.0, 20.0 * t - 10.0) / 2f
					: (2f - (float)Math.Pow(2.0, -20.0 * t + 10.0)) / 2f;
			case LeanTweenType.easeInCirc: return 1f - Sqrt(1f - t * t);
			case LeanTweenType.easeOutCirc: return Sqrt(1f - Pow(t - 1f, 2));
			case LeanTweenType.easeInOutCirc:
				return t < 0.5f
					? (1f - Sqrt(1f - Pow(2f * t, 2))) / 2f
					: (Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
			case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
			case LeanTweenType.easeOutBounce: return BounceOut(t);
			case LeanTweenType.easeInOutBounce:
				return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case LeanTweenType.easeInBack: return BackC3 * t * t * t - BackC1 * t * t;
			case LeanTweenType.easeOutBack: return 1f + BackC3 * Pow(t - 1f, 3) + BackC1 * Pow(t - 1f, 2);
			case LeanTweenType.easeInOutBack:
				return t < 0.5f
					? Pow(2f * t, 2) * ((BackC2 + 1f) * 2f * t - BackC2) / 2f
					: (Pow(2f * t - 2f, 2) * ((BackC2 + 1f) * (t * 2f - 2f) + BackC2) + 2f) / 2f;
			case LeanTweenType.easeInElastic:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return -(float)(Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((t * 10.0 - 10.75) * ElasticC4));
			case LeanTweenType.easeOutElastic:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * ElasticC4)) + 1f;
			case LeanTweenType.easeInOutElastic:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return t < 0.5f
					? -(float)(Math.Pow(2.0, 20.0 * t - 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticC5)) / 2f
					: (float)(Math.Pow(2.0, -20.0 * t + 10.0) * Math.Sin((20.0 * t - 11.125) * ElasticC5)) / 2f + 1f;
			// This spring ease is 1 − (1 − t)³·cos(2.5πt), which differs from LeanTween's own
			// spring ease. LeanTween uses a sine term scaled by (1 − t)^2.2 and added to t. Both
			// curves run from 0 at t = 0 to 1 at t = 1, but their shapes in between differ.
			case LeanTweenType.easeSpring:
				return 1f - Pow(1f - t, 3) * (float)Math.Cos(t * Math.PI * 2.5);
			case LeanTweenType.punch:
				return (1f - t) * (float)Math.Sin(t * Math.PI * 3.0);
			default:
				return t;
		}
	}

	private static float BounceOut(float t)
	{
		const float n1 = 7.5625f;
		const float d1 = 2.75f;
		if (t < 1f / d1)
		{
			return n1 * t * t;
		}
		if (t < 2f / d1)
		{
			t -= 1.5f / d1;
			return n1 * t * t + 0.75f;
		}
		if (t < 2.5f / d1)
		{
			t -= 2.25f / d1;
			return n1 * t * t + 0.9375f;
		}
		t -= 2.625f / d1;
		return n1 * t * t + 0.984375f;
	}

	private static float Pow(float value, int power)
	{
		return (float)Math.Pow(value, power);
	}

	private static float Sqrt(float value)
	{
		return (float)Math.Sqrt(Math.Max(0f, value));
	}
}
