/*
 * Protobuf enum of three stores: APPSTORE is zero, PLAYSTORE one and AMAZONSTORE two.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum StoreType
    {
        APPSTORE,
        PLAYSTORE,
        AMAZONSTORE
    }
}
