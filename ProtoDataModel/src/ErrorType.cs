/*
 * Protobuf enum of twelve error kinds, sent as integers from zero in declared order, so inserting
 * a member mid-list shifts every later value.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum ErrorType
    {
        RECEIPT_INVALID,
        INSUFFICIENT_FUNDS,
        NOT_AUTHORIZED,
        INTERNAL_SERVER_ERROR,
        RECEIPT_ALREADY_REDEEMED,
        OFFER_EXPIRED,
        ENTITY_ALREADY_OWNED,
        ENTITY_NOT_FOUND,
        UPDATE_REQUIRED,
        USER_MOVED,
        USER_DEACTIVATED,
        EXTERNAL_SERVICE_UNAVAILABLE
    }
}
