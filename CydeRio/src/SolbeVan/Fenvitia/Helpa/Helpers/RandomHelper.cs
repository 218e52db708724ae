/*
 * Returns one of the arguments, picked uniformly at random.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	public static class RandomHelper
	{
		public static T GetRandomElement<T>(params T[] elements)
		{
			return elements[Random.Range(0, elements.Length)];
		}
	}
}
