namespace CydeRio
{
    /// <summary>
    /// Shop is 0, so the default view type is Shop.
    /// </summary>
    public enum ThumbnailScrollViewType
    {
        Shop,
        MyPuzzles,
        SpotlightContent
    }
}
