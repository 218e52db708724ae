/*
 * Protobuf message naming a marketing box by id and holding its LinkBlockMessage list; ToString
 * expands each block through the block's own ToString.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract]
	public class MarketingBoxMessage
	{
		private string _id;
		private List<LinkBlockMessage> _linkBlocks;

		[ProtoMember(1, IsRequired = true)]
		public string id
		{
			get { return _id; }
			set { _id = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public List<LinkBlockMessage> linkBlocks
		{
			get { return _linkBlocks; }
			set { _linkBlocks = value; }
		}

		/// <summary>
		/// linkBlocks must be non-null and non-empty, because element 0 is appended before the
		/// loop. The blocks are joined with comma and space.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder("id: '");
			builder.Append(id).Append("', linkBlocks: '").Append(linkBlocks[0]);
			for (int i = 1; i < linkBlocks.Count; ++i)
			{
				builder.Append(", ").Append(linkBlocks[i]);
			}
			builder.Append("'");
			return builder.ToString();
		}
	}
}
