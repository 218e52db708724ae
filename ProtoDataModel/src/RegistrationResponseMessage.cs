/*
 * Returns the result of registration as an authId, an access token and an AuthIdType, required
 * protobuf fields 1 to 3.
 */
using ProtoBuf;
using System.Text;

namespace ProtoDataModel
{
    [ProtoContract()]
    public class RegistrationResponseMessage {

        private string _authId;
        private string _accessToken;
        /// <summary>
        /// An enum member; until it is set, it holds the enum's zero value.
        /// </summary>
        private AuthIdType _authIdType;

        [ProtoMember(1, IsRequired = true)]
        public string authId {
            get { return _authId; }
            set { _authId = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public string accessToken {
            get { return _accessToken; }
            set { _accessToken = value; }
        }

        [ProtoMember(3, IsRequired = true)]
        public AuthIdType authIdType {
            get { return _authIdType; }
            set { _authIdType = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Prints authIdType before accessToken, which is out of field order. Null strings
            // leave empty quotes.
            sb.Append("authId: '").Append(authId).
                    Append("', authIdType: '").Append(authIdType).
                    Append("', accessToken: '").Append(accessToken).
                    Append("'");
            return sb.ToString();
        }


    }
}
