/*
 * Protobuf message for a view with an id, a type string and a pool of RestrictedItemMessage
 * entries at tags 1 to 3. ToString writes id and type directly, then each pool entry's data
 * followed by a space.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
    public class LinkViewMessage
    {
		private string _id;
		private string _type;
		private List<RestrictedItemMessage> _viewPool;

        [ProtoMember(1, IsRequired = true)]
		public string id
		{
			get { return _id; }
			set { _id = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public string type
		{
			get { return _type; }
			set { _type = value; }
		}


		[ProtoMember(3, IsRequired = true)]
		public List<RestrictedItemMessage> viewPool
		{
			get { return _viewPool; }
			set { _viewPool = value; }
		}

        /// <summary>
        /// A null viewPool leaves its quotes empty, and a null id or type appends nothing. For
        /// example, id v1 with type null prints id: 'v1', type: '', viewPool: ''.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("id: '").Append(id).Append("', type: '").Append(type);
			builder.Append("', viewPool: '");
            if (viewPool != null)
            {
                foreach (RestrictedItemMessage item in viewPool)
                {
                    builder.Append(item.data).Append(" ");
                }
            }
            builder.Append("'");
            return builder.ToString();
        }
	}
}
