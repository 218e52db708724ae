/*
 * Protobuf message listing product id strings for one StoreType, with both fields required.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
    public class StoreProductIdsMessage
    {
        private List<string> _productIds;
        private StoreType _storeType;

        [ProtoMember(1, IsRequired = true)]
        public List<string> productIds
        {
            get { return _productIds; }
            set { _productIds = value; }
        }

		[ProtoMember(2, IsRequired = true)]
		public StoreType storeType
		{
			get { return _storeType; }
			set { _storeType = value; }
		}

        /// <summary>
        /// productIds must be non-null and non-empty, because element 0 is read first. For example,
        /// PLAYSTORE with [a, b] prints storeType: 'PLAYSTORE', productIds: 'a, b', with the enum
        /// appended by name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("storeType: '");
            builder.Append(storeType).Append("', productIds: '").Append(productIds[0]);

            for (int i = 1; i < productIds.Count; ++i)
            {
                builder.Append(", ").Append(productIds[i]);
            }
            builder.Append("'");
            return builder.ToString();
        }
    }
}
