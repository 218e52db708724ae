using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    ///  Exception if the offer of a puzzle expired already
    /// </summary>
    public class OfferExpiredException : ApplicationException
    {
        public OfferExpiredException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.OFFER_EXPIRED, passing the server's
        /// message.
        /// </summary>
        public OfferExpiredException(string message)
            : base(message)
        {
        }

        public OfferExpiredException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected OfferExpiredException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
