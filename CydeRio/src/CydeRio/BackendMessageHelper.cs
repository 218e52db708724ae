using ProtoDataModel;

namespace CydeRio
{
	/// <summary>
	/// Reads values out of backend messages.
	/// </summary>
	public static class BackendMessageHelper
	{
		/// <summary>
		/// The coins a store product contains, as text; empty when it contains none.
		/// </summary>
		public static string GetCoins(StoreProductMessage product)
		{
			int coins = GetCoinsAsInteger(product, -1);
			return coins < 0 ? string.Empty : coins.ToString();
		}

		public static int GetCoinsAsInteger(StoreProductMessage product, int defaultValue)
		{
			if (product != null && product.content != null)
			{
				foreach (StoreProductContentMessage content in product.content)
				{
					if (content.type == StoreProductContentType.COINS)
					{
						return content.quantity;
					}
				}
			}
			return defaultValue;
		}
	}
}
