using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Exception in case the server reports an internal error.
    /// </summary>
    public class ServerException : ApplicationException
    {
        public ServerException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.INTERNAL_SERVER_ERROR, passing the server's
        /// message.
        /// </summary>
        public ServerException(string message)
            : base(message)
        {
        }

        public ServerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected ServerException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
