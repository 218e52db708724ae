/*
 * Holds one string key and one string value as required protobuf fields 1 and 2. Other messages
 * keep lists of it for names, descriptions and extra error data.
 */
using ProtoBuf;
using System.Text;

namespace ProtoDataModel {
	[ProtoContract()]
	public class KeyValueMessage {

        private string _key;
        private string _value;

        [ProtoMember(1, IsRequired = true)]
        public string key {
            get { return _key; }
            set { _key = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public string value {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Produces key: 'k', value: 'v'. A null key or value appends nothing and leaves empty
        /// quotes.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("key: '").Append(key).
                Append("', value: '").Append(value).
                Append("'");
            return sb.ToString();
        }
    }
}
