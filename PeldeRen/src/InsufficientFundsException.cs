using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Exception if a user tries to buy a puzzle but does not have the funds in the 
    /// given currency to do it.
    /// </summary>
    public class InsufficientFundsException : ApplicationException
    {
        public InsufficientFundsException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.INSUFFICIENT_FUNDS, passing the server's
        /// message text.
        /// </summary>
        public InsufficientFundsException(string message)
            : base(message)
        {
        }

        public InsufficientFundsException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when it is deserialized.
        /// </summary>
        protected InsufficientFundsException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
