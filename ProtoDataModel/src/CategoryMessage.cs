/*
 * Describes a category by a string id and a list of key-value names, sent as required protobuf
 * fields 1 and 2. ToString prints the id followed by every name.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class CategoryMessage
	{

		private string _id;
		private List<KeyValueMessage> _names;

		[ProtoMember(1, IsRequired = true)]
		public string id
		{
			get { return _id; }
			set { _id = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public List<KeyValueMessage> names
		{
			get { return _names; }
			set { _names = value; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// names[0] is read before the loop, so names must be non-null and hold at least one
			// entry, or this line throws.
			sb.Append("id: '").Append(id).
				Append("', names: '").Append(names[0]);
			for (int i = 1; i < names.Count; i++)
			{
				sb.Append(", ").Append(names[i]);
			}
			sb.Append("'");
			return sb.ToString();
		}

	}
}
