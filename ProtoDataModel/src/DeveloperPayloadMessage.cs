/*
 * Wraps a single required payload string as protobuf field 1, with a ToString that shows it inside
 * brackets.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class DeveloperPayloadMessage {

        private string _payload;

        [ProtoMember(1, IsRequired = true)]
        public string payload {
            get { return _payload; }
            set { _payload = value; }
        }

        public override string ToString()
        {
            return string.Format("[DeveloperPayloadMessage: payload={0}]", payload);
        }
    }
}
