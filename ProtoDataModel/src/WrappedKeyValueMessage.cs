/*
 * Maps one string key to a list of key-value pairs, required protobuf fields 1 and 2, which nests
 * KeyValueMessage one level deeper.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace ProtoDataModel
{
	[ProtoContract()]
	public class WrappedKeyValueMessage
	{

		private string _key;
		private List<KeyValueMessage> _value;

		[ProtoMember(1, IsRequired = true)]
		public string key
		{
			get { return _key; }
			set { _key = value; }
		}

		[ProtoMember(2, IsRequired = true)]
		public List<KeyValueMessage> value
		{
			get { return _value; }
			set { _value = value; }
		}

        public override string ToString()
        {
            // A null key or value prints as empty text.
            return string.Format("[WrappedKeyValueMessage: key={0}, value={1}]", key, value);
        }
    }
}
