/*
 * Protobuf enum of two content kinds: COINS is zero, SILVER_COINS is one.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum StoreProductContentType
    {
        COINS,
		SILVER_COINS
    }
}
