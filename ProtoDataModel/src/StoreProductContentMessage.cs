/*
 * Describes one item that a store product contains, as a content type and a quantity, required
 * protobuf fields 1 and 2.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class StoreProductContentMessage {

        private StoreProductContentType _type;
        private int _quantity;

        [ProtoMember(1, IsRequired = true)]
        public StoreProductContentType type {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public int quantity {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public override string ToString()
        {
            // Prints the type by its enum name and the quantity as a number, for example
            // quantity=5, inside square brackets.
            return string.Format("[StoreProductContentMessage: type={0}, quantity={1}]", type, quantity);
        }
    }
}
