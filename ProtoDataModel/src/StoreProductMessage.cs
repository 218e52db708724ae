/*
 * Describes one product sold in the shop: its names, its content items, its descriptions, and a
 * product id for each of the Apple, Google and Amazon stores. The names, the Apple id and the
 * content are required protobuf fields 1 to 3. The descriptions and the Google and Amazon ids are
 * optional fields 4 to 6. StoreProductsMessage gathers these products into a list.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class StoreProductMessage {

        private List<KeyValueMessage> _names;
        private string _appleProductId;
        private List<StoreProductContentMessage> _content;
        /// <summary>
        /// The only list here that is created up front, so a new product has an empty, non-null
        /// descriptions list even when nothing is added to it.
        /// </summary>
        private List<StoreProductDescriptionMessage> _descriptions = new List<StoreProductDescriptionMessage>();
        /// <summary>
        /// Like the Amazon id below, this optional id has no initializer and stays null until set.
        /// </summary>
        private string _googleProductId;
        private string _amazonProductId;

        [ProtoMember(1, IsRequired = true)]
        public List<KeyValueMessage> names {
            get { return _names; }
            set { _names = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public string appleProductId {
            get { return _appleProductId; }
            set { _appleProductId = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public List<StoreProductContentMessage> content {
            get { return _content; }
            set { _content = value; }
        }

        [ProtoMember(4, IsRequired = false)]
        public List<StoreProductDescriptionMessage> descriptions
        {
            get { return _descriptions; }
            set { _descriptions = value; }
        }

        [ProtoMember(5, IsRequired = false)]
        public string googleProductId {
            get { return _googleProductId; }
            set { _googleProductId = value; }
        }

        [ProtoMember(6, IsRequired = false)]
        public string amazonProductId {
            get { return _amazonProductId; }
            set { _amazonProductId = value; }
        }

        public override string ToString()
        {
            // The format indices are out of argument order, so the Google and Amazon ids print
            // right after appleProductId and before content and descriptions.
            return string.Format("[StoreProductMessage: names={0}, appleProductId={1}, googleProductId={4}, amazonProductId={5}, content={2}, descriptions={3}]", names, appleProductId, content, descriptions, googleProductId, amazonProductId);
        }
    }
}
