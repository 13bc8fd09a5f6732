// Stands in for the LeanTween tweening library: LeanTweenType, the eases a tween can follow.
public enum LeanTweenType
{
	/// <summary>No ease chosen: runs as linear.</summary>
	notUsed,
	linear,
	easeInQuad,
	easeOutQuad,
	easeInOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeInQuart,
	easeOutQuart,
	easeInOutQuart,
	easeInQuint,
	easeOutQuint,
	easeInOutQuint,
	easeInSine,
	easeOutSine,
	easeInOutSine,
	easeInExpo,
	easeOutExpo,
	easeInOutExpo,
	easeInCirc,
	easeOutCirc,
	easeInOutCirc,
	easeInBounce,
	easeOutBounce,
	easeInOutBounce,
	easeInBack,
	easeOutBack,
	easeInOutBack,
	easeInElastic,
	easeOutElastic,
	easeInOutElastic,
	/// <summary>Overshoots the end and settles on it.</summary>
	easeSpring,
	/// <summary>Shoots toward the end value and swings back to the start, fading out (ends where it began).</summary>
	punch
}
