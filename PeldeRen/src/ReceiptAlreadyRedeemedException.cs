using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Excpetion if a purchase receipt was already redeemed.
    /// </summary>
    public class ReceiptAlreadyRedeemedException : ApplicationException
    {
        public ReceiptAlreadyRedeemedException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.RECEIPT_ALREADY_REDEEMED, passing the
        /// server's message text.
        /// </summary>
        public ReceiptAlreadyRedeemedException(string message)
            : base(message)
        {
        }

        public ReceiptAlreadyRedeemedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected ReceiptAlreadyRedeemedException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
