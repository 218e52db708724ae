/*
 * Extension methods that each replace one value of a component's RectTransform and keep the
 * others. Each reads the struct, changes one part and writes it back.
 */
using SolbeVan.Fenvitia.Helpa.ExtensionMethods;
using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Sets single values of a component's RectTransform.
	/// </summary>
	public static class RectTransformHelper
	{
		public static void SetAnchoredPosition(this Component component, float x, float y)
		{
			component.GetRectTransform().anchoredPosition = new Vector2(x, y);
		}

		public static void SetAnchoredPositionY(this Component component, float y)
		{
			RectTransform rectTransform = component.GetRectTransform();
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
		}

		public static void SetSizeDeltaWidth(this Component component, float width)
		{
			RectTransform rectTransform = component.GetRectTransform();
			rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
		}

		public static void SetSizeDeltaHeight(this Component component, float height)
		{
			RectTransform rectTransform = component.GetRectTransform();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
		}

		/// <summary>
		/// Insets from the parent's top and bottom edges.
		/// </summary>
		public static void SetTopBottom(this Component component, float top, float bottom)
		{
			RectTransform rectTransform = component.GetRectTransform();
			// offsetMax is measured outward from the top-right anchor, so a top inset is negative:
			// top 10 and bottom 20 give offsetMax.y -10 and offsetMin.y 20.
			rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -top);
			rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, bottom);
		}
	}
}
