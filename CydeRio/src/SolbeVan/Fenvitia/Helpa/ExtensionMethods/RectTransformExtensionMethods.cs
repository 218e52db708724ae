using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.ExtensionMethods
{
	/// <summary>
	/// Convenience extension methods for assumed RectTransform components.
	/// </summary>
	public static class RectTransformExtensionMethods
	{
		/// <summary>
		/// Gets the RectTransform of a component's transform.
		/// </summary>
		/// <returns>The rect transform.</returns>
		/// <param name="component">Component.</param>
		public static RectTransform GetRectTransform(this Component component)
		{
			// The "as" cast yields null instead of throwing when the transform is a plain
			// Transform rather than a RectTransform.
			return component.transform as RectTransform;
		}

		/// <summary>
		/// Gets the RectTransform of a GameObject's transform.
		/// </summary>
		/// <returns>The rect transform.</returns>
		/// <param name="gameObject">GameObject.</param>
		public static RectTransform GetRectTransform(this GameObject gameObject)
		{
			return gameObject.transform as RectTransform;
		}
	}
}
