/*
 * Protobuf enum of seven client device kinds, serialized as integers zero through six.
 */
using ProtoBuf;

namespace ProtoDataModel
{
    [ProtoContract]
    public enum ClientDeviceType
    {
        IPAD,
        IPAD_RETINA,
        IPHONE,
        IPHONE_RETINA,
        ANDROID_SMALL,
        ANDROID_MEDIUM,
        ANDROID_LARGE
    }
}
