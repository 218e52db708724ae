/*
 * Protobuf enum of block reasons, where DEACTIVATED is zero and MOVED is one.
 */
using ProtoBuf;

namespace ProtoDataModel
{
	[ProtoContract]
	public enum UserBlockedReason
    {
        DEACTIVATED,
        MOVED
    }
}
