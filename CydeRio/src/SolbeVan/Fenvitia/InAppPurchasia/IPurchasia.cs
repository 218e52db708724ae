/*
 * Defines the in-app purchase contract and its callback types: a store is initialised with a
 * public key, asked for product infos, then used to purchase and consume products and to look up
 * prices and currency. Purchase outcomes come back through two events, carrying a receipt on
 * success or a failure status otherwise.
 */
using Prime31;
using SolbeVan.Fenvitia.InAppPurchasia;

namespace SolbeVan.Fenvitia.InAppPurchasia
{
    public delegate void OnInitialized(bool isPurchasingSupported);
    public delegate void OnRequestInAppPurchaseProductInfosSuccesful();
    public delegate void OnRequestInAppPurchaseProductInfosFailed();
    public delegate void OnInAppPurchaseSuccessful(InAppPurchaseReceiptDataFields receipt);
    public delegate void OnInAppPurchaseFailed(InAppPurchasePurchaseFailedStatus status);

    /// <summary>
    /// Failed is 0, so an uninitialised status reads as a generic failure.
    /// </summary>
    public enum InAppPurchasePurchaseFailedStatus
    {
        Failed,
        UnknownProduct,
        ProductRequestFailed,
        CanceledByUser,
        PurchasingNotSupported
    }

    /// <summary>
    /// A store: InAppPurchaseManager forwards to the one it created.
    /// </summary>
    public interface IPurchasia
    {
        event OnInAppPurchaseSuccessful InAppPurchaseSuccessful;
        event OnInAppPurchaseFailed InAppPurchaseFailed;

        void Initialize(string publicKey);
        void RequestProductInfos(string[] productIds);
        void PurchaseProduct(string productId, string developerPayload);
        void ConsumeProduct(string productId, string receipt);
        string GetProductPrice(string productId);
        string GetLastPurchaseCurrency();
    }
}
