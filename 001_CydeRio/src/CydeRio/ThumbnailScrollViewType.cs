namespace CydeRio
{
    /// <summary>
    /// PuzzleShop is 0, so the default view type is PuzzleShop.
    /// </summary>
    public enum ThumbnailScrollViewType
    {
        PuzzleShop,
        MyPuzzles,
        SpotlightContent
    }
}
