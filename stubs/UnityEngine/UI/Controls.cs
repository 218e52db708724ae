// Part of the Unity engine stand-in: UI controls (Selectable, Button with a working onClick, ScrollRect).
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

	// Content and its motion as plain state: nothing here drags it.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : Events.UnityEvent<Vector2> { }

		public RectTransform content { get; set; }
		public Vector2 velocity { get; private set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public void StopMovement() { velocity = Vector2.zero; }
	}
}
