using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// Convenience methods for GameObject activation.
	/// </summary>
	public static class GameObjectHelper
	{
		/// <summary>
		/// SetActive() on a GameObject only if it was inactive (activeSelf) previously.
		/// </summary>
		/// <param name="go">The GameObject.</param>
		/// <param name="enabled">If set to <c>true</c>, checks whether go.activeSelf is is enabled and if not sets it, otherwise indicates that no action was needed.</param>
		public static void EnableGameObject(this GameObject go, bool enabled)
		{
			// Only the object's own active flag is compared; an inactive parent is not considered.
			if(go.activeSelf != enabled)
			{
				go.SetActive(enabled);
			}
		}
		public static void EnableBehaviour<T>(GameObject go, bool enabled) where T : Behaviour
		{
			// Only the first component of type T is changed, and a missing one is ignored.
			Behaviour behaviour = go.GetComponent<T>();
			if(behaviour != null)
			{
				behaviour.enabled = enabled;
			}
		}
		public static void EnableRenderer<T>(GameObject go, bool enabled) where T : Renderer
		{
			Renderer renderer = go.GetComponent<T>();
			if(renderer != null)
			{
				renderer.enabled = enabled;
			}
		}
		public static T GetInactiveComponentInChildren<T>(GameObject gameObject) where T : Component
		{
			// Inactive objects are included, and the search starts with the object itself, so its
			// own component is returned first.
			T[] list = gameObject.GetComponentsInChildren<T>(true);
			if(list != null)
			{
				if(list.Length > 0)
				{
					return list[0];
				}
			}
			return null;
		}
		public static T GetInactiveComponentInParent<T>(GameObject gameObject) where T : Component
		{
			// Inactive objects are included, and the object itself is checked before its parents.
			T[] list = gameObject.GetComponentsInParent<T>(true);
			if(list != null)
			{
				if(list.Length > 0)
				{
					return list[0];
				}
			}
			return null;
		}
	}
}
