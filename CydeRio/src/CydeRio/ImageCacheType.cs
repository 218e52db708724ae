/*
 * Five image kinds, Thumbnail 0 through MarketingBox 4.
 */
namespace CydeRio
{
    public enum ImageCacheType
    {
        Thumbnail,
        Preview,
        Puzzle,
        Spotlight,
        MarketingBox
    }
}
