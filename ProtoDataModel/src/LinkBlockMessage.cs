/*
 * Protobuf message that pairs a pool of RestrictedItemMessage links with a list of view id
 * strings, both required at tags 1 and 2. ToString prints only each link's data and each id, each
 * followed by a space, inside quoted labels.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
	public class LinkBlockMessage
	{
		private List<RestrictedItemMessage> _linkPool;
		private List<string> _viewIDs;

        [ProtoMember(1, IsRequired = true)]
		public List<RestrictedItemMessage> linkPool
		{
			get { return _linkPool; }
			set { _linkPool = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public List<string> viewIDs
		{
			get { return _viewIDs; }
			set { _viewIDs = value; }
		}

        /// <summary>
        /// A null list yields an empty quoted section. For example, linkPool null and viewIDs [a,
        /// b] print linkPool: '', viewIDs: 'a b '.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
			builder.Append("linkPool: '");
            if (linkPool != null)
            {
                foreach (RestrictedItemMessage item in linkPool)
                {
                    builder.Append(item.data).Append(" ");
                }
            }
            builder.Append("', viewIDs: '");
            if (viewIDs != null)
            {
                foreach (string id in viewIDs)
                {
                    builder.Append(id).Append(" ");
                }
            }
            builder.Append("'");
            return builder.ToString();
        }
	}
}
