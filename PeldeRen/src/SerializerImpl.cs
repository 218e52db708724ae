/*
 * Converts objects to and from bytes through one ProtoSerializer instance, as raw streams or
 * base64 text. The services use serializeToBase64 to pack messages into request parameters and
 * deserializeFromStream to read responses.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf.Meta;
using ProtoDataModel;

namespace PeldeRen
{

    /// <summary>
    /// A serializer implementation using Google Protocol Buffers.
    /// Uses protobuf-net (http://code.google.com/p/protobuf-net/).
    /// </summary>
    public class SerializerImpl : Serializer
    {

        #region Fields

        private ProtoSerializer protoSerializer = new ProtoSerializer();

        #endregion

        #region Constructors

        public SerializerImpl()
        {
        }

        #endregion

        #region Serializer

        public MemoryStream serializeToStream(Object input)
        {
            // The type is checked before any stream is created, so an unsupported type allocates
            // nothing; a null input throws NullReferenceException at GetType.
            if (protoSerializer.CanSerialize(input.GetType()))
            {
                MemoryStream output = new MemoryStream();
                protoSerializer.Serialize(output, input);
                return output;
            }
            throw new SerializationException("Serialization of " + input.GetType() + " is not supported.");
        }

        public string serializeToBase64(Object input)
        {
            MemoryStream stream = serializeToStream(input);
            // ToArray returns every written byte whatever the stream position, so the position
            // Serialize leaves behind doesn't matter.
            string retVal = Convert.ToBase64String(stream.ToArray());
            stream.Close();
            return retVal;
        }

        public T deserializeFromStream<T>(System.IO.Stream serialized) where T : new()
        {
            try
            {
                // T is created first and filled in place, which is why T needs a parameterless
                // constructor.
                T res = new T();
                protoSerializer.Deserialize(serialized, res, typeof(T));
                return res;
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException is translated; other exceptions propagate
                // unchanged.
                throw new SerializationException("Serialization of " + typeof(T) + " is not supported.");
            }
        }

        public T deserializeFromBase64<T>(string serialized) where T : new()
        {
            try
            {
                T res = new T();
                // Malformed base64 throws FormatException here, which the catch below doesn't
                // translate.
                byte[] bytes = Convert.FromBase64String(serialized);
                Stream stream = new MemoryStream(bytes);
                protoSerializer.Deserialize(stream, res, typeof(T));
                return res;
            }
            catch (InvalidOperationException)
            {
                throw new SerializationException("Serialization of " + typeof(T) + " is not supported.");
            }
        }
    #endregion
    }

}
