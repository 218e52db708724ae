/*
 * Protobuf enum of two item tags, with NEW as zero and SALE as one.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum Tag
    {
        NEW,
        SALE
    }
}
