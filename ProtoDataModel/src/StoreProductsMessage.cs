/*
 * Wraps the list of store products as required protobuf field 1. CombinedInfoMessage and
 * RedemptionResponseMessage embed it.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class StoreProductsMessage {

        /// <summary>
        /// Has no initializer, so it is null until set.
        /// </summary>
        private List<StoreProductMessage> _products;

        [ProtoMember(1, IsRequired = true)]
        public List<StoreProductMessage> products {
            get { return _products; }
            set { _products = value; }
        }

        public override string ToString()
        {
            return string.Format("[StoreProductsMessage: products={0}]", products);
        }
    }
}
