/*
 * Carries one required text message as a protobuf contract whose only member is field number 1.
 */
using ProtoBuf;

namespace ProtoDataModel {
  [ProtoContract()]
  public class BugReportMessage {

        private string _message;

        [ProtoMember(1, IsRequired = true)]
        public string message {
            get { return _message; }
            set { _message = value; }
        }
  }
}
