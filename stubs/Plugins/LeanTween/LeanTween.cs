// Stand-in for the LeanTween tween library: tweens advance in the Update of a hidden LeanTween object, frame by frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only three of LeanTween's ease types exist here, so any other easing is set through an
/// AnimationCurve.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInOutSine,
	easeInCubic
}

public class LTDescr
{
	static int s_nextId;

	public readonly int uniqueId = ++s_nextId;

	internal GameObject target;
	internal float time;
	internal float delay;
	internal float passed;
	internal bool ignoreTimeScale;
	internal int loops;
	internal bool pingPong;
	internal bool backwards;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal AnimationCurve curve;
	// Called once the delay is over: reads the start values and returns what applies an eased ratio.
	internal Func<LTDescr, Action<float>> begin;
	internal Action<float> apply;
	internal Action<float> onUpdateFloat;
	internal Action<Vector2> onUpdateVector2;
	internal Action<Color> onUpdateColor;
	internal Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		curve = null;
		return this;
	}

	public LTDescr setEase(AnimationCurve easeCurve)
	{
		curve = easeCurve;
		return this;
	}

	public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
	{
		ignoreTimeScale = useUnScaledTime;
		return this;
	}

	// The number of plays; -1 repeats without end.
	public LTDescr setRepeat(int repeat)
	{
		loops = repeat;
		return this;
	}

	public LTDescr setLoopPingPong()
	{
		pingPong = true;
		if (loops == 0)
		{
			loops = -1;
		}
		return this;
	}

	public LTDescr setDelay(float delayTime)
	{
		delay = delayTime;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		onUpdateFloat = onUpdate;
		return this;
	}

	public LTDescr setOnUpdate(Action<Vector2> onUpdate)
	{
		onUpdateVector2 = onUpdate;
		return this;
	}

	public LTDescr setOnUpdateVector2(Action<Vector2> onUpdate)
	{
		onUpdateVector2 = onUpdate;
		return this;
	}

	public LTDescr setOnUpdateColor(Action<Color> onUpdate)
	{
		onUpdateColor = onUpdate;
		return this;
	}

	public LTDescr setOnComplete(Action onCompleteAction)
	{
		onComplete = onCompleteAction;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onCompleteAction)
	{
		onCompleteObject = onCompleteAction;
		return this;
	}

	public LTDescr setOnCompleteParam(object param)
	{
		onCompleteParam = param;
		return this;
	}

	internal float Eased(float t)
	{
		if (curve != null)
		{
			return curve.Evaluate(t);
		}
		switch (ease)
		{
			case LeanTweenType.easeInOutSine:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case LeanTweenType.easeInCubic:
				return t * t * t;
			default:
				return t;
		}
	}

	// Advances by dt seconds; true once the tween has finished.
	internal bool Step(float dt)
	{
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return false;
			}
			dt = -delay;
		}
		if (apply == null)
		{
			apply = begin(this);
		}
		passed += dt;
		float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
		apply(Eased(backwards ? 1f - ratio : ratio));
		if (ratio < 1f)
		{
			return false;
		}
		if (loops < 0 || loops > 1)
		{
			if (loops > 1)
			{
				loops--;
			}
			passed = 0f;
			backwards = pingPong && !backwards;
			return false;
		}
		return true;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	static LeanTween s_runner;

	public static void init(int maxSimultaneousTweens)
	{
		// init only raises the list's capacity, and tweens past that count are still added,
		// whereas LeanTween keeps a fixed pool of that size and reports an error once it runs out.
		s_tweens.Capacity = Math.Max(s_tweens.Capacity, maxSimultaneousTweens);
		Runner();
	}

	static void Runner()
	{
		if (s_runner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<LeanTween>();
		}
	}

	void Update()
	{
		foreach (LTDescr d in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(d))
			{
				continue;
			}
			if (d.target == null)
			{
				s_tweens.Remove(d);
				continue;
			}
			try
			{
				if (d.Step(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
				{
					s_tweens.Remove(d);
					Complete(d);
				}
			}
			catch (Exception e)
			{
				// As in the engine, a failing callback is logged and ends only its own tween.
				s_tweens.Remove(d);
				Debug.LogException(e);
			}
		}
	}

	static void Complete(LTDescr d)
	{
		if (d.onComplete != null)
		{
			d.onComplete();
		}
		if (d.onCompleteObject != null)
		{
			d.onCompleteObject(d.onCompleteParam);
		}
	}

	static LTDescr Add(GameObject target, float time, Func<LTDescr, Action<float>> begin)
	{
		Runner();
		LTDescr d = new LTDescr { target = target, time = time, begin = begin };
		s_tweens.Add(d);
		return d;
	}

	public static void cancel(GameObject target)
	{
		s_tweens.RemoveAll(d => d.target == target);
	}

	public static void cancel(GameObject target, int uniqueId, bool callOnComplete)
	{
		LTDescr d = s_tweens.Find(t => t.uniqueId == uniqueId && t.target == target);
		if (d != null)
		{
			s_tweens.Remove(d);
			if (callOnComplete)
			{
				Complete(d);
			}
		}
	}

	public static LTDescr delayedCall(GameObject target, float delayTime, Action<object> callback)
	{
		return Add(target, delayTime, d => t => { }).setOnComplete(callback);
	}

	public static LTDescr value(GameObject target, float from, float to, float time)
	{
		return Add(target, time, d => t =>
		{
			if (d.onUpdateFloat != null)
			{
				d.onUpdateFloat(Mathf.LerpUnclamped(from, to, t));
			}
		});
	}

	public static LTDescr value(GameObject target, Vector2 from, Vector2 to, float time)
	{
		return Add(target, time, d => t =>
		{
			if (d.onUpdateVector2 != null)
			{
				d.onUpdateVector2(Vector2.LerpUnclamped(from, to, t));
			}
		});
	}

	public static LTDescr value(GameObject target, Color from, Color to, float time)
	{
		return Add(target, time, d => t =>
		{
			if (d.onUpdateColor != null)
			{
				d.onUpdateColor(Color.Lerp(from, to, t));
			}
		});
	}

	public static LTDescr move(GameObject target, Vector3 to, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Vector3 from = trans.position;
			return t => trans.position = Vector3.LerpUnclamped(from, to, t);
		});
	}

	// Follows the destination transform while it moves.
	public static LTDescr move(GameObject target, Transform to, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Vector3 from = trans.position;
			return t => trans.position = Vector3.LerpUnclamped(from, to.position, t);
		});
	}

	public static LTDescr move(RectTransform target, Vector2 to, float time)
	{
		return Add(target.gameObject, time, d =>
		{
			Vector2 from = target.anchoredPosition;
			return t => target.anchoredPosition = Vector2.LerpUnclamped(from, to, t);
		});
	}

	public static LTDescr moveLocal(GameObject target, Vector3 to, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Vector3 from = trans.localPosition;
			return t => trans.localPosition = Vector3.LerpUnclamped(from, to, t);
		});
	}

	public static LTDescr scale(GameObject target, Vector3 to, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Vector3 from = trans.localScale;
			return t => trans.localScale = Vector3.LerpUnclamped(from, to, t);
		});
	}

	public static LTDescr scale(RectTransform target, Vector3 to, float time)
	{
		return scale(target.gameObject, to, time);
	}

	public static LTDescr size(RectTransform target, Vector2 to, float time)
	{
		return Add(target.gameObject, time, d =>
		{
			Vector2 from = target.sizeDelta;
			return t => target.sizeDelta = Vector2.LerpUnclamped(from, to, t);
		});
	}

	public static LTDescr rotateLocal(GameObject target, Vector3 to, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Vector3 from = trans.localEulerAngles;
			return t => trans.localEulerAngles = Vector3.LerpUnclamped(from, to, t);
		});
	}

	// Each play turns by the full angle from where the first play began.
	public static LTDescr rotateAroundLocal(GameObject target, Vector3 axis, float add, float time)
	{
		Transform trans = target.transform;
		return Add(target, time, d =>
		{
			Quaternion from = trans.localRotation;
			return t => trans.localRotation = from * Quaternion.AngleAxis(add * t, axis);
		});
	}

	// Fades the color of the graphic on the rectangle.
	public static LTDescr alpha(RectTransform target, float to, float time)
	{
		Graphic graphic = target.GetComponent<Graphic>();
		return Add(target.gameObject, time, d =>
		{
			float from = graphic.color.a;
			return t =>
			{
				Color c = graphic.color;
				c.a = Mathf.LerpUnclamped(from, to, t);
				graphic.color = c;
			};
		});
	}

	public static LTDescr alphaCanvas(CanvasGroup target, float to, float time)
	{
		return Add(target.gameObject, time, d =>
		{
			float from = target.alpha;
			return t => target.alpha = Mathf.LerpUnclamped(from, to, t);
		});
	}
}
