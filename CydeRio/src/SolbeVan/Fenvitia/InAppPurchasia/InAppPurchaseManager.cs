namespace SolbeVan.Fenvitia.InAppPurchasia
{
    /// <summary>
    /// Static front of the store; every call is a no-op without a provider.
    /// </summary>
    public class InAppPurchaseManager
    {
        public static IPurchasia Provider = null;

        /// <summary>
        /// Creates the store once; false if one exists. The editor store is the only one this
        /// project holds.
        /// </summary>
        public static bool CreateProvider()
        {
            if (Provider == null)
            {
                Provider = new DummyInAppPurchaseProvider();
                return true;
            }

            return false;
        }

        public static void RequestProductInfos(string[] productIds)
        {
            if (Provider != null)
            {
                Provider.RequestProductInfos(productIds);
            }
        }

        public static void PurchaseProduct(string productId, string developerPayload)
        {
            if (Provider != null)
            {
                Provider.PurchaseProduct(productId, developerPayload);
            }
        }

        public static void ConsumeProduct(string productId, string receipt)
        {
            if (Provider != null)
            {
                Provider.ConsumeProduct(productId, receipt);
            }
        }

        public static string GetProductPrice(string productId)
        {
            if (Provider != null)
            {
                return Provider.GetProductPrice(productId);
            }

            return null;
        }

        public static string GetLastPurchaseCurrency()
        {
            if (Provider != null)
            {
                return Provider.GetLastPurchaseCurrency();
            }

            return null;
        }
    }
}
