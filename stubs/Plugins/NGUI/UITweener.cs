// Stand-in for NGUI's tweens (UITweener, TweenScale): advance in Update once, in a loop or back and forth.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;

	float m_factor;
	float m_direction = 1f;

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.duration = duration;
		comp.m_factor = 0f;
		comp.m_direction = 1f;
		comp.enabled = true;
		return comp;
	}

	void Update()
	{
		// Steps by the scaled Time.deltaTime, with no curve or delay, whereas NGUI's UITweener
		// ignores the time scale by default.
		m_factor += duration > 0f ? m_direction * Time.deltaTime / duration : 1f;
		if (style == Style.Loop && m_factor > 1f)
		{
			m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
		{
			m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
			m_direction = -m_direction;
		}
		OnUpdate(Mathf.Clamp01(m_factor));
		if (style == Style.Once && m_factor >= 1f)
		{
			enabled = false;
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp;
	}

	protected override void OnUpdate(float factor)
	{
		transform.localScale = Vector3.LerpUnclamped(from, to, factor);
	}
}
