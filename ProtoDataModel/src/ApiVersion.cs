/*
 * Protobuf enum of two API versions, serialized as zero and one in declared order.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum ApiVersion
    {
		AMAZON_IAP_V1_0,
		AMAZON_IAP_V2_0
    }
}
