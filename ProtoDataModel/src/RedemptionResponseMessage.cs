/*
 * Answers a redemption with the redeemed store product, the coin balance afterwards and the
 * refreshed list of store products. The product and the list are required fields 1 and 3, and the
 * balance is optional field 2.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class RedemptionResponseMessage {

        /// <summary>
        /// Required, like the product list below. Both are null until set.
        /// </summary>
        private StoreProductMessage _redeemedProduct;
        /// <summary>
        /// Starts at 0, the default that is not written, so a zero balance decodes as 0.
        /// </summary>
        private int _newCoinsBalance;
        private StoreProductsMessage _newStoreProducts;

        [ProtoMember(1, IsRequired = true)]
        public StoreProductMessage redeemedProduct {
            get { return _redeemedProduct; }
            set { _redeemedProduct = value; }
        }

        [ProtoMember(2, IsRequired = false)]
        public int newCoinsBalance {
            get { return _newCoinsBalance; }
            set { _newCoinsBalance = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public StoreProductsMessage newStoreProducts {
            get { return _newStoreProducts; }
            set { _newStoreProducts = value; }
        }

        public override string ToString()
        {
            // Each nested message is formatted by its own ToString, and a null one prints as empty
            // text.
            return string.Format("[RedemptionResponseMessage: redeemedProduct={0}, newCoinsBalance={1}, newStoreProducts={2}]", redeemedProduct, newCoinsBalance, newStoreProducts);
        }
    }
}
