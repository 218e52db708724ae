/*
 * Bundles a shop info message, a user info message and a store products message into one protobuf
 * contract, as required fields 1 to 3, so all three travel in a single payload.
 */
using ProtoBuf;

namespace ProtoDataModel {
    [ProtoContract()]
    public class CombinedInfoMessage {

        private ShopInfoMessage _shopInfo;
        private UserInfoMessage _userInfo;
        private StoreProductsMessage _storeProducts;

        [ProtoMember(1, IsRequired = true)]
        public ShopInfoMessage shopInfo {
            get { return _shopInfo; }
            set { _shopInfo = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public UserInfoMessage userInfo {
            get { return _userInfo; }
            set { _userInfo = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public StoreProductsMessage storeProducts {
            get { return _storeProducts; }
            set { _storeProducts = value; }
        }

        public override string ToString()
        {
            // string.Format formats each part with that part's own ToString, and a null part
            // prints as empty text.
            return string.Format("[CombinedInfoMessage: shopInfo={0}, userInfo={1}, storeProducts={2}]", shopInfo, userInfo, storeProducts);
        }
    }
}
