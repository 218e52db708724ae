using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CydeRio
{
    /// <summary>
    /// Base of views that pick one of their items under the pointer: the pointer events of an
    /// EventTrigger on the view go to OnEvent. The view is a part of another view and stays
    /// visible with it.
    /// </summary>
    public abstract class AbstractSelectionView : ViewBase
    {
        public override void Initialize()
        {
            EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
            foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.Drag, EventTriggerType.EndDrag, EventTriggerType.PointerClick })
            {
                var entry = new EventTrigger.Entry();
                entry.eventID = type;
                entry.callback.AddListener(eventData => OnEvent(eventData, type));
                trigger.triggers.Add(entry);
            }
        }

        protected abstract void OnEvent(BaseEventData eventData, EventTriggerType type);

        /// <summary>
        /// The active component nearest to the pointer, or null without one; menu world units are
        /// screen pixels (see MainMenuCamera).
        /// </summary>
        protected T GetClosestComponent<T>(List<T> components, BaseEventData eventData) where T : Component
        {
            var pointerData = eventData as PointerEventData;
            if (pointerData == null)
            {
                return null;
            }

            T closest = null;
            float closestDistance = float.MaxValue;
            foreach (T component in components)
            {
                if (!component.gameObject.activeInHierarchy)
                {
                    continue;
                }
                float distance = Vector2.Distance(pointerData.position, component.transform.position);
                if (distance < closestDistance)
                {
                    closest = component;
                    closestDistance = distance;
                }
            }
            return closest;
        }
    }
}
