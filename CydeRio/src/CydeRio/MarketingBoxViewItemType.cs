/*
 * Unknown comes first, so a default-initialised value reads as Unknown.
 */
namespace CydeRio
{
    public enum MarketingBoxViewItemType
    {
        Unknown,
        Text,
        Button,
        AppIcon,
        Image
    }
}
