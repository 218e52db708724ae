namespace SolbeVan.Fenvitia.InAppPurchasia
{
    /// <summary>
    /// What a store hands back for a purchase. Google Play redeems ReceiptData (with its
    /// Signature); the other stores redeem Receipt.
    /// </summary>
    public class InAppPurchaseReceiptDataFields
    {
        public string Receipt;
        public string ReceiptData;
        public string ProductID;
        public string Signature;
        public string UserID;
    }
}
