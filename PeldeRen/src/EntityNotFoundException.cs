using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Exception in case an entity could not be found.
    /// </summary>
    public class EntityNotFoundException : ApplicationException
    {
        public EntityNotFoundException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.ENTITY_NOT_FOUND, passing the server's
        /// message.
        /// </summary>
        public EntityNotFoundException(string message)
            : base(message)
        {
        }

        public EntityNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected EntityNotFoundException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
