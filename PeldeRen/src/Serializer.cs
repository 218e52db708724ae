using System;
using System.IO;
using ProtoBuf;

namespace PeldeRen
{
    
    /// <summary>
    /// Represents an object that is able to serialize/deserialize objects to/from protobuf 
    /// messages.
    /// <para/>
    /// It contains stream based methods as well as base64 encoded methods. Streambased are
    /// more efficient than the base64 encoded methods. Use the stream based methods if 
    /// possible only. This serializer class is mainly used to provide the Transport with
    /// messages that can be send to the server.
    /// </summary>
    public interface Serializer
    {

        /// <summary>
        /// Serializes the given message to a memory stream.
        /// </summary>
        /// <exception cref="SerializationException"> when the serialization is not possible</exception>
        MemoryStream serializeToStream(object input);

        /// <summary>
        /// Serializes the given message to a base64 String.
        /// </summary>
        /// <exception cref="SerializationException"> when the serialization is not possible</exception>
        String serializeToBase64(Object input);

        /// <summary>
        /// Deserializes a message form the given input stream. Does NOT close the stream.
        /// </summary>
        /// <exception cref="SerializationException"> when the serialization of the response is not 
        /// possible</exception>
        T deserializeFromStream<T>(Stream input) where T : new();

        /// <summary>
        /// Deserializes a message form the given base64 String.
        /// </summary>
        /// <exception cref="SerializationException"> when the serialization of the response is not possible</exception>
        T deserializeFromBase64<T>(String input) where T : new();
    }
}
