/*
 * Carries a purchase receipt as a protobuf contract. The receipt data and the store type are
 * required fields 1 and 3, while signature, platformUserId, version and productId are optional
 * fields 2, 4, 5 and 6. ToString prints all six members.
 */
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class ReceiptMessage {

        /// <summary>
        /// The only string here without an initializer, so it is null until set.
        /// </summary>
        private string _data;
        /// <summary>
        /// The optional strings start empty instead of null, so a receipt that never sets them
        /// still hands callers a non-null string and prints empty quotes.
        /// </summary>
        private string _signature = string.Empty;
        /// <summary>
        /// An enum member, printed by ToString under the label receiptType.
        /// </summary>
        private StoreType _type;
        private string _platformUserId = string.Empty;
        private string _version = string.Empty;
        private string _productId = string.Empty;

        [ProtoMember(1, IsRequired = true)]
        public string data {
            get { return _data; }
            set { _data = value; }
        }

        [ProtoMember(2, IsRequired = false)]
        public string signature {
            get { return _signature; }
            set { _signature = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public StoreType type {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoMember(4, IsRequired = false)]
        public string platformUserId {
            get { return _platformUserId; }
            set { _platformUserId = value; }
        }

        [ProtoMember(5, IsRequired = false)]
        public string version {
            get { return _version; }
            set { _version = value; }
        }

        [ProtoMember(6, IsRequired = false)]
        public string productId {
            get { return _productId; }
            set { _productId = value; }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            // The labels differ from the member names: data appears as receiptData and type as
            // receiptType. A null data appends nothing.
            sb.Append("receiptData: '").Append(data).
                    Append("', signature: '").Append(signature).
                    Append("', receiptType: '").Append(type).
                    Append("', platformUserId: '").Append(platformUserId).
                    Append("', version: '").Append(version).
                    Append("', productId: '").Append(productId).
                    Append("'");
            return sb.ToString();
        }


    }
}
