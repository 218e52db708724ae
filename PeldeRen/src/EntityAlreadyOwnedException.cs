using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    /// Exception if an entity is bought although it was already bought.
    /// </summary>
    public class EntityAlreadyOwnedException : ApplicationException
    {
        public EntityAlreadyOwnedException() { }

        /// <summary>
        /// handleError uses this constructor for ErrorType.ENTITY_ALREADY_OWNED, passing the server's
        /// message.
        /// </summary>
        public EntityAlreadyOwnedException(string message)
            : base(message)
        {
        }

        public EntityAlreadyOwnedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a formatter rebuild the exception when deserialized.
        /// </summary>
        protected EntityAlreadyOwnedException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
