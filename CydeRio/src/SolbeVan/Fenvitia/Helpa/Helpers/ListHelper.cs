/*
 * Trims a list to a maximum count and reads its first or last item, giving default(T) when null or
 * empty.
 */
using System.Collections.Generic;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// List helper.
	/// </summary>
	public static class ListHelper
	{
		public static void Limit<T>(List<T> list, int limit)
		{
			if(list.Count > limit)
			{
				// With 7 items and limit 5, this removes indices 5 and 6.
				list.RemoveRange(limit, list.Count - limit);
			}
		}

		public static T GetFirstItem<T>(List<T> list)
		{
			if((list != null) && (list.Count > 0))
			{
				return list[0];
			}
			return default(T);
		}

		public static T GetLastItem<T>(List<T> list)
		{
			if((list != null) && (list.Count > 0))
			{
				return list[list.Count - 1];
			}
			return default(T);
		}
	}
}
