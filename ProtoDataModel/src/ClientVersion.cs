/*
 * Protobuf enum of client versions, where V0_1 is zero and V1_7 is eight.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum ClientVersion
    {
        V0_1,
        V1_0,
        V1_1,
        V1_2,
        V1_3,
        V1_4,
        V1_5,
        V1_6,
        V1_7,
    }
}
