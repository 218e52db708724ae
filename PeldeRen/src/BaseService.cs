using System;
using System.IO;
using System.Net.Security;
using System.Runtime.Remoting;
using System.Security.Authentication;
using ProtoBuf;
using ProtoDataModel;

namespace PeldeRen
{

    /// <summary>
    /// Base class for all services providing access the service layer of the web server.
    /// </summary>
    public abstract class BaseService
    {

        #region Fields

        protected Serializer serializer;
        protected Transport transport;

        protected ClientDeviceType clientDevice;
        protected ClientVersion clientVersion;

        #endregion

        #region Constructors

        protected BaseService()
        {
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// Precondition: responseStream is seekable. The failed parse moved its position, so it is
        /// rewound before being read as an ErrorMessage.
        /// </summary>
        protected void handleError(Stream responseStream)
        {

            responseStream.Position = 0;
            ErrorMessage message = serializer.deserializeFromStream<ErrorMessage>(responseStream);

            // We got an exception, let's handle it appropriately
            switch (message.type)
            {
                case ErrorType.NOT_AUTHORIZED: throw new AuthenticationException(message.message);
                case ErrorType.INSUFFICIENT_FUNDS: throw new InsufficientFundsException(message.message);
                case ErrorType.RECEIPT_INVALID: throw new ReceiptNotValidException(message.message);
                case ErrorType.INTERNAL_SERVER_ERROR: throw new ServerException(message.message);
                case ErrorType.RECEIPT_ALREADY_REDEEMED: throw new ReceiptAlreadyRedeemedException(message.message);
                case ErrorType.OFFER_EXPIRED: throw new OfferExpiredException(message.message);
                case ErrorType.ENTITY_ALREADY_OWNED: throw new EntityAlreadyOwnedException(message.message);
                case ErrorType.ENTITY_NOT_FOUND: throw new EntityNotFoundException(message.message);
                case ErrorType.UPDATE_REQUIRED: throw new UpdateRequiredException(message.message);
                case ErrorType.USER_DEACTIVATED: throw createUserBlockedException(message);
                case ErrorType.USER_MOVED: throw createUserBlockedException(message);
                // An unmapped error type returns without throwing, so the calling service method
                // returns null.
                default: break;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when validation reported no SSL policy errors.
        /// </summary>
        protected bool
    AcceptValidCertificates(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        } 

        /// <summary>
        /// Builds the detailed exception only when "reason", "authIdType" and "authId" are all
        /// present; otherwise only the message is kept.
        /// </summary>
        private UserBlockedException createUserBlockedException(ErrorMessage message)
        {
            UserBlockedReason reason = UserBlockedReason.DEACTIVATED;
            AuthIdType authIdType = AuthIdType.TEMP;
            String authId = "";

            bool haveReason = false;
            bool haveAuthIdType = false;
            bool haveAuthId = false;

            // Keys are compared case-sensitively; if a key repeats, its last value wins. data is
            // optional and null when the error carried none.
            if (message.data != null)
            foreach (KeyValueMessage pair in message.data)
            {
                if (pair.key.Equals("reason"))
                {
                    // Parsing ignores letter case; a name that is not a member of the enum counts as
                    // missing.
                    haveReason = Enum.TryParse(pair.value, true, out reason);
                }
                else if (pair.key.Equals("authIdType"))
                {
                    haveAuthIdType = Enum.TryParse(pair.value, true, out authIdType);
                }
                else if (pair.key.Equals("authId"))
                {
                    authId = pair.value;
                    haveAuthId = true;
                }
            }

            if (haveReason && haveAuthIdType && haveAuthId)
            {
                return new UserBlockedException(message.message, reason, authIdType, authId);
            }

            // You know it was wrong somehow, but we have not enough data to give you our top class exception.
            return new UserBlockedException(message.message);
        }

        #endregion
    }

}
