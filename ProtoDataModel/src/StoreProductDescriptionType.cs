/*
 * Protobuf enum of four product description kinds, numbered zero through three.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum StoreProductDescriptionType
    {
        TOP_MESSAGE,
        REWARD_BASE,
        REWARD_BONUS,
        REWARD_TOTAL
    }
}
