using UnityEngine;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	public static class MathHelper
	{
		/// <summary>
		/// The nearest multiple, e.g. 740 with 500 gives 500.
		/// </summary>
		public static float RoundToMultiple(this float value, float multiple)
		{
			return Mathf.Round(value / multiple) * multiple;
		}
	}
}
