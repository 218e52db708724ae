// Part of the Unity engine stand-in: UI controls (Selectable, Button, ScrollRect) with working events and dragging.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		public bool interactable { get; set; } = true;
		public Transition transition { get; set; } = Transition.ColorTint;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public Animator animator => GetComponent<Animator>();

		// Pressing a control selects it, as Unity's event system does.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		// Interactable itself and not blocked by a canvas group above it.
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) break;
				}
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : Events.UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}

	// Content follows drags, then glides on with its velocity, slowing by the deceleration rate.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : Events.UnityEvent<Vector2> { }

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		bool m_dragging;

		RectTransform View => viewport != null ? viewport : (RectTransform)transform;

		public void StopMovement() { velocity = Vector2.zero; }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(Normalized(0), Normalized(1)); }
			set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
		}


		// Content edge against view edge, both in the view's space.
		float ContentMin(int axis) => View.InverseTransformPoint(content.TransformPoint(content.rect.min))[axis];

		float Normalized(int axis)
		{
			if (content == null) return 0;
			float hidden = content.rect.size[axis] - View.rect.size[axis];
			return hidden <= 0 ? 0 : (View.rect.min[axis] - ContentMin(axis)) / hidden;
		}

		void SetNormalized(int axis, float value)
		{
			if (content == null) return;
			float hidden = content.rect.size[axis] - View.rect.size[axis];
			float offset = View.rect.min[axis] - value * hidden - ContentMin(axis);
			if (Math.Abs(offset) < 1e-4f) return;
			var p = content.anchoredPosition;
			p[axis] += offset;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		void Move(Vector2 delta)
		{
			if (!horizontal) delta.x = 0;
			if (!vertical) delta.y = 0;
			if (content == null || delta == Vector2.zero) return;
			content.anchoredPosition += delta;
			onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive()) return;
			m_dragging = true;
			velocity = Vector2.zero;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_dragging || !IsActive()) return;
			var canvas = GetComponentInParent<Canvas>();
			var delta = eventData.delta / (canvas != null ? canvas.scaleFactor : 1);
			Move(delta);
			if (Time.unscaledDeltaTime > 0) velocity = delta / Time.unscaledDeltaTime;
		}

		public virtual void OnEndDrag(PointerEventData eventData) { m_dragging = false; }

		protected virtual void LateUpdate()
		{
			if (m_dragging || velocity == Vector2.zero) return;
			if (!inertia) { velocity = Vector2.zero; return; }
			float dt = Time.unscaledDeltaTime;
			Move(velocity * dt);
			velocity *= Mathf.Pow(decelerationRate, dt);
			if (velocity.magnitude < 1) velocity = Vector2.zero;
		}
	}
}
