// Stand-in for NGUI's panels: UIPanel (clip rectangle), UIDraggablePanel (moves its content within the clip), UIGrid (lays out its children).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Centre x, y and size x, y of the clipped area in the panel's local space.
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour
{
	// The directions the content may move in.
	public Vector3 scale = new Vector3(1f, 0f, 0f);

	Vector3 m_start;

	void Awake()
	{
		m_start = transform.localPosition;
	}

	// The panel moves one way and its clip the other, so the visible area stays in place.
	void MoveRelative(Vector3 offset)
	{
		transform.localPosition += offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipRange.x -= offset.x;
			panel.clipRange.y -= offset.y;
		}
	}

	public void ResetPosition()
	{
		MoveRelative(m_start - transform.localPosition);
	}

	public void Scroll(float delta)
	{
		MoveRelative(scale * delta);
	}

	// Moves the content back inside the clip along the panel's directions; true if it had to move.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null || transform.childCount == 0)
		{
			return false;
		}
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			if (child != transform)
			{
				Vector3 p = transform.InverseTransformPoint(child.position);
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
		}
		Vector4 clip = panel.clipRange;
		Vector3 offset = new Vector3(
			scale.x != 0f ? Constrain(min.x, max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f) : 0f,
			scale.y != 0f ? Constrain(min.y, max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f) : 0f,
			0f);
		if (offset == Vector3.zero)
		{
			return false;
		}
		MoveRelative(offset);
		return true;
	}

	// Content narrower than the clip lines up with its start; wider content may not leave a gap at either end.
	static float Constrain(float contentMin, float contentMax, float clipMin, float clipMax)
	{
		if (contentMax - contentMin < clipMax - clipMin || contentMin > clipMin)
		{
			return clipMin - contentMin;
		}
		return contentMax < clipMax ? clipMax - contentMax : 0f;
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Active children in order, in cells along the arrangement, starting a new line after maxPerLine (0: one line).
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			float depth = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
