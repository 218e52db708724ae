/*
 * Simulates a store: it remembers the ids from the last product request and the ids bought since
 * then. It answers a purchase synchronously by raising one of its two events before
 * PurchaseProduct returns.
 */
using System.Collections.Generic;

namespace SolbeVan.Fenvitia.InAppPurchasia
{
    /// <summary>
    /// The editor's store: it knows the products it was asked about, has no prices, and answers a
    /// purchase with FAKE_RECEIPT. A bought product stays owned until it is consumed.
    /// </summary>
    public class DummyInAppPurchaseProvider : IPurchasia
    {
        /// <summary>
        /// Without a fake receipt (outside the editor) purchasing is not supported.
        /// </summary>
        public static string FAKE_RECEIPT = null;

        private readonly List<string> _products = new List<string>();
        private readonly List<string> _ownedProducts = new List<string>();

        public event OnInAppPurchaseSuccessful InAppPurchaseSuccessful;
        public event OnInAppPurchaseFailed InAppPurchaseFailed;

        /// <summary>
        /// The key is ignored; there is nothing to set up.
        /// </summary>
        public void Initialize(string publicKey)
        {
        }

        public void RequestProductInfos(string[] productIds)
        {
            _products.Clear();
            // Replaces the known products, so ids from an earlier request are forgotten.
            _products.AddRange(productIds);
        }

        public void PurchaseProduct(string productId, string developerPayload)
        {
            // Checks run in this order: no receipt, unknown product, already owned. The first one
            // that applies decides the failure status.
            if (string.IsNullOrEmpty(FAKE_RECEIPT))
            {
                RaiseFailed(InAppPurchasePurchaseFailedStatus.PurchasingNotSupported);
            }
            else if (!_products.Contains(productId))
            {
                RaiseFailed(InAppPurchasePurchaseFailedStatus.UnknownProduct);
            }
            else if (_ownedProducts.Contains(productId))
            {
                RaiseFailed(InAppPurchasePurchaseFailedStatus.Failed);
            }
            else
            {
                // Marked owned before the event fires, so a second purchase of the same id fails
                // until ConsumeProduct removes it.
                _ownedProducts.Add(productId);
                InAppPurchaseReceiptDataFields receipt = new InAppPurchaseReceiptDataFields();
                receipt.Receipt = FAKE_RECEIPT;
                receipt.ReceiptData = FAKE_RECEIPT;
                receipt.ProductID = productId;
                receipt.Signature = string.Empty;
                receipt.UserID = string.Empty;
                if (InAppPurchaseSuccessful != null)
                {
                    InAppPurchaseSuccessful(receipt);
                }
            }
        }

        public void ConsumeProduct(string productId, string receipt)
        {
            // The receipt is not checked, and removing an id that is not owned does nothing.
            _ownedProducts.Remove(productId);
        }

        public string GetProductPrice(string productId)
        {
            return string.Empty;
        }

        public string GetLastPurchaseCurrency()
        {
            return string.Empty;
        }

        private void RaiseFailed(InAppPurchasePurchaseFailedStatus status)
        {
            // An event without subscribers is null, so it is raised only when someone listens.
            if (InAppPurchaseFailed != null)
            {
                InAppPurchaseFailed(status);
            }
        }
    }
}
