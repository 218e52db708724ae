// Part of the Unity engine stand-in: UI rectangles laid out from anchors, pivot and size within the parent's rectangle.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100, 100);

		internal RectTransform() { }

		// Keeps the world placement of the plain transform that this one replaces.
		internal void TakeOver(Transform t)
		{
			m_parent = t.m_parent;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(t)] = this;
			m_children.AddRange(t.m_children);
			foreach (var c in m_children) c.m_parent = this;
			m_localRotation = t.m_localRotation;
			m_localScale = t.m_localScale;
			localPosition = t.m_localPosition;
			t.m_destroyed = true;
		}

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
		public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

		public Vector2 offsetMin
		{
			get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				var d = value - offsetMin;
				m_sizeDelta -= d;
				m_anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				var d = value - offsetMax;
				m_sizeDelta += d;
				m_anchoredPosition += Vector2.Scale(d, m_pivot);
			}
		}

		Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

		// A root canvas (not in world space) covers the screen, scaled by its scale factor.
		public Rect rect
		{
			get
			{
				var canvas = gameObject.GetComponent<Canvas>();
				Vector2 size;
				if (canvas != null && canvas.isRootCanvas && canvas.renderMode != RenderMode.WorldSpace)
					size = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
				else
					size = Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-Vector2.Scale(m_pivot, size), size);
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				return pr.min + Vector2.Scale(pr.size, m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot));
			}
		}

		// Unity places a root screen-space canvas itself: overlay canvases so that world units are screen pixels,
		// camera canvases on the camera's plane at planeDistance, filling its view.
		bool Placed(out Vector3 pos, out Quaternion rot, out float scale)
		{
			pos = default;
			rot = Quaternion.identity;
			scale = 1;
			var canvas = m_parent == null ? gameObject.GetComponent<Canvas>() : null;
			if (canvas == null || canvas.renderMode == RenderMode.WorldSpace) return false;
			var cam = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
			if (cam == null)
			{
				pos = new Vector3(Screen.width / 2f, Screen.height / 2f);
				scale = canvas.scaleFactor;
				return true;
			}
			var t = cam.transform;
			float viewHeight = cam.orthographic ? 2 * cam.orthographicSize : 2 * canvas.planeDistance * (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2);
			pos = t.position + t.forward * canvas.planeDistance;
			rot = t.rotation;
			scale = viewHeight / (Screen.height / canvas.scaleFactor);
			return true;
		}

		internal override Quaternion GetLocalRotation() => Placed(out _, out var rot, out _) ? rot : m_localRotation;
		internal override Vector3 GetLocalScale() => Placed(out _, out _, out float scale) ? Vector3.one * scale : m_localScale;

		internal override Vector3 GetLocalPosition()
		{
			if (Placed(out var placed, out _, out _)) return placed;
			var p = AnchorReference + m_anchoredPosition;
			return new Vector3(p.x, p.y, m_localPosition.z);
		}

		internal override void SetLocalPosition(Vector3 v)
		{
			m_anchoredPosition = (Vector2)v - AnchorReference;
			m_localPosition.z = v.z;
		}
	}
}
