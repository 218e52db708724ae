using System;
using System.Runtime.Serialization;


namespace PeldeRen
{
    /// <summary>
    /// Exception in case the version of the client application that tries to communicate
    /// with the backend server is not supported anymore, e.g., to old.
    /// </summary>
    public class UpdateRequiredException : ApplicationException
    {
        public UpdateRequiredException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.UPDATE_REQUIRED, passing the server's
        /// message text.
        /// </summary>
        public UpdateRequiredException(string message)
            : base(message)
        {
        }

        public UpdateRequiredException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when it is deserialized.
        /// </summary>
        protected UpdateRequiredException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
