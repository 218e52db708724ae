/*
 * Exception type derived from ApplicationException with the four usual constructors: none, a
 * message, a message plus inner cause, and the serialization constructor used when an instance is
 * rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace PeldeRen
{
    /// <summary>
    ///  Serialization went wrong,or the system was not reachable.
    /// </summary>
    public class CommunicationException : ApplicationException
    {
        public CommunicationException() { }

        public CommunicationException(string message)
            : base(message)
        {
        }

        public CommunicationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CommunicationException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }
    }
}
