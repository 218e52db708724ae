/*
 * Protobuf enum of four authentication id kinds, numbered zero through three.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum AuthIdType
    {
        TEMP,
        GAMECENTER,
        GOOGLE,
        AMAZON
    }
}
