using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Excpetion if the receipt is invalid.
    /// </summary>
    public class ReceiptNotValidException : ApplicationException
    {
        /// <summary>
        /// handleError throws this, with the server's message, for ErrorType.RECEIPT_INVALID.
        /// </summary>
        public ReceiptNotValidException() { }

        public ReceiptNotValidException(string message)
            : base(message)
        {
        }

        public ReceiptNotValidException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected ReceiptNotValidException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
