/*
 * Pairs a description type with a list of key-value descriptions, required protobuf fields 1 and
 * 2. StoreProductMessage keeps a list of these.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class StoreProductDescriptionMessage {

        private StoreProductDescriptionType _type;
        /// <summary>
        /// Has no initializer, so it is null until set.
        /// </summary>
        private List<KeyValueMessage> _descriptions;

        [ProtoMember(1, IsRequired = true)]
        public StoreProductDescriptionType type {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public List<KeyValueMessage> descriptions {
            get { return _descriptions; }
            set { _descriptions = value; }
        }

        public override string ToString()
        {
            return string.Format("[StoreProductDescriptionMessage: type={0}, descriptions={1}]", type, descriptions);
        }
    }
}
