using Prime31;
using SolbeVan.Fenvitia.InAppPurchasia;

namespace SolbeVan.Fenvitia.InAppPurchasia
{
    /// <summary>
    /// The bool reports whether purchasing is supported after initialization.
    /// </summary>
    public delegate void OnInitialized(bool isPurchasingSupported);
    public delegate void OnRequestInAppPurchaseProductInfosSuccesful();
    public delegate void OnRequestInAppPurchaseProductInfosFailed();
    /// <summary>
    /// Success carries the receipt, while failure carries only a status and no receipt.
    /// </summary>
    public delegate void OnInAppPurchaseSuccessful(InAppPurchaseReceiptDataFields receipt);
    public delegate void OnInAppPurchaseFailed(InAppPurchasePurchaseFailedStatus status);

    public enum InAppPurchasePurchaseFailedStatus
    {
        Failed,
        UnknownProduct,
        ProductRequestFailed,
        CanceledByUser,
        PurchasingNotSupported
    }
}
