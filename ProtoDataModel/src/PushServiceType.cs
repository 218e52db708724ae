/*
 * Protobuf enum of three push services, APNS, GCM and ADM, numbered zero to two.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum PushServiceType
    {
        APNS,
        GCM,
        ADM
    }
}
