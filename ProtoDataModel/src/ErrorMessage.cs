/*
 * Reports an error as a required type and message plus optional key-value data, sent as protobuf
 * fields 1 to 3.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace ProtoDataModel {
    [ProtoContract()]
    public class ErrorMessage {

        private ErrorType _type;
        private string _message;

        /// <summary>
        /// Has no initializer, so it stays null unless it is set or filled.
        /// </summary>
        private List<KeyValueMessage> _data;

        [ProtoMember(1, IsRequired = true)]
        public ErrorType type {
            get { return _type; }
            set { _type = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public string message {
            get { return _message; }
            set { _message = value; }
        }

        [ProtoMember(3, IsRequired = false)]
        public List<KeyValueMessage> data {
            get { return _data; }
            set { _data = value; }
        }

		/// <summary>
		/// Prints only type and message and leaves data out, so a null data list does not affect
		/// this output.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("type: '").Append(type).
				Append("', message: '").Append(message).
				Append("'");
			return sb.ToString();
		}

	}
	

}
