// Stands in for the LeanTween tweening library: LeanTween, the static entry that starts tweens and runs them once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts tweens and runs them: every frame (after the MonoBehaviours' Update, on StandIn.FrameUpdate) each tween
/// advances by Time.deltaTime, in the order the tweens were made. A tween of a destroyed object is dropped silently.
/// StandIn.Reset (which destroys every live object, this runner's own holder object too) drops every tween.
/// </summary>
public static class LeanTween
{
	private static readonly List<LTDescr> _tweens = new List<LTDescr>();
	private static GameObject _holder;

	/// <summary>Game seconds the tweens have been run for (the clock sequences count from).</summary>
	internal static double Clock { get; private set; }

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			Vector3 from = t.position;
			return e => t.position = Lerp(from, to, e);
		});
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			Vector3 from = t.localPosition;
			return e => t.localPosition = Lerp(from, to, e);
		});
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.position.x;
			return e =>
			{
				Vector3 p = t.position;
				p.x = Lerp(from, to, e);
				t.position = p;
			};
		});
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		return MoveY(gameObject, gameObject.transform, to, time);
	}

	/// <summary>Tweens the world position's y (as for a GameObject).</summary>
	public static LTDescr moveY(RectTransform rectTransform, float to, float time)
	{
		return MoveY(rectTransform.gameObject, rectTransform, to, time);
	}

	public static LTDescr moveZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.position.z;
			return e =>
			{
				Vector3 p = t.position;
				p.z = Lerp(from, to, e);
				t.position = p;
			};
		});
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.localPosition.x;
			return e =>
			{
				Vector3 p = t.localPosition;
				p.x = Lerp(from, to, e);
				t.localPosition = p;
			};
		});
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.localPosition.y;
			return e =>
			{
				Vector3 p = t.localPosition;
				p.y = Lerp(from, to, e);
				t.localPosition = p;
			};
		});
	}

	/// <summary>Tweens localScale.</summary>
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Scale(gameObject, gameObject.transform, to, time);
	}

	/// <summary>Tweens localScale.</summary>
	public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
	{
		return Scale(rectTransform.gameObject, rectTransform, to, time);
	}

	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.localScale.x;
			return e =>
			{
				Vector3 s = t.localScale;
				s.x = Lerp(from, to, e);
				t.localScale = s;
			};
		});
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.localScale.y;
			return e =>
			{
				Vector3 s = t.localScale;
				s.y = Lerp(from, to, e);
				t.localScale = s;
			};
		});
	}

	/// <summary>Tweens localEulerAngles to the given angles (each angle moves by its plain difference).</summary>
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			Vector3 from = t.localEulerAngles;
			return e => t.localEulerAngles = Lerp(from, to, e);
		});
	}

	/// <summary>Tweens the z of localEulerAngles to the given angle.</summary>
	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			float from = t.localEulerAngles.z;
			return e =>
			{
				Vector3 angles = t.localEulerAngles;
				angles.z = Lerp(from, to, e);
				t.localEulerAngles = angles;
			};
		});
	}

	/// <summary>Turns the object by degrees about axis (in its own space) from the rotation it had at the start.</summary>
	public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float degrees, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, gameObject, time, () =>
		{
			Quaternion from = t.localRotation;
			return e => t.localRotation = from * Quaternion.AngleAxis(degrees * e, axis);
		});
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		return Add(canvasGroup.gameObject, canvasGroup, time, () =>
		{
			float from = canvasGroup.alpha;
			return e => canvasGroup.alpha = Lerp(from, to, e);
		});
	}

	/// <summary>Tweens sizeDelta.</summary>
	public static LTDescr size(RectTransform rectTransform, Vector2 to, float time)
	{
		return Add(rectTransform.gameObject, rectTransform, time, () =>
		{
			Vector2 from = rectTransform.sizeDelta;
			return e => rectTransform.sizeDelta = new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e));
		});
	}

	public static LTSeq sequence(bool initSequence = true)
	{
		EnsureRunner();
		return new LTSeq(Clock);
	}

	/// <summary>True while a tween of this object runs or waits its delay.</summary>
	public static bool isTweening(GameObject gameObject)
	{
		EnsureRunner();
		foreach (LTDescr tween in _tweens)
		{
			if (!tween.Finished && ReferenceEquals(tween.Target, gameObject))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Stops every tween of this object, without onComplete.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in _tweens)
		{
			if (ReferenceEquals(tween.Target, gameObject))
			{
				tween.Finished = true;
			}
		}
		_tweens.RemoveAll(tween => tween.Finished);
	}

	/// <summary>Stops every tween and every sequence's waiting callback, without onComplete.</summary>
	public static void cancelAll()
	{
		foreach (LTDescr tween in _tweens)
		{
			tween.Finished = true;
		}
		_tweens.Clear();
	}

	internal static void AddCallback(Action callback, double delay)
	{
		LTDescr call = Add(null, null, 0f, null);
		call.Delay = delay;
		call.setOnComplete(callback);
	}

	private static LTDescr MoveY(GameObject gameObject, Transform t, float to, float time)
	{
		return Add(gameObject, t, time, () =>
		{
			float from = t.position.y;
			return e =>
			{
				Vector3 p = t.position;
				p.y = Lerp(from, to, e);
				t.position = p;
			};
		});
	}

	private static LTDescr Scale(GameObject gameObject, Transform t, Vector3 to, float time)
	{
		return Add(gameObject, t, time, () =>
		{
			Vector3 from = t.localScale;
			return e => t.localScale = Lerp(from, to, e);
		});
	}

	private static LTDescr Add(GameObject target, UnityEngine.Object owner, float time, Func<Action<float>> begin)
	{
		EnsureRunner();
		LTDescr tween = new LTDescr(target, owner, time, begin);
		_tweens.Add(tween);
		return tween;
	}

	/// <summary>Hooks the runner to the frame; after a StandIn.Reset (its holder object destroyed) drops the old tweens.</summary>
	private static void EnsureRunner()
	{
		if (_holder != null)
		{
			return;
		}
		foreach (LTDescr tween in _tweens)
		{
			tween.Finished = true;
		}
		_tweens.Clear();
		Clock = 0.0;
		_holder = new GameObject("~LeanTween");
		UnityEngine.Object.DontDestroyOnLoad(_holder);
		StandIn.FrameUpdate -= Update;
		StandIn.FrameUpdate += Update;
	}

	private static void Update()
	{
		EnsureRunner();
		double dt = UnityEngine.Time.deltaTime;
		Clock += dt;
		LTDescr[] running = _tweens.ToArray();
		foreach (LTDescr tween in running)
		{
			if (tween.Finished)
			{
				continue;
			}
			if (tween.OwnerDestroyed)
			{
				tween.Finished = true;
				continue;
			}
			bool ended;
			try
			{
				ended = tween.Advance(dt);
			}
			catch (Exception e)
			{
				tween.Finished = true;
				Debug.LogException(e);
				continue;
			}
			if (ended)
			{
				tween.Finished = true;
				_tweens.Remove(tween);
				if (tween.OnComplete != null)
				{
					try
					{
						tween.OnComplete();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
		_tweens.RemoveAll(tween => tween.Finished);
	}

	private static float Lerp(float from, float to, float e)
	{
		return from + (to - from) * e;
	}

	private static Vector3 Lerp(Vector3 from, Vector3 to, float e)
	{
		return new Vector3(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e), Lerp(from.z, to.z, e));
	}
}
